/*
 * Gathers static string helpers. They parse text into a chosen primitive type, parse floats
 * written with an 'e' exponent, and read and write length-prefixed strings with BinaryReader and
 * BinaryWriter. They also cut strings at '|' or between two markers. The Encoding property is set
 * to UTF-8 once in the static constructor, and both BinaryReadString and BinaryWriteString use it,
 * so the two sides agree on bytes.
 */
using System;
using UnityEngine;
using System.Text;
using System.IO;

public static class StringUtil
{
    public enum EStrDataType
    {
        None,
        Char,
        Byte,
        Short,
        UShort,
        Int,
        UInt,
        Float,
        Double,
        Bool,
        String
    }

    static Encoding _encoding;

    static StringUtil()
    {
        _encoding = Encoding.UTF8;
    }

    public static Encoding Encoding
    {
        get
        {
            return _encoding;
        }
    }

    /// <summary>
    /// Compares the requested Type against each supported primitive and calls its Parse. A parse
    /// error is logged and null returned, and an unsupported type also yields null. float and
    /// double parsing follows the current culture's decimal separator.
    /// </summary>
    public static object StringParse(Type dataType, string value)
    {
        try
        {
            if (dataType == typeof(char))
            {
                return char.Parse(value);
            }
            else if (dataType == typeof(sbyte))
            {
                return sbyte.Parse(value);
            }
            else if (dataType == typeof(byte))
            {
                return byte.Parse(value);
            }
            else if (dataType == typeof(short))
            {
                return short.Parse(value);
            }
            else if (dataType == typeof(ushort))
            {
                return ushort.Parse(value);
            }
            else if (dataType == typeof(int))
            {
                return int.Parse(value);
            }
            else if (dataType == typeof(uint))
            {
                return uint.Parse(value);
            }
            else if (dataType == typeof(float))
            {
                return float.Parse(value);
            }
            else if (dataType == typeof(double))
            {
                return double.Parse(value);
            }
            else if (dataType == typeof(bool))
            {
                return bool.Parse(value);
            }
            else if (dataType == typeof(string))
            {
                return value;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(string.Format("StringUtil.StringParse ERROR - TYPE : {0} / value : {1} / Message : {2}", dataType, value, e.Message));
        }
        return null;
    }

    /// <summary>
    /// Splits at 'e' and multiplies the first part by 10 to the second: "1.5e3" gives 1.5 * 1000 =
    /// 1500, and "2.5" gives 2.5 * 10^0 = 2.5. Only lowercase 'e' splits, and parts after a second
    /// 'e' are ignored.
    /// </summary>
    public static float StringToFloat(string aString)
    {
        string[] operatedStrings = aString.Split('e');
        float value = float.Parse(operatedStrings[0]);
        float exponent = 0f;
        if (operatedStrings.Length > 1)
        {
            exponent = float.Parse(operatedStrings[1]);
        }
        return value * Mathf.Pow(10f, exponent);
    }

    /// <summary>
    /// Reads a 4-byte little-endian length, then that many bytes, and must mirror
    /// BinaryWriteString, which writes the byte count rather than the char count. For example, "é"
    /// is stored as length 2 followed by two bytes.
    /// </summary>
    public static string BinaryReadString(ref BinaryReader reader)
    {
        int nameBytes = reader.ReadInt32();
        return Encoding.GetString(reader.ReadBytes(nameBytes));
    }

    public static void BinaryWriteString(ref BinaryWriter writer, string str)
    {
        byte[] nameBytes = Encoding.GetBytes(str);
        writer.Write(nameBytes.Length);
        writer.Write(nameBytes);
    }

    /// <summary>
    /// "a|b|c" gives front "a" and back "b"; "abc" gives front "abc" and an empty back; null or
    /// empty input leaves both empty.
    /// </summary>
    public static void SplitString(string parserStr, out string front, out string back)
    {
        front = string.Empty;
        back = string.Empty;

        if (parserStr != null && parserStr.Length > 0)
        {
            string[] splitStr = parserStr.Split('|');

            if (splitStr.Length >= 2)
            {
                front = splitStr[0];
                back = splitStr[1];
            }
            else
            {
                front = splitStr[0];
            }
        }
    }
    // StringUtil.GetMiddleString("ComponentBaseData(New)", "ComponentBaseData(", ")");
    public static string GetMiddleString(string str, string begin, string end)
    {
        if (string.IsNullOrEmpty(str))
            return null;
        string result = null;
        // Only the first begin counts, and end is searched after it: "x(a)(b)" with "(" and ")"
        // gives "a". If end is missing the rest of the string is returned; if begin is missing the
        // result is null.
        if (str.IndexOf(begin) > -1)
        {
            str = str.Substring(str.IndexOf(begin) + begin.Length);
            if (str.IndexOf(end) > -1)
                result = str.Substring(0, str.IndexOf(end));
            else
                result = str;
        }
        return result;
    }
}
