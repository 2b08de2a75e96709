/*
 * Builds and runs a single-instance popup that shows one hero card in detail: its name, leader and
 * passive skill texts, two active skills, a four-column stat table and up to three equipped items.
 * Callers open it with SetActive(true, heroInfo), which loads and instantiates the prefab on first
 * use. OnEnable registers the instance in s_inst, and Start later fills every widget once from
 * hInfo through SetCardInfo and selects the basic attack. Button presses arrive in OnBtnClick,
 * which switches the active-skill description through SkillSelect or toggles an item detail panel
 * through ItemInfo, keeping the toggle state in ClickItemIndex. SetActive(false) deactivates and
 * destroys the object, and OnDisable closes the related description popups and clears s_inst.
 */
using System.Collections.Generic;
using UnityEngine;
using EUtil;

public class UICardMoreInfoPopup : MonoBehaviour {
	/// <summary>
	/// Holds the live popup between OnEnable and OnDisable; null means no popup is open, which
	/// GetActive and SetActive(false) rely on.
	/// </summary>
	private static UICardMoreInfoPopup s_inst = null;
	/// <summary>
	/// Hero shown by the popup; SetActive(true, ...) assigns it before Start reads it, so it must
	/// not be null by the time Start runs.
	/// </summary>
	private UserManager.HeroInfo hInfo = null;
	/// <summary>
	/// Filled from MobData in SetCardInfo; SkillSelect reads its Value, so SkillSelect must run
	/// after SetCardInfo, as Start arranges.
	/// </summary>
	private MobData.MobInfo? mobInfo = null;
	/// <summary>
	/// Item detail panel whose children Label and Label1 receive the item name and ability text
	/// from ItemInfo.
	/// </summary>
	public Transform popupItemInfo = null;
	/// <summary>
	/// 0 is the basic attack, 1 is Skill0 and 2 is Skill1, as mapped in SkillSelect; the default 0
	/// makes Start open on the attack.
	/// </summary>
	private int SelectSkillIndex = 0;
	/// <summary>
	/// ItemAccountID of the item whose detail is showing, or -1; a second click on the same item
	/// compares against it and closes the panel.
	/// </summary>
	private int ClickItemIndex = -1;
	/// <summary>
	/// Equip slot buttons restyled by ItemBgImage, matched by GameObject name, so their names must
	/// be Equip0 to Equip2 for the highlight to follow clicks.
	/// </summary>
	public UIButton []items = null;
	
	/// <summary>
	/// Creates the popup on demand. The getter never assigns s_inst itself: it relies on Unity
	/// running OnEnable during Instantiate for an active prefab, so an inactive prefab would make
	/// it return null.
	/// </summary>
	private static UICardMoreInfoPopup Inst {
		get {
			if (s_inst == null) {
				GameObject inst_obj = (GameObject) Instantiate (Resources.Load ("UI/UICardMoreInfoPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				inst_obj.name = "UICardMoreInfoPopup";
				CFunc.UIChildAttach (inst_obj);
				inst_obj.gameObject.transform.localPosition = Vector3.zero;
				inst_obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, returns null instead of creating the popup when none is open.
	/// </summary>
	public static UICardMoreInfoPopup GetInst(){
		return s_inst;
	}
	void OnEnable () {
		s_inst = this;
	}
	
	/// <summary>
	/// Runs when SetActive(false) deactivates the object. Closing the two description popups here
	/// keeps them from staying on screen after this popup is gone.
	/// </summary>
	void OnDisable () {
		UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		UIItemDescPopup.SetActive (false, null, UIItemDescPopup.PosDir.Right);
		ItemInfo (false, -1);
		// Cleared so that GetActive reports false and the next SetActive(true) instantiates a
		// fresh prefab.
		s_inst = null;
		// Frees loaded assets that no scene object references any more.
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Reports false when no instance exists; otherwise reports the active flag of the popup's own
	/// GameObject.
	/// </summary>
	public static bool GetActive(){
		if (s_inst == null) {
			return false;
		}

		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Opening reuses an existing popup or creates one, then stores hInfo. The widgets are filled
	/// only in Start, so on a popup that is already open a new hInfo is stored but not redrawn.
	/// Closing with no open popup does nothing, and hInfo is ignored when closing.
	/// </summary>
	public static void SetActive (bool bActive, UserManager.HeroInfo hInfo) {
		UICardMoreInfoPopup inst = null;
		if (bActive) {
			inst = Inst;
			inst.hInfo = hInfo;
		} else {
			inst = s_inst;
			if (inst) {
				// Deactivating first makes OnDisable run at once, clearing s_inst and closing the
				// child popups, because Destroy only takes effect at the end of the frame.
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive (false);

				Destroy (inst.gameObject);
			}
		}
	}

	/// <summary>
	/// Unity runs Start once, after the SetActive(true) call that set hInfo, so SetCardInfo can
	/// rely on hInfo. SkillSelect must come after it because it reads mobInfo.
	/// </summary>
	void Start () {
		Managers.I.Sound.EffectSoundPlay( CM_SOUND.SFX_Popup );
		SetCardInfo ();
		SkillSelect (SelectSkillIndex);
	}

	/// <summary>
	/// Fills every static widget from hInfo and its MobData row. Each FindChild name must exist in
	/// the prefab, or the call that follows gets null and throws.
	/// </summary>
	void SetCardInfo(){
		StopAllCoroutines ();
		ItemInfo (false, -1);

		// mobInfo is nullable; a MobIndex with no MobData row would make every later mobInfo.Value
		// read throw.
		mobInfo = MobData.I.GetMobInfo (hInfo.MobIndex);

		UILabel mobName = transform.FindChild ("DetailTop").FindChild ("topname").GetComponent<UILabel> ();
		mobName.text = LangData.Get (mobInfo.Value.Name);

		Transform leaderSkill = transform.FindChild ("LeaderSkill");
		Transform title1 = leaderSkill.FindChild ("Title");
		title1.GetComponent<UILabel> ().text = LangData.Get ("Text_159");

		// An index of -1 marks a hero without a leader skill and shows the none text. A valid
		// index with no BuffData row leaves the label as the prefab had it.
		if (mobInfo.Value.LeaderSkillIndex != -1) {
			BuffData.BuffInfo? lBuffInfo = BuffData.I.GetBuffInfo (mobInfo.Value.LeaderSkillIndex);
			if(lBuffInfo.HasValue){
				UILabel desc1Label = leaderSkill.FindChild ("Skill").GetComponent<UILabel> ();
				desc1Label.text = LangData.GetBuff (lBuffInfo.Value.Desc);
			}
		} else {
			UILabel desc1Label = leaderSkill.FindChild ("Skill").GetComponent<UILabel> ();
			desc1Label.text = LangData.Get ("Text_None");
		}

		Transform passive = transform.FindChild ("Passive");
		Transform title2 = passive.FindChild ("Title");
		title2.GetComponent<UILabel> ().text = LangData.Get ("Text_160");

		UIPanel passivePanel = passive.FindChild ("Panel").GetComponent<UIPanel>();
		// There are exactly four passive slots, Skill1 to Skill4 with circle1 to circle4, so
		// PassvieSkillIndexs needs at least four entries. A slot whose index is -1 or has no
		// BuffData row gets an empty label and a hidden circle. For example, indexes {12, -1, ...}
		// fill Skill1 with "name : desc" and blank Skill2.
		for (int i = 0; i < 4; i++) {
			
			ScrollLabel skillLabel = passivePanel.transform.FindChild (string.Format ("Skill{0}", i + 1)).GetComponent<ScrollLabel> ();
			if (hInfo.PassvieSkillIndexs [i] != -1) {
				BuffData.BuffInfo? bBuffInfo = BuffData.I.GetBuffInfo (hInfo.PassvieSkillIndexs [i]);
				if (bBuffInfo.HasValue) {
					string str = string.Format ("{0} : {1}", LangData.GetBuff (bBuffInfo.Value.Name), LangData.GetBuff (bBuffInfo.Value.Desc));
					skillLabel.Set (str);
				} else {
					passive.FindChild (string.Format ("circle{0}", i + 1)).gameObject.SetActive (false);
					skillLabel.Set (string.Empty);
				}
			} else {
				passive.FindChild (string.Format ("circle{0}", i + 1)).gameObject.SetActive (false);
				skillLabel.Set (string.Empty);
			}
		}

		Transform active = transform.FindChild ("Active");
		Transform title3 = active.FindChild ("Title");
		title3.GetComponent<UILabel> ().text = LangData.Get ("Text_161");
		// A skill slot is usable only when both its skill index and its icon id are set.
		// SkillSelect repeats the same test, so a slot disabled here stays disabled.
		if (mobInfo.Value.SkillIndex0 > -1 && mobInfo.Value.SkillIcon1 > -1) {

			Transform skill0Icon = active.FindChild ("Skill0").transform.FindChild ("icon");
			skill0Icon.gameObject.SetActive (true);
							
			// The icon id's decimal string is the texture name inside the skill icon bundle. A
			// missing texture is only logged, and the icon stays visible with whatever texture it
			// already had.
			Texture skill0IconTexture = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.skillIcon, mobInfo.Value.SkillIcon1.ToString());
			if (skill0IconTexture) {
				skill0Icon.GetComponent<UITexture> ().mainTexture = skill0IconTexture;
			} else {
				UnityEngine.Debug.Log ("Image/Skill/" + mobInfo.Value.SkillIcon1.ToString () + " not exist");
			}

		} else {
			// Without a skill, the icon is hidden, placeholder text is shown and the button is
			// disabled.
			Transform skill0 = active.FindChild ("Skill0");
			skill0.FindChild ("icon").gameObject.SetActive (false);
			skill0.FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_162");
			skill0.GetComponent<UIButton> ().isEnabled = false;
		}

		// Same handling as Skill0, using SkillIndex1 and SkillIcon2.
		if (mobInfo.Value.SkillIndex1 > -1 && mobInfo.Value.SkillIcon2 > -1) {

			Transform skill1Icon = active.FindChild ("Skill1").transform.FindChild ("icon");
			skill1Icon.gameObject.SetActive (true);
			Texture skill1IconTexture = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.skillIcon, mobInfo.Value.SkillIcon2.ToString());
			if (skill1IconTexture) {
				skill1Icon.GetComponent<UITexture> ().mainTexture = skill1IconTexture;
			} else {
				UnityEngine.Debug.Log ("Image/Skill/" + mobInfo.Value.SkillIcon2.ToString () + " not exist");
			}

		} else {
			Transform skill1 = active.FindChild ("Skill1");
			skill1.FindChild ("icon").gameObject.SetActive (false);
			skill1.FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_162");
			skill1.GetComponent<UIButton> ().isEnabled = false;
		}

		Transform ability = transform.FindChild ("Ability");
		Transform title4 = ability.FindChild ("Title");
		title4.GetComponent<UILabel> ().text = LangData.Get ("Text_141");

		Transform desc1 = ability.FindChild ("Desc1");
		desc1.GetComponent<UILabel> ().text = LangData.Get ("Text_164");
		Transform desc2 = ability.FindChild ("Desc2");
		desc2.GetComponent<UILabel> ().text = LangData.Get ("Text_Sticker");
		Transform desc3 = ability.FindChild ("Desc3");
		desc3.GetComponent<UILabel> ().text = LangData.Get ("Text_166");

		// The table has four columns of eight rows each: Text for the row names, TextBasic,
		// TextItem and TextAbility. Every column names its rows "1" to "8" in the same stat order:
		// HP, attack, defence, then critical chance, critical damage, critical resist, avoid and
		// accuracy, the last five shown with "%".
		Transform grid1 = ability.FindChild ("Text");
		Transform grid1_text1 = grid1.FindChild ("1");
		Transform grid1_text2 = grid1.FindChild ("2");
		Transform grid1_text3 = grid1.FindChild ("3");
		Transform grid1_text4 = grid1.FindChild ("4");
		Transform grid1_text5 = grid1.FindChild ("5");
		Transform grid1_text6 = grid1.FindChild ("6");
		Transform grid1_text7 = grid1.FindChild ("7");
		Transform grid1_text8 = grid1.FindChild ("8");

		grid1_text1.GetComponent<UILabel> ().text = LangData.Get ("Text_99");
		grid1_text2.GetComponent<UILabel> ().text = LangData.Get ("Text_100");
		grid1_text3.GetComponent<UILabel> ().text = LangData.Get ("Text_101");
		grid1_text4.GetComponent<UILabel> ().text = LangData.Get ("Text_102");
		grid1_text5.GetComponent<UILabel> ().text = LangData.Get ("Text_103");
		grid1_text6.GetComponent<UILabel> ().text = LangData.Get ("Text_167");
		grid1_text7.GetComponent<UILabel> ().text = LangData.Get ("Text_168");
		grid1_text8.GetComponent<UILabel> ().text = LangData.Get ("Text_169");

		// Base values come straight from hInfo.
		Transform grid2 = ability.FindChild ("TextBasic");
		Transform grid2_text1 = grid2.FindChild ("1");
		Transform grid2_text2 = grid2.FindChild ("2");
		Transform grid2_text3 = grid2.FindChild ("3");
		Transform grid2_text4 = grid2.FindChild ("4");
		Transform grid2_text5 = grid2.FindChild ("5");
		Transform grid2_text6 = grid2.FindChild ("6");
		Transform grid2_text7 = grid2.FindChild ("7");
		Transform grid2_text8 = grid2.FindChild ("8");

		grid2_text1.GetComponent<UILabel> ().text = hInfo.Hp.ToString ();
		grid2_text2.GetComponent<UILabel> ().text = hInfo.Attack.ToString();
		grid2_text3.GetComponent<UILabel> ().text = hInfo.Defense.ToString();
		grid2_text4.GetComponent<UILabel> ().text = hInfo.CriticalPercent.ToString() + "%";
		grid2_text5.GetComponent<UILabel> ().text = hInfo.CriticalDamage.ToString() + "%";
		grid2_text6.GetComponent<UILabel> ().text = hInfo.CriticalResist.ToString() + "%";
		grid2_text7.GetComponent<UILabel> ().text = hInfo.Avoid.ToString() + "%";
		grid2_text8.GetComponent<UILabel> ().text = hInfo.Accuracy.ToString() + "%";

		Transform grid3 = ability.FindChild ("TextItem");
		Transform grid3_text1 = grid3.FindChild ("1");
		Transform grid3_text2 = grid3.FindChild ("2");
		Transform grid3_text3 = grid3.FindChild ("3");
		Transform grid3_text4 = grid3.FindChild ("4");
		Transform grid3_text5 = grid3.FindChild ("5");
		Transform grid3_text6 = grid3.FindChild ("6");
		Transform grid3_text7 = grid3.FindChild ("7");
		Transform grid3_text8 = grid3.FindChild ("8");

		// Bonuses from the hero's equipped items, looked up in the user's inventory. The casts
		// truncate HP, attack and defence toward zero, so 12.7 shows as +12, while the percentage
		// rows keep their fractional part.
		int ihp = (int)CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.HP,Managers.I.UserInfo.Inventory);
		int iattack = (int)CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.Attack,Managers.I.UserInfo.Inventory);
		int idefence = (int)CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.Defence,Managers.I.UserInfo.Inventory);
		float icritical = CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.CriPercent,Managers.I.UserInfo.Inventory);
		float icriticaldamage = CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.CriDamage,Managers.I.UserInfo.Inventory);
		float icriticalresist = CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.CriResist,Managers.I.UserInfo.Inventory);
		float iavoid = CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.Avoid,Managers.I.UserInfo.Inventory);
		float iaccuracy = CFunc.GetAddValueFromHeroItem (hInfo, ItemAbility.Accuracy,Managers.I.UserInfo.Inventory);

		grid3_text1.GetComponent<UILabel> ().text = "+" + ihp.ToString ();
		grid3_text2.GetComponent<UILabel> ().text = "+" + iattack.ToString();
		grid3_text3.GetComponent<UILabel> ().text = "+" + idefence.ToString();
		grid3_text4.GetComponent<UILabel> ().text = "+" + icritical.ToString() + "%";
		grid3_text5.GetComponent<UILabel> ().text = "+" + icriticaldamage.ToString() + "%";
		grid3_text6.GetComponent<UILabel> ().text = "+" + icriticalresist.ToString() + "%";
		grid3_text7.GetComponent<UILabel> ().text = "+" + iavoid.ToString() + "%";
		grid3_text8.GetComponent<UILabel> ().text = "+" + iaccuracy.ToString() + "%";

		Transform grid4 = ability.FindChild ("TextAbility");
		Transform grid4_text1 = grid4.FindChild ("1");
		Transform grid4_text2 = grid4.FindChild ("2");
		Transform grid4_text3 = grid4.FindChild ("3");
		Transform grid4_text4 = grid4.FindChild ("4");
		Transform grid4_text5 = grid4.FindChild ("5");
		Transform grid4_text6 = grid4.FindChild ("6");
		Transform grid4_text7 = grid4.FindChild ("7");
		Transform grid4_text8 = grid4.FindChild ("8");

		MasterData.MasterInfo mInfo = (MasterData.MasterInfo)MasterData.I.GetMasterInfo (Managers.I.UserInfo.SelectMasterIndex);
		int deck = CFunc.GetUICM().SelectDeck;
		// CheckTeamNumber gives the hero's position in the selected deck; a value above -1 takes
		// the in-deck branch below.
		int index = Managers.I.UserInfo.CheckTeamNumber(deck, hInfo.MobAccountID);
		// The buff list always starts with the hero's own passive indexes. When the hero is in the
		// deck, the leader's leader skill, the party passives and the selected master's buffs are
		// added, and the deck and position are passed along. Otherwise -1, -1 is passed with only
		// the hero's own passives.
		List<int> buffs = new List<int>();
		buffs.AddRange(hInfo.PassvieSkillIndexs);
		if (index > -1) {
			UserManager.HeroInfo leaderHero = Managers.I.UserInfo.GetLeaderHero(deck, index);
			buffs.Add(leaderHero.LeaderSkillIndex);

			List<int> passiveInParty = PartyData.I.GetPassiveListInParty(deck, index, true);
			buffs.AddRange(passiveInParty);

			buffs.AddRange(mInfo.Buffs);

			ihp = (int)CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.Hp, buffs, true);
			iattack = (int)CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.Attack, buffs, true);
			idefence = (int)CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.Defense, buffs, true);
			icritical = CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.CriticalPercent, buffs, true);
			icriticaldamage = CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.CriticalDamage, buffs, true);
			icriticalresist = CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.CriticalResist, buffs, true);
			iavoid = CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.Avoid, buffs, true);
			iaccuracy = CFunc.GetAddValuePassiveBuff (deck, index, hInfo, AttributeType.Accuracy, buffs, true);

		} else {
			ihp = (int)CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.Hp, buffs, true);
			iattack = (int)CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.Attack, buffs, true);
			idefence = (int)CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.Defense, buffs, true);
			icritical = CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.CriticalPercent, buffs, true);
			icriticaldamage = CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.CriticalDamage, buffs, true);
			icriticalresist = CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.CriticalResist, buffs, true);
			iavoid = CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.Avoid, buffs, true);
			iaccuracy = CFunc.GetAddValuePassiveBuff (-1, -1, hInfo, AttributeType.Accuracy, buffs, true);

		}
		grid4_text1.GetComponent<UILabel> ().text = "+" + ihp.ToString ();
		grid4_text2.GetComponent<UILabel> ().text = "+" + iattack.ToString();
		grid4_text3.GetComponent<UILabel> ().text = "+" + idefence.ToString();
		grid4_text4.GetComponent<UILabel> ().text = "+" + icritical.ToString() + "%";
		grid4_text5.GetComponent<UILabel> ().text = "+" + icriticaldamage.ToString() + "%";
		grid4_text6.GetComponent<UILabel> ().text = "+" + icriticalresist.ToString() + "%";
		grid4_text7.GetComponent<UILabel> ().text = "+" + iavoid.ToString() + "%";
		grid4_text8.GetComponent<UILabel> ().text = "+" + iaccuracy.ToString() + "%";

		// Three equip slots, Equip0 to Equip2. The mob's EquipItemCount decides how many are
		// shown: a count of 2 enables Equip0 and Equip1 and hides Equip2. An empty slot (-1) shows
		// the placeholder label, and a filled slot shows the item texture and rating star.
		for (int i = 0; i < 3; i++) {
			Transform item = transform.FindChild ("Items").FindChild (string.Format ("Equip{0}", i));
			if (mobInfo.Value.EquipItemCount > i) {
				item.GetComponent<UIButton> ().isEnabled = true;

				Transform itemNoneIcon = item.transform.FindChild ("Label");
				Transform itemIcon = item.transform.FindChild ("info");

				if (i == 0) {
					if (hInfo.EquipItem0 == -1) {
						itemNoneIcon.gameObject.SetActive (true);
						itemNoneIcon.GetComponent<UILabel> ().text = LangData.Get ("Text_Sticker");		
						itemIcon.gameObject.SetActive (false);
					} else {
						itemNoneIcon.gameObject.SetActive (false);
					
						Item item00 = Managers.I.UserInfo.GetItem (hInfo.EquipItem0);
						itemIcon.gameObject.SetActive (true);
						// The texture name is the item's Index followed by "_0", so Index 305
						// loads "305_0" from the item image bundle.
						Texture texture00 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.itemimage, item00.Index.ToString () + "_0");
						itemIcon.FindChild ("icon").GetComponent<UITexture> ().mainTexture = texture00;
						itemIcon.FindChild ("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName (item00.Rating);
						// Resizes the star sprite to the native size of the rating image just
						// assigned.
						itemIcon.FindChild ("Star").GetComponent<UISprite> ().MakePixelPerfect ();
					}
				} else if (i == 1) {
					if (hInfo.EquipItem1 == -1) {
						itemNoneIcon.gameObject.SetActive (true);
						itemNoneIcon.GetComponent<UILabel> ().text = LangData.Get ("Text_Sticker");	
						itemIcon.gameObject.SetActive (false);
					} else {
						itemNoneIcon.gameObject.SetActive (false);

						Item item01 = Managers.I.UserInfo.GetItem (hInfo.EquipItem1);
						itemIcon.gameObject.SetActive (true);
						Texture texture01 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.itemimage, item01.Index.ToString () + "_0");
						itemIcon.FindChild ("icon").GetComponent<UITexture> ().mainTexture = texture01;
						itemIcon.FindChild ("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName (item01.Rating);
						itemIcon.FindChild ("Star").GetComponent<UISprite> ().MakePixelPerfect ();
					}
				} else if (i == 2) {
					if (hInfo.EquipItem2 == -1) {
						itemNoneIcon.gameObject.SetActive (true);
						itemNoneIcon.GetComponent<UILabel> ().text = LangData.Get ("Text_Sticker");	
						itemIcon.gameObject.SetActive (false);
					} else {
						itemNoneIcon.gameObject.SetActive (false);

						Item item02 = Managers.I.UserInfo.GetItem (hInfo.EquipItem2);
						itemIcon.gameObject.SetActive (true);
						Texture texture02 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.itemimage, item02.Index.ToString () + "_0");
						itemIcon.FindChild ("icon").GetComponent<UITexture> ().mainTexture = texture02;
						itemIcon.FindChild ("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName (item02.Rating);
						itemIcon.FindChild ("Star").GetComponent<UISprite> ().MakePixelPerfect ();
					}
				}
			} else {
				item.gameObject.SetActive(false);
			}	
		}

		OnItemSelect (0);
	}
	
	void Update () {
	}

	/// <summary>
	/// Handles every button in the popup, dispatching on UIButton.current.name. Each click first
	/// hides the item detail panel, so only the clicked slot's detail can reappear.
	/// </summary>
	public void OnBtnClick () {
		ItemInfo (false, -1);
		popupItemInfo.gameObject.SetActive (false);
		if (UIButton.current.name.Equals ("BackBtn")) {
			SetActive (false, null);
		} else if (UIButton.current.name.Equals ("Equip0")) {
			// ItemInfo returns a negative value when the slot is empty, or when the same item was
			// clicked again and its panel closed. Both cases reset the toggle state and keep the
			// panel hidden. The slot highlight moves to the clicked slot in either case.
			int rt = ItemInfo (true, 0);
			if (rt < 0) {
				ClickItemIndex = -1;
				if (popupItemInfo.gameObject.activeSelf)
					popupItemInfo.gameObject.SetActive (false);
			}
			ItemBgImage ("Equip0");
		} else if (UIButton.current.name.Equals ("Equip1")) {
			int rt = ItemInfo (true, 1);
			if (rt < 0) {
				ClickItemIndex = -1;
				if (popupItemInfo.gameObject.activeSelf)
					popupItemInfo.gameObject.SetActive (false);
			}
			ItemBgImage ("Equip1");
		} else if (UIButton.current.name.Equals ("Equip2")) {
			int rt = ItemInfo (true, 2);
			if (rt < 0) {
				ClickItemIndex = -1;
				if (popupItemInfo.gameObject.activeSelf)
					popupItemInfo.gameObject.SetActive (false);
			}
			ItemBgImage ("Equip2");
		} else if (UIButton.current.name.Equals ("Attack")) {
			// Clearing ClickItemIndex makes the next item click open its detail, rather than being
			// taken as a second click on the panel just hidden.
			ClickItemIndex = -1;
			SelectSkillIndex = 0;
			SkillSelect (SelectSkillIndex);
		} else if (UIButton.current.name.Equals ("Skill0")) {
			ClickItemIndex = -1;
			SelectSkillIndex = 1;
			SkillSelect (SelectSkillIndex);
		} else if (UIButton.current.name.Equals ("Skill1")) {
			ClickItemIndex = -1;
			SelectSkillIndex = 2;
			SkillSelect (SelectSkillIndex);
		}
	}

	/// <summary>
	/// Highlights the chosen active button and disables it so it cannot be picked twice. It
	/// re-enables the other buttons only if they have a skill, then shows the chosen skill's name,
	/// description and MP cost at the hero's level. An index outside 0 to 2 leaves skillIndex at
	/// -1. If SkillData has no entry, the Name, Desc and MP labels keep their previous text.
	/// </summary>
	public void SkillSelect (int index) {
		int skillIndex = -1;
		Transform active = transform.FindChild ("Active");
		Transform attackSelect = active.FindChild ("Attack").FindChild ("Select");
		Transform skill0Select = active.FindChild ("Skill0").FindChild ("Select");
		Transform skill1Select = active.FindChild ("Skill1").FindChild ("Select");
		attackSelect.gameObject.SetActive (index == 0);
		active.FindChild ("Attack").GetComponent<UIButton> ().isEnabled = index == 0 ? false : true;
		skill0Select.gameObject.SetActive (index == 1);
		active.FindChild ("Skill0").GetComponent<UIButton> ().isEnabled = index != 1 && mobInfo.Value.SkillIndex0 > -1 && mobInfo.Value.SkillIcon1 > -1;
		skill1Select.gameObject.SetActive (index == 2);
		active.FindChild ("Skill1").GetComponent<UIButton> ().isEnabled = index != 2 && mobInfo.Value.SkillIndex1 > -1 && mobInfo.Value.SkillIcon2 > -1;

		switch (index) {
		case 0:
			skillIndex = mobInfo.Value.AttackIndex;
			break;
		case 1:
			skillIndex = mobInfo.Value.SkillIndex0;
			break;
		case 2:
			skillIndex = mobInfo.Value.SkillIndex1;
			break;
		}

		SkillData.SkillInfo? sInfo = SkillData.I.GetSkill (skillIndex);
		if (sInfo.HasValue) {
			active.FindChild ("Name").GetComponent<UILabel> ().text = sInfo.Value.GetName (hInfo.MobLevel);
			active.FindChild ("Desc").GetComponent<UILabel> ().text = sInfo.Value.GetDesc (hInfo.MobLevel);
			active.FindChild ("MP").GetComponent<UILabel> ().text = sInfo.Value.GetMpConsume ();
		}
	}

	public void OnItemSelect(int index){
		

	}

	/// <summary>
	/// Shows or hides the item detail panel for an equip slot and returns a code that OnBtnClick
	/// checks. Hiding always returns -1. Showing returns -1 when the item already on display is
	/// clicked again and the panel closes. Otherwise it returns the item index stored in the slot,
	/// which is -1 for an empty slot.
	/// </summary>
	public int ItemInfo(bool isVisible, int index){
		if (isVisible) {
			popupItemInfo.gameObject.SetActive (isVisible);
			int itemIndex = 0;

			// An index other than 0 to 2 keeps itemIndex at 0.
			if (index == 0) {
				itemIndex = hInfo.EquipItem0;
			} else if (index == 1) {
				itemIndex = hInfo.EquipItem1;
			} else if (index == 2) {
				itemIndex = hInfo.EquipItem2;
			}

			for (int i = 0; i < 3; i++) {
				UIButton item = transform.FindChild ("Items").FindChild (string.Format ("Equip{0}", i)).GetComponent<UIButton> ();
			}

			// When no item matches, the panel stays shown and itemIndex is returned unchanged;
			// OnBtnClick hides the panel only if that value is negative.
			Item item00 = Managers.I.UserInfo.GetItem (itemIndex);
			if(item00 == null)
				return itemIndex;

			// Toggle: clicking the slot of the item already on display closes the item description
			// popup and the panel.
			if (ClickItemIndex == item00.ItemAccountID) {
				
				UIItemDescPopup.SetActive (false, null, UIItemDescPopup.PosDir.Right);
				popupItemInfo.gameObject.SetActive (false);
				ClickItemIndex = -1;
				return -1;
			}
			ClickItemIndex = item00.ItemAccountID;
						
			string str00_desc = string.Empty;
			string textColor = string.Empty;

			// The loop's increment adds a newline after every main ability line, the last one
			// included. Each line is a colour tag, the ability name and "+value", with "%" added
			// when the add type is a percent increase or the stat is one of the five percentage
			// stats. For example, an Avoid entry with AddValue 3 ends in "+3%".
			for (int j = 0; j < item00.AbilitySets.Count; ++j, str00_desc += "\n") {
				ItemAbilityData.AbilityInfo abidata_item = item00.AbilitySets [j];
				textColor = CFunc.ItemRateColor (abidata_item.Rarity);

				if (item00.AbilitySets [j].AddType == ItemAddType.PercentInc
					|| item00.AbilitySets [j].StatCategory == ItemAbility.Accuracy
					|| item00.AbilitySets [j].StatCategory == ItemAbility.Avoid
					|| item00.AbilitySets [j].StatCategory == ItemAbility.CriDamage
					|| item00.AbilitySets [j].StatCategory == ItemAbility.CriPercent
					|| item00.AbilitySets [j].StatCategory == ItemAbility.CriResist)
					str00_desc += string.Format ("{0}{1} +{2}%", textColor, CFunc.GetItemAbility (item00.AbilitySets [j].StatCategory), item00.AbilitySets [j].AddValue);
				else
					str00_desc += string.Format ("{0}{1} +{2}", textColor, CFunc.GetItemAbility (item00.AbilitySets [j].StatCategory), item00.AbilitySets [j].AddValue);
			}
			// Passive lines are formatted the same way but joined with newlines only between
			// entries, so two abilities and one passive give "A\nB\nP".
			for (int j = 0; j < item00.PassiveAbilitySets.Count; j++) {
				textColor = CFunc.ItemRateColor (item00.PassiveAbilitySets [j].Rarity);
				if (item00.PassiveAbilitySets [j].AddType == ItemAddType.PercentInc
					|| item00.PassiveAbilitySets [j].StatCategory == ItemAbility.Accuracy
					|| item00.PassiveAbilitySets [j].StatCategory == ItemAbility.Avoid
					|| item00.PassiveAbilitySets [j].StatCategory == ItemAbility.CriDamage
					|| item00.PassiveAbilitySets [j].StatCategory == ItemAbility.CriPercent
					|| item00.PassiveAbilitySets [j].StatCategory == ItemAbility.CriResist)
					str00_desc += string.Format ("{0}{1} +{2}%", textColor, CFunc.GetItemAbility (item00.PassiveAbilitySets [j].StatCategory), item00.PassiveAbilitySets [j].AddValue);
				else
					str00_desc += string.Format ("{0}{1} +{2}", textColor, CFunc.GetItemAbility (item00.PassiveAbilitySets [j].StatCategory), item00.PassiveAbilitySets [j].AddValue);
				if (j < item00.PassiveAbilitySets.Count - 1) {
					str00_desc += "\n";
				}
			}
			string str00_name = LangData.Get (item00.Name);
			// Line breaks in the localised name become spaces, so the name shows on one line in
			// the name label.
			str00_name = str00_name.Replace ("\n", " ");
			((UILabel)popupItemInfo.FindChild ("Label").GetComponent<UILabel> ()).text = str00_name;
			((UILabel)popupItemInfo.FindChild ("Label1").GetComponent<UILabel> ()).text = str00_desc;
			return itemIndex;
		} else {
			popupItemInfo.gameObject.SetActive (isVisible);
			return -1;
		}
	}

	/// <summary>
	/// Gives the slot whose GameObject name equals name the item_Slot01 sprite, and every other
	/// slot item_Slot00. Both the button's normal sprite and its Background child are set, so only
	/// the named slot looks selected.
	/// </summary>
	private void ItemBgImage(string name) {
		for (int i = 0; i < items.Length; i++) {
			if (items[i].gameObject.name.Equals(name)) {
				items[i].normalSprite = "item_Slot01";
				items [i].transform.FindChild ("Background").GetComponent<UISprite>().spriteName = "item_Slot01";
			}else{ 
				items[i].normalSprite = "item_Slot00";
				items [i].transform.FindChild ("Background").GetComponent<UISprite>().spriteName = "item_Slot00";
			}
		}
	}
}
