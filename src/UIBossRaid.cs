/*
 * Drives the boss-raid screen as a lazily created singleton panel. It shows the player's own raid
 * in a fixed item and other players' raids as rows in a scrolling grid. Start loads two effect
 * textures and fills static labels. InitData then styles the own-raid item from the global
 * CFunc.eBossRaidState and the player's raid info, and InitList builds the grid through a
 * coroutine. Update counts down every raid in the shared UserInfo.BossRaidInfos list about once
 * per second and removes rows whose time runs out. Click handlers choose their action by button
 * name or by the row name, which holds the raid owner's account ID.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIBossRaid : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable and cleared in OnDisable, so it is non-null only while an instance is
    /// enabled.
    /// </summary>
    static UIBossRaid s_inst;

    /// <summary>
    /// Returns the enabled instance or null; unlike Inst, it never creates the panel.
    /// </summary>
    static public UIBossRaid GetInst()
    {
        return s_inst;
    }

    /// <summary>
    /// Showing goes through Inst, which instantiates the prefab when no instance is enabled. Hiding
    /// deactivates and then destroys the GameObject, so the next show builds a fresh panel and runs
    /// Start again.
    /// </summary>
    static public void SetActive(bool bActive)
    {
        UIBossRaid menu = null;

        if (bActive)
        {
            menu = UIBossRaid.Inst;
        }
        else
        {
            menu = s_inst;

            if (menu)
            {
                // Deactivating first runs OnDisable at once, so s_inst is already null before the
                // deferred Destroy takes effect at the end of the frame.
                if (menu.gameObject.activeSelf)
                {
                    menu.gameObject.SetActive(false);
                }

                Destroy(menu.gameObject);
            }
        }
    }

    /// <summary>
    /// s_inst is set only while an instance is enabled, so this is false when no panel exists or
    /// after one was hidden.
    /// </summary>
    static public bool GetActive()
    {
        if (s_inst == null)
        {
            return false;
        }

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Destroy is deferred, so the removed rows stay under the grid until the frame ends.
    /// </summary>
    void AllDelete()
    {
        if (_listGrid)
        {
            foreach (Transform folder in _listGrid.transform)
            {
                Destroy(folder.gameObject);
            }
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// Clearing the static here lets the next Inst access build a new panel instead of returning
    /// this one.
    /// </summary>
    void OnDisable()
    {
        s_inst = null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Creates the panel from Resources/UI/UIBossRaid when none is enabled. s_inst is not assigned
    /// here but by OnEnable, which Unity runs during Instantiate for an active object. The returned
    /// value therefore depends on the prefab being saved active.
    /// </summary>
    static private UIBossRaid Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject panel = Instantiate(Resources.Load("UI/UIBossRaid", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                panel.name = "UIBossRaid";
                // After attaching, position and scale are reset so the panel sits at its parent's
                // origin at unit scale.
                CFunc.UIChildAttach(panel);
                panel.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                panel.gameObject.transform.localScale = Vector3.one;
            }

            return s_inst;
        }
    }

    void Start()
    {
        // Starts false so InitData shows a tutorial popup only on its first call; later calls
        // through Reset skip it.
        firstCheck = false;

        // Either texture may come back null; every later use checks it before assigning it to the
        // effect texture.
        tex0 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.effectimage, "laid_lines");
        tex1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.effectimage, "laid_lines2");

        // InitString runs first because InitData overwrites some of the texts it sets. InitList
        // comes last because it needs the grid and scroll view taken from pPanel.
        InitString();
        InitData();
        InitList();
    }

    void InitString()
    {
        Top1.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_54");
        Top1.FindChild("topname2").GetComponent<UILabel>().text = LangData.Get("Text_55");

        Top1.FindChild("infolabel0").GetComponent<UILabel>().text = LangData.Get("Text_727");

        Top1.FindChild("infolabel1").GetComponent<UILabel>().text = LangData.Get("Text_56");
        Top1.FindChild("infolabel2").GetComponent<UILabel>().text = LangData.Get("Text_29");
        Top1.FindChild("notboss1").GetComponent<UILabel>().text = LangData.Get("Text_779");

        // Default notice text on the own-raid item. InitData replaces it in the FriendBattle,
        // MyBattle and Reward states, and hides the item in None.
        UIBossRaidListItem.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_780");

        UIBossRaidListItem.FindChild("fBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_69");
    }

    //리셋
    public void Reset()
    {
        // Reruns only InitData. firstCheck is already true, so no tutorial popup appears, and the
        // grid rows are not rebuilt.
        InitData();
    }

    /// <summary>
    /// On its first call this shows at most one tutorial popup, chosen by state: MyBattle checks
    /// tutorial 9, FriendBattle checks 8 and None checks 7, each only if not yet cleared. Reward
    /// shows none. It then fills the own-raid item for the current state.
    /// </summary>
    void InitData()
    {
        if (firstCheck == false)
        {
            if (CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle)
            {
                if (SingletonMono<Managers>.I.Tutorial.GetTutorialClear(9) == false)
                {
                    UITutorialPopup.SetActive(true, EUtil.TutorialIndex.BossRaidThree, LangData.Get("Text_894"));
                }
            }
            else if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
            {
                if (SingletonMono<Managers>.I.Tutorial.GetTutorialClear(8) == false)
                {
                    UITutorialPopup.SetActive(true, EUtil.TutorialIndex.BossRaidTwo, LangData.Get("Text_894"));
                }
            }
            else if (CFunc.eBossRaidState == EUtil.BossRaidState.None)
            {
                if (SingletonMono<Managers>.I.Tutorial.GetTutorialClear(7) == false)
                {
                    UITutorialPopup.SetActive(true, EUtil.TutorialIndex.BossRaidOne, LangData.Get("Text_894"));
                }
            }

            firstCheck = true;
        }

        // In None the own-raid item is hidden and nothing else is set. The other branch handles
        // only FriendBattle, MyBattle and Reward.
        if (CFunc.eBossRaidState == EUtil.BossRaidState.None)
        {
            UIBossRaidListItem.gameObject.SetActive(false);
        }
        else
        {
            if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle || CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle || CFunc.eBossRaidState == EUtil.BossRaidState.Reward)
            {
                UserManager.BossRaidInfo info = SingletonMono<Managers>.I.UserInfo.GetMyBossRaidInfo();

                // Title is the localized level text, the level number and the localized mob name
                // looked up from BossMobIndex.
                UIBossRaidListItem.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_Level") + info.Level + " " + LangData.Get(MobData.I.GetMobInfo(info.BossMobIndex).Value.Name);

                //남은 시간
                int iTime=0;

                // FriendBattle shows BossRemainTime minus EtcData.RaidBossTimeStep2, while the
                // other states show BossRemainTime itself. For example, 3000 seconds remaining
                // with a step of 1200 displays 1800.
                if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
                {
                    iTime = CFunc.BossRemainTime - EtcData.RaidBossTimeStep2;
                }
                else
                {
                    iTime = CFunc.BossRemainTime;
                }

                UIBossRaidListItem.FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime(iTime, 1);

                // Remaining HP as a fraction of total HP; it drives the slider and the five coin
                // marks below.
                float fPer = (float)info.BossRemainHP / (float)info.BossTotalHP;
                My.FindChild("hpbar").GetComponent<UISlider>().value = fPer;

                // Each threshold that is crossed switches one coin mark to the back sprite. For
                // example, 300 of 1000 HP gives 0.3, which meets the first four tests but not the
                // 0.2 one, so marks 1 to 4 change and mark 5 does not. These calls only ever set
                // the back sprite.
                if (fPer < 1.0f)
                {
                    My.FindChild("1").GetComponent<UISprite>().spriteName = "raid_coin_back01";
                }

                if (fPer <= 0.8f)
                {
                    My.FindChild("2").GetComponent<UISprite>().spriteName = "raid_coin_back01";
                }

                if (fPer <= 0.6f)
                {
                    My.FindChild("3").GetComponent<UISprite>().spriteName = "raid_coin_back01";
                }

                if (fPer <= 0.4f)
                {
                    My.FindChild("4").GetComponent<UISprite>().spriteName = "raid_coin_back01";
                }

                if (fPer <= 0.2f)
                {
                    My.FindChild("5").GetComponent<UISprite>().spriteName = "raid_coin_back01";
                }

                // Holds only when remaining HP is exactly 0; the reward box background then
                // changes.
                if (fPer == 0)
                {
                    My.FindChild("rBg").GetComponent<UISprite>().spriteName = "reword_box_back_B01";
                }

                // Raw HP numbers, unlike the grid rows, which show a rounded percentage.
                UIBossRaidListItem.FindChild("hpbarcnt").GetComponent<UILabel>().text = info.BossRemainHP.ToString() + " / " + info.BossTotalHP.ToString();


                UIBossRaidListItem.FindChild("member").GetComponent<UILabel>().text = info.JoinUserCount.ToString() + " / " + EtcData.RaidBossMAXJoinCount.ToString();


                // FriendBattle: the entry cost box is hidden, the battle button is disabled, and
                // the button label is raised by vUpPos.
                if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
                {
                    UIBossRaidListItem.FindChild("coinbox").gameObject.SetActive(false);
                    UIBossRaidListItem.FindChild("battleNotice").gameObject.SetActive(true);
                    UIBossRaidListItem.FindChild("battleNotice").GetComponent<UILabel>().text = LangData.Get("Text_66");

                    UIBossRaidListItem.FindChild("battleBtn").GetComponent<UIButton>().isEnabled = false;
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").localPosition = vUpPos;
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_64");


                    UIBossRaidListItem.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_730");

                    if (tex0)
                    {
                        UIBossRaidListItem.FindChild("effect").GetComponent<UITexture>().mainTexture = tex0;
                    }
                }
                else if (CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle)
                {
                    // MyBattle: the battle button is enabled and restyled, and the effect uses
                    // tex1 instead of tex0.
                    UIBossRaidListItem.FindChild("battleBtn").GetComponent<UIButton>().isEnabled = true;
                    UIBossRaidListItem.FindChild("battleBtn").GetComponent<UIButton>().normalSprite = "button_list_B01";
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "button_list_B01";
                    UIBossRaidListItem.FindChild("battleNotice").gameObject.SetActive(false);
                    UIBossRaidListItem.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_53");



                    if (tex1)
                    {
                        UIBossRaidListItem.FindChild("effect").GetComponent<UITexture>().mainTexture = tex1;
                    }

                    // JoinCount 0 means a free entry: no coin box, and the label is centred at
                    // zero. Otherwise the coin box shows RaidBossEnterCost and the label is raised
                    // by vUpPos to sit above it.
                    if (SingletonMono<Managers>.I.UserInfo.JoinCount == 0)
                    {
                        UIBossRaidListItem.FindChild("coinbox").gameObject.SetActive(false);
                        UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").localPosition = Vector3.zero;
                        UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_65");
                    }
                    else
                    {
                        UIBossRaidListItem.FindChild("coinbox").gameObject.SetActive(true);
                        UIBossRaidListItem.FindChild("coinbox").FindChild("count").GetComponent<UILabel>().text = EtcData.RaidBossEnterCost.ToString();
                        UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").localPosition = vUpPos;
                        UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_65");
                    }
                }
                else if (CFunc.eBossRaidState == EUtil.BossRaidState.Reward)
                {
                    // Reward: the time shows "--" and the button is restyled to collect the
                    // reward.
                    UIBossRaidListItem.FindChild("coinbox").gameObject.SetActive(false);
                    UIBossRaidListItem.FindChild("time").GetComponent<UILabel>().text = "--";
                    UIBossRaidListItem.FindChild("battleNotice").gameObject.SetActive(true);
                    UIBossRaidListItem.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_731");


                    if (tex0)
                    {
                        UIBossRaidListItem.FindChild("effect").GetComponent<UITexture>().mainTexture = tex0;
                    }

                    // battleNotice gets new text only when IsEnd is 1, chosen by whether the boss
                    // still has HP. Otherwise the label keeps whatever text it already had.
                    if (SingletonMono<Managers>.I.UserInfo.IsEnd == 1)
                    {
                        if (info.BossRemainHP > 0)
                        {
                            UIBossRaidListItem.FindChild("battleNotice").GetComponent<UILabel>().text = LangData.Get("Text_729");
                        }
                        else
                        {
                            UIBossRaidListItem.FindChild("battleNotice").GetComponent<UILabel>().text = LangData.Get("Text_728");
                        }
                    }

                    UIBossRaidListItem.FindChild("battleBtn").GetComponent<UIButton>().isEnabled = true;
                    UIBossRaidListItem.FindChild("battleBtn").GetComponent<UIButton>().normalSprite = "button_battle_start_00";
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "button_battle_start_00";
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").localPosition = vUpPos;
                    UIBossRaidListItem.FindChild("battleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_49");
                }
            }
        }
    }

    /// <summary>
    /// Looks up the grid and scroll view under pPanel before the coroutine, because SetBossList
    /// uses both.
    /// </summary>
    void InitList()
    {
        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

        StartCoroutine(SetBossList());
    }

    /// <summary>
    /// Rebuilds the grid with one row per raid in BossRaidInfos, skipping the player's own raid.
    /// Each row is named with its owner's AccountID so that Update and the slot click handlers can
    /// find it. iCnt counts the rows created and decides whether the no-boss label shows.
    /// </summary>
    IEnumerator SetBossList()
    {
        AllDelete();
        int iCnt = 0;

        for (int idx = 0;idx < SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Count;idx++)
        {
            UserManager.BossRaidInfo bossInfo = SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx];

            if (SingletonMono<Managers>.I.UserInfo.AccountID == bossInfo.AccountID)
            {
                continue;
            }


            GameObject folders = Instantiate(Resources.Load("UI/UIBossRaidListItem")) as GameObject;
            folders.name = bossInfo.AccountID.ToString();

            // The row is parented first and its local scale then reset to one, so it is not scaled
            // by the grid's transform.
            folders.transform.parent = _listGrid.transform;
            folders.transform.localScale = Vector3.one;

            // Linking the row to the scroll view lets a drag that starts on a row scroll the list.
            folders.GetComponent<UIDragScrollView>().scrollView = pView;

            folders.transform.FindChild("infoLabel0").GetComponent<UILabel>().text = LangData.Get("Text_727");

            folders.transform.FindChild("infoLabel1").GetComponent<UILabel>().text = LangData.Get("Text_68");
            folders.transform.FindChild("infoLabel2").GetComponent<UILabel>().text = LangData.Get("Text_56");
            folders.transform.FindChild("infoLabel3").GetComponent<UILabel>().text = LangData.Get("Text_29");


            // Same title format as the own-raid item but with a literal "LV." prefix.
            folders.transform.FindChild("name").GetComponent<UILabel>().text = "LV." + bossInfo.Level + " " + LangData.Get(MobData.I.GetMobInfo(bossInfo.BossMobIndex).Value.Name);
            folders.transform.FindChild("finder").GetComponent<UILabel>().text = bossInfo.NickName;

            folders.transform.FindChild("member").GetComponent<UILabel>().text = bossInfo.JoinUserCount.ToString() + " / " + EtcData.RaidBossMAXJoinCount.ToString();

            // Uses the row's own RemainTime; Update later rewrites this label every tick.
            folders.transform.FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime(bossInfo.RemainTime, 1);

            folders.transform.FindChild("hpbar").GetComponent<UISlider>().value = (float)bossInfo.BossRemainHP / (float)bossInfo.BossTotalHP;

            float fPer = (float)bossInfo.BossRemainHP / (float)bossInfo.BossTotalHP;
            // For example, 333 of 1000 HP gives 0.333, which shows as 33%.
            folders.transform.FindChild("hpbarcnt").GetComponent<UILabel>().text = Mathf.RoundToInt(fPer * 100) + "%";

            folders.transform.FindChild("uBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_69");
            // Bound by method name string, so renaming OnBtnSlotClick2 also requires changing this
            // string.
            EventDelegate t1 = new EventDelegate();
            t1.Set(this, "OnBtnSlotClick2");
            folders.transform.FindChild("uBtn").GetComponent<UIButton>().onClick.Add(t1);

            // IsActive 0 leaves the attack button disabled with no handler attached.
            // OnBtnSlotClick3 sets IsActive to 0 when it enters a raid, so a rebuilt row then
            // shows as disabled.
            if (bossInfo.IsActive == 0)
            {
                folders.transform.FindChild("attackBtn").GetComponent<UIButton>().isEnabled = false;
                folders.transform.FindChild("attackBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_69");
            }
            else
            {
                folders.transform.FindChild("attackBtn").GetComponent<UIButton>().isEnabled = true;
                folders.transform.FindChild("attackBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_70");
                EventDelegate t = new EventDelegate();
                t.Set(this, "OnBtnSlotClick3");
                folders.transform.FindChild("attackBtn").GetComponent<UIButton>().onClick.Add(t);
            }

            ++iCnt;
        }

        if (iCnt <= 0)
        {
            Top1.FindChild("notboss1").gameObject.SetActive(true);
        }
        else
        {
            Top1.FindChild("notboss1").gameObject.SetActive(false);
        }

        // By the end of the frame the rows destroyed in AllDelete are gone, so Reposition lays out
        // only the new rows. Then the scroll view and panel are reset to match.
        yield return new WaitForEndOfFrame();
        _listGrid.Reposition();
        pView.ResetPosition();
        pPanel.Refresh();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Each raid not in state None accumulates unscaled time in cTime, so the countdown keeps
    /// running when the time scale changes. Once cTime passes 1 second, RemainTime drops by one and
    /// the matching row label updates. At zero, the raid is removed from the list and its row is
    /// destroyed.
    /// </summary>
    void Update()
    {
        if (SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Count > 0)
        {
            for (int idx = 0; idx < SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Count; idx++)
            {
                // Entries set to None here and at removal are skipped.
                if (SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].bState != EUtil.BossRaidState.None)
                {
                    bool isDestroy = false;
                    //timer 갱신
                    if (SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].cTime > 1.0f)
                    {
                        //시간이랑 hp변경
                        if (SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].RemainTime > 0)
                        {
                            //시간 차감
                            SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].RemainTime--;

                            // Only rows whose name equals the raid's AccountID are relabelled. The
                            // player's own raid has no row, so only its RemainTime changes.
                            if (_listGrid)
                            {
                                foreach (Transform temp in _listGrid.transform)
                                {
                                    if (temp.gameObject.name.Equals(SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].AccountID.ToString()))
                                    {
                                        temp.FindChild("time").GetComponent<UILabel>().text = CFunc.SecToFullTime(SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].RemainTime, 1);
                                    }
                                }
                            }
                        }
                        else if (SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].RemainTime <= 0)
                        {
                            //destory
                            foreach (Transform temp in _listGrid.transform)
                            {
                                // Removal happens only when a row with the raid's AccountID
                                // exists; otherwise the entry stays in the list.
                                if (temp != null && temp.gameObject.name.Equals(SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].AccountID.ToString()))
                                {
                                    SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].bState = EUtil.BossRaidState.None;
                                    SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Remove(SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx]);
                                    isDestroy = true;
                                    // DestroyImmediate takes the row out of the grid at once, and
                                    // repositionNow makes the grid lay out the remaining rows
                                    // again.
                                    NGUITools.DestroyImmediate(temp.gameObject);
                                    _listGrid.repositionNow = true;
                                    break;
                                }
                            }
                        }

                        // cTime is reset to 0 instead of reduced by 1, so the fraction over 1
                        // second is dropped. For example, at 1.03 the next second starts from 0,
                        // so each step takes slightly over a second.
                        if (isDestroy == false)
                        {
                            //마지막꺼에는 수초해줌
                            SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].cTime = 0;
                        }
                    }

                    // Both cTime writes are skipped after a removal, because the entry at idx has
                    // been taken out of the list.
                    if (isDestroy == false)
                    {
                        SingletonMono<Managers>.I.UserInfo.BossRaidInfos[idx].cTime += Time.unscaledDeltaTime;
                    }
                }
            }
        }
    }

    //battleBtn: 도전하기
    //fBtn: 도움받기
    //ShopBtn: 보스레이드코인상점
    public void OnBtnClick()
    {
        // Chooses the action by the name of the clicked button's GameObject. battleBtn collects a
        // reward or enters the player's own raid, depending on state. fBtn asks for help on the
        // player's own raid. ShopBtn opens the raid-coin tab of the special shop.
        if (UIButton.current.gameObject.name.Equals("battleBtn"))
        {
            if (CFunc.eBossRaidState == EUtil.BossRaidState.Reward)
            {
                UserManager.BossRaidInfo info = SingletonMono<Managers>.I.UserInfo.GetMyBossRaidInfo();
                // Sends the reward request with the Index of the player's own raid.
                SingletonMono<Managers>.I.Web.SendRewardbossraid(info.Index);
            }
            else if (CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle)
            {
                UserManager.teamInfo teamInfo1 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 0);
                UserManager.teamInfo teamInfo2 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 1);
                UserManager.teamInfo teamInfo3 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 2);
                // When all three teams of the chosen battle deck are empty, no entry happens. A
                // yes/no popup offers to open deck setting instead.
                if (teamInfo1.IsAllEmpty() == true && teamInfo2.IsAllEmpty() == true && teamInfo3.IsAllEmpty() == true)
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_213")
                                      , (result) =>
                                        {
                                            if (result)
                                            {
                                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
                                            }
                                        });
                }
                else
                {
                    //남은 횟수 확인
                    if (SingletonMono<Managers>.I.UserInfo.JoinCount == 0)
                    {
                        // A free entry, with JoinCount 0, is logged to analytics and starts the
                        // raid without a popup.
                        AnalyticsManager.AM_MapVisited(EUtil.MapAnalyticsVisit.Raid);

                        UserManager.BossRaidInfo myBossRaidInfo = SingletonMono<Managers>.I.UserInfo.GetMyBossRaidInfo();

                        SingletonMono<Managers>.I.BossRaid.BeforeProcessBossRaid(myBossRaidInfo);
                    }
                    else
                    {
                        // A paid entry needs enough Jalsanix. Below level 4, a player without enough
                        // Jalsanix gets no response at all.
                        if (SingletonMono<Managers>.I.UserInfo.Jalsanix >= EtcData.RaidBossEnterCost)
                        {
                            // A paid entry first shows a cost confirmation for RaidBossEnterCost
                            // Jalsanix and enters only when the player confirms.
                            PopupManager.P.ShowPopup(EUtil.MoneyType.Jalsanix, EtcData.RaidBossEnterCost, EUtil.PopupID.DungeonIn, LangData.Get("Text_26"), LangData.Get("Text_782"), (result) =>
                            {
                                if (result == true)
                                {
                                    UserManager.BossRaidInfo myBossRaidInfo = SingletonMono<Managers>.I.UserInfo.GetMyBossRaidInfo();

                                    SingletonMono<Managers>.I.BossRaid.BeforeProcessBossRaid(myBossRaidInfo);

                                }
                            });
                        }
                        else
                        {
                            if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                            {
                                // On confirm, the Jalsanix shop tab is chosen first and then the
                                // shop command is issued.
                                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get("Text_48"), LangData.Get("Text_474"), (result) =>
                                {
                                    if (result == true)
                                    {
                                        //상점으로 이동
                                        CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
                                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                                    }
                                });
                            }
                        }
                    }
                }
            }
        }
        else if (UIButton.current.gameObject.name.Equals("fBtn"))
        {
            //도움요청
            int BossRaidAccountID = SingletonMono<Managers>.I.UserInfo.GetBossRaidAccountID(SingletonMono<Managers>.I.UserInfo.AccountID);

            // Uses the player's own AccountID both to look up the raid and as the joining user.
            SingletonMono<Managers>.I.Web.SendBossraidjoinuser(SingletonMono<Managers>.I.UserInfo.AccountID, BossRaidAccountID);
        }
        else if (UIButton.current.gameObject.name.Equals("ShopBtn"))
        {
            CFunc.GetUICM().SelectSpecialShopTab = EUtil.ShopTab.RaidCoin;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
        }
    }

    // 1번 슬롯 클릭시
    public void OnBtnSlotClick2()
    {
        // The parent's name is the AccountID string given to the row in SetBossList. int.Parse
        // throws if the clicked button is not a direct child of such a row.
        int AccountID = int.Parse(UIButton.current.transform.parent.name);

        // Looks up the raid by the row owner's ID and sends the same join request as fBtn, but for
        // that owner.
        int BossRaidAccountID = SingletonMono<Managers>.I.UserInfo.GetBossRaidAccountID(AccountID);
        SingletonMono<Managers>.I.Web.SendBossraidjoinuser(AccountID, BossRaidAccountID);
    }

    // 2번 슬롯 클릭시
    public void OnBtnSlotClick3()
    {
        UserManager.teamInfo teamInfo1 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 0);
        UserManager.teamInfo teamInfo2 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 1);
        UserManager.teamInfo teamInfo3 = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, 2);
        // Same empty-deck check as the battle button, done before anything else so an empty deck
        // never enters a raid.
        if (teamInfo1.IsAllEmpty() == true && teamInfo2.IsAllEmpty() == true && teamInfo3.IsAllEmpty() == true)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_213")
                                 , (result) =>
                                 {
                                     if (result)
                                     {
                                         CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
                                     }
                                 });
            return;
        }

        int AccountID = int.Parse(UIButton.current.transform.parent.name);

        UserManager.BossRaidInfo bossInfo = SingletonMono<Managers>.I.UserInfo.GetBossRaidInfo(AccountID);

        // The button is disabled and the raid marked inactive before entering, so further clicks
        // on this row do nothing. A rebuilt list will also show the row disabled.
        UIButton.current.isEnabled = false;

        bossInfo.IsActive = 0;

        //보스레이드 진입
        SingletonMono<Managers>.I.BossRaid.BeforeProcessBossRaid(bossInfo);
    }

    /// <summary>
    /// Set in InitList and null before that; AllDelete and Update's countdown branch check it
    /// before use.
    /// </summary>
    UIGrid _listGrid;

    /// <summary>
    /// Holds the static header labels and the no-boss label.
    /// </summary>
    public Transform Top1;
    /// <summary>
    /// The own-raid item, filled by InitString and InitData.
    /// </summary>
    public Transform UIBossRaidListItem;
    /// <summary>
    /// Holds the HP slider, the five coin marks and the reward box background for the player's own
    /// raid.
    /// </summary>
    public Transform My;

    public UIPanel pPanel;
    UIScrollView pView;
    /// <summary>
    /// Label offset used whenever the battle button label is raised above the coin box. The free
    /// MyBattle entry instead places the label at zero.
    /// </summary>
    Vector3 vUpPos = new Vector3(0, 8.0f, 0);

    /// <summary>
    /// tex0 is the effect for FriendBattle and Reward; tex1 is the effect for MyBattle.
    /// </summary>
    Texture tex0;
    Texture tex1;
    /// <summary>
    /// False until InitData's first run, which limits the tutorial popup to one per panel instance.
    /// </summary>
    bool firstCheck;
}
