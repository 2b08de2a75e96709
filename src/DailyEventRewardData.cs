using System;
using System.Collections;
using System.Collections.Generic;

public class DailyEventRewardData
{
    private static DailyEventRewardData i;
    public IDictionary<int, UserManager.RewardItem> DailyEventRewardInfos = new SortedDictionary<int, UserManager.RewardItem>();
    public static string szData = string.Empty;

    public static DailyEventRewardData I
    {
        get
        {
            if (i == null)
            {
                i = new DailyEventRewardData();
                // szData must already hold the decrypted table text before the first access; later
                // loads of szData are ignored while the instance is kept.
                var tData = XMLMiniParser.ParseString(szData, EUtil.DataType.DailyEventRewardData);
                i.DailyEventRewardDataTable(tData);
                szData = string.Empty;
            }
            return i;
        }
    }

    public UserManager.RewardItem GetRewardItem(int RewardIndex)
    {
        // Returns null rather than throwing when no row has this index, so callers must check the
        // result.
        if (DailyEventRewardInfos.ContainsKey(RewardIndex))
        {
            return DailyEventRewardInfos[RewardIndex];
        }

        return null;
    }

    public void DailyEventRewardDataTable(ArrayList pData)
    {
        // The loop starts at 1, so the first entry of the parsed list is never read as a reward
        // row.
        for (int n = 1; n < pData.Count; n++)
        {
            UserManager.RewardItem tRewardItem = new UserManager.RewardItem();
            Hashtable pHash = (Hashtable)pData[n];

            string sz = pHash["Index"].ToString();
            int index = int.Parse(sz);
            sz = pHash["Prize_Type"].ToString();
            tRewardItem.rType = (EUtil.RewardType)int.Parse(sz);
            sz = pHash["Prize_SubIndex"].ToString();
            tRewardItem.SubIndex = int.Parse(sz);
            sz = pHash["Prize_Values"].ToString();
            tRewardItem.Value = int.Parse(sz);
            sz = pHash["Prize_ReceiveType"].ToString();
            tRewardItem.ReceiveType = (EUtil.RewardReceiveType)int.Parse(sz);

            // Add throws on a second row with the same Index. That stops the loop before the
            // loaded flag is set.
            DailyEventRewardInfos.Add(index, tRewardItem);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.DailyEventRewardData, true);
    }

    public void Delete()
    {
        DailyEventRewardInfos.Clear();
        DailyEventRewardInfos = null;
        // The singleton is cleared only when this object is the singleton, so deleting another
        // instance leaves the shared one in place.
        if (i == this)
        {
            i = null;
        }

        GC.Collect();
    }
}
