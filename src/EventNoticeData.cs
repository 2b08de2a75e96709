using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EventNoticeData
{
    private static EventNoticeData i;
    public static EventNoticeData I
    {
        get
        {
            if (i == null)
            {
                i = new EventNoticeData();
                ArrayList data = XMLMiniParser.ParseString(szData, EUtil.DataType.EventNoticeData);
                i.EventNoticeDataTable(data);
                szData = string.Empty;
            }
            return i;
        }
    }

    public IDictionary<int, EventNoticeInfo> EventNoticeInfos = new SortedDictionary<int, EventNoticeInfo>();

    public static void Delete()
    {
        if(i != null)
        {
            i.EventNoticeInfos = null;
            i = null;

            System.GC.Collect();
        }
    }

    public void EventNoticeDataTable(ArrayList pData)
    {
        // Row 0 of the parsed list is skipped; storing each row under i - 1 makes keys start at 0
        // and follow row order.
        for(int i = 1; i < pData.Count; ++i)
        {
            EventNoticeInfo stData = new EventNoticeInfo();
            var sHashTable = (Hashtable)pData[i];

            var key = sHashTable["Index"].ToString();
            stData.Index = int.Parse(key);
            stData.Title = sHashTable["Title"].ToString();
            stData.Contents = sHashTable["Contents"].ToString();
            // Dates stay as raw strings; nothing here parses or checks them.
            stData.StartDate = sHashTable["StartDate"].ToString();
            stData.NewDate = sHashTable["NewDate"].ToString();
            stData.EndDate = sHashTable["EndDate"].ToString();

            key = sHashTable["Enable"].ToString();
            stData.Enable = int.Parse(key);

            EventNoticeInfos.Add(i - 1, stData);
        }
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.EventNoticeData, true);
    }

    public struct EventNoticeInfo
    {
        public int Index;
        public string Title;
        public string Contents;
        public string StartDate;
        public string NewDate;
        public string EndDate;
        public int Enable;
    }

    public EventNoticeInfo? GetData(int nIndex)
    {
        foreach(var stData in EventNoticeInfos.Values)
        {
            if(stData.Index == nIndex)
            {
                return stData;
            }
        }

        return null;
    }

    public int GetFirstIndex()
    {
        // Values come in ascending key order, which is table row order, so this returns the Index
        // of the earliest row whose Enable is 1, or 0 when no row is enabled.
        foreach (var stData in EventNoticeInfos.Values)
        {
            if(stData.Enable == 1)
            {
                return stData.Index;
            }
        }

        return 0;
    }

    public static string szData = string.Empty;

}
