/*
 * Hands a fixed list of three device identifiers to the callback at once, without making any
 * request, and does nothing when the callback is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestManager : APIManager
{
    public static void GetDevices(Action<List<string>> action)
    {
        List< string > deviceList = new List<string>();
        deviceList.Add("6815164f76c44c36832f605c14f5325c");
        deviceList.Add("4104e03a8a9e4fceb8fde795364985c9");
        deviceList.Add("a7353cd57c5b479cb2392d747286be40");

        if (null != action)
        {
            action(deviceList);
        }
    }
}
