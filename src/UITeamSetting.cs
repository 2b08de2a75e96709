using UnityEngine;

/// <summary>
/// Team screen of the selected deck and team (UIManager SelectDeck/SelectTeam), beside the card
/// list. The four slots are buttons "0"-"3"; the hero card in slot i is "{i+1}Slot". A slot click
/// opens that hero's card info; in InsertTeam mode (card info's EquipBtn) it puts the selected
/// hero there instead, and after LeaderBtn it makes the slot's hero the team leader.
/// </summary>
public class UITeamSetting : MonoBehaviour
{
    public enum eTeamSettingType
    {
        None,
        InsertTeam,
    }

    enum eState
    {
        None,
        Leader,
    }

    eTeamSettingType settingType = eTeamSettingType.None;
    eState state = eState.None;

    static UITeamSetting s_inst;

    static UITeamSetting Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UITeamSetting", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UITeamSetting";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    public static UITeamSetting GetInst()
    {
        return s_inst;
    }

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive(bool bActive)
    {
        UITeamSetting inst = null;
        if (bActive)
        {
            inst = Inst;
        }
        else
        {
            inst = s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);

                Object.Destroy(inst.gameObject);
            }
        }
    }

    void Start()
    {
        transform.FindChild("LeaderBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
    }

    public void Open(eTeamSettingType type)
    {
        settingType = type;
        state = eState.None;
        TeamSetting();
    }

    // 리턴 false 뒤로가기 취소
    // 리턴 true 뒤로가기 실행
    public bool Back()
    {
        if (state == eState.Leader)
        {
            state = eState.None;
            TeamSetting();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Deck tutorial: false takes the card of the second slot off the screen so the player can be
    /// shown the empty slot; true shows it again. The team itself is not changed.
    /// </summary>
    public void TutorialDefaultSetttingCard(bool isVisible)
    {
        transform.FindChild("1").FindChild("2Slot").gameObject.SetActive(isVisible);
    }

    public void OnBtnClick()
    {
        string name = UIButton.current.gameObject.name;

        if (name.Equals("LeaderBtn"))
        {
            state = (state == eState.Leader) ? eState.None : eState.Leader;
            TeamSetting();
            return;
        }

        if (name.Length != 1 || name[0] < '0' || name[0] > '3')
            return;

        int slot = name[0] - '0';
        int deck = CFunc.GetUICM().SelectDeck;
        int team = CFunc.GetUICM().SelectTeam;
        UserManager user = SingletonMono<Managers>.I.UserInfo;

        if (settingType == eTeamSettingType.InsertTeam)
        {
            InsertSlot(deck, team, slot);
        }
        else if (state == eState.Leader)
        {
            int mobAccountID = user.CheckSlotMobIndex(deck, team, slot);
            if (mobAccountID == -1)
                return;

            user.GetTeamInfo(deck, team).leaderIndex = mobAccountID;
            // The slot group is the team's place among all teams: deck * 3 + team.
            SingletonMono<Managers>.I.Web.SendLeaderSlot(mobAccountID, deck * UserManager.TEAM_COUNT + team, 1);
            state = eState.None;
            TeamSetting();
        }
        else
        {
            UserManager.HeroInfo hero = user.GetHero(deck, team, slot);
            if (hero == null)
                return;

            CFunc.GetUICM().SelectInfo = hero;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SelectCardInfo, EUtil.MainUIMode.TopMenu);
        }
    }

    /// <summary>
    /// Puts the selected hero into the slot. Inside its own team the two slots swap (the whole
    /// team is sent); from another team of the deck it leaves that team first.
    /// </summary>
    void InsertSlot(int deck, int team, int slot)
    {
        UserManager.HeroInfo hero = CFunc.GetUICM().SelectInfo;
        if (hero == null)
            return;

        UserManager user = SingletonMono<Managers>.I.UserInfo;
        int mobAccountID = hero.MobAccountID;
        int oldSlot = user.CheckSlotNum(deck, team, mobAccountID);
        if (oldSlot > -1)
        {
            UserManager.teamInfo info = user.GetTeamInfo(deck, team);
            info.SetSlot(oldSlot, info.GetSlot(slot));
            info.SetSlot(slot, mobAccountID);
            SingletonMono<Managers>.I.Web.SendTeamSlotChanage(deck, info);
        }
        else
        {
            int oldTeam = user.CheckTeamNumber(deck, mobAccountID);
            if (oldTeam > -1)
                user.SetOneSlotChange(deck, oldTeam, user.CheckSlotNum(deck, oldTeam, mobAccountID), -1);

            user.SetOneSlotChange(deck, team, slot, mobAccountID);
        }

        settingType = eTeamSettingType.None;
        TeamSetting();
        if (UICardList.GetActive())
            UICardList.GetInst().ReloadCard();
    }

    /// <summary>
    /// Redraws the team: its name, rank, cost against the level's TeamCost and the four cards.
    /// </summary>
    void TeamSetting()
    {
        int deck = CFunc.GetUICM().SelectDeck;
        int team = CFunc.GetUICM().SelectTeam;
        UserManager user = SingletonMono<Managers>.I.UserInfo;
        UserManager.teamInfo info = user.GetTeamInfo(deck, team);

        transform.FindChild("TeamName").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_Team"), team + 1);
        transform.FindChild("Insert").gameObject.SetActive(settingType == eTeamSettingType.InsertTeam);
        transform.FindChild("LeaderBtn").FindChild("Select").gameObject.SetActive(state == eState.Leader);

        Transform tClass = transform.FindChild("Class");
        tClass.gameObject.SetActive(!info.IsAllEmpty());
        if (!info.IsAllEmpty())
        {
            float hp = 0;
            float attack = 0;
            float defence = 0;
            float speed = 0;
            float critical = 0;
            user.GetAttributeTeamValue(deck, team, out hp, out attack, out defence, out speed, out critical);
            tClass.GetComponent<UISprite>().spriteName = CFunc.GetRank(hp, attack, defence, speed, critical);
        }

        int cost = 0;
        for (int slot = 0; slot < UserManager.SLOT_COUNT; slot++)
            DefaultSetttingCard(deck, team, slot, info.GetSlot(slot), ref cost);

        transform.FindChild("Cost").GetComponent<UILabel>().text = string.Format("{0} / {1}", cost, user.TeamCost);
    }

    void DefaultSetttingCard(int deck, int team, int slot, int MobAccountID, ref int cost)
    {
        GameObject card = transform.FindChild(slot.ToString()).FindChild((slot + 1) + "Slot").gameObject;

        UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
        MobData.MobInfo? mobInfo = heroInfo != null ? MobData.I.GetMobInfo(heroInfo.MobIndex) : null;
        if (!mobInfo.HasValue)
        {
            card.SetActive(false);
            return;
        }

        card.SetActive(true);
        MobData.MobInfo I = mobInfo.Value;
        cost += I.Cost;

        Transform tMain = card.transform.FindChild("main");
        tMain.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + I.Icon);
        tMain.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(I.eProperty);
        tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + heroInfo.MobLevel + " " + LangData.Get(I.Name);

        bool isLeader = SingletonMono<Managers>.I.UserInfo.CheckSlotLeaderMob(deck, team, MobAccountID);
        tMain.FindChild("LeaderBg").gameObject.SetActive(isLeader);
        tMain.FindChild("LeaderBg").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
    }
}
