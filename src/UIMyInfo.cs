/*
 * Shows the player's nickname, level, gold and Jalsanix from the UserManager. The labels are
 * filled once in Start. A later change to gold or level does not update them until the object is
 * destroyed with SetActive(false) and created again.
 */
using UnityEngine;

/// <summary>
/// The player's own summary in the LobbyMain scene: nickname, level, gold and Jalsanix.
/// </summary>
public class UIMyInfo : MonoBehaviour {
    /// <summary>
    /// Non-null only while the object is enabled, because OnEnable sets it and OnDisable clears it.
    /// </summary>
    static UIMyInfo s_inst;
    static UIMyInfo Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIMyInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIMyInfo";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIMyInfo GetInst() {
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
        UIMyInfo objRef = null;
        if( bActive )
        {
            objRef = UIMyInfo.Inst;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                if( objRef.gameObject.activeSelf ) {
                    objRef.gameObject.SetActive( false );
                }
                // Hiding destroys the object, so the next SetActive(true) builds a fresh one, and
                // its Start reads current values.
                Destroy( objRef.gameObject );
            }
        }
    }
    void Start() {
        UserManager user = SingletonMono<Managers>.I.UserInfo;
        transform.FindChild("Name").GetComponent<UILabel>().text = user.NickName;
        // The level number is appended directly to the localized prefix. For example, level 12
        // gives that prefix followed by "12".
        transform.FindChild("Level").GetComponent<UILabel>().text = LangData.Get("Text_Level") + user.UserLevel.ToString();
        transform.FindChild("Gold").GetComponent<UILabel>().text = user.Gold.ToString();
        transform.FindChild("Jalsanix").GetComponent<UILabel>().text = user.Jalsanix.ToString();
    }
}
