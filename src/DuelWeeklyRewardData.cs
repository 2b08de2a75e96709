using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class DuelWeeklyRewardData
{
    private static DuelWeeklyRewardData i;

    public struct DuelWeeklyRewardInfo
    {
        public int Grade;
        public float Range1;
        public float Range2;
        public int RewardIndex;
    }

    public List<DuelWeeklyRewardInfo> rankData = new List<DuelWeeklyRewardInfo>();
    public List<DuelWeeklyRewardInfo> percentRankData = new List<DuelWeeklyRewardInfo>();

    public static string szData = string.Empty;

    public static DuelWeeklyRewardData I
    {
        get
        {
            if (i == null)
            {
                i = new DuelWeeklyRewardData();
                var tData = XMLMiniParser.ParseString(szData, EUtil.DataType.DuealWeeklyRewardData);
                i.DuelWeeklyRewardDataTable(tData);
                szData = string.Empty;
            }
            return i;
        }
    }

    /// <summary>
    /// Searches rankData before percentRankData and returns a copy of the first row with this
    /// grade, or null when no row has it.
    /// </summary>
    public DuelWeeklyRewardInfo? GetDuelWeeklyRewardInfo(int grade)
    {
        for (int i = 0; i < rankData.Count; i++)
        {
            var temp = rankData[i];
            if (temp.Grade == grade)
            {
                return rankData[i];
            }
        }

        for (int i = 0; i < percentRankData.Count; i++)
        {
            if(percentRankData[i].Grade == grade)
            {
                return percentRankData[i];
            }
        }

        return null;
    }

    public void DuelWeeklyRewardDataTable(ArrayList pData)
    {
        // The first entry of the parsed list is skipped and never becomes a reward row.
        for (int n = 1; n < pData.Count; n++)
        {
            DuelWeeklyRewardInfo tRewardInfo;

            Hashtable pHash = (Hashtable)pData[n];

            tRewardInfo.Grade = int.Parse(pHash["ResultGrade"].ToString());
            // Invariant culture makes "0.5" parse as 0.5 whatever the device locale.
            tRewardInfo.Range1 = float.Parse(pHash["ConditionValue1"].ToString(), CultureInfo.InvariantCulture);
            tRewardInfo.Range2 = float.Parse(pHash["ConditionValue2"].ToString(), CultureInfo.InvariantCulture);
            tRewardInfo.RewardIndex = int.Parse(pHash["RewardIndex"].ToString());
            // For example, grade 12 goes to rankData and grade 13 to percentRankData.
            if (tRewardInfo.Grade < 13)
            {
                rankData.Add(tRewardInfo);
            }
            else
            {
                percentRankData.Add(tRewardInfo);
            }
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.DuealWeeklyRewardData, true);
    }



}
