using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class DungeonHelpItemData
{
    public struct DungeonHelpItemInfo
    {
        public int Index;
        public EUtil.AttributeType aType;
        public float Value;
        public int Price;
        public string Name;
        public string Desc;
    }

    private static DungeonHelpItemData i;
    public IDictionary<int, DungeonHelpItemInfo> DungeonHelpItemInfos = new SortedDictionary<int, DungeonHelpItemInfo>();
    public static string szData = string.Empty;

    public static DungeonHelpItemData I
    {
        get
        {
            if (i == null)
            {
                i = new DungeonHelpItemData();
                var tData = XMLMiniParser.ParseString(szData, EUtil.DataType.BattleDungeonHelpItem);
                i.DungeonHelpItemDataTable(tData);
                szData = string.Empty;
            }
            return i;
        }
    }

    public void Delete()
    {
        DungeonHelpItemInfos.Clear();
        DungeonHelpItemInfos = null;
        i = null;

        GC.Collect();
    }


    /// <summary>
    /// A linear search that returns a copy of the first item with this Index, or null when none
    /// matches.
    /// </summary>
    public DungeonHelpItemInfo? GetDungeonHelpItem(int Index)
    {
        foreach (var dungeonhelpItem in DungeonHelpItemInfos.Values)
        {
            if (dungeonhelpItem.Index == Index)
            {
                return dungeonhelpItem;
            }
        }
        return null;
    }

    public void DungeonHelpItemDataTable(ArrayList pData)
    {
        for (int n = 1; n < pData.Count; n++)
        {
            DungeonHelpItemInfo tDungeonMapInfo;
            Hashtable pHash = (Hashtable)pData[n];

            string sz = pHash["Index"].ToString();
            tDungeonMapInfo.Index = int.Parse(sz);
            sz = pHash["AttributeType"].ToString();
            tDungeonMapInfo.aType = (EUtil.AttributeType)(int.Parse(sz));
            sz = pHash["Values"].ToString();
            // Invariant culture makes "1.5" parse as 1.5 on any device locale.
            tDungeonMapInfo.Value = float.Parse(sz, CultureInfo.InvariantCulture);
            sz = pHash["Price"].ToString();
            tDungeonMapInfo.Price = int.Parse(sz);
            sz = pHash["BattleHelpName"].ToString();
            tDungeonMapInfo.Name = sz;
            sz = pHash["BattleHelpDesc"].ToString();
            tDungeonMapInfo.Desc = sz;

            // The key is the row number n, which starts at 1, not the Index column; for example,
            // the first data row gets key 1 whatever its Index is.
            DungeonHelpItemInfos.Add(n, tDungeonMapInfo);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.BattleDungeonHelpItem, true);
    }
}
