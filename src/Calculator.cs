/*
 * Computes and applies combat numbers for the Body bound by Init: queued hit results, HP loss and
 * gain, deaths with gold rewards, and skill-point gain and spend. Damage runs in two phases
 * through SetDamage. With bBefore set, it rolls miss and critical, computes damage from attack,
 * defense, level, property and buff values, appends the result to per-attacker-slot queues and
 * lowers only the predicted BeforeHP. A later call without bBefore takes the oldest queued entry
 * for that slot, applies it to real HP through SetMinusHP and triggers reflection. Init must run
 * first, because the per-slot lists are only created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Calculator : MonoBehaviour
{
	/// <summary>
	/// Serves two roles: the level difference where damage scaling switches from 2% per level to a
	/// flat half, and the cap on the miss-rate reduction in CheckMiss.
	/// </summary>
	private const int LevelGap = 20;

	/// <summary>
	/// The defender every calculation is made for; attackers are passed in per call.
	/// </summary>
	private Body _owner;

	//공격자의 슬랏별 데미지.	
	IDictionary<EUtil.MobSlot, List<float>>	fAttackDamage		= new SortedDictionary<EUtil.MobSlot, List<float>>();
	//크리 유무.
	IDictionary<EUtil.MobSlot, List<bool>>	bAttackCri			= new SortedDictionary<EUtil.MobSlot, List<bool>>();
	//미스 유무.
	IDictionary<EUtil.MobSlot, List<bool>>	bMissDamage			= new SortedDictionary<EUtil.MobSlot, List<bool>>();
	//리플렉션 유무.
	IDictionary<EUtil.MobSlot, List<bool>>	bReflectionDamage	= new SortedDictionary<EUtil.MobSlot, List<bool>>();

    void Start()
    {
    }

	/// <summary>
	/// Must run once before any damage is queued, because SetDamage and the action-command methods
	/// index these dictionaries by slot without creating entries.
	/// </summary>
	public void Init(Body b)
	{
		_owner = b;

		// Covers every slot from None up to, but not including, Max; a second call would throw,
		// since Dictionary.Add rejects an existing key.
		for (EUtil.MobSlot eSlot = EUtil.MobSlot.None; eSlot < EUtil.MobSlot.Max; eSlot++)
		{
			fAttackDamage.Add(eSlot, new List<float>());
			bAttackCri.Add(eSlot, new List<bool>());
			bMissDamage.Add(eSlot, new List<bool>());
		}
	}

	/// <summary>
	/// After this the three dictionaries are null, so the second phase of SetDamage returns false
	/// at its first null check.
	/// </summary>
	public void Delete()
	{
		if (fAttackDamage != null) { fAttackDamage.Clear(); fAttackDamage = null; }
		if (bAttackCri != null) { bAttackCri.Clear(); bAttackCri = null; }
		if (bMissDamage != null) { bMissDamage.Clear(); bMissDamage = null; }
	}

    /// <summary>
    /// Runs as a coroutine because the hero branch spawns one effect per target with a short delay
    /// between them.
    /// </summary>
    public void RandomSkillPoint(bool isAttack, bool isAddPoint)
    {
        StartCoroutine(RandomSkillPointDetail(isAttack, isAddPoint));
    }

    IEnumerator RandomSkillPointDetail(bool isAttack, bool isAddPoint)
    {
        // Exits before any effect or point is produced when there is no owner or target list.
        if (_owner == null || _owner.TargetList == null) yield break;

        if (_owner.Hero)
        {
            //랜덤으로 뿌려지는 스킬포인트
            int iran = 1;
            int iCnt = 0;
            // With iran fixed at 1, this equals the target count minus one. When every target is
            // present, only the effect spawned for the last target carries the magic point, so the
            // point is added once per call.
            int itotalCnt = (iran * _owner.TargetList.Count) - 1;
            for (int i = 0; i < iran; i++)
            {
                for (int k = 0; k < _owner.TargetList.Count; k++)
                {
                    if (_owner.TargetList[k])
                    {
                        // Staggers the spawns by 0.05 s each, so three targets finish after about
                        // 0.15 s.
                        yield return new WaitForSeconds(0.05f);
                        GameObject tt = (GameObject)Instantiate(Resources.Load("Effect/skillpoint"));
                        tt.name = "skillpoint";

                        if (iCnt >= itotalCnt && isAddPoint != false)
                        {
                            tt.GetComponent<MagneticEffect>().Init(_owner, _owner.TargetList[k],
                                                     _owner.Stat.MyData.GetMagicPointOnAttack, EUtil.MagneticEffectType.SkillPoint);
                        }
                        else
                        {
                            tt.GetComponent<MagneticEffect>().Init(_owner, _owner.TargetList[k],
                                                     0.0f, EUtil.MagneticEffectType.SkillPoint);
                        }

                        iCnt++;
                    }
                }
            }
        }
        else
        {
            // Non-hero owners receive the point directly, without a visual effect.
            if (isAddPoint) SetPlusSkillPoint(_owner.Stat.MyData.GetMagicPointOnAttack);
        }
    }

    /// <summary>
    /// Spends the MP cost of the owner's current SkillMode, not of the passed argument. A mode
    /// other than Skill00 or Skill01 spends nothing.
    /// </summary>
    public void RestSetSkillPoint(EUtil.SkillModeType skillMode)
    {
        if (!_owner.IsDie)
        {
            float SkillPoint = 0;

            if (_owner.SkillMode == EUtil.SkillModeType.Skill00)
            {
                SkillData.SkillInfo skillInfo = _owner.Stat.SkillData0;
                SkillPoint = skillInfo.MPConsume;
            }
            else if (_owner.SkillMode == EUtil.SkillModeType.Skill01)
            {
                SkillPoint = _owner.Stat.SkillData1.MPConsume;
            }

            _owner.Stat.SkillPoint -= SkillPoint;

            // Clamps at zero, so spending 50 with 30 stored leaves 0 rather than -20.
            if (_owner.Stat.SkillPoint < 0.0f)
            {
                _owner.Stat.SkillPoint = 0.0f;
            }
        }
    }

    public void ResetSkillPoint()
    {
        _owner.Stat.SkillPoint = 0;
    }

    /// <summary>
    /// Adds gained points, possibly doubled, then caps the total at the MP cost of the owner's
    /// highest skill.
    /// </summary>
    public void SetPlusSkillPoint(float point)
    {
        if (!_owner.IsDie)
        {
            float vitality = 1.0f;

            if (SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Passive_Win))
            {
                float chanceValue = SingletonMono<Managers>.I.Mob.GetAddValueBuff(_owner, EUtil.BuffEffect.Passive_Win, 0);

                // Random.Range with int arguments returns 0 to 99, so a buff value of 30 gives a
                // 30% chance to double the gain.
                if(Random.Range(0, 100) < chanceValue)
                {
                    vitality = 2f;
                }
            }

            _owner.Stat.SkillPoint += point * vitality;

            float maxSkillPoint = 0;

            // The cap is the cost of the second skill when the owner has two skills, otherwise the
            // first. With any other count the cap stays 0, which clamps the total back to 0.
            if (_owner.Stat.MyData.SkillTotalCnt == 2)
            {
                SkillData.SkillInfo skillInfo = _owner.Stat.SkillData1;
                maxSkillPoint = skillInfo.MPConsume;
            }
            else if (_owner.Stat.MyData.SkillTotalCnt == 1)
            {
                maxSkillPoint = _owner.Stat.SkillData0.MPConsume;
            }

            if (_owner.Stat.SkillPoint > maxSkillPoint)
                _owner.Stat.SkillPoint = maxSkillPoint;
        }
    }

	/// <summary>
	/// Heals by f raised by the team heal-up buff percentage and rounded down. For example, 100
	/// with a 20 buff becomes 120. Zero input returns before any message.
	/// </summary>
	public void SetPlusHP(float f)
	{
		if (f == 0)
			return;

		float ftemp = SingletonMono<Managers>.I.Mob.GetAddValueBuff(_owner, EUtil.BuffEffect.Leader_Team_HealUp, 0);
		f += f * ftemp / 100f;

		f = Mathf.Floor(f);

		// A body already dead, or predicted to die, is not healed; only a debug line is logged.
		if (!_owner.IsDie && !_owner.IsBeforeDie)
		{
			SingletonMono<Managers>.I.Msg.MsgText(LangData.Get(_owner.Stat.MyData.Name), string.Empty, EUtil.MessageType.AddHP, f);

			_owner.Stat.HP += f;
			// BeforeHP is raised too, so the predicted HP used by queued hits stays in step with
			// real HP.
			_owner.Stat.BeforeHP += f;

			if (_owner.Stat.HP >= _owner.Stat.MaxHP)
			{
				_owner.Stat.HP = _owner.Stat.MaxHP;
				_owner.Stat.BeforeHP = _owner.Stat.MaxHP;
			}

			if (!_owner.Hero && UIMobInfo.GetActive())
			{
				// The heal is passed as a negative value, the opposite sign to the damage values
				// SetMinusHP and MasterSkillMinusHP pass.
				UIMobInfo.Visible(_owner, -f, true);
			}
		} else if(_owner.Hero)
		{
			Debug.Log("Hero State Die!!!! AddHP!!!!");
		} else
		{
			Debug.Log("Enemy State Die!!!! AddHP!!!!");
		}
	}

    /// <summary>
    /// Applies buff damage over time straight to HP and BeforeHP, bypassing the hit queues, and
    /// kills the owner at zero.
    /// </summary>
    public void BuffMinusHP(Body attacker, float f)
    {
        f = Mathf.Floor(f);

        // Damage is only subtracted while HP is not negative; the death check below still runs
        // either way.
        if (_owner.Stat.HP >= 0)
        {
            _owner.Stat.HP -= f;
            _owner.Stat.BeforeHP -= f;

            //퀘스트 보스 처리
            if (SingletonMono<Managers>.I.Battle.IsQuest == true)
            {
                MobData.MobInfo mobinfo = _owner.Stat.MyData;
                if(mobinfo.Index == 601)
                {
                    if(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 52 && _owner.Stat.HP <= 50)
                    {
                        if(_owner.Stat.HP <= 0)
                            _owner.Stat.HP = 1;
                        return;
                    }
                }
                else if(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 55 && _owner.Stat.HP <= 0)
                {
                    if (_owner.Stat.HP <= 0)
                        _owner.Stat.HP = 1;
                    return;
                }
            }
            
        }

        // Zeroes both HP values before dying, so later reads never see a negative HP.
        if (_owner.Stat.HP <= 0)
        {
            _owner.Stat.HP = 0;
            _owner.Stat.BeforeHP = 0;

            if (!_owner.IsDie)
            {
                if (!_owner.Hero)
                {
                    SingletonMono<Managers>.I.Mob.DeleteHpMark(_owner.name);
                    // Only non-hero deaths remove the HP marker and award kill gold after buffs; a
                    // hero just dies.
                    _owner.SetDie(attacker, true, EUtil.DieState.CommonDie);

                    if (SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Pvp)
                    {
                        SingletonMono<Managers>.I.Battle.PlayGold += SingletonMono<Managers>.I.Mob.GetKillGoldBuffApply(_owner.Stat.MyData.BattleGold, attacker);
                        CFunc.GetHUDC().SetMoney(_owner.gameObject);
                    }
                }
                else
                {
                    _owner.SetDie(attacker, true, EUtil.DieState.CommonDie);
                }
            }
        }
    }

	/// <summary>
	/// Applies master-skill damage straight to HP with camera shake, damage text and HP bar, then
	/// kills at zero with no attacker recorded.
	/// </summary>
	public void MasterSkillMinusHP(float f, bool isLast)
	{
		f = Mathf.Floor(f);

		CFunc.MCamera().CameraShake();
		UIMobInfo.Visible(_owner, f, true);

		_owner.AddDamageText(EUtil.DamageType.Common, f);

		if (_owner.Stat.HP >= 0)
		{
			_owner.Stat.HP -= f;
			_owner.Stat.BeforeHP -= f;
		}

		if (_owner.Stat.HP <= 0)
		{
			_owner.Stat.HP = 0;
			_owner.Stat.BeforeHP = 0;

			if (!_owner.IsDie)
			{
				SingletonMono<Managers>.I.Mob.DeleteHpMark(_owner.name);
				_owner.SetDie(null, true, EUtil.DieState.CommonDie);

				if (SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Pvp)
				{
					// Kill gold here is the raw BattleGold, without the attacker-based kill-gold
					// buff used elsewhere.
					SingletonMono<Managers>.I.Battle.PlayGold += _owner.Stat.MyData.BattleGold;
					CFunc.GetHUDC().SetMoney(_owner.gameObject);
				}

				SingletonMono<Managers>.I.Msg.MsgText(LangData.Get("Text_572"), LangData.Get(_owner.Stat.MyData.Name), EUtil.MessageType.Die, 0f);
			}
		}
	}

	/// <summary>
	/// Applies one dequeued hit to real HP, showing miss, zero-damage, critical or normal text, and
	/// handles death. BeforeHP is not touched here because the first phase of SetDamage already
	/// lowered it.
	/// </summary>
	void SetMinusHP(Body attacker, float f, bool cri, bool isMiss)
	{
		f = Mathf.Floor(f);

		bool self = attacker == _owner;

		// Self damage, as from reflection, skips the HP bar, miss and zero handling and camera
		// shake, and shows text only when above zero.
		if (self)
		{
			if(f > 0f)
				_owner.AddDamageText(EUtil.DamageType.Common, f);
			_owner.Stat.HP -= f;
		}
		else
		{
			if (!_owner.Hero && SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.BossRaid)
			{
				UIMobInfo.Visible(_owner, f, true);
			}

			// A miss or a zero hit returns before any HP change or death check.
			if (isMiss)
			{
				_owner.AddDamageText(EUtil.DamageType.Miss, 0f);
				SingletonMono<Managers>.I.Msg.MsgText(LangData.Get(attacker.Stat.MyData.Name),
									LangData.Get(_owner.Stat.MyData.Name), EUtil.MessageType.Miss, 0f);
				return;
			}
			else if (f == 0)
			{
				_owner.AddDamageText(EUtil.DamageType.DisableDamage, 0f);
				SingletonMono<Managers>.I.Msg.MsgText(LangData.Get(attacker.Stat.MyData.Name),
									LangData.Get(_owner.Stat.MyData.Name), EUtil.MessageType.DisableDamage, 0f);
				return;
			}
			else
			{
				CFunc.MCamera().CameraShake();

				if (_owner.Stat.HP >= 0)
				{
					_owner.Stat.HP -= f;
				}

                //퀘스트 보스 처리
                if (SingletonMono<Managers>.I.Battle.IsQuest == true)
                {
                    MobData.MobInfo mobinfo = _owner.Stat.MyData;
                    if (mobinfo.Index == 601)
                    {
                        if (SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 52 && _owner.Stat.HP <= 50)
                        {
                            // Quest exception for this boss: once HP falls to 50 or below in the
                            // first quest, or to 0 in the second, a lethal hit is reset to 100 HP,
                            // the camera event plays and the method returns before death handling.
                            if (_owner.Stat.HP <= 0)
                                _owner.Stat.HP = 100;

                            GameObject questQuiet = Camera.main.gameObject;
                            questQuiet.GetComponent<CameraEvent>().QuestCameraEvent();
                            return;
                        }
                        else if (SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 55 && _owner.Stat.HP <= 0)
                        {
                            if (_owner.Stat.HP <= 0)
                                _owner.Stat.HP = 100;

                            GameObject questQuiet = Camera.main.gameObject;
                            questQuiet.GetComponent<CameraEvent>().QuestCameraEvent();
                            return;
                        }
                    }
                }

                if (cri)
				{
					_owner.AddDamageText(EUtil.DamageType.Critical, f);
					SingletonMono<Managers>.I.Msg.MsgText(LangData.Get(attacker.Stat.MyData.Name), 
										LangData.Get(_owner.Stat.MyData.Name), EUtil.MessageType.Critical, 0f);
				}
				else
				{
					_owner.AddDamageText(EUtil.DamageType.Common, f);					
				}

				// Lifesteal-style buffs are applied only for hits from another body, never for
				// self damage.
				if (attacker && attacker != _owner)
				{
					SingletonMono<Managers>.I.Mob.ApplyBloodysuckingBuff(attacker);
				}
			}
		}

		if (_owner.Stat.HP <= 0)
		{
			_owner.Stat.HP = 0;
			_owner.Stat.BeforeHP = 0;

			if (!_owner.IsDie)
			{
				// On a kill, an attacker with this passive heals a percent of its own max HP. For
				// example, max 2000 with a value of 5 heals 100 through its own Calculator.
				if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.Passive_Wood))
				{					
					float fAddValue = SingletonMono<Managers>.I.Mob.GetAddValueBuff(attacker, EUtil.BuffEffect.Passive_Wood, 0);
					float fReAddHP = attacker.Stat.MaxHP * fAddValue / 100f;

					attacker.Cal.SetPlusHP(fReAddHP);
				}

				if (!_owner.Hero)
				{
					SingletonMono<Managers>.I.Mob.DeleteHpMark(_owner.name);
					// The second argument is false here, while the buff and master-skill deaths
					// pass true.
					_owner.SetDie(attacker, false, EUtil.DieState.CommonDie);

					SingletonMono<Managers>.I.Msg.MsgText(LangData.Get(attacker.Stat.MyData.Name), 
											LangData.Get(_owner.Stat.MyData.Name), EUtil.MessageType.Die, 0f);

					if (SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Pvp)
					{
						SingletonMono<Managers>.I.Battle.PlayGold += SingletonMono<Managers>.I.Mob.GetKillGoldBuffApply(_owner.Stat.MyData.BattleGold, attacker);
						CFunc.GetHUDC().SetMoney(_owner.gameObject);
					}

					// Returning here skips the else branch only; both branches end the method.
					return;
				}
				else
				{
					_owner.SetDie(attacker, false, EUtil.DieState.CommonDie);
				}
			}
		}
	}

	/// <summary>
	/// Hits the attacker with reflected damage. Its predicted HP is always lowered, but real HP
	/// only changes when isDummyTest is false, through a self hit on the attacker's own Calculator.
	/// </summary>
	public void ReflectionDamage(Body attacker, float Damage, bool isDummyTest)
	{
		Damage = Mathf.Floor(Damage);

        if (Damage == 0)
            return;

		if (attacker.Stat.BeforeHP > 0)
		{
			attacker.Stat.BeforeHP -= Damage;
		}

		if (attacker.Stat.BeforeHP <= 0)
		{
			attacker.Stat.BeforeHP = 0;
			// Marks the attacker as predicted dead so other code can react before real HP reaches
			// zero.
			attacker.IsBeforeDie = true;
		}

		if(!isDummyTest)
        	attacker.Cal.SetMinusHP(attacker, Damage, false, false);
	}

	/// <summary>
	/// Returns the miss flag of the hit computed or applied. The second phase also returns false
	/// when nothing is queued for the attacker's slot.
	/// </summary>
	public bool SetDamage(Body attacker, EUtil.SkillModeType eSkillNum, bool bBefore = false)
	{
		if (bBefore)
		{
			// A defender protected by the disable-damage buff is never rolled for a miss; the hit
			// is queued as a 0-damage non-miss.
			bool isTranquilben = SingletonMono<Managers>.I.Mob.BuffDisableDamage(_owner, attacker, eSkillNum) ;
			bool isMiss = false;

			if (!isTranquilben)
				isMiss = CheckMiss(attacker, eSkillNum);
			
			// The miss flag is queued before the damage, and the critical flag after it. All three
			// lists gain one entry per call, which keeps them aligned.
			bMissDamage[attacker.eSlotNum].Add(isMiss);

			float damage = 0f;
			
			bool isCri = false;

			if (!isMiss && !isTranquilben) //평온함       
			{
				//공격력 구하기.
				float attackPower = CalcAttack(attacker, eSkillNum, ref isCri);

				//방어도 구하기.
				float defensePoint = 0f;
			
				defensePoint = CalcDefense(attacker);
	
				// Defense is a fraction below 1, so 400 attack against 0.25 defense gives 300
				// before buffs.
				damage = attackPower * (1 - defensePoint);

				damage = SingletonMono<Managers>.I.Mob.BuffFinalDamage(damage, _owner, attacker);

				float damageUp = PropertyPlusDamage(attacker);

                if (damageUp > 0)
                {
                    // The property bonus is a percentage: 200 damage with a bonus of 25 becomes
                    // 250.
                    damage = damage + ((damage * damageUp) / 100);
                }

				// The buff factor is a percentage, so 100 leaves the damage unchanged and 120
				// raises 250 to 300.
				damage = damage * SingletonMono<Managers>.I.Mob.BuffDamageUpDownApply(attacker) / 100; //버프,디버프 데미지 업/다운 적용

				// Every hit that is neither a miss nor blocked deals at least 1.
				if (damage < 1f)
				{
					damage = 1f;
				}

				damage = Mathf.Floor(damage);

                //체크섬 방법 추가
                //공격자의 Hero만 적용
                if (attacker.Hero)
                {
                    int iMobType = 1;
                    int iQuestType = 0;

                    //몹 난이도 - 1 Easy / 2 Normal / 3 Hard ---- 스테이지 0 / 1(보스) / 2 / 3 / 4(보스) / 5 / 6 / 7(보스)
                    if (CFunc.GetUICM().SelectChapter >= 0 && CFunc.GetUICM().SelectChapter < 2)
                    {
                        iMobType = CFunc.MOB_DIFF_EASY;
                        iQuestType = 0;
                    }
                    else if (CFunc.GetUICM().SelectChapter >= 2 && CFunc.GetUICM().SelectChapter < 5)
                    {
                        iMobType = CFunc.MOB_DIFF_NORMAL;
                        iQuestType = 1;
                    }
                    else if (CFunc.GetUICM().SelectChapter >= 5 && CFunc.GetUICM().SelectChapter < 8)
                    {
                        iMobType = CFunc.MOB_DIFF_HARD;
                        iQuestType = 2;
                    }

                    SingletonMono<Managers>.I.Web.SendCheckDamage(SingletonMono<Managers>.I.UserInfo.AccountID, damage, iQuestType, iMobType);
                }
			}

			bAttackCri[attacker.eSlotNum].Add(isCri);
			fAttackDamage[attacker.eSlotNum].Add(damage);

			// Only predicted HP drops in this phase; real HP changes when the matching
			// second-phase call dequeues the entry.
			if (_owner.Stat.BeforeHP > 0)
			{
				_owner.Stat.BeforeHP -= damage;
			}

			if (_owner.Stat.BeforeHP <= 0)
			{
				_owner.Stat.BeforeHP = 0;
				_owner.IsBeforeDie = true;
			}

			return isMiss;
		}
		else
		{
			// Guards against a deleted calculator or a missing slot, and below against a
			// second-phase call with nothing queued.
			if ((null == fAttackDamage) || (null == fAttackDamage[attacker.eSlotNum]))
				return false;

			if ((null == bAttackCri) || (null == bAttackCri[attacker.eSlotNum]))
				return false;

			if ((null == bMissDamage) || (null == bMissDamage[attacker.eSlotNum]))
				return false;

			if ((fAttackDamage[attacker.eSlotNum].Count == 0) || (bAttackCri[attacker.eSlotNum].Count == 0) || (bMissDamage[attacker.eSlotNum].Count == 0))
				return false;

			// Always reads the front entry, so hits from one attacker are applied in the order
			// they were computed.
			float damage = fAttackDamage[attacker.eSlotNum][0];
			bool isCri = bAttackCri[attacker.eSlotNum][0];
			bool isMiss = bMissDamage[attacker.eSlotNum][0];

			// Grants the gold-on-hit buff once per queued sequence: only when this is the last
			// entry left, the hit did not miss, the battle is not PvP, and the attacker has not
			// used it.
			if (SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Pvp && attacker.Hero && attacker.IsUseHitTakeGold == false && isMiss == false && fAttackDamage[attacker.eSlotNum].Count == 1 && SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.HitTakeGold) == true)
            {
                SingletonMono<Managers>.I.Battle.PlayGold += (int)SingletonMono<Managers>.I.Mob.GetAddValueBuff(attacker, EUtil.BuffEffect.HitTakeGold, 0);
                CFunc.GetHUDC().SetMoney(_owner.gameObject);
            }
			SetMinusHP(attacker, damage, isCri, isMiss);
			
			// Soul Eagle reacts only to a miss queued against this defender; Reflection only to a landed hit.
			if(isMiss && SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Passive_SoulEagle))
			{
				_owner.IsAversion = true;
			}

			if(!isMiss && SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Reflection))
			{
				// The absolute value makes a negative buff value reflect the same share. For
				// example, 250 damage with 10 reflects 25, while 5 damage with 10 gives 0.5 and
				// reflects 1.
				float addValue = SingletonMono<Managers>.I.Mob.GetAddValueBuff(_owner, EUtil.BuffEffect.Reflection, 0);
				addValue = Mathf.Abs(addValue);
				// Reflected damage is a percent of the queued damage. Anything below 1 is
				// raised to 1.
				float ReFlectionDamage = damage * addValue / 100f; //받는 데미지의 x%를 리플렉션 한다.
				if (ReFlectionDamage < 1f)
				{
					ReFlectionDamage = 1f;
				}
				ReflectionDamage(attacker, ReFlectionDamage, false);
			}

			// Entries are removed only after every effect above has read them; the early returns
			// at the top leave the queues unchanged.
			fAttackDamage[attacker.eSlotNum].RemoveAt(0);
			bAttackCri[attacker.eSlotNum].RemoveAt(0);
			bMissDamage[attacker.eSlotNum].RemoveAt(0);
			
			return isMiss;
		}
	}

	//공격력 구하기.
	float CalcAttack(Body attacker, EUtil.SkillModeType eSkillNum, ref bool bCri)
	{
		// Starts from the attacker's base attack after accumulated attribute bonuses.
		float attackPower = SingletonMono<Managers>.I.Mob.GetAccumulated(attacker, attacker.Stat.MyData.Attack, EUtil.AttributeType.Attack);

		if (eSkillNum == EUtil.SkillModeType.Skill00)
		{
			// Skill scaling grows every 5 levels: level 12 gives n = 3, so the multiplier is
			// MagnificationValue plus 3 times MagnificationIncrease, and the flat add is
			// ConstantValue plus 3 times ConstantIncrease.
			int n = attacker.Stat.Level / 5 + 1;

			attackPower = attackPower * (attacker.Stat.SkillData0.MagnificationValue
							  + n * attacker.Stat.SkillData0.MagnificationIncrease)
							  + attacker.Stat.SkillData0.ConstantValue
							  + n * attacker.Stat.SkillData0.ConstantIncrease;
		} 
		else if (eSkillNum == EUtil.SkillModeType.Skill01) 
		{
			int n = attacker.Stat.Level / 5 + 1;
			
			attackPower = attackPower * (attacker.Stat.SkillData1.MagnificationValue
							  + n * attacker.Stat.SkillData1.MagnificationIncrease)
							  + attacker.Stat.SkillData1.ConstantValue
							  + n * attacker.Stat.SkillData1.ConstantIncrease;
		}


		float fDamageBuff = SingletonMono<Managers>.I.Mob.GetDamageBuffApply(attackPower, attacker, _owner, eSkillNum);

		attackPower += fDamageBuff;
		
		if (eSkillNum == EUtil.SkillModeType.Attack)
		{
			// Splits the total over every hit event of the animation. For example, 2 events times
			// 3 attacks gives each queued hit one sixth.
			attackPower /= (attacker.AnimCtrl.AttackEventCnt * attacker.Stat.MyData.AttackCnt);
		}
		else
		{
			// For skills, the split follows the skill animation currently playing, not eSkillNum.
			// Any other mode leaves the power unsplit.
			EUtil.SkillModeType eSkillMode = CFunc.GetPlaySkillAniType(attacker);

			if (eSkillMode == EUtil.SkillModeType.Skill00)
			{
				attackPower /= (attacker.AnimCtrl.Skill0EventCnt * attacker.Stat.MyData.Skill0Cnt);
			}
            else if (eSkillMode == EUtil.SkillModeType.Skill01)
            {
                attackPower /= (attacker.AnimCtrl.Skill1EventCnt * attacker.Stat.MyData.Skill1Cnt);
            }
		}

		//크리 데미지 적용.
		if (CriCheck(attacker))
		{
			// The multiplier is a percentage read from the attacker's data. For example, 150 turns
			// 200 damage into 300.
			float CriticalDamage = attacker.Stat.MyData.CriticalDamage
				+ SingletonMono<Managers>.I.Mob.GetCriticalDamageBuffApply(attacker);

			// The critical roll and multiplier apply after the split, so each hit is rolled on its
			// own.
			attackPower = attackPower * CriticalDamage / 100;
			bCri = true;
		}

		//레벨값에 따른 데미지 적용.
		float OwnerLevel = GetLevel(_owner);
		float AttackerLevel = GetLevel(attacker);

		
		// Only a defender above the attacker's level lowers damage. A gap of 10 gives a factor of
		// 0.8, a gap of exactly 20 gives 0.6, and anything above 20 gives 0.5.
		float levelGap = OwnerLevel - AttackerLevel;
		if ((0 < levelGap) && (levelGap <= LevelGap))//레벨 20 // 2%씩 감소. 
		{
			attackPower *= (1.0f - levelGap * 0.02f);
		}
		else if(LevelGap < levelGap)// 50%감소
		{
			attackPower *= 0.5f;
		}
		return attackPower;
	}

	//방어도 구하기.
	float CalcDefense(Body attacker)
	{
		float fDefense = _owner.Stat.MyData.Defense;

		// A defending owner gets 20% more base defense, so 500 becomes 600.
		if (_owner.IsDefense)
			fDefense += fDefense * 0.2f;

		fDefense = SingletonMono<Managers>.I.Mob.GetAccumulated(_owner, fDefense, EUtil.AttributeType.Defense);

		float ff = SingletonMono<Managers>.I.Mob.GetDefenseBuffApply(fDefense, _owner);

		fDefense += ff;

		//피해 경감치=피해자의 내구력 / (공격자 레벨 x 200 + 피해자의 내구력)
		float AttackerLevel = GetLevel(attacker);

		// Turns defense into a reduction fraction below 1. Defense 1000 against attacker level 4
		// gives 1000 / (800 + 1000), about 0.56.
		fDefense = fDefense / (AttackerLevel * 200 + fDefense);

		return fDefense;
	}

	/// <summary>
	/// Returns the bonus percent for the attacker's property against the defender's property; a
	/// defender property outside the listed cases gives 0.
	/// </summary>
	float PropertyPlusDamage(Body attacker)
	{
		EUtil.MobProperty attackerProperty = attacker.Stat.MyData.eProperty;

		float ff = 0f;
		// The row is chosen by the attacker's property, and the switch below picks the column for
		// the defender's property.
		MobData.MobProperty? Amplifier = MobData.I.GetMobPlusInfo(attackerProperty);

		switch (_owner.Stat.MyData.eProperty)
		{
			case EUtil.MobProperty.Free:
				ff = Amplifier.Value.free;
				break;
			case EUtil.MobProperty.Water:
				ff = Amplifier.Value.water;
				break;
			case EUtil.MobProperty.Fire:
				ff = Amplifier.Value.fire;
				break;
			case EUtil.MobProperty.Wind:
				ff = Amplifier.Value.wind;
				break;
			case EUtil.MobProperty.Earth:
				ff = Amplifier.Value.earth;
				break;
		}
		return ff;
	}

	/// <summary>
	/// The defender's forced-critical buff is checked before its critical-blocking passive, so it
	/// wins when both are present.
	/// </summary>
	bool CriCheck(Body attacker)
	{
		if(SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.EasyTatget_M))
		{
			return true;
		}

		if(SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Passive_RushOgre))
		{
			return false;
		}

		bool isCri = false;

		float CriticalPercent = attacker.Stat.MyData.CriticalPercent
					  + SingletonMono<Managers>.I.Mob.GetCriticalPercentBuffApply(attacker);
		float CriticalResist = _owner.Stat.MyData.CriticalResist
					 + SingletonMono<Managers>.I.Mob.GetCriticalResistBuffApply(_owner);

		// The chance is attacker percent minus defender resist: 40 against 15 gives 25%. Zero or
		// less never crits.
		float fPercent = CriticalPercent - CriticalResist;

		if (fPercent > 0)
		{
			isCri = (Random.Range(0, 100) < fPercent);
		}

		return isCri;
	}

	/// <summary>
	/// Rolls whether a hit misses. Disabling or marking debuffs on the defender make it always hit.
	/// </summary>
	bool CheckMiss(Body attacker, EUtil.SkillModeType eSkillNum)
	{
		//실신, 완화됨, 대완화됨, 점착,
		if(SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Fainting)
				|| SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.EasyTatget_S) 
				|| SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.EasyTatget_M)
				|| SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Sticky))
		{
			return false;
		}
		float fPercent;

		// Extra miss rolls apply only to normal attacks: the attacker's buff, then the defender's
		// passive, each a percent chance.
		if (eSkillNum == EUtil.SkillModeType.Attack)
		{//일반공격 타격
			if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.HitImpact))
			{
				fPercent = SingletonMono<Managers>.I.Mob.GetAddValueBuff(attacker, EUtil.BuffEffect.HitImpact, 0);
				if (Random.Range(0, 100) < fPercent)
				{
					return true;
				}
			}

			if (SingletonMono<Managers>.I.Mob.IsHaveBuff(_owner, EUtil.BuffEffect.Passive_SeniorPriest))
			{
				fPercent = SingletonMono<Managers>.I.Mob.GetAddValueBuff(_owner, EUtil.BuffEffect.Passive_SeniorPriest, 0);
				if (UnityEngine.Random.Range(0, 100) < fPercent)
				{
					return true;
				}
			}
		}
		
		float Avoid = _owner.Stat.MyData.Avoid + SingletonMono<Managers>.I.Mob.GetAvoidBuffApply(_owner);
		float Accuracy = attacker.Stat.MyData.Accuracy
					   + SingletonMono<Managers>.I.Mob.GetAccuracyBuffApply(attacker);
		// The base miss chance is the defender's avoid minus the attacker's accuracy.
		float ff = Avoid - Accuracy;

		float AttackerLevel = GetLevel(attacker);
		float OwnerLevel = GetLevel(_owner);

		//레벨값에 따른 미스율.
		float MissLevelValue = 0.5f*(AttackerLevel - OwnerLevel);
		MissLevelValue = Mathf.Max(MissLevelValue, 0);
		MissLevelValue = Mathf.Min(MissLevelValue, LevelGap);

		ff = Mathf.Max(0f, ff - MissLevelValue);

        if (ff == 0)
            return false;

		return Random.Range(0, 100) < ff;
	}
	
	/// <summary>
	/// Combines rating and level into one scale: rating 2 at level 5 gives 15.
	/// </summary>
	float GetLevel(Body body)
	{
		float fLv = ((body.Stat.MyData.Rating - 1) * 10) + body.Stat.Level;

		return fLv;
	}

	/// <summary>
	/// Appends externally supplied hit results to the attacker's slot queues. Callers must pass
	/// lists of equal length so that entries stay aligned.
	/// </summary>
	public void SetActionCommandDamage(Body attacker, List<float> damage , List<bool> cri, List<bool> miss)
	{
		for (int i = 0; i < damage.Count; i++)
		{
			fAttackDamage[attacker.eSlotNum].Add(damage[i]);
		}

		for (int i = 0; i < cri.Count; i++)
		{
			bAttackCri[attacker.eSlotNum].Add(cri[i]);
		}

		for (int i = 0; i < miss.Count; i++)
		{
			bMissDamage[attacker.eSlotNum].Add(miss[i]);
		}
	}

	/// <summary>
	/// Copies the attacker's queued entries into the caller's lists. The queues are emptied only in
	/// the dummy-test case, since the second phase of SetDamage consumes them otherwise.
	/// </summary>
	public void GetActionCommandDamage(Body attacker, ref List<float> damage, ref List<bool> cri, ref List<bool> miss, bool isDummyTest = false)
	{
		for (int i = 0; i < fAttackDamage[attacker.eSlotNum].Count; i++)
		{
			damage.Add(fAttackDamage[attacker.eSlotNum][i]);
		}

		for (int i = 0; i < bAttackCri[attacker.eSlotNum].Count; i++)
		{
			cri.Add(bAttackCri[attacker.eSlotNum][i]);
		}

		for (int i = 0; i < bMissDamage[attacker.eSlotNum].Count; i++)
		{
			miss.Add(bMissDamage[attacker.eSlotNum][i]);
		}

		if(isDummyTest == true)
		{
			fAttackDamage[attacker.eSlotNum].Clear();
			bAttackCri[attacker.eSlotNum].Clear();
			bMissDamage[attacker.eSlotNum].Clear();
		}
	}

	/// <summary>
	/// Logs every slot that still has queued damage, naming the attacker by looking up the slot
	/// body on the side opposite the owner.
	/// </summary>
	public void TestDebug()
	{
		for(EUtil.MobSlot slotNum = EUtil.MobSlot.None; slotNum < EUtil.MobSlot.Max; slotNum++)
		{
			if (fAttackDamage[slotNum].Count > 0)
			{
				Body slotBody = SingletonMono<Managers>.I.Mob.GetSlotBody(slotNum, !_owner.Hero);

				string strErrorLog = string.Format("Error Slot : {0}, Attacker MobIndex{1}, RestCount : {2}",
						slotNum, slotBody.Stat.MyData.Index, fAttackDamage[slotNum].Count);
				Debug.Log(strErrorLog);
			}
		}
	}
}
