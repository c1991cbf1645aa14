/*
 * Checks logging in, registering and binding through the XPT page popups, and the shop path that
 * depends on binding, all through the UI with RunUntil waits. ServerData settings made before the
 * first press decide how the page answers, for example with an error code, a closed page or a
 * pre-bound account. Open and WaitFor find popups by their clone name, and LoginPopup reaches the
 * login popup from Home as a guest.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class XptTests : Harness
{
    /// <summary>
    /// Instantiated prefabs carry Unity's (Clone) suffix, so a popup is found by its prefab name.
    /// </summary>
    static bool Open(string popup) { return GameObject.Find(popup + "(Clone)") != null; }

    // Until the popup is open and started.
    void WaitFor(string popup)
    {
        RunUntil(() => Open(popup));
        Frames(2);
    }

    // Home as a guest, with the login popup opened by a tab that needs a session.
    void LoginPopup()
    {
        Home();
        // For a guest, the bag tab needs a session and opens the login popup.
        Press("ButtonBag");
        WaitFor("LoginPopupView");
    }

    [Fact]
    public void XptLoginAndRegistrationLogInWithTheAccountFromThePage()
    {
        LoginPopup();
        Press("ButtonXpoint");
        RunUntil(() => UserManager.hasLogin && UserManager.GetUser().isXptBinded && !Open("LoginPopupView"));
        ServerUser user = ServerData.UserForToken(HttpHelper.access_token);
        Assert.Equal("xpt-demo", user.AccRef);
        Assert.Equal("xpt-demo", UserManager.GetUser().accRef);
        // The account reference reaches the server user, the client user and the cached token
        // detail.
        Assert.Contains("xpt-demo", CacheHelper.GetString("UserTokenDetail"));

        UserManager.Logout(() => { });
        Press("ButtonBag");
        WaitFor("LoginPopupView");
        // Registering after logout creates a fresh account, xpt-1, rather than reusing xpt-demo.
        Press("ButtonRegister");
        RunUntil(() => UserManager.hasLogin && !Open("LoginPopupView"));
        Assert.Equal("xpt-1", ServerData.UserForToken(HttpHelper.access_token).AccRef);
    }

    [Fact]
    public void PageAnsweringAnErrorShowsItsMessage()
    {
        // The page answers with this error code. Its message shows as a toast, login stays off and
        // the popup stays open.
        ServerData.WebErrorCode = 30016;
        LoginPopup();
        Press("ButtonXpoint");
        RunUntil(() => Screen.Contains("Toast \"Wrong XPT password\""));
        Assert.False(UserManager.hasLogin);
        Assert.True(Open("LoginPopupView"));
    }

    [Fact]
    public void BindingFromTheProfileBindsTheUserAndReloadsIt()
    {
        ServerUser user = SignedIn();
        Home();
        Press("ButtonSetting");
        RunUntil(() => ActiveScene == "UserInfoScene" && Find<Button>("buttonBindXpt") != null);
        Press("buttonBindXpt");
        WaitFor("XPointPopupView");
        Press("ButtonLogin");
        RunUntil(() => user.IsXptBinded && UserManager.GetUser().isXptBinded && Find<Button>("buttonBindXpt") == null);
        Assert.Equal("UserInfoScene", ActiveScene);
        Assert.Equal("xpt-demo", user.AccRef);
        // Binding keeps the same user, and the bind button disappears once the profile reloads.
        Assert.Equal(user.UserId, UserManager.GetUser().userId);
    }

    [Fact]
    public void BindingToAnAccountOfAnotherUserSwitchesToThatUser()
    {
        // xpt-demo is already bound to another server user with 777 coins, so binding it switches
        // the session to that user and reloads home.
        ServerUser other = ServerData.FindOrCreateUser("xpt-demo", "");
        other.IsXptBinded = true;
        other.MCoin = 777;
        SignedIn();
        Home();
        Press("ButtonShop");
        WaitFor("XPointPopupView");
        Press("ButtonLogin");
        RunUntil(() => UserManager.GetUser().userId == other.UserId && UserManager.GetUser().mCoin == 777 && !Open("XPointPopupView"));
        RunUntil(() => ActiveScene == "HomeScene" && All<HomeViewController>().Length == 1);
    }

    [Fact]
    public void PageCloseClosesTheXptPopup()
    {
        // The page closes without an answer; the popup closes and nothing is bound.
        ServerData.WebClosed = true;
        ServerUser user = SignedIn();
        Home();
        Press("ButtonShop");
        WaitFor("XPointPopupView");
        Press("ButtonRegister");
        RunUntil(() => !Open("XPointPopupView"));
        Assert.False(user.IsXptBinded);
    }

    [Fact]
    public void ShopWithXptBoundOpensTheStoreWithANonce()
    {
        SignedIn().IsXptBinded = true;
        Home();
        Press("ButtonShop");
        RunUntil(() => Application.OpenedUrls.Any(u => u.Contains("/web/shop/openshoppost?")));
        // The shop URL ends with a 32-digit hex nonce.
        Assert.Matches("nonce=[0-9a-f]{32}$", Application.OpenedUrls.Single());
    }

    [Fact]
    public void ShopWithAnExpiredSessionOpensTheXptPopup()
    {
        SignedIn().IsXptBinded = true;
        Home();
        ServerData.ExpireRefreshToken(UserManager.GetUser().refreshToken);
        // Both the refresh token and the session age are made unusable, so the shop opens the XPT
        // popup instead of any URL.
        UserManager.GetUser().timestamp = DateTimeHelper.TimeStamp() - 86400000d;
        Press("ButtonShop");
        WaitFor("XPointPopupView");
        Assert.Empty(Application.OpenedUrls);
    }

    [Fact]
    public void RulesAndPolicyOpenInTheWebViewAndClosingHomesViewRefreshes()
    {
        LoginPopup();
        Press("ButtonRules");
        Assert.Equal("https://games.example/tnc/", UiWebViewPlugin.Showing);
        Press("ButtonPolicy");
        Assert.Equal("https://games.example/policy/", UiWebViewPlugin.Showing);
        Press("ButtonGuest");
        RunUntil(() => UserManager.hasLogin && !Open("LoginPopupView"));

        ServerUser user = ServerData.UserForToken(HttpHelper.access_token);
        user.MCoin = 640;
        // Closing the web view refreshes home: the unread image appears and the 640 set on the
        // server is loaded.
        UiWebViewPlugin.Back();
        RunUntil(() => Find<Image>("imageUnread") != null && UserManager.GetUser().mCoin == 640);
        Assert.Null(UiWebViewPlugin.Showing);
    }
}
