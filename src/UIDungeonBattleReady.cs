/*
 * Drives the pre-battle screen for one dungeon. It shows the dungeon's texts, reward gold and
 * monster list, a team picker over nine deck/team slots, two gold-priced buffs, and the start and
 * quick-battle buttons. SetActive(true, ...) creates the prefab through Inst and stores the
 * chapter and dungeon indices before Start runs. Start then calls InitData, which fills the labels
 * and builds the monster grid, and finally calls ChangeTeamSelect for the saved slot. OnBtnClick
 * routes every button press by the button's name, and SetDungeonIn hands the chosen team and
 * dungeon to the battle managers. The buff choices live partly in this object (isMasterSkill,
 * iGold) and partly in the shared UserInfo (isCapture, HuntCount).
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class UIDungeonBattleReady : MonoBehaviour
{
	/// <summary>
	/// Set by OnEnable and cleared by OnDisable, so it is non-null only while an instance is
	/// enabled.
	/// </summary>
	private static UIDungeonBattleReady s_inst;

	public Transform tTop;
	public Transform tBottom;
	public Transform tMid;
	public Transform[] BuffItems;
	public Transform lockImg;

	/// <summary>
	/// Stays -1 until SetActive(true, ...) assigns it. InitData reads it once in Start, so it must
	/// be set before the first frame after creation.
	/// </summary>
	private int SelectChpater = -1;
	private int SelectDungeon = -1;

	/// <summary>
	/// True while the master-skill refill buff is selected. It is sent as 0/1 when the battle
	/// starts.
	/// </summary>
	private bool isMasterSkill;

	private Transform SelectTeam;
	private Transform TeamBtn;
	private Transform Pages;

	/// <summary>
	/// Combined slot 0..8 computed as deck * 3 + team. For example, deck 2 team 1 gives 7, and 7 /
	/// 3 = 2 and 7 % 3 = 1 recover it.
	/// </summary>
	private int _dungeonSelectSlot;

	private DungeonData.DungeonInfo dInfo;

	public UIPanel pPanel;
	private UIScrollView pView;
	private UIGrid _listGrid;
	/// <summary>
	/// Running total of the prices of the buffs toggled on. It starts at 0 for each instance, and
	/// the two item buttons add or subtract from it.
	/// </summary>
	private int iGold;
	/// <summary>
	/// Blocks a second start request once SendStartcontent has been called. Only AllDelete resets
	/// it.
	/// </summary>
	private bool bOneClick;

	private UILabel doCount;
	private GameObject eventGo;

	/// <summary>
	/// Kept so the popup callbacks can re-enable the start button that was disabled on press.
	/// </summary>
	private UIButton currentButton;

	/// <summary>
	/// Lazily creates the screen. Only the lookup through s_inst returns the component.
	/// </summary>
	private static UIDungeonBattleReady Inst
	{
		get 
		{
			if (s_inst == null)
			{
				// Instantiating an active prefab runs OnEnable immediately, which assigns s_inst.
				// That is why the return below yields the new component even though the result of
				// Instantiate is not read for it.
				GameObject obj = Instantiate (Resources.Load ("UI/UIDungeonBattleReady", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;				
				obj.name = "UIDungeonBattleReady";
				CFunc.UIChildAttach (obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			
			return s_inst;
		}
	}

	void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Clearing s_inst here makes GetActive and GetInst report nothing once the screen is hidden.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	void OnDestroy () 
	{
		AllDelete();
		BuffItems = null;
	}

	/// <summary>
	/// Monster indices already collected for the grid. CheckGetIndex searches it to skip
	/// duplicates.
	/// </summary>
	private List<int> arrayMob = new List<int>();
	private List<MobData.MobInfo> arrayMobInfo = new List<MobData.MobInfo>();
	private List<MobData.MobInfo> arrayTempMobInfo = new List<MobData.MobInfo>();

	/// <summary>
	/// Empties the monster lists, destroys every grid child and re-allows a start request. Both
	/// OnDestroy and SetDungeonMobList use it.
	/// </summary>
	private void AllDelete()
	{
		arrayMob.Clear();
		arrayMobInfo.Clear();
		arrayTempMobInfo.Clear();

		bOneClick = false;

		if (_listGrid)
		{
			foreach(Transform child in _listGrid.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
	}

	public static UIDungeonBattleReady GetInst()
	{
		return s_inst;
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// With true, it reuses or creates the instance and stores the indices. With false, it hides
	/// and destroys any existing instance. If the instance already existed, Start does not run
	/// again, so new indices are not applied to the display.
	/// </summary>
	public static void SetActive(bool bActive, int SelectChpater, int SelectDungeon)
	{
		UIDungeonBattleReady obj = null;
		if (bActive)
		{
			obj = Inst;
			obj.SelectChpater = SelectChpater;
			obj.SelectDungeon = SelectDungeon;
		}
		else
		{
			obj = s_inst;
			if (obj)
			{
				if (obj.gameObject.activeSelf)
					obj.gameObject.SetActive(false);
				
				// Deactivating first makes OnDisable clear s_inst and unload assets immediately,
				// before the deferred Destroy completes.
				Destroy(obj.gameObject);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Resets the shared capture flag and hunt count so buff choices from an earlier visit are
		// not carried into this one.
		bOneClick = false;
		SingletonMono<Managers>.I.UserInfo.isCapture = false;
		SingletonMono<Managers>.I.UserInfo.HuntCount = 0;
		isMasterSkill = false;
		
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();
		
		InitData();

		// Restores the last saved slot. For example, BattleDeck 1 and BattleTeam 2 give 1 * 3 + 2
		// = 5. ChangeTeamSelect needs the transforms cached by InitData, so it must follow it.
		_dungeonSelectSlot = CFunc.GetOption().BattleDeck * 3 + CFunc.GetOption().BattleTeam;
		ChangeTeamSelect(_dungeonSelectSlot);
	}

	private void InitData()
	{
		// Value throws InvalidOperationException when no dungeon info exists for the pair.
		dInfo = DungeonData.I.GetDungeonInfo(SelectChpater, SelectDungeon).Value;

		tMid.FindChild("MasterSkillPoint").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_813"), dInfo.MasterSkillPoint);
		tBottom.FindChild("StartBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_46");
		doCount = tBottom.FindChild("StartBtn").FindChild("DoCount").FindChild("Count").GetComponent<UILabel>();
		eventGo = tBottom.FindChild("StartBtn").FindChild("event").gameObject;
		tBottom.FindChild("QuickBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_194");

		// Decides the quick button: a hidden dungeon hides it, a clear level of 2 or more enables
		// it, and a lower level disables it. When the user has no record, the prefab's own state
		// is left.
		UserManager.Dungeoninfo info = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo(SelectChpater, SelectDungeon);
		if (info != null) {
			if (dInfo.Hidden) {
				tBottom.FindChild("QuickBtn").gameObject.SetActive(false);
			} else if (info.ClearLevel >= 2) {
				tBottom.FindChild("QuickBtn").GetComponent<UIButton>().isEnabled = true;
			} else {
				tBottom.FindChild("QuickBtn").GetComponent<UIButton>().isEnabled = false;
			}
		}

		tMid.FindChild("t1").GetComponent<UILabel>().text = LangData.Get("Text_41");
		tMid.FindChild("t2").GetComponent<UILabel>().text = LangData.Get("Text_195");
		tMid.FindChild("tLabel0").GetComponent<UILabel>().text = LangData.Get("Text_820");
		tMid.FindChild("tLabel1").GetComponent<UILabel>().text = LangData.Get("Text_821");
		tMid.FindChild("goldLabel1").GetComponent<UILabel>().text = LangData.Get("Text_822");
		tMid.FindChild("buff0_0").GetComponent<UILabel>().text = EtcData.RefillCaptureCountPrice.ToString();
		tMid.FindChild("buff1_0").GetComponent<UILabel>().text = EtcData.RefillMasterSkillPrice.ToString();
		tMid.FindChild("buff0").GetComponent<UILabel>().text = LangData.Get("Text_823");
		tMid.FindChild("buff1").GetComponent<UILabel>().text = LangData.Get("Text_824");
		tMid.FindChild("free").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_906");

		// The cast to float avoids integer division. For example, 30 of 100 points gives a slider
		// value of 0.3.
		tMid.FindChild("masterpoint").GetComponent<UISlider>().value = (float)SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint / SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint;
		tMid.FindChild("masterpoint").FindChild("Label").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint.ToString();
		// A full gauge makes the master-skill buff unnecessary, so its button is disabled, its
		// price is hidden and the "free" marker is shown instead.
		if (SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint >= SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint) {
			tMid.FindChild("masterpoint").FindChild("Foreground").GetComponent<UISprite>().spriteName = "gauge01_full";
			BuffItems[0].FindChild("check").gameObject.SetActive(false);
			BuffItems[1].GetComponent<UIButton>().enabled = false;
			tMid.FindChild("free").gameObject.SetActive(true);
			tMid.FindChild("goldm1").gameObject.SetActive(false);
			tMid.FindChild("buff1").gameObject.SetActive(false);
			tMid.FindChild("buff1_0").gameObject.SetActive(false);
		} else {
			tMid.FindChild("masterpoint").FindChild("Foreground").GetComponent<UISprite>().spriteName = "gauge01";
			tMid.FindChild("free").gameObject.SetActive(false);
			BuffItems[0].FindChild("check").gameObject.SetActive(false);
			BuffItems[1].FindChild("check").gameObject.SetActive(false);
			tMid.FindChild("free").gameObject.SetActive(false);
			tMid.FindChild("goldm1").gameObject.SetActive(true);
			tMid.FindChild("buff1").gameObject.SetActive(true);
			tMid.FindChild("buff1_0").gameObject.SetActive(true);
		}
		tMid.FindChild("buffsubject").GetComponent<UILabel>().text = LangData.Get("Text_196");
		// iGold is still 0 here, because buffs can only be toggled after Start.
		tMid.FindChild("gold").GetComponent<UILabel>().text = CFunc.T(iGold);

		Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.chapterimage, dInfo.StageImage);
		if (tex)
		{
			tMid.FindChild ("mark").GetComponent<UITexture> ().mainTexture = tex;
		}

		// Hidden dungeons get a generic title, lock the capture buff behind lockImg and blank its
		// price texts.
		if (dInfo.Hidden) {
			tMid.FindChild("mLabel0").GetComponent<UILabel>().text = string.Format("{0} {1}", LangData.Get("Text_204"), LangData.Get(dInfo.DungeonName));
			tMid.FindChild("mLabel2").GetComponent<UILabel>().text = LangData.Get("Text_204");
			BuffItems[0].GetComponent<UIButton>().enabled = false;
			tMid.FindChild("goldm0").gameObject.SetActive(false);
			lockImg.gameObject.SetActive(true);
			lockImg.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1260");
			tMid.FindChild("buff0_0").GetComponent<UILabel>().text = string.Empty;
			tMid.FindChild("buff0").GetComponent<UILabel>().text = string.Empty;
		} else {
			// The chapter is shown one-based and the dungeon index as stored. For example, chapter
			// 0 and dungeon 3 display "1-3".
			tMid.FindChild("mLabel0").GetComponent<UILabel>().text = (SelectChpater+1).ToString () + "-" + SelectDungeon.ToString () + " " + LangData.Get(dInfo.DungeonName);
			tMid.FindChild("mLabel2").GetComponent<UILabel>().text = (SelectChpater+1).ToString () + "-" + SelectDungeon.ToString ();
			BuffItems[0].GetComponent<UIButton>().enabled = true;
			lockImg.gameObject.SetActive(false);
		}
		tMid.FindChild("mLabel1").GetComponent<UILabel>().text = LangData.Get(dInfo.DungeonDesc);
		tMid.FindChild("reward").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_197");
		// Reward gold grows with total clears up to a cap. For example, base 100, constant 5, 30
		// clears and a cap of 20 give 100 + 5 * 20 = 200.
		int gold = dInfo.Gold + EtcData.InstalmentGoldConstant * Mathf.Min(SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount, EtcData.InstalmentGoldMAXCount);
		tMid.FindChild("reward").FindChild("Gold").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_549"), gold);
		tMid.FindChild("goldLabel").GetComponent<UILabel>().text = LangData.Get("Text_199");		
		// These three transforms are cached here and used by ChangeTeamSelect and
		// DefaultSetttingCard on every slot change.
		SelectTeam = tTop.FindChild("SelectTeam");
		TeamBtn = SelectTeam.FindChild("TeamBtn");
		Pages = SelectTeam.FindChild("Page");

		SetDungeonMobList();
	}

	/// <summary>
	/// Redraws the team picker for a combined slot 0..8: the page dots, the arrows, the deck/team
	/// label, the rank badge and the four member cards.
	/// </summary>
	private void ChangeTeamSelect(int SelectPage)
	{
		int deckIndex = SelectPage / 3;
		int teamIndex = SelectPage % 3;

		// Nine page dots are named "0" to "8". Only the one matching the selected slot gets the
		// highlighted sprite.
		for(int i = 0; i < 9; i++)
		{
			Pages.transform.FindChild(i.ToString()).GetComponent<UISprite>().spriteName = (i == SelectPage) ? "card_set_point01" : "card_set_point00";
		}

		GameObject LeftBtn = SelectTeam.FindChild ("LeftBtn").gameObject;
		GameObject RightBtn = SelectTeam.FindChild ("RightBtn").gameObject;
		// The left arrow is hidden at slot 0 and the right arrow at slot 8. OnBtnClick also clamps
		// to this range.
		if (SelectPage == 0) {
			LeftBtn.gameObject.SetActive (false);
			RightBtn.gameObject.SetActive (true);
		} else if (SelectPage == 8) {
			LeftBtn.gameObject.SetActive (true);
			RightBtn.gameObject.SetActive (false);
		} else {
			LeftBtn.gameObject.SetActive (true);
			RightBtn.gameObject.SetActive (true);
		}

		SelectTeam.FindChild("TeamDeck").GetComponent<UILabel>().text = string.Format("{0} {1} {2} {3}", 
		                                                                              LangData.Get("Text_Deck"), deckIndex + 1, 
		                                                                              LangData.Get("Text_Team"), teamIndex + 1);

		UserManager.teamInfo teamInfo = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(deckIndex, teamIndex);
		Transform Class = TeamBtn.transform.FindChild("Class");
		// An empty team gets no rank badge. Otherwise the rank sprite comes from the team's summed
		// attribute values.
		if (teamInfo.IsAllEmpty())
		{
			Class.gameObject.SetActive(false);
		}
		else
		{
			Class.gameObject.SetActive(true);

			float Strong = 0.0f;
			float Smart = 0.0f;
			float Speed = 0.0f;
			float Force = 0.0f;
			float Sum = 0.0f;
			SingletonMono<Managers>.I.UserInfo.GetAttributeTeamValue(deckIndex, teamIndex, out Strong, out Smart, out Speed, out Force, out Sum);

			string sRankTexture = CFunc.GetRank(Strong, Smart, Speed, Force, Sum);
			Class.FindChild("Class").GetComponent<UISprite>().spriteName = sRankTexture;
			Class.FindChild("Class").GetComponent<UISprite>().MakePixelPerfect();
		}

		// A card is marked as leader when its account index equals the team's leaderIndex.
		DefaultSetttingCard(0, teamInfo.mobAccountIndex0, teamInfo.mobAccountIndex0 == teamInfo.leaderIndex);
		DefaultSetttingCard(1, teamInfo.mobAccountIndex1, teamInfo.mobAccountIndex1 == teamInfo.leaderIndex);
		DefaultSetttingCard(2, teamInfo.mobAccountIndex2, teamInfo.mobAccountIndex2 == teamInfo.leaderIndex);
		DefaultSetttingCard(3, teamInfo.mobAccountIndex3, teamInfo.mobAccountIndex3 == teamInfo.leaderIndex);
	}

	/// <summary>
	/// Fills card slot 0..3 from a hero account index. The card is hidden when the index is -1
	/// (empty slot), when the user has no such hero, or when no monster data exists for it.
	/// </summary>
	private void DefaultSetttingCard(int slotIndex, int MobAccountID, bool isLeader)
	{
		string nodeName = string.Format("UICardItem{0}", slotIndex);
		GameObject item = TeamBtn.FindChild (nodeName).gameObject;

		if (MobAccountID == -1) {
			item.SetActive (false);
			return;
		}
		
		UserManager.HeroInfo mInfo = SingletonMono<Managers>.I.UserInfo.GetHero (MobAccountID);
		if (mInfo == null) {
			item.SetActive (false);
			return;
		}
		
		item.SetActive (true);
		
		MobData.MobInfo? data = MobData.I.GetMobInfo (mInfo.MobIndex);
		if (data.HasValue) {
			Transform main = item.transform.FindChild ("main");
			main.FindChild ("Image").GetComponent<UITexture> ().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.monimage, "Mon" + data.Value.Icon);
			main.FindChild ("Property").GetComponent<UISprite> ().spriteName = CFunc.GetUIMobPropertyTexture (data.Value.eProperty);
			main.FindChild ("Info1").FindChild ("Label").GetComponent<UILabel> ().text = data.Value.Cost.ToString ();
			main.FindChild ("Level").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_Level") + mInfo.MobLevel.ToString ();
			// The level label turns red once the hero is at or above the basic max level.
			if (mInfo.MobLevel >= EtcData.MonsterBasicMAXLevel) {
				main.FindChild ("Level").FindChild ("Label").GetComponent<UILabel> ().color = Color.red;
			} else {
				main.FindChild ("Level").FindChild ("Label").GetComponent<UILabel> ().color = Color.white;
			}
			
			Transform stars = main.FindChild ("Stars");
			// The prefab has seven star objects, and the first Rating of them are shown. For
			// example, rating 4 shows stars 0 to 3.
			for (int i = 0; i < 7; i++) {
				if (i < data.Value.Rating)
					stars.FindChild (i.ToString ()).gameObject.SetActive (true);
				else
					stars.FindChild (i.ToString ()).gameObject.SetActive (false);
			}
			
			Transform lader = main.FindChild ("LeaderBg");
			// LeaderBg is optional in the card prefab, so it is checked before use.
			if (lader) {
				if (isLeader) {
					lader.gameObject.SetActive (true);
					lader.FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_Leader");
				} else {
					lader.gameObject.SetActive (false);
				}
			}
		} else {
			item.SetActive (false);	
		}
	}

	/// <summary>
	/// Recomputes the displayed action-point cost every frame from any active time event. For
	/// example, a cost of 10 and an event value of 3 show a green "7". The event marker is hidden
	/// only when no time events exist, not when the value is 0.
	/// </summary>
	void Update ()
	{
		if (SingletonMono<Managers>.I.TimeEvent.TimeEvents != null) {
			float APvalue = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue(TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.NormalDungeon);
			if (APvalue > 0) {
				doCount.text = ((float)EtcData.ConsumeAPMonsterBattle - APvalue).ToString();
				doCount.color = Color.green;
				if (eventGo.activeSelf == false) eventGo.SetActive(true);
			} else {
				doCount.text = EtcData.ConsumeAPMonsterBattle.ToString();
				doCount.color = Color.white;
			}
		} else {
			doCount.text = EtcData.ConsumeAPMonsterBattle.ToString();
			doCount.color = Color.white;
			if (eventGo.activeSelf == true) eventGo.SetActive(false);
		}
	}
	
	/// <summary>
	/// Every handled button is matched by its GameObject name, so renaming a button in the prefab
	/// silently disconnects it.
	/// </summary>
	public void OnBtnClick()
	{
		if (UIButton.current.name.Equals("StartBtn"))
		{
			currentButton = UIButton.current;
			// The start button is disabled to stop repeated presses. Each early-return popup
			// re-enables it in its callback, and the success path leaves it disabled.
			currentButton.enabled = false;

			int deckIndex = _dungeonSelectSlot / 3;
			int team = _dungeonSelectSlot % 3;

			UserManager.teamInfo teamInfo = SingletonMono<Managers>.I.UserInfo.GetTeamInfo (deckIndex, team);
			if (teamInfo.IsAllEmpty()) {
				PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_200"), delegate(bool result) {
					currentButton.enabled = true;
				}, string.Empty, string.Empty, string.Empty);
				return;
			}

			// The event discount is truncated to an int before subtraction. For example, 10 minus
			// 2.7 costs 8 here, while Update displays 7.3.
			int consumeAP = EtcData.ConsumeAPMonsterBattle;
			if (SingletonMono<Managers>.I.TimeEvent.TimeEvents != null) {
				float APvalue = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventValue(TimeEventManager.TimeEventType.ActionPoint, TimeEventManager.TimeEventContents.NormalDungeon);
				if (APvalue > 0) consumeAP -= (int)APvalue;
			}

			if (SingletonMono<Managers>.I.UserInfo.CurrentActionPoint < consumeAP)
			{				
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get("Text_48"), LangData.Get("Text_467"), delegate(bool result) {
					currentButton.enabled = true;
					if (result)
					{
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
						CFunc.GetUICM().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				}, string.Empty, string.Empty, string.Empty);
				
				return;
			}

			// Starting is refused while the user owns more heroes than the inventory allows. The
			// popup offers the team setting screen.
			if (SingletonMono<Managers>.I.UserInfo.Heros.Count > SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount)
			{
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get("Text_48"), LangData.Get("Text_986"), delegate(bool result) {
					currentButton.enabled = true;
					if (result)
					{
						CFunc.GetUICM().SetUICommand (UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
					}
				}, string.Empty, string.Empty, string.Empty);
				
				return;
			}

			SingletonMono<Managers>.I.UserInfo.isDungeonRePlay = false;

			// The capture and master-skill choices are sent to the server as 0/1 flags.
			int cap = 0;
			if (SingletonMono<Managers>.I.UserInfo.isCapture) cap = 1;
			int masterSkill = 0;
			if (isMasterSkill) masterSkill = 1;

			AnalyticsManager.AM_MapVisited(EUtil.MapAnalyticsVisit.Exploration);

				// Only the first successful press sends the start request. A later press only
				// re-disables the button.
				if (!bOneClick) {
					bOneClick = true;
					SingletonMono<Managers>.I.Web.SendStartcontent (0, EUtil.DungeonType.Common, 0, 0, 0, cap, masterSkill);
				}
		}
		else if (UIButton.current.name.Equals("item0"))
		{
			// The affordability check counts this buff plus the other one if selected. Because it
			// runs before the toggle, it also applies when turning the buff off.
			int need = 0;
			if (isMasterSkill) need += EtcData.RefillMasterSkillPrice;
			need += EtcData.RefillCaptureCountPrice;
			if (need > SingletonMono<Managers>.I.UserInfo.Gold) {
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"), delegate(bool result) {
					if (result) {
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
						CFunc.GetUICM().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				}, string.Empty, string.Empty, string.Empty);
				return;
			}

			// The capture buff is stored in the shared UserInfo rather than here. Turning it on
			// sets HuntCount to the per-battle maximum, and turning it off sets it back to 0.
			SingletonMono<Managers>.I.UserInfo.isCapture = !SingletonMono<Managers>.I.UserInfo.isCapture;
			if (SingletonMono<Managers>.I.UserInfo.isCapture)
			{
				BuffItems[0].FindChild("check").gameObject.SetActive(true);
				SingletonMono<Managers>.I.UserInfo.HuntCount = EtcData.MAXCaptureCountPerBattle;
				iGold += EtcData.RefillCaptureCountPrice;
			}
			else
			{
				BuffItems[0].FindChild("check").gameObject.SetActive(false);
				SingletonMono<Managers>.I.UserInfo.HuntCount = 0;
				iGold -= EtcData.RefillCaptureCountPrice;
			}
			tMid.FindChild("gold").GetComponent<UILabel>().text = CFunc.T(iGold);
		}
		else if (UIButton.current.name.Equals("item1"))
		{
			int need = 0;
			if (SingletonMono<Managers>.I.UserInfo.isCapture) need += EtcData.RefillCaptureCountPrice;
			need += EtcData.RefillMasterSkillPrice;
			if (need > SingletonMono<Managers>.I.UserInfo.Gold) {
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"), delegate(bool result) {
					if (result) {
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
						CFunc.GetUICM().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				}, string.Empty, string.Empty, string.Empty);
				return;
			}

			// While selected, the gauge is drawn as full. Deselecting restores the real ratio and
			// the sprite using the same rule as InitData.
			isMasterSkill = !isMasterSkill;			
			if (isMasterSkill)
			{
				BuffItems[1].FindChild("check").gameObject.SetActive(true);
				iGold += EtcData.RefillMasterSkillPrice;
				tMid.FindChild("masterpoint").FindChild("Label").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint.ToString();
				tMid.FindChild("masterpoint").GetComponent<UISlider>().value = 1.0f;
				tMid.FindChild("masterpoint").FindChild("Foreground").GetComponent<UISprite>().spriteName = "gauge01_full";
			}
			else
			{
				BuffItems[1].FindChild("check").gameObject.SetActive(false);
				iGold -= EtcData.RefillMasterSkillPrice;
				tMid.FindChild("masterpoint").GetComponent<UISlider>().value = (float)SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint / SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint;
				tMid.FindChild("masterpoint").FindChild("Label").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint.ToString();
				if (SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint >= SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint) {
					tMid.FindChild("masterpoint").FindChild("Foreground").GetComponent<UISprite>().spriteName = "gauge01_full";
				} else {
					tMid.FindChild("masterpoint").FindChild("Foreground").GetComponent<UISprite>().spriteName = "gauge01";
				}
			}
			
			tMid.FindChild("gold").GetComponent<UILabel>().text = CFunc.T(iGold);
		}
		else if (UIButton.current.name.Equals("LeftBtn"))
		{
			// Stepping stops at slot 0. The second clamp also keeps the value in range if it ever
			// arrives below 0.
			if (_dungeonSelectSlot == 0)
				return;

			_dungeonSelectSlot --;
			
			if (_dungeonSelectSlot < 0)
				_dungeonSelectSlot = 0;

			ChangeTeamSelect(_dungeonSelectSlot);
		}
		else if (UIButton.current.name.Equals("RightBtn"))
		{
			if (_dungeonSelectSlot == 8)
				return;

			_dungeonSelectSlot ++;

			if (_dungeonSelectSlot > 8)
				_dungeonSelectSlot = 8;

			ChangeTeamSelect(_dungeonSelectSlot);
		}
		else if (UIButton.current.name.Equals("QuickBtn")) {
			UIQuickBattlePopup.SetActive(true);
		}
		else if(UIButton.current.name.Equals("TeamSettingBtn"))
		{
			// Opening team settings needs user level 3 or more. Below that, the press does
			// nothing, and the chosen deck and team are handed over when allowed.
			if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 3)
			{
				int selectDeck = _dungeonSelectSlot / 3;
				int selectTeam = _dungeonSelectSlot % 3;
				
				CFunc.GetUICM().SelectDeck = selectDeck;
				CFunc.GetUICM().SelectTeam = selectTeam;
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.TeamSetting, EUtil.MainUIMode.TopMenu);
			}
		}
		else if(UIButton.current.gameObject.name.Equals("tipBtn"))
		{
			UITutorialDescPopup.SetActive(true, (int)TutorialData.TutorialType.DungeonGuide, ((Component)UIButton.current).gameObject);
		}
	}

	/// <summary>
	/// Saves the chosen deck/team as the default, sets the battle and map context for a common
	/// dungeon, marks an expedition quest if one is in progress, loads the battle zone, closes
	/// menus and destroys this screen.
	/// </summary>
	public void SetDungeonIn()
	{
		int deckIndex = _dungeonSelectSlot / 3;
		int team = _dungeonSelectSlot % 3;
		CFunc.GetOption().SaveBattleDeckTeam(deckIndex, team);

		SingletonMono<Managers>.I.Battle.DungeonType = EUtil.DungeonType.Common;
		SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Dungeon;
		SingletonMono<Managers>.I.Map.CurrentMapID = dInfo.MapIndex;
		CFunc.eGameMode = EUtil.GameMode.Run;
		SingletonMono<Managers>.I.Map.CurrentChpaterIndex = SelectChpater;
		SingletonMono<Managers>.I.Map.CurrentDungeonIndex = SelectDungeon;
		
		SingletonMono<Managers>.I.Battle.IsQuest = false;

		SingletonMono<Managers>.I.Map.IsBossMap = false;
		// The battle counts as a quest only when the current quest is of type "Expedition" and
		// CheckProcessExtraQuest succeeds. In that case, the quest state is set to End.
		QuestData.QuestInfo? data = QuestData.I.GetQuest(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex);
		if (data.HasValue) {
			if (data.Value.type.Equals ("Expedition")) {
				if (SingletonMono<Managers>.I.QuestMgr.CheckProcessExtraQuest ()) {
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.End;

					SingletonMono<Managers>.I.Battle.IsQuest = true;
				}
			}
		}
		
		SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, dInfo.MapImage, EUtil.BGType.Black);
		CFunc.GetUICM().AllClose(UIManager.CloseMenuType.DungeonBattle);
		Destroy(gameObject);
	}

	/// <summary>
	/// Linear search of arrayMob. This is enough for the small per-map monster lists.
	/// </summary>
	private bool CheckGetIndex(int index)
	{
		for(int i = 0; i < arrayMob.Count; i++)
		{
			if (arrayMob[i] == index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Builds the monster grid. It collects the distinct spawn monsters of every zone of the
	/// dungeon's map, skipping index 0 or less and entries whose data index is 10000 or more. It
	/// then sorts them by rating, highest first, appends up to three reward monsters, and creates
	/// one clickable card for each.
	/// </summary>
	private void SetDungeonMobList()
	{
		AllDelete();
		
		for(int i = 0; i < MapData.I.GetMapZoneCount(dInfo.MapIndex); i++)
		{
			MapData.ZoneMobInfo? mSetting = MapData.I.GetZoneSetting(dInfo.MapIndex, i);
			if (mSetting.HasValue)
			{
				for(int j = 0; j < mSetting.Value.Monster.Count; j++)
				{
					MapData.MonsterSpawnInfo mSpawnInfo = mSetting.Value.Monster[j];
					if (mSpawnInfo.Spawn_MonsterIndex > 0)
					{
						int Index = mSetting.Value.Monster[j].Spawn_MonsterIndex;
						// Value below throws if a spawned index has no monster data.
						MobData.MobInfo? datas = MobData.I.GetMobInfo(Index);
						
						if (CheckGetIndex(datas.Value.Index))
							continue;
						
						if (datas.Value.Index >= 10000)
							continue;
						
						arrayMob.Add(Index);
					}
				}
			}
		}
		
		for (int i = 0; i < arrayMob.Count; i++)
		{
			MobData.MobInfo data = MobData.I.GetMobInfo(arrayMob[i]).Value;
			arrayMobInfo.Add(data);
		}
		
		// OrderByDescending is a stable sort, so monsters with equal ratings keep their spawn
		// order.
		arrayMobInfo = arrayMobInfo.OrderByDescending(x => x.Rating).ToList();
		
		for(int i = 0; i < arrayMobInfo.Count; i++)
		{
			arrayTempMobInfo.Add(arrayMobInfo[i]);
		}

		// Reward monsters are appended after the sorted list, so they always appear last. They are
		// not checked against arrayMob and can repeat a spawn monster. An entry of -1 means no
		// reward.
		for (int i = 0; i < 3; i++)
		{
			if (dInfo.rewardMobs[i] != -1)
			{
				MobData.MobInfo data = MobData.I.GetMobInfo(dInfo.rewardMobs[i]).Value;
				arrayTempMobInfo.Add(data);
			}
		}
		
		for (int i = 0; i < arrayTempMobInfo.Count; i++)
		{	
			MobData.MobInfo? m = arrayTempMobInfo[i];
			if (m.HasValue)
			{
				GameObject item = Instantiate(Resources.Load("UI/UIDungeonBattleReadyCardItem")) as GameObject;
				// The card is named by its monster index because OnMobClick parses that name back.
				item.name = m.Value.Index.ToString();
				item.transform.parent = _listGrid.transform;
				item.transform.localScale = Vector3.one;
				EventDelegate e = new EventDelegate();
				// The handler is bound by method name, so renaming OnMobClick breaks every card
				// click.
				e.Set (this, "OnMobClick");
				item.GetComponent<UIButton>().onClick.Clear();
				item.GetComponent<UIButton>().onClick.Add(e);
				Transform main = item.transform.FindChild("main");

				Texture tex = null;
				tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + m.Value.Icon);

				main.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;
				main.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(m.Value.eProperty);
				
				Transform stars = main.FindChild("Stars");
				for (int j = 0; j < 7; j++)
				{
					if (j < m.Value.Rating)
						stars.FindChild(j.ToString()).gameObject.SetActive(true);
					else
						stars.FindChild(j.ToString()).gameObject.SetActive(false);
				}
			}
		}

		// The temporary list is only needed while creating cards. arrayMob and arrayMobInfo keep
		// the sorted data.
		arrayTempMobInfo.Clear();
		
		// The grid is repositioned after all cards are parented, then the scroll view is reset to
		// its start and the panel refreshed.
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh();
	}

	public void OnMobClick()
	{
		// The monster index comes from the card's name set in SetDungeonMobList. int.Parse throws
		// if the name is not a number.
		int Index = int.Parse(((Component)UIButton.current).gameObject.name);
		UIPopupInfo.SetDefaultActive(true, Index);
	}
}
