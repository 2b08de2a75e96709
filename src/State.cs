/*
 * Keeps a mob's runtime stats on its Unity object: level, current, previous and maximum HP, skill
 * points, an attack counter and its buffs. Init must run first: it stores the owning Body, looks
 * up the attack and two skill entries through SkillData, fills HP to the mob's maximum and turns
 * buff indices into BuffState entries. SyncHp later overwrites HP and tells the owner to die at
 * zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class State : MonoBehaviour
{
    private Body _owner;

    //Mob 데이터
    private MobData.MobInfo _myData;
    private SkillData.SkillInfo _AttackData;
    private SkillData.SkillInfo _SkillData0;
    private SkillData.SkillInfo _SkillData1;

    // Resource
    private int _Level = 1;
    private float _HP;//현재 HP
    private float _BeforeHP;
    private float _MaxHP;//최대HP
    private float _SkillPoint;
    private int _AccumulatedAttack;
    public List<BuffState> BuffStates;

    public MobData.MobInfo MyData
    {
        get { return _myData; }
    }
    public SkillData.SkillInfo AttackData
    {
        get { return _AttackData; }
    }
    public SkillData.SkillInfo SkillData0
    {
        get { return _SkillData0; }
    }
    public SkillData.SkillInfo SkillData1
    {
        get { return _SkillData1; }
    }
    public int Level
    {
        get { return _Level; }
        set { _Level = value; }
    }
    public float HP
    {
        get { return _HP; }
        set { _HP = value; }
    }
    public float BeforeHP
    {
        get { return _BeforeHP; }
        set { _BeforeHP = value; }
    }
    public float MaxHP
    {
        get {return _MaxHP;}
        set { _MaxHP = value; }
    }
    public float SkillPoint
    {
        get { return _SkillPoint; }
        set { _SkillPoint = value; }
    }
    public int AccumulatedAttack
    {
        get { return _AccumulatedAttack; }
        set { _AccumulatedAttack = value; }
    }
    public float NowHpPercent
    {
        get
        {
            // Percentage of the maximum, e.g. HP 30 of MaxHP 120 gives 25.
            return (this.HP / this.MaxHP) * 100;
        }
    }
    public void SetDefaultHp(float maxhp)
    {
        // All three start equal, so the mob begins at full health.
        this.BeforeHP = this._HP = this._MaxHP = maxhp;
    }
    public void SetCurrentHp(float hp)
    {
        this.BeforeHP = this._HP = hp;
    }
    /// <summary>
    /// Calling Init again recreates BuffStates and resets HP from mobInfo.Hp, discarding earlier
    /// buffs and damage.
    /// </summary>
    public void Init(Body _o, MobData.MobInfo mobInfo,int Level, List<int> buffs = null)
    {
        _owner = _o;
        this._Level = Level;
        BuffStates = new List<BuffState>();
        _myData = mobInfo;
        SkillData.SkillInfo? AttackData = SkillData.I.GetSkill(mobInfo.AttackIndex);
        if(AttackData.HasValue)
            _AttackData = AttackData.Value;
        else
            _AttackData.Init();


        SkillData.SkillInfo? Skill0 = SkillData.I.GetSkill(mobInfo.SkillIndex0);
        if(Skill0.HasValue)
        {
            // Skill points are seeded only from the first skill's MPConsume; without that skill
            // they are not set here.
            _SkillPoint = Skill0.Value.MPConsume;
            _SkillData0 = Skill0.Value;
        }
        else
            _SkillData0.Init();
        SkillData.SkillInfo? Skill1 = SkillData.I.GetSkill(mobInfo.SkillIndex1);
        if (Skill1.HasValue)
            _SkillData1 = Skill1.Value;
        else
            _SkillData1.Init();

        this.SetDefaultHp(mobInfo.Hp);
        this.AddActiveBuffState(buffs);
    }

    private void AddActiveBuffState(List<int> buffs)
    {
        if (buffs == null)
            return; 
        for (int i = 0; i < buffs.Count; i++)
        {
            // An index of -1 is skipped as an empty slot.
            if (buffs[i] == -1)
                continue;

            this.AddActiveBuffState(buffs[i]);
        }
    }
    private void AddActiveBuffState(int index)
    {
        BuffData.BuffInfo? buff = BuffData.I.GetBuffInfo(index);
        // Indices with no buff info, or not of type ActiveBuff, are dropped silently.
        if (buff.HasValue)
            if (buff.Value.BuffType == EUtil.BuffType.ActiveBuff)
            {
                BuffState setbuff = new BuffState();
                setbuff.Attacker = _owner;
                setbuff.buffData = buff.Value;
                // BuffInfo is a struct, so this changes only the copy held by this BuffState.
                setbuff.buffData.TurnCheck = EUtil.BuffTurnCheckType.None;
                BuffStates.Add(setbuff);
            }
    }

    public bool IsFullHp()
    {
        // Exact float equality, true when HP was set to MaxHP itself, as SetDefaultHp and SyncHp's
        // clamp do.
        return this.HP == this.MaxHP;
    }
    public void SyncHp(float hp)
    {
        // Only the top is clamped: 150 against a max of 120 becomes 120, while negative values
        // pass through.
        if (hp > _MaxHP)
            hp = _MaxHP;
        BeforeHP = _HP = hp;
        // The IsDie check keeps repeated syncs at or below zero from calling SetDie twice.
        if (_HP <= 0 && _owner.IsDie == false)
            _owner.SetDie(null, false, EUtil.DieState.CommonDie);
    }

    public class BuffState
    {
        /// <summary>
        /// For buffs added by Init this is the owner itself.
        /// </summary>
        public Body Attacker;
        public GameObject effect;
        public BuffData.BuffInfo buffData;
        public int TurnC;
    }
}
