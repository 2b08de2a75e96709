/*
 * Loads tournament rows from the XML text in szData into a singleton built on first access of I,
 * and derives one league entry for each distinct tournament name. TournamentDataTable fills
 * TournamentInfos keyed by row position. It then walks those rows to create LeagueInfos and counts
 * the rows under each name into totalRank. After parsing, szData is emptied. The lookups scan
 * these collections by name, by row Index or by league index.
 */
using System.Collections.Generic;
using System.Collections;

public class TournamentData
{
    public static string szData = string.Empty;
    private static TournamentData i = null;
    public IDictionary<int, TournamentInfo> TournamentInfos = new SortedDictionary<int, TournamentInfo>();
    public List<LeagueInfo> LeagueInfos = new List<LeagueInfo>();

    /// <summary>
    /// One parsed tournament row. Because it is a struct, each lookup hands out a copy, so changing
    /// a returned value leaves the stored row unchanged.
    /// </summary>
    public struct TournamentInfo
    {
        public int			Index;            
		public string		TournamentName;        
        public string       Symbol;         //예:챌린저 리그
		public int			OpenIndex;     
		public int			MapIndex;
		public int			Gold;		
		public int			Ddakzi;			
        public int          Piece;    
		public int			Item;			
        public int          Itemcount;
		public int			Exp;
        public int          NpcIndex;         //대전타입  
        public string       MapImage;       //맵이미지  
        public int          Count;        //총 대전수  

        /// <summary>
        /// Resets the entry: number fields become -1, except Count, which becomes 0; TournamentName
        /// and MapImage become "-1" and Symbol becomes empty.
        /// </summary>
        public void Init ()
        {
            Index = -1;
            TournamentName = "-1";
            Symbol = string.Empty;
            OpenIndex = -1;
            MapIndex = -1;
            Gold = -1;
            Ddakzi = -1;
            Piece = -1;
            Item = -1;
            Itemcount = -1;
            Exp = -1;
            NpcIndex = -1;
            MapImage = "-1";
            Count = 0;
        }
    };
    
    //대전데이타 리그
    public class LeagueInfo
    {
        /// <summary>
        /// Taken from the last character of TournamentName read as a digit, so a name ending in 3
        /// gives 3.
        /// </summary>
        public int LeagueIndex;
        public string TournamentName;
        /// <summary>
        /// Number of TournamentInfos rows carrying the same name, filled after every league has
        /// been created.
        /// </summary>
        public int totalRank;
        public string Symbol;//심볼

        public void Init()
        {
            LeagueIndex = 0;
            TournamentName = string.Empty;
            totalRank = 0;
            Symbol = string.Empty;
        }
    };

    /// <summary>
    /// szData must already hold the XML text here, because it is parsed once on first access and
    /// then cleared.
    /// </summary>
    public static TournamentData I
    {
        get 
        {
            if (i == null)
            {
       
                i = new TournamentData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.TournamentData);

                i.TournamentDataTable(pData);

                szData = string.Empty;
            }
            return i;
        }
    }

    public void Delete()
    {
        i = null;
        TournamentInfos = null;
        System.GC.Collect();
    }

    //리그 명 갯수
    public int GetTournamentCount(string szTName)
    {
         // Exact, case-sensitive match on the name; returns 0 when no row matches.
         int i = 0;
         foreach (TournamentInfo item in TournamentInfos.Values)
         {
             if (item.TournamentName.Equals(szTName))
             {
                 i++;
             }
         }
         return i;
    }

    //리그 모든 명 가져옴
    public List<string> GetTournamentName()
    {
        // Keeps only the first occurrence of each name, in ascending row-key order, which is parse
        // order.
        List<string> szTournamentName = new List<string>();

        foreach (TournamentInfo item in TournamentInfos.Values)
         {
             if (!szTournamentName.Contains(item.TournamentName))
             {
                 szTournamentName.Add(item.TournamentName);
             }
         }

        return szTournamentName;
    }

    //리그 명 과 몇번 인지 체크 해서 toutnamemtdata 가져옴 
    public TournamentInfo? GetTournament(string szTName, int tIndex)
    {
        // Rows are keyed by position rather than Index, so this scans every row and returns the
        // first one where both the name and Index match, or null if none does.
        foreach (TournamentInfo item in TournamentInfos.Values)
        {
            if (item.TournamentName.Equals(szTName) && item.Index == tIndex)
            {
                return item;
            }
        }
        return null;
    }

    //몇번째 리그인지로 리그 정보 가져옴
    public LeagueInfo GetLeague(int tIndex)
    {
        // Returns the first league with this LeagueIndex, or null. Two names ending in the same
        // digit share an index, and only the earlier one is found.
        for(int i = 0; i < LeagueInfos.Count; i++)
        {
            if (LeagueInfos[i].LeagueIndex == tIndex)
            {
                return LeagueInfos[i];
            }
        }
        return null;
    }
    
    public LeagueInfo GetLeague(string szTournament)
    {
        for(int i = 0; i < LeagueInfos.Count; i++)
        {
            if (LeagueInfos[i].TournamentName.Equals(szTournament))
            {
                return LeagueInfos[i];
            }
        }
        return null;
    }

    public void TournamentDataTable(ArrayList pData)
    {
        // Starts at 1, so element 0 of the parsed list is never read. Each row is stored under its
        // position r.
        for (int r = 1; r < pData.Count; ++r)
        {
            TournamentInfo info;
            Hashtable ht = (Hashtable)pData[r];

            info = default(TournamentInfo);

            // Every column read below must be present, or ToString on the null value throws.
            // int.Parse throws on text that is not numeric.
            info.TournamentName = ht["TournamentName"].ToString();

            string szIndex = ht["Index"].ToString();
            info.Index = int.Parse(szIndex);

            info.Symbol = ht["Symbol"].ToString();

            string szOpenIndex = ht["OpenIndex"].ToString();
            info.OpenIndex = int.Parse(szOpenIndex);


            info.MapImage = ht["Mapimage"].ToString();

            string szMapIndex = ht["MapIndex"].ToString();
            info.MapIndex = int.Parse(szMapIndex);

            string szGold = ht["Gold"].ToString();
            info.Gold = int.Parse(szGold);

            string szDdakzi = ht["Ddakzi"].ToString();
            info.Ddakzi = int.Parse(szDdakzi);

            string szPiece = ht["Piece"].ToString();
            info.Piece = int.Parse(szPiece);

            string szItem = ht["Item"].ToString();
            info.Item = int.Parse(szItem);

            string szItemcount = ht["Itemcount"].ToString();
            info.Itemcount = int.Parse(szItemcount);

            string szExp = ht["Exp"].ToString();
            info.Exp = int.Parse(szExp);

            string szDuelType = ht["Npc"].ToString();
            info.NpcIndex = int.Parse(szDuelType);

            string szDuelCount = ht["Count"].ToString();
            info.Count = int.Parse(szDuelCount);

            TournamentInfos.Add(r, info);
        }

        // Rows are visited in ascending key order, so each league takes the Symbol of the first
        // row that carries its name.
        foreach (TournamentInfo tInfo in TournamentInfos.Values)
        {
            if (CheckLeagueName(tInfo.TournamentName))
            {
                LeagueInfo lInfo = new LeagueInfo();
                lInfo.TournamentName = tInfo.TournamentName;
                lInfo.totalRank = 0;
                lInfo.Symbol = tInfo.Symbol;

                // The last character must be a digit, or int.Parse throws; an empty name makes
                // Substring throw. A name ending in 12 gives LeagueIndex 2.
                string szIndex = lInfo.TournamentName.Substring(lInfo.TournamentName.Length - 1,1);
                lInfo.LeagueIndex = int.Parse(szIndex);
                LeagueInfos.Add(lInfo);
            }
        }

        // Runs only after all leagues exist. For example, three rows sharing one name give that
        // league a totalRank of 3.
        for (int i = 0; i < LeagueInfos.Count; i++)
        {
            LeagueInfo info = LeagueInfos[i];
            int totalRank = GetTournamentCount(info.TournamentName);
            info.totalRank = totalRank;
        }
        // Reports this table as loaded through the manager's ReadData.
        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.TournamentData, true);
    }

     /// <summary>
     /// Returns true when no league has this name yet, which lets the caller add it; returns false
     /// once a league with the name exists.
     /// </summary>
     public bool CheckLeagueName(string szName)
     {
         for (int i = 0; i < LeagueInfos.Count; i++)
         {
             LeagueInfo info = LeagueInfos[i];
             if (info.TournamentName.Equals(szName))
             {
                 return false;
             }
         }

         return true;
     }
};
