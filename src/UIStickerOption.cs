/*
 * Shows an item's sticker abilities as six selectable rows and lets the player pick one to
 * re-roll. Rows Option0–1 under UniqueOption hold the unique abilities and rows Option2–5 under
 * NormalOption hold the normal ones, so a slot index below 2 means unique and the others map to
 * PassiveAbilitySets at index minus 2. A click on a row goes through OnBtnClick to SelectButton,
 * which records the choice in curSelectIndex and shows its price. The change button then checks
 * funds and opens UIStickerPopup for that slot. The window is a single static instance, created on
 * demand and destroyed when hidden.
 */
using UnityEngine;
using System;

public class UIStickerOption : MonoBehaviour
{
	/// <summary>
	/// Set by OnEnable and cleared by OnDisable, so it is non-null only while the instantiated
	/// window is enabled.
	/// </summary>
	private static UIStickerOption s_inst;
	/// <summary>
	/// Slot 0–5 of the current choice, or -1 until a row is picked.
	/// </summary>
	private int curSelectIndex = -1;
	private Item pItem;
	
	// 찰나에 쓰고 사라지는 UI이니까 딕트 사용안함.
	private static UIStickerOption Inst
	{
		// Unity runs OnEnable during Instantiate for an active prefab, and that is what fills
		// s_inst before this getter returns it. If an instance already exists, it is reused and
		// the prefab is not loaded again.
		get
		{
			if (s_inst == null)
			{
				GameObject InstUI = Instantiate(Resources.Load("UI/UIStickerOption", typeof(GameObject)),
					Vector3.zero, Quaternion.identity) as GameObject;
				InstUI.name = "UIStickerOption";

				// The window is parented under the UI root first, so the zero position and unit
				// scale set next are relative to that parent.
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
		
		// Frees assets that nothing references once the window is gone, such as the item texture
		// loaded in Start.
		Resources.UnloadUnusedAssets();
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive)
	{
		UIStickerOption Inst = null;
		
		if (bActive)
		{
			// This only builds the window; Start fills it on a later frame.
			Inst = UIStickerOption.Inst;
		}					
		else
		{
			// Hiding destroys the object, so the next SetActive(true) loads a fresh window with no
			// selection.
			Inst = s_inst;
			if (Inst)
			{
				if (Inst.gameObject.activeSelf)
					Inst.gameObject.SetActive(false);
				
				Destroy(Inst.gameObject);
			}
		}			
	}
	
	public static UIStickerOption GetInst()
	{
		return s_inst;
	}

	void Start ()
	{
		// The item is looked up by ItemAccountID on the UI manager, which must be set before the
		// window opens.
		pItem = Managers.I.UserInfo.GetItem(CFunc.GetUICM().ItemAccountID);
		
		Transform TopTransform = this.transform.FindChild("Top");
		TopTransform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1268");
		
		Transform stickerInfoTransform = TopTransform.FindChild("StickerInfo");
		
		// 상단부분 정보채우기.
		EUtil.ItemRating rating = pItem.Rating;
		{
			UISprite spriteRarityGrade = stickerInfoTransform.transform.FindChild("Star").GetComponent<UISprite>();
			spriteRarityGrade.spriteName = CFunc.GetRatingSpriteName(rating);
			spriteRarityGrade.MakePixelPerfect();
		}
		//	이미지
		{
			Texture textureBg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, pItem.Index + "_0");
			stickerInfoTransform.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = textureBg;
		}
		// 텍스트
		string name = LangData.Get(pItem.Name);
		name = name.Replace('\n', ' ');
		stickerInfoTransform.FindChild("Name").GetComponent<UILabel>().text = name;			
		
		// 유니크 어빌리티 셋팅.
		Transform uniqueOptionTranform = TopTransform.FindChild("UniqueOption");
		uniqueOptionTranform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1269");
		// Unique slot k uses row Option k. If the item has fewer unique abilities, for example
		// one, Option1 is disabled and drawn with the empty sprite so it can't be picked.
		for (int optionIdx = 0; optionIdx < 2; ++optionIdx)
		{
			string optionName = string.Format("Option{0}", optionIdx);
			Transform optionTransform = uniqueOptionTranform.FindChild(optionName);
			
			if (pItem.AbilitySets.Count > optionIdx)
			{
				ItemAbilityData.AbilityInfo aInfo = pItem.AbilitySets[optionIdx];
				SetOptionItem(aInfo, optionTransform);
			}
			else
			{
				optionTransform.GetComponent<UIButton>().isEnabled = false;
				optionTransform.GetComponent<UIButton>().disabledSprite = "item_list_button02";
				optionTransform.FindChild("Background").GetComponent<UISprite>().spriteName = "item_list_button02";
			}
		}
		
		// 일반 어빌리티 셋팅.
		Transform normalOptionTranform = TopTransform.FindChild("NormalOption");
		normalOptionTranform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1270");
		// Normal slot k uses row Option(k+2). With two passive abilities, Option2 and Option3 are
		// filled and Option4 and Option5 are disabled.
		for (int optionIdx = 0; optionIdx < 4; ++optionIdx)
		{
			string optionName = string.Format("Option{0}", optionIdx + 2);
			Transform optionTransform = normalOptionTranform.FindChild(optionName);
			
			if (pItem.PassiveAbilitySets.Count > optionIdx)
			{
				ItemAbilityData.AbilityInfo aInfo = pItem.PassiveAbilitySets[optionIdx];
				SetOptionItem(aInfo, optionTransform);
			}
			else
			{
				optionTransform.GetComponent<UIButton>().isEnabled = false;
				optionTransform.GetComponent<UIButton>().disabledSprite = "item_list_button02";
				optionTransform.FindChild("Background").GetComponent<UISprite>().spriteName = "item_list_button02";
			}
		}
					
		// 옵션변경버튼 초기화.
		{
			// The change button stays disabled and shows only a prompt label until SelectButton
			// enables it and shows the price.
			Transform changeBtnTr = base.transform.FindChild("Top").FindChild("ChangeBtn");				
			changeBtnTr.GetComponent<UIButton>().isEnabled = false;
			changeBtnTr.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
			changeBtnTr.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1293");
			
			changeBtnTr.FindChild("Price").gameObject.SetActive(false);
			changeBtnTr.FindChild("Texture").gameObject.SetActive(false);				
		}
	}
	
	void Update ()
	{ }
	 
	/// <summary>
	/// Marks a slot as chosen by disabling its button and re-enabling the one chosen before, so the
	/// disabled look doubles as the highlight. For example, choosing 3 after 0 re-enables Option0
	/// under UniqueOption and disables Option3 under NormalOption.
	/// </summary>
	void SelectButton(int index)
	{
		Transform optionSetTr = null; 
		// curSelectIndex starts at -1, so the first call re-enables nothing and a slot that Start
		// disabled because the item has no ability there stays disabled.
		if (curSelectIndex < 2)
		{
			optionSetTr = base.transform.FindChild("Top").FindChild("UniqueOption");	
		}
		else
		{
			optionSetTr = base.transform.FindChild("Top").FindChild("NormalOption");
		}
		
		string preOption = string.Format("Option{0}", curSelectIndex);
		if (curSelectIndex >= 0)
			optionSetTr.FindChild(preOption).GetComponent<UIButton>().isEnabled = true;
		// The group is looked up again because the new index may belong to a different group than
		// the old one.
		curSelectIndex = index;
		if (curSelectIndex < 2)
		{
			optionSetTr = base.transform.FindChild("Top").FindChild("UniqueOption");	
		}
		else
		{
			optionSetTr = base.transform.FindChild("Top").FindChild("NormalOption");
		}
		
		string curOption = string.Format("Option{0}", curSelectIndex);
		optionSetTr.FindChild(curOption).GetComponent<UIButton>().isEnabled = false;
		
		
		Transform buttonTr = base.transform.FindChild("Top").FindChild("ChangeBtn");
		buttonTr.GetComponent<UIButton>().isEnabled = true;
		buttonTr.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_999");
		buttonTr.FindChild("Label1").GetComponent<UILabel>().text = string.Empty;
					
		UILabel priceLabel = buttonTr.FindChild("Price").GetComponent<UILabel>();
		UITexture priceTexture = buttonTr.FindChild("Texture").GetComponent<UITexture>();
		priceLabel.gameObject.SetActive(true);
		priceTexture.gameObject.SetActive(true);
		
		// An index below 2 shows the unique cost with reward icon "1"; otherwise it shows the
		// normal cost with icon "0". OnBtnClick checks funds using the same split.
		if (curSelectIndex < 2)
		{
			priceLabel.text = EtcData.EquipUniqueOptionCost.ToString();
			Texture textureBg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.rewardiconimage, "1");
			priceTexture.mainTexture = textureBg;
		}
		else
		{
			priceLabel.text = EtcData.EquipNormalOptionCost.ToString();
			Texture textureBg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(
				EUtil.AssetBundleData.rewardiconimage, "0");
			priceTexture.mainTexture = textureBg;
		}		
	}

	public void OnBtnClick()
	{
		// Dispatches on the clicked button's name, so the prefab's child names must match these
		// strings.
		if (UIButton.current.name.Equals("Option0"))
		{
			SelectButton(0);
		}
		else if (UIButton.current.name.Equals("Option1"))
		{
			SelectButton(1);
		}
		else if (UIButton.current.name.Equals("Option2"))
		{
			SelectButton(2);
		}
		else if (UIButton.current.name.Equals("Option3"))
		{
			SelectButton(3);
		}
		else if (UIButton.current.name.Equals("Option4"))
		{
			SelectButton(4);
		}
		else if (UIButton.current.name.Equals("Option5"))
		{
			SelectButton(5);
		}
		else if (UIButton.current.name.Equals("ChangeBtn"))
		{
			if (curSelectIndex < 2)
			{
				// Unique slots are paid in Jalsanix and normal slots in Gold. When funds are short it
				// offers the matching shop tab and returns without opening the confirmation.
				if (EtcData.EquipUniqueOptionCost > Managers.I.UserInfo.Jalsanix)
				{
					PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_48"), LangData.Get("Text_474"), delegate ( bool result ) {
						if ( result == true ) {
							CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
							CFunc.GetUICM().SetUICommand ( UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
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
						}
					} );
					return;
				}
			}
			
			// Reached only when funds are enough; passes the item and the chosen slot to the
			// confirmation popup.
			UIStickerPopup.SetActive(true, pItem, curSelectIndex);
		}
	}
	
	/// <summary>
	/// Fills one row with the ability name in its rarity colour and the value. Percent-style stats
	/// get a trailing '%': CriPercent with AddValue 5 becomes the colour code followed by "+5%".
	/// </summary>
	void SetOptionItem(ItemAbilityData.AbilityInfo aInfo, Transform option)
	{
		option.FindChild("One").gameObject.SetActive(true);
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
	/// Index 0–1 reads AbilitySets and 2–5 reads PassiveAbilitySets at index minus 2 (4 reads
	/// PassiveAbilitySets[2]). The row written is the one named by curSelectIndex.
	/// </summary>
	public void UpdateAbilitySet(int selectIndex)
	{
		// 옵션처리.
		Transform optionSetTr = null;
		Transform optionTransform = null;
		ItemAbilityData.AbilityInfo aInfo;
		
		Transform tr = base.transform.FindChild("Top");
		if (selectIndex < 2)
		{
			optionSetTr = tr.FindChild("UniqueOption");
			string strOption = string.Format("Option{0}", curSelectIndex);
			optionTransform = optionSetTr.FindChild(strOption);
			aInfo = pItem.AbilitySets[selectIndex];
		}
		else
		{
			optionSetTr = tr.FindChild("NormalOption");
			string strOption = string.Format("Option{0}", curSelectIndex);
			optionTransform = optionSetTr.FindChild(strOption);
			aInfo = pItem.PassiveAbilitySets[selectIndex-2];
		}
		
		SetOptionItem(aInfo, optionTransform);		
	}
}
