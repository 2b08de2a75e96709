/*
 * Handles the socket request and reply pairs for in-app purchases, the daily dungeon index, the
 * social login, coupon redemption and kick notices, and applies experience changes from server
 * replies. Each Send method builds an object with a "pN" command name and an ordered "arg" array
 * that starts with the account ID, then emits it on the "fromclient" event. Each Recv method takes
 * the matching reply, returns early when data is null, and treats any "e" value other than "0" as
 * an error to show in a popup. The two purchase receivers run the same pipeline: request town
 * state, record analytics for the market item, set one currency balance, update or add the
 * limited-product entry, close the buying UI, then show either a reward result or the random box
 * sequence. Shared state lives on the Managers singleton, reached through
 * SingletonMono<Managers>.I.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using Soomla.Store;
using UnityEngine.UI;

#region DOTWEEN
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
#endregion

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Handles the purchase reply for this store path. It matches RecvBuyproduct_inappapple's twin
    /// RecvBuyproduct_Inapp step for step, except for the tracking call, which here passes the
    /// product id joined with the player's nickname as its fourth argument.
    /// </summary>
    public void RecvBuyproduct_inappapple(SocketIO.SocketIOEvent e)
    {
        // A reply with no data is ignored, and the loading indicator is left as it was.
        if (e.data == null)
            return;

        // Town state is requested before the error check, so it is sent even when the purchase
        // reply carries an error code.
        SingletonMono<Managers>.I.Web.SendTownstate();

        if (CFunc.isWebLog)
            Debug.Log("RecvBuyproduct_inappapple=>" + e.data);

        // Any error code other than "0" hides the loader and shows the text that CFunc.SetError
        // gives for that code. The popup callback does nothing, so no user state changes on
        // failure.
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        CFunc.Loading(false);

        // IsRandomBox picks the final branch below. A value of 0 shows a reward result, 1 plays
        // the random box sequence, and any other value skips both.
        int RealPrice = int.Parse(e.data.GetField("IsRandomBox").ToString());
        int ProductIndex = int.Parse(e.data.GetField("ProductIndex").ToString());
        var BuyInfo = e.data.GetField("BuyInfo");

        ProductData.ProductDataInfo ProductInfo = new ProductData.ProductDataInfo();
        var TempProductInfo = ProductData.GetProduct(ProductIndex);
        ProductInfo = TempProductInfo.Value;
        
        // The market item is optional. When the store has no entry for Product_ID, the analytics
        // calls are skipped, but currency, limits and rewards are still applied.
        MarketItem item = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(ProductInfo.Product_ID);
        if (item != null)
        {
            Debug.Log("MITEM==> " + item.ProductId + " PRICE: " + item.Price + " CCode: " + item.MarketCurrencyCode);

            SingletonMono<Managers>.I.AnalyticsMgr.SendAdBrixAnalytics(AnalyticsManager.AdBrixEvents.BuyWithParam, item.ProductId.ToString(), item.Price.ToString());
            SingletonMono<Managers>.I.AnalyticsMgr.AdBrixPurchase(item.ProductId.ToString(), item.Price, item.MarketCurrencyCode, item.MarketTitle);
            SingletonMono<Managers>.I.AnalyticsMgr.TrackPurchaseInAppleAppStore(item.ProductId.ToString(), item.MarketCurrencyCode, (double)item.Price, item.ProductId + SingletonMono<Managers>.I.UserInfo.NickName, null);
        }

        // BuyInfo holds the post-purchase currency. MoneyValue is assigned as the new balance
        // rather than added, so for Gold a MoneyValue of 1500 sets Gold to 1500 whatever it was
        // before.
        if (BuyInfo != null)
        {
            EUtil.MoneyType MoneyType = (EUtil.MoneyType)int.Parse(BuyInfo.GetField("MoneyType").ToString());
            int SellPrice = int.Parse(BuyInfo.GetField("SellPrice").ToString());
            int MoneyValue = int.Parse(BuyInfo.GetField("MoneyValue").ToString());

            var monytype = (int)MoneyType;
            // The log line joins the nickname, "Step3", the level, the local time, the product
            // index and the numeric money type with slashes.
            string sLog = SingletonMono<Managers>.I.UserInfo.NickName + "/Step3/" + SingletonMono<Managers>.I.UserInfo.UserLevel + "/" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
               "/ProductIndex/" + ProductIndex.ToString() + "/MoneyType/" + monytype.ToString();
            SingletonMono<Managers>.I.Analytics.LogEvent("BuyShop", "ZemBuy", sLog, MoneyValue);

            switch (MoneyType)
            {
                case EUtil.MoneyType.Gold:
                    SingletonMono<Managers>.I.UserInfo.Gold = MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.Jalsanix:
                    SingletonMono<Managers>.I.UserInfo.Jalsanix = MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.FriendShipPoint:
                    SingletonMono<Managers>.I.UserInfo.FriendShipPoint = MoneyValue;
                    break;
                // Cash gets no balance update here. Only the analytics log above records it.
                case EUtil.MoneyType.Cash:
                    break;
                case EUtil.MoneyType.DuelCoin:
                    SingletonMono<Managers>.I.UserInfo.DuelCoin = MoneyValue;
                    break;
                case EUtil.MoneyType.RaidCoin:
                    SingletonMono<Managers>.I.UserInfo.RaidCoin = MoneyValue;
                    break;
            }
        }
       
        // LimitProductData carries the purchase limits of one product. A missing or empty object
        // leaves the shop items and the shop UI untouched.
        SocketJSONObject LimitProductData = e.data.GetField("LimitProductData");

        if (LimitProductData != null && LimitProductData.Count > 0)
        {
            // The limited row is chosen by the ProductIndex inside LimitProductData, not by the
            // top-level ProductIndex parsed earlier.
            int index = int.Parse(LimitProductData.GetField("ProductIndex").ToString());

            // An existing ShopItem is updated in place. Otherwise a new one is built from the same
            // four fields and appended, so ShopItems gains at most one entry per reply.
            var shopitem = SingletonMono<Managers>.I.ShopMgr.GetShopItem(index);
            if (shopitem != null)
            {
                shopitem.ConstraintType = int.Parse(LimitProductData.GetField("ConstraintType").ToString());
                shopitem.RemainBuyCount = int.Parse(LimitProductData.GetField("RemainBuyCount").ToString());
                shopitem.FreeRemainTime = int.Parse(LimitProductData.GetField("FreeRemainTime").ToString());
                shopitem.ResetRemainTime = int.Parse(LimitProductData.GetField("ResetRemainTime").ToString());

                // Index 101 is the only product whose ResetRemainTime is also copied into
                // MonthRemainTime and pushed to the HUD timer.
                if (index == 101)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = shopitem.ResetRemainTime;
                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                if (CFunc.isWebLog)
                    Debug.Log("@@@@@@" + index + "@@" + shopitem.ConstraintType + "@@"
                     + shopitem.RemainBuyCount + "@@" + shopitem.FreeRemainTime + "@@" + shopitem.ResetRemainTime);
            }
            else
            {
                ShopManager.ShopItem TempData = new ShopManager.ShopItem();
                TempData.Index = index;
                TempData.ConstraintType = int.Parse(LimitProductData.GetField("ConstraintType").ToString());
                TempData.RemainBuyCount = int.Parse(LimitProductData.GetField("RemainBuyCount").ToString());
                TempData.FreeRemainTime = int.Parse(LimitProductData.GetField("FreeRemainTime").ToString());
                TempData.ResetRemainTime = int.Parse(LimitProductData.GetField("ResetRemainTime").ToString());
                if (index == 101)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = TempData.ResetRemainTime;
                    CFunc.GetHUDC().ResetMonthRemainTime();
                }


                if (CFunc.isWebLog)
                    Debug.Log("######" + index + "##" + TempData.ConstraintType + "##"
                  + TempData.RemainBuyCount + "##" + TempData.FreeRemainTime + "##" + TempData.ResetRemainTime);

                SingletonMono<Managers>.I.ShopMgr.ShopItems.Add(TempData);
            }

            // CommonShop decides which shop window refreshes the row for this index. A window that
            // is not open is not touched.
            if (SingletonMono<Managers>.I.ShopMgr.CommonShop)
            {
                if (UIShop.GetActive())
                    UIShop.GetInst().DataUpdate(index);
            }
            else
            {
                if (UISpecialShop.GetActive())
                    UISpecialShop.GetInst().DataUpdate(index);
            }
        }

        // Rewards are parsed once here, and both reward branches below use the same list.
        List<UserManager.RewardItem> rewardItems = GetRewardItems(e.data);

        // An open currency purchase popup is closed, and the HUD's Jalsanix display is refreshed
        // after the balance above may have changed.
        if (UIBuyZemPopup.GetActive())
        {
            UIBuyZemPopup.SetActive(false);
            CFunc.GetHUDC().RefreshBattleResetJalsanix();
        }

        // An open banner is closed through its escape-key handler, the same path a back press
        // takes.
        if (UIBanner.GetActive())
            UIBanner.GetInst().OnEscapeKey();

        #region
        if (RealPrice == 0)
        {
            // Only the first reward's type picks the presentation, so this branch expects
            // GetRewardItems to return at least one item. Sticker plays an effect, CardPiece opens
            // the reward popup, and anything else shows a generic message.
            if (rewardItems[0].rType == EUtil.RewardType.Sticker)
            {
                CFunc.GetUICM().backButton.SetActive(false);
                UISpecialShop.SetActive(false, EUtil.ShopTab.RaidCoin);

                // If the effect prefab fails to load, the handler returns here with the back
                // button and special shop already hidden and no reward shown.
                GameObject randombox = Resources.Load(CFunc.SetString("Effect/randombox")) as GameObject;
                if (randombox == null)
                    return;

                GameObject effects = Instantiate(randombox) as GameObject;
                effects.name = "StickerEffect";
                var libmap = effects.GetComponentsInChildren<Renderer>();
                foreach (Renderer render in libmap)
                {
                    // A lightmapIndex of -1 tells Unity not to apply a baked lightmap to each
                    // renderer of the instantiated effect.
                    render.GetComponent<Renderer>().lightmapIndex = -1;
                }

                var ChangeList = e.data.GetField("ChangeList");
                // Each Sticker entry writes the same EffectUIload fields, so with several stickers
                // only the last one's SerialNumber is kept. Non-sticker entries are skipped.
                for (int i = 0; i < ChangeList.Count; i++)
                {
                    EUtil.RewardType rtype = (EUtil.RewardType)int.Parse(ChangeList[i].GetField("Type").ToString());
                    if (rtype != EUtil.RewardType.Sticker)
                        continue;
                     
                    int ItemIndex = int.Parse(ChangeList[i].GetField("SerialNumber").ToString());

                    effects.GetComponent<EffectUIload>().ItemIndex = ItemIndex;
                    effects.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.Shop;
                }                
            }
            else if (rewardItems[0].rType == EUtil.RewardType.CardPiece)
            {
                // The reward popup receives the whole reward list, with -1 as its third argument.
                UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.ShopPiece, -1, rewardItems);
            }
            else
            {
                // Rewards other than Sticker or CardPiece get only a localized message. The list
                // itself is not shown.
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Shop, LangData.Get("Text_20"), LangData.Get("Text_744"), result => { });
            }
        }
        else if (RealPrice == 1)
        {
            // For random boxes the normal shop on its RandomBox tab is hidden, unlike the sticker
            // path, which closes the special shop.
            CFunc.GetUICM().backButton.SetActive(false);
            UIShop.SetActive(false, EUtil.ShopTab.RandomBox);

            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount = 0;
            // This uses integer division: a RandomBoxCount of 10 gives a RandomBoxMaxCount of 2,
            // and 7 gives 1.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount = int.Parse(e.data.GetField("RandomBoxCount").ToString()) / 5;

            var ChangeList = e.data.GetField("ChangeList");

            // RandomBoxInfos is cleared and refilled in ChangeList order before RandomBoxPlay
            // reads it, with index holding each entry's position. The play counter was reset to 0
            // above for the same run.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Clear();
            for (int i = 0; i < ChangeList.Count; i++)
            {
                var newinfo = new EffectManager.RandomBoxInfo();
                newinfo.index = i;
                newinfo.type = (EUtil.RewardType)int.Parse(ChangeList[i].GetField("Type").ToString());
                // Each entry here needs numeric Type and MobIndex fields. SerialNumber is not read
                // on this path.
                newinfo.MobIndex = int.Parse(ChangeList[i].GetField("MobIndex").ToString());

                SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Add(newinfo);
            }
            SingletonMono<Managers>.I.EffectMgr.Is4Rating = false;
            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlay();
        }
        #endregion
    }

    /// <summary>
    /// Sends the store's purchase data with the arguments in a fixed order: account ID, product
    /// index, market type, receipt JSON, signature. Unlike the other senders, it does not turn the
    /// loading indicator on.
    /// </summary>
    public void SendBuyproduct_Inapp(string pIndex, int MarketType, string originalJson, string signature)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        obj.AddField("pN", "buyproduct_inapp");
        SocketJSONObject argArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", argArray);

        argArray.Add(SingletonMono<Managers>.I.UserInfo.AccountID); //계정아이디
        // pIndex must be a decimal integer string. Otherwise int.Parse throws FormatException and
        // nothing is sent.
        int productIndex = int.Parse(pIndex);
        argArray.Add(productIndex); //제품인덱스
        argArray.Add(MarketType);
        // originalJson is parsed and added as a nested JSON object, not as a string, so it must be
        // valid JSON text.
        SocketJSONObject data = new SocketJSONObject(originalJson);
        argArray.Add(data); //originalJson 데이터
        argArray.Add(signature); //signature

        if (CFunc.isWebLog)
            Debug.Log("SendBuyproduct_Inapp!!!!!");
        Emit("fromclient", obj);
    }

    /// <summary>
    /// Handles the purchase reply for the other store path. Its steps and edge cases are the same
    /// as RecvBuyproduct_inappapple; only the tracking call and the jsondata built from the market
    /// item differ.
    /// </summary>
    public void RecvBuyproduct_Inapp(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        // As in the other purchase handler, town state is requested even when the reply turns out
        // to be an error.
        SingletonMono<Managers>.I.Web.SendTownstate();

        if (CFunc.isWebLog)
            Debug.Log("RecvBuyproduct_Inapp=>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        CFunc.Loading(false);

        // 0 leads to the reward result branch and 1 to the random box branch; other values show
        // nothing at the end.
        int RealPrice = int.Parse(e.data.GetField("IsRandomBox").ToString());
        int ProductIndex = int.Parse(e.data.GetField("ProductIndex").ToString());
        var BuyInfo = e.data.GetField("BuyInfo");

        ProductData.ProductDataInfo ProductInfo = new ProductData.ProductDataInfo();
        var TempProductInfo = ProductData.GetProduct(ProductIndex);
        ProductInfo = TempProductInfo.Value;

        MarketItem item = SingletonMono<Managers>.I.ShopMgr.GetMarketItem(ProductInfo.Product_ID);
        JSONObject jsondata = item != null ? item.toJSONObject() : null;

        if (item != null)
        {
            Debug.Log("MITEM==> " + item.ProductId + " PRICE: " + item.Price + " CCode: " + item.MarketCurrencyCode);

            SingletonMono<Managers>.I.AnalyticsMgr.SendAdBrixAnalytics(AnalyticsManager.AdBrixEvents.BuyWithParam, item.ProductId.ToString(), item.Price.ToString());
            SingletonMono<Managers>.I.AnalyticsMgr.AdBrixPurchase(item.ProductId.ToString(), item.Price, item.MarketCurrencyCode, item.MarketTitle);
            // Tracking here passes the fixed text "Android OS" where the other purchase handler
            // passes the product id plus the nickname.
            SingletonMono<Managers>.I.AnalyticsMgr.TrackPurchaseInGooglePlayStore(item.ProductId.ToString(), item.MarketCurrencyCode, (double)item.Price, "Android OS", null);
        }

        // Balances are overwritten with MoneyValue, not incremented, and Cash is left unchanged.
        if (BuyInfo != null)
        {
            EUtil.MoneyType MoneyType = (EUtil.MoneyType)int.Parse(BuyInfo.GetField("MoneyType").ToString());
            int SellPrice = int.Parse(BuyInfo.GetField("SellPrice").ToString());
            int MoneyValue = int.Parse(BuyInfo.GetField("MoneyValue").ToString());

            var monytype = (int)MoneyType;
            string sLog = SingletonMono<Managers>.I.UserInfo.NickName + "/Step3/" + SingletonMono<Managers>.I.UserInfo.UserLevel + "/" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
               "/ProductIndex/" + ProductIndex.ToString() + "/MoneyType/" + monytype.ToString();
            SingletonMono<Managers>.I.Analytics.LogEvent("BuyShop", "ZemBuy", sLog, MoneyValue);

            switch (MoneyType)
            {
                case EUtil.MoneyType.Gold:
                    SingletonMono<Managers>.I.UserInfo.Gold = MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.Jalsanix:
                    SingletonMono<Managers>.I.UserInfo.Jalsanix = MoneyValue;
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_BuyGoldJalsanix);
                    break;
                case EUtil.MoneyType.FriendShipPoint:
                    SingletonMono<Managers>.I.UserInfo.FriendShipPoint = MoneyValue;
                    break;
                case EUtil.MoneyType.Cash:
                    break;
                case EUtil.MoneyType.DuelCoin:
                    SingletonMono<Managers>.I.UserInfo.DuelCoin = MoneyValue;
                    break;
                case EUtil.MoneyType.RaidCoin:
                    SingletonMono<Managers>.I.UserInfo.RaidCoin = MoneyValue;
                    break;
            }
        }
       
        SocketJSONObject LimitProductData = e.data.GetField("LimitProductData");

        // An existing limited item is updated, or a new one is appended. Index 101 also resets the
        // monthly timer on the HUD.
        if (LimitProductData != null && LimitProductData.Count > 0)
        {
            int index = int.Parse(LimitProductData.GetField("ProductIndex").ToString());

            var shopitem = SingletonMono<Managers>.I.ShopMgr.GetShopItem(index);
            if (shopitem != null)
            {
                shopitem.ConstraintType = int.Parse(LimitProductData.GetField("ConstraintType").ToString());
                shopitem.RemainBuyCount = int.Parse(LimitProductData.GetField("RemainBuyCount").ToString());
                shopitem.FreeRemainTime = int.Parse(LimitProductData.GetField("FreeRemainTime").ToString());
                shopitem.ResetRemainTime = int.Parse(LimitProductData.GetField("ResetRemainTime").ToString());

                if (index == 101)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = shopitem.ResetRemainTime;
                    CFunc.GetHUDC().ResetMonthRemainTime();
                }

                if (CFunc.isWebLog)
                    Debug.Log("@@@@@@" + index + "@@" + shopitem.ConstraintType + "@@"
                     + shopitem.RemainBuyCount + "@@" + shopitem.FreeRemainTime + "@@" + shopitem.ResetRemainTime);
            }
            else
            {
                ShopManager.ShopItem TempData = new ShopManager.ShopItem();
                TempData.Index = index;
                TempData.ConstraintType = int.Parse(LimitProductData.GetField("ConstraintType").ToString());
                TempData.RemainBuyCount = int.Parse(LimitProductData.GetField("RemainBuyCount").ToString());
                TempData.FreeRemainTime = int.Parse(LimitProductData.GetField("FreeRemainTime").ToString());
                TempData.ResetRemainTime = int.Parse(LimitProductData.GetField("ResetRemainTime").ToString());
                if (index == 101)
                {
                    SingletonMono<Managers>.I.UserInfo.MonthRemainTime = TempData.ResetRemainTime;
                    CFunc.GetHUDC().ResetMonthRemainTime();
                }


                if (CFunc.isWebLog)
                    Debug.Log("######" + index + "##" + TempData.ConstraintType + "##"
                  + TempData.RemainBuyCount + "##" + TempData.FreeRemainTime + "##" + TempData.ResetRemainTime);

                SingletonMono<Managers>.I.ShopMgr.ShopItems.Add(TempData);
            }

            if (SingletonMono<Managers>.I.ShopMgr.CommonShop)
            {
                if (UIShop.GetActive())
                    UIShop.GetInst().DataUpdate(index);
            }
            else
            {
                if (UISpecialShop.GetActive())
                    UISpecialShop.GetInst().DataUpdate(index);
            }
        }

        List<UserManager.RewardItem> rewardItems = GetRewardItems(e.data);

        if (UIBuyZemPopup.GetActive())
        {
            UIBuyZemPopup.SetActive(false);
            CFunc.GetHUDC().RefreshBattleResetJalsanix();
        }

        if (UIBanner.GetActive())
            UIBanner.GetInst().OnEscapeKey();

        #region
        // Only rewardItems[0] decides between the sticker effect, the card piece popup and the
        // generic message.
        if (RealPrice == 0)
        {
            if (rewardItems[0].rType == EUtil.RewardType.Sticker)
            {
                CFunc.GetUICM().backButton.SetActive(false);
                UISpecialShop.SetActive(false, EUtil.ShopTab.RaidCoin);

                GameObject randombox = Resources.Load(CFunc.SetString("Effect/randombox")) as GameObject;
                if (randombox == null)
                    return;

                GameObject effects = Instantiate(randombox) as GameObject;
                effects.name = "StickerEffect";
                var libmap = effects.GetComponentsInChildren<Renderer>();
                foreach (Renderer render in libmap)
                {
                    render.GetComponent<Renderer>().lightmapIndex = -1;
                }

                var ChangeList = e.data.GetField("ChangeList");
                for (int i = 0; i < ChangeList.Count; i++)
                {
                    EUtil.RewardType rtype = (EUtil.RewardType)int.Parse(ChangeList[i].GetField("Type").ToString());
                    if (rtype != EUtil.RewardType.Sticker)
                        continue;

                    int ItemIndex = int.Parse(ChangeList[i].GetField("SerialNumber").ToString());

                    effects.GetComponent<EffectUIload>().ItemIndex = ItemIndex;
                    effects.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.Shop;
                }
            }
            else if (rewardItems[0].rType == EUtil.RewardType.CardPiece)
            {
                UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.ShopPiece, -1, rewardItems);
            }
            else
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Shop, LangData.Get("Text_20"), LangData.Get("Text_744"), result => { });
            }
        }
        else if (RealPrice == 1)
        {
            CFunc.GetUICM().backButton.SetActive(false);
            UIShop.SetActive(false, EUtil.ShopTab.RandomBox);

            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlayCount = 0;
            // Integer division by 5, as in the other handler: 12 boxes give a maximum count of 2.
            SingletonMono<Managers>.I.EffectMgr.RandomBoxMaxCount = int.Parse(e.data.GetField("RandomBoxCount").ToString()) / 5;

            var ChangeList = e.data.GetField("ChangeList");
            
            SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Clear();
            for (int i = 0; i < ChangeList.Count; i++)
            {
                var newinfo = new EffectManager.RandomBoxInfo();
                newinfo.index = i;
                newinfo.type = (EUtil.RewardType)int.Parse(ChangeList[i].GetField("Type").ToString());
                newinfo.MobIndex = int.Parse(ChangeList[i].GetField("MobIndex").ToString());

                SingletonMono<Managers>.I.EffectMgr.RandomBoxInfos.Add(newinfo);
            }
            SingletonMono<Managers>.I.EffectMgr.Is4Rating = false;
            SingletonMono<Managers>.I.EffectMgr.RandomBoxPlay();
        }
        #endregion
    }

    /// <summary>
    /// Asks for the daily dungeon index. The loader stays on until RecvGetdailydungeonindex hides
    /// it.
    /// </summary>
    public void SendGetdailydungeonindex()
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        obj.AddField("pN", "getdailydungeonindex");
        SocketJSONObject argArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", argArray);

        argArray.Add(SingletonMono<Managers>.I.UserInfo.AccountID); //계정아이디

        if (CFunc.isWebLog)
            Debug.Log("SendGetdailydungeonindex!!!!!");
        Emit("fromclient", obj);
    }

    public void RecvGetdailydungeonindex(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvGetdailydungeonindex=>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        CFunc.Loading(false);

        // The returned index is stored as the selected dungeon before the battle-ready UI command
        // runs, so that screen opens on this dungeon.
        int index = int.Parse(e.data.GetField("DailyDungeonIndex").ToString());
        CFunc.GetUICM().SelectDungeon = index;
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.DailyDungeonBattleReady, EUtil.MainUIMode.TopMenu);
    }

    /// <summary>
    /// Sends the social account's user ID after the game account ID. The reply is handled by
    /// RecvFacebooklogin.
    /// </summary>
    public void SendFacebooklogin(string userID)
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        obj.AddField("pN", "facebooklogin");
        SocketJSONObject argArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", argArray);

        argArray.Add(SingletonMono<Managers>.I.UserInfo.AccountID); //계정아이디
        argArray.Add(userID);
        if (CFunc.isWebLog)
            Debug.Log("SendFacebooklogin!!!!!");
        Emit("fromclient", obj);
    }

    public void RecvFacebooklogin(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvFacebooklogin=>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            // Errors here use the FaceBook popup ID and the Text_231 title instead of the Text_38
            // title the other handlers use.
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.FaceBook, LangData.Get("Text_231"), CFunc.SetError(e.data["e"].ToString()), result =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        CFunc.Loading(false);

        // A LoginState of 1 shows a message popup. Any other value reloads the friend list's
        // social friends, but only if that window is open.
        int loginType = int.Parse(e.data.GetField("LoginState").ToString());

        if (loginType == 1)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.FaceBook, LangData.Get("Text_38"), LangData.Get("Text_1245"), result =>
            {
                if (result)
                {
                    
                }
            }, string.Empty, string.Empty, string.Empty);
        }
        else
        {
            if (UIFriendList.GetActive())
                UIFriendList.GetInst().LoadFacebookFriend();
        }
    }

    #region 이벤트보상

    /// <summary>
    /// The coupon code and the event type follow the account ID, in that order.
    /// </summary>
    public void SendCoupon(string couponID, int eventType)
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        obj.AddField("pN", "coupon");
        SocketJSONObject argArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", argArray);

        argArray.Add(SingletonMono<Managers>.I.UserInfo.AccountID); //계정아이디
        argArray.Add(couponID);
        argArray.Add(eventType); //타입
        if (CFunc.isWebLog)
            Debug.Log("SendCoupon!!!!!");
        Emit("fromclient", obj);
    }

    public void RecvCoupon(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvCoupon=>" + e.data);

        // A non-zero "e" is handled before CoupomResult is read. Coupon-specific failures arrive
        // with "e" equal to "0" and an ERR code in CoupomResult.
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.NetworkError, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        // CoupomResult is read through .str, which gives the field's string payload.
        string result = e.data.GetField("CoupomResult").str;

        CFunc.Loading(false);

        string result_text = string.Empty;

        // Several outcomes share one message: ERR01, ERR98, any unknown code and a null result all
        // show Text_1231. Only "OK" maps to Text_1232.
        if (result != null)
            switch (result)
            {
                case "ERR01":
                    result_text = LangData.Get("Text_1231");
                    break;
                case "ERR02":
                    result_text = LangData.Get("Text_1230");
                    break;
                case "ERR03":
                    result_text = LangData.Get("Text_1229");
                    break;
                case "ERR04":
                    result_text = LangData.Get("Text_1309");
                    break;
                case "ERR98":
                    result_text = LangData.Get("Text_1231");
                    break;
                case "ERR99":
                    result_text = LangData.Get("Text_1308");
                    break;
                case "OK":
                    result_text = LangData.Get("Text_1232");
                    break;
                default:
                    result_text = LangData.Get("Text_1231");
                    break;
            }
        else
        {
            result_text = LangData.Get("Text_1231");
        }

        // The outcome is shown in one popup with no follow-up action, whether the code meant
        // success or failure.
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), result_text, check =>
        {
            if (check)
            {

            }
        }, string.Empty, string.Empty, string.Empty);
    }
    #endregion

    /// <summary>
    /// Kick notices can name any account. Only a notice whose AccountID matches the current user
    /// opens the kick popup.
    /// </summary>
    public void RecvKick(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvKick=>" + e.data);

        int accountId = int.Parse(e.data.GetField("AccountID").ToString());
        if (accountId == SingletonMono<Managers>.I.UserInfo.AccountID)
        {
            // Reason is cast straight to EUtil.KickOut, so a number outside the enum still reaches
            // the popup as an unnamed enum value.
            EUtil.KickOut reason = (EUtil.KickOut)int.Parse(e.data.GetField("Reason").ToString());
            UIKickPopup.SetActive(true, reason);
        }
    }

    /// <summary>
    /// Applies the ChangeExp block of a server reply to the user. It returns false, with addExp 0
    /// and isLevelUp false, when the block is missing, and true otherwise.
    /// </summary>
    public bool ChangeExp(SocketJSONObject data, out int addExp, out bool isLevelUp)
    {
        addExp = 0;
        isLevelUp = false;

        var changeExp = data.GetField("ChangeExp");
        if (changeExp != null)
        {
            // Only the first element of ChangeExp is read. Level and Exp are replaced, not added,
            // and AddExp is passed back to the caller.
            SingletonMono<Managers>.I.UserInfo.UserLevel = int.Parse(changeExp[0].GetField("UserLevel").ToString());
            SingletonMono<Managers>.I.UserInfo.Exp = int.Parse(changeExp[0].GetField("Exp").ToString());
            // IsLevelUp counts as true only when it is 1; any other number is false.
            isLevelUp = int.Parse(changeExp[0].GetField("IsLevelUp").ToString()) == 1 ? true : false;
            addExp = int.Parse(changeExp[0].GetField("AddExp").ToString());

            if (isLevelUp)
            {
                // Levels 1 to 12 each unlock one IsContent slot at the level minus one, so
                // reaching level 5 sets IsContent[4]. Higher levels unlock nothing here.
                if (SingletonMono<Managers>.I.UserInfo.UserLevel <= 12)
                {
                    SingletonMono<Managers>.I.UserInfo.IsContent[SingletonMono<Managers>.I.UserInfo.UserLevel - 1] = true;
                }
                var levelupinfo = data.GetField("LevelUpInfo");
                // Action points, their refill timer and the team cost are refreshed only when the
                // reply includes LevelUpInfo, and only its first element is read.
                if (levelupinfo != null)
                {
                    SingletonMono<Managers>.I.UserInfo.CurrentActionPoint = int.Parse(levelupinfo[0].GetField("CurrentActionPoint").ToString());
                    SingletonMono<Managers>.I.UserInfo.MaxActionPoint = int.Parse(levelupinfo[0].GetField("MaxActionPoint").ToString());
                    SingletonMono<Managers>.I.UserInfo.ActionPointRemainTime = int.Parse(levelupinfo[0].GetField("RemainSec").ToString());
                    SingletonMono<Managers>.I.UserInfo.TeamCost = int.Parse(levelupinfo[0].GetField("TeamCost").ToString());
                }
                CFunc.GetHUDC().LevelCheckVillageHideMenuBtns();
                // The timer text comes from SecToFullTime. It is set even when LevelUpInfo was
                // absent, in which case the previous ActionPointRemainTime is used.
                CFunc.GetHUDC().TopInfos.SetActionPoint(CFunc.SecToFullTime(SingletonMono<Managers>.I.UserInfo.ActionPointRemainTime));
            }

            // The profile area refreshes whenever ChangeExp is present, with or without a
            // level-up.
            CFunc.GetHUDC().TopInfos.SetProfileUpdate();
            // The review flag is set only when DontOpenReview is 0, a level-up happened and the
            // new level is a multiple of 5, so reaching 10 sets it and reaching 11 does not.
            if (CFunc.GetOption().etcData.DontOpenReview == 0)
            {
                if (isLevelUp)
                {
                    if (SingletonMono<Managers>.I.UserInfo.UserLevel % 5 == 0)
                        SingletonMono<Managers>.I.Stage.IsShowReview = true;
                }
            }
            return true;
        }
        else
            return false;
    }
}
