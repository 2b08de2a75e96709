/*
 * Drives the PvP lobby screen: it shows the player's profile, season timer, selected deck and
 * master, and lets the player pick a mode (AI, Real or FriendShip) and start a match. One instance
 * at a time is tracked in s_inst, which is set by OnEnable and cleared by OnDisable;
 * SetActive(true) creates it lazily from a Resources prefab. Start fills every panel and then
 * aligns the stored mode with the season timer and the real-PvP unlock. Update redraws the timer
 * when DuelTime changes. All button presses go through OnBtnClick, which chooses an action by the
 * clicked GameObject's name. The chosen mode lives in the UI manager's SelectPvpModeTab, so it
 * carries over between openings.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIPvpBattle : MonoBehaviour
{
	public enum SelectMode
	{
		AI,
		Real,
		FriendShip
	}

	/// <summary>
	/// Holds the live instance and is the only static state; it is written only by OnEnable and
	/// OnDisable, never by the Inst getter.
	/// </summary>
	static UIPvpBattle s_inst = null;
	/// <summary>
	/// Instantiates the prefab only when no instance is enabled, then returns s_inst. It depends on
	/// Unity calling OnEnable during Instantiate for an active prefab. If the prefab were saved
	/// inactive, this would return null.
	/// </summary>
	static UIPvpBattle Inst
	{
		get
		{
			if(s_inst == null)
			{
				var go = (GameObject)Instantiate(Resources.Load("UI/UIPvpBattle", typeof(GameObject)), 
				                                 Vector3.zero, Quaternion.identity); 
				go.name = "UIPvpBattle";
				// Attaches the new object under the UI hierarchy, after which the local position
				// and scale are reset so the prefab's stored transform does not offset or scale
				// the screen.
				CFunc.UIChildAttach(go);
				go.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				go.gameObject.transform.localScale    = Vector3.one;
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
		s_inst = null;
		// Runs whenever the screen is deactivated, including through SetActive(false), so the
		// textures loaded for this screen can be released once it closes.
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive() 
	{
		if(s_inst == null)
		{
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// SetActive(true) only touches Inst for its creation side effect; the local variable is
	/// unused. SetActive(false) deactivates the object before calling Destroy, so OnDisable clears
	/// s_inst right away even though Destroy takes effect at the end of the frame.
	/// </summary>
	public static void SetActive( bool bActive ) 
	{
		if(bActive)
		{
			var inst = UIPvpBattle.Inst;
		}
		else
		{
			var inst = UIPvpBattle.s_inst;
			if(inst)
			{
				if(inst.gameObject.activeSelf)
				{
					inst.gameObject.SetActive(false);
				}
				Destroy(inst.gameObject);
			}
		}
	}
	
	public static UIPvpBattle GetInst() 
	{
		return s_inst;
	}

	/// <summary>
	/// Last DuelTime value drawn into timer. Update compares it against the live value so the label
	/// is rebuilt only when the time changes.
	/// </summary>
	double beforeTime = 0;

	/// <summary>
	/// Season timer label; it is looked up in InitString, so Update must not run before Start has
	/// completed.
	/// </summary>
	UILabel timer;

	/// <summary>
	/// Start button saved across the popup callbacks, which re-enable its component after the
	/// player answers.
	/// </summary>
	UIButton currentBtn;

	void Start()
	{
		CFunc.GetHUDC().TopInfos.gameObject.SetActive(true);
		// Seeds beforeTime with the current value so the first Update does not redraw the label
		// InitString has just filled.
		beforeTime = SingletonMono<Managers>.I.UserInfo.DuelTime;

		InitString();
		SetDeckInfos();
		SetMasterInfos();

		// Normalizes the stored mode before the buttons are built. A finished season (DuelTime 0
		// or below) always forces FriendShip. A stored Real selection also falls back to
		// FriendShip while real PvP is still locked.
		if(SingletonMono<Managers>.I.UserInfo.DuelTime <= 0)
		{
			CFunc.GetUICM().SelectPvpModeTab = SelectMode.FriendShip;
		}
		else
		{
			if(CFunc.GetUICM().SelectPvpModeTab == SelectMode.Real && 
			   !SingletonMono<Managers>.I.UserInfo.IsOpenRealPvp)
			{
				CFunc.GetUICM().SelectPvpModeTab = SelectMode.FriendShip;
			}
		}

		SetStartButton();

		if(SingletonMono<Managers>.I.UserInfo.IsBeforeRewardShow)
		{
			// The flag is cleared before the popup opens, so the end-of-season reward popup
			// appears only once even if the lobby is reopened.
			SingletonMono<Managers>.I.UserInfo.IsBeforeRewardShow = false;
			UIPvpEndPopup.SetActive(true);
		}
	}

	void InitString()
	{
		// Opens the PVP tutorial popup until tutorial step 6 is recorded as cleared. Text is
		// filled in on every Start regardless.
		if(!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(6))
		{
			UITutorialPopup.SetActive(true, EUtil.TutorialIndex.PVP, LangData.Get("Text_1080"));
		}

		Transform top = transform.FindChild("Top");
		top.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_707");
		top.FindChild("DetailCenter").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_580");
		top.FindChild("DetailBottom").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_581");
		
		Transform menu = top.FindChild("Menu");
		menu.FindChild("AIRanking").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_582");
		menu.FindChild("AIRanking").FindChild("Point").GetComponent<UILabel>().text = 
			string.Format(LangData.Get("Text_583"), EtcData.WinDS_Normal);
		menu.FindChild("RealRanking").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_584");
		menu.FindChild("RealRanking").FindChild("Point").GetComponent<UILabel>().text = 
			string.Format(LangData.Get("Text_583"), EtcData.WinDS_RealTime);
		menu.FindChild("NormalBattle").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_585");
		menu.FindChild("NormalBattle").FindChild("Point").GetComponent<UILabel>().text = LangData.Get("Text_586");

		Transform info = top.FindChild("MyInfo");
		Transform infoEnd = top.FindChild("EndSeason");

		infoEnd.FindChild("Back").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_984");
		infoEnd.FindChild("Back").FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_985");


		// Reads .Value directly, so this assumes the selected master index has an entry in
		// MasterData.
		var data = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);
		MasterData.MasterInfo info2 = data.Value;

		Texture text = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
			EUtil.AssetBundleData.playerimage, info2.Texture);
		info.FindChild("Texture").GetComponent<UITexture>().mainTexture = text;
		info.FindChild("Level").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", 
		                                                                     SingletonMono<Managers>.I.UserInfo.UserLevel, 
		                                                                     SingletonMono<Managers>.I.UserInfo.NickName);
		info.FindChild("Score").GetComponent<UILabel>().text = 
			string.Format(LangData.Get("Text_587"), SingletonMono<Managers>.I.UserInfo.DuelWin, 
			              SingletonMono<Managers>.I.UserInfo.DuelLose, 
			              SingletonMono<Managers>.I.UserInfo.DuelWinningStreak);
		info.FindChild("RankingInfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_382");
		info.FindChild("RewardInfo").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_49");
		// Builds the flag sprite name from the nation number, for example Nation 3 gives
		// "select_Country_icon03".
		info.FindChild("Nation").GetComponent<UISprite>().spriteName = 
			string.Format("select_Country_icon0{0}", SingletonMono<Managers>.I.UserInfo.Nation);
		info.FindChild("PointText").GetComponent<UILabel>().text = LangData.Get("Text_567");

		Transform mark = info.FindChild("Mark");
		if(!SingletonMono<Managers>.I.UserInfo.IsGuild)
		{
			mark.gameObject.SetActive(false);
		}
		else
		{
			text = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.guildimage, "MarkA" + SingletonMono<Managers>.I.Guild.MyGuild.MarkA);
			// Each guild mark layer is assigned only when its texture loads, so a missing bundle
			// entry leaves that layer's previous texture. The league mark g0 is assigned without a
			// check.
			if(text)
			{ mark.FindChild("g1").GetComponent<UITexture>().mainTexture = text; }
			text = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.guildimage, "MarkB" + SingletonMono<Managers>.I.Guild.MyGuild.MarkB);
			if(text)
			{ mark.FindChild("g2").GetComponent<UITexture>().mainTexture = text; }
			mark.FindChild("g0").GetComponent<UITexture>().mainTexture 
				= SingletonMono<Managers>.I.Guild.GetGuildLegueMark(SingletonMono<Managers>.I.Guild.MyGuild.BeforeSeasonLeague);
		}

		timer = info.FindChild("Time").GetComponent<UILabel>();
		// Casting DuelTime to int truncates fractional seconds, for example 125.7 becomes 125,
		// before formatting. Update builds the same string.
		timer.text = 
			string.Format("[FFFFFF]{0} : [2272BC]{1}", LangData.Get("Text_29"), 
			              CFunc.SecToFullTime3((int)SingletonMono<Managers>.I.UserInfo.DuelTime));

		info.FindChild("Point").GetComponent<UILabel>().text = 
			SingletonMono<Managers>.I.UserInfo.DuelScore + " " + LangData.Get("Text_1090");
		// A player who has not joined the duel season gets "--" instead of a ranking number.
		if(!SingletonMono<Managers>.I.UserInfo.IsDuelJoin)
		{
			info.FindChild("Ranking").GetComponent<UILabel>().text = LangData.Get("Text_382") + " : " + "--"; 
		}
		else
		{
			info.FindChild("Ranking").GetComponent<UILabel>().text = LangData.Get("Text_382") + " : " + 
				LangData.Get("Text_1089") + " " + SingletonMono<Managers>.I.UserInfo.DuelRanking;
		}

		Transform deck = top.FindChild("Deck");
		deck.FindChild("MasterText").GetComponent<UILabel>().text = LangData.Get("Text_572");
		deck.FindChild("DeckText").GetComponent<UILabel>().text = LangData.Get("Text_590");
	}

	void SetStartButton()
	{
		Transform bottomBtn = transform.FindChild("BottomBtn");

		Transform top = transform.FindChild("Top");
		Transform Menu = top.FindChild("Menu");

		// These three mode buttons show the current selection by disabling it. The selected button
		// is made not clickable, uses its disabled sprite as the highlighted look, and runs its
		// TweenScale.
		UIButton AIRankingBtn = Menu.FindChild("AIRanking").GetComponent<UIButton>();
		UIButton RealRankingBtn = Menu.FindChild("RealRanking").GetComponent<UIButton>();
		UIButton NormalBattleBtn = Menu.FindChild("NormalBattle").GetComponent<UIButton>();

		Transform MyInfo = top.FindChild("MyInfo");
		Transform EndSeason = top.FindChild("EndSeason");

		// This uses the same <= 0 test as Start, so a negative DuelTime also takes the
		// end-of-season branch here.
		if(SingletonMono<Managers>.I.UserInfo.DuelTime <= 0)
		{
			MyInfo.gameObject.SetActive(false);
			EndSeason.gameObject.SetActive(true);

			// At season end both ranked modes are locked with their "01" sprites, their tweens are
			// stopped, and an "End" caption is shown. Scale is reset to one because a stopped
			// TweenScale can leave the button part-way through its animation.
			AIRankingBtn.disabledSprite = "battle_mode_ai01";
			AIRankingBtn.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "battle_mode_ai01";
			AIRankingBtn.isEnabled = false;
			AIRankingBtn.GetComponent<TweenScale>().enabled = false;
			AIRankingBtn.transform.localScale = Vector3.one;
			AIRankingBtn.transform.FindChild("End").GetComponent<UILabel>().text = LangData.Get("Text_984");
			AIRankingBtn.transform.FindChild("End").gameObject.SetActive(true);

			RealRankingBtn.disabledSprite = "battle_mode_live01";
			RealRankingBtn.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "battle_mode_live01";
			RealRankingBtn.isEnabled = false;
			RealRankingBtn.GetComponent<TweenScale>().enabled = false;
			RealRankingBtn.transform.localScale = Vector3.one;
			RealRankingBtn.transform.FindChild("End").GetComponent<UILabel>().text = LangData.Get("Text_984");
			RealRankingBtn.transform.FindChild("End").gameObject.SetActive(true);

			// FriendShip is the forced mode here, so its button is disabled as the current
			// selection and keeps its tween running.
			NormalBattleBtn.isEnabled = false;
			NormalBattleBtn.GetComponent<TweenScale>().enabled = true;
		}
		else
		{
			MyInfo.gameObject.SetActive(true);
			EndSeason.gameObject.SetActive(false);

			AIRankingBtn.transform.FindChild("End").gameObject.SetActive(false);
			RealRankingBtn.transform.FindChild("End").gameObject.SetActive(false);

			AIRankingBtn.disabledSprite  = "battle_mode_ai02";
			// While real PvP is locked, the Real button keeps the "01" sprite whether or not it is
			// selected. It also stays disabled through the IsOpenRealPvp term below, so it cannot
			// be picked.
			RealRankingBtn.disabledSprite  = 
				SingletonMono<Managers>.I.UserInfo.IsOpenRealPvp ? "battle_mode_live02" : "battle_mode_live01";

			// Scales are reset before the tweens are toggled so a button whose tween is being
			// switched off does not stay enlarged.
			AIRankingBtn.transform.localScale = Vector3.one;
			RealRankingBtn.transform.localScale = Vector3.one;
			NormalBattleBtn.transform.localScale = Vector3.one;

			AIRankingBtn.GetComponent<TweenScale>().enabled = 
				(CFunc.GetUICM().SelectPvpModeTab == SelectMode.AI);
			RealRankingBtn.GetComponent<TweenScale>().enabled = 
				(CFunc.GetUICM().SelectPvpModeTab == SelectMode.Real);
			NormalBattleBtn.GetComponent<TweenScale>().enabled = 
				(CFunc.GetUICM().SelectPvpModeTab == SelectMode.FriendShip);

			// Exactly one of the three buttons is disabled: the one matching SelectPvpModeTab.
			// Real is additionally disabled while locked.
			AIRankingBtn.isEnabled = CFunc.GetUICM().SelectPvpModeTab != SelectMode.AI;
			RealRankingBtn.isEnabled = CFunc.GetUICM().SelectPvpModeTab != SelectMode.Real && 
				SingletonMono<Managers>.I.UserInfo.IsOpenRealPvp;
			NormalBattleBtn.isEnabled = CFunc.GetUICM().SelectPvpModeTab != SelectMode.FriendShip;
		}

		RefreshDuelUseCount();
	}

	/// <summary>
	/// Public so other code can redraw the start label after DuelUseCount changes. The button is
	/// enabled in every handled mode; the label shows the remaining count for AI and Real and fixed
	/// text for FriendShip. An unhandled mode value leaves the button untouched.
	/// </summary>
	public void RefreshDuelUseCount()
	{
		UIButton enterBtn = transform.FindChild("BottomBtn").FindChild("StartBtn").GetComponent<UIButton>();
		UILabel label = enterBtn.transform.FindChild("Label").GetComponent<UILabel>();
		switch(CFunc.GetUICM().SelectPvpModeTab)
		{
		case SelectMode.AI:
			enterBtn.isEnabled = true;
			label.text = string.Format(LangData.Get("Text_591"), SingletonMono<Managers>.I.UserInfo.DuelUseCount);
			break;
		case SelectMode.Real:
			enterBtn.isEnabled = true;
			label.text = string.Format(LangData.Get("Text_592"), SingletonMono<Managers>.I.UserInfo.DuelUseCount);
			break;
		case SelectMode.FriendShip:
			enterBtn.isEnabled = true;
			label.text = LangData.Get("Text_594");
			break;
		}
	}

	void SetMasterInfos()
	{
		Transform top = transform.FindChild("Top");
		Transform Deck = top.FindChild("Deck");
		Transform Master = Deck.FindChild("Master");

		var data = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);
		MasterData.MasterInfo info = data.Value;

		Texture text = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
			EUtil.AssetBundleData.portraitimage, info.Texture);
		Master.FindChild("Texture").GetComponent<UITexture>().mainTexture = text;
		// MakePixelPerfect sizes the widget to the portrait's native pixels, and the 0.8 scale is
		// applied afterward so it is not overwritten.
		Master.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
		Master.FindChild("Texture").GetComponent<UITexture>().transform.localScale = new Vector3(0.8f, 0.8f, 1f);
	}

	void SetDeckInfos()
	{
		Transform top = transform.FindChild("Top");
		Transform Deck = top.FindChild("Deck");
		
		// BattleDeck is the selected deck, 0 to 2. Its own deck button is disabled to mark it, and
		// the three team panels below all show teams from that one deck.
		int nIdx = CFunc.GetOption().BattleDeck;

		Transform deck = Deck.FindChild("Deck");
		for(int i=0; i<3; i++)
		{
			string str = string.Format("{0}DeckBtn", (i + 1));
			Deck.FindChild(str).GetComponent<UIButton>().isEnabled = (nIdx != i);
			Deck.FindChild(str).FindChild("Label").GetComponent<UILabel>().text = 
				string.Format("{0} {1}", LangData.Get("Text_Deck"), (i+1));
			
			var data = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(nIdx, i);

			Transform team = deck.FindChild(string.Format("{0}Team", (i+1)));
			// Korean keeps the team caption on one line; other languages put the number on a
			// second line.
			if(LangData.lType == EUtil.Language.Korean)
			{
				str = string.Format("{0} {1}", LangData.Get("Text_Team"), (i+1));
			}
			else
			{
				str = string.Format("{0}\n{1}", LangData.Get("Text_Team"), (i+1));
			}
			team.FindChild("Name").GetComponent<UILabel>().text = str;

			// A team with no members is hidden completely, so its class icon and cards are not
			// drawn.
			if(data.IsAllEmpty())
			{
				team.gameObject.SetActive(false);
			}
			else
			{
				team.gameObject.SetActive(true);

				float fAT = 0, fTU = 0, fDF = 0, fRE = 0, fTT = 0;
				SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(nIdx, i, 
				                                                         out fAT, out fTU, out fDF, 
				                                                         out fRE, out fTT);
				// The class icon is ranked from the team's five summed attribute values. It is
				// sized pixel-perfect first and then scaled to 0.7.
				string cs = CFunc.GetRank(fAT, fTU, fDF, fRE, fTT);
				UISprite ui = team.FindChild("Class").GetComponent<UISprite>();
				ui.spriteName = cs;
				ui.MakePixelPerfect();
				ui.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				
				for(int j=0; j<4; j++)
				{
					// Each of the four card slots maps to one mobAccountIndex field, and -1 marks
					// an empty slot. A slot is also hidden when the hero or its mob data cannot be
					// found.
					int n = -1;
					switch(j)
					{
					case 0: n = data.mobAccountIndex0; break;
					case 1: n = data.mobAccountIndex1; break;
					case 2: n = data.mobAccountIndex2; break;
					case 3: n = data.mobAccountIndex3; break;
					}
					GameObject go = team.FindChild(string.Format("Card{0}", j)).gameObject;
					if(n == -1)
					{
						go.SetActive(false);
					}
					else
					{
						UserManager.HeroInfo ub = SingletonMono<Managers>.I.UserInfo.GetHero(n);
						if(ub == null)
						{
							go.SetActive(false);
						}
						else
						{
							go.SetActive(true);
							
							var data2 = MobData.I.GetMobInfo(ub.MobIndex);
							if(data2.HasValue)
							{
                                MobData.MobInfo mobInfo = data2.Value;

								Transform main = go.transform.FindChild("main");
                                Texture text = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(
                                    EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Icon);
                                main.FindChild("Image").GetComponent<UITexture>().mainTexture = text;

								main.FindChild("Property").GetComponent<UISprite>().spriteName =
									CFunc.GetUIMobPropertyTexture(mobInfo.eProperty);
								
								Transform stars = main.FindChild("Stars");
								// Always walks seven star children and shows the first Rating of
								// them. For example, Rating 4 shows stars 0 to 3 and hides 4 to 6,
								// and any rating of 7 or more shows all seven.
								for(int k=0; k<7; k++)
								{
                                    if (k < mobInfo.Rating)
									{
										stars.FindChild(k.ToString()).gameObject.SetActive(true);
									}
									else
									{
										stars.FindChild(k.ToString()).gameObject.SetActive(false);
									}
								}
							}
							else
							{
								go.SetActive(false);
							}
						}
					}
				}
			}
		}
	}

	void Update()
	{
		if(beforeTime != SingletonMono<Managers>.I.UserInfo.DuelTime)
		{
			beforeTime = SingletonMono<Managers>.I.UserInfo.DuelTime;
			string str = 
				string.Format("[FFFFFF]{0} : [2272BC]{1}", LangData.Get("Text_29"), 
				              CFunc.SecToFullTime3((int)SingletonMono<Managers>.I.UserInfo.DuelTime));
			timer.text = str;

			// The end-of-season switch fires only when DuelTime becomes exactly 0. CancelInvoke
			// stops any pending Invoke calls on this component, and the buttons are rebuilt into
			// the locked season-end layout.
			if(SingletonMono<Managers>.I.UserInfo.DuelTime == 0)
			{
				CancelInvoke();
				CFunc.GetUICM().SelectPvpModeTab = SelectMode.FriendShip;
				SetStartButton();
			}
		}
	}

	public void OnBtnClick()
	{
		// Dispatches on the clicked button's GameObject name, so renaming a button in the prefab
		// silently disconnects its action.
		if(UIButton.current.gameObject.name.Equals("RewardInfo"))
		{
			UIPvpRewardPopup.SetActive(true);
		}
		else if(UIButton.current.gameObject.name.Equals("tipBtn0"))
		{
			// The numbers passed to the tip popup are its content indices for each tip button.
			UITutorialDescPopup.SetActive(true, 1, UIButton.current.gameObject);
		}
		else if(UIButton.current.gameObject.name.Equals("tipBtn1"))
		{
			UITutorialDescPopup.SetActive(true, 2, UIButton.current.gameObject);
		}
		else if(UIButton.current.gameObject.name.Equals("tipBtn2"))
		{
			UITutorialDescPopup.SetActive(true, 8, UIButton.current.gameObject);
		}
		else if(UIButton.current.gameObject.name.Equals("StartBtn"))
		{
			currentBtn = UIButton.current;
			// Disabling the UIButton component blocks repeated presses while a popup or request is
			// pending. The popup callbacks below re-enable it; the request branches leave it
			// disabled.
			currentBtn.enabled = false;

			if(CFunc.GetUICM().SelectPvpModeTab != SelectMode.FriendShip)
			{
				// With no ranked entries left, the player is offered an extra entry for
				// DuelBattleCountPrice Jalsanix, but only while DuelMaxUseCount is below
				// EtcData.LimitBattleCountDuel. Otherwise a notice is shown and nothing is bought.
				if(SingletonMono<Managers>.I.UserInfo.DuelUseCount == 0)
				{
					if(SingletonMono<Managers>.I.UserInfo.DuelMaxUseCount < EtcData.LimitBattleCountDuel)
					{
                        PopupManager.P.ShowPopup(EUtil.MoneyType.Jalsanix, EtcData.DuelBattleCountPrice, 
						                         EUtil.PopupID.None, LangData.Get("Text_1091"), 
						                         LangData.Get("Text_737"), (bool result) => 
						                         {
							currentBtn.enabled = true;
							if(result)
							{
								// The currency balance is checked only after the player confirms,
								// inside CheckAddPvpCount.
								CheckAddPvpCount();
							}
						});
					}
					else
					{ 
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, 
						                         LangData.Get("Text_1091"), LangData.Get("Text_738"), 
						                         (bool result) => 
						                         {
							currentBtn.enabled = true;
						});
					}
				}
				else if(SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(CFunc.GetOption().BattleDeck))
				{
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.BattleSlotCheck, 
					                         LangData.Get("Text_1093"), 
					                         LangData.Get("Text_593"), (bool result) => 
					                                 {
						currentBtn.enabled = true;
					});
				}
				else
				{
					AnalyticsManager.AM_MapVisited(EUtil.MapAnalyticsVisit.Duel);

					switch(CFunc.GetUICM().SelectPvpModeTab)
					{
					case SelectMode.AI:
						// When duelSelectInfo is empty, a new AI match is requested from the
						// server. When it has entries, the menus close and the AI opponent
						// selection screen opens.
						if(SingletonMono<Managers>.I.UserInfo.duelSelectInfo.Count == 0)
						{
							SingletonMono<Managers>.I.Web.SendStartAIPvpMatch();
						}
						else
						{
							CFunc.GetUICM().AllClose(UIManager.CloseMenuType.PvpBattle);
							UIPvpAISelect.SetActive(true);
						}
						break;
					case SelectMode.Real:
						SingletonMono<Managers>.I.Web.SendStartPvpMatch(CFunc.GetOption().BattleDeck);
						break;
					}
				}
			}
			else
			{
				SingletonMono<Managers>.I.Web.SendFriendShipPvpList();
				// FriendShip skips the entry-count and empty-team checks and just requests the
				// friend match list.
				currentBtn.enabled = false;
			}
		}
		else if(UIButton.current.gameObject.name.Equals("AIRanking"))
		{
			// The three mode buttons only store the new mode and rebuild the buttons and start
			// label; nothing is sent to the server.
			CFunc.GetUICM().SelectPvpModeTab = SelectMode.AI;
			SetStartButton();
		}
		else if(UIButton.current.gameObject.name.Equals("RealRanking"))
		{
			CFunc.GetUICM().SelectPvpModeTab = SelectMode.Real;
			SetStartButton();
		}
		else if(UIButton.current.gameObject.name.Equals("NormalBattle"))
		{
			CFunc.GetUICM().SelectPvpModeTab = SelectMode.FriendShip;
			SetStartButton();
		}
		else if(UIButton.current.gameObject.name.Equals("1DeckBtn"))
		{
			// Saves the pressed deck index (0 to 2) together with the current BattleTeam, then
			// redraws the deck panel from the option's BattleDeck.
			CFunc.GetOption().SaveBattleDeckTeam(0, CFunc.GetOption().BattleTeam);
			SetDeckInfos();
		}
		else if(UIButton.current.gameObject.name.Equals("2DeckBtn"))
		{
			CFunc.GetOption().SaveBattleDeckTeam(1, CFunc.GetOption().BattleTeam);
			SetDeckInfos();
		}
		else if(UIButton.current.gameObject.name.Equals("3DeckBtn"))
		{
			CFunc.GetOption().SaveBattleDeckTeam(2, CFunc.GetOption().BattleTeam);
			SetDeckInfos();
		}
		else if(UIButton.current.gameObject.name.Equals("RankingInfoBtn"))
		{
			// A new ranking request is sent only when CanRefreshRankingTime is 0; otherwise the
			// ranking screen opens without a request.
			if(SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime == 0)
			{
				SingletonMono<Managers>.I.Web.SendPvpRanking();
			}
			else
			{
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.PvpRanking, EUtil.MainUIMode.TopMenu);
			}
		}
		else if(UIButton.current.gameObject.name.Equals("DuelShopBtn"))
		{
			CFunc.GetUICM().SelectSpecialShopTab = EUtil.ShopTab.DuelCoin;
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
		}
	}

	void CheckAddPvpCount()
	{
		// If the balance is below the price, a Yes/No popup offers to open the shop on the
		// Jalsanix tab. Otherwise the purchase request goes straight to the server.
		if(SingletonMono<Managers>.I.UserInfo.Jalsanix < EtcData.DuelBattleCountPrice)
		{
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.PvpEnterRoom, LangData.Get("Text_48"), 
			                         LangData.Get("Text_474"), (bool result) =>
			                                 {
				if(result)
				{
					CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
					CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
				}
			});
		}
		else
		{
			SingletonMono<Managers>.I.Web.SendAddPvpCount();
		}
	}
}
