/*
 * Drives a scrollable grid of production entries and a detail panel for the chosen entry. Its data
 * comes from TrainingProductionData, MobData, BuffData and the user's piece counts. Callers open
 * and close it through the static SetActive, which creates the window from a prefab the first time
 * and records the preselected index. Start then fills the labels and the card grid and shows the
 * details for SelectIndex. Card clicks re-run SetData, and the bottom and skill buttons open
 * popups or switch to other screens using the entry at SelectIndex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UIManufactureList : MonoBehaviour
{
    /// <summary>
    /// Single live instance. OnEnable sets it and OnDisable clears it, so it is non-null only while
    /// a window object is enabled.
    /// </summary>
    private static UIManufactureList s_inst = null;
    
    /// <summary>
    /// Key into TrainingProductionInfos for the entry shown in the detail panel; -1 means nothing
    /// is selected and SetData shows the placeholder instead.
    /// </summary>
    public int SelectIndex = -1;
    /// <summary>
    /// Only slots 0 and 1 are read, as the two active-skill icon holders in SetData.
    /// </summary>
    public UIButton[] activeSkills;

    public Transform tTop;
    public Transform tBottom;
    public Transform tInfo;
    public Transform tNotclick;

    public UIPanel CardPanel;
    /// <summary>
    /// Card transforms that LoadCard filled with an entry, each named after its entry index;
    /// SetData walks them to move the selection highlight.
    /// </summary>
    List<Transform> Cards;

    // Internal Static Properties ============================================= Public Static ==    
    private static UIManufactureList Inst
    {
        // Loads and instantiates the prefab only when no live instance exists, then attaches it
        // under the UI root and resets its position and scale. The getter never assigns s_inst
        // itself; it returns what OnEnable set while Instantiate ran, so it depends on the prefab
        // being enabled on creation.
        get
        {
            if (s_inst == null) {
                var go = Instantiate(
                    Resources.Load("UI/UIManufactureList", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                go.name = "UIManufactureList";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                go.gameObject.transform.localScale = Vector3.one;  }
            return s_inst;  }  }


    // 기타 Property ============================================================ Public Get ==
    /*=========================================================================================*/
    /* Function :  OnEnable                                                                    */
    /*-----------------------------------------------------------------------------------------*/
    void OnEnable()
    {
        // Registering here rather than in Start lets the Inst getter see the new object right
        // after Instantiate returns, before Start has run.
        s_inst = this;
    }

    /*=========================================================================================*/
    /* Function :  OnDisable                                                                   */
    /*-----------------------------------------------------------------------------------------*/
    void OnDisable()
    {
        // Hides any skill tooltip left open by this window, so it does not outlive the list.
        UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
        // Clearing the instance makes GetActive report false and makes the next SetActive(true)
        // build a fresh window.
        s_inst = null;
        // Frees assets no longer referenced, such as card textures from the closed window.
        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        // Also closes the tooltip on destruction, which covers an object destroyed without first
        // being disabled.
        UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);

    }

    /// <summary>
    /// Returns null when no window is enabled, and does not create one.
    /// </summary>
    static public UIManufactureList GetInst()
    {
        return s_inst;
    }

    /// <summary>
    /// Reports false both when no instance exists and when the instance's own GameObject is
    /// inactive.
    /// </summary>
    static public bool GetActive()
    {
        if (s_inst == null) {
            return false; }
        return s_inst.gameObject.activeSelf;  }

    /// <summary>
    /// Opening creates the window if needed and stores the index Start will show. Closing
    /// deactivates before destroying, so OnDisable clears s_inst and hides the popup at once, not
    /// at the end of the frame when Destroy takes effect.
    /// </summary>
    static public void SetActive(bool bActive, int SelectMIndex)
    {
        UIManufactureList _Inst = null;
        if (bActive==true) {
            _Inst = UIManufactureList.Inst;
            // Assigned immediately after creation, and Unity runs Start only before the object's
            // first Update, so Start sees this value when it calls SetData.
            _Inst.SelectIndex = SelectMIndex;
        }
        else {
            _Inst = UIManufactureList.s_inst;
            if(_Inst)
            {
                if (_Inst.gameObject.activeSelf == true)
                    _Inst.gameObject.SetActive(false);

                Destroy(_Inst.gameObject);
            }  }  }


    // Unity Event Function ===================================================== Public Internal ==
    /*=========================================================================================*/
    /* Function :  Start                                                                       */
    /*-----------------------------------------------------------------------------------------*/
    void Start()
    {
        // The list is created lazily here because LoadCard clears and appends to it and SetData
        // iterates it, and both run below.
        if(Cards == null) {
            Cards = new List<Transform>(); }

        // Both bottom buttons start disabled. SetData enables goBtn for any real selection and
        // enables StartBtn only when enough pieces are owned.
        tBottom.FindChild("StartBtn").GetComponent<UIButton>().isEnabled = false;
        tBottom.FindChild("goBtn").GetComponent<UIButton>().isEnabled = false;
        // Order matters: labels first, then the grid, so Cards is filled before SetData highlights
        // the selected card.
        InitString();
        LoadCard();
        SetData(SelectIndex);  }

    void InitString()
    {
        // Fills static captions from localisation keys and blanks the two skill description labels
        // until SetData writes them.
        tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_796");
        tBottom.FindChild("StartBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_797");
        tBottom.FindChild("goBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_798");
        tNotclick.FindChild("l0").GetComponent<UILabel>().text = LangData.Get("Text_799");
        tTop.FindChild("SkillDesc").FindChild("PartyName").GetComponent<UILabel>().text = string.Empty;
        tTop.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<UILabel>().text = string.Empty;  }

    /// <summary>
    /// Rebuilds the card grid in rows of nine through UIScrollView2. The row callback fills each
    /// slot from TrainingProductionInfos, adds it to Cards and wires its click to OnCardClick.
    /// </summary>
    public void LoadCard()
    {
        // Nine card slots per row item, which the callback reaches as children named Slot0 to
        // Slot8.
        int CardCnt = 9;
        Cards.Clear();
        // 스크롤뷰 준비
        UIScrollView2 mSv = CardPanel.GetComponent<UIScrollView2>();
        // Clears the old rows so repeated calls do not stack items; Cards is cleared above for the
        // same reason.
        mSv.RemoveAll();

        GameObject cardobj = Resources.Load("UI/UIMCardListItem") as GameObject;
        // Integer division plus one always leaves room for a partial last row. For example, 20
        // entries give 20 / 9 + 1 = 3 rows, 27 slots, with slots 20 to 26 hidden by the else
        // branch.
        int row = TrainingProductionData.I.TrainingProductionInfos.Count / CardCnt + 1;

        mSv.Init(row,delegate (UIListItem item, int index) {

            for(int i=0; i< CardCnt; i++)
            {
                // Flat entry index for this slot: row index 2, slot 3 gives 2 * 9 + 3 = 21.
                int iIndex = index * CardCnt + i;

                //슬롯 돌면서 index값이 없으면 숨기기
                Transform slot = item.Target.transform.FindChild(string.Format("Slot{0}", i));
                Transform card = slot.GetChild(0);

                // The bound check uses Count, and the lookup uses iIndex as the dictionary key, so
                // entries are expected to be keyed 0 to Count-1.
                if (iIndex < TrainingProductionData.I.TrainingProductionInfos.Count)
                {
                    TrainingProductionData.TrainingProductionInfo info;
                    TrainingProductionData.I.TrainingProductionInfos.TryGetValue(iIndex, out info);

                    // The handler is bound by method name, and onClick is cleared first so a
                    // reused item does not collect one handler per refresh.
                    EventDelegate click = new EventDelegate();
                    click.Set(this, "OnCardClick");
                    card.GetComponent<UIButton>().onClick.Clear();
                    card.GetComponent<UIButton>().onClick.Add(click);

                    // 몬스터 정보를 얻는다.
                    var minfo = MobData.I.GetMobInfo(info.MobIndex);
                    MobData.MobInfo MInfo = minfo.Value;

                    Transform main = card.transform.FindChild("main");
                    main.gameObject.SetActive(true);
                    
                    Texture tempTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + MInfo.Icon);
                    main.FindChild("Image").GetComponent<UITexture>().mainTexture = tempTexture;
                    main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(MInfo.eProperty);
                    
                    //슬롯 돌리면서 CheckBook하기
                    int pieceCnt = SingletonMono<Managers>.I.UserInfo.GetBookHeroPieceCnt(MInfo.Index);
                    // Shows owned/required pieces, for example "12/10". The colour below turns
                    // green once owned meets or exceeds required, and is white otherwise.
                    main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = pieceCnt.ToString() + '/' + info.RequirValues;
                    if (pieceCnt >= info.RequirValues)
                    {
                        main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().color = Color.green;
                    }
                    else
                    {
                        main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().color = Color.white;
                    }

                    //슬롯 돌리면서 선택상태 체크하기
                    if(SelectIndex == iIndex)
                    {
                        card.FindChild("Select0").gameObject.SetActive(true);
                        card.FindChild("Select1").gameObject.SetActive(true);
                    }
                    else
                    {
                        card.FindChild("Select0").gameObject.SetActive(false);
                        card.FindChild("Select1").gameObject.SetActive(false);
                    }

                    // Star
                    Transform stars = main.FindChild("Stars");
                    // Seven star children named "0" to "6". A rating of 3 turns on stars 0, 1 and
                    // 2 and hides the rest.
                    for (int s = 0; s < 7; s++)
                    {
                        if (s < MInfo.Rating)
                        {
                            stars.FindChild(s.ToString()).gameObject.SetActive(true);
                        }
                        else
                        {
                            stars.FindChild(s.ToString()).gameObject.SetActive(false);
                        }
                    }

                    // The name carries the entry index; OnCardClick parses it back with int.Parse
                    // and SetData compares against it.
                    card.name = iIndex.ToString();
                    Cards.Add(card);
                }
                else
                {
                    // Unused slots get a name that matches no entry index, and their visible
                    // content is hidden.
                    card.name = (-9999).ToString();
                    card.transform.FindChild("main").gameObject.SetActive(false);
                }
            }
                    }, cardobj);

        // Scrolls back to the start and refreshes the panel after all rows are re-initialised.
        mSv.ResetPosition();
        CardPanel.Refresh();
    }

    void Update()
    {
    }

    // 정보 셋팅 함수
    private void SetData(int iIndex)
    {

        if(iIndex == -1)
        {
            tNotclick.gameObject.SetActive(true);
            tInfo.gameObject.SetActive(false);
            // Only goBtn is disabled here. StartBtn keeps whatever state it had, which Start sets
            // to disabled.
            tBottom.FindChild("goBtn").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            tNotclick.gameObject.SetActive(false);
            tInfo.gameObject.SetActive(true);
            
            // 정보 얻기
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(iIndex, out info);

            UIButton BreedBtn = tBottom.FindChild("StartBtn").GetComponent<UIButton>();
            UIButton StoryBtn = tBottom.FindChild("goBtn").GetComponent<UIButton>();


            // The breed button follows the same owned >= required rule as the card labels in
            // LoadCard.
            int pieceCnt = SingletonMono<Managers>.I.UserInfo.GetBookHeroPieceCnt(info.MobIndex);
            if (pieceCnt >= info.RequirValues)
                BreedBtn.isEnabled = true;
            else
                BreedBtn.isEnabled = false;

            StoryBtn.isEnabled = true;
            StoryBtn.transform.FindChild("Label").GetComponent<UILabel>().color = Color.white;

            // 몬스터 정보를 얻는다.
            var minfo = MobData.I.GetMobInfo(info.MobIndex);
            MobData.MobInfo MInfo = minfo.Value;

            Transform Top = tInfo.FindChild("TopAttribute");

            // 몬스터 종족
            Top.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobSubText(MInfo.eSubType);
            Top.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobSubTexture(MInfo.eSubType);

            // 몬스터 타입
            Top.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobMainText(MInfo.eMainType);
            Top.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobMainTexture(MInfo.eMainType);

            // 몬스터 속성
            Top.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobAttrText(MInfo.eProperty);
            Top.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobAttrTexture(MInfo.eProperty);

            Texture mark0Tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "mon_image_" + info.MobIndex);
            if (mark0Tex)
            {
                tInfo.FindChild("mark0").GetComponent<UITexture>().mainTexture = mark0Tex;
                tInfo.FindChild("mark0").GetComponent<UITexture>().MakePixelPerfect();
            }

            // Picks the background image name from the attribute. Fire and any value not listed
            // keep the default "back_0".
            string temp = "back_0";
            if (MInfo.eProperty == EUtil.MobProperty.Nuetrality) temp = "back_2";
            else if (MInfo.eProperty == EUtil.MobProperty.Water) temp = "back_1";
            else if (MInfo.eProperty == EUtil.MobProperty.Fire) temp = "back_0";
            else if (MInfo.eProperty == EUtil.MobProperty.Wind) temp = "back_4";
            else if (MInfo.eProperty == EUtil.MobProperty.Earth) temp = "back_3";

            Texture markTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, temp);
            // Textures that fail to load leave the previous image in place rather than blanking
            // it.
            if (markTex)
            {
                tInfo.FindChild("mark1").GetComponent<UITexture>().mainTexture = markTex;
                tInfo.FindChild("mark1").GetComponent<UITexture>().MakePixelPerfect();
            }

            // Skill
            // 패시브
            if(MInfo.PassiveSkillIndexs[0] != -1)
            {
                var desc = BuffData.I.GetBuffInfo(MInfo.PassiveSkillIndexs[0]);
                if(desc != null)
                {
                    BuffData.BuffInfo info1 = desc.Value;
                    string temp1 = LangData.Get("Text_800") + " " + LangData.GetBuff(info1.Desc);
                    tTop.FindChild("SkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(temp1);
                }
                else
                {
                    UnityEngine.Debug.LogError("BuffIndex is Exist : index " + MInfo.PassiveSkillIndexs[0]);
                }
            }
            else
                tTop.FindChild("SkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_801"));

            // 액티브
            Transform skillTAB = tInfo.FindChild("Skills");
            skillTAB.FindChild("ActiveTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_106");


            // Each icon is shown only when both its skill index and its icon id are non-negative;
            // otherwise the icon child is hidden.
            if (MInfo.SkillIndex0 > -1 && MInfo.SkillIcon1 > -1)
            {
                Transform A0 = activeSkills[0].gameObject.transform.FindChild("icon");
                A0.gameObject.SetActive(true);
                // Skill textures are looked up in the bundle by the icon number as text.
                Texture skillTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillimage, MInfo.SkillIcon1.ToString());
                if (skillTex)
                {
                    A0.GetComponent<UITexture>().mainTexture = skillTex;
                }
                else
                {
                    Debug.Log("Image/Skill/" + MInfo.SkillIcon1.ToString() + " not exist");
                }
            }
            else
            {
                Transform A0 = activeSkills[0].gameObject.transform.FindChild("icon");
                A0.gameObject.SetActive(false);
            }

            if (MInfo.SkillIndex1 > -1 && MInfo.SkillIcon2 > -1)
            {
                Transform A1 = activeSkills[1].gameObject.transform.FindChild("icon");
                A1.gameObject.SetActive(true);
                Texture skillTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillimage, MInfo.SkillIcon2.ToString());
                if (skillTex)
                {
                    A1.GetComponent<UITexture>().mainTexture = skillTex;
                }
                else
                {
                    Debug.Log("Image/Skill/" + MInfo.SkillIcon2.ToString() + " not exist");
                }
            }
            else
            {
                Transform A1 = activeSkills[1].gameObject.transform.FindChild("icon");
                A1.gameObject.SetActive(false);
            }

            // 리더스킬
            var buffdesc = BuffData.I.GetBuffInfo(MInfo.LeaderSkillIndex);
            // A null lookup, including one for a missing leader skill, shows the fallback text
            // instead of a buff description.
            if (buffdesc != null)
            {
                BuffData.BuffInfo buffInfo = buffdesc.Value;
                var desc = LangData.GetBuff(buffInfo.Desc);
                desc = string.Format("{0} {1}", LangData.Get("Text_117"), desc);
                tTop.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(desc);
            }
            else
            {
                tTop.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
            }

            // 이름
            tInfo.FindChild("NameLabel").GetComponent<UILabel>().text = LangData.Get(MInfo.Name);

            // 레어도
            string star = CFunc.GetRatingTexture(MInfo.Rating);
            tInfo.FindChild("star").GetComponent<UISprite>().spriteName = star;
            tInfo.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();

            // 영웅서 갯수
            Texture pieceTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + info.MobIndex);
            tInfo.FindChild("Piece").GetComponent<UITexture>().mainTexture = pieceTex;

            // 교배에 필요한 조각량
            var task = TrainingProductionData.I.GetTrainingProductionInfo(info.MobIndex);
            TrainingProductionData.TrainingProductionInfo tInfo_ = task.Value;
            int needcnt = tInfo_.RequirValues;
            UserManager.HeroBookPiece bookHero = SingletonMono<Managers>.I.UserInfo.GetBookHeroPiece(info.MobIndex);
            int having = 0;
            if (bookHero != null)
                having = bookHero.Count;
            if (having >= needcnt)
                tInfo.FindChild("cnt").GetComponent<UILabel>().color = Color.green;
            else
                tInfo.FindChild("cnt").GetComponent<UILabel>().color = Color.white;
            // Same owned/required format as the card label, for example "0/10" when nothing is
            // owned.
            tInfo.FindChild("cnt").GetComponent<UILabel>().text = having.ToString() + "/" + needcnt.ToString();

            // 슬롯 돌리면서 선택상태 체크하기
            for (int i = 0; i < Cards.Count; i++)
            {
                // Compares the card names written by LoadCard with the selected index as text, so
                // exactly the matching card shows both selection markers.
                if (Cards[i].gameObject.name.Equals(iIndex.ToString()))
                {
                    Cards[i].FindChild("Select0").gameObject.SetActive(true);
                    Cards[i].FindChild("Select1").gameObject.SetActive(true);
                }
                else
                {
                    Cards[i].FindChild("Select0").gameObject.SetActive(false);
                    Cards[i].FindChild("Select1").gameObject.SetActive(false);
                }
            }
        }
    }



    // Event 처리 ===========================================================================
    /*=========================================================================================*/
    /* Function :  OnClicked                                                                   */
    /*-----------------------------------------------------------------------------------------*/
    // 카드 클릭
    private void OnCardClick()
    {
        // Closes any open tooltip before the detail panel changes underneath it.
        UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
        // UIButton.current is the card clicked; its name was set to the entry index in LoadCard.
        SelectIndex = int.Parse(UIButton.current.name);
        // Also stores the selection on the UI manager, so other code can read which entry was
        // picked.
        CFunc.GetUICM().SelectMIndex = SelectIndex;
        SetData(SelectIndex);
    }

    // 버튼 클릭
    public void OnBtnClick()
    {
        // Closes any tooltip first, then dispatches on the clicked button's name. skill0, skill1
        // and attackBtn each show the matching skill of the selected entry's monster, anchored at
        // the button.
        UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
        if (UIButton.current.name.Equals("skill0"))
        {
            if (UIDescPopup.GetActive())
            {
                UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
                return;
            }
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(SelectIndex, out info);

            var task = MobData.I.GetMobInfo(info.MobIndex);
            if (task != null)
            {
                MobData.MobInfo mInfo = task.Value;
                // skill0 reads SkillIndex0, skill1 reads SkillIndex1 and attackBtn reads
                // AttackIndex. A null monster or skill lookup shows nothing.
                var item = SkillData.I.GetSkill(mInfo.SkillIndex0);
                if (item != null)
                {
                    SkillData.SkillInfo sInfo = item.Value;

                    // Name and description come from level 1 of the skill, and the third text is
                    // the MP cost.
                    UIDescPopup.SetActive(true, UIButton.current.gameObject, sInfo.GetName(1),
                                               sInfo.GetDesc(1), sInfo.GetMpConsume(),
                                               UIDescPopup.PosDir.Right);

                }

            }

        }
        else if (UIButton.current.name.Equals("skill1"))
        {
            if (UIDescPopup.GetActive())
            {
                UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
                return;
            }
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(SelectIndex, out info);

            var task = MobData.I.GetMobInfo(info.MobIndex);
            if (task != null)
            {
                MobData.MobInfo mInfo = task.Value;
                var item = SkillData.I.GetSkill(mInfo.SkillIndex1);
                if (item != null)
                {
                    SkillData.SkillInfo sInfo = item.Value;

                    UIDescPopup.SetActive(true, UIButton.current.gameObject, sInfo.GetName(1),
                                               sInfo.GetDesc(1), sInfo.GetMpConsume(),
                                               UIDescPopup.PosDir.Right);


                }

            }

        }

        else if (UIButton.current.name.Equals("attackBtn"))
        {
            if (UIDescPopup.GetActive())
            {
                UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
                return;
            }
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(SelectIndex, out info);

            var task = MobData.I.GetMobInfo(info.MobIndex);
            if (task != null)
            {
                MobData.MobInfo mInfo = task.Value;
                var item = SkillData.I.GetSkill(mInfo.AttackIndex);
                if (item != null)
                {
                    SkillData.SkillInfo sInfo = item.Value;

                    // Unlike the skill buttons, the attack tooltip passes an empty string where
                    // the MP cost would go.
                    UIDescPopup.SetActive(true, UIButton.current.gameObject, sInfo.GetName(1),
                                               sInfo.GetDesc(1), string.Empty,
                                               UIDescPopup.PosDir.Right);
                }
            }
        }

    }

    /// <summary>
    /// Handles the two bottom buttons, identified by name. Both read the entry at SelectIndex, so
    /// they depend on SetData having enabled them only for a real selection.
    /// </summary>
    public void OnClickBottom()
    {
        if(UIButton.current.name.Equals("StartBtn"))
        {
            // 교배 타는 곳 이동
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(SelectIndex, out info);
            // Records this screen as the previous one and passes the monster index before
            // switching, so the production screen knows what to show.
            CFunc.GetUICM().BeforeUI = UIManager.UICommand.ManufactureList;
            CFunc.GetUICM().SelectHeroBookIndex = info.MobIndex;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Manufacture, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("goBtn"))
        {
            // Picks one popup by checking in order: this specific monster index, then a piece
            // dungeon for the monster, then a product found by the entry's piece index, then the
            // default shop prompt. Each branch returns, so only the first match is shown.
            TrainingProductionData.TrainingProductionInfo info;
            TrainingProductionData.I.TrainingProductionInfos.TryGetValue(SelectIndex, out info);
            if (info.MobIndex == 502)
            {
                // The callback ignores the result, so this popup only informs the user and
                // navigates nowhere.
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Manufacture, LangData.Get("Text_38"), LangData.Get("Text_902"),
                (bool result) =>
                {
                },
                LangData.Get("Text_1218"), LangData.Get("Text_490"), string.Empty);
                return;
            }
            var task = PieceDungeonData.I.GetDungeonMobIndex(info.MobIndex);
            if (task != null)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Manufacture, LangData.Get("Text_38"), LangData.Get("Text_802"),
                (bool result) =>
                {
                    if (result)
                    {
                        // Only the confirming answer switches to the piece dungeon screen;
                        // declining just closes the popup.
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon, EUtil.MainUIMode.TopMenu);

                    }
                },
                 LangData.Get("Text_1218"), LangData.Get("Text_490"), string.Empty);

                return;
            }

            var ProductInfo = ProductData.GetPieceCheck(info.PieceIndex);

            // 조각작 검색해봐서 있으면 검색 없으면 뽑기
            if (ProductInfo != null)
            {

                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Manufacture, LangData.Get("Text_38"), LangData.Get("Text_803"),
                    (bool result) =>
                    {
                        if (result)
                        {
                            // This branch sets the special shop tab before switching screens.
                            CFunc.GetUICM().SelectSpecialShopTab = EUtil.ShopTab.DuelCoin;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                        }
                    },
                    LangData.Get("Text_20"), LangData.Get("Text_490"), string.Empty);
                return;
            }



            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Manufacture, LangData.Get("Text_38"), LangData.Get("Text_804"),
                (bool result) =>
                {
                    if (result)
                    {
                        // The fallback sets SelectShopTab, not SelectSpecialShopTab, and then
                        // opens the same special shop screen.
                        CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.DuelCoin;
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                    }
                },
                LangData.Get("Text_20"), LangData.Get("Text_490"), string.Empty);
            return;

        }
    }
}
