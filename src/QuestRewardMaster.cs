/*
 * Lazily loads the quest master reward table from the static szData on the first access to I, then
 * clears szData. Each row is keyed by its row number, and lookups scan for MasterIndex.
 */
using System.Collections;
using System.Collections.Generic;
//퀘스트 완료시 받게 되는 최종보상
public class QuestRewardMaster
{
    public struct QuestMasterInfo
    {
        public int MasterIndex;
        public int Quest1;
        public int Quest2;
        public int Quest3;
        public int Quest4;
    }

    public IDictionary<int, QuestMasterInfo> QuestMasterInfos = new SortedDictionary<int, QuestMasterInfo>();

    private static QuestRewardMaster i;
    public static QuestRewardMaster I
    {
        get
        {
            if (i == null)
            {
                i = new QuestRewardMaster();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.QuestMasterReward);
                i.QuestMasterRewardDataTable(pData);
                szData = System.String.Empty;
            }
            return i;
        }
    }    

    public static string szData = string.Empty;

    public QuestRewardMaster() { }

    public void Init()
    {

    }

    public void Delete()
    {
        QuestMasterInfos = null;
        System.GC.Collect();
    }

    /// <summary>
    /// Returns the first row in row order whose MasterIndex matches, or null.
    /// </summary>
    public QuestMasterInfo? GetQuest(int MasterIndex)
    {
        foreach (QuestMasterInfo Quest in QuestMasterInfos.Values)
        {
            if (Quest.MasterIndex == MasterIndex)
            {
                return Quest;
            }
        }
        return null;
    }

    /// <summary>
    /// Stores row i, counting from 1, under key i using Add. Add throws on a repeated key, so a
    /// second call on the same instance fails, and a non-numeric cell throws before the loaded flag
    /// is set.
    /// </summary>
    public void QuestMasterRewardDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            QuestMasterInfo questMasterData = new QuestMasterInfo();
            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["MasterIndex"].ToString();
            questMasterData.MasterIndex = int.Parse(szIndex);
            string szQuest1 = hTable["Quest1"].ToString();
            questMasterData.Quest1 = int.Parse(szQuest1);
            string szQuest2 = hTable["Quest2"].ToString();
            questMasterData.Quest2 = int.Parse(szQuest2);
            string szQuest3 = hTable["Quest3"].ToString();
            questMasterData.Quest3 = int.Parse(szQuest3);
            string szQuest4 = hTable["Quest4"].ToString();
            questMasterData.Quest4 = int.Parse(szQuest4);

            QuestMasterInfos.Add(i, questMasterData);
        }

        Managers.I.ReadData.SetLoadedData(EUtil.DataType.QuestMasterReward, true);
    }
}
