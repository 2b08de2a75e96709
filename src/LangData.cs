/*
 * Holds three static string tables for the current language (general, buff and error) and resolves
 * text keys against them. Init clears the tables and loaded flags through Reset. It then asks the
 * ReadData manager to check each language-specific text file, plus the prohibited-word list while
 * its flag is unset. Set, SetBuff and SetError fill the tables and keep the first value for each
 * key. Get, GetBuff and GetError read the tables and fall back to fixed strings for unknown keys.
 */
using UnityEngine;
using System.Collections;

public static class LangData
{
	public static Hashtable Langs = new Hashtable();
    public static Hashtable LangsBuff = new Hashtable();
    public static Hashtable LangsError = new Hashtable();
    public static EUtil.Language lType = EUtil.Language.Korean;

    public static void Init(EUtil.Language elangType)
    {
        // Reset runs first so that the flags and tables are cleared before any file check for the
        // new language starts.
        Reset();

        lType = elangType;
        string usLangCode = CFunc.GetLanguageSubText(elangType);
        Debug.Log("Language : " + elangType.ToString());

        // Each name is a prefix plus the language code; if the code were "EN", this would give
        // "Text_0_EN".
        string Text_0_url = string.Format("Text_0_{0}", usLangCode);
        string Text_1_url = string.Format("Text_1_{0}", usLangCode);
        string Text_Error_url = string.Format("Text_Error_{0}", usLangCode);
        string Text_UI_url = string.Format("Text_UI_{0}", usLangCode);
        string Text_Buff_url = string.Format("Text_Buff_{0}", usLangCode);

        SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_0, Text_0_url, "Text_0");
        SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_1, Text_1_url, "Text_1");
        SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_UI, Text_UI_url, "Text_UI");
        SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_Buff, Text_Buff_url, "Text_Buff");
        SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_Error, Text_Error_url, "Text_Error");

        // The prohibited-word name carries no language code, and Reset never clears Text_Words, so
        // this check repeats only while that flag is still false.
        if(!SingletonMono<Managers>.I.ReadData.Text_Words)
            SingletonMono<Managers>.I.ReadData.CSVVersionCheck(EUtil.CSVType.Text_Words, "Text_Prohibited", "Text_Prohibited");
    }

    /// <summary>
    /// After Delete the three tables are empty, so texts loaded again start from no entries.
    /// </summary>
    public static void Delete()
    {
        Langs.Clear();
        LangsBuff.Clear();
        LangsError.Clear();
    }

    public static void Reset()
    {
        // Only the five language-specific flags are cleared here; Text_Words keeps its value.
        SingletonMono<Managers>.I.ReadData.Text_0 = false;
        SingletonMono<Managers>.I.ReadData.Text_1 = false;
        SingletonMono<Managers>.I.ReadData.Text_Error = false;
        SingletonMono<Managers>.I.ReadData.Text_UI = false;
        SingletonMono<Managers>.I.ReadData.Text_Buff = false;

        Langs.Clear();
        LangsBuff.Clear();
        LangsError.Clear();
    }

    public static void Set(string key, string value)
    {
        // A key that already exists keeps its first value, and a later duplicate is dropped
        // without throwing. A backslash followed by n in the stored text becomes a real line
        // break.
        if (!Langs.ContainsKey(key))
        {
            value = value.Replace("\\n", "\n");
            Langs.Add(key, value);
        }
    }

    public static void SetError(string key, string value)
    {
        if (!LangsError.ContainsKey(key))
        {
            value = value.Replace("\\n", "\n");

            LangsError.Add(key, value);
        }
    }

    public static void SetBuff(string key, string value)
    {
        if (!LangsBuff.ContainsKey(key))
        {
            value = value.Replace("\\n", "\n");

            LangsBuff.Add(key, value);
        }
    }

    public static string Get(string key)
    {
        if (Langs.ContainsKey(key) == true)
        {
            string result = (string)Langs[key];
            // Every I_D token is replaced with the current nickname at read time. For example, "Hi
            // I_D" returns "Hi " followed by the nickname, and the result follows any nickname
            // change.
            result = result.Replace("I_D", SingletonMono<Managers>.I.UserInfo.NickName);

            return result;
        }
        // An unknown key returns the literal "empty" rather than null, so callers always get a
        // string.
        return "empty";
    }

    public static string GetError(string key)
    {
        if (LangsError.ContainsKey(key) == true)
        {
            // Unlike Get, error texts get no I_D substitution.
            string result = (string)LangsError[key];

            return result;
        }
        return "Error code does not exist.";
    }

    public static string GetBuff(string key)
    {
        if (LangsBuff.ContainsKey(key) == true)
        {
            string result = (string)LangsBuff[key];

            return result;
        }
        return "empty";
    }
}
