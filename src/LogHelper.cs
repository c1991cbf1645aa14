/*
 * The game's log: prints through UnityEngine.Debug and keeps the latest lines in an in-app list,
 * which the debug host screen empties with Clear. Callable from any thread (the live-game
 * callbacks log from the SDK's thread).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LogHelper
{
    // 最多保留的日志条数
    private const int MAX_LOG_COUNT = 500;

    private static readonly List<string> _logs = new List<string>();
    private static readonly object _lock = new object();

    public static void Info(string message)
    {
        Add("INFO", message);
        Debug.Log(message);
    }

    public static void Error(string message)
    {
        Add("ERROR", message);
        Debug.LogError(message);
    }

    public static void Clear()
    {
        lock (_lock)
        {
            _logs.Clear();
        }
    }

    private static void Add(string level, string message)
    {
        string line = string.Format("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
        lock (_lock)
        {
            if (_logs.Count >= MAX_LOG_COUNT)
            {
                _logs.RemoveAt(0);
            }
            _logs.Add(line);
        }
    }
}
