/*
 * A singleton confirmation popup built from the "UI/UIPopup" prefab, opened by one of three static
 * SetActive overloads. The overloads differ in which buttons show: one decide button, a yes/no
 * pair, or a "no" button beside a priced purchase button. The Inst getter creates the prefab, and
 * OnEnable/OnDisable keep s_inst pointing at the live instance. Each overload then writes popID
 * and eType onto that instance, and Start reads popID to pick the panel depth. A button click or
 * the escape key reports a bool for popID through PopupManager.P.DelegateDialog and destroys the
 * popup.
 */
using UnityEngine;
using System;


public class UIPopup : MonoBehaviour {

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is null whenever no popup is enabled.
    /// GetActive and the close branches rely on that.
    /// </summary>
    static UIPopup s_inst;
    /// <summary>
    /// 결정 오브젝트
    /// </summary>
    public GameObject gDecide;
    /// <summary>
    /// 예(예 경우) 오브젝트
    /// </summary>
    public GameObject gYes;
    /// <summary>
    /// 아니오(아니오 경우) 오브젝트
    /// </summary>
    public GameObject gNo;
   
    /// <summary>
    /// 구입재화종류 오브젝트
    /// </summary>
    public GameObject gPurchase;

    EUtil.PopupID popID;
    EUtil.PopType eType;

	static UIPopup Inst
	{
		get
		{
			if (s_inst == null) 
			{
				// Instantiate on an active prefab runs OnEnable before it returns, which fills
				// s_inst; the getter itself never assigns it.
				GameObject uiNew = (GameObject)Instantiate(Resources.Load("UI/UIPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				uiNew.name = "UIPopup";
				CFunc.UIChildAttach(uiNew);
				// A z of -200 places the popup in front of sibling UI at z 0.
				uiNew.gameObject.transform.localPosition = new Vector3(0f , 0f , -200f);
                uiNew.gameObject.transform.localScale = new Vector3 (1,1,1);
			}
			
			return s_inst;
		}
	}	

    private void OnEnable() 
    {
        s_inst = this;
    }

    private void OnDisable() 
    {
        // Undoes the SetUIEFfectVisible(false) from Start, so effects come back however the popup
        // closes.
        CFunc.SetUIEFfectVisible(true);
        s_inst = null;
       
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        // Start runs on the frame after creation, after the SetActive overload has already set
        // popID, so the depth choice below sees the caller's ID.
        CFunc.SetUIEFfectVisible(false);
        Managers.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        
        if (popID == EUtil.PopupID.NetworkError)
            {
                // Network errors use depth 10001 so they draw above other panels; every other
                // popup uses 100.
                gameObject.GetComponent<UIPanel>().depth = 10001;
            }
            else
            {
                gameObject.GetComponent<UIPanel>().depth = 100;
            }
    }

    void Update()
    {
       
    }

    public void OnSubmit (string sz)
    {
       
    }

    /// <summary>
    /// The result is chosen by the clicked button's GameObject name, so renaming "decide", "yes",
    /// "no" or "purchase" in the prefab silently stops that button from answering. The object is
    /// hidden (which clears s_inst) and destroyed before the callback, so the callback may open a
    /// new popup without finding this one.
    /// </summary>
    public void OnBtnClick()
    {
        gameObject.SetActive(false);
        // "decide", "yes" and "purchase" all report true; only "no" reports false.
        if (UIButton.current.name.Equals("decide") == true)
        {
            Destroy(gameObject);
            PopupManager.P.DelegateDialog(popID, true);
        }
        else if (UIButton.current.name.Equals("yes") == true)
        {
            Destroy(gameObject);
            PopupManager.P.DelegateDialog(popID, true);
        }
        else if (UIButton.current.name.Equals("no") == true)
        {
            Destroy(gameObject);
            PopupManager.P.DelegateDialog(popID, false);
        }
        else if (UIButton.current.name.Equals("purchase") == true)
        {
            Destroy(gameObject);
            PopupManager.P.DelegateDialog(popID, true);
        }
    }


    public static UIPopup GetInst()
    {
        return s_inst;
    }
    public static bool GetActive()
    {
        // False when no popup exists, so callers need not null-check GetInst.
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive(bool bActive, EUtil.PopupID pID, EUtil.MoneyType purchase, string szTitle, string szSubject, int value)
    {
        UIPopup ui = null;
        if (bActive == true)
        {
            // If a popup is already open, Inst returns that instance and its texts and buttons are
            // overwritten in place.
            ui = Inst;
            ui.popID = pID;
            ui.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;
            ui.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;
            // YesNo makes the escape key answer false, the same as pressing "no".
            ui.eType = EUtil.PopType.YesNo;
            // gPurchase is not toggled here; it keeps whatever active state the instance already
            // has.
            ui.gDecide.SetActive(false);
            ui.gYes.SetActive(false);
            ui.gNo.SetActive(true);
            ui.gNo.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");//아니오
            ui.gPurchase.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1129");//구입
            var count = ui.gPurchase.gameObject.transform.Find("Count").GetComponent<UILabel>();
            count.text = value.ToString();
            // Jalsanix prices are tinted blue (RGB 0x22, 0x72, 0xBC scaled to 0..1); other currencies
            // keep the label's prefab colour.
            if (EUtil.MoneyType.Jalsanix == purchase)
            {
                count.color = new Color(0x22/255f , 0x72/255f,0xBC/255f);
            }
            // The product id becomes the texture name loaded from the inbox_item bundle, e.g.
            // DuelCoin gives "106". Gold, Cash and any unlisted currency all stay 0.
            int productId = 0;
            switch(purchase)
            {
            case EUtil.MoneyType.DuelCoin:
                productId = 106;
                break;
            case EUtil.MoneyType.FriendShipPoint:
                productId = 103;
                break;
            case EUtil.MoneyType.Gold:
                productId = 0;
                break;
            case EUtil.MoneyType.Jalsanix:
                productId = 1;
                break;
            case EUtil.MoneyType.RaidCoin:
                productId = 108;
                break;
            case EUtil.MoneyType.Cash:
                productId = 0;
                break;
            }

            // Non-cash prices show a currency icon; cash prices show a text currency code in its
            // place.
            if (purchase != EUtil.MoneyType.Cash)
            {
               
                ui.gPurchase.gameObject.transform.Find("Texture").gameObject.SetActive(true);
                ui.gPurchase.gameObject.transform.Find("TextureLabel").gameObject.SetActive(false);
                Texture texture = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.inbox_item, productId.ToString());
                ui.gPurchase.gameObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            }
            else
            {
                ui.gPurchase.gameObject.transform.Find("Texture").gameObject.SetActive(false);
                ui.gPurchase.gameObject.transform.Find("TextureLabel").gameObject.SetActive(true);
                // The market price and currency code are read only while the shop is open, from
                // its selected product. Otherwise the count keeps value.ToString() and the code
                // label keeps its prefab text.
                if (UIShop.GetActive())
                {
                    int ProductTableIndex = UIShop.GetInst().SelectIndex;
                    var productData = ProductData.GetProduct(ProductTableIndex);
                    var str = Managers.I.ShopMgr.GetMarketItem(productData.Value.Product_ID);
                    ui.gPurchase.gameObject.transform.Find("TextureLabel").GetComponent<UILabel>().text = str.MarketCurrencyCode;
                    count.text = str.MarketPriceAndCurrency;
                }
            }

           
        }
        else
        {
            ui = s_inst;
            if (ui)
            {

                // Hiding first runs OnDisable at once, which clears s_inst and restores effects.
                // Destroy only takes effect at the end of the frame.
                if (ui.gameObject.activeSelf)
                {
                    ui.gameObject.SetActive(false);
                }
     
                Destroy(ui.gameObject);
            }
        }

    }

    public static void SetActive(bool bActive, EUtil.PopupID pID, EUtil.PopType eType, string szTitle, string szSubject,string szDecide = "OK", string szYes = "YES", string szNo = "NO")
    {
        UIPopup ui = null;
        if (bActive == true)
        {
            ui = Inst;
            ui.popID = pID;
            ui.eType = eType;
            // All three button labels are written even though only some of them are shown below.
            ui.gDecide.gameObject.transform.Find("Label").GetComponent<UILabel>().text = szDecide;
            ui.gYes.gameObject.transform.Find("Label").GetComponent<UILabel>().text = szYes;
            ui.gNo.gameObject.transform.Find("Label").GetComponent<UILabel>().text = szNo;
            ui.gPurchase.SetActive(false);
            // Only Decide and YesNo set button visibility; any other PopType leaves the three
            // buttons as they were.
            switch (eType)
            {
                case EUtil.PopType.Decide:
                    ui.gDecide.SetActive(true);
                    ui.gYes.SetActive(false);
                    ui.gNo.SetActive(false);
                    break;
                case EUtil.PopType.YesNo:
                    ui.gDecide.SetActive(false);
                    ui.gYes.SetActive(true);
                    ui.gNo.SetActive(true);
                    break;
            }
            

            ui.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;
            ui.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;
        }
        else
        {
            ui = s_inst;
            if (ui)
            {

                if (ui.gameObject.activeSelf)
                {
                    ui.gameObject.SetActive(false);
                    
                }
     
                Destroy(ui.gameObject);
            }
        }
    }

    public static void SetActive(bool bActive, EUtil.PopupID pID, string szTitle, string szSubject)
    {
        UIPopup ui = null;
        if (bActive == true)
        {
            ui = Inst;
            ui.popID = pID;
            ui.eType = EUtil.PopType.YesNo;

            ui.transform.FindChild("Label1").GetComponent<UILabel>().text = szTitle;
            ui.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;
            // Yes is relabelled with the purchase text. Yes and No visibility is not set here.
            ui.gYes.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1129");//구입
            ui.gNo.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");//아니오
            ui.gDecide.SetActive(false);
            ui.gPurchase.SetActive(false);
        }
        else
        {
            ui = s_inst;
            if (ui)
            {

                if (ui.gameObject.activeSelf)
                {
                    ui.gameObject.SetActive(false);
                }
     
                Destroy(ui.gameObject);
            }
        }
    }

    public void OnEscapekey()
    {
        // Unlike OnBtnClick, the callback runs before Destroy and the object is not hidden first,
        // so s_inst still refers to this popup while the callback runs. PopTypes other than Decide
        // and YesNo do nothing.
        if (eType == EUtil.PopType.Decide)
        {
            PopupManager.P.DelegateDialog(popID, true);		
            Destroy(gameObject);

        }
        else if (eType == EUtil.PopType.YesNo)
        {
            PopupManager.P.DelegateDialog(popID, false);
            Destroy(gameObject);

        }
    }
}
