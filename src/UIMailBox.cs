/*
 * Shows a mailbox window with four tabs. For the selected tab it builds one list row per post from
 * the mail manager's lists, and it sends claim requests when a row or the claim-all button is
 * clicked. The window is one instance held in a static field: SetActive(true) loads the prefab
 * when none exists and stores the tab, Start reads that tab to fill the labels and build the list,
 * and SetActive(false) disables and destroys the object. Switching tabs goes through
 * SelectBtnImage, which records the tab, and then InitData, which rebuilds the rows in a
 * coroutine. The click handlers read the same stored tab to pick which list and request type
 * apply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// The static field tracks whichever instance was most recently enabled and is cleared again when
/// that instance is disabled.
/// </summary>
public class UIMailBox : MonoBehaviour {

	#region Variable area

	#region static

	/// <summary>
	/// OnEnable sets this and OnDisable clears it, so it is non-null only while an instance is
	/// enabled; GetActive and SetActive(false) depend on that.
	/// </summary>
	private static UIMailBox s_inst = null;

	#endregion

	#region Public (Unity Pane)

	// Defined at Unity Pane
	
	public Transform Top;
    /// <summary>
    /// Holds the child named decide, the claim-all button whose caption and visibility are set in
    /// this class.
    /// </summary>
    public Transform Bottom;
	/// <summary>
	/// Tab buttons indexed by tab number; SelectBtnImage disables the entry at the selected index,
	/// so the array order must match tabs 0 to 3.
	/// </summary>
	public Transform[] Btns;

	/// <summary>
	/// Panel that contains the list; Start takes the UIGrid from its children and the UIScrollView
	/// from the panel itself, and SetMailList refreshes it after the rows change.
	/// </summary>
	public UIPanel pPanel;


	#endregion

	#region Private (system)

	/// <summary>
	/// Reset to its start position after each rebuild so the view shows the top of the new rows.
	/// </summary>
	private UIScrollView pView;
    /// <summary>
    /// Parent of every list row; AllDelete clears its children before each rebuild.
    /// </summary>
    private UIGrid _listGrid;

    //탭이 어떤것이 있는지 화면에 표시할때 필요함  
    private int nSelectTab = 0;

	#endregion

	#endregion

	#region Function area

	#region Static-public

	/// <summary>
	/// Returns the live instance and creates it from the UI/UIMailBox prefab when none is enabled.
	/// The getter returns s_inst, not the new object, so it relies on OnEnable having run inside
	/// the Instantiate call and stored the new instance.
	/// </summary>
	static UIMailBox Inst
	{
		get
		{
			if(s_inst==null)
			{
				var ob = Instantiate(Resources.Load("UI/UIMailBox", typeof(GameObject)), Vector3.zero , Quaternion.identity) as GameObject;
				ob.name = "UIMailBox";
				// Attaches the object under the UI hierarchy before position and scale are reset,
				// so those local values apply relative to the new parent.
				CFunc.UIChildAttach(ob);
				ob.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				ob.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, this never creates the window and returns null when no instance is enabled.
	/// </summary>
	public static UIMailBox GetInst()
	{
		return s_inst;
	}


	#endregion

	#region Monobehaviour-Method

	/// <summary>
	/// Registers this object as the shared instance as soon as it is enabled, which also happens
	/// during the Instantiate call made by Inst.
	/// </summary>
	void OnEnable()
	{	
		s_inst = this;
	}

	/// <summary>
	/// Clears the shared instance so later calls treat the window as closed, then asks Unity to
	/// unload assets that nothing references any more.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	#endregion

	#region Public

	/// <summary>
	/// Returns false both when no instance exists and when one exists but its object is inactive.
	/// </summary>
	public static bool GetActive()
	{
		if (s_inst == null) return false;
		return s_inst.gameObject.activeSelf;
	}

	//bActive : Show/Hide
	public static void SetActive(bool bActive, int nSelectTab)
	{
		// Showing creates the window if needed and stores the tab. On a fresh instance Start then
		// builds that tab, but an existing instance's list is not rebuilt here, so there the new
		// tab takes effect at the next InitData. Hiding destroys the object rather than only
		// deactivating it.
		UIMailBox pInst = null;
		
		// 보이기만... 
		if (bActive)
		{
			pInst = Inst;
			pInst.nSelectTab = nSelectTab;
		}
		// 감추기와 함께 파괴. Memory 절약. 
		else
		{
			pInst = s_inst;
			if (pInst)
			{
				// Deactivating first runs OnDisable at once, which clears s_inst before the
				// deferred Destroy completes.
				if (pInst.gameObject.activeSelf)
					pInst.gameObject.SetActive(false);
				Destroy(pInst.gameObject);
			}
		}
	}

	//Delete all
	private void AllDelete()
	{
		// Does nothing before Start has found the grid. Destroy is deferred until the end of the
		// frame, so the old rows still sit under the grid when this returns, and SetMailList waits
		// a frame before repositioning for that reason.
		if (_listGrid)
		{
			foreach (Transform child in _listGrid.transform)
            {
                Destroy(child.gameObject);
			}
		}
	}
    #endregion

    #region Start-Update-ETC

    // Use this for initialization
    void Start()
	{
        // Runs after SetActive(true) has stored the tab, so nSelectTab already holds the requested
        // tab. Both lookups go through pPanel, so it must be assigned in the Inspector.
        _listGrid = pPanel.GetComponentInChildren<UIGrid>();
        pView = pPanel.GetComponent<UIScrollView>();

		InitString();
        // Called before InitData because it marks the tab buttons and also writes nSelectTab,
        // which SetMailList reads.
        SelectBtnImage(nSelectTab);
        InitData();

    }

	/// <summary>
	/// Sets the four tab captions and the claim-all caption from localized text; the tab children
	/// must be named 0 to 3, and each must contain a child named Label.
	/// </summary>
	void InitString()
	{
		Top.FindChild("0").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_442");
        Top.FindChild("1").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_443");
        Top.FindChild("2").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_228");
        Top.FindChild("3").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_445");
		
		Bottom.FindChild("decide").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_446");
	}

    /// <summary>
    /// Updates the New badge on each tab and the user's new-post flag. Tabs 0 to 2 light up when
    /// their list is non-empty, but tab 3 lights up only when some notice post has IsGetGift false,
    /// so a list of already-received notices shows no badge.
    /// </summary>
    void SetNewTab()
    {
        Top.FindChild("0").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.MailMgr.friendShipPost != null && SingletonMono<Managers>.I.MailMgr.friendShipPost.Count > 0);
        Top.FindChild("1").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.MailMgr.randomBoxPost != null && SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count > 0);
        Top.FindChild("2").FindChild("New").gameObject.SetActive(SingletonMono<Managers>.I.MailMgr.giftPost != null && SingletonMono<Managers>.I.MailMgr.giftPost.Count > 0);

		bool badmin = false;
		if(SingletonMono<Managers>.I.MailMgr.noticePost != null)
		{
			for(int i = 0; i < SingletonMono<Managers>.I.MailMgr.noticePost.Count; i++)
			{
				if(!SingletonMono<Managers>.I.MailMgr.noticePost[i].IsGetGift)
				{
					badmin = true;
					break;
				}
			}
		}
		Top.FindChild("3").FindChild("New").gameObject.SetActive(badmin);

		// Repeats the same four tests as an or-chain, so the flag is true exactly when at least
		// one badge is shown; for example, empty friendship, random and gift lists plus one
		// unreceived notice still give true.
		bool newpost = false;
		if(SingletonMono<Managers>.I.MailMgr.friendShipPost != null && SingletonMono<Managers>.I.MailMgr.friendShipPost.Count > 0)
			newpost = true;
		else if(SingletonMono<Managers>.I.MailMgr.randomBoxPost != null && SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count > 0)
			newpost = true;
		else if(SingletonMono<Managers>.I.MailMgr.giftPost != null && SingletonMono<Managers>.I.MailMgr.giftPost.Count > 0)
			newpost = true;
		else if(SingletonMono<Managers>.I.MailMgr.noticePost != null)
		{
			for(int i = 0; i < SingletonMono<Managers>.I.MailMgr.noticePost.Count; i++)
			{
				if(!SingletonMono<Managers>.I.MailMgr.noticePost[i].IsGetGift)
				{
					newpost = true;
					break;
				}
			}
		}
		
		SingletonMono<Managers>.I.UserInfo.IsNewPost = newpost;
	}

    /// <summary>
    /// Each call starts a separate coroutine and does not stop earlier ones.
    /// </summary>
    public void InitData()
    {
        StartCoroutine(SetMailList());
    }

	/// <summary>
	/// Rebuilds the list for nSelectTab in four steps: refresh the badges, clear the old rows,
	/// create and fill one row per post in the selected list, then lay out the grid after a frame.
	/// Every tab uses the same row prefab; the tabs differ in the photo, in whether nation and
	/// guild marks show, and in whether the claim-all button is visible. A tab value outside 0 to 3
	/// creates no rows and shows the empty message.
	/// </summary>
	IEnumerator SetMailList()
	{
        SetNewTab();
		AllDelete();
		
        int itotalCnt = 0;
		int iDataType = nSelectTab;
		// Fetched once here; each case then sets its visibility, shown for tabs 0 and 2 only when
		// their list is non-empty and always hidden for tabs 1 and 3.
		var decide = Bottom.FindChild("decide").gameObject;
        switch (iDataType)
        {
            case 0://FriendShipPointt
                {
                    itotalCnt = SingletonMono<Managers>.I.MailMgr.friendShipPost.Count;
                    // Walks the list backward, so rows are created starting from the list's last
                    // post.
                    for (int i = SingletonMono<Managers>.I.MailMgr.friendShipPost.Count - 1; i >= 0; i--)
                    {
                        MailManager.FriendShipPost item = SingletonMono<Managers>.I.MailMgr.friendShipPost[i];

                        //prefab
                        GameObject obj = Instantiate(Resources.Load("UI/UIMailBoxListItem")) as GameObject;

                        // The row name holds the post Index; OnMailListBtnClick parses it back
                        // from the clicked button's parent to find the post, so it must stay a
                        // plain integer.
                        obj.name = item.Index.ToString();
                        // Assigning parent this way keeps world scale, so localScale is reset to
                        // one afterwards.
                        obj.transform.parent = _listGrid.transform;
                        obj.transform.localScale = Vector3.one;

                        // Every row calls the same handler by method name; which post was clicked
                        // is recovered from UIButton.current at click time.
                        EventDelegate eventDele = new EventDelegate();
                        eventDele.Set(this, "OnMailListBtnClick");
                        obj.transform.FindChild("cbtn").GetComponent<UIButton>().onClick.Add(eventDele);
                        obj.transform.FindChild("cbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");

                        string stitle = string.Empty;
                        // Normal and RaidReward show the post's own title text, the other listed
                        // types map to fixed localized strings, and any type not listed leaves the
                        // title empty.
                        if (item.TitleType == EUtil.MailTitleType.Normal)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.AdminReward)
                            stitle = LangData.Get("Text_669");
                        else if (item.TitleType == EUtil.MailTitleType.AttendEvent)
                            stitle = LangData.Get("Text_901");
                        else if (item.TitleType == EUtil.MailTitleType.ContactEvent)
                            stitle = LangData.Get("Text_900");
                        else if (item.TitleType == EUtil.MailTitleType.RaidReward)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.Event)
                            stitle = LangData.Get("Text_670");
                        else if (item.TitleType == EUtil.MailTitleType.Notice)
                            stitle = LangData.Get("Text_671");
                        else if (item.TitleType == EUtil.MailTitleType.Monthly)
                            stitle = LangData.Get("Text_929");
                        else if (item.TitleType == EUtil.MailTitleType.ShopBuy)
                            stitle = LangData.Get("Text_930");
                            
                        obj.transform.FindChild("title").GetComponent<UILabel>().text = stitle;
                        // When IsUnLimitPost is 0, the remaining seconds are formatted by
                        // CFunc.SecToFullTime2; any other value shows a fixed localized text
                        // instead of a time.
                        if (item.IsUnLimitPost == 0)
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + CFunc.SecToFullTime2(item.RemainTime);
                        else
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + LangData.Get("Text_928");
                        
                        
                        // Friendship rows take their photo from the master entry for the post's
                        // SelectMasterIndex, using that entry's texture name.
                        MasterData.MasterInfo masterInfo = MasterData.I.GetMasterInfo(item.SelectMasterIndex).Value;
                        
                        Texture tt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterInfo.Texture);
                        obj.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tt;
                        
                        // The sprite name is built from the nation number, e.g. Nation 3 gives
                        // select_Country_icon03, and Nation 12 would give select_Country_icon012.
                        obj.transform.FindChild("nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}", item.Nation);

                        Transform gmark = obj.transform.FindChild("gmark");
                        Texture ttt = null;
                        // Guild marks show only when IsGuild is 1: two textures named from MarkA
                        // and MarkB (e.g. MarkA 2 loads MarkA2) and a league texture chosen from
                        // the League value.
                        if (item.IsGuild == 1)
                        {
                            gmark.gameObject.SetActive(true);
                            ttt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + item.MarkA);
                            gmark.FindChild("MarkA").GetComponent<UITexture>().mainTexture = ttt;
                            gmark.FindChild("MarkA").GetComponent<UITexture>().MakePixelPerfect();

                            ttt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + item.MarkB);
                            gmark.FindChild("MarkB").GetComponent<UITexture>().mainTexture = ttt;
                            gmark.FindChild("MarkB").GetComponent<UITexture>().MakePixelPerfect();

                            gmark.FindChild("MarkC").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark((GuildManager.LeagueType)item.League);
                        }
                        else
                        {
                            gmark.gameObject.SetActive(false);
                        }

                        // Fills the reward icon or card display and the description from the
                        // post's single gift.
                        SetMailReward(obj.transform, item.Gift.rewardType, item.Gift.RewardSubIndex, item.Gift.RewardValue);
                    }
                    decide.gameObject.SetActive(SingletonMono<Managers>.I.MailMgr.friendShipPost.Count > 0);
                }
                break;
            // Random-box rows use the fixed admin image as photo, hide the nation and guild marks,
            // and never show the claim-all button.
            case 1: //Random
                {
                    itotalCnt = SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count;
                    for (int i = SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count - 1; i >= 0; i--)
                    {
                        MailManager.RandomBoxPost item = SingletonMono<Managers>.I.MailMgr.randomBoxPost[i];

                        //prefab
                        GameObject obj = Instantiate(Resources.Load("UI/UIMailBoxListItem")) as GameObject;

                        obj.name = item.Index.ToString();
                        obj.transform.parent = _listGrid.transform;
                        obj.transform.localScale = Vector3.one;

                        EventDelegate eventDele = new EventDelegate();
                        eventDele.Set(this, "OnMailListBtnClick");
                        obj.transform.FindChild("cbtn").GetComponent<UIButton>().onClick.Add(eventDele);
                        obj.transform.FindChild("cbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");

                        string stitle = string.Empty;
                        if (item.TitleType == EUtil.MailTitleType.Normal)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.AdminReward)
                            stitle = LangData.Get("Text_669");
                        else if (item.TitleType == EUtil.MailTitleType.AttendEvent)
                            stitle = LangData.Get("Text_901");
                        else if (item.TitleType == EUtil.MailTitleType.ContactEvent)
                            stitle = LangData.Get("Text_900");
                        else if (item.TitleType == EUtil.MailTitleType.RaidReward)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.Event)
                            stitle = LangData.Get("Text_670");
                        else if (item.TitleType == EUtil.MailTitleType.Notice)
                            stitle = LangData.Get("Text_671");
                        else if (item.TitleType == EUtil.MailTitleType.Monthly)
                            stitle = LangData.Get("Text_929");
                        else if (item.TitleType == EUtil.MailTitleType.ShopBuy)
                            stitle = LangData.Get("Text_930");

                        Texture tt = null;
                        tt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, "admin");
                        obj.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tt;
                        
                        obj.transform.FindChild("title").GetComponent<UILabel>().text = stitle;

                        if (item.IsUnLimitPost == 0)
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + CFunc.SecToFullTime2(item.RemainTime);
                        else
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + LangData.Get("Text_928");
                        
                        obj.transform.FindChild("nation").gameObject.SetActive(false);

                        Transform gmark = obj.transform.FindChild("gmark");
                        gmark.gameObject.SetActive(false);

                        SetMailReward(obj.transform, item.Gift.rewardType, item.Gift.RewardSubIndex, item.Gift.RewardValue);
                    }
                    decide.gameObject.SetActive(false);
                }
                break;
            case 2: //Gift
                {
                    itotalCnt = SingletonMono<Managers>.I.MailMgr.giftPost.Count;
                    for (int i = SingletonMono<Managers>.I.MailMgr.giftPost.Count - 1; i >= 0; i--)
                    {
                        MailManager.GiftPost item = SingletonMono<Managers>.I.MailMgr.giftPost[i];

                        //prefab
                        GameObject obj = Instantiate(Resources.Load("UI/UIMailBoxListItem")) as GameObject;

                        obj.name = item.Index.ToString();
                        obj.transform.parent = _listGrid.transform;
                        obj.transform.localScale = Vector3.one;

                        EventDelegate eventDele = new EventDelegate();
                        eventDele.Set(this, "OnMailListBtnClick");
                        obj.transform.FindChild("cbtn").GetComponent<UIButton>().onClick.Add(eventDele);
                        obj.transform.FindChild("cbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");

                        string stitle = string.Empty;
                        if (item.TitleType == EUtil.MailTitleType.Normal)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.AdminReward)
                            stitle = LangData.Get("Text_669");
                        else if (item.TitleType == EUtil.MailTitleType.AttendEvent)
                            stitle = LangData.Get("Text_901");
                        else if (item.TitleType == EUtil.MailTitleType.ContactEvent)
                            stitle = LangData.Get("Text_900");
                        else if (item.TitleType == EUtil.MailTitleType.RaidReward)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.Event)
                            stitle = LangData.Get("Text_670");
                        else if (item.TitleType == EUtil.MailTitleType.Notice)
                            stitle = LangData.Get("Text_671");
                        else if (item.TitleType == EUtil.MailTitleType.Monthly)
                            stitle = LangData.Get("Text_929");
                        else if (item.TitleType == EUtil.MailTitleType.ShopBuy)
                            stitle = LangData.Get("Text_930");

                        Texture tt = null;
                        tt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, "admin");
                        obj.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tt;
                        
                        obj.transform.FindChild("title").GetComponent<UILabel>().text = stitle;

                        if (item.IsUnLimitPost == 0)
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + CFunc.SecToFullTime2(item.RemainTime);
                        else
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + LangData.Get("Text_928");
                        
                        obj.transform.FindChild("nation").gameObject.SetActive(false);

                        Transform gmark = obj.transform.FindChild("gmark");
                        gmark.gameObject.SetActive(false);

                        SetMailReward(obj.transform, item.Gift.rewardType, item.Gift.RewardSubIndex, item.Gift.RewardValue);
                    }
                    decide.gameObject.SetActive(SingletonMono<Managers>.I.MailMgr.giftPost.Count > 0);
                }
                break;
			// Notice rows are handled differently. The button reads Text_773 only while the notice
			// still has gifts not yet received, otherwise Text_893. The desc label shows the post
			// title, and the reward icon and card are hidden instead of calling SetMailReward.
			case 3: //Admin
				{
                	itotalCnt = SingletonMono<Managers>.I.MailMgr.noticePost.Count;
                    for (int i = SingletonMono<Managers>.I.MailMgr.noticePost.Count - 1; i >= 0; i--)
                    {
                        MailManager.NoticePost item = SingletonMono<Managers>.I.MailMgr.noticePost[i];

                        //prefab
                        GameObject obj = Instantiate(Resources.Load("UI/UIMailBoxListItem")) as GameObject;

                        obj.name = item.Index.ToString();
                        obj.transform.parent = _listGrid.transform;
                        obj.transform.localScale = Vector3.one;

                        EventDelegate eventDele = new EventDelegate();
                        eventDele.Set(this, "OnMailListBtnClick");
                        obj.transform.FindChild("cbtn").GetComponent<UIButton>().onClick.Add(eventDele);
						if(!item.IsGetGift && item.Gifts.Count > 0)
                        	obj.transform.FindChild("cbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");
						else
							obj.transform.FindChild("cbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_893");

                        string stitle = string.Empty;
                        if (item.TitleType == EUtil.MailTitleType.Normal)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.AdminReward)
                            stitle = LangData.Get("Text_669");
                        else if (item.TitleType == EUtil.MailTitleType.AttendEvent)
                            stitle = LangData.Get("Text_901");
                        else if (item.TitleType == EUtil.MailTitleType.ContactEvent)
                            stitle = LangData.Get("Text_900");
                        else if (item.TitleType == EUtil.MailTitleType.RaidReward)
                            stitle = item.Title;
                        else if (item.TitleType == EUtil.MailTitleType.Event)
                            stitle = LangData.Get("Text_670");
                        else if (item.TitleType == EUtil.MailTitleType.Notice)
                            stitle = LangData.Get("Text_671");
                        else if (item.TitleType == EUtil.MailTitleType.Monthly)
                            stitle = LangData.Get("Text_929");
                        else if (item.TitleType == EUtil.MailTitleType.ShopBuy)
                            stitle = LangData.Get("Text_930");

                        Texture tt = null;
                        tt = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, "admin");
                        obj.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = tt;
                        
                        obj.transform.FindChild("title").GetComponent<UILabel>().text = stitle;
                        obj.transform.FindChild("desc").GetComponent<UILabel>().text = item.Title;
                        if (item.IsUnLimitPost == 0)
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + CFunc.SecToFullTime2(item.RemainTime);
                        else
                            obj.transform.FindChild("time").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + LangData.Get("Text_928");
                        
                        obj.transform.FindChild("nation").gameObject.SetActive(false);

                        Transform gmark = obj.transform.FindChild("gmark");
                        gmark.gameObject.SetActive(false);
						obj.transform.FindChild("rewardIcon").gameObject.SetActive(false);
						obj.transform.FindChild("Card").gameObject.SetActive(false);
                    }
                    decide.gameObject.SetActive(false);
                }
                break;
        }

        // itotalCnt stays 0 for an empty list or an unknown tab, which shows a fixed English
        // message that is not localized.
        if (itotalCnt == 0)
            Top.FindChild("Label").GetComponent<UILabel>().text = "No mail found.";
		else
            Top.FindChild("Label").GetComponent<UILabel>().text = string.Empty;


        // Waiting to the end of the frame lets the Destroy calls from AllDelete finish, so
        // Reposition lays out only the new rows.
        yield return new WaitForEndOfFrame();

        // The grid is repositioned before the scroll view is reset so the view works from the new
        // content layout.
        _listGrid.Reposition();
		pView.ResetPosition();
        pPanel.Refresh();
        
        yield return new WaitForEndOfFrame();

	}

	/// <summary>
	/// Shows one reward on a row. Card rewards use the card display with image, property and stars,
	/// and every other type uses the single reward icon. The description always comes from the
	/// Text_673 format with a name and an amount, and the amount is left empty for cards, stickers
	/// and zero-valued default rewards.
	/// </summary>
	private void SetMailReward(Transform maillistItem, EUtil.RewardType type, int subIndex, int value)
	{
		UITexture rewardicon = maillistItem.FindChild("rewardIcon").GetComponent<UITexture>();
		Transform cardDisplay = maillistItem.FindChild("Card");
		UILabel desc = maillistItem.FindChild("desc").GetComponent<UILabel>();

		switch(type)
		{
			case EUtil.RewardType.CardPiece:
			{
				cardDisplay.gameObject.SetActive(false);
				rewardicon.gameObject.SetActive(true);

				Texture icon = null;

				// Piece sub-indexes are offset by 1000, e.g. subIndex 1005 gives piece 5, which
				// loads texture Piece_5 and production entry 5.
				int ntIndex = subIndex - 1000;
				icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + ntIndex);
				rewardicon.mainTexture = icon;
				rewardicon.MakePixelPerfect();
                // Set after MakePixelPerfect so the shrink to 70 percent applies on top of the
                // pixel-perfect size.
                rewardicon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

				var piece = TrainingProductionData.I.GetTrainingProductionInfo(ntIndex).Value;
				desc.text = string.Format(LangData.Get("Text_673"), 
				                                                    LangData.Get(piece.szPieceName), value);
			}
			break;
			
			case EUtil.RewardType.Card:
			{
				cardDisplay.gameObject.SetActive(true);
				rewardicon.gameObject.SetActive(false);
				var mobdata = MobData.I.GetMobInfo(subIndex);

				Transform displayTRN = cardDisplay.FindChild("main");
				//Image
                displayTRN.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.cardimage, string.Format("Mon{0}",mobdata.Value.Icon));
				//Property
				displayTRN.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobdata.Value.eProperty);
				//Rarity
				Transform starsTRN = displayTRN.FindChild("Stars");
				// There are seven star slots named 0 to 6, and the first Rating of them are shown:
				// Rating 4 shows 0 to 3 and hides 4 to 6, and any rating of 7 or more shows all
				// seven.
				for (int i = 0; i < 7; ++i)
				{
					if(i < mobdata.Value.Rating)
						starsTRN.FindChild(i.ToString()).gameObject.SetActive(true);
					else
						starsTRN.FindChild(i.ToString()).gameObject.SetActive(false);
				}
				//Name
				desc.text = string.Format(LangData.Get("Text_673"), LangData.Get(mobdata.Value.Name), string.Empty);

			}
			break;

			case EUtil.RewardType.Sticker:
			{
				cardDisplay.gameObject.SetActive(false);
				rewardicon.gameObject.SetActive(true);

				Texture icon = null;
				// The icon name is the full sub-index plus _0, e.g. 2305 loads 2305_0, while the
				// name text uses only the last two digits: 2305 % 100 = 5 gives key Sticker_5.
				icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, subIndex+"_0");
				rewardicon.mainTexture = icon;
				rewardicon.MakePixelPerfect();

				int stickerNo = subIndex % 100;
				string stickerName = LangData.Get(string.Format("Sticker_{0}", stickerNo));
				// Line breaks in the localized name become spaces so it fits the one-line
				// description.
				stickerName = stickerName.Replace("\n", " ");

				desc.text = string.Format(LangData.Get("Text_673"), stickerName, string.Empty);
			}
			break;

			default:
			{
				cardDisplay.gameObject.SetActive(false);
				rewardicon.gameObject.SetActive(true);

				Texture icon = null;
				// Other rewards load an icon named after the numeric reward type, e.g. a type
				// whose value is 4 loads the icon named 4.
				icon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)type).ToString());
				rewardicon.mainTexture = icon;
				rewardicon.MakePixelPerfect();

				// A value of 0 leaves the amount empty rather than printing 0.
				if(value == 0)
					desc.text = string.Format(LangData.Get("Text_673"), 
				                                                        CFunc.GetRewardText(type), string.Empty);
				else
					desc.text = string.Format(LangData.Get("Text_673"), 
				                                                        CFunc.GetRewardText(type), value);

			}
			break;
		}
	}

    /// <summary>
    /// Shared handler for the tab buttons named 0 to 3 and the claim-all button named decide. A tab
    /// click marks the button and rebuilds the list, while decide sends one claim-all request for
    /// the friendship or gift tab and does nothing on the other tabs.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("0"))
        {
            SelectBtnImage(0);
            InitData();
        }
        else if (UIButton.current.gameObject.name.Equals("1"))
        {
            SelectBtnImage(1);
            InitData();
        }
        else if (UIButton.current.gameObject.name.Equals("2"))
        {
            SelectBtnImage(2);
            InitData();
        }
		else if(UIButton.current.gameObject.name.Equals("3"))
		{
			SelectBtnImage(3);
			InitData();
		}
		else if(UIButton.current.gameObject.name.Equals("decide"))
		{
			// The tab index is cast straight to the post type, so the enum's numeric values must
			// follow the tab order used in SetMailList.
			EUtil.MailPostType etype = (EUtil.MailPostType)nSelectTab;
			
			switch(etype)
			{
				case EUtil.MailPostType.FriendShipPoint://Friendship
				{
					// Sums every friendship post before asking the server. For example, posts
					// worth 10, 20 and 30 give 60, which is tested against the single-claim
					// maximum and then, added to today's received points, against the daily
					// maximum.
					int totalFriendPoint = 0;
					for(int i = 0; i < SingletonMono<Managers>.I.MailMgr.friendShipPost.Count; i++)
					{
						totalFriendPoint += SingletonMono<Managers>.I.MailMgr.friendShipPost[i].Gift.RewardValue;
					}
					
					// A blocked claim shows a popup whose callback does nothing, then returns
					// without sending any request.
					if(totalFriendPoint >= EtcData.MAXFriendshipPoint)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Mail
	                                , LangData.Get("Text_38")
	                                , LangData.Get("Text_679")
	                                , delegate(bool result)
	                                {
	                                    return;
	                                }
	                                , ""
	                                , ""
	                                , "");
						return;
					}
					
					if(totalFriendPoint + SingletonMono<Managers>.I.UserInfo.FriendshipPointOfTotay > EtcData.DailyMaxFriendshipPoint)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Mail
	                                , LangData.Get("Text_38")
	                                , LangData.Get("Text_1234")
	                                , delegate(bool result)
	                                {
	                                    return;
	                                }
	                                , ""
	                                , ""
	                                , "");
						return;
					}

					// An empty list sums to 0, so this test is what stops a claim-all request with
					// no posts.
					if(SingletonMono<Managers>.I.MailMgr.friendShipPost.Count > 0)
					{
						SingletonMono<Managers>.I.Web.SendGetPostGiftAll((EUtil.MailPostType)(nSelectTab));
					}
				}
				break;

				case EUtil.MailPostType.Gift:
				{
					if(SingletonMono<Managers>.I.MailMgr.giftPost.Count > 0)
						SingletonMono<Managers>.I.Web.SendGetPostGiftAll((EUtil.MailPostType)(nSelectTab));
				}
				break;
			}

		}
    }

	//선물 아이템 클릭시  
	public void OnMailListBtnClick()
	{
		// Handles a row's button. The button's parent is the row whose name was set to the post
		// Index, so the index is parsed from it. Friendship posts are checked against the same two
		// limits as claim-all, and random-box posts are flagged when they hold a card package. A
		// single claim is then sent, except for notices, which open the notice popup instead.
		Debug.Log("OnMailListBtnClick =>" + UIButton.current.transform.parent.name);
		// int.Parse throws if the row name is not an integer, so rows must keep the names
		// SetMailList gives them.
		int nIndex = int.Parse(UIButton.current.transform.parent.name);

		EUtil.MailPostType etype = (EUtil.MailPostType)(nSelectTab);
		
		int isRandom = 0;
		switch(etype)
		{
			case EUtil.MailPostType.FriendShipPoint://friendship
			{
				// Stays 0 when no friendship post has that Index, and 0 is then used in both limit
				// checks.
				int friendpoint = 0;
				for(int i = 0; i < SingletonMono<Managers>.I.MailMgr.friendShipPost.Count; i++)
				{
					if(nIndex == SingletonMono<Managers>.I.MailMgr.friendShipPost[i].Index)
					{
						friendpoint = SingletonMono<Managers>.I.MailMgr.friendShipPost[i].Gift.RewardValue;
						break;
					}
				}


				if(friendpoint >= EtcData.MAXFriendshipPoint)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Mail
                        , LangData.Get("Text_38")
						, LangData.Get("Text_679")
                        , delegate(bool result)
                        {
                            return;
                        }
                        , ""
                        , ""
                        , "");
					return;
				}

				
				if(friendpoint + SingletonMono<Managers>.I.UserInfo.FriendshipPointOfTotay > EtcData.DailyMaxFriendshipPoint)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Mail
                        , LangData.Get("Text_38")
						, LangData.Get("Text_1234")
                        , delegate(bool result)
                        {
                            return;
                        }
                        , ""
                        , ""
                        , "");
					return;
				}
			}
			break;


			case EUtil.MailPostType.Random:
			{
				for(int i = 0; i < SingletonMono<Managers>.I.MailMgr.randomBoxPost.Count; i++)
				{
					if(nIndex == SingletonMono<Managers>.I.MailMgr.randomBoxPost[i].Index)
					{
						// isRandom becomes 1 only for the two card package reward types; every
						// other post sends 0.
						if(SingletonMono<Managers>.I.MailMgr.randomBoxPost[i].Gift.rewardType == EUtil.RewardType.CardPackageItem1_3
							|| SingletonMono<Managers>.I.MailMgr.randomBoxPost[i].Gift.rewardType == EUtil.RewardType.CardPackageItem2_4)
						{
							isRandom = 1;
						}
						break;
					}
				}
			}
			break;
		}

		// Notices are not claimed here; the post is looked up by index and handed to the notice
		// popup.
		if(etype != EUtil.MailPostType.Notice)
		{
			SingletonMono<Managers>.I.Web.SendGetPostGift(nIndex, (EUtil.MailPostType)nSelectTab, isRandom);
		}
		else
		{
			MailManager.NoticePost post = SingletonMono<Managers>.I.MailMgr.GetNoticePost(nIndex);
			UIMailNoticePopup.SetActive(true, (EUtil.MailPostType)nSelectTab, post);
		}

	}

	/// <summary>
	/// Records the tab, disables the selected tab's button and enables the others, so the active
	/// tab cannot be clicked again. The HUD top bar gets one set of visibility flags on tab 0 and
	/// another on all other tabs.
	/// </summary>
	private void SelectBtnImage(int tab)
	{
		nSelectTab = tab;

		for (int i = 0; i < Btns.Length; ++i)
		{
			if(i == tab)
				Btns[i].GetComponent<UIButton>().isEnabled = false;
			else
				Btns[i].GetComponent<UIButton>().isEnabled = true;
		}

		if(tab == 0 )
			CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);
		else
			CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
	}
	
	#endregion
	
	#endregion

    void Update()
    {
        
    }
}
