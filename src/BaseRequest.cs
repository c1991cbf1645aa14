/*
 * Base for request objects that turns their public properties into parameters by reflection:
 * ToDictParas builds a key-value map, renaming keys through GetKeyMap, and ToJson builds a flat
 * JSON object, turning underscores in names into hyphens. Both read the runtime type, so subclass
 * properties are included.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

[System.Serializable]
public class BaseRequest
{
    Dictionary<string, string> _keyMap;
    public BaseRequest()
    {

    }

    /// <summary>
    /// Returns the same lazily created map on every call; subclasses override it to add
    /// property-to-key renames.
    /// </summary>
    public virtual Dictionary<string, string> GetKeyMap()
    {
        if (_keyMap == null)
        {
            _keyMap = new Dictionary<string, string>();
        }
        return _keyMap;
    }

    public Dictionary<string, string> ToDictParas()
    {
        Dictionary<string, string> dictResult = new Dictionary<string, string>();
        foreach (PropertyInfo pi in this.GetType().GetProperties())
        {
            string key = string.Empty;
            if (GetKeyMap().ContainsKey(pi.Name))
            {
                key = GetKeyMap()[pi.Name];
            }
            else
            {
                key = pi.Name;
            }
            // When two properties map to one key, the first one seen wins. Each value is read with
            // ToString, so every property must be non-null or this throws.
            if (!dictResult.ContainsKey(key))
            {
                dictResult.Add(key, pi.GetValue(this, null).ToString());
            }
        }
        return dictResult;
    }

    public string ToJson()
    {
        string strResult = "{";
        foreach (PropertyInfo pi in this.GetType().GetProperties())
        {
            if (strResult != "{")
            {
                strResult += ",";
            }
            string key = pi.Name;
            string value = pi.GetValue(this, null).ToString();
            if (key.Contains("_"))
            {
                key = key.Replace("_", "-");
            }

            if (pi.PropertyType == typeof(int)
                || pi.PropertyType == typeof(long)
                || pi.PropertyType == typeof(float))
            {
                // int, long and float are written bare; any other type, bool included, is written
                // as a quoted string with backslashes and double quotes escaped, so true becomes
                // "True".
                strResult += string.Format("\"{0}\":{1}", key, value);
            }
            else
            {
                strResult += string.Format("\"{0}\":\"{1}\"", key, value.Replace("\\", "\\\\").Replace("\"", "\\\""));
            }
        }
        strResult += "}";
        return strResult;
    }
}
