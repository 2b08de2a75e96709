/*
 * Fetches game data tables and banner images, either from the web data path or from cached copies
 * in the persistent data folder, and hands each result to the class that owns it. WebXmlLoad and
 * WebCsvLoad build a URL from the FileData mode and start a coroutine. DownloadXml reports
 * progress, decodes most table types, passes the text to ArraySet and, in web mode, caches the raw
 * bytes as "name-patchversion". ArraySet either parses a table at once or stores its text for that
 * class's lazy singleton, then flags the type loaded in ReadData. Initialize must run before
 * GetFiles or any local load, because it sets the local folder and the file list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DataTableLoader : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// 변경되는 사항(파일 다운로드 체크용
    /// </summary>
    public System.IO.FileInfo[] files;		// 로컬에 저장된 파일 정보들

    private System.IO.DirectoryInfo dInfo = null;

    /// <summary>
    /// These values are read once, when the component is created, and the loads use these copies.
    /// The properties below query NetUtil again on each call, so a later change in NetUtil shows up
    /// only through the properties.
    /// </summary>
    string assetBundlePath = NetUtil.GetBundle();
    string webPath = NetUtil.GetData();

    public string AssetBundlePath
    {
        get
        {
            return NetUtil.GetBundle();
        }
    }
    public string WebPath
    {
        get
        {
            return NetUtil.GetData();
        }
    }

    public void Initialize()
    {
        // The trailing slash lets the local load branches append a file name directly.
        NetUtil.s_localurl = UnityEngine.Application.persistentDataPath + "/";
        dInfo = new System.IO.DirectoryInfo(NetUtil.s_localurl);
        files = dInfo.GetFiles("*.*");
    }

    public void Delete()
    {
        if (dInfo != null)
        {
            dInfo = null;
        }

        files = null;
    }

    /// <summary>
    /// Returns the first cached name that contains sz anywhere, or an empty string when none does;
    /// for example, sz "Map" also matches "MapData-3.xml". Initialize must run first, since foreach
    /// over a null files array throws.
    /// </summary>
    public string GetFiles(string sz)
    {
        foreach (FileInfo info in files)
        {
            if (info.Name.Contains(sz))
            {
                return info.Name;
            }
        }

        return string.Empty;
    }

    public void WebLoad(EUtil.DataType eType, string strName, EUtil.FileData forceLoad, int iVersion = 0)
    {
        WebXmlLoad(eType, strName, forceLoad, iVersion);
    }

    public void WebXmlLoad(EUtil.DataType eType, string strInfoName, EUtil.FileData forceLoad, int iVersion)
    {
        string url = string.Empty;

        // force and web build the same URL, but only web mode makes DownloadXml save a local copy,
        // so force reads fresh data without touching the cache.
        switch (forceLoad)
        {
            case EUtil.FileData.force:
                {
                    url = webPath + strInfoName + ".xml";
                    StartCoroutine(this.DownloadXml(url, strInfoName, eType, forceLoad));
                }
                break;
            case EUtil.FileData.local:
                {
                    // This is the same "name-version" form that DownloadXml uses when it caches a
                    // web download, so passing the cached patch version reads that copy back.
                    url = NetUtil.s_localurl + strInfoName + "-" + iVersion + ".xml";
                    url = "file:///" + url;
                    StartCoroutine(this.DownloadXml(url, strInfoName, eType, forceLoad));
                }
                break;
            case EUtil.FileData.web:
                {
                    url = webPath + strInfoName + ".xml";
                    StartCoroutine(this.DownloadXml(url, strInfoName, eType, forceLoad));
                }
                break;
            case EUtil.FileData.webImg:
                {
                    // On the web, banner images live in a Banner subfolder, but they are cached
                    // directly in the local folder with no version suffix, and the localImg branch
                    // reads them from there.
                    url = webPath + "Banner/" + strInfoName + ".png";
                    StartCoroutine(this.DownloadImg(url, strInfoName, forceLoad));
                }
                break;
            case EUtil.FileData.localImg:
                {
                    url = NetUtil.s_localurl + strInfoName + ".png";
                    url = "file:///" + url;
                    StartCoroutine(this.DownloadImg(url, strInfoName, forceLoad));
                }
                break;
        }
    }

    IEnumerator DownloadXml(string path, string szName, EUtil.DataType eType, EUtil.FileData forceLoad)
    {
        UnityEngine.WWW www = new UnityEngine.WWW(path);

        // Updates the title loading text each frame with the truncated percentage; for example,
        // progress 0.456 shows as 45%.
        while (!www.isDone)
        {
            // 패치 리소스 로딩 진행 시, 프로그레스 갱신

            UITitleLoading.SetProgressResult(string.Format("{0}: {1}%",
                CFunc.GetPatchMessage(eType), ((int)(www.progress * 100f))));
            yield return null;
        }

        // On a failed request the coroutine ends here, so ArraySet is never called and the type is
        // not flagged as loaded.
        if (www.error != null)
        {
            yield break;
        }
        else if (www.isDone)
        {
            UITitleLoading.SetProgressResult(CFunc.GetPatchMessage(eType) + ": 100%");

            // The short pause lets the 100% text show before parsing begins.
            yield return new UnityEngine.WaitForSeconds(0.1f);
        }

        string szData = www.text;

        // These three types are used as plain text; every other table goes through
        // DataEncryptor.dData before parsing.
        if (eType != EUtil.DataType.Map && eType != EUtil.DataType.Patch && eType != EUtil.DataType.PatchAB)
        {
            szData = DataEncryptor.dData(www.text);
        }

        ArraySet(eType, szData);

        // The file receives the raw downloaded bytes, not the decoded text, so a later local load
        // decodes them again. Bodies of one byte or less are not cached.
        if (forceLoad == EUtil.FileData.web && www.bytes.Length > 1)
        {
            int patchInfo = PatchData.GetPatchInfo(szName);

            string strFileName = string.Empty;
            // A patch version of -1 or lower is appended with its own minus sign, so -1 gives
            // "name-1.xml".
            if (patchInfo > -1)
            {
                strFileName = UnityEngine.Application.persistentDataPath + "/" + szName + "-" + patchInfo + ".xml";
            }
            else
            {
                strFileName = UnityEngine.Application.persistentDataPath + "/" + szName + patchInfo + ".xml";
            }

            System.IO.FileStream file = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
            file.Write(www.bytes, 0, www.bytes.Length);

            while (file == null)
            {
                yield return null;
            }

            file.Close();
        }

        // This runs after ArraySet has filled EventBannerData, so it walks the banner list that
        // was just loaded. Each image name adds a language suffix taken from the game options.
        if (eType == EUtil.DataType.EventBanner)
        {
            for (int n = 0; n < EventBannerData.BannerInfos.Count; ++n)
            {
                string szBannerFileName = EventBannerData.BannerInfos[n].fileName + "_" + CFunc.GetLanguageSubText(CFunc.GetOption().gameOption.Language);
                string strFileName = UnityEngine.Application.persistentDataPath + "/" + szBannerFileName + ".png";

                // A web load of the banner table deletes each cached image and downloads it again.
                // Any other mode reuses a cached image and fetches only the missing ones.
                if (forceLoad == EUtil.FileData.web)
                {
                    if (File.Exists(strFileName) == true)
                    {
                        File.Delete(strFileName);
                    }
                    Managers.I.Loader.WebLoad(EUtil.DataType.EventBanner, szBannerFileName, EUtil.FileData.webImg);
                }
                else
                {
                    if (File.Exists(strFileName) == true)
                    {
                        Managers.I.Loader.WebLoad(EUtil.DataType.EventBanner, szBannerFileName, EUtil.FileData.localImg);
                    }
                    else
                    {
                        Managers.I.Loader.WebLoad(EUtil.DataType.EventBanner, szBannerFileName, EUtil.FileData.webImg);
                    }


                }
            }
        }

        www.Dispose();
        www = null;
    }

    IEnumerator DownloadImg(string path, string szName, EUtil.FileData forceLoad)
    {
        UnityEngine.WWW www = new UnityEngine.WWW(path);
        // Waits for the whole request. Errors, empty bodies and completion are only logged and do
        // not stop the method.
        yield return www;

        if (www.error != null)
        {
            s.err(s.LogType.File, new object[] { "Image Down Error-> " + path + ".." + www.error });
        }

        if (www.isDone)
        {
            s.dbg(s.LogType.File, new object[] { "Image Down isDone =>" + path });
        }

        if (www.bytes.Length == 0)
        {
            s.err(s.LogType.File, new object[] { "Image Down www.bytes.Length-> " + path });
        }


        // Only webImg downloads of more than one byte are written to disk; a localImg load reads
        // the cached file but stores nothing here.
        if (forceLoad == EUtil.FileData.webImg)
        {
            if (www.bytes.Length > 1)
            {
                string strFileName = UnityEngine.Application.persistentDataPath + "/" + szName + ".png";

                FileStream file = new FileStream(strFileName, FileMode.Create);
                file.Write(www.bytes, 0, www.bytes.Length);
                file.Close();
            }
        }

        www.Dispose();
        www = null;
    }




    public void ArraySet(EUtil.DataType eType, string szData)
    {
        switch (eType)
        {
            // Returns before the loaded flag below, so this method never flags ServerStatus.
            case EUtil.DataType.ServerStatus:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    ServerStatus.ReadDataTable(tData);
                    return;
                }
            case EUtil.DataType.PatchAC:
                {
                    // The downloaded text is ignored for this type; only ReadyPatchAC is called.
                    PatchACData.ReadyPatchAC();
                    break;
                }
            case EUtil.DataType.PatchAB:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    PatchAssetBundle.ReadDataTable(tData);
                }
                break;
            case EUtil.DataType.Patch:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    PatchData.ReadDataTable(tData);
                }
                break;
            case EUtil.DataType.ProductData:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    ProductData.ProductDataTable(tData);
                }
                break;
            case EUtil.DataType.ProductPrice:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    ProductData.ProductPriceTable(tData);
                }
                break;
            case EUtil.DataType.EtcData:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    EtcData.EtcDataTable(tData);
                }
                break;
            case EUtil.DataType.EventBanner:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    EventBannerData.EventBannerDataTable(tData);
                }
                break;
            case EUtil.DataType.AchievementData:
                {
                    AchievementData.szData = szData;
                }
                break;
            case EUtil.DataType.Map:
                {
                    MapData.szData = szData;
                    MapData _map = MapData.I;
                }
                break;
            case EUtil.DataType.Skill:
                {
                    SkillData.szData = szData;
                }
                break;
            case EUtil.DataType.MobData:
                {
                    MobData.szMobData = szData;
                }
                break;
            case EUtil.DataType.MobPropertyPlus:
                {
                    MobData.szMobPropertyData = szData;
                }
                break;
            case EUtil.DataType.EffectData:
                {
                    EffectData.szData = szData;
                }
                break;
            // All three buff types hand their parsed rows to the one shared BuffData instance.
            case EUtil.DataType.BuffData1:
            case EUtil.DataType.BuffData2:
            case EUtil.DataType.BuffData3:
                {
                    var tData = XMLMiniParser.ParseString(szData, eType);
                    BuffData.I.BuffDataTable(tData);
                }
                break;
            case EUtil.DataType.QuestData:
                {
                    QuestData.szData = szData;
                }
                break;
            case EUtil.DataType.NpcData:
                {
                    NpcData.szData = szData;
                }
                break;
            case EUtil.DataType.CaptureData:
                {
                    CaptureData.szData = szData;
                }
                break;
            case EUtil.DataType.TournamentData:
                {
                    TournamentData.szData = szData;
                }
                break;
            case EUtil.DataType.TrainingEvolutionData:
                {
                    TrainingEvolutionData.szEvolutioData = szData;
                }
                break;
            case EUtil.DataType.TrainingEvolutionConfigData:
                {
                    TrainingEvolutionData.szEvolutionConfigData = szData;
                }
                break;
            case EUtil.DataType.TrainingLevelUpData:
                {
                    TrainingLevelupData.szLevelUpData = szData;
                }
                break;
            case EUtil.DataType.TrainingLevelUpExpData:
                {
                    TrainingLevelupData.szLevelUpExpData = szData;
                }
                break;
            case EUtil.DataType.TrainingProductionData:
                {
                    TrainingProductionData.szData = szData;
                }
                break;
            case EUtil.DataType.BattlePosAdvantageData:
                {
                    BattlePosAdvantageData.szData = szData;
                }
                break;
            case EUtil.DataType.TrainingComposeConfigData:
                {
                    TrainingComposeConfigData.szData = szData;
                }
                break;
            case EUtil.DataType.TrainingTranscendenceData:
                {
                    TrainingTranscendenceData.szData = szData;
                }
                break;
            case EUtil.DataType.User_LevelUpEXPData:
                {
                    UserLevelupData.szData = szData;
                }
                break;
            case EUtil.DataType.MasterData:
                {
                    MasterData.szData = szData;
                }
                break;
            case EUtil.DataType.ItemAbilityData:
                {
                    ItemAbilityData.szData = szData;
                }
                break;
            case EUtil.DataType.ChapterData:
                {
                    DungeonData.szChapterData = szData;
                }
                break;
            case EUtil.DataType.DungeonData:
                {
                    DungeonData.szDungeonData = szData;
                }
                break;
            case EUtil.DataType.PartyData:
                {
                    PartyData.szData = szData;
                }
                break;
            case EUtil.DataType.TutorialData:
                {
                    TutorialData.szData = szData;
                }
                break;
            case EUtil.DataType.DailyDungeonData:
                {
                    DailyDungeonData.szData = szData;
                }
                break;
            case EUtil.DataType.PieceDungeonData:
                {
                    PieceDungeonData.szData = szData;
                }
                break;
            case EUtil.DataType.RewardData:
                {
                    RewardData.szData = szData;
                    RewardData _reward = RewardData.I;
                }
                break;
            case EUtil.DataType.BattleDungeonHelpItem:
                {
                    DungeonHelpItemData.szData = szData;
                }
                break;
            case EUtil.DataType.DuealWeeklyRewardData:
                {
                    DuelWeeklyRewardData.szData = szData;
                }
                break;
            case EUtil.DataType.DungeonInstalmentData:
                {
                    DungeonInstalmentData.szData = szData;
                }
                break;
            case EUtil.DataType.QuestMasterReward:
                {
                    QuestRewardMaster.szData = szData;
                }
                break;
            case EUtil.DataType.DailyEventRewardData:
                {
                    DailyEventRewardData.szData = szData;
                }
                break;
            case EUtil.DataType.EventNoticeData:
                {
                    EventNoticeData.szData = szData;
                }
                break;
        }

        // Flags the type loaded in every case except ServerStatus, including types whose text has
        // only been stored and not yet parsed.
        Managers.I.ReadData.SetLoadedData(eType, true);
    }

    #region CSV

    /// <summary>
    /// Uses the same URL rules as WebXmlLoad but with .csv files; the image modes start nothing
    /// here.
    /// </summary>
    public void WebCsvLoad(EUtil.CSVType cType, string strInfoName, EUtil.FileData forceLoad, string patchCheckName, int iVersion = 0)
    {
        string url = string.Empty;

        switch (forceLoad)
        {
            case EUtil.FileData.force:
                {
                    url = webPath + strInfoName + ".csv";
                    StartCoroutine(this.DownloadCSV(cType, url, strInfoName, forceLoad, patchCheckName));
                }
                break;
            case EUtil.FileData.local:
                {
                    url = NetUtil.s_localurl + strInfoName + "-" + iVersion + ".csv";
                    url = "file:///" + url;
                    StartCoroutine(this.DownloadCSV(cType, url, strInfoName, forceLoad, patchCheckName));
                }
                break;
            case EUtil.FileData.web:
                {
                    url = webPath + strInfoName + ".csv";
                    StartCoroutine(this.DownloadCSV(cType, url, strInfoName, forceLoad, patchCheckName));
                }
                break;
        }
    }

    IEnumerator DownloadCSV(EUtil.CSVType cType, string path, string szName, EUtil.FileData forceLoad, string patchCheckName)
    {
        UnityEngine.WWW www = new UnityEngine.WWW(path);
        yield return www;

        if (www.error != null)
        {
            s.err(s.LogType.File, new object[] { "Lang list Down Error-> " + path + ".." + www.error });
        }

        if (www.bytes.Length == 0)
        {
            s.err(s.LogType.File, new object[] { "Lang list Down www.bytes.Length-> " + path });
        }

        // CSVParser receives the bytes even after an error or an empty body has been logged.
        CSVParser.LoadFile(cType, www.bytes);


        if (forceLoad == EUtil.FileData.web && www.bytes.Length > 1)
        {
            // The version comes from patchCheckName while the file name uses szName, so a CSV is
            // cached under the patch version of the entry named by patchCheckName.
            int patchInfo = PatchData.GetPatchInfo(patchCheckName);

            string strFileName = string.Empty;
            if (patchInfo > -1)
            {
                strFileName = UnityEngine.Application.persistentDataPath + "/" + szName + "-" + patchInfo + ".csv";
            }
            else
            {
                strFileName = UnityEngine.Application.persistentDataPath + "/" + szName + patchInfo + ".csv";
            }

            System.IO.FileStream file = new System.IO.FileStream(strFileName, System.IO.FileMode.Create);
            file.Write(www.bytes, 0, www.bytes.Length);
            file.Close();
        }

        www.Dispose();
        www = null;

        // These flags are set once the bytes have gone to CSVParser, whether or not an error was
        // logged above.
        switch (cType)
        {
            case EUtil.CSVType.Text_0:
                {
                    Managers.I.ReadData.Text_0 = true;
                }
                break;
            case EUtil.CSVType.Text_1:
                {
                    Managers.I.ReadData.Text_1 = true;
                }
                break;
            case EUtil.CSVType.Text_Error:
                {
                    Managers.I.ReadData.Text_Error = true;
                }
                break;
            case EUtil.CSVType.Text_UI:
                {
                    Managers.I.ReadData.Text_UI = true;
                }
                break;
            case EUtil.CSVType.Text_Buff:
                {
                    Managers.I.ReadData.Text_Buff = true;
                }
                break;
            case EUtil.CSVType.Text_Words:
                {
                    Managers.I.ReadData.Text_Words = true;
                }
                break;
        }
    }
    #endregion

    #region AB New

    public void WebLoadAssetBundle(EUtil.EResource erType, string strName, EUtil.FileData forceLoad, int iVersion = 0)
    {
        WebXmlLoad(erType, strName, forceLoad, iVersion);
    }
    public void WebXmlLoad(EUtil.EResource eType, string strInfoName, EUtil.FileData forceLoad, int iVersion)
    {
    }
    #endregion
}
