using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class AchievementData
{
	/// <summary>
	/// One achievement row; the table fields come from the parsed data, while Count and IsReward
	/// hold the player's progress that Init resets.
	/// </summary>
	public struct AchievementInfo
	{
		public int					Index;
		public EUtil.AssignCategory	Category;//업적 분류
		public EUtil.AchieveType	Type;//업적 타입

		public int					MaxCount;//업적 성공횟수
		public int					RewardIndex;//보상
		public int					Count;//현재 도전 횟수
		public bool					IsReward;

		public string				Name;//업적명
		public string				Desc;//업적설명
		/// <summary>
		/// Clears only the progress fields; the table fields keep their values.
		/// </summary>
		public void Init()
		{
			Count		= 0;
			IsReward	= false;
		}
	}

	private static AchievementData i;
	/// <summary>
	/// Keyed by Index in a sorted dictionary, so Keys and Values enumerate achievements in
	/// ascending Index order.
	/// </summary>
	public IDictionary<int, AchievementInfo> AchievementInfos = new SortedDictionary<int, AchievementInfo>();
	public static string szData = string.Empty;

	public static AchievementData I
	{
		get {	
			if(i == null)
			{
				i = new AchievementData();
				
				ArrayList arr = XMLMiniParser.ParseString(szData, EUtil.DataType.AchievementData);
				i.AchievementDataTable(arr);
				// Emptied so the text is not kept after parsing; a rebuild after Delete parses
				// whatever szData holds at that time.
				szData = string.Empty;
			}		
			return i;
		}
	}

	public static void Delete()
	{
		if(i != null)
		{
			i.AchievementInfos.Clear();
			i.AchievementInfos = null;
			
			i = null;
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Resets progress for every achievement in one category, leaving other categories untouched.
	/// </summary>
	public void Init(EUtil.AssignCategory category)
	{
		// The keys are copied first so the loop can write entries back while walking; changing a
		// dictionary while enumerating its own Keys makes the enumerator throw.
		List<int> keys = new List<int>(AchievementInfos.Keys);
		foreach(int key in keys)
		{
			// The struct is copied out, so Init changes only the copy and the copy must be stored
			// back for the reset to take effect.
			AchievementInfo v = AchievementInfos[key];
			if(v.Category == category)
			{
				v.Init();
				AchievementInfos[key] = v;
			}
		}
	}

	/// <summary>
	/// Sets both progress and reward state and returns true only when this update leaves the entry
	/// claimable. For example, MaxCount 10 with count 10 and reward false returns true, while count
	/// 11 returns false because the test is equality. An unknown Index is ignored and returns
	/// false.
	/// </summary>
	public bool SetAchievementInfo(int Index, int count, bool reward)
	{
		if(AchievementInfos.ContainsKey(Index))
		{
			// Builds a fresh struct from the stored table fields plus the new progress, then
			// replaces the entry.
			AchievementInfo data1 = new AchievementInfo();
			data1.Index 		 = AchievementInfos [Index].Index;
			data1.Category 		 = AchievementInfos [Index].Category;
			data1.Type 			 = AchievementInfos [Index].Type;
			data1.MaxCount 		 = AchievementInfos [Index].MaxCount;
			data1.RewardIndex 	 = AchievementInfos [Index].RewardIndex;
			data1.Desc 			 = AchievementInfos [Index].Desc;
			data1.Name 			 = AchievementInfos [Index].Name;
			data1.Count 		 = count;
			data1.IsReward 		 = reward;

			AchievementInfos[Index] = data1;

			if(!data1.IsReward && data1.MaxCount == data1.Count)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when at least one achievement has Count equal to MaxCount and has not been rewarded;
	/// stops at the first match.
	/// </summary>
	public bool IsHaveAchievementReward()
	{
		foreach(AchievementInfo v in AchievementInfos.Values)
		{
			if(v.Count == v.MaxCount && !v.IsReward)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Updates Count only and keeps the stored IsReward; an unknown Index is ignored.
	/// </summary>
	public void SetAchievementInfo(int Index, int count)
	{
		if(AchievementInfos.ContainsKey(Index))
		{
			AchievementInfo data1 = new AchievementInfo();
			data1.Index 		= AchievementInfos [Index].Index;
			data1.Category 		= AchievementInfos [Index].Category;
			data1.Type 			= AchievementInfos [Index].Type;
			data1.MaxCount 		= AchievementInfos [Index].MaxCount;
			data1.RewardIndex 	= AchievementInfos [Index].RewardIndex;
			data1.Desc 			= AchievementInfos [Index].Desc;
			data1.Name 			= AchievementInfos [Index].Name;
			data1.Count 		= count;
			data1.IsReward 		= AchievementInfos [Index].IsReward;

			AchievementInfos[Index] = data1;
		}
	}

	/// <summary>
	/// Updates IsReward only and keeps the stored Count; an unknown Index is ignored.
	/// </summary>
	public void SetAchievementInfo(int Index,bool reward)
	{
		if(AchievementInfos.ContainsKey(Index))
		{
			AchievementInfo data1 = new AchievementInfo();
			data1.Index 		= AchievementInfos [Index].Index;
			data1.Category 		= AchievementInfos [Index].Category;
			data1.Type 			= AchievementInfos [Index].Type;
			data1.MaxCount 		= AchievementInfos [Index].MaxCount;
			data1.RewardIndex 	= AchievementInfos [Index].RewardIndex;
			data1.Count 		= AchievementInfos [Index].Count;
			data1.Desc 			= AchievementInfos [Index].Desc;
			data1.Name 			= AchievementInfos [Index].Name;
			data1.IsReward 		= reward;

			AchievementInfos[Index] = data1;
		}
	}

	/// <summary>
	/// Returns a copy of the entry, or null when Index is not in the table; changing the copy does
	/// not alter the table.
	/// </summary>
	public AchievementInfo? GetAchievementInfo(int Index)
	{
		AchievementInfo item;
		if(AchievementInfos.TryGetValue(Index, out item))
		{
			return item;
		}
		return null;
	}
	
	/// <summary>
	/// Collects copies of every entry in one category in ascending Index order; returns an empty
	/// list when none match.
	/// </summary>
	public List<AchievementInfo> GetAchievementList(EUtil.AssignCategory category)
	{
		List<AchievementInfo> List_Info = new List<AchievementInfo>();
		
		foreach(AchievementInfo v in AchievementInfos.Values)
		{
			if(v.Category == category) List_Info.Add (v);
		}
		
		return List_Info;
	}

	#region AchievementData Table
	/// <summary>
	/// Row 0 of the parsed list is skipped, and each later row is read as a Hashtable of column
	/// name to value.
	/// </summary>
	public void AchievementDataTable(ArrayList pData)
	{
		for(int i = 1; i < pData.Count; ++i)
		{
			AchievementInfo _Info = new AchievementInfo();
			_Info.Init ();

			Hashtable _Hash		= (Hashtable)pData[i];
			// A missing column makes the indexer yield null so ToString throws, and non-numeric
			// text makes int.Parse throw.
			string szBuffer		= _Hash["Index"].ToString();
			_Info.Index			= int.Parse(szBuffer);

			szBuffer			= _Hash["Category"].ToString();
			// Category and Type are stored numbers cast straight to the enums; the cast also
			// accepts values with no named member.
			_Info.Category 		= (EUtil.AssignCategory)int.Parse(szBuffer);

			szBuffer			= _Hash["Type"].ToString();
			_Info.Type 			= (EUtil.AchieveType)int.Parse(szBuffer);

			szBuffer			= _Hash["MaxCount"].ToString();
			_Info.MaxCount		= int.Parse(szBuffer);

			szBuffer			= _Hash["RewardIndex"].ToString();
			_Info.RewardIndex	= int.Parse(szBuffer);
			
			_Info.Name			= _Hash["AchievementTitle"].ToString();
			_Info.Desc			= _Hash["AchievementDesc"].ToString();

			// Add throws on a duplicate Index, so each row's Index must be unique.
			AchievementInfos.Add(_Info.Index, _Info);
		}

		// Marks the table loaded after every row is added; an exception in any row skips this
		// call.
		Managers.I.ReadData.SetLoadedData(EUtil.DataType.AchievementData, true);
	}	
	#endregion
}
