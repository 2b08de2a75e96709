/*
 * Drives the title loading screen: it runs the startup load sequence, shows progress, patch coin
 * rewards and notices, and, outside mini-game mode, downloads numbered banner images one by one
 * into a sliding carousel. Update polls the managers until resources and UI texts are loaded, then
 * sets up the shop and moves to the lobby login scene once the shop reports it is loaded. Other
 * code reaches the single live instance through the static members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITitleLoading : MonoBehaviour
{
    public enum LoadingType
    {
        Data = 0,
        Resouce,
    }

    private string bannerURl = "http://dev.game.example/banner/ios/banner_";

    public GameObject progressBar;
    
    List<GameObject> bannerObjects = new List<GameObject>();
    public UITexture tex;

    /// <summary>
    /// Set by OnEnable and cleared by OnDisable; SetProgressValue and SetProgressResult use it
    /// directly, so they need a live screen.
    /// </summary>
    static UITitleLoading s_inst;

    public UISprite progressFore;
    public UILabel progressCount;
    public UITexture Bg;
    public UITexture loadingBg;

    public UILabel progressResult;
    public UILabel additionalCoin;
    public UILabel maxMessage;
    public GameObject miniGameObj;
    public GameObject banners;
    /// <summary>
    /// Becomes true once loading has finished; it keeps Update from repeating the shop setup and
    /// scene change, and it is what OnEscapekey returns.
    /// </summary>
    private bool isCanLogin = false;

    /// <summary>
    /// Index of the next banner file to request; when the chain ends it equals the number of
    /// banners loaded.
    /// </summary>
    int bannerCount = 0;
    bool isDownloaded = false;
    /// <summary>
    /// The banner the carousel is on; each carousel pass advances it and then resets it to 0.
    /// </summary>
    int counter;

    private int coin;
    public GameObject forceUpdateObj;
    public static string downloadedString = string.Empty;

    /// <summary>
    /// Creates the screen from its prefab when none is live; the new object's OnEnable, run during
    /// Instantiate, fills s_inst before it is returned.
    /// </summary>
    static UITitleLoading Inst  // instance
    {
        get
        {
            if (s_inst == null)
            {
                // 가져오려는게 없네 만들자
                GameObject tempObj = (GameObject)Instantiate(Resources.Load("UI/UITitleLoading", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                tempObj.name = "UITitleLoading";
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

        StopCoroutine("MOVEBACK");
        StopCoroutine("MoveAutomAticbanner");
    }

    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
    }

    public static UITitleLoading GetInst()
    {
        return s_inst;
    }
    
    /// <summary>
    /// Passing false deactivates the screen first, so OnDisable clears s_inst and stops the
    /// carousel at once; it then destroys the object, which Unity defers to the end of the frame.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UITitleLoading script = null;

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

    void Start()
    {
        Camera.main.GetComponent<SceneFade>().FadeIn();
        banners = transform.FindChild("Center").FindChild("Banners").gameObject;
        forceUpdateObj.SetActive(false);

        if (progressBar.activeSelf == false)
        {
            progressBar.SetActive(true);
        }

        CFunc.eUIMode = EUtil.UIMode.Login;
        tex.gameObject.SetActive(false);

        maxMessage.gameObject.SetActive(false);
        // In mini-game mode both backgrounds stay hidden, and since the download below depends on
        // loadingBg, no banners are fetched.
        Bg.enabled = !CFunc.CheckMiniGame();
        loadingBg.enabled = !CFunc.CheckMiniGame();

        banners.SetActive(false);

        if (loadingBg.enabled)
        {
            DownloadBanner();
        }

        StartCoroutine(StartLoading());
    }

    // The loading flow: the options (which the tables' loading reads), the server addresses, the server
    // status (which goes on to the data tables), then the language texts once the tables are in.
    IEnumerator StartLoading()
    {
        SingletonMono<Managers>.I.Initialize2nd();
        yield return StartCoroutine(gameObject.AddComponent<QualavioManager>().CheckQualavio());
        while (!CFunc.isConnecting)
            yield return null;
        SingletonMono<Managers>.I.Web.CheckServerStatus();
        while (!SingletonMono<Managers>.I.ReadData.LoadedStep1)
            yield return null;
        LangData.Init(CFunc.GetOption().gameOption.Language);
    }

    void DownloadBanner()
    {
        StartCoroutine(DownloadBanners());
    }

    /// <summary>
    /// Requests banner_N.png for the current bannerCount and, on success, adds it to the grid and
    /// starts the request for N+1, so files load one at a time until the first error. If banner_0
    /// and banner_1 load and banner_2 fails, two banners are shown; if banner_0 fails, the banner
    /// area stays hidden and Bg stays on.
    /// </summary>
    IEnumerator DownloadBanners()
    {
        Texture2D texture = new Texture2D(450, 550, TextureFormat.ARGB32, false);
        WWW www = new WWW(NetUtil.GetBanner() + "banner_" + bannerCount.ToString() + ".png");
        yield return www;

        if (www.error == null)
        {
            www.LoadImageIntoTexture(texture);
            GameObject bannerObj;
            bannerObj = (GameObject)Instantiate(Resources.Load("UI/UIBannerImage") as GameObject, banners.transform.FindChild("grid"));

            bannerObj.transform.localPosition = Vector3.zero;
            bannerObj.transform.localScale = Vector3.one;
            bannerObj.GetComponent<UITexture>().mainTexture = texture;
            bannerObjects.Add(bannerObj);

            bannerCount++;
            DownloadBanner();
        }
        else
        {
            if (bannerCount > 0)
            {
                Bg.enabled = false;
                isDownloaded = true;
                banners.SetActive(true);
                banners.transform.FindChild("grid").GetComponent<UIGrid>().Reposition();
                StartCoroutine("MoveAutomAticbanner");
            }
        }
    }

    public void OnClickBanner()
    {
        StopCoroutine("MoveAutomAticbanner");
    }

    /// <summary>
    /// Every 3.5 s it springs the grid one banner width (470) further left, and from the last
    /// banner back to x = 0 with a far stiffer spring; with three banners the targets are -470,
    /// -940, then 0. It then resets counter and starts MOVEBACK by name, which runs the same pass
    /// and starts this one again, so the slideshow cycles until it is stopped.
    /// </summary>
    public IEnumerator MoveAutomAticbanner()
    {
        while (counter < bannerObjects.Count)
        {
            yield return new WaitForSeconds(3.5f);

            if (counter == bannerObjects.Count - 1)
            {
                SpringPanel.Begin(banners.transform.FindChild("grid").gameObject, 
                    new Vector3(0, 100f, 0), 
                    1000f);
            }
            else
            {
                SpringPanel.Begin(banners.transform.FindChild("grid").gameObject, 
                    new Vector3((counter + 1) * -470, 100f, 0), 
                        5f);
            }
            counter++;
        }
        
        counter = 0;
        StartCoroutine("MOVEBACK");

        yield return null;
    }

    public IEnumerator MOVEBACK()
    {
        while (counter < bannerObjects.Count)
        {
            yield return new WaitForSeconds(3.5f);

            if (counter == bannerObjects.Count - 1)
            {
                SpringPanel.Begin(banners.transform.FindChild("grid").gameObject,
                    new Vector3(0, 100f, 0),
                    1000f);
            }
            else
            {
                SpringPanel.Begin(banners.transform.FindChild("grid").gameObject,
                    new Vector3((counter + 1)* -470, 100f, 0),
                        5f);
            }
            counter++;
        }
        counter = 0;
        StartCoroutine("MoveAutomAticbanner");
        yield return null;
    }
    
    public void SpecialInstructionPerCountry()
    {
        if(CFunc.GetOption().gameOption.Language == EUtil.Language.Korean)
        {
            tex.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// The isCanLogin check lets this fire once, on the first frame where resources and UI texts
    /// are both loaded.
    /// </summary>
    void Update()
    {
        if (SingletonMono<Managers>.I.ResLoad.LoadedResource == true
            && SingletonMono<Managers>.I.ReadData.Text_UI == true
            && isCanLogin == false)
        {
            isCanLogin = true;
            SingletonMono<Managers>.I.ShopMgr.SetupShop();
            StartCoroutine(NextScene());
        }
    }

    /// <summary>
    /// If the shop is not loaded after half a second, it starts a fresh copy of itself, so the
    /// check repeats every 0.5 s.
    /// </summary>
    IEnumerator NextScene()
    {
        yield return new WaitForSeconds(0.5f);

        if (SingletonMono<Managers>.I.ShopMgr.isLoaded)
        {
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.LobbyLogin
                , "LobbyLogin"
                , EUtil.BGType.Black);
        }
        else
        {
            StartCoroutine(NextScene());
        }
    }

    public static void SetProgressValue(float current, LoadingType lType)
    {
        s_inst.SetValue(current, lType);
    }

    /// <summary>
    /// current is a fraction from 0 to 1; the label truncates it to a whole percent, so 0.456 fills
    /// the bar to 0.456 and shows "45%".
    /// </summary>
    public void SetValue(float current, LoadingType lType)
    {
        progressFore.fillAmount = current;

        int percentage = (int)(current * 100f);
        string strPercentage = string.Empty;

        strPercentage = string.Format("{0}%", percentage);

        progressCount.text = strPercentage;
    }

    public static void SetProgressResult(string value)
    {
        s_inst.SetResult(value);
    }

    public void SetResult(string val)
    {
        progressResult.text = val;
    }

    public bool OnEscapekey()
    {
        if (isCanLogin)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds value to the running total, clamps it to 0-2000 and copies it to
    /// CFunc.coinRewardAtPatch; for example, 1900 plus 300 gives 2000, shown as "2,000" under an
    /// English culture by the n0 format.
    /// </summary>
    public void SetAdditionalCoin(int value)
    {
        coin = coin + value;

        coin = Mathf.Clamp(coin,0,2000);
        
        CFunc.coinRewardAtPatch = coin;

        additionalCoin.text = coin.ToString("n0");
    }

    /// <summary>
    /// Restarts the scale tween from its beginning so each new text pops in.
    /// </summary>
    public void SetAdditionalCoinText(string text)
    {
        additionalCoin.gameObject.GetComponent<TweenScale>().enabled = true;
        additionalCoin.gameObject.GetComponent<TweenScale>().ResetToBeginning();
        
        additionalCoin.text = text;
    }

    public void OpenMaxMessage()
    {
        maxMessage.gameObject.SetActive(true);
    }

    public void OpenUpdateNotice()
    {
        forceUpdateObj.SetActive(true);
        miniGameObj.SetActive(false);
    }

    public void ForceUpdate()
    {
        Application.OpenURL("market://details?id=com.qualavio.hexmonwar");
        Application.Quit();
    }
}
