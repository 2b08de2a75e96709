/*
 * Loads the NPC table as a lazily built singleton and keeps two static version tables keyed by
 * file name, one for patch files and one for asset bundles. Each loader skips entry 0 of the
 * parsed list and reads the named columns of every later row. It then reports its data type as
 * loaded to the shared ReadData. PatchACData reports PatchAC as loaded without reading any data.
 */
using UnityEngine;
using System.Collections;

public class NpcData
{
    /// <summary>
    /// Raw NPC table text; must be set before the first read of I, which parses it once and then
    /// empties it.
    /// </summary>
    public static string szData = string.Empty;

    public struct NpcInfo
    {
        public int    Index;
        public string Name;
        public int    MasterIndex;  // 이 애가 복사할 오리지날 몹인덱스

        /// <summary>
        /// Sets sentinel values: -1 for both indexes and the text "-1" for Name.
        /// </summary>
        public void Init()
        {
            Index = -1;
            Name = "-1";

            MasterIndex = -1;
        }

    };

    public NpcData() {}

    private static NpcData i;

    public static NpcData I
    {
        get
        {
            if( i == null )
            {
                i = new NpcData();
                ArrayList kArray = XMLMiniParser.ParseString( szData, EUtil.DataType.NpcData );
                i.NpcDataTable( kArray );
                szData = string.Empty;
            }

            return i;
        }
    }

    public void Delete()
    {
        i = null;

        NpcInfos.Clear();
        NpcInfos = null;

        System.GC.Collect();
    }

    /// <summary>
    /// Keyed by row position, not by NPC Index; GetNpc scans the values and returns the first
    /// match, or null.
    /// </summary>
    public System.Collections.Generic.IDictionary<int, NpcInfo> NpcInfos = new System.Collections.Generic.SortedDictionary<int, NpcInfo>();

    public NpcInfo? GetNpc( int NpcIndex )
    {
        foreach(NpcInfo npc in NpcInfos.Values)
        {
            if( npc.Index == NpcIndex )
                return npc;
        }

        return null;
    }

    public void NpcDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; ++i)
        {
            NpcInfo npc = new NpcInfo();
            Hashtable htPData = (Hashtable)pData[i];
            string szIdx = htPData["Index"].ToString();
            npc.Index = int.Parse(szIdx);

            npc.Name = htPData["Name"].ToString();

            string sz2 = htPData["MasterIndex"].ToString();
            npc.MasterIndex = int.Parse(sz2);

            NpcInfos.Add(i, npc);
        }

        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.NpcData, true ); 
    }
}

public class PatchACData
{
    public PatchACData() { }
    public static void ReadyPatchAC()
    {
        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.PatchAC, true );
    }
}

public static class PatchData
{
    /// <summary>
    /// Maps file name to version number; ReadDataTable fills it and Delete leaves it null, so it
    /// must not be read or filled after Delete.
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, int> PatchInfos = new System.Collections.Generic.SortedDictionary<string, int>();

    public static void Delete()
    {
        if ( PatchInfos != null )
        {
            PatchInfos.Clear();
            PatchInfos = null;
        }
    }

    /// <summary>
    /// Scans the keys with string Equals, which is ordinal and case-sensitive; returns the stored
    /// version, or -1 when the name is absent.
    /// </summary>
    public static int GetPatchInfo( string sz )
    {
        foreach( string patchINfo in PatchInfos.Keys )
        {
            if( patchINfo.Equals(sz) )
                return PatchInfos[patchINfo];
        }

        return -1;
    }

    public static int GetPatchTotalCount()
    {    
        return PatchInfos.Count;
    }

    public static void ReadDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; ++i)
        {
            Hashtable htPData = (Hashtable)pData[i];

            string szFile = htPData["file"].ToString();
            string szVer = htPData["version"].ToString();

            int ver;
            ver = int.Parse( szVer );

            // The first row for a file name wins; later rows with the same name are ignored
            // instead of making Add throw.
            if(!PatchInfos.ContainsKey(szFile))
                PatchInfos.Add( szFile, ver );
        }

        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.Patch, true );
    }
}

/// <summary>
/// Follows the same rules as PatchData but keeps its own table for asset bundle versions and
/// reports PatchAB as loaded.
/// </summary>
public static class PatchAssetBundle
{
    public static System.Collections.Generic.IDictionary<string, int> PatchABInfos = new System.Collections.Generic.SortedDictionary<string, int>();
    public static void Delete()
    {
        if ( PatchABInfos != null )
        {
            PatchABInfos.Clear();
            PatchABInfos = null;
        }
    }

    public static int GetPatchInfo(string sz)
    {
        foreach (string patchINfo in PatchABInfos.Keys)
        {
            if (patchINfo.Equals(sz))
                return PatchABInfos[patchINfo];
        }

        return -1;
    }

    public static int GetPatchTotalCount()
    {
        return PatchABInfos.Count;
    }

    public static void ReadDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; ++i)
        {
            Hashtable htPData = (Hashtable)pData[i];

            string szFile = htPData["file"].ToString();
            string szVer = htPData["version"].ToString();

            int ver;
            ver = int.Parse(szVer);

            if (!PatchABInfos.ContainsKey(szFile))
                PatchABInfos.Add(szFile, ver);
        }

        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.PatchAB, true );
    }
}
