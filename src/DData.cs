/*
 * Keeps one static word table and checks text against its values: CheckContain returns a stored
 * word found inside the text, CheckCompare one equal to it, each null if none, and GetEqual masks
 * a word with "**".
 */
using UnityEngine;
using System.Collections;

public class DData
{
	public static Hashtable Words = new Hashtable ();

	public static void Delete()
	{
		Words.Clear();
	}

	public static void Set(string key, string value)
	{
		// Only the first value for a key is kept; backslash-n text becomes a real newline.
		if( !Words.ContainsKey(key) )
		{
			value = value.Replace("\\n", "\n");
			Words.Add(key, value);
		}
	}

	public static string CheckContain(string Value)
	{
		foreach (string szResult in Words.Values )
		{
			if(Value.Contains(szResult))
			{
				return szResult;
			}
		}
		return null;
	}

	public static string CheckCompare(string Value)
	{
		foreach (string szResult in Words.Values )
		{
			if(Value.Equals(szResult))
			{
				return szResult;
			}
		}
		return null;
	}

	public static string GetEqual(string Value, string sz)
	{
		if( !sz.Equals( string.Empty ) )
		{
			Value = Value.Replace(sz, "**");
		}
		return Value;
	}
}
