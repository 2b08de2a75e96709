/*
 * Shows a boss detail panel for one Body as one shared instance created from a prefab on demand.
 * SetActive(true, b) stores the boss before Unity runs Start. Start reads it once to fill name,
 * level, stars, type and attribute labels, and HP, attack and defense values. SetActive(false)
 * hides and destroys the panel, and OnDisable clears the shared instance.
 */
using UnityEngine;

public class UIBossInfo : MonoBehaviour
{
    /// <summary>
    /// Set by OnEnable and cleared by OnDisable, so SetActive(true) creates a new panel only when
    /// none is enabled.
    /// </summary>
    static private UIBossInfo s_inst = null;
    static private UIBossInfo Inst
    {
        get
        {
            if (s_inst == null)
            {
                // The getter returns s_inst, not this local, so it relies on OnEnable running
                // during Instantiate; a prefab that starts disabled would yield null.
                GameObject TutoUI = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIBossInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                TutoUI.name = "UIBossInfo";

                CFunc.UIChildAttach(TutoUI);

                TutoUI.gameObject.transform.localPosition = Vector3.zero;
                TutoUI.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    private Body boss;

    /// <summary>
    /// b must be non-null when activating because Start reads boss without a check. A later call on
    /// a panel that has already started stores b but does not refresh the labels.
    /// </summary>
    public static void SetActive(bool bActive, Body b = null)
    {
        UIBossInfo p = null;
        if (bActive)
        {
            p = Inst;
            p.boss = b;
        }
        else
        {
            p = s_inst;
            if (p)
            {
                if (p.gameObject.activeSelf) p.gameObject.SetActive(false);
                Destroy(p.gameObject);
            }
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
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

    // Use this for initialization
    void Start()
    {
        Transform bInfo = transform.FindChild("Info");

        bInfo.FindChild("name").GetComponent<UILabel>().text = LangData.Get(boss.Stat.MyData.Name);
        bInfo.FindChild("level").GetComponent<UILabel>().text = string.Format("Lv. {0}", boss.Stat.Level);
        // Picks one sprite per star count, e.g. Rating 4 selects "star4". MakePixelPerfect then
        // resizes the widget to that sprite's native size.
        bInfo.FindChild("rating").GetComponent<UISprite>().spriteName = string.Format("star{0}", boss.Stat.MyData.Rating);
        bInfo.FindChild("rating").GetComponent<UISprite>().MakePixelPerfect();

        

        Transform attPositionBtn = transform.FindChild("TopAttribute");
        attPositionBtn.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobSubText(boss.Stat.MyData.eSubType);
        attPositionBtn.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobSubTexture(boss.Stat.MyData.eSubType);

        attPositionBtn.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobMainText(boss.Stat.MyData.eMainType);
        attPositionBtn.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobMainTexture(boss.Stat.MyData.eMainType);

        attPositionBtn.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = CFunc.GetUIMobAttrText(boss.Stat.MyData.eProperty);
        attPositionBtn.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUIMobAttrTexture(boss.Stat.MyData.eProperty);

        // Values come from Stat.MyData, unlike the live Stat.HP that UIBossMobInfo tracks.
        transform.FindChild("Hp").FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_99");
        transform.FindChild("Hp").FindChild("Value").GetComponent<UILabel>().text = boss.Stat.MyData.Hp.ToString();
        transform.FindChild("Att").FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_100");
        transform.FindChild("Att").FindChild("Value").GetComponent<UILabel>().text = boss.Stat.MyData.Attack.ToString();
        transform.FindChild("Def").FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_101");
        transform.FindChild("Def").FindChild("Value").GetComponent<UILabel>().text = boss.Stat.MyData.Defense.ToString();

    }

    void Update()
    {
    }
}
