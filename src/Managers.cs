/*
 * Holds the game's subsystems as sibling components on one singleton GameObject and drives their
 * lifecycle. RequireComponent makes Unity add each listed component. Awake caches them with
 * GetComponent and then calls Initialize, which runs most subsystems' Initialize in a fixed
 * sequence. Other code reaches the subsystems through properties on SingletonMono<Managers>.I.
 * Update ticks the order, mob, battle and boss-raid managers each frame. The pause and focus
 * callbacks freeze and restore Time.timeScale through CFunc fields, and on quit Exit runs Delete
 * on the data tables and most cached managers before the process is killed.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// 게임의 메니져들을 최상단에서 관리한다.
/// </summary>
[RequireComponent(typeof(StageManager))]
[RequireComponent(typeof(MapManager))]
[RequireComponent(typeof(MobManager))]
[RequireComponent(typeof(ReadDataManager))]
[RequireComponent(typeof(OrderManager))]
[RequireComponent(typeof(DataTableLoader))]
[RequireComponent(typeof(BattleManager))]
[RequireComponent(typeof(MsgTextManager))]
[RequireComponent(typeof(SoundManager))]
[RequireComponent(typeof(WebManager))]
[RequireComponent(typeof(UserManager))]
[RequireComponent(typeof(QuestManager))]
[RequireComponent(typeof(ResLoadManager))]
[RequireComponent(typeof(GuildManager))]
[RequireComponent(typeof(TimeEventManager))]
[RequireComponent(typeof(BossRaidManager))]
[RequireComponent(typeof(TutorialManager))]
[RequireComponent(typeof(FBManager))]
[RequireComponent(typeof(MailManager))]
[RequireComponent(typeof(ShopManager))]
[RequireComponent(typeof(EffectManager))]
[RequireComponent(typeof(SocketIO.SocketIOComponent))]
[RequireComponent(typeof(GoogleAnalyticsV4))]
[RequireComponent(typeof(AdsManager))]
[RequireComponent(typeof(CrossShockManager))]
[RequireComponent(typeof(TapjoyManager))]
[RequireComponent(typeof(ToolManager))]
[RequireComponent(typeof(AnalyticsManager))]
public class Managers : SingletonMono<Managers>
{

    /// <summary>
    /// These references are filled by GetComponent in Awake, so they are null until Awake has run,
    /// and Exit sets most of them back to null.
    /// </summary>
    private WebManager _web;
    private ToolManager _gmTool;
    private StageManager _stageManager;
    private MapManager _mapManager;
    private MobManager _mobManager;
    private ReadDataManager _readdataManager;
    private OrderManager _OrderManager;
    private MsgTextManager _MsgTextManager;
    private DataTableLoader _dataTableLoader;
    private BattleManager _BattleManager;
    private SoundManager _soundManager;
    private QuestManager _questManager;
    private ResLoadManager _resLoadManager;
    private UserManager _UserInfo;
    private GuildManager _GuildManager;
    private TimeEventManager _TimeEventManager;
    private BossRaidManager _BossRaidManager;
    private TutorialManager _TutorialManager;
    private FBManager _FaceBookBManager;
    private MailManager _MailMgr;
    private ShopManager _ShopMgr;
    private EffectManager _EffectMgr;
    private SocketIO.SocketIOComponent _socket;
    private GoogleAnalyticsV4 googleAnalytics;
    private AdsManager adsManager;
    private CrossShockManager crossShockManager;
    private TapjoyManager _tapjoyManager;
    private AnalyticsManager _analyticsManager;

    /// <summary>
    /// Holds Time.realtimeSinceStartup from the moment the app goes into the background, outside
    /// the lobby scenes.
    /// </summary>
    private float pauseTime;

    /// <summary>
    /// Protected so outside code cannot construct it; the instance is reached through
    /// SingletonMono&lt;Managers&gt;.I.
    /// </summary>
    protected Managers() { }
    public WebManager Web
    {
        get { return _web; }
    }
    public ToolManager GMTool
    {
        get { return _gmTool; }
    }
    public StageManager Stage
    {
        get { return _stageManager; }
    }
    public MapManager Map
    {
        get { return _mapManager; }
    }
    public MobManager Mob
    {
        get { return _mobManager; }
    }
    public ReadDataManager ReadData
    {
        get { return _readdataManager; }
    }
    public OrderManager Order
    {
        get { return _OrderManager; }
    }
    public MsgTextManager Msg
    {
        get { return _MsgTextManager; }
    }
    public DataTableLoader Loader
    {
        get { return _dataTableLoader; }
    }
    public BattleManager Battle
    {
        get { return _BattleManager; }
    }
    public SoundManager Sound
    {
        get { return _soundManager; }
    }
    public QuestManager QuestMgr
    {
        get { return _questManager; }
    }
    public ResLoadManager ResLoad
    {
        get { return _resLoadManager; }
    }
    /// <summary>
    /// Unlike most accessors here, this one has a setter, so outside code can swap the reference
    /// that Initialize and Exit act on.
    /// </summary>
    public UserManager UserInfo
    {
        get { return _UserInfo; }
        set { _UserInfo = value; }
    }
    public GuildManager Guild
    {
        get { return _GuildManager; }
        set { _GuildManager = value; }
    }
    public TimeEventManager TimeEvent
    {
        get { return _TimeEventManager; }
    }
    public BossRaidManager BossRaid
    {
        get { return _BossRaidManager; }
    }
    public TutorialManager Tutorial
    {
        get { return _TutorialManager; }
    }
    public FBManager FaceBookMgr
    {
        get { return _FaceBookBManager; }
    }
    public MailManager MailMgr
    {
        get { return _MailMgr; }
    }
    public ShopManager ShopMgr
    {
        get { return _ShopMgr; }
    }
    public EffectManager EffectMgr
    {
        get { return _EffectMgr; }
    }
    public SocketIO.SocketIOComponent Socket
    {
        get { return _socket; }
        set { _socket = value; }
    }
    public GoogleAnalyticsV4 Analytics
    {
        get { return googleAnalytics; }
        set { googleAnalytics = value; }
    }
    public AdsManager AdsMgr
    {
        get { return adsManager; }
        set { adsManager = value; }
    }
    public CrossShockManager CrossShockMgr
    {
        get { return crossShockManager; }
        set { crossShockManager = value; }
    }
    public TapjoyManager TapJoyMgr
    {
        get { return _tapjoyManager; }
    }
    public AnalyticsManager AnalyticsMgr
    {
        get { return _analyticsManager; }
    }

    /// <summary>
    /// Compares the version stored in PlayerPrefs (0 when absent) with the integer parse of
    /// NetUtil.szBundleVersion. When the bundle is newer, application data is cleared, and the new
    /// number is then stored so the clear happens once per upgrade. For example, stored 0 and
    /// bundle "12" clears and stores 12, and a later run with 12 against 12 does nothing. int.Parse
    /// throws if the bundle version is not a plain integer.
    /// </summary>
    private void UpdateCheck()
    {
        int version = PlayerPrefs.GetInt("version", 0);
        int newVersion = int.Parse(NetUtil.szBundleVersion);
        if (version < newVersion)
        {
            PlatformUtil.ClearApplicationData();
        }

        PlayerPrefs.SetInt("version", newVersion);
    }

    
    /// <summary>
    /// Runs before Start. It resets time, routes logging, applies render settings and caches every
    /// required component, and only then calls Initialize, because Initialize dereferences the
    /// cached fields and would throw on null if it ran first.
    /// </summary>
    protected void Awake()
    {

        // timeScale is global and OnApplicationPause can leave it at 0, so it is reset here.
        Time.timeScale = 1f;

        // Every Unity log message, not only exceptions, is passed to CFunc.HandleException.
        Application.RegisterLogCallback(new Application.LogCallback(CFunc.HandleException));

        AdjustRenderSettting();

        _socket = GetComponent<SocketIOComponent>();
        _UserInfo = GetComponent<UserManager>();
        _web = GetComponent<WebManager>();
        _gmTool = GetComponent<ToolManager>();
        _stageManager = GetComponent<StageManager>();
        _mapManager = GetComponent<MapManager>();
        _mobManager = GetComponent<MobManager>();
        _soundManager = GetComponent<SoundManager>();
        _readdataManager = GetComponent<ReadDataManager>();
        _dataTableLoader = GetComponent<DataTableLoader>();
        _OrderManager = GetComponent<OrderManager>();
        _BattleManager = GetComponent<BattleManager>();
        _MsgTextManager = GetComponent<MsgTextManager>();
        _questManager = GetComponent<QuestManager>();
        _resLoadManager = GetComponent<ResLoadManager>();
        _GuildManager = GetComponent<GuildManager>();
        _TimeEventManager = GetComponent<TimeEventManager>();
        _BossRaidManager = GetComponent<BossRaidManager>();
        _TutorialManager = GetComponent<TutorialManager>();
        _FaceBookBManager = GetComponent<FBManager>();
        _MailMgr = GetComponent<MailManager>();
        _ShopMgr = GetComponent<ShopManager>();
        _EffectMgr = GetComponent<EffectManager>();
        _tapjoyManager = GetComponent<TapjoyManager>();
        _analyticsManager = GetComponent<AnalyticsManager>();

        // GoogleAnalyticsV4 gets no Initialize call; only its bundleVersion is set, from the same
        // NetUtil string that UpdateCheck parses.
        googleAnalytics = GetComponent<GoogleAnalyticsV4>();
        googleAnalytics.bundleVersion = NetUtil.szBundleVersion;

        adsManager = GetComponent<AdsManager>();
        crossShockManager = GetComponent<CrossShockManager>();

        Initialize();

        // Keeps the device screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }

    /// <summary>
    /// Calls Initialize on the cached managers in sequence, starting with the user and web
    /// managers. ReadDataManager, SoundManager, the socket, GoogleAnalyticsV4 and AnalyticsManager
    /// are not initialized here. Each call dereferences a cached field, so Awake must have cached
    /// the components first; a null component throws, and the managers after it stay uninitialized.
    /// </summary>
    public void Initialize()
    {
        
        // Logs the device language only when web logging is on.
        if (CFunc.isWebLog)
            UnityEngine.Debug.Log(Application.systemLanguage);

        _UserInfo.Initialize();
        _web.Initialize();
        _gmTool.Initialize();
        _stageManager.Initialize();
        _mapManager.Initialize();
        _mobManager.Initialize();
        _dataTableLoader.Initialize();
        _OrderManager.Initialize();
        _BattleManager.Initialize();
        _MsgTextManager.Initialize();
        _questManager.Initialize();
        _resLoadManager.Initialize();
        _GuildManager.Initialize();
        _TimeEventManager.Initialize();
        _BossRaidManager.Initialize();
        _TutorialManager.Initialize();
        _FaceBookBManager.Initialize();
        _MailMgr.Initialize();
        _ShopMgr.Initialize();
        _EffectMgr.Initialize();

        adsManager.Initialize();
        crossShockManager.Initialize();
        _tapjoyManager.Initialize();

        DataLoadedStep1();
    }

    /// <summary>
    /// Second-stage setup, kept apart from Initialize, that forwards only to
    /// StageManager.Initialize2.
    /// </summary>
    public void Initialize2nd()
    {
        _stageManager.Initialize2();
    }

    /// <summary>
    /// Turns off physics collisions among the mob layers and between EnemyMob and Effect. The three
    /// mob pairs were already set through MobCollisionCheck(true) in Awake; these calls rely on the
    /// default ignore value of true.
    /// </summary>
    protected void Start()
    {
        //Mob Layer의 Collision Setting
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MyMob"), LayerMask.NameToLayer("MyMob"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyMob"), LayerMask.NameToLayer("EnemyMob"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MyMob"), LayerMask.NameToLayer("EnemyMob"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyMob"), LayerMask.NameToLayer("Effect"));
    }

    /// <summary>
    /// Mirrors the app's focus state into CFunc.isfocus.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        CFunc.isfocus = isFocus;
    }

    /// <summary>
    /// Does nothing in the three lobby scenes. On pause outside Village, it sets CFunc.isPause,
    /// saves the current timeScale into CFunc.BeforeTimeScale only when it is above zero, and then
    /// freezes time. The above-zero check keeps a second pause while already frozen from
    /// overwriting the saved scale with 0, which would leave resume restoring 0. Village is never
    /// frozen.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (Application.loadedLevelName.Equals("LobbyLoading") ||
            Application.loadedLevelName.Equals("LobbyLogin") ||
            Application.loadedLevelName.Equals("LobbyNickName"))
            return;

        UnityEngine.Debug.Log("OnApplicationPause => " + isPause);

        if (isPause)
        {
            pauseTime = Time.realtimeSinceStartup;
 
            if (!Application.loadedLevelName.Equals("Village")) {
                CFunc.isPause = isPause;
                if( Time.timeScale > 0.0f )
                    CFunc.BeforeTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }

        }
        else if (!isPause)
        {
            // On resume, action time is sent in every non-lobby scene. Village also sends the town
            // state and returns without touching timeScale, matching the pause branch, which never
            // froze it there.
            SingletonMono<Managers>.I.Web.SendActiontimeUpdate(1);
    
            if (Application.loadedLevelName.Equals("Village")) {
                SingletonMono<Managers>.I.Web.SendTownstate();
                return;
            }

            // When the HUD reports a battle-focus state, time is left at 0 and the focus popup is
            // shown if it is not already active. Otherwise the pause flag clears and the saved
            // scale comes back; for example, 2 saved on pause gives 2 again.
            if (CFunc.GetHUDC().IsCanBattleFocusAtive())
            {
                if (!UIFocusPopup.GetActive())
                {
                    UIFocusPopup.SetActive(true);
                }
            }
            else
            {
                CFunc.isPause = false;

                Time.timeScale = CFunc.BeforeTimeScale;
            }
        }
    }

    //ubuntu 에서 kill 안되는 버그로인해 thread kill 하는 코드 추가
    void OnApplicationQuit()
    {
        // Sends the quit notice first, while Web is still set, because Exit nulls the web
        // reference. Exit then releases the data and managers, each thread object of the process
        // is disposed, and the process kills itself, so nothing after this callback runs.
        SingletonMono<Managers>.I.Web.SendAppQuit();

        Exit();
        foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
        {
            thread.Dispose();
        }

        Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Clears the static data tables first, then calls Delete on each manager and nulls its field.
    /// Update checks four of these fields for null, so it stops ticking them after Exit. The
    /// socket, GoogleAnalyticsV4, TapjoyManager and AnalyticsManager are left in place. A second
    /// call would throw, because the first already nulled the fields it dereferences.
    /// </summary>
    public void Exit()
    {

        DeleteData();

        _web.Delete();
        _web = null;
        _gmTool.Delete();
        _gmTool = null;
        _UserInfo.Delete();
        _UserInfo = null;
        _readdataManager.Delete();
        _readdataManager = null;
        _stageManager.Delete();
        _stageManager = null;
        _mapManager.Delete();
        _mapManager = null;
        _mobManager.Delete();
        _mobManager = null;
        _OrderManager.Delete();
        _OrderManager = null;
        _BattleManager.Delete();
        _BattleManager = null;
        _soundManager.Delete();
        _soundManager = null;
        _MsgTextManager.Delete();
        _MsgTextManager = null;
        _questManager.Delete();
        _questManager = null;
        _dataTableLoader.Delete();
        _dataTableLoader = null;
        _resLoadManager.Delete();
        _resLoadManager = null;
        _GuildManager.Delete();
        _GuildManager = null;
        _TimeEventManager.Delete();
        _TimeEventManager = null;
        _BossRaidManager.Delete();
        _BossRaidManager = null;
        _TutorialManager.Delete();
        _TutorialManager = null;
        _FaceBookBManager.Delete();
        _FaceBookBManager = null;
        _MailMgr.Delete();
        _MailMgr = null;
        _ShopMgr.Delete();
        _ShopMgr = null;
        _EffectMgr.Delete();
        _EffectMgr = null;
        adsManager.Delete();
        adsManager = null;
        crossShockManager.Delete();
        crossShockManager = null;
    }

    /// <summary>
    /// Calls the static Delete of each data table type, so these tables are released apart from the
    /// manager components.
    /// </summary>
    private void DeleteData()
    {
        AchievementData.Delete();
        LangData.Delete();
        MapData.Delete();
        PatchData.Delete();
        SkillData.Delete();
        MobData.Delete();
        EtcData.Delete();
        EffectData.Delete();
        QuestData.Delete();
        CaptureData.Delete();
        EtcData.Delete();
        TrainingEvolutionData.Delete();
        TrainingLevelupData.Delete();
        TrainingProductionData.Delete();
        TrainingComposeConfigData.Delete();
        TrainingTranscendenceData.Delete();
        UserLevelupData.Delete();
        MasterData.Delete();
        TutorialData.Delete();
        BuffData.Delete();
        ProductData.Delete();
        DailyDungeonData.Delete();
        PieceDungeonData.Delete();
        EventNoticeData.Delete();
        BattlePosAdvantageData.Delete();
        DData.Delete();
    }

    /// <summary>
    /// Ticks the order manager with Time.deltaTime, then the mob, battle and boss-raid managers,
    /// each only while its field is non-null, so none of them runs after Exit. deltaTime is scaled,
    /// so while OnApplicationPause holds timeScale at 0, OrderUpdate receives 0.
    /// </summary>
    protected void Update()
    {

        if (null != _OrderManager)
        {
            _OrderManager.OrderUpdate(Time.deltaTime);
        }

        if (null != _mobManager)
        {
            _mobManager.cUpdate();
        }

        if (null != _BattleManager)
        {
            _BattleManager.cUpdate();
        }
        
        if (null != _BossRaidManager)
        {
            _BossRaidManager.cUpdate();
        }

        // Escape is also the Android back button in Unity; pressing it asks the HUD to show the
        // quit state.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CFunc.GetHUDC().SetQuit(true);
        }


    }

    /// <summary>
    /// Virtual and empty, so a subclass can add late-frame work.
    /// </summary>
    protected virtual void LateUpdate()
    {

    }

    /// <summary>
    /// Called from Awake. It ignores collisions among the mob layers, stops the game while it is in
    /// the background, and caps rendering at 60 frames per second. vSyncCount must be 0, because
    /// Unity ignores targetFrameRate while vSync is on.
    /// </summary>
    void AdjustRenderSettting()
    {
        MobCollisionCheck(true);

        // 인게임 렌더링 설정
        Application.runInBackground = false;	// 백그라운드 작동여부

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Sets the physics step to 0.02 seconds, which gives 50 fixed updates per second.
    /// </summary>
    void AdjustPhysicsSettings()
    {
        Time.fixedDeltaTime = 0.02f;
    }

    void DataLoadedStep1()
    {
    }

    /// <summary>
    /// Polls every 0.5 seconds until Step1Loaded returns true. Instead of looping, each round
    /// starts a fresh coroutine and lets the current one end, so only one poll is pending at a
    /// time. If loading never finishes, polling goes on for as long as the object is active.
    /// </summary>
    IEnumerator DataLoadedStep1Detail()
    {
        yield return new WaitForSeconds(0.5f);

        if (Step1Loaded())
        {
            yield break;
        }

        StartCoroutine(DataLoadedStep1Detail());
    }

    /// <summary>
    /// True only when LoadedStep1 and each of Text_0, Text_1, Text_Error and Text_UI on ReadData
    /// evaluate true. &amp;&amp; stops at the first false, so the log line appears only on success.
    /// </summary>
    bool Step1Loaded()
    {
        if (
            ReadData.LoadedStep1
            && ReadData.Text_0
            && ReadData.Text_1
            && ReadData.Text_Error
            && ReadData.Text_UI
            )
        {
            UnityEngine.Debug.Log("Step1Loaded!!!!!");
            return true;
        }
        return false;
    }
    /// <summary>
    /// Switches collisions within and between the MyMob and EnemyMob layers: true lets them pass
    /// through each other, and false restores contact. The EnemyMob and Effect pair set in Start is
    /// left unchanged.
    /// </summary>
    public void MobCollisionCheck(bool b)
    {
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyMob"), LayerMask.NameToLayer("EnemyMob"), b);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MyMob"), LayerMask.NameToLayer("MyMob"), b);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("MyMob"), LayerMask.NameToLayer("EnemyMob"), b);
    }
    /// <summary>
    /// Draws NetUtil.buildVersion at the top-left of the screen. OnGUI can run several times per
    /// frame, once per GUI event.
    /// </summary>
    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 500, 50), NetUtil.buildVersion);      
    }

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It disables a button for one second of
    /// real time and then re-enables it. realtimeSinceStartup is used so the wait still ends while
    /// timeScale is 0 after a pause. A null button is tolerated, and the wait still runs.
    /// </summary>
    public IEnumerator OnButtonDelayOpen(UIButton btn) {
        if(btn != null) {
            btn.enabled = false;
        }
        float openTime = Time.realtimeSinceStartup + 1.0f;
        while (Time.realtimeSinceStartup < openTime) {
            yield return null;
        }
        if(btn != null)  {
            btn.enabled = true;
        }
    }
}
