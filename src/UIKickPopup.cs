/*
 * Shows why the server dropped this account, and quits the application on OK or the back key.
 * SetActive(true, reason) creates the popup and stores the reason. Start then reads it to pick the
 * text, so the reason must be set before Start runs. Hiding destroys the object.
 */
using UnityEngine;

/// <summary>
/// The server's "kick" push for this account: the reason is shown and OK (or back) quits the game.
/// </summary>
public class UIKickPopup : MonoBehaviour {
    EUtil.KickOut reason;
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it refers to the popup only while it is
    /// enabled.
    /// </summary>
    static UIKickPopup s_inst;
    static UIKickPopup Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIKickPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIKickPopup";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIKickPopup GetInst() {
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

    public static void SetActive( bool bActive, EUtil.KickOut reason )
    {
        UIKickPopup objRef = null;
        if( bActive )
        {
            objRef = UIKickPopup.Inst;
            // Stored right after creation. Start runs later, before the first frame update, so it
            // already sees this value.
            objRef.reason = reason;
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
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_38");
        // The text key is built from the enum's number. For example, a reason with value 2 reads
        // "Text_KickOut2".
        transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_KickOut" + (int)reason);
        transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
    }

    public void OnBtnClick() {
        if (UIButton.current.gameObject.name.Equals("OkBtn"))
            OnEscapeKey();
    }

    public void OnEscapeKey() {
        // There is no way back to the game from here; the only exit is closing the application.
        Application.Quit();
    }
}
