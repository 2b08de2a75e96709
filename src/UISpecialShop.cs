/*
 * Shows a tabbed shop window that lists the products of one category at a time and lets the player
 * buy them. A static accessor builds the window from a prefab on demand. SetActive chooses the
 * starting tab, and Start then builds the rows, asks the server for the limited-product list and
 * starts a once-per-second timer. Each row is a prefab instance named after its product index, and
 * CheckGrid, DataUpdate and both click handlers find rows again by that name. UpdateData fills
 * each row's price, buy button and limit text from static product data and the shop manager's
 * per-item server state, and the timer counts that state down and refreshes affected rows.
 */
using EUtil;
using Soomla.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISpecialShop : MonoBehaviour {

	/// <summary>
	/// Set only in OnEnable and cleared in OnDisable, so it is non-null while an instance is
	/// enabled; the Inst getter and the static helpers read it.
	/// </summary>
	private static UISpecialShop s_inst;

    /// <summary>
    /// Local position given to the product image of the row for product index 507 in SetItem.
    /// </summary>
    private Vector3 vPosTwo = new Vector3(-129f, -1f, 0f);

    public Transform tTop;
    /// <summary>
    /// Tab buttons; OnBtnClick tells them apart by object name, and ChangeTab disables the one that
    /// is selected.
    /// </summary>
    public UIButton Tab1;
    public UIButton Tab2;
    public UIButton Tab3;

    /// <summary>
    /// Found in Start under tTop; DataUpdate treats a null value as the rows not being built yet.
    /// </summary>
    private UIPanel scrollView;
    private UIGrid grid;
    /// <summary>
    /// Category whose products are listed. SetActive writes it before Start runs, ChangeTab and
    /// SetScrollView read it, and SetItemClick hands it to the UI manager when a purchase is
    /// confirmed.
    /// </summary>
    private ShopTab _tab = ShopTab.DuelCoin;
    private static Action<bool> bna;
    private static Action<bool> bnb;
    private static Action<bool> bnc;
    private static Action<bool> bnd;

	#region Static Functions

	/// <summary>
	/// Creates the window from the UI/UISpecialShop prefab when no instance is enabled and attaches
	/// it under the UI. The getter does not assign s_inst itself: Unity runs OnEnable during
	/// Instantiate for an active prefab, and OnEnable sets s_inst, so the returned value depends on
	/// that callback having run.
	/// </summary>
	static UISpecialShop Inst {
		get {
			if (s_inst == null) {
				GameObject templateobj = Instantiate(Resources.Load("UI/UISpecialShop", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

				templateobj.name = "UISpecialShop";
				CFunc.UIChildAttach(templateobj);

				// Reset after attaching so the window sits at its parent's origin at unit scale.
				templateobj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				templateobj.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}
	
	void OnEnable()
    {
        // Registers this object as the shared instance that Inst returns right after instantiating
        // the prefab.
        s_inst = this;
    }

    /// <summary>
    /// Runs when the window is hidden or destroyed. It stops the per-second timer, restores the top
    /// bar flags that ChangeTab changed, clears the static instance so the next Inst call builds a
    /// new window, and frees assets that are no longer referenced.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke("OnUpdateTime");
        CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// False when no instance is enabled; otherwise reports the window object's own active flag.
    /// </summary>
    public static bool GetActive() {
		if (s_inst == null) {
			return false;
		}

		return s_inst.gameObject.activeSelf;
	}

	public void ActiveEnable(bool b) {

		gameObject.SetActive(b);
	}

	/// <summary>
	/// Opening goes through Inst, which builds the window if needed, and sets the tab before Start
	/// runs on a later frame, so Start opens on that tab. If the window already exists, only _tab
	/// changes, and the rows stay as they are until a tab change rebuilds them. Closing deactivates
	/// the object, which runs OnDisable, and then destroys it; with no instance it does nothing.
	/// </summary>
	public static void SetActive(bool bActive, ShopTab tab) {
		UISpecialShop cs = null;

		if (bActive) {
			cs = Inst;
            cs._tab = tab;
		} else {
			cs = s_inst;

			if (cs) {
				if (cs.gameObject.activeSelf) {
					cs.gameObject.SetActive (false);	
				}
				Destroy (cs.gameObject);
			}
		}
	}

	/// <summary>
	/// Returns the enabled instance without creating one, unlike Inst.
	/// </summary>
	public static UISpecialShop GetInst() {
		return s_inst;
	}

    #endregion


    // Use this for initialization
    void Start () {
        // The scroll panel and grid must be found before ChangeTab, because the row-building
        // coroutine it starts uses both.
        scrollView = tTop.FindChild("ScrollView").GetComponent<UIPanel>();
        grid = scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();

        // Ticks the server countdowns once a second, starting after one second; OnDisable cancels
        // it.
        InvokeRepeating("OnUpdateTime", 1f, 1f);

        // Turns on the loading indicator and asks the server for the limited-product list.
        CFunc.Loading(true);
        SingletonMono<Managers>.I.Web.SendLimitProductList();

        InitString();

        ChangeTab(_tab);
    }

    // Update is called once per frame
    void Update () {
	
	}

    private void InitString()
    {
        // Labels the three tabs in the current language once at start.
        Tab1.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_566");
        Tab2.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_568");
        Tab3.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
    }

    /// <summary>
    /// Shared click handler for the three tabs. It matches the clicked button's object name, so
    /// renaming a tab object stops that tab from responding.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("Tab1"))
        {
            ChangeTab(ShopTab.DuelCoin);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab2"))
        {
            ChangeTab(ShopTab.RaidCoin);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab3"))
        {
            ChangeTab(ShopTab.StickerGacya);
        }
    }

    private void ChangeTab(ShopTab tab)
    {
        _tab = tab;

        // The selected tab's button is disabled so it cannot be clicked again, and the other two
        // are enabled.
        Tab1.isEnabled = tab == ShopTab.DuelCoin ? false : true;
        Tab2.isEnabled = tab == ShopTab.RaidCoin ? false : true;
        Tab3.isEnabled = tab == ShopTab.StickerGacya ? false : true;

        // Each category passes its own set of flags to the top bar; OnDisable restores the same
        // set that StickerGacya uses.
        switch (tab)
        {
            case ShopTab.DuelCoin:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, true, false);
                break;
            case ShopTab.RaidCoin:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, true, false, false);
                break;
            case ShopTab.StickerGacya:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
                break;
        }

        // Rows are built in a coroutine so they can appear one after another instead of all in one
        // frame.
        StartCoroutine(SetScrollView());
    }
    
    //내용 세팅
    private IEnumerator SetScrollView()
    {
        // Rows are removed with DestroyImmediate, walking from the last child down so the
        // remaining indices stay valid. A deferred Destroy would keep the old rows in the grid
        // until the end of the frame, and CheckGrid would then find their names and skip re-adding
        // those products.
        for (int i = grid.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(grid.transform.GetChild(i).gameObject);
        }

        int itotalCnt = 0;

        for (int i = 0; i < ProductData.ProductDataInfos.Count; i++)
        {
            ProductData.ProductDataInfo pInfo = ProductData.ProductDataInfos[i];

            // A product is listed when it belongs to the current tab, has a sale status above zero
            // and has no row yet. The name check keeps a product index that appears twice in the
            // product list from getting two rows.
            if (pInfo.ShopCategory == _tab && pInfo.SaleStatus > 0 && CheckGrid(pInfo.ProductIndex.ToString()))
            {
                SetItem(grid, pInfo);
                
                // Layout and scroll position are reset after every added row, and then the
                // coroutine waits 0.05 seconds, so a tab with eight products takes about 0.4
                // seconds to fill.
                grid.Reposition();

                scrollView.GetComponent<UIScrollView>().ResetPosition();
                scrollView.Refresh();

                yield return new WaitForSeconds(0.05f);
                itotalCnt++;
            }
        }


        // The empty-list message shows only when no product passed the filter; otherwise the label
        // is cleared.
        if (itotalCnt == 0)
        {
            tTop.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1153");
        }
        else
        {
            tTop.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Returns false when a grid child already has the given name and true otherwise; an empty grid
    /// gives true.
    /// </summary>
    private bool CheckGrid(string name)
    {
        for (int a = 0; a < grid.transform.childCount; a++)
        {
            if (grid.transform.GetChild(a).gameObject.name.Equals(name))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Every second, each shop item's free and reset countdowns drop by one while they are above
    /// zero. A countdown at zero stays at zero and causes no refresh. Only a negative value is set
    /// to zero and, for DuelCoin or RaidCoin products, refreshes that product's row through
    /// DataUpdate. For example, FreeRemainTime 2 becomes 1, then 0, and then stops changing.
    /// </summary>
    void OnUpdateTime()
    {
        for (int i = 0; i < SingletonMono<Managers>.I.ShopMgr.ShopItems.Count; i++)
        {
            if (SingletonMono<Managers>.I.ShopMgr.ShopItems[i].FreeRemainTime > 0)
            {
                SingletonMono<Managers>.I.ShopMgr.ShopItems[i].FreeRemainTime--;
            }
            else if (SingletonMono<Managers>.I.ShopMgr.ShopItems[i].FreeRemainTime < 0)
            {
                SingletonMono<Managers>.I.ShopMgr.ShopItems[i].FreeRemainTime = 0;

                // Items with no matching product data are not refreshed.
                ProductData.ProductDataInfo? productInfo = ProductData.GetProduct(SingletonMono<Managers>.I.ShopMgr.ShopItems[i].Index);

                if (productInfo != null)
                {
                    if (productInfo.Value.ShopCategory == ShopTab.DuelCoin || productInfo.Value.ShopCategory == ShopTab.RaidCoin)
                    {
                        DataUpdate(SingletonMono<Managers>.I.ShopMgr.ShopItems[i].Index);
                    }
                }
            }

            if (SingletonMono<Managers>.I.ShopMgr.ShopItems[i].ResetRemainTime > 0)
            {
                SingletonMono<Managers>.I.ShopMgr.ShopItems[i].ResetRemainTime--;
            }
            else if (SingletonMono<Managers>.I.ShopMgr.ShopItems[i].ResetRemainTime < 0)
            {
                SingletonMono<Managers>.I.ShopMgr.ShopItems[i].ResetRemainTime = 0;

                ProductData.ProductDataInfo? productInfo = ProductData.GetProduct(SingletonMono<Managers>.I.ShopMgr.ShopItems[i].Index);

                if (productInfo != null)
                {
                    if (productInfo.Value.ShopCategory == ShopTab.DuelCoin || productInfo.Value.ShopCategory == ShopTab.RaidCoin)
                    {
                        DataUpdate(SingletonMono<Managers>.I.ShopMgr.ShopItems[i].Index);
                    }
                }
            }
        }
    }

    //아이템 세팅
    private void SetItem(UIGrid grid, ProductData.ProductDataInfo pInfo)
    {
        //서버 데이터를 받은 컨텐츠인지 체크
        bool isServerDataCheck = false;

        //서버 데이터 체크
        if (SingletonMono<Managers>.I.ShopMgr.isShopItem(pInfo.ProductIndex))
        {
            // Records whether the shop manager holds server state for this product; UpdateData
            // uses this to choose between server counts and the product's own defaults.
            isServerDataCheck = true;
        }

        ShopManager.ShopItem serverData = SingletonMono<Managers>.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

        // Builds one row from the item prefab. The row is named after the product index, and
        // DataUpdate, CheckGrid and SetItemClick find rows by this name, so it has to stay the
        // plain index string.
        GameObject templateobj = Instantiate(Resources.Load("UI/UISpecialShopItem")) as GameObject;

        templateobj.name = pInfo.ProductIndex.ToString();

        //Left
        Transform t_Left = templateobj.transform.FindChild("Left");

        //Right
        Transform t_Right = templateobj.transform.FindChild("Right");

        // Parenting to the grid and then resetting position and scale leaves placement to the
        // grid's Reposition call.
        templateobj.transform.parent = grid.transform;
        templateobj.transform.localPosition = Vector3.zero;
        templateobj.transform.localScale = Vector3.one;

        t_Right.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(pInfo.Name);
        t_Right.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(pInfo.Desc0);
        // Only the name shows at first; SetDescClick swaps between the name and the description.
        t_Right.FindChild("Desc").gameObject.SetActive(false);

        // Rows for product type 401 get their image in UpdateData from mob data instead of from
        // the shop image bundle.
        if (pInfo.ProductType != 401)
        {
            Texture _Texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.shopimage, pInfo.Icon);

            t_Left.FindChild("Image").GetComponent<UITexture>().mainTexture = _Texture;
            t_Left.FindChild("Image").GetComponent<UITexture>().MakePixelPerfect();
        }

        if (pInfo.ProductIndex == 507)
        {            
            t_Left.FindChild("Image").localPosition = vPosTwo;
        }

        t_Left.FindChild("bg0").GetComponent<UISprite>().spriteName = "shop_item_back01";

        // Price, button and limit display come from the same routine that DataUpdate reuses, so a
        // new row and a refreshed row are filled the same way.
        UpdateData(isServerDataCheck, templateobj, pInfo);

        //기간제 텍스트
        Transform tTimeText = t_Right.FindChild("t");

        //판매 기간일 때 이미지 보여 줌.
        if (pInfo.SaleStatus == 2)
        {
            // Sale status 2 shows the time left until the sale ends. Status 1 hides it, and any
            // other value leaves the prefab's default.
            tTimeText.gameObject.SetActive(true);

            // The end date string is parsed with the current culture's date rules, and the
            // difference is taken against the time manager's Now.
            DateTime endDate = Convert.ToDateTime(pInfo.EndSales);

            DateTime currentDate = SingletonMono<Managers>.I.TimeEvent.Now;
            
            TimeSpan diff = endDate - currentDate;

            int day = diff.Days;
            int hours = diff.Hours;
            int mins = diff.Minutes;

            UILabel timeLabel = tTimeText.FindChild("timeLabel").GetComponent<UILabel>();

            string strCashTime = string.Empty;

            // With a whole day or more left, only days and hours show: 2 days 5 hours 30 minutes
            // gives "2", the day text, a space, "5" and the hour text. Under a day, hours and
            // minutes go into the Text_962 format, so 5 hours 30 minutes passes 5 and 30.
            if (day > 0)
            {
                strCashTime = day + LangData.Get("Text_808") + " " + hours + LangData.Get("Text_809");
            }
            else
            {
                strCashTime = string.Format(LangData.Get("Text_962"), hours, mins);
            }

            timeLabel.text = LangData.Get("Text_747") + " : " + strCashTime;
        }
        else if (pInfo.SaleStatus == 1)
        {
            tTimeText.gameObject.SetActive(false);
        }

        Transform tTitle = t_Left.FindChild("tt");

        // The title tag on the left shows Desc1 only when DecoType is 1; otherwise it is hidden.
        if (pInfo.DecoType == 1)
        {
            UILabel label = tTitle.FindChild("title").GetComponent<UILabel>();

            label.text = LangData.Get(pInfo.Desc1);
        }
        else
        {
            tTitle.gameObject.SetActive(false);
        }
    }

    //한정판매 아이템 구매 수 업데이트
    public void DataUpdate(int index)
    {
        // Refreshes the row whose name matches the product index by reusing UpdateData. The
        // scrollView check skips the work before Start has found the grid.
        if (scrollView)
        {
            foreach (Transform row in grid.transform)
            {
                if (row.gameObject.name.Equals(index.ToString()))
                {
                    //미리 서버에서 데이터가 들어 있는 컨텐츠인지 체크
                    bool isServerDataCheck = false;

                    //서버 데이터 체크
                    ProductData.ProductDataInfo pInfo = ProductData.GetProduct(index).Value;

                    if (SingletonMono<Managers>.I.ShopMgr.isShopItem(pInfo.ProductIndex))
                    {
                        isServerDataCheck = true;
                    }

                    ShopManager.ShopItem serverData = SingletonMono<Managers>.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

                    UpdateData(isServerDataCheck, row.gameObject, pInfo);
                }
            }
        }
    }

    /// <summary>
    /// Fills a row's buy button, price and limit text. The money-type switch sets the price first,
    /// and the constraint branches below can overwrite that price text and the icon, so the order
    /// of the two matters.
    /// </summary>
    private void UpdateData(bool isServerDataCheck, GameObject go, ProductData.ProductDataInfo pInfo)
    {

        ShopManager.ShopItem serverData = SingletonMono<Managers>.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

        //Left
        Transform t_Left = go.transform.FindChild("Left");
           
        //Right
        Transform t_Right = go.transform.FindChild("Right");

        //구매 버튼
        UIButton btn = t_Right.FindChild("BuyBtn").GetComponent<UIButton>();

        //아이콘
        Transform iconT = btn.transform.FindChild("Icon");
        Transform iconL = btn.transform.FindChild("IconLabel");
        Transform price = btn.transform.FindChild("Price");

        //가격 가져오기
        ProductData.ProductPriceInfo productPriceInfo = ProductData.GetProductPrice(pInfo.ProductIndex, MarketType.PlayStore).Value;

        MoneyType eMoneyType = productPriceInfo.MoneyType;

        // Each coin type loads its icon from the reward icon bundle, scales it to 0.6 and colours
        // the price. Cash shows the store's currency code and localized price instead. Money types
        // without a case here leave the button as the prefab or an earlier update set it.
        switch (eMoneyType)
        {
            case MoneyType.DuelCoin:
                iconL.gameObject.SetActive(false);
                Texture iconCoin = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.rewardiconimage, "106");
                iconT.GetComponent<UITexture>().mainTexture = iconCoin;
                iconT.GetComponent<UITexture>().MakePixelPerfect();
                iconT.localScale = new Vector3(0.6f, 0.6f, 1f);
                price.GetComponent<UILabel>().color = new Color(0.8901961f, 0.6431373f, 0);
                price.GetComponent<UILabel>().text = CFunc.T((int)productPriceInfo.SellPrice);
                break;
            case MoneyType.RaidCoin:
                iconL.gameObject.SetActive(false);
                Texture iconRC = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.rewardiconimage, "108");
                iconT.GetComponent<UITexture>().mainTexture = iconRC;
                iconT.GetComponent<UITexture>().MakePixelPerfect();
                iconT.localScale = new Vector3(0.6f, 0.6f, 1f);
                price.GetComponent<UILabel>().color = new Color(1, 0, 0.8901961f);
                price.GetComponent<UILabel>().text = CFunc.T((int)productPriceInfo.SellPrice);
                // RaidCoin rows hide the card overlay here; the product-type branch below can
                // change it again.
                t_Left.FindChild("UICardItem").gameObject.SetActive(false);
                break;
            case MoneyType.Jalsanix:
                iconT.gameObject.SetActive(true);
                iconL.gameObject.SetActive(false);
                Texture iconJalsanix = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.rewardiconimage, "1");
                iconT.GetComponent<UITexture>().mainTexture = iconJalsanix;
                iconT.GetComponent<UITexture>().MakePixelPerfect();
                iconT.localScale = new Vector3(0.6f, 0.6f, 1f);
                price.GetComponent<UILabel>().color = new Color(0, 0.5019608f, 1);                
                price.GetComponent<UILabel>().text = CFunc.T((int)productPriceInfo.SellPrice);
                break;
            case MoneyType.Cash:
                iconT.gameObject.SetActive(false);
                iconL.gameObject.SetActive(true);

                MarketItem marketItem = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(pInfo.Product_ID);

                if (marketItem != null)
                {
                    // With an empty or "NONE" currency code, the label falls back to "BUY"; with
                    // no market item at all, the price reads "NULL DATA!!".
                    if (marketItem.MarketCurrencyCode.Equals(string.Empty) || marketItem.MarketCurrencyCode.Equals("NONE"))
                    {
                        iconL.GetComponent<UILabel>().text = "BUY";
                    }
                    else
                    {
                        iconL.GetComponent<UILabel>().text = marketItem.MarketCurrencyCode;
                    }

                    price.GetComponent<UILabel>().text = marketItem.MarketPriceAndCurrency;
                }
                else
                {
                    iconL.GetComponent<UILabel>().text = "BUY";
                    price.GetComponent<UILabel>().text = "NULL DATA!!";
                }
                break;
        }


        //몬스터 조각

        if (pInfo.ProductType == 401)
        {
            // For product type 401, RefIndex leads to training data and from there to a mob. The
            // row then shows that mob's piece image, plus a card overlay with the mob icon and
            // property sprite. Other types show the shop icon and hide the overlay.
            TrainingProductionData.TrainingProductionInfo? trainingProductionInfo = TrainingProductionData.I.GetTrainingProductionPieceIndexInfo(pInfo.RefIndex);

            if (!trainingProductionInfo.HasValue)
            {
                Debug.LogError("pInfo.RefIndex : " + pInfo.RefIndex);
            }

            MobData.MobInfo mobInfo = MobData.I.GetMobInfo(trainingProductionInfo.Value.MobIndex).Value;
            Texture ResourceTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.pieceimage, "Piece_" + mobInfo.Index);
            t_Left.FindChild("Image").GetComponent<UITexture>().mainTexture = ResourceTexture;
            t_Left.FindChild("UICardItem").gameObject.SetActive(true);

            Texture Texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.monimage, "Mon" + mobInfo.Icon);
            t_Left.FindChild("UICardItem").FindChild("cardimg").GetComponent<UITexture>().mainTexture = Texture;
            t_Left.FindChild("UICardItem").FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfo.eProperty);
        }
        else
        {
            Texture ResourceTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.shopimage, pInfo.Icon);
            t_Left.FindChild("Image").GetComponent<UITexture>().mainTexture = ResourceTexture;
            t_Left.FindChild("Image").GetComponent<UITexture>().MakePixelPerfect();
            t_Left.FindChild("UICardItem").gameObject.SetActive(false);
        }

        //구매 버튼
        EventDelegate ed = new EventDelegate();
        // Clearing first matters because DataUpdate runs this routine again on the same row;
        // without it, each refresh would add one more buy handler. The handler is bound by method
        // name, so renaming SetItemClick breaks it.
        btn.onClick.Clear();
        ed.Set(this, "SetItemClick");
        btn.onClick.Add(ed);

        //설명보기
        Transform t_Btn = t_Right.FindChild("DescBtn");
        UIButton btn_Desc = t_Btn.GetComponent<UIButton>();

        // Cleared for the same reason as the buy button; SetDescClick is also bound by name.
        btn_Desc.onClick.Clear();
        EventDelegate ed2 = new EventDelegate();
        ed2.Set(this, "SetDescClick");
        btn_Desc.onClick.Add(ed2);

        if (pInfo.ConstraintType == 1)
        {
            // Constraint types 1 and 2 hide the limit text. They show the icon and the price only
            // while the server's FreeRemainTime is above zero; with no server state, or a time of
            // zero or below, the icon hides and the price label shows Text_846 instead.
            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            t_Left.FindChild("Limitbg").gameObject.SetActive(false);

            if (isServerDataCheck == false)
            {
                btn.transform.FindChild("Icon").gameObject.SetActive(false);
                price.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else
            {
                if (serverData.FreeRemainTime > 0)
                {
                    btn.transform.FindChild("Icon").gameObject.SetActive(true);
                    price.GetComponent<UILabel>().text = productPriceInfo.SellPrice.ToString();
                }
                else
                {
                    btn.transform.FindChild("Icon").gameObject.SetActive(false);
                    price.GetComponent<UILabel>().text = LangData.Get("Text_846");
                }
            }            
        }
        else if (pInfo.ConstraintType == 2)
        {
            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            t_Left.FindChild("Limitbg").gameObject.SetActive(false);

            if (isServerDataCheck == false)
            {
                btn.transform.FindChild("Icon").gameObject.SetActive(false);
                price.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else
            {
                if (serverData.FreeRemainTime > 0)
                {
                    btn.transform.FindChild("Icon").gameObject.SetActive(true);
                    price.GetComponent<UILabel>().text = productPriceInfo.SellPrice.ToString();
                }
                else
                {
                    btn.transform.FindChild("Icon").gameObject.SetActive(false);
                    price.GetComponent<UILabel>().text = LangData.Get("Text_846");
                }
            }
        }
        else if (pInfo.ConstraintType == 70)
        {
            // Type 70 shows a limit tag and enables buying when there is no server state or its
            // ResetRemainTime is negative.
            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = LangData.Get("Text_666");
            t_Left.FindChild("Limitbg").gameObject.SetActive(true);

            if (isServerDataCheck == false)
            {
                btn.isEnabled = true;
            }
            else
            {
                if (serverData.ResetRemainTime < 0)
                {
                    btn.isEnabled = true;
                }
                else
                {
                    btn.isEnabled = false;
                }
            }            
        }
        else if (pInfo.ConstraintType == 10)
        {
            // Type 10 shows a count per reset cycle. It uses the server's remaining count, but
            // falls back to the full ConstraintValues when there is no server state or when
            // ResetRemainTime is negative.
            int iLimitCount = 0;

            if (isServerDataCheck)
            {
                iLimitCount = serverData.RemainBuyCount;

                //임시 ( 사용자 구매 제한 수 갱신 후에는 사용 불가 )
                if (pInfo.ConstraintType == 10 && serverData.ResetRemainTime < 0)
                {
                    iLimitCount = pInfo.ConstraintValues;
                }
            }
            else
            {
                iLimitCount = pInfo.ConstraintValues;
            }

            // The cycle is divided by 24 for the day count, and integer division drops the
            // remainder: 168 gives 7 and 36 gives 1.
            int iDay = pInfo.ConstraintResetCycle / 24;

            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_667"), iDay, iLimitCount);
            t_Left.FindChild("Limitbg").gameObject.SetActive(true);

            // Buying is disabled at zero or fewer remaining purchases. For example, a cycle of 168
            // with 3 left formats 7 and 3 into Text_667 and keeps the button enabled.
            if (iLimitCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }
        else if (pInfo.ConstraintType == 30)
        {
            // Types 30 and 40 differ only in their label text. Each shows the server's remaining
            // count, or ConstraintValues when there is no server state, and disables the button at
            // zero or below.
            int iLimitCount = 0;

            if (isServerDataCheck)
            {
                iLimitCount = serverData.RemainBuyCount;
            }
            else
            {
                iLimitCount = pInfo.ConstraintValues;
            }

            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_668"), iLimitCount);
            t_Left.FindChild("Limitbg").gameObject.SetActive(true);

            if (iLimitCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }
        else if (pInfo.ConstraintType == 40)
        {
            int iLimitCount = 0;
            if (isServerDataCheck)
            {
                iLimitCount = serverData.RemainBuyCount;
            }
            else
            {
                iLimitCount = pInfo.ConstraintValues;
            }

            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_689"), iLimitCount);
            t_Left.FindChild("Limitbg").gameObject.SetActive(true);

            if (iLimitCount <= 0)
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.isEnabled = true;
            }
        }
        else
        {
            // Any other constraint type hides the limit text and leaves the button's enabled state
            // unchanged.
            t_Left.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            t_Left.FindChild("Limitbg").gameObject.SetActive(false);
        }
    }

    public void SetDescClick()
    {
        // The description button sits under Right, so two parents up is the row root.
        Transform parent = UIButton.current.transform.parent.parent;

        Transform t_Right = parent.FindChild("Right");

        //=====Text Change=====
        string strBtnSprite = t_Right.FindChild("DescBtn").GetComponent<UIButton>().normalSprite;

        if (strBtnSprite.Equals("button_shop_info00"))
        {
            t_Right.FindChild("Name").gameObject.SetActive(false);
            t_Right.FindChild("Desc").gameObject.SetActive(true);

            //버튼 이미지 보여주는 순서 조정
            t_Right.FindChild("DescBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "button_shop_info01";

            // The background sprite and normalSprite change together, so the next click reads the
            // new state.
            t_Right.FindChild("DescBtn").GetComponent<UIButton>().normalSprite = "button_shop_info01";
        }
        else
        {
            t_Right.FindChild("Name").gameObject.SetActive(true);
            t_Right.FindChild("Desc").gameObject.SetActive(false);

            //버튼 이미지 보여주는 순서 조정
            t_Right.FindChild("DescBtn").FindChild("Background").GetComponent<UISprite>().spriteName = "button_shop_info00";

            t_Right.FindChild("DescBtn").GetComponent<UIButton>().normalSprite = "button_shop_info00";
        }
    }

    public void SetItemClick()
    {
        // The buy button sits under Right, so two parents up is the row, whose name is the product
        // index set in SetItem; int.Parse throws if that name is not a plain integer.
        int iIndex = int.Parse(((UIButton.current.transform.parent.parent).gameObject.name));

        Debug.Log("SetItemClick ==> " + iIndex);

        //가격 가져오기
        ProductData.ProductPriceInfo productPriceInfo = ProductData.GetProductPrice(iIndex, MarketType.PlayStore).Value;

        //듀얼 코인 부족
        if (productPriceInfo.MoneyType == MoneyType.DuelCoin && productPriceInfo.SellPrice > SingletonMono<Managers>.I.UserInfo.DuelCoin)
        {
            // Balances are checked in the order DuelCoin, RaidCoin, Gold, Jalsanix, and the first
            // shortfall shows a popup and returns. Coin shortfalls only inform the player, while
            // Gold and Jalsanix shortfalls offer a jump to the matching tab of the main shop.
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_746"),
                delegate(bool result) {
                }
            );

            return;
        }
        //레이드 코인 부족
        else if (productPriceInfo.MoneyType == MoneyType.RaidCoin && productPriceInfo.SellPrice > SingletonMono<Managers>.I.UserInfo.RaidCoin)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_745"),
                delegate (bool result) {
                }
            );

            return;
        }
        //골드 부족
        else if (productPriceInfo.MoneyType == MoneyType.Gold && productPriceInfo.SellPrice > SingletonMono<Managers>.I.UserInfo.Gold)
        {
            PopupManager.P.ShowPopup(PopType.YesNo, PopupID.NoneGold, LangData.Get("Text_48"), LangData.Get("Text_1173"),
                delegate (bool result) {
                    if (result)
                    {
                        CFunc.GetUICM().SelectShopTab = ShopTab.Charge;
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, MainUIMode.TopMenu);
                    }
                }
            );

            return;
        }
        //오후 포인트 부족
        else if (productPriceInfo.MoneyType == MoneyType.Jalsanix && productPriceInfo.SellPrice > SingletonMono<Managers>.I.UserInfo.Jalsanix)
        {
            PopupManager.P.ShowPopup(PopType.YesNo, PopupID.DungeonIn, LangData.Get("Text_48"), (LangData.Get("Text_474")),
                delegate (bool result) {
                    if (result)
                    {
                        CFunc.GetUICM().SelectShopTab = ShopTab.Jalsanix;
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, MainUIMode.TopMenu);
                    }
                }
            );

            return;
        }
        else
        {
            // With enough currency, or with a money type not checked above such as Cash, a
            // confirmation popup shows the product name and price.
            ProductData.ProductDataInfo? pInfo = ProductData.GetProduct(iIndex);
            
            string strMsg = string.Format("{0}\n{1}", LangData.Get(pInfo.Value.Name), LangData.Get("Text_742"));                      

            PopupManager.P.ShowPopup(productPriceInfo.MoneyType, (int)productPriceInfo.SellPrice, PopupID.Shop, LangData.Get("Text_20"), strMsg,
                delegate(bool result) {
                    if (result)
                    {
                        // Only on confirm does this hand the current tab to the UI manager, clear
                        // the common-shop flag and send the buy request with the index captured
                        // above.
                        CFunc.GetUICM().SelectSpecialShopTab = _tab;
                        SingletonMono<Managers>.I.ShopMgr.CommonShop = false;
                        SingletonMono<Managers>.I.Web.SendBuyProduct(iIndex, 0, 0);
                    }
                }
            );
        }
    }

    public void OnBannerClick()
    {                        
        // Opens a fixed external web page in the device browser.
        Application.OpenURL("http://m.naver.com");
    }

    public void Back()
    {            
        // Leaving the shop makes the banner visible again when a banner instance is active.
        if (UIBanner.GetActive())
        {
            UIBanner.GetInst().Visible(true);
        }
    }
}
