using System.Collections;
using System.Collections.Generic;


public class DailyDungeonData
{
	public struct DungeonInfo
	{
		public int		Index;
		public string	Symbol; // 던전 명칭

		public string	DungeonName;
		public string	DungeonDesc;

		public string	Easy_Mapimage;
		public int		Easy_MapIndex;
		public int		Easy_ClearGold;
		public int		Easy_RewardIndex;

		public string	Normal_Mapimage;
		public int		Normal_MapIndex;
		public int		Normal_ClearGold;
		public int		Normal_RewardIndex;

		public string	Hard_Mapimage;
		public int		Hard_MapIndex;
		public int		Hard_ClearGold;
		public int		Hard_RewardIndex;

		public int		MasterSkillPoint;

		/// <summary>
		/// Sets Index to -1, strings to empty and numbers to 0; the loader below does not call it.
		/// </summary>
		public void Init()
		{
			Index				= -1;
			Symbol				= string.Empty;

			DungeonName			= string.Empty;
			DungeonDesc			= string.Empty;
			
			Easy_Mapimage		= string.Empty;
			Easy_MapIndex		= 0;
			Easy_ClearGold		= 0;
			Easy_RewardIndex	= 0;
			
			Normal_Mapimage		= string.Empty;
			Normal_MapIndex		= 0;
			Normal_ClearGold	= 0;
			Normal_RewardIndex	= 0;
			
			Hard_Mapimage		= string.Empty;
			Hard_MapIndex		= 0;
			Hard_ClearGold		= 0;
			Hard_RewardIndex	= 0;

			MasterSkillPoint	= 0;
		}
	}

	private static DailyDungeonData i;

	/// <summary>
	/// Sorted by dungeon Index.
	/// </summary>
	public IDictionary<int, DungeonInfo> DungeonInfos = new SortedDictionary<int, DungeonInfo>();
	public static string szData = string.Empty;

	public static DailyDungeonData I
	{
		get {
			if(i == null)
			{
				i = new DailyDungeonData();
				ArrayList arr = XMLMiniParser.ParseString(szData, EUtil.DataType.DailyDungeonData);
				i.DungeonDataTable(arr);
				szData = string.Empty;
			}
			return i;
		}
	}

	public static void Delete()
	{
		if(i != null)
		{
			i.DungeonInfos = null;
			
			i = null;
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Each row is stored under its own Index, so this linear scan finds the same row a keyed
	/// lookup would; returns a copy, or null when absent.
	/// </summary>
	public DungeonInfo? GetDungeon(int Index)
	{
		foreach(DungeonInfo v in DungeonInfos.Values)
		{
			if(v.Index == Index)
				return v;
		}
		return null;
	}


	#region DungeonInfo Table
	/// <summary>
	/// Skips row 0; each later row must contain all seventeen columns, and the eleven numeric ones
	/// must parse as integers, or the load throws before the table is marked loaded.
	/// </summary>
	public void DungeonDataTable(ArrayList pData)
	{
		for(int i = 1; i < pData.Count; ++i)
		{	
			// Left uninitialized; every field is assigned below before the struct is stored, which
			// C# requires before a struct local is used.
			DungeonInfo info;
			
			Hashtable _Hash			= (Hashtable)pData[i];
			string szBuffer			= _Hash["Index"].ToString();
			info.Index				= int.Parse(szBuffer);
			
			info.Symbol				= _Hash["Symbol"].ToString();

			info.DungeonName		= _Hash["DungeonName"].ToString();
			info.DungeonDesc		= _Hash["DungeonDesc"].ToString();

			info.Easy_Mapimage		= _Hash["Easy_Mapimage"].ToString();
			szBuffer				= _Hash["Easy_MapIndex"].ToString();
			info.Easy_MapIndex		= int.Parse(szBuffer);

			szBuffer				= _Hash["Easy_ClearGold"].ToString();
			info.Easy_ClearGold		= int.Parse(szBuffer);

			szBuffer				= _Hash["Easy_RewardIndex"].ToString();
			info.Easy_RewardIndex	= int.Parse(szBuffer);
			
			info.Normal_Mapimage	= _Hash["Normal_Mapimage"].ToString();
			szBuffer				= _Hash["Normal_MapIndex"].ToString();
			info.Normal_MapIndex	= int.Parse(szBuffer);
			
			szBuffer				= _Hash["Normal_ClearGold"].ToString();
			info.Normal_ClearGold	= int.Parse(szBuffer);
			
			szBuffer				= _Hash["Normal_RewardIndex"].ToString();
			info.Normal_RewardIndex	= int.Parse(szBuffer);

			info.Hard_Mapimage		= _Hash["Hard_Mapimage"].ToString();
			szBuffer				= _Hash["Hard_MapIndex"].ToString();
			info.Hard_MapIndex		= int.Parse(szBuffer);
			
			szBuffer				= _Hash["Hard_ClearGold"].ToString();
			info.Hard_ClearGold		= int.Parse(szBuffer);
			
			szBuffer				= _Hash["Hard_RewardIndex"].ToString();
			info.Hard_RewardIndex	= int.Parse(szBuffer);

			szBuffer				= _Hash["MasterSkillPoint"].ToString();
			info.MasterSkillPoint	= int.Parse(szBuffer);
			
			// Add throws on a repeated Index.
			DungeonInfos.Add(info.Index, info);
		}
		
		Managers.I.ReadData.SetLoadedData(EUtil.DataType.DailyDungeonData, true);
	}
	#endregion
}
