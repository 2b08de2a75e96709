/*
 * Shows all sticker abilities of an item after a re-roll, marks the slot that changed and lets the
 * player re-roll it again. SetActive(true) stores the item and slot on the instance before Start
 * runs, and Start fills each row found by the ability's AbilityIndex. Filling the changed row
 * starts ResultEffect, which plays an effect and enables the Ok button after two seconds. Ok
 * repeats the funds check, sends the change request and closes the window; BackBtn only closes it.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIStickerOptionPopup : MonoBehaviour
{
	private static UIStickerOptionPopup s_inst;
	
	/// <summary>
	/// Item and slot are passed in by SetActive and read by Start.
	/// </summary>
	private Item			itemInfo;
	private int				optionPosition;
	/// <summary>
	/// The row for optionPosition, recorded when SetOptionItem fills it.
	/// </summary>
	private Transform		selectOption;
	private bool 			isResultPlaying;

	// 찰나에 쓰고 사라지는 UI이니까 딕트 사용안함.
	private static UIStickerOptionPopup Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject InstUI = Instantiate(Resources.Load("UI/UIStickerOptionPopup", typeof(GameObject)),
					Vector3.zero, Quaternion.identity) as GameObject;
				InstUI.name = "UIStickerOptionPopup";

				CFunc.UIChildAttach(InstUI);
				InstUI.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				InstUI.gameObject.transform.localScale = Vector3.one;
				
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
		
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive, Item itemInfo = null, int optionPosition = 0)
	{
		UIStickerOptionPopup Inst = null;
		
		if (bActive)
		{
			Inst = UIStickerOptionPopup.Inst;
			// These are assigned right after Instantiate returns. Unity calls Start later, so the
			// values are in place when Start builds the rows.
			Inst.itemInfo = itemInfo;
			Inst.optionPosition = optionPosition;
		}					
		else
		{
			Inst = s_inst;
			if (Inst)
			{
				if (Inst.gameObject.activeSelf)
					Inst.gameObject.SetActive(false);
				
				Destroy(Inst.gameObject);
			}
		}			
	}
	
	public static UIStickerOptionPopup GetInst()
	{
		return s_inst;
	}

	void Start ()
	{
		isResultPlaying = true;
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Quick_Win);

        Transform popupTran = base.transform;
		
		popupTran.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1268");
		popupTran.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_1269");
		popupTran.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_1270");
		
		Transform confirmTr = popupTran.FindChild("Ok");
		// Ok stays disabled until ResultEffect turns it on. If no ability's AbilityIndex equals
		// optionPosition, nothing enables it.
		confirmTr.GetComponent<UIButton>().isEnabled = false;
		confirmTr.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_479");
		UILabel priceLableTr = confirmTr.FindChild("Price").GetComponent<UILabel>();
		UITexture priceTextureTr = confirmTr.FindChild("Texture").GetComponent<UITexture>();
		if (optionPosition < 2)
		{
			priceLableTr.text = EtcData.EquipUniqueOptionCost.ToString();
			Texture textureBg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.rewardiconimage, "1");
			priceTextureTr.mainTexture = textureBg;
		}
		else
		{
			priceLableTr.text = EtcData.EquipNormalOptionCost.ToString();
			Texture textureBg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.rewardiconimage, "0");
			priceTextureTr.mainTexture = textureBg;
		}
		
		// Rows are looked up by AbilityIndex, not by list position, so each index must match an
		// OptionN child of the popup.
		for (int idx = 0; idx < itemInfo.AbilitySets.Count; ++idx)
		{
			ItemAbilityData.AbilityInfo aInfo = itemInfo.AbilitySets[idx];
			string optionName = string.Format("Option{0}", aInfo.AbilityIndex);
			Transform optionTransform = popupTran.FindChild(optionName);
			
			SetOptionItem(aInfo, optionTransform);
		}

		for (int idx = 0; idx < itemInfo.PassiveAbilitySets.Count; ++idx)
		{
			ItemAbilityData.AbilityInfo aInfo = itemInfo.PassiveAbilitySets[idx];
			string optionName = string.Format("Option{0}", aInfo.AbilityIndex);
			Transform optionTransform = popupTran.FindChild(optionName);
			
			SetOptionItem(aInfo, optionTransform);
		}
	}

	void Update ()
	{ }
	
	public void OnBtnClick()
	{
		if (UIButton.current.name.Equals("Ok"))
		{
			if (optionPosition < 2)
			{
				if (EtcData.EquipUniqueOptionCost > Managers.I.UserInfo.Jalsanix)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_48"), LangData.Get("Text_474"), delegate ( bool result ) {
						if ( result == true ) {
							CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
							CFunc.GetUICM().SetUICommand ( UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
							// Closes this popup after switching to the shop.
							SetActive (false);
						}
					} );
					return;
				}
			}
			else 
			{
				if (EtcData.EquipNormalOptionCost > Managers.I.UserInfo.Gold)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_Gold"), LangData.Get("Text_1173"), delegate ( bool result ) {
						if ( result == true ) {
							CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
							CFunc.GetUICM().SetUICommand ( UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
							SetActive (false);
						}
					} );
					return;
				}
			}
			
			Transform confirmTr = base.transform.FindChild("Ok");
			confirmTr.GetComponent<UIButton>().isEnabled = false;
			
			// Sends the item account id and slot, then closes the window without waiting for a
			// reply.
			SingletonMono<Managers>.I.Web.SendChangeStickerOption(itemInfo.ItemAccountID, optionPosition);
			UIStickerOptionPopup.SetActive ( false, null, 0 );
		}
		else if (UIButton.current.name.Equals("BackBtn"))
		{
            UIStickerOptionPopup.SetActive (false, null, 0);
		}
	}
	
	void SetOptionItem(ItemAbilityData.AbilityInfo aInfo, Transform option)
	{
		option.FindChild("One").gameObject.SetActive(true);
		// Only the row for the changed slot gets the highlighted sprite, label and effect. Each
		// call for that row starts another ResultEffect.
		if (aInfo.AbilityIndex == optionPosition)
		{
			selectOption = option;
			option.FindChild("Back").GetComponent<UISprite>().spriteName = "item_list_button03";
			option.FindChild("Back").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1024");
			StartCoroutine(ResultEffect(option));
		}

		string rankColor = CFunc.ItemRateColor(aInfo.Rarity);
		string strOption = string.Format("{0}{1}", rankColor, CFunc.GetItemAbility(aInfo.StatCategory));
		option.FindChild("Name").GetComponent<UILabel>().text = strOption;
		if (aInfo.AddType == EUtil.ItemAddType.PercentInc
		 || aInfo.StatCategory == EUtil.ItemAbility.Accuracy
		 || aInfo.StatCategory == EUtil.ItemAbility.Avoid
		 || aInfo.StatCategory == EUtil.ItemAbility.CriDamage
		 || aInfo.StatCategory == EUtil.ItemAbility.CriPercent
		 || aInfo.StatCategory == EUtil.ItemAbility.CriResist)
		{			
			strOption = string.Format("{0}+{1}%", rankColor, aInfo.AddValue);
		}
		else
		{
			strOption = string.Format("{0}+{1}", rankColor, aInfo.AddValue);
		}
		option.FindChild("Value").GetComponent<UILabel>().text = strOption;
	}
	
	/// <summary>
	/// Parents the effect prefab to the row at its origin, waits two seconds, then enables Ok, so
	/// the button can't be pressed while the effect plays.
	/// </summary>
	IEnumerator ResultEffect(Transform parent)
	{
        GameObject effect = Instantiate(Resources.Load("Effect/ui_lose", typeof(GameObject))) as GameObject;
		effect.name = "win";
		effect.transform.parent = parent;
		effect.transform.localScale = Vector3.one;
		effect.transform.localPosition = Vector3.zero;

		yield return new WaitForSeconds(2f);
		
		Transform confirmTr = base.transform.FindChild("Ok");
		confirmTr.GetComponent<UIButton>().isEnabled = true;
	}
	
	/// <summary>
	/// Maps 0–1 to AbilitySets and 2 and above to PassiveAbilitySets at index minus 2, then redraws
	/// the row named by that ability's AbilityIndex. For the changed slot, this restarts the effect
	/// and the delay on Ok.
	/// </summary>
	public void UpdateAbilitySet(int selectIndex)
	{
		// 옵션처리.
		Transform optionTransform = null;
		ItemAbilityData.AbilityInfo aInfo;
		
		if (selectIndex < 2)
		{
			aInfo = itemInfo.AbilitySets[selectIndex];
			string strOption = string.Format("Option{0}", aInfo.AbilityIndex);
			optionTransform = base.transform.FindChild(strOption);
		}
		else
		{
			aInfo = itemInfo.PassiveAbilitySets[selectIndex - 2];
			string strOption = string.Format("Option{0}", aInfo.AbilityIndex);
			optionTransform = base.transform.FindChild(strOption);
		}
		
		SetOptionItem(aInfo, optionTransform);			
	}
}
