/*
 * What the app knows about the device it runs on. uuid is the device id, used as the guest
 * account reference when logging in without an XPT account.
 */
using UnityEngine;

public static class AppBridgeHelper
{
    public class AppInfo
    {
        // 设备唯一标识
        public string uuid
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }
    }

    private static readonly AppInfo _appInfo = new AppInfo();

    public static AppInfo appInfo
    {
        get
        {
            return _appInfo;
        }
    }
}
