/*
 * Holds two evolution tables in one singleton built on first access of I. The first maps each
 * EvolutionIndex to four mob indexes; the second maps Index to the rating, monster property, cost
 * and material of a config row. That access parses szEvolutioData and then szEvolutionConfigData,
 * fills the tables in that order and empties both strings, so both must be set beforehand. Lookups
 * find a config row by rating and property, an evolution row by its index, or the row and slot
 * that hold a given mob.
 */
using System.Collections.Generic;
using System.Collections;

public class TrainingEvolutionData
{
    
	public struct EvolutionConfigInfo
	{
		public int Index;
		public int Rating;        
        public EUtil.MobProperty MonsterProperty;
        public int Cost;
		public int Material1_Type;        
        public int Material1_Quantity;

    };
	
	public struct EvolutionInfo
	{
        public int EvolutionIndex;
        /// <summary>
        /// Always four entries after loading; slot i comes from the column Rating{i+1}_MobIndex.
        /// </summary>
        public int[] MobIndexs;
    };
    
    private static TrainingEvolutionData i;

    public static string szEvolutioData = string.Empty;
    public static string szEvolutionConfigData = string.Empty;

    public IDictionary<int, EvolutionInfo> EvolutionInfos = new SortedDictionary<int, EvolutionInfo>();
    public IDictionary<int, EvolutionConfigInfo> EvolutionConfigInfos = new SortedDictionary<int, EvolutionConfigInfo>();

    public static TrainingEvolutionData I
    {
        get
        {
            if (i == null)
            {
                i = new TrainingEvolutionData();

                ArrayList pData = XMLMiniParser.ParseString(szEvolutioData, EUtil.DataType.TrainingEvolutionData);

                i.EvolutionDataTable(pData);

                pData = XMLMiniParser.ParseString(szEvolutionConfigData, EUtil.DataType.TrainingEvolutionConfigData);

                i.EvolutionConfigDataTable(pData);
				
				szEvolutioData = string.Empty;
				szEvolutionConfigData = string.Empty;
            }
            return i;
        }
    }

    public static void Delete()
    {
        if (i != null)
        {
            i.EvolutionInfos = null;
            i.EvolutionConfigInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Returns the first row, in ascending Index order, whose Rating and MonsterProperty both
    /// match; returns null otherwise.
    /// </summary>
    public EvolutionConfigInfo? GetEvolutionConfigInfo(int Rating, EUtil.MobProperty Property)
    {
        foreach (EvolutionConfigInfo info in EvolutionConfigInfos.Values)
        {
            if (info.Rating == Rating && info.MonsterProperty == Property)
            {
                return info;
            }
        }

        return null;
    }

    public EvolutionInfo? GetEvolutionInfo(int index)
    {
        EvolutionInfo info;
        if (EvolutionInfos.TryGetValue(index, out info))
        {
            return info;
        }

        return null;
    }

    /// <summary>
    /// Scans rows in ascending EvolutionIndex order and returns the first one holding mobIndex,
    /// with index set to its slot 0 to 3. For example, MobIndexs {101,102,103,104} with mobIndex
    /// 103 gives index 2. When nothing matches, it returns null and index stays -1.
    /// </summary>
    public EvolutionInfo? GetEvolutionInfo(int mobIndex, out int index)
    {
        index = -1;

        foreach (EvolutionInfo info in EvolutionInfos.Values)
        {
            for (int i = 0; i < 4; i++)
            {
                if (info.MobIndexs[i] == mobIndex)
                {
                    index = i;
                    return info;
                }
            }
        }

        return null;
    }

    public void EvolutionDataTable(ArrayList pData)
	{
		for (int r = 1; r < pData.Count; r++)
		{
			EvolutionInfo info = default(EvolutionInfo);
			Hashtable info_ = (Hashtable)pData[r];


            string szEvolutionIndex = info_["EvolutionIndex"].ToString();
            info.EvolutionIndex = int.Parse(szEvolutionIndex);

            info.MobIndexs = new int[4];

            // Builds the column names Rating1_MobIndex through Rating4_MobIndex and reads them
            // into slots 0 to 3; a missing column throws.
            for(int i = 0; i < 4; i++)
            {
                string szname = string.Format("Rating{0}_MobIndex", i + 1);
                string szMobIndex = info_[szname].ToString();
                info.MobIndexs[i] = int.Parse(szMobIndex);
            }

            this.EvolutionInfos.Add(info.EvolutionIndex, info);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingEvolutionData, true);
    }

	public void EvolutionConfigDataTable(ArrayList pData)
	{
		for (int r = 1; r < pData.Count; r++)
		{
			EvolutionConfigInfo info = default(EvolutionConfigInfo);
			Hashtable info_ = (Hashtable)pData[r];

			string szIndex = info_["Index"].ToString();
			info.Index = int.Parse(szIndex);

			string szRating = info_["Rating"].ToString();
            info.Rating = int.Parse(szRating);

			string szCost = info_["Cost"].ToString();
            info.Cost = int.Parse(szCost);


			string szMonsterProperty = info_["MonsterProperty"].ToString();
            // Casting an int to an enum does no range check, so any number is stored as
            // MonsterProperty.
            info.MonsterProperty = (EUtil.MobProperty)int.Parse(szMonsterProperty);


			string szMaterial1_Type = info_["Material1_Type"].ToString();
			info.Material1_Type = int.Parse(szMaterial1_Type);


			string szMaterial1_Quantity = info_["Material1_Quantity"].ToString();
            info.Material1_Quantity = int.Parse(szMaterial1_Quantity);


            this.EvolutionConfigInfos.Add(info.Index, info);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingEvolutionConfigData, true);
    }
}
