/*
 * Holds a single popup instance in s_inst, built from the UI/UIFocusPopup prefab by
 * SetActive(true) and destroyed by SetActive(false). Its OK button and OnEscapeKey share one path.
 * That path unpauses the game and restores the time scale saved in CFunc.BeforeTimeScale before
 * closing.
 */
using UnityEngine;

/// <summary>
/// Shown when the app comes back to the front during a battle (Managers.OnApplicationPause): time
/// stays frozen until the player taps, then the saved time scale comes back.
/// </summary>
public class UIFocusPopup : MonoBehaviour {
    static UIFocusPopup s_inst;
    static UIFocusPopup Inst
    {
        get {
            // s_inst is filled by OnEnable while Instantiate runs, which is why the getter can
            // return it right after creating the object.
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIFocusPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIFocusPopup";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIFocusPopup GetInst() {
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
        UIFocusPopup objRef = null;
        if( bActive )
        {
            objRef = UIFocusPopup.Inst;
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
        transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get("Text_Focus");
        transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
    }

    public void OnBtnClick() {
        // Any button other than OkBtn is ignored.
        if (UIButton.current.gameObject.name.Equals("OkBtn"))
            OnEscapeKey();
    }

    /// <summary>
    /// The OK button and any caller of this method take the same path. It clears CFunc.isPause and
    /// puts back CFunc.BeforeTimeScale, so that value has to be saved before time is frozen.
    /// </summary>
    public void OnEscapeKey() {
        CFunc.isPause = false;
        Time.timeScale = CFunc.BeforeTimeScale;
        UIFocusPopup.SetActive(false);
    }
}
