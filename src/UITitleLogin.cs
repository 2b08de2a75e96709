/*
 * Runs the title login screen and turns the player's choice into a login request. Start fills
 * localized labels, hides the login buttons, opens the terms dialog on a first run and fades the
 * title in. Players whose saved login type is Guest, Facebook or Google then get a touch prompt,
 * and OnSubmit answers it by replaying that login; other players get buttons handled by
 * OnBtnClick. Guest and ID logins go straight to WebCheckLogin, platform sign-ins reach it through
 * ProcessAuthentication, and Facebook is handed to the Facebook manager.
 */
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class UITitleLogin : MonoBehaviour
{
    public GameObject inputObject;
    public GameObject startBtn;
    public GameObject FBstartBtn;
    public GameObject GoogleLoginBtn;
    public GameObject GameCenterBtn;
    public GameObject GuestBtn;

    public GameObject BlackBg;

    public Transform login;
    public Transform touch;

    static UITitleLogin s_inst;

    /// <summary>
    /// Set when an ID login is sent from the start button; it blocks further sends until ResetFirst
    /// clears it.
    /// </summary>
    private bool _FirstCheck;

    public bool FirstCheck
    {
        get { return _FirstCheck; }
        set { _FirstCheck = value; }
    }

    /// <summary>
    /// Creates the screen from its prefab when none is live; instantiating runs its OnEnable, which
    /// fills s_inst.
    /// </summary>
    static UITitleLogin Inst  // instance
    {
        get
        {
            if (s_inst == null)
            {
                // 가져오려는게 없네 만들자
                GameObject tempObj = (GameObject)Instantiate(Resources.Load<GameObject>("UI/UITitleLogin"), Vector3.zero, Quaternion.identity);
                tempObj.name = "UITitleLogin";
                CFunc.UIChildAttach(tempObj);
                
                tempObj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                tempObj.gameObject.transform.localScale = Vector3.one;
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
        SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_01_TITLE_THEME);

        PlatformUtil.GiftLocalPush();
        transform.FindChild("titleBI").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_964");
        GameCenterBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_852");
        GoogleLoginBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_848");
        GuestBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_850");

        GuestBtn.SetActive(false);
        GoogleLoginBtn.SetActive(false);
        GameCenterBtn.SetActive(false);
        
        startBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1158");
        FBstartBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_849");
        FBstartBtn.SetActive(false);
        
        inputObject.SetActive(false);
        touch.FindChild("tt").FindChild("Label").GetComponent<UILabel>().text = "Touch the Screen.";
        CFunc.eUIMode = EUtil.UIMode.Login;

        if (RenderSettings.skybox != null)
        {
            RenderSettings.skybox.SetFloat("_Blend", 0.0f);
        }

        // The terms are agreed to once, on the first start before the first login.
        if (CFunc.GetOption().etcData.ConfirmAgreeVersion == 0)
            UIAgree.SetActive(true, true);

        StartCoroutine(ShowLoginEffect());
    }

    /// <summary>
    /// Starts the title image and its label fully transparent, waits 0.5 s, fades both in over 0.5
    /// s, then waits for the fade to finish. A saved Guest, Facebook or Google login type then
    /// shows only the touch prompt; any other saved type shows the Guest, Google and Facebook
    /// buttons.
    /// </summary>
    IEnumerator ShowLoginEffect()
    {
        var bi = transform.FindChild("titleBI").gameObject;
        bi.GetComponent<UITexture>().alpha = 0;
        var biText = bi.transform.FindChild("Label").gameObject;
        biText.GetComponent<UILabel>().alpha = 0;

        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(bi, 0.5f, 1.0f, 0);
        TweenAlpha.Begin(biText, 0.5f, 1.0f, 0);

        yield return new WaitForSeconds(0.5f);

        if (CFunc.GetOption().etcData.LoginType == EUtil.SDKType.Guest
   || CFunc.GetOption().etcData.LoginType == EUtil.SDKType.Facebook
               || CFunc.GetOption().etcData.LoginType == EUtil.SDKType.GoogleLogin)
        {
            touch.gameObject.SetActive(true);
        }
        else
        {
            GuestBtn.SetActive(true);
            GoogleLoginBtn.SetActive(true);
            FBstartBtn.SetActive(true);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Answers the touch prompt: it starts the black fade, hides the prompt, speeds up the intro
    /// and repeats the saved login. For Google it first configures Play Games, so Authenticate goes
    /// through it.
    /// </summary>
    public void OnSubmit()
    {
        transform.FindChild("BlackBg").GetComponent<TweenAlpha>().enabled = true;
        touch.gameObject.SetActive(false);
        StartCoroutine(AfterCamera());

        if (CFunc.GetOption().etcData.LoginType == EUtil.SDKType.Guest)
        {
            WebCheckLogin(EUtil.SDKType.Guest);
        }
        else if (CFunc.GetOption().etcData.LoginType == EUtil.SDKType.Facebook)
        {
            CFunc.Loading(true);
            SingletonMono<Managers>.I.FaceBookMgr.Login(true);
        }
        else if (CFunc.GetOption().etcData.LoginType == EUtil.SDKType.GoogleLogin)
        {
            CFunc.Loading(true);
            initGoogleLogin();
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else if (CFunc.GetOption().etcData.LoginType == EUtil.SDKType.GameCenter)
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    /// <summary>
    /// After 0.5 s it sets the intro camera and trophy clips to 200 times speed, so they run to
    /// their end almost at once; each is skipped when its object is not in the scene.
    /// </summary>
    IEnumerator AfterCamera()
    {
        yield return new WaitForSeconds(0.5f);

        var camera = GameObject.Find("intro_Camera");

        if (camera)
        {
            camera.GetComponent<Animation>()["village_intro_ani_camera"].speed = 200.0f;
        }

        var shine = GameObject.Find("intro_trophy");

        if (shine)
        {
            shine.GetComponent<Animation>()["intro_trophy_1"].speed = 200.0f;
        }
    }

    /// <summary>
    /// Dispatches on the name of the clicked button (UIButton.current), so the button objects must
    /// keep these exact names.
    /// </summary>
    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("StartBtn"))
        {
            // The ID login needs a server connection; until there is one, the click is only
            // logged.
            if (!CFunc.isConnecting)
            {
                Debug.Log("Not Connecting!!!");
                return;
            }

            // Only the ID is required, and an empty password is sent as it is. The flag is set
            // before sending, so repeated clicks send one request until ResetFirst.
            if (_FirstCheck == false)
            {
                var strID = inputObject.transform.FindChild("InputID").GetComponent<UIInput>().value;
                var strPw = inputObject.transform.FindChild("InputP").GetComponent<UIInput>().value;

                if (strID == null || strID == string.Empty)
                {
                    Debug.Log("Not ID!!!");
                    return;
                }

                _FirstCheck = true;
                WebCheckLogin(EUtil.SDKType.None, strID, strPw);
            }
        }
        else if (UIButton.current.name.Equals("FBStartBtn"))
        {
            CFunc.Loading(true);
            SingletonMono<Managers>.I.FaceBookMgr.Login(true);
            FBstartBtn.GetComponent<UIButton>().enabled = false;
        }
        else if (UIButton.current.name.Equals("GoogleLoginBtn"))
        {
            // The buttons are disabled before the sign-in so extra taps cannot start a second one;
            // ProcessAuthentication re-enables them if the sign-in fails.
            GuestBtn.GetComponent<UIButton>().isEnabled = false;
            GoogleLoginBtn.GetComponent<UIButton>().isEnabled = false;
            CFunc.Loading(true);
            initGoogleLogin();
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else if (UIButton.current.name.Equals("GuestBtn"))
        {
            GuestBtn.GetComponent<UIButton>().isEnabled = false;
            GoogleLoginBtn.GetComponent<UIButton>().isEnabled = false;
            WebCheckLogin(EUtil.SDKType.Guest);
            Debug.Log("Guest Button Clicked");
        }
        else if (UIButton.current.name.Equals("GameCenterBtn"))
        {
            GuestBtn.GetComponent<UIButton>().isEnabled = false;
            GameCenterBtn.GetComponent<UIButton>().isEnabled = false;
            CFunc.Loading(true);
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else if (UIButton.current.name.Equals("ShowInput"))
        {
            if (SingletonMono<Managers>.I.ResLoad.LoadedResource == false)
            {
                return;
            }

            if (inputObject.activeSelf == false)
            {
                inputObject.SetActive(true);
            }
            else
            {
                inputObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the local ID and password only for the ID-and-password login, then saves the login
    /// type with SaveEtc, so the next launch's touch prompt replays the same login. It then sends
    /// the request with the device UDID and the platform country code. AM_LOGIN_TYPE is written
    /// only while it reads 0 (its default when missing), so once a nonzero type is stored, later
    /// logins leave it unchanged.
    /// </summary>
    void WebCheckLogin(EUtil.SDKType type, string strID = "", string strPassword = "")
    {
        if (type == EUtil.SDKType.None)
        {
            CFunc.GetOption().etcData.LocalID = strID;
            CFunc.GetOption().etcData.LocalPW = strPassword;
        }

        CFunc.GetOption().etcData.LoginType = type;
        CFunc.GetOption().SaveEtc();

        Debug.Log("WEBCHECKLOGIN-ETCDATA");

        var udid = PlatformUtil.GetUDID();

        Debug.Log("WEBCHECKLOGIN-GETUDID");

        var country = "kr";

        country = PlatformUtil.GetCountryCode();

        SingletonMono<Managers>.I.Web.SendUserLogin(type, strID, udid, strPassword, country);

        var AmISDKType = PlayerPrefs.GetInt("AM_LOGIN_TYPE", 0);

        if (AmISDKType == 0)
        {
            PlayerPrefs.SetInt("AM_LOGIN_TYPE", (int)type);
        }
    }

    /// <summary>
    /// The fade back is scheduled only while the black background is still visible (alpha above 0);
    /// a call after the reverse fade, at alpha 0, does nothing.
    /// </summary>
    public void OnEndFade()
    {
        if (BlackBg.GetComponent<TweenAlpha>().value > 0.0f)
        {
            StartCoroutine(OnEndAfter());
        }
    }

    /// <summary>
    /// Holds the black screen for 0.5 s, then plays its alpha tween backwards to uncover the scene.
    /// </summary>
    IEnumerator OnEndAfter()
    {
        yield return new WaitForSeconds(0.5f);
        BlackBg.GetComponent<TweenAlpha>().PlayReverse();
    }

    /// <summary>
    /// Lets the start button send another ID login; it does nothing when no screen is live.
    /// </summary>
    public static void ResetFirst()
    {
        if (s_inst == null) return;

        s_inst._FirstCheck = false;
    }

    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
    }

    public static UITitleLogin GetInst()
    {
        return s_inst;
    }

    /// <summary>
    /// Passing false deactivates the screen first, so OnDisable clears s_inst at once, before the
    /// deferred Destroy.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UITitleLogin script = null;

        if (bActive)
        {
            script = Inst;
        }
        else
        {
            script = s_inst;

            if (script)
            {
                if (script.gameObject.activeSelf)
                {
                    script.gameObject.SetActive(false);
                }
                Destroy(script.gameObject);
            }
        }
    }

    /// <summary>
    /// Callback for Social.localUser.Authenticate. It returns at once when an account ID is already
    /// set, so a late callback cannot start a second login. On success it logs in as the
    /// GoogleLogin type, using the platform user id as the ID, and requests achievements. On
    /// failure it hides the loading indicator and shows and re-enables the Guest, Google and
    /// Facebook buttons.
    /// </summary>
    void ProcessAuthentication(bool success)
    {
        if (SingletonMono<Managers>.I.UserInfo.AccountID != 0)
        {
            return;
        }

        if (success)
        {
            var type = EUtil.SDKType.GoogleLogin;

            WebCheckLogin(type, Social.localUser.id);

            Social.LoadAchievements(ProcessLoadedAchievements);
        }
        else
        {
            CFunc.Loading(false);
            
            GuestBtn.GetComponent<UIButton>().isEnabled = true;
            GoogleLoginBtn.GetComponent<UIButton>().isEnabled = true;
            GuestBtn.SetActive(true);
            GoogleLoginBtn.SetActive(true);

            FBstartBtn.GetComponent<UIButton>().isEnabled = true;
            FBstartBtn.SetActive(true);
        }
    }

    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
    }

    /// <summary>
    /// Builds a Play Games configuration that requests the player's email and activates Play Games
    /// as the Social platform; this must run before Social.localUser.Authenticate for that call to
    /// use Play Games.
    /// </summary>
    void initGoogleLogin()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
       .RequestEmail()
       .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }
}
