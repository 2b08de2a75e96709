/*
 * Holds the shop catalogue and the price list in two static sorted dictionaries, which are filled
 * from parsed table rows and then searched by linear scans. ProductDataTable and ProductPriceTable
 * each turn every row after the first into a struct, store it under its row position, and mark
 * their table as loaded with the data reader. Because the keys are row positions rather than
 * product indexes, every getter walks the values in key order and returns the first match as a
 * nullable copy. Delete drops both dictionaries, so it belongs after the last lookup.
 */
using System.Collections.Generic;
using System.Collections;

public class ProductData
{
    public struct ProductDataInfo
    {
        public int ProductIndex;
        public string Name;
        public string Product_ID;
        public EUtil.ShopTab ShopCategory;
        public int RecommendIndex;
        public int ProductType;
        public int RefIndex;
        public int Quantity;
        public int BonusQuantity;
        public string StartSales;
        public string EndSales;
        public int SaleStatus;
        public int ConstraintType;
        public int ConstraintValues;
        public int ConstraintResetCycle;
        public int FreePurchaseCycle;
        public int DecoType;
        public string Icon;
        public string Desc0;
        public string Desc1;

        /// <summary>
        /// Sets every number to -1, every string to empty and the tab to None. With
        /// default(ProductDataInfo), numbers would be 0 and strings null instead. ProductDataTable
        /// does not call this; it assigns every field from the row.
        /// </summary>
        public void Init()
        {
            ProductIndex = -1;
            Name = string.Empty;
            Product_ID = string.Empty;
            ShopCategory = EUtil.ShopTab.None;
            RecommendIndex = -1;
            ProductType = -1;
            RefIndex = -1;
            Quantity = -1;
            BonusQuantity = -1;
            StartSales = string.Empty;
            EndSales = string.Empty;
            SaleStatus = -1;
            ConstraintType = -1;
            ConstraintValues = -1;
            ConstraintResetCycle = -1;
            FreePurchaseCycle = -1;
            DecoType = -1;
            Icon = string.Empty;
            Desc0 = string.Empty;
            Desc1 = string.Empty;
        }        
    }

    /// <summary>
    /// GetProductPrice matches on both ProductIndex and MarketType, so one product may have a price
    /// row for each market.
    /// </summary>
    public struct ProductPriceInfo
    {
        public int ProductIndex;
        public EUtil.MarketType MarketType;
        public EUtil.MoneyType MoneyType;
        public float SellPrice;

        public void Init()
        {
            ProductIndex = -1;
            MarketType = EUtil.MarketType.None;
            MoneyType = EUtil.MoneyType.Jalsanix;
            SellPrice = 0.0f;
        }
    }

    /// <summary>
    /// Keyed by row position, where the first data row is 0, not by ProductIndex. SortedDictionary
    /// iterates in key order, which is why the getters' "first match" means the earliest row in the
    /// table.
    /// </summary>
    public static IDictionary<int, ProductDataInfo> ProductDataInfos = new SortedDictionary<int, ProductDataInfo>();
    public static IDictionary<int, ProductPriceInfo> ProductPriceInfos = new SortedDictionary<int, ProductPriceInfo>();

    /// <summary>
    /// Nulls both dictionaries without recreating them. Any getter or table load after this throws
    /// NullReferenceException until they are reassigned. GC.Collect forces an immediate collection.
    /// </summary>
    public static void Delete()
    {
        ProductDataInfos = null;
        ProductPriceInfos = null;
        System.GC.Collect();
    }

    //탭별 상품 수
    public static int GetProductTypeCnt(EUtil.ShopTab sType)
    {
        int iCount = 0;

        foreach (ProductDataInfo product in ProductDataInfos.Values)
        {
            if (product.ShopCategory == sType)
            {
                iCount++;
            }
        }

        return iCount;
    }

    //piece index 값으로 상품 검색
    public static ProductDataInfo? GetPieceCheck(int iPieceNum)
    {
        foreach (ProductDataInfo pInfo in ProductDataInfos.Values)
        {
            if (pInfo.RefIndex == iPieceNum)
            {
                return pInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// Scans for the ProductIndex field, because the dictionary keys are row positions; the first
    /// match in row order wins.
    /// </summary>
    public static ProductDataInfo? GetProduct(int Index)
    {
        foreach (ProductDataInfo Product in ProductDataInfos.Values)
        {
            if (Product.ProductIndex == Index)
            {
                return Product;
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan on Product_ID, using case-sensitive ordinal string equality; returns null when
    /// nothing matches.
    /// </summary>
    public static ProductDataInfo? GetProduct(string Product_ID)
    {
        foreach (ProductDataInfo Product in ProductDataInfos.Values)
        {
            if (Product.Product_ID == Product_ID)
            {
                return Product;
            }
        }
        return null;
    }

    /// <summary>
    /// Both the product index and the market must match. If two rows share the same pair, the one
    /// stored earlier is returned.
    /// </summary>
    public static ProductPriceInfo? GetProductPrice(int Index, EUtil.MarketType MarketType)
    {
        foreach (ProductPriceInfo Product in ProductPriceInfos.Values)
        {
            if (Product.ProductIndex == Index && Product.MarketType == MarketType)
            {
                return Product;
            }
        }
        return null;
    }

    /// <summary>
    /// Skips pData[0] and stores row i under key i - 1, so pData[3] becomes key 2. A missing column
    /// makes hTable[...] null, and ToString then throws NullReferenceException. A non-numeric cell
    /// makes int.Parse throw FormatException. Either one aborts the load before SetLoadedData runs.
    /// </summary>
    public static void ProductDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            ProductDataInfo productData = new ProductDataInfo();
            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["ProductIndex"].ToString();
            productData.ProductIndex = int.Parse(szIndex);
            productData.Name = hTable["Name"].ToString();
            productData.Product_ID = hTable["Product_ID"].ToString();
            string szShopCategory = hTable["ShopCategory"].ToString();
            productData.ShopCategory = (EUtil.ShopTab)int.Parse(szShopCategory);
            string szRecommendIndex = hTable["RecommendIndex"].ToString();
            productData.RecommendIndex = int.Parse(szRecommendIndex);
            string szProductType = hTable["ProductType"].ToString();
            productData.ProductType = int.Parse(szProductType);
            string szRefIndex = hTable["RefIndex"].ToString();
            productData.RefIndex = int.Parse(szRefIndex);
            string szQuantity = hTable["Quantity"].ToString();
            productData.Quantity = int.Parse(szQuantity);
            string szBonusQuantity = hTable["BonusQuantity"].ToString();
            productData.BonusQuantity = int.Parse(szBonusQuantity);
            string szSaleStatus = hTable["SaleStatus"].ToString();
            productData.SaleStatus = int.Parse(szSaleStatus);
            productData.StartSales = hTable["StartSales"].ToString();
            productData.EndSales = hTable["EndSales"].ToString();
            string szConstraintType = hTable["ConstraintType"].ToString();
            productData.ConstraintType = int.Parse(szConstraintType);
            string szConstraintValues = hTable["ConstraintValues"].ToString();
            productData.ConstraintValues = int.Parse(szConstraintValues);
            string szConstraintResetCycle = hTable["ConstraintResetCycle"].ToString();
            productData.ConstraintResetCycle = int.Parse(szConstraintResetCycle);
            string szFreePurchaseCycle = hTable["FreePurchaseCycle"].ToString();
            productData.FreePurchaseCycle = int.Parse(szFreePurchaseCycle);
            string szDecoType = hTable["DecoType"].ToString();
            productData.DecoType = int.Parse(szDecoType);
            productData.Icon = hTable["Icon"].ToString();
            productData.Desc0 = hTable["Desc0"].ToString();
            productData.Desc1 = hTable["Desc1"].ToString();

            // An existing key is left as it is. Loading the same table twice therefore keeps the
            // first load's rows instead of throwing as Add would.
            if (!ProductDataInfos.ContainsKey(i - 1))
            {
                ProductDataInfos.Add(i - 1, productData);
            }
        }
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.ProductData, true);
    }

    public static void ProductPriceTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            ProductPriceInfo productData = new ProductPriceInfo();
            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["ProductIndex"].ToString();
            productData.ProductIndex = int.Parse(szIndex);
            string szType = hTable["MarketType"].ToString();
            // The table stores MarketType and MoneyType as numeric enum values, and the cast does
            // not check that a value is a defined member.
            productData.MarketType = (EUtil.MarketType)int.Parse(szType);
            string szMoneyType = hTable["MoneyType"].ToString();
            productData.MoneyType = (EUtil.MoneyType)int.Parse(szMoneyType);
            string szPrice = hTable["SellPrice"].ToString();
            // float.Parse uses the invariant culture, so the table's period decimal separator
            // reads the same whatever the device locale.
            productData.SellPrice = float.Parse(szPrice, System.Globalization.CultureInfo.InvariantCulture);

            if (!ProductPriceInfos.ContainsKey(i - 1))
            {
                ProductPriceInfos.Add(i - 1, productData);
            }
        }
        // Reached only when every row parsed; it flags the price table as loaded.
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.ProductPrice, true);
    }
}
