/*
 * Displays one shop product in a popup and handles buying it. SetActive(true, index, tab) creates
 * the single instance and stores the product index and shop tab. Start then looks up the product,
 * and InitString fills the image, name, description and reward rows. UpdateData then sets the
 * price display and enables or disables the buy button, based on the product's constraint type and
 * the shop manager's server data. The buy button runs BuyItem, which makes a free claim, shows an
 * insufficient-currency prompt, opens a nickname popup or sends a purchase request, and then
 * closes this popup; s_inst is set in OnEnable and cleared in OnDisable.
 */
using UnityEngine;
using System;
using System.Linq;

public class UIShopSpecial : MonoBehaviour {

	/// <summary>
	/// Product index passed to SetActive. A new popup opened through the one-argument overload
	/// keeps the default of 0.
	/// </summary>
	int pINdex  ;
    /// <summary>
    /// Filled in Start from pINdex; InitString, UpdateData and BuyItem all read it, so they depend
    /// on Start having run.
    /// </summary>
    ProductData.ProductDataInfo pInfo;

	static UIShopSpecial s_inst = null;

	GameObject itemContentTable;
    /// <summary>
    /// Shop tab the popup was opened from. RandomBox skips the product image and changes the second
    /// argument of the web purchase request.
    /// </summary>
    EUtil.ShopTab _tab;

	/// <summary>
	/// Creates the prefab only when no instance is enabled; OnEnable fills s_inst during
	/// Instantiate, so the getter returns the new component.
	/// </summary>
	private static UIShopSpecial Inst {
		get{ 
			if (s_inst == null) {
				GameObject bmx = (GameObject)Instantiate (Resources.Load("UI/UIShopSpecial",typeof(GameObject)), Vector3.zero, Quaternion.identity);
				bmx.name = "UIShopSpecial"; 
				CFunc.UIChildAttach (bmx); 
				bmx.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
				bmx.gameObject.transform.localScale = Vector3.one;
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

    /// <summary>
    /// Hides or shows the popup without destroying it. While it is hidden, OnDisable has cleared
    /// s_inst, and OnEnable sets it again when it is shown.
    /// </summary>
    public void ActiveEnable(bool b)
    {
        gameObject.SetActive(b);
    }

    public static void SetActive(bool bActive , int _pINdex , EUtil.ShopTab shoptab)
	{
		UIShopSpecial inst = null;

		if (bActive) {
			inst = Inst;
			inst.pINdex = _pINdex;
            inst._tab = shoptab;
        } else {
			inst = s_inst;
			// Deactivating before Destroy clears s_inst at once through OnDisable, so a second
			// close call in the same frame finds no instance and does nothing.
			if (inst) {
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive (false);
				Destroy (inst.gameObject);
			}
		}  
	}

    /// <summary>
    /// Same as the three-argument overload but does not set the index or tab, so an existing
    /// instance keeps its values.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIShopSpecial inst = null;

        if (bActive)
        {
            inst = Inst;
        }
        else
        {
            inst = s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }

    public static UIShopSpecial GetInst()
	{
		return s_inst; 
	}

    GameObject title;
    GameObject desc;
 
	// Use this for initialization
	void Start () {

		// The back button stays hidden while this popup is open. The close and buy paths turn it
		// back on only when the shop screen is active.
		CFunc.GetUICM ().backButton.SetActive (false); 

        pInfo = ProductData.GetProduct(pINdex).Value;

		itemContentTable = transform.FindChild ("itemcontentTable").gameObject;

		InitString();   
	} 

	// Update is called once per frame
	void Update () { 
	}

	void InitString()
	{  
		bool result = false;
		// Whether the shop manager holds server data for this product. UpdateData uses it to
		// choose between server counts and the table's constraint values.
		result = SingletonMono<Managers>.I.ShopMgr.isShopItem(pInfo.ProductIndex); 
		
        title = transform.FindChild("itemName").gameObject;
        desc = transform.FindChild("itemDesc").gameObject;
     
        if (_tab != EUtil.ShopTab.RandomBox)
        {
		    transform.FindChild("itemImg").gameObject.GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.shopimage, pInfo.Icon);
		    // Free aspect lets MakePixelPerfect apply the texture's native size. BasedOnWidth then
		    // ties height to width, so setting the width to 112 keeps the ratio: a 224x160 texture
		    // ends up 112x80.
		    transform.FindChild("itemImg").gameObject.GetComponent<UITexture>().keepAspectRatio = UIWidget.AspectRatioSource.Free;
		    transform.FindChild("itemImg").gameObject.GetComponent<UITexture>().MakePixelPerfect();
		    transform.FindChild("itemImg").gameObject.GetComponent<UITexture>().keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		    transform.FindChild("itemImg").gameObject.GetComponent<UITexture>().width = 112;
        }

        title.GetComponent<UILabel>().text = LangData.Get(pInfo.Name);  
		desc.GetComponent<UILabel>().text =  LangData.Get(pInfo.Desc0);

        string[] unitSplito = { "|" };
        string[] unitSplitDot = { ":" };

        // Reward rows are built only when the localized Desc1 text contains ':'. Entries are
        // separated by '|' and each has the form icon:label; for example "7:x3|9:x1" gives two
        // rows with icons "7" and "9" and labels "x3" and "x1". Every entry needs a ':' because
        // its second part is read by index.
        if (LangData.Get(pInfo.Desc1).Contains(":"))
        {
            string[] unitSplit = LangData.Get(pInfo.Desc1).Split(unitSplito, StringSplitOptions.None);
            for (int i = 0; i < unitSplit.Length; i++)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIShopSpecialItem") as GameObject, Vector3.zero, Quaternion.identity);

                // The row is parented first, so the local position and scale reset below are
                // measured in the table's space.
                go.transform.SetParent(itemContentTable.transform);
                string[] unitSplitAgain = unitSplit[i].Split(unitSplitDot, StringSplitOptions.None);
                go.transform.localPosition = Vector3.zero; 
                go.transform.localScale = Vector3.one;
                go.transform.FindChild("itemImg").GetComponent<UITexture>().mainTexture = GetIcon(unitSplitAgain[0]);
                go.transform.FindChild("label2").GetComponent<UILabel>().text = unitSplitAgain[1];
            }
            // Lays out the rows just added; otherwise they would all stay at the table's origin.
            itemContentTable.GetComponent<UITable>().Reposition();
        }

        UpdateData(result, gameObject, pInfo);
    }
 	
    /// <summary>
    /// Reward icons come from the reward icon bundle, not from the shop image bundle used for the
    /// product picture.
    /// </summary>
    UnityEngine.Texture GetIcon(string tIconImage)
 	{ 
		return  SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage,tIconImage); 
	}

    public void OnBtnClick()
    {
        // Dispatches on the clicked button's object name, so the prefab's button names must match
        // these strings exactly.
        if (UIButton.current.name.Equals("buy_btn"))
        {
            BuyItem();

		}
        else if (UIButton.current.name.Equals("close_btn"))
        {
            if (UIShop.GetActive())
            {
                CFunc.GetUICM().backButton.SetActive(true);
            }
            SetActive(false);
        }

    }
    
	

    /// <summary>
    /// Sets up the buy button: currency icon or text label, price text and colour, and whether the
    /// button is enabled. isServerDataCheck tells whether the ShopItem from the shop manager holds
    /// data; its fields are read only on that path.
    /// </summary>
    void UpdateData(bool isServerDataCheck, GameObject go, ProductData.ProductDataInfo GetIcon)
    {
        ShopManager.ShopItem item = SingletonMono<Managers>.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

        Transform tr = go.transform.FindChild("buy_btn");
        Transform tex = tr.transform.FindChild("Texture");
        Transform texLabel = tr.transform.FindChild("TextureLabel");
        Transform count = tr.transform.FindChild("Count");

        ProductData.ProductPriceInfo? priceInfo = ProductData.GetProductPrice(pInfo.ProductIndex, EUtil.MarketType.PlayStore);

        // Without a PlayStore price the method returns before changing the button, which keeps the
        // prefab's defaults.
        if (priceInfo == null)
        {
            Debug.Log("Price Info is NULL " + pInfo.ProductIndex);
            return;
        }

        ProductData.ProductPriceInfo info = (ProductData.ProductPriceInfo)priceInfo;
       
        // Money types other than the four cases below leave the icon and label as the prefab has
        // them.
        switch (info.MoneyType)
        {
            case EUtil.MoneyType.Gold:
                tex.gameObject.SetActive(true);
                texLabel.gameObject.SetActive(false);

                UnityEngine.Texture GoldIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "0");
                tex.GetComponent<UITexture>().mainTexture = GoldIcon;
                count.GetComponent<UILabel>().color = new Color(227f / 255f, 164f / 255f, 0f);
                tex.GetComponent<UITexture>().MakePixelPerfect();
		        // MakePixelPerfect sets the native size first, and the 0.6 transform scale then
		        // shrinks the icon.
		        tex.localScale = new Vector3(0.6f , 0.6f , 1f);
                break;

            case EUtil.MoneyType.Jalsanix:
                tex.gameObject.SetActive(true);
                texLabel.gameObject.SetActive(false);

                UnityEngine.Texture JalsanixIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "1");
                tex.GetComponent<UITexture>().mainTexture = JalsanixIcon;
                count.GetComponent<UILabel>().color = new Color(0 / 255f, 128f / 255f, 255f / 255f);
                tex.GetComponent<UITexture>().MakePixelPerfect();
		        tex.localScale = new Vector3(0.6f , 0.6f , 1f);
                break;

            case EUtil.MoneyType.FriendShipPoint:
                tex.gameObject.SetActive(true);
                texLabel.gameObject.SetActive(false);

                UnityEngine.Texture heartIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "103");
                tex.GetComponent<UITexture>().mainTexture = heartIcon;
                tex.GetComponent<UITexture>().MakePixelPerfect();
		        tex.localScale = new Vector3(0.6f , 0.6f , 1f);
                break;
             
            // Cash prices show a text label instead of an icon. The label holds the store's
            // currency code, or "BUY" when there is no market item or its code is empty or "NONE".
            case EUtil.MoneyType.Cash:

                tex.gameObject.SetActive(false);
                texLabel.gameObject.SetActive(true);

                Soomla.Store.MarketItem shopProduct = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(pInfo.Product_ID);
                if (shopProduct != null)
                {
                    if (shopProduct.MarketCurrencyCode.Equals(string.Empty) || shopProduct.MarketCurrencyCode.Equals("NONE"))
                    {
                        texLabel.GetComponent<UILabel>().text = "BUY";
                    }
                    else
                    {
                        texLabel.GetComponent<UILabel>().text = shopProduct.MarketCurrencyCode;
                    }
                }
                else
                {
                    texLabel.GetComponent<UILabel>().text = "BUY";
                }
                break;
                
        }

        Soomla.Store.MarketItem shopProductTwo;
        // Cash uses the store's formatted price string, and the other currencies format SellPrice
        // through CFunc.T.
        if (info.MoneyType == EUtil.MoneyType.Cash)
        {
            shopProductTwo = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(pInfo.Product_ID);
            if (shopProductTwo != null)
            {
                count.GetComponent<UILabel>().text = shopProductTwo.MarketPriceAndCurrency;
            }
            else
            {
                count.GetComponent<UILabel>().text = "NULL DATA!!";
            }

        }
        else
        {
            count.GetComponent<UILabel>().text = CFunc.T((int)info.SellPrice);
        }

        UIButton btn = tr.GetComponent<UIButton>();

        // Gift and Gift_Everyday are handled the same way. With no server data, or with
        // FreeRemainTime at 0 or below, the icon is hidden and the price is replaced by yellow
        // localized text. While FreeRemainTime is positive, the icon and the plain SellPrice are
        // shown.
        if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Gift)
        {
            if (isServerDataCheck == false)
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(false);
                count.GetComponent<UILabel>().color = Color.yellow;
                count.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else if (item.FreeRemainTime > 0)
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(true);
                count.GetComponent<UILabel>().text = info.SellPrice.ToString();     
            }
            else
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(false);
                count.GetComponent<UILabel>().color = Color.yellow;
                count.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
        }
        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Gift_Everyday)
        {
            if (isServerDataCheck == false)
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(false);
                count.GetComponent<UILabel>().color = Color.yellow;
                count.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else if (item.FreeRemainTime > 0)
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(true);
                count.GetComponent<UILabel>().text = info.SellPrice.ToString();
            }
            else
            {
                tr.transform.FindChild("Texture").gameObject.SetActive(false);
                count.GetComponent<UILabel>().color = Color.yellow;
                count.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
        }
        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.TimeLimit)
        {
            // TimeLimit enables the button when there is no server data or ResetRemainTime is
            // negative, and disables it while ResetRemainTime is 0 or more.
            if (isServerDataCheck == false)
            {        
                    btn.isEnabled = true;
            }
            else if(item.ResetRemainTime <0)
            {
                    btn.isEnabled = true;
            }
            else
            {
                btn.isEnabled = false;
            }
        }
        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Everyday)
        {

            // Everyday starts from the server's RemainBuyCount, but a negative ResetRemainTime
            // replaces it with the full ConstraintValues. For example, RemainBuyCount 0 with
            // ResetRemainTime -1 still enables the button.
            int remainCount = 0;
            if (isServerDataCheck == true)
            {
                remainCount = item.RemainBuyCount;
                if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Everyday && item.ResetRemainTime < 0)
                {
                    remainCount = pInfo.ConstraintValues;
                }
            }
            else
                remainCount = pInfo.ConstraintValues;

            if (remainCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }
        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.OneTimeOnly)
        {
            // OneTimeOnly and CountLimit use the server count, or ConstraintValues when there is
            // no server data, and disable the button at 0 or below. Other constraint types leave
            // the enabled state unchanged.
            int remainCount = 0;
            if (isServerDataCheck == true)
                remainCount = item.RemainBuyCount;
            else
                remainCount = pInfo.ConstraintValues;

            if (remainCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }

        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.CountLimit)
        {

            int remainCount = 0;
            if (isServerDataCheck == true)
                remainCount = item.RemainBuyCount;
            else
                remainCount = pInfo.ConstraintValues;

            if (remainCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }
    }


 	/// <summary>
 	/// Runs from the buy button. priceInfo must have a value, because casting an empty nullable
 	/// throws InvalidOperationException.
 	/// </summary>
 	public void BuyItem()
 	{
        ProductData.ProductPriceInfo info;
        ProductData.ProductPriceInfo? priceInfo = ProductData.GetProductPrice(pINdex, EUtil.MarketType.PlayStore);  
        info = (ProductData.ProductPriceInfo)priceInfo;

        ShopManager.ShopItem item = SingletonMono<Managers>.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

        bool isServerItem = false;
        isServerItem = SingletonMono<Managers>.I.ShopMgr.isShopItem(pInfo.ProductIndex);

        // Matches UpdateData: a Gift-type product is free to claim when there is no server data or
        // FreeRemainTime is 0 or below.
        bool setFreeItem = false;
        string itemName = string.Format("[33FF99]{0}\n[FFFFFF]{1}", LangData.Get(pInfo.Name), LangData.Get("Text_742"));
       
        if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Gift)
        {
            if (isServerItem == true)
            {
                if (item.FreeRemainTime <= 0)
                {
                   setFreeItem = true; 
                }
            }
            else
            {
                setFreeItem = true; 
            }
        }
        else if (pInfo.ConstraintType == (int)EUtil.ConstraintType.Gift_Everyday)
        {
            if (isServerItem == true)
            {
                if (item.FreeRemainTime <= 0)
                {
                    setFreeItem = true; 
                }
            }
            else
            {
                setFreeItem = true; 
            }
        }

        // Free claims skip the balance checks. A Product_ID other than "-1" goes through the shop
        // manager's RequestBuy. "-1" goes through the web layer instead, with a second argument of
        // 1 for the RandomBox tab and 0 otherwise.
        if (setFreeItem == true)
        {
            if (!pInfo.Product_ID.Equals("-1"))
            {
                Debug.Log("One SetItemClick ==> " + pINdex);
                SingletonMono<Managers>.I.ShopMgr.RequestBuy(pINdex.ToString());
                // Because this closes the popup first, the final SetActive(false) finds no
                // instance and does nothing.
                SetActive(false);
            }
            else
            {
                SingletonMono<Managers>.I.ShopMgr.CommonShop = true;
                if (_tab == EUtil.ShopTab.RandomBox)
                {
                    SingletonMono<Managers>.I.Web.SendBuyProduct(pINdex, 1 , 0);
                }
                else
                {
                    SingletonMono<Managers>.I.Web.SendBuyProduct(pINdex, 0 , 0);
                }
            }
        }
        else if (info.MoneyType == EUtil.MoneyType.Gold && info.SellPrice > SingletonMono<Managers>.I.UserInfo.Gold)
        {
            // Each currency check compares SellPrice with the user's balance; for example, price
            // 500 with 300 gold shows this prompt instead of buying. The Gold and Jalsanix
            // callbacks switch the shop to the matching tab before closing.
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_1173"),
                delegate (bool result)
                {
                    CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                    SetActive(false);
                }, string.Empty, string.Empty, string.Empty);
        }
        else if (info.MoneyType == EUtil.MoneyType.Jalsanix && info.SellPrice > SingletonMono<Managers>.I.UserInfo.Jalsanix)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_474"),
                delegate (bool result)
                {
                    CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                    SetActive(false);
                }, string.Empty, string.Empty, string.Empty);
        }
        else if (info.MoneyType == EUtil.MoneyType.FriendShipPoint && info.SellPrice > SingletonMono<Managers>.I.UserInfo.FriendShipPoint)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_748"),
                delegate (bool result)
                {
                    // A friendship point shortage only closes this popup.
                    SetActive(false);
                }, string.Empty, string.Empty, string.Empty);
        }
        else if (pInfo.ProductType == (int)EUtil.ShopItemType.CharNickChange)
        {
            // Nickname change products open their own popup with the product index and price
            // instead of buying here.
            UINickPopup.SetActive(true, info.ProductIndex, info.SellPrice);
        }
        else
        {
            if (!pInfo.Product_ID.Equals("-1"))
            {
                Debug.Log("Two SetItemClick ==> " + pINdex);
                SingletonMono<Managers>.I.ShopMgr.RequestBuy(pINdex.ToString());
            }
            else
            {
                SingletonMono<Managers>.I.ShopMgr.CommonShop = true;
                if (_tab == EUtil.ShopTab.RandomBox)
                {
                    SingletonMono<Managers>.I.Web.SendBuyProduct(pINdex, 1 , 0);
                }
                else
                {
                    SingletonMono<Managers>.I.Web.SendBuyProduct(pINdex, 0 , 0);
                }
            }

        }

        // Runs after every branch, so this popup closes even while a prompt or the nickname popup
        // is still showing. The prompt callbacks' SetActive(false) then acts only on an instance
        // opened in the meantime.
        if (UIShop.GetActive())
        {
            CFunc.GetUICM().backButton.SetActive(true);
        }
        SetActive(false);

    }
}
