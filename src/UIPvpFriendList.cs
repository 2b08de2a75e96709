/*
 * Lists the player's game or guild friends for friendly duels, or shows a search box, inside a
 * popup that is created and destroyed through the static SetActive, with OnEnable and OnDisable
 * owning the static reference. Start sets the label text and opens the current tab. ChangeTab
 * switches which panels are visible and rebuilds the list for the two friend tabs.
 * SettingFriendScrollView sorts the shared friend list from UserInfo in place and creates one item
 * per entry, naming each item by its index. Item buttons call OnFriendItemBtnClick, which parses
 * that name back into an index into the same list before sending a deck info request.
 */
using System;
using UnityEngine;

public class UIPvpFriendList : MonoBehaviour
{
    private static UIPvpFriendList s_inst;
    /// <summary>
    /// Tab buttons assigned in the inspector; ChangeTab disables the one for the active tab so it
    /// cannot be pressed again.
    /// </summary>
    public UIButton findTab;
    public UIButton gameTab;
    public UIButton guildTab;
    public enum SortType: int{
        First = 0,
        Last  = 1
    };
    public enum PvpFriendTab: int{
        GameFriend   = 0,
        GuildFriend  = 1,
        FindFriend   = 2,
    }
    /// <summary>
    /// False sorts by LastAcessTime ascending and true sorts descending; the sort button toggles
    /// it, and it is kept across tab switches while this instance lives.
    /// </summary>
    private bool isLastSort = false;
    /// <summary>
    /// Starts on the game friend tab each time the popup is created, since the value belongs to the
    /// instance.
    /// </summary>
    private PvpFriendTab _tab = PvpFriendTab.GameFriend;
    private static UIPvpFriendList Inst
    {
        get{
            // s_inst is filled by OnEnable during Instantiate, so the prefab must be saved active
            // for this getter to return the new instance.
            if(s_inst == null){
                GameObject prefab = Instantiate(Resources.Load("UI/UIPvpFriendList", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
                prefab.name = "UIPvpFriendList";
                
                CFunc.UIChildAttach(prefab);
                prefab.gameObject.transform.localPosition = new Vector3(0,0,0);
                prefab.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    void OnEnable(){
        s_inst = this;
    }
    void OnDisable(){

        // Clearing here means GetActive and GetInst see no instance once the list is deactivated,
        // even before Destroy completes.
        s_inst = null;

        Resources.UnloadUnusedAssets();
    }      	

    public static bool GetActive(){
        if(s_inst == null) {
            return false;
        }
        
        return s_inst.gameObject.activeSelf;
    }
    
    public static void SetActive(bool bActive){
        UIPvpFriendList inst = null;
        if(bActive){
            inst = Inst;
        }
        else{
            inst = s_inst;
            if(inst){
                // Deactivation fires OnDisable immediately, while Destroy removes the object only
                // at the end of the frame.
                if(inst.gameObject.activeSelf){
                    inst.gameObject.SetActive(false);
                }
                Destroy(inst.gameObject);
            }
        }
    }
    
    public static UIPvpFriendList GetInst(){ 
        return s_inst;
    }

    void Start () {
        // Labels are set before ChangeTab, so the header text it writes for the chosen tab
        // replaces the default set in InitString.
        InitString();
        ChangeTab(_tab);
    }
    
    void Update () {
	
	}

    private void InitString(){
        findTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_596");
        guildTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1096");
        gameTab.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_233");
        
        Transform top = transform.FindChild("Top").FindChild("Top");
        top.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_233");

        transform.FindChild("Bottom").FindChild("SortBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_239");
        transform.FindChild("Top").FindChild("Find").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_623");
        transform.FindChild("Top").FindChild("Find").FindChild("FindBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_242");
        transform.FindChild("Top").FindChild("Find").FindChild("FindInput").FindChild("Label")                    .GetComponent<UILabel>().text = LangData.Get("Text_243");
    }
    private void ChangeTab(PvpFriendTab tab){
        _tab = tab;
        
        // The button for the current tab is disabled and the other two are enabled, so the active
        // tab can't be reselected.
        gameTab.isEnabled = !(tab == PvpFriendTab.GameFriend);
        findTab.isEnabled = !(tab == PvpFriendTab.FindFriend);
        guildTab.isEnabled = !(tab == PvpFriendTab.GuildFriend);

        // The find tab swaps the list, sort button and header for the search panel and builds no
        // list; only the two friend tabs rebuild.
        if(_tab == PvpFriendTab.FindFriend){
            transform.FindChild("Top").FindChild("ScrollView").gameObject.SetActive(false);
            transform.FindChild("Bottom").FindChild("SortBtn").gameObject.SetActive(false);
            transform.FindChild("Top").FindChild("Top").gameObject.SetActive(false);
            transform.FindChild("Top").FindChild("Find").gameObject.SetActive(true);
        }
        else{
            transform.FindChild("Top").FindChild("Top").gameObject.SetActive(true);
            transform.FindChild("Top").FindChild("ScrollView").gameObject.SetActive(true);
            transform.FindChild("Bottom").FindChild("SortBtn").gameObject.SetActive(true);
            transform.FindChild("Top").FindChild("Find").gameObject.SetActive(false);
            SettingFriendScrollView();
        }
    }
    /// <summary>
    /// Precondition: _tab must be GameFriend or GuildFriend, because list stays null for FindFriend
    /// and Sort would then throw a NullReferenceException. The sort button that calls this is
    /// hidden on the find tab.
    /// </summary>
    public void SettingFriendScrollView(){
        System.Collections.Generic.List<UserManager.FriendInfo> list = null;
        if(_tab == PvpFriendTab.GameFriend){
            list = SingletonMono<Managers>.I.UserInfo.GameFriends;
            transform.FindChild("Top").FindChild("Top").FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_233");

            int cnt = SingletonMono<Managers>.I.UserInfo.GameFriends.Count;
            // With 7 game friends the header format receives 7 and 20, while the guild header
            // receives only the count.
            int maxCount = 20;
            transform.FindChild("Top").FindChild("Top").FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_1244"),cnt,maxCount);
        }
        else if(_tab == PvpFriendTab.GuildFriend){
            list = SingletonMono<Managers>.I.UserInfo.GuildFriends;
            transform.FindChild("Top").FindChild("Top").FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_1096");
            transform.FindChild("Top").FindChild("Top").FindChild("Count").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_234"),list.Count);
        }
        // Sorts the UserInfo list itself, not a copy, so its order matches the items built below
        // and OnFriendItemBtnClick can look friends up by index. List.Sort is unstable, so friends
        // with equal times have no fixed order.
        if (isLastSort) {
            list.Sort(delegate(UserManager.FriendInfo f1, UserManager.FriendInfo f2) {
                if (f1.LastAcessTime >  f2.LastAcessTime) return -1;
                else if (f1.LastAcessTime < f2.LastAcessTime) return 1;
                else return 0;
            });
        } else {
			list.Sort(delegate(UserManager.FriendInfo f1, UserManager.FriendInfo f2) {
				if (f1.LastAcessTime < f2.LastAcessTime) return -1;
				else if (f1.LastAcessTime > f2.LastAcessTime) return 1;
				else return 0;
			});
		}
        
        UIPanel scrollView = transform.FindChild("Top").FindChild("ScrollView").GetComponent<UIPanel>();
        UIGrid grid    = scrollView.transform.FindChild("Grid").GetComponent<UIGrid>();
        
        // Walking backwards from the last child keeps indexes valid. DestroyImmediate takes the
        // old items out of the grid now, so Reposition below lays out only the new ones.
        for(int i = grid.transform.childCount - 1; i >= 0; --i){
            DestroyImmediate(grid.transform.GetChild(i).gameObject);
        }

        for(int i=0; i< list.Count; ++i){
            UserManager.FriendInfo info = list[i];
            GameObject item = Instantiate(Resources.Load("UI/UIPvpFriendItem")) as GameObject;
            // The index used as the name is what OnFriendItemBtnClick parses to find this friend
            // in the sorted list.
            item.name = i.ToString();
            item.transform.parent = grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            // .Value throws if the master index has no entry; when the texture is not found, the
            // prefab's default image stays.
            MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(info.MasterIndex).Value;
            Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfo.Texture);
            if(t){
                item.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
            }

            item.transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}{1} {2}", LangData.Get("Text_Level"),info.Level,info.NickName);
            string kind = string.Empty;
            if(_tab == PvpFriendTab.GameFriend){
                kind = "pvp_friend_list_game";
            }
            else if(_tab == PvpFriendTab.GuildFriend){
                kind = "pvp_friend_list_guild";
            }
            item.transform.FindChild("Kind").GetComponent<UISprite>().spriteName = kind;
            item.transform.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} {1}",info.DuelScore, LangData.Get("Text_1090"));
            
            // One delegate serves both buttons, and the handler tells them apart by
            // UIButton.current.name.
            EventDelegate ed = new EventDelegate();
            ed.Set(this,"OnFriendItemBtnClick");
            item.transform.FindChild("BattleBtn").GetComponent<UIButton>().onClick.Add(ed);
            item.transform.FindChild("InfoBtn").GetComponent<UIButton>().onClick.Add(ed);

            Transform markTr = item.transform.FindChild("Mark");
            
            if(info.IsGuild){
                // Each mark layer is keyed by its own mark index.
                t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkA" + info.MarkA);
                if(t){
                    markTr.FindChild("g1").GetComponent<UITexture>().mainTexture = t;
                }
                t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkB" + info.MarkB);
                if(t){
                    markTr.FindChild("g2").GetComponent<UITexture>().mainTexture = t;
                }
                
                markTr.FindChild("g0").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.Guild.GetGuildLegueMark(info.BeforeSeasonLeague);
            }
            else{
                // Non-guild friends hide the whole mark group instead of clearing its three
                // textures.
                markTr.gameObject.SetActive(false);
            }

            // Nation 3 gives the sprite name "select_Country_icon03".
            item.transform.FindChild("Nation").GetComponent<UISprite>().spriteName = string.Format("select_Country_icon0{0}",info.Nation);
        }

        // Lays out the new items, then returns the scroll view to its start.
        grid.Reposition();
		scrollView.GetComponent<UIScrollView>().ResetPosition();
        scrollView.Refresh();
    }
    public void OnBtnClick()
    {
        // Flipping the flag rotates the triangle to 0 degrees for descending or 180 for ascending,
        // then rebuilds the list in the new order.
        if(UIButton.current.name.Equals("SortBtn")){
            isLastSort = !isLastSort;
            Transform btn = transform.FindChild("Bottom").FindChild("SortBtn").FindChild("Triangle");
            float ang = isLastSort ? 0 : 180;
            btn.localRotation = Quaternion.Euler(new Vector3(0,0,ang));

            SettingFriendScrollView();
        }
        else if(UIButton.current.name.Equals("FindTab")){
            ChangeTab(PvpFriendTab.FindFriend);
        }
        else if(UIButton.current.name.Equals("GameTab")){
            ChangeTab(PvpFriendTab.GameFriend);
        }
        else if(UIButton.current.name.Equals("GuildTab")){
            ChangeTab(PvpFriendTab.GuildFriend);
        }
        else if(UIButton.current.name.Equals("FindBtn")){
            UIInput input = transform.FindChild("Top").FindChild("Find").FindChild("FindInput").GetComponent<UIInput>();
            // Empty input does nothing. Input with special characters only shows a notice popup
            // whose callback is empty, and any other input sends a battle friend search request.
            if(input.value!=string.Empty){
                if(CFunc.IsContainsSpecialText(input.value)==true )
                {
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide,
                                            EUtil.PopupID.None,
                                            LangData.Get("Text_38"),
                                            LangData.Get("Text_1226"),
                                            result => {
                        
                    });
                }
                else
                {
                    SingletonMono<Managers>.I.Web.SendFindFriend(input.value,EUtil.FindUserType.Battle);
                }
                
            }
        }
    }

    public void OnFriendItemBtnClick()
    {
        // Both branches find the friend using the same tab list and item-name index used when the
        // list was built, so the list must not have been reordered or resized since then.
        if(UIButton.current.name.Equals("InfoBtn")){
            System.Collections.Generic.List<UserManager.FriendInfo> list = null;
            if(_tab == PvpFriendTab.GameFriend){
                list = SingletonMono<Managers>.I.UserInfo.GameFriends;
            }
            else if(_tab == PvpFriendTab.GuildFriend){
                list = SingletonMono<Managers>.I.UserInfo.GuildFriends;
            }
            int idx = int.Parse(UIButton.current.transform.parent.name);
            UserManager.FriendInfo info = list[idx];
            SingletonMono<Managers>.I.Web.SendOtherDeckInfo(info.AccountID, EUtil.ReqUserInfoType.UserInfo);

        }else if(UIButton.current.name.Equals("BattleBtn")){

            // An empty team in the battle deck stops the request; answering yes in the popup opens
            // deck settings, and answering no does nothing.
            if(SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(CFunc.GetOption().BattleDeck)){
                PopupManager.P.ShowPopup(EUtil.PopType.YesNo, 
                                         EUtil.PopupID.BattleSlotCheck, 
                                         LangData.Get("Text_1093"),
                                         LangData.Get("Text_213"),
                                         result => { 
                    if(result){
                        CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
                    }
                });
                return;
            }
            
            System.Collections.Generic.List<UserManager.FriendInfo> list = null;
            if(_tab == PvpFriendTab.GameFriend){
                list = SingletonMono<Managers>.I.UserInfo.GameFriends;
            }
            else if(_tab == PvpFriendTab.GuildFriend){
                list = SingletonMono<Managers>.I.UserInfo.GuildFriends;
            }
            int idx = int.Parse(UIButton.current.transform.parent.name);
            UserManager.FriendInfo info = list[idx];
            // This request asks for the friend's battle info, while InfoBtn asks for user info.
            SingletonMono<Managers>.I.Web.SendOtherDeckInfo(info.AccountID, EUtil.ReqUserInfoType.FriendPvpBattleInfo);
        }
    }
}
