/*
 * Shows the event banners listed in EventBannerData.BannerInfos one at a time in a popup, then
 * closes the popup. Start turns on the loading indicator, requests the limited product list, hides
 * the panel and records the banner count. The public SetData ends loading and shows the banner at
 * curIndex. SetBanner fills the panel and skips a product banner with no purchases left by going
 * through OnEscapeKey. OnEscapeKey saves the "don't show again" choice, moves to the next banner
 * or destroys the popup, and the static instance is tracked through OnEnable and OnDisable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIBanner : MonoBehaviour
{

    #region Var

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is non-null only while a popup object is
    /// enabled.
    /// </summary>
    private static UIBanner s_inst;
    /// <summary>
    /// Index into BannerInfos of the banner on screen; only OnEscapeKey advances it, by one per
    /// close.
    /// </summary>
    private int curIndex = 0;
    /// <summary>
    /// Banner count taken once in Start, so later changes to BannerInfos are not seen.
    /// </summary>
    private int maxIndex = 0;
    /// <summary>
    /// Product of the current banner, or -1 for none; SetBanner sets it and the BuyNow link reads
    /// it.
    /// </summary>
    private int curProductIndex = -1;
    private Transform main = null;

    #endregion

    #region Property

    private static UIBanner Inst
    {
        get
        {
            if (s_inst == null)
            {
                // s_inst is not assigned here: Unity runs OnEnable of an active prefab during
                // Instantiate, and that sets s_inst before the getter returns it.
                GameObject gobj = (GameObject)Instantiate(Resources.Load("UI/UIBanner", typeof(GameObject)), Vector3.zero, Quaternion.identity);

                gobj.name = "UIBanner";

                CFunc.UIChildAttach(gobj);

                // Position and scale are reset after attaching, so they are relative to the new
                // parent.
                gobj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                gobj.gameObject.transform.localScale = Vector3.one;
            }

            return s_inst;
        }
    }

    #endregion

    #region Function

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Passing true only makes sure an instance exists through Inst. Passing false deactivates the
    /// popup first, which runs OnDisable and clears s_inst at once, and then destroys the object.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIBanner game_box = null;

        if (bActive)
        {
            game_box = Inst;
        }
        else
        {
            game_box = s_inst;

            // The Unity object conversion is false for both null and destroyed objects.
            if ((bool)game_box)
            {
                if (game_box.gameObject.activeSelf)
                    game_box.gameObject.SetActive(false);

                Destroy(game_box.gameObject);
            }
        }
    }

    // 인스턴스 반환
    public static UIBanner GetInst()
    {
        return s_inst;
    }

    #endregion

    #region Unity_Func

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;

        // With the banner textures no longer referenced, they can be freed here.
        Resources.UnloadUnusedAssets();
    }
    

    // Use this for initialization
    void Start()
    {
        CFunc.Loading(true);

        // List 강제 갱신
        SingletonMono<Managers>.I.Web.SendLimitProductList();

        // The panel stays hidden until SetBanner fills it, so the loading state shows alone at
        // first.
        main = transform.FindChild("main");

        main.gameObject.SetActive(false);
        maxIndex = EventBannerData.BannerInfos.Count;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void SetBanner(int index)
    {
        EventBannerData.BannerInfo bannerInfo = EventBannerData.BannerInfos[index];

        main.gameObject.SetActive(true);

        main.FindChild("CheckBox").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_826");
        // The checkbox is cleared for each banner, so one banner's choice does not carry over to
        // the next.
        main.FindChild("CheckBox").GetComponent<UIToggle>().value = false;

        // For example, fileName "event01" with a language suffix "en" loads "Data/event01_en".
        string fileName = bannerInfo.fileName + "_" + CFunc.GetLanguageSubText(CFunc.GetOption().gameOption.Language);

        Texture tex = Resources.Load("Data/" + fileName, typeof(Texture)) as Texture;

        main.FindChild("Texture").GetComponent<UITexture>().mainTexture = tex;
        // The panel starts at 0.9 scale and the tween at the end grows it to full size.
        main.localScale = new Vector3(0.9f, 0.9f, 0.9f);

        Transform BuyNow = main.FindChild("BuyNow");
        BuyNow.gameObject.SetActive(false);

        curProductIndex = bannerInfo.productIndex;

        if(curProductIndex != -1)
        {
            bool isShopItem = SingletonMono<Managers>.I.ShopMgr.isShopItem(curProductIndex);

            // Defaults to 1, so a product without constraint type 30 always counts as buyable and
            // shows its price.
            int limitCount = 1;

            BuyNow.gameObject.SetActive(true);

            UILabel currencyLabel   = BuyNow.FindChild("Currency").GetComponent<UILabel>();;
            UILabel priceLabel      = BuyNow.FindChild("Price").GetComponent<UILabel>();;
            
            ProductData.ProductDataInfo productInfo = ProductData.GetProduct(curProductIndex).Value;
            ProductData.ProductPriceInfo productPrice = ProductData.GetProductPrice(curProductIndex, EUtil.MarketType.PlayStore).Value;

            // Sale status 2 shows the time left using only the day and hour parts: 1 day 5 hours
            // 40 minutes shows 1 and 5, and the minutes are dropped.
            if (productInfo.SaleStatus == 2)
            {
                DateTime endDate    = Convert.ToDateTime(productInfo.EndSales);
                TimeSpan time       = endDate - SingletonMono<Managers>.I.TimeEvent.Now;

                int days = time.Days;
                int hours = time.Hours;

                BuyNow.FindChild("Limit").GetComponent<UILabel>().text = LangData.Get("Text_747") + " : " + (days) + LangData.Get("Text_808") + " " + hours + LangData.Get("Text_809");
            }
            else
            {
                BuyNow.FindChild("Limit").GetComponent<UILabel>().text = string.Empty;
            }

            // Type 30 limits purchases. The remaining count comes from the owned shop item if
            // there is one, or else from the product's constraint value.
            if (productInfo.ConstraintType == 30)
            {
                limitCount = 0;

                // 구매한 상품인가 체크.
                if (isShopItem) {
                    ShopManager.ShopItem shopInfo = SingletonMono<Managers>.I.ShopMgr.GetShopItem(curProductIndex);
                    limitCount = shopInfo.RemainBuyCount;
                } else {
                    limitCount = productInfo.ConstraintValues;
                }
            }

            // A count of zero or less ticks the checkbox and closes the banner, so it is saved as
            // "don't show" and the next one opens. Several sold-out banners in a row are skipped
            // by nested SetBanner and OnEscapeKey calls. The return skips the sound and tween for
            // the skipped banner.
            if (limitCount > 0)
            {
                MarketItem item = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(productInfo.Product_ID);                
                
                if(item != null)
                {
                    // An empty or "NONE" currency code falls back to the text "BUY".
                    if (item.MarketCurrencyCode.Equals(string.Empty) || item.MarketCurrencyCode.Equals("NONE"))
                    {
                        currencyLabel.text = "BUY";
                    }
                    else
                    {
                        currencyLabel.text = item.MarketCurrencyCode;
                    }                   
                }
                else
                {
                    currencyLabel.GetComponent<UILabel>().text = "BUY";
                }
                // Without a market item the price is left blank.
                priceLabel.text = item != null ? item.MarketPriceAndCurrency : string.Empty;
            }
            else
            {
                main.FindChild("CheckBox").GetComponent<UIToggle>().value = true;
                OnEscapeKey();
                return;
            }
        }
        

        // 사운드 Open
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        TweenScale.Begin(main.gameObject, 0.2f, Vector3.one);
    }

    /// <summary>
    /// When there are no banners, or the index has already passed the last one, the popup closes
    /// instead of reading BannerInfos.
    /// </summary>
    public void SetData()
    {
        CFunc.Loading(false);
        if (curIndex >= maxIndex)
        {
            SetActive(false);
            return;
        }
        SetBanner(curIndex);        
    }

    /// <summary>
    /// Hides or shows only the panel; curIndex and the popup object stay as they are.
    /// </summary>
    public void Visible(bool visible)
    {
        main.gameObject.SetActive(visible);
    }

    #endregion

    #region Call_Func

    public void OnBtnClick()
    {
        // The click is routed by the name of the NGUI button that fired it.
        if (UIButton.current.name.Equals("CloseBtn"))
        {
            OnEscapeKey();
        }
        else if (UIButton.current.name.Equals("Texture"))
        {
            // 클릭타입 확인해서 링크
            EventBannerData.BannerInfo bannerInfo = EventBannerData.BannerInfos[curIndex];

            if (bannerInfo.linkType == EventBannerData.LinkType.Link)
            {
                Application.OpenURL(bannerInfo.url);
            }
            else if(bannerInfo.linkType == EventBannerData.LinkType.BuyNow)
            {
                // Buying needs a product on the current banner; otherwise the click does nothing.
                if(curProductIndex != -1)
                {
                    SingletonMono<Managers>.I.ShopMgr.RequestBuy(curProductIndex.ToString());
                }
            }
            else if (bannerInfo.linkType == EventBannerData.LinkType.InApp)
            {
                Debug.Log("=== " + bannerInfo.linkInAppType);
                // Normal shop tabs need level 4 and open through the Shop command. The raid and
                // duel coin tabs need level 10 and open through SpecialShop. Below the level
                // nothing opens, but the panel is still hidden.
                switch (bannerInfo.linkInAppType)
                {
                    case EventBannerData.LinkyInAppType.ChargeShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }
                        break;
                    case EventBannerData.LinkyInAppType.JalsanixShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }
                        break;
                    case EventBannerData.LinkyInAppType.PackageShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Package;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }
                        break;
                    case EventBannerData.LinkyInAppType.RandomBoxShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RandomBox;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }
                        break;
                    case EventBannerData.LinkyInAppType.RaidCoinShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 10)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.RaidCoin;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                        }                    
                        break;
                    case EventBannerData.LinkyInAppType.DuelCoinShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 10)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.DuelCoin;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, EUtil.MainUIMode.TopMenu);
                        }                    
                        break;
                    case EventBannerData.LinkyInAppType.FunctionShop:
                        if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4)
                        {
                            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
                        }                    
                        break;
                }
                // The panel is hidden while a shop is open. curIndex does not change, and the
                // popup is not destroyed.
                Visible(false);
            }
        }
    }

    /// <summary>
    /// Closes the current banner. The close button, Escape and sold-out skips in SetBanner all come
    /// here.
    /// </summary>
    public void OnEscapeKey()
    {
        // 다시보지 않기 체크
        if(main.FindChild("CheckBox").GetComponent<UIToggle>().value)
        {
            // The banner's own index field is saved, not its position in the list.
            EventBannerData.SetDontShowList(EventBannerData.BannerInfos[curIndex].index);
        }

        curIndex++;

        // Equality works because curIndex rises by one per close; with no banners, SetData closes
        // the popup before any banner is read.
        if (curIndex == maxIndex)
        {
            SetActive(false);

            // After the last banner, the daily event popup opens if the daily event gift has been
            // received.
            if(SingletonMono<Managers>.I.UserInfo.RecvDailyEventGift)
                UIEventPopup.SetActive(true, UIEventPopup.NoticeEventType.Daily);
        }
        else
        {
            // Shows the next banner in the same popup, with the same checkbox reset and pop-in
            // tween.
            SetBanner(curIndex);
        }
    }
    #endregion
}
