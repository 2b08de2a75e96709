using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class DungeonInstalmentData
{
    /// <summary>
    /// Keyed by row position in the parsed table, starting at 1, not by Instalment; the sorted
    /// dictionary keeps rows in file order.
    /// </summary>
    public IDictionary<int, DungeonInstalmentInfo> DungeonInstalmentInfos = new SortedDictionary<int, DungeonInstalmentInfo>();

    private static DungeonInstalmentData i;
    public static DungeonInstalmentData I
    {
        get
        {
            if (i == null)
            {
                i = new DungeonInstalmentData();
                ArrayList data = XMLMiniParser.ParseString(szData, EUtil.DataType.DungeonInstalmentData);
                i.DungeonInstalmentDataTable(data);
                szData = string.Empty;
            }
            return i;
        }
    }
    
    public void Delete()
    {
        DungeonInstalmentInfos.Clear();
        DungeonInstalmentInfos = null;
        i = null;

        System.GC.Collect();
    }

    public DungeonInstalmentInfo? GetDungeonInstalmentData(int Index)
    {
        // Linear scan in key order: the first row whose Instalment matches wins, and null means
        // none matched.
        foreach(var stData in DungeonInstalmentInfos.Values)
        {
            if(stData.Instalment == Index)
            {
                return stData;
            }
        }

        return null;
    }

    public struct DungeonInstalmentInfo
    {
        public int Instalment;
        public int RevisionHP;
        public int RevisionAtk;
        public int RevisionDef;
        public float RevisionCritDmg;
    }

    public static string szData = string.Empty;
    public void DungeonInstalmentDataTable(ArrayList pData)
    {
        // Row 0 of the parsed list is skipped, so data starts at index 1.
        for (int i = 1; i < pData.Count; ++i)
        {
            DungeonInstalmentInfo stData = new DungeonInstalmentInfo();
            var sHashTable = (Hashtable) pData[i];

            stData.Instalment = int.Parse(sHashTable["Instalment"].ToString());
            stData.RevisionHP = int.Parse(sHashTable["RevisionHP"].ToString());
            stData.RevisionAtk = int.Parse(sHashTable["RevisionAtk"].ToString());
            stData.RevisionDef = int.Parse(sHashTable["RevisionDef"].ToString());
            // Invariant culture makes "1.5" parse as 1.5 whatever the device locale.
            stData.RevisionCritDmg = float.Parse(sHashTable["RevisionCritDmg"].ToString(), CultureInfo.InvariantCulture);

            DungeonInstalmentInfos.Add(i, stData);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.DungeonInstalmentData, true);
    }
}
