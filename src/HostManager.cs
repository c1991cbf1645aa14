/// <summary>
/// Holds the service hosts as mutable static fields that request code reads at call time, and
/// switches them as a set between built-in environments or user-supplied values. The ChangeTo
/// methods overwrite the fields in place, so requests built after a switch use the new hosts.
/// ChangeToLocal reads the four keys saved by SaveHost and falls back to built-in values for any
/// that come back empty. Only liveHost, gameHost, productHost and memberHost are persisted, and the
/// other hosts keep whatever the last preset set.
/// </summary>
public class HostManager
{
    private const string LIVEHOST_KEY = "HostManager.LiveHost";
    private const string GAMEHOST_KEY = "HostManager.GameHost";
    private const string PRODUCTHOST_KEY = "HostManager.ProductHost";
    private const string MEMBERHOST_KEY = "HostManager.MemberHost";

    public static string liveHost = "live.livesvc.example";
    public static string gameHost = "gameapp.gamesvc.example";
    public static string productHost = "https://webapp.productsvc.example";
    public static string memberHost = "https://worker.membersvc.example";
    public static string mailBoxHost = "https://surfer.membersvc.example";
    public static string transactionHost = "https://acquire.membersvc.example";
    public static string validateHost = "https://update.membersvc.example";
    public static string xptIoHost = "https://xpt.io";

    /// <summary>
    /// Set to false by ChangeToLocal and SaveHost, and to true by each preset method.
    /// </summary>
    public static bool isOTE = true;

    public static void ChangeToOTE()
    {
        isOTE = true;

        liveHost = "live.livesvc.example";
        gameHost = "gameapp.gamesvc.example";
        productHost = "https://webapp.productsvc.example";
        memberHost = "https://worker.membersvc.example";
        mailBoxHost = "https://surfer.membersvc.example";
        transactionHost = "https://acquire.membersvc.example";
        validateHost = "https://update.membersvc.example";
    }

    public static void ChangeToStaging()
    {
        isOTE = true;

        liveHost = "live-stg.livesvc.example";
        gameHost = "gameapp-stg.gamesvc.example";
        productHost = "https://webapp-stg.productsvc.example";
        memberHost = "https://worker-stg.membersvc.example";
        mailBoxHost = "https://surfer-stg.membersvc.example";
        transactionHost = "https://acquire-stg.membersvc.example";
        validateHost = "https://update-stg.membersvc.example";
    }

    public static void ChangeToReview()
    {
        isOTE = true;

        liveHost = "live-v0202.livesvc.example";
        gameHost = "gameapp-v0202.gamesvc.example";
        productHost = "https://webapp-v0202.productsvc.example";
        memberHost = "https://worker-v0202.membersvc.example";
        mailBoxHost = "https://surfer-v0202.membersvc.example";
        transactionHost = "https://acquire-v0202.membersvc.example";
        validateHost = "https://update.membersvc.example";
    }

    public static void ChangeToLocal()
    {
        isOTE = false;

        // Each host left null or empty by the cache is replaced below one at a time, so a partly
        // saved set mixes saved and built-in hosts.
        liveHost = CacheHelper.GetString(LIVEHOST_KEY);
        gameHost = CacheHelper.GetString(GAMEHOST_KEY);
        productHost = CacheHelper.GetString(PRODUCTHOST_KEY);
        memberHost = CacheHelper.GetString(MEMBERHOST_KEY);
        if (string.IsNullOrEmpty(liveHost))
        {
            liveHost = "192.168.0.241";
        }
        if (string.IsNullOrEmpty(gameHost))
        {
            gameHost = "192.168.0.174";
        }
        if (string.IsNullOrEmpty(productHost))
        {
            productHost = "192.168.0.184:8087";
        }
        if (string.IsNullOrEmpty(memberHost))
        {
            memberHost = "https://worker.membersvc.example";
        }
    }

    /// <summary>
    /// Applies the four hosts immediately and persists them under their keys so a later
    /// ChangeToLocal restores them. Values are stored as given, with no format check.
    /// </summary>
    public static void SaveHost(string live, string game, string product, string member)
    {
        isOTE = false;

        liveHost = live;
        gameHost = game;
        productHost = product;
        memberHost = member;
        CacheHelper.Save(LIVEHOST_KEY, live);
        CacheHelper.Save(GAMEHOST_KEY, game);
        CacheHelper.Save(PRODUCTHOST_KEY, product);
        CacheHelper.Save(MEMBERHOST_KEY, member);
    }
}
