/*
 * Runs a shop screen that is built from a prefab when first needed. The static SetActive opens it
 * by loading "UI/UIShop", and OnEnable registers the new object as the singleton that the other
 * static calls reach. Start caches the list panel and grid, asks the web layer for the limited
 * product list and starts a one-second countdown tick. SetData is called from outside once data is
 * ready, and it draws the stored tab. Each row is named after its product index, and the timer,
 * refresh and click handlers use that name to find the row again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIShop : MonoBehaviour
{
    public bool IsWebLoaded
    {
        get { return _isWebLoaded; }
    }

    /// <summary>
    /// Holds the product index of the last row that went through SetItemClick. It stays set after
    /// the purchase flow ends, so it names the latest tap, not a finished purchase.
    /// </summary>
    public int SelectIndex
    {
        get { return _SelectIndex; }
    }


    /// <summary>
    /// Holds the empty-list "Label" and the "ScrollView" panel. Start and SetScrollView find both
    /// by child name, so the prefab must keep those names.
    /// </summary>
    public Transform tTop;

    /// <summary>
    /// OnBtnClick tells these buttons apart by their GameObject names "Tab2" to "Tab6", so renaming
    /// the objects breaks tab switching. ChangeTab disables the button of the active tab.
    /// </summary>
    public UIButton Tab2; //default
    public UIButton Tab3;
    public UIButton Tab4;
    public UIButton Tab5;
    public UIButton Tab6;

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is null whenever the shop is inactive or
    /// destroyed. Each static accessor checks it before use.
    /// </summary>
    private static UIShop s_inst;
    /// <summary>
    /// SetActive stores the requested tab here before Start and SetData run. SetScrollView filters
    /// products by it and SetItem picks the row background from it, so it must be set before a
    /// rebuild.
    /// </summary>
    private EUtil.ShopTab _tab = EUtil.ShopTab.Package;
    private UIPanel scrollView;
    private UIGrid grid;
    private bool _isWebLoaded = false;
    private int _SelectIndex;

    /// <summary>
    /// Local positions for a row's product image. SetItem uses vPosTwo when ProductType is 1001 or
    /// 1003, and vPosOne for any other type.
    /// </summary>
    private Vector3 vPosOne = new Vector3(-167, -12, 0);
    private Vector3 vPosTwo = new Vector3(-129, -1, 0); 


    #region 화면 On/Off

    /// <summary>
    /// Creates the shop lazily. The result of Instantiate is not stored here, so the return depends
    /// on the new object's OnEnable having set s_inst during instantiation. If the prefab is saved
    /// inactive, OnEnable does not run and this returns null.
    /// </summary>
    private static UIShop Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject inst = (GameObject)Instantiate(Resources.Load("UI/UIShop", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                inst.name = "UIShop";
                CFunc.UIChildAttach(inst);
                // Resets local position and scale to identity after the attach call, so the screen
                // sits at its parent's origin at normal size.
                inst.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                inst.gameObject.transform.localScale = new Vector3(1, 1, 1);
            }
            return s_inst;
        }
    }


    void OnEnable()
    {
        s_inst = this;
    }


    /// <summary>
    /// Stops the countdown tick, restores the top HUD flags that ChangeTab altered and unregisters
    /// the singleton. It runs both when the object is deactivated and before it is destroyed.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke("OnUpdateTime");

        CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
        s_inst = null;
        // Asks Unity to unload assets that nothing references any more. This is an asynchronous
        // operation that the code does not wait on.
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Returns false when no instance is registered. Otherwise it returns the object's own active
    /// flag, which ignores the state of its parents.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
    }


    public static void ActiveEnable(bool b)
    {
        if (s_inst == null) return;
        s_inst.gameObject.SetActive(b);
    }


    /// <summary>
    /// Opening creates the shop if needed and records the tab, but draws nothing; the list appears
    /// only when SetData is called. Closing requests the limited product list even when no shop
    /// exists, then deactivates and destroys the instance.
    /// </summary>
    public static void SetActive(bool bActive, EUtil.ShopTab tab)
    {
        UIShop inst = null;

        if (bActive)
        {
            inst = Inst;
            inst._tab = tab;
        }
        else
        {
            Managers.I.Web.SendLimitProductList();
            
            inst = s_inst;
            if (inst)
            {
                // Deactivating first makes OnDisable run at once, which clears s_inst and restores
                // the HUD. Otherwise these would wait until Destroy takes effect at the end of the
                // frame.
                if (inst.gameObject.activeSelf) inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }

    public static UIShop GetInst()
    {
        return s_inst;
    }
    #endregion

    #region Init

    /// <summary>
    /// Clears the empty-list label and caches the scroll panel and grid that every later rebuild
    /// uses. It then starts the tick, shows the loading indicator and requests the limited product
    /// list; the list itself is not built here.
    /// </summary>
    void Start()
    {
        tTop.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
        scrollView = tTop.FindChild("ScrollView").GetComponent<UIPanel>();
        grid = scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();

        // The string must match the method name OnUpdateTime exactly, and OnDisable cancels it by
        // the same name. The first call comes after one second, then one follows every second.
        InvokeRepeating("OnUpdateTime", 1f, 1f);
        CFunc.Loading(true);
        Managers.I.Web.SendLimitProductList();
        InitString();
    }

    /// <summary>
    /// Rebuilds the list for the tab held in _tab and refreshes the New badges. It needs Start to
    /// have cached grid and scrollView first, or SetScrollView dereferences null.
    /// </summary>
    public void SetData()
    {
        ChangeTab(_tab);
        SetNewMark();
    }

    void Update()
    {
    }

    /// <summary>
    /// Tab captions come from LangData keys, and each tab button must have a child named "Label".
    /// </summary>
    void InitString()
    {
        Tab2.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1147");
        Tab3.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_861");
        Tab4.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1150");
        Tab5.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1344");
        Tab6.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1152");
    }
    #endregion

    /// <summary>
    /// Shared click handler for all five tab buttons, dispatched on the clicked object's name. A
    /// name other than Tab2 to Tab6 does nothing.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("Tab2"))
        {
            ChangeTab(EUtil.ShopTab.Package);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab3"))
        {
            ChangeTab(EUtil.ShopTab.RandomBox);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab4"))
        {
            ChangeTab(EUtil.ShopTab.Charge);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab5"))
        {
            ChangeTab(EUtil.ShopTab.Jalsanix);
        }
        else if (UIButton.current.gameObject.name.Equals("Tab6"))
        {
            ChangeTab(EUtil.ShopTab.Function);
        }
    }

    /// <summary>
    /// Disables the active tab's button so it reads as selected and cannot be clicked again. It
    /// then sets the HUD's six visibility flags and starts a rebuild. Every tab except Function
    /// uses the same flag set.
    /// </summary>
    void ChangeTab(EUtil.ShopTab tab)
    {
        _tab = tab;

        Tab2.isEnabled = (tab == EUtil.ShopTab.Package ? false : true);
        Tab3.isEnabled = (tab == EUtil.ShopTab.RandomBox ? false : true);
        Tab4.isEnabled = (tab == EUtil.ShopTab.Charge ? false : true);
        Tab5.isEnabled = (tab == EUtil.ShopTab.Jalsanix ? false : true);
        Tab6.isEnabled = (tab == EUtil.ShopTab.Function ? false : true);

        switch (tab)
        {
            case EUtil.ShopTab.Package:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);
                break;
            case EUtil.ShopTab.RandomBox:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);
                break;
            case EUtil.ShopTab.Charge:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);
                break;
            case EUtil.ShopTab.Jalsanix:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, false, false, false, true);
                break;
            case EUtil.ShopTab.Function:
                CFunc.GetHUDC().TopInfos.SetVisibleTopValue(true, true, true, false, false, false);
                break;
        }

        // Rows are built by a coroutine, so they appear one after another instead of in a single
        // frame.
        StartCoroutine(SetScrollView());
    }

    /// <summary>
    /// Refreshes only the row whose name equals the product index, then the New badges.
    /// OnUpdateTime calls it when a countdown has been clamped.
    /// </summary>
    public void DataUpdate(int index)
    {
        if (grid)
        {
            foreach (Transform child in grid.transform)
            {
                if (child.gameObject.name.Equals(index.ToString()))
                {
                    bool isServerData = false;
                    ProductData.ProductDataInfo pInfo = ProductData.GetProduct(index).Value;

                    isServerData = Managers.I.ShopMgr.isShopItem(pInfo.ProductIndex);
                    ShopManager.ShopItem sInfo = Managers.I.ShopMgr.GetShopItem(pInfo.ProductIndex);
                    UpdateData(isServerData, child.gameObject, pInfo);
                }
            }
        }
        SetNewMark();
    }

    /// <summary>
    /// Only Tab2 can show a New badge. It lights when the shop manager reports a free product for
    /// the Recommend category; the other four badges are always hidden.
    /// </summary>
    public void SetNewMark()
    {
        Tab2.transform.FindChild("New").gameObject.SetActive(Managers.I.ShopMgr.IsHaveFreeProduct(EUtil.ShopTab.Recommend));
        Tab3.transform.FindChild("New").gameObject.SetActive(false);
        Tab4.transform.FindChild("New").gameObject.SetActive(false);
        Tab5.transform.FindChild("New").gameObject.SetActive(false);
        Tab6.transform.FindChild("New").gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks ProductDataInfos in order and adds a row for each product in the current tab whose
    /// SaleStatus is above zero. It waits 0.05 s between rows, so 8 matching products take about
    /// 0.4 s to fill in. If none match, the label shows the empty-list text; otherwise the label is
    /// cleared.
    /// </summary>
    IEnumerator SetScrollView()
    {
        for (int i = grid.transform.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate removes the children before CheckGrid scans the grid by name below;
            // with Destroy they would linger until the end of the frame and every product would
            // look already shown. The loop runs backwards because each removal shrinks childCount.
            DestroyImmediate(grid.transform.GetChild(i).gameObject);
        }
        int itotalCnt = 0;

        for (int i = 0; i < ProductData.ProductDataInfos.Count; i++)
        {

            ProductData.ProductDataInfo pInfo = ProductData.ProductDataInfos[i];

            // _tab is read on every pass, so a tab change during the waits switches the filter for
            // the remaining products. CheckGrid skips a product index that already has a row.
            if (pInfo.ShopCategory == _tab && pInfo.SaleStatus > 0 && CheckGrid(pInfo.ProductIndex.ToString()))
            {
                SetItem(grid, pInfo);
                // Repositions and resets the scroll view after each row, so its bounds include the
                // row just added.
                grid.Reposition();
                scrollView.GetComponent<UIScrollView>().ResetPosition();
                scrollView.Refresh();
                yield return new WaitForSeconds(0.05f);
                itotalCnt++;
            }

        }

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
    /// Returns true when no grid child carries the given name, that is, when the product has no row
    /// yet. It is a linear scan over the children.
    /// </summary>
    bool CheckGrid(string name)
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            if (grid.transform.GetChild(i).gameObject.name.Equals(name))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Ticks every server shop item once a second. A positive FreeRemainTime is decremented and
    /// written into the matching row. A negative one is clamped to 0 and its row is refreshed,
    /// unless the product is DuelCoin or RaidCoin. Zero is left alone, so an item counting from 1
    /// reaches 0 on one tick and is not refreshed on the next. The values live in the shop manager,
    /// so they only count down while this screen is enabled.
    /// </summary>
    void OnUpdateTime()
    {
        for (int i = 0; i < Managers.I.ShopMgr.ShopItems.Count; i++)
        {
            if (Managers.I.ShopMgr.ShopItems[i].FreeRemainTime > 0)
            {
                Managers.I.ShopMgr.ShopItems[i].FreeRemainTime--;
                UpdateTimeString(Managers.I.ShopMgr.ShopItems[i].Index, Managers.I.ShopMgr.ShopItems[i].FreeRemainTime);
            }
            else
            {
                if (Managers.I.ShopMgr.ShopItems[i].FreeRemainTime < 0)
                {
                    Managers.I.ShopMgr.ShopItems[i].FreeRemainTime = 0;

                    ProductData.ProductDataInfo? pInfo = ProductData.GetProduct(Managers.I.ShopMgr.ShopItems[i].Index);
                    if (pInfo.HasValue)
                    {
                        if (pInfo.Value.ShopCategory != EUtil.ShopTab.DuelCoin && pInfo.Value.ShopCategory != EUtil.ShopTab.RaidCoin)
                        {
                            DataUpdate(Managers.I.ShopMgr.ShopItems[i].Index);
                        }
                    }
                }
            }

            // ResetRemainTime follows the same rule as FreeRemainTime, but it updates no label.
            // Only a negative value triggers a clamp to 0 and a row refresh.
            if (Managers.I.ShopMgr.ShopItems[i].ResetRemainTime > 0)
            {
                Managers.I.ShopMgr.ShopItems[i].ResetRemainTime--;
            }
            else
            {
                if (Managers.I.ShopMgr.ShopItems[i].ResetRemainTime < 0)
                {
                    Managers.I.ShopMgr.ShopItems[i].ResetRemainTime = 0;
                    ProductData.ProductDataInfo? pInfo = ProductData.GetProduct(Managers.I.ShopMgr.ShopItems[i].Index);
                    if (pInfo.HasValue)
                    {
                        if (pInfo.Value.ShopCategory != EUtil.ShopTab.DuelCoin && pInfo.Value.ShopCategory != EUtil.ShopTab.RaidCoin)
                        {
                            DataUpdate(Managers.I.ShopMgr.ShopItems[i].Index);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the countdown on the row named after the index. It makes the Right/t group visible,
    /// changes the icon sprite only when it differs and writes the localized prefix plus the
    /// formatted seconds in yellow. Items whose rows belong to other tabs have no row here, so
    /// their ticks change nothing on screen.
    /// </summary>
    void UpdateTimeString(int index, int Sec)
    {
        if (grid)
        {
            foreach (Transform child in grid.transform)
            {
                if (child.gameObject.name.Equals(index.ToString()))
                {
                    Transform tRight = child.transform.FindChild("Right");
                    Transform tf = tRight.FindChild("t");

                    tf.gameObject.SetActive(true);
                    if (!tf.FindChild("time").GetComponent<UISprite>().spriteName.Equals("shop_item_etc04"))
                    {
                        tf.FindChild("time").GetComponent<UISprite>().spriteName = "shop_item_etc04";
                    }

                    tf.FindChild("timeLabel").GetComponent<UILabel>().color = Color.yellow;
                    tf.FindChild("timeLabel").GetComponent<UILabel>().text = LangData.Get("Text_741") + " : " + CFunc.SecToFullTime(Sec, 1);
                }
            }
        }
    }

    /// <summary>
    /// Builds one row and names it with the product index, the key that CheckGrid, DataUpdate,
    /// UpdateTimeString and the click handlers rely on. It fills the name, icon and background.
    /// UpdateData then sets the price and limits, and the sale or limited-time header comes last.
    /// </summary>
    void SetItem(UIGrid grid, ProductData.ProductDataInfo pInfo)
    {
        bool isServerData = false;

        isServerData = Managers.I.ShopMgr.isShopItem(pInfo.ProductIndex);

        GameObject obj = GameObject.Instantiate(Resources.Load("UI/UIShopItem")) as GameObject;
        obj.name = pInfo.ProductIndex.ToString();
        Transform tLeft = obj.transform.FindChild("Left");
        Transform tRight = obj.transform.FindChild("Right");

        // Assigning transform.parent keeps the world transform, so local position and scale are
        // reset right after it.
        obj.transform.parent = grid.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        tRight.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(pInfo.Name);
        tRight.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(pInfo.Desc0);
        // The description text is filled in but the label starts hidden.
        tRight.FindChild("Desc").gameObject.SetActive(false);

        Texture tex = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.shopimage, pInfo.Icon);
        tLeft.FindChild("Image").GetComponent<UITexture>().mainTexture = tex;

        if(pInfo.ProductType != 1001 && pInfo.ProductType != 1003) {
            tLeft.FindChild("Image").localPosition = vPosOne;
        } else {
            tLeft.FindChild("Image").localPosition = vPosTwo;
        }

        // Called after the texture is assigned, so the widget takes that texture's pixel size.
        tLeft.FindChild("Image").GetComponent<UITexture>().MakePixelPerfect();

        //공통 상점 / 외부 상점 구분
        if (_tab == EUtil.ShopTab.Package)
        {
            // Charge and Jalsanix share the Package background. Any other tab keeps the sprite the
            // prefab was saved with.
            tLeft.FindChild("bg0").GetComponent<UISprite>().spriteName = "shop_item_back00";
        }
        else if (_tab == EUtil.ShopTab.RandomBox)
        {
            tLeft.FindChild("bg0").GetComponent<UISprite>().spriteName = "shop_item_back01";
        }
        else if (_tab == EUtil.ShopTab.Charge || _tab == EUtil.ShopTab.Jalsanix)
        {
            tLeft.FindChild("bg0").GetComponent<UISprite>().spriteName = "shop_item_back00";
        }
        else if (_tab == EUtil.ShopTab.Function)
        {
            tLeft.FindChild("bg0").GetComponent<UISprite>().spriteName = "shop_item_back02";
        }

        UpdateData(isServerData, obj, pInfo);

        Transform tt = tRight.FindChild("t");

        //디폴트
        if (pInfo.SaleStatus == 1)        // 기본값
        {
            // SaleStatus 1 hides the timer group. A status other than 1 or 2 leaves it as the
            // prefab set it.
            tt.gameObject.SetActive(false);
        }
        else if (pInfo.SaleStatus == 2)       // 할인
        {
            tt.gameObject.SetActive(true);

            // Convert.ToDateTime parses EndSales with the current culture and throws on a string
            // it cannot read. The gap to the game clock is split into parts. For example, 2 days 5
            // h 30 min shows days and hours only, while 0 days 3 h 15 min uses the hour-minute
            // format. A passed end time gives negative parts, which are shown as they are.
            DateTime pEndTime = Convert.ToDateTime(pInfo.EndSales);     //제거 날짜
            TimeSpan pTimeSpan = pEndTime - Managers.I.TimeEvent.Now;     //제거 일짜
            int iDay = pTimeSpan.Days;

            int iHour = pTimeSpan.Hours;
            int iMin = pTimeSpan.Minutes;

            string sTimeText = string.Empty;

            if (iDay > 0)
            {
                sTimeText = iDay + LangData.Get("Text_808") + " " + iHour + LangData.Get("Text_809");
            }
            else
            {
                sTimeText = string.Format(LangData.Get("Text_962"), iHour, iMin);
            }

            tt.FindChild("timeLabel").GetComponent<UILabel>().text = LangData.Get("Text_747") + " : " + sTimeText;
        }

        //구매 제한
        if (pInfo.ConstraintType == 2)     //한정 상품일때
        {
            // A limited product with a running server timer replaces the sale line with its
            // countdown, and OnUpdateTime then keeps that countdown updated.
            ShopManager.ShopItem pServerItem = Managers.I.ShopMgr.GetShopItem(pInfo.ProductIndex);
            if (pServerItem != null && pServerItem.FreeRemainTime > 0)
            {
                tt.gameObject.SetActive(true);
                tt.FindChild("time").GetComponent<UISprite>().spriteName = "shop_item_etc04";
                tt.FindChild("timeLabel").GetComponent<UILabel>().color = Color.yellow;
                tt.FindChild("timeLabel").GetComponent<UILabel>().text = LangData.Get("Text_741") + " : " + CFunc.SecToFullTime(pServerItem.FreeRemainTime, 1);
            }
        }

        //deco_title - New!
        Transform tt1 = tLeft.FindChild("tt");
       

        if (pInfo.DecoType == 1)
        {
            tt1.FindChild("title").GetComponent<UILabel>().text = LangData.Get(pInfo.Desc1);
            tt1.gameObject.SetActive(false);
        }
        else
        {
            tt1.gameObject.SetActive(false);
        }
    }

    //상점 리스트 구성
    void UpdateData(bool isServerDataCheck, GameObject go, ProductData.ProductDataInfo pInfo)
    {
        // Sets up one row's buy area. It picks the currency icon and price by MoneyType, wires the
        // click handlers, then sets the limit label and button state by ConstraintType. It runs
        // both when a row is created and when DataUpdate refreshes it. _pItem is read only on
        // paths where isServerDataCheck is true.
        ShopManager.ShopItem _pItem = Managers.I.ShopMgr.GetShopItem(pInfo.ProductIndex);

        Transform tLeft = go.transform.FindChild("Left");
        Transform tRight = go.transform.FindChild("Right");

        UIButton itemBtn = tRight.FindChild("BuyBtn").GetComponent<UIButton>();
        Transform tTab = itemBtn.transform.FindChild("Icon");
        Transform tTabLabel = itemBtn.transform.FindChild("IconLabel");
        Transform tAttackCounts = itemBtn.transform.FindChild("Price");

        // Only the PlayStore price entry is used. Without it the method logs and returns before
        // any handler is wired or any limit is set.
        ProductData.ProductPriceInfo? pPrice = ProductData.GetProductPrice(pInfo.ProductIndex, EUtil.MarketType.PlayStore);
        if (!pPrice.HasValue)
        {
            Debug.Log("Price Info is NULL " + pInfo.ProductIndex);
            return;
        }

        ProductData.ProductPriceInfo pInfoPrice = pPrice.Value;


        // Gold, Jalsanix and FriendShipPoint show an icon from the rewardiconimage bundle at 0.6
        // scale. Cash shows a text label instead. Any other money type leaves both as they were.
        switch (pInfoPrice.MoneyType)
        {
            case EUtil.MoneyType.Gold:
                tTab.gameObject.SetActive(true);
                tTabLabel.gameObject.SetActive(false);
                Texture tex1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "0");

                tTab.GetComponent<UITexture>().mainTexture = tex1;
                tAttackCounts.GetComponent<UILabel>().color = new Color(227.0f / 255.0f, 164.0f / 255.0f, 0f);
                tTab.GetComponent<UITexture>().MakePixelPerfect();
                tTab.localScale = new Vector3(0.6f, 0.6f, 1f);
                break;

            case EUtil.MoneyType.Jalsanix:
                tTab.gameObject.SetActive(true);
                tTabLabel.gameObject.SetActive(false);
                Texture tex2 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "1");

                tTab.GetComponent<UITexture>().mainTexture = tex2;
                tAttackCounts.GetComponent<UILabel>().color = new Color(0f, 234f / 255f, 1f);
                tTab.GetComponent<UITexture>().MakePixelPerfect();
                tTab.localScale = new Vector3(0.6f, 0.6f, 1f);
                break;

            case EUtil.MoneyType.FriendShipPoint:
                tTab.gameObject.SetActive(true);
                tTabLabel.gameObject.SetActive(false);
                Texture tex3 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "103");

                tTab.GetComponent<UITexture>().mainTexture = tex3;
                tTab.GetComponent<UITexture>().MakePixelPerfect();
                tTab.localScale = new Vector3(0.6f, 0.6f, 1f);
                break;

            case EUtil.MoneyType.Cash:
                tTab.gameObject.SetActive(false);
                tTabLabel.gameObject.SetActive(true);

                // Cash shows the store's currency code. It shows "BUY" when the store item is
                // missing or its code is empty or "NONE".
                Soomla.Store.MarketItem indexInfo = Managers.I.ShopMgr.GetMarketItem(pInfo.Product_ID);

                if (indexInfo != null)
                {
                    if (indexInfo.MarketCurrencyCode.Equals(string.Empty) || indexInfo.MarketCurrencyCode.Equals("NONE"))
                    {
                        tTabLabel.GetComponent<UILabel>().text = "BUY";
                    }
                    else
                    {
                        tTabLabel.GetComponent<UILabel>().text = indexInfo.MarketCurrencyCode;
                    }
                }
                else
                {
                    tTabLabel.GetComponent<UILabel>().text = "BUY";
                }
                break;
        }


        // Cash rows show the store's own formatted price. Other types show the table price, cast
        // to int and passed through CFunc.T.
        if (pInfoPrice.MoneyType == EUtil.MoneyType.Cash)
        {            
            Soomla.Store.MarketItem priceInfo = Managers.I.ShopMgr.GetMarketItem(pInfo.Product_ID);
            if (priceInfo != null)
            {
                tAttackCounts.GetComponent<UILabel>().text = priceInfo.MarketPriceAndCurrency;
            }
            else
            {
                tAttackCounts.GetComponent<UILabel>().text = "NULL DATA!!";
            }
        }
        else
        {
            tAttackCounts.GetComponent<UILabel>().text = CFunc.T((int)pInfoPrice.SellPrice);
        }

        // Both the buy button and the description button call SetDescClick. Clearing onClick first
        // keeps a refreshed row from firing the handler twice.
        EventDelegate ed = new EventDelegate();
        itemBtn.onClick.Clear();
        ed.Set(this, "SetDescClick");
        itemBtn.onClick.Add(ed);

        UIButton descBtn = tRight.FindChild("DescBtn").GetComponent<UIButton>();
        descBtn.onClick.Clear();
        EventDelegate ed1 = new EventDelegate();
        ed1.Set(this, "SetDescClick");
        descBtn.onClick.Add(ed1);

        // For this type, and likewise for type 2 below, the icon hides and the label shows the
        // Text_846 text in yellow when there is no server data or the free timer is 0 or below.
        // While the timer runs, the label shows the numeric sell price.
        if (pInfo.ConstraintType == 1)      //일일제한
        {
            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            tLeft.FindChild("Limitbg").gameObject.SetActive(false);


            if (!isServerDataCheck)      //서버 미수신시
            {
                itemBtn.transform.FindChild("Icon").gameObject.SetActive(false);
                tAttackCounts.GetComponent<UILabel>().color = Color.yellow;
                tAttackCounts.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else        //서버 수신시
            {
                if (_pItem.FreeRemainTime > 0)
                {
                    itemBtn.transform.FindChild("Icon").gameObject.SetActive(true);
                    tAttackCounts.GetComponent<UILabel>().text = pInfoPrice.SellPrice.ToString();
                }
                else
                {
                    itemBtn.transform.FindChild("Icon").gameObject.SetActive(false);
                    tAttackCounts.GetComponent<UILabel>().color = Color.yellow;
                    tAttackCounts.GetComponent<UILabel>().text = LangData.Get("Text_846");
                }
            }
        }
        else if (pInfo.ConstraintType == 2)      //한정 제한
        {
            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            tLeft.FindChild("Limitbg").gameObject.SetActive(false);

            if (!isServerDataCheck)      //서버 미수신시
            {
                itemBtn.transform.FindChild("Icon").gameObject.SetActive(false);
                tAttackCounts.GetComponent<UILabel>().color = Color.yellow;
                tAttackCounts.GetComponent<UILabel>().text = LangData.Get("Text_846");
            }
            else        //서버 수신시
            {
                if (_pItem.FreeRemainTime > 0)
                {
                    itemBtn.transform.FindChild("Icon").gameObject.SetActive(true);
                    tAttackCounts.GetComponent<UILabel>().text = pInfoPrice.SellPrice.ToString();
                }
                else
                {
                    itemBtn.transform.FindChild("Icon").gameObject.SetActive(false);
                    tAttackCounts.GetComponent<UILabel>().color = Color.yellow;
                    tAttackCounts.GetComponent<UILabel>().text = LangData.Get("Text_846");
                }
            }
        }
        else if (pInfo.ConstraintType == 70)
        {   //주간 리셋 제한.
            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            string valStr = LangData.Get("Text_666");
            tLeft.FindChild("Limitbg").gameObject.SetActive(false);

            if (!isServerDataCheck)
            {
                itemBtn.isEnabled = true;
            }
            else
            {
                if (_pItem.ResetRemainTime < 0)
                {
                    itemBtn.isEnabled = true;
                }
                else
                {
                    itemBtn.isEnabled = false;
                }
            }
        }
        else if (pInfo.ConstraintType == 10)        //10: 주간 최대 구매 갯수,30 : 일일 최대 구매갯수 40: 월드 최대 구매갯수
        {
            // The remaining count comes from the server, except that a negative ResetRemainTime
            // shows the full table limit instead. The reset cycle in hours is divided by 24 with
            // integer division. For example, cycle 168 and limit 3 after a reset show 7 and 3, and
            // cycle 36 gives 1. A count of 0 or below disables the button.
            int iVal = 0;
            if (isServerDataCheck)       //서버 수신시 
            {
                iVal = _pItem.RemainBuyCount;

                if (pInfo.ConstraintType == 10 && _pItem.ResetRemainTime < 0)
                {
                    iVal = pInfo.ConstraintValues;
                }
            }
            else      //서버 미수신시
            {
                iVal = pInfo.ConstraintValues;
            }

            int iWeek = pInfo.ConstraintResetCycle / 24;
            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_667"), iWeek, iVal);
            tLeft.FindChild("Limitbg").gameObject.SetActive(true);

            if (iVal <= 0)      //남은 구매 수
            {
                itemBtn.isEnabled = false;
            }
            else
            {
                itemBtn.isEnabled = true;
            }
        }
        else if (pInfo.ConstraintType == 30)        // 30 : 일일 최대 구매 갯수
        {
            // Same as above without the reset override. The server's remaining count is used when
            // present, otherwise the table limit, and a count of 0 or below disables buying.
            int iVal = 0;
            if (isServerDataCheck)       //서버 수신시 
            {
                iVal = _pItem.RemainBuyCount;
            }
            else     // 서버 미수신
            {
                iVal = pInfo.ConstraintValues;
            }

            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_668"), iVal);
            tLeft.FindChild("Limitbg").gameObject.SetActive(true);

            if (iVal <= 0)      //남은 구매 수
            {
                itemBtn.isEnabled = false;
            }
            else
            {
                itemBtn.isEnabled = true;
            }
        }
        else if (pInfo.ConstraintType == 40)        //40: 월드 최대 구매갯수
        {
            // Same rule with a different format key. The server count is used when present, and
            // the button is disabled at 0 or below.
            int iVal = 0;
            if (isServerDataCheck)       //서버 수신시 
            {
                iVal = _pItem.RemainBuyCount;
            }
            else     // 서버 미수신
            {
                iVal = pInfo.ConstraintValues;
            }

            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_689"), iVal);
            tLeft.FindChild("Limitbg").gameObject.SetActive(true);

            if (iVal <= 0)      //남은 구매 수
            {
                itemBtn.isEnabled = false;
            }
            else
            {
                itemBtn.isEnabled = true;
            }
        }
        else
        {
            // Any other constraint type hides the limit line and leaves the buy button's enabled
            // state untouched.
            tLeft.FindChild("LimitLabel").GetComponent<UILabel>().text = string.Empty;
            tLeft.FindChild("Limitbg").gameObject.SetActive(false);
        }
    }

    //상품 명세
    public void SetDescClick()
    {
        // The clicked button sits two levels below the row, so the row's name gives the product
        // index; int.Parse throws if the name is not an integer. UpdateData wires this handler
        // only after it found a PlayStore price, so the .Value below has a price to read.
        int iIndex = int.Parse(UIButton.current.transform.parent.parent.gameObject.name);
        ProductData.ProductPriceInfo pInfo = ProductData.GetProductPrice(iIndex, EUtil.MarketType.PlayStore).Value;
        ProductData.ProductDataInfo? item = ProductData.GetProduct(iIndex);
        UIShopSpecial.SetActive(true, item.Value.ProductIndex, _tab);
    }

    /// <summary>
    /// Decides what a purchase tap does. Products of type 1 or 2 with no server data or an expired
    /// free timer go straight to purchase without a balance check. All others first check the Gold,
    /// Jalsanix and FriendShipPoint balances, then open the nickname popup for ProductType 1101,
    /// start a store request, or show a priced confirmation.
    /// </summary>
    public void SetItemClick()
    {
        int iIndex = int.Parse(UIButton.current.transform.parent.parent.gameObject.name);
        // Stored before any check, so SelectIndex reflects this tap even when the flow stops at a
        // shortfall popup.
        _SelectIndex = iIndex;
        Debug.Log("SetItemClick ==> " + iIndex);
        ProductData.ProductPriceInfo pInfo;
        ProductData.ProductPriceInfo? pPrice = ProductData.GetProductPrice(iIndex, EUtil.MarketType.PlayStore);
        
        pInfo = pPrice.Value;

        ProductData.ProductDataInfo? item = ProductData.GetProduct(iIndex);

        ShopManager.ShopItem pServerItem = Managers.I.ShopMgr.GetShopItem(item.Value.ProductIndex);

        bool isServerDataCheck;
        
        isServerDataCheck = Managers.I.ShopMgr.isShopItem(item.Value.ProductIndex);

        bool buyState = false;
        // The bracketed hex codes are colour tags for the label. The product name gets one colour
        // and the Text_742 line is shown in white.
        string explanation = string.Format("[33FF99]{0}\n[FFFFFF]{1}", LangData.Get(item.Value.Name), LangData.Get("Text_742"));

        if (item.Value.ConstraintType == 1)
        {
            // The || short-circuits, so pServerItem is dereferenced only when server data exists.
            // The same holds for type 2 below.
            if (!isServerDataCheck || pServerItem.FreeRemainTime <= 0)
            {
                buyState = true;
            }
        }
        else if (item.Value.ConstraintType == 2)
        {
            if (!isServerDataCheck || pServerItem.FreeRemainTime <= 0)
            {
                buyState = true;
            }
        }

        if (buyState)
        {
            // A Product_ID other than "-1" goes to the store through RequestBuy. "-1" asks for
            // confirmation and then sends the purchase through the web layer.
            if (!item.Value.Product_ID.Equals("-1"))
            {
                Debug.Log("One SetItemClick ==> " + iIndex);
                Managers.I.ShopMgr.RequestBuy(iIndex.ToString());
            }
            else
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Shop, LangData.Get("Text_20"), explanation, delegate (bool result)
                {
                    if (result)
                    {
                        Managers.I.ShopMgr.CommonShop = true;

                        if (_tab == EUtil.ShopTab.RandomBox)
                        {
                            // The middle argument is 1 only on the RandomBox tab. The closure
                            // reads _tab when the user answers, not when the popup opened.
                            Managers.I.Web.SendBuyProduct(iIndex, 1, 0);
                        }
                        else
                        {
                            Managers.I.Web.SendBuyProduct(iIndex, 0, 0);
                        }
                    }
                });
            }
        }
        else if (pInfo.MoneyType == EUtil.MoneyType.Gold && pInfo.SellPrice > Managers.I.UserInfo.Gold)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_48"), LangData.Get("Text_1173"), delegate (bool result)
            {
                if (result)
                {
                    ChangeTab(EUtil.ShopTab.Charge);
                }
            });
        }
        else
        {
            // The return stops the FriendShipPoint and purchase branches below, so that a player
            // short on Jalsanix sees only this popup.
            if (pInfo.MoneyType == EUtil.MoneyType.Jalsanix && pInfo.SellPrice > Managers.I.UserInfo.Jalsanix)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.DungeonIn, LangData.Get("Text_48"), LangData.Get("Text_474"), delegate (bool result)
                {
                    if (result)
                    {
                        ChangeTab(EUtil.ShopTab.Jalsanix);
                    }
                });
                return;
            }

            if (pInfo.MoneyType == EUtil.MoneyType.FriendShipPoint && pInfo.SellPrice > Managers.I.UserInfo.FriendShipPoint)
            {
                // A FriendShipPoint shortfall only informs the player. The empty callback ignores
                // the answer.
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_48"), LangData.Get("Text_748"), delegate (bool result)
                {
                });
            }
            else
            {
                if (item.Value.ProductType == 1101)
                {
                    #region 닉네임 변경
                    UINickPopup.SetActive(true, pInfo.ProductIndex, pInfo.SellPrice);
                    #endregion //닉네임 변경
                }
                else if (!item.Value.Product_ID.Equals("-1"))
                {
                    Debug.Log("Two SetItemClick ==> " + iIndex);

                    Managers.I.ShopMgr.RequestBuy(iIndex.ToString());
                }
                else
                {
                    // This popup overload also receives the money type and the integer price,
                    // along with the same title and explanation.
                    PopupManager.P.ShowPopup(pInfo.MoneyType, (int)pInfo.SellPrice, EUtil.PopupID.Shop, LangData.Get("Text_20"), explanation, delegate (bool result)
                    {
                        if (result)
                        {
                            Managers.I.ShopMgr.CommonShop = true;

                            if (_tab == EUtil.ShopTab.RandomBox)
                            {
                                Managers.I.Web.SendBuyProduct(iIndex, 1, 0);
                            }
                            else
                            {
                                Managers.I.Web.SendBuyProduct(iIndex, 0, 0);
                            }
                        }
                    });
                }
            }
        }
    }

    public void OnBannerClick()
    {
    }

    /// <summary>
    /// Re-shows the banner screen only when it is active. It neither hides nor destroys the shop.
    /// </summary>
    public void Back()
    {
        if (UIBanner.GetActive())
        {
            UIBanner.GetInst().Visible(true);
        }
    }
}
