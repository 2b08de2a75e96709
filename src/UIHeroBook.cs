/*
 * Runs a hero-collection screen with two views: a grid of heroes filtered by star rating and
 * element, and a list of team-effect parties with their passive buffs. SetActive builds the prefab
 * through the lazy Inst accessor and stores the mode and both filters, which Start then uses to
 * fill labels and load both views. SetSort turns the two filter fields into the _bookheros list,
 * and DicLoadCard lays that list out nine cards per scroll row. Filter and mode handlers store the
 * choice on the UI manager and reload the grid. Card buttons reach OnCardClick through their
 * numeric names, while Update turns a short single tap on a team slot into an info popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIHeroBook : MonoBehaviour
{

    /// <summary>
    /// Set only in OnEnable. After SetActive(false) destroys the object, Unity's overloaded null
    /// check makes this read as null, so Inst builds a fresh copy on the next open.
    /// </summary>
    private static UIHeroBook s_inst;

    /// <summary>
    /// Keys are MobAccountID values recorded by DicLoadCard, with -1 when nothing is selected. The
    /// ContainsKey guard there keeps duplicates out, since Add on a SortedDictionary throws for an
    /// existing key.
    /// </summary>
    private IDictionary<int, bool> SelectedMobIndexList = new SortedDictionary<int, bool>();

    /// <summary>
    /// Values 0 to 6 line up with the seven popup items added in Start (Text_400 to Text_406) and
    /// with the num - 1 cast in OnPopupListClick. Reordering members would break both mappings.
    /// </summary>
    public enum SortFirstMode
    {
        All = 0,
        Rating1,
        Rating2,
        Rating3,
        Rating4,
        Rating5,
        Rating6,
    };
    /// <summary>
    /// Each value except All picks one element in SetSort. Land is matched against
    /// EUtil.MobProperty.Earth, not a member named Land.
    /// </summary>
    public enum SortSecondMode
    {
        All = 0,
        Water,
        Fire,
        Wind,
        Land,
        None,
    };
    /// <summary>
    /// Both filters are seeded by SetActive before Start runs, then changed by OnPopupListClick and
    /// OnBtnClick. SetSort reads them on every grid reload.
    /// </summary>
    private SortFirstMode sortFMode;
    private SortSecondMode sortSMode;
    public SortFirstMode SortFMode { get { return sortFMode; } set { sortFMode = value; } }
    public SortSecondMode SortSMode { get { return sortSMode; } set { sortSMode = value; } }

    private UIPanel DicPanel, TeamPanel;

    public UIDropDownBtn PopupList;
    public UIButton categoryAllBtn, categoryWaterBtn, categoryFirBtn, categoryWindBtn, categoryLandBtn, categoryNoneBtn;
    public Transform DicBtn, TeamBtn, Dic, Team, lastBottom;
    private UIDragScrollView SelectSlot;
    protected List<MobData.MobInfo> _bookheros;
    public List<MobData.MobInfo> BookHeros { get { return _bookheros; } set { _bookheros = value; } }

    /// <summary>
    /// 0 shows the dictionary grid and 1 the team list; ChangeMode ignores any other value apart
    /// from storing it.
    /// </summary>
    private int DicMode;

    /// <summary>
    /// Tap state kept across frames by Update: the press position, whether a tap is still possible,
    /// and the picked team card whose index label is read on release.
    /// </summary>
    private Vector3 vPickPos = Vector3.zero;
    private bool bCheckClick;
    private GameObject PickObj;
    private Vector3 _touchPosition = Vector3.zero;


    /// <summary>
    /// Instantiate triggers Awake and OnEnable on an active prefab, and OnEnable fills s_inst. That
    /// is why the getter can return the field without assigning it here.
    /// </summary>
    private static UIHeroBook Inst
    {
        get
        {
            if (null == s_inst)
            {
                // The clone is attached under the UI root by CFunc.UIChildAttach, then reset to
                // zero position and unit scale so it sits at the parent's origin.
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIHeroBook", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIHeroBook";

                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// Unlike Inst, never creates the panel; callers get null when it is not open.
    /// </summary>
    public static UIHeroBook GetInst()
    {
        return s_inst;
    }

    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// Drops the filtered hero list and asks Unity to free assets that are no longer referenced,
    /// such as card textures. This runs just before the Destroy in SetActive(false).
    /// </summary>
    void OnDisable()
    {
        _bookheros.Clear();
        _bookheros = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Reports false when no instance exists instead of creating one.
    /// </summary>
    public static bool GetActive()
    {
        if (null == s_inst)
            return false;

        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// Open path: the fields are written after Awake and OnEnable but before Start. Start therefore
    /// sees the requested mode and filters when it builds the labels and the lists.
    /// </summary>
    public static void SetActive(bool bActive, int DicMode, SortFirstMode nSelectRating, SortSecondMode nSelectProperty)
    {
        UIHeroBook kInst = null;
        if (bActive == true)
        {
            kInst = Inst;
            kInst.DicMode = DicMode;
            kInst.sortFMode = nSelectRating;
            kInst.sortSMode = nSelectProperty;

            kInst.gameObject.SetActive(true);
        }
        else
        {
            // Close path: does nothing if the panel was never built. Otherwise it deactivates
            // first so OnDisable runs its cleanup, then destroys the object.
            kInst = s_inst;
            if (kInst)
            {
                if (kInst.gameObject.activeSelf == true)
                {
                    kInst.gameObject.SetActive(false);
                }
                Destroy(kInst.gameObject);
            }
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Both CardView panels are looked up once here. DicLoadCard and TeamLoadCard reuse them on
        // every reload.
        _bookheros = new List<MobData.MobInfo>();
        DicPanel = Dic.FindChild("CardView").GetComponent<UIPanel>();
        TeamPanel = Team.FindChild("CardView").GetComponent<UIPanel>();
    }

    /// <summary>
    /// Order matters. The popup items must exist before the label is synced, and InitString writes
    /// a generic title that ChangeMode then replaces with the title of the chosen mode.
    /// </summary>
    void Start()
    {
        // Item positions follow SortFirstMode order, so the drop-down entry at position n
        // (counting from 1) maps to enum value n - 1.
        PopupList.items.Clear();
        PopupList.items.Add(LangData.Get("Text_400"));
        PopupList.items.Add(LangData.Get("Text_401"));
        PopupList.items.Add(LangData.Get("Text_402"));
        PopupList.items.Add(LangData.Get("Text_403"));
        PopupList.items.Add(LangData.Get("Text_404"));
        PopupList.items.Add(LangData.Get("Text_405"));
        PopupList.items.Add(LangData.Get("Text_406"));
        // The drop-down reports selections by calling OnPopupListClick by name on this object, so
        // renaming that method would silently break filtering.
        PopupList.reciever = this.gameObject;
        PopupList.callFuncName = "OnPopupListClick";

        SetPopupListBtnSetting();
        SortSelectButton(sortSMode);
        InitString();
        
        DicLoadCard();
        TeamLoadCard();

        // Runs after both lists are loaded, so switching views only toggles visibility and never
        // rebuilds content.
        ChangeMode(DicMode);
    }

    /// <summary>
    /// Shows the localized text of the current rating filter on the drop-down's own label, using
    /// the same keys as the items in Start.
    /// </summary>
    void SetPopupListBtnSetting()
    {
        switch (sortFMode)
        {
            case SortFirstMode.All:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_400");
                break;
            case SortFirstMode.Rating1:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_401");
                break;
            case SortFirstMode.Rating2:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_402");
                break;
            case SortFirstMode.Rating3:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_403");
                break;
            case SortFirstMode.Rating4:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_404");
                break;
            case SortFirstMode.Rating5:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_405");
                break;
            case SortFirstMode.Rating6:
                PopupList.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_406");
                break;
        }
    }

    /// <summary>
    /// The mode is also written to the UI manager's SelectDicMode so other screens can read the
    /// last chosen view.
    /// </summary>
    public void ChangeMode(int mode)
    {
        DicMode = mode;
        CFunc.GetUICM().SelectDicMode = DicMode;

        // The button of the active view is disabled, so it cannot be pressed again and reads as
        // the selected tab. The element buttons and lastBottom belong to the dictionary view only.
        if (DicMode == 0)
        {
            DicBtn.GetComponent<UIButton>().isEnabled = false;
            TeamBtn.GetComponent<UIButton>().isEnabled = true;

            transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_391");

            SortSelectButton(sortSMode);
            
            Dic.gameObject.SetActive(true);
            lastBottom.gameObject.SetActive(true);
            Team.gameObject.SetActive(false);
        }
        else if (DicMode == 1)
        {
            // In team mode lastBottom is hidden with the grid. The element filter is not refreshed
            // here because it only affects the dictionary.
            DicBtn.GetComponent<UIButton>().isEnabled = true;
            TeamBtn.GetComponent<UIButton>().isEnabled = false;

            transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_392");

            Team.gameObject.SetActive(true);
            Dic.gameObject.SetActive(false);
            lastBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disables exactly the button of the active element and enables the other five. For example,
    /// Fire leaves only categoryFirBtn disabled, so OnBtnClick never sees a click on the current
    /// filter from the UI.
    /// </summary>
    void SortSelectButton(SortSecondMode mode)
    {
        categoryAllBtn.isEnabled = !(mode == SortSecondMode.All);
        categoryWaterBtn.isEnabled = !(mode == SortSecondMode.Water);
        categoryFirBtn.isEnabled = !(mode == SortSecondMode.Fire);
        categoryWindBtn.isEnabled = !(mode == SortSecondMode.Wind);
        categoryLandBtn.isEnabled = !(mode == SortSecondMode.Land);
        categoryNoneBtn.isEnabled = !(mode == SortSecondMode.None);
    }

    /// <summary>
    /// Fills the static texts. tex2 and tex3 show "collected / total" and "reward count / total",
    /// both against MobData's hero book count.
    /// </summary>
    void InitString()
    {
        transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_19");
        categoryAllBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_147");
        transform.FindChild("DetailTop").FindChild("DicBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_19");
        transform.FindChild("DetailTop").FindChild("TeamBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_395");

        Dic.transform.FindChild("info").FindChild("text").GetComponent<UILabel>().text = LangData.Get("Text_105");
        Dic.transform.FindChild("info").FindChild("tex0").GetComponent<UILabel>().text = LangData.Get("Text_397");
        Dic.transform.FindChild("info").FindChild("tex1").GetComponent<UILabel>().text = LangData.Get("Text_398");
        Dic.transform.FindChild("info").FindChild("tex2").GetComponent<UILabel>().text = LangData.Get("Text_399") + " : " + SingletonMono<Managers>.I.UserInfo.heroBook.Count + " / " + MobData.I.GetHeroBookMobCount();
        int rewardMaxCnt = SingletonMono<Managers>.I.UserInfo.GetBookMaxLevelCnt();
        Dic.transform.FindChild("info").FindChild("tex3").GetComponent<UILabel>().text = LangData.Get("Text_665") + " : " + rewardMaxCnt + " / " + MobData.I.GetHeroBookMobCount();
    }

    /// <summary>
    /// num is treated as 1-based: 1 becomes All and 4 becomes Rating3. Picking the current filter
    /// returns early, so no reload happens.
    /// </summary>
    public void OnPopupListClick(int num)
    {
        SortFirstMode MyEnum = (SortFirstMode)(num - 1);

        if (sortFMode == MyEnum)
            return;

        sortFMode = MyEnum;
        // Saved on the UI manager so the rating choice is kept for other screens.
        CFunc.GetUICM().SelectRating = sortFMode;
        SetPopupListBtnSetting();
        DicLoadCard();
    }

    /// <summary>
    /// Rebuilds _bookheros from MobData.I.MobInfos using both filters. RatingN keeps only heroes
    /// whose Rating equals N, and All keeps every rating. Each element branch repeats the same
    /// rating ladder behind an eProperty check.
    /// </summary>
    void SetSort()
    {
        // The list is cleared first because every branch only appends.
        _bookheros.Clear();

        if (sortSMode == SortSecondMode.All)
        {
            // No element filter: every scanned hero goes through the rating check alone.
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                // This is a break, not a skip. The scan stops at the first entry whose Index is
                // above 10000, so later entries are dropped even if their Index is lower, and the
                // result depends on MobInfos' enumeration order. The same cutoff repeats in every
                // branch.
                if (item.Value.Index > 10000)
                    break;

                // With SortFirstMode.All every hero before the cutoff is added, whatever its
                // rating.
                if (sortFMode == SortFirstMode.All)      _bookheros.Add(item.Value);
                else if (sortFMode == SortFirstMode.Rating1)
                {
                    if (item.Value.Rating == 1)
                        _bookheros.Add(item.Value);
                }
                else if (sortFMode == SortFirstMode.Rating2)
                {
                    if (item.Value.Rating == 2)
                        _bookheros.Add(item.Value);
                }
                else if (sortFMode == SortFirstMode.Rating3)
                {
                    if (item.Value.Rating == 3)
                        _bookheros.Add(item.Value);
                }
                else if (sortFMode == SortFirstMode.Rating4)
                {
                    if (item.Value.Rating == 4)
                        _bookheros.Add(item.Value);
                }
                else if (sortFMode == SortFirstMode.Rating5)
                {
                    if (item.Value.Rating == 5)
                        _bookheros.Add(item.Value);
                }
                else if (sortFMode == SortFirstMode.Rating6)
                {
                    if (item.Value.Rating == 6)
                        _bookheros.Add(item.Value);
                }
                
            }
        }
        else if (sortSMode == SortSecondMode.Fire)
        {
            // Fire branch: only heroes whose eProperty is Fire reach the rating check.
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                if (item.Value.Index > 10000)
                    break;

                if (item.Value.eProperty == EUtil.MobProperty.Fire)
                {
                    if (sortFMode == SortFirstMode.All) _bookheros.Add(item.Value);
                    else if (sortFMode == SortFirstMode.Rating1)
                    {
                        if (item.Value.Rating == 1)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating2)
                    {
                        if (item.Value.Rating == 2)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating3)
                    {
                        if (item.Value.Rating == 3)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating4)
                    {
                        if (item.Value.Rating == 4)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating5)
                    {
                        if (item.Value.Rating == 5)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating6)
                    {
                        if (item.Value.Rating == 6)
                            _bookheros.Add(item.Value);
                    }

                    
                }
            }
        }
        else if (sortSMode == SortSecondMode.Land)
        {
            // Land branch: matches heroes whose property is MobProperty.Earth.
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                if (item.Value.Index > 10000)
                    break;

                if (item.Value.eProperty == EUtil.MobProperty.Earth)
                {
                    if (sortFMode == SortFirstMode.All) _bookheros.Add(item.Value);
                    else if (sortFMode == SortFirstMode.Rating1)
                    {
                        if (item.Value.Rating == 1)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating2)
                    {
                        if (item.Value.Rating == 2)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating3)
                    {
                        if (item.Value.Rating == 3)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating4)
                    {
                        if (item.Value.Rating == 4)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating5)
                    {
                        if (item.Value.Rating == 5)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating6)
                    {
                        if (item.Value.Rating == 6)
                            _bookheros.Add(item.Value);
                    }
                }
            }
        }
        else if (sortSMode == SortSecondMode.Water)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                if (item.Value.Index > 10000)
                    break;

                if (item.Value.eProperty == EUtil.MobProperty.Water)
                {
                    if (sortFMode == SortFirstMode.All) _bookheros.Add(item.Value);
                    else if (sortFMode == SortFirstMode.Rating1)
                    {
                        if (item.Value.Rating == 1)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating2)
                    {
                        if (item.Value.Rating == 2)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating3)
                    {
                        if (item.Value.Rating == 3)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating4)
                    {
                        if (item.Value.Rating == 4)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating5)
                    {
                        if (item.Value.Rating == 5)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating6)
                    {
                        if (item.Value.Rating == 6)
                            _bookheros.Add(item.Value);
                    }
                }
            }
        }
        else if (sortSMode == SortSecondMode.Wind)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                if (item.Value.Index > 10000)
                    break;

                if (item.Value.eProperty == EUtil.MobProperty.Wind)
                {
                    if (sortFMode == SortFirstMode.All) _bookheros.Add(item.Value);
                    else if (sortFMode == SortFirstMode.Rating1)
                    {
                        if (item.Value.Rating == 1)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating2)
                    {
                        if (item.Value.Rating == 2)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating3)
                    {
                        if (item.Value.Rating == 3)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating4)
                    {
                        if (item.Value.Rating == 4)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating5)
                    {
                        if (item.Value.Rating == 5)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating6)
                    {
                        if (item.Value.Rating == 6)
                            _bookheros.Add(item.Value);
                    }
                }
            }
        }
        else if (sortSMode == SortSecondMode.None)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, MobData.MobInfo> item in MobData.I.MobInfos)
            {
                if (item.Value.Index > 10000)
                    break;

                if (item.Value.eProperty == EUtil.MobProperty.None)
                {
                    if (sortFMode == SortFirstMode.All) _bookheros.Add(item.Value);
                    else if (sortFMode == SortFirstMode.Rating1)
                    {
                        if (item.Value.Rating == 1)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating2)
                    {
                        if (item.Value.Rating == 2)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating3)
                    {
                        if (item.Value.Rating == 3)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating4)
                    {
                        if (item.Value.Rating == 4)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating5)
                    {
                        if (item.Value.Rating == 5)
                            _bookheros.Add(item.Value);
                    }
                    else if (sortFMode == SortFirstMode.Rating6)
                    {
                        if (item.Value.Rating == 6)
                            _bookheros.Add(item.Value);
                    }
                }
            }
        }

        // OrderBy is a stable sort, so ties keep scan order. With no element filter the grid
        // groups by Rating. For example, a Rating 3 hero with Index 5 and a Rating 1 hero with
        // Index 9 come out as 9 then 5. With an element filter the same two come out as 5 then 9.
        if (_bookheros.Count > 0)
        {
            if (sortSMode != SortSecondMode.All)
            {
                _bookheros = _bookheros.OrderBy(go => go.Index).ToList();
            }
            else
            {
                _bookheros = _bookheros.OrderBy(go => go.Rating).ToList();
            }
        }
    }

    /// <summary>
    /// Rebuilds the dictionary grid from scratch after SetSort: old rows are removed, then
    /// UIScrollView2 calls the lambda to fill each row with nine slots.
    /// </summary>
    void DicLoadCard()
    {
        SetSort();

        // Falls back to -1 when the UI manager has no SelectInfo.
        int Mob = -1;

        if (CFunc.GetUICM().SelectInfo != null)
        {
            Mob = CFunc.GetUICM().SelectInfo.MobAccountID;
        }

        if (!SelectedMobIndexList.ContainsKey(Mob))
        {
            SelectedMobIndexList.Add(Mob, true);
        }

        // RemoveAll clears rows from an earlier load, so filter changes never stack grids.
        var UIds = DicPanel.GetComponent<UIScrollView2>();

        UIds.RemoveAll();

        GameObject obj = Resources.Load("UI/UIHeroBookItem") as GameObject;

        // Nine cards per row, plus one. 20 heroes give 3 rows, with 2 cards in the third. 18 give
        // 3 rows with the last one empty. An empty list still gives one row of blank slots.
        int itemCount = _bookheros.Count / 9 + 1;

        // The row callback receives the row index. It fills the child transforms named Slot0 to
        // Slot8, each of which holds its card as child 0.
        UIds.Init(itemCount, (UIListItem item, int index) =>
        {
            for (int i = 0; i < 9; i++)
            {
                // Row 2, slot 4 maps to card 2 * 9 + 4 = 22.
                int cardIndex = index * 9 + i;

                Transform Slot = item.Target.transform.FindChild(string.Format("Slot{0}", i));
                Transform CardItem = Slot.GetChild(0);
                // Slots past the end of the list are blanked in the else branch below.
                if (cardIndex < _bookheros.Count)
                {
                    int infoIndex = cardIndex;
                    MobData.MobInfo info = _bookheros[infoIndex];
                    CardItem.GetComponent<UIButton>().isEnabled = true;

                    // The old handlers are cleared before adding, so a reused row item does not
                    // call OnCardClick more than once per click.
                    EventDelegate onclick = new EventDelegate();
                    onclick.Set(this, "OnCardClick");
                    CardItem.GetComponent<UIButton>().onClick.Clear();
                    CardItem.GetComponent<UIButton>().onClick.Add(onclick);

                    Transform BtnSlot = CardItem.transform.FindChild("main");
                    BtnSlot.gameObject.SetActive(true);

                    Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + info.Icon);
                    BtnSlot.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;
                    BtnSlot.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);

                    BtnSlot.FindChild("m").gameObject.SetActive(false);
                    // The "m" label starts hidden and appears only for Rating above 4. It also
                    // needs training data to exist for the hero, and a book piece count at least
                    // RequirValues.
                    if (info.Rating > 4)
                    {
                        TrainingProductionData.TrainingProductionInfo? Tdata = TrainingProductionData.I.GetTrainingProductionInfo(info.Index);

                        if (Tdata != null)
                        {
                            int nDataPieceCnt = SingletonMono<Managers>.I.UserInfo.GetBookHeroPieceCnt(info.Index);

                            if (nDataPieceCnt >= Tdata.Value.RequirValues)
                            {
                                BtnSlot.FindChild("m").gameObject.SetActive(true);
                                BtnSlot.FindChild("m").GetComponent<UILabel>().text = LangData.Get("Text_482");
                            }
                        }
                    }                    

                    // The blind overlay covers heroes whose Index check is false, and is removed
                    // once it is true.
                    if (SingletonMono<Managers>.I.UserInfo.IsGetHeroBookValue(info.Index, EUtil.HeroBookCheckType.Index) == true)
                    {
                        BtnSlot.FindChild("blind").gameObject.SetActive(false);
                    }
                    else
                    {
                        BtnSlot.FindChild("blind").gameObject.SetActive(true);
                    }

                    if (SingletonMono<Managers>.I.UserInfo.IsGetHeroBookValue(info.Index, EUtil.HeroBookCheckType.Reward) == true)
                    {
                        BtnSlot.FindChild("maxLevel").gameObject.SetActive(true);
                    }
                    else
                    {
                        BtnSlot.FindChild("maxLevel").gameObject.SetActive(false);
                    }

                    if (SingletonMono<Managers>.I.UserInfo.IsGetHeroBookValue(info.Index, EUtil.HeroBookCheckType.New) == true)
                    {
                        BtnSlot.FindChild("new").gameObject.SetActive(true);
                    }
                    else
                    {
                        BtnSlot.FindChild("new").gameObject.SetActive(false);
                    }

                    if (SingletonMono<Managers>.I.UserInfo.IsGetHeroBookValue(info.Index, EUtil.HeroBookCheckType.MaxLevel) == true)
                    {
                        BtnSlot.FindChild("maxLevel").gameObject.SetActive(true);
                    }
                    else
                    {
                        BtnSlot.FindChild("maxLevel").gameObject.SetActive(false);
                    }

                    // Star children are named 0 to 6. The first Rating of them are shown: Rating 3
                    // lights 0, 1 and 2 and hides 3 to 6.
                    Transform StarSlot = BtnSlot.FindChild("Stars");
                    for (int j = 0; j < 7; j++)
                    {
                        if (j < info.Rating)
                        {
                            StarSlot.FindChild(j.ToString()).gameObject.SetActive(true);
                        }
                        else
                        {
                            StarSlot.FindChild(j.ToString()).gameObject.SetActive(false);
                        }
                    }

                    // The button name carries the hero Index, which OnCardClick parses with
                    // int.Parse.
                    CardItem.name = info.Index.ToString();
                }
                else
                {
                    // Blank slots get a numeric name so any parse of the name still succeeds, and
                    // their disabled button keeps them from firing clicks.
                    CardItem.name = (-9999).ToString();
                    CardItem.GetComponent<UIButton>().isEnabled = false;
                    CardItem.transform.FindChild("main").gameObject.SetActive(false);
                }
            }
        }, obj);

        UIds.ResetPosition();
        DicPanel.Refresh();

        
    }

    /// <summary>
    /// Builds one team-list row per entry in PartyData.I.partyInfos. Each row has a name, four
    /// passive-buff slots, and four member slots shown either as cards or as icons depending on the
    /// party type.
    /// </summary>
    void TeamLoadCard()
    {
        var UIds = TeamPanel.GetComponent<UIScrollView2>();

        UIds.RemoveAll();
        GameObject obj = Resources.Load("UI/UITeamEffectListItem") as GameObject;

        // Unlike the grid, there are no padding rows: the row count equals the party count
        // exactly.
        int itemCount = PartyData.I.partyInfos.Count;

        UIds.Init(itemCount, (UIListItem item, int index) =>
        {
            PartyData.PartyInfo info = PartyData.I.partyInfos[index];

            item.Target.transform.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(info.name);
            
            Transform Passive = item.Target.transform.FindChild("Passive");

            // Exactly four passive slots, named 0 to 3, are read from passiveIndex. A slot whose
            // buff index has no BuffInfo is hidden instead of showing empty text.
            for (int i = 0; i < 4; i++)
            {
                Transform UIPassive = Passive.FindChild(i.ToString());
                int PassiveIndex = info.passiveIndex[i];

                BuffData.BuffInfo? data = BuffData.I.GetBuffInfo(PassiveIndex);

                if (data != null)
                {
                    UIPassive.gameObject.SetActive(true);

                    UILabel Label = UIPassive.transform.FindChild("Label").GetComponent<UILabel>();

                    BuffData.BuffInfo kData = (BuffData.BuffInfo)data;

                    string szDesc = LangData.GetBuff(kData.Desc);

                    Label.text = szDesc;
                }
                else
                {
                    UIPassive.gameObject.SetActive(false);
                }            
            }

            Transform UIIndex = item.Target.transform.FindChild("Index");
            Transform UIIcon = item.Target.transform.FindChild("Icon");

            // The two containers are mutually exclusive: Index-type parties show card items, and
            // all other types show sprite icons.
            UIIndex.gameObject.SetActive(info.type == PartyData.PartyType.Index);
            UIIcon.gameObject.SetActive(info.type != PartyData.PartyType.Index);

            if (info.type == PartyData.PartyType.Index)
            {
                for (int i = 0; i < 4; i++)
                {
                    Transform CardItem = UIIndex.FindChild(string.Format("UICardItem{0}", i));
                    int MobIndex = info.partyMember[i];
                    // A member value of -1 marks an empty place, and its card is hidden. Filled
                    // cards have their select marker turned off and are filled by SetData.
                    if (MobIndex != -1)
                    {
                        CardItem.gameObject.SetActive(true);
                        CardItem.FindChild("main").FindChild("select").gameObject.SetActive(false);
                        SetData(CardItem, MobIndex);
                    }
                    else
                    {
                        CardItem.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // The icon sprite is chosen by CFunc.GetTeamEffectIconName from the party type and
                // member value, and MakePixelPerfect sizes it to that sprite.
                for (int i = 0; i < 4; i++)
                {
                    UISprite Icon = UIIcon.FindChild(string.Format("Icon{0}", i)).GetComponent<UISprite>();

                    int MobIndex = info.partyMember[i];
                    if (MobIndex != -1)
                    {
                        Icon.gameObject.SetActive(true);
                        Icon.spriteName = CFunc.GetTeamEffectIconName(info.type, MobIndex);
                        Icon.MakePixelPerfect();
                    }
                    else
                    {
                        Icon.gameObject.SetActive(false);
                    }
                }
            }
        }, obj);

        UIds.ResetPosition();
        TeamPanel.Refresh();
    }

    /// <summary>
    /// Fills one team card from MobData: index label, portrait texture, element sprite, cost label
    /// and rating stars.
    /// </summary>
    void SetData(Transform t, int MobIndex)
    {
        MobData.MobInfo info = (MobData.MobInfo)MobData.I.GetMobInfo(MobIndex);
        // This label is the only place the hero index is stored on a team card. Update reads it
        // back on tap to open UIPopupInfo.
        t.FindChild("index").GetComponent<UILabel>().text = info.Index.ToString();

        Transform BtnSlot = t.transform.FindChild("main");
        BtnSlot.gameObject.SetActive(true);

        Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + info.Icon);
        BtnSlot.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;
        BtnSlot.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
        // Info1's label shows the hero's Cost.
        BtnSlot.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = info.Cost.ToString();

        Transform StarSlot = BtnSlot.FindChild("Stars");
        // Same seven-star rule as the grid: stars 0 to Rating - 1 are shown and the rest hidden.
        for (int j = 0; j < 7; j++)
        {
            if (j < info.Rating)
            {
                StarSlot.FindChild(j.ToString()).gameObject.SetActive(true);
            }
            else
            {
                StarSlot.FindChild(j.ToString()).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles grid card clicks wired in DicLoadCard. Any open description popup is hidden first,
    /// and the clicked hero index is stored on the UI manager for the info screen.
    /// </summary>
    public void OnCardClick()
    {
        UIDescPopup.SetActive(false);

        // Relies on DicLoadCard naming each filled card after its hero Index.
        int mobIndex = int.Parse(UIButton.current.name);

        CFunc.GetUICM().SelectHeroBookIndex = mobIndex;

        // Collected and uncollected heroes open the same HeroBookInfo command in TopMenu mode; the
        // branch only changes the log text.
        if (SingletonMono<Managers>.I.UserInfo.IsGetHeroBookValue(mobIndex, EUtil.HeroBookCheckType.Index) == true)
        {
            if (CFunc.isWebLog)
                Debug.Log("OnCardClick 1-!!!! => " + mobIndex);

            CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBookInfo, EUtil.MainUIMode.TopMenu);
        }
        else
        {
            if (CFunc.isWebLog)
                Debug.Log("OnCardClick 2-!!!! => " + mobIndex);

            CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBookInfo, EUtil.MainUIMode.TopMenu);
        }        
    }

    public void OnTeamCardClick()
    {
        Debug.Log("@@@@@");
    }

    /// <summary>
    /// Wired to the tab buttons. The choice depends on the object names DicBtn and TeamBtn, which
    /// are also used in InitString.
    /// </summary>
    public void OnBtnModeClick()
    {
        if (UIButton.current.name.Equals("DicBtn"))
        {
            ChangeMode(0);
        }
        else if (UIButton.current.name.Equals("TeamBtn"))
        {
            ChangeMode(1);
        }
    }

    /// <summary>
    /// Maps the element button names (allB, waterB, fireB, windB, landB, noneB) to filters. Each
    /// branch returns early when the filter is unchanged, otherwise stores it, refreshes the
    /// buttons and reloads only the grid.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("allB"))
        {
            if (sortSMode == SortSecondMode.All)
                return;
            sortSMode = SortSecondMode.All;
            // SortSMode is read after the field is assigned, so the manager gets the new value.
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
        else if (UIButton.current.name.Equals("waterB"))
        {
            if (sortSMode == SortSecondMode.Water)
                return;
            sortSMode = SortSecondMode.Water;
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
        else if (UIButton.current.name.Equals("fireB"))
        {
            if (sortSMode == SortSecondMode.Fire)
                return;
            sortSMode = SortSecondMode.Fire;
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
        else if (UIButton.current.name.Equals("windB"))
        {
            if (sortSMode == SortSecondMode.Wind)
                return;
            sortSMode = SortSecondMode.Wind;
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
        else if (UIButton.current.name.Equals("landB"))
        {
            if (sortSMode == SortSecondMode.Land)
                return;
            sortSMode = SortSecondMode.Land;
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
        else if (UIButton.current.name.Equals("noneB"))
        {
            if (sortSMode == SortSecondMode.None)
                return;
            sortSMode = SortSecondMode.None;
            CFunc.GetUICM().SelectProperty = SortSMode;
            SortSelectButton(sortSMode);
            DicLoadCard();
        }
    }

    /// <summary>
    /// Closes the rating drop-down and always returns true.
    /// </summary>
    public bool Back()
    {
        PopupList.Close();

        return true;
    }

    /// <summary>
    /// Detects a short single-finger tap on a team card and opens the hero info popup for it. Only
    /// the moment of release and the distance moved decide the result.
    /// </summary>
    void Update()
    {
        int TouchCount = Input.touchCount;

        // Only single touches count, so this loop runs at most once. Two-finger input never arms a
        // tap.
        if (TouchCount == 1)
        {
            for (int findex = 0; findex < TouchCount; ++findex)
            {
                Touch touch = Input.GetTouch(findex);
                
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // Stored in the reused field _touchPosition with z = 0 for the UI checks
                        // below.
                        _touchPosition.Set(touch.position.x, touch.position.y, 0);

                        RaycastHit hit;

                        // Presses outside the UI leave the tap state as it was.
                        if (CFunc.IsUITouch(_touchPosition) == false)
                            break;

                        if (CFunc.GetUIPickObject(_touchPosition, out hit))
                        {
                            // The name filter matches objects such as the UICardItem0 to
                            // UICardItem3 slots filled by TeamLoadCard. Grid cards are renamed to
                            // numbers in DicLoadCard, so they do not carry that text.
                            if (hit.collider.tag.Equals("listItemChild"))
                            {
                                if (hit.collider.gameObject.name.Contains("UICardItem"))
                                {
                                    // The press position comes from Input.mousePosition, while the
                                    // release is checked against the touch position.
                                    vPickPos = Input.mousePosition;
                                    PickObj = hit.collider.gameObject;
                                    bCheckClick = true;
                                }
                            }
                        }
                        break;

                    case TouchPhase.Stationary:
                        break;

                    case TouchPhase.Ended:
                        _touchPosition.Set(touch.position.x, touch.position.y, 0);

                        if (CFunc.IsUITouch(_touchPosition) == false)
                            break;

                        // A move of more than 10 pixels counts as a drag and cancels the tap. For
                        // example, a press at (100, 200) and a release at (100, 215) are 15 apart,
                        // so no popup opens.
                        if (Vector3.Distance(vPickPos, _touchPosition) > 10)
                        {
                            bCheckClick = false;
                            break;
                        }

                        // Opens UIPopupInfo only when none is already showing. The tap state is
                        // cleared either way, so one press opens at most one popup.
                        if (bCheckClick == true && (PickObj != null))
                        {
                            UIDescPopup.SetActive(false);
                            if (UIPopupInfo.GetActive() == false)
                            {
                                // The text comes from the index label set by SetData and is parsed
                                // back into the hero index.
                                string Mobdata = PickObj.transform.FindChild("index").GetComponent<UILabel>().text;
                                int index = int.Parse(Mobdata);

                                UIPopupInfo.SetDefaultActive(true, index);
                            }

                            bCheckClick = false;
                            PickObj = null;
                        }

                        break;

                    default:
                        break;
                }
            }
        }
    }
}
