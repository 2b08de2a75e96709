/*
 * Drives the daily dungeon battle-ready screen as a single instance built from a prefab, shown
 * through the static SetActive and removed again by destroying it. On Start it fills the labels,
 * the day tiles and the difficulty buttons, and restores the saved difficulty and deck/team slot.
 * Player input arrives through OnBtnClick, which changes the difficulty or team slot, or runs a
 * chain of checks before sending the start request. Update refreshes the energy cost label each
 * frame from any time-event discount. SetDungeonIn then writes the chosen dungeon, difficulty and
 * team into the shared managers, moves the stage to the battle zone and destroys the screen.
 */
using UnityEngine;
using EUtil;

public class UIDailyDungeonBattleReady : MonoBehaviour
{
	/// <summary>
	/// Set by OnEnable and cleared by OnDisable, so it is non-null only while the screen's object
	/// is active.
	/// </summary>
	private static UIDailyDungeonBattleReady s_inst;

	public Transform[] Days;
	public Transform tTop;
	public Transform tBottom;
	public Transform tMid;

	/// <summary>
	/// Difficulty index: the Easy, Normal and Hard buttons set 0, 1 and 2, and SetDungeonIn picks
	/// the map by this value.
	/// </summary>
	private int Diff;
	private Transform SelectTeam;
	private Transform TeamBtn;
	private Transform Pages;
	/// <summary>
	/// Deck and team packed as deck * 3 + team, kept in 0..8 by the Left/Right handlers. For
	/// example, deck 2 and team 1 give slot 7.
	/// </summary>
	private int _dungeonSelectSlot;
	private UILabel doCount;
	private GameObject eventGo;
	private DailyDungeonData.DungeonInfo dInfo;
	private UIButton currentBtn;
	/// <summary>
	/// Dungeon index chosen by the caller of SetActive. It stays -1 until then, so no day tile
	/// matches it.
	/// </summary>
	private int SelectDungeon = -1;
	/// <summary>
	/// Dark gray tint for the symbols on day tiles that are not selected.
	/// </summary>
	private Color vColor = new Color(0.21960784f, 0.21960784f, 0.21960784f);

	public static UIDailyDungeonBattleReady GetInst ()
	{
		return s_inst;
	}


	public static bool GetActive ()
	{
		if (s_inst == null)
		{
			return false;
		}

		// Reports the object's own active flag, so this is false whenever no instance exists.
		return s_inst.gameObject.activeSelf;
	}


	public static void SetActive (bool bActive, int SelectDungeon)
	{
		UIDailyDungeonBattleReady inst = null;

		if (bActive == true)
		{
			// The getter instantiates the prefab when needed. SelectDungeon is assigned here
			// before Start runs, and InitData reads it there to mark the selected day.
			inst = Inst;
			inst.SelectDungeon = SelectDungeon;
		}
		else
		{
			inst = s_inst;

			if (inst) 
			{
				// Deactivating first runs OnDisable, which clears s_inst at once rather than at
				// the end of the frame when Destroy takes effect.
				if(inst.gameObject.activeSelf == true)
				{
					inst.gameObject.SetActive(false);
				}

				Destroy(inst.gameObject);
			}
		}
	}


	private static UIDailyDungeonBattleReady Inst
	{
		get
		{
			// Instantiate only builds the object. s_inst is filled by OnEnable during that call,
			// which relies on the prefab being saved active.
			if(s_inst == null) 
			{
				GameObject ins = (GameObject)Instantiate (Resources.Load("UI/UIDailyDungeonBattleReady", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				ins.name = "UIDailyDungeonBattleReady";
				
				// The new object is attached under the UI root before its local position and scale
				// are reset, so the reset is relative to that parent.
				CFunc.UIChildAttach(ins);
				
				ins.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				ins.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}


	private void OnEnable()
	{
		s_inst = this;
	}


	private void OnDisable()
	{
		s_inst = null;
	}


	private void OnDestroy()
	{

	}


	////////////////////////////////////////
	void Start ()
	{
		// The saved difficulty must be loaded before InitData, because InitData highlights it
		// through SelectDiffImage.
		Diff = CFunc.GetOption ().DailyDungeonDifficulty;

		InitData ();

		// Rebuilds the slot from the saved deck and team. InitData must have run first, because
		// ChangeTeamSelect uses the SelectTeam, TeamBtn and Pages references it caches.
		this._dungeonSelectSlot = CFunc.GetOption().BattleDeck * 3 + CFunc.GetOption().BattleTeam;
		this.ChangeTeamSelect(this._dungeonSelectSlot);

		// The panel holding the video button starts hidden. SuccessVideo is the only place here
		// that sets that button's state.
		transform.FindChild("BottomR").gameObject.SetActive (false);
	}


	private void InitData ()
	{
		//상단
		tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_449");
		tBottom.FindChild("StartBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_46");
		doCount = tBottom.FindChild("StartBtn").FindChild("DoCount").FindChild("Count").GetComponent<UILabel>();
		eventGo = tBottom.FindChild ("StartBtn").FindChild ("event").gameObject;
		Transform tPieces = tTop.FindChild("Pieces");
		tPieces.FindChild("0").FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.EvolutionStoneBlue);
		tPieces.FindChild("1").FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.EvolutionStoneGreen);
		tPieces.FindChild("2").FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.EvolutionStoneOrange);
		tPieces.FindChild("3").FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.EvolutionStoneRed);
		tPieces.FindChild("4").FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.UserInfo.EvolutionStoneGray);

		//요일
		Days[0].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_451");
		Days[1].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_452");
		Days[2].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_453");
		Days[3].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_454");
		Days[4].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_455");
		Days[5].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_456");
		Days[6].FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_457");

		for(int i = 0; i < Days.Length; i++)
		{
			// The dungeon id comes from the tile's object name, while the bg sprite name below
			// comes from its array position i.
			int idx = int.Parse(Days[i].name);
			UISprite piece = Days[i].FindChild("piece").GetComponent<UISprite>();
			DailyDungeonData.DungeonInfo? dungeonInfo = DailyDungeonData.I.GetDungeon(idx);
			
			// Reading Value on an empty nullable throws, so every tile name must match a dungeon
			// in DailyDungeonData.
			DailyDungeonData.DungeonInfo nonNullDungeonInfo = dungeonInfo.Value;

			piece.spriteName = nonNullDungeonInfo.Symbol;
			
			//SelectImage
			if(SelectDungeon == idx)
			{
				Days[i].FindChild("bg").GetComponent<UISprite>().spriteName = "daily0" + i.ToString() + "_1";
				Days[i].FindChild("piece").GetComponent<UISprite>().color = Color.white;
			}
			else
			{
				Days[i].FindChild("bg").GetComponent<UISprite>().spriteName = "daily0" + i.ToString() + "_2";
				Days[i].FindChild("piece").GetComponent<UISprite>().color = vColor;
			}
		}

		//배틀 준비 텍스트
		tMid.FindChild("TopBg1").FindChild("t1").GetComponent<UILabel>().text = LangData.Get("Text_458");
		tMid.FindChild("TopBg2").FindChild("t2").GetComponent<UILabel>().text = LangData.Get("Text_459");

		//버튼
		Transform tLevel = tMid.FindChild("Level");

		tLevel.FindChild("Easy").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_460");
		tLevel.FindChild("Normal").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_461");
		tLevel.FindChild("Hard").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_462");

		// Dungeon indexes above 5 use a different set of difficulty descriptions from the lower
		// ones.
		if(SelectDungeon > 5)
		{
			tLevel.FindChild("EasyLabel").GetComponent<UILabel>().text = LangData.Get("Text_856");
			tLevel.FindChild("NormalLabel").GetComponent<UILabel>().text = LangData.Get("Text_857");
			tLevel.FindChild("HardLabel").GetComponent<UILabel>().text = LangData.Get("Text_858");
		}
		else
		{
			tLevel.FindChild("EasyLabel").GetComponent<UILabel>().text = LangData.Get("Text_463");
			tLevel.FindChild("NormalLabel").GetComponent<UILabel>().text = LangData.Get("Text_854");
			tLevel.FindChild("HardLabel").GetComponent<UILabel>().text = LangData.Get("Text_855");
		}

		//labels
		tLevel.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " +
			SingletonMono<Managers>.I.UserInfo.DailyJoinCount.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount.ToString();	
		tLevel.FindChild("buffsubject").GetComponent<UILabel>().text = LangData.Get("Text_465");

		SelectDiffImage (Diff);

		// 팀 선택
		SelectTeam = tMid.FindChild("SelectTeam");
		// These three references are used by ChangeTeamSelect and DefaultSetttingCard, so they
		// must be set before either runs.
		TeamBtn = SelectTeam.FindChild("TeamBtn");
		Pages = SelectTeam.FindChild("Page");
	}

	/// <summary>
	/// Writes the per-dungeon join count for SelectDungeon into tMid's own "cnt" label, which is
	/// separate from the Level/cnt label filled by InitData and SuccessVideo.
	/// </summary>
	public void CountSet()
	{
		UserManager.PieceDungeonInfo info = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon( this.SelectDungeon );

		tMid.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " + 
			info.JoinCount.ToString() + "/" + info.MaxJoinCount.ToString();
	}

	private void ChangeTeamSelect(int SelectPage)
	{
		// Unpacks the slot. For example, SelectPage 7 gives deck 2 and team 1, lights page dot 7
		// and shows "Deck 3 Team 2" using the texts' own words.
		int DeckIndex = SelectPage / 3;
		int TeamIndex = SelectPage % 3;

		// Assumes the Page object has children named "0" to "8", one dot per slot.
		for(int i = 0; i < 9; i++)
			Pages.transform.FindChild(i.ToString()).GetComponent<UISprite> ().spriteName = (i == SelectPage ? "card_set_point01" : "card_set_point00");
		
		SelectTeam.FindChild ("TeamDeck").GetComponent<UILabel> ().text = string.Format ("{0} {1} {2} {3}",
		                                                                                     LangData.Get ("Text_Deck"), DeckIndex + 1,
		                                                                                     LangData.Get ("Text_Team"), TeamIndex + 1);
		
		UserManager.teamInfo _team = SingletonMono<Managers>.I.UserInfo.GetTeamInfo (DeckIndex, TeamIndex);
		
		Transform tClass = TeamBtn.transform.FindChild ("Class");

		// The rank badge is hidden for a team with no members. Otherwise its sprite is the rank
		// that CFunc.GetRank derives from the team's five attribute percentages.
		if(_team.IsAllEmpty())
		{
			tClass.gameObject.SetActive(false);		
		}
		else
		{
			tClass.gameObject.SetActive(true);

			float percentHP, percentPA, percentPD, percentMA, percentMD;
			SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(DeckIndex, TeamIndex, 
			                                                         out percentHP, out percentPA, out percentPD, out percentMA, out percentMD);
			string rankName = CFunc.GetRank(percentHP, percentPA, percentPD, percentMA, percentMD);

			tClass.FindChild("Class").GetComponent<UISprite>().spriteName = rankName;
			tClass.FindChild("Class").GetComponent<UISprite>().MakePixelPerfect();
		}

		// Fills the four member cards. A card gets the leader badge when its member index equals
		// the team's leaderIndex.
		DefaultSetttingCard( 0, _team.mobAccountIndex0, _team.mobAccountIndex0 == _team.leaderIndex );
		DefaultSetttingCard( 1, _team.mobAccountIndex1, _team.mobAccountIndex1 == _team.leaderIndex );
		DefaultSetttingCard( 2, _team.mobAccountIndex2, _team.mobAccountIndex2 == _team.leaderIndex );
		DefaultSetttingCard( 3, _team.mobAccountIndex3, _team.mobAccountIndex3 == _team.leaderIndex );
	}


	/// <summary>
	/// Shows or hides one member card named UICardItem0..3. The card is hidden when the slot is -1
	/// (empty), when the user has no hero with that id, or when the hero's mob has no MobData
	/// entry.
	/// </summary>
	private void DefaultSetttingCard( int slotIndex, int MobAccountID, bool isLeader )
	{
		string uiCardItemName = string.Format("UICardItem{0}", slotIndex);
		
		GameObject uiCardItem = TeamBtn.FindChild( uiCardItemName ).gameObject;
		
		//EmptyCard
		if( MobAccountID == -1 )
		{
			uiCardItem.SetActive( false );
			return;
		}
		
		UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetHero( MobAccountID );
		
		if( heroInfo == null )
		{
			uiCardItem.SetActive( false );
			return;
		}
		
		uiCardItem.SetActive( true );
		
		
		MobData.MobInfo? mobInfo = MobData.I.GetMobInfo( heroInfo.MobIndex );
		
		if( mobInfo.HasValue == true )
		{
			Transform tMain = uiCardItem.transform.FindChild( "main" );
			tMain.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.Mon, "Mon" + mobInfo.Value.Icon );
			tMain.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture( mobInfo.Value.eProperty );
			tMain.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = mobInfo.Value.Cost.ToString();
			tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + heroInfo.MobLevel.ToString() ;
			// Heroes at or above the basic max level get a red level label.
			if( heroInfo.MobLevel >= EtcData.MonsterBasicMAXLevel )
			{
				tMain.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
			}
			
			//star
			Transform tStars = tMain.FindChild ("Stars");				
			// Shows the first Rating stars out of seven. For example, Rating 4 turns on stars 0–3
			// and turns off stars 4–6.
			for( int i = 0; i < 7; ++i )
			{
				if (i < mobInfo.Value.Rating)
				{
					tStars.FindChild(i.ToString()).gameObject.SetActive(true);
				}
				else
				{
					tStars.FindChild(i.ToString()).gameObject.SetActive(false);
				}
			}
			
			//leaderIcon
			Transform tLeaderBg = tMain.FindChild ("LeaderBg");			
			// Not every card prefab has a LeaderBg child, so the badge is only handled when the
			// child is found.
			if( tLeaderBg )
			{				
				if( isLeader == true )
				{
					tLeaderBg.gameObject.SetActive( true );
					tLeaderBg.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
				}
				else
				{
					tLeaderBg.gameObject.SetActive( false );
				}
			}

		}
		else
		{
			uiCardItem.SetActive( false );
		}
	}

	//////////////////////////////////////////////
	void Update ()
	{
		// Runs every frame. With a positive discount, the label shows the cost minus the discount
		// as a float, for example 10 - 2 gives "8", and the event marker is shown.
		if (SingletonMono<Managers>.I.TimeEvent.TimeEvents != null) 
		{
			float discountRate = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue (
				TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.DailyDungeon);

			if (discountRate > 0.0f) 
			{
				doCount.text = (EtcData.ConsumeAPDailyDungeon - discountRate).ToString ();

				doCount.color = Color.green;

				if (!eventGo.activeSelf)
				{
					eventGo.SetActive(true);
				}
			}
			else 
			{
				// A zero discount restores the base cost and white color but leaves eventGo as it
				// is. Only the null-TimeEvents branch below hides the marker.
				doCount.text = EtcData.ConsumeAPDailyDungeon.ToString ();
				doCount.color = Color.white;
			}
		}
		else 
		{
			doCount.text = EtcData.ConsumeAPDailyDungeon.ToString ();
			doCount.color = Color.white;

			if (eventGo.activeSelf) 
			{
				eventGo.SetActive(false);
			}
		}
	}

	//////////////////////////////////////////////
	public void OnBtnClick ()
	{
		// One handler serves every button on the screen and tells them apart by the pressed
		// UIButton's object name.
		if(UIButton.current.name.Equals("StartBtn"))
		{
			currentBtn = UIButton.current;
			
			// The start button stays disabled until a popup callback re-enables it, so a repeated
			// tap cannot send a second start request. On the path that sends the request, nothing
			// here re-enables it.
			currentBtn.enabled = false;
			
			// The slot is unpacked the same way as in ChangeTeamSelect, so the team checked here
			// is the one the screen shows.
			int DeckIndex = _dungeonSelectSlot / 3;
			int TeamIndex = _dungeonSelectSlot % 3;
			
			UserManager.teamInfo _team = SingletonMono<Managers>.I.UserInfo.GetTeamInfo (DeckIndex, TeamIndex);
			
			// The checks run in this order: empty team, then daily entry limit, then energy, then
			// hero inventory capacity. Only a start that passes all four sends the request.
			if (_team.IsAllEmpty ()) 
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_200"), (bool result) => {
					currentBtn.enabled = true;
				}, string.Empty, string.Empty, string.Empty );
			}
			else if (SingletonMono<Managers>.I.UserInfo.DailyJoinCount >= SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount) 
			{
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn, LangData.Get("Text_71"), LangData.Get("Text_466"), (bool result) => {
					currentBtn.enabled = true;
				}, string.Empty, string.Empty, string.Empty );
			}
			else
			{
				int apCost = EtcData.ConsumeAPDailyDungeon;

				if (SingletonMono<Managers>.I.TimeEvent.TimeEvents != null) {
					float discountRate = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue (
						TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.DailyDungeon);
					
					if (discountRate > 0.0f) {
						// The discount is cast to int before it is subtracted, so a fractional
						// discount is cut down. For example, 10 - (int)2.5 gives 8.
						apCost -= (int)discountRate;
					}
				}

				if (SingletonMono<Managers>.I.UserInfo.CurrentActionPoint < apCost) 
				{
					// Players below level 4 who lack energy get no popup at all, and the button
					// is enabled again at once.
					if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4) 
					{
						PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get ("Text_48"), LangData.Get ("Text_467"), (bool result) => {
							currentBtn.enabled = true;
							
							if (result)
							{
								CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
								CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
							}
							
						}, string.Empty, string.Empty, string.Empty );
					}
					else
					{
						currentBtn.enabled = true;
					}
				} 
				else if (SingletonMono<Managers>.I.UserInfo.Heros.Count > SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount) 
				{
					PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get ("Text_48"), LangData.Get("Text_986"), (bool result) => {
						currentBtn.enabled = true;
						
						if (result) 
						{
							CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
						}
					}, string.Empty, string.Empty, string.Empty );
				}
				else
				{
					AnalyticsManager.AM_MapVisited (MapAnalyticsVisit.DailyDungeon);

					// Marks this start as a fresh entry rather than a replay before the request is
					// sent.
					SingletonMono<Managers>.I.UserInfo.isDungeonRePlay = false;

					// Sends only the difficulty as dungeon-specific data. The chosen dungeon index
					// is not part of this call.
					SingletonMono<Managers>.I.Web.SendStartcontent( 0, DungeonType.Daily, 0, Diff, 0, 0, 0);
				}
			}

			return;
		}

		if(UIButton.current.name.Equals("Easy"))
		{
			// Each difficulty button updates the field, saves it to options so the next Start
			// restores it, and redraws the buttons.
			Diff = 0;
			CFunc.GetOption().SaveDailyDungeonDifficulty( Diff );
			SelectDiffImage (Diff);
		}
		else if(UIButton.current.name.Equals("Normal"))
		{
			Diff = 1;
			CFunc.GetOption().SaveDailyDungeonDifficulty( Diff );
			SelectDiffImage (Diff);
		}	
		else if(UIButton.current.name.Equals("Hard"))
		{
			Diff = 2;
			CFunc.GetOption().SaveDailyDungeonDifficulty( Diff );
			SelectDiffImage (Diff);
		}

		else if ( UIButton.current.name.Equals("LeftBtn") ) 
		{
			// Stops at slot 0, so the clamp below is a second guard that only matters if the slot
			// was already out of range.
			if( _dungeonSelectSlot == 0 )
				return;
			
			_dungeonSelectSlot--;
			
			if( _dungeonSelectSlot < 0 )
			{
				_dungeonSelectSlot = 0;
			}
			
			ChangeTeamSelect( _dungeonSelectSlot );
		}
		else if ( UIButton.current.name.Equals("RightBtn") ) 
		{
			// Stops at the last slot, 8, which is deck 2 and team 2.
			if( _dungeonSelectSlot == 8 )
				return;
			
			_dungeonSelectSlot++;
			
			if( _dungeonSelectSlot > 8 )
			{
				_dungeonSelectSlot = 8;
			}
			
			ChangeTeamSelect( _dungeonSelectSlot );
		}
		else if (UIButton.current.gameObject.name.Equals ("tipBtn"))
		{
			UITutorialDescPopup.SetActive ( true , 6 , UIButton.current.gameObject );
		}
		else if (UIButton.current.gameObject.name.Equals("ShowVideoBtn"))
		{
			// Stops all audio before the ad video plays.
			AudioController.StopAll();
			
			SingletonMono<Managers>.I.AdsMgr.ShowVideo( AdsManager.AdsZoneType.DailyDungeon, 0, 0 );
		}
	}

	/// <summary>
	/// Saves the current deck and team, sets the battle, map and game-mode state for the given
	/// dungeon at the current Diff, and then leaves for the battle zone.
	/// </summary>
	public void SetDungeonIn(int DayDungeonIndex)
	{
		this.SelectDungeon = DayDungeonIndex;

		// Value throws if the index has no dungeon entry, and dInfo is assigned only here.
		this.dInfo = DailyDungeonData.I.GetDungeon(this.SelectDungeon).Value;

		int deckIndex = _dungeonSelectSlot / 3;
		int teamIndex = _dungeonSelectSlot % 3;

		CFunc.GetOption().SaveBattleDeckTeam(deckIndex, teamIndex);

		SingletonMono<Managers>.I.Battle.DungeonType = EUtil.DungeonType.Daily;

		SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Dungeon;

		string mapImage = string.Empty;

		// A Diff outside 0–2 leaves CurrentMapID unchanged and mapImage empty.
		if(Diff == 0)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = this.dInfo.Easy_MapIndex;
			mapImage = this.dInfo.Easy_Mapimage;
		}
		else if(Diff == 1)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = this.dInfo.Normal_MapIndex;
			mapImage = this.dInfo.Normal_Mapimage;
		}
		else if(Diff == 2)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = this.dInfo.Hard_MapIndex;
			mapImage = this.dInfo.Hard_Mapimage;
		}

		CFunc.eGameMode = EUtil.GameMode.Run;

		SingletonMono<Managers>.I.Map.CurrentDungeonDiff = Diff;

		SingletonMono<Managers>.I.Map.CurrentDungeonIndex = this.SelectDungeon;

		SingletonMono<Managers>.I.Battle.IsQuest = false;

		SingletonMono<Managers>.I.Map.IsBossMap = false;

		// The battle counts as a quest battle only when the current quest is of type "Daily" and
		// the quest manager accepts the extra-quest check. In that case the extra quest is marked
		// as ended.
		QuestData.QuestInfo? quest = QuestData.I.GetQuest (SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex);
		
		if (quest.HasValue) 
		{
			if (quest.Value.type.Equals ("Daily") && SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest ()) 
			{
				SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;		
				SingletonMono<Managers>.I.Battle.IsQuest = true;
			}
		}

		// The stage change is started before the menus are closed and this object is destroyed, so
		// it is called while the screen's data is still in place.
		SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, mapImage, EUtil.BGType.Black);

		CFunc.GetUICM().AllClose(UIManager.CloseMenuType.DungeonBattle);

		Destroy(gameObject);
	}

	/// <summary>
	/// Highlights the chosen difficulty with its "01" sprite and shows the other two with "00".
	/// Setting normalSprite as well keeps the button from switching back to the old sprite after
	/// hover or press. Values outside 0–2 change nothing.
	/// </summary>
	private void SelectDiffImage(int i)
	{		
		Transform tLevel = tMid.FindChild("Level");
		
		if(i == 0)
		{
			tLevel.FindChild("Easy").GetComponent<UIButton>().normalSprite = "button_easy01";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy01";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Normal").GetComponent<UIButton>().normalSprite = "button_normal00";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal00";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Hard").GetComponent<UIButton>().normalSprite = "button_hard00";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard00";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
		else if(i == 1)
		{
			tLevel.FindChild("Easy").GetComponent<UIButton>().normalSprite = "button_easy00";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy00";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Normal").GetComponent<UIButton>().normalSprite = "button_normal01";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal01";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Hard").GetComponent<UIButton>().normalSprite = "button_hard00";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard00";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
		else if(i == 2)
		{
			tLevel.FindChild("Easy").GetComponent<UIButton>().normalSprite = "button_easy00";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy00";
			tLevel.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Normal").GetComponent<UIButton>().normalSprite = "button_normal00";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal00";
			tLevel.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tLevel.FindChild("Hard").GetComponent<UIButton>().normalSprite = "button_hard01";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard01";
			tLevel.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}

	}
	
	/// <summary>
	/// Redraws the shared daily entry count, and shows the video button only while
	/// DailyDungeonVideoCount is 0.
	/// </summary>
	public void SuccessVideo()
	{
		Transform tLevel = tMid.FindChild("Level");
		
		tLevel.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " +
			SingletonMono<Managers>.I.UserInfo.DailyJoinCount.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount.ToString();	
		
		transform.FindChild("BottomR").FindChild("ShowVideoBtn").gameObject.SetActive(SingletonMono<Managers>.I.UserInfo.DailyDungeonVideoCount == 0);
	}
}
