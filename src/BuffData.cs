using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BuffData
{
	/// <summary>
	/// One buff row; when built by BuffDataTable the three arrays have length 2, index 0 taken from
	/// the columns numbered 1 and index 1 from those numbered 2.
	/// </summary>
	public struct BuffInfo
	{
		public int Index;
		public string Name;
		public EUtil.BuffType				BuffType;			//일정 스테이지 유지, 해당 스테이지동안 유지
		public EUtil.BuffEffectKind			BuffEffectKind;		//버프 종류
		public EUtil.BuffEffect				BuffEffect;			//버프 종류
		public BuffConditionInfo[]			BuffConditionInfo;	//버프 적용 조건	
		public BuffTargetInfo[]				BuffTargetInfo;	//버프 적용 대상
		public EUtil.BuffTurnCheckType		TurnCheck;			//턴 체크 조건 변경 사항이 발생할 경우 턴 체크
		public int									TurnCnt;			//턴 경과 수
		public BuffAttributeInfo[]			BuffAttType;// 속성 적용 타입
		public int IconIndex;
		public int ImageIndex;
		public string Desc;
	}
	
	// 버프 조건 정보
	public struct BuffConditionInfo
	{
		public EUtil.MobProperty			Property;
		public EUtil.MobMainType			MainType;
		public EUtil.MobSubType				SubType;			
		/// <summary>
		/// Values 0 and -1 are the special cases tested by the two methods below; other values are
		/// not interpreted in this struct.
		/// </summary>
		public int Count;

		public bool IsDontFind()	//몹 못찾음 -- check하는 몹이 0
		{
			return Count == 0;
		}		
		public bool IsFindEceptionMe()	//자기자신제외함 -- -1
		{
			return Count == -1;
		}
	}
	
	//버프 적용 대상 타입
	public struct BuffTargetInfo
	{
		public EUtil.MobProperty			Property;
		public EUtil.MobMainType			MainType;
		public EUtil.MobSubType				SubType;
	}
	
	// 버프 Attribute 연산
	public struct BuffAttributeInfo{
		public EUtil.BuffAddType			AddType;
		public EUtil.AttributeType			AttrType;
		public float							AddValue;

	}


	static BuffData i;
	/// <summary>
	/// Sorted by buff Index; stays empty until BuffDataTable runs.
	/// </summary>
	public IDictionary<int, BuffInfo> BuffInfos = new SortedDictionary<int, BuffInfo>();


	/// <summary>
	/// Creates an empty instance on first read; no parsing happens here.
	/// </summary>
	public static BuffData I
	{
		get {
			if(i == null)
			{
				i = new BuffData();
			}		
			return i;
		}
	}
	public static void Delete()
	{
		if(i != null)
		{
			i.BuffInfos.Clear();
			i.BuffInfos = null;
			
			i = null;
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Returns a copy of the row, or null for an unknown index. The copy shares its arrays with the
	/// stored row, so writing into those arrays changes the table.
	/// </summary>
	public BuffInfo? GetBuffInfo(int BuffIndex)
	{
		BuffInfo item;
		if(BuffInfos.TryGetValue(BuffIndex, out item))
		{
			return item;
		}
		
		return null;
	}
	#region BuffData Table
	/// <summary>
	/// Skips row 0 and reads each later row as a Hashtable of column name to text; every numeric
	/// column goes through int.Parse and an enum cast, so a missing or non-numeric value throws and
	/// stops the load before the table is marked loaded.
	/// </summary>
	public void BuffDataTable(ArrayList pData)
	{
		for (int i = 1; i < pData.Count; i++) {
			BuffInfo info = new BuffInfo();
			// Fresh arrays are made for each row, so rows never share slots.
			info.BuffConditionInfo = new BuffData.BuffConditionInfo[2];
			info.BuffTargetInfo = new BuffData.BuffTargetInfo[2];
			info.BuffAttType = new BuffData.BuffAttributeInfo[2];

		
			Hashtable _Hash		= (Hashtable)pData[i];
			string szBuffer		= _Hash["Index"].ToString();
			info.Index			= int.Parse(szBuffer);
			info.Name 			= _Hash["Name"].ToString();
			szBuffer			= _Hash["BuffType"].ToString();

			info.BuffType 		= (EUtil.BuffType)int.Parse(szBuffer);
			szBuffer 			= _Hash["EffectKind"].ToString();

			info.BuffEffectKind = (EUtil.BuffEffectKind)int.Parse(szBuffer);
			szBuffer 			= _Hash["EffectType"].ToString();

			info.BuffEffect = (EUtil.BuffEffect)int.Parse(szBuffer);
			szBuffer 		= _Hash["Condition1_Property"].ToString();
			info.BuffConditionInfo[0].Property 	= (EUtil.MobProperty)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition1_MainType"].ToString();
			info.BuffConditionInfo[0].MainType 	= (EUtil.MobMainType)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition1_SubType"].ToString();
			info.BuffConditionInfo[0].SubType 	= (EUtil.MobSubType)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition1_Count"].ToString();
			info.BuffConditionInfo[0].Count 	= int.Parse(szBuffer);

			szBuffer 		= _Hash["Condition2_Property"].ToString();
			info.BuffConditionInfo[1].Property 	= (EUtil.MobProperty)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition2_MainType"].ToString();
			info.BuffConditionInfo[1].MainType 	= (EUtil.MobMainType)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition2_SubType"].ToString();
			info.BuffConditionInfo[1].SubType 	= (EUtil.MobSubType)int.Parse(szBuffer);
			szBuffer 							= _Hash["Condition2_Count"].ToString();
			info.BuffConditionInfo[1].Count = int.Parse(szBuffer);
			szBuffer 		= _Hash["Target1_Property"].ToString();
			info.BuffTargetInfo[0].Property = (EUtil.MobProperty)int.Parse(szBuffer);
			szBuffer 		= _Hash["Target1_MainType"].ToString();
			info.BuffTargetInfo[0].MainType = (EUtil.MobMainType)int.Parse(szBuffer);
			szBuffer 		= _Hash["Target1_SubType"].ToString();
			info.BuffTargetInfo[0].SubType = (EUtil.MobSubType)int.Parse(szBuffer);

			szBuffer 		= _Hash["Target2_Property"].ToString();
			info.BuffTargetInfo[1].Property = (EUtil.MobProperty)int.Parse(szBuffer);
			szBuffer 		= _Hash["Target2_MainType"].ToString();
			info.BuffTargetInfo[1].MainType = (EUtil.MobMainType)int.Parse(szBuffer);
			szBuffer 		= _Hash["Targe2t_SubType"].ToString();
			info.BuffTargetInfo[1].SubType = (EUtil.MobSubType)int.Parse(szBuffer);

			szBuffer 		= _Hash["AddType1"].ToString();
			info.BuffAttType[0].AddType 	= (EUtil.BuffAddType)int.Parse(szBuffer);
			
			szBuffer 		= _Hash["AttributeType1"].ToString();
			info.BuffAttType[0].AttrType 	= (EUtil.AttributeType)int.Parse(szBuffer);
			
			szBuffer 		= _Hash["AddValue1"].ToString();
			// Parsed with the invariant culture.
			info.BuffAttType[0].AddValue 	= float.Parse(szBuffer, System.Globalization.CultureInfo.InvariantCulture);

			//two			
			szBuffer 		= _Hash["AddType2"].ToString();
			info.BuffAttType[1].AddType 	= (EUtil.BuffAddType)int.Parse(szBuffer);
			
			szBuffer 		= _Hash["AttributeType2"].ToString();
			info.BuffAttType[1].AttrType 	= (EUtil.AttributeType)int.Parse(szBuffer);
			
			szBuffer 		= _Hash["AddValue2"].ToString();
			info.BuffAttType[1].AddValue 	= float.Parse(szBuffer, System.Globalization.CultureInfo.InvariantCulture);
			
			szBuffer       		= _Hash["TurnCheckType"].ToString();
			info.TurnCheck      = (EUtil.BuffTurnCheckType)int.Parse(szBuffer);
			
			szBuffer		= _Hash["TurnCnt"].ToString();
			info.TurnCnt    = int.Parse(szBuffer);

			szBuffer       		= _Hash["ImageIndex"].ToString();
			info.ImageIndex 	= int.Parse(szBuffer);
			
			info.Desc		= _Hash["Desc"].ToString();
			info.IconIndex  = int.Parse(_Hash[("Icon")].ToString());
			
			// A duplicate Index keeps the first row and silently drops later ones instead of
			// throwing.
			if(!BuffInfos.ContainsKey(info.Index))
				BuffInfos.Add(info.Index, info);
		}

		// Reports loading under the BuffData1 data type.
		Managers.I.ReadData.SetLoadedData(EUtil.DataType.BuffData1, true);
	}	
	#endregion
}
