// Stand-in for the game's HTTP backend: the user's bag (prizes and e-vouchers), recycling into XPT,
// shipping orders, address slots and the XPT balance.
public static class BagEndpoints
{
    static object ListJson(ServerPrize p)
    {
        return new { productName = p.Name, productPicture = p.Picture, productRecyclePrice = p.RecyclePrice, productId = p.ProductId, createTime = p.CreateTime, deadline = p.Deadline, state = p.State };
    }

    static IResult Fail(string message)
    {
        return Reply.Ok(new { errCode = 10000, errMessage = message });
    }

    // The bag prizes named by "id1,id2" that can be recycled or shipped (and, unless kind is null, are
    // e-vouchers or postal prizes as asked); null when the list is empty or any id does not qualify.
    static List<ServerPrize> Pick(ServerUser user, string itemIds, bool? cashCoupon)
    {
        List<ServerPrize> prizes = new List<ServerPrize>();
        foreach (string text in (itemIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct())
        {
            ServerPrize prize = long.TryParse(text, out long id) ? user.Bag.FirstOrDefault(p => p.ProductId == id) : null;
            if (prize == null || (prize.State != "USERCHECKPASS" && prize.State != "DEVICECHECKPASS") || (cashCoupon != null && prize.CashCoupon != cashCoupon))
            {
                return null;
            }
            prizes.Add(prize);
        }
        return prizes.Count > 0 ? prizes : null;
    }

    // Ships e-vouchers (cashCoupon) or at least four postal prizes to the given address as a new order.
    // (A Func, not a lambda over HttpContext, so the reply is written rather than taken for a RequestDelegate.)
    static Func<HttpContext, Task<IResult>> Ship(bool cashCoupon)
    {
        return async (HttpContext context) =>
        {
            Dictionary<string, string> body = await Reply.Body(context.Request);
            return Reply.WithUser(context, user =>
            {
                List<ServerPrize> prizes = Pick(user, body.GetValueOrDefault("itemIds"), cashCoupon);
                if (prizes == null || (!cashCoupon && prizes.Count < 4))
                {
                    return Fail("bad items");
                }
                string[] fields = { "fullName", "phone", "email", "address" };
                if (fields.Any(f => string.IsNullOrWhiteSpace(body.GetValueOrDefault(f))))
                {
                    return Fail("address incomplete");
                }
                ServerOrder order = ServerData.NewOrder(user, body["fullName"], body["phone"], body["email"], body["address"], ServerData.Ms(DateTime.UtcNow));
                order.Items.AddRange(prizes);
                user.Bag.RemoveAll(prizes.Contains);
                return Reply.Ok(new { errCode = 0, errMessage = (string)null, data = order.OrderNo });
            });
        };
    }

    static void MakeDefault(ServerUser user, int slotId)
    {
        foreach (ServerAddress address in user.Addresses)
        {
            address.IsDefault = address.SlotId == slotId;
        }
    }

    public static void Map(WebApplication app)
    {
        app.MapGet("/base/bag/all", (HttpContext context) => Reply.WithUser(context, user => ProductEndpoints.Page(user.Bag, context.Request, ListJson)));
        app.MapGet("/base/bag/page", (HttpContext context) => Reply.WithUser(context, user => ProductEndpoints.Page(user.Bag.Where(p => !p.CashCoupon), context.Request, ListJson)));
        app.MapGet("/base/bag/cashCoupon", (HttpContext context) => Reply.WithUser(context, user => ProductEndpoints.Page(user.Bag.Where(p => p.CashCoupon), context.Request, ListJson)));

        app.MapGet("/base/bag/item/{id}", (HttpContext context, long id) => Reply.WithUser(context, user =>
        {
            ServerPrize p = user.Bag.FirstOrDefault(x => x.ProductId == id);
            if (p == null)
            {
                return Fail("no such item");
            }
            return Reply.Ok(new
            {
                errCode = 0, errMessage = (string)null,
                data = new
                {
                    productId = p.ProductId, productNo = p.ProductNo, productName = p.Name, createTime = p.CreateTime, deadline = p.Deadline, sourceType = p.SourceType,
                    state = 1, productPicture = p.Picture, productDetailPicture = p.DetailPicture, productRecyclePrice = p.RecyclePrice,
                },
            });
        }));

        app.MapPost("/base/bag/xpt", async (HttpContext context) =>
        {
            string itemIds = (await Reply.Body(context.Request)).GetValueOrDefault("itemIds");
            return Reply.WithUser(context, user =>
            {
                if (!user.IsXptBinded)
                {
                    return Reply.Ok(new { errCode = 80051, errMessage = "xpt account not bound" });
                }
                List<ServerPrize> prizes = Pick(user, itemIds, null);
                if (prizes == null)
                {
                    return Fail("bad items");
                }
                int sum = prizes.Sum(p => p.RecyclePrice);
                user.Bag.RemoveAll(prizes.Contains);
                user.Xpt += sum;
                return Reply.Ok(new { errCode = 0, errMessage = (string)null, data = sum.ToString() });
            });
        });

        app.MapPost("/base/bag/cashCoupon/order", Ship(true));
        app.MapPost("/public/v1/wrapperShipProduct", Ship(false));

        app.MapGet("/base/bag/orderPage", (HttpContext context) => Reply.WithUser(context, user => ProductEndpoints.Page(Enumerable.Reverse(user.Orders), context.Request, o => new
        {
            id = o.Id, createTime = o.CreateTime, updateTime = o.UpdateTime, fullName = o.FullName, phone = o.Phone, email = o.Email, type = o.Type, address = o.Address, orderNo = o.OrderNo,
        })));

        app.MapGet("/base/bag/order/{id}", (HttpContext context, string id) => Reply.WithUser(context, user =>
        {
            ServerOrder o = user.Orders.FirstOrDefault(x => x.Id == id);
            if (o == null)
            {
                return Fail("no such order");
            }
            return Reply.Ok(new
            {
                errCode = 0, errMessage = (string)null,
                data = new
                {
                    id = o.Id, userId = user.UserId, createTime = o.CreateTime, updateTime = o.UpdateTime, fullName = o.FullName, phone = o.Phone, email = o.Email,
                    type = o.Type, address = o.Address, remark = o.Remark, orderNo = o.OrderNo,
                    orderItems = o.Items.Select((p, i) => new
                    {
                        id = o.Id + "-" + (i + 1), productName = p.Name, productId = p.ProductId, productNo = p.ProductNo, picture = p.Picture, detailPicture = p.DetailPicture, cashCoupon = p.CashCoupon,
                    }).ToList(),
                },
            });
        }));

        app.MapPost("/public/v1/updateUserAddressBySlot", async (HttpContext context) =>
        {
            Dictionary<string, string> body = await Reply.Body(context.Request);
            return Reply.WithUser(context, user =>
            {
                if (!int.TryParse(body.GetValueOrDefault("slot-id"), out int slotId) || slotId < 0)
                {
                    return Reply.Error(400, 10002, "slot-id is missing");
                }
                user.Addresses.RemoveAll(a => a.SlotId == slotId);
                user.Addresses.Add(new ServerAddress
                {
                    SlotId = slotId, FullName = body.GetValueOrDefault("full-name") ?? "", Phone = body.GetValueOrDefault("phone") ?? "",
                    Address = body.GetValueOrDefault("address") ?? "", Email = body.GetValueOrDefault("email") ?? "",
                });
                user.Addresses.Sort((a, b) => a.SlotId.CompareTo(b.SlotId));
                user.LatestSlotId = user.Addresses.Max(a => a.SlotId);
                if (string.Equals(body.GetValueOrDefault("is-default"), "True", StringComparison.OrdinalIgnoreCase))
                {
                    MakeDefault(user, slotId);
                }
                return Reply.Ok(new { errCode = 0 });
            });
        });

        app.MapPost("/public/v1/setDefaultAddress", async (HttpContext context) =>
        {
            string slot = (await Reply.Body(context.Request)).GetValueOrDefault("slot-id");
            return Reply.WithUser(context, user =>
            {
                if (!int.TryParse(slot, out int slotId) || !user.Addresses.Any(a => a.SlotId == slotId))
                {
                    return Reply.Error(400, 10002, "no such address slot");
                }
                MakeDefault(user, slotId);
                return Reply.Ok(new { errCode = 0 });
            });
        });

        app.MapGet("/public/v1/wrapperGetXPT", (HttpContext context) => Reply.WithUser(context, user => Reply.Ok(new { errCode = 0, xpoint = user.Xpt })));
    }
}
