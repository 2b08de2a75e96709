using UnityEngine;

/// <summary>
/// Overlay shown while the connection is lost and a packet waits to be resent
/// (WebManager.ReConnectAfterEmit); it blocks the screen until the connection is back.
/// </summary>
public class UINetLoading : MonoBehaviour
{
    static UINetLoading s_inst;

    static UINetLoading Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UINetLoading", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UINetLoading";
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
        // Same text as the network error popup's title.
        transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_536");
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UINetLoading GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        UINetLoading pInst = null;
        if (bActive)
        {
            pInst = Inst;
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
