/*
 * Shows a guild ranking window. A single live instance is loaded from a Resources prefab on
 * demand. It fills a header with the player's own guild row when they belong to a guild, four
 * league tabs, and a scrolling list with one row per entry in the guild manager's RankingGuilds.
 * The static SetActive creates the window through Inst or destroys the current one, while OnEnable
 * and OnDisable keep s_inst pointing at the enabled instance. Start lays out the header,
 * highlights league 0 and calls SetInitData, whose coroutine rebuilds the list. Tab clicks send a
 * league ranking request, and row clicks request a guild's details by the index stored in the
 * row's name.
 */
using UnityEngine;
using System.Collections;

public class UIGuildRankingList : MonoBehaviour {

	/// <summary>
	/// Holds the enabled instance. It is set only in OnEnable and cleared in OnDisable, so it is
	/// null whenever the window is inactive or destroyed.
	/// </summary>
	private static UIGuildRankingList s_inst = null;
	public UIPanel pPanel;
	
	private Transform Top1;
	private Transform Top2;
	private Transform Top3;
	
	private UIScrollView pView;
	private UIGrid _listGrid;
	
	private int SelectNum = -1;
	/// <summary>
	/// Local positions for the ones-digit sprite num2 in list rows: vOne when the rank is a single
	/// digit, vTwo when a tens-digit sprite num1 sits before it. vMyOne and vMyTwo do the same for
	/// the player's own guild row.
	/// </summary>
	private Vector3 vTwo = new Vector3(-185f, 7f, 0);
	private Vector3 vOne = new Vector3(-197f, 7f, 0);
	
	private Vector3 vMyTwo = new Vector3(-179f, 7f, 0);
	private Vector3 vMyOne = new Vector3(-186f, 7f, 0);
	
	/// <summary>
	/// League tab highlighted in Start; the tab clicks pass their own number to SetSelectLeague
	/// directly.
	/// </summary>
	private int SelectLeague = 0;
	
	/// <summary>
	/// Local positions for the league tab block Top3: TopPos1 when the own guild row Top2 is shown,
	/// and TopPos2, 90 units higher, when it is hidden.
	/// </summary>
	private Vector3 TopPos1 = new Vector3(0,0,0);
	private Vector3 TopPos2 = new Vector3(0,90,0);
	
	/// <summary>
	/// Set after a tab sends a ranking request and never cleared inside this class, so further tab
	/// clicks are ignored until something sets ClickCheck back to false.
	/// </summary>
	private bool _ClickCheck = false;
	
	/// <summary>
	/// Name of the last tab that sent a request; clicking that same tab again sends nothing. It
	/// starts empty, so the first click on any tab, including the already highlighted 0Btn, goes
	/// through.
	/// </summary>
	private string szBtn = string.Empty;

	public bool ClickCheck 
	{
		get { return _ClickCheck;}
		set { _ClickCheck = value;}
	}

	static private UIGuildRankingList Inst
	{
		// The getter does not assign s_inst itself. Unity runs OnEnable on an active instantiated
		// object during Instantiate, and that call sets s_inst before it is returned here.
		get 
		{
			if (null == s_inst)
			{
				GameObject gObj = GameObject.Instantiate(Resources.Load("UI/UIGuildRankingList", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				gObj.name = "UIGuildRankingList";
				gObj.UIChildAttach();
				gObj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				gObj.gameObject.transform.localScale = Vector3.one;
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
		// Clearing s_inst here makes GetActive return false and GetInst return null for a disabled
		// window.
		s_inst = null;

		Resources.UnloadUnusedAssets();
	}
	static public UIGuildRankingList GetInst()
	{
		return s_inst;
	}

	static public bool GetActive()
	{
		if(null == s_inst) return false;

		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Destroy is deferred until later in the frame, so the old rows remain children of the grid
	/// for now. The end-of-frame wait before Reposition in SetGuildRankingList lets them be gone
	/// before layout.
	/// </summary>
	void AllDelete()
	{
		if (_listGrid)
		{
			foreach (Transform child in _listGrid.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}
	
	void Start () 
	{
	
		Top1 = transform.FindChild("Top").FindChild("Top1");
		Top1.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_378");
		Top1.FindChild("text1").GetComponent<UILabel>().text = LangData.Get("Text_379") + " 12" + LangData.Get("Text_272");
		Top1.FindChild("text2").GetComponent<UILabel>().text = "2015.6.18 ~ 2015.7.13";
		Top1.FindChild("text3").GetComponent<UILabel>().text = LangData.Get("Text_380");
		
		Top1.FindChild("rewardBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_67");
		
		Top2 = transform.FindChild("Top").FindChild("Top2");
		Top3 = transform.FindChild("Top").FindChild("Top3");	
		
		// The own guild row Top2 is filled only when the player is in a guild. In that case Top3
		// stays at TopPos1 and the list panel gets the shorter clip area.
		if( SingletonMono<Managers>.I.UserInfo.IsGuild )
		{
			Top2.gameObject.SetActive(true);
			
			Top3.localPosition = TopPos1;
			
			GuildManager.GuildInfo MyGuildInfo = SingletonMono<Managers>.I.Guild.MyGuild;

			Top2.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_381");

			Transform RankInfo = Top2.FindChild("RankInfo");
			
			RankInfo.FindChild("name").GetComponent<UILabel>().text = MyGuildInfo.Name;
			RankInfo.FindChild("countLabel").GetComponent<UILabel>().text = LangData.Get("Text_364");
			RankInfo.FindChild("count").GetComponent<UILabel>().text = MyGuildInfo.CurrentUser.ToString() +"/"+ MyGuildInfo.MaxUser.ToString();


			RankInfo.FindChild("score").gameObject.SetActive(true);
			RankInfo.FindChild("t").gameObject.SetActive(true);
			RankInfo.FindChild("score").GetComponent<UILabel>().text = MyGuildInfo.GuildPower.ToString();

			Texture texture = null;
			
			texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + MyGuildInfo.MarkA );
				
			if( texture )
				RankInfo.FindChild("g1").GetComponent<UITexture>().mainTexture = texture;

			texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + MyGuildInfo.MarkB );
			
			if( texture )
				RankInfo.FindChild("g2").GetComponent<UITexture>().mainTexture = texture;

			EventDelegate EventDelegate = new EventDelegate();
			EventDelegate.Set(this, "OnMyGuildBtnClick");
			RankInfo.GetComponent<UIButton>().onClick.Add(EventDelegate);	

			RankInfo.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark( MyGuildInfo.BeforeSeasonLeague );

			// Ranks 0 to 9 use a single sprite named by the digit. Otherwise the first two
			// characters of the number pick the sprites: the tens digit gets the _w suffix, and
			// the ones digit gets it only when it is 1, 2 or 3. So rank 12 shows 1_w and 2_w,
			// while rank 45 shows 4_w and 5.
			if( MyGuildInfo.CurrentRank >= 0 && MyGuildInfo.CurrentRank <= 9)
			{
				RankInfo.FindChild("num1").gameObject.SetActive(false);
				RankInfo.FindChild("num2").GetComponent<UISprite>().spriteName = MyGuildInfo.CurrentRank.ToString();
				RankInfo.FindChild("num2").localPosition = vMyOne;
			}
			else
			{
				string RankStr = MyGuildInfo.CurrentRank.ToString();
				
				RankInfo.FindChild("num1").GetComponent<UISprite>().spriteName = RankStr[0].ToString()+"_w";

				if(RankStr[1].ToString() == "1" || RankStr[1].ToString() == "2" || RankStr[1].ToString() == "3")
					RankInfo.FindChild("num2").GetComponent<UISprite>().spriteName = RankStr[1].ToString()+"_w";
				else
					RankInfo.FindChild("num2").GetComponent<UISprite>().spriteName = RankStr[1].ToString();
				
				RankInfo.FindChild("num2").localPosition = vMyTwo;
			}
			
			// Ranks 1 to 3 get medal sprites; every other rank, including 0, gets rank_00.
			if( MyGuildInfo.CurrentRank == 1 ) RankInfo.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
			else if( MyGuildInfo.CurrentRank == 2 ) RankInfo.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
			else if( MyGuildInfo.CurrentRank == 3 ) RankInfo.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
			else RankInfo.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
			
			RankInfo.FindChild("mark").GetComponent<UISprite>().spriteName = SingletonMono<Managers>.I.Guild.GetGuildListCurrentRankMark( MyGuildInfo.League );
			
			// SetRect takes centre and size. With Top2 shown, the clip area is 414 high centred at
			// -93.52, so its top edge is near 113.5. Without Top2, it is 496 high centred at -135,
			// with its top edge at 113. The top stays nearly fixed while the bottom moves from
			// about -300.5 to -383.
			pPanel.SetRect(0, -93.52f, 484, 414);

		}else
		{
			Top2.gameObject.SetActive(false);
			
			Top3.localPosition = TopPos2;
			
			pPanel.SetRect(0, -135, 484, 496);
		}

		Top3.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_382");


		Top3.FindChild("0Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_383");
		Top3.FindChild("1Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_384");
		Top3.FindChild("2Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Gold");
		Top3.FindChild("3Btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_386");
			
		SetSelectLeague(SelectLeague);
		
		// Runs last, after the header and tabs are set up, so the list is built once the layout
		// above it is decided.
		SetInitData();
	}
	
	/// <summary>
	/// Looks up the grid and scroll view inside pPanel before starting the coroutine, since every
	/// row uses both. Being public, it can be called again to rebuild the list from the current
	/// RankingGuilds.
	/// </summary>
	public void SetInitData()
	{
		_listGrid= pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();

		StartCoroutine(SetGuildRankingList());
	}
	
	/// <summary>
	/// Destroys the old rows, builds one row per RankingGuilds entry in list order, then waits for
	/// the end of the frame before laying them out.
	/// </summary>
	IEnumerator SetGuildRankingList()
	{
		AllDelete();
		
		if( SingletonMono<Managers>.I.Guild.RankingGuilds.Count < 0 )
		{
			yield break;
		}
		
		for( int i = 0 ; i < SingletonMono<Managers>.I.Guild.RankingGuilds.Count ; i ++)
		{
			GuildManager.GuildInfo Info = SingletonMono<Managers>.I.Guild.RankingGuilds[i];

			GameObject gObj = GameObject.Instantiate(Resources.Load("UI/UIGuildRankListItem")) as GameObject;
			// The row's name is the guild index; OnGuildBtnClick parses it back with int.Parse to
			// know which guild was clicked.
			gObj.name = Info.Index.ToString();
			gObj.transform.parent = _listGrid.transform;
			gObj.transform.localScale = Vector3.one;
			
			// Highlights the row of the player's own guild.
			if( SingletonMono<Managers>.I.UserInfo.IsGuild && SingletonMono<Managers>.I.UserInfo.GuildIndex == Info.Index )
			{
				gObj.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "list_2";
			}
			
			// Lets drags that start on a row scroll the list.
			gObj.GetComponent<UIDragScrollView>().scrollView = pView;
			gObj.transform.FindChild("name").GetComponent<UILabel>().text = Info.Name;
			
			gObj.transform.FindChild("countLabel").GetComponent<UILabel>().text = LangData.Get("Text_364");
			gObj.transform.FindChild("count").GetComponent<UILabel>().text = Info.CurrentUser.ToString() +"/"+ Info.MaxUser.ToString();
			
			gObj.transform.FindChild("score").gameObject.SetActive(true);
			gObj.transform.FindChild("t").gameObject.SetActive(true);
			gObj.transform.FindChild("score").GetComponent<UILabel>().text = Info.GuildPower.ToString();
			
			Texture texture = null;
			
			texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + Info.MarkA );
			
			if( texture )
				gObj.transform.FindChild("g1").GetComponent<UITexture>().mainTexture = texture;
			
			texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + Info.MarkB );
			
			if( texture )
				gObj.transform.FindChild("g2").GetComponent<UITexture>().mainTexture = texture;
			
			EventDelegate EventDelegate = new EventDelegate();
			EventDelegate.Set(this, "OnGuildBtnClick");
			gObj.GetComponent<UIButton>().onClick.Add(EventDelegate);	
			
			gObj.transform.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark( Info.BeforeSeasonLeague );
			
			if( Info.CurrentRank >= 0 && Info.CurrentRank <= 9)
			{
				gObj.transform.FindChild("num1").gameObject.SetActive(false);
				gObj.transform.FindChild("num2").GetComponent<UISprite>().spriteName = Info.CurrentRank.ToString();
				gObj.transform.FindChild("num2").localPosition = vOne;
			}
			else
			{
				string RankStr = Info.CurrentRank.ToString();
				
				gObj.transform.FindChild("num1").GetComponent<UISprite>().spriteName = RankStr[0].ToString()+"_w";
				
				if(RankStr[1].ToString() == "1" || RankStr[1].ToString() == "2" || RankStr[1].ToString() == "3")
					gObj.transform.FindChild("num2").GetComponent<UISprite>().spriteName = RankStr[1].ToString()+"_w";
				else
					gObj.transform.FindChild("num2").GetComponent<UISprite>().spriteName = RankStr[1].ToString();
				
				gObj.transform.FindChild("num2").localPosition = vTwo;
			}
			
			if( Info.CurrentRank == 1 ) gObj.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
			else if( Info.CurrentRank == 2 ) gObj.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
			else if( Info.CurrentRank == 3 ) gObj.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
			else gObj.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
		}
		
		// By the end of the frame the rows destroyed in AllDelete are gone, so Reposition lays out
		// only the new rows. ResetPosition then returns the scroll view to its starting position.
		yield return new WaitForEndOfFrame();
			
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh ();

		yield return new WaitForEndOfFrame();
		
	}

	void Update () 
	{

	}
	
	public void OnBtnClick()
	{
		// Dispatches on the name of the button that raised the click; rewardBtn does nothing here.
		if (UIButton.current.gameObject.name.Equals("rewardBtn"))
		{	
			
		}else if ( UIButton.current.gameObject.name.Equals("0Btn") )
		{
			// A tab sends a request only if no request is pending and it is not the tab that sent
			// the previous one. The tab is highlighted at once, and SendRankguild gets the league
			// type matching the tab number.
			if( !_ClickCheck && !szBtn.Equals(UIButton.current.gameObject.name))
			{
				SetSelectLeague(0);
				CFunc.GetUICM().IsDefaultRankingList = false;
				SingletonMono<Managers>.I.Web.SendRankguild(GuildManager.LeagueType.Zero,1);
				_ClickCheck = true;
				szBtn = UIButton.current.gameObject.name;
			}
			
		}else if ( UIButton.current.gameObject.name.Equals("1Btn") )
		{
			if( !_ClickCheck && !szBtn.Equals(UIButton.current.gameObject.name))
			{
				SetSelectLeague(1);	
				CFunc.GetUICM().IsDefaultRankingList = false;
				SingletonMono<Managers>.I.Web.SendRankguild(GuildManager.LeagueType.One,1);
				_ClickCheck = true;
				szBtn = UIButton.current.gameObject.name;
			}
		}else if ( UIButton.current.gameObject.name.Equals("2Btn") )
		{
			if( !_ClickCheck && !szBtn.Equals(UIButton.current.gameObject.name))
			{
				SetSelectLeague(2);
				CFunc.GetUICM().IsDefaultRankingList = false;
				SingletonMono<Managers>.I.Web.SendRankguild(GuildManager.LeagueType.Two,1);
				_ClickCheck = true;
				szBtn = UIButton.current.gameObject.name;
			}
		}else if ( UIButton.current.gameObject.name.Equals("3Btn") )
		{
			if( !_ClickCheck && !szBtn.Equals(UIButton.current.gameObject.name))
			{
				SetSelectLeague(3);
				CFunc.GetUICM().IsDefaultRankingList = false;
				SingletonMono<Managers>.I.Web.SendRankguild(GuildManager.LeagueType.Three,1);
				_ClickCheck = true;
				szBtn = UIButton.current.gameObject.name;
			}
		}
	}
	
	public void OnMyGuildBtnClick()
	{
		// Uses the player's own guild index rather than a row name. The second argument to
		// SendGetguildinfo is 3 here and 2 for list rows.
		int Index = SingletonMono<Managers>.I.Guild.MyGuild.Index;
		
		CFunc.GetUICM().SelectGuild = Index;
		
		SingletonMono<Managers>.I.Web.SendGetguildinfo(Index,3);
	}
	
	public void OnGuildBtnClick()
	{
		// UIButton.current is the clicked row, whose name holds the guild index set when the row
		// was built.
		int Index = int.Parse(UIButton.current.gameObject.name);
		
		CFunc.GetUICM().SelectGuild = Index;
		
		SingletonMono<Managers>.I.Web.SendGetguildinfo(Index,2);
	}
	
	/// <summary>
	/// With true, reading Inst creates the window if none is enabled and otherwise changes nothing.
	/// With false, deactivating first runs OnDisable at once, which clears s_inst and unloads
	/// unused assets before the deferred Destroy.
	/// </summary>
	static public void SetActive(bool bActive)
	{
		UIGuildRankingList inst = null;
		
		if ( bActive) 
		{
			inst = Inst;
		}
		else
		{
			inst = s_inst;
			
			if (inst)
			{	
				if( inst.gameObject.activeSelf ) inst.gameObject.SetActive(false);
				
				Destroy(inst.gameObject);
			}
		}
	}


	/// <summary>
	/// Resets all four tabs to their _00 sprites, then sets only the selected one to _01; any value
	/// outside 0 to 3 leaves all four unselected. Both normalSprite and the Background sprite are
	/// set, so the tab keeps its look when the button returns to its normal state.
	/// </summary>
	void SetSelectLeague( int selectL )
	{
		Top3 = transform.FindChild("Top").FindChild("Top3");	

		UIButton uibtn0 = Top3.FindChild("0Btn").GetComponent<UIButton>();
		UIButton uibtn1 = Top3.FindChild("1Btn").GetComponent<UIButton>();
		UIButton uibtn2 = Top3.FindChild("2Btn").GetComponent<UIButton>();
		UIButton uibtn3 = Top3.FindChild("3Btn").GetComponent<UIButton>();
		
		
		uibtn0.normalSprite = "button_rank_tap1_00";
		uibtn0.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap1_00";
		uibtn1.normalSprite = "button_rank_tap2_00";
		uibtn1.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap2_00";
		
		uibtn2.normalSprite = "button_rank_tap3_00";
		uibtn2.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap3_00";
		
		uibtn3.normalSprite = "button_rank_tap4_00";
		uibtn3.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap4_00";
		
		if( selectL == 0)
		{
			uibtn0.normalSprite = "button_rank_tap1_01";
			uibtn0.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap1_01";
		}else if( selectL == 1)
		{
			uibtn1.normalSprite = "button_rank_tap2_01";
			uibtn1.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap2_01";
		}else if( selectL == 2)
		{
			uibtn2.normalSprite = "button_rank_tap3_01";
			uibtn2.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap3_01";
		}else if( selectL == 3)
		{
			uibtn3.normalSprite = "button_rank_tap4_01";
			uibtn3.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "button_rank_tap4_01";
		}
		

	}
}
