using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EUtil;

public class UserLevelupData
{
    private static UserLevelupData i;
    public static UserLevelupData I
    {
        get
        {
            if (i == null)
            {
                i = new UserLevelupData();
                ArrayList arrayList = XMLMiniParser.ParseString(szData, DataType.User_LevelUpEXPData);
                i.LevelupDataTable(arrayList);
                szData = string.Empty;
            }

            return i;
        }
    }

    public static string szData = string.Empty;

    public static void Delete()
    {
        if (i != null)
        {
            i.UserLevelupInfos = null;
            i = null;
            GC.Collect();
        }
    }

    public struct UserLevelupInfo
    {
        public int Index;
        public int UserLevel;
        public float RequireEXP;
        public int TotalActionPoint;
        public int TeamCost;

        public void Init()
        {
            Index = 0;
            UserLevel = 0;
            RequireEXP = 0.0f;
            TotalActionPoint = 0;
            TeamCost = 0;
        }
    }

    public IDictionary<int, UserLevelupData.UserLevelupInfo> UserLevelupInfos = new SortedDictionary<int, UserLevelupData.UserLevelupInfo>();

    /// <summary>
    /// Linear scan in key order that returns the first record whose UserLevel equals tLevel. With
    /// no such row the result is null, so callers must check HasValue.
    /// </summary>
    public UserLevelupInfo? GetUserLeveupData(int tLevel)
    {
        foreach (UserLevelupInfo info in UserLevelupInfos.Values)
        {
            if (info.UserLevel == tLevel)
            {
                return info;
            }
        }

        return null;
    }

    public void LevelupDataTable(ArrayList pData)    
    {
        // Starts at 1, skipping the first parsed entry; for example, four entries give keys 1 to
        // 3.
        for (int i = 1; i < pData.Count; i++)
        {
            UserLevelupData.UserLevelupInfo info = default(UserLevelupData.UserLevelupInfo);
            Hashtable data = (Hashtable)pData[i];

            string Index = data["Index"].ToString();
            info.Index = Int32.Parse(Index);

            string UserLevel = data["UserLevel"].ToString();
            info.UserLevel = Int32.Parse(UserLevel);

            string RequireEXP = data["RequireEXP"].ToString();
            // The invariant culture makes a value like 1.5 parse the same on devices whose locale
            // uses a comma as the decimal separator.
            info.RequireEXP = float.Parse(RequireEXP, System.Globalization.CultureInfo.InvariantCulture);

            string TotalActionPoint = data["TotalActionPoint"].ToString();
            info.TotalActionPoint = Int32.Parse(TotalActionPoint);

            string TeamCost = data["TeamCost"].ToString();
            info.TeamCost = Int32.Parse(TeamCost);

            UserLevelupInfos.Add(i, info);
        }
        
        Managers.I.ReadData.SetLoadedData(DataType.User_LevelUpEXPData, true);
    }

};
