using System.Collections;
using System.Collections.Generic;

public class MasterData
{
    /// <summary>
    /// Row values are cast straight to this enum: 0 is Basic, 1 is Add and 2 is AI. Any other
    /// number still casts without error and matches none of these names.
    /// </summary>
    public enum MasterType
    {
        Basic = 0,
        Add,
        AI,
    }
	public struct MasterInfo
	{
		public int MasterIndex;
		public string Name;
		public MasterType MasterType;
        public int ActiveSkillIndex1;
		public int ActiveSkillCount1;
        public int ActiveSkillIcon1;
        public int ActiveSkillIndex2;
        public int ActiveSkillCount2;
        public int ActiveSkillIcon2;
		/// <summary>
		/// Holds PassiveSkill1Index to PassiveSkill4Index in that order, and each record gets its
		/// own four-element array.
		/// </summary>
		public int[] Buffs;
		public string Head;
		public string Glove;
		public string Bust;
		public string Resources;
		public string Texture;
		public string Desc;
		public string Dialogue_1;
		public string Dialogue_2;
		public int Status;
		public int BuyPrice;
		public int MoneyType;
	}

	private static MasterData i;
	public IDictionary<int, MasterInfo> MasterInfos = new SortedDictionary<int, MasterInfo>();

    public static string szData = string.Empty;

	public static MasterData I
	{
		get
		{
            if (i == null)
            {
                i = new MasterData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.MasterData);
                i.MasterDataTable(pData);
                szData = string.Empty;
            }

            return i;
		}
	}

    public static void Delete()
    {
        if (i != null)
        {
            i.MasterInfos.Clear();
            i.MasterInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

	public MasterInfo? GetMasterInfo(int MasterIndex)
	{
		// Direct key lookup that returns null rather than throwing for an unknown index.
		if (MasterInfos.ContainsKey(MasterIndex) == true)
		{
			return MasterInfos[MasterIndex];
		}
		return null;
	}

    /// <summary>
    /// Indexes come back in ascending order because the SortedDictionary enumerates values by key
    /// and the key is MasterIndex. An empty list means no master has the requested type.
    /// </summary>
    public List<int> GetMasterTypeIndexs(MasterType type)
	{
        List<int> listMaster = new List<int>();

		foreach (var masterInfo in MasterInfos.Values)
		{
			if (masterInfo.MasterType == type)
			{
				listMaster.Add(masterInfo.MasterIndex);
			}
		}
        return listMaster;
	}

	public void MasterDataTable(ArrayList pData)
	{
        // The loop starts at 1, so the first entry of pData is never read.
        for (int i = 1; i < pData.Count; i ++)
		{
			MasterInfo masterInfo = new MasterInfo();
            masterInfo.Buffs = new int[4];
			Hashtable data = (Hashtable)pData[i];

			string Get = data["MasterIndex"].ToString();
			masterInfo.MasterIndex = int.Parse(Get);
            Get = data["MasterName"].ToString();
			// Text columns are stored exactly as read, with no trimming and no line-break
			// handling.
			masterInfo.Name = Get;
            Get = data["MasterType"].ToString();
			masterInfo.MasterType = (MasterType)int.Parse(Get);
            Get = data["ActiveSkill1Index"].ToString();
            masterInfo.ActiveSkillIndex1 = int.Parse(Get);
			Get = data["ActiveSkill1Count"].ToString();
			masterInfo.ActiveSkillCount1 = int.Parse(Get);
            Get = data["ActiveSkill1Icon"].ToString();
            masterInfo.ActiveSkillIcon1 = int.Parse(Get);
            Get = data["ActiveSkill2Index"].ToString();
            masterInfo.ActiveSkillIndex2 = int.Parse(Get);
			Get = data["ActiveSkill2Count"].ToString();
            masterInfo.ActiveSkillCount2 = int.Parse(Get);
            Get = data["ActiveSkill2Icon"].ToString();
            masterInfo.ActiveSkillIcon2 = int.Parse(Get);
			Get = data["PassiveSkill1Index"].ToString();
			masterInfo.Buffs[0] = int.Parse(Get);
			Get = data["PassiveSkill2Index"].ToString();
			masterInfo.Buffs[1] = int.Parse(Get);
			Get = data["PassiveSkill3Index"].ToString();
			masterInfo.Buffs[2] = int.Parse(Get);
            Get = data["PassiveSkill4Index"].ToString();
            masterInfo.Buffs[3] = int.Parse(Get);
            Get = data["Description"].ToString();
			masterInfo.Desc = Get;
			Get = data["Resources"].ToString();
			masterInfo.Resources = Get;
			Get = data["Texture"].ToString();
			masterInfo.Texture = Get;
			Get = data["Head"].ToString();
			masterInfo.Head = Get;
			Get = data["Glove"].ToString();
			masterInfo.Glove = Get;
			Get = data["Bust"].ToString();
			masterInfo.Bust = Get;
			Get = data["Dialogue_1"].ToString();
			masterInfo.Dialogue_1 = Get;
			Get = data["Dialogue_2"].ToString();
			masterInfo.Dialogue_2 = Get;
			Get = data["Status"].ToString();
			masterInfo.Status = int.Parse(Get);
			Get = data["BuyPrice"].ToString();
			masterInfo.BuyPrice = int.Parse(Get);
			Get = data["MoneyType"].ToString();
			masterInfo.MoneyType = int.Parse(Get);

            // Records are keyed by MasterIndex, so two rows with the same index make Add throw an
            // ArgumentException. That stops the load before SetLoadedData runs.
            this.MasterInfos.Add(masterInfo.MasterIndex, masterInfo);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.MasterData, true);
	}
}
