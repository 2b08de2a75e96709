/*
 * Shows one searched player in a single popup kept in s_inst. SetActive(true) creates or reuses
 * the popup, stores the player info and search type, then calls Refresh, so the content is drawn
 * before Start sets the button labels on the first frame. The search type decides which of the
 * request and duel buttons is shown, and FindBtn reuses the same type. Buttons route through
 * OnBtnClick by object name and hand the work to WebManager requests.
 */
using UnityEngine;

/// <summary>
/// Result of a player search (WebManager.RecvFindFriend; UIFriendList shows the last result again
/// when it opens). Shows the found player; InfoBtn opens their profile, RequestBtn (Friend search)
/// asks them to be friends, BattleBtn (Battle search, from the duel friend list) challenges them to
/// a friendly duel. FindInput/FindBtn search again with the same type. CloseBtn forgets the result.
/// </summary>
public class UIFriendFind : MonoBehaviour {
    /// <summary>
    /// Hold the player shown and the search kind in use; both are replaced on each SetActive(true).
    /// </summary>
    UserManager.FriendInfo info;
    EUtil.FindUserType type;
    static UIFriendFind s_inst;
    static UIFriendFind Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIFriendFind", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIFriendFind";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIFriendFind GetInst() {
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

    public static void SetActive( bool bActive, UserManager.FriendInfo info = null, EUtil.FindUserType type = EUtil.FindUserType.Friend )
    {
        UIFriendFind objRef = null;
        if( bActive )
        {
            objRef = UIFriendFind.Inst;
            objRef.info = info;
            objRef.type = type;
            // Calling SetActive(true) while the popup is open reuses it and redraws it with the
            // new player and type.
            objRef.Refresh();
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
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        transform.FindChild("InfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_318");
        transform.FindChild("RequestBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_FriendRequest");
        transform.FindChild("BattleBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1093");
    }

    void Refresh() {
        // Example: level 12 and nickname Hero give the Text_Level string followed by "12 Hero".
        transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}{1} {2}", LangData.Get("Text_Level"), info.Level, info.NickName);
        transform.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} {1}", info.DuelScore, LangData.Get("Text_1090"));
        MasterData.MasterInfo? mInfo = MasterData.I.GetMasterInfo(info.MasterIndex);
        // A master index with no entry leaves the texture as it was.
        if (mInfo.HasValue)
            transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfo.Value.Texture);
        transform.FindChild("Guild").gameObject.SetActive(info.IsGuild);
        // Friend shows RequestBtn and Battle shows BattleBtn; a type equal to neither hides both.
        transform.FindChild("RequestBtn").gameObject.SetActive(type == EUtil.FindUserType.Friend);
        transform.FindChild("BattleBtn").gameObject.SetActive(type == EUtil.FindUserType.Battle);
    }

    public void OnBtnClick() {
        string name = UIButton.current.gameObject.name;
        if (name.Equals("CloseBtn"))
        {
            // The stored result is dropped only here; the other buttons keep it.
            CFunc.tempFindResultInfo = null;
            UIFriendFind.SetActive(false);
        }
        else if (name.Equals("InfoBtn"))
        {
            // InfoBtn and BattleBtn send the same request for the same account and differ only in
            // the type, SearchUserInfo or FriendPvpBattleInfo.
            SingletonMono<Managers>.I.Web.SendOtherDeckInfo(info.AccountID, EUtil.ReqUserInfoType.SearchUserInfo);
        }
        else if (name.Equals("RequestBtn"))
        {
            SingletonMono<Managers>.I.Web.SendRequestAddFriend(info.AccountID);
        }
        else if (name.Equals("BattleBtn"))
        {
            // Same check as the duel friend list: a friendly duel needs a filled battle deck.
            if (SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(CFunc.GetOption().BattleDeck))
            {
                // Yes jumps to deck setting. Either answer leaves the duel unsent, so the player
                // has to press BattleBtn again.
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_213"), result => {
                    if (result)
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
                });
                return;
            }
            SingletonMono<Managers>.I.Web.SendOtherDeckInfo(info.AccountID, EUtil.ReqUserInfoType.FriendPvpBattleInfo);
        }
        else if (name.Equals("FindBtn"))
        {
            UIInput input = transform.FindChild("FindInput").GetComponent<UIInput>();
            // An empty field sends nothing and shows nothing.
            if (input.value == string.Empty)
                return;
            if (CFunc.IsContainsSpecialText(input.value))
            {
                // Text that fails the special-character check stops the search with a notice whose
                // callback does nothing.
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"), delegate (bool result) { });
                return;
            }
            // The popup is left open, and nothing on it changes until something calls
            // SetActive(true) again.
            SingletonMono<Managers>.I.Web.SendFindFriend(input.value, type);
        }
    }
}
