using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class ItemAbilityData
{
	private static ItemAbilityData i;

    public static string szData = string.Empty;

	public IDictionary<int, AbilityInfo> AbilityInfos = new SortedDictionary<int, AbilityInfo>();

	public static ItemAbilityData I
	{
		get
		{
            if (i == null)
            {
                i = new ItemAbilityData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.ItemAbilityData);
                // If a column is absent, the Hashtable returns null and ToString throws; if a
                // value is not a number, Parse throws. Either way the exception leaves i assigned
                // but only partly filled, and szData is not cleared.
                i.AbilityDataTable(pData);
                szData = string.Empty;
            }

            return i;
		}
	}

	public struct AbilityInfo
	{
		public int AbilityIndex;
        public int Index;
        public int Rarity;
        public EUtil.ItemAbility StatCategory;
        public float AddValue;
        public EUtil.ItemAddType AddType;

        public void Init()
        {
            AbilityIndex = 0;
            Index = 0;
            Rarity = 0;
            StatCategory = EUtil.ItemAbility.HP;
            AddValue = 0;
            AddType = EUtil.ItemAddType.Plus;
        }
	}

	public void Delete()
    {
        i = null;
        AbilityInfos = null;
        System.GC.Collect();
    }

    public AbilityInfo? GetAbility(int Index)
    {
        // Entries are keyed by row position, not by Index, so this is a linear scan. If several
        // rows share an Index, the earliest row wins.
        foreach(var info in AbilityInfos.Values)
        {
            if (info.Index == Index)
                return info;
        }

        return null;
    }

	public void AbilityDataTable(ArrayList pData)
	{
		// The loop starts at 1, so the first entry of pData is never read. Row 1 becomes key 1,
		// row 2 becomes key 2, and so on.
		for (int i = 1; i < pData.Count; i++)
		{
			AbilityInfo abilityInfo = new AbilityInfo();
			Hashtable data = (Hashtable)pData[i];

            string Get = data["Index"].ToString();
            abilityInfo.Index = int.Parse(Get);
            Get = data["Rarity"].ToString();
            abilityInfo.Rarity = int.Parse(Get);
            Get = data["StatCategory"].ToString();
            abilityInfo.StatCategory = (EUtil.ItemAbility)int.Parse(Get);
            Get = data["AddValue"].ToString();
            // InvariantCulture makes "1.5" parse as 1.5 whatever the device locale is.
            abilityInfo.AddValue = float.Parse(Get, CultureInfo.InvariantCulture);
            Get = data["AddType"].ToString();
            abilityInfo.AddType = (EUtil.ItemAddType)int.Parse(Get);
            this.AbilityInfos.Add(i, abilityInfo);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.ItemAbilityData, true);
	}
}
