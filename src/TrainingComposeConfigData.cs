/*
 * Loads a compose-cost table from the XML text in szData into a singleton on first access of I,
 * keyed by each row's Index, and then empties szData. GetComposeConfigCost looks up a cost by
 * Rating. Delete drops the instance so that the next access rebuilds it from szData.
 */
using System.Collections.Generic;
using System.Collections;

public class TrainingComposeConfigData
{
    
    public struct ComposeConfigInfo
	{
		public int Index;
		public int Rating;     
        public int ComposeCost;       
        
    };
    
    private static TrainingComposeConfigData i;

    public static string szData = string.Empty;

    public IDictionary<int, ComposeConfigInfo> ComposeConfigInfos = new SortedDictionary<int, ComposeConfigInfo>();

    public static TrainingComposeConfigData I
    {
        get 
        {
            if (i == null)
            {
                i = new TrainingComposeConfigData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.TrainingComposeConfigData);

                i.ComposeConfigDataTable(pData);
				
				szData = string.Empty;
            }
            return i;
        }
    }

    public static void Delete()
    {
        if (i != null)
        {
			i.ComposeConfigInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Walks rows in ascending Index order and returns the cost of the first row with this Rating;
    /// returns -1 when no row has it.
    /// </summary>
    public int GetComposeConfigCost(int Rating)
    {
        foreach (ComposeConfigInfo configInfo in ComposeConfigInfos.Values)
        {
            if (configInfo.Rating == Rating)
            {
                return configInfo.ComposeCost;
            }
        }

        return -1;
    }
    
    public void ComposeConfigDataTable(ArrayList pData)
	{
		// Element 0 of the parsed list is skipped. A repeated Index makes Add throw
		// ArgumentException.
		for (int r = 1; r < pData.Count; r++)
		{
			ComposeConfigInfo info = default(ComposeConfigInfo);
			Hashtable info_ = (Hashtable)pData[r];

			string szIndex = info_["Index"].ToString();
			info.Index = int.Parse(szIndex);

			string szRating = info_["Rating"].ToString();
            info.Rating = int.Parse(szRating);

			string szComposeCost = info_["ComposeCost"].ToString();
            info.ComposeCost = int.Parse(szComposeCost);

            ComposeConfigInfos.Add(info.Index, info);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingComposeConfigData, true);
    }

}
