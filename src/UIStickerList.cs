/*
 * Builds a scrolling list of the inventory's stickers, with one prefab row per item under "Grid".
 * Each row is named by its ItemAccountID, so the shared button handlers can recover the item by
 * parsing the parent's name. A single static instance is set in OnEnable and cleared in OnDisable.
 * SetActive(true) creates it from the Resources prefab on first use, and SetActive(false) destroys
 * it. Start fills the rows once; after a sale reply, SellItemResult removes that row and the count
 * label is read again from the inventory.
 */
using UnityEngine;

/// <summary>
/// Sticker book opened from the village StickerBtn: every sticker of the inventory as one row
/// under "Grid", named after its ItemAccountID. A row's OptionBtn opens the sticker option screen
/// for it; its SellBtn (stickers no hero wears) sells it after a yes. Equipping is done from a
/// hero's sticker list (UIItemList).
/// </summary>
public class UIStickerList : MonoBehaviour
{
    static UIStickerList s_inst;

    static UIStickerList Inst
    {
        get
        {
            // The getter never assigns s_inst itself. It relies on the new object's OnEnable
            // having run during Instantiate; otherwise it returns null.
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIStickerList", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIStickerList";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        // Runs after s_inst is cleared, so the textures loaded for the rows can be freed once the
        // screen is gone.
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");

        Transform grid = transform.FindChild("Grid");
        GameObject cache = Resources.Load("UI/UIStickerListItem") as GameObject;
        foreach (Item item in SingletonMono<Managers>.I.UserInfo.Inventory)
        {
            GameObject go = Instantiate(cache) as GameObject;
            // OnOptionBtnClick and OnSellBtnClick read this name back with int.Parse, and
            // SellItemResult finds the row by it, so it must stay the plain ID.
            go.name = item.ItemAccountID.ToString();
            go.transform.parent = grid;
            go.transform.localScale = Vector3.one;

            // The texture key is the item's table Index followed by "_0", e.g. Index 301 gives
            // "301_0".
            go.transform.FindChild("icon").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
            go.transform.FindChild("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
            go.transform.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(item.Name);
            // The Equip marker and SellBtn are opposites: a worn sticker (IsEquip not 0) shows the
            // marker and has no sell button.
            go.transform.FindChild("Equip").gameObject.SetActive(item.IsEquip != 0);

            // Every row adds the same handler; UIButton.current tells which row was pressed.
            go.transform.FindChild("OptionBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnOptionBtnClick"));
            go.transform.FindChild("SellBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_108");
            go.transform.FindChild("SellBtn").gameObject.SetActive(item.IsEquip == 0);
            go.transform.FindChild("SellBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnSellBtnClick"));
        }
        SetCount();
    }

    void SetCount()
    {
        transform.FindChild("Count").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.Inventory.Count.ToString();
    }

    public void OnOptionBtnClick()
    {
        // The button's parent is the row, whose name is the ItemAccountID.
        CFunc.GetUICM().ItemAccountID = int.Parse(UIButton.current.transform.parent.name);
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.StickerOption, EUtil.MainUIMode.TopMenu);
    }

    public void OnSellBtnClick()
    {
        // The ID is read now, while UIButton.current is still the pressed button, and the popup's
        // callback captures it for later.
        int itemAccountID = int.Parse(UIButton.current.transform.parent.name);
        PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.EquipItem, LangData.Get("Text_108"), LangData.Get("Text_120"), (bool result) =>
        {
            if (result)
                SingletonMono<Managers>.I.Web.SendSellheroitem(itemAccountID);
        }, string.Empty, string.Empty, string.Empty);
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("CloseBtn"))
        {
            CFunc.GetUICM().BackMenu();
        }
    }

    /// <summary>
    /// The reply already took the sticker out of the inventory and set the gold; its row goes.
    /// </summary>
    public void SellItemResult(int itemAccountID, int SoldGold)
    {
        // When no row has that name, nothing is removed, but the count is still refreshed.
        Transform row = transform.FindChild("Grid").FindChild(itemAccountID.ToString());
        if (row != null)
        {
            // The row is hidden first because Destroy only takes effect at the end of the frame.
            row.gameObject.SetActive(false);
            Destroy(row.gameObject);
        }
        SetCount();
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UIStickerList GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        UIStickerList pInst = null;
        if (bActive)
        {
            pInst = Inst;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
