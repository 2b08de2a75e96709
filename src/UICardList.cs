/*
 * Shows the player's hero cards as a scrolling grid of nine-slot rows and lets them pick cards for
 * viewing, level-up material, compose, transcendence or evolution. Opening the list with a
 * SlotState sets the mode. LoadCard then filters and sorts the heroes into tempList in SetSort and
 * fills each row through a callback. That callback names every slot after the hero's MobAccountID,
 * and the click, selection and refresh methods later parse that name back to find the hero.
 * SelectedMobIndexList holds the highlighted account IDs across reloads, and the level-up, compose
 * and transcendence helpers put small card objects under the buttons of the matching panel. One
 * instance lives at a time, reached through the static s_inst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICardList : MonoBehaviour {
	/// <summary>
	/// Mode the list was opened in; it picks the filter rules in SetSort, which UI LoadCard hides,
	/// and what OnCardClick does with a click. None and UserInfo both fall through to plain
	/// viewing, where clicking opens the card's info.
	/// </summary>
	public enum SlotState
	{
		None,
		Levelup,
		Compose,
		Transcendence,
		Evolution,
		UserInfo,
	}
	public UIPanel CardPanel;
	public UIButton categoryAllBtn;
	public UIButton categoryWaterBtn;
	public UIButton categoryFirBtn;
	public UIButton categoryWindBtn;
	public UIButton categoryLandBtn;
	public UIButton categoryNoneBtn;

	public GameObject AllSellBtn;
	public GameObject CardNum;
	public Transform SortBtn;

	UIDragScrollView SelectSlot;
	/// <summary>
	/// Set only by Open, so LoadCard and OnCardClick read the mode of the last Open call.
	/// </summary>
	SlotState slotMode = SlotState.None;
	/// <summary>
	/// Five built-in heroes shown instead of the real inventory while the card-list tutorial is on;
	/// filled by LoadTCard and cleared in OnDisable.
	/// </summary>
	protected List<UserManager.HeroInfo> _tutorialheros;
	/// <summary>
	/// Filtered and sorted heroes for the current category and sort mode. Slot i of row r shows
	/// tempList[r * 9 + i]. Rebuilt on every SetSort and released in OnDisable.
	/// </summary>
	List<UserManager.HeroInfo> tempList;
	/// <summary>
	/// Account IDs whose slots show the Select0/Select1 highlight. Only the keys matter; every
	/// value stored is true. It survives LoadCard so highlights come back after a rebuild.
	/// </summary>
	IDictionary<int, bool>SelectedMobIndexList = new SortedDictionary<int, bool>();

	#region instance
	/// <summary>
	/// Set in OnEnable and cleared by SetActive(false); GetInst and GetActive read it directly.
	/// </summary>
	private static UICardList s_inst;

	public System.Collections.Generic.List<UserManager.HeroInfo> Tutorialheros
	{
		get {return _tutorialheros;}
		set{ _tutorialheros = value;}
	}

	/// <summary>
	/// Creates the list from the UI/UICardList prefab the first time it is needed and attaches it
	/// under the UI root.
	/// </summary>
	static UICardList Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UICardList", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UICardList";
				CFunc.UIChildAttach(obj);
				
				obj.gameObject.transform.localPosition = Vector3.zero;
				obj.gameObject.transform.localScale = Vector3.one;
			}
			// Depends on OnEnable having set s_inst while the prefab was instantiated active.
			// Otherwise this returns null right after creating the object.
			return s_inst;
		}

	}
	/// <summary>
	/// Unlike Inst this never creates the list, so callers get null when it is closed.
	/// </summary>
	public static UICardList GetInst()
	{
		return UICardList.s_inst;
	}

	/// <summary>
	/// Takes over the static reference, so the most recently enabled list is the one the static
	/// methods work on.
	/// </summary>
	void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Drops both hero lists so the HeroInfo references are released before the unused-asset sweep.
	/// </summary>
	void OnDisable()
	{
		if (_tutorialheros != null) {
			_tutorialheros.Clear();
			_tutorialheros = null;
		}


		
		if (tempList != null) {
			tempList.Clear();
			tempList = null;
		}

		// Frees textures and prefabs no longer referenced, such as the hero images the rows
		// loaded.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// False both when no instance exists and when it exists but is inactive.
	/// </summary>
	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	/// <summary>
	/// Opening goes through Inst and may create the object. Closing destroys the object outright
	/// instead of hiding it, so the next open builds a fresh one.
	/// </summary>
	public static void SetActive(bool bActive)
	{
		UICardList inst = null;
		
		if (bActive)
		{
			inst = Inst;
			inst.gameObject.SetActive(true);
		}
		else
		{
			inst = s_inst;
			if (inst)
			{
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive(false);
				// s_inst is cleared by hand just after, because Destroy only removes the object at
				// the end of the frame and GetActive would otherwise still see it.
				GameObject.Destroy(inst.gameObject);
				s_inst = null;
			}
		}
	}
	#endregion
	
	// Use this for initialization
	void Awake()
	{
		
	}

	/// <summary>
	/// InitString has to run first, because it fills the dropdown items and wires the callback
	/// before InitSortBtn labels the button and SortSelectButton greys out the current category.
	/// </summary>
	void Start () {
		InitString ();
		InitSortBtn ();
		SortSelectButton (CFunc.GetUICM().SortSMode);
	}
	
	// Update is called once per frame
	void Update () {
	}

	#region UI Init
	/// <summary>
	/// The CardNum button, which buys more space, is disabled once capacity has reached
	/// EtcData.LimitInventoryCount. The label shows hero count over capacity.
	/// </summary>
	public void UpdateInventoryCount()
	{
		if (SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount >= EtcData.LimitInventoryCount) {
			CardNum.GetComponent<UIButton>().isEnabled = false;
		} else {
			CardNum.GetComponent<UIButton>().isEnabled = true;
		}

		// When heroes exceed capacity the count is drawn in the label's red colour tag and the
		// rest in white, for example 52 heroes with capacity 50 gives a red 52 and a white / 50.
		if (SingletonMono<Managers>.I.UserInfo.Heros.Count > SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount) {
			CardNum.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("[FF0000]{0} [FFFFFF]/ {1}", SingletonMono<Managers>.I.UserInfo.Heros.Count,SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount);
		}
		else{
			CardNum.transform.FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("{0} / {1}", SingletonMono<Managers>.I.UserInfo.Heros.Count,SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount);
		}
	}

	/// <summary>
	/// Fills the fixed labels from LangData and points the sort dropdown at OnPopupListClick on
	/// this object.
	/// </summary>
	void InitString()
	{
		transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_146");
		categoryAllBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get ("Text_147");
		AllSellBtn.transform.FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_1137");
		UpdateInventoryCount ();

		// Six entries are added in this order. OnPopupListClick turns the chosen entry number into
		// a SortFirstMode by subtracting one, so this order must match the enum order.
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_919"));
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_920"));
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_921"));
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_922"));
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_923"));
		SortBtn.GetComponent<UIDropDownBtn>().items.Add(LangData.Get("Text_924"));

		// The dropdown calls back by method name on this GameObject, so renaming OnPopupListClick
		// breaks sorting without a compile error.
		SortBtn.GetComponent<UIDropDownBtn>().reciever = gameObject;
		SortBtn.GetComponent<UIDropDownBtn>().callFuncName = "OnPopupListClick";

	}

	/// <summary>
	/// Shows the current primary sort on the sort button: one label per key, with the direction
	/// given by the rotation of the Point child.
	/// </summary>
	void InitSortBtn()
	{
		string szSort = string.Empty;
		bool isReverse = false;
		switch(CFunc.GetUICM().SortFMode)
		{
		case UIManager.SortFirstMode.HighCost:
			szSort = LangData.Get("Text_151");
			isReverse = true;
			break;
		case UIManager.SortFirstMode.LowCost:
			szSort = LangData.Get("Text_151");
			isReverse = false;
			break;
		case UIManager.SortFirstMode.HighLevel:
			szSort = LangData.Get("Text_925");
			isReverse = true;
			break;
		case UIManager.SortFirstMode.LowLevel:
			szSort = LangData.Get("Text_925");
			isReverse = false;
			break;
		case UIManager.SortFirstMode.HighRating:
			szSort = LangData.Get("Text_152");
			isReverse = true;
			break;
		case UIManager.SortFirstMode.LowRating:
			szSort = LangData.Get("Text_152");
			isReverse = false;
			break;
		}

		// High modes leave Point at 0 degrees and Low modes turn it 180 degrees about z. Any mode
		// outside the six cases keeps the empty label and the 180-degree rotation.
		Vector3 rot = new Vector3(0, 0, isReverse?0:180);
		SortBtn.FindChild("Label").GetComponent<UILabel>().text = szSort;
		SortBtn.FindChild("Point").localRotation = Quaternion.Euler(rot);
	}
	#endregion
	#region UICardList ItemInfo
	/// <summary>
	/// Updates only the team and leader badges on rows already built, without rebuilding the grid.
	/// It is meant for after the deck has changed while the list is open.
	/// </summary>
	public void RefreshList()
	{
		if (CardPanel) {
			foreach (Transform t0 in CardPanel.transform) {
				if(t0.gameObject.name.Contains("UIScrollView2ItemIndex"))
				{
					for(int i = 0 ; i< 9; ++i)
					{
						Transform slot = t0.transform.FindChild(string.Format("Slot{0}", i));
						Transform t1 = slot.GetChild(0);
						// The slot child's name is a MobAccountID, or -9999 for an empty slot, as
						// set by the LoadCard row callback; int.Parse throws on any other name.
						int number = int.Parse(t1.gameObject.name);
						
						Transform mainBg = t1.transform.FindChild("main");
						//UIScrollView2ItemIndex# >> Slot# >> Cahce(GameObject) >> [Number].main > [EquipBg] Equip , NotEquip

						int teamNumber = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(CFunc.GetUICM().SelectDeck, number);

						// CheckTeamNumber gives a zero-based team index or a negative value. The
						// label shows it one-based, so index 0 becomes Team 1.
						Transform equipT = mainBg.FindChild("EquipBg");
						if(equipT)
						{
							if(teamNumber > -1)
							{
								equipT.gameObject.SetActive(true);
								equipT.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Team") + " " + (teamNumber + 1).ToString();
							}
							else{
								equipT.gameObject.SetActive(false);
							}
						}

						bool isLeader = SingletonMono<Managers>.I.UserInfo.CheckSlotLeaderMob(CFunc.GetUICM().SelectDeck, number);

						Transform leaderT = mainBg.FindChild("LeaderBg");
						if(leaderT)
						{
							if(isLeader)
							{
								leaderT.gameObject.SetActive(true);
								leaderT.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
							}
							else{
								leaderT.gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}

		// Highlighting is reapplied after the badges, with -1 clearing every highlight when no
		// card is selected.
		if(CFunc.GetUICM().SelectInfo != null)
			SelectCard(CFunc.GetUICM().SelectInfo.MobAccountID);
		else
			SelectCard(-1);
	}

	/// <summary>
	/// Dropdown callback from the sort button; num counts from 1.
	/// </summary>
	public void OnPopupListClick(int num)
	{
		// Worked case: choosing the third entry gives num 3, which is SortFirstMode value 2.
		UIManager.SortFirstMode mode = (UIManager.SortFirstMode)(num - 1);


		// Picking the current sort again does nothing, which spares a full rebuild of the grid.
		if(CFunc.GetUICM().SortFMode == mode)
			return;

		CFunc.GetUICM().SortFMode = mode;

		InitSortBtn();

		StartCoroutine(LoadCard());
	}

	/// <summary>
	/// Rebuilds tempList from the user's heroes in two passes. The first keeps the heroes of the
	/// current element category that are allowed in slotMode. The second orders them by the primary
	/// sort mode.
	/// </summary>
	void SetSort()
	{
		// The card being worked on, if any, is left out of the material lists so a hero cannot be
		// used on itself.
		int nSelectCardIndex = -1;
		if (CFunc.GetUICM().SelectInfo != null) {
			nSelectCardIndex = CFunc.GetUICM().SelectInfo.MobAccountID;
		}
		
		// The list is created lazily and reused, because OnDisable nulls it.
		if(tempList == null)
			tempList = new List<UserManager.HeroInfo>();

		tempList.Clear();

		// The six category branches differ only in the property test. Inside each one the per-mode
		// rules are the same, so a rule change has to be made in all six.
		if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.All)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				// Level-up material must be another hero, unlocked (IsLock 0), and not placed in
				// any deck slot according to CheckSlotExistMob.
				if(this.slotMode == SlotState.Levelup)
				{
					if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
					    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
					    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
				else if(slotMode == SlotState.Compose)
				{
					// Compose material must have the same Rating as the selected card, be another
					// hero, be unlocked, be at least level 20 and have a rating below 4. This
					// branch reads SelectInfo directly, so a card must be selected before the list
					// is opened in Compose mode.
					if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
					   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
					   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
					   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
					   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
				else if(slotMode == SlotState.Evolution)
				{
					// List 에서 뺀다
				}
				else if(slotMode == SlotState.Transcendence)
				{
					// Transcendence material must be the same monster (same MobIndex), be another
					// hero and be unlocked; SelectInfo must be set here too.
					if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
					   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
					   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
				else
					tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
			}
		}
		else if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Fire)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				// Category filters compare eProperty with one element. None keeps only heroes
				// whose property is None, not every hero.
				if(SingletonMono<Managers>.I.UserInfo.Heros[i].eProperty == EUtil.MobProperty.Fire)
				{
					if(this.slotMode == SlotState.Levelup)
					{
						if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Compose)
					{
						if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
						   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Evolution)
					{
						// List 에서 뺀다
					}
					else if(slotMode == SlotState.Transcendence)
					{
						if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
			}
		}
		else if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Land)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				if(SingletonMono<Managers>.I.UserInfo.Heros[i].eProperty == EUtil.MobProperty.Earth)
				{
					if(this.slotMode == SlotState.Levelup)
					{
						if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Compose)
					{
						if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
						   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Evolution)
					{
						// List 에서 뺀다
					}
					else if(slotMode == SlotState.Transcendence)
					{
						if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
			}
		}
		else if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Water)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				if(SingletonMono<Managers>.I.UserInfo.Heros[i].eProperty == EUtil.MobProperty.Water)
				{
					if(this.slotMode == SlotState.Levelup)
					{
						if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Compose)
					{
						if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
						   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Evolution)
					{
						// List 에서 뺀다
					}
					else if(slotMode == SlotState.Transcendence)
					{
						if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
			}
		}
		else if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Wind)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				if(SingletonMono<Managers>.I.UserInfo.Heros[i].eProperty == EUtil.MobProperty.Wind)
				{
					if(this.slotMode == SlotState.Levelup)
					{
						if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Compose)
					{
						if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
						   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Evolution)
					{
						// List 에서 뺀다
					}
					else if(slotMode == SlotState.Transcendence)
					{
						if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
			}
		}
		else if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.None)
		{
			for(int i = 0; i< SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
			{
				if(SingletonMono<Managers>.I.UserInfo.Heros[i].eProperty == EUtil.MobProperty.None)
				{
					if(this.slotMode == SlotState.Levelup)
					{
						if (nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						    && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						    && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID))
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Compose)
					{
						if(CFunc.GetUICM().SelectInfo.Rating == SingletonMono<Managers>.I.UserInfo.Heros [i].Rating
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID 
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock
						   && 20 <= SingletonMono<Managers>.I.UserInfo.Heros [i].MobLevel
						   && 4 > SingletonMono<Managers>.I.UserInfo.Heros [i].Rating)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else if(slotMode == SlotState.Evolution)
					{
						// List 에서 뺀다
					}
					else if(slotMode == SlotState.Transcendence)
					{
						if(CFunc.GetUICM().SelectInfo.MobIndex == SingletonMono<Managers>.I.UserInfo.Heros [i].MobIndex
						   && nSelectCardIndex != SingletonMono<Managers>.I.UserInfo.Heros [i].MobAccountID
						   && 0 == SingletonMono<Managers>.I.UserInfo.Heros [i].IsLock)
							tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
					}
					else
						tempList.Add(SingletonMono<Managers>.I.UserInfo.Heros[i]);
				}
			}
		}
		// Sorting by a single key only. Heroes with equal keys have no fixed order, because
		// List.Sort is not stable.
		if(tempList.Count > 0)
		{
			if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.HighCost)
			{
				// Arguments are swapped in the High modes to sort descending, for example costs 3,
				// 7, 5 become 7, 5, 3 under HighCost.
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f2.Cost.CompareTo(f1.Cost);});
			}
			else if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.LowCost)
			{
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f1.Cost.CompareTo(f2.Cost);});
			}
			else if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.HighLevel)
			{
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f2.MobLevel.CompareTo(f1.MobLevel);});
			}
			else if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.LowLevel)
			{
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f1.MobLevel.CompareTo(f2.MobLevel);});
			}
			else if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.HighRating)
			{
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f2.Rating.CompareTo(f1.Rating);});
			}
			else if(CFunc.GetUICM().SortFMode == UIManager.SortFirstMode.LowRating)
			{
				tempList.Sort(delegate(UserManager.HeroInfo f1, UserManager.HeroInfo f2)
				              { return f1.Rating.CompareTo(f2.Rating);});
			}
		}


		// Tells an open compose or transcendence panel whether any material is available:
		// SetDefaultText(true) when the filtered list is empty, false otherwise.
		if(tempList.Count > 0)
		{
			if(this.slotMode == SlotState.Compose)
			{

				if (UICardCompose.GetActive ())
				{
					UICardCompose.GetInst ().SetDefaultText (false);
				}
			}
			else if(this.slotMode == SlotState.Transcendence)
			{
				if (UICardTranscendence.GetActive ())
				{
					UICardTranscendence.GetInst ().SetDefaultText (false);
				}
			}
		}
		else
		{
			// No panel is told anything in Levelup or plain viewing mode.
			if (this.slotMode == SlotState.Compose)
			
			{
				if (UICardCompose.GetActive ())
				{
					UICardCompose.GetInst ().SetDefaultText (true);
				}
			}
		    else if(this.slotMode == SlotState.Transcendence)
			{
				if (UICardTranscendence.GetActive ())
				{
					UICardTranscendence.GetInst ().SetDefaultText (true);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Rebuilds the whole grid as a coroutine. It sets up the buttons for the mode, refilters
	/// through SetSort, waits for the old rows to be removed, then hands the scroll view a row
	/// count and a fill callback.
	/// </summary>
	public IEnumerator LoadCard()
	{
		// Material-picking modes hide the sell-all button and the inventory counter. Viewing mode
		// shows them again.
		if(slotMode == SlotState.Levelup
		   || slotMode == SlotState.Compose
		   || slotMode == SlotState.Evolution
		   || slotMode == SlotState.Transcendence)
		{
			if(AllSellBtn.activeSelf)
				AllSellBtn.SetActive(false);

			if(CardNum.activeSelf)
				CardNum.SetActive(false);
		}
		else{
			if(!AllSellBtn.activeSelf)
				AllSellBtn.SetActive(true);
			
			if(!CardNum.activeSelf)
				CardNum.SetActive(true);
		}

		// The tutorial fills the grid through LoadTCard instead, and Evolution mode leaves the
		// grid as it is. Both stop after the button toggling and before SetSort.
		if (CFunc.GetUICM ().IsCardListTutorial || slotMode == SlotState.Evolution)
			yield break;

		SetSort();

		int nSelectCardIndex = -1;
		if (CFunc.GetUICM().SelectInfo != null) {
			nSelectCardIndex = CFunc.GetUICM().SelectInfo.MobAccountID;
		}

		// The selected card is added to the highlight set before the rows are filled, so its slot
		// comes up highlighted.
		if (nSelectCardIndex != -1 && !SelectedMobIndexList.ContainsKey(nSelectCardIndex))
		{
			SelectedMobIndexList.Add(nSelectCardIndex, true);
		}
		
		UIScrollView2 scrollView = CardPanel.GetComponent<UIScrollView2>();
		// The coroutine waits for RemoveAllBW to finish before Init, so the new rows are not built
		// while the old ones are still being removed.
		yield return StartCoroutine(scrollView.RemoveAllBW());

		// Row prefab given to the scroll view, which builds rows from it.
		GameObject cache = Resources.Load("UI/UICardListItem") as GameObject;

		// Rows are Count / 9 + 1. For example 17 heroes give 2 rows, and 18 give 3, the last row
		// being all empty slots.
		int maxLineCount = (tempList.Count / 9) + 1;
		// The scroll view calls this for each row it fills, with index as the row number. Every
		// slot in the row is named, shown or hidden, and rewired.
		scrollView.Init (maxLineCount, delegate(UIListItem item, int index){
			for(int i = 0 ; i< 9; ++i)
			{
				// Row 2, slot 4 maps to tempList index 22.
				int slotIndex = index * 9 + i;
				Transform slot = item.Target.transform.FindChild(string.Format("Slot{0}", i));
				Transform t1 = slot.GetChild(0);
				if(slotIndex < tempList.Count)
				{
					UserManager.HeroInfo info = tempList[slotIndex];
					EventDelegate btn = new EventDelegate();
					// The click handler is bound by method name. The list is cleared first so that
					// a reused row does not call OnCardClick more than once.
					btn.Set(this, "OnCardClick");
					
					t1.GetComponent<UIButton>().onClick.Clear();
					t1.GetComponent<UIButton>().onClick.Add(btn);
					
					MobData.MobInfo mobInfo = (MobData.I.GetMobInfo(info.MobIndex)).Value;
					Transform main = t1.transform.FindChild("main");
					main.gameObject.SetActive(true);
					//Image
					Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Icon);
					main.FindChild("Image").GetComponent<UITexture>().mainTexture = mainTexture;
					//Property
					main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
					//Level
					main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + info.MobLevel.ToString();
					// Heroes at or above MonsterBasicMAXLevel show the Max marker and a red level
					// label. Every other case resets both, because rows are reused.
					if (info.MobLevel >= EtcData.MonsterBasicMAXLevel) {
						main.FindChild("Max").gameObject.SetActive(true);
						main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
					} else {
						main.FindChild("Max").gameObject.SetActive(false);
						main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.white;
					}
					//Cost
					main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = info.Cost.ToString();
					//bool
					if(info.IsNew)
						main.FindChild("New").gameObject.SetActive(true);
					else
						main.FindChild("New").gameObject.SetActive(false);

					int teamNumber = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(CFunc.GetUICM().SelectDeck, info.MobAccountID);

					Transform equipT = main.FindChild("EquipBg");
					if(equipT)
					{
						if(teamNumber > -1)
						{
							equipT.gameObject.SetActive(true);
							equipT.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Team") + " " + (teamNumber + 1).ToString();
						}
						else{
							equipT.gameObject.SetActive(false);
						}
					}

					// The highlight comes from SelectedMobIndexList, so selections made before a
					// reload show again after it.
					if(SelectedMobIndexList.ContainsKey(info.MobAccountID))
					{
						t1.FindChild("Select0").gameObject.SetActive(true);
						t1.FindChild("Select1").gameObject.SetActive(true);
					}
					else{
						t1.FindChild("Select0").gameObject.SetActive(false);
						t1.FindChild("Select1").gameObject.SetActive(false);
					}

					bool isLeader = SingletonMono<Managers>.I.UserInfo.CheckSlotLeaderMob(CFunc.GetUICM().SelectDeck, info.MobAccountID);

					Transform leaderT = main.FindChild("LeaderBg");
					if(leaderT)
					{
						if(isLeader)
						{
							leaderT.gameObject.SetActive(true);
							leaderT.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
						}
						else{
							leaderT.gameObject.SetActive(false);
						}
					}

					//stars
					Transform stars = main.FindChild("Stars");
					// Seven star objects named 0 to 6. A rating of 3 turns on stars 0, 1 and 2 and
					// hides the rest.
					for(int j = 0; j < 7; ++j)
					{
						if(j < info.Rating)
							stars.FindChild(j.ToString()).gameObject.SetActive(true);
						else
							stars.FindChild(j.ToString()).gameObject.SetActive(false);
					}

					// This name is what OnCardClick, SelectCard, RefreshList and the Select
					// methods parse back to find the hero, so it must stay the plain account ID.
					t1.name = info.MobAccountID.ToString();
				}
				else{
					// Empty slots get -9999 and have their main content hidden. The name still
					// parses, so SelectCard skips them only because no real account matches it.
					t1.name = (-9999).ToString();
					t1.transform.FindChild("main").gameObject.SetActive(false);
				}
			}
		}, cache);
		scrollView.ResetPosition();
		// Refreshing the panel after positions are reset redraws the rebuilt rows.
		CardPanel.Refresh();
	}
	#region UICardList ClickEvent
	/// <summary>
	/// Handles a click on any card slot. The hero is found from the clicked button's name and the
	/// action depends on slotMode.
	/// </summary>
	public void OnCardClick()
	{
		// UIButton.current is the button being clicked, named after its MobAccountID by the row
		// callback.
		int Acnt = int.Parse(UIButton.current.name);

		UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(Acnt);
		if(info != null)
		{
			if(slotMode == SlotState.Levelup)
			{
				// 처음 선택되어졌으면 체크할 것
				if(!ExistLevelupSlot(Acnt.ToString ()) && UICardLevelup.GetInst().CurrentInfo.MobIndex == info.MobIndex){
					// A card of the same monster as the one being levelled, not yet in a level-up
					// slot, needs a Yes/No confirmation first. On Yes it goes straight to
					// SelectLevelupCard.
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get("Text_153"), LangData.Get("Text_917"), delegate(bool result){
						if(result){
							SelectLevelupCard(Acnt.ToString());
						}
					});
					return;
				}
				if(UICardLevelup.GetActive())
				{
					// Once the target card has reached MaxLevel, further material is refused with
					// a popup.
					if(UICardLevelup.GetInst().CurrentInfo.MobLevel >= UICardLevelup.GetInst().CurrentInfo.MaxLevel)
					{
						PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_153"), LangData.Get("Text_154"), delegate(bool result){
						});
						return;
					}
					
					SelectLevelupCard(UIButton.current.name);
				}
			}
			else if(slotMode == SlotState.Compose)
			{
				SelectComposeCard(UIButton.current.name);
			}
			else if(slotMode == SlotState.Transcendence)
			{
				// Transcendence is refused once the target card's MaxLevel has reached 30.
				if (UICardTranscendence.GetInst().CurrentInfo.MaxLevel >= 30) {
					PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_153"), LangData.Get("Text_155"), delegate(bool result){
					});
					return;
				}
				
				SelectTranscendenceCard(UIButton.current.name);
			}
			else if(slotMode == SlotState.Evolution)
			{
				SelectEvolution(UIButton.current.name);
			}
			else{
				// Viewing mode stores the clicked hero as the selected card and asks the UI
				// manager to open its info view.
				CFunc.GetUICM().SelectInfo = info;
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.SelectCardInfo, EUtil.MainUIMode.TopMenu);
			}
		}
	}

	#endregion
	
	#endregion

	/// <summary>
	/// Button or external entry point for a full rebuild.
	/// </summary>
	public void ReloadCard()
	{
		StartCoroutine(LoadCard());
	}

	/// <summary>
	/// Toggles the highlight of one card without touching any other highlight, since isOneSelect is
	/// false and isAlreadySelectCheck is true.
	/// </summary>
	public void CurrentSelectLevelupCard(string szMobAccount)
	{
		int acc = int.Parse (szMobAccount);

		SelectCard (acc, false, true);
	}

	/// <summary>
	/// Tutorial step that puts the fifth tutorial hero (MobAccountID -5) into the first level-up
	/// button. It needs LoadTCard to have filled the list first.
	/// </summary>
	public void SelectTutorialLevelupCard()
	{
		// Index 4 throws if _tutorialheros holds fewer than five entries.
		UserManager.HeroInfo info = _tutorialheros[4];
		if(info == null)
			return;
		
		// It runs only while the first level-up button is empty, so repeated calls do not stack
		// cards there.
		if(UICardLevelup.GetInst().CardlevelupBtns[0].transform.childCount <= 0)
		{
			
			MobData.MobInfo? mobinfo = MobData.I.GetMobInfo(info.MobIndex);
			if(!mobinfo.HasValue){
				return;
			}
			
			GameObject cache = Instantiate(Resources.Load("UI/UILevelupCardMob")) as GameObject;
			cache.name = info.MobAccountID.ToString();
			
			Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobinfo.Value.Icon);
			cache.transform.FindChild("img").GetComponent<UITexture>().mainTexture = mainTexture;
			//Property Texture
			cache.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
			
			for(int i = 0; i < 7; ++i)
			{
				if(i < info.Rating)
					cache.transform.FindChild(i.ToString()).gameObject.SetActive(true);
				else
					cache.transform.FindChild(i.ToString()).gameObject.SetActive(false);
			}
			
			// Parenting and then resetting scale and position keeps the card sized and centred on
			// the button.
			cache.transform.parent = UICardLevelup.GetInst().CardlevelupBtns[0].transform;
			cache.transform.localScale = Vector3.one;
			cache.transform.localPosition = Vector3.zero;

			//인벤토리 블럭
			UICardLevelup.GetInst().SetProgressbar(true);
		}
	}

	/// <summary>
	/// Toggles a card as level-up material, but only when its slot is in a row that is currently
	/// built. A card that is already selected is taken out of the level-up panel and unhighlighted.
	/// Otherwise it is added, if fewer than six materials are placed and the target is not at max
	/// level.
	/// </summary>
	public void SelectLevelupCard(string szMobAccount)
	{
		if(CardPanel)
		{
			foreach(Transform t0 in CardPanel.transform)
			{
				// Only children whose name marks them as scroll-view rows are searched.
				if(t0.gameObject.name.Contains("UIScrollView2ItemIndex"))
				{
					for(int i = 0; i < 9; ++i)
					{
						Transform slot = t0.transform.FindChild(string.Format("Slot{0}", i));
						Transform t1 = slot.GetChild(0);
						if(t1.gameObject.name.Equals(szMobAccount))
						{
							int iMobAccount = int.Parse(szMobAccount);
							// Being in the highlight set is what counts as already chosen here, so
							// the set and the panel's buttons have to stay in step.
							if(SelectedMobIndexList.ContainsKey(iMobAccount))
							{
								CheckLevelupSlot(false, int.Parse(szMobAccount));

								t1.FindChild("Select0").gameObject.SetActive(false);
								t1.FindChild("Select1").gameObject.SetActive(false);
								
								SelectedMobIndexList.Remove(iMobAccount);

								return;
							}
							else{
								// Six filled buttons is the cap. The seventh choice shows a popup
								// instead.
								if(CheckInsertCardCount() < 6)
								{
									// 여기서 Max Level 체크

									if(UICardLevelup.GetActive())
									{
										if(!UICardLevelup.GetInst().isMaxLevel)
										{
											InsertLevelupCard (int.Parse (szMobAccount));
										}
										else{
											PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Levelup, LangData.Get("Text_153"), LangData.Get("Text_156"), delegate(bool result){
											});
											return;
										}
									}
								}
								else{
									Debug.Log("Insert Card => Max Count!!!!");

									PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Levelup, LangData.Get("Text_153"), LangData.Get("Text_157"), delegate(bool result){
									});
									return;
								}
							}

							// Once the matching slot has been handled, the search stops even if
							// the insert was skipped because the level-up panel is inactive.
							return;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// The highlight is added without clearing other highlights, so several materials stay marked.
	/// The card object is then placed in a free level-up button.
	/// </summary>
	public void InsertLevelupCard(int MobAccount)
	{
		SelectCard (MobAccount, false, false);
		CheckLevelupSlot (true, MobAccount);
	}

	/// <summary>
	/// A click on the card that is already the right-hand compose card selects it and redraws the
	/// slot. Any other card opens the material info popup.
	/// </summary>
	public void SelectComposeCard(string szMobAccount)
	{
		int nAcount = int.Parse(szMobAccount);
		// iRightCardIndex lives on UICardCompose; this code only compares it with the clicked
		// account.
		if (UICardCompose.GetInst().iRightCardIndex == nAcount) {
			SelectCard(nAcount);
			SetComposeSlot(int.Parse(szMobAccount));
		}
		else
		{
			UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(int.Parse(szMobAccount));
			
			int deckNumber = CFunc.GetUICM().SelectDeck;
			int mobSlotNumber = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(deckNumber, info.MobAccountID);
			// The team number comes from CheckTeamNumber and is passed to the popup.
			UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Material, SlotState.Compose, deckNumber, mobSlotNumber, info);
		}
	}
	public void InsertComposeCard(int MobAccount)
	{
		SelectCard(MobAccount);
		SetComposeSlot(MobAccount);
	}

	/// <summary>
	/// Works like SelectComposeCard. For another card the popup opens only if the card's slot is in
	/// a built row.
	/// </summary>
	public void SelectTranscendenceCard(string szMobAccount)
	{
		int nAcount = int.Parse(szMobAccount);
		if (UICardTranscendence.GetInst().RightCardIndex == nAcount) {
			SelectCard(nAcount);
			SetTranscendenceSlot(nAcount);
		}
		else
		{
			if(CardPanel)
			{
				foreach(Transform t0 in CardPanel.transform)
				{
					if(t0.gameObject.name.Contains("UIScrollView2ItemIndex"))
					{
						for(int i = 0; i < 9; ++i)
						{
							Transform slot = t0.transform.FindChild(string.Format("Slot{0}", i));
							Transform t1 = slot.GetChild(0);
							if(t1.gameObject.name.Equals(szMobAccount))
							{
								UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(int.Parse(szMobAccount));
								
								int slotnum = -1;
								int mobnum = -1;
								// Only the out value mobnum is used, as the popup's slot argument.
								SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob(info.MobAccountID, out slotnum, out mobnum);
								UIPopupInfo.SetActive(true, UIPopupInfo.InfoState.Material, SlotState.Transcendence, CFunc.GetUICM().SelectDeck, mobnum, info);
								return;
							}
						}
					}
				}
			}
		}
	}
	public void InsertTranscendenceCard(int MobAccount)
	{
		SelectCard(MobAccount);
		SetTranscendenceSlot(MobAccount);
	}

	/// <summary>
	/// Evolution selects a single card and hands its account ID to an open evolution panel.
	/// </summary>
	public void SelectEvolution(string szMobAccount)
	{
		int nAccount = int.Parse(szMobAccount);
		SelectCard(nAccount);
		
		if (UICardEvolution.GetActive ()) 
		{
			UICardEvolution.GetInst ().SettCardInfo (int.Parse (szMobAccount));
		}
	}

	/// <summary>
	/// The level-up buttons hold at most one card each, named by account ID, so only child 0 is
	/// compared.
	/// </summary>
	public bool ExistLevelupSlot(string MobAccountID)
	{
		for(int i = 0; i < UICardLevelup.GetInst().CardlevelupBtns.Length; ++i)
		{
			if(UICardLevelup.GetInst().CardlevelupBtns[i].transform.childCount > 0){
				if(MobAccountID == UICardLevelup.GetInst().CardlevelupBtns[i].transform.GetChild(0).name)
					return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Puts the card object for the chosen hero under the compose button, replacing any card
	/// already there.
	/// </summary>
	public void SetComposeSlot(int MobAccountID)
	{
		if (!UICardCompose.GetActive ())
			return;
		
		int childCount = UICardCompose.GetInst().CardComposeBtn.transform.childCount;
		if(childCount > 0)
		{
			// Destroy only takes effect at the end of the frame, so for the rest of this frame the
			// old card still sits under the button together with the new one.
			Transform t = UICardCompose.GetInst().CardComposeBtn.transform.GetChild(0);
			if(t)
				GameObject.Destroy(t.gameObject);
		}
		
		UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
		if(info == null)
			return;
		
		MobData.MobInfo? mobinfo = MobData.I.GetMobInfo(info.MobIndex);
		if(!mobinfo.HasValue){
			return;
		}
		
		GameObject cache = Instantiate(Resources.Load("UI/UIComposeCardMob")) as GameObject;
		cache.name = MobAccountID.ToString();
		
		Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobinfo.Value.Icon);
		cache.transform.FindChild("img").GetComponent<UITexture>().mainTexture = mainTexture;
		//Property Texture
		cache.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
		//Level
		cache.transform.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + info.MobLevel.ToString();
		if (info.MobLevel >= EtcData.MonsterBasicMAXLevel) {
			cache.transform.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
		}
		
		for(int i = 0; i < 7; ++i)
		{
			if(i < info.Rating)
				cache.transform.FindChild(i.ToString()).gameObject.SetActive(true);
			else
				cache.transform.FindChild(i.ToString()).gameObject.SetActive(false);
		}
		// The compose panel is told about the right-hand card before the new object is parented.
		UICardCompose.GetInst().SelectCardInfoRight(MobAccountID);

		cache.transform.parent = UICardCompose.GetInst().CardComposeBtn.transform;
		cache.transform.localScale = Vector3.one;
		cache.transform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// Same card object as SetComposeSlot, using the UI/UIComposeCardMob prefab, placed under the
	/// transcendence button. The panel's RightCardIndex is updated as well.
	/// </summary>
	public void SetTranscendenceSlot(int MobAccountID)
	{
		if (!UICardTranscendence.GetActive ())
			return;

		// The panel clears its previous card itself before the new one is built.
		UICardTranscendence.GetInst().BeforeChildDelete();
		
		UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
		if(info == null)
			return;
		
		MobData.MobInfo? mobinfo = MobData.I.GetMobInfo(info.MobIndex);
		if(!mobinfo.HasValue){
			return;
		}

		// RightCardIndex is stored before the object is built, so a later click on this card takes
		// the direct path in SelectTranscendenceCard.
		UICardTranscendence.GetInst().RightCardIndex = MobAccountID;
		
		GameObject cache = Instantiate(Resources.Load("UI/UIComposeCardMob")) as GameObject;
		cache.name = MobAccountID.ToString();
		
		Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobinfo.Value.Icon);
		cache.transform.FindChild("img").GetComponent<UITexture>().mainTexture = mainTexture;
		//Property Texture
		cache.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
		//Level
		cache.transform.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + info.MobLevel.ToString();
		if (info.MobLevel >= EtcData.MonsterBasicMAXLevel) {
			cache.transform.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
		}
		
		for(int i = 0; i < 7; ++i)
		{
			if(i < info.Rating)
				cache.transform.FindChild(i.ToString()).gameObject.SetActive(true);
			else
				cache.transform.FindChild(i.ToString()).gameObject.SetActive(false);
		}
		
		cache.transform.parent = UICardTranscendence.GetInst().CardTranscendenceBtn.transform;
		cache.transform.localScale = Vector3.one;
		cache.transform.localPosition = Vector3.zero;
	
		// Called after parenting, once the panel's state includes the new card.
		UICardTranscendence.GetInst().IsVisibleBtn();

	}

	/// <summary>
	/// Counts level-up buttons that hold a card, which is 0 while the level-up panel is closed.
	/// SelectLevelupCard compares the result with 6.
	/// </summary>
	public int CheckInsertCardCount()
	{
		int count = 0;
		
		if (!UICardLevelup.GetActive ())
			return 0;
		for(int i = 0; i < UICardLevelup.GetInst().CardlevelupBtns.Length; ++i)
		{
			if(UICardLevelup.GetInst().CardlevelupBtns[i].transform.childCount > 0){
				++count;
			}
		}
		return count;
	}
	
	/// <summary>
	/// With isIn set, a card object is built for the hero in the first empty level-up button.
	/// Otherwise the object named after the account is removed from whichever button holds it.
	/// Returns true only when a button changed.
	/// </summary>
	public bool CheckLevelupSlot(bool isIn, int MobAccountID)
	{
		if (!UICardLevelup.GetActive ())
			return false;
		
		if(isIn)
		{
			UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
			if(info == null)
				return false;
			
			// The loop returns as soon as it fills a button, so getting past it means every button
			// was full.
			bool isSafeSlot = true; // cache exist!!! no slot
			for(int i = 0; i < UICardLevelup.GetInst().CardlevelupBtns.Length; ++i)
			{
				// Buttons are tried in array order, so a removed card leaves a gap that the next
				// insert fills first.
				if(UICardLevelup.GetInst().CardlevelupBtns[i].transform.childCount <= 0){
					MobData.MobInfo? mobinfo = MobData.I.GetMobInfo(info.MobIndex);
					if(!mobinfo.HasValue){
						return false;
					}
					
					GameObject cache = Instantiate(Resources.Load("UI/UILevelupCardMob")) as GameObject;
					cache.name = MobAccountID.ToString();
					
					Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobinfo.Value.Icon);
					cache.transform.FindChild("img").GetComponent<UITexture>().mainTexture = mainTexture;
					//Property Texture
					cache.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
					
					for(int j = 0; j < 7; ++j)
					{
						if(j < info.Rating)
							cache.transform.FindChild(j.ToString()).gameObject.SetActive(true);
						else
							cache.transform.FindChild(j.ToString()).gameObject.SetActive(false);
					}
					
					cache.transform.parent = UICardLevelup.GetInst().CardlevelupBtns[i].transform;
					cache.transform.localScale = Vector3.one;
					cache.transform.localPosition = Vector3.zero;
					isSafeSlot = false;

					//인벤토리 블럭
					UICardLevelup.GetInst().SetProgressbar(false);
					
					return true;
				}
			}
			
			// Full buttons leave no room, and the card is not placed.
			if(isSafeSlot)
				return false;
		}
		else{
			for(int i = 0; i < UICardLevelup.GetInst().CardlevelupBtns.Length; ++i)
			{
				Transform obj = UICardLevelup.GetInst().CardlevelupBtns[i].transform.FindChild(MobAccountID.ToString());
				if(obj)
				{
					// DestroyImmediate is used so that childCount drops at once, letting
					// CheckInsertCardCount and the empty-button search see the freed button in the
					// same frame.
					GameObject.DestroyImmediate(obj.gameObject);

					//인벤토리 블럭
					UICardLevelup.GetInst().SetProgressbar(false);

					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Updates the highlight set and the Select0/Select1 markers on built rows. isOneSelect clears
	/// all other highlights. isAlreadySelectCheck toggles the target instead of forcing it on. For
	/// example SelectCard(42) leaves only 42 highlighted, and SelectCard(42, false, true) flips 42
	/// alone.
	/// </summary>
	public void SelectCard(int SelectMobAccountID, bool isOneSelect = true, bool isAlreadySelectCheck = false)
	{
		// -1 matches no slot, so this call removes every highlight.
		if(SelectMobAccountID == -1 || isOneSelect)
		{
			SelectedMobIndexList.Clear();
		}
		
		if(CardPanel)
		{
			// An empty panel means no rows have been built yet, so a load is started first.
			if(CardPanel.transform.childCount == 0)
			{
				StartCoroutine(LoadCard());
			}

			foreach(Transform t0 in CardPanel.transform)
			{
				for(int i = 0; i < 9; ++i)
				{
					Transform slot = t0.transform.FindChild(string.Format("Slot{0}", i));
					Transform t1 = slot.GetChild(0);
					
					int iMobAccount = -1;
					// Slot names are parsed with TryParse, so slots carrying any other name are
					// skipped. The -9999 placeholders parse but never match a real account.
					if(int.TryParse(t1.gameObject.name, out iMobAccount))
					{
						if(iMobAccount == SelectMobAccountID)
						{
							// Toggle mode relies on the set and the markers agreeing, as LoadCard
							// keeps them.
							if(isAlreadySelectCheck)
							{
								if(SelectedMobIndexList.ContainsKey(iMobAccount))
								{
									t1.FindChild("Select0").gameObject.SetActive(false);
									t1.FindChild("Select1").gameObject.SetActive(false);
									
									SelectedMobIndexList.Remove(iMobAccount);
								}
								else{
									t1.FindChild("Select0").gameObject.SetActive(true);
									t1.FindChild("Select1").gameObject.SetActive(true);
									
									SelectedMobIndexList.Add(iMobAccount, true);
								}
							}
							else{
								if(!SelectedMobIndexList.ContainsKey(iMobAccount))
								{
									SelectedMobIndexList.Add(iMobAccount, true);
								}
								
								t1.FindChild("Select0").gameObject.SetActive(true);
								t1.FindChild("Select1").gameObject.SetActive(true);
							}
						}
						else if(isOneSelect){
							// Only in single-select mode are the other slots cleared; multi-select
							// leaves them as they are.
							if(SelectedMobIndexList.ContainsKey(iMobAccount))
							{
								SelectedMobIndexList.Remove(iMobAccount);
							}
							
							t1.FindChild("Select0").gameObject.SetActive(false);
							t1.FindChild("Select1").gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes every highlight.
	/// </summary>
	public void ResetSelectCard()
	{
		SelectCard(-1);
	}

	/// <summary>
	/// Entry point for the list's owner. It stores the mode, then builds either the real grid or
	/// the tutorial grid.
	/// </summary>
	public void Open(SlotState eSlotS)
	{
		slotMode = eSlotS;

		// Selection is applied right after the load starts, using the stored SelectInfo.
		if (!CFunc.GetUICM().IsCardListTutorial) {
			StartCoroutine(LoadCard());

			if (CFunc.GetUICM().SelectInfo != null) {
				SelectCard(CFunc.GetUICM().SelectInfo.MobAccountID);
			} else {
				SelectCard (-1);
			}

		} else {
			if (_tutorialheros == null)
				_tutorialheros = new List<UserManager.HeroInfo>();

			LoadTCard();
		}
	}
	#region OnClick
	/// <summary>
	/// Category buttons are told apart by GameObject name. Each branch ignores a repeat of the
	/// current category, stores the new SortSecondMode on the UI manager, updates the buttons and
	/// reloads.
	/// </summary>
	public void OnBtnClick()
	{
		if(UIButton.current.name.Equals("allB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.All)
				return;

			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.All;

			SortSelectButton(CFunc.GetUICM().SortSMode);

			StartCoroutine(LoadCard());
		}
		else if(UIButton.current.name.Equals("waterB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Water)
				return;
			
			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.Water;
			
			SortSelectButton(CFunc.GetUICM().SortSMode);
			
			StartCoroutine(LoadCard());
		}
		else if(UIButton.current.name.Equals("fireB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Fire)
				return;
			
			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.Fire;
			
			SortSelectButton(CFunc.GetUICM().SortSMode);
			
			StartCoroutine(LoadCard());
		}
		else if(UIButton.current.name.Equals("windB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Wind)
				return;
			
			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.Wind;
			
			SortSelectButton(CFunc.GetUICM().SortSMode);
			
			StartCoroutine(LoadCard());
		}
		else if(UIButton.current.name.Equals("landB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.Land)
				return;
			
			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.Land;
			
			SortSelectButton(CFunc.GetUICM().SortSMode);
			
			StartCoroutine(LoadCard());
		}
		else if(UIButton.current.name.Equals("noneB"))
		{
			if(CFunc.GetUICM().SortSMode == UIManager.SortSecondMode.None)
				return;
			
			CFunc.GetUICM().SortSMode = UIManager.SortSecondMode.None;
			
			SortSelectButton(CFunc.GetUICM().SortSMode);
			
			StartCoroutine(LoadCard());
		}
	}

	/// <summary>
	/// The active category's button is disabled, so it reads as selected and cannot be pressed
	/// again.
	/// </summary>
	void SortSelectButton(UIManager.SortSecondMode mode)
	{
		categoryAllBtn.isEnabled = (mode != UIManager.SortSecondMode.All);
		categoryWaterBtn.isEnabled = (mode != UIManager.SortSecondMode.Water);
		categoryFirBtn.isEnabled = (mode != UIManager.SortSecondMode.Fire);
		categoryWindBtn.isEnabled = (mode != UIManager.SortSecondMode.Wind);
		categoryLandBtn.isEnabled = (mode != UIManager.SortSecondMode.Land);
		categoryNoneBtn.isEnabled = (mode != UIManager.SortSecondMode.None);
	}
	#endregion
	#region 
	/// <summary>
	/// Runs after heroes are sold. It plays the sound, updates the count, drops the selection and
	/// rebuilds the grid.
	/// </summary>
	public void SellHeroUpdate()
	{
		//success sound
		SingletonMono<Managers>.I.Sound.EffectSoundPlay (CM_SOUND.SFX_BuyGoldJalsanix);

		UpdateInventoryCount ();

		// The selected hero may have been sold, so it is cleared before LoadCard reads SelectInfo.
		CFunc.GetUICM().SelectInfo = null;


		StartCoroutine(LoadCard());
	}

	public void AllSellBtnClick()
	{
		UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		UISellPopup.SetActive (true);
	}

	/// <summary>
	/// Buys more hero capacity with Jalsanix. When the price cannot be paid, users at level 4 or
	/// above are offered the shop and others get no response.
	/// </summary>
	public void AddInvenBtnClick()
	{
		if (SingletonMono<Managers>.I.UserInfo.Jalsanix < EtcData.InventoryBuyPrice) {
			// A Yes answer opens the shop on its Jalsanix tab.
			if(SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
				PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get ("Text_48"), LangData.Get ("Text_474"), delegate(bool result) {
					if (result) {
						CFunc.GetUICM ().SelectShopTab = EUtil.ShopTab.Jalsanix;
						CFunc.GetUICM ().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				});
		} else {
			// The message is formatted with current capacity plus 10, for example 50 becomes 60. A
			// Yes answer sends the request, and AddInvenUpdate is expected to follow.
			string str = string.Format (LangData.Get ("Text_1327"),SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount + 10);
			
			PopupManager.P.ShowPopup (EUtil.MoneyType.Jalsanix, EtcData.InventoryBuyPrice, EUtil.PopupID.None, LangData.Get ("Text_48"), str, delegate(bool result) {
				if(result)
					SingletonMono<Managers>.I.Web.SendAddHeroInven();
			});
		}
	}

	/// <summary>
	/// Plays the reward sound and effect on the counter button after more capacity was bought, then
	/// updates the count.
	/// </summary>
	public void AddInvenUpdate()
	{
		//success sound
		SingletonMono<Managers>.I.Sound.EffectSoundPlay (CM_SOUND.SFX_Reward_Effect);

		//success effect
		GameObject effect = (GameObject)Instantiate(Resources.Load("Effect/ui_non", typeof(GameObject)));
		effect.name = "effect";
		effect.transform.parent = CardNum.transform;
		effect.transform.localScale = Vector3.one;
		effect.transform.localPosition = Vector3.zero;

		UpdateInventoryCount ();
	}
	#endregion
	/// <summary>
	/// Tutorial version of LoadCard. It builds five heroes from MobData entries instead of reading
	/// the inventory and fills the grid with them.
	/// </summary>
	public void LoadTCard()
	{
		UIScrollView2 scrollView = CardPanel.GetComponent<UIScrollView2>();
		// The plain RemoveAll is used here and is not waited for, unlike LoadCard.
		scrollView.RemoveAll();

		_tutorialheros.Clear();
		MobData.MobInfo? mobinfo;

		{
			// Jalsanix
			UserManager.HeroInfo info0 = new UserManager.HeroInfo();
			// The tutorial heroes use account IDs -1 to -5, which differ from the -9999 empty-slot
			// name. Each MobIndex must exist in MobData, because reading Value on an empty result
			// throws.
			info0.MobAccountID = -1;
			info0.AccountID = -1;
			info0.MobIndex = 500;
			mobinfo = MobData.I.GetMobInfo(info0.MobIndex);
			info0.Rating = mobinfo.Value.Rating;
			info0.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info0.Avoid = mobinfo.Value.Avoid;
			info0.Accuracy = mobinfo.Value.Accuracy;
			info0.Rating = mobinfo.Value.Rating;
			info0.eProperty = mobinfo.Value.eProperty;
			info0.totalValue = 0f;
			info0.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info0.Cost = mobinfo.Value.Cost;
			_tutorialheros.Add(info0);

			// 쏜 히네무카
			UserManager.HeroInfo info1 = new UserManager.HeroInfo();
			info1.MobAccountID = -2;
			info1.AccountID = -1;
			info1.MobIndex = 510;
			mobinfo = MobData.I.GetMobInfo(info1.MobIndex);
			info1.Rating = mobinfo.Value.Rating;
			info1.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info1.Avoid = mobinfo.Value.Avoid;
			info1.Accuracy = mobinfo.Value.Accuracy;
			info1.Rating = mobinfo.Value.Rating;
			info1.eProperty = mobinfo.Value.eProperty;
			info1.totalValue = 0f;
			info1.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info1.Cost = mobinfo.Value.Cost;
			_tutorialheros.Add(info1);

			// 유하
			UserManager.HeroInfo info2 = new UserManager.HeroInfo();
			info2.MobAccountID = -3;
			info2.AccountID = -1;
			info2.MobIndex = 517;
			mobinfo = MobData.I.GetMobInfo(info2.MobIndex);
			info2.Rating = mobinfo.Value.Rating;
			info2.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info2.Avoid = mobinfo.Value.Avoid;
			info2.Accuracy = mobinfo.Value.Accuracy;
			info2.Rating = mobinfo.Value.Rating;
			info2.eProperty = mobinfo.Value.eProperty;
			info2.totalValue = 0f;
			info2.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info2.Cost = mobinfo.Value.Cost;
			_tutorialheros.Add(info2);

			// 봄봄이
			UserManager.HeroInfo info3 = new UserManager.HeroInfo();
			info3.MobAccountID = -4;
			info3.AccountID = -1;
			info3.MobIndex = 507;
			mobinfo = MobData.I.GetMobInfo(info3.MobIndex);
			info3.Rating = mobinfo.Value.Rating;
			info3.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info3.Avoid = mobinfo.Value.Avoid;
			info3.Accuracy = mobinfo.Value.Accuracy;
			info3.Rating = mobinfo.Value.Rating;
			info3.eProperty = mobinfo.Value.eProperty;
			info3.totalValue = 0f;
			info3.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info3.Cost = mobinfo.Value.Cost;
			_tutorialheros.Add(info3);

			// 느줄보스 (이 친구은 DB에 있으므로 DB Data 에서 받아온다)
			UserManager.HeroInfo info4 = new UserManager.HeroInfo();
			// This fifth hero is the one SelectTutorialLevelupCard places in the level-up panel.
			info4.MobAccountID = -5;
			info4.AccountID = -1;
			info4.MobIndex = 100;
			mobinfo = MobData.I.GetMobInfo(info4.MobIndex);
			info4.Rating = mobinfo.Value.Rating;
			info4.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info4.Avoid = mobinfo.Value.Avoid;
			info4.Accuracy = mobinfo.Value.Accuracy;
			info4.Rating = mobinfo.Value.Rating;
			info4.eProperty = mobinfo.Value.eProperty;
			info4.totalValue = 0f;
			info4.LeaderSkillIndex = mobinfo.Value.LeaderSkillIndex;
			info4.Cost = mobinfo.Value.Cost;
			_tutorialheros.Add(info4);

			// Used both as the row count given to Init and as the number of filled slots.
			int TutorialLength = 5;
			GameObject cache = Resources.Load("UI/UICardListItem") as GameObject;
			
			// With 5 rows, row 0 shows the five heroes in slots 0 to 4 and placeholders in slots 5
			// to 8, and rows 1 to 4 are all placeholders.
			scrollView.Init(TutorialLength, delegate(UIListItem item, int index){
				for(int i = 0 ; i< 9; ++i)
				{
					int slotIndex = index * 9 + i;
					Transform slot = item.Target.transform.FindChild(string.Format("Slot{0}", i));
					Transform t1 = slot.GetChild(0);
					// Team and leader badges are always hidden for tutorial heroes, and New is
					// never shown.
					if(slotIndex < TutorialLength)
					{
						UserManager.HeroInfo info = _tutorialheros[slotIndex];
						
						EventDelegate btn = new EventDelegate();
						btn.Set(this, "OnCardClick");
						
						t1.GetComponent<UIButton>().onClick.Clear();
						t1.GetComponent<UIButton>().onClick.Add(btn);
						
						MobData.MobInfo mobInfo = (MobData.I.GetMobInfo(info.MobIndex)).Value;
						Transform main = t1.transform.FindChild("main");
						main.gameObject.SetActive(true);
						//Image
						Texture mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Icon);
						main.FindChild("Image").GetComponent<UITexture>().mainTexture = mainTexture;
						//Property
						main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(info.eProperty);
						//Level
						main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Level") + info.MobLevel.ToString();
						if (info.MobLevel >= EtcData.MonsterBasicMAXLevel) {
							main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
						} else {
							main.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.white;
						}
						//Cost
						main.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = info.Cost.ToString();
						//bool
						main.FindChild("New").gameObject.SetActive(false);
						
						int teamNumber = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(CFunc.GetUICM().SelectDeck, info.MobAccountID);
						
						Transform equipT = main.FindChild("EquipBg");
						equipT.gameObject.SetActive(false);
						
						bool isLeader = SingletonMono<Managers>.I.UserInfo.CheckSlotLeaderMob(CFunc.GetUICM().SelectDeck, info.MobAccountID);
						
						Transform leaderT = main.FindChild("LeaderBg");
						leaderT.gameObject.SetActive(false);
						
						//stars
						Transform stars = main.FindChild("Stars");
						for(int j = 0; j < 7; ++j)
						{
							if(j < info.Rating)
								stars.FindChild(j.ToString()).gameObject.SetActive(true);
							else
								stars.FindChild(j.ToString()).gameObject.SetActive(false);
						}

						t1.name = info.MobAccountID.ToString();
					}
					else{
						t1.name = (-9999).ToString();
						t1.transform.FindChild("main").gameObject.SetActive(false);
					}
				}
			}, cache);
			
			scrollView.ResetPosition();
			CardPanel.Refresh();
		}
	}

	/// <summary>
	/// Back handler: clears the new flags on heroes and closes the sort dropdown. It always returns
	/// true.
	/// </summary>
	public bool Back()
	{
		SingletonMono<Managers>.I.UserInfo.ClearNewHero ();
		SortBtn.GetComponent<UIDropDownBtn>().Close ();
		return true;
	}
}
