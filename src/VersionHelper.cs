/*
 * Holds app-wide static settings: hiddenMode and the maintenance and update URLs. Config sets
 * hiddenMode from reviewMode when the review version equals the local version, and from
 * customerMode otherwise. Both comparers split versions on '.' and compare the segments
 * numerically. Missing or non-numeric segments count as 0, because int.TryParse writes 0 when it
 * fails.
 */
using System.Collections.Generic;

public class VersionHelper
{
    public static bool hiddenMode = true;
    public static string maintenanceUrl = string.Empty;
    public static string updateUrl = string.Empty;
    
	public VersionHelper()
	{
	}

    public static void Config(string reviewVersion, string localVersion, int customerMode, int reviewMode)
    {
        if (isTheSame(reviewVersion, localVersion))
        {
            // Only the value 1 turns hidden mode on. Any other value turns it off.
            hiddenMode = reviewMode == 1 ? true : false;
        }
        else
        {
            hiddenMode = customerMode == 1 ? true : false;
        }
    }


    public static void ConfigUrl(string _maintenanceUrl, string _updateUrl)
    {
        maintenanceUrl = _maintenanceUrl;
        updateUrl = _updateUrl;
    }

    //服务器版本服务器好，是否<=当前程序版本
    public static bool isValid(string serverVersion , string localVersion)
    {
        bool flag = true;
        if (!string.IsNullOrEmpty(serverVersion) && !string.IsNullOrEmpty(localVersion))
        {
            List<string> serList = ConvertHelper.StrToList(serverVersion, '.');
            List<string> locList = ConvertHelper.StrToList(localVersion, '.');
            int serNum = 0, locNum = 0;
            // The loop runs over the server segments only and stops at the first one that differs.
            // For example, server "1.2.1" against local "1.2" gives 1 > 0 and returns false, while
            // server "1.2" against local "1.3" returns true. If all segments are equal, or either
            // string is empty, the result is true.
            for (int i = 0; i < serList.Count; i++)
            {
                int.TryParse(serList[i], out serNum);
                if (locList.Count > i)
                {
                    int.TryParse(locList[i], out locNum);
                }
                if (serNum > locNum)
                {
                    return false;
                }
                else if (locNum > serNum)
                {
                    return true;
                }
                // Resetting to 0 makes a segment missing from the local list compare as 0, not as
                // the previous segment's value.
                serNum = 0;
                locNum = 0;
            }
        }

        return flag;
    }

    //服务器版本服务器好，是否==当前程序版本
    public static bool isTheSame(string serverVersion, string localVersion)
    {
        bool flag = true;
        if (!string.IsNullOrEmpty(serverVersion) && !string.IsNullOrEmpty(localVersion))
        {
            List<string> serList = ConvertHelper.StrToList(serverVersion, '.');
            List<string> locList = ConvertHelper.StrToList(localVersion, '.');
            int serNum = 0, locNum = 0;
            // The loop runs to the longer list, so "1.2" equals "1.2.0". An empty or null argument
            // returns true.
            for (int i = 0; i < locList.Count || i < serList.Count; i++)
            {
                if (locList.Count > i)
                {
                    int.TryParse(locList[i], out locNum);
                }
                if (serList.Count > i)
                {
                    int.TryParse(serList[i], out serNum);
                }
                if (serNum != locNum)
                {
                    flag = false;
                    break;
                }
                serNum = 0;
                locNum = 0;
            }
        }

        return flag;
    }
}
