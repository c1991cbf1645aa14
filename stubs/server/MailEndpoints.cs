// Stand-in for the game's HTTP backend: the mailbox (list, content, attachment, delete, unread count).
public static class MailEndpoints
{
    static object Row(ServerMail m)
    {
        return new { mail_id = m.MailId, title = m.Title, expiry_time = m.ExpiryTime, has_read = m.HasRead, attach_type = m.AttachType, attach_claimed = m.AttachClaimed };
    }

    // Runs action on the bearer's mail named by "mail-id" (query or body), or answers errCode 10000.
    // (Its endpoints take the HttpRequest: a handler of HttpContext alone returning a Task would be
    // taken for a RequestDelegate and its result dropped.)
    static async Task<IResult> WithMail(HttpContext context, Func<ServerUser, ServerMail, IResult> action)
    {
        string id = context.Request.Query["mail-id"];
        if (HttpMethods.IsPost(context.Request.Method))
        {
            id = (await Reply.Body(context.Request)).GetValueOrDefault("mail-id");
        }
        return Reply.WithUser(context, user =>
        {
            ServerMail mail = user.Mails.FirstOrDefault(m => m.MailId.ToString() == id);
            return mail == null ? Reply.Ok(new { errCode = 10000, message = "no such mail" }) : action(user, mail);
        });
    }

    public static void Map(WebApplication app)
    {
        app.MapGet("/public/v1/getUnreadMailCount", (HttpContext context) => Reply.WithUser(context, user => Reply.Ok(new { errCode = 0, num_unread = user.Mails.Count(m => !m.HasRead) })));

        app.MapGet("/public/v1/getMailList", (HttpContext context) => Reply.WithUser(context, user =>
        {
            int page = int.TryParse(context.Request.Query["page-id"], out int p) ? p : 1;
            int size = int.TryParse(context.Request.Query["page-size"], out int z) ? z : 10;
            if (page < 1 || size < 1)
            {
                return Reply.Ok(new { errCode = 10000, message = "bad page" });
            }
            int pages = (user.Mails.Count + size - 1) / size;
            return Reply.Ok(new { errCode = 0, page_id = page, total_page = pages, mail_data = user.Mails.Skip((page - 1) * size).Take(size).Select(Row).ToList() });
        }));

        app.MapGet("/public/v1/getMailContent", (HttpRequest request) => WithMail(request.HttpContext, (user, m) =>
        {
            m.HasRead = true;
            return Reply.Ok(new { errCode = 0, mail_id = m.MailId, title = m.Title, message = m.Message, expiry_time = m.ExpiryTime, has_read = m.HasRead, attach_type = m.AttachType, attach_claimed = m.AttachClaimed, attach_content = m.AttachContent });
        }));

        app.MapPost("/public/v1/claimMailAttachment", (HttpRequest request) => WithMail(request.HttpContext, (user, m) =>
        {
            if (m.AttachType != 1 || m.AttachClaimed)
            {
                return Reply.Ok(new { errCode = 10000, message = "nothing to claim" });
            }
            m.AttachClaimed = true;
            user.MCoin += int.Parse(m.AttachContent);
            return Reply.Ok(new { errCode = 0 });
        }));

        app.MapPost("/public/v1/deleteMail", (HttpRequest request) => WithMail(request.HttpContext, (user, m) =>
        {
            user.Mails.Remove(m);
            return Reply.Ok(new { errCode = 0 });
        }));

        app.MapPost("/public/v1/deleteAllMail", (HttpContext context) => Reply.WithUser(context, user =>
        {
            user.Mails.RemoveAll(m => m.HasRead && (m.AttachType == 0 || m.AttachClaimed));
            return Reply.Ok(new { errCode = 0 });
        }));
    }
}
