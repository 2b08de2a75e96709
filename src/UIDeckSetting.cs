/*
 * Shows the deck screen: three decks, each with three teams of up to four hero cards, drawn from
 * the user's saved deck data. The panel keeps a single live instance in s_inst, set in OnEnable
 * and cleared in OnDisable. The static SetActive creates or destroys that instance, and Open then
 * picks a deck and draws it. Button presses come through OnButtonClick, which changes the stored
 * deck data and then redraws with DeckSetting. The state field (None or ChangeDeck) decides
 * whether team headers are shown or hidden behind the changeDeck overlay, and ChangeState applies
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDeckSetting : MonoBehaviour {
    public GameObject           changeDeck;
    public UIButton[]           DeckBtns;
    public GameObject[]         TeamBtns;

    [HideInInspector]
    public eState state = eState.None;

    public enum eState {
        None,
        ChangeDeck,
    }

    /// <summary>
    /// Holds the "TeamNumbers" child of Team1..Team3, filled in Awake, so DeckSetting can switch
    /// them on by team index.
    /// </summary>
    private GameObject[]    teamNumbers     = new GameObject[3];


    private static UIDeckSetting    s_inst;
    /// <summary>
    /// Creating the prefab runs OnEnable during Instantiate, and that sets s_inst, so the getter
    /// returns the new object. If the prefab were saved inactive, s_inst would stay null and this
    /// would return null.
    /// </summary>
    private static UIDeckSetting Inst {
        get {
            if (s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIDeckSetting", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIDeckSetting";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition  = Vector3.zero;
                obj.gameObject.transform.localScale     = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// Unlike Inst, this never creates the panel; it returns null when none is open.
    /// </summary>
    public static UIDeckSetting GetInst() {
        return s_inst;
    }

    void OnEnable() {
        s_inst = this;
    }

    /// <summary>
    /// Clearing s_inst here makes GetActive, GetInst and Inst see the panel as gone. The next Inst
    /// access then builds a fresh one.
    /// </summary>
    void OnDisable() {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() {
        if (s_inst == null) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Opening only creates or fetches the instance; a caller must still call Open to choose and
    /// draw a deck. When closing, the object is deactivated before Destroy. This makes OnDisable
    /// clear s_inst at once instead of at the end of the frame, when Destroy takes effect.
    /// </summary>
    public static void SetActive(bool bActive) {
        UIDeckSetting inst = null;
        if (bActive) {
            inst = Inst;
        } else {
            inst = s_inst;
            if (inst) {
                if (inst.gameObject.activeSelf) {
                    inst.gameObject.SetActive(false);
                }
                Object.Destroy(inst.gameObject);
            }
        }
    }

    /// <summary>
    /// The child paths Team1..Team3/TeamNumbers must exist in the prefab, or FindChild returns null
    /// and .gameObject throws.
    /// </summary>
    void Awake() {
        teamNumbers[0] = transform.FindChild("Team1").FindChild("TeamNumbers").gameObject;
        teamNumbers[1] = transform.FindChild("Team2").FindChild("TeamNumbers").gameObject;
        teamNumbers[2] = transform.FindChild("Team3").FindChild("TeamNumbers").gameObject;
    }

    void Start() {
        InitString();
    }

    /// <summary>
    /// Both loops assume DeckBtns and TeamBtns hold at least three entries.
    /// </summary>
    void InitString() {
        transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text              = LangData.Get("Text_183");
        transform.FindChild("BottomButton").FindChild("DeckAutoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_184");
        transform.FindChild("BottomButton").FindChild("DeckChangeBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_185");

        for (int i = 0; i < 3; i++) {
            string msg = string.Format("{0} {1}", LangData.Get("Text_Deck"), i + 1);

            DeckBtns[i].transform.FindChild("Label").GetComponent<UILabel>().text = msg;
        }

        for (int i = 0; i < 3; i++) {
            string msg = string.Empty;

            // For Korean the team number sits on the same line ("Team 1"). Other languages put the
            // number on a second line under the word.
            if (LangData.lType == EUtil.Language.Korean) {
                msg = string.Format("{0} {1}", LangData.Get("Text_Team"), i + 1);
            } else {
                msg = string.Format("{0}\n{1}", LangData.Get("Text_Team"), i + 1);
            }

            TeamBtns[i].transform.FindChild("TeamName").GetComponent<UILabel>().text = msg;
            TeamBtns[i].transform.FindChild("Cost").FindChild("CostLabel").GetComponent<UILabel>().text = LangData.Get("Text_408");
        }
    }

    void Update() {
    }

    /// <summary>
    /// If tutorial 3 is not cleared, the tutorial popup shows, the tutorial deck is set up, and
    /// deck 0 is forced. Otherwise the saved BattleDeck option is used and the tutorial deck is
    /// reset. Either way SelectDeck is set before DeckSetting reads it.
    /// </summary>
    public void Open() {
        if (!Managers.I.Tutorial.GetTutorialClear(3)) {
            UITutorialPopup.SetActive(true, EUtil.TutorialIndex.Deck, LangData.Get("Text_187"));
            Managers.I.UserInfo.SetTutorialInitDeck(0);

            CFunc.GetUICM().SelectDeck  = 0;
        } else {
            CFunc.GetUICM().SelectDeck  = CFunc.GetOption().BattleDeck;
            Managers.I.UserInfo.ResetTutorialDeck(0);
        }

        DeckSetting(CFunc.GetUICM().SelectDeck);
    }

    // 리턴 false 뒤로가기 취소
    // 리턴 true 뒤로가기 실행
    public bool Back() {
        // While in ChangeDeck mode, Back leaves that mode, redraws the current deck and hides the
        // overlay instead of leaving the screen.
        if (state == eState.ChangeDeck) {
            state   = eState.None;
            ChangeState(state);
            DeckSetting(CFunc.GetUICM().SelectDeck);
            changeDeck.SetActive(false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// In None mode each team's Cost, Class, TeamName and TeamNBtn children are shown. In
    /// ChangeDeck mode they are hidden so the changeDeck overlay's buttons take their place.
    /// </summary>
    void ChangeState(eState state) {
        for (int i = 0; i < 3; i++) {
            TeamBtns[i].transform.FindChild("Cost").gameObject.SetActive(state == eState.None);
            TeamBtns[i].transform.FindChild("Class").gameObject.SetActive(state == eState.None);
            TeamBtns[i].transform.FindChild("TeamName").gameObject.SetActive(state == eState.None);
            TeamBtns[i].transform.FindChild("Team" + (i + 1) + "Btn").gameObject.SetActive(state == eState.None);
        }
    }

    /// <summary>
    /// Dispatches on the name of the pressed NGUI button. Names that match no branch do nothing.
    /// </summary>
    public void OnButtonClick() {

        if (UIButton.current.name.Equals("Team1Btn")) {
            CFunc.GetUICM().SelectTeam  = 0;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);

        } else if (UIButton.current.name.Equals("Team2Btn")) {
            CFunc.GetUICM().SelectTeam  = 1;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);

        } else if (UIButton.current.name.Equals("Team3Btn")) {
            CFunc.GetUICM().SelectTeam  = 2;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);

        } else if (UIButton.current.name.Equals("Deck1Btn")) {
            // Switching decks leaves change mode, remembers the deck in SelectDeck and saves it as
            // the battle deck with team 0, then redraws.
            state   = eState.None;
            ChangeState(state);

            CFunc.GetUICM().SelectDeck  = 0;
            CFunc.GetOption().SaveBattleDeckTeam(0, 0);
            DeckSetting(0);

        } else if (UIButton.current.name.Equals("Deck2Btn")) {
            state   = eState.None;
            ChangeState(state);

            CFunc.GetUICM().SelectDeck  = 1;
            CFunc.GetOption().SaveBattleDeckTeam(1, 0);
            DeckSetting(1);

        } else if (UIButton.current.name.Equals("Deck3Btn")) {
            state   = eState.None;
            ChangeState(state);

            CFunc.GetUICM().SelectDeck  = 2;
            CFunc.GetOption().SaveBattleDeckTeam(2, 0);
            DeckSetting(2);

        } else if (UIButton.current.name.Equals("Change1TeamBtn")) {
            // Each Change button passes a fixed pair of team positions: Change1 (0,1), Change2
            // (1,2), Change3 (0,2). After that, change mode ends and the deck is redrawn, which
            // also hides the overlay.
            Managers.I.UserInfo.SetDeckSlotPosChange(CFunc.GetUICM().SelectDeck, 0, 1);
            state   = eState.None;
            ChangeState(state);
            DeckSetting(CFunc.GetUICM().SelectDeck);

        } else if (UIButton.current.name.Equals("Change2TeamBtn")) {
            Managers.I.UserInfo.SetDeckSlotPosChange(CFunc.GetUICM().SelectDeck, 1, 2);
            state   = eState.None;
            ChangeState(state);
            DeckSetting(CFunc.GetUICM().SelectDeck);

        } else if (UIButton.current.name.Equals("Change3TeamBtn")) {
            Managers.I.UserInfo.SetDeckSlotPosChange(CFunc.GetUICM().SelectDeck, 0, 2);
            state   = eState.None;
            ChangeState(state);
            DeckSetting(CFunc.GetUICM().SelectDeck);

        } else if (UIButton.current.name.Equals("DeckAutoBtn")) {
            if (state == eState.ChangeDeck) {
                state   = eState.None;
                ChangeState(state);
                changeDeck.SetActive(false);
            }

            UserManager.teamInfo[] TeamInfos   = new UserManager.teamInfo[3];
            // The list holds the account IDs proposed for the current deck. If they match the
            // current deck, nothing is written or redrawn.
            List<int> MobAccountIDs   = Managers.I.UserInfo.GetAutoDeckSetting(CFunc.GetUICM().SelectDeck, false);

            if (Managers.I.UserInfo.IsSameDeck(CFunc.GetUICM().SelectDeck, MobAccountIDs)) {
                MobAccountIDs.Clear();
                return;
            }

            for (int i = 0; i < 3; i++) {
                TeamInfos[i]    = new UserManager.teamInfo();
                TeamInfos[i].index  = i;
            }

            // j is the slot within a team (0..3) and team advances after every fourth ID. With six
            // IDs, for example, team 0 gets IDs 0–3 and team 1 gets IDs 4 and 5 in slots 0 and 1.
            // Team 2 keeps the values from the new teamInfo(). The first ID of each team is also
            // made its leader.
            int j   = 0;
            int team    = 0;
            for (int i = 0; i < MobAccountIDs.Count; i++) {
                switch (j) {
                case 0:
                    TeamInfos[team].mobAccountIndex0 = MobAccountIDs[i];
                    TeamInfos[team].leaderIndex      = MobAccountIDs[i];     // 방어코드
                    break;
                case 1:
                    TeamInfos[team].mobAccountIndex1 = MobAccountIDs[i];
                    break;
                case 2:
                    TeamInfos[team].mobAccountIndex2 = MobAccountIDs[i];
                    break;
                case 3:
                    TeamInfos[team].mobAccountIndex3 = MobAccountIDs[i];
                    break;
                }

                if (++j > 3) {
                    j   = 0;
                    team++;
                }
            }
            MobAccountIDs.Clear();

            Managers.I.UserInfo.SetDeckSlotChange(CFunc.GetUICM().SelectDeck, TeamInfos[0], TeamInfos[1], TeamInfos[2]);
            DeckSetting(CFunc.GetUICM().SelectDeck);

        } else if (UIButton.current.name.Equals("DeckChangeBtn")) {
            if (state != eState.ChangeDeck) {
                state   = eState.ChangeDeck;
                ChangeState(state);
                changeDeck.SetActive(true);

            } else {
                // A second press of DeckChangeBtn while in change mode passes position pair (0,0)
                // and returns to None mode.
                Managers.I.UserInfo.SetDeckSlotPosChange(CFunc.GetUICM().SelectDeck, 0, 0);
                state   = eState.None;
                ChangeState(state);
                DeckSetting(CFunc.GetUICM().SelectDeck);
            }

        }
    }


    /// <summary>
    /// Redraws all three teams of deckNum. The button of the shown deck is disabled so it cannot be
    /// chosen again. The overlay is always hidden.
    /// </summary>
    public void     DeckSetting(int deckNum) {
        changeDeck.SetActive(false);

        for (int team = 0; team < 3; team++) {
            DeckBtns[team].isEnabled    = (team != deckNum);

            UserManager.teamInfo    TeamInfo    = Managers.I.UserInfo.GetTeamInfo(deckNum, team);

            Transform tTeam = TeamBtns[team].transform.FindChild("Class");
            // An empty team hides its class sprite. Otherwise the rank sprite name comes from
            // CFunc.GetRank on the team's summed attributes. Those attributes are read for
            // SelectDeck, not deckNum.
            if (TeamInfo.IsAllEmpty()) {
                tTeam.gameObject.SetActive(false);

            } else {
                teamNumbers[team].SetActive(true);

                tTeam.gameObject.SetActive(true);

                float   hp      = 0;
                float   attack  = 0;
                float   defence = 0;
                float   speed   = 0;
                float   critical = 0;

                Managers.I.UserInfo.GetAttributeTeamValue(CFunc.GetUICM().SelectDeck, team, out hp, out attack
                    , out defence, out speed, out critical);

                string  sRank   = CFunc.GetRank(hp, attack, defence, speed, critical);

                tTeam.FindChild("Class").GetComponent<UISprite>().spriteName    = sRank;
                tTeam.FindChild("Class").GetComponent<UISprite>().MakePixelPerfect();
            }

            // cost is summed by DefaultSetttingCard over the four slots. For example, cards
            // costing 3, 5 and 4 with one empty slot show "12 / TeamCost".
            int cost    = 0;

            DefaultSetttingCard(team, 0, TeamInfo.mobAccountIndex0, ref cost);
            DefaultSetttingCard(team, 1, TeamInfo.mobAccountIndex1, ref cost);
            DefaultSetttingCard(team, 2, TeamInfo.mobAccountIndex2, ref cost);
            DefaultSetttingCard(team, 3, TeamInfo.mobAccountIndex3, ref cost);

            TeamBtns[team].transform.FindChild("Cost").FindChild("Cost").GetComponent<UILabel>().text   = string.Format("{0} / {1}", cost, Managers.I.UserInfo.TeamCost);
        }
    }


    /// <summary>
    /// Fills card slot UICardItem{slotIndex} of a team and adds the card's cost to cost. The slot
    /// is hidden, and nothing is added, when the ID is -1, when the user has no such hero, or when
    /// MobData has no info for its MobIndex.
    /// </summary>
    void DefaultSetttingCard(int teamNum, int slotIndex, int MobAccountID, ref int cost) {
        string  szSlot  = "UICardItem" + slotIndex;
        GameObject slot = TeamBtns[teamNum].transform.FindChild(szSlot).gameObject;

        if (MobAccountID == -1) {
            slot.SetActive(false);
            return;
        }

        UserManager.HeroInfo    heroInfo    = Managers.I.UserInfo.GetHero(MobAccountID);
        if (heroInfo == null) {
            slot.SetActive(false);
            return;
        }

        slot.SetActive(true);
        MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex);
        if (mobInfo.HasValue) {
            MobData.MobInfo I = mobInfo.Value;
            cost += I.Cost;

            Transform tMain = slot.transform.FindChild("main");

            tMain.FindChild("Image").GetComponent<UITexture>().mainTexture      = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.MOB, "Mon" + I.Icon);
            tMain.FindChild("Property").GetComponent<UISprite>().spriteName     = CFunc.GetUIMobPropertyTexture(I.eProperty);
            tMain.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text                    = I.Cost.ToString();
            tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text                    = LangData.Get("Text_Level") + heroInfo.MobLevel.ToString();
            // The level label turns red at or above MonsterBasicMAXLevel and white below it.
            if (heroInfo.MobLevel >= EtcData.MonsterBasicMAXLevel) {
                tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color           = Color.red;
            } else {
                tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color           = Color.white;
            }

            // The Stars child holds seven objects named "0" to "6". The first Rating of them are
            // shown; for example, Rating 4 shows 0–3 and hides 4–6.
            Transform tState = tMain.FindChild("Stars");
            for (int j = 0; j < 7; j++) {
                if (j < I.Rating) {
                    tState.FindChild(j.ToString()).gameObject.SetActive(true);

                } else {
                    tState.FindChild(j.ToString()).gameObject.SetActive(false);
                }
            }

            // LeaderBg may be absent from the slot, so it is only touched when found.
            Transform   tLeader = tMain.FindChild("LeaderBg");
            if (tLeader) {
                bool    isLeader    = Managers.I.UserInfo.CheckSlotLeaderMob(CFunc.GetUICM().SelectDeck, teamNum, MobAccountID);
                if (isLeader) {
                    tLeader.gameObject.SetActive(true);
                    tLeader.FindChild("Label").GetComponent<UILabel>().text   = LangData.Get("Text_Leader");
                } else {
                    tLeader.gameObject.SetActive(false);
                }
            }
        } else {
            slot.SetActive(false);
        }
    }
}
