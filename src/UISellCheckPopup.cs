using UnityEngine;

/// <summary>
/// Bulk-sell popup of UISellPopup. Check1 confirms the choice: the ticked ratings (1 or 0 each)
/// and the level option; yes sends the bulk sale. Check2 is the result the reply shows: how many
/// heroes of each rating were sold and the gold earned; yes only closes.
/// Rows "Rate0"-"Rate3" ("Name", "Value"), "Level" and "Gold" show the numbers.
/// </summary>
public class UISellCheckPopup : MonoBehaviour
{
    public enum PType
    {
        Check1,
        Check2,
    }

    static UISellCheckPopup s_inst;

    PType pType = PType.Check1;
    // Check1: the ticked flags of ratings 1-4 and the level option. Check2: the sold counts of
    // ratings 1-4 and the gold earned.
    int[] values = new int[5];

    static UISellCheckPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UISellCheckPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UISellCheckPopup";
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
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);

        string[] rateNames = new string[] { "Text_1143", "Text_1144", "Text_1145", "Text_1146" };

        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_108");
        transform.FindChild("yes").FindChild("Label").GetComponent<UILabel>().text = LangData.Get(pType == PType.Check1 ? "Text_1137" : "Text_48");
        transform.FindChild("no").gameObject.SetActive(pType == PType.Check1);

        for (int i = 0; i < 4; i++)
        {
            Transform row = transform.FindChild("Rate" + i);
            row.FindChild("Name").GetComponent<UILabel>().text = LangData.Get(rateNames[i]);
            if (pType == PType.Check1)
            {
                // Only the ticked ratings are listed.
                row.gameObject.SetActive(values[i] == 1);
                row.FindChild("Value").gameObject.SetActive(false);
            }
            else
            {
                row.FindChild("Value").GetComponent<UILabel>().text = values[i].ToString();
            }
        }

        transform.FindChild("Level").gameObject.SetActive(pType == PType.Check1 && values[4] == 1);
        transform.FindChild("Level").GetComponent<UILabel>().text = LangData.Get("Text_1139");

        transform.FindChild("Gold").gameObject.SetActive(pType == PType.Check2);
        transform.FindChild("Gold").GetComponent<UILabel>().text = string.Format("{0} {1}", values[4], LangData.Get("Text_Gold"));
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("yes"))
        {
            if (pType == PType.Check1)
            {
                SingletonMono<Managers>.I.Web.SendSellTotalHero(values[0], values[1], values[2], values[3], values[4]);
                // The choice popup closes too; the reply opens the result.
                UISellPopup.SetActive(false);
            }
            SetActive(false, pType, 0, 0, 0, 0, 0);
        }
        else if (UIButton.current.name.Equals("no"))
        {
            SetActive(false, pType, 0, 0, 0, 0, 0);
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UISellCheckPopup GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive, PType type, int value1, int value2, int value3, int value4, int value5)
    {
        UISellCheckPopup pInst = null;
        if (bActive)
        {
            pInst = Inst;
            pInst.pType = type;
            pInst.values = new int[] { value1, value2, value3, value4, value5 };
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
