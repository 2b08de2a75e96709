/*
 * Builds the list of popup banners to show and remembers, for each banner, the day the player
 * chose not to see it again. EventBannerDataTable takes enabled rows from the parsed table and
 * skips any banner whose saved day is still today, while SetDontShowList records that day. Both
 * share one JSON object in PlayerPrefs under SAVE_KEY, which maps a banner index as a string to a
 * year/month/day object. All members are static, so no instance is created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class EventBannerData
{
    private const string SAVE_KEY = "BannerTimes";

    /// <summary>
    /// Rows are appended here on each table load; only Delete empties it.
    /// </summary>
    public static List<BannerInfo> BannerInfos = new List<BannerInfo>();

    /// <summary>
    /// Empties the list, so a later load starts from no banners.
    /// </summary>
    public static void Delete()
    {
        BannerInfos.Clear();
        System.GC.Collect();
    }

    public enum LinkType
    {
        Web,
        /// <summary>
        /// Link shares Web's value 0, so InApp is 1, NotLink 2 and BuyNow 3 when cast from the
        /// table's integers.
        /// </summary>
        Link = Web,
        InApp,
        NotLink,
        BuyNow
    }
    public enum LinkyInAppType
    {
        PackageShop = 1,
        RandomBoxShop = 2, 
        ChargeShop = 3, 
        JalsanixShop = 4,
        FunctionShop = 5,
        DuelCoinShop = 6,
        RaidCoinShop = 7,
        StickerGachya = 8,
        BuyNow = 9

    }

    public struct BannerInfo
    { 
        public int index;
        public LinkType linkType;
        public LinkyInAppType linkInAppType;
        public string fileName;
        public string url;
        public bool isEnable;
        public int productIndex;
    }

    public static void SetDontShowList(int index)
    {
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        var jsonObj = new SocketJSONObject(json);
        // Removing the old entry first means the key holds only the new date object after
        // AddField.
        if (jsonObj.HasField(index.ToString()))
            jsonObj.RemoveField(index.ToString());


        SocketJSONObject dateObj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        dateObj.AddField("year", System.DateTime.Now.Year);
        dateObj.AddField("month", System.DateTime.Now.Month);
        dateObj.AddField("day", System.DateTime.Now.Day);

        jsonObj.AddField(index.ToString(), dateObj);

        PlayerPrefs.SetString(SAVE_KEY, jsonObj.ToString());
        // Save writes the preference to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    //! 팝업공지 데이터 테이블
    public static void EventBannerDataTable(ArrayList pData)
    {
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        var jsonObj = new SocketJSONObject(json);

        for (int i = 1; i < pData.Count; ++i)
        {
            Hashtable hash = (Hashtable)pData[i];

            var isEnable = int.Parse(hash["Enable"].ToString()) == 1;

            var index = int.Parse(hash["Index"].ToString());

            if (isEnable)
            {
                bool isTodayShow = true;
                if(jsonObj.HasField(index.ToString()))
                {
                    var dateObj = jsonObj.GetField(index.ToString());
                   
                    if (dateObj != null)
                    {
                        var year = int.Parse(dateObj.GetField("year").ToString());
                        var month = int.Parse(dateObj.GetField("month").ToString());
                        var day = int.Parse(dateObj.GetField("day").ToString());
                        System.DateTime other = new System.DateTime(year, month, day);
                        var timeSpan = System.DateTime.Now.Subtract(other);
                        // Days counts whole 24-hour spans since midnight of the saved day: if the
                        // day saved is the 10th, at 23:00 that day the span is 23 hours, Days is 0
                        // and the banner stays hidden; at 00:30 on the 11th the span is 24.5
                        // hours, Days is 1 and it shows again.
                        if(timeSpan.Days > 0)
                        {
                            isTodayShow = true;
                        }
                        else
                        {
                            isTodayShow = false;
                        }
                    }    
                }
                if(isTodayShow)
                {
                    BannerInfo info = new BannerInfo();
                    info.index = index;
                    var linkTypeString = hash["LinkType"].ToString();
                    // Casts any integer, named in the enum or not, without checking.
                    info.linkType = (LinkType)int.Parse(linkTypeString);

                    linkTypeString = hash["Link_store_type"].ToString();
                    info.linkInAppType = (LinkyInAppType)int.Parse(linkTypeString);
                    info.fileName = hash["File_name"].ToString();
                    info.url = hash["url"].ToString();
                    info.isEnable = isEnable;

                    info.productIndex = int.Parse(hash["ProductIndex01"].ToString());
                    BannerInfos.Add(info);
                }
                    
            }
            else
            {
                // A banner disabled in the table loses its saved day, so if it is enabled again it
                // shows on the next load.
                if (jsonObj.HasField(index.ToString()))
                {
                    jsonObj.RemoveField(index.ToString());
                }
            }

        }
        // Stores the pruned JSON; unlike SetDontShowList, this does not call PlayerPrefs.Save.
        PlayerPrefs.SetString(SAVE_KEY, jsonObj.ToString());
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.EventBanner, true);
    }
}
