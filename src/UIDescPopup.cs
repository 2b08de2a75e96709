/*
 * Shows a skill tooltip, with name, description and MP, placed at a target object, using either a
 * right-hand or a left-hand panel. One instance lives at a time in s_inst, which OnEnable and
 * OnDisable keep current. The static SetActive creates the popup and copies the skill data onto
 * it. Setting then places it, fills the labels and picks one of three background sizes from the
 * description's line count. Pressing the background calls OnBtnClick, which destroys the popup.
 */
using UnityEngine;

public class UIDescPopup : MonoBehaviour {
    private static UIDescPopup  s_inst;
    /// <summary>
    /// Instantiate runs OnEnable, which sets s_inst, so the getter returns the new popup.
    /// </summary>
    private static UIDescPopup  Inst    {
        get {
            if (s_inst == null) {
                GameObject obj  = (GameObject)Instantiate(Resources.Load("UI/UIDescPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name        = "UIDescPopup";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition  = new Vector3(0f, 0f, 0f);
                obj.gameObject.transform.localScale     = Vector3.one;
            }
            return  s_inst;
        }
    }


    void    OnEnable() {
        s_inst  = this;
    }

    void    OnDisable() {
        s_inst  = null;
        Resources.UnloadUnusedAssets();
    }

    void    Delete() {
        Destroy(gameObject);
    }



    GameObject  target  = null;
    string      szSkillName = string.Empty;
    string      szSkillDesc = string.Empty;
    string      szSkillMp   = string.Empty;

    public enum PosDir {
        Right = 0,
        Left    = 1,
    }

    /// <summary>
    /// Chooses which of the "Right" and "Left" children is shown; the other is hidden.
    /// </summary>
    PosDir      posDir      = PosDir.Right;

    void Start() {
        Setting();
    }

    /// <summary>
    /// Needs target to be set; the popup moves to the target's world position before anything else.
    /// </summary>
    void    Setting() {
        transform.position  = target.transform.position;

        Transform   trans    = null;
        if (posDir == PosDir.Right) {
            trans    = transform.FindChild("Right");
            transform.FindChild("Left").gameObject.SetActive(false);

        } else if (posDir == PosDir.Left) {
            trans    = transform.FindChild("Left");
            transform.FindChild("Right").gameObject.SetActive(false);

            int     screenHalfWidth     = Screen.width / 2;
            // Keeps the 356-wide left panel on screen. For example, with a half-width of 640 and x
            // = -400, width is -116, so x becomes -400 + 116 + 10 = -274.
            float   width               = transform.localPosition.x - 356f + screenHalfWidth;
            if (width < 0) {
                Vector3 pos = transform.localPosition;
                pos.x   += Mathf.Abs(width);
                pos.x   += 10;
                transform.localPosition = pos;
            }
        }

        trans.gameObject.SetActive(true);
        UILabel     lbSkillDesc = trans.FindChild("Desc").GetComponent<UILabel>();
        trans.FindChild("Title").GetComponent<UILabel>().text   = szSkillName;
        trans.FindChild("Mp").GetComponent<UILabel>().text      = szSkillMp;
        lbSkillDesc.text                                        = szSkillDesc;

        // Estimates the line count as printed height divided by font size. For example, 220 / 20
        // gives 11 lines, which falls in the middle band.
        int lineCount   = (int)(lbSkillDesc.printedSize.y / lbSkillDesc.fontSize);
        // Bands are under 7 lines, 7 to 11, and 12 or more. Each band sets the background sprite
        // and all button sprites to the same image. The collider is centred at minus half its
        // height so it hangs down from the top; for example, 134 gives -67. The description label
        // height is set to match.
        if (lineCount < 7) {
            trans.FindChild("bg").GetComponent<UISprite>().spriteName                 = "skill_info";
            trans.FindChild("bg").GetComponent<UISprite>().MakePixelPerfect();
            trans.FindChild("bg").GetComponent<UIButton>().normalSprite               = "skill_info";
            trans.FindChild("bg").GetComponent<UIButton>().hoverSprite                = "skill_info";
            trans.FindChild("bg").GetComponent<UIButton>().pressedSprite              = "skill_info";
            trans.FindChild("bg").GetComponent<BoxCollider>().center                  = new Vector3(0f, -67f, 0f);
            trans.FindChild("bg").GetComponent<BoxCollider>().size                    = new Vector3(356f, 134f, 1f);
            lbSkillDesc.height                                                        = 90;

        } else if (lineCount >= 7 && lineCount < 12) {
            trans.FindChild("bg").GetComponent<UISprite>().spriteName                 = "skill_info2";
            trans.FindChild("bg").GetComponent<UISprite>().MakePixelPerfect();
            trans.FindChild("bg").GetComponent<UIButton>().normalSprite     = "skill_info2";
            trans.FindChild("bg").GetComponent<UIButton>().hoverSprite      = "skill_info2";
            trans.FindChild("bg").GetComponent<UIButton>().pressedSprite    = "skill_info2";
            trans.FindChild("bg").GetComponent<BoxCollider>().center                  = new Vector3(0f, -102f, 0f);
            trans.FindChild("bg").GetComponent<BoxCollider>().size                    = new Vector3(356f, 204f, 1f);
            lbSkillDesc.height                                                        = 160;

        } else if (lineCount >= 12) {
            trans.FindChild("bg").GetComponent<UISprite>().spriteName                 = "skill_info3";
            trans.FindChild("bg").GetComponent<UISprite>().MakePixelPerfect();
            trans.FindChild("bg").GetComponent<UIButton>().normalSprite     = "skill_info3";
            trans.FindChild("bg").GetComponent<UIButton>().hoverSprite      = "skill_info3";
            trans.FindChild("bg").GetComponent<UIButton>().pressedSprite    = "skill_info3";
            trans.FindChild("bg").GetComponent<BoxCollider>().center                  = new Vector3(0f, -132f, 0f);
            trans.FindChild("bg").GetComponent<BoxCollider>().size                    = new Vector3(356f, 264f, 1f);
            lbSkillDesc.height                                                        = 220;
        }
    }

    public void OnBtnClick() {
        Delete();
    }

    void Update() {
    
    }

    /// <summary>
    /// The data and direction are copied onto the instance right after creation; Setting reads them
    /// in Start, or at once if the popup is already open.
    /// </summary>
    public static void SetActive(bool bActive, GameObject target = null, string szSkillName = "", string szSkillDesc = "", string szSkillMp = "", PosDir posDir = PosDir.Right) {
        UIDescPopup inst        = null;
        if (bActive) {
            // Must be read before Inst, because Inst creates the popup and sets s_inst. A new
            // popup runs Setting from Start after the fields below are set; an already open one
            // has passed Start, so Setting is called here.
            bool bOpened        = s_inst != null;
            inst                = Inst;
            inst.gameObject.SetActive(true);

            inst.target         = target;
            inst.szSkillName    = szSkillName;
            inst.szSkillDesc    = szSkillDesc;
            inst.szSkillMp      = szSkillMp;
            inst.posDir         = posDir;
            if (bOpened) {
                inst.Setting();
            }

        } else {
            inst                = s_inst;
            if (inst) {
                if (inst.gameObject.activeSelf) {
                    inst.gameObject.SetActive(false);
                }
                Object.Destroy(inst.gameObject);
            }
        }
    }

    public static bool GetActive() {
        if (s_inst == null) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }
}
