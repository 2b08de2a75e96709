/*
 * Shows a tutorial tooltip popup. SetActive(true) instantiates it and then stores the target and
 * the text number. Unity defers Start until before the object's first update, so Setting sees
 * those values. Setting moves the popup to the target's height and picks the text for iNum, or in
 * case 10 a four-corner element chart. It then chooses one of three background sizes from the
 * label's line count. A click or SetActive(false) destroys the popup, and OnEnable and OnDisable
 * keep s_inst in step.
 */
using UnityEngine;

public class UITutorialDescPopup : MonoBehaviour {
    public UILabel pLabel;
    
    static UITutorialDescPopup s_inst;
    static UITutorialDescPopup Inst {
        get {
            if (s_inst == null) {
                GameObject prefab = Instantiate(Resources.Load("UI/UITutorialDescPopup", typeof(GameObject)),
                    Vector3.zero, Quaternion.identity) as GameObject;
                prefab.name = "UITutorialDescPopup";
                CFunc.UIChildAttach(prefab);
                prefab.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                prefab.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        s_inst = null;
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    void Delete() {
        Destroy(this.gameObject);
    }

    private GameObject target;
    /// <summary>
    /// iNum selects which tutorial text Setting shows. It is 0 unless SetActive supplies a number,
    /// and 0 falls to the default case.
    /// </summary>
    private int iNum;
    // Use this for initialization
    void Start () {
        Setting();
	}

    void Setting() {
        if (target != null) {
            // Only the target's world y is copied. x and z are set to 0, so the popup stays
            // horizontally centered.
            Vector3 pos = target.transform.position;
            this.transform.position = new Vector3(0, pos.y, 0);
        }

        // Each call starts from the plain background. Only case 10 swaps it for the element
        // texture.
        transform.FindChild("Bg").GetComponent<UISprite>().gameObject.SetActive(true);
        transform.FindChild("elementBG").GetComponent<UITexture>().gameObject.SetActive(false);

        switch(iNum) {
            case 1:
                pLabel.text = LangData.Get("Text_948");
                break;
            case 2:
                pLabel.text = LangData.Get("Text_949");
                break;
            case 3:
                pLabel.text = LangData.Get("Text_950");
                break;
            case 4:
                pLabel.text = LangData.Get("Text_955");
                break;
            case 5:
                pLabel.text = LangData.Get("Text_956");
                break;
            case 6:
                pLabel.text = LangData.Get("Text_957");
                break;
            case 7:
                pLabel.text = LangData.Get("Text_958");
                break;
            case 8:
                pLabel.text = LangData.Get("Text_965");
                break;
            case 9:
                pLabel.text = LangData.Get("Text_1263");
                break;
            case 10:
                transform.FindChild("Bg").GetComponent<UISprite>().gameObject.SetActive(false);
                transform.FindChild("elementBG").GetComponent<UITexture>().gameObject.SetActive(true);

                // Case 10 fills the four corner labels and leaves pLabel's text as it was.
                topLeft.text = LangData.Get("Text_1456");
                topRight.text = LangData.Get("Text_1457");
                botRight.text = LangData.Get("Text_1458");
                botLeft.text = LangData.Get("Text_1459");
                break;
            default:
                // Any number without a case, including the default 0, shows "None".
                pLabel.text = "None";
                break;
        }

        // The line count is estimated as printed height divided by font size, then truncated. For
        // example, a height of 130 at size 24 gives 5 lines, which selects help_tip_box02.
        int iLineSize = (int)(pLabel.printedSize.y / pLabel.fontSize);

        // Fewer than 6 lines use box02, 6 to 10 lines use box01, and 11 or more use box00.
        // MakePixelPerfect resizes the sprite to the chosen image.
        if(iLineSize <6) {
            transform.FindChild("Bg").GetComponent<UISprite>().spriteName = "help_tip_box02";
            transform.FindChild("Bg").GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (iLineSize >= 6 && iLineSize < 11) {
            transform.FindChild("Bg").GetComponent<UISprite>().spriteName = "help_tip_box01";
            transform.FindChild("Bg").GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (iLineSize >= 11) {
            transform.FindChild("Bg").GetComponent<UISprite>().spriteName = "help_tip_box00";
            transform.FindChild("Bg").GetComponent<UISprite>().MakePixelPerfect();
        }

    }

    // Update is called once per frame
    void Update () {
	
	}

    public void OnBtnClick() {
        // The click destroys the whole popup, and OnDisable then clears s_inst.
        Destroy(this.gameObject);
    }
    
    public static void SetActive(bool bActive, int Num = 0, GameObject target = null) {
        UITutorialDescPopup inst = null;
        if(bActive) {
            inst = Inst;
            // The popup is activated before target and iNum are set. Start runs later, so Setting
            // still sees the new values.
            inst.gameObject.SetActive(true);

            inst.target = target;
            inst.iNum = Num;
        } else {
            inst = s_inst;
            if (inst) {
                if (inst.gameObject.activeSelf) {
                    inst.gameObject.SetActive(false);
                }
                Destroy(inst.gameObject);
            }
        }
    }

    public static bool GetActive() {
        if(s_inst == null) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// topLeft, topRight, botLeft and botRight are the four corner labels, used only by case 10 of
    /// Setting.
    /// </summary>
    public UILabel topLeft, topRight, botLeft, botRight;
}
