/*
 * JSON <-> objects for the HTTP replies and the cached data, on LitJson. GetData reads the text
 * with LitJson's reader and fills the public fields (and settable properties) of the type: nested
 * classes, List<T>, arrays and enums. Unknown keys are ignored, a JSON null leaves the field's
 * default, integers stay exact (long ids never pass through double) and a number fills a string
 * field with its text. Input that is not JSON gives null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

public static class JsonHelper
{
    public static T GetData<T>(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return default(T);
        }
        try
        {
            JsonReader reader = new JsonReader(json);
            reader.Read();
            object result = Convert(Read(reader), typeof(T));
            return result is T ? (T)result : default(T);
        }
        catch (Exception e)
        {
            LogHelper.Info(string.Format("JsonHelper.GetData<{0}> failed: {1}", typeof(T).Name, e.Message));
            return default(T);
        }
    }

    public static string GetJson(object obj)
    {
        return JsonMapper.ToJson(obj);
    }

    // The value at the reader's token: a Dictionary, a List, a boxed primitive or null.
    private static object Read(JsonReader reader)
    {
        switch (reader.Token)
        {
            case JsonToken.ObjectStart:
                Dictionary<string, object> obj = new Dictionary<string, object>();
                while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
                {
                    string key = (string)reader.Value;
                    reader.Read();
                    obj[key] = Read(reader);
                }
                return obj;
            case JsonToken.ArrayStart:
                List<object> list = new List<object>();
                while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                {
                    list.Add(Read(reader));
                }
                return list;
            case JsonToken.Null:
                return null;
            case JsonToken.Int:
            case JsonToken.Long:
            case JsonToken.Double:
            case JsonToken.String:
            case JsonToken.Boolean:
                return reader.Value;
            default:
                throw new JsonException("Unexpected token " + reader.Token);
        }
    }

    // value converted to type, or null when it does not fit (the field then keeps its default).
    private static object Convert(object value, Type type)
    {
        if (value == null)
        {
            return null;
        }
        if (type == typeof(string))
        {
            return value is IConvertible ? System.Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }
        if (type.IsEnum)
        {
            return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        if (type.IsPrimitive || type == typeof(decimal))
        {
            try
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
        List<object> items = value as List<object>;
        if (items != null)
        {
            Type itemType = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            if (itemType == null)
            {
                return null;
            }
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (object item in items)
            {
                list.Add(Convert(item, itemType));
            }
            if (!type.IsArray)
            {
                return list;
            }
            Array array = Array.CreateInstance(itemType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        Dictionary<string, object> fields = value as Dictionary<string, object>;
        if (fields == null || type.IsAbstract)
        {
            return null;
        }
        object result = Activator.CreateInstance(type, true);
        foreach (KeyValuePair<string, object> field in fields)
        {
            FieldInfo fieldInfo = type.GetField(field.Key, BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo property = fieldInfo == null ? type.GetProperty(field.Key, BindingFlags.Instance | BindingFlags.Public) : null;
            Type memberType = fieldInfo != null ? fieldInfo.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
            object converted = memberType == null ? null : Convert(field.Value, memberType);
            if (converted == null)
            {
                continue;
            }
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(result, converted);
            }
            else
            {
                property.SetValue(result, converted);
            }
        }
        return result;
    }
}
