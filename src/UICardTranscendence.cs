/*
 * Shows the transcendence panel for one hero card and runs the flow that raises its level cap.
 * Open loads the hero and fills the panel through SetCardTranscendenceInfo. The material card sits
 * as the first child of CardTranscendenceBtn, and that child's GameObject name is read as its
 * account ID. OnBtnTranscendence runs the checks and the gold popup, then starts the effect and
 * tween; SetAniFinish sends the request and TranscendenceResult clears the slot and redraws.
 * firstBtnClick spans that whole sequence.
 */
using UnityEngine;

public class UICardTranscendence : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDestroy; GetInst returns null whenever no panel exists.
    /// </summary>
    private static UICardTranscendence s_inst;

    /// <summary>
    /// Material slot: with no child the ID counts as -1, otherwise the first child's name must be
    /// an integer string, since int.Parse throws on anything else.
    /// </summary>
    public GameObject CardTranscendenceBtn = null;                                                                               

    private Transform DetailTop = null;                                                                                         
    private Transform info = null;      

    int nSelectCardIndex                = -1;
    int iRightCardIndex                 = -1;
    /// <summary>
    /// Set when the confirm popup is accepted and cleared in TranscendenceResult, so clicks are
    /// ignored while the effect, tween and server round trip are in progress.
    /// </summary>
    bool firstBtnClick                  = false;                                                    

    UserManager.HeroInfo hCurrentInfo   = null;

    public int RightCardIndex {
        get { return iRightCardIndex; }
        set { iRightCardIndex = value; }
    }

    public UserManager.HeroInfo CurrentInfo {
        get { return hCurrentInfo; }
    }

    /// <summary>
    /// Builds the panel from the UI/UICardTranscendence prefab on first use; s_inst is not assigned
    /// here but by OnEnable, which Unity calls on the new active object during Instantiate, so the
    /// return yields the new panel.
    /// </summary>
    private static UICardTranscendence Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("UI/UICardTranscendence", typeof(GameObject)), Vector3.zero, Quaternion.identity));
                obj.name = "UICardTranscendence";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
 
    public static UICardTranscendence GetInst() { return s_inst;}

    void OnEnable () 
    {
        s_inst = this;
    }

    /// <summary>
    /// Clearing the handle lets the next Inst call build a fresh panel; Unity is then asked to
    /// unload assets no longer referenced.
    /// </summary>
    void OnDestroy( )
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

	// Use this for initialization
	void Start () 
    {
        
	}

    /// <summary>
    /// Ignores a null hero; otherwise keeps its account ID and fills the panel from the stored hero
    /// record, not from pInfo itself.
    /// </summary>
    public void Open(UserManager.HeroInfo pInfo)
    {
        if (pInfo == null) { return; }

        nSelectCardIndex = pInfo.MobAccountID;
        SetCardTranscendenceInfo(nSelectCardIndex);
    }

    /// <summary>
    /// Rebuilds the whole panel from the stored hero and sets hCurrentInfo, which
    /// OnBtnTranscendence reads; returns early, leaving the panel as it was, if the hero or its mob
    /// data is missing.
    /// </summary>
    void SetCardTranscendenceInfo(int MobAccountID)
    {
        hCurrentInfo = Managers.I.UserInfo.GetHero(MobAccountID);
        if (hCurrentInfo == null) { return; }
        MobData.MobInfo? pMobInfo = MobData.I.GetMobInfo(hCurrentInfo.MobIndex);
        if (pMobInfo == null) { return; }

        DetailTop       = transform.FindChild("DetailTop");
        DetailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_90");

        info = DetailTop.FindChild("info");

        info.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_173");
        info.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_Level") + " " + hCurrentInfo.MobLevel;
        info.FindChild("Label2").GetComponent<UILabel>().text = " / " + hCurrentInfo.MaxLevel;
        info.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_Level") + " " + hCurrentInfo.MobLevel;
        // Cap after one transcendence: two above the current cap but at most 30, so a cap of 26
        // shows 28 and a cap of 29 shows 30.
        int nAfter = Mathf.Min(hCurrentInfo.MaxLevel + 2, 30);
        info.FindChild("Label4").GetComponent<UILabel>().text = " / " + nAfter;

        Transform TipBg = DetailTop.FindChild("TipBg");
        TipBg.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Tip");
        TipBg.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_174");

        // Cost is looked up by the rating of the UI manager's selected card, the same way
        // OnBtnTranscendence computes it.
        int nCost = TrainingTranscendenceData.I.GetTranscendenceCost(CFunc.GetUICM().SelectInfo.Rating);

        UserManager.HeroInfo heroInfo = Managers.I.UserInfo.GetHero(MobAccountID);
        // The button text switches once the cap reaches TranscendenceMAXLevel, the same limit that
        // makes OnBtnTranscendence return early.
        if (heroInfo.MaxLevel >= EtcData.TranscendenceMAXLevel)
        {
            transform.FindChild("TranscendenceBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_733");
        }
        else
        {
            transform.FindChild("TranscendenceBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_175");
        }
        
        DetailTop.FindChild("Label2").GetComponent<UILabel>().text = nCost.ToString();
        DetailTop.FindChild("point").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_81");
        DetailTop.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("Text_835");
        
        Transform main = DetailTop.FindChild("UICardItem").FindChild("main");
        main.FindChild("Image").GetComponent<UITexture>().mainTexture = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.Card, "Mon" + pMobInfo.Value.Icon);
        main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(hCurrentInfo.eProperty);
        main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
        main.FindChild("Max").gameObject.SetActive((hCurrentInfo.MobLevel >= EtcData.MonsterBasicMAXLevel));

        if (hCurrentInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
        {
            main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
        }

        Transform stars = main.FindChild("Stars");

        // Seven star children named "0" to "6"; the first Rating of them are shown, so a Rating of
        // 3 lights 0, 1 and 2 and hides the rest.
        for (int i = 0; i < 7; ++i)
        {
            if (i < hCurrentInfo.Rating)
            {
                stars.FindChild(i.ToString()).gameObject.SetActive(true);
            }
            else
            {
                stars.FindChild(i.ToString()).gameObject.SetActive(false);
            }
        }


        int id                          = -1;
        Transform compose_child         = null;

        // The button is enabled only while the slot holds a card; IsVisibleBtn repeats this check
        // on its own.
        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                id = int.Parse(compose_child.name);
            }
        }

        if (id == -1)
        {
            transform.FindChild("TranscendenceBtn").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            transform.FindChild("TranscendenceBtn").GetComponent<UIButton>().isEnabled = true;
        }

    }

    public void SetDefaultText(bool visible)
    {
        DetailTop.FindChild("notice").gameObject.SetActive(visible);
    }
    

    /// <summary>
    /// DestroyImmediate makes childCount drop at once; with Destroy the child would stay until the
    /// end of the frame and slot checks in the same frame would still read its ID.
    /// </summary>
    public void BeforeChildDelete()
    {
        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            Transform compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                GameObject.DestroyImmediate(compose_child.gameObject);
            }
        }
    }

    public void IsVisibleBtn()
    {
        int id                          = -1;
        Transform compose_child         = null;

        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                id = int.Parse(compose_child.name);
            }
        }

        if (id == -1)
        {
            transform.FindChild("TranscendenceBtn").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            transform.FindChild("TranscendenceBtn").GetComponent<UIButton>().isEnabled = true;
        }
    }

    /// <summary>
    /// Unlike BeforeChildDelete it calls GetChild(0) without checking childCount, so the slot must
    /// hold a card; the card list's selection is then reset.
    /// </summary>
    void ResetLevelupSlot()
    {
        Transform compose_child = CardTranscendenceBtn.transform.GetChild(0);
        if (compose_child)
        {
            GameObject.DestroyImmediate(compose_child.gameObject);
        }
        UICardList.GetInst().ResetSelectCard();
    }
    
    /// <summary>
    /// Each check ends the click if it fails, in this order: sequence already running, cap reached,
    /// empty slot, too little gold, material still in a deck. Only the Yes of the final gold popup
    /// starts the effect and tween.
    /// </summary>
    public void OnBtnTranscendence()
    {
        if (firstBtnClick)
            return;

        if (hCurrentInfo != null && hCurrentInfo.MaxLevel >= EtcData.TranscendenceMAXLevel)
            return;

        int id                          = -1;
        Transform compose_child         = null;

        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                id = int.Parse(compose_child.name);
            }
        }

        if (id == -1)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.ComposeNoneSlot, LangData.Get("Text_82"), LangData.Get("Text_83"), (result) =>
            {
                if (result)
                {
                    return;
                }
            });
            return;
        }

        int nCost = TrainingTranscendenceData.I.GetTranscendenceCost(CFunc.GetUICM().SelectInfo.Rating);

        if (nCost > Managers.I.UserInfo.Gold)
        {
            // Below user level 4 the click just returns with no popup; from level 4 the popup
            // offers the shop's charge tab.
            if (Managers.I.UserInfo.UserLevel >= 4)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"), (result) =>
                {
                    if (result)
                    {
                        CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                    }
                });
            }
            
            return;
        }

        // A material card placed in a deck is not consumed; the popup offers to take it out, and
        // the user must click again afterwards.
        bool slotCheck = Managers.I.UserInfo.CheckSlotExistMob(id);

        if (slotCheck)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.SlotReset, LangData.Get("Text_82"), LangData.Get("Text_86"), (result) =>
            {
                if (result)
                {
                    Managers.I.UserInfo.SetRemoveInDeck(id);
                }
            });
            return;
        }

        // Confirm text for the cap change, e.g. a cap of 20 reads 20 -> 22 after the level labels.
        string szText           = "[00ff00ff]" + LangData.Get("Text_Level") + hCurrentInfo.MaxLevel + " -> " + LangData.Get("Text_Level") + " " + (hCurrentInfo.MaxLevel+2).ToString();


        PopupManager.P.ShowPopup(EUtil.MoneyType.Gold, nCost, EUtil.PopupID.Capture, LangData.Get("Text_90"), LangData.Get("Text_145") + szText, (result) =>
        {
            if (result)
            {
                Managers.I.Sound.EffectSoundPlay(CM_SOUND.SFX_CardTranscendence);
                firstBtnClick = true;

                SetEffect();
                SetAni();
            }
        });
        
    }

    void SetEffect()
    {
        Transform card = DetailTop.FindChild("UICardItem");
        GameObject opres_prefab = Resources.Load("Effect/scap_transcendence") as GameObject;
        if (opres_prefab == null)
        {
            return;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(opres_prefab);
        obj.transform.parent = card;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(20, 20, 20);
    }

    void SetAni()
    {
        DetailTop.FindChild("point").GetComponent<TweenPosition>().enabled = true;
        DetailTop.FindChild("point").GetComponent<TweenPosition>().ResetToBeginning();
    }

    /// <summary>
    /// Reads the material ID from the slot, removes that hero from local data, then sends the
    /// request pairing the selected card's account ID with it; if the slot is empty by then, -1
    /// goes to both calls.
    /// </summary>
    public void SetAniFinish()
    {
        int id = -1;
        Transform compose_child = null;

        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                id = int.Parse(compose_child.name);
            }
        }

        Managers.I.UserInfo.DeleteHeros(id);
        Managers.I.Web.SendTranscendencehero(CFunc.GetUICM().SelectInfo.MobAccountID, id);
    }

    /// <summary>
    /// Clears the slot, returns the point to the tween's from position and stops it, redraws the
    /// panel and card list, and clears firstBtnClick so the button works again.
    /// </summary>
    public void TranscendenceResult(int MobAccountID)
    {
        Transform compose_child = null;
        if (CardTranscendenceBtn.transform.childCount > 0)
        {
            compose_child = CardTranscendenceBtn.transform.GetChild(0);
            if (compose_child)
            {
                GameObject.DestroyImmediate(compose_child.gameObject);
            }
        }

        DetailTop.FindChild("point").transform.localPosition = DetailTop.FindChild("point").GetComponent<TweenPosition>().from;
        DetailTop.FindChild("point").GetComponent<TweenPosition>().enabled = false;

        // The slot must be cleared first, since SetCardTranscendenceInfo enables the button only
        // while the slot still holds a card.
        SetCardTranscendenceInfo(MobAccountID);
        UICardList.GetInst().ReloadCard();
        firstBtnClick = false;
        

        // Runs after the redraw because SetCardTranscendenceInfo writes the same button; at the
        // cap the button stays disabled with the capped text.
        UserManager.HeroInfo info = Managers.I.UserInfo.GetHero(MobAccountID);
        if (info.MaxLevel >= EtcData.TranscendenceMAXLevel)
        {
            transform.FindChild("TranscendenceBtn").GetComponent<UIButton>().isEnabled = false;
            transform.FindChild("TranscendenceBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_733");
        }
    }

	// Update is called once per frame
    void Update()
    {
	
	}

    public static bool GetActive()
    {
        if (s_inst == null) { return false; }
        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// True builds the panel if needed. False deactivates it at once, so GetActive reports false
    /// straight away, then destroys it at the end of the frame, where OnDestroy clears s_inst.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UICardTranscendence obj = null;
        if (bActive)
        {
            obj = Inst;
        }
        else
        {
            obj = s_inst;
            if (obj)
            {   
                if (obj.gameObject.activeSelf)
                {
                    obj.gameObject.SetActive(false);
                }
                Destroy(obj.gameObject);
            }           
        }
    }
}
