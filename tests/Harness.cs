// Runs the game in-process: the player's tables, the engine stand-in and the server stand-in on a
// free loopback port. Each test starts from a fresh engine, fresh prefs and freshly seeded data.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using LiveGameSDK.Protocol;
using SuperScrollView;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Harness : IDisposable
{
    static WebApplication server;
    protected static string address;

    protected Harness()
    {
        if (server == null)
        {
            server = StandInServer.Start("http://127.0.0.1:0");
            address = StandInServer.Address(server);
            Tables.Register();
        }
        Environment.SetEnvironmentVariable("UNITY_SERVER", address);
        Environment.SetEnvironmentVariable("UNITY_PREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json"));
        ServerData.Reset();
        LiveGameService.CloseVideo();
        LiveGameService.SendMessage("QUIT", "");
        livegame_standin_set("reset", 0);
        // What the last test left in flight (answers, machine replies) lands before the reset, not in this test.
        var clock = Stopwatch.StartNew();
        while (UnityEngine.Networking.UnityWebRequest.InFlight > 0 && clock.ElapsedMilliseconds < 5000) Thread.Sleep(5);
        Thread.Sleep(50);
        Host.Reset();
        Application.OpenedUrls.Clear();
        UserManager.Logout(() => { });
        HttpHelper.access_token = string.Empty;
        FreshStatics();
    }

    // The game's static state as a new process has it.
    protected static void FreshStatics()
    {
        ProductManager.needRefreshGroupingList = false;
        ProductManager.partnerId = string.Empty;
        ProductManager.GetGrouping().Clear();
        ProductManager.minPrice = 0;
        ProductManager.maxPrice = 9999;
        ProductManager.defaultOffsetY = 0;
        BookmarkManager.GetBookmarkProduct().Clear();
        BackpackManager.GetBackpacks().Clear();
        UserManager.addressIndex = -1;
        UnityEngine.Purchasing.Store.Approve = null;
        RoomManager.Clean();
        BookmarkManager.GetBookmarkThumbnails().Clear();
        typeof(AudioManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(BannerManager).GetField("loading", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(ProductManager).GetField("isGetGroupList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    // A session saved on this device by an earlier run, which the launch restores.
    protected static ServerUser SignedIn()
    {
        ServerUser user = ServerData.FindOrCreateUser("device-1", "");
        var cache = new UserCache { userId = user.UserId, refreshToken = ServerData.IssueTokens(user.UserId).RefreshToken, timestamp = DateTimeHelper.TimeStamp() };
        CacheHelper.Save("UserTokenDetail", JsonHelper.GetJson(cache));
        return user;
    }

    // Launches the game and waits for Home's first page of machines.
    protected void Home()
    {
        SceneManager.LoadScene("LaunchScene");
        RunUntil(() => ActiveScene == "HomeScene" && UnityEngine.Object.FindObjectsOfType<ProductItemDetail>().Length > 0);
    }

    protected static T[] All<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>();
    }

    protected static string[] Texts<T>(Func<T, Text> text) where T : Component
    {
        return All<T>().Select(c => text(c).text).ToArray();
    }

    // The live-game stand-in's settings (stubs/livegame): timings, the prize's place, refusals.
    [DllImport("libLiveGameSDK.so")]
    protected static extern void livegame_standin_set(string name, int value);

    public void Dispose()
    {
        File.Delete(Environment.GetEnvironmentVariable("UNITY_PREFS"));
    }

    // Steps frames until the condition holds (HTTP answers arrive in real time).
    protected void RunUntil(Func<bool> condition, int seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; screen:\n" + Host.Screen());
            Host.Step();
            Thread.Sleep(1);
        }
    }

    protected void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Step();
    }

    // Drags the list while the server fails the path, as a dropped network would, until the failure's tip has come and gone.
    protected void DragFailing(GameObject list, float dy, string path)
    {
        ServerData.FailPath = path;
        Host.Drag(list, new Vector2(0, dy));
        RunUntil(() => Screen.Contains("errorCode_request_error"));
        ServerData.FailPath = null;
        Frames(130);
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

    protected static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    protected static void Press(string name)
    {
        Button button = Find<Button>(name);
        Assert.True(button != null, "no button " + name + " on screen:\n" + Host.Screen());
        button.Press();
    }

    protected static string Screen { get { return Host.Screen(); } }
}
