/*
 * JSON <-> objects for the HTTP responses and the cached data, built on LitJson's reader and
 * writer. GetData maps JSON keys onto the public fields (and settable public properties) of the
 * type: nested classes, List<T>, arrays and enums included. Unknown keys are ignored, a JSON null
 * leaves the field's initial value, and integers keep their exact value (long/ulong, never through
 * double), so 64-bit ids survive and a number can fill a string field. Bad or empty input gives
 * null. GetJson writes public fields the same way round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

public static class JsonHelper
{
    // 防止循环引用导致的无限递归
    private const int MAX_DEPTH = 64;

    // The value cannot go into the target type, so the target keeps its value.
    private static readonly object Skip = new object();

    private static readonly Dictionary<Type, MemberTable> _readMembers = new Dictionary<Type, MemberTable>();
    private static readonly Dictionary<Type, List<MemberInfo>> _writeMembers = new Dictionary<Type, List<MemberInfo>>();
    private static readonly object _lock = new object();

    #region Json -> Object

    public static T GetData<T>(string json)
    {
        if (string.IsNullOrEmpty(json) || json.Trim().Length == 0)
        {
            return default(T);
        }
        try
        {
            JsonReader reader = new JsonReader(json);
            if (!reader.Read())
            {
                return default(T);
            }
            object tree = ReadValue(reader, 0);
            object result = ConvertOrSkip(tree, typeof(T), 0);
            if (result == null || ReferenceEquals(result, Skip))
            {
                return default(T);
            }
            return (T)result;
        }
        catch (Exception e)
        {
            LogHelper.Info(string.Format("JsonHelper.GetData<{0}> failed: {1}", typeof(T).Name, e.Message));
            return default(T);
        }
    }

    // The value at the reader's current token, as Dictionary / List / boxed primitive / null.
    private static object ReadValue(JsonReader reader, int depth)
    {
        if (depth > MAX_DEPTH)
        {
            throw new JsonException("JSON nested too deep");
        }
        switch (reader.Token)
        {
            case JsonToken.ObjectStart:
                {
                    Dictionary<string, object> obj = new Dictionary<string, object>();
                    while (reader.Read())
                    {
                        if (reader.Token == JsonToken.ObjectEnd)
                        {
                            return obj;
                        }
                        if (reader.Token != JsonToken.PropertyName)
                        {
                            throw new JsonException("Property name expected");
                        }
                        string key = (string)reader.Value;
                        if (!reader.Read())
                        {
                            break;
                        }
                        obj[key] = ReadValue(reader, depth + 1);
                    }
                    throw new JsonException("Unexpected end of object");
                }
            case JsonToken.ArrayStart:
                {
                    List<object> array = new List<object>();
                    while (reader.Read())
                    {
                        if (reader.Token == JsonToken.ArrayEnd)
                        {
                            return array;
                        }
                        array.Add(ReadValue(reader, depth + 1));
                    }
                    throw new JsonException("Unexpected end of array");
                }
            case JsonToken.Int:
            case JsonToken.Long:
            case JsonToken.Double:
            case JsonToken.String:
            case JsonToken.Boolean:
                return reader.Value;
            case JsonToken.Null:
                return null;
            default:
                throw new JsonException("Unexpected token " + reader.Token);
        }
    }

    private static object ConvertOrSkip(object value, Type type, int depth)
    {
        if (value == null || depth > MAX_DEPTH)
        {
            return Skip;
        }

        Type underlying = Nullable.GetUnderlyingType(type);
        if (underlying != null)
        {
            type = underlying;
        }

        if (type == typeof(object))
        {
            return value;
        }
        if (type == typeof(string))
        {
            return ToText(value);
        }
        if (type.IsEnum)
        {
            return ToEnum(value, type);
        }
        if (type == typeof(bool))
        {
            return ToBool(value);
        }
        if (IsNumberType(type))
        {
            return ToNumber(value, type);
        }
        if (type == typeof(char))
        {
            string text = ToText(value) as string;
            return string.IsNullOrEmpty(text) ? Skip : (object)text[0];
        }
        if (type == typeof(DateTime))
        {
            DateTime date;
            string text = value as string;
            if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return Skip;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            // 贴图等引擎对象不从JSON生成
            return Skip;
        }

        if (type.IsArray)
        {
            List<object> items = value as List<object>;
            if (items == null)
            {
                return Skip;
            }
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(ElementValue(items[i], elementType, depth + 1), i);
            }
            return array;
        }

        if (type.IsGenericType)
        {
            Type definition = type.GetGenericTypeDefinition();
            Type[] args = type.GetGenericArguments();
            if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>) || definition == typeof(IEnumerable<>))
            {
                List<object> items = value as List<object>;
                if (items == null)
                {
                    return Skip;
                }
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args[0]));
                for (int i = 0; i < items.Count; i++)
                {
                    list.Add(ElementValue(items[i], args[0], depth + 1));
                }
                return list;
            }
            if ((definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>)) && args[0] == typeof(string))
            {
                Dictionary<string, object> obj = value as Dictionary<string, object>;
                if (obj == null)
                {
                    return Skip;
                }
                IDictionary dict = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                foreach (KeyValuePair<string, object> pair in obj)
                {
                    dict[pair.Key] = ElementValue(pair.Value, args[1], depth + 1);
                }
                return dict;
            }
        }

        Dictionary<string, object> source = value as Dictionary<string, object>;
        if (source == null || type.IsAbstract || type.IsInterface || type.IsPrimitive)
        {
            return Skip;
        }
        return ToObject(source, type, depth);
    }

    // A list/array element: a null or unconvertible element becomes the type's default.
    private static object ElementValue(object value, Type type, int depth)
    {
        object result = ConvertOrSkip(value, type, depth);
        if (ReferenceEquals(result, Skip))
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        return result;
    }

    private static object ToObject(Dictionary<string, object> source, Type type, int depth)
    {
        // Field initializers (e.g. discount = -1) run here and stay for absent or null keys.
        object target = Activator.CreateInstance(type, true);
        MemberTable members = GetReadMembers(type);
        foreach (KeyValuePair<string, object> pair in source)
        {
            MemberInfo member = members.Find(pair.Key);
            if (member == null)
            {
                continue;
            }
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;
            Type memberType = field != null ? field.FieldType : property.PropertyType;
            try
            {
                object converted = ConvertOrSkip(pair.Value, memberType, depth + 1);
                if (ReferenceEquals(converted, Skip))
                {
                    continue;
                }
                if (field != null)
                {
                    field.SetValue(target, converted);
                }
                else
                {
                    property.SetValue(target, converted, null);
                }
            }
            catch (Exception e)
            {
                LogHelper.Info(string.Format("JsonHelper: {0}.{1} not set: {2}", type.Name, member.Name, e.Message));
            }
        }
        return target;
    }

    private static object ToText(object value)
    {
        if (value is string)
        {
            return value;
        }
        if (value is bool)
        {
            return (bool)value ? "true" : "false";
        }
        if (value is double)
        {
            return ((double)value).ToString("R", CultureInfo.InvariantCulture);
        }
        if (value is int || value is long || value is ulong)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        return Skip;
    }

    private static object ToBool(object value)
    {
        if (value is bool)
        {
            return value;
        }
        if (value is int || value is long)
        {
            return Convert.ToInt64(value) != 0;
        }
        if (value is ulong)
        {
            return (ulong)value != 0;
        }
        if (value is double)
        {
            return (double)value != 0d;
        }
        string text = value as string;
        if (text != null)
        {
            text = text.Trim();
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1")
            {
                return true;
            }
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0")
            {
                return false;
            }
        }
        return Skip;
    }

    private static object ToEnum(object value, Type type)
    {
        try
        {
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                {
                    return Skip;
                }
                // A name ("EMBACKPACK_POSTAL") or a number in text ("1").
                return Enum.Parse(type, text, true);
            }
            object number = ToNumber(value, typeof(long));
            if (ReferenceEquals(number, Skip))
            {
                if (value is ulong)
                {
                    return Enum.ToObject(type, (ulong)value);
                }
                return Skip;
            }
            return Enum.ToObject(type, (long)number);
        }
        catch (Exception)
        {
            return Skip;
        }
    }

    private static bool IsNumberType(Type type)
    {
        return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(sbyte)
            || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(byte)
            || type == typeof(double) || type == typeof(float) || type == typeof(decimal);
    }

    private static bool IsIntegerType(Type type)
    {
        return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(sbyte)
            || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(byte);
    }

    private static object ToNumber(object value, Type type)
    {
        try
        {
            if (value is bool)
            {
                value = (bool)value ? 1L : 0L;
            }
            else if (value is int)
            {
                value = (long)(int)value;
            }
            else if (value is string)
            {
                value = ParseNumber(((string)value).Trim(), type);
                if (ReferenceEquals(value, Skip))
                {
                    return Skip;
                }
            }

            if (value is decimal)
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (value is long || value is ulong)
            {
                // 整数直接转换, 不经过 double
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (value is double)
            {
                double d = (double)value;
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    return Skip;
                }
                if (IsIntegerType(type))
                {
                    d = Math.Truncate(d);
                }
                return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
        }
        catch (Exception)
        {
            // Out of range for the field's type.
        }
        return Skip;
    }

    // Number text: integers as long/ulong, decimal fields keep every digit, the rest as double.
    private static object ParseNumber(string text, Type type)
    {
        if (text.Length == 0)
        {
            return Skip;
        }
        long l;
        if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
        {
            return l;
        }
        ulong ul;
        if (ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out ul))
        {
            return ul;
        }
        decimal m;
        if (type == typeof(decimal) && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out m))
        {
            return m;
        }
        double d;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        {
            return d;
        }
        return Skip;
    }

    private static MemberTable GetReadMembers(Type type)
    {
        lock (_lock)
        {
            MemberTable table;
            if (!_readMembers.TryGetValue(type, out table))
            {
                table = new MemberTable(type);
                _readMembers[type] = table;
            }
            return table;
        }
    }

    // The writable public fields and properties of a type by name; an exact name wins over one
    // that only differs in case.
    private class MemberTable
    {
        private readonly Dictionary<string, MemberInfo> _exact = new Dictionary<string, MemberInfo>(StringComparer.Ordinal);
        private readonly Dictionary<string, MemberInfo> _ignoreCase = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);

        public MemberTable(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.IsInitOnly || field.IsLiteral)
                {
                    continue;
                }
                Add(field.Name, field);
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                Add(property.Name, property);
            }
        }

        private void Add(string name, MemberInfo member)
        {
            // A derived class's member comes first and hides the base one of the same name.
            if (!_exact.ContainsKey(name))
            {
                _exact[name] = member;
            }
            if (!_ignoreCase.ContainsKey(name))
            {
                _ignoreCase[name] = member;
            }
        }

        public MemberInfo Find(string key)
        {
            MemberInfo member;
            if (key == null)
            {
                return null;
            }
            if (_exact.TryGetValue(key, out member))
            {
                return member;
            }
            if (_ignoreCase.TryGetValue(key, out member))
            {
                return member;
            }
            return null;
        }
    }

    #endregion

    #region Object -> Json

    public static string GetJson(object obj)
    {
        if (obj == null || obj is UnityEngine.Object)
        {
            return "null";
        }
        try
        {
            JsonWriter writer = new JsonWriter();
            WriteValue(writer, obj, 0);
            return writer.ToString();
        }
        catch (Exception e)
        {
            LogHelper.Info(string.Format("JsonHelper.GetJson failed: {0}", e.Message));
            return string.Empty;
        }
    }

    private static void WriteValue(JsonWriter writer, object value, int depth)
    {
        if (depth > MAX_DEPTH)
        {
            throw new JsonException("Object nested too deep");
        }
        if (value == null || value is UnityEngine.Object)
        {
            writer.Write((string)null);
            return;
        }
        Type type = value.GetType();
        if (value is string)
        {
            writer.Write((string)value);
        }
        else if (value is bool)
        {
            writer.Write((bool)value);
        }
        else if (value is char)
        {
            writer.Write(value.ToString());
        }
        else if (type.IsEnum)
        {
            if (Enum.GetUnderlyingType(type) == typeof(ulong))
            {
                writer.Write(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
        }
        else if (value is int || value is short || value is sbyte || value is byte || value is ushort)
        {
            writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }
        else if (value is long || value is uint)
        {
            writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        else if (value is ulong)
        {
            writer.Write((ulong)value);
        }
        else if (value is float)
        {
            float f = (float)value;
            if (float.IsNaN(f) || float.IsInfinity(f))
            {
                writer.Write((string)null);
            }
            else
            {
                writer.Write(f);
            }
        }
        else if (value is double)
        {
            double d = (double)value;
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                writer.Write((string)null);
            }
            else
            {
                writer.Write(d);
            }
        }
        else if (value is decimal)
        {
            writer.Write((decimal)value);
        }
        else if (value is DateTime)
        {
            writer.Write(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
        }
        else if (value is IDictionary)
        {
            writer.WriteObjectStart();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                WriteValue(writer, entry.Value, depth + 1);
            }
            writer.WriteObjectEnd();
        }
        else if (value is IEnumerable)
        {
            writer.WriteArrayStart();
            foreach (object item in (IEnumerable)value)
            {
                WriteValue(writer, item, depth + 1);
            }
            writer.WriteArrayEnd();
        }
        else
        {
            writer.WriteObjectStart();
            foreach (MemberInfo member in GetWriteMembers(type))
            {
                object memberValue;
                FieldInfo field = member as FieldInfo;
                try
                {
                    memberValue = field != null ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value, null);
                }
                catch (Exception)
                {
                    continue;
                }
                writer.WritePropertyName(member.Name);
                WriteValue(writer, memberValue, depth + 1);
            }
            writer.WriteObjectEnd();
        }
    }

    // Public fields (not [NonSerialized]) and public get/set properties, as GetData reads them.
    private static List<MemberInfo> GetWriteMembers(Type type)
    {
        lock (_lock)
        {
            List<MemberInfo> members;
            if (_writeMembers.TryGetValue(type, out members))
            {
                return members;
            }
            members = new List<MemberInfo>();
            HashSet<string> names = new HashSet<string>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false) || !names.Add(field.Name))
                {
                    continue;
                }
                members.Add(field);
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() == null || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0 || !names.Add(property.Name))
                {
                    continue;
                }
                members.Add(property);
            }
            _writeMembers[type] = members;
            return members;
        }
    }

    #endregion
}
