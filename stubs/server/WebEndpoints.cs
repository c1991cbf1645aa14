// Stand-in for the game's HTTP backend: the XPT account's web pages as the web view loads them.
// Each answers at once with the callback its script would send ({"callback", "message"}): the
// account the player signs in with is ServerData.WebXptAccount (registering makes a new one), or
// the page's error, or its close. Also the shop's nonce and the plain rules and policy pages.
using System.Text.Json;

public static class WebEndpoints
{
    internal static IResult Page(string callback, object message)
    {
        return Reply.Ok(new { callback = callback, message = JsonSerializer.Serialize(message, Reply.Options) });
    }

    // What the page's script answers for an account, or for the error the player met there.
    static IResult Answer(string callback, string xptAccount)
    {
        if (ServerData.WebClosed)
        {
            return Reply.Ok(new { callback = "mcWebCloseCb" });
        }
        if (ServerData.WebErrorCode != 0)
        {
            return Page(callback, new { status = 400, error_code = ServerData.WebErrorCode, message = "Wrong XPT password", error_message = "Wrong XPT password", xpt_acc_ref = "" });
        }
        return Page(callback, new { status = 200, error_code = 0, message = "", error_message = "", xpt_acc_ref = xptAccount });
    }

    static string NewAccount()
    {
        return "xpt-" + ServerData.NextXptAccount++;
    }

    // Signing in on the XPT page: the account's game user, bound to it.
    static IResult Landing(string xptAccount)
    {
        lock (ServerData.Gate)
        {
            if (ServerData.WebErrorCode == 0 && !ServerData.WebClosed)
            {
                ServerData.FindOrCreateUser(xptAccount, "").IsXptBinded = true;
            }
            return Answer("mcWebLandingCb", xptAccount);
        }
    }

    // Binding the bearer's user to the account, or switching to the user who already has it.
    static IResult Binding(string bearer, string xptAccount)
    {
        lock (ServerData.Gate)
        {
            ServerUser user = ServerData.UserForToken(bearer);
            if (user == null)
            {
                return Reply.Error(401, 10007, "unauthorized");
            }
            ServerUser owner = ServerData.Users.Values.FirstOrDefault(u => u.AccRef == xptAccount);
            if (owner != null && owner != user)
            {
                return Answer("mcWebSwitchUserCb", xptAccount);
            }
            if (ServerData.WebErrorCode == 0 && !ServerData.WebClosed)
            {
                user.AccRef = xptAccount;
                user.IsXptBinded = true;
            }
            return Answer("mcWebBindingCb", xptAccount);
        }
    }

    public static void Map(WebApplication app)
    {
        app.MapGet("/web/mighty/loginwithxpt", () => Landing(ServerData.WebXptAccount));
        app.MapGet("/web/mighty/registeracc", () => Landing(NewAccount()));
        app.MapGet("/web/mighty/bindloginxptacc", (string bearer) => Binding(bearer, ServerData.WebXptAccount));
        app.MapGet("/web/mighty/bindregisterxptacc", (string bearer) => Binding(bearer, NewAccount()));

        app.MapPost("/public/v1/shopCreateNonce", (HttpContext context) => Reply.WithUser(context, user => Reply.Ok(new { status = 200, error_code = 0, nonce = Guid.NewGuid().ToString("N") })));

        foreach (string page in new[] { "/tnc", "/policy", "/tutorials" })
        {
            app.MapGet(page, () => Results.Content("<html><body><h1>" + page.TrimStart('/') + "</h1></body></html>", "text/html"));
        }
    }
}
