using UnityEngine;

/// <summary>
/// Marker over the object the tutorial wants pressed next. The marker sits on the target (its
/// world position for a UI object; a battle unit, isUI false, keeps the marker centred) and its
/// TargetBtn stands for the press: it hides the marker and moves the tutorial one step on, where
/// TutorialManager.DetailTutorial does what the press means.
/// </summary>
public class UITutorialTarget : MonoBehaviour
{
    static UITutorialTarget s_inst;

    static UITutorialTarget Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UITutorialTarget", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UITutorialTarget";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, -15);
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

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("TargetBtn"))
        {
            SetNotVisible();
            UITutorialTalk.NextStep(Managers.I.Tutorial.tIndex);
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UITutorialTarget GetInst()
    {
        return s_inst;
    }

    public static void SetVisible(GameObject target, bool isUI)
    {
        UITutorialTarget pInst = Inst;
        Transform mark = pInst.transform.FindChild("TargetBtn");
        if (isUI)
            mark.position = target.transform.position;
        else
            mark.localPosition = Vector3.zero;
    }

    public static void SetNotVisible()
    {
        UITutorialTarget pInst = s_inst;
        if (pInst)
        {
            if (pInst.gameObject.activeSelf)
                pInst.gameObject.SetActive(false);

            Destroy(pInst.gameObject);
        }
    }
}
