/*
 * Starts the game from LaunchScene against a server put in different states, and checks where
 * launch ends: Home after the splash, a blocking notice for maintenance or a required update, or
 * Home as a guest when the server cannot be reached. Each test sets ServerData or the environment
 * before Launch, then polls for the expected scene or popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : Harness
{
    void Launch()
    {
        SceneManager.LoadScene("LaunchScene");
        // One step lets the loaded scene start before the test begins polling.
        Host.Step();
    }

    [Fact]
    public void NormalServerLogsInAndGoesHomeAfterTheSplash()
    {
        ServerData.PartnerLink = "https://www.app-site.example/app?partnerId=P100";
        ServerData.AppVersionReview = "1.0.0.1";
        ServerData.AvrCustomMode = 1;
        Launch();
        RunUntil(() => ActiveScene == "HomeScene");
        Assert.False(VersionHelper.hiddenMode);
        // Home must not be reached before three seconds of game time, the splash's length.
        Assert.True(Time.time >= 3f, "home was asked for before the 3 s splash");
        Assert.Equal(3, BannerManager.GetBanner().Count);
        // The partner link is kept as a pending partnerId, since no user is signed in to bind it.
        Assert.Equal("P100", ProductManager.partnerId);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OfflineServerShowsTheNoticeAndItsButtonOpensTheMaintenancePage()
    {
        ServerData.ServerStatus = 0;
        Launch();
        RunUntil(() => GameObject.Find("ConfirmPopupView(Clone)") != null);
        Assert.Contains("\"The machines are being serviced.\"", Screen);
        Assert.Contains("\"ServerOfflineTitle\"", Screen);
        Press("ButtonConfirm");
        Assert.Equal(new[] { ServerData.MaintenanceUrl }, Application.OpenedUrls);
        // 240 frames later the game is still on LaunchScene and no one is signed in, so the notice
        // blocks launch.
        Frames(240);
        Assert.Equal("LaunchScene", ActiveScene);
        Assert.False(UserManager.hasLogin);
    }

    [Fact]
    public void NewerAppVersionAsksForTheUpdate()
    {
        ServerData.AppVersion = "1.0.1";
        Launch();
        RunUntil(() => GameObject.Find("ConfirmPopupView(Clone)") != null);
        Assert.Contains("\"GameNeedsUpdateMsg\"", Screen);
        Press("ButtonConfirm");
        Assert.Equal(new[] { ServerData.RedirectUrl }, Application.OpenedUrls);
        Frames(240);
        Assert.Equal("LaunchScene", ActiveScene);
    }

    [Fact]
    public void ServerOfflineStillReachesHomeAsAGuest()
    {
        // Requests go to a loopback port where they fail, giving the request-error toast before
        // Home is reached.
        System.Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:9");
        Launch();
        RunUntil(() => Screen.Contains("Toast \"errorCode_request_error\""));
        RunUntil(() => ActiveScene == "HomeScene");
        Assert.False(UserManager.hasLogin);
    }
}
