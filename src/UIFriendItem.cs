using UnityEngine;

/// <summary>
/// One row of UIFriendList. Init shows the friend and wires the buttons of the row's kind to
/// target's funcName, which gets the friend's AccountID (UIButton.current tells which button):
/// Game - RequestBtns/InfoBtn, GiftBtn, DelBtn; Recommend - RecommendBtns/InfoBtn, RequestBtn;
/// Request - AcceptBtns/InfoBtn, AceptBtn, RejectBtn.
/// </summary>
public class UIFriendItem : MonoBehaviour {
    public enum FriendItemType { Game, Recommend, Request }

    FriendItemType type;
    UserManager.FriendInfo info;
    GameObject target;
    string funcName;

    /// <summary>
    /// Setting a new info (RefreshFriendGiftTime) redraws the row.
    /// </summary>
    public UserManager.FriendInfo FriendInfo
    {
        get { return info; }
        set { info = value; Refresh(); }
    }

    public void Init(FriendItemType type, UserManager.FriendInfo info, GameObject target, string funcName)
    {
        this.type = type;
        this.target = target;
        this.funcName = funcName;

        string[] groups = { "RequestBtns", "RecommendBtns", "AcceptBtns" };
        string[][] buttons = {
            new string[] { "InfoBtn", "GiftBtn", "DelBtn" },
            new string[] { "InfoBtn", "RequestBtn" },
            new string[] { "InfoBtn", "AceptBtn", "RejectBtn" } };
        for (int i = 0; i < groups.Length; i++)
        {
            Transform group = transform.FindChild(groups[i]);
            group.gameObject.SetActive(i == (int)type);
            if (i != (int)type)
                continue;
            foreach (string btnName in buttons[i])
            {
                UIButton btn = group.FindChild(btnName).GetComponent<UIButton>();
                btn.onClick.Clear();
                btn.onClick.Add(new EventDelegate(this, "OnItemBtnClick"));
            }
        }
        FriendInfo = info;
    }

    void Refresh()
    {
        transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("{0}{1} {2}", LangData.Get("Text_Level"), info.Level, info.NickName);
        transform.FindChild("Point").GetComponent<UILabel>().text = string.Format("{0} {1}", info.DuelScore, LangData.Get("Text_1090"));
        MasterData.MasterInfo? mInfo = MasterData.I.GetMasterInfo(info.MasterIndex);
        if (mInfo.HasValue)
            transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfo.Value.Texture);
        if (type == FriendItemType.Game)
        {
            // A gift can be sent again once the timer has run out.
            transform.FindChild("RequestBtns").FindChild("GiftBtn").GetComponent<UIButton>().isEnabled = info.GiftRemainSecond <= 0f;
        }
    }

    public void OnItemBtnClick()
    {
        target.SendMessage(funcName, info.AccountID);
    }
}
