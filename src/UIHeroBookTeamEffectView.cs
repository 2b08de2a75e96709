/*
 * Builds the hero book's team-effect list as a lazily created singleton window. SetActive(true)
 * instantiates the prefab and records which list to show. Start then fills the captions and calls
 * TeamLoadCard. TeamLoadCard builds the party list, either from the selected hero-book entry or
 * from the current deck's four heroes, and hands a row callback to the scroll view. Each row shows
 * up to four passive buffs, plus either card items or icons for the party members. Closing goes
 * through SetActive(false), which deactivates and then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroBookTeamEffectView : MonoBehaviour
{
    /// <summary>
    /// Holds the live instance only while it is enabled: OnEnable sets it and OnDisable clears it,
    /// so GetInst and GetActive report null once the window is gone.
    /// </summary>
    static UIHeroBookTeamEffectView s_inst;

    UIPanel TeamPanel = null;

    public enum TeamEffectOpenType
    {
        CanUseEffect = 0,
        CurrentTeamEffect,
    }

    /// <summary>
    /// Selects which party list TeamLoadCard builds. SetActive writes it right after instantiation
    /// and before Start runs, so the first load already sees the requested mode.
    /// </summary>
    TeamEffectOpenType effectOpenType = TeamEffectOpenType.CanUseEffect;

    static UIHeroBookTeamEffectView Inst
    {
        get
        {
            if (s_inst == null)
            {
                // Instantiating the prefab runs OnEnable on the new object, and that is what
                // assigns s_inst; the getter itself never writes the field.
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIHeroBookTeamEffectView", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIHeroBookTeamEffectView";
                CFunc.UIChildAttach(go);
                go.transform.localPosition = Vector3.one;
                go.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    public static UIHeroBookTeamEffectView GetInst()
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
        if (null == s_inst)
            return false;
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive(bool bActive, TeamEffectOpenType effectType = TeamEffectOpenType.CanUseEffect)
    {
        UIHeroBookTeamEffectView inst = null;
        
        if (bActive)
        {
            inst = Inst;
            inst.effectOpenType = effectType;
            inst.gameObject.SetActive(true);
        }
        else
        {
            // Closing deactivates first, so OnDisable clears s_inst and unloads unused assets, and
            // then destroys the object; the next open builds a fresh instance from the prefab.
            inst = s_inst;
            if (inst)
            {
                if(inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);

                GameObject.Destroy(inst.gameObject);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // TeamPanel is cached before TeamLoadCard, which reads it for the scroll view and the
        // final refresh.
        TeamPanel = transform.FindChild("CardView").GetComponent<UIPanel>();
        InitString();
        TeamLoadCard();
    }
    
    void InitString()
    {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_392");
        transform.FindChild("AllPartyBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_688");
    }
    
    void TeamLoadCard()
    {
        UIScrollView2 scrollView = TeamPanel.GetComponent<UIScrollView2>();
        scrollView.RemoveAll();

        List<PartyData.PartyInfo> partyList = null;
        if (TeamEffectOpenType.CanUseEffect == effectOpenType)
        {
            // In CanUseEffect mode the list comes from the hero-book index currently selected in
            // the UI manager.
            partyList = PartyData.I.GetCanUserPartyInfo(CFunc.GetUICM().SelectHeroBookIndex);
        }
        else
        {
            // In CurrentTeamEffect mode the selected deck and team resolve to four heroes, and a
            // slot whose hero lookup returns null becomes -1. For example, heroes only in slots 0
            // and 2 give {m0, -1, m2, -1}, and that array is what GetPartyInfoByTeam receives.
            int deck = CFunc.GetUICM().SelectDeck;
            int team = CFunc.GetUICM().SelectTeam;
            UserManager.teamInfo curTeam = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(deck, team);
            UserManager.HeroInfo hero0 = SingletonMono<Managers>.I.UserInfo.GetHero(curTeam.mobAccountIndex0);
            UserManager.HeroInfo hero1 = SingletonMono<Managers>.I.UserInfo.GetHero(curTeam.mobAccountIndex1);
            UserManager.HeroInfo hero2 = SingletonMono<Managers>.I.UserInfo.GetHero(curTeam.mobAccountIndex2);
            UserManager.HeroInfo hero3 = SingletonMono<Managers>.I.UserInfo.GetHero(curTeam.mobAccountIndex3);
            int hero0Index = hero0 == null ? -1 : hero0.MobIndex;
            int hero1Index = hero1 == null ? -1 : hero1.MobIndex;
            int hero2Index = hero2 == null ? -1 : hero2.MobIndex;
            int hero3Index = hero3 == null ? -1 : hero3.MobIndex;
            partyList = PartyData.I.GetPartyInfoByTeam(new int[4] { hero0Index, hero1Index, hero2Index, hero3Index});
        }

        GameObject item = Resources.Load("UI/UITeamEffectListItem") as GameObject;

        int count = partyList.Count;

        
        // The "not" label doubles as the empty-list message: it is hidden when any party exists,
        // and otherwise filled with Text_423 and shown.
        if (count > 0)
        {
            transform.FindChild("not").gameObject.SetActive(false);
        }
        else
        {
            transform.FindChild("not").GetComponent<UILabel>().text = LangData.Get("Text_423");
            transform.FindChild("not").gameObject.SetActive(true);
        }

        // The callback fills one row from partyList[index]. Every slot is explicitly activated or
        // deactivated on each call, so a row never keeps the visibility it had for a previous
        // entry.
        scrollView.Init(count, (UIListItem listItem, int index) =>
        {
            PartyData.PartyInfo info = partyList[index];
            
            listItem.Target.transform.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(info.name);

            Transform passive = listItem.Target.transform.FindChild("Passive");

            // 패시브 데이터
            for (int i = 0; i < 4; i++)
            {
                Transform trans = passive.FindChild(i.ToString());
                // Each of the four passive slots looks up info.passiveIndex[i]. A slot whose buff
                // lookup returns null is hidden; otherwise its label shows the buff's description
                // text.
                int buffIndex = info.passiveIndex[i];
                BuffData.BuffInfo? buffInfo = BuffData.I.GetBuffInfo(buffIndex);
                if (buffInfo != null)
                {
                    trans.gameObject.SetActive(true);
                    UILabel label = trans.transform.FindChild("Label").GetComponent<UILabel>();
                    BuffData.BuffInfo buff = buffInfo.Value;
                    string buffDesc = LangData.GetBuff(buff.Desc);
                    label.text = buffDesc;
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }

            Transform index_Trans = listItem.Target.transform.FindChild("Index");
            Transform icon_Trans = listItem.Target.transform.FindChild("Icon");
            // Index-type parties show card items, and every other type shows one sprite per member
            // from GetTeamEffectIconName; exactly one of the two containers is active.
            index_Trans.gameObject.SetActive(info.type == PartyData.PartyType.Index);
            icon_Trans.gameObject.SetActive(info.type != PartyData.PartyType.Index);
            if (info.type == PartyData.PartyType.Index)
            {
                for (int i = 0; i < 4; i++)
                {
                    // 카드 찾기
                    Transform child_trans = index_Trans.FindChild(string.Format("UICardItem{0}", i));
                    // A member value of -1 marks an empty slot and hides that card. A filled slot
                    // turns off its select marker before SetData draws the card.
                    int mobIndex = info.partyMember[i];
                    if (mobIndex != -1)
                    {
                        child_trans.gameObject.SetActive(true);
                        child_trans.FindChild("main").FindChild("select").gameObject.SetActive(false);
                        SetData(child_trans, mobIndex);
                    }
                    else
                    {
                        child_trans.gameObject.SetActive(false);
                    }

                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    // 카드 찾기
                    UISprite bg = icon_Trans.FindChild(string.Format("Icon{0}", i)).GetComponent<UISprite>();
                    int mobIndex = info.partyMember[i];
                    if (mobIndex != -1)
                    {
                        bg.gameObject.SetActive(true);
                        bg.spriteName = CFunc.GetTeamEffectIconName(info.type, mobIndex);
                        bg.MakePixelPerfect();
                    }
                    else
                    {
                        // Icons for an empty slot are hidden here and shown again when a reused
                        // row fills that slot.
                        bg.gameObject.SetActive(false);
                    }
                }
            }
        }, item);

        // ResetPosition and Refresh run only after Init has the row count and callback, so they
        // act on the newly built list.
        scrollView.ResetPosition();

        TeamPanel.Refresh();
    }

    public void OnBtnClick()
    {
        // Buttons are told apart by the GameObject name, so the prefab's button names must match
        // these strings.
        if (UIButton.current.gameObject.name.Equals("CloseBtn"))
        {
            SetActive(false);
        }
        else if (UIButton.current.gameObject.name.Equals("AllPartyBtn"))
        {
            // With the hero book already open, only its mode changes to 1. Otherwise this window
            // closes first, and SelectDicMode is set to 1 before the HeroBook command is issued.
            if (UIHeroBook.GetActive())
            {
                UIHeroBook.GetInst().ChangeMode(1);
            }
            else
            {
                SetActive(false);
                CFunc.GetUICM().SelectDicMode = 1;
                CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBook, EUtil.MainUIMode.TopMenu);
            }
        }
    }

    void SetData(Transform t, int MobIndex)
    {
        MobData.MobInfo mInfo;
        MobData.MobInfo? _mInfo = MobData.I.GetMobInfo(MobIndex);
        // Requires GetMobInfo to find the index, since .Value on a null result throws
        // InvalidOperationException.
        mInfo = _mInfo.Value;

        Transform main_trans = t.transform.FindChild("main");
        main_trans.gameObject.SetActive(true);

        // The portrait name is "Mon" followed by the mob's Icon value, loaded from the monimage
        // bundle.
        Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mInfo.Icon);

        main_trans.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;
        main_trans.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mInfo.eProperty);
        main_trans.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = mInfo.Cost.ToString();

        Transform star_trans = main_trans.FindChild("Stars");
        // There are seven star objects named 0 to 6, and the first Rating of them are shown. For
        // example, Rating 3 shows stars 0, 1 and 2 and hides 3 to 6, while a Rating above 7 still
        // shows only seven.
        for (int i = 0; i < 7; i++)
        {
            if (i < mInfo.Rating)
                star_trans.FindChild(i.ToString()).gameObject.SetActive(true);
            else
                star_trans.FindChild(i.ToString()).gameObject.SetActive(false);
        }
    }

    public void OnTeamCardClick()
    {
        print("@@@@@");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
