/*
 * Shows a description popup at another object's position, as a lazily created singleton.
 * SetActive(true) instantiates it and stores the target and direction before Start runs. Start
 * moves the popup onto the target and hides whichever of the Right and Down children was not
 * chosen. Any button click destroys it.
 */
using UnityEngine;

public class UIItemDescPopup : MonoBehaviour
{
    static UIItemDescPopup s_inst;

    GameObject target = null;
    public enum PosDir
    {
        Right = 0,
        Down = 1
    }
    PosDir posDir = PosDir.Right;

    static UIItemDescPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIItemDescPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIItemDescPopup";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, 0);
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

    void Delete()
    {
        GameObject.Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        Setting();
    }

    void Setting()
    {
        // target must be passed to SetActive(true, target) before Start runs; the popup copies its
        // world position once and does not follow it afterwards.
        transform.position = target.transform.position;
        if(posDir == PosDir.Right)
        {
            transform.FindChild("Down").gameObject.SetActive(false);
        }
        else if(posDir == PosDir.Down)
        {
            transform.FindChild("Right").gameObject.SetActive(false);
        }
    }

    public void OnBtnClick()
    {
        // Destroying the active object triggers OnDisable, which clears s_inst, so the next
        // SetActive(true) builds a new popup.
        Delete();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void SetActive(bool bActive, GameObject target = null, PosDir posDir = PosDir.Right)
    {
        UIItemDescPopup inst = null;

        if (bActive)
        {
            inst = Inst;
            // The object is activated before target and posDir are stored, which still works
            // because Start, which reads them, runs later.
            inst.gameObject.SetActive(true);
            inst.target = target;
            inst.posDir = posDir;
        }
        else
        {
            inst = s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);

                GameObject.Destroy(inst.gameObject);
            }
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        return s_inst.gameObject.activeSelf;
    }
}
