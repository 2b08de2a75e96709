/*
 * Edits the game options through the shared Option object. ShowOptions draws each button's "On"
 * state from a snapshot of gameOption. A click on a toggle or on LanguageBtn writes one setting,
 * saves, and redraws. The other buttons start another flow and return before saving. Account
 * linking runs through platform authentication; a failure turns the loading overlay off here.
 */
using UnityEngine;

/// <summary>
/// Option screen from the top bar. Each setting is an on/off button whose "On" child shows the
/// state: EffectSoundBtn, BgmSoundBtn, ScreenSleepBtn, VibBtn, PropertyBtn, AlramGameBtn,
/// AlramNoticeBtn; LanguageBtn steps to the next language (used from the next start). Every change
/// is applied and saved through Option at once. AccountBtn links the guest account to the
/// platform sign-in (SendChangeAccount), CouponBtn opens the coupon input, AgreeBtn shows the
/// terms, CloseBtn closes.
/// </summary>
public class UIOption : MonoBehaviour
{
    static UIOption s_inst;

    static UIOption Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIOption", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIOption";
                CFunc.UIChildAttach(go);
                // The negative z places this screen in front of screens at z 0.
                go.gameObject.transform.localPosition = new Vector3(0, 0, -10);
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

        ShowOptions();
        SetLoginBtn();
    }

    void ShowOptions()
    {
        Option.GameOption o = CFunc.GetOption().gameOption;
        // The sound settings are volumes, so any value above 0 counts as on.
        SetOn("EffectSoundBtn", o.EffectSound > 0f);
        SetOn("BgmSoundBtn", o.BgmSound > 0f);
        SetOn("ScreenSleepBtn", o.ScreenSleep == 1);
        SetOn("VibBtn", o.BattleEndVib == 1);
        SetOn("PropertyBtn", o.ShowPropertyEffect == 1);
        SetOn("AlramGameBtn", o.AlramGame == 1);
        SetOn("AlramNoticeBtn", o.AlramNotice == 1);
        // Shows the enum name of the current language.
        transform.FindChild("LanguageBtn").FindChild("Label").GetComponent<UILabel>().text = o.Language.ToString();
    }

    void SetOn(string btnName, bool isOn)
    {
        transform.FindChild(btnName).FindChild("On").gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Only a guest account can be linked; a linked one shows its sign-in type.
    /// </summary>
    public void SetLoginBtn()
    {
        EUtil.SDKType loginType = CFunc.GetOption().etcData.LoginType;
        // The button is enabled only for a guest login. The label shows the login type by its enum
        // name.
        transform.FindChild("AccountBtn").GetComponent<UIButton>().isEnabled = loginType == EUtil.SDKType.Guest;
        transform.FindChild("LoginType").GetComponent<UILabel>().text = loginType.ToString();
    }

    public void OnBtnClick()
    {
        Option option = CFunc.GetOption();
        Option.GameOption o = option.gameOption;
        string name = UIButton.current.name;

        if (name.Equals("EffectSoundBtn"))
            option.SetGameOption(Option.GameOptionType.EffectSound, o.EffectSound > 0f ? 0f : 1f);
        else if (name.Equals("BgmSoundBtn"))
            option.SetGameOption(Option.GameOptionType.BgmSound, o.BgmSound > 0f ? 0f : 1f);
        else if (name.Equals("ScreenSleepBtn"))
            option.SetGameOption(Option.GameOptionType.ScreenSleep, o.ScreenSleep == 1 ? 0 : 1);
        else if (name.Equals("VibBtn"))
            option.SetGameOption(Option.GameOptionType.BattleEndVib, o.BattleEndVib == 1 ? 0 : 1);
        else if (name.Equals("PropertyBtn"))
            option.SetGameOption(Option.GameOptionType.ShowPropertyEffect, o.ShowPropertyEffect == 1 ? 0 : 1);
        else if (name.Equals("AlramGameBtn"))
            option.SetGameOption(Option.GameOptionType.AlramGame, o.AlramGame == 1 ? 0 : 1);
        else if (name.Equals("AlramNoticeBtn"))
            option.SetGameOption(Option.GameOptionType.AlramNotice, o.AlramNotice == 1 ? 0 : 1);
        else if (name.Equals("LanguageBtn"))
        {
            // Korean .. India in turn; None is only the unset value.
            int next = (int)o.Language + 1;
            // Wrapping past India starts again at Korean, so a value of None plus one lands on the
            // first language after None.
            if (next > (int)EUtil.Language.India)
                next = (int)EUtil.Language.Korean;
            option.SetGameOption(Option.GameOptionType.Language, next);
        }
        else if (name.Equals("AccountBtn"))
        {
            // The loading overlay goes on before authentication. ProcessAuthentication turns it
            // off on failure.
            CFunc.Loading(true);
            Social.localUser.Authenticate(ProcessAuthentication);
            return;
        }
        else if (name.Equals("CouponBtn"))
        {
            UIInputPopup.SetActive(true, UIInputPopup.InputType.Coupon);
            return;
        }
        else if (name.Equals("AgreeBtn"))
        {
            UIAgree.SetActive(true, false);
            return;
        }
        else if (name.Equals("CloseBtn"))
        {
            OnEscapekey();
            return;
        }
        else
        {
            // An unknown button name returns without saving or redrawing.
            return;
        }

        // Reached only after a toggle or a language change. Saving and then redrawing from
        // gameOption shows the stored value.
        option.SaveGameOption();
        ShowOptions();
    }

    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            // RecvChangeAccount turns the loading off.
            SingletonMono<Managers>.I.Web.SendChangeAccount(Social.localUser.id, EUtil.SDKType.GoogleLogin);
        }
        else
        {
            // A failed or cancelled sign-in only removes the overlay; the login type is unchanged.
            CFunc.Loading(false);
        }
    }

    public void OnEscapekey()
    {
        // Closing destroys the screen, and the settings were already saved on each click.
        SetActive(false);
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UIOption GetInst()
    {
        return s_inst;
    }

    public static void SetActive(bool bActive)
    {
        UIOption pInst = null;
        if (bActive)
        {
            pInst = Inst;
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
