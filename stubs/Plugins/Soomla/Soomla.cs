// Stand-in for the Soomla Store plug-in (namespaces Soomla, Soomla.Store): the catalog classes UICashAssets
// builds, MarketItem as the shop screens read it, and a billing stand-in that answers UNPAID.
// API:
//   SoomlaStore.Initialize(IStoreAssets)   keeps the catalog; StoreEvents.OnSoomlaStoreInitialized next frame.
//   StoreInfo.GetItemByItemId(itemId), StoreInfo.GetMarketItem(productId), StoreInfo.CurrencyPacks.
//   StoreInventory.BuyItem(itemId[, payload])   next frame: unknown item or store not initialized ->
//     OnUnexpectedStoreError(1); StoreStandIn.NextPurchaseSucceeds (cleared after one use) ->
//     OnMarketPurchase(item, payload, extra{"originalJson","signature"}); otherwise OnMarketPurchaseCancelled(item).
//   Only tests set StoreStandIn.NextPurchaseSucceeds. A MarketItem shows its catalog price (two decimals) as
//   MarketPriceAndCurrency; MarketTitle and MarketCurrencyCode stay empty (no market answers here).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ItemId { get; private set; }

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType { get; private set; }

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount { get; private set; }
		public string CurrencyItemId { get; private set; }

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory
	{
	}

	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem { get; private set; }

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	public class MarketItem
	{
		public string ProductId { get; private set; }
		public double Price { get; private set; }
		public string MarketPriceAndCurrency { get; set; }
		public string MarketTitle { get; set; }
		public string MarketCurrencyCode { get; set; }

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
			MarketPriceAndCurrency = price.ToString("0.00", CultureInfo.InvariantCulture);
			MarketTitle = string.Empty;
			MarketCurrencyCode = string.Empty;
		}

		public JSONObject toJSONObject()
		{
			var obj = new Dictionary<string, object>();
			obj["productId"] = ProductId;
			obj["price"] = Price;
			obj["marketPrice"] = MarketPriceAndCurrency;
			obj["marketTitle"] = MarketTitle;
			obj["marketCurrencyCode"] = MarketCurrencyCode;
			return new JSONObject(obj, true);
		}
	}

	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<int> OnUnexpectedStoreError;

		internal static void Initialized() { if (OnSoomlaStoreInitialized != null) OnSoomlaStoreInitialized(); }
		internal static void Purchased(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) { if (OnMarketPurchase != null) OnMarketPurchase(item, payload, extra); }
		internal static void Cancelled(PurchasableVirtualItem item) { if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(item); }
		internal static void Error(int code) { if (OnUnexpectedStoreError != null) OnUnexpectedStoreError(code); }
	}

	public static class StoreStandIn
	{
		public static bool NextPurchaseSucceeds;
		internal static int orders;
	}

	public static class SoomlaStore
	{
		public static bool Initialized { get; private set; }

		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.Load(storeAssets);
			Initialized = true;
			Engine.Post(StoreEvents.Initialized);
		}
	}

	public static class StoreInfo
	{
		public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();

		internal static void Load(IStoreAssets assets)
		{
			// Only the currency packs are kept. Goods and currencies from the assets are dropped,
			// so nothing but a pack can be looked up or bought here. Soomla, by contrast, catalogs
			// every virtual item.
			CurrencyPacks = new List<VirtualCurrencyPack>(assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]);
		}

		public static PurchasableVirtualItem GetItemByItemId(string itemId)
		{
			// An unknown id gives null in this stub, unlike Soomla, which throws
			// VirtualItemNotFoundException.
			return CurrencyPacks.Find(p => p.ItemId == itemId);
		}

		public static MarketItem GetMarketItem(string productId)
		{
			foreach (var pack in CurrencyPacks)
			{
				var market = pack.PurchaseType as PurchaseWithMarket;
				if (market != null && market.MarketItem.ProductId == productId) return market.MarketItem;
			}
			return null;
		}
	}

	public static class StoreInventory
	{
		public static void BuyItem(string itemId)
		{
			BuyItem(itemId, string.Empty);
		}

		public static void BuyItem(string itemId, string payload)
		{
			PurchasableVirtualItem item = SoomlaStore.Initialized ? StoreInfo.GetItemByItemId(itemId) : null;
			bool paid = StoreStandIn.NextPurchaseSucceeds;
			StoreStandIn.NextPurchaseSucceeds = false;
			Debug.Log("Soomla stand-in: BuyItem " + itemId + (item == null ? " (unknown item)" : paid ? " (paid by test)" : " (unpaid)"));
			if (item == null)
			{
				Engine.Post(() => StoreEvents.Error(1));
				return;
			}
			if (!paid)
			{
				Engine.Post(() => StoreEvents.Cancelled(item));
				return;
			}
			var market = item.PurchaseType as PurchaseWithMarket;
			var order = new Dictionary<string, object>();
			order["orderId"] = "standin-" + (++StoreStandIn.orders);
			order["productId"] = market != null ? market.MarketItem.ProductId : itemId;
			order["itemId"] = itemId;
			order["payload"] = payload;
			var extra = new Dictionary<string, string>();
			extra["originalJson"] = JsonText.Write(order);
			// A fixed string rather than a market signature, so it cannot pass a real receipt
			// check. The orderId above comes from a counter that only ever grows.
			extra["signature"] = "standin";
			Engine.Post(() => StoreEvents.Purchased(item, payload, extra));
		}
	}
}
