/*
 * String helpers, most of them extension methods, that cut a string before, after or between
 * marker substrings, at a marker's first or last occurrence. GetLength estimates display width by
 * counting non-ASCII characters as 2. Every cutting method returns string.Empty instead of
 * throwing when the input is empty, a marker is not found, or the resulting range is empty.
 * Matching is ordinal and case-insensitive unless isIgnoreCase is false.
 */
using System;
using System.Text;

public static class StringHelper
{
	/// <summary>
	/// ASCIIEncoding replaces each non-ASCII character with '?' (byte 63), so those characters
	/// count 2. For example, "ab中" encodes to 97, 98, 63 and gives length 4. A literal '?' in the
	/// input also counts 2.
	/// </summary>
	public static int GetLength(string str)
	{
		//中文字符按照2个字符长度
		if (str.Length == 0) return 0;
		ASCIIEncoding strEncoding = new ASCIIEncoding();
		int length = 0;
		byte[] bytes = strEncoding.GetBytes(str);
		for(int i=0; i<bytes.Length; i++)
		{
			if(bytes[i] == 63)
			{
				length += 2;
			}
			else
			{
				length += 1;
			}
		}
		return length;
	}

	/// <summary>
	/// Extension methods are static calls, so this works on a null reference and returns true.
	/// </summary>
	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty (s);
	}

	//截取到字符串结尾，IsContains表示是否包含这个字符串
	public static string SubToEndString(this string str, string startStr, int startIdx, bool isContains = false, bool isIgnoreCase = true)
	{
		// startIdx must lie in [0, Length-1]. Anything outside that range returns empty rather
		// than letting IndexOf throw.
		if(str.IsNullOrEmpty() || startIdx > str.Length - 1 || startIdx < 0)
		{
			return string.Empty;
		}
		int startIndex = str.IndexOf(startStr, startIdx, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(startIndex < 0)
		{
			return string.Empty;
		}
		// For example, "key=value".SubToEndString("=") returns "value", and with isContains it
		// returns "=value".
		return str.Substring(isContains ? startIndex : (startIndex + startStr.Length));
	}

	//截取到字符串结尾，IsContains表示是否包含这个字符串
	public static string SubToEndString(this string str, string startStr, bool isContains = false, bool isIgnoreCase = true)
	{
		return SubToEndString(str, startStr, 0, isContains, isIgnoreCase);
	}

	//截取到字符串开始，IsContains表示是否包含这个字符串
	public static string StartSubString(this string str, int startIdx, string endStr, bool isContains = false, bool isIgnoreCase = true)
	{
		// The result always starts at index 0. startIdx only moves where the search for endStr
		// begins. For example, "a/b/c".StartSubString(2, "/") finds the "/" at 3 and returns
		// "a/b".
		if(str.IsNullOrEmpty() || startIdx > str.Length - 1 || startIdx < 0)
		{
			return string.Empty;
		}
		int endIndex = str.IndexOf(endStr, startIdx, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(endIndex < 0)
		{
			return string.Empty;
		}
		return str.Substring(0, isContains ? (endIndex + endStr.Length) : endIndex);
	}

	//截取到字符串开始，IsContains表示是否包含这个字符串
	public static string StartSubString(this string str, string endStr, bool isContains = false)
	{
		// This overload does not pass isIgnoreCase, so it is always case-insensitive.
		return StartSubString(str, 0, endStr, isContains);
	}

	//截取中间的字符串，IsContains表示是否包含开始和结尾字符串
	public static string SubBetweenString(this string str, string startStr, string endstr, bool isContainsStartStr = false, bool isContainsEndStr = false, bool isIgnoreCase = true)
	{
		if(str.IsNullOrEmpty())
		{
			return string.Empty;
		}
		int startIndex = str.IndexOf(startStr, 0, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(startIndex < 0)
		{
			return string.Empty;
		}
		// The end marker is searched for only after the start marker, so the two cannot overlap.
		// For example, "[x]" with "[" and "]" gives start 0 and end 2, and returns "x".
		int endIndex = str.IndexOf(endstr, startIndex + startStr.Length, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(endIndex < 0)
		{
			return string.Empty;
		}
		int firstIndex = isContainsStartStr ? startIndex : (startIndex + startStr.Length);
		int lastIndex = isContainsEndStr ? (endIndex + endstr.Length) : endIndex;
		// This is reached when the markers are adjacent, as in "[]" without the contains flags.
		if(lastIndex <= firstIndex)
		{
			return string.Empty;
		}
		return str.Substring(firstIndex, lastIndex - firstIndex);
	}

	//起始字符串到结束字符串的部分，最后一个
	public static string LastSubEndString(this string str, string endStartStr, bool isContains = false, bool isIgnoreCase = true)
	{
		if(str.IsNullOrEmpty())
		{
			return string.Empty;
		}
		// For example, "a.b.c".LastSubEndString(".") returns "c".
		int endStartIndex = str.LastIndexOf(endStartStr, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(endStartIndex < 0)
		{
			return string.Empty;
		}
		return str.Substring(isContains ? endStartIndex : (endStartIndex + endStartStr.Length));
	}

	//起始字符串到结束字符串的部分，最后一个
	public static string LastBetweenString(this string str, string endStartStr, string endEndStr, bool isContainsendStartStr = false, bool isContainsEndEndStr = false, bool isIgnoreCase = true)
	{
		if(str.IsNullOrEmpty())
		{
			return string.Empty;
		}
		// The method first finds the last end marker, then the last start marker in the text
		// before it. For example, "a(b)(c)" with "(" and ")" gives end 6 and start 4, and returns
		// "c".
		int endEndIndex = str.LastIndexOf(endEndStr, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(endEndIndex < 0)
		{
			return string.Empty;
		}
		int endStartIndex = str.Substring(0, endEndIndex).LastIndexOf(endStartStr, endEndIndex, isIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		if(endStartIndex < 0)
		{
			return string.Empty;
		}
		
		int firstIndex = isContainsendStartStr ? endStartIndex : (endStartIndex + endStartStr.Length);
		int lastIndex = isContainsEndEndStr ? (endEndIndex + endEndStr.Length) : endEndIndex;
		if(lastIndex <= firstIndex)
		{
			return string.Empty;
		}
		return str.Substring(firstIndex, lastIndex - firstIndex);
	}

}
