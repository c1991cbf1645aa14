// Stand-in for the game's HTTP backend: the in-memory state, seeded at start and by Reset().
public class ServerUser
{
    public string UserId;
    public string AccRef;
    public int MCoin = 100;
    public bool IsXptBinded;
    public bool IsPaidUser;
    public int LatestSlotId;
    public string BindedPartnerId = "";
    public List<ServerAddress> Addresses = new List<ServerAddress>();
    public List<ServerMail> Mails = new List<ServerMail>();
    public string ZendeskEmail = "";
    public List<ServerRecord> Records = new List<ServerRecord>();
    public int Xpt;
    public List<ServerPrize> Bag = new List<ServerPrize>();
    public List<ServerOrder> Orders = new List<ServerOrder>();
    public Dictionary<int, int> Purchases = new Dictionary<int, int>();   // MCoin product id -> times bought
}

// A pack of MCoin products on the recharge page; PackType 1 is a limited pack, shown with its end time.
public class ServerPack
{
    public int PackId;
    public int PackType;
    public long StartTime;
    public long EndTime;
    public List<ServerCoinProduct> Products = new List<ServerCoinProduct>();
}

// An MCoin product; StoreInfo is its id in the phone's store, which the receipt names as productId.
public class ServerCoinProduct
{
    public int ProductId;
    public string NameKey = "";
    public double Price;
    public int Base;
    public int Bonus;
    public int PurchaseLimit;
    public string StoreInfo = "";

    public object ToJson()
    {
        return new
        {
            product_id = ProductId, product_name_key = NameKey, currency_type = "USD", currency_price = Price, m_coin_base = Base, m_coin_bonus = Bonus,
            purchase_limit = PurchaseLimit, store_info = StoreInfo,
        };
    }
}

// A mail in the user's mailbox; AttachType 1 is an MCoin attachment of AttachContent coins.
public class ServerMail
{
    public int MailId;
    public string Title = "";
    public string Message = "";
    public long ExpiryTime;
    public bool HasRead;
    public int AttachType;
    public bool AttachClaimed;
    public string AttachContent = "";
}

// A machine and the prize in it.
public class ServerProduct
{
    public long Id;
    public string ProductNo = "";
    public string Name = "";
    public int Price;
    public int Recover;
    public int Discount = -1;
    public string Status = "STANDBY";
    public List<string> Categories = new List<string>();

    public object ToJson()
    {
        return new
        {
            id = Id, productNo = ProductNo, name = Name, price = Price, recover = Recover, discount = Discount, status = Status,
            createTime = 1544003819233, updateTime = 1544003819233, deviceNo = "device-" + Id, deviceId = Id.ToString(),
            thumbnail = "/upload/save/" + ProductNo + ".png", detailPicture = "/upload/save/" + ProductNo + "-detail.png",
        };
    }
}

public class ServerCategoryGroup
{
    public long Id;
    public string Name = "";
    public Dictionary<string, string> Categories = new Dictionary<string, string>();   // id -> name
}

// One game the user played.
public class ServerRecord
{
    public long Id;
    public string ShopName = "";
    public long StartTime;
    public bool Won;
    public string Thumbnail = "";
}

// A prize in a user's bag (or in an order): a postal prize or, when CashCoupon, an e-voucher.
public class ServerPrize
{
    public long ProductId;
    public string ProductNo = "";
    public string Name = "";
    public string Picture = "";
    public string DetailPicture = "";
    public int RecyclePrice;
    public long CreateTime;
    public long Deadline;
    public string State = "USERCHECKPASS";
    public bool CashCoupon;
    public string SourceType = "play";
}

// A shipping order; Type is "NORMAIL" (processing), "DONE" (sent) or "IGNORED" (cancelled).
public class ServerOrder
{
    public string Id;
    public string OrderNo;
    public string Type = "NORMAIL";
    public long CreateTime;
    public long UpdateTime;
    public string FullName = "";
    public string Phone = "";
    public string Email = "";
    public string Address = "";
    public string Remark = "";
    public List<ServerPrize> Items = new List<ServerPrize>();
}

public class ServerAddress
{
    public int SlotId;
    public string FullName = "";
    public string Phone = "";
    public string Address = "";
    public string Email = "";
    public bool IsDefault;

    public object ToJson()
    {
        return new { slot_id = SlotId, full_name = FullName, phone = Phone, address = Address, email = Email, is_default = IsDefault };
    }
}

public class ServerBanner
{
    public long StartTime;
    public long EndTime;
    public int TapEventType;
    public string TapContent = "";
    public string ImgPath = "";
    public int Order;
}

// One login: an access token (with its expiry) and the refresh token that replaces it.
public class ServerSession
{
    public string UserId;
    public string AccessToken;
    public string RefreshToken;
    public DateTime Expires;
}

public static class ServerData
{
    // Handlers lock this while they read or change the state.
    public static readonly object Gate = new object();

    public static DateTime SeedTime;

    // validate.json
    public static string AppVersion;
    public static string AppVersionReview;
    public static string RedirectUrl;
    public static string MaintenanceUrl;
    public static int ServerStatus;
    public static string NoticeTitle;
    public static string NoticeDescription;
    public static int AvCustomMode;
    public static int AvrCustomMode;

    // getua
    public static string PartnerLink;

    // a path that answers 500 (as a dropped network fails), for tests
    public static string FailPath;

    // banner.json
    public static string BannerVersion;
    public static string BannerDomain;
    public static List<ServerBanner> Banners;

    // machines, their category groups
    public static List<ServerProduct> Products;
    public static List<ServerCategoryGroup> Groups;

    // the MCoin shop: its packs, the store transactions already credited, the redeem codes with their
    // coins and those already used
    public static List<ServerPack> Packs;
    public static HashSet<string> UsedTransactions;
    public static Dictionary<string, int> RedeemCodes;
    public static HashSet<string> UsedRedeemCodes;

    // members and their logins
    // the XPT web pages: the account the player signs in with there, or an error, or the page's close
    public static string WebXptAccount;
    public static int WebErrorCode;
    public static bool WebClosed;
    public static int NextXptAccount;

    public static int TokenSeconds;
    public static int NextUserId;
    public static Dictionary<string, ServerUser> Users;
    public static Dictionary<string, ServerSession> SessionsByAccess;
    public static Dictionary<string, ServerSession> SessionsByRefresh;

    static ServerData()
    {
        Reset();
    }

    public static void Reset()
    {
        lock (Gate)
        {
            SeedTime = DateTime.UtcNow;
            AppVersion = "1.0.0";
            AppVersionReview = "0.0.1";
            RedirectUrl = "https://www.app-site.example/update";
            MaintenanceUrl = "https://www.app-site.example/maintenance";
            ServerStatus = 1;
            NoticeTitle = "Maintenance";
            NoticeDescription = "The machines are being serviced.";
            AvCustomMode = 0;
            AvrCustomMode = 0;
            PartnerLink = "";
            FailPath = null;
            WebXptAccount = "xpt-demo";
            WebErrorCode = 0;
            WebClosed = false;
            NextXptAccount = 1;

            BannerVersion = "3";
            BannerDomain = "https://worker-v0202.membersvc.example/banner/";
            long start = Ms(SeedTime.AddDays(-1));
            long end = Ms(SeedTime.AddDays(30));
            Banners = new List<ServerBanner>
            {
                new ServerBanner { StartTime = start, EndTime = end, TapEventType = 1, TapContent = "https://www.app-site.example/news", ImgPath = "banner_01.png", Order = 1 },
                new ServerBanner { StartTime = start, EndTime = end, TapEventType = 1, TapContent = "https://www.app-site.example/events", ImgPath = "banner_02.png", Order = 2 },
                new ServerBanner { StartTime = start, EndTime = end, TapEventType = 0, TapContent = "", ImgPath = "banner_03.png", Order = 3 },
            };

            Groups = new List<ServerCategoryGroup>
            {
                new ServerCategoryGroup { Id = 1, Name = "Type", Categories = { ["plush"] = "Plush", ["figure"] = "Figures", ["gadget"] = "Gadgets" } },
                new ServerCategoryGroup { Id = 2, Name = "Theme", Categories = { ["animal"] = "Animals", ["space"] = "Space" } },
                new ServerCategoryGroup { Id = 3, Name = "Partners", Categories = { ["P100"] = "Harbour Toys" } },
            };
            string[] types = { "plush", "figure", "gadget" };
            string[] themes = { "animal", "space" };
            string[] states = { "STANDBY", "PLAYING", "STANDBY", "ABNORMAL" };
            Products = new List<ServerProduct>();
            for (int i = 1; i <= 24; i++)
            {
                Products.Add(new ServerProduct
                {
                    Id = 900000 + i, ProductNo = "PZ" + (100 + i), Name = char.ToUpper(types[i % 3][0]) + types[i % 3].Substring(1) + " " + themes[i % 2] + " #" + i,
                    Price = 50 + 10 * i, Recover = 500 + 100 * i, Discount = i % 5 == 0 ? 40 + 10 * i : -1, Status = states[i % 4],
                    Categories = i % 6 == 0 ? new List<string> { types[i % 3], themes[i % 2], "P100" } : new List<string> { types[i % 3], themes[i % 2] },
                });
            }

            Packs = new List<ServerPack>
            {
                new ServerPack
                {
                    PackId = 1, PackType = 0, StartTime = Ms(SeedTime.AddDays(-30)), EndTime = Ms(SeedTime.AddDays(365)), Products =
                    {
                        new ServerCoinProduct { ProductId = 101, NameKey = "Coins100", Price = 0.99, Base = 100, Bonus = 0, StoreInfo = "com.claw.coins100" },
                        new ServerCoinProduct { ProductId = 102, NameKey = "Coins200", Price = 1.99, Base = 200, Bonus = 20, StoreInfo = "com.claw.coins200" },
                        new ServerCoinProduct { ProductId = 103, NameKey = "Coins500", Price = 4.99, Base = 500, Bonus = 100, StoreInfo = "com.claw.coins500" },
                    },
                },
                new ServerPack
                {
                    PackId = 2, PackType = 1, StartTime = Ms(SeedTime.AddDays(-1)), EndTime = Ms(SeedTime.AddDays(7)), Products =
                    {
                        new ServerCoinProduct { ProductId = 201, NameKey = "Special1500", Price = 9.99, Base = 1000, Bonus = 500, PurchaseLimit = 1, StoreInfo = "com.claw.special1500" },
                    },
                },
            };
            UsedTransactions = new HashSet<string>();
            RedeemCodes = new Dictionary<string, int> { ["ABC123"] = 100, ["GIFT300"] = 300, ["WELCOME50"] = 50 };
            UsedRedeemCodes = new HashSet<string>();

            TokenSeconds = 86400;
            NextUserId = 10001;
            Users = new Dictionary<string, ServerUser>();
            SessionsByAccess = new Dictionary<string, ServerSession>();
            SessionsByRefresh = new Dictionary<string, ServerSession>();
        }
    }

    public static long Ms(DateTime time)
    {
        return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
    }

    // The user behind an account ref, created on first login; a partner given at login is bound
    // unless one already is.
    public static ServerUser FindOrCreateUser(string accRef, string partnerId)
    {
        lock (Gate)
        {
            ServerUser user = Users.Values.FirstOrDefault(u => u.AccRef == accRef);
            if (user == null)
            {
                user = new ServerUser { UserId = (NextUserId++).ToString(), AccRef = accRef };
                for (int i = 0; i < 12; i++)
                {
                    ServerProduct product = Products[i % Products.Count];
                    user.Records.Add(new ServerRecord { Id = i + 1, ShopName = product.Name, StartTime = Ms(SeedTime.AddHours(-i)), Won = i % 3 == 0, Thumbnail = "/upload/save/" + product.ProductNo + ".png" });
                }
                SeedBag(user);
                user.Mails.Add(new ServerMail { MailId = 1, Title = "Welcome", Message = "Welcome to the claw machines!", ExpiryTime = Ms(SeedTime.AddDays(30)), HasRead = true });
                user.Mails.Add(new ServerMail { MailId = 2, Title = "Daily gift", Message = "Here are some coins.", ExpiryTime = Ms(SeedTime.AddDays(7)), AttachType = 1, AttachContent = "50" });
                user.Mails.Add(new ServerMail { MailId = 3, Title = "New machines", Message = "Try the new space prizes.", ExpiryTime = Ms(SeedTime.AddDays(14)) });
                Users[user.UserId] = user;
            }
            if (user.BindedPartnerId == "")
            {
                user.BindedPartnerId = partnerId ?? "";
            }
            return user;
        }
    }

    // Six postal prizes (products 1..6), two e-vouchers and two past orders; ids derive from the user number.
    static void SeedBag(ServerUser user)
    {
        long number = long.Parse(user.UserId);
        string[] states = { "USERCHECKPASS", "USERCHECKPASS", "INIT", "USERCHECKPASS", "CHECKFAIL", "USERCHECKPASS" };
        for (int i = 0; i < 6; i++)
        {
            user.Bag.Add(Prize(number, i, Products[i], states[i]));
        }
        user.Bag.Add(new ServerPrize { ProductId = PrizeId(number, 6), ProductNo = "CV100", Name = "Voucher 100", RecyclePrice = 10, CashCoupon = true });
        user.Bag.Add(new ServerPrize { ProductId = PrizeId(number, 7), ProductNo = "CV200", Name = "Voucher 200", RecyclePrice = 20, CashCoupon = true });
        for (int i = 0; i < 8; i++)
        {
            ServerPrize prize = user.Bag[i];
            prize.Picture = "/upload/save/" + prize.ProductNo + ".png";
            prize.DetailPicture = "/upload/save/" + prize.ProductNo + "-detail.png";
            prize.CreateTime = Ms(SeedTime.AddHours(-1 - i));
            prize.Deadline = Ms(SeedTime.AddDays(3 + i));
        }
        ServerOrder done = NewOrder(user, "Alex Chen", "0912345678", "alex@example.com", "12 Harbour Road, Taipei", Ms(SeedTime.AddDays(-5)));
        done.Type = "DONE";
        done.UpdateTime = Ms(SeedTime.AddDays(-4));
        done.Remark = "Delivered by courier";
        done.Items.AddRange(new[] { Prize(number, 8, Products[6], "USERCHECKPASS"), Prize(number, 9, Products[7], "USERCHECKPASS") });
        ServerOrder ignored = NewOrder(user, "Alex Chen", "0912345678", "alex@example.com", "99 Nowhere Lane", Ms(SeedTime.AddDays(-2)));
        ignored.Type = "IGNORED";
        ignored.UpdateTime = Ms(SeedTime.AddDays(-1));
        ignored.Remark = "Address unreachable";
        ignored.Items.Add(Prize(number, 10, Products[8], "USERCHECKPASS"));
    }

    static long PrizeId(long userNumber, int n)
    {
        return 4749118109107656700 + userNumber * 100 + n;
    }

    static ServerPrize Prize(long userNumber, int n, ServerProduct product, string state)
    {
        return new ServerPrize
        {
            ProductId = PrizeId(userNumber, n), ProductNo = product.ProductNo, Name = product.Name, RecyclePrice = product.Recover / 10, State = state,
            Picture = "/upload/save/" + product.ProductNo + ".png", DetailPicture = "/upload/save/" + product.ProductNo + "-detail.png",
        };
    }

    // Adds an order ("NORMAIL", no items yet) to the user; its id and number derive from the user number.
    public static ServerOrder NewOrder(ServerUser user, string fullName, string phone, string email, string address, long time)
    {
        long number = long.Parse(user.UserId) * 1000 + user.Orders.Count + 1;
        ServerOrder order = new ServerOrder
        {
            Id = number.ToString(), OrderNo = "SO" + number, CreateTime = time, UpdateTime = time, FullName = fullName, Phone = phone, Email = email, Address = address,
        };
        user.Orders.Add(order);
        return order;
    }

    public static ServerSession IssueTokens(string userId)
    {
        lock (Gate)
        {
            ServerSession session = new ServerSession
            {
                UserId = userId,
                AccessToken = Guid.NewGuid().ToString("N"),
                RefreshToken = Guid.NewGuid().ToString("N"),
                Expires = DateTime.UtcNow.AddSeconds(TokenSeconds),
            };
            SessionsByAccess[session.AccessToken] = session;
            SessionsByRefresh[session.RefreshToken] = session;
            return session;
        }
    }

    // Replaces the login behind refreshToken with a new one; null when the refresh token is unknown.
    public static ServerSession Refresh(string refreshToken)
    {
        lock (Gate)
        {
            if (refreshToken == null || !SessionsByRefresh.TryGetValue(refreshToken, out ServerSession old))
            {
                return null;
            }
            SessionsByAccess.Remove(old.AccessToken);
            SessionsByRefresh.Remove(old.RefreshToken);
            return IssueTokens(old.UserId);
        }
    }

    // The user behind a live access token, or null when unknown or expired.
    public static ServerUser UserForToken(string accessToken)
    {
        lock (Gate)
        {
            if (accessToken == null || !SessionsByAccess.TryGetValue(accessToken, out ServerSession session))
            {
                return null;
            }
            if (session.Expires <= DateTime.UtcNow)
            {
                return null;
            }
            return Users.GetValueOrDefault(session.UserId);
        }
    }

    // Drops the login behind a refresh token, so refreshing it is refused.
    public static void ExpireRefreshToken(string refreshToken)
    {
        lock (Gate)
        {
            if (SessionsByRefresh.TryGetValue(refreshToken, out ServerSession session))
            {
                SessionsByAccess.Remove(session.AccessToken);
                SessionsByRefresh.Remove(refreshToken);
            }
        }
    }
}
