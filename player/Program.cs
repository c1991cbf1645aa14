// Runs the game: LaunchScene first (or the scene named on the command line: HostScene, FacebookScene,
// BraintreeScene), frames paced to real time until Application.Quit or Ctrl+C.
// The screen is printed a moment after each scene loads (once its requests have answered) and
// whenever Enter is pressed; a line naming a button or toggle (or its label) presses it,
// "name=text" types into an input, "drag name dx dy" drags a list, "hold name dx dy" and
// "release name" hold a joystick, "link url" opens a deep link, "back" closes a web view,
// "submit name=value ..." sends the web view's form, "scene name" loads a scene the game does not
// reach by itself (BraintreeScene).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static readonly ConcurrentQueue<string> input = new ConcurrentQueue<string>();

    public static void Main(string[] args)
    {
        Tables.Register();
        bool stop = false;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Enqueue(line); }) { IsBackground = true }.Start();

        int settle = -1;
        SceneManager.sceneLoaded += (scene, mode) => settle = 0;
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "LaunchScene");
        var clock = Stopwatch.StartNew();
        for (long frame = 1; !stop && !Host.QuitRequested; frame++)
        {
            Host.Step();
            if (settle >= 0 && ++settle >= 30 && (UnityWebRequest.InFlight + Host.Posted == 0 || settle > 300))
            {
                settle = -1;
                PrintScreen();
            }
            while (input.TryDequeue(out string line))
            {
                try
                {
                    Command(line.Trim());
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);   // as Unity logs an exception thrown in a click handler
                }
            }
            long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
    }

    static void PrintScreen()
    {
        Console.WriteLine("---- screen ----");
        Console.Write(Host.Screen());
        Console.WriteLine("----------------");
    }

    static void Command(string line)
    {
        if (line.Length == 0)
        {
            PrintScreen();
            return;
        }
        if (line == "back")
        {
            UiWebViewPlugin.Back();
            return;
        }
        string[] words = line.Split(' ');
        if (words[0] == "scene" && words.Length == 2)
        {
            SceneManager.LoadScene(words[1]);
            return;
        }
        if (words[0] == "submit")
        {
            UiWebViewPlugin.Submit(words.Skip(1).ToArray());
            return;
        }
        if (words[0] == "link" && words.Length == 2)
        {
            AndroidLinkProvider.Open(words[1]);
            return;
        }
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        if ((words[0] == "drag" || words[0] == "hold") && words.Length == 4 && target != null)
        {
            var offset = new Vector2(float.Parse(words[2]), float.Parse(words[3]));
            if (words[0] == "drag") Host.Drag(target, offset); else Host.Hold(target, offset);
            return;
        }
        if (words[0] == "release" && target != null)
        {
            Host.Release(target);
            return;
        }
        int eq = line.IndexOf('=');
        string name = eq < 0 ? line : line.Substring(0, eq);
        GameObject go = GameObject.Find(name) ?? Labelled(name);
        if (go != null && eq >= 0 && go.GetComponent<InputField>() != null) go.GetComponent<InputField>().Type(line.Substring(eq + 1));
        else if (go != null && go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
        else if (go != null && go.GetComponent<Button>() != null) go.GetComponent<Button>().Press();
        else if (!Host.PressGui(name)) Console.WriteLine("no active button, toggle or input named or labelled " + name);
    }

    // The button, toggle or input that shows this text.
    static GameObject Labelled(string label)
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == label))
        {
            for (Transform t = text.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<Selectable>() != null) return t.gameObject;
            }
        }
        return null;
    }
}
