/*
 * Shows a PvP ranking window with four tabs: overall and nation rankings, the friend list ordered
 * by duel score, and the player's own battle records, all below a header that describes the
 * player. The window is a lazily created singleton. SetActive(true) instantiates the prefab
 * through Inst, whose OnEnable registers the instance, and SetActive(false) deactivates and
 * destroys it, clearing the reference in OnDisable. Start sorts the friends, fills the header and
 * caches the tab buttons in InitString, then opens the tab remembered in the UI manager's
 * CurrentPvpRankTab. Every tab refills the same UIScrollView2 through a per-row fill callback, and
 * a row's info button recovers its index from the row object's name to request that account's
 * details.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPvpRanking : MonoBehaviour
{
    /// <summary>
    /// All, Nation and Record rows come from PvpRankInfo lists held by the user info, and Friend
    /// rows come from the game friend list; Record alone uses the taller record row prefab.
    /// </summary>
    public enum PvpRankTabType
    {
        All,
        Nation,
        Friend,
        Record
    }

    /// <summary>
    /// Found in InitString and read by ChangeTab, so InitString must run before the first
    /// ChangeTab, as it does in Start.
    /// </summary>
    UIButton allTab;
    UIButton nationTab;
    UIButton friendTab;
    UIButton battleTab;

    /// <summary>
    /// The one panel whose UIScrollView2 every tab clears and refills.
    /// </summary>
    UIPanel listPanel;

    #region SingleTon
    static UIPvpRanking s_inst = null;
    /// <summary>
    /// Instantiate activates the prefab, and its OnEnable sets s_inst, so this getter returns the
    /// new instance even though it never assigns s_inst itself. If the prefab were saved inactive,
    /// OnEnable would not run here and the getter would return null.
    /// </summary>
    static UIPvpRanking Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIPvpRanking", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIPvpRanking";
                CFunc.UIChildAttach(obj);
                // Local position and scale are reset after the attach call, so the window sits at
                // its parent's origin at unit scale.
                obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// With s_inst cleared, GetActive and GetInst report no window once it is disabled, and the
    /// next Inst access builds a fresh one. Assets that are no longer referenced are unloaded at
    /// the same time.
    /// </summary>
    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Unlike Inst, this returns false without creating the window when none exists.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// True creates the window if needed and leaves an existing one as it is. False tears the
    /// window down completely rather than hiding it, so reopening runs Start again and rebuilds
    /// from current data.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIPvpRanking inst = null;
        if (bActive == true)
        {
            inst = Inst;
        }
        else
        {
            inst = s_inst;

            if (inst)
            {

                // Deactivating first runs OnDisable immediately and clears s_inst within this
                // call, whereas Destroy only takes effect at the end of the frame.
                if (inst.gameObject.activeSelf) 
                    inst.gameObject.SetActive(false);


                Destroy(inst.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the current instance or null and never creates one.
    /// </summary>
    public static UIPvpRanking GetInst()
    {
        return s_inst;
    }
#endregion

    void Start()
    {
        // Sorts the friend list in place, descending by DuelScore, before any rows are built. The
        // friend tab's rank numbers and OnRankInfoBtn's index lookup both rely on this shared
        // order. Example: scores 1200, 1500, 900 become 1500, 1200, 900 and are shown as ranks 1,
        // 2, 3.
        SingletonMono<Managers>.I.UserInfo.GameFriends.Sort((f1, f2) =>
        {
            return f1.DuelScore > f2.DuelScore ? -1 : (f1.DuelScore < f2.DuelScore ? 1 : 0);
        });
        // Must come before ChangeTab, because it caches the tab buttons that ChangeTab enables and
        // disables.
        InitString();
        // The tab is stored on the UI manager, so it outlives this destroyed window and the last
        // chosen tab reopens. Back resets it to All.
        ChangeTab(CFunc.GetUICM().CurrentPvpRankTab);


    }

    /// <summary>
    /// Fills the header with the player's portrait, level, name, nation, score, rank and guild
    /// emblem, and caches the scroll panel and the four tab buttons with their localized labels.
    /// </summary>
    void InitString()
    {

        listPanel = transform.FindChild("ScrollView").GetComponent<UIPanel>();
        transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_707");
        Transform tInfo = transform.FindChild("MyInfo");
        MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;

        Texture masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterInfo.Texture);
        tInfo.FindChild("Texture").GetComponent<UITexture>().mainTexture = masterTexture;
        tInfo.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}",SingletonMono<Managers>.I.UserInfo.UserLevel, SingletonMono<Managers>.I.UserInfo.NickName);
        // The nation number is appended after a literal zero, so nation 3 selects
        // select_Country_icon03.
        tInfo.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", SingletonMono<Managers>.I.UserInfo.Nation);

        // Korean puts the score before its label and a prefix word before the rank number; other
        // languages use label:score and the bare rank. With both wins and losses at zero, the rank
        // shows -- instead of DuelRanking.
        if (LangData.lType == EUtil.Language.Korean)
        {
            if (SingletonMono<Managers>.I.UserInfo.DuelWin == 0
                && SingletonMono<Managers>.I.UserInfo.DuelLose == 0)
            {
                tInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} {1}", SingletonMono<Managers>.I.UserInfo.DuelScore, LangData.Get("Text_1090"));
                tInfo.FindChild("Rank").GetComponent<UILabel>().text = string.Format("{0} : --", LangData.Get("Text_382"));
            }
            else
            {
                tInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} {1}", SingletonMono<Managers>.I.UserInfo.DuelScore, LangData.Get("Text_1090"));
                tInfo.FindChild("Rank").GetComponent<UILabel>().text = string.Format("{0} : {1} {2}", LangData.Get("Text_382"), LangData.Get("Text_1089"), SingletonMono<Managers>.I.UserInfo.DuelRanking);
            }
        }
        else
        {
            if (SingletonMono<Managers>.I.UserInfo.DuelWin == 0
                && SingletonMono<Managers>.I.UserInfo.DuelLose == 0)
            {
                tInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0}:{1}", LangData.Get("Text_1090"), SingletonMono<Managers>.I.UserInfo.DuelScore);
                tInfo.FindChild("Rank").GetComponent<UILabel>().text = string.Format("{0} : --", LangData.Get("Text_382"));
            }
            else
            {
                tInfo.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0}:{1}", LangData.Get("Text_1090"), SingletonMono<Managers>.I.UserInfo.DuelScore);
                tInfo.FindChild("Rank").GetComponent<UILabel>().text = string.Format("{0} : {1}", LangData.Get("Text_382"), SingletonMono<Managers>.I.UserInfo.DuelRanking);
            }

        }


        Transform markInfo = tInfo.FindChild("Mark");

        // Players without a guild get the emblem hidden. Otherwise each emblem layer is loaded by
        // name from the guild bundle, so MarkA 5 loads MarkA5, and a layer whose load returns
        // nothing keeps the texture it already had.
        if (!SingletonMono<Managers>.I.UserInfo.IsGuild)
            markInfo.gameObject.SetActive(false);
        else
        {
            masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + SingletonMono<Managers>.I.Guild.MyGuild.MarkA);
            if(masterTexture)
                markInfo.FindChild("g1").GetComponent<UITexture>().mainTexture = masterTexture;

            masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + SingletonMono<Managers>.I.Guild.MyGuild.MarkB);
            if (masterTexture)
                markInfo.FindChild("g2").GetComponent<UITexture>().mainTexture = masterTexture;

            // The g0 layer shows the mark returned for the guild's BeforeSeasonLeague.
            markInfo.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(SingletonMono<Managers>.I.Guild.MyGuild.BeforeSeasonLeague);

        }



        Transform tr = transform.FindChild("TabButton");
        allTab = tr.FindChild("AllBtn").GetComponent<UIButton>();
        // The child really is named NationlBtn, and OnBtnClick compares against that same
        // spelling.
        nationTab = tr.FindChild("NationlBtn").GetComponent<UIButton>();
        friendTab = tr.FindChild("FriendBtn").GetComponent<UIButton>();
        battleTab = tr.FindChild("BattleBtn").GetComponent<UIButton>();

        allTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_624");
        nationTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_625");
        friendTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_626");
        battleTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_627");



    }
    void Update()
    {

    }

    /// <summary>
    /// 버튼 클릭 유무
    /// </summary>
    public void OnBtnClick()
    {
        // Shared click handler of the four tabs. It picks the tab by the clicked button's name,
        // and a name that matches none of them does nothing.
        if (UIButton.current.name.Equals("AllBtn"))
            ChangeTab(PvpRankTabType.All);
        else if (UIButton.current.name.Equals("NationlBtn"))
            ChangeTab(PvpRankTabType.Nation);
        else if (UIButton.current.name.Equals("FriendBtn"))
            ChangeTab(PvpRankTabType.Friend);
        else if (UIButton.current.name.Equals("BattleBtn"))
            ChangeTab(PvpRankTabType.Record);
    }

    /// <summary>
    /// Saves the tab so it survives reopening and disables only the selected tab's button, so it
    /// cannot be clicked again. Example: choosing Nation leaves All, Friend and Record clickable.
    /// </summary>
    private void ChangeTab(PvpRankTabType tab)
    {
        CFunc.GetUICM().CurrentPvpRankTab = tab;
        allTab.isEnabled = tab != PvpRankTabType.All;
        nationTab.isEnabled = tab != PvpRankTabType.Nation;
        friendTab.isEnabled = tab != PvpRankTabType.Friend;
        battleTab.isEnabled = tab != PvpRankTabType.Record;

        if (tab == PvpRankTabType.Friend)
            ChangeFriendScrollView();
        else
            ChangeScrollView();

    }

    /// <summary>
    /// Builds the friend list from GameFriends in the order Start sorted it, using the 490 by 70
    /// ranking row.
    /// </summary>
    private void ChangeFriendScrollView()
    {
        UIScrollView2 scroll = listPanel.GetComponent<UIScrollView2>();
        // Clearing first drops the previous tab's rows, which may come from a different prefab.
        scroll.RemoveAll();

        GameObject obj = null;

        scroll.cellWidth = 490f;
        scroll.cellHeight = 70f;
        obj = Resources.Load("UI/UIPvpRankingItem") as GameObject;

        int totalCount = SingletonMono<Managers>.I.UserInfo.GameFriends.Count;

        // The callback fills a row whenever the scroll view asks for the given index. That index
        // is both the position in GameFriends and, plus one, the displayed rank.
        scroll.Init(totalCount, delegate(UIListItem item, int index)
        {

            UserManager.FriendInfo info = SingletonMono<Managers>.I.UserInfo.GameFriends[index];
            GameObject targetObj = item.Target.transform.FindChild("main").gameObject;
            targetObj.SetActive(true);
            // 이미지 변경
            Transform tMaster = targetObj.transform.FindChild("Master");
            MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(info.MasterIndex).Value;

            Texture masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterInfo.Texture);
            tMaster.FindChild("Texture").GetComponent<UITexture>().mainTexture = masterTexture;
            tMaster.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", info.Nation);
            Transform markInfo = tMaster.FindChild("Mark");

            // Rows without a guild hide the emblem and guild rows show it, so a reused row does not
            // keep the active state it had before.
            if (!info.IsGuild)
                markInfo.gameObject.SetActive(false);
            else
            {
                markInfo.gameObject.SetActive(true);
                masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + info.MarkA);
                if(masterTexture)
                    markInfo.FindChild("g1").GetComponent<UITexture>().mainTexture = masterTexture;

                masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + info.MarkB);
                if(masterTexture)
                    markInfo.FindChild("g2").GetComponent<UITexture>().mainTexture = masterTexture;

                // 랭크 넣어주기
                markInfo.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(info.BeforeSeasonLeague);
            
            }
            // 텍스트 변경
            targetObj.transform.FindChild("Point").FindChild("Label").GetComponent<UILabel>().text = info.DuelScore.ToString();
            targetObj.transform.FindChild("Fame").FindChild("Label").GetComponent<UILabel>().text = info.ReputationPoint.ToString();
            targetObj.transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", info.Level, info.NickName);

            UIButton uibutton = targetObj.transform.FindChild("InfoBtn").GetComponent<UIButton>();

            // A new delegate set to the same target and method is removed before being added.
            // Filling a reused row again therefore leaves one handler instead of stacking calls to
            // OnRankInfoBtn.
            EventDelegate evdel = new EventDelegate();
            evdel.Set(this, "OnRankInfoBtn");
            uibutton.onClick.Remove(evdel);
            uibutton.onClick.Add(evdel);

            // Index 0 is shown as rank 1; Korean adds a localized word before the number.
            if (LangData.lType == EUtil.Language.Korean)
                targetObj.transform.FindChild("Num").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_1089"), (index + 1));
            else
                targetObj.transform.FindChild("Num").GetComponent<UILabel>().text = string.Format("{0}", (index + 1));


        }, obj);

        // The scroll position is reset after the rebuild, and the panel is refreshed so the new
        // rows are drawn.
        scroll.ResetPosition();
        listPanel.Refresh();

    }

    /// <summary>
    /// Builds the All, Nation or Record list from the tab saved on the UI manager. Record uses the
    /// 490 by 122 record row, and the other two use the 70-high ranking row. Any tab other than
    /// Record or All falls through to the nation list, so Friend must be routed elsewhere, as
    /// ChangeTab does.
    /// </summary>
    private void ChangeScrollView()
    {

        UIScrollView2 scroll = listPanel.GetComponent<UIScrollView2>();

        List<UserManager.PvpRankInfo> infos = null;

        scroll.RemoveAll();

        GameObject obj = null;

        if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.Record)
        {
            obj = Resources.Load("UI/UIPvpRecordItem") as GameObject;
            scroll.cellWidth = 490f;
            scroll.cellHeight = 122f;
            infos = SingletonMono<Managers>.I.UserInfo.PvpRecordInfos;
        }
        else
        {

            if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.All)
            {
                infos = SingletonMono<Managers>.I.UserInfo.PvpAllRankUserInfos;
            }
            else
            {
                infos = SingletonMono<Managers>.I.UserInfo.PvpNationRankUserInfos;
            }
            scroll.cellWidth = 490f;
            scroll.cellHeight = 70f;
            obj = Resources.Load("UI/UIPvpRankingItem") as GameObject;
        }





        // The callback captures this call's infos, so each index maps straight into the list
        // chosen for this tab.
        scroll.Init(infos.Count, delegate(UIListItem item, int index)
        {

            UserManager.PvpRankInfo info = infos[index];
            GameObject targetObj = item.Target.transform.FindChild("main").gameObject;
            targetObj.SetActive(true);
            // 이미지 변경
            Transform tMaster = targetObj.transform.FindChild("Master");
            MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(info.MasterIndex).Value;

            Texture masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterInfo.Texture);
            tMaster.FindChild("Texture").GetComponent<UITexture>().mainTexture = masterTexture;
            tMaster.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", info.Nation);
            Transform markInfo = tMaster.FindChild("Mark");

            if (!info.IsGuild)
                markInfo.gameObject.SetActive(false);
            else
            {
                markInfo.gameObject.SetActive(true);
                masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + info.MarkA);
                if (masterTexture)
                    markInfo.FindChild("g1").GetComponent<UITexture>().mainTexture = masterTexture;

                masterTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + info.MarkB);
                if (masterTexture)
                    markInfo.FindChild("g2").GetComponent<UITexture>().mainTexture = masterTexture;

                // 랭크 넣어주기
                markInfo.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(info.BeforeSeasonLeague);

            }

            // 텍스트 변경
            targetObj.transform.FindChild("Point").FindChild("Label").GetComponent<UILabel>().text = info.DuelScore.ToString();
            targetObj.transform.FindChild("Fame").FindChild("Label").GetComponent<UILabel>().text = info.ReputationPoint.ToString();
            targetObj.transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", info.Level, info.NickName);

            UIButton uibutton = targetObj.transform.FindChild("InfoBtn").GetComponent<UIButton>();

            EventDelegate evdel = new EventDelegate();
            evdel.Set(this, "OnRankInfoBtn");
            uibutton.onClick.Remove(evdel);
            uibutton.onClick.Add(evdel);

            // The tab is read again inside the callback. It matches the captured list because
            // every tab change clears and rebuilds the view.
            if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.Record)
            {
                bool isAi = info.IsAIBattle;
                bool isWin = info.IsWin;

                UISprite spModeNumber = targetObj.transform.FindChild("Mode").GetComponent<UISprite>();

                spModeNumber.spriteName = isAi ? "icon_mode00" : "icon_mode01";

                // MakePixelPerfect resizes the sprite to its source size, and the 1.5 scale is
                // applied after it, so either mode icon ends up at the same enlarged proportion of
                // its own size.
                spModeNumber.MakePixelPerfect();
                spModeNumber.transform.localScale = new Vector3(1.5f, 1.5f, 1f);


                UISprite spWinlose = targetObj.transform.FindChild("Bar").GetComponent<UISprite>();

                spWinlose.spriteName = isWin ? "Record_list_win" : "Record_list_lose";                 //이긴게임 (W,L)

                string strTime = string.Empty;

                // Time must be a numeric string, or int.Parse throws. The ten-thousands part picks
                // the unit text, and the remainder is the amount shown.
                int totalTime = int.Parse(info.Time);

                // Example: 10025 gives 1 with remainder 25, shown as 25 followed by Text_224;
                // 20005 gives 2, and 20005 % 20000 = 5 with Text_225. Values below 10000 or from
                // 40000 up leave strTime empty, so the parentheses show nothing.
                switch (totalTime / 10000)
                {
                    case 0: break;
                    case 1:
                        int remTime = totalTime % 10000;
                        strTime = string.Format("{0}{1}", remTime, LangData.Get("Text_224"));
                        break;

                    case 2:
                        int remTime2 = totalTime % 20000;
                        strTime = string.Format("{0}{1}", remTime2, LangData.Get("Text_225"));
                        break;

                    case 3:
                        int remTime3 = totalTime % 30000;
                        strTime = string.Format("{0}{1}", remTime3, LangData.Get("Text_226"));
                        break;
                }

                // The format puts the win or loss word ({1}) first and the time in grey
                // parentheses after it. Win and loss each start with their own NGUI color code.
                string strResult = isWin ? string.Format("[0096FF]{1} [B2B2B2]({0})", strTime, LangData.Get("Text_309")) : string.Format("[FF9600]{1} [B2B2B2]({0})", strTime, LangData.Get("Text_310"));


                targetObj.transform.FindChild("Time").GetComponent<UILabel>().text = strResult;   //경기 결과
            }
            else
            {
                // Same rank numbering as the friend list: the index plus one, with a Korean prefix
                // word.
                if (LangData.lType == EUtil.Language.Korean)
                    targetObj.transform.FindChild("Num").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_1089"), (index + 1));
                else
                    targetObj.transform.FindChild("Num").GetComponent<UILabel>().text = string.Format("{0}", (index + 1));
            }

        }, obj);

        scroll.ResetPosition();
        listPanel.Refresh();
    }

    /// <summary>
    /// Handles the info button of any row. The button's grandparent is the row object, which is
    /// named UIScrollView2ItemIndex followed by its index, so stripping the prefix gives the
    /// position in the current tab's list. Example: index 7 reads the AccountID of entry 7.
    /// </summary>
    public void OnRankInfoBtn()
    {

        GameObject obj = UIButton.current.transform.parent.parent.gameObject;

        //UIScrollView2ItemIndex:44 => 숫자만 
        string strIndex = obj.name.Replace("UIScrollView2ItemIndex:", string.Empty);
        // int.Parse throws if the row name holds anything beyond the prefix and a number.
        int index = int.Parse(strIndex);

        // AccID stays -1 when the index is past the end of the list, and only positive IDs send a
        // request, so a stale row or a zero ID sends nothing.
        int AccID = -1;
        if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.Friend)
        {
            if (SingletonMono<Managers>.I.UserInfo.GameFriends.Count > index)
                AccID = SingletonMono<Managers>.I.UserInfo.GameFriends[index].AccountID;
        }
        else
        {
            // Picks the list the same way ChangeScrollView does, so the parsed index lines up with
            // the rows on screen.
            List<UserManager.PvpRankInfo> infos = null;

            if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.Record)
            {
                infos = SingletonMono<Managers>.I.UserInfo.PvpRecordInfos;
            }
            else
            {
                if (CFunc.GetUICM().CurrentPvpRankTab == PvpRankTabType.All)
                {
                    infos = SingletonMono<Managers>.I.UserInfo.PvpAllRankUserInfos;
                }
                else
                {
                    infos = SingletonMono<Managers>.I.UserInfo.PvpNationRankUserInfos;
                }
            }
            if (infos.Count > index)
                AccID = infos[index].AccountID;
        }
        if (AccID > 0)
        {
            // Requests that account's user info through the web manager.
            SingletonMono<Managers>.I.Web.SendOtherDeckInfo(AccID, EUtil.ReqUserInfoType.UserInfo, 0);
        }

    }

    /// <summary>
    /// Resets the saved tab so the next opening starts on All; it does not close the window itself.
    /// </summary>
    public void Back()
    {
        // 0. 상태초기화
        CFunc.GetUICM().CurrentPvpRankTab = PvpRankTabType.All;
    }
}
