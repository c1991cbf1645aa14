/*
 * Covers the session life cycle: a saved refresh token restored at launch, the age limit on saved
 * sessions, a refresh the server refuses, guest login from the popup, a reply rejecting an unknown
 * access token, and a body that is not JSON. Server users and tokens come from ServerData, and the
 * client's session is read back through UserManager, HttpHelper and the UserTokenDetail cache
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests : Harness
{
    // A session saved by an earlier run of the game on this device.
    static void SaveSession(string refreshToken, double timestamp)
    {
        // Timestamps are milliseconds; the tests subtract multiples of 86400000, one day.
        var cache = new UserCache { userId = "10001", refreshToken = refreshToken, timestamp = timestamp };
        CacheHelper.Save("UserTokenDetail", JsonHelper.GetJson(cache));
    }

    static void Launch()
    {
        SceneManager.LoadScene("LaunchScene");
    }

    [Fact]
    public void SavedSessionIsRefreshedAndTheUserInfoFilled()
    {
        ServerUser user = ServerData.FindOrCreateUser("device-1", "");
        user.MCoin = 250;
        user.IsXptBinded = true;
        user.Addresses.Add(new ServerAddress { SlotId = 0, FullName = "Lin", Phone = "0912", Address = "1 Harbour Rd", Email = "lin@example.com", IsDefault = true });
        // A session saved one day ago is refreshed and the user's coins, binding and address are
        // fetched.
        SaveSession(ServerData.IssueTokens(user.UserId).RefreshToken, DateTimeHelper.TimeStamp() - 86400000d);
        Launch();
        RunUntil(() => ActiveScene == "HomeScene");
        Assert.True(UserManager.hasLogin);
        Assert.Equal(250, UserManager.GetUser().mCoin);
        Assert.True(UserManager.GetUser().isXptBinded);
        Assert.Equal("1 Harbour Rd", UserManager.GetUser().addresses[0].address);
        // The access token the client now holds belongs to the same server user.
        Assert.Equal(user, ServerData.UserForToken(HttpHelper.access_token));
    }

    [Fact]
    public void SessionOlderThanAWeekIsNotRefreshed()
    {
        ServerUser user = ServerData.FindOrCreateUser("device-1", "");
        // Eight days old: no refresh is tried, and the access token stays empty.
        SaveSession(ServerData.IssueTokens(user.UserId).RefreshToken, DateTimeHelper.TimeStamp() - 8 * 86400000d);
        Launch();
        RunUntil(() => ActiveScene == "HomeScene");
        Assert.False(UserManager.hasLogin);
        Assert.Equal("", HttpHelper.access_token);
    }

    [Fact]
    public void RefusedRefreshClearsTheSessionAndTheExpiredPopupGoesHome()
    {
        // A refresh token the server does not know, saved just now so the age check lets it
        // through.
        SaveSession("stale", DateTimeHelper.TimeStamp());
        Launch();
        RunUntil(() => Screen.Contains("\"LoginExpire\""));
        Assert.False(UserManager.hasLogin);
        Assert.Equal("", CacheHelper.GetString("UserTokenDetail"));
        Press("ButtonConfirm");
        RunUntil(() => ActiveScene == "HomeScene");
        // Home is reached before three seconds of game time.
        Assert.True(Time.time < 3f, "home came from the splash, not the popup's button");
    }

    [Fact]
    public void GuestLoginKeepsTheTokensAndFillsTheUser()
    {
        Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.LoginPopup);
        Host.Step();
        Press("ButtonGuest");
        RunUntil(() => UserManager.hasLogin && GameObject.Find("LoginPopupView(Clone)") == null);
        ServerUser user = ServerData.UserForToken(HttpHelper.access_token);
        // A guest account is keyed to the device's unique identifier and starts with 100 coins.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, user.AccRef);
        Assert.Equal(user.UserId, UserManager.GetUser().userId);
        Assert.Equal(100, UserManager.GetUser().mCoin);
        UserCache saved = JsonHelper.GetData<UserCache>(CacheHelper.GetString("UserTokenDetail"));
        Assert.Equal(UserManager.GetUser().refreshToken, saved.refreshToken);
    }

    [Fact]
    public void UnauthorizedReplyLogsOutAndOpensTheLoginPopup()
    {
        ServerUser user = ServerData.FindOrCreateUser("device-1", "");
        // An access token the server does not know, set directly without a login.
        UserManager.SetUserLoginInfo(new RegisterOrLoginUserResponse { user_id = user.UserId, access_token = "unknown", refresh_token = "r" });
        bool answered = false;
        UserManager.GetUserInfo(null, (success, error) => answered = true);
        RunUntil(() => GameObject.Find("LoginPopupView(Clone)") != null);
        Assert.False(UserManager.hasLogin);
        // The callback is never called: the reply ends the session and opens the login popup
        // instead.
        Assert.False(answered);
    }

    [Fact]
    public void BodyThatIsNotJsonIsAnAnalyzeError()
    {
        var errors = new List<EMErrorCode>();
        // A picture is fetched as if it were a JSON reply, so parsing fails with
        // ANALYZE_JSON_ERROR.
        APIManager.GetHttp<GetUserInfoResponse>("https://worker-v0202.membersvc.example/banner/banner_01.png", null, r => { }, errors.Add);
        RunUntil(() => errors.Count > 0);
        Assert.Equal(EMErrorCode.ANALYZE_JSON_ERROR, errors[0]);
    }
}
