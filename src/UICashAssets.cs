/*
 * Builds the currency packs a Soomla store is set up with. Init turns every product whose ID is
 * not "-1" into a pack of the single currency, priced by its Play Store price, and keeps them in
 * the static vPack that GetCurrencyPacks returns, so Init must run before the store reads the
 * assets. Goods and categories are always empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class UICashAssets: IStoreAssets {
	/** Static Final Members **/
	
	
	
	public const string CURRENCY_ITEM_ID = "currency_Jalsanix";

    // currencies data
    public static VirtualCurrency JALSANIX_CURRENCY     = new VirtualCurrency("Jalsanix", string.Empty, CURRENCY_ITEM_ID);
    public static VirtualCurrencyPack[] vPack       = null;
	
	/** IStoreAssets Implementation **/
	
	public void Init()
    {	
		int ProductCount                                    = 0;
        List<ProductData.ProductDataInfo> addProductData    = new List<ProductData.ProductDataInfo>();

        foreach (var item in ProductData.ProductDataInfos.Values)
        {
            if(item.Product_ID.Equals("-1"))
            {

            }
            else
            {
                addProductData.Add(item);
                ProductCount++;
            }
        }

        // With no sellable products vPack keeps its previous value, null if Init never built it,
        // and GetCurrencyPacks returns that.
        if(ProductCount <= 0 )
        {
            return;
        }
        
        vPack                               = new VirtualCurrencyPack[ProductCount];
        for (int i = 0; i < addProductData.Count; i++)
        {
            ProductData.ProductDataInfo temp    = addProductData[i];

            string strName                      = LangData.Get(temp.Name);
            string strProductIndex              = (temp.ProductIndex).ToString();
            string strProductID                 = temp.Product_ID;
            int iQuatity                        = temp.Quantity;
            // .Value throws InvalidOperationException if a listed product has no Play Store price.
            ProductData.ProductPriceInfo price  = ProductData.GetProductPrice(temp.ProductIndex, EUtil.MarketType.PlayStore).Value;

            // The pack's item ID is the product index as text, while the market purchase uses
            // Product_ID, so the two IDs differ per pack.
            VirtualCurrencyPack pack        = new VirtualCurrencyPack(
                strName,                              //  name of currency
                string.Empty,                                           // description
                strProductIndex,                                        // item id
                iQuatity,                                               // number of currencies in the pack
                CURRENCY_ITEM_ID,
                new PurchaseWithMarket(strProductID, price.SellPrice)   // purchase type for this pack
            );
            vPack[i]                        = pack;
        }
	}
	
	public int GetVersion()
    {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies()
    {
		return new VirtualCurrency[]{JALSANIX_CURRENCY};
	}
	
	public VirtualGood[] GetGoods()
    {
        VirtualGood[] temp = new VirtualGood[0];
        return temp;
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks()
    {
		return vPack;
	}
	
	public VirtualCategory[] GetCategories()
    {
        VirtualCategory[] temp = new VirtualCategory[0];
        return temp;
	}
}
