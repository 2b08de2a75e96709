using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EUtil;

public class TutorialData
{
    public enum TutorialType { None, Dialog, Function, DungeonGuide }

    private static TutorialData i;
    public static TutorialData I
    {
        get
        {
            if (i == null)
            {
                i = new TutorialData();
                ArrayList arrayList = XMLMiniParser.ParseString(szData, DataType.TutorialData);
                i.TutorialDataTable(arrayList);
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
            i.TutorialInfos.Clear();
            i.TutorialInfos = null;
            i = null;
            GC.Collect();
        }
    }

    public struct TutorialInfo
    {
        public int Index;
        public TutorialIndex tIndex;
        public TutorialType type;

        public int Dialog;

        public void Init()
        {
            Index = 0;
            tIndex = TutorialIndex.None;
            type = TutorialType.None;

            Dialog = 0;
        }
    }

    public IDictionary<int, TutorialData.TutorialInfo> TutorialInfos = new SortedDictionary<int, TutorialData.TutorialInfo>();

    public TutorialInfo? GetTutorial(int Index)
    {
        foreach (TutorialInfo info in TutorialInfos.Values)
        {
            if (info.Index == Index)
            {
                return info;
            }
        }

        return null;
    }

    public void TutorialDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            TutorialData.TutorialInfo info = default(TutorialData.TutorialInfo);
            Hashtable data = (Hashtable)pData[i];

            string index = data["Index"].ToString();
            info.Index = Int32.Parse(index);
            string type = data["type"].ToString();

            int intType = Int32.Parse(type);
            // Only 0 maps to Dialog; every other value, such as 2 or -1, becomes Function, so
            // DungeonGuide and None are never set here.
            if(intType==0)
                info.type = TutorialType.Dialog;
            else
                info.type = TutorialType.Function;

            string Dialog = data["Dialog"].ToString();
            info.Dialog = Int32.Parse(Dialog);

            string Number = data["Number"].ToString();
            // The Number column is cast straight to TutorialIndex, so a value outside the enum's
            // members is kept as a raw number.
            info.tIndex = (TutorialIndex)(Int32.Parse(Number));

            // The key is the loop position: the second parsed entry gets key 1 and the third gets
            // key 2, whatever their Index.
            TutorialInfos.Add(i, info);
        }

        Managers.I.ReadData.SetLoadedData(DataType.TutorialData, true);
    }
}
