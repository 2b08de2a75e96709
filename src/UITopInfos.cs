/*
 * Runs the top bar of the UI. Awake caches the counter objects, their labels and the Home and
 * MyInfo buttons. Update shows either Home or MyInfo each frame, depending on whether the UI
 * manager reports a stacked menu. The public setters copy values from the Managers singleton's
 * UserInfo into the cached labels only when a caller invokes them. SetVisibleTopValue shows a
 * chosen set of counters and packs the visible ones into fixed x slots. OnBtnClick ignores input
 * while certain overlays or the camera animation are active, then routes by the clicked object's
 * name to navigation, options, shop tabs or a MyInfo web request.
 */
using UnityEngine;

public class UITopInfos : MonoBehaviour {

    GameObject jalsanixGo, goldGo, doGo, raidGo, duelGo, friendGo;
    GameObject homeBtnGo;
    GameObject MyInfoBtnGo;

    /// <summary>
    /// doCountTime is the "ATimeLabel" under the DoCount object, beside its count label. Only
    /// SetActionPoint writes it.
    /// </summary>
    UILabel jalsanixCount, goldCount, doCount, raidCount, duelCount, frinedCount, doCountTime;

    void Awake() {
        // Every child is looked up by its exact name in the prefab, so renaming "JalsanixCount",
        // "Label", "ATimeLabel" or the "Left" children breaks this lookup at load.
        jalsanixGo = transform.FindChild("JalsanixCount").gameObject;
        goldGo = transform.FindChild("GoldCount").gameObject;
        doGo = transform.FindChild("DoCount").gameObject;
        raidGo = transform.FindChild("RaidCount").gameObject;
        duelGo = transform.FindChild("DuelCount").gameObject;
        friendGo = transform.FindChild("FriendCount").gameObject;

        jalsanixCount = jalsanixGo.transform.FindChild("Label").GetComponent<UILabel>();
        goldCount = goldGo.transform.FindChild("Label").GetComponent<UILabel>();
        doCount = doGo.transform.FindChild("Label").GetComponent<UILabel>();
        raidCount = raidGo.transform.FindChild("Label").GetComponent<UILabel>();
        duelCount = duelGo.transform.FindChild("Label").GetComponent<UILabel>();
        frinedCount = friendGo.transform.FindChild("Label").GetComponent<UILabel>();
        doCountTime = doGo.transform.FindChild("ATimeLabel").GetComponent<UILabel>();

        homeBtnGo = transform.FindChild("Left").FindChild("Home").gameObject;
        MyInfoBtnGo = transform.FindChild("Left").FindChild("MyInfo").gameObject;
    }
    
    void Start () {
	    
	}

	void Update () {

        // This is polled every frame. The activeSelf checks call SetActive only when the state
        // must change, so exactly one of Home or MyInfo ends up visible.
        if (CFunc.GetUICM().IsInStackMenu) {
            if (!homeBtnGo.activeSelf)
                homeBtnGo.SetActive(true);


            if (MyInfoBtnGo.activeSelf) {
                MyInfoBtnGo.SetActive(false);
            }
        } else {
            if (homeBtnGo.activeSelf) {
                homeBtnGo.SetActive(false);
            }

            if (!MyInfoBtnGo.activeSelf) {
                MyInfoBtnGo.SetActive(true);
                // The sprite is reset only when MyInfo is reactivated, that is, on the frame the
                // UI leaves a stacked menu.
                MyInfoBtnGo.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "myinfo_button00";
            }
        }
    }
    public void SetProfileUpdate() {
        var profile = transform.FindChild("Left").FindChild("Profile");
        profile.FindChild("Name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", 
            SingletonMono<Managers>.I.UserInfo.UserLevel, SingletonMono<Managers>.I.UserInfo.NickName);

        var userLevelupData = UserLevelupData.I.GetUserLeveupData(SingletonMono<Managers>.I.UserInfo.UserLevel).Value;
        // This is the fraction of the current level's required experience, which feeds both the
        // slider and the percent label.
        float value = SingletonMono<Managers>.I.UserInfo.Exp / userLevelupData.RequireEXP;

        profile.FindChild("Exp").GetComponent<UISlider>().value =value;
        // The cast truncates rather than rounds. For example, a value of 0.456 gives 45.6, which
        // shows as "45%".
        profile.FindChild("Exp").FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}%",(int)(value * 100));
         

        var masterData = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
        // The portrait comes from the player-image asset bundle, named by the selected master's
        // Texture field. It is placed on the MyInfo button, not on the Profile object.
        var tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, masterData.Texture);
        MyInfoBtnGo.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = tex;
    }
    public void SetValueUpdate() {
        goldCount.text = CFunc.T(SingletonMono<Managers>.I.UserInfo.Gold);
        jalsanixCount.text = CFunc.T(SingletonMono<Managers>.I.UserInfo.Jalsanix);
        // The action points show as current/max, for example 3 and 10 give "3/10". This is the
        // same text SetActionPointCnt writes on its own.
        doCount.text = SingletonMono<Managers>.I.UserInfo.CurrentActionPoint.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.MaxActionPoint.ToString();
        raidCount.text = CFunc.T(SingletonMono<Managers>.I.UserInfo.RaidCoin);
        duelCount.text = CFunc.T(SingletonMono<Managers>.I.UserInfo.DuelCoin);
        frinedCount.text = CFunc.T(SingletonMono<Managers>.I.UserInfo.FriendShipPoint);
    }
    public void SetActionPoint(string sz) {
        // The text arrives already formatted, so no conversion happens here.
        doCountTime.text = sz;
    }

    public void SetActionPointCnt() {       
            doCount.text = SingletonMono<Managers>.I.UserInfo.CurrentActionPoint.ToString() + "/" + SingletonMono<Managers>.I.UserInfo.MaxActionPoint.ToString();        
    }

    // 화폐 숫자를 보여줄지 감출지, 그리고 위치 자동 조정
    public void SetVisibleTopValue(bool bGold = true, bool bJalsanix = true, bool bDoCount = true
        , bool bRaid = false, bool bDuel = false, bool bFriend = false) {
        // Each flag is compared with activeSelf first, so a counter already in the wanted state is
        // not toggled again.
        if (goldGo.activeSelf != bGold) {
            goldGo.SetActive(bGold);
        }
        if (jalsanixGo.activeSelf != bJalsanix) {
            jalsanixGo.SetActive(bJalsanix);
        }
        if (doGo.activeSelf != bDoCount) {
            doGo.SetActive(bDoCount);
        }
        if(raidGo.activeSelf != bRaid) {
            raidGo.SetActive(bRaid);
        }
        if (duelGo.activeSelf != bDuel) {
            duelGo.SetActive(bDuel);
        }
        if (friendGo.activeSelf != bFriend) {
            friendGo.SetActive(bFriend);
        }

        // Visible counters take these slots in the fixed order gold, jalsanix, do, raid, duel,
        // friend, and hidden counters keep their old x. For example, bGold false with the other
        // defaults puts jalsanix at -30 and do at 60. There are only three slots, so callers must
        // pass at most three true flags. A fourth would make iIndex 3 and throw
        // IndexOutOfRangeException.
        float[] originalPos = new float[] { -30, 60, 153};
        int iIndex = 0;

        if (bGold) {
            Vector3 pos = goldGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            goldGo.transform.localPosition = pos;
            iIndex++;
        }
        if (bJalsanix) {
            Vector3 pos = jalsanixGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            jalsanixGo.transform.localPosition = pos;
            iIndex++;
        }
        if (bDoCount) {
            Vector3 pos = doGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            doGo.transform.localPosition = pos;
            iIndex++;
        }
        if (bRaid) {
            Vector3 pos = raidGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            raidGo.transform.localPosition = pos;
            iIndex++;
        }
        if (bDuel) {
            Vector3 pos = duelGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            duelGo.transform.localPosition = pos;
            iIndex++;
        }
        if (bFriend) {
            Vector3 pos = friendGo.transform.localPosition;
            pos.x = originalPos[iIndex];
            friendGo.transform.localPosition = pos;
            iIndex++;
        }
    }

    public void OnBtnClick() {

        // Clicks are ignored while a talk or tutorial talk is shown or the main camera's animation
        // is playing. Camera.main must carry an Animation component.
        if(UITalk.GetActive() || UITutorialTalk.GetActive() || Camera.main.GetComponent<Animation>().isPlaying)
            return;

        // Any object named "StickerEffect" in the scene also blocks every button on this bar.
        GameObject FaceBookObj = GameObject.Find("StickerEffect");
        if (FaceBookObj != null)
            return;

        if (UIItemEffect.GetActive())
            return;


        // The dispatch uses the clicked GameObject's name, so the prefab's button names must match
        // these strings exactly.
        if (UIButton.current.name.Equals("Home")) {
            // In the village, Home only closes the stacked menus. Anywhere else it switches to
            // village UI mode and loads the Village stage behind a black background.
            if(SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.Village) {
                if(CFunc.GetUICM().IsInStackMenu)
                    CFunc.GetUICM().AllClose(UIManager.CloseMenuType.None);
            } else {
                CFunc.eUIMode = EUtil.UIMode.Village;
                SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village"
                    , EUtil.BGType.Black);
            }
        } else if (UIButton.current.name.Equals("Option")) {
            UIOption.SetActive(true);            
        } else if (UIButton.current.name.Equals("DoCount")) {
            // The shop shortcuts do nothing below user level 4. For example, a level 3 user's tap
            // just returns.
            if (SingletonMono<Managers>.I.UserInfo.UserLevel < 4)
                return;

            // The shop tab is stored before SetUICommand opens the shop.
            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Function;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
        } else if (UIButton.current.name.Equals("GoldCount")) {
            if (SingletonMono<Managers>.I.UserInfo.UserLevel < 4)
                return;

            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);             
        } else if (UIButton.current.name.Equals("JalsanixCount")) {
            if (SingletonMono<Managers>.I.UserInfo.UserLevel < 4)
                return;

            CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
        } else if (UIButton.current.name.Equals("MyInfo")) {
            // The loading indicator is turned on before the request is sent. Nothing in this class
            // turns it off.
            CFunc.Loading(true);
            SingletonMono<Managers>.I.Web.SendMyInfo();
        }
    }

}
