using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


public class CaptureData
{
	public struct CaptureInfo
	{
		public int		Index;
		public float		Base;
		public float		Coefficient;
		public int		Max;

		/// <summary>
		/// Index -1 marks an unset entry; the loader below does not call this method.
		/// </summary>
		public void Init()
		{
			Index 			= -1;
			Base 			= 0;
			Coefficient	= 0;
			Max 			= 0;
		}
	}

	private static CaptureData i;
	public IDictionary<int, CaptureInfo> CaptureInfos = new SortedDictionary<int, CaptureInfo>();
	public static string szData = string.Empty;
	public static CaptureData I
	{
		get {	
			if( i == null )
			{
				i = new CaptureData();
				ArrayList arr = XMLMiniParser.ParseString(szData, EUtil.DataType.CaptureData);
				i.CaptureDataTable(arr);
				szData = string.Empty;
			}		
			return i;
		}
	}

	public static void Delete()
	{
		if(i != null)
		{
			i.CaptureInfos = null;
			
			i = null;
			System.GC.Collect();
		}
	}

	public CaptureInfo? GetRating(int cIndex)
	{
		foreach(CaptureInfo v in CaptureInfos.Values)
		{
			if(v.Index.Equals(cIndex))
				return v;
		}
		return null;
	}
	#region CaptureData Table
	public void CaptureDataTable(ArrayList pData)
	{
		for(int i = 1; i < pData.Count; ++i)
		{
			CaptureInfo info;

			Hashtable _Hash		= (Hashtable)pData[i];
			string szBuffer		= _Hash["Index"].ToString();
			info.Index			= int.Parse(szBuffer);
			
			szBuffer			= _Hash["Base"].ToString();
			info.Base			= float.Parse(szBuffer, CultureInfo.InvariantCulture);
			
			szBuffer			= _Hash["Coefficient"].ToString();
			info.Coefficient	= float.Parse(szBuffer, CultureInfo.InvariantCulture);
			
			szBuffer			= _Hash["Max"].ToString();
			info.Max			= int.Parse(szBuffer);
			
			// Keyed by the loop position i; for example, the third parsed row (i = 2) is stored
			// under key 2 whatever its Index is.
			CaptureInfos.Add(i, info);
		}
		Managers.I.ReadData.SetLoadedData(EUtil.DataType.CaptureData, true);
	}	
	#endregion
}
