using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EUtil;

public class TrainingTranscendenceData
{
    private static TrainingTranscendenceData i;
    public static TrainingTranscendenceData I
    {
        get
        {
            if (i == null)
            {
                i = new TrainingTranscendenceData();
                ArrayList arrayList = XMLMiniParser.ParseString(szData, DataType.TrainingTranscendenceData);
                i.TranscendenceDataTable(arrayList);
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
            i.TranscendenceInfos = null;
            i = null;
            GC.Collect();
        }
    }

    public struct TranscendenceInfo
    {
        public int Index;
        public int Rating;
        public int TranscendenceCost;
        public int IncreaseMAXLevel;
        public int LimitMAXLevel;
    }

    public IDictionary<int, TrainingTranscendenceData.TranscendenceInfo> TranscendenceInfos = new SortedDictionary<int, TrainingTranscendenceData.TranscendenceInfo>();

    public TranscendenceInfo? GetTranscendenceInfo(int index)
    {
        TrainingTranscendenceData.TranscendenceInfo value;
        if (TranscendenceInfos.TryGetValue(index, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Scans the values in ascending Index order and returns the first match's cost. For example,
    /// rows with Index 3 and 7 both at Rating 2 give Index 3's cost, and a Rating with no row gives
    /// -1.
    /// </summary>
    public int GetTranscendenceCost(int Rating)
    {
        foreach (TrainingTranscendenceData.TranscendenceInfo transcendenceInfo in TranscendenceInfos.Values)
        {
            if (transcendenceInfo.Rating == Rating)
            {
                return transcendenceInfo.TranscendenceCost;
            }
        }

        return -1;
    }

    public void TranscendenceDataTable(ArrayList pData)
    {
        // Starts at 1, so the first parsed entry never becomes a record. A malformed number makes
        // int.Parse throw, and a repeated Index makes Add throw.
        for (int i = 1; i < pData.Count; i++)
        {
            TrainingTranscendenceData.TranscendenceInfo info = default(TrainingTranscendenceData.TranscendenceInfo);
            Hashtable data = (Hashtable)pData[i];

            string Index = data["Index"].ToString();
            info.Index = int.Parse(Index);

            string Rating = data["Rating"].ToString();
            info.Rating = int.Parse(Rating);

            string TranscendenceCost = data["TranscendenceCost"].ToString();
            info.TranscendenceCost = int.Parse(TranscendenceCost);

            string IncreaseMAXLevel = data["IncreaseMAXLevel"].ToString();
            info.IncreaseMAXLevel = int.Parse(IncreaseMAXLevel);

            string LimitMAXLevel = data["LimitMAXLevel"].ToString();
            info.LimitMAXLevel = int.Parse(LimitMAXLevel);

            TranscendenceInfos.Add(info.Index, info);
        }

        Managers.I.ReadData.SetLoadedData(DataType.TrainingTranscendenceData, true);
    }
}
