/*
 * Lists the piece dungeons with their entry counts and lets the player enter one or buy more
 * entries. Reset rebuilds every row from the PieceDungeonData table and the user's counts, and
 * decides whether BuyBtn is enabled. A row's EnterBtn reads the dungeon index back from the row
 * name and passes it to the UI manager. BuyBtn asks for confirmation at a Jalsanix price before
 * sending the request.
 */
using UnityEngine;

/// <summary>
/// Piece dungeon list (village PieceDungeonBtn): one row per PieceDungeonData entry under
/// ScrollView/Grid, named after the dungeon index, showing its name, related hero and today's
/// entries. A row's EnterBtn opens that dungeon's ready screen; BuyBtn buys extra entries for the
/// used-up dungeons (addpiecedungeoncount), whose reply calls Reset.
/// </summary>
public class UIPieceDungeon : MonoBehaviour {
    static UIPieceDungeon s_inst;
    static UIPieceDungeon Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIPieceDungeon", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIPieceDungeon";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIPieceDungeon GetInst() {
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
        UIPieceDungeon objRef = null;
        if( bActive )
        {
            objRef = UIPieceDungeon.Inst;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                if( objRef.gameObject.activeSelf ) {
                    objRef.gameObject.SetActive( false );
                }
                Destroy( objRef.gameObject );
            }
        }
    }
    void Start() {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_448");
        transform.FindChild("BuyBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_476");
        Reset();
    }

    /// <summary>
    /// Rebuilds the rows from the data table and the current entry counts.
    /// </summary>
    public void Reset() {
        // Old rows are removed with DestroyImmediate because Destroy takes effect only at the end
        // of the frame. Otherwise the grid's Reposition below would still lay out the old rows.
        UIGrid grid = transform.FindChild("ScrollView").FindChild("Grid").GetComponent<UIGrid>();
        for (int i = grid.transform.childCount - 1; i >= 0; --i)
            DestroyImmediate(grid.transform.GetChild(i).gameObject);

        bool canBuy = false;

        foreach (PieceDungeonData.DungeonInfo dInfo in PieceDungeonData.I.DungeonInfos.Values)
        {
            GameObject row = Instantiate(Resources.Load("UI/UIPieceDungeonItem")) as GameObject;
            // The name is the dungeon index, and OnDungeonBtnClick parses it back.
            row.name = dInfo.Index.ToString();
            row.transform.parent = grid.transform;
            row.transform.localPosition = Vector3.zero;
            row.transform.localScale = Vector3.one;

            row.transform.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(dInfo.DungeonName);
            row.transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(dInfo.DungeonDesc);
            MobData.MobInfo? mob = MobData.I.GetMobInfo(dInfo.RelatedMonster);
            if (mob.HasValue)
                row.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mob.Value.Icon);

            UserManager.PieceDungeonInfo p = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon(dInfo.Index);
            // Example: 2 of 3 entries used shows "<label> : 2/3".
            row.transform.FindChild("cnt").GetComponent<UILabel>().text = LangData.Get("Text_464") + " : " + p.JoinCount + "/" + p.MaxJoinCount;
            // The Clear mark shows if any one of the three difficulties has been cleared.
            row.transform.FindChild("Clear").gameObject.SetActive(p.IsEasyClear == 1 || p.IsNormalClear == 1 || p.IsHardClear == 1);

            UIButton btn = row.transform.FindChild("EnterBtn").GetComponent<UIButton>();
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(this, "OnDungeonBtnClick"));
            // Buying is offered if at least one dungeon is used up and its maximum is still below
            // the limit. For example, 3/3 with a limit of 5 enables BuyBtn, while 5/5 with a limit
            // of 5 does not.
            if (p.JoinCount >= p.MaxJoinCount && p.MaxJoinCount < EtcData.LimitBattleCountPieceDungeon)
                canBuy = true;
        }
        grid.Reposition();
        transform.FindChild("BuyBtn").GetComponent<UIButton>().isEnabled = canBuy;
    }

    public void OnDungeonBtnClick() {
        // The dungeon is stored before the command, so the ready screen finds it when it opens. A
        // row name that is not a number throws FormatException.
        CFunc.GetUICM().SelectDungeon = int.Parse(UIButton.current.transform.parent.name);
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeonBattleReady, EUtil.MainUIMode.TopMenu);
    }

    public void OnBtnClick() {
        if (UIButton.current.gameObject.name.Equals("BuyBtn"))
        {
            // The price is a fixed value from EtcData, and the request is sent only when the
            // player answers yes.
            PopupManager.P.ShowPopup(EUtil.MoneyType.Jalsanix, EtcData.PieceDungeonBattleCountPrice, EUtil.PopupID.PieceDungeon,
                LangData.Get("Text_448"), LangData.Get("Text_476"), (bool result) => {
                    if (result)
                        SingletonMono<Managers>.I.Web.SendAddPieceDungeonCount();
                });
        }
    }
}
