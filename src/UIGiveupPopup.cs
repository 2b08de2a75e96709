/*
 * Shows the give-up popup offered during a battle. It lets the player leave for the manager, the
 * shop, the buff-item ready screen, the village or the dungeon start screen. It is a single
 * instance created on demand from a Resources prefab, registered in OnEnable and unregistered in
 * OnDisable. Start plays the popup sound and fills localized labels, adjusting the buttons to the
 * current dungeon type. Each exit button writes an exit type into the UICM object and then calls
 * ExitGame(false) on the HUD, and a flag blocks any click after an exit has started.
 */
using UnityEngine;

public class UIGiveupPopup : MonoBehaviour{
    static UIGiveupPopup s_inst;
    /// <summary>
    /// Set only once an exit has been committed; every later click is then ignored, so a double tap
    /// cannot start two exits.
    /// </summary>
    bool isFistClick = false;
    static UIGiveupPopup Inst
	{
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGiveupPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIGiveupPopup";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIGiveupPopup GetInst() {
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
        UIGiveupPopup objRef = null;
        if( bActive )
        {
            objRef = UIGiveupPopup.Inst;
        }
        else
        {
            // Deactivating first runs OnDisable at once, clearing s_inst and unloading assets,
            // before the deferred Destroy.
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
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        InitString( );
    }
    
    void InitString()
    {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1212");

        transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_1213");

        transform.FindChild("GoManagerBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_89");

        transform.FindChild("GoShopBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1215");

        Transform temp2 = transform.FindChild("GoVillageBtn");
        temp2.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_480");

        // Common gets one buff-item label, while Daily and Piece share another; any other dungeon
        // type keeps the prefab's text.
        if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Common)
        {
            transform.FindChild("GoBuffItemBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1216");
        }
        else if( SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily || SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
        {            
            transform.FindChild("GoBuffItemBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1217");
        }

        if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Common || SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
        {
            transform.FindChild("GoDungeonBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1219");
        }
        else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
        {
            // Daily dungeons have no dungeon start button, so it is hidden and the village button
            // is moved to x = 0 to take the center.
            Vector3 temp3 = temp2.localPosition;
            temp3.x = 0.0f;
            temp2.localPosition = temp3;
            transform.FindChild("GoDungeonBtn").gameObject.SetActive(false);
        }

    }

    void Update() {
    }

    public void OnBtnClick() {
        if (isFistClick)
        {
            return;
        }
        
        if( UIButton.current.gameObject.name.Equals("CloseBtn")) {
            UIGiveupPopup.SetActive( false );
        }
        else if(UIButton.current.gameObject.name.Equals("GoManagerBtn"))
        {//매니저로 가기

            // Below level 3 a notice is shown and the flag stays false, so the player can still
            // pick another exit.
            if(SingletonMono<Managers>.I.UserInfo.UserLevel < 3)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_48"),
                    LangData.Get("Text_819"), delegate(bool result) { });
                return;
            }



            isFistClick = true;
            CFunc.GetUICM().exitType = EUtil.ExitType.GiveupManager;
            CFunc.GetHUDC().ExitGame(false);
        }
        else if(UIButton.current.gameObject.name.Equals("GoShopBtn"))
        {//상점으로 가기
            // The same gate applies to the shop, at level 4.
            if(SingletonMono<Managers>.I.UserInfo.UserLevel < 4)
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_48"),
                    LangData.Get("Text_819"), delegate(bool result) { });
                return;
            }

            isFistClick = true;
            CFunc.GetUICM().exitType = EUtil.ExitType.GiveupShop;
            CFunc.GetHUDC().ExitGame(false);
        }
        else if(UIButton.current.gameObject.name.Equals("GoBuffItemBtn"))
        {//버프 아이템으로 돌아가기
            isFistClick = true;

            // The ready-screen exit follows the dungeon type; for any other type, exitType keeps
            // whatever value it already had.
            if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Common)
            {
                CFunc.GetUICM().exitType = EUtil.ExitType.CommonDungeonReady;
            }
            else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
            {
                CFunc.GetUICM().exitType = EUtil.ExitType.PieceDungeonReady;
            }
            else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
            {
                CFunc.GetUICM().exitType = EUtil.ExitType.DailyDungeonReady;
            }

            CFunc.GetHUDC().ExitGame(false);
        }
        else if(UIButton.current.gameObject.name.Equals("GoVillageBtn"))
        {//마을로 돌아가기
            isFistClick = true;
            CFunc.GetUICM().exitType = EUtil.ExitType.Village;
            CFunc.GetHUDC().ExitGame(false);
        }
        else if(UIButton.current.gameObject.name.Equals("GoDungeonBtn"))
        {//던전 시작화면으로 돌아가기
            isFistClick = true;

            // Only Common and Piece set a dungeon exit type here; Daily never reaches this branch
            // because InitString hides the button.
            if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Common)
            {
                CFunc.GetUICM().exitType = EUtil.ExitType.CommonDungeon;
            }
            else if (SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Piece)
            {
                CFunc.GetUICM().exitType = EUtil.ExitType.PieceDungeon;
            }

            CFunc.GetHUDC().ExitGame(false);
        }
    }
}
