/*
 * Manages a single deck-selection popup through static methods. The popup shows the selected
 * master's portrait and the teams of the current battle deck. SetActive(true) instantiates the
 * prefab, and OnEnable records the instance; SetActive(false) disables and destroys it, and
 * OnDisable clears the record. Start fills the localized texts, then calls SetMasterInfos and
 * SetDeckInfos. A deck button saves the current BattleTeam into that deck index and redraws,
 * unless that index holds an empty team. OK sends the deck number to the server.
 */
using UnityEngine;
using System;

public class UIDeckPopup : MonoBehaviour
{

    /// <summary>
    /// The open popup, or null when none is open. OnEnable sets it and OnDisable clears it.
    /// </summary>
    private static UIDeckPopup s_inst;
    private static UIDeckPopup Inst
    {
        get
        {
            // The getter never assigns s_inst itself. It relies on Instantiate running OnEnable on
            // the new active object, which fills s_inst before the return.
            if (s_inst == null)
            {
                GameObject instance = Instantiate(Resources.Load("UI/UIDeckPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                instance.name = "UIDeckPopup";
                CFunc.UIChildAttach(instance);
                instance.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                instance.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    void OnEnable()
    {
        s_inst = this;
    }
    void OnDisable()
    {
        s_inst = null;
        // Frees assets left unreferenced once the popup is gone, such as the textures it loaded.
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        else
            return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// true opens the popup, or reuses it if one is already open. false deactivates and destroys
    /// any open popup, and does nothing if none exists. Deactivating first fires OnDisable, so
    /// s_inst is cleared at once, not at the end of the frame when Destroy takes effect.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIDeckPopup pObj = null;

        if (bActive)
            pObj = UIDeckPopup.Inst;
        else
        {
            pObj = s_inst;
            if (pObj)
            {
                if (pObj.gameObject.activeSelf)
                    pObj.gameObject.SetActive(false);

                Destroy(pObj.gameObject);
            }
        }
    }
    /// <summary>
    /// Unlike Inst, this returns the current popup without creating one.
    /// </summary>
    public static UIDeckPopup GetInst()
    {
        return s_inst;
    }
    
    /// <summary>
    /// The child objects named here must exist in the prefab, since each lookup result is used
    /// directly.
    /// </summary>
    void Start()
    {
        //텍스트 셋팅
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        UILabel content = transform.FindChild("title").GetComponent<UILabel>();
        content.text = LangData.Get("Text_580");
        content = transform.FindChild("Desc").GetComponent<UILabel>();
        content.text = LangData.Get("Text_595");
        content = transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>();
        content.text = LangData.Get("Text_48");
        Transform tDeckDlg = transform.FindChild("Deck");
        content = tDeckDlg.FindChild("MasterText").GetComponent<UILabel>();
        content.text = LangData.Get("Text_572");
        content = tDeckDlg.FindChild("DeckText").GetComponent<UILabel>();
        content.text = LangData.Get("Text_590");

        SetMasterInfos();
        SetDeckInfos();

    }

    void Update()
    {
    }

    /// <summary>
    /// Works by the name of the NGUI button that fired. Deck buttons 1 to 3 map to indices 0 to 2.
    /// If IsEmptyTeamInDeck reports that index empty, a notice with a do-nothing callback is shown
    /// and nothing is saved. Otherwise the current BattleTeam is saved there and the decks are
    /// redrawn.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("OkBtn"))
        {
            OnEscapeKey();
        }
        else if (UIButton.current.gameObject.name.Equals("1DeckBtn"))
        {
            //1번 후보에 편성된 팀이 유효하지 않으면 팀을 바꾸지 않음
            if (SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(0))
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_593"), (result) =>
                {
                    //아무것도 안함
                }, "", "", "");
                return;
            }

            CFunc.GetOption().SaveBattleDeckTeam(0, CFunc.GetOption().BattleTeam);
            SetDeckInfos();
        }
        else if (UIButton.current.gameObject.name.Equals("2DeckBtn"))
        {
            if (SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(1))
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_593"), (result) =>
                {
                    //아무것도 안함
                }, "", "", "");
                return;
            }

            CFunc.GetOption().SaveBattleDeckTeam(1, CFunc.GetOption().BattleTeam);
            SetDeckInfos();
        }
        else if (UIButton.current.gameObject.name.Equals("3DeckBtn"))
        {
            if (SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(2))
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_593"), (result) =>
                {
                    //아무것도 안함
                }, "", "", "");
                return;
            }

            CFunc.GetOption().SaveBattleDeckTeam(2, CFunc.GetOption().BattleTeam);
            SetDeckInfos();
        }
    }

    public void OnEscapeKey()
    {
        // Sends the current BattleDeck number to the server. It does not close the popup itself.
        SingletonMono<Managers>.I.Web.SendChangePvpDeck(CFunc.GetOption().BattleDeck);
    }

    void SetMasterInfos()
    {
        Transform masterInfos = transform.FindChild("Deck");
        Transform masterTs = masterInfos.FindChild("Master");

        // Reads the master selected in UserInfo. That index must have master data, because the
        // nullable is read through .Value.
        MasterData.MasterInfo? mInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);

        {
            //마스터 카드 이미지
            Texture portraitimage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.portraitimage, mInfo.Value.Texture);
            masterTs.FindChild("Texture").GetComponent<UITexture>().mainTexture = portraitimage;
        }
    }

    void SetDeckInfos()
    {
        // One index i (0 to 2) drives two things: the i-th deck button and the i-th team of the
        // current deck. The button for the deck in use is disabled, so with BattleDeck 1 only the
        // first and third buttons can be clicked.
        Transform masterInfos = transform.FindChild("Deck");

        int deckNum = CFunc.GetOption().BattleDeck;

        Transform decksTs = masterInfos.FindChild("Deck");
        for (int i = 0; i < 3; i++)
        {
            string buttonName = string.Format("{0}DeckBtn", i + 1);
            masterInfos.FindChild(buttonName).GetComponent<UIButton>().isEnabled = !(deckNum == i);
            masterInfos.FindChild(buttonName).FindChild("Label").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_Deck"), i + 1);
            //teaminfos
            UserManager.teamInfo teamInfo = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(deckNum, i);

            Transform teamTs = decksTs.FindChild(string.Format("{0}Team", i + 1));

            // Korean puts the team number after a space; other languages put it on a new line.
            if (LangData.lType == EUtil.Language.Korean)
            {
                buttonName = string.Format("{0} {1}", LangData.Get("Text_Team"), i + 1);
            }
            else
            {
                buttonName = string.Format("{0}\n{1}", LangData.Get("Text_Team"), i + 1);
            }

            teamTs.FindChild("Name").GetComponent<UILabel>().text = buttonName;
            // A team with no members is hidden. Otherwise its rank sprite comes from GetRank over
            // the five summed attributes. It is made pixel-perfect before the 70% scale is set, so
            // that scale stays.
            if (teamInfo.IsAllEmpty())
                teamTs.gameObject.SetActive(false);
            else
            {
                teamTs.gameObject.SetActive(true);

                float TotalPower = 0.0f;
                float TotalDefense = 0.0f;
                float TotalSkill = 0.0f;
                float TotalEvasion = 0.0f;
                float TotalCritical = 0.0f;
                SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(deckNum, i, out TotalPower, out TotalDefense, out TotalSkill, out TotalEvasion, out TotalCritical);

                string teamRank = CFunc.GetRank(TotalPower, TotalDefense, TotalSkill, TotalEvasion, TotalCritical);

                UISprite rankUISprite = teamTs.FindChild("Class").GetComponent<UISprite>();
                rankUISprite.spriteName = teamRank;
                rankUISprite.MakePixelPerfect();
                rankUISprite.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);

                // Four card slots, read from mobAccountIndex0 to mobAccountIndex3. A slot is
                // hidden when its index is -1, when no hero has that index, or when the hero's mob
                // has no data.
                for (int z = 0; z < 4; z++)
                {
                    int myMobindex = -1;
                    switch (z)
                    {
                        case 0:
                            myMobindex = teamInfo.mobAccountIndex0;
                            break;
                        case 1:
                            myMobindex = teamInfo.mobAccountIndex1;
                            break;
                        case 2:
                            myMobindex = teamInfo.mobAccountIndex2;
                            break;
                        case 3:
                            myMobindex = teamInfo.mobAccountIndex3;
                            break;
                    }

                    GameObject cardInfo = teamTs.FindChild(string.Format("Card{0}", z)).gameObject;

                    if (myMobindex == -1)
                    {
                        cardInfo.SetActive(false);
                    }
                    else
                    {
                        UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetHero(myMobindex);
                        if (heroInfo == null)
                            cardInfo.SetActive(false);
                        else
                        {
                            cardInfo.SetActive(true);

                            MobData.MobInfo? hMobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex);

                            if (hMobInfo != null)
                            {
                                Transform mainTs = cardInfo.transform.FindChild("main");

                                Texture monIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + hMobInfo.Value.Icon);
                                mainTs.FindChild("Image").GetComponent<UITexture>().mainTexture = monIcon;
                                mainTs.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(hMobInfo.Value.eProperty);

                                {
                                    Transform starTs = mainTs.FindChild("Stars");
                                    // Seven star children named 0 to 6, of which the first Rating
                                    // are shown. Rating 4 shows 0 to 3 and hides 4 to 6.
                                    for (int index = 0; index < 7; index++)
                                    {
                                        if (index < hMobInfo.Value.Rating)
                                            starTs.FindChild(index.ToString()).gameObject.SetActive(true);
                                        else
                                            starTs.FindChild(index.ToString()).gameObject.SetActive(false);
                                    }
                                }
                            }
                            else
                                cardInfo.SetActive(false);

                        }
                    }
                }
            }
        }
    }
}
