/*
 * Lazily loads reward definitions from the static szData on the first access to I. Unlike the
 * quest and skill tables, rows are keyed by their Index column, so GetRewardInfo is a direct
 * dictionary lookup. Each reward holds four prize slots.
 */
using System.Collections.Generic;
using System.Collections;

public class RewardData
{
    public struct PrizeData
    {
        public EUtil.RewardType Type;
        public int SubIndex;
        public int Value;

        /// <summary>
        /// A slot whose Type is None holds no prize.
        /// </summary>
        public bool IsEmpty()
        {
            return Type == EUtil.RewardType.None;
        }
    }

    public struct RewardInfo
    {
        public int Index;
        public EUtil.RewardUsedPlace UsedPlace;
        /// <summary>
        /// An array is a reference type, so every copy of a RewardInfo shares the same four
        /// PrizeData slots. That includes the copies GetRewardInfo returns.
        /// </summary>
        public PrizeData[] PrizeDatas;

        public void Init()
        {
            PrizeDatas = new PrizeData[4];
        }
    }

    public IDictionary<int, RewardInfo> RewardInfos = new SortedDictionary<int, RewardInfo>();

    private static RewardData i;
    public static RewardData I
    {
        get
        {
            if (i == null)
            {
                i = new RewardData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.RewardData);
                i.RewardDataTable(pData);
                szData = string.Empty;
            }
            return i;
        }
    }

    public static string szData = string.Empty;

    public RewardData() { }

    public RewardInfo? GetRewardInfo(int RewardIndex)
    {
        if (RewardInfos.ContainsKey(RewardIndex))
        {
            return RewardInfos[RewardIndex];
        }
        return null;
    }

    public void RewardDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            RewardInfo rewardData = new RewardInfo();
            // Init must run before the loop below, because the loop writes into PrizeDatas;
            // without Init the array is null.
            rewardData.Init();

            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["Index"].ToString();
            rewardData.Index = int.Parse(szIndex);
            szIndex = hTable["UsedPlace"].ToString();
            rewardData.UsedPlace = (EUtil.RewardUsedPlace)int.Parse(szIndex);

            // Reads columns Prize0_ through Prize3_, where the value column uses the plural form
            // Prize{j}_Values. Writing through PrizeDatas[j] changes the array element in place,
            // since an array element of a struct type is a variable.
            for (int j = 0; j < 4; j++)
            {
                string szKey = System.String.Format("Prize{0}_Type", j);
                szIndex = hTable[szKey].ToString();
                rewardData.PrizeDatas[j].Type = (EUtil.RewardType)int.Parse(szIndex);

                szKey = System.String.Format("Prize{0}_SubIndex", j);
                szIndex = hTable[szKey].ToString();
                rewardData.PrizeDatas[j].SubIndex = int.Parse(szIndex);

                szKey = System.String.Format("Prize{0}_Values", j);
                szIndex = hTable[szKey].ToString();
                rewardData.PrizeDatas[j].Value = int.Parse(szIndex);
            }

            // A duplicate Index makes Add throw ArgumentException and stops the load.
            RewardInfos.Add(rewardData.Index, rewardData);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.RewardData, true);
    }
}
