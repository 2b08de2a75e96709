/*
 * A confirmation popup that shows the ability currently in the chosen slot and asks whether to
 * change it. SetActive(true) stores the item and slot before Start draws that one ability. "yes"
 * sends the change request to the server and closes the popup; "no" only closes it.
 */
using UnityEngine;
using System;

public class UIStickerPopup : MonoBehaviour
{
	private static UIStickerPopup s_inst;
	
	private Item			itemInfo;
	private int				optionPosition;

	// 찰나에 쓰고 사라지는 UI이니까 딕트 사용안함.
	private static UIStickerPopup Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject InstUI = Instantiate(Resources.Load("UI/UIStickerPopup", typeof(GameObject)),
					Vector3.zero, Quaternion.identity) as GameObject;
				InstUI.name = "UIStickerPopup";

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
		UIStickerPopup Inst = null;
		
		if (bActive)
		{
			Inst = UIStickerPopup.Inst;
			// Set right after Instantiate and before Start runs on a later frame, so Start sees
			// the item and slot.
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
	
	public static UIStickerPopup GetInst()
	{
		return s_inst;
	}

	void Start ()
	{
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);

        {
            Transform popupTran = base.transform;
			
			popupTran.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1268");
			popupTran.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_1292");
			popupTran.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_1272");
			
			popupTran.FindChild("yes").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1129");
			popupTran.FindChild("no").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");
		}
		
		// 적혀 있는 내용 공개.
		Transform optionTr = base.transform.FindChild("Option");
		ItemAbilityData.AbilityInfo? eAbility;
		// Slot 0–1 reads AbilitySets and slot 2–5 reads PassiveAbilitySets at slot minus 2; for
		// example, slot 5 reads PassiveAbilitySets[3].
		if (optionPosition < 2)
		{
			eAbility = itemInfo.AbilitySets[optionPosition];
		}
		else
		{
			eAbility = itemInfo.PassiveAbilitySets[optionPosition-2];			
		}
		
		string rankColor = CFunc.ItemRateColor(eAbility.Value.Rarity);
		optionTr.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}{1}", rankColor, CFunc.GetItemAbility(eAbility.Value.StatCategory));
		// Uses the same percent rule as the rows in UIStickerOption: PercentInc values and the
		// accuracy, avoid and critical stats get a trailing '%'.
		if (eAbility.Value.AddType == EUtil.ItemAddType.PercentInc
			|| eAbility.Value.StatCategory == EUtil.ItemAbility.Accuracy
			|| eAbility.Value.StatCategory == EUtil.ItemAbility.Avoid
			|| eAbility.Value.StatCategory == EUtil.ItemAbility.CriDamage
			|| eAbility.Value.StatCategory == EUtil.ItemAbility.CriPercent
			|| eAbility.Value.StatCategory == EUtil.ItemAbility.CriResist)			
		{
			optionTr.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}+{1}%", rankColor, eAbility.Value.AddValue);
		}
		else
		{
			optionTr.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}+{1}", rankColor, eAbility.Value.AddValue);
		}
	}

	void Update ()
	{ }
	
	public void OnBtnClick()
	{
		if (UIButton.current.name.Equals("yes"))
		{
			// 변경 서버처리.
			SingletonMono<Managers>.I.Web.SendChangeStickerOption(itemInfo.ItemAccountID, optionPosition);
			// The request is only sent; the popup closes without waiting for a reply.
			UIStickerPopup.SetActive (false, null, 0);
		}
		else if (UIButton.current.name.Equals("no"))
		{
			UIStickerPopup.SetActive (false, null, 0);
		}
	}
}
