/*
 * Runs a Unity screen where the player browses non-AI masters, reads their skills and passive
 * buffs, and selects or buys one. One instance lives in s_inst, set in OnEnable and cleared in
 * OnDisable; the Inst property instantiates the UI prefab when none exists. Start fills the static
 * labels, then CreateMasters builds masterIndexs, loads one 3D model per master into pMasters and
 * sets currentSelectIndex, and only then RefreshMasterInfo fills the detail panel. masterIndexs,
 * pMasters and the buttons Master{i} share one position index, and currentSelectIndex points into
 * all three. OnMasterSelect, OnBtnClick and BuyComplete each read or move that shared index.
 */
using UnityEngine;
using System.Collections.Generic;
using StansAssets.Animation;
using System;

public class UIMasterSelect : MonoBehaviour
{
	/// <summary>
	/// Values are matched against the integer MasterInfo.Status by casting, so their order must
	/// follow the data's numbering.
	/// </summary>
	public enum MasterStatus
	{
		None,
		New,
		Sale,
		IsQuestHave,
	}
	static UIMasterSelect s_inst = null;
	private const int MoveNext = 100;

	#region variable

	private List<GameObject> pMasters;
	private float tempMoveX;
	private int currentSelectIndex;

	/// <summary>
	/// Local position under the shared 3D point parent; every model is placed here, and only the
	/// active one is visible.
	/// </summary>
	private Vector3 masterPos = new Vector3 (-0.5f, 0, -1f);

	#endregion

	/// <summary>
	/// Creating the object does not assign s_inst here. If the prefab carries this component and is
	/// active, its OnEnable runs during Instantiate and sets s_inst before the return.
	/// </summary>
	static UIMasterSelect Inst {
		get {
			if (s_inst == null) {
				// 생성.

				GameObject go = (GameObject)GameObject.Instantiate (Resources.Load ("UI/UIMasterSelect", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				go.name = "UIMasterSelect";
				CFunc.UIChildAttach (go);
				go.gameObject.transform.localPosition = Vector3.zero;
				go.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	public UIMasterSelect ()
	{
	}

	public static UIMasterSelect GetInst ()
	{
		return s_inst;
	}

	void OnEnable ()
	{
		s_inst = this;
	}

	/// <summary>
	/// Stops every running iTween tween, destroys each loaded master model and frees assets that
	/// are no longer referenced. Clearing s_inst here lets the next SetActive(true) build a fresh
	/// screen.
	/// </summary>
	void OnDisable ()
	{
		iTween.Stop ();
		if (pMasters.Count > 0) {
			for (int i = 0; i < pMasters.Count; i++) {
				DestroyImmediate (pMasters [i]);
			}
		}
		s_inst = null;
		Resources.UnloadUnusedAssets ();
	}

	public static bool GetActive ()
	{
		if (s_inst == null)
			return false;

		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// Hiding first closes any skill popup. If the screen is active, deactivating it runs OnDisable
	/// at once, which clears s_inst and destroys the models. Destroy itself is deferred to the end
	/// of the frame.
	/// </summary>
	public static void SetActive (bool bActive)
	{
		UIMasterSelect inst = null;
		if (bActive)
			inst = UIMasterSelect.Inst;
		else {
			UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			inst = s_inst;
			if (inst) {
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive (bActive);
				Destroy (inst.gameObject);
			}
		}
	}


	// Use this for initialization
	void Start ()
	{
		InitString ();

		// The list must exist before CreateMasters adds models to it. CreateMasters must run
		// before RefreshMasterInfo, because it fills masterIndexs and currentSelectIndex, and
		// UpdateBottomButtons reads both.
		pMasters = new List<GameObject> ();

		// 마스터 배치
		CreateMasters ();

		RefreshMasterInfo (Managers.I.UserInfo.SelectMasterIndex);
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void InitString ()
	{
		transform.FindChild ("DetailTop").FindChild ("topname").GetComponent<UILabel> ().text = LangData.Get ("Text_1020");
		transform.FindChild ("Passive").FindChild ("Title").GetComponent<UILabel> ().text = LangData.Get ("Text_160");
		transform.FindChild ("Desc").FindChild ("Title").GetComponent<UILabel> ().text = LangData.Get ("Text_1027");
		transform.FindChild ("Bottom").FindChild ("SelectBtn").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_1028");
		transform.FindChild ("Active").FindChild ("Title").GetComponent<UILabel> ().text = LangData.Get ("Text_106");
		transform.FindChild ("BuyBtn").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_1320");
	}

	List<int> masterIndexs;

	/// <summary>
	/// Rebuilds the detail panel for one master. The index must exist in MasterData, since .Value
	/// on an empty nullable throws. It closes any open skill popup and stops coroutines so nothing
	/// from the previous master stays on screen.
	/// </summary>
	void RefreshMasterInfo (int MasterIndex)
	{
		UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		StopAllCoroutines ();
		MasterData.MasterInfo mi = MasterData.I.GetMasterInfo (MasterIndex).Value;
		// UI 변경
		// 액티브 스킬1
		if (mi.ActiveSkillIndex1 != -1) {
			UITexture t1 = transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Texture").GetComponent<UITexture> ();
			t1.gameObject.SetActive (true);
			transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Label").gameObject.SetActive (true);
			transform.FindChild ("Active").FindChild ("SkillSprite1").gameObject.SetActive (true);
			Texture masterSkillImageTexture_1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.masterskillimage, mi.ActiveSkillIcon1.ToString ());
			t1.mainTexture = masterSkillImageTexture_1;

			SkillData.SkillInfo? skillInfo1 = SkillData.I.GetSkill (mi.ActiveSkillIndex1);

			if (skillInfo1 != null) {
				transform.FindChild ("Active").FindChild ("SkillName1").GetComponent<UILabel> ().text = LangData.Get (skillInfo1.Value.SkillName);
				transform.FindChild ("Active").FindChild ("SkillText1").GetComponent<UILabel> ().text = LangData.Get (skillInfo1.Value.SkillContent);
			}
			// If GetSkill returns null, the level label is left empty. The name check above only
			// guards the labels.
			if (skillInfo1 == null || skillInfo1.Value.attackType == EUtil.AttackType.BuffAttack || skillInfo1.Value.attackType == EUtil.AttackType.DeBuffAttack) {
				transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;
			} else {
				// The shown level is the user level capped by EtcData.MAXMasterRefUserLevel. With
				// a cap of 30 and user level 45 it reads "Lv.30"; at level 12 it reads "Lv.12".
				transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("Lv.{0}", Mathf.Min (EtcData.MAXMasterRefUserLevel, Managers.I.UserInfo.UserLevel));
			}
		} else {
			transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Texture").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillBox1").FindChild ("Label").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillSprite1").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillName1").GetComponent<UILabel> ().text = string.Empty;
			transform.FindChild ("Active").FindChild ("SkillText1").GetComponent<UILabel> ().text = string.Empty;
		}
		// 액티브 스킬2
		if (mi.ActiveSkillIndex2 != -1) {
			UITexture t2 = transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Texture").GetComponent<UITexture> ();
			t2.gameObject.SetActive (true);
			transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Label").gameObject.SetActive (true);
			transform.FindChild ("Active").FindChild ("SkillSprite2").gameObject.SetActive (true);
			Texture masterSkillImageTexture_2 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture (EUtil.AssetBundleData.masterskillimage, mi.ActiveSkillIcon2.ToString ());
			t2.mainTexture = masterSkillImageTexture_2;

			SkillData.SkillInfo? skillInfo2 = SkillData.I.GetSkill (mi.ActiveSkillIndex2);

			if (skillInfo2 != null) {
				transform.FindChild ("Active").FindChild ("SkillName2").GetComponent<UILabel> ().text = LangData.Get (skillInfo2.Value.SkillName);
				transform.FindChild ("Active").FindChild ("SkillText2").GetComponent<UILabel> ().text = LangData.Get (skillInfo2.Value.SkillContent);
			}

			// Same rule as skill 1: buff and debuff skills, or a missing skill, show no level.
			if (skillInfo2 == null || skillInfo2.Value.attackType == EUtil.AttackType.BuffAttack || skillInfo2.Value.attackType == EUtil.AttackType.DeBuffAttack) {
				transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Label").GetComponent<UILabel> ().text = string.Empty;
			} else {
				transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Label").GetComponent<UILabel> ().text = string.Format ("Lv.{0}", Mathf.Min (EtcData.MAXMasterRefUserLevel, Managers.I.UserInfo.UserLevel));
			}
		} else {
			transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Texture").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillBox2").FindChild ("Label").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillSprite2").gameObject.SetActive (false);
			transform.FindChild ("Active").FindChild ("SkillName2").GetComponent<UILabel> ().text = string.Empty;
			transform.FindChild ("Active").FindChild ("SkillText2").GetComponent<UILabel> ().text = string.Empty;
		}
		{
			UIPanel panel = transform.FindChild ("Passive").FindChild ("Panel").GetComponent<UIPanel> ();

			// Four passive slots: labels Skill1..Skill4 inside the panel and containers
			// One1..One4. A buff id of -1 hides the slot and clears its label, so mi.Buffs needs
			// at least four entries.
			for (int i = 0; i < 4; i++) {
				ScrollLabel lb = panel.transform.FindChild (string.Format ("Skill{0}", i + 1)).GetComponent<ScrollLabel> ();
				GameObject suba = transform.FindChild ("Passive").FindChild (string.Format ("One{0}", i + 1)).gameObject;
				if (mi.Buffs [i] != -1) {
					suba.SetActive (true);
					BuffData.BuffInfo bi = BuffData.I.GetBuffInfo (mi.Buffs [i]).Value;
					{
						string s = LangData.GetBuff (bi.Desc);
						lb.Set (s);
					}
				} else {
					suba.SetActive (false);

					lb.Set (string.Empty);
				}
			}

			transform.FindChild ("Name").GetComponent<UILabel> ().text = LangData.Get (mi.Name);
			transform.FindChild ("Desc").FindChild ("Desc").GetComponent<UILabel> ().text = LangData.Get (mi.Desc);

			// UpdateBottomButtons reads masterIndexs[currentSelectIndex], not MasterIndex, so
			// callers must set currentSelectIndex to the same master first.
			UpdateBottomButtons ();
		}
	}

	/// <summary>
	/// Shows SelectBtn when the user owns the current master and BuyBtn when not. DefaultMasterText
	/// is cleared first, so an owned master always shows an empty text.
	/// </summary>
	void UpdateBottomButtons ()
	{
		int MasterIndex = masterIndexs [currentSelectIndex];
		MasterData.MasterInfo mi;
		MasterData.MasterInfo? mii = MasterData.I.GetMasterInfo (MasterIndex);
		mi = mii.Value;

		bool NotIsHaveMaster = (!Managers.I.UserInfo.MasterIndexs.Contains (MasterIndex));

		transform.FindChild ("Bottom").FindChild ("SelectBtn").gameObject.SetActive (!NotIsHaveMaster);
		transform.FindChild ("BuyBtn").gameObject.SetActive (NotIsHaveMaster);

		transform.FindChild ("DefaultMasterText").GetComponent<UILabel> ().text = string.Empty;

		if (NotIsHaveMaster) {
			// 살 수 있음
			Transform Trans_BuyCostGroup = transform.FindChild ("BuyBtn");

			EUtil.MoneyType type = (EUtil.MoneyType)mi.MoneyType;

			// Money types not listed in the switch keep icon 0, the same icon as Gold and Cash.
			int Icon_BuyCostIndex = 0;
			switch (type) {
			case EUtil.MoneyType.DuelCoin:
				Icon_BuyCostIndex = 106;
				break;
			case EUtil.MoneyType.FriendShipPoint:
				Icon_BuyCostIndex = 103;
				break;
			case EUtil.MoneyType.Gold:
				Icon_BuyCostIndex = 0;
				break;
			case EUtil.MoneyType.Jalsanix:
				Icon_BuyCostIndex = 1;
				break;
			case EUtil.MoneyType.RaidCoin:
				Icon_BuyCostIndex = 108;
				break;
			case EUtil.MoneyType.Cash:
				Icon_BuyCostIndex = 0;
				break;
			}
			// 퀘스트 넘어와서 구매하는 기본 마스터는 구매금액을 보여주지 않고 "Text_1322" 로 표시해준다.
			transform.FindChild ("DefaultMasterText").GetComponent<UILabel> ().text = mi.Status == (int)MasterStatus.IsQuestHave ? LangData.Get ("Text_1322") : string.Empty;


			ResLoadManager resLoadMng = Managers.I.ResLoad;
			// The icon comes from the bundle whose AssetBundleData value equals the integer of
			// TypeBigTexture.icon; the name is the icon index as text.
			Texture t = resLoadMng.ResourceLoadAssetBundleTexture ((EUtil.AssetBundleData)(int)EUtil.TypeBigTexture.icon, Icon_BuyCostIndex.ToString ());
			Trans_BuyCostGroup.FindChild ("Texture").GetComponent<UITexture> ().mainTexture = t;
			Trans_BuyCostGroup.FindChild ("Count").GetComponent<UILabel> ().text = mi.BuyPrice.ToString ();
		}
	}

	/// <summary>
	/// Builds the roster in the order of MasterInfos.Values, skipping AI masters. Position i maps
	/// to button Master{i} and model pMasters[i]. If no master matches SelectMasterIndex,
	/// currentSelectIndex keeps its default of 0.
	/// </summary>
	void CreateMasters ()
	{
		Transform Parent_3DPoint = CFunc.GetUI3DPoint ();
		Parent_3DPoint.transform.localPosition = new Vector3 (-2.4f, 2.4f, -1.0f);

		masterIndexs = new List<int> ();
		foreach (MasterData.MasterInfo o in MasterData.I.MasterInfos.Values) {
			if (o.MasterType == MasterData.MasterType.AI)
				continue;

			masterIndexs.Add (o.MasterIndex);
		}

		for (int i = 0; i < masterIndexs.Count; i++) {
			MasterData.MasterInfo? mi = MasterData.I.GetMasterInfo (masterIndexs [i]);
			MasterData.MasterInfo mii = mi.Value;

			GameObject go = Managers.I.ResLoad.ResourceLoadAssetBundle (EUtil.AssetBundleData.player, mii.Resources);

			Transform btnTrans = transform.FindChild ("MasterSelect").FindChild (string.Format ("Master{0}", i));

			go.GetComponent<Player> ().UIInit (mii.Resources, 0, mii.Texture);

			// Owned masters use the plain sprite name; unowned ones use the name with a "b"
			// suffix. Only unowned masters get a NEW or EVENT badge, and other statuses leave the
			// badge untouched.
			if (Managers.I.UserInfo.MasterIndexs.Contains (masterIndexs [i])) {
				btnTrans.FindChild ("Back").GetComponent<UISprite> ().spriteName = mii.Texture;
			} else {
				btnTrans.FindChild ("Back").GetComponent<UISprite> ().spriteName = mii.Texture + "b";

				switch ((MasterStatus)mii.Status) {
				case MasterStatus.New:
					btnTrans.FindChild ("Status").gameObject.SetActive (true);
					btnTrans.FindChild ("Status").GetComponent<UISprite> ().spriteName = "ico_new";
					btnTrans.FindChild ("Status").FindChild ("Label").GetComponent<UILabel> ().text = "NEW";
					break;
				case MasterStatus.Sale:
					btnTrans.FindChild ("Status").gameObject.SetActive (true);
					btnTrans.FindChild ("Status").GetComponent<UISprite> ().spriteName = "ico_event";
					btnTrans.FindChild ("Status").FindChild ("Label").GetComponent<UILabel> ().text = "EVENT";
					break;
				}
			}

			go.transform.parent = Parent_3DPoint;
			go.transform.rotation = Quaternion.Euler (new Vector3 (20, 180, 0));
		 

			// Only the selected master's model is active, so the models share masterPos without
			// overlapping on screen.
			if (Managers.I.UserInfo.SelectMasterIndex == masterIndexs [i]) {
				btnTrans.FindChild ("Select").gameObject.SetActive (true);
				currentSelectIndex = i;
				go.gameObject.SetActive (true);
			} else {
				btnTrans.FindChild ("Select").gameObject.SetActive (false);
				go.gameObject.SetActive (false);
			}
			go.transform.localPosition = masterPos;
			go.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
			go.GetComponent<CapsuleCollider> ().radius = 1f;
			go.GetComponent<CapsuleCollider> ().height = 3f;
			pMasters.Add (go);
		}

		// Slots Master0..Master17 exist. Unused ones are disabled; for example, 12 masters disable
		// Master12 through Master17.
		for (int i = masterIndexs.Count; i <= 17; i++) {
			transform.FindChild ("MasterSelect").FindChild (string.Format ("Master{0}", i)).GetComponent<UIButton> ().isEnabled = false;
		}
		UpdateBottomButtons ();
	}

	/// <summary>
	/// One handler for several buttons, chosen by the clicked button's name.
	/// </summary>
	public void OnBtnClick ()
	{
		if (UIButton.current.name.Equals ("SelectBtn")) {
			if (UIDescPopup.GetActive ())
				UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);

			int masterIdx = masterIndexs [currentSelectIndex];
			MasterData.MasterInfo? mi = MasterData.I.GetMasterInfo (masterIdx);
			MasterData.MasterInfo mii = mi.Value;
			// masterPos
			pMasters [currentSelectIndex].GetComponent<Player> ().UIInit (mii.Resources, 3, mii.Texture);
			pMasters [currentSelectIndex].transform.localPosition = masterPos;
			pMasters [currentSelectIndex].transform.localRotation = Quaternion.Euler (new Vector3 (20, -180, 0));
			pMasters [currentSelectIndex].transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);

			// 서버로 !!! Head Index 바꿀거라 알려준다.
			Managers.I.Web.SendSelectMaster (masterIdx);
		} else if (UIButton.current.name.Equals ("BuyBtn")) {
			if (UIDescPopup.GetActive ())
				UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);

			// masterIdx is captured by the popup callbacks, so the purchase request targets the
			// master current at click time, even if the selection changes before the answer.
			int masterIdx = masterIndexs [currentSelectIndex];
			MasterData.MasterInfo? mi = MasterData.I.GetMasterInfo (masterIdx);
			MasterData.MasterInfo mii = mi.Value;
			// MoneyType 0 is checked against the Gold balance and 1 against Jalsanix. If the
			// balance is too low, a yes/no popup offers to open the matching shop tab and the
			// method returns without buying.
			if (mii.MoneyType == 0 && Managers.I.UserInfo.Gold < mii.BuyPrice) {
				PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get ("Text_419"), LangData.Get ("Text_1173"), (result) => {
					if (result) {
						CFunc.GetUICM ().SelectShopTab = EUtil.ShopTab.Charge;
						CFunc.GetUICM ().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				});
				return;
			} else if (mii.MoneyType == 1 && Managers.I.UserInfo.Jalsanix < mii.BuyPrice) {
				PopupManager.P.ShowPopup (EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get ("Text_48"), LangData.Get ("Text_474"), (result) => {
					if (result) {
						CFunc.GetUICM ().SelectShopTab = EUtil.ShopTab.Jalsanix;
						CFunc.GetUICM ().SetUICommand (UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
					}
				});
				return;
			}
			// SendBuyMaster is sent only after the user confirms the price popup.
			PopupManager.P.ShowPopup ((EUtil.MoneyType)mii.MoneyType, mii.BuyPrice, EUtil.PopupID.None, LangData.Get ("Text_572"), LangData.Get ("Text_1323"), (result) => {
				if (result) {
					Managers.I.Web.SendBuyMaster (masterIdx);
				}
			});
		}else if (UIButton.current.name.Equals ("SkillBox1")) {
			if (UIDescPopup.GetActive ())
				UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			else {
				MasterData.MasterInfo? mi = MasterData.I.GetMasterInfo (masterIndexs [currentSelectIndex]);
				MasterData.MasterInfo mii = mi.Value;
				SkillData.SkillInfo? si = SkillData.I.GetSkill (mii.ActiveSkillIndex1);
				if (si != null) {
					SkillData.SkillInfo sii = si.Value;
					UIDescPopup.SetActive (true, UIButton.current.gameObject, LangData.Get (sii.SkillName), LangData.Get (sii.SkillContent), string.Empty, UIDescPopup.PosDir.Right);
				}
			}
		} else if (UIButton.current.name.Equals ("SkillBox2")) {
			if (UIDescPopup.GetActive ())
				UIDescPopup.SetActive (false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			else {
				MasterData.MasterInfo? mi = MasterData.I.GetMasterInfo (masterIndexs [currentSelectIndex]);
				MasterData.MasterInfo mii = mi.Value;
				SkillData.SkillInfo? si = SkillData.I.GetSkill (mii.ActiveSkillIndex2);
				if (si != null) {
					SkillData.SkillInfo sii = si.Value;
					UIDescPopup.SetActive (true, UIButton.current.gameObject, LangData.Get (sii.SkillName), LangData.Get (sii.SkillContent), string.Empty, UIDescPopup.PosDir.Left);
				}
			}
		} 
	}

	/// <summary>
	/// Button names must be "Master" plus the roster position, e.g. "Master7" gives 7. The old
	/// model and highlight are hidden before the new ones are shown, so choosing the same slot
	/// simply shows it again.
	/// </summary>
	public void OnMasterSelect ()
	{
		string strName = UIButton.current.name.Replace ("Master", string.Empty);
		int selname = int.Parse (strName);
		pMasters [currentSelectIndex].gameObject.SetActive (false);
		Transform btnTrans = transform.FindChild ("MasterSelect").FindChild (string.Format ("Master{0}", currentSelectIndex));
		btnTrans.FindChild ("Select").gameObject.SetActive (false);
		currentSelectIndex = selname;
		btnTrans = transform.FindChild ("MasterSelect").FindChild (string.Format ("Master{0}", currentSelectIndex));
		btnTrans.FindChild ("Select").gameObject.SetActive (true);
		pMasters [currentSelectIndex].gameObject.SetActive (true);
		pMasters [currentSelectIndex].GetComponent<Player> ().SetAni ("BattleStand");
		RefreshMasterInfo (masterIndexs [selname]);
	}

	/// <summary>
	/// The popup callback runs whatever the result. It re-initialises the current model, shows its
	/// owned sprite and hides its badge. The bottom buttons switch to Select only if
	/// UserInfo.MasterIndexs already holds the bought master when the callback runs.
	/// </summary>
	public void BuyComplete ()
	{
		PopupManager.P.ShowPopup (EUtil.PopType.Decide, EUtil.PopupID.Shop, LangData.Get ("Text_572"), LangData.Get ("Text_744"), (result) => {
			MasterData.MasterInfo mi = MasterData.I.GetMasterInfo (masterIndexs [currentSelectIndex]).Value;

			pMasters [currentSelectIndex].GetComponent<Player> ().UIInit (mi.Resources, 3, mi.Texture);
			// masterPos
			pMasters [currentSelectIndex].transform.localPosition = masterPos;
			pMasters [currentSelectIndex].transform.localRotation = Quaternion.Euler (new Vector3 (20, -180, 0));
			pMasters [currentSelectIndex].transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);

			Transform btnTrans = transform.FindChild ("MasterSelect").FindChild (string.Format ("Master{0}", currentSelectIndex));
			btnTrans.FindChild ("Back").GetComponent<UISprite> ().spriteName = mi.Texture;
			btnTrans.FindChild ("Status").gameObject.SetActive (false);
			UpdateBottomButtons ();
		});
	}
}
