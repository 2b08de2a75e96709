using System.Collections;
using System.Collections.Generic;

public class QuestData
{
    /// <summary>
    /// QuestDataTable fills every field of this struct and does not call Init. The table's Type
    /// column goes into the lower-case type field.
    /// </summary>
    public struct QuestInfo
    {
        public int Index;
        public string type;
        public int NpcIndex;
        public int Dialog_S_Start;		//이벤트 시작(약속) 대사 그룹 인덱스 시작번호
        public int Dialog_S_End;		//이벤트 시작(약속) 대사 그룹 인덱스 끝번호
        public int Dialog_E_Yes_Start;	//이벤트 승인 대사 그룹 인덱스 시작번호
        public int Dialog_E_Yes_End;	//이벤트 승인 대사 그룹 인덱스 끝번호
        public int Dialog_E_No_Start;	//이벤트 거부(취소) 대사 그룹 인덱스 시작번호
        public int Dialog_E_No_End;	    //이벤트 거부(취소) 대사 그룹 인덱스 끝번호
        public int Dialog_E_Fail_End;	//이벤트 실패 대사 그룹 인덱스 끝번호

        public int MapIndex;
        public string MapImage;
        public int LimitLevel;
        public string TournamentName;
        public int TournamentIndex;
        public int RewardIndex;

        /// <summary>
        /// Zeroes every number and empties every string except type, which becomes the string "-1".
        /// </summary>
        public void Init()
        {
            Index = 0;
            type = "-1";
            NpcIndex = 0;
            Dialog_S_Start = 0;
            Dialog_S_End = 0;
            Dialog_E_Yes_Start = 0;
            Dialog_E_Yes_End = 0;
            Dialog_E_No_Start = 0;
            Dialog_E_No_End = 0;
            Dialog_E_Fail_End = 0;
            MapIndex = 0;
            MapImage = System.String.Empty;
            RewardIndex = 0;
            LimitLevel = 0;
            TournamentName = System.String.Empty;
            TournamentIndex = 0;
        }
    }

    /// <summary>
    /// Keys are row numbers starting at 1, not quest indexes.
    /// </summary>
    public IDictionary<int, QuestInfo> QuestInfos = new SortedDictionary<int, QuestInfo>();

    private static QuestData i;
    public static QuestData I
    {
        get
        {
            if (i == null)
            {
                i = new QuestData();
                
                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.QuestData);
                i.QuestDataTable(pData);
                // Clearing szData releases the raw text once it has been parsed. From here on, the
                // cached instance is returned without parsing again.
                szData = System.String.Empty;
            }
            return i;
        }
    }

    /// <summary>
    /// Nulls the dictionary and the instance; does nothing when no instance exists yet.
    /// </summary>
    public static void Delete()
    {
        if (i != null)
        {
            i.QuestInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    public static string szData = string.Empty;
    public QuestData(){ }

    /// <summary>
    /// Linear scan on the Index field; returns the first match in row order, or null.
    /// </summary>
    public QuestInfo? GetQuest(int QuestIndex)
    {
        foreach (QuestInfo Quest in QuestInfos.Values)
        {
            if (Quest.Index == QuestIndex)
            {
                return Quest;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads every row after pData[0] into a QuestInfo stored under its row number i. Add throws
    /// ArgumentException on an existing key, so a second call on the same instance fails on its
    /// first row. A missing column or a non-numeric cell also throws, and SetLoadedData is then
    /// never reached.
    /// </summary>
    public void QuestDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            QuestInfo questData = new QuestInfo();
            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["Index"].ToString();
            questData.Index = int.Parse(szIndex);
            questData.type = hTable["Type"].ToString();
            string szNpcIndex = hTable["NpcIndex"].ToString();
            questData.NpcIndex = int.Parse(szNpcIndex);
            string szDialog_S_Start = hTable["Dialog_S_Start"].ToString();
            questData.Dialog_S_Start = int.Parse(szDialog_S_Start);
            string szDialog_S_End = hTable["Dialog_S_End"].ToString();
            questData.Dialog_S_End = int.Parse(szDialog_S_End);
            string szDialog_E_Yes_Start = hTable["Dialog_E_Yes_Start"].ToString();
            questData.Dialog_E_Yes_Start = int.Parse(szDialog_E_Yes_Start);
            string szDialog_E_Yes_End = hTable["Dialog_E_Yes_End"].ToString();
            questData.Dialog_E_Yes_End = int.Parse(szDialog_E_Yes_End);
            string szDialog_E_No_Start = hTable["Dialog_E_No_Start"].ToString();
            questData.Dialog_E_No_Start = int.Parse(szDialog_E_No_Start);
            string szDialog_E_No_End = hTable["Dialog_E_No_End"].ToString();
            questData.Dialog_E_No_End = int.Parse(szDialog_E_No_End);
            string szDialog_E_Fail_End = hTable["Dialog_E_Fail_End"].ToString();
            questData.Dialog_E_Fail_End = int.Parse(szDialog_E_Fail_End);
            string szMapIndex = hTable["MapIndex"].ToString();
            questData.MapIndex = int.Parse(szMapIndex);
            questData.MapImage = hTable["MapImage"].ToString();
            string szRewardIndex = hTable["RewardIndex"].ToString();
            questData.RewardIndex = int.Parse(szRewardIndex);
            string szLimitLevel = hTable["LimitLevel"].ToString();
            questData.LimitLevel = int.Parse(szLimitLevel);
            questData.TournamentName = hTable["TournamentName"].ToString();
            string szTournamentIndex = hTable["TournamentIndex"].ToString();
            questData.TournamentIndex = int.Parse(szTournamentIndex);

            QuestInfos.Add(i, questData);
        }

        // Marks the quest table as loaded only after every row was added.
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.QuestData, true);
    }
}
