/*
 * Shows a card-detail popup for a monster card, either from static mob data alone (Default view)
 * or from a concrete hero owned by the player or by another user. Callers open it through the
 * static SetActive or SetDefaultActive, which create the prefab through Inst when needed and store
 * the selection on the instance. Unity's Start then localises the captions and fills the card with
 * SetDefaultCardInfo or SetCardInfo. SetCardInfo adds base stats, equipped item bonuses and party,
 * master and leader buffs into the shown stats, then hands the item slots to MyItemInfo or
 * OtherItemInfo. Button presses go through OnBtnClick, which opens skill and item descriptions or
 * returns the card to UICardList. Closing destroys the object, so each opening starts from a fresh
 * copy of the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// At most one instance is addressed at a time: the static s_inst is set in OnEnable and cleared in
/// OnDisable, so the static calls reach whichever popup is currently enabled.
/// </summary>
public class UIPopupInfo : MonoBehaviour
{
    /// <summary>
    /// Selects the data source for the popup. Material and My use the player's own inventory and
    /// team buffs, Other uses OtherUserInfoData, and Default shows only template data for a mob
    /// index. Other and Default take the implicit values 2 and 3.
    /// </summary>
    public enum InfoState
    {
        Material = 0,
        My = 1,
        Other,
        Default,
    }

    /// <summary>
    /// Two active-skill buttons. Index 0 shows the template's first skill (SkillIndex0 with icon
    /// SkillIcon1) and index 1 shows the second (SkillIndex1 with SkillIcon2). Either one is hidden
    /// when the template lacks that skill.
    /// </summary>
    public UIButton[] activeSkills;
    /// <summary>
    /// Three equipment slot buttons, indexed to match the hero's EquipItem0, EquipItem1 and
    /// EquipItem2. The fill loops index 0 to 2, so the array needs at least three entries.
    /// </summary>
    public UIButton[] items;
    /// <summary>
    /// Hero shown by the non-Default views. It is null in Default mode, so every pInfo access in
    /// the click handlers sits behind an eInfoState check.
    /// </summary>
    private UserManager.HeroInfo pInfo;
    /// <summary>
    /// Deck index passed to the team, party and buff lookups. It is -1 when the popup was opened
    /// without a deck.
    /// </summary>
    private int SelectDeck;
    /// <summary>
    /// Index into OtherUserInfoData.deckInfos. Only the Other view uses it, to find the opposing
    /// team's leader and party passives.
    /// </summary>
    private int SelectTeam;
    /// <summary>
    /// Card-list operation that the Equip button serves. None and any state not handled in
    /// OnBtnClick make the button only close the popup.
    /// </summary>
    private UICardList.SlotState eSlotState;
    /// <summary>
    /// Panel inside the popup that ItemInfo fills with an item's name and abilities.
    /// </summary>
    public Transform popupItemInfo;
    /// <summary>
    /// Set by the static setters before Start runs. It decides which fill method runs, where items
    /// and buffs are read from, and the caption of the equip button.
    /// </summary>
    private InfoState eInfoState;
    /// <summary>
    /// Currently enabled instance, or null while no popup is open.
    /// </summary>
    private static UIPopupInfo s_inst = null;
    /// <summary>
    /// Template mob index shown by the Default view. It stays -1 until SetDefaultActive sets it.
    /// </summary>
    private int MobIndex = -1;
    /// <summary>
    /// Pure green, applied to the labels of passive rows that the mob template defines.
    /// </summary>
    private Color greenColor = new Color(0, 1f, 0) ;

    // Singleton
    private static UIPopupInfo Inst
    {
        // Loads and instantiates the prefab on first access, attaches it as a UI child, and places
        // it at z -300 with unit scale. s_inst is not assigned here. OnEnable assigns it, and
        // Unity runs OnEnable during Instantiate when the prefab is saved active, so the returned
        // value depends on that.
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIPopupInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIPopupInfo";
                go.UIChildAttach();
                go.gameObject.transform.localPosition = new Vector3(0, 0, -300);
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// Returns the current instance without creating one. The result is null whenever no popup is
    /// open.
    /// </summary>
    public static UIPopupInfo GetInst()
    {
        return s_inst;
    }

    /// <summary>
    /// Registers this object as the singleton. This runs before Start, which lets the static
    /// setters fill fields on the new instance before any data is drawn.
    /// </summary>
    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// Closes the skill description, the item description and the item panel so none of them stays
    /// over a closing popup. It then clears the singleton and asks Unity to release assets that are
    /// no longer referenced, such as textures loaded for this card.
    /// </summary>
    void OnDisable()
    {
        UIDescPopup.SetActive(false);
        UIItemDescPopup.SetActive(false);
        ItemInfo(false);

        s_inst = null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns false instead of creating the popup when none exists.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null)
        {
            return false;
        }

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Closing deactivates the instance first, which runs OnDisable and clears s_inst at once, then
    /// destroys it. Opening creates the instance if needed and stores the selection. Start reads
    /// these fields later, so they must be set in the same frame the popup is created. Calling with
    /// true on a popup that is already open only overwrites the fields; Start does not run again,
    /// so the display stays as it was.
    /// </summary>
    public static void SetActive(bool bActive, InfoState state = InfoState.My, UICardList.SlotState eSlotState = UICardList.SlotState.None, int SelectDeck = -1, int SelectTeam = -1, UserManager.HeroInfo hInfo = null)
    {
        if (!bActive)
        {
            UIPopupInfo pInst = s_inst;

            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                {
                    pInst.gameObject.SetActive(false);
                }

                // Unity defers Destroy to the end of the frame. The deactivation above is what
                // hides the popup and detaches it from s_inst immediately.
                Destroy(pInst.gameObject);
            }
        }
        else
        {
            UIPopupInfo pInst = Inst;
            pInst.SelectDeck = SelectDeck;
            pInst.SelectTeam = SelectTeam;
            pInst.pInfo = hInfo;
            pInst.eSlotState = eSlotState;
            pInst.eInfoState = state;
        }
    }

    /// <summary>
    /// Opens the template-only view for a mob index. It clears all hero, deck and slot state so
    /// that Start takes the SetDefaultCardInfo path and the click handlers never touch pInfo. The
    /// close branch behaves like SetActive(false).
    /// </summary>
    public static void SetDefaultActive(bool bActive, int MobIndex)
    {
        if (!bActive)
        {
            UIPopupInfo pInst = s_inst;

            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                {
                    pInst.gameObject.SetActive(false);
                }

                Destroy(pInst.gameObject);
            }
        }
        else
        {
            UIPopupInfo pInst = Inst;
            pInst.MobIndex = MobIndex;
            pInst.SelectDeck = -1;
            pInst.SelectTeam = -1;
            pInst.pInfo = null;
            pInst.eSlotState = UICardList.SlotState.None;
            pInst.eInfoState = InfoState.Default;
        }
    }

    /// <summary>
    /// Localised captions are set first, including the equip button text that depends on
    /// eInfoState. The view drawn afterwards is fixed by whichever static setter opened the popup.
    /// </summary>
    void Start()
    {
        InitString();

        if (eInfoState == InfoState.Default)
        {
            SetDefaultCardInfo();
        }
        else
        {
            SetCardInfo(SelectDeck, pInfo);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Fills fixed captions from LangData keys. The child names must match the prefab hierarchy:
    /// FindChild returns null for a missing name, and the GetComponent call that follows would then
    /// throw.
    /// </summary>
    void InitString()
    {
        transform.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_105");
        Transform pSkillTrans = transform.FindChild("Skills");
        pSkillTrans.FindChild("ActiveTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_106");

        transform.FindChild("Passive").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_109");

        // Every slot starts with the sticker placeholder caption. The fill methods hide it later
        // when an item is equipped.
        for (int i = 0; i < items.Length; i++)
        {
            items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
        }

        Transform pStat = transform.FindChild("Stat");
        pStat.FindChild("StatLabel").GetComponent<UILabel>().text = LangData.Get("Text_111");
        pStat.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_99");
        pStat.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_100");
        pStat.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_101");
        pStat.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_102");
        pStat.FindChild("Label4").GetComponent<UILabel>().text = LangData.Get("Text_103");

        transform.FindChild("Cost").FindChild("CostLabel").GetComponent<UILabel>().text = LangData.Get("Text_408");

        transform.FindChild("Items").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");

        // Material mode shows a different caption on the equip button than the other modes.
        if (eInfoState == InfoState.Material)
        {
            transform.FindChild("EquipBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1049");
        }
        else
        {
            transform.FindChild("EquipBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
        }
    }

    /// <summary>
    /// Draws a level-1 preview of a mob from MobData only, with no hero, items or buffs. Stats come
    /// straight from the template and the experience bar is shown empty.
    /// </summary>
    void SetDefaultCardInfo()
    {
        UIDescPopup.SetActive(false);
        UIItemDescPopup.SetActive(false);
        ItemInfo(false);

        // Returns without drawing when the mob index is unknown, leaving the prefab's default
        // contents on screen.
        System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(MobIndex);

        if (pMobInfo == null)
        {
            return;
        }

        Transform pMainTrans = transform.FindChild("UICardItem").FindChild("main");
        // The portrait texture name is "Mon" followed by the template's icon number. For example,
        // Icon 12 loads "Mon12" from the monster icon bundle.
        pMainTrans.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_normal_icon, "Mon" + pMobInfo.Value.Icon); ;

        pMainTrans.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(pMobInfo.Value.eProperty);

        // The preview is fixed at level one, so the max-level badge is hidden.
        pMainTrans.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = "LV.1";
        pMainTrans.FindChild("Max").gameObject.SetActive(false);

        Transform pRatingTrans = pMainTrans.FindChild("Stars");

        // Seven star objects named "0" to "6" sit under Stars, and the first Rating of them are
        // shown. With Rating 3, "0", "1" and "2" are shown and "3" to "6" are hidden.
        for (int i = 0; i < 7; i++)
        {
            if (i < pMobInfo.Value.Rating)
            {
                pRatingTrans.FindChild(i.ToString()).gameObject.SetActive(true);
            }
            else
            {
                pRatingTrans.FindChild(i.ToString()).gameObject.SetActive(false);
            }
        }

        transform.FindChild("Cost").FindChild("CostValue").GetComponent<UILabel>().text = pMobInfo.Value.Cost.ToString();

        Transform pCardInfoTrans = transform.FindChild("CardInfo");

        // 리더 패시브를 가져온다.
        System.Nullable<BuffData.BuffInfo> pLeaderBuffInfo = BuffData.I.GetBuffInfo(pMobInfo.Value.LeaderSkillIndex);
        // The leader skill text is a prefix caption followed by the buff's description. When the
        // template has no leader buff, a fallback caption is shown instead.
        if (pLeaderBuffInfo != null)
        {
            string PartyBuffName = LangData.GetBuff(pLeaderBuffInfo.Value.Desc);
            PartyBuffName = string.Format("{0} {1}", LangData.Get("Text_117"), PartyBuffName);
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(PartyBuffName);
        }
        else
        {
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
        }

        pCardInfoTrans.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(pMobInfo.Value.Name);
        // MakePixelPerfect resizes the sprite to match the new rating image, whose size can differ
        // from one rating to another.
        pCardInfoTrans.FindChild("star").GetComponent<UISprite>().spriteName = CFunc.GetRatingTexture(pMobInfo.Value.Rating);
        pCardInfoTrans.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();

        // 엑티브 스킬
        if (pMobInfo.Value.SkillIndex0 > -1 && pMobInfo.Value.SkillIcon1 > -1)
        {
            // The first skill slot appears only when both the skill index and its icon number are
            // above -1. If the texture is missing, the prefab icon stays and the problem is only
            // logged.
            activeSkills[0].gameObject.SetActive(true);
            Texture pSkill1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_skill_icon, pMobInfo.Value.SkillIcon1.ToString());

            if (pSkill1)
            {
                activeSkills[0].gameObject.transform.FindChild("icon").GetComponent<UITexture>().mainTexture = pSkill1;
            }
            else
            {
                Debug.Log("Image/Skill/" + pMobInfo.Value.SkillIcon1.ToString() + " not exist");
            }
        }
        else
        {
            activeSkills[0].gameObject.SetActive(false);
        }

        // The second skill slot follows the same rule, using SkillIndex1 and SkillIcon2.
        if (pMobInfo.Value.SkillIndex1 > -1 && pMobInfo.Value.SkillIcon2 > -1)
        {
            activeSkills[1].gameObject.SetActive(true);
            Texture pSkill2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_skill_icon, pMobInfo.Value.SkillIcon2.ToString());

            if (pSkill2)
            {
                activeSkills[1].transform.FindChild("icon").GetComponent<UITexture>().mainTexture = pSkill2;
            }
            else
            {
                Debug.Log("Image/Skill/" + pMobInfo.Value.SkillIcon1.ToString() + " not exist");
            }
        }
        else
        {
            activeSkills[1].gameObject.SetActive(false);
        }

        // 패시브 스킬
        Transform pPassiveTrans = transform.FindChild("Passive");

        // Walks four passive rows named Passive1 to Passive4. A row the template defines gets a
        // green dot and green text with the buff name. An undefined row (-1) hides its dot and
        // clears its text. The dot is switched on at the start of each row, so only the -1 branch
        // decides to hide it.
        for (int i = 0; i < 4; i++)
        {
            Transform t = pPassiveTrans.FindChild(string.Format("Passive{0}", i + 1));

            t.FindChild("Sprite").gameObject.SetActive(true);

            if (pMobInfo.Value.PassiveSkillIndexs[i] != -1)
            {
                t.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_g";
                t.FindChild("Label").GetComponent<UILabel>().color = greenColor;
            }
            else
            {
                t.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_W";
                t.FindChild("Label").GetComponent<UILabel>().color = Color.white;
            }

            if (pMobInfo.Value.PassiveSkillIndexs[i] != -1)
            {
                // Any index other than -1 is expected to exist in BuffData, because .Value is read
                // without a null check.
                System.Nullable<BuffData.BuffInfo> pBuffInfo = BuffData.I.GetBuffInfo(pMobInfo.Value.PassiveSkillIndexs[i]);
                t.FindChild("Label").GetComponent<UILabel>().text = LangData.GetBuff(pBuffInfo.Value.Name);
            }
            else
            {
                t.FindChild("Sprite").gameObject.SetActive(false);
                t.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
            }
        }

        // 아이템 장착 카운트
        for (int i = 0; i < 3; i++)
        {
            // The template preview shows empty sticker slots up to EquipItemCount. With a count of
            // 2, slots 0 and 1 show the placeholder and slot 2 is hidden.
            if (pMobInfo.Value.EquipItemCount > i)
            {
                items[i].transform.FindChild("Label").gameObject.SetActive(true);
                items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                items[i].transform.FindChild("info").gameObject.SetActive(false);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }

        // 경험치
        Transform pExpTrans = transform.FindChild("Exp");
        // The experience bar is empty and the level text reads "Lv. 1/20 (0%)".
        pExpTrans.FindChild("Percent").GetComponent<UISprite>().fillAmount = 0;
        pExpTrans.FindChild("Value").GetComponent<UILabel>().text = string.Format("Lv. {0}/{1} ({2}%)", 1, 20, Mathf.Floor(0));

        // Tribe, role and element labels and icons come from the private mapping helpers below.
        // Those helpers return an empty string for any value they do not list.
        Transform pTopAttribute = transform.FindChild("TopAttribute");
        pTopAttribute.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = GetUIMobSubText(pMobInfo.Value.eSubType);
        pTopAttribute.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobSubTexture(pMobInfo.Value.eSubType);

        pTopAttribute.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = GetUIMobMainText(pMobInfo.Value.eMainType);
        pTopAttribute.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobMainTexture(pMobInfo.Value.eMainType);

        pTopAttribute.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = GetUIMobAttrText(pMobInfo.Value.eProperty); ;
        pTopAttribute.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobAttrTexture(pMobInfo.Value.eProperty);

        Transform pStat = transform.FindChild("Stat");
        // Template stats are shown unchanged, with a percent sign added to the two critical
        // values.
        pStat.FindChild("Value0").GetComponent<UILabel>().text = pMobInfo.Value.Hp.ToString();
        pStat.FindChild("Value1").GetComponent<UILabel>().text = pMobInfo.Value.Attack.ToString();
        pStat.FindChild("Value2").GetComponent<UILabel>().text = pMobInfo.Value.Defense.ToString();
        pStat.FindChild("Value3").GetComponent<UILabel>().text = pMobInfo.Value.CriticalPercent.ToString() + "%";
        pStat.FindChild("Value4").GetComponent<UILabel>().text = pMobInfo.Value.CriticalDamage.ToString() + "%";
    }

    /// <summary>
    /// Draws a concrete hero. Level, stars and passive names come from the hero; portrait, cost,
    /// skills and attributes come from its mob template. It then adds base stats, equipped item
    /// bonuses and buff bonuses, choosing the player's or the other user's data by eInfoState, and
    /// finally fills the item slots. A null hero or an unknown mob index stops the method before
    /// anything is drawn.
    /// </summary>
    void SetCardInfo(int selectDeck, UserManager.HeroInfo pInfo)
    {
        if (pInfo == null)
        {
            return;
        }

        UIDescPopup.SetActive(false);
        UIItemDescPopup.SetActive(false);
        ItemInfo(false);

        // Keeps the field in step with the argument, because the click handlers and the item slot
        // methods read the field.
        this.pInfo = pInfo;

        System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(pInfo.MobIndex);

        if (pMobInfo == null)
        {
            return;
        }

        Transform pMainTrans = transform.FindChild("UICardItem").FindChild("main");
        pMainTrans.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_normal_icon, "Mon" + pMobInfo.Value.Icon); ;

        pMainTrans.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(pInfo.eProperty);

        pMainTrans.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = "Lv." + pInfo.MobLevel.ToString();
        // At or above EtcData.MonsterBasicMAXLevel, the Max badge shows and the level text turns
        // red. Below that level the badge is hidden and the prefab's text colour stays.
        pMainTrans.FindChild("Max").gameObject.SetActive(pInfo.MobLevel >= EtcData.MonsterBasicMAXLevel);
        if (pInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
        {
            pMainTrans.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
        }

        Transform pRatingTrans = pMainTrans.FindChild("Stars");

        // The stars follow the hero's own Rating. This can differ from the template Rating used
        // for the "star" sprite further down.
        for (int i = 0; i < 7; i++)
        {
            if (i < pInfo.Rating)
            {
                pRatingTrans.FindChild(i.ToString()).gameObject.SetActive(true);
            }
            else
            {
                pRatingTrans.FindChild(i.ToString()).gameObject.SetActive(false);
            }
        }

        // Cost comes from the template, even when a hero is shown.
        transform.FindChild("Cost").FindChild("CostValue").GetComponent<UILabel>().text = pMobInfo.Value.Cost.ToString();

        Transform pCardInfoTrans = transform.FindChild("CardInfo");

        // 리더 패시브를 가져온다.
        System.Nullable<BuffData.BuffInfo> pLeaderBuffInfo = BuffData.I.GetBuffInfo(pMobInfo.Value.LeaderSkillIndex);
        if (pLeaderBuffInfo != null)
        {
            string PartyBuffName = LangData.GetBuff(pLeaderBuffInfo.Value.Desc);
            PartyBuffName = string.Format("{0} {1}", LangData.Get("Text_117"), PartyBuffName);
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(PartyBuffName);
        }
        else
        {
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
        }

        pCardInfoTrans.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(pMobInfo.Value.Name);
        pCardInfoTrans.FindChild("star").GetComponent<UISprite>().spriteName = CFunc.GetRatingTexture(pMobInfo.Value.Rating);
        pCardInfoTrans.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();

        // 엑티브 스킬
        if (pMobInfo.Value.SkillIndex0 > -1 && pMobInfo.Value.SkillIcon1 > -1)
        {
            activeSkills[0].gameObject.SetActive(true);
            Texture pSkill1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_skill_icon, pMobInfo.Value.SkillIcon1.ToString());

            if (pSkill1)
            {
                activeSkills[0].gameObject.transform.FindChild("icon").GetComponent<UITexture>().mainTexture = pSkill1;
            }
            else
            {
                Debug.Log("Image/Skill/" + pMobInfo.Value.SkillIcon1.ToString() + " not exist");
            }
        }
        else
        {
            activeSkills[0].gameObject.SetActive(false);
        }

        if (pMobInfo.Value.SkillIndex1 > -1 && pMobInfo.Value.SkillIcon2 > -1)
        {
            activeSkills[1].gameObject.SetActive(true);
            Texture pSkill2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monster_skill_icon, pMobInfo.Value.SkillIcon2.ToString());

            if (pSkill2)
            {
                activeSkills[1].transform.FindChild("icon").GetComponent<UITexture>().mainTexture = pSkill2;
            }
            else
            {
                Debug.Log("Image/Skill/" + pMobInfo.Value.SkillIcon1.ToString() + " not exist");
            }
        }
        else
        {
            activeSkills[1].gameObject.SetActive(false);
        }

        // 패시브 스킬
        Transform pPassiveTrans = transform.FindChild("Passive");

        // Dot colour follows the template's passive slots, while the label text and its visibility
        // follow the hero's own PassvieSkillIndexs. A row the template defines but the hero lacks
        // is therefore hidden. A row the hero has but the template lacks shows a white dot with
        // white text.
        for (int i = 0; i < 4; i++)
        {
            Transform t = pPassiveTrans.FindChild(string.Format("Passive{0}", i + 1));

            t.FindChild("Sprite").gameObject.SetActive(true);

            if (pMobInfo.Value.PassiveSkillIndexs[i] != -1)
            {
                t.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_g";
                t.FindChild("Label").GetComponent<UILabel>().color = greenColor;
            }
            else
            {
                t.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_W";
                t.FindChild("Label").GetComponent<UILabel>().color = Color.white;
            }

            if (pInfo.PassvieSkillIndexs[i] != -1)
            {
                System.Nullable<BuffData.BuffInfo> pBuffInfo = BuffData.I.GetBuffInfo(pInfo.PassvieSkillIndexs[i]);
                t.FindChild("Label").GetComponent<UILabel>().text = LangData.GetBuff(pBuffInfo.Value.Name);
            }
            else
            {
                t.FindChild("Sprite").gameObject.SetActive(false);
                t.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
            }
        }

        // 경험치
        Transform pExpTrans = transform.FindChild("Exp");

        // Shows progress within the current level. The experience thresholds for the derived level
        // and the next level are looked up for the hero's rating, and the bar shows the fraction
        // between them. For example, with thresholds 100 and 200 and MobExp 150, the fill is 0.5
        // and the text shows 50%. At or above MaxLevel, the bar and the percent stay at 0.
        int expLevelValue = TrainingLevelupData.I.GetExpLevel(pInfo.Rating, pInfo.MobExp);
        float maxRating = 0, expTextPercent = 0, requireExpMin = 0, expFillPercent = 0;
        if (expLevelValue >= pInfo.MaxLevel)
        {
            expLevelValue = pInfo.MaxLevel;
            expTextPercent = 0;
        }
        else
        {
            maxRating = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(pInfo.Rating, expLevelValue + 1);

            requireExpMin = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(pInfo.Rating, expLevelValue); 
            expFillPercent = (pInfo.MobExp - requireExpMin) / (maxRating - requireExpMin);
            expTextPercent = expFillPercent * 100;
        }

        pExpTrans.FindChild("Percent").GetComponent<UISprite>().fillAmount = expFillPercent;
        // The level in the text is the hero's MobLevel, not the level derived from experience
        // above.
        pExpTrans.FindChild("Value").GetComponent<UILabel>().text = string.Format("Lv. {0}/{1} ({2}%)", pInfo.MobLevel, pInfo.MaxLevel, Mathf.Floor(expTextPercent));

        Transform pTopAttribute = transform.FindChild("TopAttribute");
        pTopAttribute.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = GetUIMobSubText(pMobInfo.Value.eSubType);
        pTopAttribute.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobSubTexture(pMobInfo.Value.eSubType);

        pTopAttribute.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = GetUIMobMainText(pMobInfo.Value.eMainType);
        pTopAttribute.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobMainTexture(pMobInfo.Value.eMainType);

        pTopAttribute.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = GetUIMobAttrText(pMobInfo.Value.eProperty); ;
        pTopAttribute.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobAttrTexture(pMobInfo.Value.eProperty);

        // Buff bonuses start at zero, and each branch below overwrites them.
        int addHealth = 0, addAttack = 0, addDefense = 0;
        float addPercent = 0, addDamage = 0;

        // 인벤토리 목록 가져오기
        List<Item> pTempInventory = null;

        // For the player's own cards, a CheckTeamNumber result above -1 takes the team branch.
        // There the buff list gathers the leader hero's leader skill, the selected master's buffs
        // and the party passives of selectDeck. Outside a team, each bonus is computed with deck
        // and leader set to -1 and an empty buff list.
        if (eInfoState == InfoState.My || eInfoState == InfoState.Material)
        {
            List<int> listBuff = new List<int>();
            int leaderMobIndex = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(selectDeck, pInfo.MobAccountID);
            if(leaderMobIndex > -1)
            {
                MasterData.MasterInfo? pMasterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);

                // The selected master must exist in MasterData, because reading .Value on an empty
                // nullable throws.
                MasterData.MasterInfo masterInfo = pMasterInfo.Value;

                List<int> pPassive = PartyData.I.GetPassiveListInParty(selectDeck, leaderMobIndex, true);

                UserManager.HeroInfo leaderInfo = SingletonMono<Managers>.I.UserInfo.GetLeaderHero(selectDeck, leaderMobIndex);
                if(leaderInfo != null)
                {
                    listBuff.Add(leaderInfo.LeaderSkillIndex);
                }

                listBuff.AddRange(masterInfo.Buffs);
                listBuff.AddRange(pPassive);

                // Each stat is queried separately with the same list. Hp, Attack and Defense are
                // truncated to int, while the critical values keep their fractions.
                addHealth = (int)CFunc.GetAddValuePassiveBuff(selectDeck, leaderMobIndex, pInfo, EUtil.AttributeType.Hp, listBuff);
                addAttack = (int)CFunc.GetAddValuePassiveBuff(selectDeck, leaderMobIndex, pInfo, EUtil.AttributeType.Attack, listBuff);
                addDefense = (int)CFunc.GetAddValuePassiveBuff(selectDeck, leaderMobIndex, pInfo, EUtil.AttributeType.Defense, listBuff);
                addPercent = CFunc.GetAddValuePassiveBuff(selectDeck, leaderMobIndex, pInfo, EUtil.AttributeType.CriticalPercent, listBuff);
                addDamage = CFunc.GetAddValuePassiveBuff(selectDeck, leaderMobIndex, pInfo, EUtil.AttributeType.CriticalDamage, listBuff);
            }
            else
            {
                addHealth = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Hp, listBuff);
                addAttack = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Attack, listBuff);
                addDefense = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Defense, listBuff);
                addPercent = CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.CriticalPercent, listBuff);
                addDamage = CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.CriticalDamage, listBuff);
            }

            listBuff.AddRange(pInfo.PassvieSkillIndexs);

            // The item bonuses below read equipped items from this inventory.
            pTempInventory = SingletonMono<Managers>.I.UserInfo.Inventory;
        }
        else
        {
            // For another user's card, the inventory, master and team come from OtherUserInfoData,
            // and the party passives use deck 0 and SelectTeam. The leader is the hero in
            // deckInfos[SelectTeam] whose MobAccountID matches leaderMobAccountID. Unlike the
            // own-card branch, the hero's own passive indices go into the factor list, and false
            // is passed as the last argument to GetAddValuePassiveBuff.
            pTempInventory = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.Inventory;

            System.Nullable<MasterData.MasterInfo> pMasterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex);
            MasterData.MasterInfo masterInfo = pMasterInfo.Value;

            List<int> pPassive = PartyData.I.GetPassiveListInParty(0, SelectTeam, false);

            List<int> pAllFactors = new List<int>();

            var pOtherHeroInfo = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[SelectTeam].heros;
            
            UserManager.HeroInfo pLeaderHeroInfo = null;
            
            // Null entries are skipped. If several heroes match, the last one wins; if none
            // matches, no leader skill is added.
            for(int i = 0; i < pOtherHeroInfo.Length; ++i)
            {
                var pHeroInfo = pOtherHeroInfo[i];
                if(pHeroInfo != null && pHeroInfo.MobAccountID == SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[SelectTeam].leaderMobAccountID)
                {
                    pLeaderHeroInfo = pHeroInfo;
                }
            }

            if (pLeaderHeroInfo != null)
            {
                pAllFactors.Add(pLeaderHeroInfo.LeaderSkillIndex);
            }

            pAllFactors.AddRange(masterInfo.Buffs);
            pAllFactors.AddRange(pInfo.PassvieSkillIndexs);
            pAllFactors.AddRange(pPassive);

            addHealth = (int)CFunc.GetAddValuePassiveBuff(selectDeck, SelectTeam, pInfo, EUtil.AttributeType.Hp, pAllFactors, false);
            addAttack = (int)CFunc.GetAddValuePassiveBuff(selectDeck, SelectTeam, pInfo, EUtil.AttributeType.Attack, pAllFactors, false);
            addDefense = (int)CFunc.GetAddValuePassiveBuff(selectDeck, SelectTeam, pInfo, EUtil.AttributeType.Defense, pAllFactors, false);
            addPercent = CFunc.GetAddValuePassiveBuff(selectDeck, SelectTeam, pInfo, EUtil.AttributeType.CriticalPercent, pAllFactors, false);
            addDamage = CFunc.GetAddValuePassiveBuff(selectDeck, SelectTeam, pInfo, EUtil.AttributeType.CriticalDamage, pAllFactors, false);
        }

        // Each final stat is the base value plus the item bonus plus the buff bonus. For example,
        // Hp 1000 with an item bonus of 150.7, cast to 150, and a buff bonus of 30 gives 1180.
        int nHp = pInfo.Hp + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.HP, pTempInventory) + addHealth;
        int nAtk = pInfo.Attack + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.Attack, pTempInventory) + addAttack;
        int nDef = pInfo.Defense + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.Defence, pTempInventory) + addDefense;
        float nCriPercent = pInfo.CriticalPercent + CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.CriPercent, pTempInventory) + addPercent;
        float nCriPGauge = pInfo.CriticalDamage + CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.CriDamage, pTempInventory) + addDamage;

        Transform pStat = transform.FindChild("Stat");
        pStat.FindChild("Value0").GetComponent<UILabel>().text = nHp.ToString();
        pStat.FindChild("Value1").GetComponent<UILabel>().text = nAtk.ToString();
        pStat.FindChild("Value2").GetComponent<UILabel>().text = nDef.ToString();
        pStat.FindChild("Value3").GetComponent<UILabel>().text = nCriPercent.ToString() + "%";
        pStat.FindChild("Value4").GetComponent<UILabel>().text = nCriPGauge.ToString() + "%";

        // The item slots are looked up with the same split as the inventory choice above.
        if (eInfoState == InfoState.My || eInfoState == InfoState.Material)
        {
            MyItemInfo(pMobInfo.Value);
        }
        else
        {
            OtherItemInfo(pMobInfo.Value);
        }
    }

    /// <summary>
    /// Fills the three equip slots from the player's own items. Slots below EquipItemCount are
    /// enabled. Each one shows the sticker placeholder when its EquipItem field is -1; otherwise it
    /// shows the item's icon and rating sprite. Slots at or beyond the count are hidden. An
    /// equipped id is expected to be found by UserInfo.GetItem.
    /// </summary>
    void MyItemInfo(MobData.MobInfo MobInfo)
    {
        // 아이템 장착 카운트
        for (int i = 0; i < 3; i++)
        {
            // The three branches differ only in which EquipItem field they read. For example,
            // EquipItemCount 1 fills slot 0 and hides slots 1 and 2.
            if (MobInfo.EquipItemCount > i)
            {
                items[i].GetComponent<UIButton>().isEnabled = true;
                if (i == 0)
                {
                    if (pInfo.EquipItem0 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem0);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        // The icon name is the item's Index followed by "_0", loaded from the
                        // itemimage bundle. An Index of 305 loads "305_0".
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else if (i == 1)
                {
                    if (pInfo.EquipItem1 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem1);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else if (i == 2)
                {
                    if (pInfo.EquipItem2 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem2);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the same slot layout as MyItemInfo, but resolves equipped ids in the other user's
    /// inventory through GetOtherItem.
    /// </summary>
    void OtherItemInfo(MobData.MobInfo MobInfo)
    {
        // 아이템 장착 카운트
        for (int i = 0; i < 3; i++)
        {
            if (MobInfo.EquipItemCount > i)
            {
                items[i].GetComponent<UIButton>().isEnabled = true;
                if (i == 0)
                {
                    if (pInfo.EquipItem0 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = GetOtherItem(pInfo.EquipItem0);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else if (i == 1)
                {
                    if (pInfo.EquipItem1 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = GetOtherItem(pInfo.EquipItem1);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
                else if (i == 2)
                {
                    if (pInfo.EquipItem2 == -1)
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(true);
                        items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
                        items[i].transform.FindChild("info").gameObject.SetActive(false);
                    }
                    else
                    {
                        items[i].transform.FindChild("Label").gameObject.SetActive(false);
                        Item item = GetOtherItem(pInfo.EquipItem2);

                        items[i].transform.FindChild("info").gameObject.SetActive(true);
                        Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
                        items[i].transform.FindChild("info").FindChild("icon").gameObject.GetComponent<UITexture>().mainTexture = itemTexture;
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
                        items[i].transform.FindChild("info").FindChild("Star").gameObject.GetComponent<UISprite>().MakePixelPerfect();
                    }
                }
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Searches the other user's inventory in order by ItemAccountID and returns the first match.
    /// It returns null when no other-user data is loaded or the id is not found.
    /// </summary>
    Item GetOtherItem(int ItemID)
    {
        if (SingletonMono<Managers>.I.UserInfo.OtherUserInfoData == null)
        {
            return null;
        }

        for (int i = 0; i < SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.Inventory.Count; i++)
        {
            if (SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.Inventory[i].ItemAccountID == ItemID)
            {
                return SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.Inventory[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Single handler for every button in the popup, dispatched on the name of UIButton.current.
    /// Any open skill or item description is closed first, so a new press replaces it.
    /// </summary>
    public void OnBtnClick()
    {
        UIDescPopup.SetActive(false);
        UIItemDescPopup.SetActive(false);
        ItemInfo(false);

        // Passes the hero's MobAccountID to the card list for the current slot state, then closes
        // the popup. For any other slot state it only closes. For the three listed states,
        // UICardList.GetInst() must return an open list.
        if(UIButton.current.name.Equals("EquipBtn"))
        {
            if (eSlotState == UICardList.SlotState.Levelup)
            {
                UICardList.GetInst().InsertLevelupCard(pInfo.MobAccountID);
            }
            else if (eSlotState == UICardList.SlotState.Transcendence)
            {
                UICardList.GetInst().InsertTranscendenceCard(pInfo.MobAccountID);
            }
            else if (eSlotState == UICardList.SlotState.Compose)
            {
                UICardList.GetInst().InsertComposeCard(pInfo.MobAccountID);
            }

            UIPopupInfo.SetActive(false);
            
        }
        else if(UIButton.current.name.Equals("CloseBtn"))
        {
            UIPopupInfo.SetActive(false);
        }
        else if(UIButton.current.name.Equals("skill0"))
        {
            // Default mode has no hero, so the skill text is shown at level 1. Otherwise the
            // hero's MobLevel selects the level-dependent name and description.
            if (eInfoState == InfoState.Default)
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.SkillIndex0);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(1), pSkillInfo.Value.GetDesc(1), pSkillInfo.Value.GetMpConsume());
                    }
                }
            }
            else
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(pInfo.MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.SkillIndex0);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(pInfo.MobLevel), pSkillInfo.Value.GetDesc(pInfo.MobLevel), pSkillInfo.Value.GetMpConsume());
                    }
                }
            }
        }
        else if (UIButton.current.name.Equals("skill1"))
        {
            if (eInfoState == InfoState.Default)
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.SkillIndex1);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(1), pSkillInfo.Value.GetDesc(1), pSkillInfo.Value.GetMpConsume());
                    }
                }
            }
            else
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(pInfo.MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.SkillIndex1);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(pInfo.MobLevel), pSkillInfo.Value.GetDesc(pInfo.MobLevel), pSkillInfo.Value.GetMpConsume());
                    }
                }
            }
        }
        else if(UIButton.current.name.Equals("attackBtn"))
        {
            // The basic attack uses AttackIndex. For a hero the cost text is passed as empty,
            // while the Default view passes GetMpConsume().
            if (eInfoState == InfoState.Default)
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.AttackIndex);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(1), pSkillInfo.Value.GetDesc(1), pSkillInfo.Value.GetMpConsume());
                    }
                }
            }
            else
            {
                System.Nullable<MobData.MobInfo> pMobInfo = MobData.I.GetMobInfo(pInfo.MobIndex);
                if (pMobInfo != null)
                {
                    System.Nullable<SkillData.SkillInfo> pSkillInfo = SkillData.I.GetSkill(pMobInfo.Value.AttackIndex);

                    if (pSkillInfo != null)
                    {
                        UIDescPopup.SetActive(true, UIButton.current.gameObject, pSkillInfo.Value.GetName(pInfo.MobLevel), pSkillInfo.Value.GetDesc(pInfo.MobLevel), string.Empty);
                    }
                }
            }
        }
        else if (UIButton.current.name.Equals("Equip0"))
        {
            // Equipment slots do nothing in Default mode, which has no hero and no items.
            if (eInfoState == InfoState.Default)
            {
                return;
            }

            SetItemInfo(pInfo.EquipItem0);
        }
        else if (UIButton.current.name.Equals("Equip1"))
        {
            if (eInfoState == InfoState.Default)
            {
                return;
            }

            SetItemInfo(pInfo.EquipItem1);
        }
        else if (UIButton.current.name.Equals("Equip2"))
        {
            if (eInfoState == InfoState.Default)
            {
                return;
            }

            SetItemInfo(pInfo.EquipItem2);
        }
    }

    /// <summary>
    /// Maps an element to its localised caption. Any value not listed returns an empty string.
    /// </summary>
    string GetUIMobAttrText(EUtil.MobProperty eProperty)
    {
        string strAttr = string.Empty;
        switch (eProperty)
        {
            case EUtil.MobProperty.Free:
                strAttr = LangData.Get("Text_122");
                break;
            case EUtil.MobProperty.Water:
                strAttr = LangData.Get("Text_123");
                break;
            case EUtil.MobProperty.Fire:
                strAttr = LangData.Get("Text_124");
                break;
            case EUtil.MobProperty.Wind:
                strAttr = LangData.Get("Text_125");
                break;
            case EUtil.MobProperty.Earth:
                strAttr = LangData.Get("Text_126");
                break;
        }
        return strAttr;
    }

    /// <summary>
    /// Maps an element to an atlas sprite name. Any value not listed returns an empty name.
    /// </summary>
    string GetUIMobAttrTexture(EUtil.MobProperty eProperty)
    {
        string strAttrTexture = string.Empty;
        switch (eProperty)
        {
            case EUtil.MobProperty.Free:
                strAttrTexture = "icon_Attribute_Unknow";
                break;
            case EUtil.MobProperty.Water:
                strAttrTexture = "icon_Attribute_water";
                break;
            case EUtil.MobProperty.Fire:
                strAttrTexture = "icon_Attribute_fire";
                break;
            case EUtil.MobProperty.Wind:
                strAttrTexture = "icon_Attribute_wind";
                break;
            case EUtil.MobProperty.Earth:
                strAttrTexture = "icon_Attribute_grand";
                break;
        }

        return strAttrTexture;
    }

    /// <summary>
    /// Maps the role type to its localised caption. Any value not listed returns an empty string.
    /// </summary>
    string GetUIMobMainText(EUtil.MobMainType eMainType)
    {
        string strMainText = string.Empty;
        switch (eMainType)
        {
            case EUtil.MobMainType.Attack:
                strMainText = LangData.Get("Text_127");
                break;
            case EUtil.MobMainType.Defense:
                strMainText = LangData.Get("Text_128");
                break;
            case EUtil.MobMainType.Multiple:
                strMainText = LangData.Get("Text_129");
                break;
            case EUtil.MobMainType.Support:
                strMainText = LangData.Get("Text_130");
                break;
        }
        return strMainText;
    }

    /// <summary>
    /// Maps the role type to its sprite name. Any value not listed returns an empty name.
    /// </summary>
    string GetUIMobMainTexture(EUtil.MobMainType eMainType)
    {
        string strMainTexture = string.Empty;
        switch (eMainType)
        {
            case EUtil.MobMainType.Attack:
                strMainTexture = "icon_form_ATT";
                break;
            case EUtil.MobMainType.Defense:
                strMainTexture = "icon_form_DEF";
                break;
            case EUtil.MobMainType.Multiple:
                strMainTexture = "icon_form_ALL";
                break;
            case EUtil.MobMainType.Support:
                strMainTexture = "icon_form_sur";
                break;
        }
        return strMainTexture;
    }

    /// <summary>
    /// Maps the tribe type to its localised caption. Any value not listed returns an empty string.
    /// </summary>
    string GetUIMobSubText(EUtil.MobSubType eSubType)
    {
        string subMainText = string.Empty;
        switch (eSubType)
        {
            case EUtil.MobSubType.Human:
                subMainText = LangData.Get("Text_131");
                break;
            case EUtil.MobSubType.Animal:
                subMainText = LangData.Get("Text_132");
                break;
            case EUtil.MobSubType.Nature:
                subMainText = LangData.Get("Text_133");
                break;
            case EUtil.MobSubType.Darkness:
                subMainText = LangData.Get("Text_134");
                break;
            case EUtil.MobSubType.Heaven:
                subMainText = LangData.Get("Text_135");
                break;
        }

        return subMainText;
    }

    /// <summary>
    /// Maps the tribe type to its sprite name. Any value not listed returns an empty name.
    /// </summary>
    string GetUIMobSubTexture(EUtil.MobSubType eSubType)
    {
        string subMainTexture = string.Empty;
        switch (eSubType)
        {
            case EUtil.MobSubType.Human:
                subMainTexture = "icon_Tribe_Human";
                break;
            case EUtil.MobSubType.Animal:
                subMainTexture = "icon_Tribe_Animal";
                break;
            case EUtil.MobSubType.Nature:
                subMainTexture = "icon_Tribe_Nature";
                break;
            case EUtil.MobSubType.Darkness:
                subMainTexture = "icon_Tribe_dark";
                break;
            case EUtil.MobSubType.Heaven:
                subMainTexture = "icon_Tribe_sky";
                break;
        }
        return subMainTexture;
    }

    /// <summary>
    /// -1 marks an empty slot, so pressing it does nothing. Other mode looks the id up in the other
    /// user's data, and every other mode looks in the player's own items; an item that is not found
    /// also does nothing. Otherwise the item description popup opens to the right of the pressed
    /// button and the info panel is filled.
    /// </summary>
    void SetItemInfo(int itemIndex)
    {
        if (itemIndex == -1)
        {
            return;
        }

        Item pItem = null;

        if (eInfoState == InfoState.Other)
        {
            pItem = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.GetItem(itemIndex);
        }
        else
        {
            pItem = SingletonMono<Managers>.I.UserInfo.GetItem(itemIndex);
        }

        if (pItem == null)
        {
            return;
        }

        UIItemDescPopup.SetActive(true, UIButton.current.gameObject, UIItemDescPopup.PosDir.Right);
        ItemInfo(true, pItem);
    }

    /// <summary>
    /// Shows or hides the item panel. Showing it with no item only activates the panel and keeps
    /// whatever text it already had.
    /// </summary>
    public void ItemInfo(bool isVisible, Item pItem = null)
    {
        if (isVisible == true)
        {
            popupItemInfo.gameObject.SetActive(true);
            if (pItem == null)
            {
                return;
            }

            // 이름을 적용시킨다.
            string ItemName = LangData.Get(pItem.Name);
            // Line breaks in the localised name are replaced with spaces so the name stays on a
            // single label line.
            ItemName = ItemName.Replace("\n", " ");
            popupItemInfo.FindChild("Label").GetComponent<UILabel>().text = ItemName;

            // 능력을 적용시킨다.
            string EquipAbility = string.Empty;
            // Each ability line reads "<colour> <stat name> +<value>". A "%" is added for
            // percent-increase abilities and for accuracy, avoid, critical damage, critical chance
            // and critical resist. Every main ability line ends with a newline, so the passive
            // lines start on their own line.
            string strColor = string.Empty;
            for (int i = 0; i < pItem.AbilitySets.Count; ++i)
            {
                strColor = CFunc.ItemRateColor(pItem.AbilitySets[i].Rarity);
                if (pItem.AbilitySets[i].AddType == EUtil.ItemAddType.PercentInc ||
                    pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy ||
                    pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid ||
                    pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage ||
                    pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent ||
                    pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist)
                {
                    EquipAbility += string.Format("{0} {1} +{2}%", strColor, CFunc.GetItemAbility(pItem.AbilitySets[i].StatCategory), pItem.AbilitySets[i].AddValue);
                }
                else
                {
                    EquipAbility += string.Format("{0} {1} +{2}", strColor, CFunc.GetItemAbility(pItem.AbilitySets[i].StatCategory), pItem.AbilitySets[i].AddValue);
                }

                EquipAbility += "\n";
            }

            // 능력
            for (int i = 0; i < pItem.PassiveAbilitySets.Count; ++i)
            {
                // Passive lines are separated by newlines, but the last one has none. Two main and
                // two passive abilities give "A\nB\nC\nD"; with no passives, the text ends in a
                // trailing newline.
                strColor = CFunc.ItemRateColor(pItem.PassiveAbilitySets[i].Rarity);

                string strT = string.Empty; 
                if (pItem.PassiveAbilitySets[i].AddType == EUtil.ItemAddType.PercentInc ||
                   pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy ||
                   pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid ||
                   pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage ||
                   pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent ||
                   pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist)
                {
                    EquipAbility += string.Format("{0} {1} +{2}%", strColor, CFunc.GetItemAbility(pItem.PassiveAbilitySets[i].StatCategory), pItem.PassiveAbilitySets[i].AddValue);
                }
                else
                {
                    EquipAbility += string.Format("{0} {1} +{2}", strColor, CFunc.GetItemAbility(pItem.PassiveAbilitySets[i].StatCategory), pItem.PassiveAbilitySets[i].AddValue);
                }

                if (i < pItem.PassiveAbilitySets.Count - 1)
                {
                    EquipAbility += "\n";
                }
            }

            popupItemInfo.FindChild("Label1").GetComponent<UILabel>().text = EquipAbility;
        }
        else
        {
            popupItemInfo.gameObject.SetActive(false);
        }
    }
}
