using System.Collections;
using System.Collections.Generic;

public class EffectData
{ 
    public struct EffectInfo
    {
        public int Index;               //! 이펙트 인덱스
        public string EffectName;       //! 이펙트 이름
        public int keyPoint;
        public string Desc;             //! 이펙트 설명

        /// <summary>
        /// Sets marker values of -1, or "-1" for text, with keyPoint 1; a struct made with new
        /// EffectInfo() instead gets zeros and null strings.
        /// </summary>
        public void Init()
        {
            Index = -1;
            EffectName = "-1";
            Desc = "-1";
            keyPoint = 1;
        }
    }

    private static EffectData i;
    public static EffectData I
    {
        get
        {
            if (i == null)
            {
                i = new EffectData();
                ArrayList data = XMLMiniParser.ParseString(szData, EUtil.DataType.EffectData);
                i.EffectDataTable(data);
                szData = string.Empty;
            }
            return i;
        }
    }

    public IDictionary<int, EffectInfo> EffectInfos = new SortedDictionary<int, EffectInfo>();

    public static void Delete()
    {
        // Does nothing when no instance exists, so a second call returns at once.
        if(i != null)
        {
            i.EffectInfos = null;
            i = null;

            System.GC.Collect();
        }
    }

    public EffectData()
    {

    }

    public EffectInfo? GetEffect(int EffectIndex)
    {
        foreach(var pItem in EffectInfos.Values)
        {
            EffectInfo stInfo = pItem;
            // Compares the Index column, not the dictionary key; the first match in row order is
            // returned, or null.
            if(stInfo.Index.Equals(EffectIndex))
            {
                return stInfo;
            }
        }
        return null;
    }

    public static string szData = string.Empty;
    public void EffectDataTable(ArrayList pData)
    {
        // Starts at row 1, skipping the parsed list's first entry; each row is stored under its
        // position, so keys run 1, 2, 3 and so on.
        for (int i = 1; i < pData.Count; ++i)
        {
            EffectInfo stData = new EffectInfo();
            var sHashTable = (Hashtable)pData[i];

            var key = sHashTable["Index"].ToString();
            stData.Index = int.Parse(key);
            stData.EffectName = sHashTable["EffectName"].ToString();
            key = sHashTable["keyPoint"].ToString();
            stData.keyPoint = int.Parse(key);
            stData.Desc = sHashTable["Desc"].ToString();

            EffectInfos.Add(i, stData);
        }
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.EffectData, true);
    }



}
