/*
 * Loads training production rows from the XML text in szData into a singleton on first access of
 * I, then empties szData. Each row links a mob and a piece with the piece's text, image, required
 * value and gold. Rows are stored under zero-based keys taken from their position in the parsed
 * list, not under their Index column. Lookups either scan for the first row with a given MobIndex
 * or PieceIndex, or fetch a row directly by its position key.
 */
using System.Collections.Generic;
using System.Collections;

public class TrainingProductionData
{

	public struct TrainingProductionInfo
	{
		public int Index;
		public int MobIndex;        
        public int PieceIndex;     
        public string szPieceName;        
        public string szPieceDesc;        
        public int PieceImage;
        public int RequirValues;
        public int RequirGold;      
        
    };
	
	private static TrainingProductionData i;

    public static string szData = string.Empty;

    public IDictionary<int, TrainingProductionInfo> TrainingProductionInfos = new SortedDictionary<int, TrainingProductionInfo>();
    

    public static TrainingProductionData I
    {
        get 
        {
            if (i == null)
            {
                i = new TrainingProductionData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.TrainingProductionData);

				 i.TrainingProductionDataTable(pData);
				 
				 szData = string.Empty;
            }
            return i;
        }
    }

    public static void Delete()
    {
        if (i != null)
        {
            i.TrainingProductionInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Returns the first row, in key order, whose MobIndex matches, or null when none does.
    /// </summary>
    public TrainingProductionInfo? GetTrainingProductionInfo(int mobindex)
    {
        foreach (TrainingProductionInfo info in TrainingProductionInfos.Values)
        {
            if (info.MobIndex.Equals(mobindex))
            {
                return info;
            }
        }

        return null;
    }

    public TrainingProductionInfo? GetTrainingProductionPieceIndexInfo(int index)
    {
        foreach (TrainingProductionInfo info in TrainingProductionInfos.Values)
        {
            if (info.PieceIndex.Equals(index))
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// index is the zero-based position key, so parsed element 1 is key 0; it need not equal the
    /// row's Index field.
    /// </summary>
    public TrainingProductionInfo? GetTrainingProductionIndexInfo(int index)
    {
        TrainingProductionInfo info;

        if (TrainingProductionInfos.TryGetValue(index, out info))
        {
            return info;
        }

        return null;
    }

    public void TrainingProductionDataTable(ArrayList pData)
	{
		for (int r = 1; r < pData.Count; r++)
		{
			TrainingProductionInfo info = default(TrainingProductionInfo);
			Hashtable info_ = (Hashtable)pData[r];

			string szIndex = info_["Index"].ToString();
			info.Index = int.Parse(szIndex);

			string szMobIndex = info_["MobIndex"].ToString();
            info.MobIndex = int.Parse(szMobIndex);

			string szPieceIndex = info_["PieceIndex"].ToString();
            info.PieceIndex = int.Parse(szPieceIndex);		


            info.szPieceName = info_["PieceName"].ToString();
            info.szPieceDesc = info_["PieceDesc"].ToString();

			string szPieceImage = info_["PieceImage"].ToString();
            info.PieceImage = int.Parse(szPieceImage);

			string szRequirValues = info_["RequirValues"].ToString();
            info.RequirValues = int.Parse(szRequirValues);


			string szRequirGold = info_["RequirGold"].ToString();
            info.RequirGold = int.Parse(szRequirGold);

            // Subtracting 1 makes keys start at 0. For example, parsed element r = 3 is stored
            // under key 2.
            TrainingProductionInfos.Add(r - 1, info);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingProductionData, true);
    }

}
