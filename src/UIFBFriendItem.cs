using UnityEngine;

/// <summary>
/// One Facebook friend row of UIFriendList; the list sets the name, photo and button handlers
/// itself; Set shows whether a gift can be sent to this friend now.
/// </summary>
public class UIFBFriendItem : MonoBehaviour {
    public void Set(FBManager.FBFriend f)
    {
        transform.FindChild("RequestBtns").FindChild("GiftBtn").GetComponent<UIButton>().isEnabled = f.GiftRemainSecond <= 0d;
    }
}
