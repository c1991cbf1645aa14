// Stand-in for the game's HTTP backend: member login, token refresh, user info, support accounts and
// partner binding.
public static class MemberEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/public/v1/registerOrLoginUser", async (HttpRequest request) =>
        {
            Dictionary<string, string> body = await Reply.Body(request);
            string accRef = body.GetValueOrDefault("acc-ref");
            if (string.IsNullOrEmpty(accRef))
            {
                return Reply.Error(400, 10002, "acc-ref is missing");
            }
            ServerUser user = ServerData.FindOrCreateUser(accRef, body.GetValueOrDefault("partner-id"));
            return Reply.Login(user);
        });

        app.MapPost("/public/v1/refreshToken", async (HttpRequest request) =>
        {
            Dictionary<string, string> body = await Reply.Body(request);
            ServerSession session = ServerData.Refresh(body.GetValueOrDefault("refresh-token"));
            if (session == null)
            {
                return Reply.Error(400, 10008, "login expired");
            }
            return Reply.Ok(new
            {
                access_token = session.AccessToken,
                token_type = "Bearer",
                expires_in = ServerData.TokenSeconds,
                refresh_token = session.RefreshToken,
            });
        });

        app.MapGet("/public/v1/getUserInfo", (HttpContext context) => Reply.WithUser(context, user => Reply.Ok(new
        {
            errCode = 0,
            is_xpt_binded = user.IsXptBinded,
            m_coin = user.MCoin,
            is_paid_user = user.IsPaidUser,
            latest_slot_id = user.LatestSlotId,
            binded_partner_id = user.BindedPartnerId,
            addresses = user.Addresses.Select(a => a.ToJson()).ToList(),
        })));


        // Support: whether the user has a support account, and registering one; an e-mail another
        // user registered is refused.
        app.MapPost("/public/v1/checkIsZendeskUserRegistered", (HttpContext context) => Reply.WithUser(context, user => Reply.Ok(new
        {
            status = 200, error_code = 0, registered = user.ZendeskEmail != "" ? "true" : "false",
        })));

        app.MapPost("/public/v1/registerZendeskUserInfo", async (HttpRequest request) =>
        {
            Dictionary<string, string> body = await Reply.Body(request);
            string email = body.GetValueOrDefault("email") ?? "";
            return Reply.WithUser(request.HttpContext, user =>
            {
                if (email == "" || string.IsNullOrEmpty(body.GetValueOrDefault("user-name")))
                {
                    return Reply.Error(400, 10002, "user-name and email are needed");
                }
                if (ServerData.Users.Values.Any(u => u != user && u.ZendeskEmail == email))
                {
                    return Reply.Ok(new { errCode = 30074, message = "Email已存在" });
                }
                user.ZendeskEmail = email;
                return Reply.Ok(new { errCode = 0 });
            });
        });

        app.MapPost("/public/v1/bindPartner", async (HttpContext context) =>
        {
            string partnerId = (await Reply.Body(context.Request)).GetValueOrDefault("partner-id");
            return Reply.WithUser(context, user =>
            {
                if (string.IsNullOrEmpty(partnerId))
                {
                    return Reply.Error(400, 10002, "partner-id is missing");
                }
                user.BindedPartnerId = partnerId;
                return Reply.Ok(new { errCode = 0 });
            });
        });
    }
}
