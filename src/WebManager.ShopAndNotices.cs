/*
 * Handles the socket replies for shop purchases, limited-product lists, nickname purchases and
 * broadcast notices, and builds the outgoing requests for limit lists, nickname purchases and
 * Apple in-app receipts. Each Send method wraps the account ID and its other arguments in an
 * OBJECT packet holding a pN name and an arg ARRAY, then emits it on the fromclient event. Each
 * Recv method checks that the e field is "0" before touching any state. Received data is written
 * into the shared UserInfo, ShopMgr.ShopItems and EffectMgr state and then pushed into whichever
 * UI panels are open. The shop and nickname handlers clear the loading indicator on both their
 * success and error paths.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Soomla.Store;
using SocketIO;

public partial class WebManager : MonoBehaviour
{
    #region buyproduct-상품 구매
    /// <summary>
    /// Applies a purchase the server has confirmed: it logs analytics, sets the new currency
    /// balance, then updates or adds the limit entry. It then plays the reward presentation chosen
    /// by IsRandomBox, where 0 is a plain product and 1 is a random box. Any other IsRandomBox
    /// value skips the presentation but still recomputes IsFreeProduct at the end.
    /// </summary>
    public void RecvBuyProduct(SocketIOEvent e)
    {
        // A reply without data is ignored entirely, so no town state request is sent and the
        // loading indicator is left as it is.
        if (null == e.data) return;
        SingletonMono<Managers>.I.Web.SendTownstate();

        if (CFunc.isWebLog == true) Debug.Log("RecvBuyProduct=>" + e.data);
        
        SingletonMono<Managers>.I.Web.SendTownstate();

        // Any error code other than "0" shows an error popup with text from SetError and stops,
        // leaving balances and shop limits untouched.
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            //실패 팝업
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon
                                , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                        (result) => { return; }, string.Empty, string.Empty,
                        string.Empty);

            return;
        }

        CFunc.Loading(false);

        // Both fields go through int.Parse, so a non-numeric value throws here, after loading has
        // already been cleared.
        int isRandomBox = int.Parse(e.data.GetField("IsRandomBox").ToString());
        int productIndex = int.Parse(e.data.GetField("ProductIndex").ToString());
        ProductData.ProductDataInfo pdi;
        // Reading .Value means GetProduct returns a nullable, so an unknown product index throws
        // InvalidOperationException here.
        pdi = (ProductData.GetProduct(productIndex)).Value;

        // The store item is looked up by the product's Product_ID. When it is found, its price and
        // currency feed four analytics calls; otherwise only LogItem runs, with "-1" as the ID and
        // -1 as the price.
        MarketItem mi = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(pdi.Product_ID);

        if (null != mi)
        {
            SingletonMono<Managers>.I.Analytics.LogItem(mi.ProductId, LangData.Get(pdi.Name), "" + productIndex, "" + pdi.ShopCategory, mi.Price, pdi.Quantity);
            SingletonMono<Managers>.I.AnalyticsMgr.SendAdBrixAnalytics(AnalyticsManager.AdBrixEvents.BuyWithParam, mi.ProductId.ToString(), mi.Price.ToString());
            SingletonMono<Managers>.I.AnalyticsMgr.AdBrixPurchase(mi.ProductId.ToString(), mi.Price, mi.MarketCurrencyCode, mi.MarketTitle); //광고 정산
            SingletonMono<Managers>.I.AnalyticsMgr.TrackPurchaseInAppleAppStore(mi.ProductId.ToString(), mi.MarketCurrencyCode, mi.Price, mi.ProductId + SingletonMono<Managers>.I.UserInfo.NickName);
        }
        else
        {
            SingletonMono<Managers>.I.Analytics.LogItem("-1", LangData.Get(pdi.Name), "" + productIndex, "" + pdi.ShopCategory, -1, pdi.Quantity);
        }


        // BuyInfo carries the balance after the purchase, not a delta, so MoneyValue overwrites
        // the matching UserInfo field. Gold and Jalsanix also play the purchase sound, and a
        // MoneyType outside the five cases changes nothing.
        SocketJSONObject aBuyInfo = e.data.GetField("BuyInfo");
        if (null != aBuyInfo)
        {
            EUtil.MoneyType j_MoneyType = (EUtil.MoneyType)int.Parse(aBuyInfo.GetField("MoneyType").ToString());
            int j_SellPrice = int.Parse(aBuyInfo.GetField("SellPrice").ToString());
            int j_MoneyValue = int.Parse(aBuyInfo.GetField("MoneyValue").ToString());
            switch (j_MoneyType)
            {
                case EUtil.MoneyType.Gold:
                    SingletonMono<Managers>.I.UserInfo.Gold = j_MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.Jalsanix:
                    SingletonMono<Managers>.I.UserInfo.Jalsanix = j_MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.FriendShipPoint:
                    SingletonMono<Managers>.I.UserInfo.FriendShipPoint = j_MoneyValue;
                    break;
                case EUtil.MoneyType.DuelCoin:
                    SingletonMono<Managers>.I.UserInfo.DuelCoin = j_MoneyValue;
                    break;
                case EUtil.MoneyType.RaidCoin:
                    SingletonMono<Managers>.I.UserInfo.RaidCoin = j_MoneyValue;
                    break;
            }
        }

        // LimitProductData refreshes the local purchase-limit entry for the bought product. An
        // existing entry is updated in place, and a new one is appended only when GetShopItem
        // finds none for the index.
        SocketJSONObject aLimitProductData = e.data.GetField("LimitProductData");
        if (null != aLimitProductData && aLimitProductData.Count > 0)
        {
            int j_Idx = int.Parse(aLimitProductData.GetField("ProductIndex").ToString());
            ShopManager.ShopItem j_ShopItem = SingletonMono<Managers>.I.ShopMgr.GetShopItem(j_Idx);
            if (null != j_ShopItem)
            {
                j_ShopItem.ConstraintType = int.Parse(aLimitProductData.GetField("ConstraintType").ToString());
                j_ShopItem.RemainBuyCount = int.Parse(aLimitProductData.GetField("RemainBuyCount").ToString());
                j_ShopItem.FreeRemainTime = int.Parse(aLimitProductData.GetField("FreeRemainTime").ToString());
                j_ShopItem.ResetRemainTime = int.Parse(aLimitProductData.GetField("ResetRemainTime").ToString());

                // Product index 101 also copies its reset time into UserInfo.MonthRemainTime and
                // makes the HUD reset its month timer. The same check is repeated in the new-entry
                // branch below.
                if (101 == j_Idx)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = j_ShopItem.ResetRemainTime;

                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                // A positive FreeRemainTime schedules a local push through PlatformUtil with that
                // value; zero or a negative value schedules nothing.
                if (j_ShopItem.FreeRemainTime > 0)
                {
                    PlatformUtil.FreePurchaseLocalPush(j_ShopItem.FreeRemainTime);
                }

                if (CFunc.isWebLog == true) Debug.Log("@@@@@@" + j_Idx + "@@" + j_ShopItem.ConstraintType + "@@" + j_ShopItem.RemainBuyCount + "@@" + j_ShopItem.FreeRemainTime + "@@" + j_ShopItem.ResetRemainTime);
            }
            else
            {
                // The new entry is built from the same four fields as the update branch plus its
                // Index. It is appended to ShopItems only after the same index 101 and free-time
                // handling.
                ShopManager.ShopItem shopItem = new ShopManager.ShopItem();
                shopItem.Index = j_Idx;
                shopItem.ConstraintType = int.Parse(aLimitProductData.GetField("ConstraintType").ToString());
                shopItem.RemainBuyCount = int.Parse(aLimitProductData.GetField("RemainBuyCount").ToString());
                shopItem.FreeRemainTime = int.Parse(aLimitProductData.GetField("FreeRemainTime").ToString());
                shopItem.ResetRemainTime = int.Parse(aLimitProductData.GetField("ResetRemainTime").ToString());

                if (101 == j_Idx)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = shopItem.ResetRemainTime;

                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                if (shopItem.FreeRemainTime > 0)
                {
                    PlatformUtil.FreePurchaseLocalPush(shopItem.FreeRemainTime);
                }

                if (CFunc.isWebLog == true) Debug.Log("######" + j_Idx + "##" + shopItem.ConstraintType + "##" + shopItem.RemainBuyCount + "##" + shopItem.FreeRemainTime + "##" + shopItem.ResetRemainTime);
                SingletonMono<Managers>.I.ShopMgr.ShopItems.Add(shopItem);
            }

            // CommonShop picks which shop window gets refreshed, and only if that window is open;
            // DataUpdate receives just the changed index.
            if (SingletonMono<Managers>.I.ShopMgr.CommonShop == true)
            {
                if (UIShop.GetActive()) UIShop.GetInst().DataUpdate(j_Idx);
            }
            else
            {
                if (UISpecialShop.GetActive()) UISpecialShop.GetInst().DataUpdate(j_Idx);
            }
        }

        // Rewards are parsed before the branches below, which read element 0, so the plain-product
        // branch expects at least one reward.
        List<UserManager.RewardItem> j_RewardItems = GetRewardItems(e.data);

        // Closes the buy popup and refreshes the HUD's Jalsanix display after a purchase.
        if (true == UIBuyZemPopup.GetActive())
        {
            UIBuyZemPopup.SetActive(false);
            CFunc.GetHUDC().RefreshBattleResetJalsanix();
        }


        // For a plain product, the type of the first reward picks the presentation: a sticker
        // effect, the card piece reward popup, or a generic success popup.
        if (0 == isRandomBox)
        //일반 상품
        {
            if (j_RewardItems[0].rType == EUtil.RewardType.Sticker)
            {
                CFunc.GetUICM().backButton.SetActive(false);
                UISpecialShop.SetActive(false, EUtil.ShopTab.RaidCoin);

                // If the effect prefab fails to load, the method returns early, which also skips
                // the IsFreeProduct refresh at the end.
                GameObject res = Resources.Load(CFunc.SetString("Effect/randombox")) as GameObject;
                if (res == null)
                    return;

                GameObject stickerEff = GameObject.Instantiate(res) as GameObject;
                stickerEff.name = "StickerEffect";
                Renderer[] r_StickerEffect = stickerEff.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in r_StickerEffect)
                {
                    // Setting lightmapIndex to -1 on every child renderer keeps the spawned effect
                    // from using any scene lightmap.
                    r.GetComponent<Renderer>().lightmapIndex = -1;
                }


                // Each sticker entry in ChangeList writes its SerialNumber into the effect, so
                // when there are several sticker entries only the last one's number is kept.
                SocketJSONObject changeList = e.data.GetField("ChangeList");
                for (int i = 0; i < changeList.Count; i++)
                {
                    EUtil.RewardType travType = (EUtil.RewardType)int.Parse(changeList[i].GetField("Type").ToString());

                    if (travType == EUtil.RewardType.Sticker)
                    {
                        int index = int.Parse(changeList[i].GetField("SerialNumber").ToString());
                        stickerEff.GetComponent<EffectUIload>().ItemIndex = index;
                        stickerEff.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.Shop;
                    }
                }
            }
            else if (j_RewardItems[0].rType == EUtil.RewardType.CardPiece)
            {
                // Card pieces open the reward popup as a ShopPiece reward and pass the whole
                // reward list.
                UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.ShopPiece,
                                        -1, j_RewardItems, -1, -1, 0);
            }
            else
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Shop
                                , LangData.Get("Text_20"), LangData.Get("Text_744"),
                        (result) => { return; }, string.Empty, string.Empty, string.Empty);
            }
        }
        else if (1 == isRandomBox)
        //랜덤박스 상품(루비 상품)
        {
            // For a random box, the back button is hidden and the shop is closed before the box
            // sequence starts.
            CFunc.GetUICM().backButton.SetActive(false);
            if (UIShop.GetActive())
                UIShop.SetActive(false, EUtil.ShopTab.RandomBox);

            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount = 0;
            // The play count restarts at 0, and the box count is divided by 5 with integer
            // division, so a RandomBoxCount of 10 gives a max count of 2 and a count of 7 gives 1.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount = int.Parse(e.data.GetField("RandomBoxCount").ToString()) / 5;

            SocketJSONObject changeList = e.data.GetField("ChangeList");
            // RandomBoxInfos is cleared first so entries from an earlier box don't mix with this
            // one. Each new entry keeps its ChangeList position as its index.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Clear();
            for (int i = 0; i < changeList.Count; i++)
            {
                EffectManager.RandomBoxInfo randomBoxInfo = new EffectManager.RandomBoxInfo();
                randomBoxInfo.index = i;
                randomBoxInfo.type = (EUtil.RewardType)int.Parse(changeList[i].GetField("Type").ToString());
                randomBoxInfo.MobIndex = int.Parse(changeList[i].GetField("MobIndex").ToString());
                SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Add(randomBoxInfo);
            }

            // Is4Rating is true only when the product's RefIndex is 20.
            SingletonMono<Managers>.I.EffectMgr.Is4Rating = (pdi.RefIndex == 20);

            // Playback starts only after the info list, both counts and the flag above have been
            // set.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlay();
        }

        // This runs at the end of every purchase path that reaches it, so the free-product flag
        // reflects the limit data updated above.
        SingletonMono<Managers>.I.UserInfo.IsFreeProduct = SingletonMono<Managers>.I.ShopMgr.IsHaveFreeProduct(EUtil.ShopTab.None);
    }
    #endregion

    #region limitproductlist-리셋시간 체크
    /// <summary>
    /// Sends the limitproductlist packet with the account ID as its only argument, without turning
    /// on the loading indicator.
    /// </summary>
    public void SendLimitProductList()
    {
        SocketJSONObject pak = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        pak.AddField("pN", "limitproductlist");
        {
            SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
            pak.AddField("arg", arg);

            arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        }

        if (CFunc.isWebLog == true) Debug.Log("SendLimitProductList!!!!!");
        Emit("fromclient", pak);
    }

    /// <summary>
    /// Replaces ShopMgr.ShopItems wholesale with Product_LimitList from the reply. It then
    /// refreshes the open shop and banner and the daily-package check on the HUD.
    /// </summary>
    public void RecvLimitProductList(SocketIOEvent e)
    {
        if (null == e.data) return;

        if (CFunc.isWebLog == true) Debug.Log("RecvLimitProductList=>" + e.data);

        // On error, the popup callback still refreshes the banner if it is open, while the shop
        // item list stays as it was.
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            //실패 팝업
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Shop
                                , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                        (result) =>
                        {
                            if (true == UIBanner.GetActive())
                                UIBanner.GetInst().SetData();
                        }, string.Empty, string.Empty,
                        string.Empty);
            return;
        }

        // The list is cleared before parsing, so a success reply without Product_LimitList leaves
        // it empty rather than stale.
        SingletonMono<Managers>.I.ShopMgr.ShopItems.Clear();

        SocketJSONObject productLimitList = e.data.GetField("Product_LimitList");
        if (null != productLimitList)
        {
            for (int i = 0; i < productLimitList.Count; i++)
            {
                ShopManager.ShopItem shopItem = new ShopManager.ShopItem();

                shopItem.Index = int.Parse(productLimitList[i].GetField("ProductIndex").ToString());
                shopItem.ConstraintType = int.Parse(productLimitList[i].GetField("ConstraintType").ToString());
                shopItem.RemainBuyCount = int.Parse(productLimitList[i].GetField("RemainBuyCount").ToString());
                shopItem.FreeRemainTime = int.Parse(productLimitList[i].GetField("FreeRemainTime").ToString());
                shopItem.ResetRemainTime = int.Parse(productLimitList[i].GetField("ResetRemainTime").ToString());

                SingletonMono<Managers>.I.ShopMgr.ShopItems.Add(shopItem);
            }
        }


        if (true == UIShop.GetActive())
            UIShop.GetInst().SetData();

        if (true == UIBanner.GetActive())
            UIBanner.GetInst().SetData();

        CFunc.Loading(false);

        // 리셋된 일일 패키지 정보를 즉시 갱신.
        CFunc.GetHUDC().CheckDailyPackageUpodate();
    }
    #endregion

    #region buyproduct_nickname-닉네임 구매
    /// <summary>
    /// Turns on the loading indicator before sending; the reply handler turns it off on every path
    /// that gets past the null check. The arguments go in the order account ID, product index,
    /// nickname.
    /// </summary>
    public void SendBuyProductNickName(string nickname, int productIndex)
    {
        CFunc.Loading(true);

        SocketJSONObject pak = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        pak.AddField("pN", "buyproduct_nickname");
        {
            SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
            pak.AddField("arg", arg);

            arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
            arg.Add(productIndex);
            arg.Add(nickname);
        }

        if (CFunc.isWebLog == true) Debug.Log("SendBuyProductNickName!!!!!");
        Emit("fromclient", pak);
    }

    public void RecvBuyProductNickName(SocketIOEvent e)
    {
        if (null == e.data) return;

        Debug.Log("RecvBuyProductNickName=>" + e.data);

        // Error 106503 gets its own localized message. It is checked before the generic non-zero
        // branch, which would otherwise catch it.
        if (e.data["e"].ToString().Equals("106503"))
        {
            CFunc.Loading(false);
            //실패 팝업
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1243"), (result) => { return; }, string.Empty, string.Empty, string.Empty);
            return;
        }
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            //실패 팝업
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None
                                , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                        (result) => { return; }, string.Empty, string.Empty, string.Empty);
            return;
        }

        CFunc.Loading(false);

        SocketJSONObject aBuyInfo = e.data.GetField("BuyInfo");
        if (null != aBuyInfo)
        {
            EUtil.MoneyType j_MoneyType = (EUtil.MoneyType)int.Parse(aBuyInfo.GetField("MoneyType").ToString());
            int j_SellPrice = int.Parse(aBuyInfo.GetField("SellPrice").ToString());
            int j_MoneyValue = int.Parse(aBuyInfo.GetField("MoneyValue").ToString());
            switch (j_MoneyType)
            {
                case EUtil.MoneyType.Gold:
                    SingletonMono<Managers>.I.UserInfo.Gold = j_MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.Jalsanix:
                    SingletonMono<Managers>.I.UserInfo.Jalsanix = j_MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.FriendShipPoint:
                    SingletonMono<Managers>.I.UserInfo.FriendShipPoint = j_MoneyValue;
                    break;
                case EUtil.MoneyType.DuelCoin:
                    SingletonMono<Managers>.I.UserInfo.DuelCoin = j_MoneyValue;
                    break;
                case EUtil.MoneyType.RaidCoin:
                    SingletonMono<Managers>.I.UserInfo.RaidCoin = j_MoneyValue;
                    break;
            }
        }

        // The top bar is refreshed right after the balance update, before the limit data and the
        // nickname are applied.
        CFunc.GetHUDC().TopInfos.SetValueUpdate();

        // Runs the same limit-entry update as RecvBuyProduct, but without the free-purchase local
        // push.
        SocketJSONObject aLimitProductData = e.data.GetField("LimitProductData");
        if (null != aLimitProductData && aLimitProductData.Count > 0)
        {
            int j_Idx = int.Parse(aLimitProductData.GetField("ProductIndex").ToString());
            ShopManager.ShopItem j_ShopItem = SingletonMono<Managers>.I.ShopMgr.GetShopItem(j_Idx);
            if (null != j_ShopItem)
            {
                j_ShopItem.ConstraintType = int.Parse(aLimitProductData.GetField("ConstraintType").ToString());
                j_ShopItem.RemainBuyCount = int.Parse(aLimitProductData.GetField("RemainBuyCount").ToString());
                j_ShopItem.FreeRemainTime = int.Parse(aLimitProductData.GetField("FreeRemainTime").ToString());
                j_ShopItem.ResetRemainTime = int.Parse(aLimitProductData.GetField("ResetRemainTime").ToString());

                if (101 == j_Idx)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = j_ShopItem.ResetRemainTime;

                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                if (CFunc.isWebLog == true) Debug.Log("@@@@@@" + j_Idx + "@@" + j_ShopItem.ConstraintType + "@@" + j_ShopItem.RemainBuyCount + "@@" + j_ShopItem.FreeRemainTime + "@@" + j_ShopItem.ResetRemainTime);
            }
            else
            {
                ShopManager.ShopItem shopItem = new ShopManager.ShopItem();
                shopItem.Index = j_Idx;
                shopItem.ConstraintType = int.Parse(aLimitProductData.GetField("ConstraintType").ToString());
                shopItem.RemainBuyCount = int.Parse(aLimitProductData.GetField("RemainBuyCount").ToString());
                shopItem.FreeRemainTime = int.Parse(aLimitProductData.GetField("FreeRemainTime").ToString());
                shopItem.ResetRemainTime = int.Parse(aLimitProductData.GetField("ResetRemainTime").ToString());

                if (101 == j_Idx)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = shopItem.ResetRemainTime;

                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                if (CFunc.isWebLog == true) Debug.Log("######" + j_Idx + "##" + shopItem.ConstraintType + "##" + shopItem.RemainBuyCount + "##" + shopItem.FreeRemainTime + "##" + shopItem.ResetRemainTime);
                SingletonMono<Managers>.I.ShopMgr.ShopItems.Add(shopItem);
            }

            if (SingletonMono<Managers>.I.ShopMgr.CommonShop == true)
            {
                if (UIShop.GetActive()) UIShop.GetInst().DataUpdate(j_Idx);
            }
            else
            {
                if (UISpecialShop.GetActive()) UISpecialShop.GetInst().DataUpdate(j_Idx);
            }
        }

        // The new nickname is taken from the reply, not from the value that was sent, and the
        // profile display is refreshed afterwards.
        SingletonMono<Managers>.I.UserInfo.NickName = e.data.GetField("NewNickName").str;

        CFunc.GetHUDC().TopInfos.SetProfileUpdate();

        // The nickname popup closes only after every step above has run.
        if (UINickPopup.GetActive())
            UINickPopup.SetActive(false, 1);
    }
    #endregion

    #region noticehero-알림 소환
    /// <summary>
    /// Builds a chat line from a broadcast summon: the prefix text, then a formatted message
    /// holding the nickname, the mob's rating and its localized name.
    /// </summary>
    public void RecvNoticeHero(SocketIOEvent e)
    {
        if (null == e.data) return;

        if (CFunc.isWebLog == true) Debug.Log("RecvNoticeHero=>" + e.data);

        // Error replies are dropped silently, with no popup and no loading change.
        if (!e.data["e"].ToString().Equals("0"))
        {

            return;
        }

        string nickName = e.data.GetField("NickName").str;
        int MobIndex = int.Parse(e.data.GetField("MobIndex").ToString());

        var mobData = MobData.I.GetMobInfo(MobIndex);
        // An unknown MobIndex makes GetMobInfo return no value, and the notice is skipped.
        if (!mobData.HasValue)
            return;

        string lastChat = LangData.Get("Text_977") + " " + string.Format(LangData.Get("Text_853"), nickName, mobData.Value.Rating, LangData.Get(mobData.Value.Name));

        // The line is stored through AddChatting and appended to the chat window only if it is
        // open. The HUD's last-chat line is refreshed either way.
        CFunc.AddChatting(lastChat);

        // 채팅창 갱신 호출
        if (UIChat.GetActive())
        {
            UIChat.GetInst().AddMsg(lastChat);
        }
        CFunc.GetHUDC().SetLastChat();
    }
    #endregion

    #region notice-알림
    public void RecvNotice(SocketIOEvent e)
    {
        if (null == e.data) return;

        if (CFunc.isWebLog == true) Debug.Log("RecvNotice=>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {

            return;
        }

        // Follows the same flow as RecvNoticeHero, but puts the raw Note text after the prefix
        // instead of a formatted message.
        string note = e.data.GetField("Note").str;

        string lastChat = LangData.Get("Text_977") + " " + note;

        CFunc.AddChatting(lastChat);

        // 채팅창 갱신 호출
        if (UIChat.GetActive())
        {
            UIChat.GetInst().AddMsg(lastChat);
        }

        CFunc.GetHUDC().SetLastChat();
    }
    #endregion

    /// <summary>
    /// Removes spaces by joining the text before and after each one, so "a b c" becomes "ab c" and
    /// then "abc". The loop continues only while IndexOf returns more than 0. A space at position 0
    /// therefore halts it, and " a b" is returned unchanged; an empty string comes back empty.
    /// </summary>
    string subGap(string _str)
    {
        int nGap = 0, gapIdx = 0;
        string tempStr = _str;
        string tempStr1 = "";

        while (tempStr.IndexOf(" ") > 0)
        {
            gapIdx = tempStr.IndexOf(" ");
            tempStr1 = tempStr.Substring(0, gapIdx);
            nGap = gapIdx + 1;
            tempStr1 += tempStr.Substring(gapIdx + 1);
            tempStr = tempStr1;
        }
        return tempStr;
    }

    #region buyproduct_inappapple-주문시 사용(apple store 구매)
    /// <summary>
    /// Sends an Apple purchase with the arguments account ID, product ID, the constant 2, the item
    /// index, and the receipt text r flattened into one string.
    /// </summary>
    public void SendBuyproduct_inappapple(int itemIndex, string ProductID, string r)
    {
        SocketJSONObject pak = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        pak.AddField("pN", "buyproduct_inappapple");
        {
            SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
            pak.AddField("arg", arg);

            arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
            arg.Add(ProductID);
            arg.Add(2);
            arg.Add(itemIndex);

            Debug.Log("SendBuyproduct_inappapple!!!!! Start =>" + r);

            string DelDuplicate = string.Empty;
            int cnt = 0;

            // Each line of r is trimmed and joined with no separator, so "ab\n  cd " becomes
            // "abcd", and cnt counts the lines read. An empty r gives an empty string and a count
            // of 0.
            using (StringReader reader = new StringReader(r))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    DelDuplicate += line;
                    cnt++;
                }
            }

            arg.Add(DelDuplicate);

            Debug.Log("Line Cnt = > " + cnt);
            Debug.Log("r =>" + DelDuplicate);
        }

        if (CFunc.isWebLog == true) Debug.Log("SendBuyproduct_inappapple!!!!!");
        Emit("fromclient", pak);

    }
    #endregion
}
