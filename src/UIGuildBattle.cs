/*
 * Runs the guild war screen as one on-demand instance loaded from a prefab: it shows both guilds'
 * score boards, places a 3D model and a floating info panel for each enemy member at one of 30
 * scene slots, and swaps panels by a state value. The static SetActive creates or destroys the
 * instance and hooks the daily guild battle time event; OnEnable and OnDisable keep the static
 * instance reference in step. Start caches widgets, fills fixed labels, picks the first state from
 * the user's battle info, the time phase or a pending selection, then polls the server every five
 * seconds. SetState decides which panels are shown, and RefreshBattleInfos redraws scores, models
 * and per-state boards, so most paths call them as a pair. Button clicks, slot touches and the two
 * public start methods turn user actions into server requests, popups and state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGuildBattle :MonoBehaviour
{
	/// <summary>
	/// Account ID of the enemy member shown in the player info panel, or -1 for none.
	/// SelectUserInfo sets it and InfoCloseBtn clears it; StartGameBtn and InfoBtn do nothing while
	/// it is negative.
	/// </summary>
	private int selectTargetAccountID = -1;
	/// <summary>
	/// Seconds each detail row takes to slide. WaitMoveMoreInfo waits the same time after a reverse
	/// slide, so the state changes only once the rows have slid out.
	/// </summary>
	private const float DURATION = 0.2f;

	/// <summary>
	/// Main is an alias of Default (both 0), so code that tests Default also matches Main. SetState
	/// maps each value to one set of visible panels.
	/// </summary>
	public enum BattleUIState
	{
		Default = 0,
		Main = Default,
		MoreInfo = 1,
		Reconnect = 2,
		PlayerInfo = 3,
		EndTime = 4,
	}
	
	public GameObject scoreBoard;			//	점수판
	public GameObject moreInfoBoard;		//	상세정보
	public GameObject myInfoBoard;			//	나의정보
	public GameObject reconnect;			//	재접속
	public GameObject playerInfo;			//	플레이어 정보
	/// <summary>
	/// Parent of the floating per-slot info panels, which are named by slot index ("0" to "29").
	/// LateUpdate and RefreshBattleInfos find them by that name.
	/// </summary>
	public GameObject battleInfos;			//	플레이어별 배치
	public GameObject endBattle;			//	전투 종료		
	public UILabel TimeText;				//	말풍선 텍스트
	public UILabel IngText;					//	진행중X

	private Transform MyGuildScore;			//	점수판
	private Transform EnemyGuildScore;		//	상대 점수판
	private UISprite myGuildGuage;			//	내 길드 점수
	private UILabel myGuildGuageValue;		//	내 길드 점수
	private UILabel myAttackCount;			//	내 길드 공전갯수
	private UILabel myGold;					//	내 길드 골드
	private UISprite enemyGuildGuage;		//	상대 길드 점수
	private UILabel enemyGuildGuageValue;		//	상대 길드 점수
	private UILabel enemyAttackCount;		//	상대 길드 공전갯수
	private UILabel enemyGold;				//	상대 길드 골드
	private UILabel moreInfoBtnText;		//	상세 보기 텍스트
	
	/// <summary>
	/// Scene points "Point0" to "Point29". The index is an enemy member's BlindIndex, and
	/// players[i] is parented under PlayerPos[i].
	/// </summary>
	private Transform[] PlayerPos;			//	플레이어 포지션
	/// <summary>
	/// Character model per slot, with the same index as PlayerPos. A null entry means no model, and
	/// LateUpdate skips that slot.
	/// </summary>
	private Player[] players;				//	플레이어들

	private GameObject[] playerInfos;		//	플레이어 정보창

	/// <summary>
	/// Detail rows for own members, built once on the first open. RefreshBattleInfos walks joinable
	/// members in list order to index this list, so its order must match the order the rows were
	/// built in.
	/// </summary>
	private List<GameObject> myMoreInfoItems;		// 상세정보 내 길드원 정보
	/// <summary>
	/// Enemy detail rows, added in ascending BlindIndex order. RefreshBattleInfos indexes the list
	/// directly by BlindIndex, which lines up only when the joinable enemies' BlindIndex values run
	/// 0..n-1 with no gaps.
	/// </summary>
	private List<GameObject> enemyMoreInfoItems;	// 상세정보 상대 길드원 정보
	private BattleUIState currentState = BattleUIState.Default;

	/// <summary>
	/// Set in OnEnable and cleared in OnDisable. GetActive and GetInst read it without creating an
	/// instance; Inst creates one when it is null.
	/// </summary>
	private static UIGuildBattle s_inst = null;
	public BattleUIState CurrentUIState
	{
		get { return currentState; }
	}

	private static System.Action<bool> bfu;
	private static System.Action<bool> bfv;
	private static System.Action<bool> bfw;
	private static System.Action<bool> bfx;

	//=============
	// singleton
	private static UIGuildBattle Inst{

		// When no instance exists, the getter instantiates the prefab. Unity runs OnEnable during
		// Instantiate on an active object, and OnEnable assigns s_inst, so the value returned
		// below comes from that call.
		get{

			if (s_inst == null) {

				GameObject _uiGuildBattleObj = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIGuildBattle", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				_uiGuildBattleObj.name = "UIGuildBattle";

				// After attaching, the local position and scale are reset so the screen sits at
				// the parent's origin at unit scale.
				CFunc.UIChildAttach(_uiGuildBattleObj);
				_uiGuildBattleObj.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
				_uiGuildBattleObj.gameObject.transform.localScale = Vector3.one;

			}
				
			return s_inst;

		}
	}

	    // 활성화 비활성화
    public static void SetActive(bool bActive)
	{

		UIGuildBattle _uiGuildBattle = null;

        if (bActive)
        {

			// Activating goes through Inst, so it creates the screen if needed and then registers
			// OnGuildEvent for the guild battle category, provided the managers and time event
			// exist.
			_uiGuildBattle = Inst;

			if(SingletonMono<Managers>.IsInstance && SingletonMono<Managers>.I.TimeEvent != null)
			{
				// 길드전 시간 이벤트 등록
				SingletonMono<Managers>.I.TimeEvent.On( TimeEventManager.DailyEventCategory.GuildBattle,	 UIGuildBattle.Inst.OnGuildEvent );

			}

        }
        else
        {

			// Deactivating reads s_inst directly, so it never creates an instance just to destroy
			// it. If nothing exists, nothing happens.
			_uiGuildBattle = s_inst;

			if( _uiGuildBattle )
			{

				if(SingletonMono<Managers>.IsInstance && SingletonMono<Managers>.I.TimeEvent != null)
				{
					// 길드전 시간 이벤트 제거
					SingletonMono<Managers>.I.TimeEvent.Off( TimeEventManager.DailyEventCategory.GuildBattle, UIGuildBattle.Inst.OnGuildEvent );

				}

	            // Deactivating first runs OnDisable at once, which clears s_inst and drops the
	            // arrays. Destroy itself only takes effect at the end of the frame.
	            if (_uiGuildBattle.gameObject.activeSelf)
	            {
	                _uiGuildBattle.gameObject.SetActive(false);
	            }

				GameObject.Destroy( _uiGuildBattle.gameObject );

			}

        }

    }



    // 활성화 비활성화
    public static bool GetActive()
    {

        // False when no instance exists. Otherwise it reports the GameObject's own active flag,
        // not whether it is active in the hierarchy.
        if (s_inst == null)
        {
            return false;
        }

        return s_inst.gameObject.activeSelf;

    }

	/// <summary>
	/// May return null. Unlike Inst, it never instantiates the prefab.
	/// </summary>
	public static UIGuildBattle GetInst()
	{

		return s_inst;

	}

	//=============
	// monobehaviour
	private void OnEnable(){

		// Registers this object as the singleton whenever it becomes active. Inst depends on this
		// running during Instantiate.
		s_inst = this;

	}

	/// <summary>
	/// Dropping s_inst means the next Inst access builds a fresh screen. UnloadUnusedAssets then
	/// lets Unity release assets nothing references any more.
	/// </summary>
	private void OnDisable(){

		players = null;

		PlayerPos = null;

		s_inst = null;

		Resources.UnloadUnusedAssets();

	}

	/// <summary>
	/// The order matters: the arrays and slot points come first, the score board roots must be
	/// found before DefaultGuildInfoSetting uses them, and InitString caches moreInfoBtnText before
	/// any state change can rewrite it.
	/// </summary>
	private void Start(){

		Camera.main.GetComponent<GuildBattleCamera>().CurrentCameraType = GuildBattleCamera.CameraType.BattleUI;

		players = new Player[30];
		PlayerPos = new Transform[30];

		playerInfos = new GameObject[30];

		myMoreInfoItems = new List<GameObject>();
		enemyMoreInfoItems = new List<GameObject>();

		for( int i = 0; i < 30; i++)
		{
			// Slot i maps to the child "Point{i}" of HNode; for example, i = 7 looks up "Point7".
			// If no such child exists, FindChild returns null and that slot stays null.
			PlayerPos[i] = GameObject.Find("HNode").transform.FindChild(string.Format("Point{0}",i));
		}

		MyGuildScore = scoreBoard.transform.FindChild("MyGuild");
		EnemyGuildScore = scoreBoard.transform.FindChild("EnemyGuild");

		InitString();

		DefaultGuildInfoSetting();

		GuildManager.GuildUserInfo myGui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);

		// Precedence for the first state: an unfinished attack goes to Reconnect, then the end
		// wait phase goes to EndTime, then a pending selection goes to PlayerInfo, and anything
		// else goes to Default. The Reconnect branch skips RefreshBattleInfos, which would return
		// at once in that state anyway.
		if(myGui.BattleInfo.IsPlayingAttackBattle)
		{
			SetState(BattleUIState.Reconnect);
		}
		else if(SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.EndWaitPlayTime )
		{
			SetState(BattleUIState.EndTime);
			RefreshBattleInfos();
		}
		else if(CFunc.GetUICM().SelectGuildUser > 0)
		{
			// SelectGuildUser is set by InfoBtn before it requests the enemy's deck. Reading it
			// here reopens that member's panel when the screen is rebuilt, and resetting it to -1
			// makes that happen only once.
			SetState(BattleUIState.PlayerInfo);

			RefreshBattleInfos();

			GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.Guild.EnemyGuild, CFunc.GetUICM().SelectGuildUser );
			SelectUserInfo(gui);
			CFunc.GetUICM().SelectGuildUser = -1;

		}
		else
		{
			SetState(BattleUIState.Default);
			RefreshBattleInfos();
		}
			

		// Starts the five-second polling chain. Unity stops it when this object is disabled or
		// destroyed.
		StartCoroutine( RefreshGuildBattleUserInfo() );

	}

	/// <summary>
	/// Does nothing during Reconnect. Otherwise it refreshes the countdown label every frame; the
	/// status label changes only for the three listed phases and keeps its last text in any other.
	/// </summary>
	private void Update(){

		if( currentState == BattleUIState.Reconnect )
		{
			return;
		}

		TimeText.text = SingletonMono<Managers>.I.TimeEvent.GetCurrentTime( TimeEventManager.DailyEventCategory.GuildBattle );
		
		switch( SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) )
		{

			case TimeEventManager.DailyTimeStateType.PlayTime : IngText.text = LangData.Get("Text_484"); break;
			case TimeEventManager.DailyTimeStateType.StartWaitPlayTime : IngText.text = LangData.Get("Text_485"); break;
			case TimeEventManager.DailyTimeStateType.EndWaitPlayTime : IngText.text = LangData.Get("Text_483"); break;

		}
		
	}

	/// <summary>
	/// Runs after movement each frame to keep every floating panel over its slot. The slot's world
	/// point goes to viewport space through the camera that renders the slot's layer, then back to
	/// world space through the UI camera. Z is zeroed so the panel stays on the UI plane; for
	/// example, a slot at viewport (0.5, 0.5) lands at the UI camera's center.
	/// </summary>
	private void LateUpdate()
	{
		for( int i = 0; i < players.Length; i++ )
		{
			Transform _tf = battleInfos.transform.FindChild(i.ToString());

			if(players[i] != null && _tf != null)
			{
				//7.0 캐릭터 Layer가 바뀌어 인해 캐릭터Layer에서 ScreenPos를 얻어 GUI로 변환해야함. guild
				Camera cam = NGUITools.FindCameraForLayer(PlayerPos[i].gameObject.layer);
				Camera myCam = NGUITools.FindCameraForLayer(gameObject.layer);
				
				Vector3 nguiPos = cam.WorldToViewportPoint(PlayerPos[i].position);
				nguiPos = myCam.ViewportToWorldPoint(nguiPos);
				nguiPos.z = 0f;

				_tf.transform.position = nguiPos;
			}

		}

	}

	// 길드 정보 세팅
	private void DefaultGuildInfoSetting()
	{

		myGuildGuage = MyGuildScore.FindChild("Progress").FindChild("Front").GetComponent<UISprite>();
		myGuildGuageValue = MyGuildScore.FindChild("Progress").FindChild("Value").GetComponent<UILabel>();
		myAttackCount = MyGuildScore.FindChild("AttackCount").GetComponent<UILabel>();
		myGold = MyGuildScore.FindChild("Gold").GetComponent<UILabel>();

		enemyGuildGuage = EnemyGuildScore.FindChild("Progress").FindChild("Front").GetComponent<UISprite>();
		enemyGuildGuageValue = EnemyGuildScore.FindChild("Progress").FindChild("Value").GetComponent<UILabel>();
		enemyAttackCount = EnemyGuildScore.FindChild("AttackCount").GetComponent<UILabel>();
		enemyGold = EnemyGuildScore.FindChild("Gold").GetComponent<UILabel>();

		Transform _guildMark;
		Texture _tex = null;

		// 길드 마크
		_guildMark = MyGuildScore.FindChild("Mark");

		// The asset name joins the prefix and the mark number; for example, MarkA 3 gives
		// "MarkA3". If the load returns null, the prefab's own texture stays. g1 and g2 take the
		// two mark layers and g0 takes the league mark.
		_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.guildimage, "MarkA" + SingletonMono<Managers>.I.Guild.MyGuild.MarkA ); 

		if( _tex )
			_guildMark.FindChild("g1").GetComponent<UITexture>().mainTexture = _tex;

		_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.guildimage, "MarkB"+ SingletonMono<Managers>.I.Guild.MyGuild.MarkB );
		if( _tex )
			_guildMark.FindChild("g2").GetComponent<UITexture>().mainTexture = _tex;

		_guildMark.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(SingletonMono<Managers>.I.Guild.MyGuild.BeforeSeasonLeague);

		MyGuildScore.FindChild("Name").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.Name;

		// 길드 마크
		_guildMark = EnemyGuildScore.FindChild("Mark");

		_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.guildimage, "MarkA" + SingletonMono<Managers>.I.Guild.EnemyGuild.MarkA );
		if( _tex )
			_guildMark.FindChild("g1").GetComponent<UITexture>().mainTexture = _tex;

		_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.guildimage, "MarkB" + SingletonMono<Managers>.I.Guild.EnemyGuild.MarkB );
		if( _tex )
			_guildMark.FindChild("g2").GetComponent<UITexture>().mainTexture = _tex;

		_guildMark.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(SingletonMono<Managers>.I.Guild.EnemyGuild.BeforeSeasonLeague);

		EnemyGuildScore.FindChild("Name").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.EnemyGuild.Name;

    	MasterData.MasterInfo m;
    	// GetMasterInfo returns a nullable value. Reading .Value throws InvalidOperationException
    	// if there is no entry for the selected index.
    	m = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
      	_tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.playerimage, m.Texture );    
		
		if(_tex)
			myInfoBoard.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = _tex;

		myInfoBoard.transform.FindChild("WinDef").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_311");
		myInfoBoard.transform.FindChild("LoseDef").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_312");

	}


	//	String세팅
	private void InitString(){

		scoreBoard.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_483");
		moreInfoBtnText = scoreBoard.transform.FindChild("MoreInfoBtn").FindChild("Label").GetComponent<UILabel>();
		moreInfoBtnText.text = LangData.Get("Text_484");

		GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);
		// The bracketed hex values are NGUI color codes: the guild grade shows green, then level
		// and nickname show white, as in "[grade] Lv.12 name".
		myInfoBoard.transform.FindChild("Level").GetComponent<UILabel>().text = string.Format("[00FF00][{0}] [FFFFFF]Lv.{1} {2}", SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(gui.Grade), SingletonMono<Managers>.I.UserInfo.UserLevel, SingletonMono<Managers>.I.UserInfo.NickName);


		reconnect.transform.FindChild("ReBattleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_485");
		reconnect.transform.FindChild("EndBattleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_486");

		playerInfo.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1200");
		playerInfo.transform.FindChild("LoseText").GetComponent<UILabel>().text = LangData.Get("Text_312");
		playerInfo.transform.FindChild("DefText").GetComponent<UILabel>().text = LangData.Get("Text_311");
		playerInfo.transform.FindChild("GoldText").GetComponent<UILabel>().text = LangData.Get("Text_313");
		playerInfo.transform.FindChild("GuildGoldText").GetComponent<UILabel>().text = LangData.Get("Text_487");
		playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_0");
		playerInfo.transform.FindChild("InfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_488");

		Transform _php;

		_php = endBattle.transform.FindChild("TotalAttack");
		_php.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_287");
		_php.FindChild("Center1").GetComponent<UILabel>().text = LangData.Get("Text_288");
		_php.FindChild("Center2").GetComponent<UILabel>().text = LangData.Get("Text_289");
		_php.FindChild("Center3").GetComponent<UILabel>().text = LangData.Get("Text_290");

		_php = endBattle.transform.FindChild("TotalDefense");
		_php.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_291");
		_php.FindChild("Center1").GetComponent<UILabel>().text = LangData.Get("Text_292");
		_php.FindChild("Center2").GetComponent<UILabel>().text = LangData.Get("Text_293");
		_php.FindChild("Center3").GetComponent<UILabel>().text = LangData.Get("Text_294");

		_php = endBattle.transform.FindChild("TotalEtc");
		_php.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_295");
		_php.FindChild("Center1").GetComponent<UILabel>().text = LangData.Get("Text_296");
		_php.FindChild("Center2").GetComponent<UILabel>().text = LangData.Get("Text_297");
		_php.FindChild("Center3").GetComponent<UILabel>().text = LangData.Get("Text_298");

	}


	//	뒤로가기
	public bool Back()
	{

		if( currentState == BattleUIState.Default || currentState == BattleUIState.Reconnect || currentState == BattleUIState.EndTime )
		{

			SingletonMono<Managers>.I.Stage.Next( EUtil.MapType.Village, "Village", EUtil.BGType.Black );

		}
		else if( currentState == BattleUIState.MoreInfo )
		{

			moreInfoBtnText.text = LangData.Get("Text_484");
			this.MoveMoreInfoItems(true);
		}
		else if( currentState == BattleUIState.PlayerInfo )
		{

			SetState(BattleUIState.Default);

		}

		return false;

	}

	//	버튼이벤트
	public void OnBtnClick()
	{

		if( UIButton.current.gameObject.name.Equals("ReBattleBtn") )
		{
			SingletonMono<Managers>.I.Web.SendReconnectGuildWar();			
		}
		else if( UIButton.current.gameObject.name.Equals("EndBattleBtn") )
		{

			// After the user confirms, it reports a loss against the stored target account, then
			// returns to EndTime or Default at once through EndBattle without waiting for the
			// server's answer.
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get("310"), LangData.Get("489"),
				(bool result) => {

				if(result)
				{
					GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);
					int accid = gui.BattleInfo.TargetAccountID;
					
				    SingletonMono<Managers>.I.Web.SendEndAttackGuild(accid, SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Lose );
					EndBattle();
				}

			}, string.Empty, string.Empty, string.Empty);

		}
		else if( UIButton.current.gameObject.name.Equals("MyGuild") )
		{

			// Both guild score boards open the same guild battle info menu.
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildBattleInfo, EUtil.MainUIMode.TopMenu);

		}
		else if( UIButton.current.gameObject.name.Equals("EnemyGuild") )
		{

			CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildBattleInfo, EUtil.MainUIMode.TopMenu);

		}
		else if( UIButton.current.gameObject.name.Equals("MoreInfoBtn") )
		{
			// Toggles the detail view. From Default, EndTime or PlayerInfo, SetState shows
			// moreInfoBoard before OpenMoreInfos builds or replays the rows. From MoreInfo, the
			// rows slide back out.
			if( currentState == BattleUIState.Default || currentState == BattleUIState.EndTime || currentState == BattleUIState.PlayerInfo )
			{
				moreInfoBtnText.text = LangData.Get("490");
				SetState(BattleUIState.MoreInfo);
				this.OpenMoreInfos();
			}
			else if( currentState == BattleUIState.MoreInfo )
			{
				moreInfoBtnText.text = LangData.Get("484");
				this.MoveMoreInfoItems(true);
			}
		}
		else if( UIButton.current.gameObject.name.Equals("InfoCloseBtn") )
		{
			// Clears the selection so StartGameBtn and InfoBtn do nothing until another member is
			// chosen.
			selectTargetAccountID = -1;
			SetState(BattleUIState.Default);
		}
		else if( UIButton.current.gameObject.name.Equals("StartGameBtn") )
		{

			// An empty first deck stops the start with a notice before the target is even checked.
			if(SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(0))
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("48"), LangData.Get("491"),
					(bool result) => {}, string.Empty, string.Empty, string.Empty);
				return;
			}

			if(selectTargetAccountID < 0)
			{
				return;
			}

			// The confirm callback reads selectTargetAccountID when the user answers, not when the
			// button was pressed, so it uses whichever member is selected at that moment.
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get("1158"), LangData.Get("492"),
				(bool result) => {

				if(result)
				{
					// 차례가 되어 싸우시겠습니까?
					SingletonMono<Managers>.I.Web.SendStartAttackGuild( SingletonMono<Managers>.I.Guild.EnemyGuild.Index, selectTargetAccountID );
				}
			
			}, string.Empty, string.Empty, string.Empty);



		}
		else if( UIButton.current.gameObject.name.Equals("InfoBtn") )
		{
			if(selectTargetAccountID < 0)
			{
				return;
			}

			// Stores the selection in the UI manager before requesting the enemy's deck, so Start
			// can reopen this member's panel when the screen is built again.
			CFunc.GetUICM().SelectGuildUser = selectTargetAccountID;
			//	상대 유저정보
			SingletonMono<Managers>.I.Web.SendOtherDeckInfo(selectTargetAccountID, EUtil.ReqUserInfoType.UserInfo, 0);
		}
		else if( UIButton.current.gameObject.name.Equals("Reset") )
		{
			//	치트
			SingletonMono<Managers>.I.Web.SendCheatGuildBattleReset();
		}

	}

	//	요일 지났을때
	private void OnGuildEvent(TimeEventManager.DailyTimeStateType tsType, bool isStart)
	{
		// Reacts only to the end wait phase. When that phase ends (isStart false), it also shows a
		// popup whose callback goes back a menu. In both cases it moves to EndTime and destroys
		// every model.
		if(tsType == TimeEventManager.DailyTimeStateType.EndWaitPlayTime)
		{			
			if(!isStart)
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_493"), LangData.Get("Text_494"),
					(bool result) => {
	
					CFunc.GetUICM().BackMenu();

				}, string.Empty, string.Empty, string.Empty);

			}
			
			SetState(BattleUIState.EndTime);
			this.RemovePlayerChar();
		}
	}



	//	상세보기 아이템 세팅
	private void OpenMoreInfos()
	{

		if(myMoreInfoItems.Count == 0)
		{
			UIPanel _scrollView = moreInfoBoard.transform.FindChild("MyInfoScrollView").GetComponent<UIPanel>();
			UIGrid _grid = _scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();

			for( int i = 0; i < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; i++ )
			{

				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i];

				if(gui.BattleInfo.IsCanJoinBattle)  // 전투에 참여 할수 있는 멤버만.
				{

					// Own rows are named by member index, not row index, so skipped non-joinable
					// members leave gaps in the names.
					GameObject _item = GameObject.Instantiate(Resources.Load("UI/UIBattleInfoBoard_L")) as GameObject;
					_item.name = i.ToString();
					_item.transform.parent = _grid.transform;
					_item.transform.localPosition = Vector3.zero;
					_item.transform.localScale = Vector3.one;

					// The current user's own row gets a different background sprite.
					if( gui.AccountID == SingletonMono<Managers>.I.UserInfo.AccountID )
					{
						_item.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "guild_semi_info01";
					}

					_item.transform.FindChild("Name").GetComponent<UILabel>().text = gui.NickName;

					_item.transform.FindChild("Count0").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 1);
					_item.transform.FindChild("Count1").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 2);

					_item.transform.FindChild("Count").GetComponent<UILabel>().text = gui.BattleInfo.CanAttackCount.ToString();

					// 위치 및 이동 에니메이션 설정
					float gapX = -140f;
					Vector3 oriPos = _item.transform.localPosition;
					oriPos.x = gapX;
					// The row's start sits 140 units left at a height set by member index; for
					// example, i = 3 with a cellHeight of 80 starts at (-140, -240), and its tween
					// moves it to (0, -240).
					oriPos.y = i * -1 * _grid.cellHeight;
					_item.transform.localPosition = oriPos;
					Vector3 to = new Vector3(0f, oriPos.y, oriPos.z);
	                TweenPosition _tp = _item.GetComponent<TweenPosition>();
	                _tp.to = to;
	                _tp.from = oriPos;
	                _tp.enabled = true;
					_tp.duration = DURATION;          

					myMoreInfoItems.Add(_item);
				}

			}

			_grid.Reposition();

			moreInfoBoard.transform.FindChild("MyInfoScrollView").GetComponent<UIScrollView>().ResetPosition();
			_scrollView.Refresh();
		}

		if(enemyMoreInfoItems.Count == 0)
		{
			UIPanel _scrollView = moreInfoBoard.transform.FindChild("EnemyInfoScrollView").GetComponent<UIPanel>();
			UIGrid _grid = _scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();

			// The outer loop over slots makes rows appear in BlindIndex order. A joinable member
			// whose BlindIndex falls outside 0..29 gets no row.
			for( int i = 0; i < 30; i++ )
			{
				for( int j = 0; j < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; j++ )
				{

					GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j];

					if(!gui.BattleInfo.IsCanJoinBattle)
					{
						continue;
					}

					if(gui.BattleInfo.BlindIndex == i)  // 전투에 참여 할수 있는 멤버만.
					{
						GameObject _item = GameObject.Instantiate(Resources.Load("UI/UIBattleInfoBoard_R")) as GameObject;
						_item.name = i.ToString();
						_item.transform.parent = _grid.transform;
						_item.transform.localPosition = Vector3.zero;
						_item.transform.localScale = Vector3.one;

						if(gui.BattleInfo.IsBlind())
						{
							// Hidden members show their slot number plus one; for example,
							// BlindIndex 0 shows "No.1" and the placeholder text instead of a
							// nickname.
							_item.transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("No.{0} {1}", gui.BattleInfo.BlindIndex + 1, LangData.Get("Text_307"));
						}
						else
						{
							_item.transform.FindChild("Name").GetComponent<UILabel>().text = gui.NickName;
						}
						
						_item.transform.FindChild("Count0").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 1);
						_item.transform.FindChild("Count1").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 2);

						_item.transform.FindChild("Count").GetComponent<UILabel>().text = gui.BattleInfo.CanAttackCount.ToString();

						// 위치 및 이동 에니메이션 설정
						float gapX = 140f;
						Vector3 oriPos = _item.transform.localPosition;
						// Enemy rows start 140 units to the right, mirroring the own rows on the
						// left.
						oriPos.x = gapX;
						oriPos.y = i * -1 * _grid.cellHeight;
						_item.transform.localPosition = oriPos;
						Vector3 to = new Vector3(0f, oriPos.y, oriPos.z);
	                    
						TweenPosition _tp = _item.GetComponent<TweenPosition>();
	                    _tp.to = to;
	                    _tp.from = oriPos;
						_tp.duration = DURATION;          

						enemyMoreInfoItems.Add(_item);
					}

				}

			}

			_grid.Reposition();

			moreInfoBoard.transform.FindChild("EnemyInfoScrollView").GetComponent<UIScrollView>().ResetPosition();
			_scrollView.Refresh();
		}

		// Slides every row in. Rows built earlier are replayed from their current tween state.
		this.MoveMoreInfoItems(false);
	}



	//	상세보기 에니메이션 
	private void MoveMoreInfoItems( bool reverse)
	{
		for( int i = 0; i < myMoreInfoItems.Count; i++ )
		{
			
			GameObject _item = myMoreInfoItems[i];

			TweenPosition _tp = _item.GetComponent<TweenPosition>();

			if(reverse)
				_tp.PlayReverse();
			else
				_tp.PlayForward();
		}

		for( int i = 0; i < enemyMoreInfoItems.Count; i++ )
		{
			
			GameObject _item = enemyMoreInfoItems[i];

			TweenPosition _tp = _item.GetComponent<TweenPosition>();

			if(reverse)
				_tp.PlayReverse();
			else
				_tp.PlayForward();
		}

		if( reverse )
		{
			StartCoroutine( WaitMoveMoreInfo() );
		}

	}

	/// <summary>
	/// Waits out the slide, then settles in EndTime during the end wait phase or in Default
	/// otherwise.
	/// </summary>
	private IEnumerator WaitMoveMoreInfo()
	{

		yield return new WaitForSeconds(DURATION);

		if(SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.EndWaitPlayTime )
		{
			SetState(BattleUIState.EndTime);
		}
		else
		{
			SetState(BattleUIState.Default);
		}

	}



	//	Players 정보 Setting
	public void RefreshBattleInfos()
	{

		// Returns without touching anything while the reconnect panel is up.
		if( currentState == BattleUIState.Reconnect ) {
			return;
		}

		// Each member counts as two attacks, including members who cannot join. For example, 15
		// own and 12 enemy members give 30 and 24.
		int MyTotalAttackCount = SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count * 2;
		int EnemyTotalAttackCount = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count * 2; 

		//	Player 동적 생성하는 위치
		int myPlayNeedCount = 0;
		int enemyPlayNeedCount = 0;
		
		// Counts attacks already used by joinable members: CanAttackCount 1 adds 1, 0 adds 2, and
		// 2 adds nothing. For example, counts 2, 1 and 0 give 3.
		for( int i = 0; i < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; i++ )
		{

			
			GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i];

			if(gui.BattleInfo.IsCanJoinBattle)
			{
				if(gui.BattleInfo.CanAttackCount == 1)
				{
					myPlayNeedCount += 1;
				}
				else if(gui.BattleInfo.CanAttackCount == 0)
				{
					myPlayNeedCount += 2;
				}
			}

		}

		// Slots are walked in order and matched to enemies by BlindIndex. Models and panels change
		// only in the play and start wait phases; in other phases only the used-attack count is
		// summed.
		for( int i = 0; i < 30; i++ )
		{
			for( int j = 0; j < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; j++ )
			{

				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j];

				if(!gui.BattleInfo.IsCanJoinBattle)
				{
					continue;
				}

				if(gui.BattleInfo.BlindIndex == i)  // 전투에 참여 할수 있는 멤버만.
				{
					
					if(gui.BattleInfo.CanAttackCount == 1)
					{
						enemyPlayNeedCount += 1;
					}
					else if(gui.BattleInfo.CanAttackCount == 0)
					{
						enemyPlayNeedCount += 2;
					}


					// Player Instantiate
					TimeEventManager.DailyTimeStateType tsType = SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle);
					if(tsType == TimeEventManager.DailyTimeStateType.PlayTime || tsType == TimeEventManager.DailyTimeStateType.StartWaitPlayTime)
					{

						MasterData.MasterInfo? mInfo;

						mInfo = MasterData.I.GetMasterInfo(gui.BattleInfo.MasterIndex);
						// The cast throws InvalidOperationException if the member's master index
						// has no entry.
						MasterData.MasterInfo master = (MasterData.MasterInfo)mInfo;

						// An empty array entry may still have a "master" child under its point,
						// which is reused if its Index matches the member's master. Otherwise the
						// old model is destroyed at once and a new one is loaded and parented to
						// the point.
						if(players[i] == null)
						{

							var _targetTr = PlayerPos[i].FindChild("master");

							if(_targetTr != null) // 이미 있는놈
							{

								players[i] = _targetTr.GetComponent<Player>();

								if(players[i].Index !=  gui.BattleInfo.MasterIndex) // 다른놈 이면
								{
									// 파괴
									GameObject.DestroyImmediate( players[i].gameObject );
									players[i] = null;
									// 생성
									GameObject _playerObj  = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle( EUtil.AssetBundleData.player, master.Resources);
									players[i] = _playerObj.GetComponent<Player>();
		              				players[i].transform.parent = PlayerPos[i]; 
									players[i].Index = gui.BattleInfo.MasterIndex;

								}

							}
							else  // 새로생성
							{
								// 생성
								GameObject _playerObj = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle( EUtil.AssetBundleData.player, master.Resources);
								players[i] = _playerObj.GetComponent<Player>();
	          					players[i].transform.parent = PlayerPos[i]; 
								players[i].Index = gui.BattleInfo.MasterIndex;

							}


						}
						else if(players[i].Index !=  gui.BattleInfo.MasterIndex) // 다른놈 이면
						{
							// 파괴
							GameObject.DestroyImmediate( players[i].gameObject );
							players[i] = null;
							// 생성
							GameObject _playerObj  = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle( EUtil.AssetBundleData.player, master.Resources);
							players[i] = _playerObj.GetComponent<Player>();
		      					players[i].transform.parent = PlayerPos[i]; 
							players[i].Index = gui.BattleInfo.MasterIndex;
						}


						// Each slot's info panel is created once, named by slot index, and placed
						// with the same projection LateUpdate uses each frame.
						Transform _tf = battleInfos.transform.FindChild(i.ToString());
						if(_tf == null)
						{

							Camera cam = NGUITools.FindCameraForLayer(PlayerPos[i].gameObject.layer);
							Camera myCam = NGUITools.FindCameraForLayer(gameObject.layer);

							Vector3 nguiPos = cam.WorldToViewportPoint(PlayerPos[i].position);
							nguiPos = myCam.ViewportToWorldPoint(nguiPos);
							nguiPos.z = 0f;

							GameObject _players = (GameObject) GameObject.Instantiate(Resources.Load("UI/UIGuildPlayerInfo", typeof(GameObject)));
							_players.name = i.ToString();
							_players.transform.parent = battleInfos.transform;
							_players.transform.localScale = Vector3.one;
							_players.transform.localPosition = Vector3.zero;				
							_players.transform.position = nguiPos;

							_tf = _players.transform;
					
						}

						// Hidden members show only the blind marker and slot text, and their model
						// is set up with the "black" texture instead of the master's own.
						if(gui.BattleInfo.IsBlind())
						{

							_tf.FindChild("BattleIcon").gameObject.SetActive(false);
							_tf.FindChild("Blind").gameObject.SetActive(true);
							_tf.FindChild("Info").gameObject.SetActive(false);
							_tf.FindChild("BlindText").gameObject.SetActive(true);

							_tf.FindChild("BlindText").GetComponent<UILabel>().text = string.Format("No.{0} {1}", gui.BattleInfo.BlindIndex + 1, LangData.Get("Text_307"));

							Vector3 pp = PlayerPos[i].localScale;
							// The marker height follows the slot's scale: 30 up to 1.3 on both
							// axes, 90 from 2 on both axes (with the text raised to 180), and 50
							// otherwise. For example, a scale of (1.5, 1.5) gives 50.
							if( pp.x <= 1.3f && pp.y <= 1.3f )
							{
								_tf.FindChild("Blind").transform.localPosition = new Vector3( 0, 30, 0);
							}
							else if( pp.x >= 2f  && pp.y >= 2f )
							{
								_tf.FindChild("Blind").transform.localPosition = new Vector3( 0, 90, 0);
								_tf.FindChild("BlindText").transform.localPosition = new Vector3( 0, 180, 0);
							}
							else
							{
								_tf.FindChild("Blind").transform.localPosition = new Vector3( 0, 50, 0);
							}
						
							players[i].UIInit( master.Resources , 0, "black", "master" );

						}
						else
						{

							_tf.FindChild("BattleIcon").gameObject.SetActive(false);
							_tf.FindChild("Blind").gameObject.SetActive(false);
							_tf.FindChild("Info").gameObject.SetActive(true);
							_tf.FindChild("BlindText").gameObject.SetActive(false);


							_tf.FindChild("Info").FindChild("Nick").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", gui.Level, gui.NickName);
							_tf.FindChild("Info").FindChild("AttackText").GetComponent<UILabel>().text = string.Format("{0} : {1}", LangData.Get("Text_496"), gui.BattleInfo.CanAttackCount);

							_tf.FindChild("Info").FindChild("Count1").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 1);
							_tf.FindChild("Info").FindChild("Count2").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 2);

							
							Vector3 pp = PlayerPos[i].localScale;
							// Thresholds for revealed members: icon at 30 up to scale 1, info at
							// 70 and icon at 90 from scale 2, and icon at 50 otherwise.
							if( pp.x <= 1f && pp.y <= 1f )
							{
								_tf.FindChild("BattleIcon").transform.localPosition = new Vector3( 0, 30, 0);
							}
							else if( pp.x >= 2f  && pp.y >= 2f )
							{
								_tf.FindChild("Info").transform.localPosition = new Vector3( 0, 70, 0);
								_tf.FindChild("BattleIcon").transform.localPosition = new Vector3( 0, 90, 0);
							}				
							else
							{
								_tf.FindChild("BattleIcon").transform.localPosition = new Vector3( 0, 50, 0);
							}
							
							// Look code passed to UIInit: 3 while a defense is in progress (the
							// battle icon also shows), 1 after two or more lost defenses, and 0
							// otherwise. A defense in progress takes precedence.
							int result = 0;

							if(gui.BattleInfo.IsPlayingDefenseBattle) // 방어전 진행중 ---> 파란테
							{
								_tf.FindChild("BattleIcon").gameObject.SetActive(true);
								result = 3;
							}
							else if(gui.BattleInfo.LoseOfDefenseCount >= 2) // 완전 실패  ---> 강한 회색
							{
								result = 1;
							}

							players[i].UIInit( master.Resources , result, master.Texture, "master" );

						}
					}

				}

			}
		}

		//	파워바
		float myScore = (float)SingletonMono<Managers>.I.Guild.MyGuild.BattleScore / (MyTotalAttackCount + EnemyTotalAttackCount);
		myGuildGuage.fillAmount = myScore;
		myGuildGuageValue.text = string.Format("{0} {1}",SingletonMono<Managers>.I.Guild.MyGuild.BattleScore, LangData.Get("Text_263"));
		myAttackCount.text = string.Format("{0} : {1}/{2}",LangData.Get("Text_498"), myPlayNeedCount, MyTotalAttackCount);
		myGold.text = SingletonMono<Managers>.I.Guild.MyGuild.BattleRewardGold.ToString();

		myScore = (float)SingletonMono<Managers>.I.Guild.EnemyGuild.BattleScore / (MyTotalAttackCount + EnemyTotalAttackCount);
		enemyGuildGuage.fillAmount = myScore;

		enemyGuildGuageValue.text = string.Format("{0} {1}",SingletonMono<Managers>.I.Guild.EnemyGuild.BattleScore, LangData.Get("Text_263"));
		enemyAttackCount.text = string.Format("{0} : {1}/{2}",LangData.Get("Text_498"), enemyPlayNeedCount, EnemyTotalAttackCount);
		enemyGold.text = SingletonMono<Managers>.I.Guild.EnemyGuild.BattleRewardGold.ToString();


		// Default and PlayerInfo refresh the user's own attack and defense counts. MoreInfo
		// refreshes the detail rows, and EndTime fills the final summary.
		if( currentState == BattleUIState.Default || currentState == BattleUIState.PlayerInfo )
		{
			GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);
			myInfoBoard.transform.FindChild("State").GetComponent<UILabel>().text =  string.Format("[FFFFFF] {0} : {1}", LangData.Get("Text_496"), gui.BattleInfo.CanAttackCount );
			myInfoBoard.transform.FindChild("WinDef").FindChild("Cnt").GetComponent<UILabel>().text = gui.BattleInfo.WinOfDefenseCount.ToString();
			myInfoBoard.transform.FindChild("LoseDef").FindChild("Cnt").GetComponent<UILabel>().text = gui.BattleInfo.LoseOfDefenseCount.ToString();
		}
		else if( currentState == BattleUIState.MoreInfo )
		{

			int myItemIndex = 0;

			for( int i = 0; i < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; i++ )
			{
				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i];

				if(gui.BattleInfo.IsCanJoinBattle)  // 전투에 참여 할수 있는 멤버만.
				{

					// The row index advances only for joinable members, matching the order
					// OpenMoreInfos built the rows in. More joinable members than rows would run
					// past the list.
					GameObject _go = myMoreInfoItems[myItemIndex++];

					_go.transform.FindChild("Count0").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 1);
					_go.transform.FindChild("Count1").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 2);
					_go.transform.FindChild("Count").GetComponent<UILabel>().text = gui.BattleInfo.CanAttackCount.ToString();

				}

			}


			for( int i = 0; i < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; i++ )
			{

				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[i];

				if(!gui.BattleInfo.IsCanJoinBattle)
				{
					continue;
				}

				// Relies on enemy rows sitting at the index equal to their BlindIndex, as
				// OpenMoreInfos adds them in slot order.
				GameObject _go = enemyMoreInfoItems[gui.BattleInfo.BlindIndex];

				_go.transform.FindChild("Count0").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 1);
				_go.transform.FindChild("Count1").GetComponent<UISprite>().spriteName = this.GetCountSpriteName(gui, 2);

				_go.transform.FindChild("Count").GetComponent<UILabel>().text = gui.BattleInfo.CanAttackCount.ToString();

			}

		}
		else if( currentState == BattleUIState.EndTime )
		{
			
			GuildManager.GuildUserInfo myGui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);

			// The placeholders are reordered so the grade ({1}) appears in green before the label
			// ({0}) and the remaining attacks ({2}).
			myInfoBoard.transform.FindChild("State").GetComponent<UILabel>().text =  string.Format("[00FF00][{1}][FFFFFF] {0} : {2}", LangData.Get("Text_496"), SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(myGui.Grade), myGui.BattleInfo.CanAttackCount );
			myInfoBoard.transform.FindChild("LoseDef").FindChild("Cnt").GetComponent<UILabel>().text = myGui.BattleInfo.LoseOfDefenseCount.ToString();
			myInfoBoard.transform.FindChild("WinDef").FindChild("Cnt").GetComponent<UILabel>().text = myGui.BattleInfo.WinOfDefenseCount.ToString();

			int myAttackCnt = 0;
			int myAttackWinCnt = 0;
			int myAttackLoseCnt = 0;

			int myDefenseWinCnt = 0;
			int myDefenseLoseCnt = 0;

			int myDefenseNotBlindCnt = 0;
		
			string myFirstAttacker = LangData.Get("Text_None");
			string myFirstWinCounter = LangData.Get("Text_None");
			string myBestAttacker = LangData.Get("Text_None");
			int myBestCount = 0;

			// Sums over every member, joinable or not. Attacks used are 2 - CanAttackCount; for
			// example, CanAttackCount 0 counts 2. The first attack and first win are matched by
			// account ID, and if no member matches, the "none" text stays.
			for( int i = 0; i < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; i++ )
			{
			
				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[i];

				int atk = 2 - gui.BattleInfo.CanAttackCount;
				myAttackCnt += atk;

				myAttackWinCnt += gui.BattleInfo.WinOfAttackCount;
				myAttackLoseCnt += gui.BattleInfo.LoseOfAttackCount;

				myDefenseWinCnt += gui.BattleInfo.WinOfDefenseCount;
				myDefenseLoseCnt += gui.BattleInfo.LoseOfDefenseCount;

				if(!gui.BattleInfo.IsBlind())
				{
					myDefenseNotBlindCnt += 1;
				}

				if(gui.AccountID == SingletonMono<Managers>.I.Guild.MyGuild.FirstBattleAttacker )
				{
					myFirstAttacker = gui.NickName;
				}
				
				if(gui.AccountID == SingletonMono<Managers>.I.Guild.MyGuild.FirstWinOfAttacker )
				{
					myFirstWinCounter = gui.NickName;
				}

				// The best entry is the highest WinOfDefenseCount. The strict comparison keeps the
				// earliest member on ties and leaves the "none" text when nobody has a win.
				if(gui.BattleInfo.WinOfDefenseCount > myBestCount )
				{
					myBestAttacker = gui.NickName;
					myBestCount = gui.BattleInfo.WinOfDefenseCount;
				}
				

			}
			
			Transform attackTf =  endBattle.transform.FindChild("TotalAttack");
			Transform defenseTf =  endBattle.transform.FindChild("TotalDefense");
			Transform etcTf =  endBattle.transform.FindChild("TotalEtc");

			attackTf.FindChild("Left1").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackCnt );
			attackTf.FindChild("Left2").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackWinCnt );
			attackTf.FindChild("Left3").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackLoseCnt );

			defenseTf.FindChild("Left1").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseNotBlindCnt );
			defenseTf.FindChild("Left2").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseWinCnt );
			defenseTf.FindChild("Left3").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseLoseCnt );

			etcTf.FindChild("Left1").GetComponent<UILabel>().text = myFirstAttacker;
			etcTf.FindChild("Left2").GetComponent<UILabel>().text = myFirstWinCounter;
			etcTf.FindChild("Left3").GetComponent<UILabel>().text = myBestAttacker;
			

			
			////////////////////////////////////////////////////////////////

			myAttackCnt = 0;
			myAttackWinCnt = 0;
			myAttackLoseCnt = 0; 

			myDefenseWinCnt = 0; 
			myDefenseLoseCnt = 0; 

			myDefenseNotBlindCnt = 0; 
		
			myFirstAttacker = LangData.Get("Text_None"); 
			myFirstWinCounter = LangData.Get("Text_None"); 
			myBestAttacker = LangData.Get("Text_None");  
			myBestCount = 0;
			

			for( int i = 0; i < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; i++ )
			{
			
				GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[i];

				int atk = 2 - gui.BattleInfo.CanAttackCount;
				myAttackCnt += atk;

				myAttackWinCnt += gui.BattleInfo.WinOfAttackCount;
				myAttackLoseCnt += gui.BattleInfo.LoseOfAttackCount;

				myDefenseWinCnt += gui.BattleInfo.WinOfDefenseCount;
				myDefenseLoseCnt += gui.BattleInfo.LoseOfDefenseCount;

				if(!gui.BattleInfo.IsBlind())
				{
					myDefenseNotBlindCnt += 1;
				}


				if(gui.AccountID == SingletonMono<Managers>.I.Guild.EnemyGuild.FirstBattleAttacker )
				{
					myFirstAttacker = gui.NickName;
				}
				
				if(gui.AccountID == SingletonMono<Managers>.I.Guild.EnemyGuild.FirstWinOfAttacker )
				{
					myFirstWinCounter = gui.NickName;
				}

				if(gui.BattleInfo.WinOfDefenseCount > myBestCount )
				{
					myBestAttacker = gui.NickName;
					myBestCount = gui.BattleInfo.WinOfDefenseCount;
				}
				
			}

			
			attackTf.FindChild("Right1").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackCnt );
			attackTf.FindChild("Right2").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackWinCnt );
			attackTf.FindChild("Right3").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myAttackLoseCnt );

			defenseTf.FindChild("Right1").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseNotBlindCnt );
			defenseTf.FindChild("Right2").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseWinCnt );
			defenseTf.FindChild("Right3").GetComponent<UILabel>().text = string.Format("[FFFF00]{0}", myDefenseLoseCnt );

			etcTf.FindChild("Right1").GetComponent<UILabel>().text = myFirstAttacker;
			etcTf.FindChild("Right2").GetComponent<UILabel>().text = myFirstWinCounter;
			etcTf.FindChild("Right3").GetComponent<UILabel>().text = myBestAttacker;
		}

	}

	//	유저정보 불러와서 매핑
	private void SelectUserInfo(GuildManager.GuildUserInfo selectedGuildUser)
	{

		selectTargetAccountID = selectedGuildUser.AccountID;

		MasterData.MasterInfo master;

		// The cast throws if the member's master index has no entry.
		master = (MasterData.MasterInfo)MasterData.I.GetMasterInfo(selectedGuildUser.BattleInfo.MasterIndex);

	    Texture _tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.playerimage, master.Texture );    
		if(_tex)
			playerInfo.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = _tex;

		if( selectedGuildUser.BattleInfo.IsBlind() )
		{
			playerInfo.transform.FindChild("NickName").GetComponent<UILabel>().text = string.Format("No.{0} {1}", selectedGuildUser.BattleInfo.BlindIndex + 1, LangData.Get("Text_307"));
			playerInfo.transform.FindChild("GuildGrade").GetComponent<UILabel>().text = string.Empty;
			playerInfo.transform.FindChild("AttackCount1").GetComponent<UILabel>().text = string.Empty;
			playerInfo.transform.FindChild("AttackCount2").GetComponent<UILabel>().text = string.Empty;
			playerInfo.transform.FindChild("InfoBtn").gameObject.SetActive(false);

		}
		else
		{
			playerInfo.transform.FindChild("InfoBtn").gameObject.SetActive(true);

			playerInfo.transform.FindChild("NickName").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", selectedGuildUser.Level, selectedGuildUser.NickName);
			playerInfo.transform.FindChild("GuildGrade").GetComponent<UILabel>().text = string.Format("[00FF00][{0}]", SingletonMono<Managers>.I.Guild.GetGuildMyPositionString(selectedGuildUser.Grade));

			// CanAttackCount 2 shows both attacks as not yet used, 1 shows the first result, and
			// any other value shows both results. The opponent is looked up by the stored result
			// account ID.
			if(selectedGuildUser.BattleInfo.CanAttackCount == 2)
			{
				playerInfo.transform.FindChild("AttackCount1").GetComponent<UILabel>().text = string.Format("{0} {1}: {2}", LangData.Get("Text_0"), 1, LangData.Get("Text_308") );
				playerInfo.transform.FindChild("AttackCount2").GetComponent<UILabel>().text = string.Format("{0} {1}: {2}", LangData.Get("Text_0"), 2, LangData.Get("Text_308") );
			}
			else if(selectedGuildUser.BattleInfo.CanAttackCount == 1)
			{
				
				GuildManager.GuildUserInfo oppoGui = SingletonMono<Managers>.I.Guild.GetGuildUser(selectedGuildUser.BattleInfo.AttackResultID1);

				playerInfo.transform.FindChild("AttackCount1").GetComponent<UILabel>().text = string.Format("{0} {1}: {2} [FFFF00]{3}", LangData.Get("Text_0"), 1, oppoGui.NickName, selectedGuildUser.BattleInfo.AttackResultWin1 ? LangData.Get("Text_309") :  LangData.Get("Text_310") );
				playerInfo.transform.FindChild("AttackCount2").GetComponent<UILabel>().text = string.Format("{0} {1}: {2}", LangData.Get("Text_0"), 2, LangData.Get("Text_308") );
			}
			else
			{
				GuildManager.GuildUserInfo oppoGui = SingletonMono<Managers>.I.Guild.GetGuildUser(selectedGuildUser.BattleInfo.AttackResultID1);
				playerInfo.transform.FindChild("AttackCount1").GetComponent<UILabel>().text = string.Format("{0} {1}: {2} [FFFF00]{3}", LangData.Get("Text_0"), 1, oppoGui.NickName, selectedGuildUser.BattleInfo.AttackResultWin1 ? LangData.Get("Text_309") :  LangData.Get("Text_310") );
				oppoGui = SingletonMono<Managers>.I.Guild.GetGuildUser(selectedGuildUser.BattleInfo.AttackResultID2);
				playerInfo.transform.FindChild("AttackCount2").GetComponent<UILabel>().text = string.Format("{0} {1}: {2} [FFFF00]{3}", LangData.Get("Text_0"), 2, oppoGui.NickName, selectedGuildUser.BattleInfo.AttackResultWin2 ? LangData.Get("Text_309") :  LangData.Get("Text_310") );
			}
		}

		string winGold = LangData.Get("Text_499");

		// Own tier minus target tier picks the reward text, and every integer falls into exactly
		// one branch; for example, own tier 3 against tier 5 gives -2 and Text_500.
		int gapTier =	SingletonMono<Managers>.I.UserInfo.Tier - selectedGuildUser.Tier;
		
		if( gapTier <= -2 )
			winGold = winGold + " " + LangData.Get("Text_500");
		else if ( gapTier == -1)
			winGold = winGold + " " + LangData.Get("Text_501");
		else if ( gapTier == 0)
			winGold = winGold + " " + LangData.Get("Text_502");
		else if ( gapTier ==1 )
			winGold = winGold + " " + LangData.Get("Text_503");
		else if ( gapTier >= 2 )
			winGold = winGold + " " + LangData.Get("Text_504");
		
		playerInfo.transform.FindChild("Gold").GetComponent<UILabel>().text = winGold;
		playerInfo.transform.FindChild("GuildGold").GetComponent<UILabel>().text = EtcData.GuildBattleBonus.ToString();

		playerInfo.transform.FindChild("LoseCnt").GetComponent<UILabel>().text = selectedGuildUser.BattleInfo.LoseOfDefenseCount.ToString();
		playerInfo.transform.FindChild("DefCnt").GetComponent<UILabel>().text = selectedGuildUser.BattleInfo.WinOfDefenseCount.ToString();

		GuildManager.GuildUserInfo myGui = SingletonMono<Managers>.I.Guild.GetGuildUser(SingletonMono<Managers>.I.UserInfo.AccountID);

		// Checks run in order and the first failure sets the label: own eligibility, own attacks
		// left, a non-empty first deck, target not defending, and target with fewer than two lost
		// defenses. Only when all pass is the button enabled.
		if(!myGui.BattleInfo.IsCanJoinBattle)
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = false;

			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_505");
		}
		else if(!myGui.BattleInfo.IsCanAttack())
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = false;

			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_506");
		}
		else if( SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck( 0 ) )
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = false;
			
			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_507");

		}
		else if(selectedGuildUser.BattleInfo.IsPlayingDefenseBattle)
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = false;

			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_508");
		}
		else if(selectedGuildUser.BattleInfo.LoseOfDefenseCount >= 2)
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = false;
			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_509");
		}
		else
		{
			playerInfo.transform.FindChild("StartGameBtn").GetComponent<UIButton>().isEnabled = true;
			playerInfo.transform.FindChild("StartGameBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_0");	// 싸우기

		}

	}

	//	Battle Player 제거
	private void RemovePlayerChar()
	{

		for( int i = 0; i < players.Length; i++ )
		{
			if( players[i] != null )
			{
				GameObject.DestroyImmediate(players[i].gameObject);
				players[i] = null;
			}
		}

	}



	/// <summary>
	/// Index 1 returns "loss_count00" once the member has lost at least one defense, and index 2
	/// once at least two. For example, one loss gives "loss_count00" for index 1 and "loss_count01"
	/// for index 2. Any other index returns "loss_count01".
	/// </summary>
	private string GetCountSpriteName(GuildManager.GuildUserInfo gui, int index)
	{
		if(index == 1)
		{
			return gui.BattleInfo.LoseOfDefenseCount <= 0 ? "loss_count01" : "loss_count00";
		}
		else if(index == 2)
		{
			return gui.BattleInfo.LoseOfDefenseCount <= 1  ? "loss_count01" : "loss_count00";
		}	

		return "loss_count01";

	}



	/// <summary>
	/// Each state sets its own set of panels visible and all others hidden, and SetActive is called
	/// only when a flag differs. For example, PlayerInfo shows the score board, player info, slot
	/// panels and own info while hiding the detail, reconnect and end boards.
	/// </summary>
	private void SetState(BattleUIState state)
	{
		
		currentState = state;

		bool sb = false;
		bool mib = false;
		bool mib2 = false;
		bool rb = false;
		bool pb = false;
		bool bi = false;
		bool eb = false;

		switch(state)
		{

			case BattleUIState.Default:	sb = true;
											mib2 = true;
											bi = true;
											
											break;

			

			case BattleUIState.MoreInfo	: 	sb = true;
											mib = true;
											bi = true;
											
											break;


			case BattleUIState.Reconnect:	rb = true; break;

			case BattleUIState.PlayerInfo:	sb = true;
											pb = true; 
											bi = true;
											mib2 = true;
											
											break;

			case BattleUIState.EndTime:	sb = true;
											mib2 = true;
											eb = true;

											break;


		}
		
		if(scoreBoard.activeSelf != sb) scoreBoard.SetActive(sb);
		if(moreInfoBoard.activeSelf != mib) moreInfoBoard.SetActive(mib);
		if(myInfoBoard.activeSelf != mib2) myInfoBoard.SetActive(mib2);
		if(reconnect.activeSelf != rb) reconnect.SetActive(rb);
		if(reconnect.activeSelf != rb) reconnect.SetActive(rb);
		if(playerInfo.activeSelf != pb) playerInfo.SetActive(pb);
		if(battleInfos.activeSelf != bi) battleInfos.SetActive(bi);
		if(endBattle.activeSelf != eb) endBattle.SetActive(eb);


	}

	/// <summary>
	/// Each run waits five seconds, sends the user info request, then starts a fresh copy of
	/// itself, forming a chain that runs until Unity stops this object's coroutines.
	/// </summary>
	private IEnumerator RefreshGuildBattleUserInfo()
	{
		yield return new WaitForSeconds(5f);
		SingletonMono<Managers>.I.Web.SendGuildWarUserInfo();
		StartCoroutine(RefreshGuildBattleUserInfo());
	}

	public void StartGuildBattle()
	{

		// Acts only once the opponent's deck data has arrived; otherwise it does nothing.
		if(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData != null)
		{
			
			bool hasOneHero = true;

			for( int i = 0; i < 3; ++i )
			{
				// A deck with all four hero slots null marks the opponent as having no heroes. One
				// such deck among the three is enough to skip the battle.
				if(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[i].heros[0] == null
					&& SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[i].heros[1] == null
					&& SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[i].heros[2] == null
					&& SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[i].heros[3] == null
					)
				{
					hasOneHero = false;
					break;
				}
			}

			if(hasOneHero)
			{
				CFunc.GetUICM().AllClose(UIManager.CloseMenuType.GuildBattle);

				SingletonMono<Managers>.I.Map.CurrentTourment = null;
				SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.GuildBattle;
				SingletonMono<Managers>.I.Map.CurrentMapNPC = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.masterIndex; 
				CFunc.eGameMode = EUtil.GameMode.BattleReady;

				// Random.Range with integer bounds excludes the upper bound, so the scene is one
				// of "pvp_00" to "pvp_05".
				int rand = UnityEngine.Random.Range(0, 6);
				SingletonMono<Managers>.I.Battle.IsQuest = false;
				SingletonMono<Managers>.I.Map.IsBossMap = false;
				SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, "pvp_0" + rand, EUtil.BGType.Black);
			}
			else
			{
				// With no heroes to fight, the attack is reported as a win at once and only a
				// popup is shown; no battle scene loads.
				SingletonMono<Managers>.I.Web.SendEndAttackGuild(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Win );

				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_309"), LangData.Get("Text_510"),
					(bool result) => {}, string.Empty, string.Empty, string.Empty);
				return;
			}

		}

	}

	public void StartReconnectBattle()
	{

		// The stored reconnect info decides the outcome. A recorded loss and negative remaining
		// time both report a loss; otherwise the opponent's deck is requested again with the guild
		// battle request type.
		int oppoAccountId = SingletonMono<Managers>.I.Battle.reBattleInfo.TargetAccountID;

		if(SingletonMono<Managers>.I.Battle.reBattleInfo.IsLose)
		{
			SingletonMono<Managers>.I.Web.SendEndAttackGuild(oppoAccountId,  SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Lose );

			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_310"), LangData.Get("Text_511"),
				(bool result) => {

				// Same state choice as EndBattle, run after the popup is answered.
				if(SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.EndWaitPlayTime )
				{
					SetState(BattleUIState.EndTime);
					RefreshBattleInfos();
				}
				else
				{
					SetState(BattleUIState.Default);
					RefreshBattleInfos();
				}

			}, string.Empty, string.Empty, string.Empty);

		}
		else if(SingletonMono<Managers>.I.Battle.reBattleInfo.RemainTime < 0)
		{

			SingletonMono<Managers>.I.Web.SendEndAttackGuild(oppoAccountId,  SingletonMono<Managers>.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Lose );

			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_310"), LangData.Get("Text_512"),
				(bool result) => { 

				this.EndBattle();

			}, string.Empty, string.Empty, string.Empty);
		}
		else
		{
			SingletonMono<Managers>.I.Web.SendOtherDeckInfo(oppoAccountId, EUtil.ReqUserInfoType.GuildBattleInfo, 0);
		}
	}

	public void TouchPlayer(int index)
	{

		// Slots can be opened only during the play phase; other phases show a notice instead.
		if( SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) != TimeEventManager.DailyTimeStateType.PlayTime )
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_513"), LangData.Get("Text_514"),
				(bool result) => {}, string.Empty, string.Empty, string.Empty);
			return;
		}


		// The touched index is a slot, matched to the first enemy with that BlindIndex whether
		// joinable or not. If no member matches, nothing changes.
		for( int i = 0; i < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; i++ )
		{

			GuildManager.GuildUserInfo gui = SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[i];

			if(gui.BattleInfo.BlindIndex == index)
			{
				SetState(BattleUIState.PlayerInfo);
				this.SelectUserInfo(gui);
				break;
			}

		}

	}

	/// <summary>
	/// Returns to EndTime during the end wait phase or to Default otherwise, then redraws. SetState
	/// comes first because RefreshBattleInfos fills boards according to the current state.
	/// </summary>
	private void EndBattle()
	{
		if(SingletonMono<Managers>.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.EndWaitPlayTime )
		{
			SetState(BattleUIState.EndTime);
			RefreshBattleInfos();
		}
		else
		{
			SetState(BattleUIState.Default);
			RefreshBattleInfos();
		}
	}

}
