/*
 * Each instance is one combatant in a turn-based battle, either a hero or a mob. The setup methods
 * add and initialise State and Calculator components and the Anim controller found under
 * resourceBody, apply position bonuses to the stats, and scale and retexture the model. Action
 * methods check the turn flag and Anim readiness before issuing orders, and FixedUpdate drives
 * dash movement toward targetPos until arrival switches to the strike order. Hit, buff and death
 * methods apply damage through Calculator, keep buff state and effect objects keyed by image
 * index, and on death fade the meshes before notifying the managers and destroying the object. For
 * PvP, MakeActionCommand rolls the buff chances and packs per-target damage into an ActionCommand,
 * storing the rolled flags that SetAttackBuffHit and SetAddBuffHit later consume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StansAssets.Animation;
using UnityEngine;
using EUtil;

/// <summary>
/// Sits on the root object of a combatant. The Anim component and the model live under
/// resourceBody, while State and Calculator are added to this same object during setup.
/// </summary>
public class Body : MonoBehaviour
{
    #region property
    /// <summary>
    /// True for the player's side. It is set by Setup or DummySetup and decides dash direction,
    /// fade time, HUD button handling and effect rotation.
    /// </summary>
    private bool _hero;
    /// <summary>
    /// Bodies struck by the current action. Its count multiplies the hit-event limit in
    /// IncreaseAttackEvent, and its first entry is the dash destination.
    /// </summary>
    private List<Body> _targetList;
    /// <summary>
    /// Bodies that receive the secondary (add) buff pair. SetAddBuffHit clears it after every
    /// checked roll.
    /// </summary>
    private List<Body> _addBuffTargetList;
    private bool _isLeader;
    private bool _isDie;
    /// <summary>
    /// Set only by FinishDieMeshFade when the death completes, just before the object is destroyed.
    /// </summary>
    private bool _isRealDie;
    private bool _IsBeforeDie;
    private Anim _animCtrl;
    private State _state;
    private Calculator _cal;
    /// <summary>
    /// Battle slot. Setup uses the slot value minus one as the position-advantage index, and SetDie
    /// maps it to a HUD button.
    /// </summary>
    private MobSlot _eSlotNum;
    public int Spawn_Index;
    private int _MobAccountID;
    private bool _bBattleReady;
    private bool _bRunReady;
    /// <summary>
    /// Dash destination filled by SetDashAttack or SetDashSkill and followed by FixedUpdate each
    /// physics step.
    /// </summary>
    private Vector3 targetPos;
    private bool _IsBoss;
    private bool _MyTurn;
    private bool _MyOneOrder;
    private bool _isManualSelectTarget;
    private bool _MyOrdering;
    private bool _isAversion;
    private bool _isUseHitTakeGold;
    /// <summary>
    /// Buff effect objects keyed by effect image index, so each index has at most one entry. It is
    /// created only in Setup and DummySetup; UISetup bodies have no dictionary.
    /// </summary>
    private IDictionary<int, GameObject> buffEffects;
    /// <summary>
    /// Euler angles applied as local rotation to buff effects on non-heroes. Exposed read-only
    /// through Rot.
    /// </summary>
    private Vector3 vRot = new Vector3(0f, 1f, 0f);
    
    public bool Hero
    {
        get { return _hero; }
        set { _hero = value; }
    }
    public List<Body> TargetList
    {
        get { return _targetList; }
        set { _targetList = value; }
    }
    public List<Body> AddBuffTargetList
    {
        get { return _addBuffTargetList; }
        set { _addBuffTargetList = value; }
    }

    public bool IsLeader
    {
        get { return _isLeader; }
        set { _isLeader = value; }
    }
    public bool IsDie
    {
        get { return _isDie; }
        set { _isDie = value; }
    }
    public bool IsRealDie
    {
        get { return _isRealDie; }
        set { _isRealDie = value; }
    }

    public bool IsBeforeDie
    {
        get { return _IsBeforeDie; }
        set { _IsBeforeDie = value; }
    }
    public Transform resourceBody;
    public Anim AnimCtrl
    {
        get { return _animCtrl; }
        set { _animCtrl = value; }
    }
    public State Stat
    {
        get { return _state; }
        set { _state = value; }
    }
    public Calculator Cal
    {
        get { return _cal; }
        set { _cal = value; }
    }

    public MobSlot eSlotNum
    {
        get { return _eSlotNum; }
        set { _eSlotNum = value; }
    }
    public int MobAccountID
    {
        get { return _MobAccountID; }
        set { _MobAccountID = value; }
    }
    public Vector3 Rot
    {
        get { return vRot; }
    }
    /// <summary>
    /// World position captured at the start of SetDashAttack and SetDashSkill.
    /// </summary>
    private Vector3 _dashOriginPos = Vector3.zero;
    public Vector3 DashOriginPos
    {
        get { return _dashOriginPos; }
        set { _dashOriginPos = value; }
    }
    public bool bBattleReady
    {
        get { return _bBattleReady; }
        set { _bBattleReady = value; }
    }
    public bool bRunReady
    {
        get { return _bRunReady; }
        set { _bRunReady = value; }
    }

    public bool IsBoss
    {
        get { return _IsBoss; }
        set { _IsBoss = value; }
    }

    public bool MyTurn
    {
        get { return _MyTurn; }
        set { _MyTurn = value; }
    }

    public bool MyOneOrder
    {
        get { return _MyOneOrder; }
        set { _MyOneOrder = value; }
    }

    public bool IsManualSelectTarget
    {
        get { return _isManualSelectTarget; }
        set { _isManualSelectTarget = value; }
    }
    
    /// <summary>
    /// True for 0.3 seconds after SetOrdering; there is no setter.
    /// </summary>
    public bool MyOrdering
    {
        get {return _MyOrdering;}
    }

    /// <summary>
    /// Stays -1 unless Setup assigns a team; UISetup and DummySetup leave it unchanged.
    /// </summary>
    private int _myTeam = -1;
    public int MyTeam
    {
        get { return _myTeam; }
    }
    /// <summary>
    /// Stays -1 unless Setup assigns a deck.
    /// </summary>
    private int _myDeck = -1;
    public int MyDeck
    {
        get { return _myDeck; }
    }
    
    public bool IsAversion
    {
    	get {return _isAversion;}
    	set {_isAversion = value;}
    }
    
    public bool IsUseHitTakeGold
    {
        get {return _isUseHitTakeGold;}
        set {_isUseHitTakeGold = value;}
    }

    #endregion

    #region flags

    /// <summary>
    /// Last DieState passed to SetDie; this class only stores it.
    /// </summary>
    private DieState dState;

    #endregion

    #region eventvariables

    private GameObject _teleportEffect1;
    public GameObject TeleportEffect1
    {
        get { return _teleportEffect1; }
        set { _teleportEffect1 = value; }
    }

    private GameObject _teleportEffect2;
    public GameObject TeleportEffect2
    {
        get { return _teleportEffect2; }
        set { _teleportEffect2 = value; }
    }

    private GameObject _dashTrailEffect;
    public GameObject DashTrailEffect
    {
        get { return _dashTrailEffect; }
        set { _dashTrailEffect = value; }
    }

    private int _RepeatCount = 1;
    public int RepeatCount
    {
        get { return _RepeatCount; }
        set { _RepeatCount = value; }
    }

    private float ReadySpeed = 3f;
    /// <summary>
    /// Dash speed in units per second used by FixedUpdate; boss raids multiply it by 4.
    /// </summary>
    private float DashSpeed = 50f;
    

    private bool _IsDefense;
    public bool IsDefense
    {
        get { return _IsDefense; }
        set { _IsDefense = value; }
    }

    private SkillModeType _SkillMode;
    public SkillModeType SkillMode
    {
        get { return _SkillMode; }
        set { _SkillMode = value; }
    }
    
    private GameObject _MySpTrigger;
    public GameObject MySpTrigger
    {
        get { return _MySpTrigger; }
        set { _MySpTrigger = value; }
    }

    /// <summary>
    /// Hit animation events fired by this body as an attacker. IncreaseAttackEvent raises it on
    /// each hit and resets it to zero when the last event is reached.
    /// </summary>
    private int nAttackedEventCount;
    public int AttackedEventCount
    {
        get { return nAttackedEventCount; }
        set { nAttackedEventCount = value; }
    }
    #endregion

    #region diemesh
    public Transform effect_dummy_non;//이펙트 붙일 대상
    public Transform effect_dummy_trail;//대쉬 트레일렌더러 붙일 대상
    public Transform effect_dummy_00;//이펙트 붙일 대상
    public Transform effect_dummy_01;//이펙트 붙일 대상
    public Transform effect_dummy_02;//이펙트 붙일 대상
    public Transform effect_dummy_top;//이펙트 붙일 대상
    public Transform effect_dummy_Defense;//이펙트 붙일 대상
    public Transform effect_dummy_Rwep00;//이펙트 붙일 대상
    public Transform effect_dummy_Lwep00;//이펙트 붙일 대상
    public Transform effect_dummy_mouth00;//이펙트 붙일 대상
    public Transform effect_dummy_Rhand00;//이펙트 붙일 대상
    public Transform effect_dummy_Lhand00;//이펙트 붙일 대상

    public Transform effect_dummy_Rfoot00;
    public Transform effect_dummy_Lfoot00;
    public Transform effect_dummy_boss;

    /// <summary>
    /// When assigned, scaled together with resourceBody in ChangeSize.
    /// </summary>
    public Transform shadow;

    /// <summary>
    /// Game objects of the collected skinned and plain mesh renderers. It is filled by
    /// SettingPlayShaderMesh, faded on death and toggled by SetVisible. Delete sets it to null,
    /// after which those methods do nothing.
    /// </summary>
    private List<GameObject> AlphaMeshList = new List<GameObject>();
    private Vector3 vDieEffectPos = Vector3.zero;
    #endregion
    #region public

    /// <summary>
    /// Display-only setup outside battle. It creates no buff dictionary, target lists, rigidbody or
    /// default effects and leaves deck and team at -1. The body is turned 180 degrees on Y and
    /// reset to unit scale before MobSettingChange sizes it in UI mode.
    /// </summary>
    public void UISetup(bool isUI, MobSlot eNum, MobData.MobInfo mobInfo, int Level, bool isHeight = true)
    {
        if (shadow != null)
        {
            shadow = transform.FindChild("shadow");
        }
        _eSlotNum = eNum;
        // MobSettingChange reads _state.MyData, so State must be initialised before it runs.
        _state = gameObject.AddComponent<State>();
        _state.Init(this, mobInfo, Level);
        _cal = gameObject.AddComponent<Calculator>();
        _cal.Init(this);
        // The Anim component is taken from the model child rather than this object, and a missing
        // one is tolerated here.
        _animCtrl = resourceBody.gameObject.GetComponent<Anim>();
        if (_animCtrl)
        {
            _animCtrl.Init(this);
        }

        transform.localRotation = Quaternion.Euler(0, 180, 0);
        transform.localScale = Vector3.one;

        MobSettingChange(isUI, isHeight);
    }

    /// <summary>
    /// Full battle setup. The position advantage changes mobInfo before State.Init receives it, so
    /// the bonus is baked into the stored data. MobSettingChange needs State, and the target lists
    /// are created last.
    /// </summary>
    public void Setup(int deck, int team, MobSlot eNum, MobData.MobInfo mobInfo, int Level,
        int MobAccountID = -1, bool isHero = false, List<int> buffs = null)
    {
        if (shadow != null)
        {
            shadow = transform.FindChild("shadow");
        }

        buffEffects = new SortedDictionary<int, GameObject>();

        _myDeck = deck;
        _myTeam = team;

        _MobAccountID = MobAccountID;
        _eSlotNum = eNum;
        // The slot value minus one indexes the advantage table. Heroes wrap it modulo 4, so a slot
        // value of 6 gives 5 % 4 = 1.
        int posIndex = (int)_eSlotNum - 1;
        if (isHero)
            posIndex %= 4;

        // Position bonuses apply only in PvP and tournament battles, or to any hero.
        if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.Pvp ||
            SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.Tournament ||
            isHero)
        {
            AdvantageSetMobInfoAtPosition(posIndex, ref mobInfo);
        }

        _state = gameObject.AddComponent<State>();
        _state.Init(this, mobInfo, Level, buffs);

        _cal = gameObject.AddComponent<Calculator>();
        _cal.Init(this);

        _animCtrl = resourceBody.gameObject.GetComponent<Anim>();
        if (_animCtrl)
        {
            _animCtrl.Init(this);
        }

        // Non-heroes keep whatever Rigidbody the prefab has, with rotation unfrozen, and start in
        // the Stand order. Heroes get a new Rigidbody with frozen rotation.
        if (!isHero)
        {
            if (GetComponent<Rigidbody>())
            {
                GetComponent<Rigidbody>().freezeRotation = false;
            }
            SetStand();
        }
        else
        {
            // FixedUpdate returns at once when no Rigidbody exists, so this component is what lets
            // a hero dash. A non-hero dashes only if its prefab already carries one.
            gameObject.AddComponent<Rigidbody>();
            if (GetComponent<Rigidbody>())
            {
                GetComponent<Rigidbody>().freezeRotation = true;
            }
        }

        _hero = isHero;
        MobSettingChange();
        SetDefaultEffect();
        _targetList = new List<Body>();
        _addBuffTargetList = new List<Body>();
    }
    
    /// <summary>
    /// Builds stats and the calculator without any visuals. The position advantage applies
    /// regardless of battle type, and Anim is fetched but not initialised. No rigidbody, texture,
    /// size or default effects are set.
    /// </summary>
    public void DummySetup(MobSlot eNum, MobData.MobInfo mobInfo, int Level, bool isHero = false, List<int> buffs = null)
    {
        buffEffects = new SortedDictionary<int, GameObject>();

        _eSlotNum = eNum;
        AdvantageSetMobInfoAtPosition((int)_eSlotNum - 1, ref mobInfo);

        _state = gameObject.AddComponent<State>();
        _state.Init(this, mobInfo, Level, buffs);
        _cal = gameObject.AddComponent<Calculator>();
        _cal.Init(this);
        _animCtrl = _animCtrl = resourceBody.gameObject.GetComponent<Anim>();

        _hero = isHero;
        _targetList = new List<Body>();
        _addBuffTargetList = new List<Body>();
    }

    /// <summary>
    /// Clears and releases the mesh and target lists, then deletes the calculator.
    /// FinishDieMeshFade calls it right before destroying the object.
    /// </summary>
    public void Delete()
    {
        if (AlphaMeshList != null)
        {
            AlphaMeshList.Clear();
            AlphaMeshList = null;
        }

        if (_addBuffTargetList != null)
        {
            _addBuffTargetList.Clear();
            _addBuffTargetList = null;
        }
        if (_targetList != null)
        {
            _targetList.Clear();
            _targetList = null;
        }
        _cal.Delete();
    }



    /// <summary>
    /// Skinned meshes are gathered from the whole hierarchy, but plain meshes only from under
    /// resourceBody. The list is appended to without being cleared first.
    /// </summary>
    public void SettingPlayShaderMesh()
    {
        SkinnedMeshRenderer[] ListChildSkinMesh = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer ListComponent in ListChildSkinMesh)
        {
            AlphaMeshList.Add(ListComponent.gameObject);
        }

        MeshRenderer[] ListMeshRenderer = resourceBody.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer ListComponent in ListMeshRenderer)
        {
            AlphaMeshList.Add(ListComponent.gameObject);
        }
    }

    /// <summary>
    /// The ratio of current skill points to a skill's MP cost picks the level, and skill 1 is
    /// tested before skill 0 so the higher level wins. Example: with 60 points, skill 1 costing 80
    /// gives 0.75 and fails, while skill 0 costing 40 gives 1.5 and returns OneFull. A skill count
    /// other than one or two returns None.
    /// </summary>
    public SkillFireLevel GetSkillFire()
    {
        MobData.MobInfo _data = _state.MyData;
        if (_data.SkillTotalCnt == 2)
        {
            float _skillPoint = _state.SkillPoint / _state.SkillData1.MPConsume;
            if (_skillPoint >= 1)
                return SkillFireLevel.TwoFull;
            _skillPoint = _state.SkillPoint / _state.SkillData0.MPConsume;
            if (_skillPoint >= 1)
                return SkillFireLevel.OneFull;
        }
        else if (_state.MyData.SkillTotalCnt == 1)
        {
            float _skillPoint = _state.SkillPoint / _state.SkillData0.MPConsume;
            if (_skillPoint >= 1)
                return SkillFireLevel.OneFull;
        }
        return SkillFireLevel.None;
    }

    private bool _isAlpha;
    public bool IsAlpha
    {
        get { return _isAlpha; }
    }

    /// <summary>
    /// In battle the model is raised by Height times size; Height 0.8 and size 1.5 lift it to y
    /// 1.2. In UI mode any positive size sets y to 0.5. Bosses get double scale on both model and
    /// shadow, so size 1.5 becomes 3.
    /// </summary>
    public void ChangeSize(float size, bool isUI = false, bool isHeight = true)
    {
        if (!isUI)
        {
            if (isHeight)
                resourceBody.transform.localPosition = new Vector3(0, (_state.MyData.Height * size), 0);
        }
        else
        {
            if (size > 0)
                resourceBody.transform.localPosition = new Vector3(0, 0.5f, 0);
        }

        if (_IsBoss)
        {
            resourceBody.transform.localScale = new Vector3(size * 2, size * 2, size * 2);
            if (shadow != null)
            {
                shadow.localScale = new Vector3(size * 2, size * 2, size * 2);
            }
        }
        else
        {
            resourceBody.transform.localScale = new Vector3(size, size, size);
            if (shadow != null)
            {
                shadow.localScale = new Vector3(size, size, size);
            }
        }
    }

    /// <summary>
    /// Collects the fade meshes and applies the data size first. Then it loads the texture named
    /// imageName, underscore, Texture from the mob asset bundle. When the load returns null the
    /// method stops and the renderers keep their current texture.
    /// </summary>
    private void MobSettingChange(bool isUI = false, bool isHeight = true)
    {
        SettingPlayShaderMesh();
        MobData.MobInfo _data = _state.MyData;
        ChangeSize(_data.Size, isUI, isHeight);

        string mobTexture = string.Empty;
        if (_state.MyData.Texture != -1)
            mobTexture = _state.MyData.imageName + "_" + _state.MyData.Texture;

        Texture texture = null;
        if (CFunc.isTestLog)
        {
            Debug.Log("TEXTURE: " + mobTexture);
        }
        texture = texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(AssetBundleData.mob, mobTexture);
        if (texture == null)
            return;

        // Assigning through .material gives each renderer its own material instance, so the shared
        // material asset is left unchanged.
        SkinnedMeshRenderer[] childAlphaSkinMesh = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (childAlphaSkinMesh.Length > 0)
        {
            foreach (SkinnedMeshRenderer component in childAlphaSkinMesh)
            {
                if (texture)
                    component.material.mainTexture = texture;
            }
        }

        // Plain meshes are searched only under resourceBody, matching SettingPlayShaderMesh.
        MeshRenderer[] childAlphaMeshRenderer = resourceBody.GetComponentsInChildren<MeshRenderer>();
        if (childAlphaMeshRenderer.Length > 0)
        {
            foreach (MeshRenderer component in childAlphaMeshRenderer)
            {
                if (texture)
                    component.material.mainTexture = texture;
            }
        }

    }

    void Update()
    {

    }

    /// <summary>
    /// Squared distance to targetPos from the previous physics step. Each dash start resets it to
    /// infinity.
    /// </summary>
    private float lastSqrMag;
    /// <summary>
    /// Stop distance along z. Heroes stop this far short on the negative side of the target and
    /// others on the positive side.
    /// </summary>
    private const float _Gap = 2.5f;

    /// <summary>
    /// Only in battle mode with a Rigidbody, and only during the two dash-move orders, does this
    /// steer the body by setting velocity toward targetPos every physics step.
    /// </summary>
    void FixedUpdate()
    {
        // 물리 연산
        if (GetComponent<Rigidbody>() == null)
            return;
        if (CFunc.eGameMode == GameMode.Battle)
        {
            if (_animCtrl)
            {
                if (_animCtrl.eOrder == EOrderType.DashAttackMove
                    || _animCtrl.eOrder == EOrderType.DashSkillMove)
                {
                    float dashSpeed = DashSpeed;
                    if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.BossRaid)
                        dashSpeed *= 4f;

                    // Velocity is the unit direction times speed. At 50 units per second and a
                    // 0.02 s physics step the body covers about 1 unit per step, or about 4 in
                    // boss raids.
                    Vector3 vDir = (targetPos - transform.position).normalized * dashSpeed;
                    GetComponent<Rigidbody>().velocity = vDir;
                    float currSqrMag = (targetPos - transform.position).sqrMagnitude;
                    // Arrival is reached once the distance no longer shrinks by more than one
                    // squared unit, including after an overshoot. Example: last 9.0 and now 8.5
                    // gives 8.5 + 1 >= 9, so the move order switches to its strike order and
                    // velocity is zeroed.
                    if (currSqrMag + 1 >= lastSqrMag)
                    {
                        switch (_animCtrl.eOrder)
                        {
                            case EOrderType.DashAttackMove:
                                if (_animCtrl)
                                    _animCtrl.PlayOrder(EOrderType.DashAttack);
                                break;
                            case EOrderType.DashSkillMove:
                                if (_animCtrl)
                                    _animCtrl.PlayOrder(EOrderType.DashSkill);
                                break;
                        }
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                    }
                    // Stored on every dash step, including the arrival step.
                    lastSqrMag = currSqrMag;
                }
            }
        }
    }

    /// <summary>
    /// Fades each collected mesh to zero alpha with iTween, over 0.5 s for mobs and 0.7 s for
    /// heroes. Only the last tween carries the completion callback, so FinishDieMeshFade runs once,
    /// and an empty list starts no tween and so no callback. iTween finds the callback by its name
    /// string on this object, so renaming FinishDieMeshFade breaks the link.
    /// </summary>
    protected void DieStateMeshFade()
    {
        if (AlphaMeshList != null)
        {
            for (int i = 0; i < AlphaMeshList.Count; i++)
            {
                Hashtable hash = new Hashtable();
                hash.Add("alpha", 0f);
                if (!_hero)
                    hash.Add("time", 0.5f);
                else
                    hash.Add("time", 0.7f);

                if (i == AlphaMeshList.Count - 1)
                {
                    hash.Add("oncomplete", "FinishDieMeshFade");
                    hash.Add("oncompletetarget", gameObject);
                }
                iTween.FadeTo(AlphaMeshList[i], hash);
            }
        }
    }
    
    /// <summary>
    /// Ends a death and does nothing when no battle is playing. In a boss raid a dying non-hero
    /// ends the raid and returns without Delete or Destroy. Otherwise the UI and mob manager are
    /// informed, then the body cleans up and destroys itself.
    /// </summary>
    protected void FinishDieMeshFade()
    {
        if (!SingletonMono<Managers>.I.Battle.IsPlayingBattle)
            return;

        _isRealDie = true;

        if (!_hero)
        {
            if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.BossRaid)
            {
                SingletonMono<Managers>.I.BossRaid.EndPlayBossRaid();
                return;
            }
            else
            {
                if (UIBattleInfo.GetActive()) UIBattleInfo.GetInst().OnDieMonster(this);
                SingletonMono<Managers>.I.Mob.OneDeleteNowBattleEnemy(this);
            }
        }
        else
        {
            if (UIBattleInfo.GetActive()) UIBattleInfo.GetInst().OnDieMonster(this);
            SingletonMono<Managers>.I.Mob.OneDeleteNowBattleHero();
        }

        Delete();
        Destroy(gameObject);
    }

    #endregion

    #region function_normal
    /// <summary>
    /// Plays Stand when an Anim controller exists and always returns true.
    /// </summary>
    public bool SetStand()
    {
        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.Stand);
        }
        
        return true;
    }

    /// <summary>
    /// Counts one hit animation event on the attacker and reports whether it was the last one for
    /// this action. The limit is events per animation times the data repeat count times the number
    /// of targets, since every target receives every event. Example: 2 events, AttackCnt 3 and 2
    /// targets give 12, so the twelfth call returns true and resets the counter. A limit of zero
    /// resets the counter on every call and never reports last.
    /// </summary>
    private bool IncreaseAttackEvent(Body attacker)
    {
        attacker.AttackedEventCount += 1;

        int _maxAttackEventCnt = 0;
        if(attacker.SkillMode == SkillModeType.None)
            _maxAttackEventCnt = attacker.AnimCtrl.AttackEventCnt * attacker.Stat.MyData.AttackCnt;
        else
        {
            // Skill mode takes its animation type from CFunc rather than directly from SkillMode.
            // Any other type leaves the limit at zero.
            SkillModeType skillType = CFunc.GetPlaySkillAniType(attacker);
            if (skillType == SkillModeType.Skill00)
                _maxAttackEventCnt = attacker.AnimCtrl.Skill0EventCnt * attacker.Stat.MyData.Skill0Cnt;
            else if (skillType == SkillModeType.Skill01)
                _maxAttackEventCnt = attacker.AnimCtrl.Skill1EventCnt * attacker.Stat.MyData.Skill1Cnt;
        }

        if (_maxAttackEventCnt > 0)
        {
            if (_maxAttackEventCnt * attacker.TargetList.Count <= attacker.AttackedEventCount)
            {
                attacker.AttackedEventCount = 0;
                return true;
            }
        }
        else
            attacker.AttackedEventCount = 0;


        return false;
    }

    /// <param name="isLast">공격 이벤트가 마지막인지 아닌지 여부</param>
    public bool SetHit(Body attacker, out bool isLast)
    {
        if (CFunc.isTestLog)
        {
            Debug.Log("BODY AND ATTACKER: " + gameObject.name + " - " + attacker.gameObject.name);
        }

        isLast = IncreaseAttackEvent(attacker);
        bool bResult = _cal.SetDamage(attacker, attacker.SkillMode);
        //스펠 파워 충전(Deal)
        if (attacker.SkillMode == SkillModeType.None)
            attacker.Cal.RandomSkillPoint(true, isLast);

        if (!bResult)
        {
            SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_M_Hit);

            if (_animCtrl)
            {
                if (IsDefense)
                {   
                    SetCommonDefenseHitEffect();
                }
                else
                {
                    SetCommonHitEffect(attacker);
                    // A raid boss shows the hit effect but returns before any Hit animation.
                    if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.BossRaid && IsBoss)
                        return true;
                    // Hit is not played while attacking, acting or using a skill, so those orders
                    // keep running.
                    if (_animCtrl.eMobState != EMobState.Attack &&
                        _animCtrl.eMobState != EMobState.Action &&
                        _animCtrl.eMobState != EMobState.Skill)
                    {
                        _animCtrl.PlayOrder(EOrderType.Hit);
                    }
                }
            }
        }
        else
        {   
            _animCtrl.PlayOrder(EOrderType.Miss);
        }
        
        return bResult;
    }

    /// <summary>
    /// Chooses the attacker's attack or skill data by SkillMode and applies its two buff indices:
    /// the add pair when isAddBuff is set, otherwise the attack pair. Returns false in tool mode or
    /// for an unmatched mode, and true otherwise even if no buff lands.
    /// </summary>
    public bool SetBuffHit(Body attacker, bool isAddBuff = false, bool isDummyTest = false)
    {
        // 1. 어떤 버프인가?
        // 2. 어떤 확률로 걸리는가?
        // 3. 몇 턴 유지되는가?
        if (CFunc.isToolMode)
            return false;

        SkillData.SkillInfo? skillBuffInfo = null;
        if (attacker.SkillMode == SkillModeType.None)
        {
            skillBuffInfo = attacker.Stat.AttackData;
        }
        else if (attacker.SkillMode == SkillModeType.Skill00)
        {
            skillBuffInfo = attacker.Stat.SkillData0;
        }
        else if (attacker.SkillMode == SkillModeType.Skill01)
        {
            skillBuffInfo = attacker.Stat.SkillData1;
        }
        
        if (!skillBuffInfo.HasValue)
            return false;
        
        if(isAddBuff)
        {
            SetBuffHit(skillBuffInfo.Value.AddBuffIndex1, attacker, isDummyTest);
            SetBuffHit(skillBuffInfo.Value.AddBuffIndex2, attacker, isDummyTest);
        }
        else
        {
            SetBuffHit(skillBuffInfo.Value.AttackBuffIndex1, attacker, isDummyTest);
            SetBuffHit(skillBuffInfo.Value.AttackBuffIndex2, attacker, isDummyTest);
        }

        return true;
    }

    /// <summary>
    /// Applies one buff by table index. An index of -1, an unknown index or an immune target leaves
    /// the body unchanged.
    /// </summary>
    public void SetBuffHit(int buffIndex, Body attacker, bool isDummyTest = false)
    {
        if (buffIndex == -1) return;
        
        BuffData.BuffInfo? buffInfo = BuffData.I.GetBuffInfo(buffIndex);
        if (buffInfo.HasValue)
        {
            if (SingletonMono<Managers>.I.Mob.IsImmunityBuffCheck(this, buffInfo.Value))
            {
                return;
            }
            
            State.BuffState buff = new State.BuffState();
            buff.Attacker = attacker;

            //발톱강타를 당하는 상태에서 발톱 강타 버프를 올리려고 그러네
            if (buffInfo.Value.BuffEffect == BuffEffect.Sticky &&
                SingletonMono<Managers>.I.Mob.IsHaveBuff(this, BuffEffect.Sticky))
            {
                //현재 걸려있는 지연 버프의 값을 구해와서 변경..
                int buffResultIndex = (int)buffInfo.Value.BuffAttType[0].AddValue;
                // The replacement buff's index is stored in the first AddValue of the incoming
                // Sticky buff. The current Sticky is removed so the replacement goes through the
                // normal comparison below.
                buffInfo = BuffData.I.GetBuffInfo(buffResultIndex);

                SingletonMono<Managers>.I.Mob.RemoveBuff(this, BuffEffect.Sticky, isDummyTest);
            }

            //이미 걸려있는 버프인지?
            //걸려 있다면 이 버프가 더 크거나 같다면 변경, 작다면 패스
            if (SingletonMono<Managers>.I.Mob.IsHaveBuff(this, buffInfo.Value.BuffEffect))
            {
                // Either magnitude being larger is enough to replace the existing buff: new (5,
                // 30) against old (20, 10) replaces it because 30 > 10. New (10, 0) against old
                // (20, 0) is neither larger nor equal, so the new buff is dropped.
                float tempBuff0 = Mathf.Abs(buffInfo.Value.BuffAttType[0].AddValue);
                float tempBuff1 = Mathf.Abs(buffInfo.Value.BuffAttType[1].AddValue);
                float buff0Value = Mathf.Abs(SingletonMono<Managers>.I.Mob.GetAddValueBuff(this, buffInfo.Value.BuffEffect, 0));
                float buff1Value = Mathf.Abs(SingletonMono<Managers>.I.Mob.GetAddValueBuff(this, buffInfo.Value.BuffEffect, 1));
                if (tempBuff0 > buff0Value || tempBuff1 > buff1Value)
                {
                    SingletonMono<Managers>.I.Mob.RemoveBuff(this, buffInfo.Value.BuffEffect, isDummyTest);
                }
                else if(tempBuff0 == buff0Value && tempBuff1 == buff1Value)
                {
                    SingletonMono<Managers>.I.Mob.RemoveBuff(this, buffInfo.Value.BuffEffect, isDummyTest);
                }
                else
                {
                    return;
                }
            }

            buff.buffData = buffInfo.Value;
            
            // Text, effect spawning, stun handling and HUD updates happen only outside dummy
            // tests.
            if (!isDummyTest)
            {
                //버프 문구
                if (buff.buffData.TurnCheck != BuffTurnCheckType.None)
                {
                    MobData.MobInfo attackerInfo = attacker.Stat.MyData;
                    MobData.MobInfo targetInfo = Stat.MyData;
                    string attackerName = LangData.Get(attackerInfo.Name);
                    string targetName = LangData.Get(targetInfo.Name);
                    string buffName = LangData.GetBuff(buff.buffData.Name);
                    
                    SingletonMono<Managers>.I.Msg.MstBuffText(attackerName, targetName, buffName, buff.buffData.BuffEffectKind);
                    AddBuffText(buffName, buff.buffData.BuffEffectKind);
                }

                // If a stored buff with the same image index already owns an effect object, no new
                // effect is spawned and this BuffState gets none.
                bool isSameBuff = false;
                for (int i = 0; i < _state.BuffStates.Count; i++)
                {
                    State.BuffState bufftemp = _state.BuffStates[i];
                    if (bufftemp == null)
                        continue;

                    if (bufftemp.buffData.ImageIndex == buff.buffData.ImageIndex)
                    {
                        if (bufftemp.effect)
                            isSameBuff = true;
                    }
                }

                if (!isSameBuff && buff.buffData.ImageIndex != -1)
                {
                    // The effect loads from Resources under Effect/ plus the table name and is
                    // parented to the key-point dummy. It is lowered by the mob height and raised
                    // 0.2, so Height 1.0 gives local y -0.8.
                    EffectData.EffectInfo? effectData = EffectData.I.GetEffect(buff.buffData.ImageIndex);
                    string[] effectname = { "Effect/", effectData.Value.EffectName };
                    GameObject buffEffect = (GameObject)Instantiate(Resources.Load(CFunc.SetString(effectname)));
                    if (!buffEffect) return;

                    // A newer effect object takes over the dictionary entry for its image index.
                    if (buffEffects.ContainsKey(buff.buffData.ImageIndex))
                    {
                        buffEffects[buff.buffData.ImageIndex] = buffEffect;
                    }
                    else
                    {
                        buffEffects.Add(buff.buffData.ImageIndex, buffEffect);
                    }

                    buffEffect.name = buff.buffData.ImageIndex.ToString();
                    buffEffect.transform.parent = CFunc.GetBodyDummy(this, effectData.Value.keyPoint);

                    buffEffect.transform.localPosition = Vector3.zero;
                    Vector3 vPos = Vector3.zero;
                    vPos.x = buffEffect.transform.localPosition.x;
                    vPos.y = buffEffect.transform.localPosition.y - Stat.MyData.Height;
                    vPos.z = buffEffect.transform.localPosition.z;
                    vPos.y += 0.2f;
                    buffEffect.transform.localPosition = vPos;

                    if (!Hero) buffEffect.transform.localRotation = Quaternion.Euler(vRot);

                    // Forward is set after the local rotation, so the effect ends up facing the
                    // same way as the body.
                    buffEffect.transform.forward = transform.forward;
                    CFunc.ReLocalScale(buffEffect, Stat.MyData.Size);
                    buff.effect = buffEffect;
                }
                else
                    buff.effect = null;
            }

            // Immediate buffs act at once and are kept only if TurnC is still below TurnCnt
            // afterwards. Other buffs are stored and wait for their turn check.
            if (buff.buffData.TurnCheck == BuffTurnCheckType.Immediately)
            {
                SingletonMono<Managers>.I.Mob.ActionBuffApply(this, buff, isDummyTest);
                if (buff.TurnC < buff.buffData.TurnCnt)
                    Stat.BuffStates.Add(buff);
            }
            else
            {
                Stat.BuffStates.Add(buff);
            }

            if (!isDummyTest)
            {
                //스턴이 걸렸을경우 갖고있는 턴을 제거한다, 버프가 부여되면서 턴이 무조건 오기 때문에 이쪽으로 옮김
                if (SingletonMono<Managers>.I.Mob.IsSturn(this))
                {
                    // With MyTurn set, every Set attack, skill or defence method returns false for
                    // this body. A stunned hero also has its select button disabled.
                    MyOneOrder = true;
                    MyTurn = true;
                    
                    if (Hero)
                    {
                        CFunc.GetHUDC().SelectBtnEnable(eSlotNum, false);
                    }
                }
            
                // The HUD buff cards refresh after every non-dummy buff application, whether or
                // not a stun resulted.
                CFunc.GetHUDC().CardBuffUpdate();
            }
        }
    }

    /// <summary>
    /// Starts a death. A non-buff kill shows the attacker's hit effect, and Die plays now or, if
    /// the body is mid-action, later through WaitDieCheckState. Heroes disable their HUD button
    /// with a remapped index: ONE to 1, TWO to 2, THREE to 0 and FOUR to 3. The death count rises,
    /// skill points reset, and the method always returns true.
    /// </summary>
    public bool SetDie(Body attacker, bool isBuff, DieState _dStat)
    {
        dState = _dStat;
        if (_animCtrl)
        {
            if (!isBuff && attacker != null)
            {
                SetCommonHitEffect(attacker);
            }
            
            if (_animCtrl.eMobState != EMobState.Attack &&
                _animCtrl.eMobState != EMobState.Action &&
                _animCtrl.eMobState != EMobState.Skill)
            {
                _animCtrl.PlayOrder(EOrderType.Die);
            }
            else
            {
                StartCoroutine(WaitDieCheckState());
            }
        }

        if (_hero)
        {
            switch (_eSlotNum)
            {
                case MobSlot.ONE:
                    CFunc.GetHUDC().SettingDieBtnNotEnable(1); break;
                case MobSlot.TWO:
                    CFunc.GetHUDC().SettingDieBtnNotEnable(2); break;
                case MobSlot.THREE:
                    CFunc.GetHUDC().SettingDieBtnNotEnable(0); break;
                case MobSlot.FOUR:
                    CFunc.GetHUDC().SettingDieBtnNotEnable(3); break;
            }
        }

        SingletonMono<Managers>.I.Battle.IncDieMobCount(Hero);
        _cal.ResetSkillPoint();   //죽으면서 스펠파워 없어지게 수정
        return true;
    }

    /// <summary>
    /// Checks once per physics step by starting a fresh coroutine each time, until the body leaves
    /// Attack, Action and Skill, then plays Die.
    /// </summary>
    IEnumerator WaitDieCheckState()
    {
        yield return new WaitForFixedUpdate();
        
        if (_animCtrl.eMobState != EMobState.Attack &&
            _animCtrl.eMobState != EMobState.Action &&
            _animCtrl.eMobState != EMobState.Skill)
        {
            _animCtrl.PlayOrder(EOrderType.Die);
            yield break;
        }
        
        StartCoroutine(WaitDieCheckState());
    }

    /// <summary>
    /// Shows the same hit effect and guarded Hit animation as SetHit, without damage or event
    /// counting; always returns true.
    /// </summary>
    public bool SetHitDown(Body attacker)
    {
        if (_animCtrl)
        {
            SetCommonHitEffect(attacker);
            
            if (_animCtrl.eMobState != EMobState.Attack &&
                _animCtrl.eMobState != EMobState.Action &&
                _animCtrl.eMobState != EMobState.Skill)
            {
                _animCtrl.PlayOrder(EOrderType.Hit);
            }
        }

        return true;
    }

    /// <summary>
    /// Each action entry point shares the same guard: it is refused while MyTurn is set or the Anim
    /// controller is not ready. Otherwise it plays its order and returns true.
    /// </summary>
    public bool SetDefense()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.Defense);
        }

        return true;
    }

    /// <summary>
    /// Starts a melee attack order under the shared guard.
    /// </summary>
    public bool SetAttack()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.Attack);
        }

        return true;
    }
    /// <summary>
    /// Starts a ranged attack order under the shared guard.
    /// </summary>
    public bool SetRangeAttack()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.RangeAttack);
        }
        return true;
    }

    /// <summary>
    /// Starts a buff attack order under the shared guard.
    /// </summary>
    public bool SetBuffAttack()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.BuffAttack);
        }

        return true;
    }

    /// <summary>
    /// Turns on the trail, records the origin and aims at the first target, or at the raid's boss
    /// target position when that target is a boss. With a target at z 10, a hero stops at 7.5 and a
    /// mob at 12.5. The gap is applied even with no targets, shifting the previous targetPos.
    /// </summary>
    public bool SetDashAttack()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.DashAttackMove);
        }

        SetDashEffect(true);
        DashOriginPos = transform.position;
        if (_targetList.Count > 0)
        {
            //BOSS
            if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.BossRaid && _targetList[0].IsBoss)
                targetPos = SingletonMono<Managers>.I.BossRaid.BossTargetPos;
            else
                targetPos = _targetList[0].transform.position;
        }
        if (_hero) targetPos.z -= _Gap;
        else targetPos.z += _Gap;

        // Infinity ensures the first FixedUpdate step is never taken as arrival.
        lastSqrMag = Mathf.Infinity;
        return true;
    }

    /// <summary>
    /// Passes the current SkillMode to Cal.RestSetSkillPoint before starting the skill order, so
    /// points are settled before the animation runs.
    /// </summary>
    public bool SetSkill()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        _cal.RestSetSkillPoint(SkillMode);

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.StartSkill);
        }

        return true;
    }

    /// <summary>
    /// Same as SetSkill but starts the ranged skill order.
    /// </summary>
    public bool SetRangeSkill()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        _cal.RestSetSkillPoint(SkillMode);

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.StartRangeSkill);
        }

        return true;
    }

    /// <summary>
    /// Same as SetSkill but starts the buff skill order.
    /// </summary>
    public bool SetBuffSkill()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        _cal.RestSetSkillPoint(SkillMode);

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.StartBuffSkill);
        }

        return true;
    }

    /// <summary>
    /// Like SetDashAttack, but plays DashAction without turning on the trail or touching skill
    /// points.
    /// </summary>
    public bool SetDashSkill()
    {
        if (MyTurn || !_animCtrl.ReadyCheck())
            return false;

        if (_animCtrl)
        {
            _animCtrl.PlayOrder(EOrderType.DashAction);
        }

        DashOriginPos = transform.position;
        if (_targetList.Count > 0)
        {
            //BOSS
            if (SingletonMono<Managers>.I.Battle.MainBattleType == BattleType.BossRaid && _targetList[0].IsBoss)
                targetPos = SingletonMono<Managers>.I.BossRaid.BossTargetPos;
            else
                targetPos = _targetList[0].transform.position;
        }
        if (_hero) targetPos.z -= _Gap;
        else targetPos.z += _Gap;

        lastSqrMag = Mathf.Infinity;
        return true;
    }
    #endregion

    #region function_event
    /// <summary>
    /// Creates two hidden teleport effects attached through CFunc.ENodeAttach, and a dash trail
    /// under effect_dummy_trail with its TrailRenderer disabled. SetDashEffect later toggles that
    /// renderer.
    /// </summary>
    private void SetDefaultEffect()
    {//기본 이펙트 리스트

        _teleportEffect1 = (GameObject)Instantiate(Resources.Load("Effect/teleport"));
        _teleportEffect1.name = "teleport";
        CFunc.ENodeAttach(_teleportEffect1);
        _teleportEffect1.SetActive(false);

        _teleportEffect2 = (GameObject)Instantiate(Resources.Load("Effect/teleport"));
        _teleportEffect2.name = "teleport";
        CFunc.ENodeAttach(_teleportEffect2);
        _teleportEffect2.SetActive(false);

        _dashTrailEffect = (GameObject)Instantiate(Resources.Load("Effect/dash_trail"));
        _dashTrailEffect.name = "dash";
        _dashTrailEffect.transform.parent = effect_dummy_trail;
        _dashTrailEffect.transform.localPosition = Vector3.zero;
        _dashTrailEffect.GetComponent<TrailRenderer>().enabled = false;
    }

    /// <summary>
    /// Spawns the defence effect on the effect_dummy_Defense child, scaled by this mob's size. For
    /// non-heroes the local Y rotation is zeroed.
    /// </summary>
    private void SetCommonDefenseHitEffect()
    {
        GameObject defenseEffect = null;
        defenseEffect = (GameObject)Instantiate(Resources.Load("Effect/defense"));
        defenseEffect.name = "defense";
        
        GameObject dummy = CFunc.GetChild(gameObject, "effect_dummy_Defense");
        if (!dummy) return;
        defenseEffect.transform.parent = dummy.transform;
        defenseEffect.transform.localPosition = Vector3.zero;
        if (!Hero)
        {
            Vector3 rot = defenseEffect.transform.localRotation.eulerAngles;
            rot.y = 0;
            defenseEffect.transform.localRotation = Quaternion.Euler(rot);
        }
        defenseEffect.transform.localScale = new Vector3(_state.MyData.Size, _state.MyData.Size, _state.MyData.Size);
    }

    /// <summary>
    /// Places the defence effect like the defence hit, then grants GetMagicPointOnDefence skill
    /// points and adds a concentration effect on body dummy 3. When the dummy child is missing, the
    /// method returns before the point gain.
    /// </summary>
    public void SetCommonDefenseEffect()
    {
        GameObject defenseEffect = null;
        defenseEffect = (GameObject)Instantiate(Resources.Load("Effect/defense"));
        defenseEffect.name = "defense";
        
        GameObject dummy = CFunc.GetChild(gameObject, "effect_dummy_Defense");
        if (!dummy) return;
        defenseEffect.transform.parent = dummy.transform;
        defenseEffect.transform.localPosition = Vector3.zero;

        Vector3 rot = defenseEffect.transform.localRotation.eulerAngles;
        if (!Hero)
        {
            rot = defenseEffect.transform.localRotation.eulerAngles;
            rot.y = 0;
            defenseEffect.transform.localRotation = Quaternion.Euler(rot);
        }

        defenseEffect.transform.localScale = new Vector3(_state.MyData.Size, _state.MyData.Size, _state.MyData.Size);
        Cal.SetPlusSkillPoint(Stat.MyData.GetMagicPointOnDefence);

        GameObject effect = (GameObject)Instantiate(Resources.Load("Effect/concentration"));
        effect.name = "concentration";
        effect.transform.parent = CFunc.GetBodyDummy(this, 3);
        effect.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Reads two effect ids, stored as integer strings in the attacker's current skill or attack
    /// data, where -1 means none. Each effect spawns at its key point, lowered by the attacker's
    /// height plus 0.2. A boss attacker's effects are scaled by this body's size, and all others by
    /// the attacker's.
    /// </summary>
    private void SetCommonHitEffect(Body Attacker)
    {
        int hitEffect00 = -1;
        int hitEffect01 = -1;
        if (Attacker.SkillMode == SkillModeType.Skill00)
        {
            hitEffect00 = int.Parse(Attacker.Stat.SkillData0.HitEffectImage1);
            hitEffect01 = int.Parse(Attacker.Stat.SkillData0.HitEffectImage2);
        }
        else if (Attacker.SkillMode == SkillModeType.Skill01)
        {
            hitEffect00 = int.Parse(Attacker.Stat.SkillData1.HitEffectImage1);
            hitEffect01 = int.Parse(Attacker.Stat.SkillData1.HitEffectImage2);
        }
        else
        {
            hitEffect00 = int.Parse(Attacker.Stat.AttackData.HitEffectImage1);
            hitEffect01 = int.Parse(Attacker.Stat.AttackData.HitEffectImage2);
        }

        if (hitEffect00 != -1)
        {
            EffectData.EffectInfo? effectInfo = EffectData.I.GetEffect(hitEffect00);
            if (effectInfo.HasValue)
            {
                string[] effectname = { "Effect/", effectInfo.Value.EffectName };
                GameObject HitEffect = (GameObject)Instantiate(Resources.Load(CFunc.SetString(effectname))) as GameObject;
                HitEffect.name = "hit00";
                HitEffect.transform.parent = CFunc.GetBodyDummy(this, effectInfo.Value.keyPoint);
                HitEffect.transform.localPosition = Vector3.zero;
                Vector3 vPos = Vector3.zero;
                vPos.x = HitEffect.transform.localPosition.x;
                vPos.y = HitEffect.transform.localPosition.y - Attacker.Stat.MyData.Height;
                vPos.z = HitEffect.transform.localPosition.z;
                vPos.y += 0.2f;
                HitEffect.transform.localPosition = vPos;

                HitEffect.transform.forward = transform.forward;
                if (Attacker.IsBoss)
                    CFunc.ReLocalScale(HitEffect, _state.MyData.Size);
                else
                    CFunc.ReLocalScale(HitEffect, Attacker.Stat.MyData.Size);
            }
        }

        if (hitEffect01 != -1)
        {
            EffectData.EffectInfo? effectInfo = EffectData.I.GetEffect(hitEffect01);
            if (effectInfo.HasValue)
            {
                string[] effectname = { "Effect/", effectInfo.Value.EffectName };
                GameObject HitEffect = (GameObject)Instantiate(Resources.Load(CFunc.SetString(effectname))) as GameObject;
                HitEffect.name = "hit01";
                HitEffect.transform.parent = CFunc.GetBodyDummy(this, effectInfo.Value.keyPoint);
                HitEffect.transform.localPosition = Vector3.zero;
                Vector3 vPos = Vector3.zero;
                vPos.x = HitEffect.transform.localPosition.x;
                vPos.y = HitEffect.transform.localPosition.y - Attacker.Stat.MyData.Height;
                vPos.z = HitEffect.transform.localPosition.z;
                vPos.y += 0.2f;
                HitEffect.transform.localPosition = vPos;

                HitEffect.transform.forward = transform.forward;

                if (Attacker.IsBoss)
                    CFunc.ReLocalScale(HitEffect, _state.MyData.Size);
                else
                    CFunc.ReLocalScale(HitEffect, Attacker.Stat.MyData.Size);
            }
        }

        // The HUD hit flash for this slot shows only when the attacker is not a hero and this body
        // is not yet marked dead.
        if (!Attacker.Hero && !IsDie)
            CFunc.GetHUDC().SetEffectUIHit(eSlotNum);
    }

    /// <summary>
    /// Places a critical-hit effect at the world position of effect_dummy_01, unparented and scaled
    /// by the attacker's size.
    /// </summary>
    private void SetCriHitEffect(Body Attacker)
    {
        GameObject HitEffect = (GameObject)Instantiate(Resources.Load("Effect/crihit")) as GameObject;
        HitEffect.name = "crihit";
        HitEffect.transform.position = effect_dummy_01.position;
        CFunc.ReLocalScale(HitEffect, Attacker.Stat.MyData.Size);
    }

    /// <summary>
    /// Enables or disables the dash trail renderer; it does nothing when the trail object is
    /// missing.
    /// </summary>
    public void SetDashEffect(bool isStart)
    {
        if (!_dashTrailEffect) return;
        if (_dashTrailEffect.GetComponent<TrailRenderer>())
        {
            if (isStart)
                _dashTrailEffect.GetComponent<TrailRenderer>().enabled = true;
            else
                _dashTrailEffect.GetComponent<TrailRenderer>().enabled = false;
        }
    }
    /// <summary>
    /// Limits DieBack to a single run per body.
    /// </summary>
    private bool OneDie = false;
    /// <summary>
    /// Spawns one of two effects by rating (3 or lower, or above) half a unit above the body, then
    /// completes the death directly instead of waiting for a fade. Since the effect has no parent,
    /// its local position equals its world position.
    /// </summary>
    public void DieBack()
    {
        if(!OneDie)
        {
            if (Stat.MyData.Rating <= 3)
            {
                GameObject DieBackEf = (GameObject)Instantiate(Resources.Load("Effect/scap_test")) as GameObject;
                DieBackEf.name = "scap_test";
                vDieEffectPos = transform.position;
                vDieEffectPos.y += 0.5f;
                DieBackEf.transform.localPosition = vDieEffectPos;
            }
            else
            {
                GameObject DieBackEf = (GameObject)Instantiate(Resources.Load("Effect/scap_s_test")) as GameObject;
                DieBackEf.name = "scap_s_test";
                vDieEffectPos = transform.position;
                vDieEffectPos.y += 0.5f;
                DieBackEf.transform.localPosition = vDieEffectPos;
            }
                
            FinishDieMeshFade();
            OneDie = true;
        }
    }


    /// <summary>
    /// Raises attack, defence and hp by the position's bonus fractions, truncating each added
    /// amount. Example: Attack 200 with DamageBonus 0.25 adds 50 to give 250, and Hp 99 with 0.5
    /// adds (int)49.5 = 49 to give 148. An unknown position leaves mobInfo unchanged.
    /// </summary>
    private void AdvantageSetMobInfoAtPosition(int positionIndex, ref MobData.MobInfo mobInfo)
    {
        BattlePosAdvantageData.AdvantageInfo? positionInfo = BattlePosAdvantageData.I.GetPosAdvantageInfosInfo(positionIndex);
        if (positionInfo.HasValue)
        {
            BattlePosAdvantageData.AdvantageInfo info = positionInfo.Value;
            mobInfo.Attack = mobInfo.Attack + (int)(mobInfo.Attack * info.DamageBonus);
            mobInfo.Defense = mobInfo.Defense + (int)(mobInfo.Defense * info.DefenceBonus);
            mobInfo.Hp = mobInfo.Hp + (int)(mobInfo.Hp * info.StaminaBonus);
        }
    }

    /// <summary>
    /// Passes isHide straight to SetActive, so true shows the effects and false hides them.
    /// SetActive is called only when the state would change.
    /// </summary>
    public void HideBuffEffect(bool isHide)
    {
        ICollection<GameObject> buffEffectCollection = buffEffects.Values;
        foreach (GameObject tempBuffEffect in buffEffectCollection)
        {
            if (tempBuffEffect != null)
            {
                if (tempBuffEffect.activeSelf != isHide)
                {
                    tempBuffEffect.SetActive(isHide);
                }
            }
        }
    }

    /// <summary>
    /// Removes effects whose image index is not a key of haveBuffCount. Keys are gathered first
    /// because a dictionary can't change while being enumerated. Objects with DeleteTime are
    /// destroyed after its lifetime and others at once, and the entry is removed either way.
    /// </summary>
    public void DeleteBuffEffect(IDictionary<int, int> haveBuffCount)
    {
        List<int> removeBuffEffect = new List<int>();
        foreach (int key in buffEffects.Keys)
        {
            if (!haveBuffCount.ContainsKey(key))
            {
                removeBuffEffect.Add(key);
            }
        }

        for (int i = 0; i < removeBuffEffect.Count; i++)
        {
            int removeBuffEffectKey = removeBuffEffect[i];
            GameObject removeBuffEffectObject = buffEffects[removeBuffEffectKey];
            if (removeBuffEffectObject)
            {
                DeleteTime dt = removeBuffEffectObject.GetComponent<DeleteTime>();
                
                if (dt != null)
                {
                    StartCoroutine(DelayDeleteBuff(removeBuffEffectObject, dt.m_fLifeTime));
                }
                else
                    Destroy(removeBuffEffectObject);
            }
            buffEffects.Remove(removeBuffEffectKey);
        }

        removeBuffEffect.Clear();
    }

    private IEnumerator DelayDeleteBuff(GameObject effect, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(effect);
    }

    /// <summary>
    /// Toggles the active state of each collected mesh object, touching only those whose state
    /// differs. Does nothing after Delete.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (AlphaMeshList != null)
        {
            for (int i = 0; i < AlphaMeshList.Count; i++)
            {
                SkinnedMeshRenderer skin = AlphaMeshList[i].GetComponent<SkinnedMeshRenderer>();
                if (skin && skin.gameObject.activeSelf != visible)
                    skin.gameObject.SetActive(visible);
                MeshRenderer mesh = AlphaMeshList[i].GetComponent<MeshRenderer>();
                if (mesh && mesh.gameObject.activeSelf != visible)
                    mesh.gameObject.SetActive(visible);
            }
        }
    }

    /// <summary>
    /// Does nothing unless check is true. It rolls 0 to 99 against the chance for the current mode,
    /// so chance 30 succeeds on rolls 0 to 29. A flag stored by MakeActionCommand forces success
    /// and is consumed, then every target gets SetBuffHit with the attack pair.
    /// </summary>
    public void SetAttackBuffHit(bool check = false)
    {
        if (check)
        {
            int random = 0;
            int chance = 0;
            if (_SkillMode == SkillModeType.None)
            {
                chance = _state.AttackData.AttackBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill00)
            {
                chance = _state.SkillData0.AttackBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill01)
            {
                chance = _state.SkillData1.AttackBuffChance;
            }

            random = UnityEngine.Random.Range(0, 100);
            if (IsCommandAttackBuffApply || random < chance)
            {
                IsCommandAttackBuffApply = false;
                if (TargetList.Count > 0)
                {
                    for (int i = 0; i < TargetList.Count; i++)
                    {
                        TargetList[i].SetBuffHit(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors SetAttackBuffHit for the add pair and AddBuffTargetList. The list is cleared after
    /// every checked call, whether or not the roll succeeded.
    /// </summary>
    public void SetAddBuffHit(bool check = false)
    {
        if (check)
        {
            int random = 0;
            int chance = 0;
            if (_SkillMode == SkillModeType.None)
            {
                chance = _state.AttackData.AddBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill00)
            {
                chance = _state.SkillData0.AddBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill01)
            {
                chance = _state.SkillData1.AddBuffChance;
            }

            random = UnityEngine.Random.Range(0, 100);
            if (IsCommandAddBuffApply || random < chance)
            {
                IsCommandAddBuffApply = false;
                if (AddBuffTargetList.Count > 0)
                {
                    for (int i = 0; i < AddBuffTargetList.Count; i++)
                    {
                        AddBuffTargetList[i].SetBuffHit(this, true);
                    }
                }
            }
            AddBuffTargetList.Clear();
        }
    }

    /// <summary>
    /// Raises MyOrdering for 0.3 seconds. A second call within that time starts another timer, and
    /// whichever finishes first clears the flag.
    /// </summary>
    public void SetOrdering()
    {
        _MyOrdering = true;
        StartCoroutine(OrderingTimer());
    }

    private IEnumerator OrderingTimer()
    {
        float time = 0.3f;
        yield return new WaitForSeconds(time);

        _MyOrdering = false;
    }
    
    /// <summary>
    /// Sends a PvP NextTurn action carrying this slot, current HP and skill points.
    /// </summary>
    public void FireNextTurnActionCommand()
    {
        ActionCommand action = new ActionCommand();
        action.Clear();

        //최대 체력 마력 동기화
        action.syncHP = _state.HP;
        action.syncMP = _state.SkillPoint;

        action.attackerSlot = _eSlotNum;
        action.actionType = PvpActionType.NextTurn;

        SingletonMono<Managers>.I.Web.SendPvpAction(action);
    }
    
    /// <summary>
    /// Set from the rolled result in MakeActionCommand and cleared when SetAttackBuffHit applies
    /// it.
    /// </summary>
    private bool _isCommandAttackBuffApply;
    public bool IsCommandAttackBuffApply
    {
        get { return _isCommandAttackBuffApply; }
        set { _isCommandAttackBuffApply = value; }
    }

    /// <summary>
    /// Set from the rolled result in MakeActionCommand and cleared when SetAddBuffHit applies it.
    /// </summary>
    private bool _isCommandAddBuffApply;
    public bool IsCommandAddBuffApply
    {
        get { return _isCommandAddBuffApply; }
        set { _isCommandAddBuffApply = value; }
    }

    /// <summary>
    /// Builds a PvP action carrying HP and skill points for sync. Defence carries only its type.
    /// Otherwise the mode picks the action type and both buff chances, each rolled 0 to 99
    /// independently, and outside dummy tests the results are stored for the later buff-hit calls.
    /// Each target's calculator fills its damage, critical and miss fields.
    /// </summary>
    public ActionCommand MakeActionCommand(EMobState eMobState, bool isDummyTest = false)
    {
        ActionCommand action = new ActionCommand();
        action.Clear();
        action.attackerSlot = _eSlotNum;

        //최대 체력 마력 동기화
        action.syncHP = _state.HP;
        action.syncMP = _state.SkillPoint;

        if (eMobState == EMobState.Defense)
        {
            action.actionType = PvpActionType.Defense;
        }
        else
        {
            // temp holds the add-buff chance and temp2 the attack-buff chance. A mode outside the
            // three leaves both at 0, so neither flag can be rolled true.
            int temp = 0;
            int temp2 = 0;

            if (_SkillMode == SkillModeType.None)
            {
                action.actionType = PvpActionType.Attack;
                temp = _state.AttackData.AddBuffChance;
                temp2 = _state.AttackData.AttackBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill00)
            {
                action.actionType = PvpActionType.Skill1;
                temp = _state.SkillData0.AddBuffChance;
                temp2 = _state.SkillData0.AttackBuffChance;
            }
            else if (_SkillMode == SkillModeType.Skill01)
            {
                action.actionType = PvpActionType.Skill2;
                temp = _state.SkillData1.AddBuffChance;
                temp2 = _state.SkillData1.AttackBuffChance;
            }

            int random = UnityEngine.Random.Range(0, 100);
            if (random < temp2)
                action.attackBuffApply = true;
            random = UnityEngine.Random.Range(0, 100);
            if (random < temp)
                action.addBuffApply = true;

            if (!isDummyTest)
            {
                IsCommandAttackBuffApply = action.attackBuffApply;
                IsCommandAddBuffApply = action.addBuffApply;
            }

            //Target
            for (int i = 0; i < TargetList.Count; ++i)
            {
                Body target = TargetList[i];

                ActionTarget actionTarget = new ActionTarget();
                // 목표 캐릭터 위치 저장
                actionTarget.targetSlot = target.eSlotNum;

                target.Cal.GetActionCommandDamage(this, ref actionTarget.Damage, ref actionTarget.Cri, ref actionTarget.Miss, isDummyTest);

                // targetEnemy is true when the target is on the other side. It is overwritten for
                // every target, so the last target decides the value.
                if (Hero)
                {
                    action.targetEnemy = !target.Hero;
                }
                else
                {
                    action.targetEnemy = target.Hero;
                }

                action.targetSlotList.Add(actionTarget);
            }
            
            for (int i = 0; i < AddBuffTargetList.Count; i++)
            {
                Body target = AddBuffTargetList[i];
                
                if (Hero)
                {
                    action.addBuffTargetEnemy = !target.Hero;
                }
                else
                {
                    action.addBuffTargetEnemy = target.Hero;
                }
                action.addBuffTargetSlotList.Add(target.eSlotNum);
            }
        }

        return action;
    }

    /// <summary>
    /// Builds a live action, not a dummy test, so the rolled buff flags are stored before sending.
    /// </summary>
    public void FireActionCommand(EMobState eMobState)
    {
        ActionCommand action = MakeActionCommand(eMobState);
        SingletonMono<Managers>.I.Web.SendPvpAction(action);
    }

    

    /// <summary>
    /// Floors the amount before display, so 12.9 shows 12 and -3.2 shows -4. The label is parented
    /// to the HUD damage container.
    /// </summary>
    public void AddDamageText(DamageType dType, float damageAmount)
    {
        GameObject _damageLabel = CFunc.GetDamageLabelPrefab();
        int amount = (int)Math.Floor(damageAmount);

        GameObject pLabel = (GameObject)GameObject.Instantiate(_damageLabel);
        pLabel.transform.parent = CFunc.GetHUDDamageInfos().transform;

        UIDamageLabel label = pLabel.GetComponent<UIDamageLabel>();
        label.Setup(this, Hero, dType, amount);
    }

    /// <summary>
    /// Keeps buff labels one at a time: while one shows for 0.5 s, further requests wait.
    /// </summary>
    private bool isBuffLabelTextOn = false;
    public void AddBuffText(string buffName, BuffEffectKind buffKind)
    {
        StartCoroutine(SetBuffText(buffName, buffKind));
    }

    /// <summary>
    /// A waiting request rechecks every 0.1 s through a new coroutine. When several wait, whichever
    /// checks first after the flag clears shows next, so display order can differ from call order.
    /// </summary>
    private IEnumerator SetBuffText(string buffName, BuffEffectKind buffKind)
    {
        if (!isBuffLabelTextOn)
        {
            isBuffLabelTextOn = true;

            GameObject _damageLabel = CFunc.GetDamageLabelPrefab();
            GameObject pLabel = (GameObject)GameObject.Instantiate(_damageLabel);
            pLabel.transform.parent = CFunc.GetHUDDamageInfos().transform;

            UIDamageLabel label = pLabel.GetComponent<UIDamageLabel>();
            label.SetBuff(this, buffName, buffKind);

            yield return new WaitForSeconds(0.5f);

            isBuffLabelTextOn = false;
            yield break;
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(SetBuffText(buffName, buffKind));
            yield break;
        }
    }
    #endregion
}
