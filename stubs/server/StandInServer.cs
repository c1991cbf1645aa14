// Stand-in for the game's HTTP backend: starts the in-memory server and holds the shared reply helpers.
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

public static class StandInServer
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    // Builds the app, maps every endpoint and starts listening; url may end in port 0.
    public static WebApplication Start(string url)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(url);
        WebApplication app = builder.Build();
        app.Use((context, next) => context.Request.Path == ServerData.FailPath ? Results.StatusCode(500).ExecuteAsync(context) : next(context));
        InfoEndpoints.Map(app);
        MemberEndpoints.Map(app);
        ProductEndpoints.Map(app);
        WebEndpoints.Map(app);
        MailEndpoints.Map(app);
        BagEndpoints.Map(app);
        RechargeEndpoints.Map(app);
        app.StartAsync().Wait();
        Console.WriteLine("stand-in server listening on " + Address(app));
        return app;
    }

    // The real bound base URL, without a trailing slash.
    public static string Address(WebApplication app)
    {
        IServerAddressesFeature feature = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
        return feature.Addresses.First().TrimEnd('/');
    }
}

internal static class Program
{
    static void Main(string[] args)
    {
        string url = StandInServer.DefaultUrl;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--urls" && i + 1 < args.Length)
            {
                url = args[i + 1];
            }
            else if (args[i].StartsWith("--urls="))
            {
                url = args[i].Substring("--urls=".Length);
            }
        }
        WebApplication app = StandInServer.Start(url);
        app.WaitForShutdownAsync().Wait();
    }
}

// Shared helpers for the endpoint files.
internal static class Reply
{
    // Names are written exactly as declared (no camel-casing).
    public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        PropertyNamingPolicy = null,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver(),
    };

    public static IResult Ok(object body)
    {
        return Results.Json(body, Options);
    }

    public static IResult Error(int status, int errCode, string message)
    {
        return Results.Json(new { errCode = errCode, message = message }, Options, statusCode: status);
    }

    // Reads a JSON object body (any content type) as name -> text; empty or bad bodies give an empty map.
    public static async Task<Dictionary<string, string>> Body(HttpRequest request)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        string text = await new StreamReader(request.Body).ReadToEndAsync();
        try
        {
            using JsonDocument document = JsonDocument.Parse(text);
            foreach (JsonProperty property in document.RootElement.EnumerateObject())
            {
                JsonValueKind kind = property.Value.ValueKind;
                fields[property.Name] = kind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
            }
        }
        catch (Exception)
        {
        }
        return fields;
    }

    // A new login for the user: its tokens, as the member host's login calls answer.
    public static IResult Login(ServerUser user)
    {
        ServerSession session = ServerData.IssueTokens(user.UserId);
        return Ok(new
        {
            user_id = user.UserId,
            access_token = session.AccessToken,
            token_type = "Bearer",
            expires_in = ServerData.TokenSeconds,
            refresh_token = session.RefreshToken,
        });
    }

    // Resolves the user from "Authorization: Bearer <token>" and runs action under the data lock, or answers 401.
    public static IResult WithUser(HttpContext context, Func<ServerUser, IResult> action)
    {
        string header = context.Request.Headers.Authorization.ToString();
        string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
        lock (ServerData.Gate)
        {
            ServerUser user = ServerData.UserForToken(token);
            if (user == null)
            {
                return Error(401, 10007, "unauthorized");
            }
            return action(user);
        }
    }
}
