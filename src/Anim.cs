/*
 * Drives one combat unit's Animator from battle orders and from events fired by its animation
 * clips. PlayOrder records the order, sets the unit state, plays a clip or sets Animator bools,
 * and usually starts a coroutine. After the clip's configured duration, that coroutine either
 * replays the same order, counting repeats in the owner's RepeatCount, or returns to Stand and
 * gives the turn back through _owner.MyTurn. Clip events (fireattack, firerangeattack, firebuff,
 * camerastart, slowstart, sizechange and others) read the current _eOrder and _eMobState to apply
 * hits, spawn effects, and drive the camera, time scale and body scale. Init must run before any
 * order or event, because most paths dereference _owner.
 */
using EUtil;
using StansAssets.Animation;
using System.Collections;
using UnityEngine;

/// <summary>
/// MonoBehaviour that sits beside the unit's Animator. Its public lower-case methods are targets
/// for animation events, so their names must match the event names set in the clips.
/// </summary>
public class Anim : MonoBehaviour
{
    #region Common
    /// <summary>
    /// Filled by Init or through Ani. PlayOrder and ToolPlayOrder return early when it is missing
    /// or destroyed.
    /// </summary>
    private Animator _anim;
    /// <summary>
    /// Captured from CFunc.isfast whenever an order plays the Action clip. camerastart skips camera
    /// effects only when both this snapshot and the current CFunc.isfast are true.
    /// </summary>
    private bool isAnimFast = false;
    /// <summary>
    /// The new modifier hides the inherited member of the same name. Init fills it from the legacy
    /// Animation component.
    /// </summary>
    private new Animation animation;

    /// <summary>
    /// The last order given to PlayOrder. The *Back coroutines replay it to repeat a clip, and the
    /// fire* event handlers branch on it.
    /// </summary>
    private EUtil.EOrderType _eOrder;
    /// <summary>
    /// Current unit state. It is read by ReadyCheck, ClickCameraCheck, cameraend and
    /// SetStartEffect, and written by PlayOrder and HitBack.
    /// </summary>
    private EUtil.EMobState _eMobState;
    private Body _owner;
    protected GameObject _toolEffect;

    #region EnemyAnimationTime
    /// <summary>
    /// Seconds each coroutine waits before chaining to the next step. ActionTime covers DashAction
    /// and the three Start*Skill orders.
    /// </summary>
    public float ActionTime;
    public float AttackTime;
    public float DefenceTime;
    public float HitTime;
    public float HitDownTime;
    public float MoveTime;
    public float MoveBackTime;
    /// <summary>
    /// Skill00Time or Skill01Time is chosen from the owner's skill mode. DashSkillBack waits an
    /// extra 0.2 s on top of it.
    /// </summary>
    public float Skill00Time;
    public float Skill01Time;
    public float StandTime;
    public float WinTime; 
    #endregion

    /// <summary>
    /// Set per target in firerangeattack. Only the value left by the last live target decides
    /// whether RangeAttackCount advances.
    /// </summary>
    private EUtil.RangeEffectType eEffectType;
    /// <summary>
    /// Reset to 0 by the RangeAttack and RangeSkill orders and raised by firerangeattack when no
    /// projectile or line effect handled the hit. Once it reaches RangeAttackMaxCount, the turn is
    /// returned. Example: Skill0EventCnt 3 means the third such event sets MyTurn.
    /// </summary>
    public int RangeAttackCount;
    public int RangeAttackMaxCount;
    public int AttackEventCnt;
    /// <summary>
    /// Per-skill counts of range events, copied into RangeAttackMaxCount when a range order starts.
    /// </summary>
    public int Skill0EventCnt;
    public int Skill1EventCnt;
    private float _fadeTime = 0.3f;

    public Animator Ani
    {
        get { return _anim; }
        set { _anim = value; }
    }

    public EUtil.EOrderType eOrder
    {
        get
        {
            return _eOrder;
        }
        set
        {
            _eOrder = value;
        }
    }
    public EUtil.EMobState eMobState
    {
        get
        {
            return _eMobState;
        }
        set
        {
            _eMobState = value;
        }
    }
    public GameObject ToolEffect
    {
        get { return _toolEffect; }
        set { _toolEffect = value; }
    }

    /// <summary>
    /// Stores the owning Body and caches the Animator and Animation components on this same
    /// GameObject. It must run before PlayOrder.
    /// </summary>
    public void Init(Body owner)
    {
        _owner = owner;

        _anim = GetComponent<Animator>();
        animation = GetComponent<Animation>();
    }

    /// <summary>
    /// Returns false while the unit is attacking, in the Action wind-up or using a skill. Every
    /// other state, including Move and Hit, counts as ready.
    /// </summary>
    public bool ReadyCheck()
    {
        // 공격중일 때
        if (_eMobState == EMobState.Attack || _eMobState == EMobState.Action || _eMobState == EMobState.Skill)
            return false;

        return true;
    }
    /// <summary>
    /// Unlike ReadyCheck, this blocks Move but allows Attack.
    /// </summary>
    public bool ClickCameraCheck()
    {
        if (_eMobState == EMobState.Action || _eMobState == EMobState.Skill || _eMobState == EMobState.Move)
            return false;

        return true;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Central state switch. _eOrder is stored before the Animator check, so the order is recorded
    /// even without an Animator. Chains run as follows: StartSkill waits ActionTime, then Skill.
    /// StartBuffSkill leads to BuffSkill, and StartRangeSkill to RangeSkill. DashAction waits
    /// ActionTime plus 0.1 s, then DashSkillMove. Orders without a coroutine (Move, DashAttackMove,
    /// DashSkillMove, Stand, HitDown, Die, StandUp) hold their state until another order arrives.
    /// </summary>
    public void PlayOrder(EUtil.EOrderType eOrder)
    {
        _eOrder = eOrder;

        // UnityEngine.Object's bool conversion is false both for null and for a destroyed
        // component.
        if ( ! _anim)
            return;

        string szName = string.Empty;
        switch (_eOrder)
        {
            // Move plays no clip. It only clears the Stand parameter.
            case EUtil.EOrderType.Move:
                _eMobState = EUtil.EMobState.Move;
                _anim.SetBool("Stand", false);
                break;
            case EUtil.EOrderType.DashAction:
                _eMobState = EUtil.EMobState.Action;
                _anim.Play("Action");
                // Snapshot of the fast-play flag for camerastart, taken when this Action clip
                // starts.
                if (CFunc.isfast)
                    isAnimFast = true;
                else
                    isAnimFast = false;

                StartCoroutine(DashActionBack(ActionTime));
                break;
            // Dash moves switch to Attack or Skill state with no clip or coroutine. They only
            // toggle the dash effect and clear Stand, and a later DashAttack or DashSkill order
            // plays the clip.
            case EUtil.EOrderType.DashAttackMove:
                _owner.SetDashEffect(true);
                _eMobState = EMobState.Attack;
                _anim.SetBool("Stand", false);
                break;
            case EUtil.EOrderType.DashSkillMove:
                _owner.SetDashEffect(false);
                _eMobState = EMobState.Skill;
                _anim.SetBool("Stand", false);
                break;
            // DashBack and Miss change only _eOrder.
            case EUtil.EOrderType.DashBack:
                break;
            case EUtil.EOrderType.Stand:
                _eMobState = EUtil.EMobState.Stand;
                _anim.SetBool("Stand", true);
                break;
            case EUtil.EOrderType.Hit:
                _eMobState = EUtil.EMobState.Hit;
                // A normalized start time of 0.01 restarts the clip even when the Animator is
                // already in that state, so repeated hits replay from the beginning.
                _anim.Play("Hit", 0, 0.01f);
                StartCoroutine(HitBack(HitTime));
                break;
            case EUtil.EOrderType.Win:
                _eMobState = EUtil.EMobState.Win;
                _anim.Play("Win");
                StartCoroutine(WinBack(WinTime));
                break;
            case EUtil.EOrderType.HitDown:
                _eMobState = EUtil.EMobState.HitDown;
                _anim.Play("HitDown");
                // No coroutine follows, so the unit stays in HitDown until a StandUp or other
                // order.
                break;
            case EUtil.EOrderType.Defense:
                _eMobState = EUtil.EMobState.Defense;
                _anim.Play("Defence");
                StartCoroutine(DefenseBack(DefenceTime));
                break;
            case EUtil.EOrderType.Attack:
                _eMobState = EUtil.EMobState.Attack;
                _anim.Play("Attack00", 0, 0.01f);
                SetStartEffect(_eMobState);
                StartCoroutine(AttackBack(AttackTime));
                break;
            // Range attacks take their event budget from the skill mode. If the mode is neither
            // Skill00 nor Skill01, the previous RangeAttackMaxCount is kept. AttackBack gets
            // bRangeSkill true, so the turn is returned by firerangeattack rather than by the
            // coroutine.
            case EUtil.EOrderType.RangeAttack:
                _eMobState = EUtil.EMobState.Attack;
                RangeAttackCount = 0;
                {
                    SkillModeType eSM = CFunc.GetPlaySkillAniType(_owner);
                    if (eSM == SkillModeType.Skill00)
                    {
                        RangeAttackMaxCount = Skill0EventCnt;
                    }
                    else if (eSM == SkillModeType.Skill01)
                    {
                        RangeAttackMaxCount = Skill1EventCnt;
                    }
                }
                _anim.Play("Attack00", 0, 0.01f);
                SetStartEffect(_eMobState);
                StartCoroutine(AttackBack(AttackTime, true));
                break;
            // Plays once. BuffAttackBack returns to Stand and gives the turn back without any
            // repeat check.
            case EUtil.EOrderType.BuffAttack:
                _eMobState = EUtil.EMobState.Attack;
                _anim.Play("Attack00", 0, 0.01f);
                SetStartEffect(_eMobState);
                StartCoroutine(BuffAttackBack(AttackTime));
                break;
            // Stand is set true while Attack00 plays, so the clip ends the dash movement begun by
            // DashAttackMove.
            case EUtil.EOrderType.DashAttack:
                _eMobState = EUtil.EMobState.Attack;
                _owner.SetDashEffect(false);
                _anim.SetBool("Stand", true);
                _anim.Play("Attack00", 0, 0.01f);
                SetStartEffect(_eMobState);
                StartCoroutine(DashAttackBack(AttackTime));
                break;
            // Action wind-up. After ActionTime, StartSkillBack issues the Skill order.
            case EUtil.EOrderType.StartSkill:
                _eMobState = EUtil.EMobState.Action;
                _anim.Play("Action", 0, 0.01f);
                if (CFunc.isfast)
                    isAnimFast = true;
                else
                    isAnimFast = false;

                StartCoroutine(StartSkillBack(ActionTime));
                break;
            // The clip name comes from CFunc for the owner. The duration is Skill00Time for
            // Skill00 mode and Skill01Time for any other mode.
            case EUtil.EOrderType.Skill:
                _eMobState = EUtil.EMobState.Skill;
                szName = CFunc.GetPlaySkillAniName(_owner);
                _anim.Play(szName, 0, 0.01f);
                SetStartEffect(_eMobState);

                {
                    SkillModeType eSM = CFunc.GetPlaySkillAniType(_owner);
                    if (eSM == SkillModeType.Skill00)
                    {
                        StartCoroutine(DefaultSkillBack(SkillModeType.Skill00, Skill00Time));
                    }
                    else
                    {
                        StartCoroutine(DefaultSkillBack(SkillModeType.Skill01, Skill01Time));
                    }
                }
                break;
            // Same wind-up as StartSkill but starts at normalized time 0 and chains to BuffSkill.
            case EUtil.EOrderType.StartBuffSkill:
                _eMobState = EUtil.EMobState.Action;
                _anim.Play("Action", 0, 0.00f);
                if (CFunc.isfast)
                    isAnimFast = true;
                else
                    isAnimFast = false;

                StartCoroutine(StartBuffSkillBack(ActionTime));
                break;
            case EUtil.EOrderType.BuffSkill:
                _eMobState = EUtil.EMobState.Skill;
                szName = CFunc.GetPlaySkillAniName(_owner);
                _anim.Play(szName, 0, 0.00f);
                SetStartEffect(_eMobState);
                // The wait is chosen by clip name, not by skill mode. Any name other than
                // "Skill00" uses Skill01Time.
                if (szName.Equals("Skill00"))
                    StartCoroutine(BuffSkillBack(Skill00Time));
                else
                    StartCoroutine(BuffSkillBack(Skill01Time));
                break;
            // Wind-up starts at normalized time 0.05 and chains to RangeSkill.
            case EUtil.EOrderType.StartRangeSkill:
                _eMobState = EUtil.EMobState.Action;
                _anim.Play("Action", 0, 0.05f);
                if (CFunc.isfast)
                    isAnimFast = true;
                else
                    isAnimFast = false;

                StartCoroutine(StartRangeSkillBack(ActionTime));
                break;
            // Resets the range event count, sets the budget from the skill mode, plays the skill
            // clip and starts RangeSkillBack. The turn is returned by firerangeattack when the
            // budget is used up.
            case EUtil.EOrderType.RangeSkill:
                _eMobState = EUtil.EMobState.Skill;
                RangeAttackCount = 0;

                {
                    SkillModeType eSM = CFunc.GetPlaySkillAniType(_owner);
                    if (eSM == SkillModeType.Skill00)
                    {
                        RangeAttackMaxCount = Skill0EventCnt;
                    }
                    else if (eSM == SkillModeType.Skill01)
                    {
                        RangeAttackMaxCount = Skill1EventCnt;
                    }
                    szName = CFunc.GetPlaySkillAniName(_owner);
                    _anim.Play(szName, 0, 0.01f);
                    SetStartEffect(_eMobState);

                    if (eSM == SkillModeType.Skill00)
                    {
                        StartCoroutine(RangeSkillBack(SkillModeType.Skill00, Skill00Time, true));
                    }
                    else
                    {
                        StartCoroutine(RangeSkillBack(SkillModeType.Skill01, Skill01Time, true));
                    }
                }
                break;
            // Ends the dash the same way DashAttack does, then plays the skill clip. DashSkillBack
            // teleports the unit home after the last repeat.
            case EUtil.EOrderType.DashSkill:
                _eMobState = EUtil.EMobState.Skill;
                _owner.SetDashEffect(false);
                _anim.SetBool("Stand", true);
                szName = CFunc.GetPlaySkillAniName(_owner);
                _anim.Play(szName, 0, 0.01f);
                SetStartEffect(_eMobState);

                {
                    SkillModeType eSM = CFunc.GetPlaySkillAniType(_owner);
                    if (eSM == SkillModeType.Skill00)
                        StartCoroutine(DashSkillBack(SkillModeType.Skill00, Skill00Time));
                    else
                        StartCoroutine(DashSkillBack(SkillModeType.Skill01, Skill01Time));
                }
                break;
            // Sets the Die bool rather than playing a clip directly and marks the owner dead. For
            // an enemy, the global enemy selection is cleared if it pointed at this unit's slot.
            case EUtil.EOrderType.Die:
                _eMobState = EUtil.EMobState.Die;
                _anim.SetBool("Die", true);
                _owner.IsDie = true;
                if (!_owner.Hero)
                {
                    if (_owner.eSlotNum == SingletonMono<Managers>.I.Mob.SelectEnemyMob)
                    {
                        SingletonMono<Managers>.I.Mob.SelectEnemyMob = MobSlot.None;
                    }
                }

                break;
            case EUtil.EOrderType.StandUp:
                _eMobState = EUtil.EMobState.StandUp;
                _anim.Play("StandUp");
                break;
            case EUtil.EOrderType.Miss:
                break;
        }
    }

    /// <summary>
    /// Switches the state back to Stand directly without calling PlayOrder. The Stand bool is
    /// untouched and the turn is not returned.
    /// </summary>
    IEnumerator HitBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        // The Unity null check also catches an owner destroyed during the wait.
        if (_owner == null)
            yield break;
        _eMobState = EUtil.EMobState.Stand;
    }
    /// <summary>
    /// After the defend clip, the unit stands, is flagged ready to defend and gets its turn back.
    /// </summary>
    IEnumerator DefenseBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.Stand);
        _owner.IsDefense = true; //방어준비
        _owner.MyTurn = true;
    }
    /// <summary>
    /// Repeats the attack until the owner's RepeatCount reaches the data's AttackCnt. Starting from
    /// RepeatCount 1, as each finished sequence leaves it, AttackCnt 3 runs as follows: 1&lt;3
    /// replays and sets 2, 2&lt;3 replays and sets 3, then 3&lt;3 fails. That gives three plays
    /// before the reset and Stand.
    /// </summary>
    IEnumerator AttackBack(float Time, bool bRangeSkill = false)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        // 공격 횟수만큼 자기 반복 해야되.
        if (_owner.Stat.MyData.AttackCnt > _owner.RepeatCount)
        {
            // The replay goes through PlayOrder, which starts a fresh AttackBack. Each clip play
            // therefore owns exactly one coroutine.
            PlayOrder(_eOrder);
            _owner.RepeatCount++;
        }
        else
        {
            _owner.RepeatCount = 1;
            PlayOrder(EUtil.EOrderType.Stand);
            // Range attacks skip this, because firerangeattack hands back the turn once
            // RangeAttackMaxCount events have landed.
            if(bRangeSkill == false)
                _owner.MyTurn = true;
        }
    }
    /// <summary>
    /// Returns to Stand after the win clip. The turn is not touched.
    /// </summary>
    IEnumerator WinBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.Stand);
    }
    /// <summary>
    /// Single play: Stand, then the turn is returned.
    /// </summary>
    IEnumerator BuffAttackBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        PlayOrder(EUtil.EOrderType.Stand);
        _owner.MyTurn = true;
    }
    
    /// <summary>
    /// After the Action clip, it calls the owner's Cal.RestSetSkillPoint with the current skill
    /// mode, then waits another 0.1 s in DashActionBackDetail before dashing.
    /// </summary>
    IEnumerator DashActionBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        _owner.Cal.RestSetSkillPoint(_owner.SkillMode);
        StartCoroutine(DashActionBackDetail());
    }
    /// <summary>
    /// Switches to DashSkillMove. This turns the dash effect off inside PlayOrder, and the
    /// following line turns it back on.
    /// </summary>
    IEnumerator DashActionBackDetail()
    {
        yield return new WaitForSeconds(0.1f);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.DashSkillMove);
        _owner.SetDashEffect(true);
    }
    /// <summary>
    /// Chains the range wind-up into RangeSkill.
    /// </summary>
    IEnumerator StartRangeSkillBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.RangeSkill);
    }
    /// <summary>
    /// Chains the skill wind-up into Skill.
    /// </summary>
    IEnumerator StartSkillBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.Skill);
    }
    /// <summary>
    /// Chains the buff wind-up into BuffSkill.
    /// </summary>
    IEnumerator StartBuffSkillBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        PlayOrder(EUtil.EOrderType.BuffSkill);
    }
    /// <summary>
    /// Same repeat rule as AttackBack, with the count taken from Skill0Cnt or Skill1Cnt. skillCnt
    /// stays 1, which gives one play, for any other mode. On finish it stands and ends the camera
    /// effect, but leaves MyTurn to firerangeattack.
    /// </summary>
    IEnumerator RangeSkillBack(SkillModeType skillModeType, float Time, bool bRangeSkill = false)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        int skillCnt = 1;
        if (skillModeType == SkillModeType.Skill00)
        {
            MobData.MobInfo MobInfo = _owner.Stat.MyData;
            skillCnt = MobInfo.Skill0Cnt;
        }
        else if (skillModeType == SkillModeType.Skill01)
        {
            skillCnt = _owner.Stat.MyData.Skill1Cnt;
        }
        if (skillCnt > _owner.RepeatCount)
        {
            PlayOrder(_eOrder);
            _owner.RepeatCount++;
        }
        else
        {
            _owner.RepeatCount = 1;
            PlayOrder(EUtil.EOrderType.Stand);

            // Camera effects run only for the hero, outside boss maps and daily dungeons. The same
            // guard appears in the other skill coroutines and event handlers.
            if (_owner.Hero && !SingletonMono<Managers>.I.Map.IsBossMap && SingletonMono<Managers>.I.Battle.DungeonType != DungeonType.Daily)
            {
                CFunc.MCamera().EndCameraEffectBattleReady();
            }
        }
    }

    /// <summary>
    /// Same repeat rule as RangeSkillBack. When the count is reached, RepeatCount resets to 1, the
    /// unit stands at once, and ZoonInEnd ends the camera zoom and returns the turn 0.2 s later.
    /// </summary>
    IEnumerator DefaultSkillBack(SkillModeType skillModeType, float Time, bool bRangeSkill = false)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        int skillCnt = 1;
        if (skillModeType == SkillModeType.Skill00)
        {
            MobData.MobInfo MobInfo = _owner.Stat.MyData;
            skillCnt = MobInfo.Skill0Cnt;
        }
        else if (skillModeType == SkillModeType.Skill01)
        {
            skillCnt = _owner.Stat.MyData.Skill1Cnt;
        }
        if (skillCnt > _owner.RepeatCount)
        {
            PlayOrder(_eOrder);
            _owner.RepeatCount++;
        }
        else
        {
            _owner.RepeatCount = 1;
            // ZoonInEnd waits 0.2 s before acting, so the Stand on the next line takes effect
            // first even though it is started earlier.
            StartCoroutine(ZoonInEnd(bRangeSkill));
            PlayOrder(EUtil.EOrderType.Stand);
        }
    }

    /// <summary>
    /// Ends the zoom-in camera effect under the hero/map guard. It returns the turn unless
    /// bRangeSkill is set, and DefaultSkillBack's calls from PlayOrder leave it false.
    /// </summary>
    IEnumerator ZoonInEnd(bool bRangeSkill)
    {
        yield return new WaitForSeconds(0.2f);
        if (_owner == null)
            yield break;
        if (_owner.Hero && !SingletonMono<Managers>.I.Map.IsBossMap && SingletonMono<Managers>.I.Battle.DungeonType != DungeonType.Daily)
        {
            CFunc.MCamera().EndCameraEffectBackZoomIn();
        }

        if(bRangeSkill == false)
            _owner.MyTurn = true;
        else
            Debug.LogError("ZoonInEnd MyTurn is false");
    }

    /// <summary>
    /// Single play with no repeat count. It stands, returns the turn, then ends the battle-ready
    /// camera effect.
    /// </summary>
    IEnumerator BuffSkillBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;

        PlayOrder(EUtil.EOrderType.Stand);
        _owner.MyTurn = true;

        if (_owner.Hero && !SingletonMono<Managers>.I.Map.IsBossMap && SingletonMono<Managers>.I.Battle.DungeonType != DungeonType.Daily)
        {
            CFunc.MCamera().EndCameraEffectBattleReady();
        }
    }


    /// <summary>
    /// Repeats like AttackBack. On the last play, it places TeleportEffect1 where the unit stands
    /// and, after 0.15 s, shows it and moves the Rigidbody back to DashOriginPos. It then returns
    /// the turn, stands, and after 0.01 s shows TeleportEffect2 at the origin.
    /// </summary>
    IEnumerator DashAttackBack(float Time)
    {
        yield return new WaitForSeconds(Time);
        if (_owner == null)
            yield break;
        if (_owner.Stat.MyData.AttackCnt > _owner.RepeatCount)
        {
            PlayOrder(_eOrder);
            _owner.RepeatCount++;
        }
        else
        {
            _owner.RepeatCount = 1;
            _owner.TeleportEffect1.transform.position = transform.position;
            yield return new WaitForSeconds(0.15f);
            // The owner is checked again after every wait, because it can be destroyed while the
            // coroutine is suspended.
            if (_owner == null)
                yield break;
            _owner.TeleportEffect1.SetActive(true);
            _owner.GetComponent<Rigidbody>().MovePosition(_owner.DashOriginPos);
            _owner.MyTurn = true;
            PlayOrder(EUtil.EOrderType.Stand);
            yield return new WaitForSeconds(0.01f);
            if (_owner == null)
                yield break;
            _owner.TeleportEffect2.SetActive(true);
            _owner.TeleportEffect2.transform.position = _owner.DashOriginPos;
        }
    }
    /// <summary>
    /// Waits the skill duration plus 0.2 s, then repeats as in DefaultSkillBack. On the last play
    /// it teleports home immediately, and 0.2 s later ends the camera effect, returns the turn,
    /// stands and shows the arrival effect.
    /// </summary>
    IEnumerator DashSkillBack(SkillModeType skillModeType, float Time)
    {
        yield return new WaitForSeconds(Time + 0.2f);
        if (_owner == null)
            yield break;

        int skillCnt = 1;
        if (skillModeType == SkillModeType.Skill00)
        {
            MobData.MobInfo MobInfo = _owner.Stat.MyData;
            skillCnt = MobInfo.Skill0Cnt;
        }
        else if (skillModeType == SkillModeType.Skill01)
        {
            skillCnt = _owner.Stat.MyData.Skill1Cnt;
        }
        if (skillCnt > _owner.RepeatCount)
        {
            PlayOrder(_eOrder);
            _owner.RepeatCount++;
        }
        else
        {
            _owner.RepeatCount = 1;
            // The camera target is cleared for the hero outside daily dungeons, including boss
            // maps, unlike the guard used for the camera effect below.
            if (_owner.Hero && SingletonMono<Managers>.I.Battle.DungeonType != DungeonType.Daily)
                CFunc.MCamera().target = null;
            _owner.TeleportEffect1.transform.position = transform.position;
            _owner.TeleportEffect1.SetActive(true);
            _owner.GetComponent<Rigidbody>().MovePosition(_owner.DashOriginPos);
            yield return new WaitForSeconds(0.2f);
            if (_owner == null)
                yield break;
            if (_owner.Hero && !SingletonMono<Managers>.I.Map.IsBossMap && SingletonMono<Managers>.I.Battle.DungeonType != DungeonType.Daily)
            {
                CFunc.MCamera().EndCameraEffectBattleReady();
            }
            _owner.MyTurn = true;
            PlayOrder(EUtil.EOrderType.Stand);
            _owner.TeleportEffect2.SetActive(true);
            _owner.TeleportEffect2.transform.position = _owner.DashOriginPos;
        }
    }

    /// <summary>
    /// Spawns the effect configured for the owner's current order. It returns null when there is no
    /// data, when the name is empty or "-1", or when the prefab does not produce an object. For
    /// keyPoint 100 or 101 it also returns null when Managers.Mob.AllEffect is already set. Other
    /// keypoints are attached to the owner's body dummy, offset down by Height and up 0.2, and
    /// scaled by Size. Example: Height 1.5 gives local y 0 - 1.5 + 0.2 = -1.3.
    /// </summary>
    GameObject AddEffectGameObject()
    {
        EffectData.EffectInfo? effectInfo = CFunc.GetEffectData(_owner, _eOrder);
        if (effectInfo == null)
        {
            return null;
        }
        if (effectInfo.Value.EffectName == string.Empty || effectInfo.Value.EffectName == "-1")
        {
            return null;
        }

        GameObject effectObject = null;
        if (effectInfo.Value.keyPoint == 100 || effectInfo.Value.keyPoint == 101)
        {
            if (SingletonMono<Managers>.I.Mob.AllEffect != null)
                return null;

            effectObject = (GameObject)Instantiate(Resources.Load(CFunc.SetString("Effect/", effectInfo.Value.EffectName)));
            if (!effectObject)
                return null;

            effectObject.name = effectInfo.Value.EffectName;
            // keyPoint 100 anchors on the opposing side's centre and 101 on the owner's own side.
            // Which centre that is depends on whether the owner is the hero.
            if (effectInfo.Value.keyPoint == 100)
            {
                if (_owner.Hero)
                    effectObject.transform.parent = CFunc.tEnemyCenter;
                else
                    effectObject.transform.parent = CFunc.tMyCenter;
            }
            else if (effectInfo.Value.keyPoint == 101)
            {
                if (_owner.Hero)
                    effectObject.transform.parent = CFunc.tMyCenter;
                else
                    effectObject.transform.parent = CFunc.tEnemyCenter;
            }

            Vector3 vLocalPosition = Vector3.zero;
            vLocalPosition.x = effectObject.transform.localPosition.x;
            vLocalPosition.y = effectObject.transform.localPosition.y - 0.2f;
            vLocalPosition.z = effectObject.transform.localPosition.z;

            // Battlefield-centre effects sit exactly on the centre transform.
            effectObject.transform.localPosition = Vector3.zero;
        }
        else
        {
            effectObject = (GameObject)Instantiate(Resources.Load(CFunc.SetString("Effect/", effectInfo.Value.EffectName)));
            if (!effectObject)
                return null;

            effectObject.name = effectInfo.Value.EffectName;
            // Any keyPoint other than 100 or 101 is treated as a body dummy index and passed to
            // CFunc.GetBodyDummy.
            effectObject.transform.parent = CFunc.GetBodyDummy(_owner, effectInfo.Value.keyPoint);
            effectObject.transform.localPosition = Vector3.zero;

            Vector3 vLocalPosition = Vector3.zero;
            vLocalPosition.x = effectObject.transform.localPosition.x;
            vLocalPosition.y = effectObject.transform.localPosition.y - _owner.Stat.MyData.Height;
            vLocalPosition.z = effectObject.transform.localPosition.z;

            if (!_owner.Hero)
                effectObject.transform.localRotation = Quaternion.Euler(_owner.Rot);

            // The effect faces the same way as the owner.
            effectObject.transform.forward = _owner.transform.forward;

            vLocalPosition.y += 0.2f; // 발에 걸리지 않도록.
            effectObject.transform.localPosition = vLocalPosition;
            // Scales the effect by the unit's data Size so large units get larger effects.
            CFunc.ReLocalScale(effectObject, _owner.Stat.MyData.Size);
        }

        return effectObject;
    }

    /// <summary>
    /// Hit event for melee, skill and buff clips. In tool mode it only forwards to the AnimTest
    /// preview. Range orders return at once because firerangeattack handles them. Buff orders skip
    /// the hits but still spawn the effect. Other orders hit every live target, then apply the
    /// attack and add-buff hits using the critical flag.
    /// </summary>
    public void fireattack()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
            GameObject.Find("UI").GetComponent<AnimTest>().SetEffect();
        }
        else
        {
            bool bCritical = false;

            if (_eOrder == EUtil.EOrderType.RangeAttack || _eOrder == EUtil.EOrderType.RangeSkill)
                return;
            
            if (_eOrder != EUtil.EOrderType.BuffAttack && _eOrder != EUtil.EOrderType.BuffSkill)
            {
                if (_owner.TargetList == null)
                {
                    return;
                }
                for (int i = 0; i < _owner.TargetList.Count; i++)
                {
                    if (_owner.TargetList[i])
                    {
                        // The out parameter overwrites bCritical on every target, so the flag used
                        // after the loop comes from the last live target.
                        _owner.TargetList[i].SetHit(_owner, out bCritical);
                    }
                }

                _owner.SetAttackBuffHit(bCritical);
                _owner.SetAddBuffHit(bCritical);
                if (bCritical == true)
                {
                    SingletonMono<Managers>.I.Mob.AttackedBuffApply(_owner);
                }
            }
            GameObject effectObject = AddEffectGameObject();
        }
    }

    /// <summary>
    /// Event for range orders only. For each live target it spawns the order's effect. If the
    /// effect has a Projectile, the projectile is initialised toward the target and SetHit is not
    /// called here. If it has a LineEffect in its children, the line is drawn and the hit applied
    /// at once. If it has neither, or no effect spawned, the hit is applied at once and the event
    /// counts toward RangeAttackMaxCount.
    /// </summary>
    public void firerangeattack()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
        }
        else
        {
            bool bCritical = false;
            if (_eOrder != EUtil.EOrderType.RangeAttack && _eOrder != EUtil.EOrderType.RangeSkill)
                return;
            
            EffectData.EffectInfo? effectInfo = CFunc.GetEffectData(_owner, _eOrder);

            if (_owner.TargetList == null)
            {
                return;
            }
            for (int i = 0; i < _owner.TargetList.Count; i++)
            {
                if (_owner.TargetList[i])
                {
                    bool bCall = false;
                    GameObject effectObject = AddEffectGameObject();
                    if (effectObject != null)
                    {
                        Projectile projectile = effectObject.GetComponent<Projectile>();
                        if (projectile)
                        {
                            eEffectType = EUtil.RangeEffectType.Projectile;
                            // effectInfo has a value here, since AddEffectGameObject returned an
                            // object only after the same lookup succeeded.
                            projectile.Init(_owner, _owner.TargetList[i], effectInfo.Value.keyPoint);
                            bCall = true;
                        }
                        LineEffect lineEffect = effectObject.GetComponentInChildren<LineEffect>();
                        if (lineEffect)
                        {
                            eEffectType = EUtil.RangeEffectType.Line;
                            lineEffect.Init(_owner, _owner.TargetList[i], CFunc.GetBodyDummy(_owner, 0));
                            _owner.TargetList[i].SetHit(_owner, out bCritical);
                            bCall = true;
                        }
                    }

                    if (bCall == false)
                    {
                        eEffectType = EUtil.RangeEffectType.End;
                        _owner.TargetList[i].SetHit(_owner, out bCritical);
                    }
                }
            }

            // eEffectType holds the last live target's result. If no target was alive, the value
            // from an earlier call stands. Only the End case advances the count, so projectile and
            // line events never return the turn from here.
            if (eEffectType == EUtil.RangeEffectType.End)
            {
                RangeAttackCount++;
                if (RangeAttackMaxCount <= RangeAttackCount)
                {
                    _owner.MyTurn = true;
                }
            }

            _owner.SetAttackBuffHit(bCritical);
            _owner.SetAddBuffHit(bCritical);
            if (bCritical == true)
            {
                SingletonMono<Managers>.I.Mob.AttackedBuffApply(_owner);
            }
        }
    }

    public void fireskill()
    {

    }

    /// <summary>
    /// Buff event. For buff orders it applies SetBuffHit with false to every live target, spawns
    /// the order's effect and calls SetAddBuffHit(true) on the owner. It does nothing for other
    /// orders and in tool mode.
    /// </summary>
    public void firebuff()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
        }
        else
        {
            if (_eOrder == EUtil.EOrderType.BuffAttack || _eOrder == EUtil.EOrderType.BuffSkill)
            {
                if (_owner.TargetList == null)
                {
                    return;
                }
                for (int i = 0; i < _owner.TargetList.Count; i++)
                {
                    if (_owner.TargetList[i])
                        _owner.TargetList[i].SetBuffHit(_owner, false);
                }

                GameObject effectObject = AddEffectGameObject();
                _owner.SetAddBuffHit(true);
            }
        }
    }

    /// <summary>
    /// Defend event: shows the owner's common defend effect, or the preview effect in tool mode.
    /// </summary>
    public void firedefence()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
            GameObject.Find("UI").GetComponent<AnimTest>().SetEffect();
        }
        else
        {
            _owner.SetCommonDefenseEffect();
        }
    }

    /// <summary>
    /// Death event: outside tool mode it hands off to the owner's DieBack.
    /// </summary>
    public void firedie()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
        }
        else
        {
            _owner.DieBack();
        }
    }

    /// <summary>
    /// Plays the raid cry sound. It needs no owner, so it also works in tool mode.
    /// </summary>
    public void firebosscry()
    {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Raid_Cry);
    }

    /// <summary>
    /// Wind-up event: spawns the start effect through SetStartEffect. That method branches on
    /// _eMobState rather than its argument, so the effect appears only while the state is Action.
    /// </summary>
    public void firedashaction()
    {
        if (_owner == null)
            return;

        if (CFunc.isToolMode)
        {
            GameObject.Find("UI").GetComponent<AnimTest>().SetEffect();
        }
        else
        {
            SetStartEffect(EUtil.EMobState.Action);
        }
    }

    /// <summary>
    /// Starts slow motion for hero skills. It saves the current Time.timeScale in oldTime and sets
    /// the event's float parameter as the new scale. It is skipped in fast mode, on boss maps and
    /// daily dungeons, for non-heroes and for plain attacks.
    /// </summary>
    public void slowstart(AnimationEvent aEv)
    {
        if (CFunc.isfast)
            return;

        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.Hero == false)
            return;
        if (_owner.SkillMode == SkillModeType.Attack)
            return;

        oldTime = Time.timeScale;

        Time.timeScale = aEv.floatParameter;
        int num = aEv.intParameter;
    }

    /// <summary>
    /// Ends slow motion under the same guards, except that it still runs in fast mode. There it
    /// restores EtcData.GameSpeed instead of oldTime. The value is written to the option's TimeSc
    /// first and then applied to Time.timeScale.
    /// </summary>
    public void slowend(AnimationEvent aEv)
    {
        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.Hero == false)
            return;
        if (_owner.SkillMode == SkillModeType.Attack)
            return;

        if (CFunc.isfast)
        {
            CFunc.GetOption().TimeSc = EtcData.GameSpeed;
        }
        else
        {
            CFunc.GetOption().TimeSc = oldTime;
        }
        Time.timeScale = CFunc.GetOption().TimeSc;
    }

    /// <summary>
    /// Shows the ground and monster gauges again and makes the owner's focus targets visible. It
    /// only applies to the hero outside boss maps and daily dungeons.
    /// </summary>
    public void screenon()
    {
        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.Hero == false)
            return;

        CFunc.ActiveAllGroundAndMonsterGauge(true);

        SingletonMono<Managers>.I.Mob.FocusTargetVisible(_owner, true);
    }

    /// <summary>
    /// Hides gauges and focus targets during hero skills. Unlike screenon, it is skipped in fast
    /// mode, so screenon can run without a matching screenoff.
    /// </summary>
    public void screenoff()
    {
        if (CFunc.isfast)
            return;
        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.Hero == false)
            return;

        CFunc.ActiveAllGroundAndMonsterGauge(false);
        SingletonMono<Managers>.I.Mob.FocusTargetVisible(_owner, false);
    }

    /// <summary>
    /// Tweens the body and shadow to a new scale. The float parameter multiplies the data Size, and
    /// the string parameter is the duration in seconds. Example: 1.5 with Size 2 over "0.5" scales
    /// to 3 in half a second. The string must parse as a number, or float.Parse throws.
    /// </summary>
    public void sizechange(AnimationEvent aEv)
    {
        float fScale = aEv.floatParameter;
        float size;
        string strSize;
        MobData.MobInfo MobInfo = _owner.Stat.MyData;
        size = fScale * MobInfo.Size;
        strSize = aEv.stringParameter;
        float fSizeChangeTime = float.Parse(strSize, System.Globalization.CultureInfo.InvariantCulture);
        iTween.ScaleTo(_owner.resourceBody.gameObject, iTween.Hash("scale", new Vector3(size, size, size), "time", fSizeChangeTime));
        if (_owner.shadow != null)
            iTween.ScaleTo(_owner.shadow.gameObject, iTween.Hash("scale", new Vector3(size, size, size), "time", fSizeChangeTime));
    }

    /// <summary>
    /// Starts one of fifteen camera effects picked by the event's int parameter. The float
    /// parameter sets the speed, and zero or a negative value falls back to 1. The string "1"
    /// disables camera position movement. The string "2" skips the effect entirely in Skill00 mode.
    /// </summary>
    public void camerastart(AnimationEvent aEv)
    {
        if (_owner == null)
            return;

        if (isAnimFast == true && CFunc.isfast == true)
            return;

        if (_owner.Hero == false)
            return;
        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.SkillMode == SkillModeType.Attack)
            return;

        int intParam = aEv.intParameter;
        float speed = aEv.floatParameter;
        // Guards against a zero or negative speed, which an event with an unset float parameter
        // would pass.
        if (speed <= 0)
            speed = 1.0f;

        bool bPosMove = true;
        if (aEv.stringParameter.Equals("1"))
            bPosMove = false;
        if(_owner.SkillMode == SkillModeType.Skill00)
        {
            if (aEv.stringParameter.Equals("2"))
                return;
        }

        // Effects 2, 3, 5, 8 and 9 take no target transform. Any int outside 0 to 14 does nothing.
        switch (intParam)
        {
            case 0:
                CFunc.MCamera().StartCameraEffect0(_owner.transform, speed, bPosMove);
                break;
            case 1:
                CFunc.MCamera().StartCameraEffect1(_owner.transform, speed, bPosMove);
                break;
            case 2:
                CFunc.MCamera().StartCameraEffect2(speed, bPosMove);
                break;
            case 3:
                CFunc.MCamera().StartCameraEffect3(speed, bPosMove);
                break;
            case 4:
                CFunc.MCamera().StartCameraEffect4(_owner.transform, speed, bPosMove);
                break;
            case 5:
                CFunc.MCamera().StartCameraEffect5(speed, bPosMove);
                break;
            case 6:
                CFunc.MCamera().StartCameraEffect6(_owner.transform, speed, bPosMove);
                break;
            case 7:
                CFunc.MCamera().StartCameraEffect7(_owner.transform, speed, bPosMove);
                break;
            case 8:
                CFunc.MCamera().StartCameraEffect8(speed, bPosMove);
                break;
            case 9:
                CFunc.MCamera().StartCameraEffect9(speed, bPosMove);
                break;
            case 10:
                CFunc.MCamera().StartCameraEffect10(_owner.transform, speed, bPosMove);
                break;
            case 11:
                CFunc.MCamera().StartCameraEffect11(_owner.transform, speed, bPosMove);
                break;
            case 12:
                CFunc.MCamera().StartCameraEffect12(_owner.transform, speed, bPosMove);
                break;
            case 13:
                CFunc.MCamera().StartCameraEffect13(_owner.transform, speed, bPosMove);
                break;
            case 14:
                CFunc.MCamera().StartCameraEffect14(_owner.transform, speed, bPosMove);
                break;
        }
    }

    /// <summary>
    /// Ends the camera effect picked by the int parameter under the same guards as camerastart. It
    /// is skipped while in Skill state, because the skill coroutines end their camera effects
    /// through EndCameraEffectBattleReady or EndCameraEffectBackZoomIn.
    /// </summary>
    public void cameraend(AnimationEvent aEv)
    {
        if (_owner.Hero == false)
            return;
        if (SingletonMono<Managers>.I.Map.IsBossMap || SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
            return;
        if (_owner.SkillMode == SkillModeType.Attack)
            return;
        if (_eMobState == EUtil.EMobState.Skill)
            return;

        int intParam = aEv.intParameter;
        bool bPosMove = true;
        if (aEv.stringParameter.Equals("1"))
            bPosMove = false;
        switch (intParam)
        {
            case 0:
                CFunc.MCamera().EndCameraEffect0(bPosMove);
                break;
            case 1:
                CFunc.MCamera().EndCameraEffect1(bPosMove);
                break;
            case 2:
                CFunc.MCamera().EndCameraEffect2(bPosMove);
                break;
            case 3:
                CFunc.MCamera().EndCameraEffect3(bPosMove);
                break;
            case 4:
                CFunc.MCamera().EndCameraEffect4(bPosMove);
                break;
            case 5:
                CFunc.MCamera().EndCameraEffect5(bPosMove);
                break;
            case 6:
                CFunc.MCamera().EndCameraEffect6(bPosMove);
                break;
            case 7:
                CFunc.MCamera().EndCameraEffect7(bPosMove);
                break;
            case 8:
                CFunc.MCamera().EndCameraEffect8(bPosMove);
                break;
            case 9:
                CFunc.MCamera().EndCameraEffect9(bPosMove);
                break;
            case 10:
                CFunc.MCamera().EndCameraEffect10(bPosMove);
                break;
            case 11:
                CFunc.MCamera().EndCameraEffect11(bPosMove);
                break;
            case 12:
                CFunc.MCamera().EndCameraEffect12(bPosMove);
                break;
            case 13:
                CFunc.MCamera().EndCameraEffect13(bPosMove);
                break;
            case 14:
                CFunc.MCamera().EndCameraEffect14(bPosMove);
                break;
        }
    }

    /// <summary>
    /// Time scale saved by slowstart and restored by slowend. It starts at normal speed.
    /// </summary>
    private float oldTime = 1;
    /// <summary>
    /// Preview playback for the animation tool. It plays clips directly and sets the Die and Stand
    /// bools, but never touches _eOrder or _eMobState or starts coroutines, so no turn logic runs.
    /// </summary>
    public void ToolPlayOrder(EUtil.EOrderType eOrder)
    {
        if ( ! _anim)
            return;

        switch (eOrder)
        {
            case EOrderType.Move:
                _anim.Play("Move", 0, 0.05f);
                _anim.SetBool("Stand", false);
                break;
            case EOrderType.DashAction:
                if (CheckAnim("Action"))
                    _anim.Play("Action", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.Stand:
                _anim.Play("Stand", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.Hit:
                if (CheckAnim("Hit"))
                    _anim.Play("Hit", 0, 0.1f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.HitDown:
                if (CheckAnim("HitDown"))
                    _anim.Play("HitDown", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.Defense:                
                if (CheckAnim("Defense"))
                    _anim.Play("Defense", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.Attack:
                if (CheckAnim("Attack00"))
                    _anim.Play("Attack00", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.ToolSkill0:
                if (CheckAnim("Skill00"))
                    _anim.Play("Skill00", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.ToolSkill1:
                if (CheckAnim("Skill01"))
                    _anim.Play("Skill01", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
            case EOrderType.Die:
                if (CheckAnim("Die"))
                    _anim.Play("Die", 0, 0.05f);
                _anim.SetBool("Die", true);
                break;
            case EOrderType.StandUp:
                if (CheckAnim("StandUp"))
                    _anim.Play("StandUp", 0, 0.05f);
                _anim.SetBool("Die", false);
                _anim.SetBool("Stand", true);
                break;
        }
    }

    bool CheckAnim(string szClip)
    {
        return false;
    }
    #endregion

    /// <summary>
    /// Spawns start effects when an attack, skill or Action clip begins. The branch is picked by
    /// _eMobState, and the eState argument is not read. The effect data comes from SkillData0,
    /// SkillData1 or AttackData by skill mode, and -1 means no effect. If any prefab fails to load,
    /// the whole method returns and later effects are skipped.
    /// </summary>
    void SetStartEffect(EUtil.EMobState eState)
    {
        if (_eMobState == EUtil.EMobState.Attack || _eMobState == EUtil.EMobState.Skill)
        {
            int[] stEffectImage = new int[2];
            int hitEffectImage = -1;
            if (_owner.SkillMode == EUtil.SkillModeType.Skill00)
            {
                stEffectImage[0] = _owner.Stat.SkillData0.PlusStartEffectImage;
                stEffectImage[1] = _owner.Stat.SkillData0.PlusStartEffectImage2;
                hitEffectImage = _owner.Stat.SkillData0.PlusStartHitEffectImage;
            }
            else if (_owner.SkillMode == EUtil.SkillModeType.Skill01)
            {
                stEffectImage[0] = _owner.Stat.SkillData1.PlusStartEffectImage;
                stEffectImage[1] = _owner.Stat.SkillData1.PlusStartEffectImage2;
                hitEffectImage = _owner.Stat.SkillData1.PlusStartHitEffectImage;
            }
            else
            {
                stEffectImage[0] = _owner.Stat.AttackData.PlusStartEffectImage;
                stEffectImage[1] = _owner.Stat.AttackData.PlusStartEffectImage2;
                hitEffectImage = _owner.Stat.AttackData.PlusStartHitEffectImage;
            }

            // Up to two caster-side start effects are placed at a battlefield centre or at the
            // owner's dummy. Unlike AddEffectGameObject, they are not parented.
            for (int i = 0; i < 2; i++)
            {
                if (stEffectImage[i] != -1)
                {
                    EffectData.EffectInfo? effectInfo = EffectData.I.GetEffect(stEffectImage[i]);
                    if (effectInfo != null)
                    {
                        GameObject eff = Resources.Load(CFunc.SetString("Effect/", effectInfo.Value.EffectName)) as GameObject;
                        if (eff == null)
                            return;

                        GameObject pEff = (GameObject)Instantiate(eff);
                        if (effectInfo.Value.keyPoint == 100)
                        {
                            if (_owner.Hero)
                                pEff.transform.position = CFunc.tEnemyCenter.position;
                            else
                                pEff.transform.position = CFunc.tMyCenter.position;
                        }
                        else if (effectInfo.Value.keyPoint == 101)
                        {
                            if (_owner.Hero)
                                pEff.transform.position = CFunc.tMyCenter.position;
                            else
                                pEff.transform.position = CFunc.tEnemyCenter.position;
                        }
                        else
                        {
                            // The dummy's local offset is added unrotated to the owner's world
                            // position.
                            pEff.transform.position = _owner.transform.position + CFunc.GetBodyDummy(_owner, effectInfo.Value.keyPoint).localPosition;
                        }

                        Vector3 vLocalPosition = Vector3.zero;
                        vLocalPosition.x = pEff.transform.localPosition.x;
                        vLocalPosition.y = pEff.transform.localPosition.y;
                        vLocalPosition.z = pEff.transform.localPosition.z;

                        if (!_owner.Hero)
                            pEff.transform.localRotation = Quaternion.Euler(_owner.Rot);
                        pEff.transform.forward = _owner.transform.forward;
                        pEff.transform.localPosition = vLocalPosition;
                        CFunc.ReLocalScale(pEff, _owner.Stat.MyData.Size);
                    }
                }
            }

            // The hit start effect is spawned once per live target at that target's dummy or
            // centre and scaled by the target's Size. A centre-anchored effect is therefore
            // stacked once per target.
            if (hitEffectImage != -1)
            {
                // 타겟한마리만 할수도, 범위형 일수도 있으니 합리적인 하드코딩으로 해보자.
                EffectData.EffectInfo? effectInfo = EffectData.I.GetEffect(hitEffectImage);
                if (effectInfo != null)
                {
                    if (_owner.TargetList.Count > 0)
                    {
                        for (int i = 0; i < _owner.TargetList.Count; i++)
                        {
                            Body body = _owner.TargetList[i];
                            if(body)
                            {
                                GameObject eff = Resources.Load(CFunc.SetString("Effect/", effectInfo.Value.EffectName)) as GameObject;
                                if (eff == null)
                                    return;

                                GameObject pEff = (GameObject)Instantiate(eff);
                                if (effectInfo.Value.keyPoint == 100)
                                {
                                    if (_owner.Hero)
                                        pEff.transform.position = CFunc.tEnemyCenter.position;
                                    else
                                        pEff.transform.position = CFunc.tMyCenter.position;
                                }
                                else if (effectInfo.Value.keyPoint == 101)
                                {
                                    if (_owner.Hero)
                                        pEff.transform.position = CFunc.tMyCenter.position;
                                    else
                                        pEff.transform.position = CFunc.tEnemyCenter.position;
                                }
                                else
                                {
                                    pEff.transform.position = body.transform.position + CFunc.GetBodyDummy(body, effectInfo.Value.keyPoint).localPosition;
                                }

                                Vector3 vLocalPosition = Vector3.zero;
                                vLocalPosition.x = pEff.transform.localPosition.x;
                                vLocalPosition.y = pEff.transform.localPosition.y;
                                vLocalPosition.z = pEff.transform.localPosition.z;

                                // An enemy target takes the caster's Rot before being turned to
                                // the target's facing.
                                if (!body.Hero)
                                    pEff.transform.localRotation = Quaternion.Euler(_owner.Rot);
                                pEff.transform.forward = body.transform.forward;
                                pEff.transform.localPosition = vLocalPosition;
                                CFunc.ReLocalScale(pEff, body.Stat.MyData.Size);
                            }
                        }
                    }
                }
            }
        }
        else if (_eMobState == EUtil.EMobState.Action)
        {
            // The Action wind-up uses a single StartEffectImage and parents the effect, so it
            // follows the anchor.
            int action = -1;

            if (_owner.SkillMode == EUtil.SkillModeType.Skill00)
            {
                action = _owner.Stat.SkillData0.StartEffectImage;
            }
            else if (_owner.SkillMode == EUtil.SkillModeType.Skill01)
            {
                action = _owner.Stat.SkillData1.StartEffectImage;
            }
            else
            {
                action = _owner.Stat.AttackData.StartEffectImage;
            }

            if (action != -1)
            {
                EffectData.EffectInfo? effectInfo = EffectData.I.GetEffect(action);
                if (effectInfo != null)
                {
                    GameObject eff = Resources.Load(CFunc.SetString("Effect/", effectInfo.Value.EffectName)) as GameObject;
                    if (eff == null)
                        return;
                    // The skill start sound plays only after the prefab has loaded.
                    SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_skill_s_effect);
                    GameObject pEff = (GameObject)Instantiate(eff);

                    if (effectInfo.Value.keyPoint == 100)
                    {
                        if (_owner.Hero)
                            pEff.transform.parent = CFunc.tEnemyCenter;
                        else
                            pEff.transform.parent = CFunc.tMyCenter;
                    }
                    else if (effectInfo.Value.keyPoint == 101)
                    {
                        if (_owner.Hero)
                            pEff.transform.parent = CFunc.tMyCenter;
                        else
                            pEff.transform.parent = CFunc.tEnemyCenter;
                    }
                    else
                    {
                        pEff.transform.parent = CFunc.GetBodyDummy(_owner, effectInfo.Value.keyPoint);
                    }

                    // The effect is zeroed onto its anchor before the rotation and scale are
                    // applied.
                    pEff.transform.localPosition = Vector3.zero;

                    Vector3 vLocalPosition = Vector3.zero;
                    vLocalPosition.x = pEff.transform.localPosition.x;
                    vLocalPosition.y = pEff.transform.localPosition.y;
                    vLocalPosition.z = pEff.transform.localPosition.z;
                    if (!_owner.Hero)
                        pEff.transform.localRotation = Quaternion.Euler(_owner.Rot);
                    pEff.transform.forward = _owner.transform.forward;
                    pEff.transform.localPosition = vLocalPosition;
                    CFunc.ReLocalScale(pEff, _owner.Stat.MyData.Size);
                }
            }
        }
    }

}
