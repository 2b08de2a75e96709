using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

public class ShopManager : MonoBehaviour
{
	// The server's limit record of one product (limitproductlist / buy replies).
	public class ShopItem
	{
		public int Index;
		public int ConstraintType;
		public int RemainBuyCount;
		public int FreeRemainTime;
		public int ResetRemainTime;
	}

	public List<ShopItem> ShopItems = new List<ShopItem>();

	// Which shop screen a purchase came from, so its reply refreshes that one.
	public bool CommonShop = false;

	bool _isLoaded = false;

	public bool isLoaded
	{
		get
		{
			return _isLoaded;
		}
	}

	public virtual void Initialize()
	{
		ShopItems.Clear();
		CommonShop = false;
		_isLoaded = false;
	}

	public virtual void Delete()
	{
		ShopItems.Clear();
	}

	// Called once the title loading has the data tables: the store catalog is one currency pack per
	// product with a market id (UICashAssets). The title screen moves on when the store reports it
	// is ready.
	public void SetupShop()
	{
		StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError -= OnUnexpectedStoreError;
		StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;

		UICashAssets assets = new UICashAssets();
		assets.Init();
		SoomlaStore.Initialize(assets);
	}

	static void OnSoomlaStoreInitialized()
	{
		SingletonMono<Managers>.I.ShopMgr._isLoaded = true;
	}

	// Real-money products: itemId is the product index, the pack's item id in the catalog. The
	// loading overlay stays up until the server's buyproduct_inapp reply clears it.
	public void RequestBuy(string itemId)
	{
		CFunc.Loading(true);
		StoreInventory.BuyItem(itemId);
	}

	// The store took the payment: the server checks the receipt and grants the product.
	static void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
	{
		SingletonMono<Managers>.I.Web.SendBuyproduct_Inapp(item.ItemId, (int)EUtil.MarketType.PlayStore, extra["originalJson"], extra["signature"]);
	}

	static void OnMarketPurchaseCancelled(PurchasableVirtualItem item)
	{
		Debug.Log("Purchase cancelled => " + item.ItemId);
		CFunc.Loading(false);
	}

	static void OnUnexpectedStoreError(int errorCode)
	{
		Debug.Log("Store error => " + errorCode);
		CFunc.Loading(false);
	}

	public MarketItem GetMarketItem(string productId)
	{
		return StoreInfo.GetMarketItem(productId);
	}

	public ShopItem GetShopItem(int index)
	{
		return ShopItems.Find(s => s.Index == index);
	}

	public bool isShopItem(int index)
	{
		return GetShopItem(index) != null;
	}

	// Daily (1) and limited (2) products are free while the server has no running timer for them;
	// ShopTab.None looks at every tab.
	public bool IsHaveFreeProduct(EUtil.ShopTab tab)
	{
		foreach (ProductData.ProductDataInfo product in ProductData.ProductDataInfos.Values)
		{
			if (tab != EUtil.ShopTab.None && product.ShopCategory != tab)
				continue;
			if (product.ConstraintType != 1 && product.ConstraintType != 2)
				continue;

			ShopItem item = GetShopItem(product.ProductIndex);
			if (item == null || item.FreeRemainTime <= 0)
				return true;
		}
		return false;
	}
}
