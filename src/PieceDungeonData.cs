using UnityEngine;
using System.Collections;

public class PieceDungeonData
{
    /// <summary>
    /// Raw dungeon table text; must be set before the first read of I, which parses it once and
    /// then empties it.
    /// </summary>
    public static string szData = string.Empty;
    public struct DungeonInfo
    {
        public int Index;
        public int Page;
        public string Symbol;
        public string DungeonName;
        public string DungeonDesc;

        public string Easy_Mapimage;
        public int Easy_MapIndex;
        public int Easy_ClearGold;
        public int Easy_RewardIndex;
        public int Easy_FirstRewardIndex;

        public string Normal_Mapimage;
        public int Normal_MapIndex;
        public int Normal_ClearGold;
        public int Normal_RewardIndex;
        public int Normal_FirstRewardIndex;

        public string Hard_Mapimage;
        public int Hard_MapIndex;
        public int Hard_ClearGold;
        public int Hard_RewardIndex;
        public int Hard_FirstRewardIndex;

        //몹 인덱스를 넣어서 StageIndex 를 얻어온다.
        public int RelatedMonster;

        public int MasterSkillPoint;

        /// <summary>
        /// Resets every field to an empty value: Index to -1, text fields to empty, and the numbers
        /// to 0.
        /// </summary>
        public void Init()
        {
            Index = -1;
            Page = 0;
            Symbol = string.Empty;
            DungeonName = string.Empty;
            DungeonDesc = string.Empty;

            Easy_Mapimage = string.Empty;
            Easy_MapIndex = 0;
            Easy_ClearGold = 0;
            Easy_RewardIndex = 0;
            Easy_FirstRewardIndex = 0;

            Normal_Mapimage = string.Empty;
            Normal_MapIndex = 0;
            Normal_ClearGold = 0;
            Normal_RewardIndex = 0;
            Normal_FirstRewardIndex = 0;

            Hard_Mapimage = string.Empty;
            Hard_MapIndex = 0;
            Hard_ClearGold = 0;
            Hard_RewardIndex = 0;
            Hard_FirstRewardIndex = 0;

            RelatedMonster = 0;

            MasterSkillPoint = 0;
        }
    };

    /// <summary>
    /// Keys must stay contiguous from 0; a gap would make the key indexer used by the lookups throw
    /// KeyNotFoundException.
    /// </summary>
    public System.Collections.Generic.IDictionary<int, DungeonInfo> DungeonInfos = new System.Collections.Generic.SortedDictionary<int, DungeonInfo>();
    public PieceDungeonData() {}

    private static PieceDungeonData i;
    public static PieceDungeonData I
    {
        get
        {
            if( i == null )
            {
                i = new PieceDungeonData();
                ArrayList kArray = XMLMiniParser.ParseString( szData, EUtil.DataType.PieceDungeonData );
                i.DungeonDataTable( kArray );
                szData = string.Empty;
            }
            return i;
        }
    }

    public static void Delete()
    {
        if( i != null ) 
        {
            i.DungeonInfos = null;				
            i = null;	
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Returns the first dungeon in key order whose Index matches, or null.
    /// </summary>
    public DungeonInfo? GetDungeon( int Index )
    {
        for( int i = 0; i < DungeonInfos.Count; ++i )
        {
            if( DungeonInfos[i].Index ==  Index )
                return DungeonInfos[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first dungeon whose RelatedMonster equals MobIndex, or null;
    /// IsPieceDungeonMobIndex runs the same test but only reports whether a match exists.
    /// </summary>
    public DungeonInfo? GetDungeonMobIndex( int MobIndex )
    {
        for( int i = 0; i < DungeonInfos.Count; ++i )
        {
            if( DungeonInfos[i].RelatedMonster ==  MobIndex )
                return DungeonInfos[i];
        }

        return null;
    }

    public bool IsPieceDungeonMobIndex( int MobIndex )
    {
        for( int i = 0; i < DungeonInfos.Count; ++i )
        {
            if( DungeonInfos[i].RelatedMonster ==  MobIndex )
                return true;
        }

        return false;
    }

    /// <summary>
    /// Starts at entry 1 of the parsed list; a missing column throws on ToString of null, and text
    /// that int.Parse cannot read throws too, stopping the load before the table is marked loaded.
    /// </summary>
    public void DungeonDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; ++i)
        {
            DungeonInfo mob = new DungeonInfo();
            Hashtable htPData = (Hashtable)pData[i];
            string szIdx = htPData["Index"].ToString();
            mob.Index = int.Parse(szIdx);

            string szPage = htPData["Page"].ToString();
            mob.Page = int.Parse(szPage);

            mob.Symbol = htPData["Symbol"].ToString();
            mob.DungeonName = htPData["DungeonName"].ToString();

            string szHPIncreaseStep2 = htPData["RelatedMonster"].ToString();
            mob.RelatedMonster = int.Parse(szHPIncreaseStep2);

            mob.DungeonDesc = htPData["DungeonDesc"].ToString();

            mob.Easy_Mapimage = htPData["Easy_Mapimage"].ToString();

            string Easy_MapIndex = htPData["Easy_MapIndex"].ToString();
            mob.Easy_MapIndex = int.Parse(Easy_MapIndex);

            string Easy_ClearGold = htPData["Easy_ClearGold"].ToString();
            mob.Easy_ClearGold = int.Parse(Easy_ClearGold);

            string Easy_RewardIndex = htPData["Easy_RewardIndex"].ToString();
            mob.Easy_RewardIndex = int.Parse(Easy_RewardIndex);

            string Easy_FirstRewardIndex = htPData["Easy_FirstRewardIndex"].ToString();
            mob.Easy_FirstRewardIndex = int.Parse(Easy_FirstRewardIndex);

            mob.Normal_Mapimage = htPData["Normal_Mapimage"].ToString();

            string Normal_MapIndex = htPData["Normal_MapIndex"].ToString();
            mob.Normal_MapIndex = int.Parse(Normal_MapIndex);

            string Normal_ClearGold = htPData["Normal_ClearGold"].ToString();
            mob.Normal_ClearGold = int.Parse(Normal_ClearGold);

            string Normal_RewardIndex = htPData["Normal_RewardIndex"].ToString();
            mob.Normal_RewardIndex = int.Parse(Normal_RewardIndex);

            string Normal_FirstRewardIndex = htPData["Normal_FirstRewardIndex"].ToString();
            mob.Normal_FirstRewardIndex = int.Parse(Normal_FirstRewardIndex);

            mob.Hard_Mapimage = htPData["Hard_Mapimage"].ToString();

            string Hard_MapIndex = htPData["Hard_MapIndex"].ToString();
            mob.Hard_MapIndex = int.Parse(Hard_MapIndex);

            string Hard_ClearGold = htPData["Hard_ClearGold"].ToString();
            mob.Hard_ClearGold = int.Parse(Hard_ClearGold);

            string Hard_RewardIndex = htPData["Hard_RewardIndex"].ToString();
            mob.Hard_RewardIndex = int.Parse(Hard_RewardIndex);

            string Hard_FirstRewardIndex = htPData["Hard_FirstRewardIndex"].ToString();
            mob.Hard_FirstRewardIndex = int.Parse(Hard_FirstRewardIndex);

            string szMasterSkillPoint = htPData["MasterSkillPoint"].ToString();
            mob.MasterSkillPoint = int.Parse(szMasterSkillPoint);

            // Row position 1 is stored under key 0, which gives the contiguous keys the lookups
            // index by.
            DungeonInfos.Add(i - 1, mob);
        }

        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.PieceDungeonData , true);
    }
}
