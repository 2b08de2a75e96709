/*
 * Runs the channel chat window. Typed text is filtered, has double quotes turned into single
 * quotes and is sent to the server, while AddMsg appends incoming lines to the list. A static
 * handle holds the single open window, and the two tab buttons mark the chosen tab by disabling
 * it. Deactivating the window also closes the channel picker.
 */
using UnityEngine;

public class UIChat : MonoBehaviour
{
    private static UIChat s_inst;

    public UITextList   textList            = null;
    public UIInput      texInput            = null;
    public UIButton     cBtn                = null;
    public UIButton     gBtn                = null;

    bool IsCommonChat   = true;
    string szMsg        = string.Empty;

    /// <summary>
    /// Lazily instantiates the prefab; s_inst, which this getter returns, is set by OnEnable during
    /// Instantiate.
    /// </summary>
    private static UIChat Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)(GameObject.Instantiate(Resources.Load("UI/UIChat", typeof(GameObject)), Vector3.zero, Quaternion.identity));
                obj.name = "UIChat";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
	public static void SetActive(bool bActive,bool IsCommonChat)
    {
        UIChat obj = null;
        if (bActive)
        {
			obj = Inst;
            // Set before Start, which runs later, so Start reads it to disable the matching tab
            // button.
            obj.IsCommonChat = IsCommonChat;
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
    public static UIChat GetInst() { return s_inst; }

    void OnEnable()
    {
        s_inst = this;
    }

    /// <summary>
    /// SetActive(false) deactivates before Destroy, so this closes the channel picker and clears
    /// the handle straight away.
    /// </summary>
    void OnDisable()
    {
        if (UIChatChannel.GetActive())
        {
            UIChatChannel.SetActive(false);
        }
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        textList.Clear();
    }
    
	// Use this for initialization
	void Start () 
    {
        if (IsCommonChat) { cBtn.isEnabled = false; }
        else { gBtn.isEnabled = false; }
        
        InitChannel();

        transform.FindChild("ChangeBtn").FindChild("Label").GetComponent<UILabel>().text   = LangData.Get("Text_966");
        cBtn.transform.FindChild("Label").GetComponent<UILabel>().text                     = LangData.Get("Text_968");
        gBtn.transform.FindChild("Label").GetComponent<UILabel>().text                     = LangData.Get("Text_28");
        transform.FindChild("InputBtn").FindChild("Label").GetComponent<UILabel>().text    = LangData.Get("Text_970");
        texInput.defaultText                                                               = LangData.Get("Text_969");

        CFunc.SetInitChatting(textList);
	}

    public void InitChannel()
    {
        // Kept apart from Start, so the title can be redrawn from the stored channel number
        // without rebuilding the window.
        transform.FindChild("title").GetComponent<UILabel>().text                          = string.Format(LangData.Get("Text_967"), Managers.I.UserInfo.ChannelNumber);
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
        else if(UIButton.current.gameObject.name.Equals("InputBtn"))
        {
            // Empty input sends nothing. If CheckContain finds a match in the text, GetEqual
            // rewrites the message with it before the quote swap.
            if (szMsg != null && !szMsg.Equals(string.Empty))
            {
                string str = DData.CheckContain(szMsg);
                if (str != null)
                {
                    szMsg = DData.GetEqual(szMsg, str);
                }

                szMsg = szMsg.Replace("\"", "'");
                Managers.I.Web.SendChannelchatting(szMsg);
                // Both the cached text and the input field are cleared so a second click does not
                // resend it.
                szMsg = string.Empty;
                texInput.value = string.Empty;
            }
        }
        else if(UIButton.current.gameObject.name.Equals("cBtn"))
        {
            IsCommonChat = true;
            cBtn.isEnabled = false;
            gBtn.isEnabled = true;
        }
        else if (UIButton.current.gameObject.name.Equals("gBtn"))
        {
            IsCommonChat    = false;
            cBtn.isEnabled  = true;
            gBtn.isEnabled  = false;
        }
        else if (UIButton.current.gameObject.name.Equals("ChangeBtn"))
        {
            if (!UIChatChannel.GetActive())
            {
                UIChatChannel.SetActive(true);
            }
        }
    }

    public void OnAddChatting()
    {
        // Submit path: same filtering and send as InputBtn, but it reads the input's current value
        // directly.
        szMsg = UIInput.current.value;
        if (szMsg != null && !szMsg.Equals(string.Empty))
        {
            string str = DData.CheckContain(szMsg);
            if (str != null)
            {
                szMsg = DData.GetEqual(szMsg, str);
            }

            szMsg = szMsg.Replace("\"", "'");
            Managers.I.Web.SendChannelchatting(szMsg);
            szMsg = string.Empty;
            texInput.value = string.Empty;
        }
    }

    public void OnAddChatting2()
    {
        // Caches each input change so the InputBtn click can send it.
        szMsg = UIInput.current.value;
    }

    public void AddMsg(string strMsg)
    {
        textList.Add(strMsg);
    }
}
