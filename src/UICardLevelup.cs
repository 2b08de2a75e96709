/*
 * Drives a card level-up screen. It shows one hero's level, experience bar and stats. Other hero
 * cards are placed in slot objects as material, and the screen previews the level, bar, gold cost
 * and stats those materials would give. One instance is created from a Resources prefab through
 * SetActive(true) and tracked in s_inst, which OnEnable sets and OnDisable clears. Open must run
 * first, because SettCardLevelupInfo caches the panels and labels that later methods use. An
 * enchant runs as: confirm popup, effect and slot tweens, SetAniFinish sending the request, then
 * LevelupResult or LevelupFail emptying the slots and clearing the flags that block repeated
 * presses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UICardLevelup : MonoBehaviour
{
    /// <summary>
    /// Set only by OnEnable and cleared by OnDisable, so a non-null value means the instance is
    /// currently enabled.
    /// </summary>
    private static UICardLevelup s_inst;
    /// <summary>
    /// Material slots. A card placed in a slot is the slot's first child, and that child's name is
    /// parsed as the hero's MobAccountID.
    /// </summary>
    public GameObject[] CardlevelupBtns;
    Transform DetailTop;
    Transform Bg1;
    Transform Bg2;
    Transform Bg3;
    Transform Bg4;
    /// <summary>
    /// Shown and tweened by LevelupResult when the level rose below the cap. It is hidden again by
    /// SettCardLevelupInfo and by EndEffect.
    /// </summary>
    public GameObject LevelupEffect;

    private UISprite progressValue;
    private UILabel progressLabel;
    private UILabel levelLabel1;
    private UILabel levelLabel2;
    /// <summary>
    /// Progress within the current level as a whole-number percent (0 to 100) after
    /// SettCardLevelupInfo floors it. ProgressUp uses it as the bar's starting point and sets it to
    /// 0 after each level it fills.
    /// </summary>
    float currentPrecent;
    /// <summary>
    /// Level computed from the hero's stored experience, or MobLevel after a result. ProgressUp
    /// animates from it, and the confirm text shows it as the "from" level.
    /// </summary>
    int currentLevel;
    /// <summary>
    /// Predicted level with the slotted materials, set by SetProgressbar and capped at MaxLevel.
    /// </summary>
    int nextLevel;
    /// <summary>
    /// Predicted percent within nextLevel, floored by SetProgressbar. It is 0 when the prediction
    /// reaches the cap.
    /// </summary>
    float nextPercent;

    /// <summary>
    /// Set once SetAniFinish has sent the level-up request, so neither the button nor a second
    /// SetAniFinish call sends it again. LevelupFail and LevelupResult clear it.
    /// </summary>
    bool firstBtnClick;
    /// <summary>
    /// Set when the enchant is confirmed, so presses during the effect and tweens are ignored. It
    /// is cleared in the same two places as firstBtnClick.
    /// </summary>
    bool firstEnchantBtnClick;
    /// <summary>
    /// True after the last SetProgressbar call predicted a level at or above MaxLevel.
    /// LevelupResult resets it.
    /// </summary>
    bool MaxLevelCheck = false;

    public bool isMaxLevel
    {
        get
        {
            return MaxLevelCheck;
        }
    }
    UserManager.HeroInfo hCurrentInfo;
    public UserManager.HeroInfo CurrentInfo
    {
        get
        {
            return hCurrentInfo;
        }
    }
    /// <summary>
    /// Total experience the slotted materials would provide, not counting the selected hero's own
    /// experience. SetProgressbar recomputes it on every call.
    /// </summary>
    float AddExp = 0;

    /// <summary>
    /// MobAccountID of the hero passed to Open, and -1 before that. SetProgressbar looks the hero
    /// up again by this ID.
    /// </summary>
    int nSelectCardIndex = -1;

    private static UICardLevelup Inst
    {
        get
        {
            // Creating the prefab is enough to fill s_inst, because OnEnable runs on the new
            // object. If the prefab is saved inactive, this getter returns null.
            if (s_inst == null)
            {
                GameObject inst = (GameObject)Instantiate(Resources.Load("UI/UICardLevelup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                inst.name = "UICardLevelup";
                CFunc.UIChildAttach(inst);
                inst.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                inst.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UICardLevelup GetInst()
    {
        return s_inst;
    }
    void OnEnable()
    {
        // Each enabled instance replaces the static reference, so GetInst and GetActive always see
        // the last one enabled.
        s_inst = this;
    }
    void OnDisable()
    {
        s_inst = null;

        // Disabling the screen also asks Unity to free assets that nothing references any more,
        // such as card textures this screen loaded.
        Resources.UnloadUnusedAssets();
    }
    void Start()
    {
    }

    public void Open(UserManager.HeroInfo pInfo)
    {
        // A null hero leaves nSelectCardIndex and every label unchanged.
        if (pInfo == null) return;

        nSelectCardIndex = pInfo.MobAccountID;

        SettCardLevelupInfo(nSelectCardIndex);
    }
    /// <summary>
    /// Rebuilds the whole screen from the stored hero data, and caches DetailTop, the Bg panels and
    /// the progress and level labels that the other methods write to. It returns early without
    /// touching the labels when the hero or its MobData entry is missing, but after LevelupEffect
    /// is already hidden.
    /// </summary>
    private void SettCardLevelupInfo(int MobAccountID)
    {
        LevelupEffect.SetActive(false);
        hCurrentInfo = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
        if (hCurrentInfo == null) return;
        MobData.MobInfo? Mon = MobData.I.GetMobInfo(hCurrentInfo.MobIndex);
        if (!Mon.HasValue) return;



        DetailTop = transform.FindChild("DetailTop");
        DetailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_89");

        Bg1 = DetailTop.FindChild("bg1");
        Bg1.FindChild("cardname").GetComponent<UILabel>().text = LangData.Get("Text_137");
        Bg1.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString() + " " + LangData.Get(Mon.Value.Name);

        Bg2 = DetailTop.FindChild("bg2");
        Bg2.FindChild("current").GetComponent<UILabel>().text = LangData.Get("Text_138");
        Bg2.FindChild("next").GetComponent<UILabel>().text = LangData.Get("Text_139");


        int exLevel = TrainingLevelupData.I.GetExpLevel(hCurrentInfo.Rating, hCurrentInfo.MobExp);//디비에 저장되있는값 및 게임내에 표시하고있는 카드레벨

        float maxLevelExpNeed = 0;
        float currentLevelExpNeed = 0;
        float addUpPercent = 0;

        // A hero at or above its cap shows an empty bar and 0%, because addUpPercent stays 0 in
        // this branch.
        if (exLevel >= hCurrentInfo.MaxLevel)
        {
            exLevel = hCurrentInfo.MaxLevel;
            currentPrecent = 0;
        }
        else
        {
            maxLevelExpNeed = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(hCurrentInfo.Rating, exLevel + 1);
            currentLevelExpNeed = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(hCurrentInfo.Rating, exLevel);
            // The fraction is the experience gained past this level's threshold, divided by the
            // width of the level. For example, 150 exp with thresholds 100 and 300 gives 50 / 200
            // = 0.25, so the bar is a quarter full and the label reads 25%.
            addUpPercent = (float)(hCurrentInfo.MobExp - currentLevelExpNeed) / (maxLevelExpNeed - currentLevelExpNeed);
            currentPrecent = addUpPercent * 100;
        }

        progressValue = Bg2.FindChild("LevelBar").FindChild("Fore").GetComponent<UISprite>();
        progressLabel = Bg2.FindChild("Value").GetComponent<UILabel>();
        levelLabel1 = Bg2.FindChild("Level1").GetComponent<UILabel>();
        levelLabel2 = Bg2.FindChild("Level2").GetComponent<UILabel>();
        // Before any material is slotted, the current and next labels both show the stored level.
        // SetProgressbar later overwrites only the second one.
        if (hCurrentInfo.MobLevel < hCurrentInfo.MaxLevel)
        {
            levelLabel1.text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
            levelLabel2.text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
        }
        else
        {
            levelLabel1.text = LangData.Get("Text_Max");
            levelLabel2.text = string.Empty;
        }
        // fillAmount takes the raw 0 to 1 fraction, while the label uses the floored percent from
        // the next two lines.
        progressValue.fillAmount = addUpPercent;
        currentPrecent = Mathf.Floor(currentPrecent);
        progressLabel.text = currentPrecent.ToString() + "%";

        // This is the level computed from experience, which can differ from MobLevel shown in the
        // other labels.
        currentLevel = exLevel;

        Bg4 = DetailTop.FindChild("bg4");
        Bg4.FindChild("price").GetComponent<UILabel>().text = LangData.Get("Text_Cost");
        // The cost stays 0 until SetProgressbar counts slotted cards.
        Bg4.FindChild("Label2").GetComponent<UILabel>().text = "0";

        Bg3 = DetailTop.FindChild("bg3");
        Bg3.FindChild("abil").GetComponent<UILabel>().text = LangData.Get("Text_141");

        Transform trCurrInfo = Bg3.FindChild("info0");
        Transform trNextInfo = Bg3.FindChild("info1");
        trCurrInfo.FindChild("0").GetComponent<UILabel>().text = LangData.Get("Text_99");
        trCurrInfo.FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_100");
        trCurrInfo.FindChild("2").GetComponent<UILabel>().text = LangData.Get("Text_101");
        trCurrInfo.FindChild("3").GetComponent<UILabel>().text = LangData.Get("Text_102");
        trCurrInfo.FindChild("4").GetComponent<UILabel>().text = LangData.Get("Text_103");

        trCurrInfo.FindChild("Label0").GetComponent<UILabel>().text = hCurrentInfo.Hp.ToString();
        trCurrInfo.FindChild("Label1").GetComponent<UILabel>().text = hCurrentInfo.Attack.ToString();
        trCurrInfo.FindChild("Label2").GetComponent<UILabel>().text = hCurrentInfo.Defense.ToString();
        trCurrInfo.FindChild("Label3").GetComponent<UILabel>().text = hCurrentInfo.CriticalPercent.ToString() + "%";
        trCurrInfo.FindChild("Label4").GetComponent<UILabel>().text = hCurrentInfo.CriticalDamage.ToString() + "%";
        // Both stat columns start with the current stats. SetProgressbar fills the second column
        // with the stats for the predicted level.
        trNextInfo.FindChild("Label0").GetComponent<UILabel>().text = hCurrentInfo.Hp.ToString();
        trNextInfo.FindChild("Label1").GetComponent<UILabel>().text = hCurrentInfo.Attack.ToString();
        trNextInfo.FindChild("Label2").GetComponent<UILabel>().text = hCurrentInfo.Defense.ToString();
        trNextInfo.FindChild("Label3").GetComponent<UILabel>().text = hCurrentInfo.CriticalPercent.ToString() + "%";
        trNextInfo.FindChild("Label4").GetComponent<UILabel>().text = hCurrentInfo.CriticalDamage.ToString() + "%";


        Transform trTip = DetailTop.FindChild("TipBg");
        trTip.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Tip");
        trTip.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_142");


        transform.FindChild("EnChantBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_143");
        // The enchant button stays disabled until SetProgressbar finds at least one slotted card.
        transform.FindChild("EnChantBtn").GetComponent<UIButton>().isEnabled = false;
        transform.FindChild("EnChantBtn/Label").GetComponent<UILabel>().color = CFunc.DisableColor;

        // Card
        Transform trSelect = DetailTop.FindChild("UICardItem").FindChild("main");
        UnityEngine.Texture resTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + Mon.Value.Icon);
        trSelect.FindChild("Image").GetComponent<UITexture>().mainTexture = resTexture;
        trSelect.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(hCurrentInfo.eProperty);
        trSelect.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
        // The level text on the card is colored red once the level reaches
        // EtcData.MonsterBasicMAXLevel. This is a separate threshold from the hero's own MaxLevel.
        if (hCurrentInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
        {
            trSelect.FindChild("Level/Label").GetComponent<UILabel>().color = Color.red;
        }


        Transform sats = trSelect.FindChild("Stars");
        // Seven star objects named "0" to "6" are toggled, so only the first Rating of them show.
        // A Rating of 3 shows stars 0, 1 and 2.
        for (int i = 0; i < 7; i++)
        {
            if (i < hCurrentInfo.Rating)
            {
                sats.FindChild(i.ToString()).gameObject.SetActive(true);
            }
            else
            {
                sats.FindChild(i.ToString()).gameObject.SetActive(false);
            }
        }

        // 맥스 카드 렙
        if (hCurrentInfo.MobLevel >= hCurrentInfo.MaxLevel)
        {
            transform.FindChild("EnChantBtn").GetComponent<UIButton>().isEnabled = false;
            transform.FindChild("EnChantBtn/Label").GetComponent<UILabel>().color = CFunc.DisableColor;
        }
    }

    /// <summary>
    /// Empties every slot and puts the cost, button and level labels back to the no-material state.
    /// It relies on DetailTop, Bg4 and the level labels being cached by SettCardLevelupInfo.
    /// </summary>
    void ResetLevelupSlot()
    {
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    // DestroyImmediate removes the child at once, so later childCount checks in
                    // the same frame already see the slot as empty. Destroy would leave the child
                    // in place until the end of the frame.
                    DestroyImmediate(targetobj.gameObject);
                }
            }
        }
        // Selection marks in the card list are cleared, so list and slots stay in step.
        UICardList.GetInst().ResetSelectCard();
        Bg4.FindChild("Label2").GetComponent<UILabel>().text = "0";
        transform.FindChild("EnChantBtn").GetComponent<UIButton>().isEnabled = false;
        transform.FindChild("EnChantBtn/Label").GetComponent<UILabel>().color = CFunc.DisableColor;


        Transform trSelect = DetailTop.FindChild("UICardItem").FindChild("main");
        trSelect.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
        if (hCurrentInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
        {
            trSelect.FindChild("Level/Label").GetComponent<UILabel>().color = Color.red;
        }

        if (hCurrentInfo.MobLevel < hCurrentInfo.MaxLevel)
        {
            levelLabel1.text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
            levelLabel2.text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString();
        }
        else
        {
            levelLabel1.text = LangData.Get("Text_Max");
            levelLabel2.text = string.Empty;
        }
    }


    /// <summary>
    /// Recomputes the preview after the slot contents change. It sums what each slotted card
    /// provides, adds the selected hero's own experience, derives the resulting level and percent,
    /// updates the cost and button, and shows the stats for that level.
    /// </summary>
    public void SetProgressbar(bool isTutorial = false)
    {
        float exExp = 0;
        AddExp = 0;

        UserManager.HeroInfo info = null;
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    // int.Parse throws a FormatException when a slot child's name is not a number.
                    // Slot children must be named by hero ID.
                    int cardID = int.Parse(targetobj.name);
                    if (isTutorial == false)
                        info = SingletonMono<Managers>.I.UserInfo.GetHero(cardID);
                    else
                        info = UICardList.GetInst().Tutorialheros[4];

                    // Experience a material provides depends on its rating and level, not on its
                    // own accumulated experience.
                    float exp = TrainingLevelupData.I.GetLevelupRatingProvideExpInfo(info.Rating, info.MobLevel);
                    exExp += exp;
                }
            }
        }

        UserManager.HeroInfo selectedHero = SingletonMono<Managers>.I.UserInfo.GetHero(nSelectCardIndex);

        // selectedHero is read here before the null check below, so that check cannot guard these lines.
        int exLevel = selectedHero.MobLevel;
        AddExp = exExp;
        // Example: own experience 150 plus two materials worth 100 each gives 350. If levels 3 and
        // 4 need 300 and 500, the prediction is level 3 at (350 - 300) / 200 = 25%.
        exExp += (float)selectedHero.MobExp;

        if (selectedHero != null)
        {
            exLevel = TrainingLevelupData.I.GetExpLevel(selectedHero.Rating, (int)exExp);//디비에 저장되있는값 및 게임내에 표시하고있는 카드레벨
        }

        float maxLevelExpNeed = 0;
        float currentLevelExpNeed = 0;
        float addUpPercent;
        // When the total reaches the cap, the prediction is clamped to MaxLevel and the bar is
        // shown empty at 0%.
        if (exLevel >= selectedHero.MaxLevel)
        {
            MaxLevelCheck = true;
            exLevel = selectedHero.MaxLevel;
            nextPercent = 0;
        }
        else
        {
            MaxLevelCheck = false;
            maxLevelExpNeed = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(selectedHero.Rating, exLevel + 1);
            currentLevelExpNeed = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(selectedHero.Rating, exLevel);
            addUpPercent = (exExp - currentLevelExpNeed) / (maxLevelExpNeed - currentLevelExpNeed);

            nextPercent = addUpPercent * 100;
        }

        nextLevel = exLevel;
        // Only the "next" level label changes. The current level label keeps what
        // SettCardLevelupInfo or ResetLevelupSlot wrote.
        levelLabel2.text = LangData.Get("Text_Level") + exLevel.ToString();
        progressValue.fillAmount = nextPercent/100;
        nextPercent = Mathf.Floor(nextPercent);
        // The floored nextPercent is stored, so ProgressUp counts up to a whole number.
        progressLabel.text = nextPercent.ToString() + "%";


        bool card = false;
        int cardcount = 0;

        // A second pass counts occupied slots, to use in the gold cost.
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    cardcount++;
                    card = true;
                }
            }
        }

        int price;

        TrainingLevelupData.TrainingLevelupInfo? gold = TrainingLevelupData.I.GetLevelupInfo(hCurrentInfo.Rating);
        // The cost is the per-card gold for the selected hero's rating times the number of cards.
        // For example, 500 gold with three cards gives 1500. A null entry for the rating throws at
        // .Value.
        price = gold.Value.RequireGold * cardcount;
        Bg4.FindChild("Label2").GetComponent<UILabel>().text = price.ToString();

        // With no cards, the cost is forced back to 0 and the button is disabled.
        if (card == false)
        {
            transform.FindChild("EnChantBtn").GetComponent<UIButton>().isEnabled = false;
            Bg4.FindChild("Label2").GetComponent<UILabel>().text = "0";
            transform.FindChild("EnChantBtn/Label").GetComponent<UILabel>().color = CFunc.DisableColor;
        }
        else
        {
            transform.FindChild("EnChantBtn").GetComponent<UIButton>().isEnabled = true;
            transform.FindChild("EnChantBtn/Label").GetComponent<UILabel>().color = Color.white;
        }

        Transform trNextInfo = Bg3.FindChild("info1");

        // Stats come from the MobData table at the predicted level, not from the hero object.
        // Calling .Value throws if the table has no entry for that index and level.
        MobData.MobInfo Mon = MobData.I.GetMobInfo((int)hCurrentInfo.MobIndex, nextLevel).Value;

        trNextInfo.FindChild("Label0").GetComponent<UILabel>().text = Mon.Hp.ToString();
        trNextInfo.FindChild("Label1").GetComponent<UILabel>().text = Mon.Attack.ToString();
        trNextInfo.FindChild("Label2").GetComponent<UILabel>().text = Mon.Defense.ToString();
        trNextInfo.FindChild("Label3").GetComponent<UILabel>().text = Mon.CriticalPercent.ToString() + "%";
        trNextInfo.FindChild("Label4").GetComponent<UILabel>().text = Mon.CriticalDamage.ToString() + "%";
    }

    /// <summary>
    /// Fills the slots automatically, lowest rating first. It starts from empty slots and adds at
    /// most five heroes that CheckSlotExistMob rejects and that are not already in a level-up slot.
    /// </summary>
    public void OnBtnAutoCardIn()
    {
        ResetLevelupSlot();

        SingletonMono<Managers>.I.UserInfo.TempHeros.Clear();
        // OrderBy is a stable sort, so heroes with equal rating keep the order they have in Heros.
        SingletonMono<Managers>.I.UserInfo.TempHeros = SingletonMono<Managers>.I.UserInfo.Heros.OrderBy(go => go.Rating).ToList();
        int count = 0;
        for (int i = 0; i < SingletonMono<Managers>.I.UserInfo.TempHeros.Count; i++)
        {
            bool isExist = SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob(SingletonMono<Managers>.I.UserInfo.TempHeros[i].MobAccountID);
            if (isExist == false)
            {
                if (UICardList.GetInst().ExistLevelupSlot(SingletonMono<Managers>.I.UserInfo.TempHeros[i].MobAccountID.ToString()) == false)
                {
                    // The cap is checked only before adding a hero. Reaching five stops the loop,
                    // so later heroes are not even marked as selected.
                    if (count >= 5)
                        break;

                    UICardList.GetInst().CheckLevelupSlot(true, SingletonMono<Managers>.I.UserInfo.TempHeros[i].MobAccountID);
                    count++;
                }
                // Runs for every hero that passes the CheckSlotExistMob test, whether it was added
                // on this pass or was already in a level-up slot.
                UICardList.GetInst().CurrentSelectLevelupCard(SingletonMono<Managers>.I.UserInfo.TempHeros[i].MobAccountID.ToString());
            }
        }
        // The temporary sorted list is emptied after use, so it does not keep hero references
        // between calls.
        SingletonMono<Managers>.I.UserInfo.TempHeros.Clear();
    }

    public void OnBtnEnchant()//강화
    {
        // Either flag means an enchant is in progress, and the press is ignored until LevelupFail
        // or LevelupResult clears both.
        if (firstBtnClick)
            return;

        if (firstEnchantBtnClick)
            return;

        bool card = false;
        int[] list = new int[6];
        for (int i = 0; i < 6; i++)
        {
            list[i] = -1;
        }
        int cardcount = 0;
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    cardcount++;
                    card = true;
                }
            }
        }

        // The cost is computed the same way as in SetProgressbar, so the check matches the
        // displayed price. With no slotted cards the price is 0.
        int price = TrainingLevelupData.I.GetLevelupInfo(hCurrentInfo.Rating).Value.RequireGold * cardcount;

        if (price > SingletonMono<Managers>.I.UserInfo.Gold)
        {
            // Below user level 4 a shortage returns with no popup. From level 4 the popup offers
            // to open the shop's charge tab.
            if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"),
                    (bool result) =>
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


        // This check comes after the gold check. With zero cards the price is 0, so the gold
        // branch is passed whenever Gold is at least 0.
        if (card == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.SlotReset, LangData.Get("Text_82"),
            LangData.Get("Text_144"), (bool result) =>
            {
                if (result)
                {
                }
            });
            return;
        }

        // The confirm text shows the current and predicted levels from the fields set by
        // SettCardLevelupInfo and SetProgressbar.
        string Desc = LangData.Get("Text_145") + "[00ff00ff]" + LangData.Get("Text_138") + " " + currentLevel + ">>>" + LangData.Get("Text_139") + " " + nextLevel;
        PopupManager.P.ShowPopup(EUtil.MoneyType.Gold, price, EUtil.PopupID.Capture,
            LangData.Get("Text_89"), Desc, (bool result) =>
            {
                if (result)
                {
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_CardLevelUp);
                    // The flag is set only when the popup is confirmed. Cancelling leaves the
                    // button usable.
                    firstEnchantBtnClick = true;
                    SetEffect();
                    SetAni();
                }
            });
    }


    /// <summary>
    /// Sends the level-up request once the slot animation has run. The tutorial sends only the
    /// selected hero's ID, while normal play sends up to six material IDs.
    /// </summary>
    public void SetAniFinish()
    {
        if (CFunc.GetUICM().IsCardListTutorial)
        {
            SingletonMono<Managers>.I.Web.Sendtutorial_herolevelup((int)CFunc.GetUICM().SelectInfo.MobAccountID);
        }
        else
        {
            // firstBtnClick makes sure the normal request is sent only once for each enchant.
            if (firstBtnClick == false)
            {
                int[] list = new int[6];
                // Every entry starts at -1, so an empty slot is sent as -1. Each ID is stored at
                // its slot's index, so slot order is kept in the request.
                for (int i = 0; i < 6; i++)
                {
                    list[i] = -1;
                }
                for (int i = 0; i < CardlevelupBtns.Length; i++)
                {
                    if (CardlevelupBtns[i].transform.childCount > 0)
                    {
                        Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                        if (targetobj)
                        {
                            int cardID = int.Parse(targetobj.name);
                            list[i] = cardID;
                        }
                    }
                }
                // The hero being leveled comes from the UI manager's SelectInfo, not from
                // hCurrentInfo or nSelectCardIndex.
                SingletonMono<Managers>.I.Web.SendHeroLevelup((int)CFunc.GetUICM().SelectInfo.MobAccountID,
                                                         list[0], list[1], list[2], list[3], list[4], list[5]);

                firstBtnClick = true;
            }
        }

    }

    void SetEffect()
    {
        Transform Point = DetailTop.FindChild("point");
        GameObject obj = Resources.Load("Effect/scap_upgrades") as GameObject;
        // If the effect prefab is missing from Resources, no effect is shown and the enchant goes
        // on.
        if (obj == null)
        {
            return;
        }
        GameObject g = GameObject.Instantiate(obj) as GameObject;
        //점 변경
        g.transform.parent = Point;
        g.transform.localPosition = Vector3.zero;
        // The instance is parented under the "point" transform at its origin with a scale of 20.
        // This class never destroys it.
        g.transform.localScale = new Vector3(20.0f, 20.0f, 20.0f);
    }
    /// <summary>
    /// Only occupied slots have their TweenPosition restarted from its start. LevelupFail and
    /// LevelupResult put every slot back at the tween's from position.
    /// </summary>
    void SetAni()
    {
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                CardlevelupBtns[i].GetComponent<TweenPosition>().enabled = true;
                CardlevelupBtns[i].GetComponent<TweenPosition>().ResetToBeginning();
            }
        }
    }
    /// <summary>
    /// Animates the bar one percent per step. When levels are gained, each level before nextLevel
    /// fills from currentPrecent to 100, and nextLevel fills from 0 to nextPercent. For example,
    /// level 3 at 40% going to level 5 at 25% runs 40 to 100, then 0 to 100, then 0 to 25. With no
    /// level change it simply counts from currentPrecent to nextPercent.
    /// </summary>
    IEnumerator ProgressUp()
    {
        levelLabel2.text = LangData.Get("Text_Level") + currentLevel.ToString();

        int levelup = nextLevel - currentLevel;
        if (levelup > 0)
        {
            for (int i = currentLevel; i <= nextLevel; i++)
            {
                levelLabel2.text = LangData.Get("Text_Level") + i.ToString();
                if (i == nextLevel)
                {
                    for (float s = 0; s <= nextPercent; s++)
                    {
                        progressLabel.text = s.ToString() + "%";
                        progressValue.fillAmount = s / 100;
                        // Each step waits at least 0.01 seconds, and never less than one frame, so
                        // the total time depends on the frame rate.
                        yield return new WaitForSeconds(0.01f);
                    }
                }
                else
                {
                    for (float s = currentPrecent; s <= 100; s++)
                    {
                        progressLabel.text = s.ToString() + "%";
                        progressValue.fillAmount = s / 100;
                        yield return new WaitForSeconds(0.01f);
                    }
                    // After the first level is filled, every later level starts from an empty bar.
                    currentPrecent = 0;
                }
            }
        }
        else
        {
            for (float i = currentPrecent; i <= nextPercent; i++)
            {
                progressLabel.text = i.ToString() + "%";
                progressValue.fillAmount = i / 100;
                yield return new WaitForSeconds(0.01f);
            }
        }

        // The screen is then rebuilt from stored data, so it shows whatever level and experience
        // the hero has at that moment.
        SettCardLevelupInfo(CFunc.GetUICM().SelectInfo.MobAccountID);
    }

    /// <summary>
    /// Failure path. The slot cards are removed without deleting the heroes. The firing flags are
    /// cleared here so another enchant can begin.
    /// </summary>
    public void LevelupFail()
    {
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    int cardID = int.Parse(targetobj.name);
                    DestroyImmediate(targetobj.gameObject);
                }
            }
            // Putting the slot back at the tween's from position and disabling the tween undoes
            // the movement started by SetAni.
            CardlevelupBtns[i].transform.localPosition = CardlevelupBtns[i].GetComponent<TweenPosition>().from;
            CardlevelupBtns[i].GetComponent<TweenPosition>().enabled = false;
        }

        firstBtnClick = false;
        firstEnchantBtnClick = false;
    }
    /// <summary>
    /// Success path. The slotted material heroes are removed from the user's data and their cards
    /// destroyed, then the effect or max-level popup is chosen and the stat and name labels
    /// refreshed from hCurrentInfo. The arguments are only passed on to UIMaxLevelPopup.
    /// </summary>
    public void LevelupResult(int iBeforeLevel, int IsFirst20LV, int GetJalsanix)
    {
        //삭제
        for (int i = 0; i < CardlevelupBtns.Length; i++)
        {
            if (CardlevelupBtns[i].transform.childCount > 0)
            {
                Transform targetobj = CardlevelupBtns[i].transform.GetChild(0);
                if (targetobj)
                {
                    int cardID = int.Parse(targetobj.name);
                    // Each slotted hero is deleted from the user's hero data before its card
                    // object is destroyed, so the material cards are used up only on this path.
                    SingletonMono<Managers>.I.UserInfo.DeleteHeros(cardID);
                    DestroyImmediate(targetobj.gameObject);
                }
            }
            CardlevelupBtns[i].transform.localPosition = CardlevelupBtns[i].GetComponent<TweenPosition>().from;
            CardlevelupBtns[i].GetComponent<TweenPosition>().enabled = false;
        }

        // The new level is read from hCurrentInfo, and the effect check below compares it with the
        // predicted nextLevel.
        currentLevel = hCurrentInfo.MobLevel;
        if (hCurrentInfo.MobLevel >= hCurrentInfo.MaxLevel)
        {
            SingletonMono<Managers>.I.UserInfo.SetBookMaxLevel(hCurrentInfo.MobIndex);

            UIMaxLevelPopup.SetActive(true, (int)hCurrentInfo.MobAccountID, iBeforeLevel, IsFirst20LV, GetJalsanix);
        }
        else
        {
            // The effect plays only when the prediction was above the level now stored. A result
            // below the cap that reaches the predicted level shows no effect.
            if (nextLevel - currentLevel > 0)
            {
                LevelupEffect.SetActive(true);
                LevelupEffect.GetComponent<TweenPosition>().enabled = true;
                LevelupEffect.GetComponent<TweenPosition>().ResetToBeginning();
                LevelupEffect.GetComponent<TweenAlpha>().enabled = true;
                LevelupEffect.GetComponent<TweenAlpha>().ResetToBeginning();
            }
        }

        Bg3 = DetailTop.FindChild("bg3");
        Transform trCurrInfo = Bg3.FindChild("info0");
        Transform trNextInfo = Bg3.FindChild("info1");
        trCurrInfo.FindChild("Label0").GetComponent<UILabel>().text = hCurrentInfo.Hp.ToString();
        trCurrInfo.FindChild("Label1").GetComponent<UILabel>().text = hCurrentInfo.Attack.ToString();
        trCurrInfo.FindChild("Label2").GetComponent<UILabel>().text = hCurrentInfo.Defense.ToString();
        trCurrInfo.FindChild("Label3").GetComponent<UILabel>().text = hCurrentInfo.CriticalPercent.ToString() + "%";
        trCurrInfo.FindChild("Label4").GetComponent<UILabel>().text = hCurrentInfo.CriticalDamage.ToString() + "%";
        // Both columns show the stored stats until new materials are slotted and SetProgressbar
        // runs again.
        trNextInfo.FindChild("Label0").GetComponent<UILabel>().text = hCurrentInfo.Hp.ToString();
        trNextInfo.FindChild("Label1").GetComponent<UILabel>().text = hCurrentInfo.Attack.ToString();
        trNextInfo.FindChild("Label2").GetComponent<UILabel>().text = hCurrentInfo.Defense.ToString();
        trNextInfo.FindChild("Label3").GetComponent<UILabel>().text = hCurrentInfo.CriticalPercent.ToString() + "%";
        trNextInfo.FindChild("Label4").GetComponent<UILabel>().text = hCurrentInfo.CriticalDamage.ToString() + "%";

        MobData.MobInfo? Mon = MobData.I.GetMobInfo(hCurrentInfo.MobIndex);
        if (Mon.HasValue)
            Bg1.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel.ToString() + " " + LangData.Get(Mon.Value.Name);

        UICardList.GetInst().ReloadCard();

        // The slots are already empty by now. This call still clears the list selection, the cost,
        // the button and the level labels.
        ResetLevelupSlot();

        firstBtnClick = false;
        firstEnchantBtnClick = false;
        MaxLevelCheck = false;

        if (hCurrentInfo.MobLevel >= hCurrentInfo.MaxLevel)
        {
            // Once the cap is reached, the UI switches to the enchant menu.
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.EnchantMenu, EUtil.MainUIMode.TopMenu);
        }
    }
    /// <summary>
    /// Hides the level-up effect one second after it ends, through the EndEffect coroutine.
    /// </summary>
    public void LevelupEffectEnd()
    {
        StartCoroutine(EndEffect());
    }
    IEnumerator EndEffect()
    {
        yield return new WaitForSeconds(1.0f);
        LevelupEffect.SetActive(false);
    }


    void Update()
    {
    }

    /// <summary>
    /// Because OnDisable clears s_inst, an instance that still exists but is disabled reports
    /// false, the same as no instance.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }
    public static void SetActive(bool bActive)
    {
        UICardLevelup obj = null;
        if (bActive == true)
        {
            // Inst creates the screen only when none is enabled, so an enabled instance is reused
            // as it is.
            obj = Inst;
        }
        else
        {
            obj = s_inst;
            if (obj)
            {
                // Deactivating first runs OnDisable, which clears s_inst and unloads unused assets
                // before the object is destroyed.
                if (obj.gameObject.activeSelf) obj.gameObject.SetActive(false);

                Destroy(obj.gameObject);
            }
        }
    }

    /// <summary>
    /// Same effect and slot animation as a confirmed enchant, but without the gold check, card
    /// check or popup. It also sets firstEnchantBtnClick, so OnBtnEnchant ignores presses
    /// afterwards.
    /// </summary>
    public void OnBtnEnchantTutorial()
    {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_CardLevelUp);
        firstEnchantBtnClick = true;
        SetEffect();
        SetAni();
    }

}
