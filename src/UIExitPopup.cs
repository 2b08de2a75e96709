/*
 * Keeps at most one exit prompt alive through the static s_inst. The popup is created from the
 * UI/UIExitPopup prefab on demand and destroyed on close. SetActive(true) builds it, Start fills
 * the localized texts, and the button handler either hands the quit to the server save or quits
 * directly.
 */
using UnityEngine;

/// <summary>
/// Quit check opened by the back key in the village (UI.SetQuit). Yes saves the exit-time user
/// info on the server, whose reply quits; with no user id yet the app quits at once.
/// </summary>
public class UIExitPopup : MonoBehaviour {
    static UIExitPopup s_inst;
    static UIExitPopup Inst
    {
        get {
            // Nothing here assigns s_inst. Unity runs OnEnable during Instantiate when the prefab
            // is active, and OnEnable sets it, so the getter returns the new instance.
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIExitPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIExitPopup";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIExitPopup GetInst() {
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
        UIExitPopup objRef = null;
        if( bActive )
        {
            objRef = UIExitPopup.Inst;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                // Deactivating first runs OnDisable at once, which clears s_inst. Destroy itself
                // only takes effect at the end of the frame.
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
        transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_Exit");
        transform.FindChild("YesBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
        transform.FindChild("NoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");
    }

    public void OnBtnClick() {
        if (UIButton.current.gameObject.name.Equals("YesBtn"))
        {
            // UserID must not be null for Equals to be called on it; an empty string takes the
            // direct quit branch.
            if (!SingletonMono<Managers>.I.UserInfo.UserID.Equals(string.Empty))
                SingletonMono<Managers>.I.Web.SendExitUserInfoSave(SingletonMono<Managers>.I.UserInfo.UserID);
            else
                Application.Quit();
        }
        else if (UIButton.current.gameObject.name.Equals("NoBtn"))
        {
            // No only closes the popup, and SetActive(false) does nothing when no popup is open.
            UIExitPopup.SetActive(false);
        }
    }
}
