/*
 * Lets the user pick a chat language and a channel number and sends the change to the server.
 * Language buttons are named after language strings; the selected one is marked by being disabled,
 * and szLang holds its name. OnAddChannel checks each edit of the number field and enables YesBtn
 * only for a value from 1 up to 999. YesBtn then stores the number, converts szLang back to the
 * enum and sends both.
 */
using UnityEngine;
using System;

public class UIChatChannel : MonoBehaviour
{
    private static UIChatChannel s_inst;

    /// <summary>
    /// Name of the selected language button; Start fills it from the user's stored language.
    /// </summary>
    private string szLang           = string.Empty;
    private string szMsg            = string.Empty;
    private EUtil.Language eLanguage = EUtil.Language.Korean;

    public UIInput texInput         = null;
    /// <summary>
    /// Each button's GameObject name must match a case in GetLang(string), or it maps to Korean.
    /// </summary>
    public UIButton[] nBtns;

    private static UIChatChannel Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("UI/UIChatChannel", typeof(GameObject)), Vector3.zero, Quaternion.identity));
                obj.name = "UIChatChannel";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    /// <summary>
    /// True opens the picker, building it on first use; false deactivates it at once so OnDisable
    /// clears s_inst, then destroys it at the end of the frame.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIChatChannel obj = null;
        if (bActive)
        {
            obj = Inst;
        }
        else
        {
            obj = s_inst;
            if (obj)
            {
                if (obj.gameObject.activeSelf)
                {
                    obj.gameObject.SetActive(false);
                }
                Destroy(obj.gameObject);
            }
        }
    }
    public static bool GetActive()
    {
        if (s_inst == null) { return false; }
        return s_inst.gameObject.activeSelf;
    }
    public static UIChatChannel GetInst() { return s_inst; }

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
	void Start () 
    {
        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_966");
        transform.FindChild("CloseBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_918");
        transform.FindChild("YesBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        texInput.defaultText = LangData.Get("Text_971");

        // YesBtn starts disabled; only OnAddChannel enables it, after a valid number is typed.
        transform.FindChild("YesBtn").GetComponent<UIButton>().isEnabled = false;

        // The stored language enum becomes a button name so SetBackBg can mark that button.
        szLang = GetLang((EUtil.Language)Managers.I.UserInfo.Lang);
        SetBackBg(szLang);
	}

    void Update()
    {
	
	}
    
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("CloseBtn"))
        {
            Destroy(this.gameObject);
        }        
        else if(UIButton.current.gameObject.name.Equals("YesBtn"))
        {
            // szMsg is the raw last input text; the number is saved locally before the request is
            // sent, and the window closes without waiting for a reply.
            int iChannelNumber          = int.Parse(szMsg);
            Managers.I.UserInfo.ChannelNumber = iChannelNumber;
            Managers.I.Web.SendChangeChannel(GetLang(szLang), Managers.I.UserInfo.ChannelNumber);

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Language button handler: the clicked button's name becomes the selection.
    /// </summary>
    public void OnBtnClick2()
    {
        szLang = UIButton.current.gameObject.name;

        SetBackBg(szLang);
    }

    /// <summary>
    /// Disables the button named szName and enables the rest, so picking "Thai" leaves only the
    /// Thai button greyed out.
    /// </summary>
    void SetBackBg(string szName)
    {
        for (int i = 0; i < nBtns.Length; ++i)
        {
            if (nBtns[i].gameObject.name.Equals(szName))
            {
                nBtns[i].isEnabled = false;
            }
            else
            {
                nBtns[i].isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Button name to language; an unknown name falls back to Korean.
    /// </summary>
    EUtil.Language GetLang(string szLang)
    {
        switch (szLang)
        {
            case "Korean":
                return EUtil.Language.Korean;
            case "English":
                return EUtil.Language.English;
            case "Japanese":
                return EUtil.Language.Japanese;
            case "Chinese":
                return EUtil.Language.Chinese;
            case "Chinese_TW":
                return EUtil.Language.Chinese_TW;
            case "Spanish":
                return EUtil.Language.Spanish;
            case "Russian":
                return EUtil.Language.Russian;
            case "Portuguese":
                return EUtil.Language.Portuguese;
            case "German":
                return EUtil.Language.German;
            case "French":
                return EUtil.Language.French;
            case "Italian":
                return EUtil.Language.Italian;
            case "Thai":
                return EUtil.Language.Thai;
            case "Indonesian":
                return EUtil.Language.Indonesian;
            case "Vietnamese":
                return EUtil.Language.Vietnamese;
            case "Turkish":
                return EUtil.Language.Turkish;
            case "India":
                return EUtil.Language.India;
            default:
                return EUtil.Language.Korean;
        }        
    }

    /// <summary>
    /// Language to button name for the listed languages; an unlisted value gives "English", unlike
    /// the Korean fallback of the string overload.
    /// </summary>
    string GetLang(EUtil.Language eLang)
    {
        string szReturn = "Korean";
        
        switch (eLang)
        {
            case EUtil.Language.Korean:
                szReturn = "Korean";
                break;
            case EUtil.Language.English:
                szReturn = "English";
                break;
            case EUtil.Language.Japanese:
                szReturn = "Japanese";
                break;
            case EUtil.Language.Chinese:
                szReturn = "Chinese";
                break;
            case EUtil.Language.Chinese_TW:
                szReturn = "Chinese_TW";
                break;
            case EUtil.Language.Spanish:
                szReturn = "Spanish";
                break;
            case EUtil.Language.Russian:
                szReturn = "Russian";
                break;
            case EUtil.Language.Portuguese:
                szReturn = "Portuguese";
                break;
            case EUtil.Language.German:
                szReturn = "German";
                break;
            case EUtil.Language.French:
                szReturn = "French";
                break;
            case EUtil.Language.Italian:
                szReturn = "Italian";
                break;
            case EUtil.Language.Thai:
                szReturn = "Thai";
                break;
            case EUtil.Language.Indonesian:
                szReturn = "Indonesian";
                break;
            case EUtil.Language.Vietnamese:
                szReturn = "Vietnamese";
                break;
            case EUtil.Language.Turkish:
                szReturn = "Turkish";
                break;
            case EUtil.Language.India:
                szReturn = "India";
                break;
            default:
                szReturn = "English";
                break;
        }

        return szReturn;
    }

    public void OnAddChannel()
    {
        szMsg                       = UIInput.current.value;
        string trimmedName          = szMsg.Trim();
        double temp;

        // The trimmed text is tested and must not equal the placeholder: "5" and "999" enable
        // YesBtn, while "0", "1000" and "abc" disable it.
        if (!szMsg.Equals(string.Empty) && !szMsg.Equals(texInput.defaultText) && double.TryParse(trimmedName, out temp) != false)
        {
            if (temp >= 1 && temp < 1000)
            {
                transform.FindChild("YesBtn").GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                transform.FindChild("YesBtn").GetComponent<UIButton>().isEnabled = false;
            }
        }
        else
        {
            transform.FindChild("YesBtn").GetComponent<UIButton>().isEnabled = false;
        }
    }
}
