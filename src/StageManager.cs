/*
 * Moves the game between scenes and prepares each one after it loads. Next blocks repeat calls and
 * starts the NStart coroutine. NStart records the target map, clears UI and unused assets, fades
 * out, and for battle zones waits for two server flags. It then loads the level asynchronously,
 * plays the camera intro and runs DataLoading, UISetting and StageSetting in that order. Village
 * entry ends with a town state request; ServerTownDataAfter then sets the quest NPC, the boss raid
 * state and the day or night look through LightMapChange. Flags set during one visit shape the
 * village popups and buttons on a later entry.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;



public class StageManager : MonoBehaviour
{
    /// <summary>
    /// StageSetting uses this value as both the first enemy setting index and the fight zone index
    /// for battle zones whose battle type is not None, Tournament, GuildBattle or Pvp.
    /// </summary>
    const int StartEnemySettingIndex = 1;

    /// <summary>
    /// Holds the level load that NStart started; Initialize sets it back to null.
    /// </summary>
    AsyncOperation async = null;

    /// <summary>
    /// Next ignores calls while this is true. NStart clears it as soon as LoadLevelAsync has
    /// started, so a new Next call is accepted while the previous load is still finishing.
    /// </summary>
    private bool isSceneLoading = false;

    /// <summary>
    /// When true, SetVillage sets up the village buttons even on an after-content entry; it is
    /// cleared only once that setup actually runs.
    /// </summary>
    private bool isRePlayerCententStart = false;
    /// <summary>
    /// Set by UISetting when the player returns to the village from a dungeon, to the inverse of
    /// isLevelup. ServerTownDataAfter passes it to SetVillage once and then clears it.
    /// </summary>
    private bool isAfterContentStart = false;
    /// <summary>
    /// Read and reset to false in UISetting's dungeon-return branch, so a level-up affects only the
    /// next village entry.
    /// </summary>
    public bool isLevelup = false;

    /// <summary>
    /// One-shot flag: UISetting clears it when it opens the review popup.
    /// </summary>
    private bool isShowReview = false;

    private LightmapData[] lightMapArray;
    private LightmapData mapData;
    /// <summary>
    /// Keeps the sky object that night mode turns off. GameObject.Find returns only active objects,
    /// so day mode needs this reference to turn the sky back on.
    /// </summary>
    private GameObject skyObject;

    #region BgTexture
    /// <summary>
    /// Texture name given to SceneFade.FadeBgTextureSetting before each fade out in NStart.
    /// </summary>
    protected string _strBGImg = "black";
    public string BGImg
    {
        get { return _strBGImg; }
        set { _strBGImg = value; }
    }
    #endregion

    public bool IsRePlayerCententStart
    {
        get { return isRePlayerCententStart; }
        set { isRePlayerCententStart = value; }
    }

    #region BgTexture

    /// <summary>
    /// Starts true, so the event banner appears on the first qualifying village entry. UISetting
    /// sets it false after showing the banner; the setter can re-arm it.
    /// </summary>
    private bool isShowBanner = true;
    public bool IsShowBanner
    {
        get { return isShowBanner; }
        set { isShowBanner = value; }
    }

    public bool IsShowReview
    {
        get { return isShowReview; }
        set { isShowReview = value; }
    }

    /// <summary>
    /// Asks for the achievement popup on the next village entry. It ranks below the banner and the
    /// daily gift popup, so either of those can delay it.
    /// </summary>
    private bool isShowAssignmentPopup = false;
    public bool IsShowAssignmentPopup
    {
        get { return isShowAssignmentPopup; }
        set { isShowAssignmentPopup = value; }
    }

    /// <summary>
    /// Passed to UIAssignmentPopup and reset to 0 by OpenAchievementPopup.
    /// </summary>
    private int successAssignmentIndex = 0;
    public int SuccessAssignmentIndex
    {
        get { return successAssignmentIndex; }
        set { successAssignmentIndex = value; }
    }

    private int successAssignmentCount = 0;
    /// <summary>
    /// 달성횟수
    /// </summary>
    public int SuccessAssignmentCount
    {
        get { return successAssignmentCount; }
        set { successAssignmentCount = value; }
    }

    /// <summary>
    /// When true and the loaded battle zone is a real-mode GuildBattle or Pvp, UISetting clears it,
    /// finishes the PvP and sends SendEndPvp with false as its last argument.
    /// </summary>
    private bool _pvpRealLose;
    public bool PvpRealLose
    {
        get { return _pvpRealLose; }
        set { _pvpRealLose = value; }
    }
    #endregion BgTexture

    public void Setup()
    {
    }

    // Use this for initialization
    public virtual void Initialize()
    {
        // The UI prefab is created only if no object named "UI" exists, so repeated calls leave a
        // single instance.
        async = null;


        if (GameObject.Find("UI") == null)
        {
            // Instantiate adds "(Clone)" to the name. Renaming the object lets the Find check
            // above match it on later calls, which keeps duplicates from being created.
            GameObject pNode = (GameObject)GameObject.Instantiate(Resources.Load("UI/UI", typeof(GameObject)), Vector3.zero, Quaternion.identity);
            pNode.name = "UI";
        }
    }

    public virtual void Initialize2()
    {
        // Uses the same find-or-create pattern as Initialize for the Option prefab.
        if (GameObject.Find("Option") == null)
        {
            GameObject optionNode = (GameObject)GameObject.Instantiate(Resources.Load("Etc/Option", typeof(GameObject)), Vector3.zero, Quaternion.identity);
            optionNode.name = "Option";
        }
    }

    void Start()
    {
        StartSceneFade();
    }

    public virtual void Delete()
    {
    }


    void StartSceneFade()
    {
        // Start fades in only in the LobbyLogin scene. Scenes reached through Next get their
        // fade-in at the end of NStart instead.
        if (Application.loadedLevelName.Equals("LobbyLogin"))
        {
            Camera.main.GetComponent<SceneFade>().DetailStart(1, 1);
        }
    }

    public void Next(EUtil.MapType eType, string szName, EUtil.BGType bType)
    {
        // Re-entry guard: a second Next while the flag is set is dropped, along with its
        // arguments.
        if (isSceneLoading == false)
        {
            isSceneLoading = true;
            // NStart takes its parameters in a different order (map type, background type, name)
            // from Next.
            StartCoroutine(NStart(eType, bType, szName));
        }
    }

    IEnumerator NStart(EUtil.MapType eType, EUtil.BGType bType, string szName)
    {
        // A tutorial redirect: if both checks pass, the destination becomes Village. Everything
        // below, including the recorded map, the fade and the loaded level, then uses the village.
        if (Managers.I.Map.MapTutorialCheck(eType) && Managers.I.Tutorial.CheckTutorialLevel() == true)
        {
            szName = "Village";
            eType = EUtil.MapType.Village;
        }

        // These are stored before the load because DataLoading, UISetting and StageSetting read
        // CurrentMapType rather than the eType argument.
        Managers.I.Map.CurrentMapName = szName;
        Managers.I.Map.CurrentMapType = eType;

        // Sets Battle UI mode before the UI children are deleted. UISetting sets it again after
        // the load.
        if (Managers.I.Map.CurrentMapType == EUtil.MapType.BattleZone || Managers.I.Map.CurrentMapType == EUtil.MapType.BossRaid)
            CFunc.eUIMode = EUtil.UIMode.Battle;

        CFunc.DeleteUIChild();

        // Collects garbage and waits for finalizers before UnloadUnusedAssets, so managed
        // references dropped just before no longer keep assets loaded when Unity scans for unused
        // ones.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();

        Managers.I.Map.ResetLoad();

        if (!szName.Equals("LoobyLogin"))
        {
            // The main camera fades out over 0.5 s, and the coroutine waits the same 0.5 s so the
            // screen is covered before the load begins. Without a main camera there is no fade and
            // no wait.
            if (Camera.main)
            {
                Camera.main.GetComponent<SceneFade>().FadeBgTextureSetting(_strBGImg);
                Camera.main.GetComponent<SceneFade>().StartAlpha = 0f;
                Camera.main.GetComponent<SceneFade>().FadeDuration = 0.5f;
                Camera.main.GetComponent<SceneFade>().FadeOut();

                yield return new WaitForSeconds(0.5f);
            }
        }
        else
        {
            // This branch fades with the object named intro_Camera and does not wait before
            // continuing.
            GameObject introCamera = GameObject.Find("intro_Camera");
            if (introCamera)
            {
                introCamera.GetComponent<SceneFade>().FadeBgTextureSetting(_strBGImg);
                introCamera.GetComponent<SceneFade>().StartAlpha = 0f;
                introCamera.GetComponent<SceneFade>().FadeDuration = 0.5f;
                introCamera.GetComponent<SceneFade>().FadeOut();
            }
        }

        if (eType == EUtil.MapType.BattleZone)
        {
            // Both flags start false when the server requests are sent, and the wait loop below
            // ends only once both are true. For level 1 users, or when CheckCH is false, no
            // requests are sent and the flags are set true at once.
            CFunc.hasRecvMobHP = false;
            CFunc.hasRecvMobDiff = false;

            if (Managers.I.UserInfo.UserLevel > 1 && CFunc.CheckCH() == true)
            {
                Managers.I.Web.SendCH();
                Debug.Log("CHECKING MOB DIFFICULTY");
                Managers.I.Web.SendCheckMobDifficulty();
                Managers.I.Web.SendMobHPMultiplier();
            }
            else
            {
                CFunc.hasRecvMobHP = true;
                CFunc.hasRecvMobDiff = true;
            }

            // Polls once per frame and has no time limit.
            while (!CFunc.hasRecvMobHP || !CFunc.hasRecvMobDiff)
            {
                yield return null;
            }

            // Adds a fixed 1.5 s pause. With a main camera, a battle zone load therefore begins at
            // least 2 s after the fade starts (0.5 + 1.5).
            yield return new WaitForSeconds(1.5f);
        }

        // The guard is released as soon as the load starts, not when it finishes.
        async = Application.LoadLevelAsync(szName);
        isSceneLoading = false;
        // Yields one frame at a time until the new scene is fully loaded, so all setup below runs
        // in the new scene.
        while (!async.isDone)
        {
            yield return 0;
        }

        if (eType == EUtil.MapType.BattleZone)
        {
            // The intro clip is found by name: a map named Arena01 would look for
            // Arena01_start_ani. If no state matches, Play runs whatever clip the Animation
            // already has assigned.
            if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Tournament
               || Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp
               || Managers.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
            {
                var camera = Camera.main.gameObject;
                var findClipName = szName + "_start_ani";

                foreach (AnimationState state in camera.GetComponent<Animation>())
                {
                    if (findClipName.Equals(state.clip.name))
                    {
                        camera.GetComponent<Animation>().clip = state.clip;
                        break;
                    }
                }

                camera.GetComponent<Animation>().Play();
            }
        }
        else if (eType == EUtil.MapType.BossRaid)
        {
            var camera = Camera.main.gameObject;
            // Boss raids always use the same camera clip, whatever the map name.
            var findClipName = "ground_boss_camera_ani";

            foreach (AnimationState state in camera.GetComponent<Animation>())
            {
                if (findClipName.Equals(state.clip.name))
                {
                    camera.GetComponent<Animation>().clip = state.clip;
                    break;
                }
            }

            camera.GetComponent<Animation>().Play();
        }

        // Set for every map type once the load is done.
        CFunc.isCameraAni = true;

        // UISetting runs before StageSetting. For Village it resets MainBattleType to None, which
        // StageSetting's village branch does not read.
        DataLoading();
        UISetting();

        StageSetting(szName, eType);

        // Fades back in after setup, using half the duration of Start's fade-in.
        if (!!Camera.main.GetComponent<SceneFade>())
        {
            Camera.main.GetComponent<SceneFade>().DetailStart(1, 0.5f);
        }

        Option.SettingSpawnView(!Option.OneSettingSpawnOn);

        yield break;
    }

    void DataLoading()
    {
        EUtil.MapType t = Managers.I.Map.CurrentMapType;
        switch (t)
        {
            case EUtil.MapType.BattleZone:
            case EUtil.MapType.BossRaid:
                EffectData ef = EffectData.I;
                TournamentData tour = TournamentData.I;
                break;
            case EUtil.MapType.Village:
                DungeonData du = DungeonData.I;
                SkillData sk = SkillData.I;
                MapData map = MapData.I;
                break;
        }
    }


    void UISetting()
    {
        // Runs for every map type before the per-map branch.
        CFunc.GetHUD().gameObject.GetComponent<UI>().UIActiveSetting();
        EUtil.MapType mapType = Managers.I.Map.CurrentMapType;

        switch (mapType)
        {
            case EUtil.MapType.Opening:
                UIOpening.SetActive(true);
                break;

            case EUtil.MapType.LobbyLogin:
                UITitleLogin.SetActive(true);
                break;

            case EUtil.MapType.LobbyNickName:
                UIStartSetting.SetActive(true);
                break;

            case EUtil.MapType.LobbyGuildBattle:
                CFunc.eUIMode = EUtil.UIMode.Guild;
                Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_OPENING);
                CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildBattle, EUtil.MainUIMode.TopMenu);
                break;

            case EUtil.MapType.LobbyMain:
                CFunc.eUIMode = EUtil.UIMode.Main;
                CFunc.GetUICM().AllClose();
                UIMyInfo.SetActive(true);
                break;
            case EUtil.MapType.BattleZone:
                // Closes any open NPC quest window so it does not stay on screen during battle.
                if (UINpcQuest.GetActive())
                    UINpcQuest.SetActive(false, true, null, string.Empty);

                CFunc.eUIMode = EUtil.UIMode.Battle;
                CFunc.GetHUDC().SelectFirstBtnEnable();

                // Background music depends on the battle type. GuildBattle and Pvp get the PvP
                // track; Dungeon also sets the HUD mini-zone count; Tournament, None and any other
                // type get the run theme.
                if (Managers.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle || Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
                {
                    Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_PVP_BATTLE);

                    if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
                    {
                        if (_pvpRealLose)
                        {
                            _pvpRealLose = false;

                            Managers.I.Battle.FinishPvp();
                            Managers.I.Web.SendEndPvp(Managers.I.UserInfo.OtherUserInfoData.accountID, Managers.I.Battle.PvpMode, false);
                        }
                    }
                }
                else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
                {
                    // The number of zones for the current map ID sets how many mini-zone markers
                    // the HUD shows.
                    var mapMaxZone = MapData.I.GetMapZoneCount(Managers.I.Map.CurrentMapID);
                    CFunc.GetHUDC().SettingMiniZone(mapMaxZone);
                    
                    Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_02_RUN_THEME);
                }
                else
                {
                    Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_02_RUN_THEME);
                }

                break;
            case EUtil.MapType.BossRaid:
                CFunc.eUIMode = EUtil.UIMode.Battle;
                CFunc.GetHUDC().SelectFirstBtnEnable();
                Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_BOSSRAID);
                break;

            case EUtil.MapType.Scene:
                break;

            case EUtil.MapType.Village:
                CFunc.eUIMode = EUtil.UIMode.Village;
                Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_VILLAGE_THEME);
                CFunc.GetHUDC().SetVillageString();
                // Popups are skipped after a quest battle. Otherwise at most one opens per entry,
                // in this order: banner, daily gift, achievement, review. The banner and daily
                // gift also need user level above 1, and the banner needs banner entries.
                if (!Managers.I.Battle.IsQuest)
                {
                    if (Managers.I.UserInfo.UserLevel > 1 && isShowBanner && EventBannerData.BannerInfos.Count > 0)
                    {
                        UIBanner.SetActive(true);
                        isShowBanner = false;
                    }
                    else if (Managers.I.UserInfo.UserLevel > 1 && Managers.I.UserInfo.RecvDailyEventGift)
                    {
                        // No flag is cleared here, so this popup opens on every village entry
                        // while RecvDailyEventGift stays true and nothing earlier in the chain
                        // applies.
                        UIEventPopup.SetActive(true, UIEventPopup.NoticeEventType.Daily);
                    }
                    else if(isShowAssignmentPopup)
                    {
                        OpenAchievementPopup();
                    }
                    else if (isShowReview)
                    {
                        isShowReview = false;
                        UIReviewPopup.SetActive(true);
                    }

                    if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
                    {
                        // After a level-up, isAfterContentStart becomes false, so
                        // ServerTownDataAfter's SetVillage runs the village button setup. Without
                        // a level-up it becomes true, and the setup is skipped unless
                        // IsRePlayerCententStart is set.
                        if (isLevelup == false)
                        {
                            isAfterContentStart = true;
                        }
                        else
                        {
                            isAfterContentStart = false;
                        }
                        isLevelup = false;

                        // exitType picks which windows to reopen, opened parent first (main,
                        // detail, ready) to rebuild the screen the player left. It is then reset
                        // to Village so the next entry does not reopen them.
                        if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Common)
                        {
                            if (CFunc.GetUICM().exitType == EUtil.ExitType.CommonDungeon)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonMain);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonDetail);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.CommonDungeonReady)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonMain);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonDetail);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonBattleReady);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupManager)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupShop)
                            {
                                CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop);
                            }
                            CFunc.GetUICM().exitType = EUtil.ExitType.Village;
                        }
                        else if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Piece)
                        {
                            if (CFunc.GetUICM().exitType == EUtil.ExitType.Make)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBook);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBookInfo);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.Manufacture);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.PieceDungeon)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.PieceDungeonReady)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon);
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeonBattleReady);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupManager)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupShop)
                            {
                                CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop);
                            }
                            CFunc.GetUICM().exitType = EUtil.ExitType.Village;
                        }
                        else if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Daily)
                        {
                            if (CFunc.GetUICM().exitType == EUtil.ExitType.DailyDungeonReady)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DailyDungeonBattleReady);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupManager)
                            {
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting);
                            }
                            else if (CFunc.GetUICM().exitType == EUtil.ExitType.GiveupShop)
                            {
                                CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
                                CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop);
                            }
                            CFunc.GetUICM().exitType = EUtil.ExitType.Village;
                        }

                        // DungeonType is cleared after the dungeon branch. Later battle-zone
                        // analytics and UI read a fresh value set before the next battle.
                        Managers.I.Battle.DungeonType = EUtil.DungeonType.None;
                    }
                    else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
                    {

                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMain);

                    }
                    else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
                    {
                        Managers.I.Web.SendGetPvpInfo();
                    }
                    else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.BossRaid)
                    {
                        if (CFunc.GetUICM().exitType == EUtil.ExitType.BossRaid)
                        {
                            // Requests the boss raid list with argument 1, only when the player
                            // left through the boss raid exit.
                            Managers.I.Web.SendBossraidlist(1);
                        }
                    }
                }
                // Runs on every village entry, including quest returns, so the next battle must
                // set MainBattleType again.
                Managers.I.Battle.MainBattleType = EUtil.BattleType.None;
                break;
        }
    }

    void StageSetting(string dName, EUtil.MapType eType)
    {
        // Switches on CurrentMapType rather than eType. The two match here because NStart records
        // eType first.
        EUtil.MapType mapType = Managers.I.Map.CurrentMapType;

        switch (mapType)
        {
            case EUtil.MapType.LobbyLogin:
                Managers.I.Analytics.LogScreen("Login");

                break;
            case EUtil.MapType.LobbyNickName:
                break;

            case EUtil.MapType.LobbyMain:
                CFunc.GetHUDC().SetActiveNpcQuest(false);
                break;

            case EUtil.MapType.BattleZone:
                // Resets per-battle counters and flags before the stage is built.
                Managers.I.Battle.IsPlayingBattle = true;
                Managers.I.Battle.CheckPlayTime = true;
                Managers.I.Battle.PlayTime = 0f;
                Managers.I.Battle.PlayGold = 0;
                Managers.I.Battle.TournamentWinHero = 0;
                Managers.I.Battle.TournamentWinEnemy = 0;
                Managers.I.Battle.MasterSkillFire = false;
                Managers.I.Battle.AllDieCheck = false;
                Managers.I.UserInfo.HuntFailCount = 0;

                // Existing heroes are removed before MyMapSetting creates new PNode and ENode
                // objects. The camera target is then the Center child of the PNode root.
                Managers.I.Mob.AllDeleteHero();
                CFunc.GetHUDC().VisibleCaptureButton(false);

                MyMapSetting();

                CFunc.MCamera().target = CFunc.GetPNode().FindChild("Center");

                // The round starts at 0; only the GuildBattle branch below can restore a saved
                // round.
                Managers.I.Battle.CurrnetRound = 0;

                // None and Tournament are handled the same way. Only battle types outside the
                // listed ones go to the enemy setting path at index 1.
                if (Managers.I.Battle.MainBattleType == EUtil.BattleType.None)
                {
                    Managers.I.Mob.IsRivalSpawn = false;
                    Managers.I.Map.RivalSetting();
                }
                else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
                {
                    Managers.I.Mob.IsRivalSpawn = false;
                    Managers.I.Map.RivalSetting();
                }
                else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
                {
                    // Resuming a guild battle restores the round and win counts from reBattleInfo;
                    // without one, the win counts stay 0.
                    if (Managers.I.Battle.reBattleInfo != null)
                    {
                        Managers.I.Battle.CurrnetRound = Managers.I.Battle.reBattleInfo.Round;
                        Managers.I.Battle.TournamentWinHero = Managers.I.Battle.reBattleInfo.WinHero;
                        Managers.I.Battle.TournamentWinEnemy = Managers.I.Battle.reBattleInfo.WinEnemy;
                    }
                    else
                    {
                        Managers.I.Battle.TournamentWinHero = 0;
                        Managers.I.Battle.TournamentWinEnemy = 0;
                    }

                    Managers.I.Mob.IsRivalSpawn = false;
                    Managers.I.Map.RivalSetting();
                }
                else if (Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
                {
                    Managers.I.Battle.TournamentWinHero = 0;
                    Managers.I.Battle.TournamentWinEnemy = 0;
                    Managers.I.Mob.IsRivalSpawn = false;
                    Managers.I.Map.RivalSetting();
                }
                else
                {
                    Debug.Log("StageSetting => " + StartEnemySettingIndex);
                    Managers.I.Map.EnemyMonsterSetting(StartEnemySettingIndex);
                    Managers.I.Map.MapFightZoneSettingIndex = StartEnemySettingIndex;
                }

                // The player and camera are set up after rivals or enemies are placed.
                Managers.I.Mob.MyPlayerSetting();
                CFunc.MCamera().SettingCamera();

                // Logs an analytics screen only for Common, Daily and Piece dungeons; other types
                // log nothing here.
                if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Common)
                    Managers.I.Analytics.LogScreen("Common BattleZone");
                else if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Daily)
                    Managers.I.Analytics.LogScreen("Daily BattleZone");
                else if (Managers.I.Battle.DungeonType == EUtil.DungeonType.Piece)
                    Managers.I.Analytics.LogScreen("Piece BattleZone");
                break;
            case EUtil.MapType.BossRaid:
                Managers.I.Battle.IsPlayingBattle = true;
                Managers.I.Analytics.LogScreen("BossRaid");

                MyMapSetting();

                CFunc.GetHUDC().SetActiveNpcQuest(false);
                Managers.I.Mob.AllDeleteHero();
                CFunc.GetHUDC().VisibleCaptureButton(false);

                Managers.I.Battle.AllDieCheck = false;

                // Boss raid setup runs after MyMapSetting, so the new map roots already exist when
                // the boss and monsters are placed.
                Managers.I.BossRaid.StartSetting();
                Managers.I.Mob.BossRaidMonsterSetting();
               
                break;
            case EUtil.MapType.Village:
                Managers.I.Analytics.LogScreen("Village");

                // Village setup continues in ServerTownDataAfter, after the town state exchange.
                Managers.I.Web.SendTownstate();
                break;
        }
    }

    public void ServerTownDataAfter()
    {
        // isAfterContentStart is used once and cleared, so later calls pass false.
        SetVillage(isAfterContentStart);
        isAfterContentStart = false;

        CFunc.GetHUDC().SetNewVillageMenuCheck();

        // A BossIndex of -1 means no boss raid. The state is then None, which gives the day
        // lighting.
        if (CFunc.BossIndex == -1)
        {
            CFunc.eBossRaidState = EUtil.BossRaidState.None;
            Managers.I.Stage.LightMapChange();
        }
        else
        {
            // With IsEnd not equal to 1, a remaining time below RaidBossTimeStep2 gives MyBattle
            // (night lighting); otherwise FriendBattle (day). With IsEnd equal to 1, the state
            // keeps its previous value unless the check below changes it.
            if (Managers.I.UserInfo.IsEnd != 1)
            {
                if (CFunc.BossRemainTime < EtcData.RaidBossTimeStep2)
                {
                    CFunc.eBossRaidState = EUtil.BossRaidState.MyBattle; //내공격가능시간
                }
                else
                {
                    CFunc.eBossRaidState = EUtil.BossRaidState.FriendBattle; //친구등록 공격시간
                }
            }

            var hudBtnNode = CFunc.GetHUDC().Village.FindChild("btns");
            var bossListBtn = hudBtnNode.FindChild("BossListBtn");

            // Runs after the check above and overrides it. Remaining time 0 gives Reward even if
            // MyBattle was just chosen, and even when IsEnd is 1.
            if (CFunc.BossRemainTime <= 0)//남은 시간이 끝나면
            {
                CFunc.eBossRaidState = EUtil.BossRaidState.Reward;  //보상단계

                // The reward marker on the boss list button appears only for users at level 10 or
                // above.
                if (Managers.I.UserInfo.UserLevel >= 10)
                    bossListBtn.transform.FindChild("New").gameObject.SetActive(true);//보상가능 표시
            }

            // Refreshes the HUD boss timer and then the lighting, which depends on the state just
            // chosen.
            CFunc.GetHUDC().SetBossTime(CFunc.SecToFullTime(CFunc.BossRemainTime));
            Managers.I.Stage.LightMapChange();
        }
    }


    /// <summary>
    /// The popup gets the current index and count before both are reset to 0, so a second call
    /// without new values shows index 0 and count 0.
    /// </summary>
    public void OpenAchievementPopup()
    {
        isShowAssignmentPopup = false;
        UIAssignmentPopup.SetActive(true, successAssignmentIndex, successAssignmentCount);
        successAssignmentCount = 0;
        successAssignmentIndex = 0;
    }

    public void LightMapChange()
    {
        // None, Reward and FriendBattle use the day look; MyBattle and any other state use the
        // night look. Each branch replaces the lightmaps with one loaded texture, sets the skybox
        // _Blend to 0 or 1, and tints NPC, tree, sky and grass materials.
        if (CFunc.eBossRaidState == EUtil.BossRaidState.None || CFunc.eBossRaidState == EUtil.BossRaidState.Reward || CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
        {
            LightmapData[] newDatas = new LightmapData[1];
            newDatas[0] = new LightmapData();
            newDatas[0].lightmapColor = Resources.Load("Lightmap/LightmapFar-0", typeof(Texture2D)) as Texture2D;
            LightmapSettings.lightmaps = newDatas;

            if (RenderSettings.skybox != null)
            {
                RenderSettings.skybox.SetFloat("_Blend", 0.0f);
            }

            GameObject npc = CFunc.GetNpcs();

            if (npc != null)
            {
                SkinnedMeshRenderer[] allRendersNpcs = npc.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (SkinnedMeshRenderer meshRenderer in allRendersNpcs)
                {
                    // Renderer.material returns this renderer's own material instance, so the tint
                    // changes only this renderer.
                    var material = meshRenderer.GetComponent<Renderer>().material;
                    material.color = cDayColor;
                }

                var allRenders = npc.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRenderer in allRenders)
                {
                    // Mesh renderers named shadow are skipped so shadow meshes keep their own
                    // color.
                    if (!meshRenderer.name.Equals("shadow"))
                    {
                        var material = meshRenderer.GetComponent<Renderer>().material;
                        material.color = cDayColor;
                    }
                }
            }

            if (!!CFunc.GetVillage3D())
            {
                GameObject tree_main = CFunc.GetVillage3D().transform.FindChild("tree_main").gameObject;

                if (tree_main != null)
                {
                    MeshRenderer[] allRendersTrees = tree_main.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer meshRenderer in allRendersTrees)
                    {
                        var material = meshRenderer.GetComponent<Renderer>().material;
                        material.color = cTreeDayColor;
                    }
                }



                // The boss button, labeled with the boss mob's localized name, appears only during
                // FriendBattle; the other day states hide it.
                if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
                {
                    CFunc.GetHUDC().BossBtnVisible(true, LangData.Get(MobData.I.GetMobInfo(CFunc.BossIndex).Value.Name));
                }
                else
                {
                    CFunc.GetHUDC().BossBtnVisible(false, string.Empty);
                }



                // These four child objects are found by exact name and get fixed day colors; the
                // night branch sets the same four objects.
                CFunc.GetVillage3D().transform.FindChild("sky").GetComponent<MeshRenderer>().material.color = cSkyDayColor;
                CFunc.GetVillage3D().transform.FindChild("mh_Myhouse_02_pul").GetComponent<MeshRenderer>().material.color = cGrassDayColor1;
                CFunc.GetVillage3D().transform.FindChild("pul_forest10_05").GetComponent<MeshRenderer>().material.color = cGrassDayColor1;
                CFunc.GetVillage3D().transform.FindChild("mh_Myhouse_02_flower").GetComponent<MeshRenderer>().material.color = cGrassDayColor2;
            }



            if (CFunc.GetVillageNightLight() != null)
            {
                // Day mode turns off the night light, turns fog on and reactivates the sky.
                // GameObject.Find cannot see the sky once night mode has turned it off, so the
                // saved skyObject is used in that case.
                CFunc.GetVillageNightLight().gameObject.SetActive(false);
                RenderSettings.fog = true;
                GameObject sky = GameObject.Find("Sky000");
                if (sky == null)
                    sky = skyObject;
                sky.SetActive(true);
            }
        }
        else
        {
            LightmapData[] newDatas = new LightmapData[1];
            newDatas[0] = new LightmapData();
            // Same structure as the day branch, but with the night lightmap texture and a skybox
            // blend of 1.
            newDatas[0].lightmapColor = Resources.Load("Lightmap/LightmapFar-0_night", typeof(Texture2D)) as Texture2D;
            LightmapSettings.lightmaps = newDatas;

            if (RenderSettings.skybox != null)
            {
                RenderSettings.skybox.SetFloat("_Blend", 1.0f);
            }

            GameObject npc = CFunc.GetNpcs();

            if (npc != null)
            {
                SkinnedMeshRenderer[] allRendersNpcs = npc.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (SkinnedMeshRenderer meshRenderer in allRendersNpcs)
                {
                    var material = meshRenderer.GetComponent<Renderer>().material;
                    material.color = cNightColor;
                }

                var allRenders = npc.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRenderer in allRenders)
                {
                    if (!meshRenderer.name.Equals("shadow"))
                    {
                        var material = meshRenderer.GetComponent<Renderer>().material;
                        material.color = cNightColor;
                    }
                }
            }

            if (!!CFunc.GetVillage3D())
            {
                GameObject tree_main = CFunc.GetVillage3D().transform.FindChild("tree_main").gameObject;

                if (tree_main != null)
                {
                    MeshRenderer[] allRendersTrees = tree_main.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer meshRenderer in allRendersTrees)
                    {
                        var material = meshRenderer.GetComponent<Renderer>().material;
                        material.color = cTreeNightColor;
                    }
                }

                // The boss button is always hidden at night.
                CFunc.GetHUDC().BossBtnVisible(false, string.Empty);

                CFunc.GetVillage3D().transform.FindChild("sky").GetComponent<MeshRenderer>().material.color = cSkyNightColor;
                CFunc.GetVillage3D().transform.FindChild("mh_Myhouse_02_pul").GetComponent<MeshRenderer>().material.color = cGrassNightColor1;
                CFunc.GetVillage3D().transform.FindChild("pul_forest10_05").GetComponent<MeshRenderer>().material.color = cGrassNightColor1;
                CFunc.GetVillage3D().transform.FindChild("mh_Myhouse_02_flower").GetComponent<MeshRenderer>().material.color = cGrassNightColor2;
            }



            // The swap runs only while the night light is still off. That stops repeated night
            // calls from looking up Sky000 again after it has been turned off, when Find would no
            // longer see it.
            if (CFunc.GetVillageNightLight() != null && CFunc.GetVillageNightLight().activeSelf == false)
            {
                CFunc.GetVillageNightLight().SetActive(true);
                skyObject = GameObject.Find("Sky000");
                skyObject.SetActive(false);
                RenderSettings.fog = false;
            }
        }
    }

    /// <summary>
    /// Material tints for day and night, all fully opaque; each day color has a matching night
    /// color used on the same objects.
    /// </summary>
    Color cDayColor = new Color(0.8235294f, 0.8235294f, 0.8235294f, 1);
    Color cSkyDayColor = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1);
    Color cTreeDayColor = new Color(1, 1, 1, 1);
    Color cGrassDayColor1 = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1);
    Color cGrassDayColor2 = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1);

    Color cNightColor = new Color(0.4705882f, 0.3921569f, 0.3921569f, 1);
    Color cSkyNightColor = new Color(0.1098039f, 0.04705882f, 0, 1);
    Color cTreeNightColor = new Color(0.7882353f, 0.5725491f, 0.5725491f, 1);
    Color cGrassNightColor1 = new Color(0.2941177f, 0.1372549f, 0.1372549f, 1);
    Color cGrassNightColor2 = new Color(0.6392157f, 0.2431373f, 0.2431373f, 1);

    /// <summary>
    /// Creates the PNode and ENode roots for each battle zone or boss raid load. Their fixed names
    /// let later lookups, such as the camera target's Center child, find them.
    /// </summary>
    void MyMapSetting()
    {
        // 실제 Map
        GameObject pNode = (GameObject)GameObject.Instantiate(Resources.Load("Road/PNode", typeof(GameObject)));
        pNode.name = "PNode";

        // NPC Map
        GameObject eNode = (GameObject)GameObject.Instantiate(Resources.Load("Road/ENode", typeof(GameObject)));
        eNode.name = "ENode";
    }

    public void ZoneClearSetting()
    {
        // Plays the Win animation on the player's character.
        Managers.I.Mob.MyPlayer.SetAni("Win");
    }

    public void SetVillage(bool isAfter = false)
    {
        // The quest NPC is set up only when a quest exists for the user's QuestNum and not all
        // quests are cleared; otherwise the quest marker is hidden.
        if (QuestData.I.GetQuest(Managers.I.UserInfo.QuestNum) != null && Managers.I.UserInfo.IsAllQuestClear == 0)//퀘스트 모두 클리어 상태 아님.
        {
            QuestData.QuestInfo val = (QuestData.QuestInfo)QuestData.I.GetQuest(Managers.I.UserInfo.QuestNum);
            NpcData.NpcInfo nVal = (NpcData.NpcInfo)NpcData.I.GetNpc(val.NpcIndex);
            GameObject npcGo = CFunc.GetHUDC().GetNpc(nVal.Name);

            // On return from a quest battle, with no extra quest in progress, the quest marker is
            // hidden and the camera starts the NPC talk for the current quest index.
            if (Managers.I.Battle.IsQuest)
            {
                if (Managers.I.QuestMgr.CheckProcessExtraQuest())
                {

                }
                else
                {
                    CFunc.GetHUDC().SetActiveNpcQuest(false);
                    Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalk(npcGo, Managers.I.QuestMgr.CurrentQuestIndex, true);
                }
            }
            else
            {
                if (Managers.I.QuestMgr.CheckProcessExtraQuest())
                {

                }
                else if (Managers.I.UserInfo.UserLevel >= val.LimitLevel)//달성.
                {
                    CFunc.GetHUDC().SetActiveNpcQuest(true);
                    if (UINpcQuest.GetInst() != null)
                        UINpcQuest.GetInst().Reset(true, npcGo, val.Index.ToString());
                    else
                        UINpcQuest.SetActive(true, true, npcGo, val.Index.ToString());
                }
                else if (Managers.I.UserInfo.UserLevel < val.LimitLevel)//비 달성.
                {
                    CFunc.GetHUDC().SetActiveNpcQuest(true);
                    if (UINpcQuest.GetInst() != null)
                        UINpcQuest.GetInst().Reset(false, npcGo, val.Index.ToString());
                    else
                        UINpcQuest.SetActive(true, false, npcGo, val.Index.ToString());
                }
            }
        }
        else
        {
            CFunc.GetHUDC().SetActiveNpcQuest(false);
            Debug.Log("Find Not Quest!!!!");
        }

        // Button setup runs on a normal entry, or on an after-content entry when
        // IsRePlayerCententStart is set. It also needs both dungeon windows closed, and the flag
        // is cleared only when setup actually runs.
        if (isAfter == false || IsRePlayerCententStart == true)
        {
            //퀘스트 클리어 후 오픈 컨텐츠의 진입점
            if (UIDungeonBattleReady.GetActive() == false && UIDungeonDetail.GetActive() == false)
            {
                SettingVillageBtn();
                IsRePlayerCententStart = false;
            }
        }
    }

    public void SettingVillageBtn()
    {
        // Only the first matching case applies. Level 13 passes 1 even when new content exists;
        // level 12 with new content passes 2; otherwise 3.
        if (Managers.I.UserInfo.UserLevel > 12)
        {
            Managers.I.Tutorial.SetVillageButtonCheck(1);
        }
        else if (Managers.I.UserInfo.isNewContent())
        {
            Managers.I.Tutorial.SetVillageButtonCheck(2);
        }
        else
        {
            Managers.I.Tutorial.SetVillageButtonCheck(3);
        }
    }

    void Update()
    {
    }
}
