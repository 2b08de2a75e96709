using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class BattlePosAdvantageData
{
	public struct AdvantageInfo{
		public int	PositionIndex;
		public int	ProbabilityBeAttacted;
		public float	DamageBonus;
		public float	DefenceBonus;
		public float	StaminaBonus;
	}

	private static BattlePosAdvantageData i;
	public IDictionary<int, AdvantageInfo> AdvantageInfos = new SortedDictionary<int, AdvantageInfo>();
	public static string szData = string.Empty;

	public static BattlePosAdvantageData I
	{
		get {
			if(i == null)
			{
				i = new BattlePosAdvantageData();
				ArrayList arr = XMLMiniParser.ParseString(szData, EUtil.DataType.BattlePosAdvantageData);
				i.AdvantageInfoDataTable(arr);
				szData = string.Empty;
			}		
			return i;
		}
	}

	public static void Delete()
	{
		if(i != null)
		{
			i.AdvantageInfos = null;
			i = null;
			
			System.GC.Collect();
		}
	}

	public AdvantageInfo? GetPosAdvantageInfosInfo(int index)
	{
		AdvantageInfo item;
		if(AdvantageInfos.TryGetValue(index, out item))
		{
			return item;
		}
		
		return null;
	}

	/// <summary>
	/// Returns 0 for an unknown position, which a caller cannot tell apart from a row whose value
	/// is 0.
	/// </summary>
	public int GetPosAdvantageBeAttacted(int index){
		AdvantageInfo item;
		if(AdvantageInfos.TryGetValue(index, out item))
		{
			return item.ProbabilityBeAttacted;
		}
		return 0;
	}

	#region AdvantageInfo Table
	public void AdvantageInfoDataTable(ArrayList pData)
	{
		// Starts at 1, skipping the first parsed row; every other row must hold all five columns.
		for (int i = 1; i < pData.Count; i++) {
			// Declared without an initializer; C# requires every field to be assigned before the
			// struct is used, which the five reads below do.
			AdvantageInfo info;
		
			Hashtable _Hash		= (Hashtable)pData[i];
			string szBuffer		= _Hash["PositionIndex"].ToString();
			info.PositionIndex	= int.Parse(szBuffer);

			szBuffer			= _Hash["ProbabilityBeAttacted"].ToString();
			info.ProbabilityBeAttacted	= int.Parse(szBuffer);

			szBuffer			= _Hash["DamageBonus"].ToString();
			// float.Parse uses the invariant culture, so a device using a comma decimal separator
			// reads "1.5" the same way.
			info.DamageBonus	= float.Parse(szBuffer, CultureInfo.InvariantCulture);
			
			szBuffer			= _Hash["DefenceBonus"].ToString();
			info.DefenceBonus	= float.Parse(szBuffer, CultureInfo.InvariantCulture);
			
			szBuffer			= _Hash["StaminaBonus"].ToString();
			info.StaminaBonus	= float.Parse(szBuffer, CultureInfo.InvariantCulture);

			// Add throws if two rows share a PositionIndex.
			AdvantageInfos.Add(info.PositionIndex, info);	
		}
		
		Managers.I.ReadData.SetLoadedData(EUtil.DataType.BattlePosAdvantageData, true);
	}	
	#endregion
}
