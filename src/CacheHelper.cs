/*
 * Persistent key/value store over PlayerPrefs (tokens, hosts, bookmarks, search habits, sound).
 * A missing key reads as "" or false; every write is saved at once.
 */
using UnityEngine;

public static class CacheHelper
{
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) != 0;
    }

    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value ?? string.Empty);
        PlayerPrefs.Save();
    }

    public static void Save(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }
}
