using UnityEngine;

/// <summary>
/// Loading overlay of CFunc.Loading while a request is out. Type 0 (CFunc.Loading) covers the
/// screen with its dark background; type 1 (the Facebook friend list filling in) only shows the
/// spinner over the list. UI.SetQuit ignores the back key while it is up.
/// </summary>
public class UILoading : MonoBehaviour
{
    static UILoading s_inst;
    int loadingType = 0;

    static UILoading Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UILoading", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UILoading";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, -20);
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {
        transform.FindChild("Bg").gameObject.SetActive(loadingType == 0);
        transform.FindChild("Spinner").gameObject.SetActive(true);
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UILoading GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        SetActive(bActive, 0);
    }

    /// <summary>
    /// Showing again while it is up only changes the type; hiding destroys it, so however many
    /// requests turned it on, the first reply turns it off.
    /// </summary>
    public static void SetActive(bool bActive, int iType)
    {
        UILoading pInst = null;
        if (bActive)
        {
            pInst = Inst;
            pInst.loadingType = iType;
            pInst.Refresh();
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
