/*
 * Shows achievement missions for one period (day, week or month) as a scrolling list, with a
 * separate fixed panel for the period's ALL_CLEAR entry. SetActive stores the requested category
 * before Start runs. Start looks up the widgets and builds the list through ChangeCategory and
 * RefreshCategory. Each list item is named after its achievement index. OnItemClick reads that
 * name back to send the reward request, and RefreshAssignItem uses it to find and update one item
 * in place. SetNewTab runs on every refresh and shows a "New" marker on each tab that has a reward
 * ready to collect.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAssignment : MonoBehaviour
{
    /// <summary>
    /// The period currently shown. SetActive sets it before Start, and the tab buttons change it
    /// later.
    /// </summary>
    private EUtil.AssignCategory category;
    /// <summary>
    /// Index of the ALL_CLEAR achievement whose reward can still be claimed. It is -1 when there is
    /// none or the reward has been taken, and OnBtnClick then ignores the all-clear button.
    /// </summary>
    private int allClearIndex = -1;

    private UIButton dailyTab;
    private UIButton weekTab;
    private UIButton monthTab;
    private UIPanel scrollView;
    private UIGrid grid;

    private static UIAssignment s_inst = null;
    /// <summary>
    /// On first use, instantiates the prefab and returns the instance. The getter does not assign
    /// s_inst itself; it relies on OnEnable running inside Instantiate and storing it.
    /// </summary>
    private static UIAssignment Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Object.Instantiate(Resources.Load("UI/UIAssignment", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIAssignment";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    void OnEnable()
    {
        UIAssignment.s_inst = this;
    }
    void OnDisable()
    {
        Resources.UnloadUnusedAssets();
        UIAssignment.s_inst = null;
    }
    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// Opening reuses the live panel if there is one. The category set here is only applied to the
    /// view by Start, so calling this again on an open panel does not rebuild the list. Closing
    /// deactivates first so OnDisable clears s_inst at once, then destroys the object at the end of
    /// the frame.
    /// </summary>
    public static void SetActive(bool bActive, EUtil.AssignCategory category)
    {
        UIAssignment inst = null;
        if (bActive)
        {
            inst = UIAssignment.Inst;
            inst.category = category;
        }
        else
        {
            inst = UIAssignment.s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }
    public static UIAssignment GetInst()
    {
        return s_inst;
    }
    // Use this for initialization
    void Start()
    {
        InitString();
        ChangeCategory(category);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Caches the tab buttons, scroll panel and grid that RefreshCategory and SetNewTab use. It
    /// must run before ChangeCategory. The bottom section is always hidden.
    /// </summary>
    void InitString()
    {
        dailyTab = transform.FindChild("Top").FindChild("TabDaily").GetComponent<UIButton>();
        dailyTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_529");
        weekTab = transform.FindChild("Top").FindChild("TabWeek").GetComponent<UIButton>();
        weekTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_530");
        monthTab = transform.FindChild("Top").FindChild("TabMonth").GetComponent<UIButton>();
        monthTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_531");

        scrollView = transform.FindChild("Top").FindChild("ScrollView").GetComponent<UIPanel>();
        grid = scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();

        transform.FindChild("Bottom").gameObject.SetActive(false);
    }

    /// <summary>
    /// The tab of the active category is disabled, so it cannot be pressed again, and the other two
    /// stay clickable. For example, Week disables only weekTab.
    /// </summary>
    void ChangeCategory(EUtil.AssignCategory ctg)
    {
        category = ctg;

        dailyTab.isEnabled = category != EUtil.AssignCategory.Day;
        weekTab.isEnabled = category != EUtil.AssignCategory.Week;
        monthTab.isEnabled = category != EUtil.AssignCategory.Month;

        RefreshCategory();
    }

    /// <summary>
    /// Rebuilds the whole view for the current category. The tab markers come first, then the grid
    /// is emptied, then every achievement in the category is laid out again.
    /// </summary>
    public void RefreshCategory()
    {
        SetNewTab();

        // DestroyImmediate is used, not Destroy, so the old items are gone before grid.Reposition
        // runs at the end. With deferred destruction, the stale children would still be laid out
        // alongside the new ones.
        for (int i = grid.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(grid.transform.GetChild(i).gameObject);
        }

        string strCategory = string.Empty;
        switch (category)
        {
            case EUtil.AssignCategory.Day : strCategory = LangData.Get("Text_529"); break;
            case EUtil.AssignCategory.Week: strCategory = LangData.Get("Text_530"); break;
            case EUtil.AssignCategory.Month: strCategory = LangData.Get("Text_531"); break;
        }

        List<AchievementData.AchievementInfo> list = AchievementData.I.GetAchievementList(category);

        for (int i = 0; i < list.Count; i++)
        {
            AchievementData.AchievementInfo data = list[i];
            // An ALL_CLEAR entry does not get a grid item. It fills the fixed AllClear panel at
            // the top, and only the first prize of its reward is shown.
            if (data.Type == EUtil.AssignType.ALL_CLEAR)
            {
                Transform top = transform.FindChild("Top").FindChild("AllClear");
                top.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get(data.Name);
                RewardData.RewardInfo reward = (RewardData.RewardInfo)RewardData.I.GetRewardInfo(data.RewardIndex);

                // The reward icon is loaded from the UI texture bundle under the prize type's
                // integer value as text.
                Texture rewardTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.UI_RETEXTURE, ((int)reward.PrizeDatas[0].Type).ToString());
                top.FindChild("RewardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;
                top.FindChild("RewardText").GetComponent<UILabel>().color = CFunc.GetRewardColorText(reward.PrizeDatas[0].Type);
                top.FindChild("RewardText").GetComponent<UILabel>().text = CFunc.GetRewardText(reward.PrizeDatas[0].Type) + "[FFFFFF] X " + reward.PrizeDatas[0].Value.ToString();

                top.FindChild("RewardCount").GetComponent<UILabel>().text = string.Format("({0} / {1})", data.Count, data.MaxCount);
                UIButton btnOk = top.FindChild("RewardClearAllBtn").GetComponent<UIButton>();
                Transform cover = top.FindChild("Cover");

                // A claimed reward shows the cover and a disabled, blank button, and clears
                // allClearIndex. Otherwise the button is enabled only when progress is complete;
                // for example, 5 / 5 enables it and 4 / 5 does not.
                if (data.IsReward == true)
                {
                    allClearIndex = -1;
                    btnOk.isEnabled = false;
                    cover.gameObject.SetActive(true);
                    cover.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
                    btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
                }
                else
                {
                    cover.gameObject.SetActive(false);
                    allClearIndex = data.Index;
                    btnOk.isEnabled = data.Count == data.MaxCount;
                    btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_67");
                }
            }
            else
            {
                RewardData.RewardInfo reward = (RewardData.RewardInfo)RewardData.I.GetRewardInfo(data.RewardIndex);
                GameObject item = Object.Instantiate(Resources.Load("UI/UIAssignmentItem")) as GameObject;
                // Naming the item after the achievement index is what OnItemClick parses and what
                // RefreshAssignItem searches for. Both depend on this exact name.
                item.name = data.Index.ToString();
                item.transform.parent = grid.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;

                item.transform.FindChild("Text").GetComponent<UILabel>().text = strCategory;
                item.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get(data.Name);
                item.transform.FindChild("Desc").GetComponent<UILabel>().text = string.Format(LangData.Get(data.Desc), data.MaxCount);

                Texture rewardTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.UI_RETEXTURE, ((int)reward.PrizeDatas[0].Type).ToString());
                item.transform.FindChild("RewardTexture").GetComponent<UITexture>().mainTexture = rewardTexture;

                item.transform.FindChild("RewardText").GetComponent<UILabel>().text = reward.PrizeDatas[0].Value.ToString();
                item.transform.FindChild("RewardText").GetComponent<UILabel>().color = CFunc.GetRewardColorText(reward.PrizeDatas[0].Type);

                // The slider takes the progress fraction; for example, Count 3 and MaxCount 5 give
                // 0.6.
                item.transform.FindChild("ProgressBar").GetComponent<UISlider>().value = ((float)data.Count / (float)data.MaxCount);
                item.transform.FindChild("ProgressBar").FindChild("Label").GetComponent<UILabel>().text = string.Format("({0} / {1})", data.Count, data.MaxCount);

                UIButton btnOk = item.transform.FindChild("RewradBtn").GetComponent<UIButton>();

                if (data.IsReward == true)
                {
                    Transform cover = item.transform.FindChild("Cover");
                    cover.gameObject.SetActive(true);
                    cover.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
                    btnOk.isEnabled = false;
                    btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
                }
                else
                {
                    item.transform.FindChild("Cover").gameObject.SetActive(false);
                    btnOk.isEnabled = data.Count == data.MaxCount;

                    // A click handler is attached only to items that can be claimed now, so
                    // incomplete items do nothing when clicked.
                    if (btnOk.isEnabled == true)
                    {
                        EventDelegate eventDlg = new EventDelegate();
                        eventDlg.Set(this, "OnItemClick");
                        btnOk.onClick.Add(eventDlg);
                    }

                    btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_67");
                }
            }
        }

        // Layout and scroll position are reset after all items exist, so the list starts at the
        // top with the new contents.
        grid.Reposition();
        scrollView.GetComponent<UIScrollView>().ResetPosition();
        scrollView.Refresh();
    }
    public void OnBtnClick()
    {

        // The all-clear claim sends the stored index. All three categories send the same request,
        // and no request is sent while allClearIndex is -1.
        if (UIButton.current.gameObject.name.Equals("RewardClearAllBtn"))
        {
            if (allClearIndex == -1)
                return;

            switch (category)
            { 
                case EUtil.AssignCategory.Day : SingletonMono<Managers>.I.Web.SendRewardAchievement(allClearIndex);break;
                case EUtil.AssignCategory.Month: SingletonMono<Managers>.I.Web.SendRewardAchievement(allClearIndex); break;
                case EUtil.AssignCategory.Week: SingletonMono<Managers>.I.Web.SendRewardAchievement(allClearIndex); break;
            }
        }
        else if (UIButton.current.gameObject.name.Equals("TabDaily"))
        {
            ChangeCategory(EUtil.AssignCategory.Day);
        }
        else if (UIButton.current.gameObject.name.Equals("TabWeek"))
        {
            ChangeCategory(EUtil.AssignCategory.Week);
        }
        else if (UIButton.current.gameObject.name.Equals("TabMonth"))
        {
            ChangeCategory(EUtil.AssignCategory.Month);
        }else if (UIButton.current.gameObject.name.Equals("GoogleMissionBtn"))
        {
            // Opens the platform achievements screen through Unity's Social API.
            Social.ShowAchievementsUI();
        }
    }
    /// <summary>
    /// The pressed button is a direct child of its item, and the item's name is the achievement
    /// index, so the parent's name parses back to the index. int.Parse throws if the name is not
    /// numeric.
    /// </summary>
    public void OnItemClick()
    {
        int index = int.Parse(UIButton.current.transform.parent.name);
        SingletonMono<Managers>.I.Web.SendRewardAchievement(index);
    }
    /// <summary>
    /// Updates one achievement's widgets in place, without rebuilding the list.
    /// GetAchievementInfo(index).Value throws if no entry exists for the index. The "New" markers
    /// are recomputed first.
    /// </summary>
    public void RefreshAssignItem(int index)
    {
        SetNewTab();

        AchievementData.AchievementInfo data = AchievementData.I.GetAchievementInfo(index).Value;
        if (data.Type == EUtil.AssignType.ALL_CLEAR)
        {
            Transform top = transform.FindChild("Top").FindChild("AllClear");
            UIButton btnOk = top.FindChild("RewardClearAllBtn").GetComponent<UIButton>();
            Transform cover = top.FindChild("Cover");

            if (data.IsReward == true)
            {
                btnOk.isEnabled = false;
                cover.gameObject.SetActive(true);
                cover.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
                btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                cover.gameObject.SetActive(false);
                btnOk.isEnabled = data.Count == data.MaxCount;
                btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_67");
            }
        }
        else
        {
            // Finds the grid item whose name matches the index and stops at the first match. If no
            // item matches, nothing changes.
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                Transform tfObj = grid.transform.GetChild(i);
                if (tfObj.gameObject.name.Equals(index.ToString()))
                {
                    UIButton btnOk = tfObj.FindChild("RewradBtn").GetComponent<UIButton>();

                    if (data.IsReward == true)
                    {
                        Transform cover = tfObj.FindChild("Cover");
                        cover.gameObject.SetActive(true);
                        cover.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
                        btnOk.isEnabled = false;
                        btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
                    }
                    else
                    {
                        tfObj.FindChild("Cover").gameObject.SetActive(false);
                        btnOk.isEnabled = data.Count == data.MaxCount;

                        if (btnOk.isEnabled == true)
                        {
                            EventDelegate eventDlg = new EventDelegate();
                            eventDlg.Set(this, "OnItemClick");
                            btnOk.onClick.Add(eventDlg);
                        }

                        btnOk.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_67");
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks each of the three categories separately. A tab's "New" marker is shown when any of
    /// its entries, ALL_CLEAR included, has Count equal to MaxCount and has not been rewarded yet.
    /// Each scan stops at the first such entry.
    /// </summary>
    private void SetNewTab()
    {
        bool isNew = false;
        bool isNew2 = false;
        bool isNew3 = false;


        List<AchievementData.AchievementInfo> list = AchievementData.I.GetAchievementList(EUtil.AssignCategory.Day);

        for (int i = 0; i < list.Count; i++)
        { 
            AchievementData.AchievementInfo data = list[i];

            if (data.Count == list[i].MaxCount && list[i].IsReward == false)
            {
                isNew = true;
                break;
            }
        }

        list = AchievementData.I.GetAchievementList(EUtil.AssignCategory.Week);

        for (int i = 0; i < list.Count; i++)
        {
            AchievementData.AchievementInfo data = list[i];

            if (data.Count == list[i].MaxCount && list[i].IsReward == false)
            {
                isNew2 = true;
                break;
            }
        }

        list = AchievementData.I.GetAchievementList(EUtil.AssignCategory.Month);

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Count == list[i].MaxCount && list[i].IsReward == false)
            {
                isNew3 = true;
                break;
            }
        }
        dailyTab.transform.FindChild("New").gameObject.SetActive(isNew);
        weekTab.transform.FindChild("New").gameObject.SetActive(isNew2);
        monthTab.transform.FindChild("New").gameObject.SetActive(isNew3);
    }
}
