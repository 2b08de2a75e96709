using System;
using System.Collections;
using System.Collections.Generic;

public class DungeonData
{
    public struct DungeonInfo
    {
        public int ChapterIndex;
        public int DungeonIndex;
        public bool Hidden;
        public string DungeonName;
        public string DungeonDesc;
        public string MapImage;
        public int MapIndex;
        public int Gold;
        public string StageImage;
    	public int[] rewardMobs;
    	public int MasterSkillPoint;

        /// <summary>
        /// Rows are made with new DungeonInfo() followed by Init, because the default struct leaves
        /// rewardMobs null and DungeonDataTable writes three entries into it.
        /// </summary>
        public void Init()
        {
            DungeonIndex = -1;
            Hidden = false;
            DungeonName = string.Empty;
            DungeonDesc = string.Empty;
            MapImage = string.Empty;
            MapIndex = 0;
            Gold = 0;
            StageImage = string.Empty;
			rewardMobs = new int[3];
            MasterSkillPoint = 0;
        }
    }

    public struct ChapterInfo
    {
        public int ChapterIndex;
        public string Symbol;
        public string ChapterName;
        public string ChapterDesc;
        public int MaxStar;
        public int OpenStar;
        public int ChapterReward;
        public int[] RotateRewards;

        public List<DungeonInfo> DungeonInfos; 

        /// <summary>
        /// This must run before a chapter is filled, because the default struct has null
        /// RotateRewards and DungeonInfos and DungeonDataTable later adds to DungeonInfos.
        /// </summary>
        public void Init()
        {
            RotateRewards = new int[4];

            DungeonInfos = new List<DungeonInfo>();
        }
    }


    private static DungeonData i;

    public static string szChapterData = string.Empty;
    public static string szDungeonData = string.Empty;

    public IDictionary<int, ChapterInfo> ChapterInfos = new SortedDictionary<int, ChapterInfo>();

    public static DungeonData I
    {
        get
        {

            if (i == null)
            {
                i = new DungeonData();
                // Chapters must be parsed before dungeons, since DungeonDataTable keeps only the
                // dungeons whose chapter already exists.
                var tData = XMLMiniParser.ParseString(szChapterData, EUtil.DataType.ChapterData);
                i.ChapterDataTabel(tData);
                tData = XMLMiniParser.ParseString(szDungeonData, EUtil.DataType.DungeonData);
                i.DungeonDataTable(tData);
                szChapterData = string.Empty;
            }
            // Unlike szChapterData, this text is cleared on every access, not only when the
            // instance is built.
            szDungeonData = string.Empty;
            return i;
        }
    }

    public void Delete()
    {
        ChapterInfos.Clear();
        ChapterInfos = null;
        i = null;

        GC.Collect();
    }

    /// <summary>
    /// Returns 0 both for an unknown chapter and for a chapter that has no dungeons.
    /// </summary>
    public int GetDungeonCount(int ChapterIndex)
    {
        if (ChapterInfos.ContainsKey(ChapterIndex))
        {
            return ChapterInfos[ChapterIndex].DungeonInfos.Count;
        }

        return 0;
    }

    /// <summary>
    /// Scans the chapter's dungeons in file order and returns a copy of the first with this
    /// DungeonIndex. It returns null if either the chapter or the dungeon is missing.
    /// </summary>
    public DungeonInfo? GetDungeonInfo(int ChapterIndex, int DungeonIndex)
    {
        if (ChapterInfos.ContainsKey(ChapterIndex))
        {
            List<DungeonInfo> tDungeonInfos = (List<DungeonInfo>)ChapterInfos[ChapterIndex].DungeonInfos;
            for (int i = 0; i < tDungeonInfos.Count; ++i)
            {
                if (tDungeonInfos[i].DungeonIndex == DungeonIndex)
                {
                    return tDungeonInfos[i];
                }
            }
        }

        return null;
    }

    public ChapterInfo? GetChapter(int ChapterIndex)
    {
        if (ChapterInfos.ContainsKey(ChapterIndex))
        {
            return ChapterInfos[ChapterIndex];
        }
        return null;
    }



    public void ChapterDataTabel(ArrayList pData)
    {
        // The loop starts at 1, so the first parsed entry is never read as a chapter. A repeated
        // ChapterIndex makes Add throw.
        for (int n = 1; n < pData.Count; n++)
        {
            ChapterInfo tChapterInfo = new ChapterInfo();
            tChapterInfo.Init();

            Hashtable pHash = (Hashtable)pData[n];
            
            string sz = pHash["ChapterIndex"].ToString();
            tChapterInfo.ChapterIndex = int.Parse(sz);
            tChapterInfo.Symbol = pHash["Symbol"].ToString();
            tChapterInfo.ChapterName = pHash["ChapterName"].ToString();
            tChapterInfo.ChapterDesc = pHash["ChapterDesc"].ToString();

            sz = pHash["MaxStar"].ToString();
            tChapterInfo.MaxStar = int.Parse(sz);

            sz = pHash["OpenStar"].ToString();
            tChapterInfo.OpenStar = int.Parse(sz);

            sz = pHash["ChapterRwrd"].ToString();
            tChapterInfo.ChapterReward = int.Parse(sz);

            sz = pHash["MissionReward1"].ToString();
            tChapterInfo.RotateRewards[0] = int.Parse(sz);

            sz = pHash["MissionReward2"].ToString();
            tChapterInfo.RotateRewards[1] = int.Parse(sz);

            sz = pHash["MissionReward3"].ToString();
            tChapterInfo.RotateRewards[2] = int.Parse(sz);

            sz = pHash["MissionReward4"].ToString();
            tChapterInfo.RotateRewards[3] = int.Parse(sz);

            ChapterInfos.Add(tChapterInfo.ChapterIndex, tChapterInfo);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.ChapterData, true);
    }


    public void DungeonDataTable(ArrayList pData)
    {
        for (int n = 1; n < pData.Count; n++)
        {
            DungeonInfo tDungeonInfo = new DungeonInfo();
            tDungeonInfo.Init();

            Hashtable pHash = (Hashtable)pData[n];
            tDungeonInfo.ChapterIndex = 0;
            string sz = pHash["ChapterIndex"].ToString();
            tDungeonInfo.ChapterIndex = int.Parse(sz);

            sz = pHash["DungeonIndex"].ToString();
            tDungeonInfo.DungeonIndex = int.Parse(sz);

            sz = pHash["Hidden"].ToString();
            // Only the value 1 marks a dungeon hidden; any other number leaves it visible.
            tDungeonInfo.Hidden = int.Parse(sz) == 1 ? true : false;

            tDungeonInfo.DungeonName = pHash["DungeonName"].ToString();
            tDungeonInfo.DungeonDesc = pHash["DungeonDesc"].ToString();
            tDungeonInfo.MapImage = pHash["Mapimage"].ToString();
            tDungeonInfo.StageImage = pHash["StageImage"].ToString();

            sz = pHash["MapIndex"].ToString();
            tDungeonInfo.MapIndex = int.Parse(sz);

            sz = pHash["Gold"].ToString();
            tDungeonInfo.Gold = int.Parse(sz);

			sz = pHash["ObtainableMobIndex1"].ToString();
			tDungeonInfo.rewardMobs[0] = int.Parse(sz);
			sz = pHash["ObtainableMobIndex2"].ToString();
			tDungeonInfo.rewardMobs[1] = int.Parse(sz);
			sz = pHash["ObtainableMobIndex3"].ToString();
			tDungeonInfo.rewardMobs[2] = int.Parse(sz);

            sz = pHash["MasterSkillPoint"].ToString();
            tDungeonInfo.MasterSkillPoint = int.Parse(sz);

            // The dictionary indexer returns a copy of the struct, but DungeonInfos holds a list
            // reference, so an Add through that copy still updates the stored chapter. Dungeons
            // that name an unknown chapter are dropped without notice.
            if (ChapterInfos.ContainsKey(tDungeonInfo.ChapterIndex))
            {
                ChapterInfos[tDungeonInfo.ChapterIndex].DungeonInfos.Add(tDungeonInfo);
            }
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.DungeonData, true);
    }

    public int ChapterMaxStar(int ChapterIndex)
    {
        if (ChapterInfos.ContainsKey(ChapterIndex))
        {
            return ChapterInfos[ChapterIndex].MaxStar;
        }

        return 0;
    }
}
