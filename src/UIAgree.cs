/*
 * Shows one agreement panel from a prefab, with two scrolling text lists filled from bundled UTF-8
 * text resources. Callers open and close it through the static SetActive. Opening instantiates the
 * prefab, and its OnEnable registers the instance in s_inst. Closing deactivates the panel and
 * then destroys it. When opened with checkboxes, OK stays disabled until both toggles are on, and
 * pressing it saves ConfirmAgreeVersion = 1 to the options. Without checkboxes the panel is
 * read-only, and OK or Escape just close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

public class UIAgree : MonoBehaviour
{
    private UIToggle infoCheck = null;
    private UIToggle personCheck = null;
    private UIButton okBtn = null;
    private bool isCheckBoxShow = false;
    private static UIAgree s_inst = null;
    /// <summary>
    /// Creates the panel on first use. The getter never assigns s_inst itself. It relies on
    /// Instantiate of an active prefab running OnEnable at once, and OnEnable stores the new
    /// instance in s_inst before the getter returns it.
    /// </summary>
    private static UIAgree Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Object.Instantiate(Resources.Load("UI/UIAgree", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIAgree";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0f,0f,0f);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// On open, the checkbox flag is stored right after instantiation, before Start runs, so Start
    /// can read it. On close, deactivating first makes OnDisable run at once and clear s_inst,
    /// because Destroy only takes effect at the end of the frame. Closing when no panel exists does
    /// nothing.
    /// </summary>
    public static void SetActive(bool bActive, bool isCheckBoxShow)
    {
        UIAgree inst = null;
        if (bActive)
        {
            inst = UIAgree.Inst;
            inst.isCheckBoxShow = isCheckBoxShow;
        }
        else
        {
            inst = UIAgree.s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }
    public static UIAgree GetInst()
    {
        return s_inst;
    }
    void OnEnable()
    {
        UIAgree.s_inst = this;
    }

    /// <summary>
    /// Clearing s_inst here lets the next SetActive(true) build a fresh panel. Unloading unused
    /// assets frees the resources loaded for the text lists.
    /// </summary>
    void OnDisable()
    {
        UIAgree.s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start()
    {
        okBtn = transform.FindChild("OkBtn").GetComponent<UIButton>();
        okBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
        // OK starts disabled only in checkbox mode, and OnBtnClick enables it once both toggles
        // are on.
        okBtn.isEnabled = !isCheckBoxShow;

        Transform info = transform.FindChild("InfoAgree");
        info.FindChild("Title").GetComponent<UILabel>().text = "개인정보(취급) 안내";

        infoCheck = info.FindChild("CheckBoxInfo").GetComponent<UIToggle>();
        infoCheck.value = false;
        infoCheck.gameObject.SetActive(isCheckBoxShow);
        infoCheck.transform.FindChild("Label").GetComponent<UILabel>().text = "개인정보(취급)방침에 동의하십니까?";
        // Sets a fixed 50x50 collider on the slider thumb, for touch input.
        info.FindChild("Slider").FindChild("Thumb").GetComponent<BoxCollider>().size = new Vector3(50f, 50f, 0f);

        Transform person = transform.FindChild("PersonAgree");
        person.FindChild("Title").GetComponent<UILabel>().text = "이용약관 수집 안내";

        personCheck = person.FindChild("CheckBoxPerson").GetComponent<UIToggle>();
        personCheck.value = false;
        personCheck.gameObject.SetActive(isCheckBoxShow);
        personCheck.transform.FindChild("Label").GetComponent<UILabel>().text = "이용약관에 동의하십니까?";

        person.FindChild("Slider").FindChild("Thumb").GetComponent<BoxCollider>().size = new Vector3(50f, 50f, 0f);

        UITextList textList = info.FindChild("TextList").GetComponent<UITextList>();
        TextAsset textAsset1 = Resources.Load("Data/TermsNConditions1_kr") as TextAsset;
        string strText1 = Encoding.UTF8.GetString(textAsset1.bytes);
        // Lines are split only on CRLF pairs, so a resource saved with bare LF line endings
        // arrives as one long line.
        string[] strLine1 = Regex.Split(strText1, "\r\n");
        for (int i = 0; i < strLine1.Length; i++)
        {
            textList.Add(strLine1[i]);
        }

        UITextList textList2 = person.FindChild("TextList").GetComponent<UITextList>();

        TextAsset textAsset2 = Resources.Load("Data/TermsNConditions2_kr") as TextAsset;
        string strText2 = Encoding.UTF8.GetString(textAsset2.bytes);
        string[] strLine2 = Regex.Split(strText2, "\r\n");
        for (int i = 0; i < strLine2.Length; i++)
        {
            textList2.Add(strLine2[i]);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Fetches a text file from the loader's web path and caches it under the local path. With
    /// force false, an existing local copy is used without a request. If the request reports an
    /// error, the coroutine ends without touching the list. Otherwise every line of the cached file
    /// is appended to textList.
    /// </summary>
    IEnumerator DownloadTermsNConditions(UITextList textList, string FileName, bool force = true)
    {
        string urlpath = SingletonMono<Managers>.I.Loader.WebPath + FileName + ".txt";
        string filepath = NetUtil.s_localurl + FileName + ".txt";

        if (force == true || !File.Exists(filepath))
        {
            WWW www = new WWW(urlpath);
            yield return www;

            if (www.error != null)
                yield break;
            // FileMode.Create overwrites any earlier cached copy with the fresh download.
            FileStream fileStream = new FileStream(filepath, FileMode.Create);
            fileStream.Write(www.bytes, 0, www.bytes.Length);
            fileStream.Close();
        }

        string[] lines = File.ReadAllLines(filepath);

        for (int i = 0; i < lines.Length; i++)
        {
            textList.Add(lines[i]);
            
        }
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("OkBtn"))
        {
            // The agreement is recorded only when the user actually ticked the boxes. A read-only
            // viewing saves nothing.
            if (isCheckBoxShow == true)
            {
                CFunc.GetOption().etcData.ConfirmAgreeVersion = 1;
                CFunc.GetOption().SaveEtc();
            }
            UIAgree.SetActive(false, false);
        }
        else if (UIButton.current.name.Equals("CheckBoxPerson") || UIButton.current.name.Equals("CheckBoxInfo"))
        {
            // Runs on a click of either checkbox. OK is enabled only while both toggles are true,
            // so unticking one disables it again.
            if (infoCheck.value == true && personCheck.value == true)
            {
                okBtn.isEnabled = true;
            }
            else
            {
                okBtn.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Returns true when the key closed the panel. In checkbox mode it returns false and the panel
    /// stays open, so the user cannot skip the agreement with Escape.
    /// </summary>
    public bool OnEscapeKey()
    { 
        if (isCheckBoxShow == false)
        {
            UIAgree.SetActive(false, false);
            return true;
        }
        return false;
    }
    
}
