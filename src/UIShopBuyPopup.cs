/*
 * Shows a single-instance shop purchase popup loaded from a Resources prefab. The static SetActive
 * call creates it and stores the item index, Start fills its texts and picks one of three icons
 * from that index, and either button destroys it. The static s_inst is set in OnEnable and cleared
 * in OnDisable, so it always points at the copy that is currently enabled.
 */
using UnityEngine;
using System;

public class UIShopBuyPopup : MonoBehaviour {

	static UIShopBuyPopup s_inst = null;

	int itemIndex  = -1;  

	/// <summary>
	/// Creates the prefab only when no instance is enabled. The returned s_inst is filled by this
	/// component's OnEnable, which Unity runs during Instantiate for an active prefab.
	/// </summary>
	private static UIShopBuyPopup Inst {
		get{ 
			if (s_inst == null) {
				GameObject mbx = (GameObject)Instantiate (Resources.Load("UI/UIShopBuyPopup",typeof(GameObject)), Vector3.zero, Quaternion.identity);
				mbx.name = "UIShopBuyPopup"; 
				CFunc.UIChildAttach (mbx); 
				mbx.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
				mbx.gameObject.transform.localScale = Vector3.one;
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
		Resources.UnloadUnusedAssets ();
	}

	public static bool GetActive()
	{
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	public static void SetActive(bool bActive, int itemIndex = 0)
	{
		UIShopBuyPopup inst = null;

		if (bActive) {
			inst = Inst; 
			// Stored after creation but before Start runs, so InitString reads this index instead
			// of the -1 default.
			inst.itemIndex = itemIndex; 
		} else {
			inst = s_inst;

			if (inst) {
				// Deactivating first runs OnDisable at once and clears s_inst, so GetActive
				// reports false immediately even though Destroy only finishes at the end of the
				// frame.
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive (false);
				Destroy (inst.gameObject);
			}
		}  
	}

	public static UIShopBuyPopup GetInst()
	{
		return s_inst; 
	}
 

	// Use this for initialization
	void Start () { 	
		InitString();
	}

	// Update is called once per frame
	void Update () {

	}

	void InitString()
	{ 

		Transform target = transform.FindChild ("Item"); 

		string itemIcon = "100_0"; 

		// The remainder picks the icon: itemIndex 4 gives 1 and "102_0". A negative index gives a
		// negative remainder that matches no case, which leaves "100_0".
		int iconVariant = itemIndex%3;  

		switch (iconVariant)
		{
		case 0:
			{
				itemIcon = "100_0";
				break; 
			}
		case 1:
			{ 
				itemIcon = "102_0";
				break; 
			} 
		case 2:
			{
				itemIcon = "301_0";
				break; 
			} 
		} 

		UnityEngine.Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage,itemIcon); 

		target.FindChild ("Image").GetComponent<UITexture> ().mainTexture = itemTexture; 
		target.FindChild ("Name").GetComponent<UILabel> ().text = LangData.Get("Text_846"); 
		target.FindChild ("0").GetComponent<UILabel> ().text = LangData.Get("Text_100") +" +10"; 
		target.FindChild ("1").GetComponent<UILabel> ().text = LangData.Get("Text_101") +" +10"; 
		// The price text and the rating below are fixed values and do not depend on itemIndex.
		target.FindChild ("Price").GetComponent<UILabel> ().text = "1000"; 

		UISprite starSprite = target.FindChild ("Star").GetComponent<UISprite> (); 
		EUtil.ItemRating rating = EUtil.ItemRating.Legend;
		starSprite.spriteName =  CFunc.GetRatingSpriteName (rating);
		starSprite.MakePixelPerfect(); 

		transform.FindChild ("YesBtn").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_1129");

		transform.FindChild ("NoBtn").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_1130");

		transform.FindChild ("Text").GetComponent<UILabel> ().text = LangData.Get ("Text_1154");
		transform.FindChild ("Text2").GetComponent<UILabel> ().text = LangData.Get ("Text_1155");

	} 
	 

	public void OnBtnClick()
	{  
		// Both buttons only close the popup; the index -1 has no effect when closing.
		if (UIButton.current.gameObject.name.Equals ("YesBtn")) {
	
			SetActive  (false , -1); 
		   
		} else if (UIButton.current.gameObject.name.Equals ("NoBtn")) {
	
			SetActive (false , -1 );  
		} 

	}

}
