/*
 * String and list conversions: image URLs from a host and a server path, and the '|'-joined
 * fields of the live-game commands (see Command.cs).
 */
using System.Collections.Generic;

public static class ConvertHelper
{
    // 指令数据字段的分隔符
    public const char COMMAND_SEPARATOR = '|';

    // host + 相对路径, 中间只有一个 '/'; 已是完整地址的路径原样返回
    public static string CombineImageUrl(string path, string host)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }
        string lower = path.ToLowerInvariant();
        if (lower.StartsWith("http://") || lower.StartsWith("https://") || lower.StartsWith("file://"))
        {
            return path;
        }
        if (string.IsNullOrEmpty(host))
        {
            return path;
        }
        return host.TrimEnd('/') + "/" + path.TrimStart('/');
    }

    // "a|b|c" -> [a, b, c]; an empty string gives an empty list
    public static List<string> StrToList(string data)
    {
        return StrToList(data, COMMAND_SEPARATOR);
    }

    public static List<string> StrToList(string data, char separator)
    {
        List<string> list = new List<string>();
        if (string.IsNullOrEmpty(data))
        {
            return list;
        }
        list.AddRange(data.Split(separator));
        return list;
    }

    // [1, 2, 3] -> "1,2,3"
    public static string ListToStr<T>(List<T> list, string separator)
    {
        if (list == null || list.Count == 0)
        {
            return string.Empty;
        }
        return string.Join(separator ?? string.Empty, list);
    }
}
