// Stand-in for the game's HTTP backend: the MCoin shop (packs, purchase counts, store receipts), the
// Braintree test screen's login and the redeem-code page.
using System.Text.Json;

public static class RechargeEndpoints
{
    // The "productId" of a purchase's data as Google Play gives it (a JSON object, sent URL-escaped),
    // or null when the receipt is not that. '+' is a space as WWW.EscapeURL writes one.
    static string ReceiptProduct(string receipt)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(Uri.UnescapeDataString((receipt ?? "").Replace('+', ' ')));
            JsonElement root = document.RootElement;
            return root.ValueKind == JsonValueKind.Object && root.TryGetProperty("productId", out JsonElement id) && id.ValueKind == JsonValueKind.String ? id.GetString() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static void Map(WebApplication app)
    {
        // The packs on sale now (store-type 1 or 2).
        app.MapGet("/public/v1/getMCoinProductList", (HttpContext context) => Reply.WithUser(context, user =>
        {
            string store = context.Request.Query["store-type"];
            if (store != "1" && store != "2")
            {
                return Reply.Ok(new { errCode = 10000, message = "bad store type" });
            }
            long now = ServerData.Ms(DateTime.UtcNow);
            return Reply.Ok(new
            {
                errCode = 0,
                packs = ServerData.Packs.Where(p => p.StartTime <= now && now < p.EndTime)
                    .Select(p => new { pack_id = p.PackId, pack_type = p.PackType, start_time = p.StartTime, end_time = p.EndTime, products = p.Products.Select(x => x.ToJson()).ToList() }).ToList(),
            });
        }));

        app.MapGet("/public/v1/getUserPurchase", (HttpContext context) => Reply.WithUser(context, user =>
        {
            string ids = context.Request.Query["product-ids"];
            List<int> asked = (ids ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Where(s => int.TryParse(s, out _)).Select(int.Parse).ToList();
            return Reply.Ok(new { errCode = 0, purchase_counts = asked.Select(id => new { product_id = id, purchase_count = user.Purchases.GetValueOrDefault(id) }).ToList() });
        }));

        // A store purchase, credited once per transaction. A refusal is HTTP 400, whose errCode the
        // client reads as the API code errCode * 100: 40003 unknown product, 40005 transaction already
        // credited, 40011 (API_RESPONSE_ERROR_40011) receipt unreadable or not for the product.
        app.MapPost("/transaction/v1/verifyReceipt", async (HttpRequest request) =>
        {
            Dictionary<string, string> body = await Reply.Body(request);
            string storeId = body.GetValueOrDefault("product-id") ?? "";
            string transaction = body.GetValueOrDefault("transaction-id") ?? "";
            string receiptProduct = ReceiptProduct(body.GetValueOrDefault("receipt"));
            return Reply.WithUser(request.HttpContext, user =>
            {
                ServerCoinProduct product = ServerData.Packs.SelectMany(p => p.Products).FirstOrDefault(p => p.StoreInfo == storeId);
                if (product == null)
                {
                    return Reply.Error(400, 40003, "unknown product");
                }
                if (ServerData.UsedTransactions.Contains(transaction))
                {
                    return Reply.Error(400, 40005, "transaction already used");
                }
                if (transaction == "" || receiptProduct != storeId)
                {
                    return Reply.Error(400, 40011, "receipt verification failed");
                }
                ServerData.UsedTransactions.Add(transaction);
                user.MCoin += product.Base + product.Bonus;
                user.Purchases[product.ProductId] = user.Purchases.GetValueOrDefault(product.ProductId) + 1;
                user.IsPaidUser = true;
                return Reply.Ok(new { errCode = 0 });
            });
        });

        // The Braintree test screen's login: the udid is the account ref.
        app.MapPost("/public/v1/loginUser", async (HttpRequest request) =>
        {
            string udid = (await Reply.Body(request)).GetValueOrDefault("udid");
            if (string.IsNullOrEmpty(udid))
            {
                return Reply.Error(400, 10002, "udid is missing");
            }
            ServerUser user = ServerData.FindOrCreateUser(udid, "");
            return Reply.Login(user);
        });

        // The redeem-code page: opened, it is the form for a code; the form posts back here. A seeded
        // unused code (ServerData.RedeemCodes) credits its coins to the token's user once and answers
        // with the callback the page's script sends; an unknown (70001) or used (70002) code is shown
        // on the page, which stays open.
        app.MapGet("/redeem/index.html", (HttpContext context) =>
            ServerData.UserForToken(context.Request.Query["access_token"]) == null ? Reply.Error(401, 10007, "unauthorized") : RedeemForm(""));

        app.MapPost("/redeem/index.html", async (HttpContext context) =>
        {
            string code = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync())["code"].ToString() : "";
            lock (ServerData.Gate)
            {
                ServerUser user = ServerData.UserForToken(context.Request.Query["access_token"]);
                if (user == null)
                {
                    return Reply.Error(401, 10007, "unauthorized");
                }
                if (!ServerData.RedeemCodes.TryGetValue(code, out int coins))
                {
                    return RedeemForm("70001 This code does not exist.");
                }
                if (!ServerData.UsedRedeemCodes.Add(code))
                {
                    return RedeemForm("70002 This code has already been used.");
                }
                user.MCoin += coins;
                return WebEndpoints.Page("mcRedeemCodeSuccessCb", new { status = 200, error_code = 0, message = "", m_coin = coins });
            }
        });
    }

    static IResult RedeemForm(string error)
    {
        return Results.Content("<html><body><p>" + error + "</p><form method=\"post\"><input name=\"code\"><button>Redeem</button></form></body></html>", "text/html");
    }
}
