/*
 * Runs a coupon-code entry popup as a lazily created singleton: SetActive(true) instantiates it
 * from a prefab, and SetActive(false) deactivates and destroys it. Start fills the captions from
 * localized text. Pressing decide checks the input and passes the code to the web manager.
 * CouponInput queries a bonus API, parses its JSON reply, and either sends the code or shows an
 * error message chosen by CouponErrorText.
 */
using UnityEngine;
using System.Collections;

public class UIInputPopup : MonoBehaviour
{
    static UIInputPopup s_inst;
    public enum InputType
    {
        Coupon = 0
    }

    InputType inputType = InputType.Coupon;

    static UIInputPopup Inst
    {
        get
        {
            // OnEnable on the new instance sets s_inst, which is what the getter returns.
            if (s_inst == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIInputPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIInputPopup";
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

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive(bool bActive, InputType type = InputType.Coupon)
    {
        UIInputPopup inst = null;

        if (bActive)
        {
            // Opening only creates the instance and records the type; it does not activate the
            // GameObject itself.
            inst = Inst;
            inst.inputType = type;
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

    public static UIInputPopup GetInst()
    {
        return s_inst;
    }

    // Use this for initialization
    void Start()
    {
        transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1223");
        transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_1227");
        transform.FindChild("decide").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_970");
        transform.FindChild("Input").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1228");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("decide"))
        {
            string text = transform.FindChild("Input").GetComponent<UIInput>().value;

            // Empty input is ignored silently, and text with special characters gets the Text_1226
            // popup instead of being sent.
            if (string.IsNullOrEmpty(text))
                return;

            if (CFunc.IsContainsSpecialText(text))
            {
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1226"), (bool result) =>
                {

                }, "", "", "");
                return;
            }

            UIInput ui = transform.FindChild("Input").GetComponent<UIInput>();
            // The code goes out with 1 as the second argument, and the field is cleared straight
            // after the call.
            SingletonMono<Managers>.I.Web.SendCoupon(ui.value, 1);
            ui.value = string.Empty;
        }
        else if (UIButton.current.name.Equals("closebtn"))
        {
            SetActive(false);
        }
    }

    IEnumerator CouponInput(string text)
    {
        yield return new WaitForFixedUpdate();

        string code = PritavanApi.getBonus(text);
        Debug.Log("code : " + code);
        // The reply is parsed as JSON, and its result field is lower-cased before the comparison,
        // so "Success" and "SUCCESS" both match. UILoading is hidden before either branch runs.
        JSONObject data = new JSONObject(code);
        string result = data.GetField("result").str;
        UILoading.SetActive(false);
        
        if (result.ToLower().Equals("success"))
        {
            UIInput ui = transform.FindChild("Input").GetComponent<UIInput>();
            SingletonMono<Managers>.I.Web.SendCoupon(ui.value, 0);
            ui.value = string.Empty;
        }
        else
        {
            string message = data.GetField("code").str;
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CouponErrorText(message), (bool check) =>
            {

            }, "", "", "");
        }
    }

    string CouponErrorText(string arg)
    {
        // Codes are upper-cased first, so "u6" and "U6" match the same case. U5, Y0 and F1 share
        // Text_1230, F0 and F2 share Text_1231, and anything else shows Text_1241 with the raw
        // code on a new line.
        arg = arg.ToUpper();
        string msg = string.Empty;
        switch (arg)
        {
            case "U5":
            case "Y0":
            case "F1":
                msg = LangData.Get("Text_1230");
                break;
            case "U6":
                msg = LangData.Get("Text_1229");
                break;
            case "F0":
            case "F2":
                msg = LangData.Get("Text_1231");
                break;
            default:
                msg = LangData.Get("Text_1241") + string.Format("\ncode : {0}", arg);
                break;
        }
        return msg;
    }
}
