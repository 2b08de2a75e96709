/*
 * Shows the skill details of one battle hero. SetActive(true, body) creates the popup from its
 * prefab and stores the body, Start fills the title and both skill rows from that body's stats,
 * and SetActive(false, ...) deactivates and destroys it.
 */
using UnityEngine;

/// <summary>
/// Battle popup describing the selected hero's two skills ("Skill0", "Skill1": name, text and
/// skill point cost). The HUD's skill button toggles it; any skill use closes it.
/// </summary>
public class UISkillPopup : MonoBehaviour
{
    static UISkillPopup s_inst;
    Body selectBody = null;

    static UISkillPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                // As in the other popups, this object's OnEnable sets s_inst while Instantiate
                // runs, so the getter returns the new instance.
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UISkillPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UISkillPopup";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = Vector3.zero;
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
        // Without a hero (an empty slot) the popup keeps its prefab defaults.
        if (selectBody == null)
            return;

        // The title is "Lv." plus the level and the localized name; for example, level 12 gives
        // "Lv.12 " followed by the name text.
        transform.FindChild("Name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", selectBody.Stat.Level, LangData.Get(selectBody.Stat.MyData.Name));
        SetSkill(transform.FindChild("Skill0"), selectBody.Stat.SkillData0);
        SetSkill(transform.FindChild("Skill1"), selectBody.Stat.SkillData1);
    }

    void SetSkill(Transform t, SkillData.SkillInfo skill)
    {
        // The name and description are language keys looked up through LangData, while the cost is
        // shown as the raw MPConsume number.
        t.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(skill.SkillName);
        t.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(skill.SkillContent);
        t.FindChild("Mp").GetComponent<UILabel>().text = skill.MPConsume.ToString();
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("CloseBtn"))
        {
            SetActive(false, null);
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UISkillPopup GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive, Body body)
    {
        UISkillPopup pInst = null;
        if (bActive)
        {
            pInst = Inst;
            // Start runs on the frame after Instantiate, so this assignment, made right after
            // creation, is already in place when the rows are filled.
            pInst.selectBody = body;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                // The body argument is ignored when closing, so callers pass null.
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
