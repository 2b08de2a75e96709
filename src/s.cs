/*
 * Writes filtered log lines to a file in Unity's persistent data folder, and for dbg, wrn and err
 * also to the Unity console. Each log call checks its type against the shared filter lType, joins
 * its arguments with Tostring, adds a numbered time header in Tolog and appends the line through
 * Writeln, which opens the file on first use.
 */
using System.IO;
using UnityEngine;
using System;

public static class s
{
    /// <summary>
    /// Bit flags used both as message types and as the lType filter, so several can be combined.
    /// Exception, skillCancel and Tutorial share one bit, as do Player and NeedSkillPoint, so each
    /// matches the others.
    /// </summary>
    public enum LogType
    {
        None            = 1,
        All             = 1 << 1,
        Player          = 1 << 2, // 4
        Monster         = 1 << 3, // 8
        Skill           = 1 << 4, // 16
        UI              = 1 << 5, // 32
        Item            = 1 << 6, // 64
        Server          = 1 << 7, // 128
        File            = 1 << 8, // 256
        Quest           = 1 << 9, // 512
        Exception       = 1 << 10,  // 1024
        skillCancel     = 1 << 10,  // 1024
        Tutorial        = 1 << 10,  // 1024
        MobAction       = 1 << 11,  // 2048
        MobMove         = 1 << 12,  // 4096
        CharAction      = 1 << 13,  // 8192
        CharMove        = 1 << 14,  // 16384   
        PartsChange     = 1 << 15,  // 32768
        System          = 1 << 16,  // 65536     
        KLP             = 1 << 17,  // 131072
        Damage          = 1 << 18, //262144
        FB              = 1 << 19,  // 524288        
        Myhouse         = 1 << 20,  // 1048576       
        Buff            = 1 << 21,  // 2097152
        Billing         = 1 << 22,  // 4194304    
        PassiveSkill    = 1 << 23,   // 8388608
        MyhouseInventory = 1 << 24,  // 16777216
        SkillExp        = 1 << 25,  // 33554432
        BuffEnd         = 1 << 26,  // 67108864
        BuffStart       = 1 << 27,  // 134217728
        AttackDamage    = 1 << 28,  // 268435456
        Pick            = 1 << 29, // 536870912
        SkillDamage     = 1 << 30, // 1073741824
        NeedSkillPoint  = 1 << 2,  // 4
        Mp              = 1 << 31, // -2147483648
    }

    static TextWriter s_logw = null;
    static long s_logid = 0;
    /// <summary>
    /// Read by every log method; the default None turns all output off, and All lets every type
    /// through.
    /// </summary>
    public static LogType lType = LogType.None;
    // start time
    static long s_ts = DateTime.Now.ToFileTimeUtc();

    static public void Writeln(string s)
    {
        // The file is created on the first write; File.CreateText replaces any file of that name,
        // so each run starts with an empty log.
        if (s_logw == null)
            s_logw = File.CreateText(Application.persistentDataPath + "/log22.txt");

        s_logw.WriteLine(s);

        s_logw.Flush(); // 무조건 밀어넣기!!
    }

    static public void Close()
    {
        if (s_logw != null)
        {
            s_logw.Close();
        }
    }

    static public double Sec()
    {
        // FileTime values count 100-nanosecond ticks, so multiplying the difference by 1e-7 gives
        // seconds: 25,000,000 ticks since s_ts yields 2.5.
        return (DateTime.Now.ToFileTimeUtc() - s_ts) * 0.0000001f;
    }

    static public string Tolog(string c, LogType type, string s)
    {
        // The counter is incremented before formatting, so the first line is numbered 1; only the
        // hour, minute and second of local time are shown.
        string head = string.Format("Num:{0} t:{1} m:{2} s:{3}", ++s_logid, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

        // Example result: [Num:1 t:14 m:5 s:9][LogType:dbg(Skill)][hp 10].
        return string.Format("[{0}][LogType:{1}({2})][{3}]", head, c, type, s);
    }

    static public string Tostring(object[] a)
    {
        string text = string.Empty;
        // Items are joined with no separator and null items appear as <null>, so {"hp ", 10, null}
        // gives "hp 10<null>".
        foreach (object p in a)
            text += p == null ? "<null>" : p.ToString();

        return text;
    }

    static public string Tostring(byte[] a)
    {
        string text = string.Empty;
        // Each byte becomes a space plus two uppercase hex digits, so {10, 255} gives " 0A FF".
        foreach (var b in a)
            text += " " + b.ToString("X2");

        return text;
    }

    static public void log(LogType type, params object[] a)
    {
        if (lType == LogType.None)
            return;

        // A message passes when the filter is All, when every bit of its type is set in lType, or
        // when lType is exactly Exception, which lets every type through. Example: lType = Player
        // | Skill passes Skill but not Monster.
        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("log", type, Tostring(a));
            Writeln(message);
        }
    }
    static public void log(LogType type, byte[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("log", type, Tostring(a));
            Writeln(message);
        }
    }
    static public void dbg(LogType type, params object[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("dbg", type, Tostring(a));
            Writeln(message);
            Debug.Log(message);
        }
    }
    static public void dbg(LogType type, byte[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("dbg", type, Tostring(a));
            Writeln(message);
            Debug.Log(message);
        }
    }
    static public void wrn(LogType type, params object[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("wrn", type, Tostring(a));
            Writeln(message);
            Debug.LogWarning(message);
        }
    }
    static public void wrn(LogType type, byte[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || lType == LogType.Exception)
        {
            string message = Tolog("wrn", type, Tostring(a));
            Writeln(message);
            Debug.LogWarning(message);
        }
    }
    static public void err(LogType type, params object[] a)
    {
        if (lType == LogType.None)
            return;

        // Unlike the other levels, an error whose type includes the Exception bit is written under
        // any filter except None, while lType equal to Exception no longer passes other types.
        if (lType == LogType.All || (lType & type) == type || (type & LogType.Exception) == LogType.Exception)
        {
            string message = Tolog("err", type, Tostring(a));
            Writeln(message);
            Debug.LogError(message);
        }
    }
    static public void err(LogType type, byte[] a)
    {
        if (lType == LogType.None)
            return;

        if (lType == LogType.All || (lType & type) == type || (type & LogType.Exception) == LogType.Exception)
        {
            string message = Tolog("err", type, Tostring(a));
            Writeln(message);
            Debug.LogError(message);
        }
    }
}
