using UnityEngine;

/// <summary>
/// Tutorial speech box. For a tutorial step it shows that step's Dialog text (TutorialData) and a
/// tap on NextBtn moves the tutorial one step on: a Dialog step shows its talk, a Function step
/// runs TutorialManager.DetailTutorial, and past the tutorial's last step the tutorial ends. The
/// string form shows a one-off notice (level unlocks, welcome) that a tap closes; closing a level's
/// notice puts the effect on the buttons it opened (TutorialManager.SetVillageStarterEffect).
/// isTop puts the box at the top ("TopTalk") or the bottom ("BottomTalk") of the screen.
/// </summary>
public class UITutorialTalk : MonoBehaviour
{
    static UITutorialTalk s_inst;

    bool isTop = true;
    EUtil.TutorialIndex tIndex = EUtil.TutorialIndex.None;
    // -1 for a notice given as text.
    int stepIndex = -1;
    string szText = string.Empty;

    static UITutorialTalk Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UITutorialTalk", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UITutorialTalk";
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

    void Start()
    {
        SetText();
    }

    /// <summary>
    /// Also called when the open box is given the next step, since Start has run already.
    /// </summary>
    void SetText()
    {
        if (stepIndex != -1)
        {
            TutorialData.TutorialInfo? info = TutorialData.I.GetTutorial(stepIndex);
            szText = info.HasValue ? LangData.Get(info.Value.Dialog.ToString()) : string.Empty;
        }

        Transform top = transform.FindChild("TopTalk");
        Transform bottom = transform.FindChild("BottomTalk");
        top.gameObject.SetActive(isTop);
        bottom.gameObject.SetActive(!isTop);
        (isTop ? top : bottom).FindChild("Label").GetComponent<UILabel>().text = szText;
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("NextBtn"))
        {
            OnEscapeKey();
        }
    }

    public void OnEscapeKey()
    {
        SetActive(false, isTop, tIndex, stepIndex);

        if (stepIndex != -1)
            NextStep(tIndex);
        else if (tIndex == EUtil.TutorialIndex.Starter)
            // A level's "feature opened" notice: the opened buttons get their effect and lose their locks.
            Managers.I.Tutorial.SetVillageStarterEffect();
    }

    /// <summary>
    /// Moves the running tutorial to its next step. UITutorialTarget uses it too when the marked
    /// target is pressed.
    /// </summary>
    public static void NextStep(EUtil.TutorialIndex t)
    {
        TutorialManager tutorial = Managers.I.Tutorial;
        tutorial.CurrentTIndex += 1;

        if (tutorial.TutorialEndCheck())
        {
            UITutorialTarget.SetNotVisible();
            CFunc.GetHUDC().SetBlackBg(false);
            CFunc.GetHUDC().SetSkipTutorialBtn(false);
            // The deck and training tutorials' card list (TutorialManager steps 27 and 37) is the player's own again.
            CFunc.GetUICM().IsCardListTutorial = false;
            tutorial.EndTutorial((int)tutorial.tIndex);
            return;
        }

        TutorialData.TutorialInfo info = TutorialData.I.GetTutorial(tutorial.CurrentTIndex).Value;
        if (info.type == TutorialData.TutorialType.Dialog)
        {
            SetActive(true, true, t, tutorial.CurrentTIndex);
        }
        else
        {
            tutorial.DetailTutorial();
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UITutorialTalk GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive, bool bTop, EUtil.TutorialIndex t, int index)
    {
        UITutorialTalk pInst = null;
        if (bActive)
        {
            pInst = Inst;
            pInst.isTop = bTop;
            pInst.tIndex = t;
            pInst.stepIndex = index;
            pInst.SetText();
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

    public static void SetActive(bool bActive, bool bTop, EUtil.TutorialIndex t, string text)
    {
        SetActive(bActive, bTop, t, -1);
        if (bActive)
        {
            s_inst.szText = text;
            s_inst.SetText();
        }
    }
}
