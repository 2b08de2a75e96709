/*
 * Holds the scene's shared UI selection state and switches the menu panels as one navigation
 * system. SetUICommand turns a command into a menu through ChangeUI, which pushes the menu being
 * left onto uiMenuStack and then shows or hides every panel so that only the ones tied to the
 * current menu stay active. BackMenu first lets the current panel handle the back press, then pops
 * the stack and restores the earlier menu through ChangeUI with isBack set, so nothing is pushed
 * again. AllClose empties the stack, restores the HUD and quest state for the current map mode,
 * resets some selections and hides every panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 씬 UI 관리 클래스
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// 닫기 관련 enum
    /// </summary>
    public enum CloseMenuType
    {
        /// <summary>
        /// Default for AllClose. In village mode, every value other than PvpBattle and
        /// BossRaidBattle takes the default path there, which restores the village HUD. Outside
        /// village mode the value is not read at all.
        /// </summary>
        None = -1,
        GuildBattle,
        DungeonBattle,
        TournamentBattle,
        PvpBattle,
        BossRaidBattle
    }

    /// <summary>
    /// 소팅 우선 순위 enum
    /// </summary>
    public enum SortFirstMode
    {
        /// <summary>
        /// Sort order kept in sortFMode. Both the field initializer and InitValues set it to
        /// HighRating.
        /// </summary>
        HighCost,
        LowCost,
        HighLevel,
        LowLevel,
        HighRating,
        LowRating
    }

    /// <summary>
    /// 소팅 2차 enum
    /// </summary>
    public enum SortSecondMode
    {
        /// <summary>
        /// Second-level sort kept in sortSMode. The field has no initializer, so it starts at the
        /// zero value, which is All, and InitValues sets it back to All.
        /// </summary>
        All,
        Attack,
        Defence,
        Rating,
        Level,
        Water,
        Fire,
        Wind,
        Land,
        None
    }

    /// <summary>
    /// UI 커맨드 처리를 위한 enum
    /// </summary>
    public enum UICommand
    {
        /// <summary>
        /// Request passed to SetUICommand. Most values have a UIMenu of the same name, but
        /// SetUICommand maps each one case by case rather than casting. For example, TeamSetting
        /// and InsertTeam both lead to TeamManager, and SelectCardInfo leads to CardInfo. None,
        /// ChangeMaster and UpgradeMaster have no case there, so they only store the command and
        /// adjust the HUD mode.
        /// </summary>
        None = -1,
        TeamSetting,
        SelectCardInfo,
        DeckSetting,
        InsertTeam,
        EnchantMenu,
        RefreshCardList,
        ChangeMaster,
        UpgradeMaster,
        TeamInfoChange,
        CardLevelup,
        CardCompose,
        CardTranscendence,
        CardEvolution,
        EnchantCardSelect,
        GuildMain,
        GuildList,
        GuildInfo,
        GuildRankingList,
        GuildBattle,
        GuildMgr,
        GuildRecord,
        ItemList,
        UserInfo,
        GuildBattleInfo,
        MasterSelect,
        DungeonMain,
        DungeonDetail,
        DungeonBattleReady,
        TournamentMain,
        TournamentRanking,
        TournamentReady,
        MailBox,
        HeroBook,
        HeroBookInfo,
        HeroBookDungeon,
        Manufacture,
        PvpBattle,
        BossRaid,
        FriendList,
        PvpFriendList,
        Shop,
        SpecialShop,
        PieceDungeon,
        PieceDungeonBattleReady,
        DailyDungeonBattleReady,
        Assignment,
        PvpRanking,
        ManufactureList,
        EvolutionInfo,
        MyInfo,
        StickerOption,
        StickerList
    }
   
    /// <summary>
    /// UI 메뉴 관리를 위한 enum
    /// </summary>
    public enum UIMenu
    {
        /// <summary>
        /// None means no menu is open. Because _currentMenu starts at None, the first forward
        /// ChangeUI pushes None to the bottom of uiMenuStack, and BackMenu closes everything when
        /// it pops that value.
        /// </summary>
        None = -1,
        DeckManager, // [덱 설정]
        TeamManager, // [팀 편성 / 배치]
        CardInfo, // [카드 정보]
        CardEnchantMenu, // [강화 메뉴]
        TeamInfo, // [팀 정보]
        CardLevelup, // [강화 - 레벨업]
        CardCompose, // [강화 - 조합]
        CardTranscendence, // [강화 - 초월]
        CardEvolution, // [강화 - 진화]
        EnchantCardSelect, // [강화 - 카드 선택]
        GuildMain,
        GuildList,
        GuildInfo,
        GuildRankingList,
        GuildBattle,
        GuildMgr,
        GuildRecord,
        ItemList,
        UserInfo,
        GuildBattleInfo,
        MasterSelect,
        DungeonMain,
        DungeonDetail,
        DungeonBattleReady,
        TournamentMain,
        TournamentRanking,
        TournamentReady,
        MailBox,
        HeroBook,
        HeroBookInfo,
        HeroBookDungeon,
        Manufacture,
        PvpBattle,
        BossRaid,
        FriendList,
        PvpFriendList,
        Shop,
        SpecialShop,
        PieceDungeon,
        PieceDungeonBattleReady,
        DailyDungeonBattleReady,
        Assignment,
        PvpRanking,
        ManufactureList,
        EvolutionInfo,
        MyInfo,
        StickerOption,
        StickerList
    }

    /// <summary>
    /// 뒤로가기 버튼.
    /// </summary>
    public GameObject backButton;

    /// <summary>
    /// 길드 타입 저장 Enum.
    /// </summary>
    public EUtil.GetGuildType gType;

    /// <summary>
    /// 선택 덱 인덱스.
    /// </summary>
    private int nSelectDeck = 0;

    /// <summary>
    /// 우선 순위 선택.
    /// </summary>
    private UIHeroBook.SortFirstMode nSelectRating;

    /// <summary>
    /// 우선 순위 선택.
    /// </summary>
    private UIHeroBook.SortSecondMode nSelectProperty;

    /// <summary>
    /// 선택 팀 인덱스.
    /// </summary>
    private int nSelectTeam = 0;

    /// <summary>
    /// 선택 챕터 인덱스.
    /// </summary>
    private int nSelectChapter = 0;

    /// <summary>
    /// 선택 던전 인덱스.
    /// </summary>
    private int nSelectDungeon = 0;

    /// <summary>
    /// 선택 인덱스.
    /// </summary>
    private UserManager.HeroInfo pSelectInfo = null;

    /// <summary>
    /// 길드 길드 인덱스.
    /// </summary>
    public int SelectGuild = -1;

    /// <summary>
    /// 길드에 표시될 유저.
    /// </summary>
    public int SelectGuildUser = -1;

    /// <summary>
    /// 이전 UI.
    /// </summary>
    public UIManager.UICommand BeforeUI = UIManager.UICommand.None;

    /// <summary>
    /// 제조 선택 인덱스.
    /// </summary>
    private int pSelectMIndex = -1;

    /// <summary>
    /// 소팅 모드 선택 인덱스.
    /// </summary>
    private SortFirstMode sortFMode = UIManager.SortFirstMode.HighRating;

    /// <summary>
    /// 소팅 모드 선택 인덱스.
    /// </summary>
    private SortSecondMode sortSMode;

    /// <summary>
    /// 유저 선택 토너먼트 키.
    /// </summary>
    int nSelectTournamentIndex = 0;

    /// <summary>
    /// NPC 선택 토너먼트 키.
    /// </summary>
    int nSelectTournamentNpc = 0;

    /// <summary>
    /// 도감 선택 키.
    /// </summary>
    int nSelectHeroBookIndex = -1;

    /// <summary>
    /// 기본 랭킹 리스트 여부.
    /// </summary>
    private bool isDefaultRankingList = true;

    /// <summary>
    ///  활성화한 모드는 무엇입니다.
    /// </summary>
    public bool IsDefaultRankingList
    {
        // Plain pass-through of isDefaultRankingList. Neither InitValues nor AllClose touches it,
        // so its value survives closing all menus.
        get
        {
            return isDefaultRankingList;
        }
        set
        {
            isDefaultRankingList = value;
        }
    }

    /// <summary>
    /// 도감 선택 모드.
    /// </summary>
    int nSelectDicMode = 0;

    /// <summary>
    /// 후불함 선택 키.
    /// </summary>
    public int SelectPostBoxTab =  0;

    /// <summary>
    /// 종료 동작.
    /// </summary>
    public EUtil.ExitType exitType = EUtil.ExitType.None;

    /// <summary>
    /// PVP 랭킹 선택 탭.
    /// </summary>
    UIPvpRanking.PvpRankTabType eCurrentPvpRankTab;

    /// <summary>
    /// PVP 배틀 선택 탭.
    /// </summary>
    UIPvpBattle.SelectMode eSelectPvpModeTab;

    /// <summary>
    /// 상점 선택 탭.
    /// </summary>
    private EUtil.ShopTab eSelectShopTab = EUtil.ShopTab.Package;

    /// <summary>
    /// 상점 선택 탭.
    /// </summary>
    private EUtil.ShopTab eSelectSpecialShopTab = EUtil.ShopTab.DuelCoin;

    /// <summary>
    /// 할당 카테고리.
    /// </summary>
    EUtil.AssignCategory eAssignCategory = EUtil.AssignCategory.Character;

    /// <summary>
    /// 현재 친구 탭.
    /// </summary>
    UIFriendList.FriendTab eCurrentFriendTab = UIFriendList.FriendTab.GameFriend;

    /// <summary>
    /// 아이템 보유 ID.
    /// </summary>
    private int nItemAccountID = -1;

    /// <summary>
    /// 튜토리얼 상태 여부.
    /// </summary>
    public bool IsCardListTutorial = false;

    /// <summary>
    /// 현재 메뉴.
    /// </summary>
    private UIManager.UIMenu _currentMenu = UIManager.UIMenu.None;

    /// <summary>
    /// 현재 커맨드.
    /// </summary>
    private UIManager.UICommand _currentComand = UIManager.UICommand.None;

    /// <summary>
    /// 선택 덱 인덱스 (0~3).
    /// </summary>
    public int SelectDeck
    {
        // Reset to 0 by InitValues.
        get { return nSelectDeck; }
        // Values outside 0 to 3 are silently ignored rather than clamped or rejected. For example,
        // SelectDeck = 4 or SelectDeck = -1 keeps the previous deck.
        set { if (value >= 0 && value <= 3) nSelectDeck = value; }
    }

    /// <summary>
    /// 도감 우선 순위 선택.
    /// </summary>
    public UIHeroBook.SortFirstMode SelectRating
    {
        // Uses the hero book's own sort enum, not UIManager.SortFirstMode. ChangeUI passes it,
        // together with nSelectProperty, to UIHeroBook.SetActive when the HeroBook panel is
        // activated. InitValues leaves it unchanged.
        get { return nSelectRating; }
        set { nSelectRating = value; }
    }

    /// <summary>
    /// 도감 속성 선택.
    /// </summary>
    public UIHeroBook.SortSecondMode SelectProperty
    {
        // ChangeUI hands this value on only when the HeroBook panel goes from inactive to active.
        get { return nSelectProperty; }
        set { nSelectProperty = value; }
    }

    /// <summary>
    /// 선택 팀 인덱스 (0~3).
    /// </summary>
    public int SelectTeam
    {
        get { return nSelectTeam; }
        // Same 0 to 3 guard as SelectDeck, so out-of-range values are dropped and the old team
        // stays selected.
        set { if (value >= 0 && value <= 3) nSelectTeam = value; }
    }

    /// <summary>
    /// 선택 챕터 인덱스.
    /// </summary>
    public int SelectChapter
    {
        // Handed to UIDungeonDetail and UIDungeonBattleReady when ChangeUI activates them. There
        // is no range check here, and InitValues does not reset it.
        get { return nSelectChapter; }
        set { nSelectChapter = value; }
    }

    /// <summary>
    /// 선택 던전 인덱스.
    /// </summary>
    public int SelectDungeon
    {
        // One dungeon index serves three screens: UIDungeonBattleReady, UIPieceDungeonBattleReady
        // and UIDailyDungeonBattleReady each receive it on activation. It is not reset by
        // InitValues.
        get { return nSelectDungeon; }
        set { nSelectDungeon = value; }
    }

    /// <summary>
    /// 선택 영웅 정보.
    /// </summary>
    public UserManager.HeroInfo SelectInfo
    {
        // Selected hero, cleared by InitValues, by the TeamSetting command and by BackMenu's
        // return to TeamManager. The level-up, compose, transcendence and evolution panels are
        // opened with it. SelectCardInfo and InsertTeam highlight it in the card list only when it
        // is not null.
        get { return pSelectInfo; }
        set { pSelectInfo = value; }
    }

    /// <summary>
    /// 제조 선택 인덱스.
    /// </summary>
    public int SelectMIndex
    {
        // Starts at -1 and is handed to UIManufactureList when ChangeUI activates that panel.
        // InitValues does not reset it.
        get { return pSelectMIndex; }
        set { pSelectMIndex = value; }
    }

    /// <summary>
    /// 소팅 우선 순위 모드.
    /// </summary>
    public UIManager.SortFirstMode SortFMode
    {
        get { return sortFMode; }
        set { sortFMode = value; }
    }

    /// <summary>
    /// 소팅 2차 모드.
    /// </summary>
    public UIManager.SortSecondMode SortSMode
    {
        get { return sortSMode; }
        set { sortSMode = value; }
    }

    /// <summary>
    /// 유저 선택 토너먼트 키.
    /// </summary>
    public int SelectTournamentIndex
    {
        // Stored only. ChangeUI passes neither tournament key to a panel, and InitValues resets
        // neither.
        get { return nSelectTournamentIndex; }
        set { nSelectTournamentIndex = value; }
    }

    /// <summary>
    /// NPC 선택 토너먼트 키.
    /// </summary>
    public int SelectTournamentNpc
    {
        get { return nSelectTournamentNpc; }
        set { nSelectTournamentNpc = value; }
    }

    /// <summary>
    /// 도감 선택 키.
    /// </summary>
    public int SelectHeroBookIndex
    {
        // One index shared by HeroBookInfo, HeroBookDungeon, Manufacture and EvolutionInfo, each
        // of which receives it when ChangeUI activates that panel. It starts at -1 and keeps its
        // value through AllClose.
        get { return nSelectHeroBookIndex; }
        set { nSelectHeroBookIndex = value; }
    }

    /// <summary>
    /// 도감 선택 모드.
    /// </summary>
    public int SelectDicMode
    {
        // Passed to UIHeroBook on activation. BackMenu sets it back to 0 when it pops None, but
        // AllClose called directly leaves it as it is.
        get { return nSelectDicMode; }
        set { nSelectDicMode = value; }
    }

    /// <summary>
    /// 상점 선택 탭.
    /// </summary>
    public EUtil.ShopTab SelectShopTab
    {
        // Starts at Package and is passed to UIShop when the shop is activated.
        get { return eSelectShopTab; }
        set { eSelectShopTab = value; }
    }

    /// <summary>
    /// 특수 상점 선택 탭.
    /// </summary>
    public EUtil.ShopTab SelectSpecialShopTab
    {
        // Starts at DuelCoin and is passed to UISpecialShop on activation.
        get { return eSelectSpecialShopTab; }
        set { eSelectSpecialShopTab = value; }
    }

    /// <summary>
    /// 현재 친구 탭.
    /// </summary>
    public UIFriendList.FriendTab CurrentFriendTab
    {
        // Starts at GameFriend and is passed to UIFriendList when the friend list is activated.
        get { return eCurrentFriendTab; }
        set { eCurrentFriendTab = value; }
    }

    /// <summary>
    /// PVP 랭킹 선택 탭.
    /// </summary>
    public UIPvpRanking.PvpRankTabType CurrentPvpRankTab
    {
        // Stored only. ChangeUI activates UIPvpRanking without this tab, and the PvP battle tab
        // below is likewise never passed to UIPvpBattle here.
        get { return eCurrentPvpRankTab; }
        set { eCurrentPvpRankTab = value; }
    }

    /// <summary>
    /// PVP 배틀 선택 탭.
    /// </summary>
    public UIPvpBattle.SelectMode SelectPvpModeTab
    {
        get { return eSelectPvpModeTab; }
        set { eSelectPvpModeTab = value; }
    }

    /// <summary>
    /// 할당 카테고리.
    /// </summary>
    public EUtil.AssignCategory AssignCategory
    {
        // Starts at Character and is passed to UIAssignment on activation.
        get { return eAssignCategory; }
        set { eAssignCategory = value; }
    }

    /// <summary>
    /// 아이템 보유 ID.
    /// </summary>
    public int ItemAccountID
    {
        // Starts at -1. ChangeUI passes it to no panel, and InitValues does not reset it.
        get { return nItemAccountID; }
        set { nItemAccountID = value; }
    }

    void Start()
    {
        // Requires a child named Panel with a child named BackBtn; if either is missing, the
        // lookup returns null and the .gameObject access throws. The object is found once here,
        // and SetUICommand and AllClose then toggle this cached reference.
        backButton = transform.FindChild("Panel").FindChild("BackBtn").gameObject;
        // Hidden until SetUICommand opens a menu. AllClose hides it again, returning to this
        // starting state.
        backButton.SetActive(false);
    }

    void Update()
    {

    }

    /// <summary>
    /// 초기화 함수.
    /// </summary>
    public void InitValues()
    {
        // Resets only the deck, team, selected hero, both sort modes and the current command.
        // Chapter, dungeon, guild, tab and hero book selections keep their values across AllClose.
        nSelectDeck = 0;
        nSelectTeam = 0;
        pSelectInfo = null;
        sortFMode = UIManager.SortFirstMode.HighRating;
        sortSMode = UIManager.SortSecondMode.All;
        _currentComand = UIManager.UICommand.None;
    }

    /// <summary>
    /// 이전 UI 호출 함수.
    /// </summary>
    public void BackMenu()
    {
        // The card list gets its Back call whenever it is active, before the per-menu handling and
        // whichever menu is current, even when a panel below then stops the back press.
        if(UICardList.GetActive()) UICardList.GetInst().Back();

        // If a panel's Back returns false, the press is treated as handled inside that panel: the
        // method returns and the stack is left alone. A true result, or an inactive panel, lets
        // the pop below go ahead.
        switch (_currentMenu)
        {
            case UIManager.UIMenu.DeckManager:
                if (UIDeckSetting.GetActive() && !UIDeckSetting.GetInst().Back())
                    return;
                break;
            case UIManager.UIMenu.TeamManager:
                if (UITeamSetting.GetActive() && !UITeamSetting.GetInst().Back())
                    return;
                break;
            case UIManager.UIMenu.Manufacture:
                if (UIManufacture.GetActive() && !UIManufacture.GetInst().Back())
                    return;
                break;
            // For PvpRanking, Shop, SpecialShop and HeroBook, Back is called without an active
            // check and its result is ignored, so the stack is popped after it.
            case UIManager.UIMenu.PvpRanking:
                UIPvpRanking.GetInst().Back();
                break;
            case UIManager.UIMenu.Shop:
                UIShop.GetInst().Back();
                break;
            case UIManager.UIMenu.SpecialShop:
                UISpecialShop.GetInst().Back();
                break;
            case UIManager.UIMenu.HeroBook:
                UIHeroBook.GetInst().Back();
                break;
            // MyInfo and UserInfo share the UIUserInfo panel, so they share one back handler.
            case UIManager.UIMenu.MyInfo:
            case UIManager.UIMenu.UserInfo:
                if (UIUserInfo.GetActive() && !UIUserInfo.GetInst().Back())
                    return;
                break;
            case UIManager.UIMenu.GuildMain:
                if (UIGuild.GetActive() && !UIGuild.GetInst().Back())
                    return;
                break;
            case UIManager.UIMenu.GuildBattle:
                if (UIGuildBattle.GetActive() && !UIGuildBattle.GetInst().Back())
                    return;
                break;
        }


		// An empty stack means there is no earlier menu to return to, so the back press closes
		// everything.
		if (!IsInStackMenu) {
            AllClose();
			return;
		}
		
		// The popped value is the menu that was current before the last forward ChangeUI.
		UIManager.UIMenu eMenu = uiMenuStack.Pop();
		
		// A CardInfo entry is skipped when no hero is selected on the object returned by
		// CFunc.GetUICM(), and the entry beneath it is used instead.
		if(eMenu == UIManager.UIMenu.CardInfo && CFunc.GetUICM().SelectInfo == null) eMenu = uiMenuStack.Pop();

        // None sits at the bottom, pushed by the first forward ChangeUI, so reaching it means
        // backing out of the first menu. The hero book mode is cleared and everything closes.
        if (eMenu == UIManager.UIMenu.None)
        {
            nSelectDicMode = 0;
            AllClose();
        }
        else
        {
            // Each case restores the menu with isBack true, so ChangeUI does not push it again.
            // Where a panel needs data, Open is called after ChangeUI, because ChangeUI only
            // toggles active state and passes a few stored selections.
            switch (eMenu)
            {
                // Reopens card info together with an unfiltered card list.
                case UIManager.UIMenu.CardInfo:
                    ChangeUI(UIManager.UIMenu.CardInfo, true);
                    UICardInfos.GetInst().Open();
                    UICardList.GetInst().Open(UICardList.SlotState.None);
                    break;
                // Clears the selected hero before reopening team setting, matching what the
                // TeamSetting command does on the way in.
                case UIManager.UIMenu.TeamManager:
                    pSelectInfo = null;
                    ChangeUI(UIManager.UIMenu.TeamManager, true);
                    UITeamSetting.GetInst().Open(UITeamSetting.eTeamSettingType.None);
                    UICardList.GetInst().Open(UICardList.SlotState.None);    
                    break;
                case UIManager.UIMenu.EnchantCardSelect:
                    ChangeUI(UIManager.UIMenu.EnchantCardSelect, true);
                    UICardList.GetInst().Open(UICardList.SlotState.None);
                    UIEnchantInfo.GetInst().Open();
                    break;
                case UIManager.UIMenu.DungeonDetail:
                    ChangeUI(UIManager.UIMenu.DungeonDetail, true);
                    break;
                case UIManager.UIMenu.DeckManager:
                    ChangeUI(UIManager.UIMenu.DeckManager, true);
                    UIDeckSetting.GetInst().Open();
                    UIMasterInfo.GetInst().Open();
                    break;
                case UIManager.UIMenu.CardEnchantMenu:
                    ChangeUI(UIManager.UIMenu.CardEnchantMenu, true);
                    UICardInfos.GetInst().Open();
                    UICardEnchantMenu.GetInst().Open();
                    break;
                case UIManager.UIMenu.GuildMain:
                    ChangeUI(UIManager.UIMenu.GuildMain, true);
                    break;
                case UIManager.UIMenu.GuildList:
                    ChangeUI(UIManager.UIMenu.GuildList, true);
                    UIGuildlist.SetActive(true);
                    break;
                case UIManager.UIMenu.GuildRankingList:
                    ChangeUI(UIManager.UIMenu.GuildRankingList, true);
                    UIGuildRankingList.SetActive(true);
                    break;
                // Returning to guild info always shows the My guild type. gType is overwritten
                // even if another type was used on the way in.
                case UIManager.UIMenu.GuildInfo:
                    gType = EUtil.GetGuildType.My;
                    ChangeUI(UIManager.UIMenu.GuildInfo, true);
                    UIGuildInfo.GetInst().Open(gType, SelectGuild);
                    break;
                case UIManager.UIMenu.GuildBattle:
                    ChangeUI(UIManager.UIMenu.GuildBattle, true);
                    break;
                case UIManager.UIMenu.GuildBattleInfo:
                    {
                        // BattleInfo is the fallback for any SelectGuild that matches neither the
                        // player's guild index nor the enemy guild index held by the guild
                        // manager.
                        UIGuildBattleInfo.Tab eTab = UIGuildBattleInfo.Tab.BattleInfo;

                        if (SelectGuild == SingletonMono<Managers>.I.Guild.MyGuild.Index)
                        {
                            eTab = UIGuildBattleInfo.Tab.MyGuildInfo;
                        }
                        else if(SelectGuild == SingletonMono<Managers>.I.Guild.EnemyGuild.Index)
                        {
                            eTab = UIGuildBattleInfo.Tab.EnemyGuildInfo;
                        }

                        ChangeUI(UIManager.UIMenu.GuildBattleInfo, true);
                        UIGuildBattleInfo.GetInst().Open(eTab);
                        // SelectGuild is consumed here and reset to -1 after the tab has been
                        // chosen.
                        SelectGuild = -1;
                    }
                    break;
                case UIManager.UIMenu.DungeonMain:
                    ChangeUI(UIManager.UIMenu.DungeonMain, true);
                    break;
                case UIManager.UIMenu.GuildRecord:
                    ChangeUI(UIManager.UIMenu.GuildRecord, true);
                    break;
                case UIManager.UIMenu.TournamentMain:
                    ChangeUI(UIManager.UIMenu.TournamentMain, true);
                    break;
                case UIManager.UIMenu.TournamentRanking:
                    ChangeUI(UIManager.UIMenu.TournamentRanking, true);
                    break;
                case UIManager.UIMenu.TournamentReady:
                    ChangeUI(UIManager.UIMenu.TournamentReady, true);
                    break;
                case UIManager.UIMenu.HeroBook:
                    ChangeUI(UIManager.UIMenu.HeroBook, true);
                    break;
                case UIManager.UIMenu.HeroBookInfo:
                    ChangeUI(UIManager.UIMenu.HeroBookInfo, true);
                    break;
                case UIManager.UIMenu.HeroBookDungeon:
                    ChangeUI(UIManager.UIMenu.HeroBookDungeon, true);
                    break;
                case UIManager.UIMenu.Manufacture:
                    ChangeUI(UIManager.UIMenu.Manufacture, true);
                    break;
                case UIManager.UIMenu.PvpBattle:
                    ChangeUI(UIManager.UIMenu.PvpBattle, true);
                    break;
                case UIManager.UIMenu.BossRaid:
                    ChangeUI(UIManager.UIMenu.BossRaid, true);
                    break;
                case UIManager.UIMenu.FriendList:
                    ChangeUI(UIManager.UIMenu.FriendList, true);
                    break;
                case UIManager.UIMenu.PvpFriendList:
                    ChangeUI(UIManager.UIMenu.PvpFriendList, true);
                    break;
                case UIManager.UIMenu.PieceDungeon:
                    ChangeUI(UIManager.UIMenu.PieceDungeon, true);
                    break;
                case UIManager.UIMenu.PieceDungeonBattleReady:
                    ChangeUI(UIManager.UIMenu.PieceDungeonBattleReady, true);
                    break;
                case UIManager.UIMenu.DailyDungeonBattleReady:
                    ChangeUI(UIManager.UIMenu.DailyDungeonBattleReady, true);
                    break;
                case UIManager.UIMenu.PvpRanking:
                    ChangeUI(UIManager.UIMenu.PvpRanking, true);
                    break;
                case UIManager.UIMenu.ManufactureList:
                    ChangeUI(UIManager.UIMenu.ManufactureList, true);
                    break;
                case UIManager.UIMenu.ItemList:
                    ChangeUI(UIManager.UIMenu.ItemList, true);
                    break;
                case UIManager.UIMenu.DungeonBattleReady:
					ChangeUI(UIManager.UIMenu.DungeonBattleReady, true);
					break;
				// For these enchant steps, ChangeUI has just activated the step panel and the card
				// list. The GetActive checks guard the Open calls, which pass the selected hero
				// and the matching card list slot mode.
				case UIManager.UIMenu.CardTranscendence:
					ChangeUI(UIManager.UIMenu.CardTranscendence, true);
					if(UICardTranscendence.GetActive()) UICardTranscendence.GetInst().Open(SelectInfo);
					if(UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Transcendence);
					break;
				case UIManager.UIMenu.CardLevelup:
					ChangeUI(UIManager.UIMenu.CardLevelup, true);
					if(UICardLevelup.GetActive()) UICardLevelup.GetInst().Open(SelectInfo);
					if(UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Levelup);
					break;
				case UIManager.UIMenu.CardCompose:
					ChangeUI(UIManager.UIMenu.CardCompose, true);
					if(UICardCompose.GetActive()) UICardCompose.GetInst().Open(SelectInfo);
					if(UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Compose);
					break;
                case UIManager.UIMenu.CardEvolution:
					ChangeUI(UIManager.UIMenu.CardEvolution, true);
					if(UICardEvolution.GetActive()) UICardEvolution.GetInst().Open(SelectInfo);
					if(UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Evolution);
					break;
                case UIManager.UIMenu.MyInfo:
                    ChangeUI(UIManager.UIMenu.MyInfo, true);
                    break;
                case UIManager.UIMenu.StickerOption:
                    ChangeUI(UIManager.UIMenu.StickerOption, true);
                    break;
                case UIManager.UIMenu.StickerList:
                    ChangeUI(UIManager.UIMenu.StickerList, true);
                    break;
                case UIManager.UIMenu.SpecialShop:
                    ChangeUI(UIManager.UIMenu.SpecialShop, true);
                    break;
                case UIManager.UIMenu.Assignment:
                    ChangeUI(UIManager.UIMenu.Assignment, true);
                    break;
                case UIManager.UIMenu.MailBox:
                    ChangeUI(UIManager.UIMenu.MailBox, true);
                    break;
                // These menus are restored by ChangeUI alone, with no Open call.
                case UIManager.UIMenu.Shop:
                case UIManager.UIMenu.UserInfo:
                case UIManager.UIMenu.GuildMgr:
                case UIManager.UIMenu.MasterSelect:
                case UIManager.UIMenu.EvolutionInfo:
                case UIManager.UIMenu.TeamInfo:
                    ChangeUI(eMenu, true);
                    break;
                // Every named menu other than None has a case above, so this logs only a value
                // cast from an integer outside the enum.
                default:
                    Debug.LogError("No case " + eMenu.ToString());
                    break;
            }
        }
    }

    /// <summary>
    /// UI창 열기 명령.
    /// </summary>
    public void SetUICommand(UIManager.UICommand cmd, EUtil.MainUIMode mainuiMode = EUtil.MainUIMode.TopMenu)
    {
        // Stored before anything else runs. InitValues later resets it to None.
        _currentComand = cmd;

		// In village UI mode, an open talk window is closed and the village HUD is hidden before
		// the menu appears. The default path of AllClose makes the HUD visible again.
		if (CFunc.eUIMode == EUtil.UIMode.Village) {
			if (UITalk.GetActive()) {
				UITalk.SetActive (false);
			}
			CFunc.GetHUDC ().SetVillageVisible (false);
		}

        // The map type decides which HUD mode is switched on. Other map types, such as a battle
        // zone, switch on neither.
        if(SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.Village)
        {
            CFunc.VillageUIMode(true);
        }
        else if(SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.LobbyMain)
        {
            CFunc.MainUIMode(true);
        }        

		// Every command shows the back button, including RefreshCardList and TeamInfoChange, which
		// change no menu.
		if(!backButton.activeSelf) backButton.SetActive(true);

        // Most cases call ChangeUI first, which activates the panels for the menu and updates the
        // stack. Open is then called on the panels that need the current selection, after they
        // have been made active.
        switch (_currentComand)
        {
            case UIManager.UICommand.TeamSetting:
                ChangeUI(UIManager.UIMenu.TeamManager);
                UITeamSetting.GetInst().Open(UITeamSetting.eTeamSettingType.None);
                // The selected hero is cleared after team setting opens and before the card list
                // opens.
                pSelectInfo = null;
                UICardList.GetInst().Open(UICardList.SlotState.None);
                break;
            case UIManager.UICommand.SelectCardInfo:
                ChangeUI(UIManager.UIMenu.CardInfo);
                UICardInfos.GetInst().Open();
                // Only when a hero is selected is it highlighted in the card list. With none, the
                // list stays as ChangeUI left it.
                if(SelectInfo != null) UICardList.GetInst().SelectCard(SelectInfo.MobAccountID, true, false);
                break;
            case UIManager.UICommand.InsertTeam:
                ChangeUI(UIManager.UIMenu.TeamManager);
                UITeamSetting.GetInst().Open(UITeamSetting.eTeamSettingType.InsertTeam);
				if(SelectInfo != null) UICardList.GetInst().SelectCard(SelectInfo.MobAccountID, true, false);
                break;
            case UIManager.UICommand.EnchantMenu:
                ChangeUI(UIManager.UIMenu.CardEnchantMenu);
                UICardInfos.GetInst().Open();
                UICardEnchantMenu.GetInst().Open();
                break;
            // Changes neither the menu nor the stack; it only reloads the card list when the list
            // is visible.
            case UIManager.UICommand.RefreshCardList:
                if(UICardList.GetActive()) UICardList.GetInst().RefreshList();
                break;
            case UIManager.UICommand.DeckSetting:
                ChangeUI(UIManager.UIMenu.DeckManager);
                UIMasterInfo.GetInst().Open();
                UIDeckSetting.GetInst().Open();
                break;
            // Reopens the team info panel without calling ChangeUI, so the menu and stack stay as
            // they are.
            case UIManager.UICommand.TeamInfoChange:
                UITeamInfo.GetInst().Open();
                break;
            case UIManager.UICommand.CardLevelup:
                ChangeUI(UIManager.UIMenu.CardLevelup);
                // ChangeUI has just activated both the level-up panel and the card list for this
                // menu. The checks only skip Open if a panel did not come up.
                if (UICardLevelup.GetActive()) UICardLevelup.GetInst().Open(SelectInfo);
                if (UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Levelup);
                break;
            case UIManager.UICommand.CardCompose:
                ChangeUI(UIManager.UIMenu.CardCompose);
                if (UICardCompose.GetActive()) UICardCompose.GetInst().Open(SelectInfo);
                if (UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Compose);
                break;
            case UIManager.UICommand.CardTranscendence:
                ChangeUI(UIManager.UIMenu.CardTranscendence);
                if (UICardTranscendence.GetActive()) UICardTranscendence.GetInst().Open(SelectInfo);
                if (UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Transcendence);
                break;
            case UIManager.UICommand.CardEvolution:
                ChangeUI(UIManager.UIMenu.CardEvolution);
                if (UICardEvolution.GetActive()) UICardEvolution.GetInst().Open(SelectInfo);
                if (UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.Evolution);
                break;
            case UIManager.UICommand.EnchantCardSelect:
                ChangeUI(UIManager.UIMenu.EnchantCardSelect);
                if (UICardList.GetActive()) UICardList.GetInst().Open(UICardList.SlotState.None);
                if (UIEnchantInfo.GetActive()) UIEnchantInfo.GetInst().Open();
                break;
            case UIManager.UICommand.GuildMain:
                ChangeUI(UIManager.UIMenu.GuildMain);
                break;
            case UIManager.UICommand.GuildList:
                ChangeUI(UIManager.UIMenu.GuildList);
                break;
            // The panel is opened with the current gType and SelectGuild, so callers must set both
            // before sending this command.
            case UIManager.UICommand.GuildInfo:
                ChangeUI(UIManager.UIMenu.GuildInfo);
                UIGuildInfo.GetInst().Open(gType, SelectGuild);
                break;
            case UIManager.UICommand.GuildRankingList:
                ChangeUI(UIManager.UIMenu.GuildRankingList);
                break;
            case UIManager.UICommand.GuildBattle:
                ChangeUI(UIManager.UIMenu.GuildBattle);
                break;
            case UIManager.UICommand.GuildMgr:
                ChangeUI(UIManager.UIMenu.GuildMgr);
                break;
            case UIManager.UICommand.GuildRecord:
                ChangeUI(UIManager.UIMenu.GuildRecord);
                break;
            case UIManager.UICommand.ItemList:
                ChangeUI(UIManager.UIMenu.ItemList);
                break;
            case UIManager.UICommand.UserInfo:
                ChangeUI(UIManager.UIMenu.UserInfo);
                break;
            case UIManager.UICommand.GuildBattleInfo:
                ChangeUI(UIManager.UIMenu.GuildBattleInfo);
                // Entering through a command always opens the BattleInfo tab. Only BackMenu picks
                // a guild tab from SelectGuild.
                UIGuildBattleInfo.GetInst().Open(UIGuildBattleInfo.Tab.BattleInfo);
                break;
            case UIManager.UICommand.MasterSelect:
                ChangeUI(UIManager.UIMenu.MasterSelect);
                break;
            case UIManager.UICommand.DungeonMain:
                ChangeUI(UIManager.UIMenu.DungeonMain);
                break;
            case UIManager.UICommand.DungeonDetail:
                ChangeUI(UIManager.UIMenu.DungeonDetail);
                break;
            case UIManager.UICommand.DungeonBattleReady:
                ChangeUI(UIManager.UIMenu.DungeonBattleReady);
                break;
            case UIManager.UICommand.TournamentMain:
                ChangeUI(UIManager.UIMenu.TournamentMain);
                break;
            case UIManager.UICommand.TournamentRanking:
                ChangeUI(UIManager.UIMenu.TournamentRanking);
                break;
            case UIManager.UICommand.TournamentReady:
                ChangeUI(UIManager.UIMenu.TournamentReady);
                break;
            case UIManager.UICommand.MailBox:
                ChangeUI(UIManager.UIMenu.MailBox);
                break;
            case UIManager.UICommand.HeroBook:
                ChangeUI(UIManager.UIMenu.HeroBook);
                break;
            case UIManager.UICommand.HeroBookInfo:
                ChangeUI(UIManager.UIMenu.HeroBookInfo);
                break;
            case UIManager.UICommand.HeroBookDungeon:
                ChangeUI(UIManager.UIMenu.HeroBookDungeon);
                break;
            case UIManager.UICommand.Manufacture:
                ChangeUI(UIManager.UIMenu.Manufacture);
                break;
            case UIManager.UICommand.PvpBattle:
                ChangeUI(UIManager.UIMenu.PvpBattle);
                break;
            case UIManager.UICommand.BossRaid:
                ChangeUI(UIManager.UIMenu.BossRaid);
                break;
            case UIManager.UICommand.FriendList:
                ChangeUI(UIManager.UIMenu.FriendList);
                break;
            case UIManager.UICommand.PvpFriendList:
                ChangeUI(UIManager.UIMenu.PvpFriendList);
                break;
            case UIManager.UICommand.Shop:
                ChangeUI(UIManager.UIMenu.Shop);
                break;
            case UIManager.UICommand.SpecialShop:
                ChangeUI(UIManager.UIMenu.SpecialShop);
                break;
            case UIManager.UICommand.PieceDungeon:
                ChangeUI(UIManager.UIMenu.PieceDungeon);
                break;
            case UIManager.UICommand.PieceDungeonBattleReady:
                ChangeUI(UIManager.UIMenu.PieceDungeonBattleReady);
                break;
            case UIManager.UICommand.DailyDungeonBattleReady:
                ChangeUI(UIManager.UIMenu.DailyDungeonBattleReady);
                break;
            case UIManager.UICommand.Assignment:
                ChangeUI(UIManager.UIMenu.Assignment);
                break;
            case UIManager.UICommand.PvpRanking:
                ChangeUI(UIManager.UIMenu.PvpRanking);
                break;
            case UIManager.UICommand.ManufactureList:
                ChangeUI(UIManager.UIMenu.ManufactureList);
                break;
            case UIManager.UICommand.EvolutionInfo:
                ChangeUI(UIManager.UIMenu.EvolutionInfo);
                break;
            case UIManager.UICommand.MyInfo:
                ChangeUI(UIManager.UIMenu.MyInfo);
                break;
            case UIManager.UICommand.StickerOption:
                ChangeUI(UIManager.UIMenu.StickerOption);
                break;
            case UIManager.UICommand.StickerList:
                ChangeUI(UIManager.UIMenu.StickerList);
                break;
        }
    }

	/// <summary>
	/// History of menus to return to, with the most recent on top. ChangeUI pushes the menu being
	/// left and cuts the history when a menu is revisited; BackMenu pops it and AllClose clears it.
	/// </summary>
	private Stack<UIManager.UIMenu> uiMenuStack = new Stack<UIManager.UIMenu>();

	/// <summary>
	/// False once the stack is empty; BackMenu then closes everything instead of popping.
	/// </summary>
	public bool IsInStackMenu { get { return uiMenuStack.Count > 0; } }

    /// <summary>
    /// UI 메뉴 변경부
    /// </summary>
    private void ChangeUI(UIManager.UIMenu eMenu, bool isBack = false)
    {
		// Only forward moves to a different menu touch the stack. Back navigation has already
		// popped its entry, and choosing the current menu again just reapplies the panel states.
		if (!isBack && _currentMenu != eMenu)
        {           
			// Revisiting a menu already in the history cuts the history back instead of growing
			// it. Stack.ToArray lists entries top first. For example, with C, B, None from the
			// top, current menu D and eMenu B: count becomes 2, C and B are popped, only None
			// remains, and D is not pushed. Backing out of B then closes everything.
			if (uiMenuStack.Contains(eMenu)) 
			{
				var menuArray = uiMenuStack.ToArray();

				var count = 0;
				// Counts entries from the top up to and including the first occurrence of eMenu.
				for (int i = 0; i < menuArray.Length; ++i) {
					count++;
					UIMenu menu = menuArray [i];
					if (menu == eMenu) {
						break;
					}
				}
				// Pops exactly count entries, removing eMenu itself along with everything above
				// it.
				for (int i = 0; i < count; ++i) {
					uiMenuStack.Pop ();
				}

			} else {
				// The menu being left goes on top so BackMenu can return to it. The very first
				// call pushes the initial None.
				uiMenuStack.Push (_currentMenu);
			}
        }  
		
        // Set before the flags are worked out, so the switch below and the MyInfo argument for
        // UIUserInfo both use the new menu.
        _currentMenu = eMenu;      

        // One flag per panel, all starting false, so any panel not named by the current menu is
        // hidden. For None, every panel is hidden.
        bool bIsDeckMgr = false;
        bool bIsTeamMgr = false;
        bool bIsDeckSetting = false;
        bool bIsCardInfo = false;
        bool bIsCardList = false;
        bool bIsEnchant = false;
        bool bIsTeamInfo = false;
        bool bIsCardLevelup = false;
        bool bIsCardCompose = false;
        bool bIsCardTranscend = false;
        bool bIsCardEvolution = false;
        bool bIsEnchantCardSelect = false;
        bool bIsGuildMain = false;
        bool bIsGuildList = false;
        bool bIsGuildInfo = false;
        bool bIsGuildRankingList = false;
        bool bIsGuildBattle = false;
        bool bIsGuildMgr = false;
        bool bIsGuildRecord = false;
        bool bIsItemList = false;
        bool bIsUserInfo = false;
        bool bIsGuildBattleInfo = false;
        bool bIsMasterSelect = false;
        bool bIsDungeonMain = false;
        bool bIsDungeonDetail = false;
        bool bIsDungeonBattle = false;
        bool bIsTournamentMain = false;
        bool bIsTournamentRank = false;
        bool bIsTournamentReady = false;
        bool bIsPostBox = false;
        bool bIsHeroBook = false;
        bool bIsHeroBookInfo = false;
        bool bIsHeroBookDungeon = false;
        bool bIsManufacture = false;
        bool bIsPvpBattle = false;
        bool bIsBossRaid = false;
        bool bIsFriendList = false;
        bool bIsPvpFriendList = false;
        bool bIsShop = false;
        bool bIsSpecialShop = false;
        bool bIsPieceDungeon = false;
        bool bIsPieceDungeonBattleReady = false;
        bool bIsDailyDungeonBattleReady = false;
        bool bIsAssignment = false;
        bool bIsPvpRanking = false;
        bool bIsManufactureList = false;
        bool bIsEvolutionInfo = false;
        bool bIsStickerOption = false;
        bool bIsStickerList = false;

        // Some menus turn on two panels. CardInfo adds the card list, CardEnchantMenu adds card
        // info, DeckManager shows master info beside deck setting, and TeamInfo keeps team setting
        // under the team info panel. Each enchant step shows the card list beside its own panel.
        switch (_currentMenu)
        {
            case UIManager.UIMenu.CardEnchantMenu:
                bIsEnchant = true;
                bIsCardInfo = true;
                break;
            case UIManager.UIMenu.CardInfo:
                bIsCardInfo = true;
                bIsCardList = true;
                break;
            case UIManager.UIMenu.DeckManager:
                bIsDeckMgr = true;
                bIsDeckSetting = true;
                break;
            case UIManager.UIMenu.TeamManager:
                bIsTeamMgr = true;
                bIsCardList = true;
                break;
            case UIManager.UIMenu.TeamInfo:
                bIsTeamMgr = true;
                bIsTeamInfo = true;
                break;
            case UIManager.UIMenu.CardLevelup:
                bIsCardList = true;
                bIsCardLevelup = true;
                break;
            case UIManager.UIMenu.CardCompose:
                bIsCardList = true;
                bIsCardCompose = true;
                break;
            case UIManager.UIMenu.CardTranscendence:
                bIsCardList = true;
                bIsCardTranscend = true;
                break;
            case UIManager.UIMenu.CardEvolution:
                bIsCardList = true;
                bIsCardEvolution = true;
                break;
            case UIManager.UIMenu.EnchantCardSelect:
                bIsEnchantCardSelect = true;
                bIsCardList = true;
                break;
            case UIManager.UIMenu.GuildMain:
                bIsGuildMain = true;
                break;
            case UIManager.UIMenu.GuildList:
                bIsGuildList = true;
                break;
            case UIManager.UIMenu.GuildInfo:
                bIsGuildInfo = true;
                break;
            case UIManager.UIMenu.GuildRankingList:
                bIsGuildRankingList = true;
                break;
            case UIManager.UIMenu.GuildBattle:
                bIsGuildBattle = true;
                break;
            case UIManager.UIMenu.GuildMgr:
                bIsGuildMgr = true;
                break;
            case UIManager.UIMenu.GuildRecord:
                bIsGuildRecord = true;
                break;
            case UIManager.UIMenu.ItemList:
                bIsItemList = true;
                break;
            case UIManager.UIMenu.MyInfo:
            case UIManager.UIMenu.UserInfo:
                bIsUserInfo = true;
                break;
            case UIManager.UIMenu.GuildBattleInfo:
                bIsGuildBattleInfo = true;
                break;
            case UIManager.UIMenu.MasterSelect:
                bIsMasterSelect = true;       
                break;
            case UIManager.UIMenu.DungeonMain:
                bIsDungeonMain = true;
                break;
            case UIManager.UIMenu.DungeonDetail:
                bIsDungeonDetail = true;
                break;
            case UIManager.UIMenu.DungeonBattleReady:
                bIsDungeonBattle = true;
                break;
            case UIManager.UIMenu.TournamentMain:
                bIsTournamentMain = true;
                break;
            case UIManager.UIMenu.TournamentRanking:
                bIsTournamentRank = true;
                break;
            case UIManager.UIMenu.TournamentReady:
                bIsTournamentReady = true;
                break;
            case UIManager.UIMenu.MailBox:
                bIsPostBox = true;
                break;
            case UIManager.UIMenu.HeroBook:
                bIsHeroBook = true;
                break;
            case UIManager.UIMenu.HeroBookInfo:
                bIsHeroBookInfo = true;
                break;
            case UIManager.UIMenu.HeroBookDungeon:
                bIsHeroBookDungeon = true;
                break;
            case UIManager.UIMenu.Manufacture:
                bIsManufacture = true;
                break;
            case UIManager.UIMenu.PvpBattle:
                bIsPvpBattle = true;
                break;
            case UIManager.UIMenu.BossRaid:
                bIsBossRaid = true;
                break;
            case UIManager.UIMenu.FriendList:
                bIsFriendList = true;
                break;
            case UIManager.UIMenu.PvpFriendList:
                bIsPvpFriendList = true;
                break;
            case UIManager.UIMenu.Shop:
                bIsShop = true;
                break;
            case UIManager.UIMenu.SpecialShop:
                bIsSpecialShop = true;
                break;
            case UIManager.UIMenu.PieceDungeon:
                bIsPieceDungeon = true;
                break;
            case UIManager.UIMenu.PieceDungeonBattleReady:
                bIsPieceDungeonBattleReady = true;
                break;
            case UIManager.UIMenu.DailyDungeonBattleReady:
                bIsDailyDungeonBattleReady = true;
                break;
            case UIManager.UIMenu.Assignment:
                bIsAssignment = true;
                break;
            case UIManager.UIMenu.PvpRanking:
                bIsPvpRanking = true;
                break;
            case UIManager.UIMenu.ManufactureList:
                bIsManufactureList = true;
                break;
            case UIManager.UIMenu.EvolutionInfo:
                bIsEvolutionInfo = true;
                break;
            case UIManager.UIMenu.StickerOption:
                bIsStickerOption = true;
                break;
            case UIManager.UIMenu.StickerList:
                bIsStickerList = true;
                break;

        }

        // Each panel is switched only when its active state differs from its flag, so an already
        // open panel is not set active again. Extra arguments, such as stored selections, are
        // passed only at that transition.
        if (UIMasterInfo.GetActive() != bIsDeckMgr)
            UIMasterInfo.SetActive(bIsDeckMgr);

        if (UITeamSetting.GetActive() != bIsTeamMgr)
            UITeamSetting.SetActive(bIsTeamMgr);

        if (UIDeckSetting.GetActive() != bIsDeckSetting)
            UIDeckSetting.SetActive(bIsDeckSetting);
        
        if (UICardInfos.GetActive() != bIsCardInfo)
            UICardInfos.SetActive(bIsCardInfo);

        if (UICardList.GetActive() != bIsCardList)
            UICardList.SetActive(bIsCardList);

        if (UICardEnchantMenu.GetActive() != bIsEnchant)
            UICardEnchantMenu.SetActive(bIsEnchant);

        if (UITeamInfo.GetActive() != bIsTeamInfo)
            UITeamInfo.SetActive(bIsTeamInfo);


        if (UICardLevelup.GetActive() != bIsCardLevelup)
            UICardLevelup.SetActive(bIsCardLevelup);

        if (UICardCompose.GetActive() != bIsCardCompose)
            UICardCompose.SetActive(bIsCardCompose);

        if (UICardTranscendence.GetActive() != bIsCardTranscend)
            UICardTranscendence.SetActive(bIsCardTranscend);

        if (UICardEvolution.GetActive() != bIsCardEvolution)
            UICardEvolution.SetActive(bIsCardEvolution);

        if (UIEnchantInfo.GetActive() != bIsEnchantCardSelect)
            UIEnchantInfo.SetActive(bIsEnchantCardSelect);

        if (UIGuildlist.GetActive() != bIsGuildList)
            UIGuildlist.SetActive(bIsGuildList);

        if (UIGuildInfo.GetActive() != bIsGuildInfo)
            UIGuildInfo.SetActive(bIsGuildInfo);

        if (UIGuildRankingList.GetActive() != bIsGuildRankingList)
            UIGuildRankingList.SetActive(bIsGuildRankingList);

        if (UIGuildBattle.GetActive() != bIsGuildBattle)
            UIGuildBattle.SetActive(bIsGuildBattle);

        if (UIGuildMgr.GetActive() != bIsGuildMgr)
            UIGuildMgr.SetActive(bIsGuildMgr);

        if (UIGuildRecord.GetActive() != bIsGuildRecord)
            UIGuildRecord.SetActive(bIsGuildRecord);

        if (UIItemList.GetActive() != bIsItemList)
            UIItemList.SetActive(bIsItemList);

        // MyInfo and UserInfo share this panel; the second argument is true only for MyInfo.
        if (UIUserInfo.GetActive() != bIsUserInfo)
            UIUserInfo.SetActive(bIsUserInfo, _currentMenu == UIManager.UIMenu.MyInfo);

        if (UIGuildBattleInfo.GetActive() != bIsGuildBattleInfo)
            UIGuildBattleInfo.SetActive(bIsGuildBattleInfo);

        if(UIMasterSelect.GetActive() != bIsMasterSelect)
            UIMasterSelect.SetActive(bIsMasterSelect);
    
        if(UIDungeon.GetActive() != bIsDungeonMain)
            UIDungeon.SetActive(bIsDungeonMain);

        // DungeonDetail receives the chapter, and DungeonBattleReady receives the chapter and the
        // dungeon, as they stand at the moment of activation.
        if (UIDungeonDetail.GetActive() != bIsDungeonDetail)
            UIDungeonDetail.SetActive(bIsDungeonDetail, nSelectChapter);

        if (UIDungeonBattleReady.GetActive() != bIsDungeonBattle)
            UIDungeonBattleReady.SetActive(bIsDungeonBattle, nSelectChapter, nSelectDungeon);

        if (UITournament.GetActive() != bIsTournamentMain)
            UITournament.SetActive(bIsTournamentMain);
        
        if (UIRankingList.GetActive() != bIsTournamentRank)
            UIRankingList.SetActive(bIsTournamentRank);

        if (UIBattleReady.GetActive() != bIsTournamentReady)
            UIBattleReady.SetActive(bIsTournamentReady);
        
        if(UIMailBox.GetActive() != bIsPostBox)
            UIMailBox.SetActive(bIsPostBox, SelectPostBoxTab);

        // HeroBook receives nSelectDicMode and both hero book sort values when it is activated.
        if (UIHeroBook.GetActive() != bIsHeroBook)
            UIHeroBook.SetActive(bIsHeroBook, nSelectDicMode, nSelectRating, nSelectProperty);

        if (UIHeroBookInfo.GetActive() != bIsHeroBookInfo)
            UIHeroBookInfo.SetActive(bIsHeroBookInfo, nSelectHeroBookIndex);

        if(UIHeroBookDungeon.GetActive() != bIsHeroBookDungeon)
            UIHeroBookDungeon.SetActive(bIsHeroBookDungeon, nSelectHeroBookIndex);

        // Manufacture receives the hero book index and BeforeUI when activated.
        if(UIManufacture.GetActive() != bIsManufacture)
            UIManufacture.SetActive(bIsManufacture, nSelectHeroBookIndex, BeforeUI);

        if(UIPvpBattle.GetActive() != bIsPvpBattle)
            UIPvpBattle.SetActive(bIsPvpBattle);

        if(UIBossRaid.GetActive() != bIsBossRaid)
            UIBossRaid.SetActive(bIsBossRaid);

        if (UIFriendList.GetActive() != bIsFriendList)
            UIFriendList.SetActive(bIsFriendList, eCurrentFriendTab);

        if (UIPvpFriendList.GetActive() != bIsPvpFriendList)
            UIPvpFriendList.SetActive(bIsPvpFriendList);

        // Shop and special shop open on their stored tabs.
        if(UIShop.GetActive() != bIsShop)
            UIShop.SetActive(bIsShop, eSelectShopTab);

        if (UISpecialShop.GetActive() != bIsSpecialShop)
            UISpecialShop.SetActive(bIsSpecialShop, eSelectSpecialShopTab);

        if (UIPieceDungeon.GetActive() != bIsPieceDungeon)
            UIPieceDungeon.SetActive(bIsPieceDungeon);

        if (UIPieceDungeonBattleReady.GetActive() != bIsPieceDungeonBattleReady)
            UIPieceDungeonBattleReady.SetActive(bIsPieceDungeonBattleReady, nSelectDungeon);

        if (UIDailyDungeonBattleReady.GetActive() != bIsDailyDungeonBattleReady)
        {
            UIDailyDungeonBattleReady.SetActive(bIsDailyDungeonBattleReady, nSelectDungeon);
        }

        if (UIAssignment.GetActive() != bIsAssignment)
        {
            UIAssignment.SetActive(bIsAssignment, eAssignCategory);
        }

        if (UIPvpRanking.GetActive() != bIsPvpRanking)
        {
            UIPvpRanking.SetActive(bIsPvpRanking);
        }

        if (UIManufactureList.GetActive() != bIsManufactureList)
        {
            UIManufactureList.SetActive(bIsManufactureList, pSelectMIndex);
        }

        if (UIEvolutionInfo.GetActive() != bIsEvolutionInfo)
        {
            UIEvolutionInfo.SetActive(bIsEvolutionInfo, nSelectHeroBookIndex);
        }

        if(UIStickerOption.GetActive() != bIsStickerOption)
        {
            UIStickerOption.SetActive(bIsStickerOption);
        }

        if(UIStickerList.GetActive() != bIsStickerList)
        {
            UIStickerList.SetActive(bIsStickerList);
        }

        // Guild main is handled last, so the early return skips no other panel. Opening it does
        // not activate UIGuild here: a guild state request is sent through the web manager
        // instead. Closing it deactivates the panel directly.
        if (UIGuild.GetActive() != bIsGuildMain)
        {
            if (bIsGuildMain)
            {
                SingletonMono<Managers>.I.Web.SendGuildstate();
                return;
            }
            else
            {
                UIGuild.SetActive(bIsGuildMain);
            }
        }
    }

    /// <summary>
    /// 모든 창 닫기 함수.
    /// </summary>
    public void AllClose(UIManager.CloseMenuType closeType = UIManager.CloseMenuType.None)
    {
		// The history is dropped, so the next forward ChangeUI starts a fresh stack with None at
		// the bottom.
		uiMenuStack.Clear ();

        if (CFunc.eUIMode == EUtil.UIMode.Village)
        {            
            // Only village mode reads closeType. BossRaidBattle leaves the HUD as it is, and
            // PvpBattle hides the top info bar. Every other value restores the village HUD and top
            // info and turns the village UI mode off.
            switch (closeType)
            {
                case UIManager.CloseMenuType.BossRaidBattle:
                    break;
                case UIManager.CloseMenuType.PvpBattle:
                    {
                        CFunc.GetHUDC().TopInfos.gameObject.SetActive(false);
                    }
                    break;
                default:
                    {
						CFunc.GetHUDC ().SetVillageVisible (true);
                        CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true);
                        CFunc.VillageUIMode(false);
                        CFunc.GetHUDC().TopInfos.gameObject.SetActive(true);

                        // With a quest running, an extra quest still being processed is ended and
                        // marked failed before the camera turns to the quest's NPC. A quest that
                        // needs no battle gets the same NPC camera talk without a state change.
                        // Both paths find the NPC through the user's current quest number and look
                        // up its object by name.
                        if(SingletonMono<Managers>.I.Battle.IsQuest)
                        {
                            if(SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
                            {
                                SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;
                                SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Failed;

								CFunc.GetHUDC ().SetActiveNpcQuest (false);

                                var quest = QuestData.I.GetQuest(SingletonMono<Managers>.I.UserInfo.QuestNum).Value;
                                var npc = NpcData.I.GetNpc(quest.NpcIndex).Value;
                                var npcObj = CFunc.GetHUDC().GetNpc(npc.Name);

                                Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalk(npcObj, SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex,true);
                            }
                            else if (SingletonMono<Managers>.I.QuestMgr.NotBattleQuest())
                            {
								CFunc.GetHUDC ().SetActiveNpcQuest (false);

                                var quest = QuestData.I.GetQuest(SingletonMono<Managers>.I.UserInfo.QuestNum).Value;
                                var npc = NpcData.I.GetNpc(quest.NpcIndex).Value;
                                var npcObj = CFunc.GetHUDC().GetNpc(npc.Name);

                                Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalk(npcObj, SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex, true);
                            }
                        }
                    }
                    break;
            }
        }
        else
        {
            // In a battle zone with Manufacture open, the panel is closed here with neutral
            // arguments. ChangeUI below then finds it already inactive and skips its own call,
            // which would pass the stored index and BeforeUI.
            if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone && _currentMenu == UIManager.UIMenu.Manufacture)
            {
                UIManufacture.SetActive(false, 0, UIManager.UICommand.None);
                UIResultPiece.GetInst().isEnableCheck(true, false);
            }

            // Outside friend mode, an extra quest still being processed is ended with event state
            // None and the battle quest flag cleared. The village path instead marks it Failed and
            // keeps the flag.
            if(CFunc.eUIMode != EUtil.UIMode.Friend)
            {
                if(SingletonMono<Managers>.I.Battle.IsQuest)
                {
                    if (SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
                    {
                        SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;
                        SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.None;
                        SingletonMono<Managers>.I.Battle.IsQuest = false;
                    }
                }
            }            
        }

        // Selections are reset first. ChangeUI with None and isBack true then hides every panel
        // without pushing onto the stack that was just cleared.
        InitValues();
        ChangeUI(UIManager.UIMenu.None, true);

        // The back button is hidden last, matching the state Start leaves it in.
        backButton.SetActive(false);
    }

    /// <summary>
    /// 클릭 이벤트 처리 함수.
    /// </summary>
    public void OnBtnClick()
    {
        // Only the button named BackBtn is handled. UIButton.current is the button raising this
        // click, so clicks from any other button routed here do nothing.
        if(UIButton.current.name.Equals("BackBtn"))
        {
            BackMenu();
        }
    }
}
