/*
 * Shows one guild's details and its member list in a single NGUI window, either for the player's
 * own guild or for another guild picked by index. Open or ResetInitData sets the mode and calls
 * InitData, which fills the header from the guild data held by the shared managers and starts
 * SetGuildUserList to rebuild one row per member. Clicking a row stores that member's account ID
 * in SelectNum and shows action buttons chosen from the two members' ranks. Those buttons, and the
 * header buttons, send confirm popups and web requests. ResetGuildUserInfo runs InitData again
 * after a server result. The static s_inst, set and cleared by OnEnable and OnDisable, is how
 * other code finds the open window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGuildInfo : MonoBehaviour {

	/// <summary>
	/// The single live window; OnEnable sets it and OnDisable clears it, so it is null whenever no
	/// instance is enabled.
	/// </summary>
	private static UIGuildInfo s_inst;

	/// <summary>
	/// Never assigned in this class; InitData reads the grid and scroll view from it, so it must be
	/// set before InitData runs.
	/// </summary>
	public UIPanel pPanel;
	UIScrollView pView;
	UIGrid _listGrid;
	/// <summary>
	/// Index of the other guild passed to Open; only used when gType is Other.
	/// </summary>
	int SelectGuild = -1;
	/// <summary>
	/// Account ID of the selected member row, parsed from the row's object name, or -1 when nothing
	/// is selected.
	/// </summary>
	int SelectNum = -1;
	Transform Top;
	Transform Center;
	EUtil.GetGuildType gType;
	GuildManager.GuildInfo gInfo;

	/// <summary>
	/// Local x slots for a row's action buttons, about 59.5 apart, filled from the right: slot 0 is
	/// the rightmost, and Kick always takes it when shown.
	/// </summary>
	Vector3 vPosBtn0 = new Vector3(208.6961f,0.0f,0.0f);
	Vector3 vPosBtn1 = new Vector3(149.3434f,0.0f,0.0f);
	Vector3 vPosBtn2 = new Vector3(89.42674f,0.0f,0.0f);
	Vector3 vPosBtn3 = new Vector3(30.0f,0.0f,0.0f);

	/// <summary>
	/// Creates the window from the prefab on first use. It returns s_inst, which is only non-null
	/// if the new object's OnEnable ran during Instantiate.
	/// </summary>
	static UIGuildInfo Inst {
		get {
			if (s_inst == null) {
				GameObject gobj = (GameObject)Instantiate(Resources.Load("UI/UIGuildInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				gobj.name = "UIGuildInfo";
				CFunc.UIChildAttach(gobj);
				gobj.gameObject.transform.localPosition = new Vector3(0f,0f,0f);
				gobj.gameObject.transform.localScale = Vector3.one;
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
		// OnDisable also fires when SetActive(false) deactivates the window just before destroying
		// it, so the unused-asset unload runs on close.
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive() {
		if( s_inst == null ) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the children still count as grid members
	/// until then; SetGuildUserList waits a frame before repositioning for this reason.
	/// </summary>
	void AllDelete()
	{
		if(_listGrid)
		{
			foreach(Transform child in _listGrid.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Sets the fixed localized captions, then loads the data. Open may already have called
	/// InitData before Start, so the data can be filled twice.
	/// </summary>
	void Start () {
		Top = this.transform.FindChild("Top");
		Center = this.transform.FindChild("Center");

		Top.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_279");
		Center.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_280");

		Top.FindChild("Info").FindChild("guildpower0").GetComponent<UILabel>().text = LangData.Get("Text_281");
		Top.FindChild("Info").FindChild("nation0").GetComponent<UILabel>().text = LangData.Get("Text_282");
		Top.FindChild("Info").FindChild("cPoint0").GetComponent<UILabel>().text = LangData.Get("Text_283");
		Top.FindChild("Info").FindChild("join0").GetComponent<UILabel>().text = LangData.Get("Text_284");
		Top.FindChild("Info").FindChild("A0").GetComponent<UILabel>().text = LangData.Get("Text_285");
		Top.FindChild("Info").FindChild("m0").GetComponent<UILabel>().text = LangData.Get("Text_286");

		Top.FindChild("sBattleViewBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_251");
		Top.FindChild("MgrBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_320");

		InitData();
	}

	/// <summary>
	/// Chooses the guild to show from gType and fills the header. Top is looked up again here
	/// because Open or ResetInitData can call this before Start has assigned it. For the own guild,
	/// a missing MyGuild returns before anything is drawn. For another guild, the selected entry is
	/// used, falling back to TempGuild.
	/// </summary>
	void InitData()
	{
		Top = this.transform.FindChild("Top");
		if(gType == EUtil.GetGuildType.Other)
		{
			gInfo = SingletonMono<Managers>.I.Guild.GetSelectGuildInfo(SelectGuild);
			if(gInfo == null)
			{
				gInfo = SingletonMono<Managers>.I.Guild.TempGuild;
			}

			Top.FindChild("MgrBtn").gameObject.SetActive(false);
		}
		else if(gType == EUtil.GetGuildType.My)
		{
			gInfo = SingletonMono<Managers>.I.Guild.MyGuild;
			if(gInfo == null)
			{
				return;
			}
			// The manage button is shown when the player's account is the guild master or when the
			// guild manager reports master rights.
			if(SingletonMono<Managers>.I.UserInfo.AccountID == gInfo.MasterAccountID || SingletonMono<Managers>.I.Guild.CheckGuildMaster() == true)
			{
				Top.FindChild("MgrBtn").gameObject.SetActive(true);
			}
			else
			{
				Top.FindChild("MgrBtn").gameObject.SetActive(false);
			}
		}

		if(gInfo == null)
		{
			return;
		}

		Top = this.transform.FindChild("Top");

		Transform Info = Top.FindChild("Info");
		Texture texture = null;
		// Each mark texture is loaded by an asset name formed from a prefix plus the mark number
		// stored on the guild.
		texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "Marka" + gInfo.MarkA);
		Info.FindChild("MarkA").GetComponent<UITexture>().mainTexture = texture;
		Info.FindChild("MarkA").GetComponent<UITexture>().MakePixelPerfect();

		texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + gInfo.MarkB);
		Info.FindChild("MarkB").GetComponent<UITexture>().mainTexture = texture;
		Info.FindChild("MarkB").GetComponent<UITexture>().MakePixelPerfect();

		Info.FindChild("MarkC").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(gInfo.BeforeSeasonLeague);

		Info.FindChild("name").GetComponent<UILabel>().text = gInfo.Name;
		Info.FindChild("userCnt").GetComponent<UILabel>().text = gInfo.CurrentUser.ToString() + "/" + gInfo.MaxUser.ToString();
		Info.FindChild("guildpower1").GetComponent<UILabel>().text = gInfo.GuildPower.ToString();
		// The nation line is built from fixed localized words and constant counts, not from gInfo.
		Info.FindChild("nation1").GetComponent<UILabel>().text = LangData.Get("Text_299") + ":1 " + LangData.Get("Text_260") + "/"  + LangData.Get("Text_300") + ":3 " + LangData.Get("Text_260") + "/" + LangData.Get("Text_301") + ":2 " + LangData.Get("Text_260") ;
		// Rounds with no recorded result, e.g. CurrentRound 10 with 6 wins and 3 losses gives 1.
		// The label then reads "10 <Text_302> 6 <Text_263> 3 <Text_304> 1 <Text_306>".
		int defw = SingletonMono<Managers>.I.UserInfo.CurrentRound - (gInfo.WarWinCount + gInfo.WarLoseCount);
		Info.FindChild("cPoint1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.CurrentRound.ToString() + " " + LangData.Get("Text_302") 
																+ " " + gInfo.WarWinCount.ToString() + " " + LangData.Get("Text_263") 
																+ " " + gInfo.WarLoseCount.ToString() + " " + LangData.Get("Text_304")
																+ " " + defw.ToString() + " " + LangData.Get("Text_306");
		Info.FindChild("join1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildJoinString(gInfo.JoinConditionType);
		Info.FindChild("A1").GetComponent<UILabel>().text = gInfo.JoinCondition.ToString();
		Info.FindChild("m1").GetComponent<UILabel>().text = LangData.Get("Text_305");
		Info.FindChild("RankImg").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildBigRankMark(gInfo.League);
		Info.FindChild("RankImg").GetComponent<UISprite>().MakePixelPerfect();
		Info.FindChild("Rank0").GetComponent<UILabel>().text = gInfo.CurrentRank.ToString();
		Info.FindChild("Rank1").GetComponent<UILabel>().text = LangData.Get("Text_275");
		Info.transform.FindChild("notice").GetComponent<UILabel>().text = gInfo.Note;

		// For the own guild, gBtn becomes the leave/transfer button and the season battle view is
		// enabled. For another guild, it is a join button, enabled only while the player belongs
		// to no guild.
		if(gType == EUtil.GetGuildType.My)
		{
			Top.FindChild("gBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_322");
			Top.FindChild("sBattleViewBtn").GetComponent<UIButton>().isEnabled = true;
		}
		else
		{
			Top.FindChild("gBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_321");
			if(SingletonMono<Managers>.I.UserInfo.IsGuild)
			{
				Top.FindChild("gBtn").GetComponent<UIButton>().isEnabled = false;
			}
			else
			{
				Top.FindChild("gBtn").GetComponent<UIButton>().isEnabled = true;
			}
			Top.FindChild("sBattleViewBtn").GetComponent<UIButton>().isEnabled = false;
		}
		
		// Grid and scroll view must be set before the coroutine starts, because it runs up to its
		// first yield synchronously and uses both.
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();

		StartCoroutine(SetGuildUserList());

	}

	public void ResetInitData(EUtil.GetGuildType _g)
	{
		gType = _g;
		InitData();
	}

	/// <summary>
	/// Rebuilds the member rows. It resolves gInfo again the same way InitData does, so the list
	/// follows the current manager data.
	/// </summary>
	IEnumerator SetGuildUserList()
	{	
		AllDelete();

		if(gType == EUtil.GetGuildType.Other)
		{
			gInfo = SingletonMono<Managers>.I.Guild.GetSelectGuildInfo(SelectGuild);
			if(gInfo == null)
			{
				gInfo = SingletonMono<Managers>.I.Guild.TempGuild;
			}
		}
		else if(gType == EUtil.GetGuildType.My)
		{
			gInfo = SingletonMono<Managers>.I.Guild.MyGuild;
	
		}
		
		if(gInfo == null)
		{
			yield break;
		}
		
		if(gInfo._guildUsers.Count < 0)
		{
			yield break;
		}
		
		int i = 0;
		for(i = 0; i < gInfo._guildUsers.Count; i++)
		{
			GuildManager.GuildUserInfo guildUserInfo = gInfo._guildUsers[i];
			// Each row is named by its member's AccountID; OnGuildBtnClick parses that name back
			// into SelectNum, and SetImageBg matches on it.
			GameObject listItemObj = Instantiate(Resources.Load("UI/UIGuildUserListItem")) as GameObject;
			listItemObj.name = guildUserInfo.AccountID.ToString();
			listItemObj.transform.parent = _listGrid.transform;
			listItemObj.transform.localScale = Vector3.one;
			listItemObj.GetComponent<UIDragScrollView>().scrollView = pView;

			UILabel number = listItemObj.transform.FindChild("num").GetComponent<UILabel>();
			number.text = (i+1).ToString();
			listItemObj.transform.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_Level") + guildUserInfo.Level + " " +guildUserInfo.NickName;
			listItemObj.transform.FindChild("j0").GetComponent<UILabel>().text = LangData.Get("Text_261");
			// Shows total wins against a fixed 20.
			listItemObj.transform.FindChild("count").GetComponent<UILabel>().text =guildUserInfo.TotalWin.ToString() + "/20";
			listItemObj.transform.FindChild("score").GetComponent<UILabel>().text = guildUserInfo.PrivateScore.ToString();
			listItemObj.transform.FindChild("position").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(guildUserInfo.Grade);
			listItemObj.transform.FindChild("Accept").GetComponent<UILabel>().text = LangData.Get("Text_323") + " : " +guildUserInfo.JoinTime;
			listItemObj.transform.FindChild("rankimg").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildUserRankImg(guildUserInfo.CurrentSeasonLeague);
			listItemObj.transform.FindChild("rankimg").GetComponent<UISprite>().MakePixelPerfect();
			// Every row starts unselected, with all four action buttons hidden. EventBtnSetting
			// only switches buttons on, so it relies on this hidden start.
			listItemObj.transform.FindChild("click").gameObject.SetActive(false);
			listItemObj.transform.FindChild("notclick").gameObject.SetActive(true);

			// NGUI binds these handlers by method name, so renaming OnGuildBtnClick or
			// OnEventBtnClick silently breaks the rows.
			EventDelegate GuildResult = new EventDelegate();
			GuildResult.Set(this, "OnGuildBtnClick");
			listItemObj.GetComponent<UIButton>().onClick.Add(GuildResult);
			
			// One delegate serves all four action buttons; OnEventBtnClick tells them apart by the
			// clicked button's name.
			EventDelegate OnEventBtnResult = new EventDelegate();
			OnEventBtnResult.Set(this, "OnEventBtnClick");
			listItemObj.transform.FindChild("InfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_221");
			listItemObj.transform.FindChild("InfoBtn").GetComponent<UIButton>().onClick.Add(OnEventBtnResult);
			listItemObj.transform.FindChild("InfoBtn").gameObject.SetActive(false);
			
			listItemObj.transform.FindChild("UpBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_324");
			listItemObj.transform.FindChild("UpBtn").GetComponent<UIButton>().onClick.Add(OnEventBtnResult);
			listItemObj.transform.FindChild("UpBtn").gameObject.SetActive(false);
			
			listItemObj.transform.FindChild("DownBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_325");
			listItemObj.transform.FindChild("DownBtn").GetComponent<UIButton>().onClick.Add(OnEventBtnResult);
			listItemObj.transform.FindChild("DownBtn").gameObject.SetActive(false);
			
			listItemObj.transform.FindChild("KickBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_326");
			listItemObj.transform.FindChild("KickBtn").GetComponent<UIButton>().onClick.Add(OnEventBtnResult);
			listItemObj.transform.FindChild("KickBtn").gameObject.SetActive(false);
			
		}
		// Waits for the end of the frame so rows destroyed by AllDelete are gone before the grid
		// lays out and the scroll view resets.
		yield return new WaitForEndOfFrame();
		_listGrid.Reposition();
		pView.ResetPosition();
		
		pPanel.Refresh();
		yield return new WaitForEndOfFrame();
	}

	void Update () {
	
	}

	/// <summary>
	/// Handles the header buttons, chosen by the clicked object's name.
	/// </summary>
	public void OnBtnClick()
	{
		if(UIButton.current.gameObject.name.Equals("gBtn"))
		{
			if(gType == EUtil.GetGuildType.Other)
			{
				// Join rules for another guild. Type No only shows a notice. Free checks the
				// member cap and the minimum duel score before asking. Accept checks only the cap
				// before asking. The popup callbacks read gInfo when the player answers, not when
				// the popup opens.
				if(gInfo.JoinConditionType == GuildManager.JoinType.No)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_328"), (bool result) => {
						return;
						}, string.Empty, string.Empty, string.Empty);
					return;
				}
				else if(gInfo.JoinConditionType == GuildManager.JoinType.Free)
				{
					if(gInfo.CurrentUser >= gInfo.MaxUser)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_329"), (bool result) => {
							return;
							}, string.Empty, string.Empty, string.Empty);
						return;
					}
					if(gInfo.JoinCondition > SingletonMono<Managers>.I.UserInfo.DuelScore)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_330"), (bool result) => {
							return;
							}, string.Empty, string.Empty, string.Empty);
						return;
					}
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_331"), (bool result) => {

						if(result)
						{
							SingletonMono<Managers>.I.Web.SendJoinguild(gInfo.Index);
						}

						return;
						}, string.Empty, string.Empty, string.Empty);
					return;
				}
				else if(gInfo.JoinConditionType == GuildManager.JoinType.Accept)
				{
					if(gInfo.CurrentUser >= gInfo.MaxUser)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_332"), (bool result) => {
							return;
							}, string.Empty, string.Empty, string.Empty);
						return;
					}
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildJoin, LangData.Get("Text_270"), LangData.Get("Text_333"), (bool result) => {

						if(result)
						{
							SingletonMono<Managers>.I.Web.SendJoinguild(gInfo.Index);
						}

						return;
						}, string.Empty, string.Empty, string.Empty);
					return;
				}
			}
			else
			{
				// A leader with other members goes to the hand-over flow instead of leaving. A
				// leader alone (CurrentUser 1), or any other rank, gets the leave confirm.
				if(SingletonMono<Managers>.I.Guild.GetGuildMyPosition() == GuildManager.GuildMyPosition.Leader && gInfo.CurrentUser > 1)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildJoin, LangData.Get("Text_327"), LangData.Get("Text_334"), (bool result) => {

						if(result)
						{						
							SingletonMono<Managers>.I.Guild.SetMasterAccrpt();
						}
						
						return;
						}, string.Empty, string.Empty, string.Empty);
					return;
				}

				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildJoin, LangData.Get("Text_327"), LangData.Get("Text_335"), (bool result) => {

					if(result)
					{						
						SingletonMono<Managers>.I.Web.SendLeaveguild();
					}
					
					return;
					}, string.Empty, string.Empty, string.Empty);
				return;
			}
		}
		else if(UIButton.current.gameObject.name.Equals("MgrBtn"))
		{
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMgr, EUtil.MainUIMode.TopMenu);
		}
		else if(UIButton.current.gameObject.name.Equals("sBattleViewBtn"))
		{
			SingletonMono<Managers>.I.Web.SendRecordseasonguildwar();
		}
	}

	/// <summary>
	/// Highlights the row whose name equals SelectIndex and hides the action buttons on all other
	/// rows. The selected row's buttons are left for the caller to lay out.
	/// </summary>
	void SetImageBg(string SelectIndex)
	{
		foreach(Transform child in _listGrid.transform)
		{
			if(child.gameObject.name.Equals(SelectIndex))
			{
				child.FindChild("click").gameObject.SetActive(true);
				child.FindChild("notclick").gameObject.SetActive(false);
			}
			else
			{
				child.FindChild("click").gameObject.SetActive(false);
				child.FindChild("notclick").gameObject.SetActive(true);
				child.FindChild("InfoBtn").gameObject.SetActive(false);
				child.FindChild("UpBtn").gameObject.SetActive(false);
				child.FindChild("DownBtn").gameObject.SetActive(false);
				child.FindChild("KickBtn").gameObject.SetActive(false);
			}
		}
	}

	public void OnGuildBtnClick()
	{
		// The row name is the member's AccountID, so int.Parse yields the account ID, not a list
		// position.
		SelectNum = int.Parse(UIButton.current.gameObject.name);

		SetImageBg(SelectNum.ToString());

		if(gType == EUtil.GetGuildType.Other)
		{
			OtherEventBtnSetting(UIButton.current.gameObject);
		}
		else if(gType == EUtil.GetGuildType.My)
		{
			EventBtnSetting(UIButton.current.gameObject);
		}
	}

	/// <summary>
	/// Viewing another guild only allows the info button, placed in the rightmost slot.
	/// </summary>
	void OtherEventBtnSetting(GameObject Obj)
	{
		Transform InfoBtn = Obj.transform.FindChild("InfoBtn");
		Transform UpBtn = Obj.transform.FindChild("UpBtn");
		Transform DownBtn = Obj.transform.FindChild("DownBtn");
		Transform KickBtn = Obj.transform.FindChild("KickBtn");
		
		UpBtn.gameObject.SetActive(false);
		DownBtn.gameObject.SetActive(false);
		KickBtn.gameObject.SetActive(false);
		InfoBtn.gameObject.SetActive(true);
		InfoBtn.transform.localPosition = vPosBtn0;
	}

	/// <summary>
	/// Shows the actions allowed by the player's rank against the selected member's rank, packing
	/// visible buttons into the right-hand slots. For example, a Leader selecting an Elite gets
	/// Kick at slot 0, Down at 1, Up at 2 and Info at 3. Pairs with no case, such as a Leader
	/// selecting a Leader, change nothing, so the row keeps whatever buttons it already had.
	/// </summary>
	void EventBtnSetting(GameObject Obj)
	{
		GuildManager.GuildMyPosition myPos = SingletonMono<Managers>.I.Guild.GetGuildMyPosition();
		// The selected member's rank is looked up by account ID in the player's own guild.
		GuildManager.GuildMyPosition otherPos = SingletonMono<Managers>.I.Guild.GetGuildPosition(SelectNum);

		Transform InfoBtn = Obj.transform.FindChild("InfoBtn");
		Transform UpBtn = Obj.transform.FindChild("UpBtn");
		Transform DownBtn = Obj.transform.FindChild("DownBtn");
		Transform KickBtn = Obj.transform.FindChild("KickBtn");

		switch(myPos)
		{
		case GuildManager.GuildMyPosition.Leader:
			if(otherPos == GuildManager.GuildMyPosition.JointLeader)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn2;
				
				DownBtn.gameObject.SetActive(true);
				DownBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
			}
			else if(otherPos == GuildManager.GuildMyPosition.Elite)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn3;
				
				UpBtn.gameObject.SetActive(true);
				UpBtn.transform.localPosition = vPosBtn2;
				
				DownBtn.gameObject.SetActive(true);
				DownBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
			}
			else if(otherPos == GuildManager.GuildMyPosition.Recon)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn2;
				
				UpBtn.gameObject.SetActive(true);
				UpBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
			}
			break;
		case GuildManager.GuildMyPosition.JointLeader:
			if(otherPos == GuildManager.GuildMyPosition.Leader || otherPos == GuildManager.GuildMyPosition.JointLeader)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn0;
			}
			else if(otherPos == GuildManager.GuildMyPosition.Elite)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn3;
				
				UpBtn.gameObject.SetActive(true);
				UpBtn.transform.localPosition = vPosBtn2;
				
				DownBtn.gameObject.SetActive(true);
				DownBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
				
			}
			else if(otherPos == GuildManager.GuildMyPosition.Recon)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn2;
				
				UpBtn.gameObject.SetActive(true);
				UpBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
			}
			break;
		case GuildManager.GuildMyPosition.Elite:
			if(otherPos == GuildManager.GuildMyPosition.Leader || otherPos == GuildManager.GuildMyPosition.JointLeader || otherPos == GuildManager.GuildMyPosition.Elite)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn0;
			}
			else if(otherPos == GuildManager.GuildMyPosition.Recon)
			{
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn2;
				
				UpBtn.gameObject.SetActive(true);
				UpBtn.transform.localPosition = vPosBtn1;
				
				KickBtn.gameObject.SetActive(true);
				KickBtn.transform.localPosition = vPosBtn0;
			}
			break;
		case GuildManager.GuildMyPosition.Recon:
				InfoBtn.gameObject.SetActive(true);
				InfoBtn.transform.localPosition = vPosBtn0;
			break;
		}
	}

	/// <summary>
	/// Main entry after the window exists: store the mode and the other guild's index, then load.
	/// </summary>
	public void Open(EUtil.GetGuildType _gType, int _SelectGuildNum)
	{
		gType = _gType;
		SelectGuild = _SelectGuildNum;
		InitData();
	}

	public static UIGuildInfo GetInst()
	{
		return s_inst;
	}

	/// <summary>
	/// Opening only creates the window and does not return it; callers use GetInst afterwards.
	/// Closing deactivates the window first, so OnDisable clears s_inst and unloads assets, then
	/// destroys it.
	/// </summary>
	public static void SetActive( bool bActive ) {
		UIGuildInfo inst = null;
		
		if( bActive ) {
			inst = Inst;
		} else {
			inst = s_inst;
			if( inst ) {
				if( inst.gameObject.activeSelf ) {
					inst.gameObject.SetActive( false );
				}
				Destroy(inst.gameObject);
			}
		}
	}

	/// <summary>
	/// A result of 0 means the selected member left the guild: the entry is removed from MyGuild,
	/// the count is lowered and the selection is cleared. Any other value only reloads. Either way,
	/// InitData rebuilds the header and list.
	/// </summary>
	public void ResetGuildUserInfo(int iResult = 1)
	{
		if(iResult == 0)
		{
			int i = 0;
			// Removes every entry whose account ID equals SelectNum. Account IDs are also row
			// names, so one match per member is expected.
			for(i = 0; i < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; i++)
			{
				if(SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i].AccountID == SelectNum)
				{
					SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Remove(SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i]);
				}
			}
			SelectNum = -1;
			SingletonMono<Managers>.I.Guild.MyGuild.CurrentUser = SingletonMono<Managers>.I.Guild.MyGuild.CurrentUser - 1;
		}
		InitData();
	}

	/// <summary>
	/// Handles the four row action buttons for the selected member. With no selection (SelectNum
	/// -1), it does nothing.
	/// </summary>
	public void OnEventBtnClick()
	{
		if(SelectNum == -1)
		{
			return;
		}

		GuildManager.GuildUserInfo gUserInfo = null;
		GuildManager.GuildMyPosition pos = GuildManager.GuildMyPosition.Recon;

		// In Other mode, the member and rank are looked up in the viewed guild. In My mode, the
		// guild manager's own-guild lookups are used.
		if(gType == EUtil.GetGuildType.Other)
		{
			gInfo = SingletonMono<Managers>.I.Guild.GetSelectGuildInfo(SelectGuild);
			if(gInfo == null)
			{
				gInfo = SingletonMono<Managers>.I.Guild.TempGuild;
			}
			
			gUserInfo = SingletonMono<Managers>.I.Guild.GetGuildUser(gInfo, SelectNum);
			pos = SingletonMono<Managers>.I.Guild.GetGuildPosition(gInfo, SelectNum);
		}
		else if(gType == EUtil.GetGuildType.My)
		{
			gUserInfo = SingletonMono<Managers>.I.Guild.GetGuildUser(SelectNum);
			pos = SingletonMono<Managers>.I.Guild.GetGuildPosition(SelectNum);

		}

		if(UIButton.current.name.Equals("InfoBtn"))
		{
			SingletonMono<Managers>.I.Web.SendOtherDeckInfo(gUserInfo.AccountID, EUtil.ReqUserInfoType.UserInfo, 0);
		}
		else if(UIButton.current.name.Equals("UpBtn"))
		{
			// Promotion and demotion move the rank one enum step, pos+1 or pos-1. EventBtnSetting
			// only shows Up or Down for ranks where that step is offered. The request uses the
			// player's own GuildIndex.
			int Pos = (int)pos + 1;
			string str = gUserInfo.NickName + " " + LangData.Get("Text_336") + " " + SingletonMono<Managers>.I.Guild.GetGuildMyPositionString((GuildManager.GuildMyPosition)Pos) + LangData.Get("Text_337");

			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildInfo, LangData.Get("Text_320"), str, (bool result) => {

				if(result)
				{						
					SingletonMono<Managers>.I.Web.SendAppointguildgrade(SingletonMono<Managers>.I.UserInfo.GuildIndex, gUserInfo.AccountID, (GuildManager.GuildMyPosition)Pos, 1);
				}
				
				return;
				}, string.Empty, string.Empty, string.Empty);

		}
		else if(UIButton.current.name.Equals("DownBtn"))
		{	
			int Pos = (int)pos - 1;
			string str = gUserInfo.NickName + " " + LangData.Get("Text_336") + " " + SingletonMono<Managers>.I.Guild.GetGuildMyPositionString((GuildManager.GuildMyPosition)Pos) + LangData.Get("Text_338");
			
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildInfo, LangData.Get("Text_320"), str, (bool result) => {

				if(result)
				{						
					SingletonMono<Managers>.I.Web.SendAppointguildgrade(SingletonMono<Managers>.I.UserInfo.GuildIndex, gUserInfo.AccountID, (GuildManager.GuildMyPosition)Pos, 1);
				}
				
			return;
			}, string.Empty, string.Empty, string.Empty);
	
		}
		else if(UIButton.current.name.Equals("KickBtn"))
		{
			// Kicking only sends the request after confirmation. The list changes later, when
			// ResetGuildUserInfo is called with the result.
			string str = gUserInfo.NickName + " " + LangData.Get("Text_336") + "\n" + LangData.Get("Text_339");
			
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.GuildInfo, LangData.Get("Text_320"), str, (bool result) => {

				if(result)
				{						
					SingletonMono<Managers>.I.Web.SendKickLeaveguild(gUserInfo.AccountID);
				}
				
				return;
				}, string.Empty, string.Empty, string.Empty);
		}
	}
}
