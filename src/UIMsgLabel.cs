using UnityEngine;

public class UIMsgLabel : MonoBehaviour {

    UILabel pLabel;
    private static UIMsgLabel s_inst;
    string sz = string.Empty;

    /// <summary>
    /// The getter returns null if OnEnable did not run while the prefab was being instantiated.
    /// </summary>
    static UIMsgLabel Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIMsgLabel", typeof(GameObject)),
                Vector3.zero, Quaternion.identity);
                go.name = "UIMsgLabel";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, -100);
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
        pLabel = transform.FindChild("Label").GetComponent<UILabel>();
        // sz is set by SetActive before Start, so the label shows the message given on creation.
        // Later calls also update the label once it has been found here.
        pLabel.text = sz;
    }

    public void Delete()
    {
    }

    public static void SetActive(bool bActive, string sz)
    {
        UIMsgLabel pInst = null;
        if (bActive)
        {
            pInst = Inst;
            pInst.sz = sz;
            if (pInst.pLabel != null)
                pInst.pLabel.text = sz;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                // 한프레임 늦게 제거될것을 대비하여 비활성화 해준후 파괴요청.
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                // Disabled first so s_inst is cleared at once and a new SetActive in the same
                // frame makes a fresh label.
                Destroy(pInst.gameObject);
            }
        }
    }
}
