// Stand-in for the game's HTTP backend: the product host (machine search, category groups, one
// machine, bookmarked machines, play records) and the product pictures.
using Microsoft.Extensions.Primitives;

public static class ProductEndpoints
{
    // The product host's envelope: errCode 0 and a page of items.
    internal static IResult Page<T>(IEnumerable<T> items, HttpRequest request, Func<T, object> json)
    {
        int index = int.TryParse(request.Query["pageIndex"], out int i) ? i : 1;
        int size = int.TryParse(request.Query["pageSize"], out int s) ? s : 10;
        if (index < 1 || size < 1)
        {
            return Reply.Ok(new { errCode = 10000, errMessage = "bad page" });
        }
        List<T> all = items.ToList();
        return Reply.Ok(new { errCode = 0, errMessage = (string)null, data = new { total = all.Count, list = all.Skip((index - 1) * size).Take(size).Select(json).ToList() } });
    }

    public static void Map(WebApplication app)
    {
        // Each group= value lists category ids of which a machine must have one; "-1" stands for none.
        app.MapGet("/base/product/search", (HttpRequest request) =>
        {
            int min = int.TryParse(request.Query["priceMin"], out int a) ? a : 0;
            int max = int.TryParse(request.Query["priceMax"], out int b) ? b : 9999;
            List<string[]> groups = request.Query["group"].Where(g => g != "-1").Select(g => g.Split(',', StringSplitOptions.RemoveEmptyEntries)).Where(g => g.Length > 0).ToList();
            lock (ServerData.Gate)
            {
                if (min > max || groups.Any(g => g.Any(id => !ServerData.Groups.Any(x => x.Categories.ContainsKey(id)))))
                {
                    return Reply.Ok(new { errCode = 10000, errMessage = "bad filter" });
                }
                return Page(ServerData.Products.Where(p => p.Price >= min && p.Price <= max && groups.All(g => g.Any(p.Categories.Contains))), request, p => p.ToJson());
            }
        });

        app.MapGet("/base/categoryGroup/page", () =>
        {
            lock (ServerData.Gate)
            {
                return Reply.Ok(new
                {
                    errCode = 0,
                    data = new { list = ServerData.Groups.Select(g => new { id = g.Id, name = g.Name, categoryList = g.Categories.Select(c => new { id = c.Key, name = c.Value }).ToList() }).ToList() },
                });
            }
        });

        app.MapGet("/base/product/getUserkeepProductNo", (HttpRequest request) =>
        {
            string[] numbers = request.Query["productNos"].ToString().Split(',');
            lock (ServerData.Gate)
            {
                return Page(ServerData.Products.Where(p => numbers.Contains(p.ProductNo)), request, p => p.ToJson());
            }
        });

        app.MapGet("/base/product/{id}", (long id) =>
        {
            lock (ServerData.Gate)
            {
                ServerProduct product = ServerData.Products.FirstOrDefault(p => p.Id == id);
                if (product == null)
                {
                    return Reply.Ok(new { errCode = 10000, message = "no such product" });
                }
                return Reply.Ok(new { errCode = 0, message = "", data = product.ToJson() });
            }
        });

        app.MapGet("/base/game/getGrabDollGameByUserId", (HttpRequest request) =>
        {
            lock (ServerData.Gate)
            {
                ServerUser user = ServerData.Users.GetValueOrDefault(request.Query["userId"].ToString());
                if (user == null)
                {
                    return Reply.Ok(new { errCode = 10000, errMessage = "no such user" });
                }
                return Page(user.Records.OrderByDescending(r => r.StartTime), request, r => new
                {
                    id = r.Id, state = 1, shopName = r.ShopName, startTime = r.StartTime, status = r.Won, videoPath = "", thumbnail = r.Thumbnail,
                });
            }
        });

        app.MapGet("/upload/{**path}", (string path) => Results.Bytes(Images.Png(240, 240), "image/png"));
    }
}
