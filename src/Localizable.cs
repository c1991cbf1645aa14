/*
 * Turns enum values into localized text: each enum field carries a StringValue attribute holding a
 * localization term, read by reflection and passed to I2's LocalizationManager. GetString casts an
 * EMLanguage to its int code and, depending on isCN, reads that code back as EMLanguage or
 * EMLanguage_EN, so both enums must use the same numbers for the same text. Error codes with no
 * text fall back to the SERVER_ERROR text.
 */
using I2.Loc;
using System;
using System.Reflection;
using UnityEngine;

public class Localizable
{
	static bool isCN = true;

    /// <summary>
    /// Key stays null when the field has no StringValue or the lookup throws; an undefined enum
    /// value's ToString gives a number, GetField then returns null and the catch swallows the
    /// exception.
    /// </summary>
    private static string GetStringFromEnum(Enum value)
    {
        string key = null;
        try
        {
            Type type = value.GetType();
            FieldInfo fieldInfo = type.GetField(value.ToString());
            StringValue[] attribs = fieldInfo.GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            if (attribs.Length > 0)
            {
                key = attribs[0].Value;
            }
        }
        catch
        {
        }

        return LocalizationManager.GetTermTranslation(key);
    }

	public static string GetString(EMLanguage language)
	{
		return GetStringFromCode((int)language);
	}

    private static string GetStringFromCode(int code)
	{
		if(isCN)
		{
			return GetStringFromEnum((EMLanguage)Enum.ToObject(typeof(EMLanguage), code));
		}
		else
		{
			return GetStringFromEnum((EMLanguage_EN)Enum.ToObject(typeof(EMLanguage_EN),code));
		}
       
    }

    public static string GetErrorString(EMErrorCode errorCode)
    {
        string str = GetStringFromEnum(errorCode);
        // SUCCESS is exempt, so an empty SUCCESS text is returned as is rather than replaced.
        if (errorCode != EMErrorCode.SUCCESS && string.IsNullOrEmpty(str))
        {
            str = GetStringFromEnum(EMErrorCode.SERVER_ERROR);
        } 
        return str;
    }

    public static EMErrorCode DefineErrorCode(int key)
    {
        // A server code not defined in EMErrorCode maps to SERVER_ERROR instead of an unnamed enum
        // value.
        if (Enum.IsDefined(typeof(EMErrorCode), key))
        {
            return (EMErrorCode)key;
        }
        return EMErrorCode.SERVER_ERROR;
    }
}

public class StringValue : System.Attribute
{
    private string _value;

    public StringValue(string value)
    {
        _value = value;
    }

    public string Value
    {
        get { return _value; }
    }
}
