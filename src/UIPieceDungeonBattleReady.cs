/*
 * Drives a pre-battle screen for one piece dungeon. A single instance is created on demand from a
 * Resources prefab and reached through a static reference that OnEnable sets and OnDisable clears.
 * Start loads the saved difficulty, fills the monster, reward-count and label widgets in InitData,
 * then restores the saved deck/team slot. OnBtnClick routes every button by its GameObject name:
 * difficulty choice, team paging, skill popups and the start request, which runs a chain of entry
 * checks before asking the server to start. SetDungeonIn turns the chosen difficulty and team into
 * battle and map state, moves to the battle stage and destroys the page.
 */
using UnityEngine;
using System;
using EUtil;

public class UIPieceDungeonBattleReady : MonoBehaviour
{
	/// <summary>
	/// Two skill buttons; InitData shows or hides the child named "icon" under index 0 for the
	/// first skill and index 1 for the second.
	/// </summary>
	public	UIButton[]	activeSkills;
	public	Transform	tTop;
	public	Transform	tBottom;
	public	Transform	tMid;

	/// <summary>
	/// Set only in OnEnable and cleared in OnDisable, so it is non-null only while the page object
	/// is active.
	/// </summary>
	private	static	UIPieceDungeonBattleReady s_inst = null;
	/// <summary>
	/// Creates the page the first time it is needed. The getter returns s_inst straight after
	/// Instantiate, so it depends on the spawned object's OnEnable having already stored itself
	/// there.
	/// </summary>
	private static UIPieceDungeonBattleReady Inst
	{
		get
		{
			if(s_inst == null)
			{
				// Loads the prefab from the Resources path and places it at the origin with no
				// rotation.
				GameObject res = (GameObject)Instantiate(Resources.Load("UI/UIPieceDungeonBattleReady", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				res.name = "UIPieceDungeonBattleReady";
				// Attaches the new object under the UI root before its local position and scale
				// are reset, so those values are relative to that parent.
				CFunc.UIChildAttach(res);
				res.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				res.gameObject.transform.localScale = Vector3.one;				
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
		// Hides any open skill description popup so it does not outlive this page.
		UIDescPopup.SetActive( false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);

		// Clearing the reference makes GetActive return false and makes the next Inst call create
		// a fresh page.
		s_inst = null;
		
		Resources.UnloadUnusedAssets();
	}

	void OnDestroy()
	{
		// Also hides the popup when the object is destroyed without going through OnDisable first.
		UIDescPopup.SetActive( false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
	}

	public static UIPieceDungeonBattleReady GetInst()
	{
		return s_inst;
	}

	/// <summary>
	/// Returns false when no page exists, otherwise the page object's own active flag.
	/// </summary>
	public static bool GetActive()
	{
		if(s_inst == null) return false;
		
		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Opening stores the dungeon number right after creation. Start has not run yet at that point,
	/// so it reads the new value instead of the -1 default. Closing deactivates the page first,
	/// which runs OnDisable, and then destroys it.
	/// </summary>
	public static void SetActive(bool bActive, int SelectDungeon)
	{
		UIPieceDungeonBattleReady Page = null;
		if(bActive)
		{
			Page = Inst;
			Page.SelectDungeon = SelectDungeon;
		}
		else 
		{
			Page = s_inst;
			if(Page)
			{
				if(Page.gameObject.activeSelf) Page.gameObject.SetActive(bActive);
				Destroy(Page.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Requires SelectDungeon to be set to a 1-based dungeon number, because the saved difficulty
	/// array is read at SelectDungeon-1.
	/// </summary>
	void Start()
	{
		Debug.Log(CFunc.GetOption().PieceDungeonDifficulty.Length + " _DUNGS");
		// Uses the difficulty last saved for this dungeon (0 easy, 1 normal, 2 hard) as the
		// starting choice.
		Diff = CFunc.GetOption().PieceDungeonDifficulty[SelectDungeon-1];
		// InitData must run before ChangeTeamSelect, because it looks up the SelectTeam, TeamBtn
		// and Pages transforms that ChangeTeamSelect uses.
		InitData();
		
		// Packs deck and team into one slot index from 0 to 8 with three teams per deck, e.g. deck
		// 2, team 1 gives 2*3+1 = 7.
		_dungeonSelectSlot = CFunc.GetOption().BattleDeck * 3 + CFunc.GetOption().BattleTeam;
		ChangeTeamSelect(_dungeonSelectSlot);
	}

	/// <summary>
	/// Current difficulty: 0, 1 or 2. Changed by the Easy/Normal/Hard buttons and read by
	/// SetDungeonIn and the start request.
	/// </summary>
	private	int	Diff;
	/// <summary>
	/// 1-based dungeon number; the -1 default is replaced by SetActive before Start runs.
	/// </summary>
	private	int	SelectDungeon = -1;
	
	private	Transform	SelectTeam;
	private	Transform	TeamBtn;
	private	Transform	Pages;
	
	/// <summary>
	/// Selected deck/team slot from 0 to 8, decoded with /3 for the deck and %3 for the team.
	/// </summary>
	private	int		_dungeonSelectSlot;

	/// <summary>
	/// Dungeon record cached by InitData. SetDungeonIn reads its map indices and images, and the
	/// skill buttons reload it.
	/// </summary>
	private	PieceDungeonData.DungeonInfo	dInfo;


	/// <summary>
	/// Fills the static part of the page from the dungeon record and its related monster. Calling
	/// Value on the dungeon lookup throws when the lookup is empty, so SelectDungeon must name an
	/// existing dungeon. When the monster is missing the method returns before any widget is
	/// filled, and the team-panel references at its end stay unset.
	/// </summary>
	void InitData()
	{
		PieceDungeonData.DungeonInfo? dungeonData = PieceDungeonData.I.GetDungeon(SelectDungeon);
		dInfo = dungeonData.Value;
		MobData.MobInfo? mob = MobData.I.GetMobInfo(dInfo.RelatedMonster);
		if(!mob.HasValue) return;

		tTop.FindChild("name" ).GetComponent<UILabel>().text = LangData.Get("Text_475");
		tBottom.FindChild("StartBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_46");
		// Caches the cost label and the event marker on the start button for Update, which
		// rewrites them every frame.
		doCount = tBottom.FindChild("StartBtn").FindChild("DoCount").FindChild("Count").GetComponent<UILabel>();
		eventGo = tBottom.FindChild("StartBtn").FindChild("event").gameObject;

		Transform tF;

		// 속성
		tF = tTop.FindChild("TopAttribute");
		tF.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobSubText(mob.Value.eSubType);
		tF.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobSubTexture(mob.Value.eSubType);
		tF.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobMainText(mob.Value.eMainType);
		tF.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobMainTexture(mob.Value.eMainType);
		tF.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobAttrText(mob.Value.eProperty);
		tF.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobAttrTexture(mob.Value.eProperty);

		// 스킬 정보
		tF = tTop.FindChild("Skills");
		tF.FindChild("ActiveTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_106");
		// A skill icon is shown only when both the skill index and its icon index are above -1.
		// Otherwise the icon child is hidden so that a previous texture does not stay on screen.
		if(mob.Value.SkillIndex0 > -1 && mob.Value.SkillIcon1 > -1)
		{
			Transform trIcon = activeSkills[0].gameObject.transform.FindChild("icon");
			trIcon.gameObject.SetActive(true);
			Texture texSkill = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillicon, mob.Value.SkillIcon1.ToString());
			// Unity objects convert to false when missing, so a failed bundle load leaves the old
			// texture and only logs the name.
			if(texSkill)
			{
				trIcon.GetComponent<UITexture>().mainTexture = texSkill;
			}
			else
			{
				Debug.Log("Image/Skill/"+mob.Value.SkillIcon1.ToString()+" not exist");
			}
		}
		else
		{
			Transform trIcon = activeSkills[0].gameObject.transform.FindChild("icon");
			trIcon.gameObject.SetActive(false);
		}
		if(mob.Value.SkillIndex1 > -1 && mob.Value.SkillIcon2 > -1)
		{
			Transform trIcon = activeSkills[1].gameObject.transform.FindChild("icon");
			trIcon.gameObject.SetActive(true);
			Texture texSkill = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillicon, mob.Value.SkillIcon2.ToString());
			if(texSkill)
			{
				trIcon.GetComponent<UITexture>().mainTexture = texSkill;
			}
			else
			{
				Debug.Log("Image/Skill/"+mob.Value.SkillIcon2.ToString()+" not exist");
			}
		}
		else
		{
			Transform trIcon = activeSkills[1].gameObject.transform.FindChild("icon");
			trIcon.gameObject.SetActive(false);
		}

		// 버프
		BuffData.BuffInfo? buffData = BuffData.I.GetBuffInfo(mob.Value.LeaderSkillIndex);
		// When the leader-skill buff exists, its description gets a prefix text; when it does not,
		// a fixed fallback text is shown in the same label.
		if( buffData.HasValue == true)
		{
			string leaderSkillDesc = LangData.GetBuff(buffData.Value.Desc);
			leaderSkillDesc = string.Format("{0} {1}", LangData.Get("Text_117"), leaderSkillDesc);
			tMid.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(leaderSkillDesc);	
		}
		else
		{
			tMid.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));	
		}
		
		// 기본정보...
		tTop.FindChild("NameLabel").GetComponent<UILabel>().text = LangData.Get(mob.Value.Name);
		// The rating sprite changes size with the star count, so MakePixelPerfect resizes the
		// widget to the new sprite.
		tTop.FindChild("star").GetComponent<UISprite>().spriteName = CFunc.GetRatingTexture(mob.Value.Rating);
		tTop.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
		Texture miniImg = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage,"Piece_"+dInfo.RelatedMonster);
		tMid.FindChild("Piece").GetComponent<UITexture>().mainTexture = miniImg;
		// 카운트
		TrainingProductionData.TrainingProductionInfo? piece = TrainingProductionData.I.GetTrainingProductionInfo(dInfo.RelatedMonster);
		// Value on the production lookup throws when it is empty, so every related monster needs a
		// production entry. RequirValues is the piece count that the owned count is compared with.
		int keep = piece.Value.RequirValues;
		UserManager.HeroBookPiece pc = SingletonMono<Managers>.I.UserInfo.GetBookHeroPiece(dInfo.RelatedMonster);
		int have = 0;
		// A null entry means no pieces are owned, so the count stays 0.
		if(pc!=null) have= pc.Count;
		// The count turns red once the goal is reached or passed, e.g. 30/30 or 31/30. Below the
		// goal, e.g. 12/30, it stays white.
		if(have>=keep)
			tTop.FindChild("cnt").GetComponent<UILabel>().color = Color.red;
		else
			tTop.FindChild("cnt").GetComponent<UILabel>().color = Color.white;
		tTop.FindChild("cnt").GetComponent<UILabel>().text = have.ToString() +"/" + keep.ToString();
		// 레이블
		tMid.FindChild("t1").GetComponent<UILabel>().text = LangData.Get("Text_458");
		tMid.FindChild("t2").GetComponent<UILabel>().text = LangData.Get("Text_459");
		tMid.FindChild("Easy").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_460");
		tMid.FindChild("Normal").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_461");
		tMid.FindChild("Hard").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_462");
		tMid.FindChild("EasyLabel").GetComponent<UILabel>().text = LangData.Get ("Text_525");
		tMid.FindChild("NormalLabel").GetComponent<UILabel>().text = LangData.Get ("Text_526");
		tMid.FindChild("HardLabel").GetComponent<UILabel>().text = LangData.Get ("Text_527");
		UserManager.PieceDungeonInfo pDungeon = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon(SelectDungeon);
		// Shows runs used against the daily allowance. CountSet writes the same text again later.
		tMid.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " + pDungeon.JoinCount + "/" + pDungeon.MaxJoinCount;
		tMid.FindChild("buffsubject").GetComponent<UILabel>().text = LangData.Get ("Text_528");

		// 뒷배경
		Texture Img = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage,"mon_image_"+dInfo.RelatedMonster);
		if(Img)
		{
			tTop.FindChild("mark0").GetComponent<UITexture>().mainTexture = Img;
			tTop.FindChild("mark0").GetComponent<UITexture>().MakePixelPerfect();
		}
		// Picks the background by monster property: Dark 2, Water 1, Wind 4, Earth 3. Fire and any
		// other property fall back to back_0.
		string backImg = "back_0";
		if(mob.Value.eProperty==EUtil.MobProperty.Dark)			backImg = "back_2";
		else if(mob.Value.eProperty==EUtil.MobProperty.Water)	backImg = "back_1";
		else if(mob.Value.eProperty==EUtil.MobProperty.Fire)	backImg = "back_0";
		else if(mob.Value.eProperty==EUtil.MobProperty.Wind)	backImg = "back_4";
		else if(mob.Value.eProperty==EUtil.MobProperty.Earth)	backImg = "back_3";
		Texture Img1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage,backImg);
		if(Img1)
		{
			tTop.FindChild("mark1").GetComponent<UITexture>().mainTexture = Img1;
			tTop.FindChild("mark1").GetComponent<UITexture>().MakePixelPerfect();
		}

		// Highlights the difficulty button that matches the value restored in Start.
		SelectDiffImage(Diff);

		SelectTeam = tMid.FindChild("SelectTeam");
		TeamBtn = SelectTeam.FindChild("TeamBtn");
		Pages = SelectTeam.FindChild("Page");
	}

	/// <summary>
	/// Rewrites only the join-count label, so the count can be refreshed after JoinCount or
	/// MaxJoinCount change without rebuilding the whole page.
	/// </summary>
	public void CountSet()
	{
		UserManager.PieceDungeonInfo pDungeon = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon(SelectDungeon);
		tMid.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " + pDungeon.JoinCount + "/" + pDungeon.MaxJoinCount;
	}

	/// <summary>
	/// Shows one of nine deck/team slots. For example, slot 5 is deck 1, team 2 and is labelled
	/// "Deck 2 Team 3" after the +1 shift to 1-based display. The page dot whose child name equals
	/// the slot gets the 01 sprite and all others get 00.
	/// </summary>
	private	void	ChangeTeamSelect(int SelectPage)
	{
		int Deck = SelectPage / 3;
		int Team = SelectPage % 3;
		
		// Expects exactly nine children named "0" to "8" under the page indicator; a missing child
		// would give a null FindChild result.
		for(int i = 0; i < 9; i++)
		{
			((UISprite)((Component)Pages).transform.FindChild(i.ToString()).GetComponent<UISprite>()).spriteName = (i != SelectPage) ? "card_set_point00" : "card_set_point01";
		}
		
		((Component)SelectTeam.FindChild("TeamDeck")).GetComponent<UILabel>().text = string.Format("{0} {1} {2} {3}", LangData.Get("Text_Deck"), Deck + 1, LangData.Get("Text_Team"), Team + 1);
		
		// An all-empty team hides the rating badge. Otherwise the rank sprite is worked out from
		// the five team totals that GetAttributeTeamValue writes into the out parameters.
		UserManager.teamInfo teamInfo = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(Deck, Team);
		
		Transform rating = TeamBtn.transform.FindChild("Class");
		if(teamInfo.IsAllEmpty()) 
		{
			((Component)rating).gameObject.SetActive(false);
		}
		else
		{
			((Component)rating).gameObject.SetActive(true);
			float av = 0f;
			float eq = 0f;
			float pl = 0f;
			float fe = 0f;
			float sk = 0f;
			SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(Deck, Team,out av,out eq,out pl,out fe,out sk);
			string ret = CFunc.GetRank(av, eq, pl, fe, sk);
			
			((Component)rating.FindChild("Class")).GetComponent<UISprite>().spriteName= ret;
			((Component)rating.FindChild("Class")).GetComponent<UISprite>().MakePixelPerfect();
		}
		
		// Fills the four card slots in order. A slot gets the leader badge when its hero account
		// id equals the team's leader id.
		DefaultSetttingCard(0, teamInfo.mobAccountIndex0 ,teamInfo.mobAccountIndex0 == teamInfo.leaderIndex);
		DefaultSetttingCard(1, teamInfo.mobAccountIndex1,teamInfo.mobAccountIndex1 == teamInfo.leaderIndex);
		DefaultSetttingCard(2, teamInfo.mobAccountIndex2,teamInfo.mobAccountIndex2 == teamInfo.leaderIndex);
		DefaultSetttingCard(3, teamInfo.mobAccountIndex3,teamInfo.mobAccountIndex3 == teamInfo.leaderIndex);
	}
	
	/// <summary>
	/// Fills one card widget named UICardItem0 to UICardItem3 from a hero account id. The widget is
	/// hidden when the id is -1, when the hero cannot be found or when its monster data is missing.
	/// </summary>
	private	void	DefaultSetttingCard(int slotIndex, int MobAccountID, bool isLeader)
	{
		string	prefabName = string.Format("UICardItem{0}", slotIndex);
		
		GameObject obj =((Component)TeamBtn.FindChild(prefabName)).gameObject;
		if(MobAccountID==-1)
		{
			obj.SetActive(false);
			return;
		}
		UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
		if(hero==null)
		{
			obj.SetActive(false);
			return;
		}
		obj.SetActive(true);

		MobData.MobInfo? mob = MobData.I.GetMobInfo(hero.MobIndex);
		if(mob.HasValue)
		{
			Transform ObjmainImage = obj.transform.FindChild("main");
			((Component)ObjmainImage.FindChild("Image")).GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monsterIcon,"Mon"+mob.Value.Icon);
			((Component)ObjmainImage.FindChild("Property")).GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mob.Value.eProperty);
			((Component)ObjmainImage.FindChild("Info1").FindChild("Label")).GetComponent<UILabel>().text= mob.Value.Cost.ToString();
			((Component)ObjmainImage.FindChild("Level").FindChild("Label")).GetComponent<UILabel>().text = LangData.Get("Text_Level") + hero.MobLevel.ToString();
			// Marks the level in red once the hero is at or above the basic maximum level.
			if(hero.MobLevel>=EtcData.MonsterBasicMAXLevel)  ((Component)ObjmainImage.FindChild("Level").FindChild("Label")).GetComponent<UILabel>().color = Color.red;
			Transform ObjStars = ObjmainImage.FindChild("Stars");
			// Seven star children are available. For example, rating 4 shows stars 0 to 3 and
			// hides 4 to 6.
			for(int i = 0; i < 7; i++)
			{
				if(i < mob.Value.Rating) ((Component)ObjStars.FindChild(i.ToString())).gameObject.SetActive(true);
				else ((Component)ObjStars.FindChild(i.ToString())).gameObject.SetActive(false);
			}

			Transform ObjLeader = ObjmainImage.FindChild("LeaderBg");
            // The leader background is optional in the prefab, so its absence is skipped instead
            // of dereferenced.
            if( ObjLeader )
            {
                if(isLeader)
                {
                    ObjLeader.gameObject.SetActive(true);
                    ((Component)ObjLeader.FindChild("Label")).GetComponent<UILabel>().text= LangData.Get ("Text_Leader");
                }
                else
                {
                    ObjLeader.gameObject.SetActive(false );
                }
            }
		}
		else 
		{
			obj.SetActive(false);
		}		
	}

	/// <summary>
	/// Both are found in InitData and read every frame by Update.
	/// </summary>
	private UILabel		doCount;
	private GameObject	eventGo;

	/// <summary>
	/// Refreshes the action-point cost on the start button every frame so a timed discount shows up
	/// without reopening the page. An event value p above 0 is subtracted from the base cost, e.g.
	/// base 10 and p 3 shows 7 in green.
	/// </summary>
	private void Update()
	{
		if( SingletonMono<Managers>.I.TimeEvent.TimeEvents != null )
		{
			float p = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue( TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.PieaceDungeon );
			if( p > 0 )
			{
				doCount.text = (EtcData.ConsumeAPPieceDungeon - p).ToString();
				doCount.color = Color.green;

				if( eventGo.activeSelf == false ) eventGo.SetActive( true );
			}
			else
			{
				doCount.text = EtcData.ConsumeAPPieceDungeon.ToString();
				doCount.color = Color.white;
			}
		}
		else
		{
			doCount.text = EtcData.ConsumeAPPieceDungeon.ToString();
			doCount.color = Color.white;
			
			// With no event table loaded the marker is hidden and the full cost is shown in white.
			if( eventGo.activeSelf == true ) eventGo.SetActive( false );
		}
	}

	/// <summary>
	/// The start button disabled during a start attempt. Every popup callback on the refusal paths
	/// enables it again; on the path that sends the start request it stays disabled.
	/// </summary>
	private	UIButton	currentButtn = null;

	/// <summary>
	/// Handles every button on the page by comparing UIButton.current's name, so the GameObject
	/// names in the prefab must match these strings exactly. An open description popup is closed
	/// first on any click.
	/// </summary>
	public	void	OnBtnClick()
	{
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);

		if(UIButton.current.name.Equals("StartBtn"))
		{
			currentButtn = UIButton.current;
			// Disabling the button blocks repeated start requests while a popup or the server
			// request is pending.
			currentButtn.enabled = false;
			
			int Did = _dungeonSelectSlot / 3;
			int Team = _dungeonSelectSlot % 3;
			UserManager.teamInfo team = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(Did, Team);
			// The checks run in this order, and each failure shows a popup and stops: empty team,
			// no runs left, too few action points, hero inventory over capacity.
			if(team.IsAllEmpty())
			{
				PopupManager.P.ShowPopup( PopType.Decide, PopupID.None,
				                         LangData.Get("Text_48"), LangData.Get("Text_200"), 
				                         (bool result) => {  currentButtn.enabled = true; } , string.Empty, string.Empty, string.Empty );
				return;
			}
			
			UserManager.PieceDungeonInfo p = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon( SelectDungeon );
			// When the runs are used up, having reached the global limit allows only a notice.
			// Below that limit the player is offered more runs for a price, and the extra-run
			// request is sent only when the popup result is true.
			if( p.JoinCount >= p.MaxJoinCount )
			{
				if( p.MaxJoinCount == EtcData.LimitBattleCountPieceDungeon )
				{
					PopupManager.P.ShowPopup( PopType.Decide, PopupID.DungeonIn,
					                         LangData.Get("Text_71"), LangData.Get("Text_1242"),  
					                         (bool result) => {  currentButtn.enabled = true; } , string.Empty, string.Empty, string.Empty );
					return;
				}

				PopupManager.P.ShowPopup( MoneyType.Jalsanix, EtcData.PieceDungeonBattleCountPrice,
				                         PopupID.PieceDungeon,
				                         LangData.Get("Text_448"), LangData.Get("Text_476"), 
				                         (bool result) => {  currentButtn.enabled = true;

				                                            if( result )
				                                            {
					                                            SingletonMono<Managers>.I.Web.SendAddPieceDungeonCount();
				                                            }
				                                        } );
				return;
			}

			// The action points needed are the same discounted cost shown by Update, with the
			// event value cut to int, e.g. 10 - (int)2.5 = 8.
			int need = EtcData.ConsumeAPPieceDungeon;
			if(SingletonMono<Managers>.I.TimeEvent.TimeEvents != null)
			{
				float p1 = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue( TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.PieaceDungeon );
				if( p1 > 0 ) need -= (int)p1;
			}
			
			if( SingletonMono<Managers>.I.UserInfo.CurrentActionPoint < need )
			{
				PopupManager.P.ShowPopup( PopType.YesNo, PopupID.DungeonIn,
				                         LangData.Get("Text_48"), LangData.Get("Text_467"), 
				                         (bool result) => {  currentButtn.enabled = true;
				                                            if( result )
				                                            {
					                                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
					                                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
				                                    		}
				                                        }, string.Empty, string.Empty, string.Empty );
				return;
			}

			// More owned heroes than the current inventory capacity blocks entry, and a yes answer
			// opens team settings.
			if( SingletonMono<Managers>.I.UserInfo.Heros.Count > SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount )
			{
				PopupManager.P.ShowPopup( PopType.YesNo, PopupID.DungeonIn,
				                         LangData.Get("Text_48"), LangData.Get("Text_986"), 
				                         (bool result) => {  currentButtn.enabled = true;
				                                            if( result )
				                                            {
					                                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
				                    						}
				                                        }, string.Empty, string.Empty, string.Empty );
				return;
			}

			AnalyticsManager.AM_MapVisited(EUtil.MapAnalyticsVisit.PieceDungeon);
			// Marks the run as a new start instead of a replay before sending the start request
			// with the dungeon number and difficulty.
			SingletonMono<Managers>.I.UserInfo.isDungeonRePlay = false;
			SingletonMono<Managers>.I.Web.SendStartcontent(0, EUtil.DungeonType.Piece, SelectDungeon, Diff, 0, 0, 0);
   		}
		else if(UIButton.current.name.Equals("Easy"))
		{
			// Each difficulty button saves its choice at index SelectDungeon-1 so the next visit
			// to this dungeon starts with it, then updates the button images.
			Diff = 0;
			CFunc.GetOption().SavePieceDungeonDifficulty(SelectDungeon-1, Diff);
			SelectDiffImage(Diff);
		}
		else if(UIButton.current.name.Equals("Normal"))
		{	
			Diff = 1;
			CFunc.GetOption().SavePieceDungeonDifficulty(SelectDungeon-1, Diff);
			SelectDiffImage(Diff);
		}
		else if(UIButton.current.name.Equals("Hard"))
		{
			Diff = 2;
			CFunc.GetOption().SavePieceDungeonDifficulty(SelectDungeon-1, Diff);
			SelectDiffImage(Diff);
		}
		else if(UIButton.current.name.Equals("LeftBtn"))
		{
			// Stepping left stops at slot 0 and stepping right stops at slot 8, so the slot always
			// stays a valid deck/team pair.
			if(_dungeonSelectSlot == 0) return;
			_dungeonSelectSlot--;
			if(_dungeonSelectSlot < 0) _dungeonSelectSlot = 0;
			ChangeTeamSelect(_dungeonSelectSlot);
		}
		else if(UIButton.current.name.Equals("RightBtn"))
		{
			if(_dungeonSelectSlot == 8) return;
			_dungeonSelectSlot++;
			if(_dungeonSelectSlot > 8) _dungeonSelectSlot = 8;
			ChangeTeamSelect(_dungeonSelectSlot);
		}
		else if(UIButton.current.name.Equals("attackBtn"))
		{
			// The attack and skill buttons work as toggles: with a description popup open the
			// click only closes it, otherwise the popup is opened beside the clicked button.
			if( UIDescPopup.GetActive() == true )
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
				return;
			}
			PieceDungeonData.DungeonInfo? dungeonData = PieceDungeonData.I.GetDungeon(SelectDungeon);
			dInfo = dungeonData.Value;
			MobData.MobInfo? mob = MobData.I.GetMobInfo(dInfo.RelatedMonster);
			if(mob.HasValue)
			{
				SkillData.SkillInfo? s =SkillData.I.GetSkill(mob.Value.AttackIndex);
				if(s.HasValue)
				{
					// Text is taken at level 1 of the skill, together with its MP cost.
					UIDescPopup.SetActive(true, UIButton.current.gameObject, s.Value.GetName(1), s.Value.GetDesc(1), s.Value.GetMpConsume(), UIDescPopup.PosDir.Right);
				}
			}
		}
		else if(UIButton.current.name.Equals("skill0"))
		{
			if( UIDescPopup.GetActive() == true )
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
				return;
			}
			PieceDungeonData.DungeonInfo? dungeonData = PieceDungeonData.I.GetDungeon(SelectDungeon);
			dInfo = dungeonData.Value;
			MobData.MobInfo? mob = MobData.I.GetMobInfo(dInfo.RelatedMonster);
			if(mob.HasValue)
			{
				SkillData.SkillInfo? s1 =SkillData.I.GetSkill(mob.Value.SkillIndex0);
				if(s1.HasValue)
				{
					UIDescPopup.SetActive(true, UIButton.current.gameObject, s1.Value.GetName(1), s1.Value.GetDesc(1), s1.Value.GetMpConsume(), UIDescPopup.PosDir.Right);
				}
			}
		}
		else if(UIButton.current.name.Equals("skill1"))
		{
			if( UIDescPopup.GetActive() == true )
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
				return;
			}
			PieceDungeonData.DungeonInfo? dungeonData = PieceDungeonData.I.GetDungeon(SelectDungeon);
			dInfo = dungeonData.Value;
			MobData.MobInfo? mob = MobData.I.GetMobInfo(dInfo.RelatedMonster);
			if(mob.HasValue)
			{
				SkillData.SkillInfo? s2 =SkillData.I.GetSkill(mob.Value.SkillIndex1);
				if(s2.HasValue)
				{
					UIDescPopup.SetActive(true, UIButton.current.gameObject, s2.Value.GetName(1), s2.Value.GetDesc(1), s2.Value.GetMpConsume(), UIDescPopup.PosDir.Right);
				}
			}
		}
	}
	
	/// <summary>
	/// Turns the current page state into battle state. It saves the chosen deck/team, sets the
	/// piece-dungeon battle type and picks the map index and image for Diff. If Diff is outside 0
	/// to 2, the map ID is left unchanged and the image stays empty.
	/// </summary>
	public	void	SetDungeonIn()
	{
		int Did = _dungeonSelectSlot / 3;
		int Team = _dungeonSelectSlot % 3;

		CFunc.GetOption().SaveBattleDeckTeam(Did, Team);		
		
		SingletonMono<Managers>.I.Battle.DungeonType = EUtil.DungeonType.Piece;
		SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Dungeon;
		string mapImage = "";
		if(Diff==0)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = dInfo.Easy_MapIndex;
			mapImage = dInfo.Easy_Mapimage;
		}
		else if(Diff==1)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = dInfo.Normal_MapIndex;
			mapImage = dInfo.Normal_Mapimage;
		}
		else if(Diff==2)
		{
			SingletonMono<Managers>.I.Map.CurrentMapID = dInfo.Hard_MapIndex;
			mapImage = dInfo.Hard_Mapimage;
		}
		// Records the difficulty and dungeon number on the map manager, and clears the quest and
		// boss flags before the quest check below may set IsQuest again.
		CFunc.eGameMode=EUtil.GameMode.Run;
		SingletonMono<Managers>.I.Map.CurrentDungeonDiff = Diff;
		SingletonMono<Managers>.I.Map.CurrentDungeonIndex = SelectDungeon;
		SingletonMono<Managers>.I.Battle.IsQuest = false;
		SingletonMono<Managers>.I.Map.IsBossMap = false;
		
		// 퀘스트 여부 결정짓자 ( 메인퀘스트, 주간이벤트 제외 나머지 던전에서 클리어조건 외 것만 있다 )
		QuestData.QuestInfo? questInfo = QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex);
		if(questInfo.HasValue)
		{
			// Counts as a quest battle only when the current quest's type is "Piece" and the
			// extra-quest check passes. In that case the quest state is set to End.
			if(questInfo.Value.type.Equals("Piece"))
			if(SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest())
			{
				SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = ExtraQuestType.End;
				SingletonMono<Managers>.I.Battle.IsQuest = true;
			}
		}

		// Starts the move to the battle zone with the chosen map image, closes the dungeon menus
		// and destroys this page.
		SingletonMono<Managers>.I.Stage.Next(MapType.BattleZone, mapImage, BGType.Black);
		
		CFunc.GetUICM().AllClose(UIManager.CloseMenuType.DungeonBattle);
		Destroy(gameObject);
	}

	// 선택해준 난이도 맞는 이미지 바꾸기
	private	void	SelectDiffImage(int i)
	{
		// The chosen difficulty button gets its 01 sprite and the other two get 00. Both the
		// button's normal sprite and its background are changed so hover and release keep the same
		// look. A value outside 0 to 2 changes nothing.
		if(i == 0)
		{
			tMid.FindChild("Easy" ).GetComponent<UIButton>().normalSprite ="button_easy01";
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy01" ;
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Normal" ).GetComponent<UIButton>().normalSprite ="button_normal00";
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal00" ;
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Hard" ).GetComponent<UIButton>().normalSprite ="button_hard00";
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard00" ;
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
		else if(i == 1)
		{
			tMid.FindChild("Easy" ).GetComponent<UIButton>().normalSprite ="button_easy00";
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy00" ;
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Normal" ).GetComponent<UIButton>().normalSprite ="button_normal01";
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal01" ;
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Hard" ).GetComponent<UIButton>().normalSprite ="button_hard00";
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard00" ;
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
		else if(i == 2)
		{
			tMid.FindChild("Easy" ).GetComponent<UIButton>().normalSprite ="button_easy00";
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().spriteName = "button_easy00" ;
			tMid.FindChild("Easy").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Normal" ).GetComponent<UIButton>().normalSprite ="button_normal00";
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().spriteName = "button_normal00" ;
			tMid.FindChild("Normal").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("Hard" ).GetComponent<UIButton>().normalSprite ="button_hard01";
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().spriteName = "button_hard01" ;
			tMid.FindChild("Hard").FindChild("Background").GetComponent<UISprite>().MakePixelPerfect();
		}
	}


}
