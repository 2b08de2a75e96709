/*
 * Shows the friend screen as one panel with three tabs: Facebook friends, in-game friends, and
 * recommended friends with incoming requests. The panel is created on demand from the
 * "UI/UIFriendList" prefab and reached through the static s_inst, which OnEnable sets and
 * OnDisable clears. Start fills the labels and opens the tab chosen through SetActive. Each tab
 * rebuilds its grid rows from the shared lists in Managers.UserInfo or FaceBookMgr. Every button
 * reports back to OnBtnClick, OnFriendItemBtnClick or the Facebook handlers, which pick the action
 * from the clicked button's GameObject name and send a Web request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFriendList : MonoBehaviour {

	private const bool isFacebookLogin = false;
	
	public enum FriendTab {
		FbFriend = 0,
		GameFriend = 1,
		RecommendFriend = 2
	}
	
	public GameObject fbFriend;
	public GameObject gameFriend;
	public GameObject recommendFriend;

	public UIButton fbTab;
	public UIButton gameTab;
	public UIButton recommendTab;

	/// <summary>
	/// Tab to open. SetActive writes it before Start runs, and ChangeTab keeps it current
	/// afterwards.
	/// </summary>
	private FriendTab _tab = FriendTab.GameFriend;
	
	public enum SortType {
		First = 0,
		Last = 1
	}

	/// <summary>
	/// Sort order for game friends. False sorts by LastAcessTime ascending and true sorts
	/// descending; the SortBtn click flips it.
	/// </summary>
	private bool isLastSort = false;

	public UIPanel pPanel;
	/// <summary>
	/// pView and _listGrid belong to the Facebook list under pPanel. ChangeTab looks them up lazily
	/// the first time the Facebook tab is shown, and AllDelete and both picture coroutines depend
	/// on them.
	/// </summary>
	private UIScrollView pView;
	private UIGrid _listGrid;
	
	/// <summary>
	/// Markers put on the request buttons of the first three recommended rows while the extra quest
	/// is in progress. SetFriendQuestEnd destroys them.
	/// </summary>
	private GameObject[] QuestEffect = new GameObject[3];

	private static UIFriendList s_inst;
	
	/// <summary>
	/// Used only as the maximum shown in the count labels; nothing in this class limits the number
	/// of friends with it.
	/// </summary>
	private const int MaxFriendCount = 20;
	/// <summary>
	/// Creates the panel when none exists and attaches it under the UI root. The getter returns
	/// s_inst rather than the new object, so it relies on the new object's OnEnable having already
	/// set s_inst during Instantiate.
	/// </summary>
	private static UIFriendList Inst {
		get {
			if (s_inst == null) {
				GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIFriendList", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				go.name = "UIFriendList";
					
				CFunc.UIChildAttach(go);
				go.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				go.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Registers this object as the single instance that the static methods use.
	/// </summary>
	void OnEnable ()
	{
		s_inst = this;
	}

	/// <summary>
	/// Restores the top bar flags, which Start changed, and clears the instance so GetActive
	/// reports false and Inst builds a fresh panel next time.
	/// </summary>
	void OnDisable () {
		CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);	// 탑에 값 설정
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Returns false when no panel exists, so callers don't have to check for null.
	/// </summary>
	public static bool GetActive() {
		if(s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the removed rows still sit in the grid's
	/// transform during the current frame.
	/// </summary>
	void AllDelete() {
		if(_listGrid) {
			foreach(Transform child in _listGrid.transform) {
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Opening an existing panel only changes _tab. The visible tab switches only when ChangeTab
	/// runs, and Start has already run by then. Closing deactivates the panel first, so OnDisable
	/// resets the top bar and clears s_inst, and then destroys it.
	/// </summary>
	public static void SetActive(bool bActive, FriendTab tab) {
		if (bActive == true) {
			UIFriendList act = Inst;
			act._tab = tab;
		} else {
			UIFriendList act = s_inst;
			if (act) {
				if(act.gameObject.activeSelf) act.gameObject.SetActive(false);
				Destroy(act.gameObject);
			}
		}
	}

	
	public static UIFriendList GetInst () {
		return s_inst;	
	}

	/// <summary>
	/// Start runs after SetActive has set _tab, so ChangeTab opens the requested tab. The order
	/// InitString, then ChangeTab, matters because the tab setup overwrites the count labels that
	/// InitString filled.
	/// </summary>
	void Start ()
	{
		//초기화
		CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);	// 탑에 값 설정
		
		// Shows the friend-add tutorial popup for as long as the Login tutorial step is not marked
		// clear.
		if(!SingletonMono<Managers>.I.Tutorial.GetTutorialClear((int)EUtil.TutorialClear.Login))
		{
			UITutorialPopup.SetActive(true, EUtil.TutorialIndex.FriendAdd, LangData.Get("Text_230"));
		}
		
		InitString();
		ChangeTab(_tab);
		 
		// A find result that is still pending is shown again in UIFriendFind as soon as the list
		// opens.
		if(CFunc.tempFindResultInfo != null)
		{
			UIFriendFind.SetActive(true, CFunc.tempFindResultInfo, EUtil.FindUserType.Friend);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Fills every static label from LangData. Both count labels start at the current game friend
	/// count out of MaxFriendCount, for example "3" and "20". Text_1244 is formatted with those two
	/// values and Text_234 with zero.
	/// </summary>
	void InitString () {
		fbTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_231");
		recommendTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_232");
		gameTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_233");

		Transform fbTop = fbFriend.transform.FindChild("FriendCountBar");
		fbTop.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_231");
		fbTop.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_234"), 0);
		fbTop.FindChild("InviteBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_235");

		Transform gameTop = gameFriend.transform.FindChild("Top");
		gameTop.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_233");
		int nowCount = SingletonMono<Managers>.I.UserInfo.GameFriends.Count;
		int maxCount = MaxFriendCount;
		gameTop.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1244"), nowCount, maxCount);
		Transform gameBottom = gameFriend.transform.FindChild("Bottom");
		gameBottom.FindChild("AllGiftBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_238");
		gameBottom.FindChild("SortBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_239");
		gameBottom.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_991");

		Transform recommendTop = recommendFriend.transform.FindChild("Top");
		recommendTop.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_233");
		recommendTop.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1244"), nowCount, maxCount);
		recommendFriend.transform.FindChild("TitleTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_240");
		recommendFriend.transform.FindChild("Bottom").FindChild("TitleBottom").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_241");
		recommendFriend.transform.FindChild("TitleMiddle").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_232");
		recommendFriend.transform.FindChild("Bottom").FindChild("FindBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_242");
		recommendFriend.transform.FindChild("Bottom").FindChild("FindInput").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_243");
	
		fbFriend.transform.FindChild("FBLoginBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_237");

		// For Google, GameCenter and Guest logins, the Facebook tab button component itself is
		// turned off. This is separate from the isEnabled flag that ChangeTab sets.
		if(CFunc.GetOption().etcData.LoginType == EUtil.SDKType.GoogleLogin || CFunc.GetOption().etcData.LoginType == EUtil.SDKType.GameCenter || CFunc.GetOption().etcData.LoginType == EUtil.SDKType.Guest)
		{
			fbTab.enabled = false;
		}
		else
		{
			fbTab.enabled = true;
		}
	}

	/// <summary>
	/// Activates only the chosen tab's panel and greys out the chosen tab's button so that it can't
	/// be pressed again. It also records the tab in the UI manager, then builds the tab's contents.
	/// </summary>
	void ChangeTab (FriendTab tab) {
		_tab = tab;	
		CFunc.GetUICM().CurrentFriendTab = tab;
		
		gameFriend.SetActive(tab == FriendTab.GameFriend);
		fbFriend.SetActive(tab == FriendTab.FbFriend);
		recommendFriend.SetActive(tab == FriendTab.RecommendFriend);
		
		gameTab.isEnabled = !(tab == FriendTab.GameFriend);
		fbTab.isEnabled = !(tab == FriendTab.FbFriend);
		recommendTab.isEnabled = !(tab == FriendTab.RecommendFriend);
		
		switch (tab) {
		case FriendTab.FbFriend:
			if(_listGrid == null) {
				_listGrid = pPanel.GetComponentInChildren<UIGrid>();
			}
			if(pView == null) {
				pView = pPanel.GetComponent<UIScrollView>();
			}
			
			// Without a Facebook login, only the login button shows and the count bar is hidden.
			// LoadFacebookFriend reverses both.
			if(!CFunc.IsFacebookLogined) {
				fbFriend.transform.FindChild("FBLoginBtn").gameObject.SetActive(true);
				fbFriend.transform.FindChild("FriendCountBar").gameObject.SetActive(false);
			}
			else
			{
				LoadFacebookFriend();
			}
			break;
		case FriendTab.GameFriend:
			SettingGameFriendTab();
			break;
		case FriendTab.RecommendFriend:
			SettingRecommendTab();
			SettingRequestTab();
			break;
		}
	}

	/// <summary>
	/// On the first load it asks FaceBookMgr for the friends and starts LoadBeforePic, which waits
	/// for the list and downloads the photos. Later loads use LoadAfterPic, which reuses the cached
	/// textures.
	/// </summary>
	public void LoadFacebookFriend () {
		fbFriend.transform.FindChild("FBLoginBtn").gameObject.SetActive(false);
		fbFriend.transform.FindChild("FriendCountBar").gameObject.SetActive(true);
		
		if(SingletonMono<Managers>.I.FaceBookMgr.isGetFriend == false) {
			SingletonMono<Managers>.I.FaceBookMgr.LoadGameFriend();
			if (CFunc.IsFacebookLogined) {
				StartCoroutine(LoadBeforePic());
			}
		}
		else {
			if(CFunc.IsFacebookLogined) {
				StartCoroutine(LoadAfterPic());
			}
		}
	}

	/// <summary>
	/// Sorts the shared GameFriends list in place, so the order also persists for other users of
	/// that list. It then rebuilds one row per friend.
	/// </summary>
	public void SettingGameFriendTab () {
		Transform countBar = gameFriend.transform.FindChild("Top");
		countBar.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1244"), SingletonMono<Managers>.I.UserInfo.GameFriends.Count, MaxFriendCount);
		
		if(isLastSort) {
			// Descending order: for times 5, 9 and 2 the list becomes 9, 5, 2.
			SingletonMono<Managers>.I.UserInfo.GameFriends.Sort(delegate(UserManager.FriendInfo f1, UserManager.FriendInfo f2) {return f1.LastAcessTime > f2.LastAcessTime ? -1 : (f1.LastAcessTime < f2.LastAcessTime ? 1 : 0);});
		}
		else {
			SingletonMono<Managers>.I.UserInfo.GameFriends.Sort(delegate(UserManager.FriendInfo f1, UserManager.FriendInfo f2) {return f1.LastAcessTime < f2.LastAcessTime ? -1 : (f1.LastAcessTime > f2.LastAcessTime ? 1 : 0);});
		}
		
		// Grid에 itemdata를 바탕으로 상자생성
		UIPanel listGrid = gameFriend.transform.FindChild("ScrollView").GetComponent<UIPanel>();
		UIGrid listContainsGrid = listGrid.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		// Removes rows backwards because each DestroyImmediate detaches a child and shifts the
		// later indices. An immediate destroy is needed so that Reposition below doesn't lay out
		// the old rows.
		for(int i = listContainsGrid.transform.childCount - 1; i >=0; --i) {
			DestroyImmediate(listContainsGrid.transform.GetChild(i).gameObject);
		}
		
		for(int i = 0; i < SingletonMono<Managers>.I.UserInfo.GameFriends.Count; ++i) {
			UserManager.FriendInfo myFriend = SingletonMono<Managers>.I.UserInfo.GameFriends[i];
			GameObject cellPrefab = Instantiate(Resources.Load("UI/UIFriendItem")) as GameObject;
			cellPrefab.name = i.ToString ();
			cellPrefab.transform.parent = listContainsGrid.transform;
			cellPrefab.transform.localPosition = Vector3.zero;
			cellPrefab.transform.localScale = Vector3.one;
			// Each row gets this GameObject and the method name OnFriendItemBtnClick, the handler
			// that takes an AccountID.
			cellPrefab.transform.GetComponent<UIFriendItem>().Init(UIFriendItem.FriendItemType.Game, myFriend, gameObject, "OnFriendItemBtnClick");
		}
		
		listContainsGrid.Reposition();
		listGrid.GetComponent<UIScrollView>().ResetPosition();
		listGrid.Refresh();
	}

	/// <summary>
	/// Rebuilds the incoming request list inside the recommend tab. Its count label still shows the
	/// game friend count.
	/// </summary>
	public void SettingRequestTab () {
		Transform countBar = recommendFriend.transform.FindChild("Top");
		countBar.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1244"), SingletonMono<Managers>.I.UserInfo.GameFriends.Count, MaxFriendCount);
		// Grid에 itemdata를 바탕으로 상자생성
		UIPanel listGrid = recommendFriend.transform.FindChild("RequestScrollView").GetComponent<UIPanel>();
		UIGrid listContainsGrid = listGrid.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		for(int i = listContainsGrid.transform.childCount - 1; i >=0; --i) {
			DestroyImmediate(listContainsGrid.transform.GetChild(i).gameObject);
		}
		
		for(int i = 0; i < SingletonMono<Managers>.I.UserInfo.RequestFriends.Count; ++i) {
			UserManager.FriendInfo myFriend = SingletonMono<Managers>.I.UserInfo.RequestFriends[i];
			GameObject cellPrefab = Instantiate(Resources.Load("UI/UIFriendItem")) as GameObject;
			cellPrefab.name = i.ToString ();
			cellPrefab.transform.parent = listContainsGrid.transform;
			cellPrefab.transform.localPosition = Vector3.zero;
			cellPrefab.transform.localScale = Vector3.one;
			cellPrefab.transform.GetComponent<UIFriendItem>().Init(UIFriendItem.FriendItemType.Request, myFriend, gameObject, "OnFriendItemBtnClick");
		}
		
		listContainsGrid.Reposition();
		listGrid.GetComponent<UIScrollView>().ResetPosition();
		listGrid.Refresh();
	}

	public void SettingRecommendTab () {
		
		// Grid에 itemdata를 바탕으로 상자생성
		UIPanel listGrid = recommendFriend.transform.FindChild("RecommendScrollView").GetComponent<UIPanel>();
		UIGrid listContainsGrid = listGrid.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		for(int i = listContainsGrid.transform.childCount - 1; i >=0; --i) {
			DestroyImmediate(listContainsGrid.transform.GetChild(i).gameObject);
		}
		
		// True while the friend extra quest is in progress. OnFriendItemBtnClick uses the same
		// check to finish the quest on a request.
		bool isEnd = SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest();
		
		for(int i = 0; i < SingletonMono<Managers>.I.UserInfo.RecommendFriends.Count; ++i) {
			UserManager.FriendInfo myFriend = SingletonMono<Managers>.I.UserInfo.RecommendFriends[i];
			GameObject cellPrefab = Instantiate(Resources.Load("UI/UIFriendItem")) as GameObject;
			cellPrefab.name = i.ToString ();
			cellPrefab.transform.parent = listContainsGrid.transform;
			cellPrefab.transform.localPosition = Vector3.zero;
			cellPrefab.transform.localScale = Vector3.one;
			
			if (isEnd) {
				// Only rows 0 to 2 get a marker. With fewer than three recommendations, the
				// remaining QuestEffect slots keep whatever they held before.
				if(i == 0 || i == 1 || i == 2) {
					QuestEffect[i] = Instantiate(Resources.Load("UI/UIQuestTarget")) as GameObject;
					QuestEffect[i].transform.parent = cellPrefab.transform.FindChild("RecommendBtns").FindChild("RequestBtn");
					QuestEffect[i].transform.localPosition = Vector3.zero;
					QuestEffect[i].transform.localScale = Vector3.one;
				}
			}
			
			cellPrefab.transform.GetComponent<UIFriendItem>().Init(UIFriendItem.FriendItemType.Recommend, myFriend, gameObject, "OnFriendItemBtnClick");
		}
		
		listContainsGrid.Reposition();
		listGrid.GetComponent<UIScrollView>().ResetPosition();
		listGrid.Refresh();
		
		// Scrolling stays off while the quest runs. SetFriendQuestEnd turns it back on.
		if (isEnd) {
			listGrid.GetComponent<UIScrollView>().enabled = false;
		}
	}

	/// <summary>
	/// Dispatches on the clicked button's GameObject name, so these strings must match the names in
	/// the prefab.
	/// </summary>
	public void OnBtnClick () {
		if (UIButton.current.name.Equals("InviteBtn")) {
			SingletonMono<Managers>.I.FaceBookMgr.FriendInvite();
		}
		else if (UIButton.current.name.Equals("FBLoginBtn")) {
			SingletonMono<Managers>.I.FaceBookMgr.Login(false);
		}
		else if (UIButton.current.name.Equals("SortBtn")) {
			isLastSort = !isLastSort;
			Transform sortTriangle = gameFriend.transform.FindChild("Bottom").FindChild("SortBtn").FindChild("Triangle");
			// Rotates the triangle 180 degrees for ascending order and 0 degrees for descending
			// order.
			float value = (isLastSort == false) ? 180 : 0;
			sortTriangle.localRotation = Quaternion.Euler(new Vector3(0,0,value));
			SettingGameFriendTab();
		}
		else if (UIButton.current.name.Equals("AllGiftBtn")) {
			// Sends the gift-to-all request only if at least one game friend has exactly zero
			// GiftRemainSecond left; otherwise the click does nothing.
			bool bReady = false;
			for(int i = 0; i < SingletonMono<Managers>.I.UserInfo.GameFriends.Count; ++i) {
				if(SingletonMono<Managers>.I.UserInfo.GameFriends[i].GiftRemainSecond == 0d){
					bReady = true;
					break;
				}
			}
			
			if(bReady) {
				SingletonMono<Managers>.I.Web.SendGiftFriendAll();
			}
		}
		else if (UIButton.current.name.Equals("FindBtn")) {
			UIInput friendidInput = recommendFriend.transform.FindChild("Bottom").FindChild("FindInput").GetComponent<UIInput>();
			
			// An empty input is ignored. Input containing special text shows a popup and sends no
			// search.
			if(friendidInput.value != string.Empty)
			{
				if (CFunc.IsContainsSpecialText(friendidInput.value) == true)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"), delegate (bool result) {return;});
					return;
				}
				
				SingletonMono<Managers>.I.Web.SendFindFriend(friendidInput.value, EUtil.FindUserType.Friend);
			}
		}
		else if (UIButton.current.name.Equals("FBTab")) {
			ChangeTab(FriendTab.FbFriend);
		}
		else if (UIButton.current.name.Equals("GameTab")) {
			ChangeTab(FriendTab.GameFriend);
		}
		else if (UIButton.current.name.Equals("RecommendTab")) {
			ChangeTab(FriendTab.RecommendFriend);
		}
	}
	
	/// <summary>
	/// Marks the extra quest as won and ended and flags the battle manager as a quest. It then
	/// re-enables the scroll view and removes the three markers.
	/// </summary>
	public void SetFriendQuestEnd () {
		UIMsgLabel.SetActive(true, LangData.Get("Text_244"));
		SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Victory;
		SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;
		
		SingletonMono<Managers>.I.Battle.IsQuest = true;
		UIPanel listGrid = recommendFriend.transform.FindChild("RecommendScrollView").GetComponent<UIPanel>();
		listGrid.GetComponent<UIScrollView>().enabled = true;
		for (int i = 0; i < 3; ++i) {
			Destroy(QuestEffect[i]);
		}
	}
	
	/// <summary>
	/// Rows report here with their AccountID, and the clicked button's name picks the request. Info
	/// and gift go out at once; delete, accept and reject first ask for confirmation in a YesNo
	/// popup.
	/// </summary>
	public void OnFriendItemBtnClick (int AccountID) {
		if (UIButton.current.name.Equals("InfoBtn")) {
			SingletonMono<Managers>.I.Web.SendOtherDeckInfo(AccountID, EUtil.ReqUserInfoType.UserInfo, 0); // AccountID를 던져야함, 해당 유저 정보 요청
		}
		else if (UIButton.current.name.Equals("RequestBtn")) {
			
			// The quest is closed before the add request is sent, so the quest ends on the first
			// request made during it.
			if (SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest() == true) {
				SetFriendQuestEnd();
			}
			SingletonMono<Managers>.I.Web.SendRequestAddFriend(AccountID);
		}
		else if (UIButton.current.name.Equals("GiftBtn")) {
			SingletonMono<Managers>.I.Web.SendGiftFriend(AccountID);
		}
		else if (UIButton.current.name.Equals("DelBtn")) {
			// When deletion isn't allowed, a notice popup appears and no confirmation is offered.
			if(!SingletonMono<Managers>.I.UserInfo.IsCanDeleteFriend){
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_992"), delegate (bool result) {return;});
				return;
			}
			
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get("Text_245"), LangData.Get("Text_246"),
				                         delegate (bool result) {
											if(result) {
												// 요청처리
												SingletonMono<Managers>.I.Web.SendDelFriend(AccountID);
											}
											return;
										});
		}
		else if (UIButton.current.name.Equals("AceptBtn")) {
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None,
				                         LangData.Get("Text_247"), LangData.Get("Text_248"),
				                         delegate (bool result) {
											if(result) {
												SingletonMono<Managers>.I.Web.SendAcceptFriend(AccountID);
											}
											return;
										});
		}
		else if (UIButton.current.name.Equals("RejectBtn")) {
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None,
				                         LangData.Get("Text_249"), LangData.Get("Text_250"),
				                         delegate (bool result) {
											if(result) {
												SingletonMono<Managers>.I.Web.SendRejectFriend(AccountID);
											}
											return;
										});
		}
	}

	public void OnSubmit()
	{
	}

	/// <summary>
	/// Replaces the FriendInfo of the first game-tab row with a matching AccountID. The local
	/// _listGrid here is the game grid, not the Facebook grid field. If no row matches, nothing
	/// changes.
	/// </summary>
	public void RefreshFriendGiftTime(UserManager.FriendInfo fInfo) {
		Transform _listGrid = gameFriend.transform.FindChild("ScrollView").FindChild("Grid");
		foreach(Transform child in _listGrid) {
			UIFriendItem couple = child.GetComponent<UIFriendItem>();
			if(couple.FriendInfo.AccountID == fInfo.AccountID) {
				couple.FriendInfo = fInfo;
				break;
			}
		}
	}

	/// <summary>
	/// Until FaceBookMgr has the friend list, this polls every 0.5 seconds by starting a new copy
	/// of itself. Once the list is in, it builds the rows, lays them out, reports the list to the
	/// server, and then downloads each photo.
	/// </summary>
	private IEnumerator LoadBeforePic() {

		if(SingletonMono<Managers>.I.FaceBookMgr.isGetFriend) {
			AllDelete();
			UILoading.SetActive(true, 1);
			
			Transform countBar = fbFriend.transform.FindChild("FriendCountBar");
			countBar.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_234"), SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB.Count);
			
			for(int i = 0; i < SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB.Count; ++i) {
				
				FBManager.FBFriend f = SingletonMono<Managers>.I.FaceBookMgr.GetFriend(i);
				if(f == null) {
					continue;
				}
				
				GameObject go = Instantiate(Resources.Load("UI/UIFBFriendItem")) as GameObject;
				go.GetComponent<UIFBFriendItem>().Set(f);
				
				// Rows are named by the friend's index. OnInfoBtnClick, OnGiftBtnClick and the
				// photo loop below parse this name back into an int for GetFriend.
				go.name = f.index.ToString();
				go.transform.parent = _listGrid.transform;
				go.transform.localScale = Vector3.one;
				go.GetComponent<UIDragScrollView>().scrollView = pView;
				
				go.transform.FindChild("Name").GetComponent<UILabel>().text = f.name.ToString();
				
				//Check Button Setting
				EventDelegate e;
				
				e = new EventDelegate(this, "OnInfoBtnClick");
				go.transform.FindChild("RequestBtns").FindChild("InfoBtn").GetComponent<UIButton>().onClick.Add(e);
				
				e = new EventDelegate(this, "OnGiftBtnClick");
				go.transform.FindChild("RequestBtns").FindChild("GiftBtn").GetComponent<UIButton>().onClick.Add(e);
				
				//추가
				_listGrid.Reposition();
			}
			
			// Waiting a frame lets the new rows settle before the grid and scroll view are laid
			// out again.
			yield return new WaitForEndOfFrame();
			
			_listGrid.Reposition();
			pView.ResetPosition();
			pPanel.Refresh();
			
			yield return new WaitForEndOfFrame();
			
			UILoading.SetActive(false, 0);
			SingletonMono<Managers>.I.Web.SendFriendListFacebook();

			if(_listGrid) {
				foreach(Transform item in _listGrid.transform) {
					
					// Photos download one at a time, with each WWW awaited before the next starts.
					// The texture is stored in f.tex so that LoadAfterPic can reuse it without
					// downloading again.
					FBManager.FBFriend f = SingletonMono<Managers>.I.FaceBookMgr.GetFriend(int.Parse(item.name));
					
					Texture2D textFb2 = new Texture2D(128, 128, TextureFormat.DXT1, false);
					
					WWW url = new WWW(f.photoUrl);
					yield return url;
					url.LoadImageIntoTexture(textFb2);
					
					item.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = textFb2;
					f.tex = textFb2;
				}
			}
		}
		else {
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(LoadBeforePic());
		}
	}

	/// <summary>
	/// Rebuilds the Facebook rows from the cached friends and textures with no downloads. It sends
	/// the list to the server before waiting for layout.
	/// </summary>
	private IEnumerator LoadAfterPic() {
		
		AllDelete();
		UILoading.SetActive(true, 1);
		
		Transform countBar = fbFriend.transform.FindChild("FriendCountBar");
		countBar.FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_234"), SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB.Count);

		for(int i = 0; i < SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB.Count; ++i) {
			
			FBManager.FBFriend f = SingletonMono<Managers>.I.FaceBookMgr.GetFriend(i);
			if(f == null) {
				continue;
			}
			
			GameObject go = Instantiate(Resources.Load("UI/UIFBFriendItem")) as GameObject;
			go.GetComponent<UIFBFriendItem>().Set(f);
			
			go.name = f.index.ToString();
			go.transform.parent = _listGrid.transform;
			go.transform.localScale = Vector3.one;
			go.GetComponent<UIDragScrollView>().scrollView = pView;
			
			go.transform.FindChild("Name").GetComponent<UILabel>().text = f.name.ToString();
			go.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = f.tex;
			
			//Check Button Setting
			EventDelegate e;
			
			e = new EventDelegate(this, "OnInfoBtnClick");
			go.transform.FindChild("RequestBtns").FindChild("InfoBtn").GetComponent<UIButton>().onClick.Add(e);
			
			e = new EventDelegate(this, "OnGiftBtnClick");
			go.transform.FindChild("RequestBtns").FindChild("GiftBtn").GetComponent<UIButton>().onClick.Add(e);
			
			//추가
			_listGrid.Reposition();
		}
		
		SingletonMono<Managers>.I.Web.SendFriendListFacebook();
		
		yield return new WaitForEndOfFrame();
		
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh();
		
		yield return new WaitForEndOfFrame();
		
		UILoading.SetActive(false, 0);
	}
	
	/// <summary>
	/// The clicked button sits under RequestBtns inside the row, so parent.parent is the row, whose
	/// name is the friend index.
	/// </summary>
	public void OnInfoBtnClick() {
		Debug.Log ("OnInfoBtnClick ==> "+ UIButton.current.transform.parent.parent.name);
		int listNo = int.Parse(UIButton.current.transform.parent.parent.name);
		FBManager.FBFriend f = SingletonMono<Managers>.I.FaceBookMgr.GetFriend(listNo);
		
		SingletonMono<Managers>.I.Web.SendFBOtherDeckInfo(f.id, EUtil.ReqUserInfoType.UserInfo, 0);
	}
	
	/// <summary>
	/// Looks the friend up by the row index and logs an error when the friend isn't found.
	/// Otherwise it sends the gift using the friend's Facebook id.
	/// </summary>
	public void OnGiftBtnClick() {
		int listNo = int.Parse(UIButton.current.transform.parent.parent.name);
		Debug.Log ("OnGiftBtnClick ==> " + listNo);
		
		
		// Index로 검색
		FBManager.FBFriend f = SingletonMono<Managers>.I.FaceBookMgr.GetFriend(listNo);
		if(f == null) {
			Debug.LogError("Not Find FaceBook Friend !!!");
			return;
		}
		
		SingletonMono<Managers>.I.Web.SendGiftFriendFacebook(f.id);
	}
}
