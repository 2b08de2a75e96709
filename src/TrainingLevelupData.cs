/*
 * Serves training level-up data from two XML tables that are loaded together into one singleton on
 * first access of I. That access parses szLevelUpData into per-rating rows keyed by Rate, then
 * szLevelUpExpData into per-level rows keyed by Level, and empties both strings. Callers read a
 * rating's row or a level's row, or the required or provided experience for a rating at a level.
 * GetExpLevel turns an experience total back into a level by walking the level rows in ascending
 * order.
 */
using System.Collections.Generic;
using System.Collections;

public class TrainingLevelupData
{
    /// <summary>
    /// One row per rating, stored under its Rate value.
    /// </summary>
    public struct TrainingLevelupInfo
	{
		public int Rate;
		public int ProvideExp;        
        public int RequireExpPerLevelUp0;      
        public int RequireExpPerLevelUp1;        
        public int RequireGold;        
        
    };

    /// <summary>
    /// One row per level. RequireExp_RateN and ProvideExp_RateN hold the value for rating N, with N
    /// from 1 to 7.
    /// </summary>
    public struct TrainingLevelupExpInfo
    {
        public int Level;
        public int RequireExp_Rate1;        
        public int RequireExp_Rate2;        
        public int RequireExp_Rate3;        
        public int RequireExp_Rate4;        
        public int RequireExp_Rate5;        
        public int RequireExp_Rate6;
        public int RequireExp_Rate7;
        public int ProvideExp_Rate1;
        public int ProvideExp_Rate2;
        public int ProvideExp_Rate3;
        public int ProvideExp_Rate4;
        public int ProvideExp_Rate5;
        public int ProvideExp_Rate6;
        public int ProvideExp_Rate7;
        public int SkillLevel;


    };

    private static TrainingLevelupData i;

    public static string szLevelUpData = string.Empty;
    public static string szLevelUpExpData = string.Empty;

    public IDictionary<int, TrainingLevelupInfo> TrainingLevelupInfos = new SortedDictionary<int, TrainingLevelupInfo>();

    public IDictionary<int, TrainingLevelupExpInfo> TrainingLevelupExpInfos = new SortedDictionary<int, TrainingLevelupExpInfo>();

    public static TrainingLevelupData I
    {
        get 
        {
            if (i == null)
            {
                i = new TrainingLevelupData();

                ArrayList pData = XMLMiniParser.ParseString(szLevelUpData, EUtil.DataType.TrainingLevelUpData);

				 i.TrainingLevelupDataTable(pData);

                 pData = XMLMiniParser.ParseString(szLevelUpExpData, EUtil.DataType.TrainingLevelUpExpData);

                 i.TrainingLevelupExpDataTable(pData);
				 
				 szLevelUpData = string.Empty;
				 szLevelUpExpData = string.Empty;
            }
            return i;
        }
    }

    public static void Delete()
    {
        if (i != null)
        {
            i.TrainingLevelupInfos = null;
            i.TrainingLevelupExpInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// The key is the rating, since rows are stored under Rate; returns null when that rating has
    /// no row.
    /// </summary>
    public TrainingLevelupInfo? GetLevelupInfo(int rating)
    {
        TrainingLevelupInfo info;

        if (TrainingLevelupInfos.TryGetValue(rating, out info))
        {
            return info;
        }

        return null;
    }

    public void TrainingLevelupDataTable(ArrayList pData)
	{
		// Element 0 of the parsed list is skipped. A repeated Rate makes Add throw
		// ArgumentException.
		for (int r = 1; r < pData.Count; r++)
		{
            TrainingLevelupInfo info = default(TrainingLevelupInfo);
			Hashtable info_ = (Hashtable)pData[r];

			string szRate = info_["Rate"].ToString();
            info.Rate = int.Parse(szRate);

			string szProvideExp = info_["ProvideExp"].ToString();
            info.ProvideExp = int.Parse(szProvideExp);

			string szRequireExpPerLevelUp0 = info_["RequireExpPerLevelUp0"].ToString();
            info.RequireExpPerLevelUp0 = int.Parse(szRequireExpPerLevelUp0);

			string szRequireExpPerLevelUp1 = info_["RequireExpPerLevelUp1"].ToString();
            info.RequireExpPerLevelUp1 = int.Parse(szRequireExpPerLevelUp1);

			string szRequireGold = info_["RequireGold"].ToString();
            info.RequireGold = int.Parse(szRequireGold);

            TrainingLevelupInfos.Add(info.Rate, info);
		}

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingLevelUpData, true);
    }

    /// <summary>
    /// Finds the level row first, then picks the RequireExp column for the rating. Returns 0 when
    /// the level is missing or the rating is outside 1 to 7; for example, rating 8 gives 0 at every
    /// level.
    /// </summary>
    public int GetLevelupRatingRequireExpInfo(int rating, int level)
    {
        TrainingLevelupExpInfo info;

        if (TrainingLevelupExpInfos.TryGetValue(level, out info))
        {
            if (rating == 1)
            {
                return info.RequireExp_Rate1;
            }
            else if (rating == 2)
            {
                return info.RequireExp_Rate2;
            }
            else if (rating == 3)
            {
                return info.RequireExp_Rate3;
            }
            else if (rating == 4)
            {
                return info.RequireExp_Rate4;
            }
            else if (rating == 5)
            {
                return info.RequireExp_Rate5;
            }
            else if (rating == 6)
            {
                return info.RequireExp_Rate6;
            }
            else if (rating == 7)
            {
                return info.RequireExp_Rate7;
            }
        }

        return 0;
    }

    /// <summary>
    /// Uses the same selection as the required-experience lookup but reads the ProvideExp columns.
    /// Returns 0 for a missing level or a rating outside 1 to 7.
    /// </summary>
    public int GetLevelupRatingProvideExpInfo(int rating, int level)
    {
        TrainingLevelupExpInfo info;

        if (TrainingLevelupExpInfos.TryGetValue(level, out info))
        {
            if (rating == 1)
            {
                return info.ProvideExp_Rate1;
            }
            else if (rating == 2)
            {
                return info.ProvideExp_Rate2;
            }
            else if (rating == 3)
            {
                return info.ProvideExp_Rate3;
            }
            else if (rating == 4)
            {
                return info.ProvideExp_Rate4;
            }
            else if (rating == 5)
            {
                return info.ProvideExp_Rate5;
            }
            else if (rating == 6)
            {
                return info.ProvideExp_Rate6;
            }
            else if (rating == 7)
            {
                return info.ProvideExp_Rate7;
            }
        }

        return 0;

    }

    /// <summary>
    /// Converts a total experience for a rating into a level, and returns 1 at once when exp is 0.
    /// Otherwise it walks rows by ascending Level. An exact match on the rating's requirement
    /// returns that level. The first requirement above exp returns the level before it. Reaching
    /// TranscendenceMAXLevel with exp at or above its requirement returns that maximum.
    /// </summary>
    public int GetExpLevel(int rating, int exp)
    {
        int startingLevel = 1;

        if (exp == 0)
        {
            return startingLevel;
        }

        // Example: rating 1 requirements of 0, 100 and 250 at levels 1, 2 and 3. Exp 150 passes
        // levels 1 and 2 and stops at level 3 because 250 > 150, so it returns 2. Exp 100 returns
        // 2 on the exact match.
        foreach(TrainingLevelupExpInfo info in TrainingLevelupExpInfos.Values)
        {
            if (rating == 1)
            {
                if (info.RequireExp_Rate1 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate1 > exp)
                {
                    // If the very first row's requirement already exceeds exp, the result is that
                    // row's Level minus 1, which is 0 when that row is level 1.
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate1))
                {
                    return EtcData.TranscendenceMAXLevel;
                }

            }
            else if (rating == 2)
            {
                if (info.RequireExp_Rate2 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate2 > exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate2))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
            }
            else if (rating == 3)
            {
                // Ratings 3 to 7 test with >= here; since equality is handled just before, this
                // acts like the > used for ratings 1 and 2.
                if (info.RequireExp_Rate3 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate3 >= exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate3))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
               
            }
            else if (rating == 4)
            {
                if (info.RequireExp_Rate4 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate4 >= exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate4))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
            }
            else if (rating == 5)
            {
                if (info.RequireExp_Rate5 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate5 >= exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate5))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
            }
            else if (rating == 6)
            {
                if (info.RequireExp_Rate6 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate6 >= exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate6))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
            }
            else if (rating == 7)
            {
                if (info.RequireExp_Rate7 == exp)
                {
                    return info.Level;
                }
                else if (info.RequireExp_Rate7 >= exp)
                {
                    return info.Level - 1;
                }
                else if ((info.Level == EtcData.TranscendenceMAXLevel) && (exp >= info.RequireExp_Rate7))
                {
                    return EtcData.TranscendenceMAXLevel;
                }
            }
        }

        // Reached when no branch returned, such as a rating outside 1 to 7, or an exp above every
        // requirement with no row at TranscendenceMAXLevel.
        return startingLevel;
    }

    /// <summary>
    /// Returns a copy of the row for this level, or null when the level has none.
    /// </summary>
    public TrainingLevelupExpInfo? GetLevelupExpInfo(int level)
    {
        TrainingLevelupExpInfo info;

        if (TrainingLevelupExpInfos.TryGetValue(level, out info))
        {
            return info;
        }

        return null;
    }

    public void TrainingLevelupExpDataTable(ArrayList pData)
    {
        // Element 0 is skipped and rows are keyed by Level, so a repeated Level makes Add throw.
        // All sixteen columns must be present and numeric.
        for (int r = 1; r < pData.Count; r++)
        {
            TrainingLevelupExpInfo info = default(TrainingLevelupExpInfo);
            Hashtable info_ = (Hashtable)pData[r];

            string szLevel = info_["Level"].ToString();
            info.Level = int.Parse(szLevel);

            string szRequireExp_Rate1 = info_["RequireExp_Rate1"].ToString();
            info.RequireExp_Rate1 = int.Parse(szRequireExp_Rate1);

            string szRequireExp_Rate2 = info_["RequireExp_Rate2"].ToString();
            info.RequireExp_Rate2 = int.Parse(szRequireExp_Rate2);


            string szRequireExp_Rate3 = info_["RequireExp_Rate3"].ToString();
            info.RequireExp_Rate3 = int.Parse(szRequireExp_Rate3);

            string szRequireExp_Rate4 = info_["RequireExp_Rate4"].ToString();
            info.RequireExp_Rate4 = int.Parse(szRequireExp_Rate4);

            string szRequireExp_Rate5 = info_["RequireExp_Rate5"].ToString();
            info.RequireExp_Rate5 = int.Parse(szRequireExp_Rate5);

            string szRequireExp_Rate6 = info_["RequireExp_Rate6"].ToString();
            info.RequireExp_Rate6 = int.Parse(szRequireExp_Rate6);

            string szRequireExp_Rate7 = info_["RequireExp_Rate7"].ToString();
            info.RequireExp_Rate7 = int.Parse(szRequireExp_Rate7);

            string szProvideExp_Rate1 = info_["ProvideExp_Rate1"].ToString();
            info.ProvideExp_Rate1 = int.Parse(szProvideExp_Rate1);

            string szProvideExp_Rate2 = info_["ProvideExp_Rate2"].ToString();
            info.ProvideExp_Rate2 = int.Parse(szProvideExp_Rate2);


            string szProvideExp_Rate3 = info_["ProvideExp_Rate3"].ToString();
            info.ProvideExp_Rate3 = int.Parse(szProvideExp_Rate3);

            string szProvideExp_Rate4 = info_["ProvideExp_Rate4"].ToString();
            info.ProvideExp_Rate4 = int.Parse(szProvideExp_Rate4);

            string szProvideExp_Rate5 = info_["ProvideExp_Rate5"].ToString();
            info.ProvideExp_Rate5 = int.Parse(szProvideExp_Rate5);

            string szProvideExp_Rate6 = info_["ProvideExp_Rate6"].ToString();
            info.ProvideExp_Rate6 = int.Parse(szProvideExp_Rate6);

            string szProvideExp_Rate7 = info_["ProvideExp_Rate7"].ToString();
            info.ProvideExp_Rate7 = int.Parse(szProvideExp_Rate7);

            string szSkillLevel = info_["SkillLevel"].ToString();
            info.SkillLevel = int.Parse(szSkillLevel);

            TrainingLevelupExpInfos.Add(info.Level, info);
        }

        // Marks only the experience table as loaded; TrainingLevelupDataTable marks the rating
        // table separately.
        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TrainingLevelUpExpData, true);
    }

}
