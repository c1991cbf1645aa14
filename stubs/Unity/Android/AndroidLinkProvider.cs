// Stand-in for the Android deep-link plugin: the host hands it a link as the OS would (Open); the
// link reaches LinkReceived once the provider is initialized, or when it polls after a pause.
using System;
using UnityEngine;

public class AndroidLinkProvider
{
    static AndroidLinkProvider provider;
    bool initialized;
    string pending;

    public event Action<string> LinkReceived;

    static AndroidLinkProvider()
    {
        Host.Resetting += () => provider = null;
    }

    public static AndroidLinkProvider getAndroidLinkProvider()
    {
        return provider ?? (provider = new AndroidLinkProvider());
    }

    public void Initialize()
    {
        initialized = true;
        PollInfoAfterPause();
    }

    public void PollInfoAfterPause()
    {
        string url = pending;
        pending = null;
        if (url != null && initialized) LinkReceived?.Invoke(url);
        else pending = url;
    }

    // What the OS does when the app is opened by a link.
    public static void Open(string url)
    {
        Debug.Log("[deep link] " + url);
        getAndroidLinkProvider().pending = url;
        provider.PollInfoAfterPause();
    }
}
