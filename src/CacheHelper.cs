/*
 * Persistent key/value store over PlayerPrefs (tokens, hosts, bookmarks, search habits, sound).
 * A missing key reads as "" or false; every write is saved at once.
 */
using UnityEngine;

public static class CacheHelper
{
    public static string GetString(string key)
    {
        if (string.IsNullOrEmpty(key) || !PlayerPrefs.HasKey(key))
        {
            return string.Empty;
        }
        string value = PlayerPrefs.GetString(key);
        return value ?? string.Empty;
    }

    public static bool GetBool(string key)
    {
        if (string.IsNullOrEmpty(key) || !PlayerPrefs.HasKey(key))
        {
            return false;
        }
        return PlayerPrefs.GetInt(key) != 0;
    }

    public static void Save(string key, string value)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        PlayerPrefs.SetString(key, value ?? string.Empty);
        PlayerPrefs.Save();
    }

    public static void Save(string key, bool value)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void Delete(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }
}
