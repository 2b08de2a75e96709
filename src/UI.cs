/*
 * Drives the game's whole on-screen interface from one persistent object: login, village and
 * battle screens, the escape key, the boss-raid countdown and the per-hero battle cards. Awake
 * keeps a single instance alive across scene loads, and Start then caches every needed child by
 * name path and calls UIActiveSetting, which hides each major panel group and re-shows the ones
 * the current map type needs. Each frame, Update refreshes hero HP and skill gauges in battle and
 * ticks the boss-raid and time-bonus displays in the village. LateUpdate shows or hides the NPC
 * quest markers. Battle input runs from OnBattleBtnClick through SetSkillVisibleDetail and
 * OnSkillClick into the battle queue, with CFunc statics (eBtnMode, isAuto, isfast) and the
 * Managers singleton as shared state. Most public methods rely on fields that Start fills, so they
 * must not run before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance that ran Awake; any later copy destroys itself, so this always
    /// points at the surviving object or is null after it is destroyed.
    /// </summary>
    protected static UI s_inst;
    public UIManager UManager;
    protected GameObject pUI;
    protected Transform _Village;
    protected Transform _BattleSkill;
    /// <summary>
    /// Hidden in Start and re-shown by UIActiveSetting only for the Village map type.
    /// </summary>
    protected UITopInfos _topInfos;
    protected GameObject _UICamera;
    /// <summary>
    /// Last money effect spawned by SetMoney; EndGame destroys it if it is still set, while
    /// SetCard's effects are not kept anywhere.
    /// </summary>
    GameObject gMoney = null;

    GameObject DungeonBtn;
    GameObject PieceDungeonBtn;
    Transform SpecialItem1;
    Transform SpecialItem2;
    Transform SpecialItem3;
    Transform SpecialItems;
    Transform HeroBtns;
    Transform Battle;
    Transform BattleReset;
    Transform TopHUD;
    Transform TopTorivalHUD;
    Transform TopRightHUD;
    Transform BattleBottomHUD;
    GameObject blackBg;
    GameObject skip;

    Transform Hero0;
    Transform Hero1;
    Transform Hero2;
    Transform Hero3;

    Transform HeroBuffIcons0;
    Transform HeroBuffIcons1;
    Transform HeroBuffIcons2;
    Transform HeroBuffIcons3;

    UISkillGauge skillGauge0;
    UISkillGauge skillGauge1;
    UISkillGauge skillGauge2;
    UISkillGauge skillGauge3;

    Transform HeroBtn0;
    Transform HeroBtn1;
    Transform HeroBtn2;
    Transform HeroBtn3;

    Transform BattleTalk;
    Transform _msgBox;
    UIButton _msgBoxBtn;
    UILabel _FirstLabel;
    Transform _textList;

    GameObject TitleAction;
    Transform _Quests;
    UITextList _TextList;
    Transform GoldEffect;
    Transform CardEffect;
    Transform Cancelbtn;
    Transform Capturebtn;
    Transform AutoBtn;
    Transform FastBtn;
    Transform SkipBtn;

    Transform MasterSkills;
    Transform MasterSkillEmpty;

    Transform battleinfobtn;
    Transform LastChatbg;
    Transform MobGauge;
    Transform BossBtn;

    Transform MyBossRaidBtn;

    Vector3 vBtnPos = Vector3.zero;
    float fCutVisibleTime = 1.0f;
    /// <summary>
    /// Tick length, in unscaled seconds, that BossRaidTime waits before taking one second off
    /// CFunc.BossRemainTime.
    /// </summary>
    float fBossVisibelTime = 1.0f;
    MiniZone miniZone;

    /// <summary>
    /// Number of friendly targets still to pick in buff-target mode; OnSkillClick sets it, and
    /// SetBuffTarget compares the selecting hero's TargetList count against it.
    /// </summary>
    int TargetCnt;
    /// <summary>
    /// Which of the two hero skills (0 or 1) was chosen before buff-target mode began, so
    /// SetBuffTarget can queue the right skill once targets are complete.
    /// </summary>
    int SelectSkillNum;

    float fCurTime = 0;
    float fBossCurrTime = 0;
    /// <summary>
    /// Starts false, so Start places both the message box (-600) and the hide menu (-720) at their
    /// closed X positions. MsgBoxBtnClick flips it.
    /// </summary>
    bool isBattleMsgOpen = false;

    GameObject VillageHideMenu;
    UIButton VillageHideMenuBtn;
    /// <summary>
    /// Toggled by the HideBtn branch of VillageBtnClick; it selects both the button sprite and the
    /// menu's tween target X (-240 open, -720 closed).
    /// </summary>
    bool isOpenHideMenu = false;

    GameObject MonthBtn;
    GameObject _MonthBtnData;
    GameObject _TimeEventBtn;
    GameObject _TimeEventBtnData;

    GameObject _BonusBtn;
    GameObject _BonusAniBox;
    GameObject _BonusParticle;

    GameObject _DailyBonus;
    GameObject _DailyBana;
    GameObject _DailyMasterBana;
    GameObject _DailyGold;
    GameObject _DailyMasterGold;
    /// <summary>
    /// Set by CheckDailyPackageUpodate. They are fields, not locals, so a group with no on-sale
    /// product in a later pass keeps the value from the previous call.
    /// </summary>
    bool hasDGold = false;
    bool hasDMGold = false;
    bool hasDBana = false;
    bool hasDMBana = false;

    public GameObject MyUI { get { return pUI; } }
    public Transform Village { get { return _Village; } }
    public Transform BattleSkill { get { return _BattleSkill; } }
    public UITopInfos TopInfos { get { return _topInfos; } }
    public GameObject gMoneyObject
    {
        get { return gMoney; }
        set { gMoney = value; }
    }

    public Transform GetSpecialItemMain()
    {
        return SpecialItems;
    }

    public Transform Quests { get { return _Quests; } }
    public Transform MsgBox { get { return _msgBox; } set { _msgBox = value; } }
    public UILabel FirstLabel { get { return _FirstLabel; } }
    public UITextList TextList { get { return _TextList; } set { _TextList = value; } }
    private string buttonSpecial;

    // 첫시작시 자동으로 불러짐   
    void Awake()
    {
        // Another instance already owns the UI, so this copy is destroyed at once and returns
        // before it can overwrite s_inst. The survivor is marked DontDestroyOnLoad so scene
        // changes keep it.
        if (s_inst != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        s_inst = this;
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        // Clears the static only when the instance being destroyed is the registered one, so a
        // duplicate destroyed in Awake cannot wipe the live reference.
        if (s_inst == this)
            s_inst = null;
    }

    public Transform Battleinfobtn { get { return battleinfobtn; } }

    /// <summary>
    /// Resolves every cached child by fixed name path. Any renamed or missing child throws here,
    /// and the fields stay unset for the rest of the object's life.
    /// </summary>
    void Start()
    {
        _UICamera = CFunc.GetChild(gameObject, "UICamera");
        pUI = CFunc.GetChild(gameObject, "HUD");
        TitleAction = CFunc.GetChild(gameObject, "TitleAction");

        blackBg = CFunc.GetChild(gameObject, "blackBg");
        skip = CFunc.GetChild(gameObject, "Skip");
        // Must come after skip is assigned; the tutorial skip button starts hidden until
        // SetSkipTutorialBtn(true) is called.
        SetSkipTutorialBtn(false);

        Battle = pUI.transform.FindChild("Battle");
        BattleReset = pUI.transform.FindChild("BattleReset");
        _topInfos = transform.FindChild("TopInfos").GetComponent<UITopInfos>();
        _topInfos.gameObject.SetActive(false);
        _Village = transform.FindChild("Village");

        Transform VillageBtns = _Village.FindChild("btns");
        LastChatbg = _Village.FindChild("topChat").FindChild("LastChatbg");

        MyBossRaidBtn = VillageBtns.FindChild("MyBossBtn");
        // Stays hidden until BossRaidTime enters the MyBattle state.
        MyBossRaidBtn.gameObject.SetActive(false);

        // Dungeon Piece
        DungeonBtn = _Village.FindChild("Bottom").FindChild("Right").FindChild("DungeonBtn").gameObject;
        if (DungeonBtn == null)
        {
            DungeonBtn = _Village.FindChild("Bottom").FindChild("DungeonBtn").gameObject;
        }

        PieceDungeonBtn = _Village.FindChild("Bottom").FindChild("Right").FindChild("PieceDungeonBtn").gameObject;
        if (PieceDungeonBtn == null)
        {
            PieceDungeonBtn = _Village.FindChild("Bottom").FindChild("PieceDungeonBtn").gameObject;
        }

        // The container stays active while each of the three slots is hidden; SetupSpecialItems
        // later turns on one slot per on-sale special product.
        SpecialItems = _Village.FindChild("Bottom").Find("Left").Find("SpecialItems");
        SpecialItem1 = SpecialItems.Find("Special_ItemBtn1");
        SpecialItem2 = SpecialItems.Find("Special_ItemBtn2");
        SpecialItem3 = SpecialItems.Find("Special_ItemBtn3");
        SpecialItems.gameObject.SetActive(true);
        SpecialItem1.gameObject.SetActive(false);
        SpecialItem2.gameObject.SetActive(false);
        SpecialItem3.gameObject.SetActive(false);
        Debug.Log("hello: " + SingletonMono<Managers>.I.UserInfo.UserLevel);
        // Boss
        BossBtn = VillageBtns.FindChild("BossBtn");
        BossBtn.gameObject.SetActive(false);

        VillageHideMenu = _Village.FindChild("Bottom").FindChild("Left").FindChild("HideMenu").FindChild("Menu").gameObject;
        VillageHideMenuBtn = _Village.FindChild("Bottom").FindChild("Left").FindChild("HideMenu").FindChild("HideBtn").GetComponent<UIButton>();

        MonthBtn = _Village.FindChild("top").FindChild("Month").gameObject;
        _MonthBtnData = MonthBtn.transform.FindChild("MonthData").gameObject;
        // MonthData starts hidden; ResetMonthRemainTime controls whether the Month button itself
        // shows.
        _MonthBtnData.SetActive(false);

        _TimeEventBtn = _Village.FindChild("top").FindChild("TimeEvent").gameObject;
        _TimeEventBtnData = _TimeEventBtn.transform.FindChild("TimeEventData").gameObject;
        // Both start hidden; CheckEventTime re-evaluates the button's visibility every village
        // frame.
        _TimeEventBtn.SetActive(false);
        _TimeEventBtnData.SetActive(false);

        _DailyBonus = _Village.FindChild("top").FindChild("dailyBonusTable").gameObject;
        _DailyBana = _DailyBonus.transform.FindChild("dailyBana").gameObject;
        _DailyMasterBana = _DailyBonus.transform.FindChild("dailyMasterBana").gameObject;
        _DailyGold = _DailyBonus.transform.FindChild("dailyGold").gameObject;
        _DailyMasterGold = _DailyBonus.transform.FindChild("dailyMasterGold").gameObject;
        // The table is active but every entry is off until CheckDailyPackageUpodate decides which
        // daily packages to list.
        _DailyBonus.SetActive(true);
        _DailyBana.SetActive(false);
        _DailyMasterBana.SetActive(false);
        _DailyGold.SetActive(false);
        _DailyMasterGold.SetActive(false);

        _BonusBtn = _Village.FindChild("top").FindChild("BonusBtn").gameObject;
        _BonusAniBox = _BonusBtn.transform.FindChild("AnimBox").FindChild("event_box").gameObject;
        _BonusParticle = _BonusBtn.transform.FindChild("New").gameObject;

        MobGauge = transform.FindChild("MonsterGauge");
        _Quests = _Village.FindChild("Quests");

        miniZone = Battle.FindChild("MiniZone").GetComponent<MiniZone>();

        HeroBtns = Battle.FindChild("HeroBtns");

        Hero0 = HeroBtns.FindChild("hero0");
        Hero1 = HeroBtns.FindChild("hero1");
        Hero2 = HeroBtns.FindChild("hero2");
        Hero3 = HeroBtns.FindChild("hero3");

        HeroBuffIcons0 = Hero0.FindChild("BuffIcons");
        HeroBuffIcons1 = Hero1.FindChild("BuffIcons");
        HeroBuffIcons2 = Hero2.FindChild("BuffIcons");
        HeroBuffIcons3 = Hero3.FindChild("BuffIcons");

        _msgBox = Battle.FindChild("Msg").FindChild("MsgBox");
        _textList = _msgBox.FindChild("UITextList");
        _FirstLabel = _msgBox.FindChild("Label").GetComponent<UILabel>();

        // isBattleMsgOpen is still false here, so the box lands at -600 (closed); MsgBoxBtnClick
        // later tweens between 78 and -600.
        Vector3 pos = _msgBox.localPosition;
        pos.x = isBattleMsgOpen ? -158 : -600;
        _msgBox.localPosition = pos;

        _msgBoxBtn = Battle.FindChild("Msg").FindChild("MsgBoxBtn").GetComponent<UIButton>();
        // text_info00 is the closed-state sprite and text_info01 the open one; all three button
        // states use the same sprite so pressing shows no change.
        _msgBoxBtn.normalSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";
        _msgBoxBtn.hoverSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";
        _msgBoxBtn.pressedSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";

        HeroBtn0 = Hero0.FindChild("rotate").FindChild("hero0btn");
        HeroBtn1 = Hero1.FindChild("rotate").FindChild("hero1btn");
        HeroBtn2 = Hero2.FindChild("rotate").FindChild("hero2btn");
        HeroBtn3 = Hero3.FindChild("rotate").FindChild("hero3btn");

        Cancelbtn = HeroBtns.FindChild("cancelbtn");
        Capturebtn = HeroBtns.FindChild("capturebtn");

        skillGauge0 = Hero0.FindChild("SkillBar").GetComponent<UISkillGauge>();
        skillGauge1 = Hero1.FindChild("SkillBar").GetComponent<UISkillGauge>();
        skillGauge2 = Hero2.FindChild("SkillBar").GetComponent<UISkillGauge>();
        skillGauge3 = Hero3.FindChild("SkillBar").GetComponent<UISkillGauge>();

        BattleBottomHUD = pUI.transform.FindChild("BattleBottomHUD");
        AutoBtn = BattleBottomHUD.FindChild("autobtn");
        battleinfobtn = BattleBottomHUD.FindChild("battleinfobtn");
        FastBtn = BattleBottomHUD.FindChild("fastbtn");
        SkipBtn = BattleBottomHUD.FindChild("skipbtn");
        MasterSkills = BattleBottomHUD.FindChild("MasterSkills");
        MasterSkillEmpty = BattleBottomHUD.FindChild("MasterSkillEmpty");

        BattleTalk = transform.FindChild("BattleTalk");
        _BattleSkill = pUI.transform.FindChild("BattleSkill");
        TopHUD = pUI.transform.FindChild("TopHUD");
        TopTorivalHUD = pUI.transform.FindChild("TopTorivalHUD");
        TopRightHUD = pUI.transform.FindChild("TopRightHUD");
        _TextList = _textList.GetComponent<UITextList>();

        GoldEffect = TopHUD.FindChild("GoldEffect");
        CardEffect = TopHUD.FindChild("CardEffect");
        GoldEffect.gameObject.SetActive(false);
        CardEffect.gameObject.SetActive(false);

        // The SkillTest and DebugBtn buttons are present in the layout but start hidden;
        // OnBtnClick still handles them by name.
        TopHUD.FindChild("SkillTest").gameObject.SetActive(false);
        TopHUD.FindChild("DebugBtn").gameObject.SetActive(false);
        Cancelbtn.gameObject.SetActive(false);

        TitleAction.SetActive(false);

        // Must run before UIActiveSetting, which switches on CurrentMapType; in the LobbyLogin
        // scene this is what sets that type.
        SetDefaultScene();

        // Localized labels cannot be written until the text table is loaded, so this coroutine
        // polls for it instead of calling SetUIString directly.
        StartCoroutine(SetAUIString());

        // Also refreshes the capture-count sprite through CheckCountImage.
        VisibleCaptureButton(false);
        UIActiveSetting();

        pos = VillageHideMenu.transform.localPosition;
        pos.x = isBattleMsgOpen ? -240 : -720;
        VillageHideMenu.transform.localPosition = pos;
        // Runs after UIActiveSetting, so even on the Village map type the village panel ends Start
        // hidden until SetVillageVisible(true) is called.
        SetVillageVisible(false);
    }

    /// <summary>
    /// Shows or hides the four hero cards and master skill slots. When it is the player's turn and
    /// cards are being shown, per-slot setup is handed to the mob manager and this returns;
    /// otherwise each card's select state follows whether it is the player's turn.
    /// </summary>
    public void SetBattleVisible(bool bBtns)
    {
        SetSkillSlotEnable(bBtns);
        Hero0.gameObject.SetActive(bBtns);
        Hero1.gameObject.SetActive(bBtns);
        Hero2.gameObject.SetActive(bBtns);
        Hero3.gameObject.SetActive(bBtns);

        bool bMyTurn = Managers.I.Battle.IsHeroTurnCheck;

        if (bMyTurn && bBtns != false)
        {
            Managers.I.Mob.ReSettingHeroBattle(true);
            return;
        }

        SelectBtnEnable(EUtil.MobSlot.ONE, bMyTurn);
        SelectBtnEnable(EUtil.MobSlot.TWO, bMyTurn);
        SelectBtnEnable(EUtil.MobSlot.THREE, bMyTurn);
        SelectBtnEnable(EUtil.MobSlot.FOUR, bMyTurn);
    }
    /// <summary>
    /// Escape-key handler, also reached from the on-screen escape button with bEscape true. Guards
    /// first block input during loading, early quests below level 2, a social login in progress,
    /// tutorials and the PvP intro. Then the first open popup in a fixed priority order is closed,
    /// one per press. Only when none is open does the current map type decide what Back means;
    /// isEscape marks the cases that lead to exiting the app.
    /// </summary>
    public void SetQuit(bool bEscape)
    {
        if (UILoading.GetActive())
            return;

        if (SingletonMono<Managers>.I.Battle.IsQuest)
        {
            if (SingletonMono<Managers>.I.UserInfo.UserLevel < 2)
                return;
        }

        if (Managers.I.FaceBookMgr.isFaceBookLogin)
            return;

        if (UITutorialTalk.GetActive())
            return;

        if (UITutorialTarget.GetActive())
            return;

        if (UIPvpStart.GetActive())
            return;
        //예외
        GameObject stickerEffect = GameObject.Find("StickerEffect");
        // While a sticker effect object exists, escape only closes the item effect (if shown) and
        // is consumed either way.
        if (stickerEffect != null)
        {
            if (UIItemEffect.GetActive())
                UIItemEffect.GetInst().OnEscapeKey();
            return;
        }

        if (UIKickPopup.GetActive())
        {
            UIKickPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UIFocusPopup.GetActive())
        {
            UIFocusPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UIPopup.GetActive())
        {
            UIPopup.GetInst().OnEscapekey();
            return;
        }
        else if (UIMaxLevelPopup.GetActive())
        {
            UIMaxLevelPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UIPopupPiece.GetActive())
        {
            UIPopupPiece.GetInst().OnEscapekey();
            return;
        }
        else if (UIGetJalsanixPopup.GetActive())
        {
            UIGetJalsanixPopup.GetInst().OnEscapekey();
            return;
        }
        else if (UIBuyZemPopup.GetActive())
        {
            UIBuyZemPopup.SetActive(false);
            return;
        }
        else if (UIPopupBossRaidUserList.GetActive())
        {
            UIPopupBossRaidUserList.SetActive(false);
            return;
        }
        else if (UIAgree.GetActive() && UIAgree.GetInst().OnEscapeKey())
        {
            return;
        }
        else if (UIInputPopup.GetActive())
        {
            UIInputPopup.SetActive(false, UIInputPopup.InputType.Coupon);
            return;
        }
        else if (UIExitPopup.GetActive())
        {
            UIExitPopup.SetActive(false);
            return;
        }
        else if (UIMailNoticePopup.GetActive())
        {
            UIMailNoticePopup.SetActive(false, EUtil.MailPostType.Notice, null);
            return;
        }
        else if (UIMailPopup.GetActive())
        {
            UIMailPopup.SetActive(false);
            return;
        }
        else if (UIChat.GetActive())
        {
            UIChat.SetActive(false, false);
            return;
        }
        else if (UIDeckPopup.GetActive())
        {
            UIDeckPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UISellCheckPopup.GetActive())
        {
            UISellCheckPopup.SetActive(false, UISellCheckPopup.PType.Check1, 0, 0, 0, 0, 0);
            return;
        }
        else if (UISellPopup.GetActive())
        {
            UISellPopup.SetActive(false);
            return;
        }
        else if (UIStickerOptionPopup.GetActive())
        {
            UIStickerOptionPopup.SetActive(false, null);
            return;
        }
        else if (UIStickerPopup.GetActive())
        {
            UIStickerPopup.SetActive(false, null);
            return;
        }
        else if (UINickPopup.GetActive())
        {
            UINickPopup.SetActive(false, 1, 0);
            return;
        }
        else if (UIRewardPopup.GetActive())
        {
            UIRewardPopup.SetActive(false, UIRewardPopup.RewardRecvType.None, -1, null, -1, -1);
            return;
        }
        else if (UIPvpEndPopup.GetActive())
        {
            UIPvpEndPopup.SetActive(false);
            return;
        }
        else if (UIEventPopup.GetActive())
        {
            UIEventPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UIPvpRewardPopup.GetActive())
        {
            UIPvpRewardPopup.SetActive(false);
            return;
        }
        else if (UITutorialTalk.GetActive())
        {
            UITutorialTalk.GetInst().OnEscapeKey();
            return;
        }
        else if (UIAssignmentPopup.GetActive())
        {
            UIAssignmentPopup.SetActive(false);
            return;
        }
        else if (UITutorialPopup.GetActive())
        {
            UITutorialPopup.GetInst().OnEscapeKey();
            return;
        }
        else if (UIDungeonRotateHelpPopup.GetActive())
        {
            UIDungeonRotateHelpPopup.SetActive(false);
            return;
        }
        else if (UIQuestionPopup.GetActive())
        {
            UIQuestionPopup.SetActive(false);
            return;
        }
        else if (UICrossShock.GetActive())
        {
            UICrossShock.SetActive(false);
            return;
        }
        else if (UITutorialDescPopup.GetActive())
        {
            UITutorialDescPopup.SetActive(false);
            return;
        }
        else if (UIBanner.GetActive())
        {
            UIBanner.GetInst().OnEscapeKey();
            return;
        }
        else if (UIReviewPopup.GetActive())
        {
            UIReviewPopup.SetActive(false);
            return;
        }
        else if (UIOption.GetActive())
        {
            UIOption.GetInst().OnEscapekey();
            return;
        }
        else if (UIPopupInfo.GetActive())
        {
            UIPopupInfo.SetActive(false, UIPopupInfo.InfoState.My, UICardList.SlotState.None, -1, -1, null);
            return;
        }
        else if (UIPopupInfo2.GetActive())
        {
            UIPopupInfo2.GetInst().OnEscapekey();
            return;
        }
        else if (UIQuickBattlePopup.GetActive())
        {
            UIQuickBattlePopup.SetActive(false);
            return;
        }
        else if (UIGuildBattleReward.GetActive())
        {
            UIGuildBattleReward.SetActive(false, null);
            return;
        }
        else if (UICardMoreInfoPopup.GetActive())
        {
            UICardMoreInfoPopup.SetActive(false, null);
            return;
        }
        else if (UIPvpWait.GetActive())
        {
            UIPvpWait.GetInst().OnEscapekey();
            return;
        }
        else if (UIPvpAISelect.GetActive())
        {
            UIPvpAISelect.GetInst().OnEscapekey();
            return;
        }
        else if (UIFriendFind.GetActive())
        {
            UIFriendFind.SetActive(false);
            return;
        }
        else if (UIShopBuyPopup.GetActive())
        {
            UIShopBuyPopup.SetActive(false);
            return;
        }
        else if (UIHeroBookTeamEffectView.GetActive())
        {
            UIHeroBookTeamEffectView.SetActive(false, UIHeroBookTeamEffectView.TeamEffectOpenType.CanUseEffect);
            return;
        }
        else if (UIPopupDataList.GetActive())
        {
            UIPopupDataList.SetActive(false, UIPopupDataList.PopupType.MasterEntrust, EUtil.PopType.Decide, string.Empty, string.Empty, "OK", "YES", "NO");
            return;
        }
        else if (UITimeBonus.GetActive())
        {
            UITimeBonus.SetActive(false);
            return;
        }

        bool isEscape = false;
        switch (SingletonMono<Managers>.I.Map.CurrentMapType)
        {
            // On the title loading screen, the loading UI decides whether escape should lead to
            // exit.
            case EUtil.MapType.LobbyLoading:
                if (UITitleLoading.GetActive())
                { isEscape = UITitleLoading.GetInst().OnEscapekey(); }
                break;
            // On the login map, escape always leads to exit handling.
            case EUtil.MapType.LobbyLogin:
                isEscape = true;
                break;
            case EUtil.MapType.LobbyNickName:
                if (UIStartSetting.GetActive())
                { isEscape = UIStartSetting.GetInst().OnEscapekey(); }
                break;
            // In the guild battle lobby, escape only steps back one menu and never exits.
            case EUtil.MapType.LobbyGuildBattle:
                if (CFunc.GetUICM() != null)
                { CFunc.GetUICM().BackMenu(); }
                break;
            case EUtil.MapType.LobbyMain:
                // In the main lobby, a stacked menu is popped first; escape reaches the exit path
                // only when the stack is empty.
                if (CFunc.GetUICM().IsInStackMenu)
                { CFunc.GetUICM().BackMenu(); }
                else
                { isEscape = true; }
                break;

            case EUtil.MapType.BossRaid:
                if (UIBossRaidResult.GetActive())
                    UIBossRaidResult.GetInst().OnEscapekey();
                else
                    GameMenu();
                break;
            case EUtil.MapType.BattleZone:
                // After a zone is cleared while the main camera's clear animation plays, escape
                // skips that animation straight to its result event and does nothing else.
                if (CFunc.CheckZoneClear())
                {
                    GameObject mainCamObj = Camera.main.gameObject;
                    if (mainCamObj.GetComponent<Animation>().isPlaying)
                    {
                        mainCamObj.GetComponent<Animation>().Stop();
                        mainCamObj.GetComponent<CameraEvent>().ResultEvent();
                        break;
                    }
                }

                if (UIGiveupPopup.GetActive())
                { UIGiveupPopup.SetActive(false); }
                else if (UIBattleInfoDetail.GetActive())
                { UIBattleInfoDetail.SetActive(false); }
                else if (UIBattleInfo.GetActive())
                { UIBattleInfo.GetInst().OnEscapekey(); }
                else if (UIBattleResult.GetActive())
                { UIBattleResult.GetInst().OnEscapekey(); }
                else if (UIResult.GetActive())
                { UIResult.GetInst().OnEscapekey(); }
                else if (UIResultPiece.GetActive())
                { UIResultPiece.GetInst().OnEscapekey(); }
                else if (UIPvpResult.GetActive())
                { UIPvpResult.GetInst().OnEscapeKey(); }
                else if (CFunc.GetUICM().IsInStackMenu)
                { CFunc.GetUICM().BackMenu(); }
                else if (BattleReset.gameObject.activeSelf)
                { ExitGame(false); }
                else
                { GameMenu(); }
                break;
            case EUtil.MapType.Village:
                if (UITalk.GetActive())
                { UITalk.GetInst().OnEscapekey(); }
                else if (UIQuestResult.GetActive())
                { UIQuestResult.GetInst().OnEscapekey(); }
                else if (CFunc.GetUICM().IsInStackMenu)
                { CFunc.GetUICM().BackMenu(); }
                else
                { isEscape = true; }
                break;
        }

        // isEscape is set only by the lobby, login and village branches when nothing else consumed
        // the key.
        if (isEscape == true)
        {
            if (bEscape)
                UIExitPopup.SetActive(true);
            else
            {
                // With a logged-in user ID, an exit save request is sent and the app is not quit
                // here; without one the app quits directly.
                if (!SingletonMono<Managers>.I.UserInfo.UserID.Equals(string.Empty))
                    SingletonMono<Managers>.I.Web.SendExitUserInfoSave(SingletonMono<Managers>.I.UserInfo.UserID);
                else
                    Application.Quit();
            }
        }
    }

    /// <summary>
    /// Returns false while the wipe/reset panel or any battle, piece, PvP or boss-raid result
    /// screen is up, and true otherwise.
    /// </summary>
    public bool IsCanBattleFocusAtive()
    {
        if (BattleReset.gameObject.activeSelf || UIBattleResult.GetActive() || UIResult.GetActive() || UIResultPiece.GetActive() || UIPvpResult.GetActive() || UIBossRaidResult.GetActive())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses Unity's loaded scene name; only the LobbyLogin scene sets the map type here, other
    /// scenes keep whatever value the map manager already holds.
    /// </summary>
    void SetDefaultScene()
    {
        string strMapName = Application.loadedLevelName;

        if (strMapName.Equals("LobbyLogin"))
        {
            SingletonMono<Managers>.I.Map.CurrentMapType = EUtil.MapType.LobbyLogin;
        }
    }

    /// <summary>
    /// Waits 0.5 s, then checks the text-loaded flag. If it is not ready, a fresh copy of this
    /// coroutine is started and this one ends, so it polls every half second until SetUIString runs
    /// once. WaitForSeconds uses scaled time, so a time scale of 0 stalls the polling.
    /// </summary>
    IEnumerator SetAUIString()
    {
        yield return new WaitForSeconds(0.5f);
        if (SingletonMono<Managers>.I.ReadData.Text_UI)
        {
            SetUIString();
            yield break;
        }
        else
        {
            StartCoroutine(SetAUIString());
            yield break;
        }
    }


    /// <summary>
    /// This writes localized text into the battle reset panel, the skill buttons, the battle-info
    /// button and the tournament wait label. The cost label shows EtcData.DungeonReplayJalsanix, the
    /// same amount OnBtnClick checks on Play.
    /// </summary>
    public void SetUIString()
    {
        // 리셋 창
        Transform rBottom = BattleReset.FindChild("Bottom");
        Transform playbtn = rBottom.FindChild("Play");
        playbtn.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_4");
        playbtn.FindChild("JalsanixCount").FindChild("Count").GetComponent<UILabel>().text = EtcData.DungeonReplayJalsanix.ToString();
        rBottom.FindChild("Giveup").FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_6");
        rBottom.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_7");
        Transform rDetail = BattleReset.FindChild("Detail");
        rDetail.FindChild("Labelgold").GetComponent<UILabel>().text = LangData.Get("Text_1116");
        rDetail.FindChild("Labelexp").GetComponent<UILabel>().text = LangData.Get("Text_9");
        rDetail.FindChild("Labelcard").GetComponent<UILabel>().text = LangData.Get("Text_1118");
        rDetail.FindChild("Labelitem").GetComponent<UILabel>().text = LangData.Get("Text_1119");
        rDetail.FindChild("not").GetComponent<UILabel>().text = LangData.Get("Text_12");
        SkipBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_15");
        // BattleSkill_Text
        Transform battleSkill_Text = _BattleSkill.FindChild("skills");
        // The three TextCanUse labels all use the same locked-state text; SettingSkillVisible
        // shows or hides them by changing their depth.
        battleSkill_Text.FindChild("Attackbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_0");
        battleSkill_Text.FindChild("defencebtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1");
        battleSkill_Text.FindChild("skill0btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_2");
        battleSkill_Text.FindChild("skill1btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_3");
        battleSkill_Text.FindChild("Attackbtn").FindChild("TextCanUse").GetComponent<UILabel>().text = LangData.Get("Text_735");
        battleSkill_Text.FindChild("skill0btn").FindChild("TextCanUse").GetComponent<UILabel>().text = LangData.Get("Text_735");
        battleSkill_Text.FindChild("skill1btn").FindChild("TextCanUse").GetComponent<UILabel>().text = LangData.Get("Text_735");
        // battleinfobtn_text
        battleinfobtn.FindChild("label").GetComponent<UILabel>().text = LangData.Get("Text_664");
        // Tournament_Text
        TopTorivalHUD.FindChild("WaitTurn").GetComponent<UILabel>().text = LangData.Get("Text_1246");
    }

    /// <summary>
    /// Calls SetActive only when the object is not already in the target state; ActiveTrue does the
    /// same for activation.
    /// </summary>
    public void ActiveFalse(GameObject Temp)
    {
        if (Temp.activeSelf)
        {
            Temp.SetActive(false);
        }
    }

    public void ActiveTrue(GameObject Temp)
    {
        if (!Temp.activeSelf)
        {
            Temp.SetActive(true);
        }
    }

    /// <summary>
    /// Besides the black backdrop, this toggles the fast and auto buttons opposite to it and resets
    /// both master skill slots to show their texture with the count "1", whatever isVisible is.
    /// </summary>
    public void SetBlackBg(bool isVisible)
    {
        blackBg.SetActive(isVisible);
        FastBtn.gameObject.SetActive(!isVisible);
        AutoBtn.gameObject.SetActive(!isVisible);

        var Master0 = MasterSkills.FindChild("skillbtn0");
        var Master1 = MasterSkills.FindChild("skillbtn1");
        Master0.FindChild("Texture").gameObject.SetActive(true);
        Master0.FindChild("Cnt").GetComponent<UILabel>().text = "1";
        Master1.FindChild("Texture").gameObject.SetActive(true);
        Master1.FindChild("Cnt").GetComponent<UILabel>().text = "1";
    }

    public void SetSkipTutorialBtn(bool isVisible)
    {
        skip.SetActive(isVisible);
    }

    /// <summary>
    /// Hides every major panel group first, so each map-type branch only has to turn on what it
    /// needs; calling it again always resets the layout from scratch.
    /// </summary>
    public void UIActiveSetting()
    {
        ActiveFalse(Battle.gameObject);
        ActiveFalse(_BattleSkill.gameObject);
        ActiveFalse(TopHUD.gameObject);
        ActiveFalse(TopRightHUD.gameObject);
        ActiveFalse(_Village.gameObject);
        ActiveFalse(BattleReset.gameObject);
        ActiveFalse(BattleTalk.gameObject);
        ActiveFalse(TopTorivalHUD.gameObject);
        ActiveFalse(BattleBottomHUD.gameObject);
        ActiveFalse(blackBg);
        ActiveFalse(_topInfos.gameObject);

        switch (SingletonMono<Managers>.I.Map.CurrentMapType)
        {
            case EUtil.MapType.Scene:
                break;
            case EUtil.MapType.LobbyLogin:
                SetActiveNpcQuest(false);
                break;
            case EUtil.MapType.LobbyNickName:
                SetActiveNpcQuest(false);
                break;
            case EUtil.MapType.LobbyMain:
                break;
            case EUtil.MapType.BattleZone:
                // Until tutorial step 1 is cleared, battle starts under the black backdrop.
                if (!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(1))
                {
                    ActiveTrue(blackBg);
                }

                // Clears the battle message log and its first line so text from a previous battle
                // does not carry over.
                _textList.FindChild("Label").GetComponent<UILabel>().text = "";
                TextList.Clear();
                _msgBox.FindChild("Label").GetComponent<UILabel>().text = "";
                ActiveTrue(Battle.gameObject);

                ActiveTrue(TopHUD.gameObject);
                ActiveTrue(TopRightHUD.gameObject);
                ActiveTrue(HeroBtns.gameObject);
                ActiveTrue(BattleBottomHUD.gameObject);
                SettingBattleZoneUI();

                ActiveTrue(AutoBtn.gameObject);
                ActiveTrue(FastBtn.gameObject);
                ActiveTrue(MobGauge.gameObject);
                ActiveTrue(battleinfobtn.gameObject);

                ActiveFalse(SkipBtn.gameObject);
                ActiveFalse(Capturebtn.gameObject);
                ActiveFalse(MasterSkillEmpty.gameObject);
                SetVisibleTop(true);
                // The mini-zone map appears only in dungeon battles, and the element icon only
                // when the ShowPropertyEffect option equals 1.
                if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
                {
                    ActiveTrue(miniZone.gameObject);
                    TopHUD.FindChild("Element").gameObject.SetActive(CFunc.GetOption().gameOption.ShowPropertyEffect == 1);
                }
                else
                {
                    ActiveFalse(miniZone.gameObject);
                    TopHUD.FindChild("Element").gameObject.SetActive(false);
                }

                // Real-time PvP forces auto off and fast on and locks both buttons; AI PvP and
                // guild battles restore the player's saved global settings. All of these show the
                // empty master-skill placeholder and hide the top HUD.
                if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp ||
                    SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
                {
                    if (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
                    {
                        CFunc.isAuto = false;
                        CFunc.isfast = true;
                        AutoButtonEnabled(false);
                        FastButtonEnabled(false);
                    }
                    else
                    {
                        CFunc.isAuto = CFunc.isGlobalAuto;
                        CFunc.isfast = CFunc.isGlobalFast;
                        AutoButtonEnabled(true);
                        FastButtonEnabled(true);
                    }
                    ActiveTrue(MasterSkillEmpty.gameObject);
                    ActiveFalse(Capturebtn.gameObject);
                    ActiveFalse(MasterSkills.gameObject);
                    ActiveFalse(TopHUD.gameObject);
                }
                else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon && SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Normal)
                {
                    // In normal dungeons the capture button appears only when the user's isCapture
                    // flag is set.
                    if (SingletonMono<Managers>.I.UserInfo.isCapture)
                    {
                        ActiveTrue(Capturebtn.gameObject);
                    }
                    ActiveTrue(MasterSkills.gameObject);

                    // Before tutorial step 1 is cleared, auto and fast are forced off for this
                    // battle without changing the saved globals.
                    if (!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(1))
                    {
                        CFunc.isAuto = false;
                        CFunc.isfast = false;
                    }
                    else
                    {
                        CFunc.isAuto = CFunc.isGlobalAuto;
                        CFunc.isfast = CFunc.isGlobalFast;
                    }

                    AutoButtonEnabled(true);
                    FastButtonEnabled(true);

                    ActiveTrue(MasterSkills.gameObject);
                }
                else
                {
                    CFunc.isAuto = CFunc.isGlobalAuto;
                    CFunc.isfast = CFunc.isGlobalFast;
                    AutoButtonEnabled(true);
                    FastButtonEnabled(true);
                    ActiveTrue(MasterSkills.gameObject);
                }

                // Applies the isfast and isAuto values chosen above: SettingFast sets
                // Time.timeScale and the sprite, SettingAutoButton only the sprite. Both must run
                // after the branches assign those flags.
                SettingFast();
                SettingAutoButton();

                // Runs after every battle-type branch, so for an uncleared tutorial it overrides
                // any earlier ActiveTrue and leaves the top HUDs, auto, fast, battle-info and
                // message buttons hidden.
                if (!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(1))
                {
                    ActiveFalse(TopHUD.gameObject);
                    ActiveFalse(TopRightHUD.gameObject);
                    ActiveFalse(AutoBtn.gameObject);
                    ActiveFalse(FastBtn.gameObject);
                    ActiveFalse(Battleinfobtn.gameObject);
                    ActiveFalse(_msgBoxBtn.gameObject);
                    TopHUD.FindChild("Element").gameObject.SetActive(false);
                }
                break;
            // Boss raids restore only the fast setting; auto is not touched here.
            case EUtil.MapType.BossRaid:
                ActiveTrue(TopRightHUD.gameObject);
                ActiveFalse(MasterSkills.gameObject);
                ActiveFalse(miniZone.gameObject);
                TopHUD.FindChild("Element").gameObject.SetActive(false);
                CFunc.isfast = CFunc.isGlobalFast;
                SettingFast();
                break;
            case EUtil.MapType.Village:
                // Shows a one-second black screen on village entry, then the top info bar, the
                // village panel and the last-chat strip, requests the limited product list and
                // fills the special-item slots.
                StartCoroutine(BlackScreenStopper());
                ActiveTrue(_topInfos.gameObject);
                ActiveTrue(_Village.gameObject);
                ActiveTrue(LastChatbg.gameObject);

                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
                SingletonMono<Managers>.I.Web.SendLimitProductList();
                StartCoroutine(SetupSpecialItems());
                break;
        }
    }

    /// <summary>
    /// SetBlackBg also hides fast/auto while the screen is black and restores them after. The
    /// one-second wait runs in scaled time, so it lasts longer at speeds below 1 and never ends at
    /// 0.
    /// </summary>
    IEnumerator BlackScreenStopper()
    {
        SetBlackBg(true);
        yield return new WaitForSeconds(1.0f);
        SetBlackBg(false);
    }

    /// <summary>
    /// Does nothing when the chat queue is empty; otherwise CFunc writes the latest queued chat
    /// into the village's last-chat background.
    /// </summary>
    public void SetLastChat()
    {
        if (CFunc.ChatQueueCount() > 0)
        {
            CFunc.LastChatQueue(LastChatbg);
        }
    }

    /// <summary>
    /// Writes localized labels into the village buttons and hide menu. It then applies the level
    /// locks on hide-menu entries, refreshes the top info values and profile, updates the monthly
    /// button and requests the limited product list.
    /// </summary>
    public void SetVillageString()
    {
        DungeonBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_18");
        PieceDungeonBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_448");

        if (CFunc.GetDeviceLanguage() == EUtil.Language.Korean)
            _Village.FindChild("Bottom").FindChild("Right").FindChild("CallHomeBtn").gameObject.SetActive(false);
        else
            _Village.FindChild("Bottom").FindChild("Right").FindChild("CallHomeBtn").gameObject.SetActive(false);

        Transform VillageBtns = _Village.FindChild("btns");
        VillageBtns.FindChild("InvenBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_419");
        VillageBtns.FindChild("StoreBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_20");
        VillageBtns.FindChild("PvpBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_21");
        VillageBtns.FindChild("TraningBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_22");
        VillageBtns.FindChild("SpecialShopBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_588");
        VillageBtns.FindChild("DayBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_24");
        VillageBtns.FindChild("MailBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_25");
        VillageBtns.FindChild("BossListBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_26");
        VillageBtns.FindChild("MyBossBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_27");
        VillageBtns.FindChild("GuildBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_28");

        VillageHideMenu.transform.FindChild("EventBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_178");
        VillageHideMenu.transform.FindChild("Achievebtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1006");     //도전도감
        VillageHideMenu.transform.FindChild("Friendbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1003");
        VillageHideMenu.transform.FindChild("Myherobtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_19");
        VillageHideMenu.transform.FindChild("StickerBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker"); //스티커 북

        LevelCheckVillageHideMenuBtns();

        _topInfos.SetValueUpdate();
        _topInfos.SetProfileUpdate();

        ResetMonthRemainTime();
        SingletonMono<Managers>.I.Web.SendLimitProductList();
    }

    /// <summary>
    /// My-hero, friend and achievement entries appear only from user level 4; below that they are
    /// hidden even if other code turned them on.
    /// </summary>
    public void LevelCheckVillageHideMenuBtns()
    {
        VillageHideMenu.transform.FindChild("Myherobtn").gameObject.SetActive((SingletonMono<Managers>.I.UserInfo.UserLevel >= 4));
        VillageHideMenu.transform.FindChild("Friendbtn").gameObject.SetActive((SingletonMono<Managers>.I.UserInfo.UserLevel >= 4));
        VillageHideMenu.transform.FindChild("Achievebtn").gameObject.SetActive((SingletonMono<Managers>.I.UserInfo.UserLevel >= 4));
    }

    /// <summary>
    /// Shows or hides the village boss button; title and boss name are written only when showing,
    /// so hiding leaves the old text in place.
    /// </summary>
    public void BossBtnVisible(bool visible, string szName)
    {
        BossBtn.gameObject.SetActive(visible);

        if (visible)
        {
            BossBtn.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_29");
            BossBtn.FindChild("LabeName").GetComponent<UILabel>().text = szName;
        }
    }

    /// <summary>
    /// Receives the formatted countdown that BossRaidTime produces each tick.
    /// </summary>
    public void SetBossTime(string sz)
    {
        Transform VillageBtns = _Village.FindChild("btns");
        BossBtn.FindChild("Label").GetComponent<UILabel>().text = sz;
    }

    /// <summary>
    /// Null check allows calls before Start has cached the village. Showing the panel also
    /// refreshes every red "New" dot.
    /// </summary>
    public void SetVillageVisible(bool visible)
    {
        if (_Village != null)
        {
            _Village.gameObject.SetActive(visible);

            if (visible)
            {
                this.SetNewVillageMenuCheck();
            }
        }
    }

    /// <summary>
    /// Recomputes the red "New" dots on village buttons. Each check sits behind a level threshold
    /// matching the lock in VillageBtnClick (mail 2, store 4, day 6, hero collection and piece
    /// dungeon 8, boss list 10, PvP 12); below its threshold a dot is left as it was.
    /// </summary>
    public void SetNewVillageMenuCheck()
    {
        Transform VillageBtns = _Village.FindChild("btns");

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 2 && SingletonMono<Managers>.I.UserInfo.UserLevel <= 8)
            DungeonBtn.transform.FindChild("New").gameObject.SetActive(true);
        else
            DungeonBtn.transform.FindChild("New").gameObject.SetActive(true);

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 2)
        {
            bool mailReddotOn = false;

            // The first true source wins: the new-post flag, then any friendship, random-box or
            // gift post, then any notice post whose gift is not yet claimed.
            if (SingletonMono<Managers>.I.UserInfo.IsNewPost)
            {
                mailReddotOn = true;
            }
            else if (SingletonMono<Managers>.I.MailMgr.friendShipPost != null && SingletonMono<Managers>.I.MailMgr.friendShipPost.Count > 0)
            {
                mailReddotOn = true;
            }
            else if (SingletonMono<Managers>.I.MailMgr.randomBoxPost != null && SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count > 0)
            {
                mailReddotOn = true;
            }
            else if (SingletonMono<Managers>.I.MailMgr.giftPost != null && SingletonMono<Managers>.I.MailMgr.giftPost.Count > 0)
            {
                mailReddotOn = true;
            }
            else if (SingletonMono<Managers>.I.MailMgr.noticePost != null)
            {
                for (int i = 0; i < SingletonMono<Managers>.I.MailMgr.noticePost.Count; i++)
                {
                    if (!SingletonMono<Managers>.I.MailMgr.noticePost[i].IsGetGift)
                    {
                        mailReddotOn = true;
                        break;
                    }
                }
            }

            VillageBtns.FindChild("MailBtn").FindChild("New").gameObject.SetActive(mailReddotOn);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
        {
            VillageBtns.FindChild("StoreBtn").FindChild("New").gameObject.SetActive(false);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 6)
        {
            VillageBtns.FindChild("DayBtn").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.DailyJoinCount < SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 8)
        {
            bool herocollectionReddotOn = false;
            // Walks keys 0..Count-1 through TryGetValue, so missing keys are skipped. The dot
            // lights if any recipe's required piece count is met; for example, RequirValues 30
            // with 30 pieces owned lights it.
            for (int i = 0; i < TrainingProductionData.I.TrainingProductionInfos.Count; i++)
            {
                TrainingProductionData.TrainingProductionInfo trInfo;
                if (TrainingProductionData.I.TrainingProductionInfos.TryGetValue(i, out trInfo))
                {
                    MobData.MobInfo mInfo = MobData.I.GetMobInfo(trInfo.MobIndex).Value;
                    int haveValue = SingletonMono<Managers>.I.UserInfo.GetBookHeroPieceCnt(mInfo.Index);

                    if (haveValue >= trInfo.RequirValues)
                    {
                        herocollectionReddotOn = true;
                        break;
                    }
                }
            }
            VillageBtns.FindChild("InvenBtn").FindChild("New").gameObject.SetActive(herocollectionReddotOn);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 8)
        {
            // Counts piece dungeons joined at least 3 times and clears the dot once three such
            // dungeons are found; join counts of 3, 1, 3, 3 reach the third at the fourth entry.
            // PDungeonInfo is indexed with the same i, so it must hold at least as many entries as
            // DungeonInfos.
            bool pieceDungeonReddotOn = true;

            int currentClearLevelCount = 0;
            for (int i = 0; i < PieceDungeonData.I.DungeonInfos.Count; i++)
            {
                int currentJoinCount = SingletonMono<Managers>.I.UserInfo.PDungeonInfo[i].JoinCount;
                int maxJoinCount = SingletonMono<Managers>.I.UserInfo.PDungeonInfo[i].MaxJoinCount;
                if (currentJoinCount >= 3)
                    currentClearLevelCount++;

                if (currentClearLevelCount == 3)
                {
                    pieceDungeonReddotOn = false;
                    break;
                }
            }
            PieceDungeonBtn.transform.FindChild("New").gameObject.SetActive(pieceDungeonReddotOn);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 10)
        {
            VillageBtns.FindChild("BossListBtn").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.IsNewFriendRaid || CFunc.eBossRaidState == EUtil.BossRaidState.Reward);
        }

        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 12)
        {
            VillageBtns.FindChild("PvpBtn").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.IsPvPCount);
        }

        // The training dot has no level gate.
        VillageBtns.FindChild("TraningBtn").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.IsNewHero());


        // The hide-menu toggle shows a dot if either inner entry (friend requests or achievement
        // rewards) has one, so the player sees it while the menu is closed.
        VillageHideMenuBtn.transform.FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.IsRequestFriend || AchievementData.I.IsHaveAchievementReward());
        VillageHideMenu.transform.FindChild("Friendbtn").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.IsRequestFriend);
        VillageHideMenu.transform.FindChild("Achievebtn").FindChild("New").gameObject.SetActive(AchievementData.I.IsHaveAchievementReward());
    }

    /// <summary>
    /// Reaches the gold and mob buttons through CFunc.GetHUDC() rather than through this object's
    /// own fields.
    /// </summary>
    public void SetVisibleTop(bool isVisible)
    {
        CFunc.GetHUDC().GetTopHUD("goldbtn").SetActive(isVisible);
        CFunc.GetHUDC().GetTopHUD("mobbtn").SetActive(isVisible);
    }

    public void SettingBattleZoneUI()
    {
        CFunc.GetHUDC().GetTopHUD("goldbtn").transform.FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.Battle.PlayGold);
        // The mob button shows how many heroes have dropped in this battle so far.
        CFunc.GetHUDC().GetTopHUD("mobbtn").transform.FindChild("Label").GetComponent<UILabel>().text = Managers.I.Mob.NowBattleDropHero.Count.ToString();
    }

    /// <summary>
    /// Fills the tournament header. Win markers Win1..Win4 appear up to the number of rounds in the
    /// current tournament and start with the unlit sprite; WinSetting later lights the won ones.
    /// With 3 rounds, Win1..Win3 show and Win4 hides.
    /// </summary>
    public void SettingTournamentUI()
    {
        // Player Info 세팅
        TopTorivalHUD.gameObject.SetActive(true);
        TopTorivalHUD.FindChild("Timer").gameObject.SetActive(false);
        TopTorivalHUD.FindChild("Limit").gameObject.SetActive(false);
        Transform PlayerInfo = TopTorivalHUD.FindChild("PlayerInfo");

        PlayerInfo.FindChild("Name").GetComponent<UILabel>().text = "LV" + SingletonMono<Managers>.I.UserInfo.UserLevel + " " + SingletonMono<Managers>.I.UserInfo.NickName;
        MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex).Value;
        Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfo.Texture);
        if (texture)
            PlayerInfo.FindChild("picture").GetComponent<UITexture>().mainTexture = texture;

        for (int i = 1; i <= 4; i++)
        {
            Transform WinInfo = PlayerInfo.FindChild(string.Format("Win{0}", i));
            if (i <= SingletonMono<Managers>.I.Map.CurrentTourment.Value.Count)
            {
                WinInfo.gameObject.SetActive(true);
                WinInfo.GetComponent<UISprite>().spriteName = "chack_win_00";
            }
            else
            {
                WinInfo.gameObject.SetActive(false);
            }
        }

        // Enemy Info 세팅
        Transform EnemyInfo = TopTorivalHUD.FindChild("EnemyInfo");

        // The enemy side uses the map's NPC index as a master-data index for both name and
        // portrait.
        MasterData.MasterInfo em = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
        EnemyInfo.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(em.Name);
        texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, em.Texture);
        if (texture)
            EnemyInfo.FindChild("picture").GetComponent<UITexture>().mainTexture = texture;

        for (int i = 1; i <= 4; i++)
        {
            Transform WinInfo = EnemyInfo.FindChild(string.Format("Win{0}", i));
            if (i <= SingletonMono<Managers>.I.Map.CurrentTourment.Value.Count)
            {
                WinInfo.gameObject.SetActive(true);
                WinInfo.GetComponent<UISprite>().spriteName = "chack_win_00";
            }
            else
            {
                WinInfo.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Treats enemy 0 as the raid boss and returns silently if no enemies are loaded yet. Showing
    /// adds the skip button, replaces battle info with the empty master-skill placeholder and locks
    /// auto.
    /// </summary>
    public void SettingBossRaidUI(bool visible)
    {
        if (visible)
        {
            if (SingletonMono<Managers>.I.Mob.NowBattleEnemyList.Count == 0)
            {
                return;
            }

            Body boss = SingletonMono<Managers>.I.Mob.NowBattleEnemyList[0];

            UIBossMobInfo.SetActive(true, boss);
            UIBossRaidInfo.SetActive(true);

            ActiveTrue(BattleBottomHUD.gameObject);
            ActiveTrue(SkipBtn.gameObject);
            ActiveFalse(battleinfobtn.gameObject);
            ActiveTrue(MasterSkillEmpty.gameObject);
            AutoButtonEnabled(false);
        }
        else
        {
            UIBossRaidInfo.SetActive(false);
            UIMobInfo.AtiveFalse();
        }
    }

    /// <summary>
    /// Same header as the tournament, but with two win markers fixed for a best-of-three. The
    /// opponent's level and nickname come from the other user's data, while the portrait still uses
    /// the map NPC's master entry. The won markers are then lit through WinSetting.
    /// </summary>
    public void SettingPvpUI()
    {
        // Player Info 세팅
        TopTorivalHUD.gameObject.SetActive(true);
        TopTorivalHUD.FindChild("Timer").gameObject.SetActive(false);
        TopTorivalHUD.FindChild("Limit").gameObject.SetActive(false);
        Transform PlayerInfo = TopTorivalHUD.FindChild("PlayerInfo");
        PlayerInfo.FindChild("Name").GetComponent<UILabel>().text = "LV" + SingletonMono<Managers>.I.UserInfo.UserLevel + " " + SingletonMono<Managers>.I.UserInfo.NickName;
        MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex).Value;
        Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfo.Texture);
        if (texture)
            PlayerInfo.FindChild("picture").GetComponent<UITexture>().mainTexture = texture;

        for (int i = 1; i <= 4; i++)
        {
            Transform WinInfo = PlayerInfo.FindChild(string.Format("Win{0}", i));
            if (i <= 2)
            {
                WinInfo.gameObject.SetActive(true);
                WinInfo.GetComponent<UISprite>().spriteName = "chack_win_00";
            }
            else
            {
                WinInfo.gameObject.SetActive(false);
            }
        }

        // Enemy Info 세팅
        Transform EnemyInfo = TopTorivalHUD.FindChild("EnemyInfo");
        EnemyInfo.FindChild("Name").GetComponent<UILabel>().text = "Lv." + SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.level.ToString() + " " + SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.nickname;

        MasterData.MasterInfo em = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
        texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, em.Texture);
        if (texture)
            EnemyInfo.FindChild("picture").GetComponent<UITexture>().mainTexture = texture;

        for (int i = 1; i <= 4; i++)
        {
            Transform WinInfo = EnemyInfo.FindChild(string.Format("Win{0}", i));
            if (i <= 2)
            {
                WinInfo.gameObject.SetActive(true);
                WinInfo.GetComponent<UISprite>().spriteName = "chack_win_00";
            }
            else
            {
                WinInfo.gameObject.SetActive(false);
            }
        }

        CFunc.GetHUDC().WinSetting(true, SingletonMono<Managers>.I.Battle.TournamentWinHero);
        CFunc.GetHUDC().WinSetting(false, SingletonMono<Managers>.I.Battle.TournamentWinEnemy);
    }

    /// <summary>
    /// Switches markers Win1..WiniNum to the lit sprite and leaves higher ones as they are. iNum
    /// must not exceed the number of Win children (four in the layout); 0 changes nothing.
    /// </summary>
    public void WinSetting(bool isPlayer, int iNum)
    {
        Transform tTemp = null;
        if (!isPlayer)
        {
            tTemp = TopTorivalHUD.FindChild("EnemyInfo");
        }
        else
        {
            tTemp = TopTorivalHUD.FindChild("PlayerInfo");
        }

        for (int i = 1; i <= iNum; i++)
        {
            tTemp.FindChild(string.Format("Win{0}", i)).GetComponent<UISprite>().spriteName = "chack_win_01";
        }
    }

    /// <summary>
    /// _UICamera is set in Start, so this skips frames where that lookup failed.
    /// </summary>
    void Update()
    {
        if (_UICamera)
        {

            // Gauges are refreshed every frame in battle UI mode because HP and skill points
            // change outside this class.
            if (CFunc.eUIMode == EUtil.UIMode.Battle)
            {
                UIGaugeApply();
                UITotalGaugeApply();
            }

            if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.Village)
            {

                // While a raid is active the countdown ticks; otherwise the my-boss button is kept
                // hidden.
                if (CFunc.eBossRaidState != EUtil.BossRaidState.None)
                    BossRaidTime();
                else
                {
                    if (MyBossRaidBtn.gameObject.activeSelf)
                        MyBossRaidBtn.gameObject.SetActive(false);
                }

                CheckEventTime();
            }
        }
    }

    /// <summary>
    /// Decides which daily packages the village table lists. A product counts as enabled only if it
    /// is on sale, uses the DayOnlyone constraint, is present in the shop and has ResetRemainTime
    /// of 0 or more. Products map to four groups by fixed index lists; later matches in list order
    /// overwrite earlier ones. The table then repositions its visible rows.
    /// </summary>
    public void CheckDailyPackageUpodate()
    {
        string strDailyBana = string.Empty;
        string strDailyMBana = string.Empty;
        string strDailyGold = string.Empty;
        string strDailyMGold = string.Empty;

        for (int i = 0; i < ProductData.ProductDataInfos.Count; i++)
        {
            bool isEnable = false;
            ProductData.ProductDataInfo iTemp = ProductData.ProductDataInfos[i];
            if (iTemp.SaleStatus > 0)
            {

                bool have = SingletonMono<Managers>.I.ShopMgr.isShopItem(iTemp.ProductIndex);
                ShopManager.ShopItem shopItem = SingletonMono<Managers>.I.ShopMgr.GetShopItem(iTemp.ProductIndex);
                // Products with any other constraint type keep isEnable false, so they hide their
                // group's entry.
                if (iTemp.ConstraintType == (int)EUtil.ShopConstraintType.DayOnlyone)
                {
                    if (!have)
                        isEnable = false;
                    else
                    {
                        if (shopItem.ResetRemainTime < 0)
                            isEnable = false;
                        else
                            isEnable = true;
                    }
                }

                if (iTemp.ProductIndex == 850 || iTemp.ProductIndex == 856)
                {
                    hasDGold = isEnable;
                    strDailyGold = LangData.Get(iTemp.Desc1);
                }
                else if (iTemp.ProductIndex == 851 || iTemp.ProductIndex == 857)
                {
                    hasDMGold = isEnable;
                    strDailyMGold = LangData.Get(iTemp.Desc1);
                }
                else if (iTemp.ProductIndex == 852 || iTemp.ProductIndex == 858 || iTemp.ProductIndex == 860)
                {
                    hasDBana = isEnable;
                    strDailyBana = LangData.Get(iTemp.Desc1);
                }
                else if (iTemp.ProductIndex == 853 || iTemp.ProductIndex == 859 || iTemp.ProductIndex == 861)
                {
                    hasDMBana = isEnable;
                    strDailyMBana = LangData.Get(iTemp.Desc1);
                }
            }
        }

        _DailyBonus.SetActive(hasDGold || hasDMGold || hasDBana || hasDMBana);
        _DailyBana.SetActive(hasDBana);
        _DailyMasterBana.SetActive(hasDMBana);
        _DailyGold.SetActive(hasDGold);
        _DailyMasterGold.SetActive(hasDMGold);
        _DailyGold.GetComponentInChildren<UILabel>().text = strDailyGold;
        _DailyMasterGold.GetComponentInChildren<UILabel>().text = strDailyMGold;
        _DailyBana.GetComponentInChildren<UILabel>().text = strDailyBana;
        _DailyMasterBana.GetComponentInChildren<UILabel>().text = strDailyMBana;

        // hideInactive makes Reposition collapse the hidden entries so the visible ones pack
        // together.
        _DailyBonus.gameObject.GetComponent<UITable>().hideInactive = true;
        _DailyBonus.gameObject.GetComponent<UITable>().keepWithinPanel = true;
        _DailyBonus.gameObject.GetComponent<UITable>().Reposition();
        _DailyBonus.gameObject.GetComponent<UIAnchor>().enabled = true;
    }


    /// <summary>
    /// Runs every village frame. The time-event button follows the event manager. The bonus button
    /// has three states: download-type bonus shows a countdown of initRemainTime; a target time of
    /// exactly 0 plays the ready animation and particles; a positive target shows its countdown.
    /// Negative values leave the button unchanged.
    /// </summary>
    void CheckEventTime()
    {
        _TimeEventBtn.SetActive(SingletonMono<Managers>.I.TimeEvent.TimeEvents != null && SingletonMono<Managers>.I.TimeEvent.TimeEvents.IsShow());

        if (SingletonMono<Managers>.I.UserInfo.timeBonus != null)
        {
            if (SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == (int)EUtil.RemainTimeBonusType.Download)
            {
                if (_BonusAniBox.activeSelf)
                {
                    _BonusAniBox.SetActive(false);
                    _BonusParticle.SetActive(false);
                }

                if (!_BonusBtn.transform.FindChild("Background").gameObject.activeSelf)
                {
                    _BonusBtn.transform.FindChild("Background").gameObject.SetActive(true);
                }

                // The label is the localized heading over a second line with the remaining time
                // formatted by CFunc.SecToFullTime.
                _BonusBtn.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}\n{1}", LangData.Get("Text_29"), CFunc.SecToFullTime((int)SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime, 1));
            }
            else
            {
                if (SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime == 0)
                {
                    if (!_BonusAniBox.activeSelf)
                    {
                        _BonusAniBox.SetActive(true);
                        _BonusParticle.SetActive(true);
                    }

                    if (_BonusBtn.transform.FindChild("Background").gameObject.activeSelf)
                    {
                        _BonusBtn.transform.FindChild("Background").gameObject.SetActive(false);
                    }

                    // Starts the ready animation only when it is not already playing, selecting
                    // the "event_icon_ani" clip if present, so the per-frame call does not restart
                    // it.
                    if (!_BonusAniBox.GetComponent<Animation>().isPlaying)
                    {
                        string targetClip = "event_icon_ani";
                        foreach (AnimationState clip in _BonusAniBox.GetComponent<Animation>())
                        {
                            if (targetClip.Equals(clip.clip.name))
                            {
                                _BonusAniBox.GetComponent<Animation>().clip = clip.clip;
                                break;
                            }
                        }
                        _BonusAniBox.GetComponent<Animation>().Play();
                        _BonusParticle.GetComponent<ParticleSystem>().Play();
                    }

                    _BonusBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_539");
                }
                else if (SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime > 0)
                {
                    if (_BonusAniBox.activeSelf)
                    {
                        _BonusAniBox.SetActive(false);
                        _BonusParticle.SetActive(false);
                    }

                    if (!_BonusBtn.transform.FindChild("Background").gameObject.activeSelf)
                    {
                        _BonusBtn.transform.FindChild("Background").gameObject.SetActive(true);
                    }

                    _BonusBtn.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}\n{1}", LangData.Get("Text_29"), CFunc.SecToFullTime((int)SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime, 1));
                }
            }
        }
    }

    /// <summary>
    /// Countdown for the village boss raid. Unscaled time accumulates until it exceeds
    /// fBossVisibelTime, then one second is removed from CFunc.BossRemainTime and the accumulator
    /// resets to 0. The Reward state hides the my-boss button and returns without advancing time.
    /// </summary>
    private void BossRaidTime()
    {
        if (CFunc.eBossRaidState == EUtil.BossRaidState.Reward)
        {
            if (MyBossRaidBtn.gameObject.activeSelf)
                MyBossRaidBtn.gameObject.SetActive(false);
            return;
        }

        if (fBossCurrTime > fBossVisibelTime)
        {

            if (CFunc.BossRemainTime > 0)
            {
                CFunc.BossRemainTime--;
                // Above RaidBossTimeStep2 the raid is in its friend phase and the shown time
                // counts down to the start of the player's own phase; below it, the player's phase
                // begins and the my-boss button appears. With RaidBossTimeStep2 at 600 and 900
                // seconds left, the tick leaves 899 and shows 299.
                if (CFunc.BossRemainTime < EtcData.RaidBossTimeStep2)
                {
                    CFunc.eBossRaidState = EUtil.BossRaidState.MyBattle;
                    if (!MyBossRaidBtn.gameObject.activeSelf)
                        MyBossRaidBtn.gameObject.SetActive(true);
                }
                else
                {
                    CFunc.eBossRaidState = EUtil.BossRaidState.FriendBattle;
                    if (MyBossRaidBtn.gameObject.activeSelf)
                        MyBossRaidBtn.gameObject.SetActive(false);
                }

                int time = 0;
                if (CFunc.eBossRaidState == EUtil.BossRaidState.FriendBattle)
                {
                    time = CFunc.BossRemainTime - EtcData.RaidBossTimeStep2;
                }
                else
                {
                    time = CFunc.BossRemainTime;
                }
                CFunc.GetHUDC().SetBossTime(CFunc.SecToFullTime(time));
                SingletonMono<Managers>.I.Stage.LightMapChange();

                if (UIBossRaid.GetActive())
                {
                    UIBossRaid.GetInst().Reset();
                }
            }
            else if (CFunc.BossRemainTime <= 0)
            {
                if (MyBossRaidBtn.gameObject.activeSelf)
                    MyBossRaidBtn.gameObject.SetActive(false);

                // At zero, an active player phase asks the server for the raid list and leaves the
                // state for that reply to change; any other state drops straight to None.
                if (CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle)
                {
                    SingletonMono<Managers>.I.Web.SendBossraidlist(0);
                }
                else
                {
                    CFunc.eBossRaidState = EUtil.BossRaidState.None;
                }
                if (UIBossRaid.GetActive())
                {
                    UIBossRaid.GetInst().Reset();
                }

                SingletonMono<Managers>.I.Stage.LightMapChange();
            }
            fBossCurrTime = 0;
        }
        fBossCurrTime += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// True when every quest is done (flag equals 1) or any listed popup is open; LateUpdate uses
    /// it to hide the NPC quest markers.
    /// </summary>
    private bool UIVisibleCheck()
    {
        if (SingletonMono<Managers>.I.UserInfo.IsAllQuestClear == 1 ||
                UIChat.GetActive() ||
                UIInputPopup.GetActive() ||
                UIOption.GetActive() ||
                UIEventPopup.GetActive() ||
                UIPopup.GetActive() ||
                UIAssignmentPopup.GetActive() ||
                UIBanner.GetActive() ||
                UIChat.GetActive() ||
                UIExitPopup.GetActive() ||
                UIReviewPopup.GetActive() ||
                UIMailNoticePopup.GetActive() ||
                UIMailPopup.GetActive() ||
                UIQuestResult.GetActive() ||
                UIKickPopup.GetActive() || UITimeBonus.GetActive() ||
                UICrossShock.GetActive())
            return true;

        return false;
    }

    /// <summary>
    /// Runs after all Update calls so markers reflect popups opened during this frame.
    /// SetActiveNpcQuest ignores calls outside the village.
    /// </summary>
    private void LateUpdate()
    {
        if (UIVisibleCheck())
        {
            if (CFunc.GetHUDC())
                CFunc.GetHUDC().SetActiveNpcQuest(false);
        }
        else
        {
            if (CFunc.GetHUDC())
                CFunc.GetHUDC().SetActiveNpcQuest(true);
        }
    }

    /// <summary>
    /// Applies b to all four hero cards; the master skill slots follow b only in real-time PvP.
    /// </summary>
    public void ReSettingHeroBattle(bool b)
    {
        SelectBtnEnable(EUtil.MobSlot.ONE, b);
        SelectBtnEnable(EUtil.MobSlot.TWO, b);
        SelectBtnEnable(EUtil.MobSlot.THREE, b);
        SelectBtnEnable(EUtil.MobSlot.FOUR, b);
        if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
        {
            SetSkillSlotEnable(b);
        }
    }

    /// <summary>
    /// Forces b to false in real-time PvP or when master skill points are below the maximum. When
    /// enabled, the Bg sprite drops behind the button (depth -2); when disabled it sits on top
    /// (depth 10) as a dimming overlay. UpdateSkillCnt runs last and sets isEnabled again from the
    /// point totals, so with full points and a configured skill the buttons end enabled even when b
    /// was false; only the Bg depth keeps b.
    /// </summary>
    public void SetSkillSlotEnable(bool b)
    {
        if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
            b = false;

        if (SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint < SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint)
            b = false;

        var Master0 = MasterSkills.FindChild("skillbtn0");
        var Master1 = MasterSkills.FindChild("skillbtn1");

        Master0.GetComponent<UIButton>().isEnabled = b;
        Master1.GetComponent<UIButton>().isEnabled = b;

        if (b)
        {
            Master0.FindChild("Bg0").GetComponent<UISprite>().depth = -2;
            Master1.FindChild("Bg1").GetComponent<UISprite>().depth = -2;
        }
        else
        {
            Master0.FindChild("Bg0").GetComponent<UISprite>().depth = 10;
            Master1.FindChild("Bg1").GetComponent<UISprite>().depth = 10;
        }

        UpdateSkillCnt();
    }

    /// <summary>
    /// Loads each master skill icon and count from the selected master's data. An ActiveSkillIndex
    /// of -1 marks an empty slot whose icon and count are cleared, and real-time PvP clears both.
    /// </summary>
    void InitskillBtns()
    {
        var Master0 = MasterSkills.FindChild("skillbtn0");
        var Master1 = MasterSkills.FindChild("skillbtn1");

        if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
        {
            Master0.FindChild("Texture").gameObject.SetActive(false);
            Master0.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
            Master1.FindChild("Texture").gameObject.SetActive(false);
            Master1.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
            return;
        }
        MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;

        if (mInfo.ActiveSkillIndex1 != -1)
        {
            UITexture sp = Master0.FindChild("Texture").GetComponent<UITexture>();
            sp.gameObject.SetActive(true);
            Texture eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage, mInfo.ActiveSkillIcon1.ToString());
            sp.mainTexture = eTemp;
            Master0.FindChild("Cnt").GetComponent<UILabel>().text = mInfo.ActiveSkillCount1.ToString();
        }
        else
        {
            Master0.FindChild("Texture").gameObject.SetActive(false);
            Master0.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
        }

        if (mInfo.ActiveSkillIndex2 != -1)
        {
            UITexture sp = Master1.FindChild("Texture").GetComponent<UITexture>();
            sp.gameObject.SetActive(true);
            Texture eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage, mInfo.ActiveSkillIcon2.ToString());
            sp.mainTexture = eTemp;
            Master1.FindChild("Cnt").GetComponent<UILabel>().text = mInfo.ActiveSkillCount2.ToString();
        }
        else
        {
            Master1.FindChild("Texture").gameObject.SetActive(false);
            Master1.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Flips all four hero cards face down (order 1, 2, 0, 3), closes the skill panel and resets
    /// the master skill slots to the disabled state.
    /// </summary>
    public void SelectFirstBtnEnable()
    {
        SettingSelectBtnEnable(1, false);
        SettingSelectBtnEnable(2, false);
        SettingSelectBtnEnable(0, false);
        SettingSelectBtnEnable(3, false);

        ActiveFalse(_BattleSkill.gameObject);
        
        InitskillBtns();
        SetSkillSlotEnable(false);
    }

    /// <summary>
    /// Sets one hero card from deck and battle state. Slots map to cards as ONE to card 1, TWO to
    /// card 2, THREE to card 0 and FOUR to card 3. Tournament, PvP and guild battles read the deck
    /// at the current round; other battles read the option's battle team. No deck hero gives an
    /// enabled "change" card, a living body gets b, and a dead or missing body shows the dead
    /// state.
    /// </summary>
    public void SelectBtnEnable(EUtil.MobSlot slotNum, bool b)
    {
        Body myBody = Managers.I.Mob.GetHero(slotNum);
        int deckType = CFunc.GetOption().BattleDeck;
        int nPosition = 0;
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
        {
            nPosition = SingletonMono<Managers>.I.Battle.CurrnetRound;
        }
        else
        {
            nPosition = CFunc.GetOption().BattleTeam;
        }

        var i = 0;
        switch (slotNum)
        {
            case EUtil.MobSlot.ONE:
                i = 1;
                break;
            case EUtil.MobSlot.TWO:
                i = 2;
                break;
            case EUtil.MobSlot.THREE:
                i = 0;
                break;
            case EUtil.MobSlot.FOUR:
                i = 3;
                break;
        }

        UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(deckType, nPosition, (int)slotNum - 1);
        if (hero == null)
        {
            SettingHeroChangeBtnEnable(i);
        }
        else
        {
            if (myBody != null && myBody.IsDie == false)
            {
                SettingSelectBtnEnable(i, b);
            }
            else
            {
                SettingDieBtnNotEnable(i);
            }
        }
    }

    /// <summary>
    /// Highlights the chosen card by putting its shadow behind it (depth -2) and dimming every
    /// other enabled card with its shadow on top (depth 5); disabled cards keep their current
    /// shadow. isAll removes every shadow and ignores nIndex.
    /// </summary>
    private void SelectBtnDepthChange(int nIndex, bool isAll = false)
    {
        UIButton b0 = HeroBtn0.GetComponent<UIButton>();
        UIButton b1 = HeroBtn1.GetComponent<UIButton>();
        UIButton b2 = HeroBtn2.GetComponent<UIButton>();
        UIButton b3 = HeroBtn3.GetComponent<UIButton>();

        if (!isAll)
        {
            if (nIndex == 0)
            {

                HeroBtns.FindChild("hero0").FindChild("shadow").GetComponent<UISprite>().depth = -2;

                if (b1.isEnabled)
                {
                    HeroBtns.FindChild("hero1").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b2.isEnabled)
                {
                    HeroBtns.FindChild("hero2").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b3.isEnabled)
                {
                    HeroBtns.FindChild("hero3").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
            }
            else if (nIndex == 1)
            {

                HeroBtns.FindChild("hero1").FindChild("shadow").GetComponent<UISprite>().depth = -2;

                if (b0.isEnabled)
                {
                    HeroBtns.FindChild("hero0").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b2.isEnabled)
                {
                    HeroBtns.FindChild("hero2").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b3.isEnabled)
                {
                    HeroBtns.FindChild("hero3").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
            }
            else if (nIndex == 2)
            {

                HeroBtns.FindChild("hero2").FindChild("shadow").GetComponent<UISprite>().depth = -2;

                if (b0.isEnabled)
                {
                    HeroBtns.FindChild("hero0").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b1.isEnabled)
                {
                    HeroBtns.FindChild("hero1").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b3.isEnabled)
                {
                    HeroBtns.FindChild("hero3").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
            }
            else if (nIndex == 3)
            {

                HeroBtns.FindChild("hero3").FindChild("shadow").GetComponent<UISprite>().depth = -2;

                if (b0.isEnabled)
                {
                    HeroBtns.FindChild("hero0").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b1.isEnabled)
                {
                    HeroBtns.FindChild("hero1").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
                if (b2.isEnabled)
                {
                    HeroBtns.FindChild("hero2").FindChild("shadow").GetComponent<UISprite>().depth = 5;
                }
            }
            return;
        }
        else
        {
            HeroBtns.FindChild("hero0").FindChild("shadow").GetComponent<UISprite>().depth = -2;
            HeroBtns.FindChild("hero1").FindChild("shadow").GetComponent<UISprite>().depth = -2;
            HeroBtns.FindChild("hero2").FindChild("shadow").GetComponent<UISprite>().depth = -2;
            HeroBtns.FindChild("hero3").FindChild("shadow").GetComponent<UISprite>().depth = -2;
        }
    }

    /// <summary>
    /// Empty deck slot: the card stays enabled with the back-page sprite and blank HP and death
    /// labels, so it can still be tapped.
    /// </summary>
    public void SettingHeroChangeBtnEnable(int nindex)
    {
        string n = CFunc.SetString("hero", nindex.ToString());
        HeroBtns.FindChild(n).FindChild("shadow").GetComponent<UISprite>().depth = -2;
        UIButton position = HeroBtns.FindChild(n).FindChild("rotate").FindChild(CFunc.SetString(n, "btn")).GetComponent<UIButton>();
        position.isEnabled = true;
        position.transform.FindChild("lastbg").GetComponent<UISprite>().spriteName = "card_backpage00";
        HeroBtns.FindChild(n).FindChild("hpbar").FindChild("Background").GetComponent<UISprite>().spriteName = "HPbar_back";
        HeroBtns.FindChild(n).FindChild("die").GetComponent<UILabel>().text = "";
        HeroBtns.FindChild(n).FindChild("Label").GetComponent<UILabel>().text = "";
    }

    /// <summary>
    /// Dead hero: the card is dimmed and disabled, the HP bar gets its alternate background, the
    /// localized death text appears and the matching skill gauge switches to its dead display.
    /// </summary>
    public void SettingDieBtnNotEnable(int nindex)
    {
        string n = CFunc.SetString("hero", nindex.ToString());
        HeroBtns.FindChild(n).FindChild("shadow").GetComponent<UISprite>().depth = 5;
        UIButton position = HeroBtns.FindChild(n).FindChild("rotate").FindChild(CFunc.SetString(n, "btn")).GetComponent<UIButton>();
        position.isEnabled = false;
        position.transform.FindChild("lastbg").GetComponent<UISprite>().spriteName = "card_backpage00";
        HeroBtns.FindChild(n).FindChild("hpbar").FindChild("Background").GetComponent<UISprite>().spriteName = "HPbar_back2";
        HeroBtns.FindChild(n).FindChild("die").GetComponent<UILabel>().text = LangData.Get("Text_30");

        switch (nindex)
        {
            case 0:
                skillGauge0.Dead();
                break;
            case 1:
                skillGauge1.Dead();
                break;
            case 2:
                skillGauge2.Dead();
                break;
            case 3:
                skillGauge3.Dead();
                break;
        }
    }

    /// <summary>
    /// Flips a card with its rotate tween: enabling turns it 180° to 0° (face up) and darkens
    /// nothing; disabling turns it 0° to 180° and tints the property icon black. A disable on a
    /// card that is already disabled returns before the tween, so the flip does not replay. The
    /// property tint is applied before the null checks, so it changes even when they return early.
    /// </summary>
    public void SettingSelectBtnEnable(int nindex, bool b)
    {
        string n = CFunc.SetString("hero", nindex.ToString());

        Transform rTemp = HeroBtns.FindChild(n).FindChild("rotate");

        rTemp.FindChild("property").GetComponent<UISprite>().color = !b ? Color.black : Color.white;

        UIButton position = rTemp.FindChild(CFunc.SetString(n, "btn")).GetComponent<UIButton>();
        if (position == null)
        {
            return;
        }

        TweenRotation myTween = rTemp.GetComponent<TweenRotation>();
        if (myTween == null)
        {
            return;
        }

        if (b)
        {
            position.isEnabled = true;
            myTween.enabled = true;
            myTween.from = new Vector3(0f, 180f, 0f);
            myTween.to = Vector3.zero;
            myTween.ResetToBeginning();
        }
        else
        {
            if (!position.isEnabled)
            {
                return;
            }

            position.isEnabled = false;
            myTween.enabled = true;
            myTween.from = Vector3.zero;
            myTween.to = new Vector3(0f, 180f, 0f);
            myTween.ResetToBeginning();
        }

        if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
        {
            position.isEnabled = b;
        }
    }

    /// <summary>
    /// Opens the skill panel for card index iSlotNum (0..3) only in battle game mode, with enemies
    /// present and outside buff-target mode. It stores the index in SelectSlotNum, which later
    /// clicks read; any other index does nothing.
    /// </summary>
    public void SetSkillVisibleDetail(int iSlotNum)
    {
        if (CFunc.eGameMode != EUtil.GameMode.Battle)
        {
            return;
        }

        if (Managers.I.Mob.NowBattleEnemyList.Count == 0)
        {
            return;
        }

        if (CFunc.eBtnMode != EUtil.BattleBtnMode.Battle)
        {
            return;
        }

        if (iSlotNum == 2)
        {
            Managers.I.Mob.SelectSlotNum = iSlotNum;

            Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum));
            if (body != null)
            {
                StartCoroutine(SettingSkillVisible(body));
            }
        }
        else if (iSlotNum == 0)
        {
            Managers.I.Mob.SelectSlotNum = iSlotNum;
            Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum));
            if (body != null)
            {
                StartCoroutine(SettingSkillVisible(body));
            }
        }
        else if (iSlotNum == 1)
        {
            Managers.I.Mob.SelectSlotNum = iSlotNum;
            Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum));
            if (body != null)
            {
                StartCoroutine(SettingSkillVisible(body));
            }
        }
        else if (iSlotNum == 3)
        {
            Managers.I.Mob.SelectSlotNum = iSlotNum;
            Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum));
            if (body != null)
            {
                StartCoroutine(SettingSkillVisible(body));
            }
        }
    }

    /// <summary>
    /// Has no wait before its final yield, so the whole body runs within the StartCoroutine call.
    /// Each button's lock uses its cover sprite and TextCanUse label depths: cover 18 with text 19
    /// shows it blocked by a status effect, cover 18 with text -5 shows it uncharged, and both at
    /// -5 leave it usable. The panel then pops from 0.7 to full scale in 0.1 s.
    /// </summary>
    private IEnumerator SettingSkillVisible(Body nB)
    {
        OffAutoButton();
        Transform tempSkillBtns = _BattleSkill.FindChild("skills");
        Transform TAttackbtn = tempSkillBtns.FindChild("Attackbtn");
        Transform TSkillbtn0 = tempSkillBtns.FindChild("skill0btn");
        Transform TSkillbtn1 = tempSkillBtns.FindChild("skill1btn");

        ActiveFalse(TSkillbtn0.gameObject);
        ActiveFalse(TSkillbtn1.gameObject);

        Texture eTempSkill = null;
        // Normal attack is blocked by Handcuffs, or by RestrictNear when either of the hero's
        // attack subtypes is Near.
        if (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.Handcuffs) ||
            (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.RestrictNear) && (nB.Stat.AttackData.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.AttackData.attackSubType2 == EUtil.AttackSubType.Near)))
        {
            //normalAtt cover
            TAttackbtn.FindChild("cover").GetComponent<UISprite>().depth = 18;
            TAttackbtn.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
            TAttackbtn.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            TAttackbtn.FindChild("cover").GetComponent<UISprite>().depth = -5;
            TAttackbtn.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
            TAttackbtn.GetComponent<UIButton>().isEnabled = true;
        }

        // A skill count of 0 or 1 takes this branch, so a single skill button is shown even for a
        // count of 0.
        if (nB.Stat.MyData.SkillTotalCnt <= 1)
        {
            eTempSkill = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.menuimage, nB.Stat.MyData.SkillIcon1.ToString());
            if (eTempSkill)
            {
                TSkillbtn0.FindChild("img").GetComponent<UITexture>().mainTexture = eTempSkill;
            }

            ActiveTrue(TSkillbtn0.gameObject);
            ActiveFalse(TSkillbtn1.gameObject);

            if (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.Silence) ||
            (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.RestrictNear) && (nB.Stat.SkillData0.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.SkillData0.attackSubType2 == EUtil.AttackSubType.Near)))
            {
                //skill0 cover
                TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
                TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
            }
            else if (nB.GetSkillFire() == EUtil.SkillFireLevel.OneFull)
            {
                TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = -5;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                TSkillbtn0.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
            }
        }
        else if (nB.Stat.MyData.SkillTotalCnt == 2)
        {
            ActiveTrue(TSkillbtn0.gameObject);
            ActiveTrue(TSkillbtn1.gameObject);

            eTempSkill = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.menuimage, nB.Stat.MyData.SkillIcon1.ToString());
            if (eTempSkill)
            {
                TSkillbtn0.FindChild("img").GetComponent<UITexture>().mainTexture = eTempSkill;
            }

            eTempSkill = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.menuimage, nB.Stat.MyData.SkillIcon2.ToString());
            if (eTempSkill)
            {
                TSkillbtn1.FindChild("img").GetComponent<UITexture>().mainTexture = eTempSkill;
            }

            // Both skills are blocked by Silence, or by RestrictNear when both skills have a Near
            // subtype.
            if (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.Silence) ||
                (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.RestrictNear) &&
                    (nB.Stat.SkillData0.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.SkillData0.attackSubType2 == EUtil.AttackSubType.Near) &&
                    (nB.Stat.SkillData1.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.SkillData1.attackSubType2 == EUtil.AttackSubType.Near)))
            {
                //skill0 cover
                TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
                TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
                //skill1 cover
                TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn1.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
                TSkillbtn1.GetComponent<UIButton>().isEnabled = false;
            }
            else if (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.RestrictNear) &&
                    (nB.Stat.SkillData0.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.SkillData0.attackSubType2 == EUtil.AttackSubType.Near))
            {
                //skill0 cover
                TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
                TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
                TSkillbtn1.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                if (nB.GetSkillFire() == EUtil.SkillFireLevel.TwoFull)
                {
                    //skill1 clear
                    TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = -5;
                    TSkillbtn1.GetComponent<UIButton>().isEnabled = true;
                }
                else
                {
                    TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = 18;
                    TSkillbtn1.GetComponent<UIButton>().isEnabled = false;
                }
            }
            else if (SingletonMono<Managers>.I.Mob.IsHaveBuff(nB, EUtil.BuffEffect.RestrictNear) &&
                   (nB.Stat.SkillData1.attackSubType1 == EUtil.AttackSubType.Near || nB.Stat.SkillData0.attackSubType1 == EUtil.AttackSubType.Near))
            {
                //skill1 cover
                TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = 18;
                TSkillbtn1.FindChild("TextCanUse").GetComponent<UILabel>().depth = 19;
                TSkillbtn1.GetComponent<UIButton>().isEnabled = false;
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                if (nB.GetSkillFire() == EUtil.SkillFireLevel.OneFull)
                {
                    //skill0 clear
                    TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = -5;
                    TSkillbtn0.GetComponent<UIButton>().isEnabled = true;
                }
                else
                {
                    TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                    TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
                }
            }
            else
            {
                TSkillbtn0.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                TSkillbtn1.FindChild("TextCanUse").GetComponent<UILabel>().depth = -5;
                // With TwoFull, the OneFull check fails and covers skill 0 first; the TwoFull
                // block below then uncovers and enables both, so its order after this one matters.
                if (nB.GetSkillFire() == EUtil.SkillFireLevel.OneFull)
                {
                    TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = -5;
                    TSkillbtn0.GetComponent<UIButton>().isEnabled = true;
                }
                else
                {
                    TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = 18;
                    TSkillbtn0.GetComponent<UIButton>().isEnabled = false;
                }

                if (nB.GetSkillFire() == EUtil.SkillFireLevel.TwoFull)
                {
                    TSkillbtn0.FindChild("cover").GetComponent<UISprite>().depth = -5;
                    TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = -5;
                    TSkillbtn0.GetComponent<UIButton>().isEnabled = true;
                    TSkillbtn1.GetComponent<UIButton>().isEnabled = true;
                }
                else
                {
                    TSkillbtn1.FindChild("cover").GetComponent<UISprite>().depth = 18;
                    TSkillbtn1.GetComponent<UIButton>().isEnabled = false;
                }
            }
        }

        ActiveTrue(tempSkillBtns.FindChild("defencebtn").gameObject);
        ActiveTrue(_BattleSkill.gameObject);
        // Scale is reset before the tween so every opening replays the pop, even if the panel was
        // already shown.
        _BattleSkill.localScale = new Vector3(0.7f, 0.7f, 1f);
        TweenScale.Begin(_BattleSkill.gameObject, 0.1f, Vector3.one);

        yield break;
    }

    public void OnSkillClick(GameObject obj)
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (UISkillPopup.GetActive())
        {
            Debug.Log("@@@ OnSkillClick!!!!!!!");
            UISkillPopup.SetActive(false, null);
            return;
        }

        if (obj.name.Equals("skill0btn") || obj.name.Equals("skill1btn"))
        {
            // For skill buttons, the panel closes, shadows reset, and SettingSelectSlot disables
            // the selected card and returns its index.
            EUtil.SkillModeType eSkillMode = obj.name.Equals("skill0btn") ? EUtil.SkillModeType.Skill00 : EUtil.SkillModeType.Skill01;
            OffAutoButton();
            ActiveFalse(_BattleSkill.gameObject);
            SelectBtnDepthChange(-1, true);
            int nHeroIndex = SettingSelectSlot();
            Body myBody = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(nHeroIndex));
            SkillData.SkillInfo kTemp;
            if (eSkillMode == EUtil.SkillModeType.Skill00)
            {
                SelectSkillNum = 0;
                kTemp = myBody.Stat.SkillData0;
            }
            else
            {
                SelectSkillNum = 1;
                kTemp = myBody.Stat.SkillData1;
            }

            // Friendly random-target buffs with fewer than 4 targets switch to manual targeting:
            // auto is locked, the cancel button appears, and TargetCnt becomes the smaller of the
            // skill's count and the living heroes. For example, 3 targets with 2 heroes alive
            // gives 2. Every living hero's card is re-enabled with its target marker; all other
            // skills are queued at once.
            if (kTemp.attackType == EUtil.AttackType.BuffAttack && kTemp.AttackTargetType == EUtil.TargetType.FriendRandom)
            {
                //타겟팅 딱 정해져 있는거 아니면 
                myBody.TargetList.Clear();

                int nTargetCnt = kTemp.AttackTargetCnt;

                if (nTargetCnt < 4)
                {
                    CFunc.eBtnMode = EUtil.BattleBtnMode.Buff;
                    AutoButtonEnabled(false);
                    VisibleCancelButton(true); //Cancel 버튼 켜고

                    TargetCnt = Math.Min(kTemp.AttackTargetCnt, SingletonMono<Managers>.I.Mob.GetLiveHeroCount(true));

                    for (int i = 0; i < Managers.I.Mob.HeroList.Count; i++)
                    {
                        Body myTempBody = Managers.I.Mob.HeroList[i];
                        if (myTempBody != null && myTempBody.IsDie == false)
                        {
                            // A UIBuffTarget prefab is instantiated under the HUD's Targets child
                            // for each living hero; the instance is not kept in any field here.
                            GameObject Uibufftarget = (GameObject)Instantiate(Resources.Load("UI/UIBuffTarget", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                            Uibufftarget.transform.parent = CFunc.GetHUDC().transform.FindChild("Targets");
                            switch (myTempBody.eSlotNum)
                            {
                                case EUtil.MobSlot.ONE:
                                    SelectBtnEnable(EUtil.MobSlot.ONE, true);
                                    SetBuffTargetVisible(1, true);
                                    break;
                                case EUtil.MobSlot.TWO:
                                    SelectBtnEnable(EUtil.MobSlot.TWO, true);
                                    SetBuffTargetVisible(2, true);
                                    break;
                                case EUtil.MobSlot.THREE:
                                    SelectBtnEnable(EUtil.MobSlot.THREE, true);
                                    SetBuffTargetVisible(0, true);
                                    break;
                                case EUtil.MobSlot.FOUR:
                                    SelectBtnEnable(EUtil.MobSlot.FOUR, true);
                                    SetBuffTargetVisible(3, true);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    Managers.I.Battle.AddButtonOrderHero(nHeroIndex, eSkillMode, EUtil.EMobState.Skill);
                }
            }
            else
            {
                Managers.I.Battle.AddButtonOrderHero(nHeroIndex, eSkillMode, EUtil.EMobState.Skill);
            }
        }
        else if (obj.name.Equals("Attackbtn"))
        {
            CFunc.MCamera().SlotEndMove();
            // Attack is queued by SelectSlotNum; the card to disable is found by casting
            // SelectSlotNum+1 to a slot instead of through CFunc.GetHeroSlot.
            Managers.I.Battle.AddButtonOrderHero(SingletonMono<Managers>.I.Mob.SelectSlotNum, EUtil.SkillModeType.None, EUtil.EMobState.Attack);
            OffAutoButton();
            SelectBtnDepthChange(-1, true);
            SelectBtnEnable((EUtil.MobSlot)(SingletonMono<Managers>.I.Mob.SelectSlotNum + 1), false);
            ActiveFalse(_BattleSkill.gameObject);

        }
        else if (obj.name.Equals("defencebtn"))
        {
            CFunc.MCamera().SlotEndMove();
            OffAutoButton();
            ActiveFalse(_BattleSkill.gameObject);
            SelectBtnDepthChange(-1, true);
            int nHeroIndex = SettingSelectSlot();
            Body myBody = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(nHeroIndex));
            if (myBody != null)
            {
                // Defense clears the hero's chosen targets before queuing.
                myBody.TargetList.Clear();
                Managers.I.Battle.AddButtonOrderHero(nHeroIndex, EUtil.SkillModeType.None, EUtil.EMobState.Defense);
            }
        }
        else if (obj.name.Equals("closebtn"))
        {
            // Closing only hides the panel and ends the camera's battle-ready effect; no action is
            // queued.
            ActiveFalse(_BattleSkill.gameObject);
            SelectBtnDepthChange(-1, true);
            CFunc.MCamera().EndCameraEffectBattleReady();
        }
    }

    /// <summary>
    /// Ignored in capture mode. Firing needs the player object: it spends all master skill points
    /// (set to 0), which SetSkillSlotEnable then reads to disable both slots, and records which
    /// skill the battle should fire. MasterSkillEtcSetting then cancels buff mode and resets the
    /// panel and camera.
    /// </summary>
    public void OnMasterSkillBtn(GameObject obj)
    {
        if (CFunc.isCaptureMode)
            return;

        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }


        VisibleCaptureButton(false);

        if (obj.name.Equals("skillbtn0"))
        {
            if (Managers.I.Mob.MyPlayer != null)
            {
                SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint = 0;
                OffAutoButton();
                SingletonMono<Managers>.I.Battle.FireMasterSkillType = EUtil.SkillModeType.Skill00;
                SetSkillSlotEnable(false);
                MasterSkillEtcSetting();
            }
        }
        else if (obj.name.Equals("skillbtn1"))
        {
            if (Managers.I.Mob.MyPlayer != null)
            {
                SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint = 0;
                OffAutoButton();
                SingletonMono<Managers>.I.Battle.FireMasterSkillType = EUtil.SkillModeType.Skill01;
                SetSkillSlotEnable(false);
                MasterSkillEtcSetting();
            }
        }
    }

    /// <summary>
    /// Shows count "1" and enables a configured slot while the point pool is full, and "0" with the
    /// slot disabled otherwise. Unconfigured slots (index -1) or a missing player are left
    /// untouched, and real-time PvP clears both.
    /// </summary>
    private void UpdateSkillCnt()
    {
        var Master0 = MasterSkills.FindChild("skillbtn0");
        var Master1 = MasterSkills.FindChild("skillbtn1");

        if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
        {
            Master0.FindChild("Texture").gameObject.SetActive(false);
            Master0.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
            Master1.FindChild("Texture").gameObject.SetActive(false);
            Master1.FindChild("Cnt").GetComponent<UILabel>().text = string.Empty;
            return;
        }
        MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;

        if (mInfo.ActiveSkillIndex1 != -1 && Managers.I.Mob.MyPlayer != null)
        {
            if (SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint >= SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint)
            {
                Master0.FindChild("Cnt").GetComponent<UILabel>().text = "1";
                Master0.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                Master0.FindChild("Cnt").GetComponent<UILabel>().text = "0";
                Master0.GetComponent<UIButton>().isEnabled = false;
            }
        }

        if (mInfo.ActiveSkillIndex2 != -1 && Managers.I.Mob.MyPlayer != null)
        {
            if (SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint >= SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint)
            {
                Master1.FindChild("Cnt").GetComponent<UILabel>().text = "1";
                Master1.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                Master1.FindChild("Cnt").GetComponent<UILabel>().text = "0";
                Master1.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    /// <summary>
    /// i must be 0..3; any other value leaves HeroBtn null and the lookup throws. Showing restarts
    /// the marker's position tween from its start.
    /// </summary>
    private void SetBuffTargetVisible(int i, bool isVisible)
    {
        Transform HeroBtn = null;
        if (i == 0)
        {
            HeroBtn = Hero0;
        }
        else if (i == 1)
        {
            HeroBtn = Hero1;
        }
        else if (i == 2)
        {
            HeroBtn = Hero2;
        }
        else if (i == 3)
        {
            HeroBtn = Hero3;
        }

        HeroBtn.transform.FindChild("UIBuffTarget").gameObject.SetActive(isVisible);

        if (isVisible)
            HeroBtn.transform.FindChild("UIBuffTarget").gameObject.GetComponent<TweenPosition>().ResetToBeginning();
    }

    /// <summary>
    /// Returns SelectSlotNum unchanged for 0..3 and disables its card through the slot mapping (0
    /// to ONE, 1 to TWO, 2 to THREE, 3 to FOUR), so index 2 disables card hero0. Any other value
    /// returns 0 and disables nothing.
    /// </summary>
    private int SettingSelectSlot()
    {
        int nResult = 0;
        if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 0)
        {
            SelectBtnEnable(EUtil.MobSlot.ONE, false);
            nResult = 0;
        }
        else if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 1)
        {
            SelectBtnEnable(EUtil.MobSlot.TWO, false);
            nResult = 1;
        }

        if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 2)
        {
            SelectBtnEnable(EUtil.MobSlot.THREE, false);
            nResult = 2;
        }
        else if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 3)
        {
            SelectBtnEnable(EUtil.MobSlot.FOUR, false);
            nResult = 3;
        }
        return nResult;
    }

    /// <summary>
    /// Card Hero0 shows slot THREE, Hero1 shows ONE, Hero2 shows TWO and Hero3 shows FOUR. Each
    /// gauge is set up from the MP cost of the hero's two skills, and an empty slot gets -1, -1
    /// with a dimming shadow. Buff icons are refreshed afterwards.
    /// </summary>
    public void UIHeroSetting()
    {
        if (SingletonMono<Managers>.I.Mob.GetHeroCount() > 0)
        {
            Texture eTemp = null;

            Body body0 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.THREE);
            if (body0)
            {
                skillGauge0.InitSkillGauge(body0.Stat.SkillData0.MPConsume, body0.Stat.SkillData1.MPConsume);

                Hero0.FindChild("rotate").FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetMobPropertyTexture(body0.Stat.MyData.eProperty);
                eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + body0.Stat.MyData.Icon);
                if (eTemp)
                {
                    Hero0.FindChild("rotate").FindChild("img").GetComponent<UITexture>().mainTexture = eTemp;
                }
            }
            else
            {
                skillGauge0.InitSkillGauge(-1, -1);
                Hero0.FindChild("shadow").GetComponent<UISprite>().depth = 5;
            }


            Body body1 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.ONE);
            if (body1)
            {
                skillGauge1.InitSkillGauge(body1.Stat.SkillData0.MPConsume, body1.Stat.SkillData1.MPConsume);

                Hero1.FindChild("rotate").FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetMobPropertyTexture(body1.Stat.MyData.eProperty);
                eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + body1.Stat.MyData.Icon);
                if (eTemp)
                {
                    Hero1.FindChild("rotate").FindChild("img").GetComponent<UITexture>().mainTexture = eTemp;
                }
            }
            else
            {
                skillGauge1.InitSkillGauge(-1, -1);
                Hero1.FindChild("shadow").GetComponent<UISprite>().depth = 5;
            }


            Body body2 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.TWO);
            if (body2)
            {
                skillGauge2.InitSkillGauge(body2.Stat.SkillData0.MPConsume, body2.Stat.SkillData1.MPConsume);

                Hero2.FindChild("rotate").FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetMobPropertyTexture(body2.Stat.MyData.eProperty);
                eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + body2.Stat.MyData.Icon);
                if (eTemp)
                {
                    Hero2.FindChild("rotate").FindChild("img").GetComponent<UITexture>().mainTexture = eTemp;
                }
            }
            else
            {
                skillGauge2.InitSkillGauge(-1, -1);
                Hero2.FindChild("shadow").GetComponent<UISprite>().depth = 5;
            }

            Body body3 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.FOUR);
            if (body3)
            {
                skillGauge3.InitSkillGauge(body3.Stat.SkillData0.MPConsume, body3.Stat.SkillData1.MPConsume);

                Hero3.FindChild("rotate").FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetMobPropertyTexture(body3.Stat.MyData.eProperty);
                eTemp = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + body3.Stat.MyData.Icon);
                if (eTemp)
                {
                    Hero3.FindChild("rotate").FindChild("img").GetComponent<UITexture>().mainTexture = eTemp;
                }
            }
            else
            {
                skillGauge3.InitSkillGauge(-1, -1);
                Hero3.FindChild("shadow").GetComponent<UISprite>().depth = 5;
            }

            CardBuffUpdate();
        }
    }

    /// <summary>
    /// Versus header for guild, PvP and tournament battles. If either side's total HP is 0, the
    /// whole header hides. Otherwise each slider shows current over total HP; 750 left of 1000
    /// gives 0.75 and the text "750 / 1000".
    /// </summary>
    private void UITotalGaugeApply()
    {
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
        {
            GameObject playerInfo = TopTorivalHUD.FindChild("PlayerInfo").gameObject;
            GameObject EnemyInfo = TopTorivalHUD.FindChild("EnemyInfo").gameObject;
            GameObject WaitTurn = TopTorivalHUD.FindChild("Limit").gameObject;
            GameObject AutoTurn = TopTorivalHUD.FindChild("Timer").gameObject;
            GameObject Turn = TopTorivalHUD.FindChild("WaitTurn").gameObject;
            if (Managers.I.Mob.TotalHeroHp == 0 || Managers.I.Mob.TotalEnemyHp == 0)
            {
                if (playerInfo.activeSelf)
                    playerInfo.SetActive(false);

                if (EnemyInfo.activeSelf)
                    EnemyInfo.SetActive(false);

                if (WaitTurn.activeSelf)
                    WaitTurn.SetActive(false);

                if (AutoTurn.activeSelf)
                    AutoTurn.SetActive(false);

                if (Turn.activeSelf)
                    Turn.SetActive(false);
            }
            else
            {
                if (!playerInfo.activeSelf)
                    playerInfo.SetActive(true);

                if (!EnemyInfo.activeSelf)
                    EnemyInfo.SetActive(true);

                // Hp 세팅
                UISlider Fsl = playerInfo.transform.FindChild("TotalHp").GetComponent<UISlider>();
                float i = Managers.I.Mob.CurrentMobTotalHp(true);
                float j = Managers.I.Mob.TotalHeroHp;
                Fsl.value = i / j;
                Fsl.transform.FindChild("Text").GetComponent<UILabel>().text = string.Format("{0} / {1}", i, j);
                // Hp 세팅
                UISlider sl = TopTorivalHUD.FindChild("EnemyInfo").FindChild("TotalHp").GetComponent<UISlider>();
                i = Managers.I.Mob.CurrentMobTotalHp(false);
                j = Managers.I.Mob.TotalEnemyHp;

                sl.value = i / j;
                sl.transform.FindChild("Text").GetComponent<UILabel>().text = string.Format("{0} / {1}", i, j);

                // In real-time PvP the WaitTurn label shows only while the turn wait timer runs,
                // the Limit child hides, and the Timer child shows whose turn it is (blue for the
                // enemy, yellow for the player) with the seconds as two digits. At 10 seconds or
                // less a colour tween toward red starts once; the enabled flag keeps it from
                // restarting each frame, and above 10 it is switched off.
                if (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
                {
                    if (Turn.activeSelf == SingletonMono<Managers>.I.Battle.stopPvpTurnWaitTimer)
                    {
                        Turn.SetActive(!SingletonMono<Managers>.I.Battle.stopPvpTurnWaitTimer);
                    }

                    if (WaitTurn.activeSelf)
                    {
                        WaitTurn.SetActive(false);
                    }

                    AutoTurn.SetActive(true);

                    float NowTimer = SingletonMono<Managers>.I.Battle.PvpTimer;

                    Color turnColor = !Managers.I.Battle.IsHeroTurnCheck ? new Color(0, 0.49f, 0.94f, 1f) : Color.yellow;
                    string ment = !Managers.I.Battle.IsHeroTurnCheck ? LangData.Get("Text_32") : LangData.Get("Text_31");

                    UILabel turnLabel = AutoTurn.transform.FindChild("Text").GetComponent<UILabel>();
                    turnLabel.text = ment;
                    turnLabel.color = turnColor;

                    Transform timePos = AutoTurn.transform.FindChild("Time");
                    UILabel timeLabel = timePos.GetComponent<UILabel>();
                    timeLabel.text = string.Format("{0:D2}", (int)NowTimer);
                    timeLabel.color = turnColor;

                    TweenColor timeText = timePos.GetComponent<TweenColor>();
                    if ((int)NowTimer > 10)
                    {
                        if (timeText.enabled)
                        {
                            timeText.enabled = false;
                        }
                    }
                    else
                    {
                        Color nowTimerColor = Color.red;
                        if (timeText.enabled == false)
                        {
                            timeText.from = turnColor;
                            timeText.to = nowTimerColor;
                            timeText.enabled = true;
                            timeText.PlayForward();
                        }
                    }
                }
                else
                {
                    // Outside real-time PvP only the Limit child is shown.
                    if (!WaitTurn.activeSelf)
                        WaitTurn.SetActive(true);

                    if (AutoTurn.activeSelf)
                    {
                        AutoTurn.SetActive(false);
                    }

                    if (Turn.activeSelf)
                    {
                        Turn.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skipped while the battle panel is hidden. For each card it shows or hides the HP text per
    /// the player's option, sets the HP bar and sprite from the HP ratio and feeds the skill gauge.
    /// A missing body zeroes the bar and gauge.
    /// </summary>
    private void UIGaugeApply()
    {
        if (!Battle.gameObject.activeSelf)
        {
            return;
        }

        if (SingletonMono<Managers>.I.Mob.GetHeroCount() > 0)
        {
            //0버튼
            Body Mybody = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.THREE);

            // hp 바

            if (Mybody)
            {
                UILabel eTemp = Hero0.FindChild("Label").GetComponent<UILabel>();
                if (eTemp.gameObject.activeSelf != CFunc.GetOption().isShowMobHp)
                {
                    eTemp.gameObject.SetActive(CFunc.GetOption().isShowMobHp);
                }

                if (CFunc.GetOption().isShowMobHp)
                {
                    eTemp.text = string.Format("{0}/{1}", Mybody.Stat.HP, Mybody.Stat.MaxHP);
                }

                float fHp = Mybody.Stat.HP / Mybody.Stat.MaxHP;
                UISprite sp = Hero0.FindChild("hpbar").FindChild("Foreground").GetComponent<UISprite>();
                SetHPTextureChange(sp, fHp);
                Hero0.FindChild("hpbar").GetComponent<UISlider>().value = fHp;

                // 스킬게이지
                skillGauge0.SetValue(Mybody.Stat.SkillPoint);
            }
            else
            {
                Hero0.FindChild("hpbar").GetComponent<UISlider>().value = 0;
                skillGauge0.SetValue(0);
            }


            //1버튼
            Body Mybody2 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.ONE);

            if (Mybody2)
            {
                UILabel eTemp = Hero1.FindChild("Label").GetComponent<UILabel>();
                if (eTemp.gameObject.activeSelf != CFunc.GetOption().isShowMobHp)
                {
                    eTemp.gameObject.SetActive(CFunc.GetOption().isShowMobHp);
                }

                if (CFunc.GetOption().isShowMobHp)
                {
                    eTemp.text = string.Format("{0}/{1}", Mybody2.Stat.HP, Mybody2.Stat.MaxHP);
                }

                float fHp = Mybody2.Stat.HP / Mybody2.Stat.MaxHP;
                UISprite sp = Hero1.FindChild("hpbar").FindChild("Foreground").GetComponent<UISprite>();
                SetHPTextureChange(sp, fHp);
                Hero1.FindChild("hpbar").GetComponent<UISlider>().value = fHp;

                // 스킬게이지
                skillGauge1.SetValue(Mybody2.Stat.SkillPoint);
            }
            else
            {
                Hero1.FindChild("hpbar").GetComponent<UISlider>().value = 0;
                skillGauge1.SetValue(0);
            }

            //2버튼
            Body Mybody3 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.TWO);

            if (Mybody3)
            {
                UILabel eTemp = Hero2.FindChild("Label").GetComponent<UILabel>();
                if (eTemp.gameObject.activeSelf != CFunc.GetOption().isShowMobHp)
                {
                    eTemp.gameObject.SetActive(CFunc.GetOption().isShowMobHp);
                }

                if (CFunc.GetOption().isShowMobHp)
                {
                    eTemp.text = string.Format("{0}/{1}", Mybody3.Stat.HP, Mybody3.Stat.MaxHP);
                }

                float fHp = Mybody3.Stat.HP / Mybody3.Stat.MaxHP;
                UISprite sp = Hero2.FindChild("hpbar").FindChild("Foreground").GetComponent<UISprite>();
                SetHPTextureChange(sp, fHp);
                Hero2.FindChild("hpbar").GetComponent<UISlider>().value = fHp;

                // 스킬게이지
                skillGauge2.SetValue(Mybody3.Stat.SkillPoint);
            }
            else
            {
                Hero2.FindChild("hpbar").GetComponent<UISlider>().value = 0;
                skillGauge2.SetValue(0);
            }


            Body Mybody4 = SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.FOUR);
            //3버튼		  

            if (Mybody4)
            {
                UILabel eTemp = Hero3.FindChild("Label").GetComponent<UILabel>();
                if (eTemp.gameObject.activeSelf != CFunc.GetOption().isShowMobHp)
                {
                    eTemp.gameObject.SetActive(CFunc.GetOption().isShowMobHp);
                }

                if (CFunc.GetOption().isShowMobHp)
                {
                    eTemp.text = string.Format("{0}/{1}", Mybody4.Stat.HP, Mybody4.Stat.MaxHP);
                }

                float fHp = Mybody4.Stat.HP / Mybody4.Stat.MaxHP;
                UISprite sp = Hero3.FindChild("hpbar").FindChild("Foreground").GetComponent<UISprite>();
                SetHPTextureChange(sp, fHp);
                Hero3.FindChild("hpbar").GetComponent<UISlider>().value = fHp;

                // 스킬게이지
                skillGauge3.SetValue(Mybody4.Stat.SkillPoint);
            }
            else
            {
                Hero3.FindChild("hpbar").GetComponent<UISlider>().value = 0;
                skillGauge3.SetValue(0);
            }
        }
    }

    /// <summary>
    /// Picks the bar sprite by ratio: 1.0 or more uses HPbar_00, 0.3 up to 1.0 uses HPbar_02 and
    /// below 0.3 uses HPbar_01; for example, 0.25 gives HPbar_01.
    /// </summary>
    void SetHPTextureChange(UISprite sp, float hp)
    {
        if (hp >= 1.0f)
        {
            sp.spriteName = "HPbar_00";
        }
        else if (hp < 1.0f && hp >= 0.3f)
        {
            sp.spriteName = "HPbar_02";
        }
        else if (hp < 0.3f)
        {
            sp.spriteName = "HPbar_01";
        }
    }

    /// <summary>
    /// Tournament shows both the versus header and the top HUD. PvP and guild battles show the
    /// versus header with the top HUD always hidden, and other battles show only the top HUD.
    /// Hiding also closes the skill panel and mob info.
    /// </summary>
    public void BattleUIVisible(bool b)
    {
        Battle.gameObject.SetActive(b);
        TopRightHUD.gameObject.SetActive(b);
        BattleBottomHUD.gameObject.SetActive(b);
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
        {
            TopTorivalHUD.gameObject.SetActive(b);
            TopHUD.gameObject.SetActive(b);
        }
        else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
        {
            TopTorivalHUD.gameObject.SetActive(b);
            TopHUD.gameObject.SetActive(false);
        }
        else
        {
            TopHUD.gameObject.SetActive(b);
        }

        if (!b)
        {
            _BattleSkill.gameObject.SetActive(false);
            UIMobInfo.AtiveFalse();
        }
    }

    //전멸 됬을 때..
    public void TrueButtonAllHeroRevival(bool b)
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        // Shows the continue screen: targets and battle HUD hide, and the detail panel is filled.
        // Piece dungeons show no name. Other dungeons show "chapter+1-dungeon" and the name, so
        // chapter 0, dungeon 5 reads "1-5 Name"; hidden dungeons use a localized prefix instead.
        // Experience always shows 0, and the current Jalsanix balance is listed.
        if (b)
        {
            UITarget.SetVisibleCheck(false);

            if (Battle.gameObject.activeSelf)
            {
                Battle.gameObject.SetActive(false);
            }

            if (TopRightHUD.gameObject.activeSelf)
            {
                TopRightHUD.gameObject.SetActive(false);
            }

            if (BattleBottomHUD.gameObject.activeSelf)
            {
                BattleBottomHUD.gameObject.SetActive(false);
            }

            SetVisibleTop(false);
            MobGauge.gameObject.SetActive(false);

            if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
            {
                BattleReset.FindChild("Detail").FindChild("Name").GetComponent<UILabel>().text = string.Empty;
                BattleReset.FindChild("Detail").FindChild("gold").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.Battle.PlayGold);
                BattleReset.FindChild("Detail").FindChild("exp").GetComponent<UILabel>().text = CFunc.T(0);
            }
            else
            {
                DungeonData.DungeonInfo diTemp = DungeonData.I.GetDungeonInfo(CFunc.GetUICM().SelectChapter, CFunc.GetUICM().SelectDungeon).Value;
                if (diTemp.Hidden == true)
                {
                    BattleReset.FindChild("Detail").FindChild("Name").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_204"), LangData.Get(diTemp.DungeonName));
                }
                else
                {
                    BattleReset.FindChild("Detail").FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}-{1} {2}", CFunc.GetUICM().SelectChapter + 1, CFunc.GetUICM().SelectDungeon, LangData.Get(diTemp.DungeonName));
                }
                BattleReset.FindChild("Detail").FindChild("gold").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.Battle.PlayGold);
                BattleReset.FindChild("Detail").FindChild("exp").GetComponent<UILabel>().text = CFunc.T(0);
            }

            Transform temp = BattleReset.FindChild("Bottom").FindChild("Jalsanix");
            temp.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_739");
            temp.FindChild("Count").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.Jalsanix);
            GetCardInfo(true);

            if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
            {
                UIMobInfo.AtiveFalse();
            }
        }
        else
        {
            // Reverses the above, and for daily dungeons reopens the mob info for enemy 0, which
            // must exist.
            UITarget.SetVisibleCheck(true);

            if (!Battle.gameObject.activeSelf)
            {
                Battle.gameObject.SetActive(true);
            }

            if (!TopRightHUD.gameObject.activeSelf)
            {
                TopRightHUD.gameObject.SetActive(true);
            }

            if (!BattleBottomHUD.gameObject.activeSelf)
            {
                BattleBottomHUD.gameObject.SetActive(true);
            }

            if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
            {
                UIMobInfo.Visible(SingletonMono<Managers>.I.Mob.NowBattleEnemyList[0]);
            }
            SetVisibleTop(true);
            MobGauge.gameObject.SetActive(true);
        }

        // The reset panel is toggled last, after the HUD around it has been updated.
        if (!b)
        {
            ActiveFalse(BattleReset.gameObject);
        }
        else
        {
            ActiveTrue(BattleReset.gameObject);
        }
    }

    /// <summary>
    /// Called before the battle menu opens so the balance shown on the reset panel is current.
    /// </summary>
    public void RefreshBattleResetJalsanix()
    {
        BattleReset.FindChild("Bottom").FindChild("Jalsanix").FindChild("Count").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.Jalsanix);
    }

    private void GetCardInfo(bool isVisible)
    {
    }

    /// <summary>
    /// Like the other button helpers below, it first closes the skill popup if open.
    /// </summary>
    private void VisibleCancelButton(bool isEn)
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        Cancelbtn.gameObject.SetActive(isEn);
    }
    public void AutoButtonEnabled(bool isEn)
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        AutoBtn.GetComponent<UIButton>().isEnabled = isEn;
    }
    public void FastButtonEnabled(bool isEn)
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        FastBtn.GetComponent<UIButton>().isEnabled = isEn;
    }

    /// <summary>
    /// button_auto01 marks auto on and button_auto00 off; only the normal sprite changes.
    /// </summary>
    void SettingAutoButton()
    {
        if (CFunc.isAuto)
        {
            AutoBtn.GetComponent<UIButton>().normalSprite = "button_auto01";
        }
        else
        {
            AutoBtn.GetComponent<UIButton>().normalSprite = "button_auto00";
        }
    }

    /// <summary>
    /// Any manual battle action calls this: if auto is on, it is turned off for the session and
    /// globally and saved, so auto does not return next battle.
    /// </summary>
    public void OffAutoButton()
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (CFunc.isAuto)
        {
            CFunc.isGlobalAuto = false;
            CFunc.isAuto = false;
            CFunc.GetOption().SaveGlobalOption();
            SettingAutoButton();
        }
    }

    public Vector3 GetTopHUDPos()
    {
        return TopHUD.localPosition;
    }

    public GameObject GetTopHUD(string strName)
    {
        return TopHUD.FindChild(strName).gameObject;
    }

    /// <summary>
    /// The money effect is spawned every call. Only when the target has an effect_dummy_top child
    /// is it placed from the target's position, that child's offset, its parent's Y scale and the
    /// target's layer, then parented and renamed; otherwise it stays unparented but is still stored
    /// in gMoney.
    /// </summary>
    public void SetMoney(GameObject target)
    {
        gMoney = (GameObject)Instantiate(Resources.Load("UI/UIMoney", typeof(GameObject)));

        GameObject respointTop = CFunc.GetChild(target, "effect_dummy_top");
        if (respointTop)
        {
            gMoney.GetComponent<UIMoney>().Setup(
            target.transform.position,
            respointTop.transform.localPosition,
            respointTop.transform.parent.localScale.y,
                target.layer
            );
            gMoney.transform.parent = CFunc.GetHUDChild("MonsterMoney").transform;
            gMoney.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            gMoney.name = "UIMoney";
        }
    }

    /// <summary>
    /// Same placement as SetMoney for the card-drop effect, at full scale and without keeping a
    /// reference.
    /// </summary>
    public void SetCard(GameObject target)
    {
        GameObject effect = null;
        effect = (GameObject)Instantiate(Resources.Load("UI/UICard", typeof(GameObject)));
        GameObject respointTop = CFunc.GetChild(target, "effect_dummy_top");
        if (respointTop)
        {
            effect.GetComponent<UICard>().Setup(
            target.transform.position,
            respointTop.transform.localPosition,
            respointTop.transform.parent.localScale.y,
                target.layer
            );
            effect.transform.parent = CFunc.GetHUDChild("MonsterMoney").transform;
            effect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            effect.name = "UICard";
        }
    }

    public void GoldEffectEnd()
    {
        GoldEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggle reverses the alpha tween's direction, so consecutive starts alternate fade direction;
    /// GoldEffectEnd hides the effect.
    /// </summary>
    public void GoldEffectStart()
    {
        GoldEffect.gameObject.SetActive(true);
        GoldEffect.gameObject.GetComponent<TweenAlpha>().Toggle();
    }

    public void CardEffectEnd()
    {
        CardEffect.gameObject.SetActive(false);
    }

    public void CardEffectStart()
    {
        CardEffect.gameObject.SetActive(true);
        CardEffect.gameObject.GetComponent<TweenAlpha>().Toggle();
    }

    /// <summary>
    /// Leaves buff-target mode. Auto is re-enabled except in real-time PvP, and every target marker
    /// hides. Each hero acting now is disabled; any other hero is enabled only if it is not already
    /// in the button order queue. The mode switches back to Battle last, so the cards set in the
    /// loop still get the Buff-mode handling in SettingSelectBtnEnable.
    /// </summary>
    public void CancelClick()
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
        {
            if (SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
            {
                AutoButtonEnabled(true);
            }

            for (int i = 0; i < 4; i++)
            {
                SetBuffTargetVisible(i, false);
            }

            for (int i = 0; i < Managers.I.Mob.HeroList.Count; i++)
            {
                Body myBody = Managers.I.Mob.HeroList[i];
                if (myBody != null)
                {
                    Debug.Log("Name : " + myBody.name + " " + myBody.MyOneOrder + " " + myBody.MyTurn);
                    if (myBody.MyOneOrder || myBody.MyTurn)
                    {
                        SelectBtnEnable(myBody.eSlotNum, false);
                    }
                    else
                    {
                        bool bReadySkill = true;

                        for (int j = 0; j < Managers.I.Battle.ButtonOrderHeroIndex.Count; j++)
                        {
                            ButtonOrderHero bt = Managers.I.Battle.ButtonOrderHeroIndex[j];
                            if (myBody.eSlotNum == CFunc.GetHeroSlot(bt.Index))
                            {
                                bReadySkill = false;
                                break;
                            }
                        }
                        SelectBtnEnable(myBody.eSlotNum, bReadySkill);
                    }
                }
            }
            SetCancelBtnAndutoBtn();
            CFunc.eBtnMode = EUtil.BattleBtnMode.Battle;
        }
    }

    /// <summary>
    /// In real-time PvP the auto button stays locked; the cancel button always hides.
    /// </summary>
    public void SetCancelBtnAndutoBtn()
    {
        if (Managers.I.Battle.PvpMode == EUtil.PvpMode.Real)
        {
            AutoButtonEnabled(false);
        }

        Cancelbtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds the clicked hero to the selecting hero's TargetList. When the count reaches TargetCnt,
    /// targeting is marked manual, the chosen skill is queued and buff mode ends. With TargetCnt 2,
    /// the first pick only records and the second queues. The selector's card is disabled after
    /// CancelClick, so it ends disabled whatever CancelClick decided.
    /// </summary>
    private void SetBuffTarget(int nHeroIndex)
    {
        Body me = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(SingletonMono<Managers>.I.Mob.SelectSlotNum));
        Body target = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(nHeroIndex));
        me.TargetList.Add(target);
        if (TargetCnt <= me.TargetList.Count)
        {
            me.IsManualSelectTarget = true;

            if (SelectSkillNum == 0)
            {
                SingletonMono<Managers>.I.Battle.AddButtonOrderHero(Managers.I.Mob.SelectSlotNum, EUtil.SkillModeType.Skill00, EUtil.EMobState.Skill);
            }
            else
            {
                SingletonMono<Managers>.I.Battle.AddButtonOrderHero(Managers.I.Mob.SelectSlotNum, EUtil.SkillModeType.Skill01, EUtil.EMobState.Skill);
            }
            CancelClick();
            SelectBtnEnable(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum), false);
        }
    }

    /// <summary>
    /// Shared click handler that dispatches on the pressed button's object name; names not listed
    /// do nothing.
    /// </summary>
    public void OnBtnClick()
    {
        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (UIButton.current.gameObject.name.Equals("Play"))
        {
            // Continuing after a wipe costs DungeonReplayJalsanix. With too little, the purchase popup
            // opens instead.
            if (SingletonMono<Managers>.I.UserInfo.Jalsanix < EtcData.DungeonReplayJalsanix)
            {
                UIBuyZemPopup.SetActive(true);
            }
            else
            {
                AnalyticsManager.AM_SurrenderGame((int)EUtil.AnalyticsGiveupType.Proceed);
                SingletonMono<Managers>.I.Web.SendContinueDungeon();
            }
        }
        else if (UIButton.current.gameObject.name.Equals("Giveup"))
        {
            // Quests leave at once as a loss; other battles ask for confirmation first.
            AnalyticsManager.AM_SurrenderGame((int)EUtil.AnalyticsGiveupType.Giveup);

            if (SingletonMono<Managers>.I.Battle.IsQuest)
                ExitGame(false);
            else
                UIGiveupPopup.SetActive(true);
        }
        else if (UIButton.current.gameObject.name.Equals("fastbtn"))
        {
            // The fast toggle is saved as the global default and applied to the time scale
            // immediately.
            CFunc.isfast = !CFunc.isfast;
            CFunc.isGlobalFast = CFunc.isfast;
            CFunc.GetOption().SaveGlobalOption();

            SettingFast();
        }
        else if (UIButton.current.gameObject.name.Equals("menubtn"))
        {
            RefreshBattleResetJalsanix();
            GameMenu();
        }
        else if (UIButton.current.gameObject.name.Equals("SkillTest"))
        {
            SingletonMono<Managers>.I.Mob.AllFillSkillPoint();
        }
        else if (UIButton.current.gameObject.name.Equals("DebugBtn"))
        {
            CFunc.isTotalDebug = !CFunc.isTotalDebug;
        }
        else if (UIButton.current.gameObject.name.Equals("ChatBtn"))
        {
            if (!UIChat.GetActive())
            {
                UIChat.SetActive(true, true);
            }
        }
        else if (UIButton.current.gameObject.name.Equals("escape"))
        {
            SetQuit(true);
        }
        else if (UIButton.current.gameObject.name.Equals("skiptutbtn"))
        {
            SkipTutorial();
        }
        else if (UIButton.current.gameObject.name.Equals("Element"))
        {
            UITutorialDescPopup.SetActive(true, 10, UIButton.current.gameObject);
        }
    }

    /// <summary>
    /// Records the tutorial step, clears drops and battle state, marks the quest a victory, ends
    /// the tutorial and loads the village.
    /// </summary>
    public void SkipTutorial()
    {
        AnalyticsManager.AM_Tutorial((int)SingletonMono<Managers>.I.Tutorial.tIndex);
        SingletonMono<Managers>.I.Mob.NowBattleDropHero.Clear();
        SingletonMono<Managers>.I.Battle.ClearInit();
        SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Victory;
        SingletonMono<Managers>.I.Tutorial.EndTutorial((int)SingletonMono<Managers>.I.Tutorial.tIndex);
        SetSkipTutorialBtn(false);
        SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
    }

    /// <summary>
    /// Shows a fixed warning and offers to leave the battle. In the battle zone, non-real-time
    /// battles are paused with time scale 0, and the callback restores the fast or normal speed
    /// before ending or resuming. Boss raids always pause, and declining simply resumes.
    /// </summary>
    public void KickOut()
    {
        if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone)
        {
            if (SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
            {
                SingletonMono<Managers>.I.Battle.IsPauseBattle = true;
                Time.timeScale = 0;
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, "WARNING", "Data Modification Detected. You will exit from battle to avoid further damage with the game or your account.", (result) =>
            {
                if (SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
                {
                    if (CFunc.isfast)
                        Time.timeScale = EtcData.GameSpeed;
                    else
                        Time.timeScale = 1f;
                }
                if (result)
                { EndGame(); }
                else
                { SingletonMono<Managers>.I.Battle.IsPauseBattle = false; }
            });
        }
        else if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BossRaid)
        {
            Time.timeScale = 0f;
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, "WARNING", "Data Modification Detected. You will exit from battle to avoid further damage with the game or your account.", (result) =>
            {
                if (CFunc.isfast)
                    Time.timeScale = EtcData.GameSpeed;
                else
                    Time.timeScale = 1f;

                if (result)
                {
                    SingletonMono<Managers>.I.BossRaid.EndPlayBossRaid();
                }
            });
        }
    }

    /// <summary>
    /// Same pause-and-confirm flow as KickOut, but with the localized Yes/No exit prompt.
    /// </summary>
    public void GameMenu()
    {
        if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone)
        {
            if (SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
            {
                SingletonMono<Managers>.I.Battle.IsPauseBattle = true;
                Time.timeScale = 0;
            }
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Exit, LangData.Get("Text_38"), LangData.Get("Text_34"), (result) =>
            {
                if (SingletonMono<Managers>.I.Battle.PvpMode != EUtil.PvpMode.Real)
                {
                    if (CFunc.isfast)
                        Time.timeScale = EtcData.GameSpeed;
                    else
                        Time.timeScale = 1f;
                }
                if (result)
                { EndGame(); }
                else
                { SingletonMono<Managers>.I.Battle.IsPauseBattle = false; }
            });
        }
        else if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BossRaid)
        {
            Time.timeScale = 0f;
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Exit, LangData.Get("Text_38"), LangData.Get("Text_34"), (result) =>
            {
                if (CFunc.isfast)
                    Time.timeScale = EtcData.GameSpeed;
                else
                    Time.timeScale = 1f;

                if (result)
                {
                    SingletonMono<Managers>.I.BossRaid.EndPlayBossRaid();
                }
            });
        }
    }

    /// <summary>
    /// When the clear camera animation is still playing, the first call only skips it to the result
    /// event. Otherwise it resets capture state. PvP then ends by mode: real-time shows or escapes
    /// the result screen or sends a give-up, AI reports the match as lost, and other modes show a
    /// local loss result. Every other battle goes through ExitGame(false).
    /// </summary>
    public void EndGame()
    {
        if (UIBossInfo.GetActive())
        {
            UIBossInfo.SetActive(false);
        }

        UIMobInfo.AtiveFalse();

        if (gMoney != null)
            DestroyImmediate(gMoney);

        if (CFunc.CheckZoneClear())
        {
            GameObject mainCamObj = Camera.main.gameObject;
            if (mainCamObj.GetComponent<Animation>().isPlaying)
            {
                mainCamObj.GetComponent<Animation>().Stop();
                mainCamObj.GetComponent<CameraEvent>().ResultEvent();
                return;
            }
        }

        SingletonMono<Managers>.I.UserInfo.isCapture = false;
        SingletonMono<Managers>.I.UserInfo.HuntCount = 0;

        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
        {
            SingletonMono<Managers>.I.Battle.FinishPvp();

            if (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real)
            {
                if (UIPvpResult.GetActive())
                {
                    UIPvpResult.GetInst().OnEscapeKey();
                }
                else
                {
                    SingletonMono<Managers>.I.Web.SendPvpGiveup();
                }
            }
            else if (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.AI)
            {
                SingletonMono<Managers>.I.Web.SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, EUtil.PvpMode.AI, false);
            }
            else
            {
                CFunc.BattleResultUIMode();
                UIPvpResult.ResultInfo Temp = new UIPvpResult.ResultInfo();
                Temp.isWin = false;
                Temp.beforeDuelScore = SingletonMono<Managers>.I.UserInfo.DuelScore;
                Temp.beforeRank = SingletonMono<Managers>.I.UserInfo.DuelRanking;
                UIPvpResult.SetActive(true, Temp);
            }
        }
        else
        {
            CFunc.GetHUDC().ExitGame(false);
        }
    }

    /// <summary>
    /// A loss after the master skill fired is reported to the server first. Capture, hunt, enemy
    /// selection, drop and battle state are then cleared before routing. Quests return to the
    /// village and mark a loss as Failed. Dungeon or untyped battles search for a boss raid when
    /// none is active, otherwise return. Boss raids clear raid state, and guild battles always
    /// report Lose; all of these load the village.
    /// </summary>
    public void ExitGame(bool isWin = true)
    {
        if (isWin == false && SingletonMono<Managers>.I.Battle.MasterSkillFire)
        {
            SingletonMono<Managers>.I.Web.SendGiveupDungeon((int)EUtil.GiveUpType.MasterSkill);
        }

        SingletonMono<Managers>.I.UserInfo.HunterBtnClick = false;
        SingletonMono<Managers>.I.UserInfo.isCapture = false;
        SingletonMono<Managers>.I.UserInfo.HuntCount = 0;
        SingletonMono<Managers>.I.Mob.SelectEnemyMob = EUtil.MobSlot.None;
        SingletonMono<Managers>.I.Mob.NowBattleDropHero.Clear();
        SingletonMono<Managers>.I.Battle.ClearInit();

        if (SingletonMono<Managers>.I.Battle.IsQuest == true)
        {
            if (isWin == false)
            {
                SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Failed;
            }
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
        else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.None)
        {
            if (CFunc.eBossRaidState == EUtil.BossRaidState.None)
            {
                SingletonMono<Managers>.I.Web.SendFindbossraid();
            }
            else
            {
                SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
            }
        }
        else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.BossRaid)
        {
            SingletonMono<Managers>.I.BossRaid.ClearInit();
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
        else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
        {
            SingletonMono<Managers>.I.Web.SendEndAttackGuild(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Lose);
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
        else
        {
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
    }

    /// <summary>
    /// Fast mode runs the whole game at EtcData.GameSpeed through Time.timeScale; normal mode
    /// resets it to 1.
    /// </summary>
    private void SettingFast()
    {
        if (CFunc.isfast)
        {
            FastBtn.GetComponent<UIButton>().normalSprite = "button_X201";
            Time.timeScale = EtcData.GameSpeed;
        }
        else
        {
            FastBtn.GetComponent<UIButton>().normalSprite = "button_X200";
            Time.timeScale = 1f;
        }
    }

    /// <summary>
    /// Ignored in capture mode. Skip and auto are handled in any game mode, but hero cards respond
    /// only in battle game mode. Cards map to hero indices as hero0btn to 2, hero1btn to 0,
    /// hero2btn to 1 and hero3btn to 3. In Battle mode a living hero opens its skill panel and
    /// highlights its card. In Buff mode the card becomes a buff target and is disabled.
    /// </summary>
    public void OnBattleBtnClick(GameObject obj)
    {
        if (CFunc.isCaptureMode)
            return;

        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (obj.name.Equals("skipbtn"))
        {
            SingletonMono<Managers>.I.BossRaid.EndPlayBossRaid();
        }
        else if (obj.name.Equals("autobtn"))
        {
            CFunc.isAuto = !CFunc.isAuto;
            CFunc.isGlobalAuto = CFunc.isAuto;
            CFunc.GetOption().SaveGlobalOption();
            SettingAutoButton();
        }

        if (CFunc.eGameMode != EUtil.GameMode.Battle)
        {
            return;
        }

        int nHeroIndex = 0;

        if (obj.name.Equals("hero0btn"))
        {
            if (CFunc.eBtnMode == EUtil.BattleBtnMode.Battle)
            {
                OffAutoButton();

                Body body = SingletonMono<Managers>.I.Mob.GetHero(CFunc.GetHeroSlot(2));
                if (body != null && body.IsDie == false)
                {
                    // The camera moves to the hero only when it has a usable skill, outside boss
                    // maps and daily dungeons, and when fast mode is off.
                    if (SingletonMono<Managers>.I.Mob.isSkillHero() == true && SingletonMono<Managers>.I.Map.IsBossMap == false && SingletonMono<Managers>.I.Battle.DungeonType != EUtil.DungeonType.Daily && !CFunc.isfast)
                    {
                        CFunc.MCamera().SlotTwoMove();
                    }

                    nHeroIndex = 2;
                    SetSkillVisibleDetail(nHeroIndex);
                    SelectBtnDepthChange(0);
                }
            }
            else if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
            {
                SelectBtnEnable(EUtil.MobSlot.THREE, false);
                SetBuffTargetVisible(0, false);
                SetBuffTarget(2);
            }
        }
        else if (obj.name.Equals("hero1btn"))
        {
            if (CFunc.eBtnMode == EUtil.BattleBtnMode.Battle)
            {
                OffAutoButton();
                Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(0));
                if (body != null && body.IsDie == false)
                {
                    if (SingletonMono<Managers>.I.Mob.isSkillHero() == true && Managers.I.Map.IsBossMap == false && SingletonMono<Managers>.I.Battle.DungeonType != EUtil.DungeonType.Daily && !CFunc.isfast)
                    {
                        CFunc.MCamera().SlotZeroMove();
                    }

                    nHeroIndex = 0;
                    SetSkillVisibleDetail(nHeroIndex);
                    SelectBtnDepthChange(1);
                }
            }
            else if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
            {
                SelectBtnEnable(EUtil.MobSlot.ONE, false);
                SetBuffTargetVisible(1, false);
                SetBuffTarget(0);
            }
        }
        else if (obj.name.Equals("hero2btn"))
        {
            if (CFunc.eBtnMode == EUtil.BattleBtnMode.Battle)
            {
                OffAutoButton();
                Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(1));
                if (body != null && body.IsDie == false)
                {
                    if (SingletonMono<Managers>.I.Mob.isSkillHero() == true && Managers.I.Map.IsBossMap == false && SingletonMono<Managers>.I.Battle.DungeonType != EUtil.DungeonType.Daily && !CFunc.isfast)
                    {
                        CFunc.MCamera().SlotOneMove();
                    }

                    nHeroIndex = 1;
                    SetSkillVisibleDetail(nHeroIndex);
                    SelectBtnDepthChange(2);
                }
            }
            else if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
            {
                SelectBtnEnable(EUtil.MobSlot.TWO, false);
                SetBuffTargetVisible(2, false);
                SetBuffTarget(1);
            }
        }
        else if (obj.name.Equals("hero3btn"))
        {
            if (CFunc.eBtnMode == EUtil.BattleBtnMode.Battle)
            {
                OffAutoButton();
                Body body = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(3));
                if (body != null && body.IsDie == false)
                {
                    if (SingletonMono<Managers>.I.Mob.isSkillHero() == true && Managers.I.Map.IsBossMap == false && SingletonMono<Managers>.I.Battle.DungeonType != EUtil.DungeonType.Daily && !CFunc.isfast)
                    {
                        CFunc.MCamera().SlotThreeMove();
                    }

                    nHeroIndex = 3;
                    SetSkillVisibleDetail(nHeroIndex);
                    SelectBtnDepthChange(3);
                }
            }
            else if (CFunc.eBtnMode == EUtil.BattleBtnMode.Buff)
            {
                SelectBtnEnable(EUtil.MobSlot.FOUR, false);
                SetBuffTargetVisible(3, false);
                SetBuffTarget(3);
            }
        }
    }

    /// <summary>
    /// Iterates from the last child down; Destroy takes effect at the end of the frame.
    /// </summary>
    public void MobGaugeAllDelete()
    {

        for (int i = MobGauge.childCount - 1; i >= 0; i--)
        {
            Destroy(MobGauge.GetChild(i).gameObject);
        }
    }

    public GameObject GetVillageGauge()
    {
        Transform child = _Village.FindChild("NpcQuests").FindChild("Slider");
        if (child)
        {
            return child.gameObject;
        }
        else
        {
            return null;
        }
    }

    public GameObject GetNpc(string szName)
    {
        Transform parent = CFunc.GetNpcs().transform;

        Transform child = parent.FindChild(szName);
        if (child)
        {
            return child.gameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Searches every descendant, inactive ones and _Quests itself included, and returns the first
    /// one whose name matches, or null.
    /// </summary>
    public GameObject GetNpcQuest(string szName)
    {
        Transform[] tChilds = _Quests.GetComponentsInChildren<Transform>(true); ;
        foreach (Transform child in tChilds)
        {
            if (child.gameObject.name.Equals(szName))
            {
                return child.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys every descendant named with the index, not just the first.
    /// </summary>
    public void DeleteQuestMark(int index) //퀘스트느낌표 삭제
    {
        Transform[] tChilds = _Quests.GetComponentsInChildren<Transform>(true); ;
        foreach (Transform child in tChilds)
        {
            if (child.gameObject.name.Equals(index.ToString()))
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Works only in the village. Showing is refused while an extra quest is in progress or when
    /// the current quest number has no quest data; hiding is never refused.
    /// </summary>
    public void SetActiveNpcQuest(bool isActive)
    {
        if (SingletonMono<Managers>.I.Map.CurrentMapType != EUtil.MapType.Village)
        { return; }

        if (_Quests)
        {
            if (isActive)
            {
                if (SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
                {
                    return;
                }
                else
                {
                    if (!QuestData.I.GetQuest(SingletonMono<Managers>.I.UserInfo.QuestNum).HasValue)
                    {
                        return;
                    }
                }
            }

            if (_Quests.gameObject.activeSelf != isActive)
            {
                _Quests.gameObject.SetActive(isActive);
            }
        }
    }

    public void EndTitleAction()
    {
        TitleAction.gameObject.SetActive(false);
    }

    public Transform GetBattleTalk()
    {
        return BattleTalk;
    }

    public GameObject GetCaptureButton()
    {
        return Capturebtn.gameObject;
    }

    /// <summary>
    /// The capture button is enabled only when asked and at least one capture remains; the count
    /// sprite is refreshed in both cases.
    /// </summary>
    public void VisibleCaptureButton(bool isEn)
    {
        CheckCountImage();
        if (isEn)
        {
            if (SingletonMono<Managers>.I.UserInfo.HuntCount <= 0)
            {
                Capturebtn.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                Capturebtn.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            Capturebtn.GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void MasterSkillEtcSetting()
    {
        CancelClick();
        ActiveFalse(_BattleSkill.gameObject);
        SelectBtnDepthChange(-1, true);
        CFunc.MCamera().EndCameraEffectBattleReady();
    }

    /// <summary>
    /// Builds the sprite name from the count, so 2 captures gives "Capture_2"; a sprite must exist
    /// for each possible count.
    /// </summary>
    public void CheckCountImage()
    {
        Capturebtn.FindChild("num").GetComponent<UISprite>().spriteName = string.Format("Capture_{0}", SingletonMono<Managers>.I.UserInfo.HuntCount);
    }

    /// <summary>
    /// Capture mode makes OnBattleBtnClick and OnMasterSkillBtn ignore input. It also closes the
    /// skill panel, turns off auto and disables the capture button.
    /// </summary>
    public void CaptureClick()
    {
        if (!SingletonMono<Managers>.I.Mob.IsCanCapture())
        {
            return;
        }

        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        CFunc.isCaptureMode = true;
        ActiveFalse(_BattleSkill.gameObject);
        OffAutoButton();
        SingletonMono<Managers>.I.Mob.IsHPDown();
        SingletonMono<Managers>.I.UserInfo.HunterBtnClick = true;
        VisibleCaptureButton(false);
    }

    /// <summary>
    /// The count never goes below 0.
    /// </summary>
    public void UseCapture()
    {
        if (SingletonMono<Managers>.I.UserInfo.HuntCount > 0)
        {
            SingletonMono<Managers>.I.UserInfo.HuntCount -= 1;
        }
        CheckCountImage();
    }

    /// <summary>
    /// Resets the pressed button's visual state first, then dispatches by name. Each locked feature
    /// shows a level-limit popup and returns when the user is below its level: dungeon 2, mail 2,
    /// training 3, store 4, daily 6, piece dungeon and hero collection 8, special shop and raids
    /// 10, PvP 12, guild 40.
    /// </summary>
    public void VillageBtnClick()
    {
        UIButton.current.SetState(UIButtonColor.State.Normal, true);

        if (UIButton.current.name.Equals("DungeonBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 2)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), string.Format(LangData.Get("Text_1281"), 2), (result) =>
                { });
                return;
            }
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonMain, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("PieceDungeonBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 8)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1283"), 8)), (result) =>
                { });
                return;
            }
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("MailBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 2)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1284"), 2)), (result) =>
                { });
                return;
            }
            SingletonMono<Managers>.I.Web.SendPostList();
        }
        else if (UIButton.current.name.Equals("TraningBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 3)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (LangData.Get("Text_1291")), (result) =>
                { });
                return;
            }
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("PvpBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 12)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1286"), 12)), (result) =>
                { });
                return;
            }

            SingletonMono<Managers>.I.Web.SendGetPvpInfo();
        }
        else if (UIButton.current.name.Equals("SpecialShopBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 10)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1287"), 10)), (result) =>
                { });
                return;
            }

            CFunc.GetUICM().SelectShopTab = (EUtil.ShopTab.RaidCoin);
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("BossBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 10)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1288"), 10)), (result) =>
                { });
                return;
            }

            SingletonMono<Managers>.I.Web.SendBossraidlist(1);
        }
        else if (UIButton.current.name.Equals("StoreBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 4)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1289"), 4)), (result) =>
                { });
                return;
            }

            SingletonMono<Managers>.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.Shop);
            CFunc.GetUICM().SelectShopTab = (EUtil.ShopTab.Package);
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("DayBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 6)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (string.Format(LangData.Get("Text_1290"), 6)), (result) =>
                { });
                return;
            }

            SingletonMono<Managers>.I.Web.SendGetdailydungeonindex();
        }
        else if (UIButton.current.name.Equals("InvenBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 8)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (LangData.Get("Text_1285")), (result) =>
                { });
                return;
            }

            CFunc.GetUICM().SelectMIndex = 0;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.ManufactureList, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("MyBossBtn") || UIButton.current.name.Equals("BossListBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 10)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.LevelLimit, LangData.Get("Text_38"), (LangData.Get("Text_1288")), (result) =>
                { });
                return;
            }
            SingletonMono<Managers>.I.Web.SendBossraidlist(1);
        }
        else if (UIButton.current.name.Equals("GuildBtn"))
        {
            if (Managers.I.UserInfo.UserLevel < 40)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), (LangData.Get("Text_1310")), (result) =>
                { });
                return;
            }

            CFunc.GetUICM().SelectShopTab = (EUtil.ShopTab.RaidCoin);
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMain, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("BossVisibleBtn"))
        {
            Debug.Log("BossVisibleBtn =>" + CFunc.eBossRaidState);
            if (CFunc.eBossRaidState == EUtil.BossRaidState.None)
                SingletonMono<Managers>.I.Web.SendFindbossraid();
        }
        else if (UIButton.current.name.Equals("HideBtn"))
        {
            // Flips the menu state and slides it to -240 (open) or -720 (closed) over 0.2 s,
            // matching the position Start set.
            isOpenHideMenu = !isOpenHideMenu;
            string spriteName = isOpenHideMenu ? "icon_slot_open_01" : "icon_slot_open_00";
            VillageHideMenuBtn.normalSprite = spriteName;
            VillageHideMenuBtn.hoverSprite = spriteName;
            VillageHideMenuBtn.pressedSprite = spriteName;

            Vector3 pos = VillageHideMenu.transform.localPosition;
            pos.x = isOpenHideMenu ? -240 : -720;
            TweenPosition.Begin(VillageHideMenu, 0.2f, pos);
        }
        else if (UIButton.current.name.Equals("EventBtn"))
        {
            UIEventPopup.SetActive(true, UIEventPopup.NoticeEventType.Main);
        }
        else if (UIButton.current.name.Equals("Achievebtn"))
        {
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Assignment, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("Friendbtn"))
        {
            SingletonMono<Managers>.I.Web.SendFriendList();
        }
        else if (UIButton.current.name.Equals("Myherobtn"))
        {
            CFunc.GetUICM().SelectRating = UIHeroBook.SortFirstMode.All;
            CFunc.GetUICM().SelectProperty = UIHeroBook.SortSecondMode.All;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBook, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("Event"))
        {
            UIBanner.SetActive(true);
        }
        else if (UIButton.current.name.Equals("StickerBtn"))
        {
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.StickerList, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("BonusBtn"))
        {
            SingletonMono<Managers>.I.Web.SendTimeBonusInfo();
        }
        else if (UIButton.current.name.Equals("CallHomeBtn"))
        {
            UICrossShock.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same card-to-slot mapping as UIHeroSetting.
    /// </summary>
    public void CardBuffUpdate()
    {
        if (Managers.I.Mob.GetHeroCount() > 0)
        {
            // 0번 hero
            SetbuffIcon(SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.THREE), HeroBuffIcons0);

            // 1번 hero
            SetbuffIcon(SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.ONE), HeroBuffIcons1);

            // 2번 hero
            SetbuffIcon(SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.TWO), HeroBuffIcons2);

            // 3번 hero
            SetbuffIcon(SingletonMono<Managers>.I.Mob.GetHero(EUtil.MobSlot.FOUR), HeroBuffIcons3);
        }
    }

    /// <summary>
    /// Counts only active buffs that are not DirectUse, split into buffs and debuffs. Two buffs and
    /// one debuff show badges "2" and "1"; a zero count or a missing body hides the badge.
    /// </summary>
    private void SetbuffIcon(Body body, Transform icons)
    {
        Transform buff = icons.FindChild("buff");
        Transform debuff = icons.FindChild("debuff");

        if (body)
        {
            int bCount = 0;
            int dCount = 0;
            //BuffState
            for (int i = 0; i < body.Stat.BuffStates.Count; ++i)
            {
                State.BuffState temp = body.Stat.BuffStates[i];

                if (temp.buffData.TurnCheck != EUtil.BuffTurnCheck.DirectUse && temp.buffData.BuffType == EUtil.BuffType.ActiveBuff)
                {
                    if (temp.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
                    {
                        bCount++;
                    }
                    else if (temp.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
                    {
                        dCount++;
                    }
                }
            }

            if (bCount > 0)
            {
                buff.gameObject.SetActive(true);
                buff.FindChild("Label").GetComponent<UILabel>().text = bCount.ToString();
            }
            else
            {
                buff.gameObject.SetActive(false);
            }

            if (dCount > 0)
            {
                debuff.gameObject.SetActive(true);
                debuff.FindChild("Label").GetComponent<UILabel>().text = dCount.ToString();
            }
            else
            {
                debuff.gameObject.SetActive(false);
            }
        }
        else
        {
            buff.gameObject.SetActive(false);
            debuff.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the enemy-turn or my-turn sprite, then runs the banner animation coroutine of the
    /// same name.
    /// </summary>
    public void ShowNextTurn(bool isMyTurn)
    {
        Battle.FindChild("NextTurn").FindChild("Turn").GetComponent<UISprite>().spriteName = !isMyTurn ? "enemy_turn" : "my_turn";
        StartCoroutine(ShowNextTurn());
    }

    /// <summary>
    /// The banner pops from scale 2 to 1 in 0.2 s, holds, slides to X 500 in 0.2 s and hides, about
    /// 0.7 s of scaled time in all. Z scale is 0 because the banner is flat.
    /// </summary>
    IEnumerator ShowNextTurn()
    {
        GameObject nextTurn = Battle.FindChild("NextTurn").gameObject;
        nextTurn.SetActive(true);
        nextTurn.transform.localPosition = Vector3.zero;
        nextTurn.transform.localScale = new Vector3(2f, 2f, 0f);

        UITweener tween = TweenScale.Begin(nextTurn, 0.2f, Vector3.one);
        tween.method = UITweener.Method.EaseOut;

        yield return new WaitForSeconds(0.5f);

        tween = TweenPosition.Begin(nextTurn, 0.2f, new Vector3(500f, 0, 0));
        tween.method = UITweener.Method.EaseIn;

        yield return new WaitForSeconds(0.2f);
        nextTurn.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Mini-zone updates are skipped for quests of type "DungeonMaster"; MiniZoneMove and
    /// MiniZoneEnd use the same guard.
    /// </summary>
    public void SettingMiniZone(int zoneCount)
    {
        if (SingletonMono<Managers>.I.Battle.IsQuest)
        {
            QuestData.QuestInfo q = QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex).Value;

            if (q.type.Equals("DungeonMaster"))
            {
                return;
            }
        }
        miniZone.ZoneSetting(zoneCount);
    }

    public void MiniZoneMove(int index)
    {
        if (SingletonMono<Managers>.I.Battle.IsQuest)
        {
            QuestData.QuestInfo q = QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex).Value;

            if (q.type.Equals("DungeonMaster"))
            {
                return;
            }
        }
        miniZone.ZoneMove(index);
    }

    public void MiniZoneEnd(int index)
    {
        if (SingletonMono<Managers>.I.Battle.IsQuest)
        {
            QuestData.QuestInfo q = QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex).Value;

            if (q.type.Equals("DungeonMaster"))
            {
                return;
            }
        }
        miniZone.ZoneEnd(index);
    }

    Vector2 scrollViewVector = Vector2.zero;
    public string InnerText { get { return _innerText; } set { _innerText = value; } }
    protected string _innerText = string.Empty;

    /// <summary>
    /// Draws an editable debug text area only while CFunc.isTotalDebug is on; edits write straight
    /// back into _innerText.
    /// </summary>
    void OnGUI()
    {
        if (CFunc.isTotalDebug)
        {
            scrollViewVector = GUI.BeginScrollView(new Rect(0, 265, 470, 200), scrollViewVector, new Rect(0, 0, 470, 1550));
            _innerText = GUI.TextArea(new Rect(0, 0, 470, 1550), _innerText);
            GUI.EndScrollView();
        }
    }

    /// <summary>
    /// Plays a hit effect over a hero card only in daily dungeons, not in boss raids and not while
    /// battle info is open. The slot picks the card by the same mapping as elsewhere, and the
    /// effect is placed at the card's position.
    /// </summary>
    public void SetEffectUIHit(EUtil.MobSlot eSlot)
    {
        if (SingletonMono<Managers>.I.Battle.DungeonType != EUtil.DungeonType.Daily)
        {
            return;
        }

        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.BossRaid)
        {
            return;
        }


        if (UIBattleInfo.GetActive())
        {
            return;
        }

        string strTemp = string.Empty;
        switch (eSlot)
        {
            case EUtil.MobSlot.ONE:
                strTemp = CFunc.SetString("hero1");
                break;

            case EUtil.MobSlot.TWO:
                strTemp = CFunc.SetString("hero2");
                break;

            case EUtil.MobSlot.THREE:
                strTemp = CFunc.SetString("hero0");
                break;

            case EUtil.MobSlot.FOUR:
                strTemp = CFunc.SetString("hero3");
                break;
        }
        UIButton heroBtn = HeroBtns.FindChild(strTemp).FindChild("rotate").FindChild(CFunc.SetString(strTemp, "btn")).GetComponent<UIButton>();

        GameObject uiHit = Instantiate(Resources.Load(CFunc.SetString("Effect/ui_hit"))) as GameObject;
        uiHit.name = "ui_hit";
        CFunc.UIChildAttach(uiHit);
        uiHit.transform.position = heroBtn.transform.position;
        uiHit.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Skill bars hide while battle info is open; HeroBtnsVislble turns them back on.
    /// </summary>
    public void battleInfoBtnClick()
    {
        HeroBtns.FindChild("hero0").FindChild("SkillBar").gameObject.SetActive(false);
        HeroBtns.FindChild("hero1").FindChild("SkillBar").gameObject.SetActive(false);
        HeroBtns.FindChild("hero2").FindChild("SkillBar").gameObject.SetActive(false);
        HeroBtns.FindChild("hero3").FindChild("SkillBar").gameObject.SetActive(false);

        if (UISkillPopup.GetActive())
        {
            UISkillPopup.SetActive(false, null);
        }

        if (!UIBattleInfo.GetActive())
        {
            UIBattleInfo.SetActive(true);
        }
    }

    public void HeroBtnsVislble()
    {
        HeroBtns.FindChild("hero0").FindChild("SkillBar").gameObject.SetActive(true);
        HeroBtns.FindChild("hero1").FindChild("SkillBar").gameObject.SetActive(true);
        HeroBtns.FindChild("hero2").FindChild("SkillBar").gameObject.SetActive(true);
        HeroBtns.FindChild("hero3").FindChild("SkillBar").gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggles the skill detail popup for the selected hero; SelectSlotNum 0..3 passes through as
    /// the index and anything else falls back to 0.
    /// </summary>
    public void SkillBtnPress()
    {
        if (!UISkillPopup.GetActive())
        {
            int nHeroIndex = 0;
            if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 0)
            {
                nHeroIndex = 0;
            }
            else if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 1)
            {
                nHeroIndex = 1;
            }

            if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 2)
            {
                nHeroIndex = 2;
            }
            else if (SingletonMono<Managers>.I.Mob.SelectSlotNum == 3)
            {
                nHeroIndex = 3;
            }

            Body temp = SingletonMono<Managers>.I.Mob.GetHero(CFunc.GetHeroSlot(nHeroIndex));
            UISkillPopup.SetActive(true, temp);
        }
        else
        {
            UISkillPopup.SetActive(false, null);
        }
    }

    /// <summary>
    /// Slides the battle log between 78 (open) and -600 (closed) over 0.2 s and swaps the button
    /// sprites to match.
    /// </summary>
    public void MsgBoxBtnClick()
    {
        isBattleMsgOpen = !isBattleMsgOpen;

        Vector3 pos = _msgBox.transform.localPosition;
        pos.x = isBattleMsgOpen ? 78 : -600;
        TweenPosition.Begin(_msgBox.gameObject, 0.2f, pos);

        _msgBoxBtn.normalSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";
        _msgBoxBtn.hoverSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";
        _msgBoxBtn.pressedSprite = !isBattleMsgOpen ? "text_info00" : "text_info01";
    }

    /// <summary>
    /// Continues after a wipe: clears the all-dead flag, returns the player to standing, hides the
    /// reset panel, revives the heroes, removes the grayscale camera effect and unpauses.
    /// </summary>
    public void OnRePlay()
    {
        SingletonMono<Managers>.I.Battle.AllDieCheck = false;
        Managers.I.Mob.MyPlayer.SetAni("CommonStand");
        TrueButtonAllHeroRevival(false);
        SingletonMono<Managers>.I.Mob.AllHeroRevival();
        CFunc.MCamera().SetGrayScaleEffect(false);
        GetCardInfo(false);
        CFunc.isPause = false;
    }

    public void ResetMonthRemainTime()
    {
        if (SingletonMono<Managers>.I.UserInfo.MonthRemainTime > 0)
        {
            MonthBtn.gameObject.SetActive(true);
        }
        else
        {
            MonthBtn.gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// From level 4, each on-sale special-item product fills the next slot in list order, 0.05 s
    /// apart. SetSpecialItem ignores numbers past 3, so extra products still cost a wait but show
    /// nothing.
    /// </summary>
    public IEnumerator SetupSpecialItems()
    {
        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
        {
            GetSpecialItemMain().gameObject.SetActive(true);
            int currentSpecialItem = 1;
            SpecialItem1.gameObject.SetActive(false);
            SpecialItem2.gameObject.SetActive(false);
            SpecialItem3.gameObject.SetActive(false);
            for (int i = 0; i < ProductData.ProductDataInfos.Count; ++i)
            {
                ProductData.ProductDataInfo temp = ProductData.ProductDataInfos[i];
                if (temp.ShopCategory == EUtil.ShopTab.SpecialItem && temp.SaleStatus > 0)
                {
                    SetSpecialItem(temp, currentSpecialItem);
                    yield return new WaitForSeconds(0.05f);
                    currentSpecialItem++;
                }
            }
        }
        yield break;
    }

    private void SetSpecialItem(ProductData.ProductDataInfo product, int itemNumber)
    {
        switch (itemNumber)
        {
            case 1:
                SpecialItem1.gameObject.SetActive(true);
                SpecialItem1.GetComponent<SpecialItem>().SetItem(product.ProductIndex, itemNumber);
                break;
            case 2:
                SpecialItem2.gameObject.SetActive(true);
                SpecialItem2.GetComponent<SpecialItem>().SetItem(product.ProductIndex, itemNumber);
                break;
            case 3:
                SpecialItem3.gameObject.SetActive(true);
                SpecialItem3.GetComponent<SpecialItem>().SetItem(product.ProductIndex, itemNumber);
                break;
        }
    }
}
