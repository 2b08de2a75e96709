/*
 * Drives a preview scene in which four button lists pick a mob, an animation order, an effect and
 * an attachment point. Start sets tool mode and runs LaodResource, which fills NGUI grids with
 * buttons. Each button's object name carries its choice, and each click returns through an
 * EventDelegate to an On...Click handler. The handlers read UIButton.current.name and store the
 * choice in the shared fields Mob, eOrder, strEffect and strSelectDummey. SetEffect then combines
 * that state, spawning the chosen effect under the transform DummeyCheck picks from the mob's
 * Body. When there is no mob or no matching dummy, the effect goes to the object named center.
 */
using UnityEngine;
using System.Collections;

public class AnimTest : MonoBehaviour {

    public GameObject       Target;

    public UIPanel          pMobPanel;
    /// <summary>
    /// Grid found under pMobPanel at load time; the mob buttons are parented to it and AllDelete
    /// clears it.
    /// </summary>
    UIGrid                  _listGridMob;

    public UIPanel          pAniPanel;
    UIGrid                  _listGridAni;

    public UIPanel          pEffectPanel;
    UIGrid                  _listGridEffect;

    public UIPanel          pDPanel;
    UIGrid                  _listGridD;

    /// <summary>
    /// Currently loaded mob instance. OnMobBtnClick replaces it, and replay, animation and effect
    /// placement all read it.
    /// </summary>
    GameObject              Mob;
    /// <summary>
    /// Last order played from the animation list, replayed by the ReplayBtn button.
    /// </summary>
    EUtil.EOrderType        eOrder;

    public UILabel          szSpeed;
    /// <summary>
    /// Its Body is passed as the second body when a projectile or line effect is initialised.
    /// </summary>
    public GameObject      _target;
    /// <summary>
    /// Effect spawned by SetEffect; while this object still exists, further SetEffect calls return
    /// without spawning.
    /// </summary>
    GameObject              Effect;

    /// <summary>
    /// Name of a prefab under Resources/Effect chosen in the effect list; empty until a button is
    /// pressed.
    /// </summary>
    string strEffect = string.Empty;
    /// <summary>
    /// Name of the attachment-point button last pressed, resolved to a transform by DummeyCheck.
    /// </summary>
    string strSelectDummey = string.Empty;

    void Start ()
    {
        CFunc.isToolMode = true;

        // Runs as a coroutine because building the lists waits for frame ends before laying out
        // the grids.
        StartCoroutine( LaodResource() );
    }

    void Update()
    {
    }

    /// <summary>
    /// The grid fields are null on the first LaodResource run, so nothing is destroyed then.
    /// Destroy is deferred to the end of the frame, so the old children still exist while the new
    /// buttons are added.
    /// </summary>
    void AllDelete()
    {
        if ( _listGridMob )
            foreach ( Transform item in _listGridMob.transform ) Destroy(item.gameObject);

        if ( _listGridAni )
            foreach ( Transform item in _listGridAni.transform ) Destroy(item.gameObject);

        if ( _listGridEffect )
            foreach ( Transform item in _listGridEffect.transform ) Destroy(item.gameObject);
    }

    /// <summary>
    /// Rebuilds all four lists. Each mob and effect prefab found by Resources.LoadAll gets one
    /// button, named and labelled after the prefab so a handler can recover it from
    /// UIButton.current.name. Assets that are not GameObjects fail the as-cast check and are
    /// skipped.
    /// </summary>
    IEnumerator LaodResource()
    {
        AllDelete();
        _listGridMob = pMobPanel.GetComponentInChildren<UIGrid>();

        foreach ( object item in Resources.LoadAll("Mob") )
        {
            GameObject prefab = item as GameObject;
            if ( prefab )
            {
                GameObject Prefab = Instantiate(Resources.Load("UI/EffectToolItem")) as GameObject;
                // Hooks the button into the panel's scroll view so dragging on it scrolls the
                // list.
                Prefab.GetComponent<UIDragScrollView>().scrollView = pMobPanel.GetComponent<UIScrollView>();
                Prefab.transform.parent     = _listGridMob.transform;
                // Reset after reparenting, because assigning transform.parent keeps the world
                // scale and would leave a scale relative to the grid.
                Prefab.transform.localScale = Vector3.one;

                EventDelegate eventDelegate = new EventDelegate();
                // Binds by method name through reflection, so renaming OnMobBtnClick breaks every
                // mob button without a compile error.
                eventDelegate.Set(this, "OnMobBtnClick");
                Prefab.GetComponent<UIButton>().onClick.Add(eventDelegate);
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = prefab.name;
                // The handler reads this object name, so it must equal the prefab name used for
                // loading.
                Prefab.name = prefab.name;
            }
        }

        _listGridAni = pAniPanel.GetComponentInChildren<UIGrid>();
        SetAni();

        _listGridEffect = pEffectPanel.GetComponentInChildren<UIGrid>();

        foreach ( object item in Resources.LoadAll("Effect") )
        {
            GameObject prefab = item as GameObject;
            if ( prefab )
            {
                GameObject Prefab = Instantiate(Resources.Load("UI/EffectItem")) as GameObject;
                Prefab.GetComponent<UIDragScrollView>().scrollView = pEffectPanel.GetComponent<UIScrollView>();
                Prefab.transform.parent     = _listGridEffect.transform;
                Prefab.transform.localScale = Vector3.one;

                EventDelegate eventDelegate = new EventDelegate();
                eventDelegate.Set(this, "OnEffectBtnClick");
                Prefab.GetComponent<UIButton>().onClick.Add(eventDelegate);
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = prefab.name;
                Prefab.name = prefab.name;
            }
        }

        _listGridD = pDPanel.GetComponentInChildren<UIGrid>();
        SetDummey();

        // Waits a frame so the newly created buttons are in the hierarchy before the grids lay
        // them out and the panels redraw.
        yield return new WaitForEndOfFrame();

        _listGridMob.Reposition();
        pMobPanel.Refresh();

        _listGridAni.Reposition();
        pAniPanel.Refresh();

        _listGridEffect.Reposition();
        pEffectPanel.Refresh();

        _listGridD.Reposition();
        pDPanel.Refresh();

        yield return new WaitForEndOfFrame();

    }

    public void OnSeppdClick()
    {
        // Maps the slider's 0 to 1 value to a time scale of 0.5 to 1.5; a value of 0.5 gives
        // normal speed 1.0, which the label then shows.
        Time.timeScale  = UIProgressBar.current.value + 0.5f;
        szSpeed.text    = Time.timeScale.ToString();
    }

    public void OnBtnClick()
    {
        // Only the button named ReplayBtn acts; it replays the order stored in eOrder on the
        // current mob.
        if ( UIButton.current.name.Equals("ReplayBtn") )
        {
            if ( Mob == null )
                return;

            Anim anim = Mob.GetComponentInChildren<Anim>();
            if ( anim == null )
                return;

            anim.ToolPlayOrder(eOrder);
        }
    }

    /// <summary>
    /// Loads the mob named on the clicked button from the mob asset bundle and places it at the
    /// center object.
    /// </summary>
    public void OnMobBtnClick()
    {
        if ( UIButton.current.name.Equals(string.Empty) )
            return;

        // The previous mob is destroyed before loading, so a failed load leaves Mob empty and the
        // later handlers return early.
        Destroy(Mob);

        Mob = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle( EUtil.AssetBundleData.mob, UIButton.current.name );
        if ( !Mob ) return;

        Mob.name = UIButton.current.name;
        // Needs a scene object named center; GameObject.Find returns null when none exists, and
        // reading its transform then throws.
        Mob.transform.parent        = GameObject.Find("center").transform;
        Mob.transform.localPosition = Vector3.zero;
        Mob.transform.localScale    = Vector3.one;

        Anim anim = Mob.GetComponentInChildren<Anim>();
        // The Anim on a child is initialised with the Body on the mob's root.
        if ( anim )
            anim.Init( Mob.GetComponent<Body>() );

        Transform shadow = Mob.transform.FindChild("shadow");
        if ( shadow )
            DestroyImmediate( shadow.gameObject );
    }

    /// <summary>
    /// Creates nine fixed buttons whose names are the exact strings OnAniBtnClick compares against,
    /// so changing a name here means changing it there too.
    /// </summary>
    void SetAni()
    {
        for ( int i = 0; i < 9; ++i )
        {
            GameObject Prefab = Instantiate(Resources.Load("UI/EffectToolItem")) as GameObject;
            Prefab.GetComponent<UIDragScrollView>().scrollView = pAniPanel.GetComponent<UIScrollView>();
            Prefab.transform.parent     = _listGridAni.transform;
            Prefab.transform.localScale = Vector3.one;

            EventDelegate eventDelegate = new EventDelegate();
            eventDelegate.Set(this, "OnAniBtnClick");
            Prefab.GetComponent<UIButton>().onClick.Add(eventDelegate);

            switch ( i )
            {
            case 0 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Die";
                Prefab.name = "Die";
                break;
            case 1 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Hit";
                Prefab.name = "Hit";
                break;
            case 2 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Move";
                Prefab.name = "Move";
                break;
            case 3 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Stand";
                Prefab.name = "Stand";
                break;
            case 4 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Action";
                Prefab.name = "Action";
                break;
            case 5 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Skill0";
                Prefab.name = "Skill0";
                break;
            case 6 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Skill1";
                Prefab.name = "Skill1";
                break;
            case 7 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Attack";
                Prefab.name = "Attack";
                break;
            case 8 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "Defense";
                Prefab.name = "Defense";
                break;
            }
        }
    }

    /// <summary>
    /// Creates five attachment-point buttons whose names are strings DummeyCheck maps to Body dummy
    /// transforms; for example, DTop maps to effect_dummy_02.
    /// </summary>
    void SetDummey()
    {
        for ( int i = 0; i < 5; ++i )
        {
            GameObject Prefab = Instantiate(Resources.Load("UI/EffectToolItem")) as GameObject;
            Prefab.GetComponent<UIDragScrollView>().scrollView = pDPanel.GetComponent<UIScrollView>();
            Prefab.transform.parent     = _listGridD.transform;
            Prefab.transform.localScale = Vector3.one;

            EventDelegate eventDelegate = new EventDelegate();
            eventDelegate.Set(this, "OnDBtnClick");
            Prefab.GetComponent<UIButton>().onClick.Add(eventDelegate);

            switch ( i )
            {
            case 0 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "DTop";
                Prefab.name = "DTop";
                break;
            case 1 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "DMiddle";
                Prefab.name = "DMiddle";
                break;
            case 2 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "DBotton";
                Prefab.name = "DBotton";
                break;
            case 3 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "DBottonNon";
                Prefab.name = "DBottonNon";
                break;
            case 4 :
                Prefab.transform.FindChild("Label").GetComponent<UILabel>().text = "DMiddleNon";
                Prefab.name = "DMiddleNon";
                break;
            }
        }
    }

    /// <summary>
    /// Plays the order matching the clicked button on the mob's Anim and remembers it for replay.
    /// Action maps to DashAction, and Skill0 and Skill1 map to the ToolSkill orders. A name that
    /// matches no branch plays nothing and leaves eOrder unchanged.
    /// </summary>
    public void OnAniBtnClick()
    {
        if ( Mob == null )
            return;

        Anim anim = Mob.GetComponentInChildren<Anim>();
        if ( anim == null )
            return;

        if ( UIButton.current.name.Equals("Die") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Die);
            eOrder = EUtil.EOrderType.Die;
        }
        else if ( UIButton.current.name.Equals("Hit") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Hit);
            eOrder = EUtil.EOrderType.Hit;
        }
        else if ( UIButton.current.name.Equals("Move") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Move);
            eOrder = EUtil.EOrderType.Move;
        }
        else if ( UIButton.current.name.Equals("Stand") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Stand);
            eOrder = EUtil.EOrderType.Stand;
        }
        else if ( UIButton.current.name.Equals("Action") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.DashAction);
            eOrder = EUtil.EOrderType.DashAction;
        }
        else if ( UIButton.current.name.Equals("Skill0") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.ToolSkill0);
            eOrder = EUtil.EOrderType.ToolSkill0;
        }
        else if ( UIButton.current.name.Equals("Skill1") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.ToolSkill1);
            eOrder = EUtil.EOrderType.ToolSkill1;
        }
        else if ( UIButton.current.name.Equals("Attack") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Attack);
            eOrder = EUtil.EOrderType.Attack;
        }
        else if ( UIButton.current.name.Equals("Defense") )
        {
            anim.ToolPlayOrder(EUtil.EOrderType.Defense);
            eOrder = EUtil.EOrderType.Defense;
        }
    }

    public void OnEffectBtnClick()
    {
        if ( UIButton.current.name.Equals(string.Empty) )
            return;

        // Only records the choice; nothing spawns until SetEffect runs.
        strEffect = UIButton.current.name;
    }

    public void OnDBtnClick()
    {
        if ( UIButton.current.name.Equals(string.Empty) )
            return;

        strSelectDummey = UIButton.current.name;
    }

    /// <summary>
    /// Spawns the selected prefab from Resources/Effect at the chosen dummy. It returns early when
    /// nothing is selected, while a previous effect still exists, or when the prefab fails to load.
    /// </summary>
    public void SetEffect()
    {
        if ( strEffect == null )
            return;

        if ( strEffect.Equals(string.Empty) )
            return;

        if ( Effect )
            return;

        Effect = Instantiate( Resources.Load("Effect/" + strEffect) ) as GameObject;
        if ( !Effect )
            return;

        Effect.name                     = strEffect;
        // DummeyCheck runs again for the projectile and line setups below, each time resolving the
        // same transform from strSelectDummey.
        Effect.transform.parent         = DummeyCheck();
        Effect.transform.localPosition  = Vector3.zero;
        Effect.transform.localScale     = Vector3.one;
        Projectile proj = Effect.GetComponent<Projectile>();
        // Projectile and line effects are set up only when a mob exists; each gets the mob's Body
        // first and the _target Body second.
        if ( proj && Mob )
            proj.ToolInit( Mob.GetComponent<Body>(), _target.GetComponent<Body>(), DummeyCheck() );

        LineEffect line = Effect.GetComponentInChildren<LineEffect>();
        if ( line && Mob )
            line.Init( Mob.GetComponent<Body>(), _target.GetComponent<Body>(), DummeyCheck() );

        // Adds a DeleteTime with a 2-second m_fLifeTime only when the prefab has none, keeping any
        // lifetime the prefab already sets.
        if ( !Effect.GetComponent<DeleteTime>() )
        {
            Effect.AddComponent<DeleteTime>();
            Effect.GetComponent<DeleteTime>().m_fLifeTime = 2.0f;
        }
    }

    /// <summary>
    /// Maps strSelectDummey to one of the mob Body's dummy transforms; for example, DBotton gives
    /// effect_dummy_00. With no mob, no Body, or a name that matches no branch, including the
    /// initial empty value, it returns the center object's transform.
    /// </summary>
    Transform DummeyCheck()
    {
        if ( Mob == null )
            return GameObject.Find("center").transform;

        if ( !Mob.GetComponent<Body>() )
            return GameObject.Find("center").transform;

        if ( strSelectDummey.Equals("DTop") )
            return Mob.GetComponent<Body>().effect_dummy_02;

        if ( strSelectDummey.Equals("DMiddle") )
            return Mob.GetComponent<Body>().effect_dummy_01;

        if ( strSelectDummey.Equals("DBotton") )
            return Mob.GetComponent<Body>().effect_dummy_00;

        if ( strSelectDummey.Equals("DBottonNon") )
            return Mob.GetComponent<Body>().effect_dummy_non;

        if ( strSelectDummey.Equals("DMiddleNon") )
            return Mob.GetComponent<Body>().effect_dummy_trail;

        if ( strSelectDummey.Equals("DHeadNon") )
            return Mob.GetComponent<Body>().effect_dummy_top;

        if ( strSelectDummey.Equals("DZoroPointNon") )
            return Mob.GetComponent<Body>().effect_dummy_Defense;

        if ( strSelectDummey.Equals("DRWep") )
            return Mob.GetComponent<Body>().effect_dummy_Rwep00;

        if ( strSelectDummey.Equals("DLWep") )
            return Mob.GetComponent<Body>().effect_dummy_Lwep00;

        if ( strSelectDummey.Equals("Dmouth") )
            return Mob.GetComponent<Body>().effect_dummy_mouth00;

        if ( strSelectDummey.Equals("DRhand") )
            return Mob.GetComponent<Body>().effect_dummy_Rhand00;

        if ( strSelectDummey.Equals("DLhand") )
            return Mob.GetComponent<Body>().effect_dummy_Lhand00;

        if ( strSelectDummey.Equals("DRfoot") )
            return Mob.GetComponent<Body>().effect_dummy_Rfoot00;

        if ( strSelectDummey.Equals("DLfoot") )
            return Mob.GetComponent<Body>().effect_dummy_Lfoot00;

        return GameObject.Find("center").transform;
    }

}
