/*
 * Manages a collapsible chat panel with two tabs, a player chat log and an event log. The panel is
 * created on demand from a Resources prefab and destroyed when hidden. SetActive and Inst create
 * or destroy it, and OnEnable and OnDisable keep the shared s_inst in step with its lifetime, so
 * the static AddText and CloseChatting work only while the panel exists. Each frame Update copies
 * new guild battle-state entries into the event log. Button callbacks switch tabs through
 * ChangeChatType and expand or collapse the layout through Open.
 */
using UnityEngine;

public class UIChatting : MonoBehaviour
{
    public enum ChatType
    {
        Chatting,
        Event
    }
    
    public UITextList chatTextList;
    public UITextList eventTextList;
    public UIButton chatBtn;
    public UIButton eventBtn;

    public GameObject OpenBtn;
    public GameObject Input;

    private UISprite chatBg;
    private UIInput chatInput;
    
    private ChatType currentType;
    /// <summary>
    /// Starts false, so the panel is treated as collapsed until Open(true) runs.
    /// </summary>
    private bool isOpened;

    /// <summary>
    /// Counts the guild battle-state entries already copied into the event log; Update compares it
    /// with the list's current count.
    /// </summary>
    private int EventCnt = 0;


    #region Static
    private static UIChatting s_inst = null;
    /// <summary>
    /// When no instance exists, the getter loads and instantiates the prefab. Instantiating an
    /// active prefab runs OnEnable at once, which sets s_inst, so the new instance is returned.
    /// </summary>
    private static UIChatting Inst {
        get {
            if (s_inst == null) 
			{
                GameObject bundle = (GameObject)Instantiate(Resources.Load("UI/UIChatting", typeof(GameObject)) as GameObject, Vector3.zero, Quaternion.identity);

                bundle.name = "UIChatting";

                CFunc.UIChildAttach(bundle);
                bundle.gameObject.transform.localPosition = new Vector3(0, 0, 0);//부모의 0,0,0에 addchild가 안됨
                bundle.gameObject.transform.localScale = Vector3.one;//addchild하면 0이된다
            }
            return s_inst;
        }
    }
    /// <summary>
    /// Showing only reads Inst, which creates the panel if needed. Hiding deactivates the live
    /// instance, which runs OnDisable and clears s_inst, then destroys it. Hiding with no instance
    /// does nothing.
    /// </summary>
    public static void SetActive(bool bActive)
    {
		UIChatting inst = null;
		
        if(bActive)
            inst = UIChatting.Inst;
		else
		{
			inst = UIChatting.s_inst;
			
			if(inst)
			{
				if (inst.gameObject.activeSelf)
					inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
			}
		}
    }
    public static bool GetActive()
    {
        if (UIChatting.s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }
    public static UIChatting GetInst()
    {
        return s_inst;
    }
    #endregion

    void OnEnable()
    {
        s_inst = this;
    }


    void OnDisable()
    {
        // Clearing the reference makes GetActive report false and makes the next Inst access build
        // a fresh panel.
        s_inst = null;

        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        // These lookups depend on the prefab hierarchy: Chat/ChatBg under this object and Input
        // under the Input object.
        chatBg = transform.FindChild("Chat").FindChild("ChatBg").GetComponent<UISprite>();
        chatInput = Input.transform.FindChild("Input").GetComponent<UIInput>();
        
        InitString();
        Input.SetActive(false);
        ChangeChatType(ChatType.Chatting);
        // isOpened is still false, so this call returns at Open's guard and the prefab's own
        // closed layout is kept.
        Open(false);
    }

    void Update()
    {
        // Only entries added since the last frame are copied. For example, with EventCnt 2 and 5
        // entries, items 2, 3 and 4 are appended and EventCnt becomes 5.
        if ( EventCnt < SingletonMono<Managers>.I.Guild.BattleState.Count)
        {
            for ( int i=EventCnt; i < SingletonMono<Managers>.I.Guild.BattleState.Count; i++ )
            {
                AddText( ChatType.Event, SingletonMono<Managers>.I.Guild.BattleState[i].ToString());

                EventCnt = SingletonMono<Managers>.I.Guild.BattleState.Count;
            }
        }
    }
    
    void InitString()
    {
        // def text
        chatBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get ("Text_177");
        eventBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_178");
    }

    /// <summary>
    /// The layout moves by relative offsets, so the guard matters: a repeated call with the same
    /// state would shift the lists and buttons a second time.
    /// </summary>
    void Open(bool isOpen)
    {
        if (isOpened == isOpen)
            return;

        isOpened = isOpen;
        
        int closeHeight = 50; // closeState height
        int openHeight = 502; // openState height
        // Opening raises both text lists by 50 and both tab buttons by 500 (502 minus 2). Closing
        // moves them down by the same amounts, so the two branches cancel out.
        float gap = 50;

        // pos setting
        if (isOpen)
        {
            Vector3 pos = chatBg.transform.localPosition;
            chatBg.transform.localPosition = new Vector3(pos.x, 302, pos.z);

            chatBg.height = openHeight;
            pos = chatTextList.transform.localPosition;
            chatTextList.transform.localPosition = new Vector3(pos.x, pos.y + gap, pos.z);

            pos = eventTextList.transform.localPosition;
            eventTextList.transform.localPosition = new Vector3(pos.x, pos.y + gap, pos.z);

            chatTextList.transform.FindChild("Label").GetComponent<UILabel>().height = openHeight - 10;
            eventTextList.transform.FindChild("Label").GetComponent<UILabel>().height = openHeight - 10;

            pos = chatBtn.transform.localPosition;
            chatBtn.transform.localPosition = new Vector3(pos.x, pos.y + openHeight - 2, pos.z); // 2는 그림이 달라 미세조정

            pos = eventBtn.transform.localPosition;
            eventBtn.transform.localPosition = new Vector3(pos.x, pos.y + openHeight - 2, pos.z);

            Input.SetActive(true);
            // The input field is shown only on the chat tab; the event tab has no input.
            if (currentType == ChatType.Chatting)
                chatInput.gameObject.SetActive(true);
            else
                chatInput.gameObject.SetActive(false);

            // The list colliders are enabled only while the panel is expanded.
            chatTextList.GetComponent<BoxCollider>().enabled = true;
            eventTextList.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            Vector3 pos = chatBg.transform.localPosition;
            chatBg.transform.localPosition = new Vector3(pos.x, 28, pos.z);

            chatBg.height = closeHeight;
            pos = chatTextList.transform.localPosition;
            chatTextList.transform.localPosition = new Vector3(pos.x, pos.y - gap, pos.z);

            pos = eventTextList.transform.localPosition;
            eventTextList.transform.localPosition = new Vector3(pos.x, pos.y - gap, pos.z);

            chatTextList.transform.FindChild("Label").GetComponent<UILabel>().height = closeHeight;
            eventTextList.transform.FindChild("Label").GetComponent<UILabel>().height = closeHeight;

            pos = chatBtn.transform.localPosition;
            chatBtn.transform.localPosition = new Vector3(pos.x, pos.y - openHeight + 2, pos.z);

            pos = eventBtn.transform.localPosition;
            eventBtn.transform.localPosition = new Vector3(pos.x, pos.y - openHeight + 2, pos.z);

            Input.SetActive(false);

            chatTextList.GetComponent<BoxCollider>().enabled = false;
            eventTextList.GetComponent<BoxCollider>().enabled = false;
            // Collapsing snaps both lists to their end, so the latest lines stay in view.
            chatTextList.scrollValue = 1.0f;
            eventTextList.scrollValue = 1.0f;
        }
    }

    /// <summary>
    /// Shows the selected tab's list. The input is toggled only while the panel is open; otherwise
    /// Open sets it on the next expand.
    /// </summary>
    void ChangeChatType(ChatType type)
    {
        currentType = type;
        if (currentType == ChatType.Chatting)
        {
            chatTextList.gameObject.SetActive(true);
            eventTextList.gameObject.SetActive(false);
            if (isOpened)
                chatInput.gameObject.SetActive(true);
        }
        else if (currentType == ChatType.Event)
        {
            chatTextList.gameObject.SetActive(false);
            eventTextList.gameObject.SetActive(true);
            if (isOpened)
                chatInput.gameObject.SetActive(false);
        }

        // UI enabled setting.
        chatBtn.isEnabled = (type != ChatType.Chatting);
        // With the line before, this disables the current tab's button and enables the other one.
        eventBtn.isEnabled = (type != ChatType.Event);


    }

    /// <summary>
    /// Dispatches on the clicked button's GameObject name, so the prefab buttons must be named
    /// OpenBtn, CloseBtn, ChatBtn and EventBtn; other names are ignored.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.gameObject.name.Equals("OpenBtn"))
        {
            Open(true);
        }
        else if (UIButton.current.gameObject.name.Equals("CloseBtn"))
        {
            Open(false);
        }
        else if (UIButton.current.gameObject.name.Equals("ChatBtn"))
        {
            ChangeChatType(ChatType.Chatting);
        }
        else if (UIButton.current.gameObject.name.Equals("EventBtn"))
        {
            ChangeChatType(ChatType.Event);
        }
    }
    

    public void OnSubmitChat()
    {
        // A non-empty message is shown in the chat log at once, the field is cleared, and the
        // message is sent to the guild chat service.
        string msg = chatInput.value;
        if (msg != string.Empty)
        {
            chatTextList.Add(msg);
            chatInput.value = string.Empty;
            chatTextList.scrollValue = 1.0f;
            SingletonMono<Managers>.I.Web.SendGuildchatting(msg);
        }  
    }

    public void OnOtherChat(string szMsg)
    {
        // Adds an incoming message without moving the scroll position, unlike AddText.
        if (szMsg != string.Empty)
        {
            chatTextList.Add(szMsg);
        }
    }

    /// <summary>
    /// Writes through s_inst, so the panel must exist before this is called; each added line
    /// scrolls its list to the end.
    /// </summary>
    public static void AddText(ChatType type, string text)
    {
        if (type == ChatType.Chatting)
        {
            s_inst.chatTextList.Add(text);
            s_inst.chatTextList.scrollValue = 1.0f;
        }
        else if (type == ChatType.Event)
        {
            s_inst.eventTextList.Add(text);
            s_inst.eventTextList.scrollValue = 1.0f;
        }
    }

    public static void CloseChatting()
    {
        // Like AddText, this relies on s_inst being set, and it collapses the panel only when it
        // is expanded.
        if (s_inst.isOpened)
        {
            s_inst.Open(false);
        }
    }
}
