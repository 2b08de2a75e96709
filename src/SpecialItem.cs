using UnityEngine;

/// <summary>
/// One special-offer button of the village: shows a product of the SpecialItem shop tab and
/// opens its purchase screen when clicked.
/// </summary>
public class SpecialItem : MonoBehaviour
{
    int productIndex = -1;

    public void SetItem(int pIndex, int number)
    {
        productIndex = pIndex;

        ProductData.ProductDataInfo? product = ProductData.GetProduct(productIndex);
        if (product.HasValue)
        {
            transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(product.Value.Name);
            transform.FindChild("Icon").GetComponent<UISprite>().spriteName = product.Value.Icon;
        }
    }

    void OnClick()
    {
        if (productIndex == -1)
            return;
        UIShopSpecial.SetActive(true, productIndex, EUtil.ShopTab.SpecialItem);
    }
}
