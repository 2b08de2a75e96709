/*
 * Shows the selected hero's sticker slots and the unequipped stickers of the inventory, and sends
 * equip, unequip and sell requests. The list does not change when a button is clicked; it changes
 * when the server's reply calls EquipItemResult, UnEquipItemResult or SellItemResult, which update
 * the hero and item data and then call Refresh. Refresh is the only place that draws the slots and
 * rebuilds TItems. The scroll view then fills each visible row through ItemSetting. nSelectPos
 * ties a slot click to the next EquipBtn click.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sticker list of the selected hero (opened from UICardEnchantMenu/UICardInfos): the hero's
/// three slots Equip0-2 on top, the unequipped stickers of the inventory below (rows filled by the
/// UIDynamicScrollView on "ItemPanel" through TItems/ItemSetting). A slot click selects it, or
/// with a sticker in it asks to take it off; a row's EquipBtn puts the sticker in the selected
/// slot, its SellBtn sells it.
/// </summary>
public class UIItemList : MonoBehaviour {
    /// <summary>
    /// Set by OnEnable and cleared by OnDisable, so it is non-null only while the list object is
    /// enabled; GetActive and SetActive(false) read it.
    /// </summary>
    static UIItemList s_inst;

    public class TempItems
    {
        public int Index;
        public Item item;
    }

    /// <summary>
    /// Rebuilt by Refresh from the inventory. Each entry's Index equals its position in this list,
    /// and CurrentRowItem relies on that when it parses the row name.
    /// </summary>
    public List<TempItems> TItems = new List<TempItems>();
    /// <summary>
    /// The slot (0-2) that EquipBtn fills. Start picks it, and clicking a slot changes it.
    /// </summary>
    int nSelectPos = 0;

    static UIItemList Inst
    {
        get {
            if(s_inst == null) {
                // Instantiating the prefab runs OnEnable straight away, which sets s_inst, so the
                // getter returns the new instance. A later call while the list exists reuses that
                // instance.
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIItemList", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIItemList";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIItemList GetInst() {
        return s_inst;
    }
    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() {
        if( s_inst == null ) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive( bool bActive )
    {
        UIItemList objRef = null;
        if( bActive )
        {
            objRef = UIItemList.Inst;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                if( objRef.gameObject.activeSelf ) {
                    objRef.gameObject.SetActive( false );
                }
                // Hiding always destroys the object, so each show builds a fresh one, and Start
                // runs again with a new slot selection.
                Destroy( objRef.gameObject );
            }
        }
    }

    void Start() {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_93");
        UIDynamicScrollView view = transform.FindChild("ItemPanel").GetComponent<UIDynamicScrollView>();
        view.ParentPanel = transform;
        if (view.cellHeight <= 0f)
            view.cellHeight = 100f;     // row height of the list item

        // The first free slot of the hero is selected to start with.
        for (int i = SlotCount - 1; i >= 0; i--)
        {
            // Counting down leaves the lowest empty index. With three slots and only slot 0
            // filled, i=2 sets 2 and then i=1 sets 1. If no slot is empty, the selection stays 0.
            if (GetEquip(Hero, i) == -1)
                nSelectPos = i;
        }
        Refresh();
    }

    UserManager.HeroInfo Hero
    {
        get { return CFunc.GetUICM().SelectInfo; }
    }

    int SlotCount
    {
        get {
            // The slot count comes from the hero's mob table entry. A hero with no entry gets 0,
            // and Refresh then hides all three slots.
            MobData.MobInfo? mob = MobData.I.GetMobInfo(Hero.MobIndex);
            return mob.HasValue ? mob.Value.EquipItemCount : 0;
        }
    }

    int GetEquip(UserManager.HeroInfo hero, int pos)
    {
        // Any pos other than 0 or 1 reads EquipItem2. A value of -1 marks an empty slot.
        return pos == 0 ? hero.EquipItem0 : (pos == 1 ? hero.EquipItem1 : hero.EquipItem2);
    }

    void SetEquip(UserManager.HeroInfo hero, int pos, int itemAccountID)
    {
        // Writes directly into the HeroInfo passed in, using the same 0/1/else mapping as
        // GetEquip.
        if (pos == 0) hero.EquipItem0 = itemAccountID;
        else if (pos == 1) hero.EquipItem1 = itemAccountID;
        else hero.EquipItem2 = itemAccountID;
    }

    /// <summary>
    /// Redraws the hero's slots and rebuilds the row data from the unequipped stickers.
    /// </summary>
    void Refresh()
    {
        UserManager.HeroInfo hero = Hero;
        int slotCount = SlotCount;
        // Always walks all three Equip children. Slots at or past slotCount are hidden but their
        // contents are still updated.
        for (int i = 0; i < 3; i++)
        {
            Transform slot = transform.FindChild("Equip" + i);
            slot.gameObject.SetActive(i < slotCount);
            slot.FindChild("Select").gameObject.SetActive(i == nSelectPos);
            // A null item means the slot is empty: the placeholder label shows and the info block
            // is hidden.
            Item item = SingletonMono<Managers>.I.UserInfo.GetItem(GetEquip(hero, i));
            slot.FindChild("Label").gameObject.SetActive(item == null);
            slot.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
            slot.FindChild("info").gameObject.SetActive(item != null);
            if (item != null)
                SetItemView(slot.FindChild("info"), item);
        }

        TItems.Clear();
        // Only stickers with IsEquip 0 become rows, so flipping IsEquip in the result handlers
        // moves a sticker between the slots and the list.
        foreach (Item item in SingletonMono<Managers>.I.UserInfo.Inventory)
        {
            if (item.IsEquip != 0)
                continue;
            TempItems t = new TempItems();
            t.Index = TItems.Count;
            t.item = item;
            TItems.Add(t);
        }
        transform.FindChild("Empty").gameObject.SetActive(TItems.Count == 0);
        transform.FindChild("ItemPanel").GetComponent<UIDynamicScrollView>().StartItemData(0);
    }

    void SetItemView(Transform t, Item item)
    {
        t.FindChild("icon").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, item.Index + "_0");
        t.FindChild("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(item.Rating);
        t.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(item.Name);
    }

    /// <summary>
    /// Fills one row; the scroll view names the row after the data index, which the row's
    /// buttons read back on a click.
    /// </summary>
    public void ItemSetting(TempItems tItem, Transform row)
    {
        // A null entry hides the row.
        row.gameObject.SetActive(tItem != null);
        if (tItem == null)
            return;
        SetItemView(row, tItem.item);
        foreach (string btnName in new string[] { "EquipBtn", "SellBtn" })
        {
            Transform btn = row.FindChild(btnName);
            btn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(btnName == "EquipBtn" ? "Text_93" : "Text_108");
            EventDelegate del = new EventDelegate();
            del.Set(this, btnName == "EquipBtn" ? "OnEquipBtnClick" : "OnSellBtnClick");
            // Clearing first keeps a reused row from gaining an extra handler on each fill, which
            // would fire the request several times per click.
            btn.GetComponent<UIButton>().onClick.Clear();
            btn.GetComponent<UIButton>().onClick.Add(del);
        }
    }

    int CurrentRowItem()
    {
        // The clicked button's parent is the row, and its name is the TItems index. A non-numeric
        // name throws FormatException, and an index past the end throws
        // ArgumentOutOfRangeException.
        return TItems[int.Parse(UIButton.current.transform.parent.name)].item.ItemAccountID;
    }

    public void OnEquipBtnClick()
    {
        // Only the request is sent here. The hero and inventory change when EquipItemResult
        // arrives.
        SingletonMono<Managers>.I.Web.SendEquipheroitem(Hero.MobAccountID, nSelectPos, CurrentRowItem());
    }

    public void OnSellBtnClick()
    {
        // Read now, while UIButton.current still points at the clicked button, because the popup
        // callback runs later.
        int itemAccountID = CurrentRowItem();
        PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.EquipItem, LangData.Get("Text_108"), LangData.Get("Text_120"), (bool result) =>
        {
            if (result)
                SingletonMono<Managers>.I.Web.SendSellheroitem(itemAccountID);
        }, string.Empty, string.Empty, string.Empty);
    }

    public void OnBtnClick()
    {
        GameObject obj = UIButton.current.gameObject;
        if (obj.name.StartsWith("Equip") && obj.name.Length == 6)
        {
            // The sixth character is the slot digit: "Equip2" gives '2' - '0' = 2.
            int pos = obj.name[5] - '0';
            int equipped = GetEquip(Hero, pos);
            // The slot becomes selected whether or not it holds a sticker, so a following EquipBtn
            // click targets it.
            nSelectPos = pos;
            if (equipped != -1)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.EquipItem, LangData.Get("Text_93"), LangData.Get("Text_Sticker"), (bool result) =>
                {
                    if (result)
                        SingletonMono<Managers>.I.Web.SendUnEquipheroitem(Hero.MobAccountID, pos, equipped);
                }, string.Empty, string.Empty, string.Empty);
            }
            // Runs immediately to move the Select marker. The popup answer and the unequip reply
            // come later.
            Refresh();
        }
        else if (obj.name.Equals("CloseBtn"))
        {
            CFunc.GetUICM().BackMenu();
        }
    }

    /// <summary>
    /// DelItem is the sticker that was in the slot before; it is gone.
    /// </summary>
    public void EquipItemResult(int MobAccountID, int EquipPos, int EquipItem, int DelItem)
    {
        UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
        // If the hero id is unknown, the slot update is skipped, but the sticker is still marked
        // as equipped.
        if (hero != null)
            SetEquip(hero, EquipPos, EquipItem);
        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(EquipItem);
        if (item != null)
            item.IsEquip = 1;
        // Only a positive id is deleted; any other value means nothing was replaced.
        if (DelItem > 0)
            SingletonMono<Managers>.I.UserInfo.DeleteItem(DelItem);
        Refresh();
    }

    public void UnEquipItemResult(int MobAccountID, int EquipPos, int UpEquipItem, int Jalsanix)
    {
        UserManager.HeroInfo hero = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
        // Sets the slot to -1, the value GetEquip is checked against for an empty slot.
        if (hero != null)
            SetEquip(hero, EquipPos, -1);
        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(UpEquipItem);
        if (item != null)
            item.IsEquip = 0;
        Refresh();
    }

    /// <summary>
    /// The reply handler already took the sticker out of the inventory and set the gold.
    /// </summary>
    public void SellItemResult(int itemAccountID, int SoldGold)
    {
        Refresh();
    }
}
