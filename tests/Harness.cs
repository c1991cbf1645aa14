// Runs the game in-process: the player's tables, the engine stand-in and the server stand-in on a
// free loopback port. Each test starts from a fresh engine, fresh prefs and freshly seeded data.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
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
            // The scenes of later screens only need to be there to be loaded.
            foreach (string name in new[] { "HomeScene" })
            {
                if (!Host.Scenes.ContainsKey(name)) Host.Scenes[name] = () => new GameObject(name);
            }
        }
        Environment.SetEnvironmentVariable("UNITY_SERVER", address);
        Environment.SetEnvironmentVariable("UNITY_PREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json"));
        ServerData.Reset();
        Host.Reset();
        Application.OpenedUrls.Clear();
        UserManager.Logout(() => { });
        HttpHelper.access_token = string.Empty;
    }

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
