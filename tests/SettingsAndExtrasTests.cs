/*
 * Covers the settings screen, the host-selection screen, the Facebook menu scene, help-center
 * support and WebCacheImage, each driven through the harness's presses and frame steps. Settings
 * tests start from Home as a guest through OpenSettings. Scene changes are awaited with RunUntil
 * on ActiveScene before the next press. Results are read from the cache, the web view's shown URL,
 * Application.OpenedUrls, Screen text and server-side users.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZendeskSDK;

public class SettingsAndExtrasTests : Harness
{
    /// <summary>
    /// FirstOrDefault gives null until the settings scene has its controller, and the RunUntil
    /// waits below rely on that.
    /// </summary>
    static SettingViewController Settings { get { return All<SettingViewController>().FirstOrDefault(); } }

    // Home as a guest, then the settings screen from the bottom bar.
    void OpenSettings()
    {
        Home();
        Press("ButtonSetting");
        RunUntil(() => ActiveScene == "SettingScene" && Settings != null);
        Frames(2);
    }

    [Fact]
    public void SettingsMuteLinksGuestStartAndLogout()
    {
        OpenSettings();
        AudioSource music = Find<AudioSource>("AudioSource(Clone)");
        Assert.True(music.isPlaying);
        Press("buttonMusic");
        // SoundStatus true means muted. The first press sets it, swaps in OffImage and stops the
        // music; the second press reverses all three.
        Assert.True(CacheHelper.GetBool("SoundStatus"));
        Assert.Equal(Settings.OffImage, Settings.imageSound.sprite);
        Assert.True(Settings.musicIconClose.gameObject.activeSelf);
        Assert.False(music.isPlaying);
        Press("buttonMusic");
        Assert.False(CacheHelper.GetBool("SoundStatus"));
        Assert.Equal(Settings.OnImage, Settings.imageSound.sprite);
        Assert.True(music.isPlaying);

        Press("buttonPrivacyPolicy");
        Assert.Equal("https://site.example/policy/", UiWebViewPlugin.Showing);
        Press("buttonRules");
        Assert.Equal("https://site.example/tnc/", UiWebViewPlugin.Showing);
        Press("buttonContact");
        // Contact opens exactly one external URL.
        Assert.Single(Application.OpenedUrls);

        Press("buttonStart");
        // buttonStart signs in as a guest and lands on UserInfoScene, and the new token maps to a
        // server user.
        RunUntil(() => UserManager.hasLogin && ActiveScene == "UserInfoScene");
        Assert.NotNull(ServerData.UserForToken(HttpHelper.access_token));
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.SETTING_SCENE);
        RunUntil(() => ActiveScene == "SettingScene" && Settings != null && Settings.aboutView.activeSelf);
        Frames(2);
        Press("buttonLogout");
        RunUntil(() => !UserManager.hasLogin && ActiveScene == "HomeScene");
    }

    [Fact]
    public void SettingsXptLoginAndTheBarLeadWhereHomesDoes()
    {
        OpenSettings();
        Press("ButtonBookmark");
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Assert.Equal("SettingScene", ActiveScene);
        // DimBg dismisses the popup so the settings buttons can be pressed again. buttonLogin then
        // signs in with the XPT account and opens UserInfoScene.
        Press("DimBg");
        Press("buttonLogin");
        RunUntil(() => UserManager.hasLogin && UserManager.GetUser().accRef == "xpt-demo" && ActiveScene == "UserInfoScene");
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.SETTING_SCENE);
        RunUntil(() => ActiveScene == "SettingScene" && Settings != null);
        Frames(2);
        Press("ButtonIAP");
        RunUntil(() => ActiveScene == "RechargeScene");
    }

    [Fact]
    public void SupportReachesZendeskAndItsAccountsAnswerFromTheServer()
    {
        ServerUser user = SignedIn();
        Home();
        Singleton<ZendeskController>.Instance.Init().ShowHelpCenterWithOptions();
        // Init sets the signed-in user id as the identity. The help-center request text starts
        // with lines for the user id, the app version and the OS version.
        Assert.Contains("identity " + user.UserId, ZDKConfig.Requests);
        string help = ZDKConfig.Requests.Single(r => r.StartsWith("help center: "));
        Assert.StartsWith("help center: UID: " + user.UserId + "\nApp Version: 1.0.0\nOS Version: ", help);
        Frames(2);

        string answer = null;
        // A new user's registered flag comes back from the server as the string false.
        ZendeskManager.checkIsZendeskUserRegistered(null, (ok, e) => answer = ok ? ZendeskManager.ZendeskInfo().registered : e);
        RunUntil(() => answer != null);
        Assert.Equal("false", answer);
        answer = null;
        ZendeskManager.registerZendeskUserInfo("Lin", "lin@example.com", null, (ok, e) => answer = ok ? "ok" : e);
        RunUntil(() => answer != null);
        Assert.Equal("ok", answer);
        Assert.Equal("lin@example.com", user.ZendeskEmail);

        // Another user already holds the second address, so the same register call fails with
        // errorCode_server_error and the first address stays on this user.
        ServerData.FindOrCreateUser("device-2", "").ZendeskEmail = "taken@example.com";
        answer = null;
        ZendeskManager.registerZendeskUserInfo("Lin", "taken@example.com", null, (ok, e) => answer = ok ? "ok" : e);
        RunUntil(() => answer != null);
        Assert.Equal("errorCode_server_error", answer);
        Assert.Equal("lin@example.com", user.ZendeskEmail);
    }

    [Fact]
    public void HostScreenSwitchesSavesAndOpensTheWebView()
    {
        SceneManager.LoadScene("HostScene");
        Frames(2);
        HostView view = All<HostView>()[0];
        Press("buttonOTE");
        Assert.Equal("https://webapp.productsvc.example", view.inputFieldProductHost.text);
        Press("buttonReview");
        Assert.Equal("https://webapp-v0202.productsvc.example", view.inputFieldProductHost.text);
        view.inputFieldProductHost.Type("https://local-product.example");
        view.inputFieldMemberHost.Type("https://local-member.example");
        // buttonSumit stores the typed product host under HostManager.ProductHost. buttonLocal
        // later reloads both saved hosts after buttonReview has replaced the field.
        Press("buttonSumit");
        Assert.Equal("https://local-product.example", CacheHelper.GetString("HostManager.ProductHost"));
        Press("buttonReview");
        Press("buttonLocal");
        Assert.Equal("https://local-product.example", HostManager.productHost);
        Assert.Equal("https://local-member.example", view.inputFieldMemberHost.text);
        // productHost is static and still holds the local value, so it is set back to the review
        // preset.
        HostManager.ChangeToReview();

        view.inputFieldWebviewUrl.Type("https://games.example/tnc/");
        Press("buttonWebview");
        Assert.Equal("https://games.example/tnc/", UiWebViewPlugin.Showing);
    }

    [Fact]
    public void FacebookMenusShowTheirButtonsAndLogTheResults()
    {
        SceneManager.LoadScene("FacebookScene");
        Frames(2);
        // Screen lists the scene's GUI as each menu name followed by its button labels in
        // brackets.
        Assert.Contains("AccessTokenMenu [Refresh Access Token]", Screen);
        Assert.Contains("AppLinks [Get App Link] [Fetch Deferred App Link]", Screen);
        // PressGui returns whether a button with that label exists. Each press writes its logged
        // result to Screen after one frame.
        Assert.True(Host.PressGui("Refresh Access Token"));
        Frames(1);
        Assert.Contains("log: {\"error\":\"not logged in\"}", Screen);
        Assert.True(Host.PressGui("Get App Link"));
        Frames(1);
        Assert.Contains("log: {\"url\":\"\",\"did_complete\":true}", Screen);
        Assert.True(Host.PressGui("Log FB App Event"));
        Frames(1);
        Assert.Contains("\"Logged FB.AppEvent\"", Screen);
        Assert.False(Host.PressGui("No Such Button"));
    }

    [Fact]
    public void WebCacheImageDownloadsCachesAndLoadsFromItsCache()
    {
        string url = "https://webapp-v0202.productsvc.example/upload/save/PZ101.png";
        var first = new GameObject("ImageFirst").AddComponent<WebCacheImage>();
        first.WC_SetImageWithUrl(url, "");
        // The placeholder is shown until the download replaces it with the 240-wide image.
        Assert.Equal("placeholder", first.sprite.texture.name);
        RunUntil(() => first.sprite.texture.width == 240);
        // The cached file name is stored in CacheHelper under the URL itself.
        string cached = Path.Combine(Path.GetTempPath(), "ImageCache", CacheHelper.GetString(url));
        Assert.True(File.Exists(cached));

        var second = new GameObject("ImageSecond").AddComponent<WebCacheImage>();
        second.WC_SetImageWithUrl(url, "");
        // Two frames are enough for the second image, since it loads from the cached file rather
        // than waiting on a download.
        Frames(2);
        Assert.Equal(240, second.sprite.texture.width);
        File.Delete(cached);
    }
}
