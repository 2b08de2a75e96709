/*
 * Simulates a boss raid turn by turn with hidden dummy bodies, records each action as an
 * ActionCommand, sends the damage dealt to the server, and later replays the recorded commands on
 * the visible battle field. BeforeProcessBossRaid runs the simulation as a coroutine. It creates
 * dummy heroes and a dummy boss off-screen, loops over the three teams until the battle ends or
 * the boss runs away, then destroys the dummies. PlayBossRaid turns on replay, and cUpdate then
 * calls RunBossRaid every frame to play the queue from its front. Initialize must run first
 * because the simulation, replay and ClearInit all use the command list and hero dictionary it
 * creates.
 */
using System.Collections;
using System.Collections.Generic;
using EUtil;
using UnityEngine;
using UnityEngine.UI;

public class BossRaidManager : MonoBehaviour
{
	/// <summary>
	/// Ordered queue of recorded actions. The simulation appends to the end, and RunBossRaid
	/// consumes entries from index 0.
	/// </summary>
	List<ActionCommand> _actionCmd = null;
	public List<ActionCommand> actionCmd { get { return _actionCmd; } }
	float _bossRaidResultDamage = 0.0f;
	public float BossRaidResultDamage
	{
		get { return _bossRaidResultDamage; }
		set { _bossRaidResultDamage = value; }
	}
	/// <summary>
	/// Stays -1 until set from outside. EndPlayBossRaid passes it to the result window.
	/// </summary>
	int _currentBossRaidIndex = -1;
	public int CurrentBossRaidIndex
	{
		get { return _currentBossRaidIndex; }
		set { _currentBossRaidIndex = value; }
	}

	UserManager.BossRaidInfo _bossRaidInfo = null;
	public UserManager.BossRaidInfo BossRaidInfo
	{
		get { return _bossRaidInfo; }
	}

	Vector3 _bossTargetPos = Vector3.zero;
	private bool pause = false;
	public bool Pause
	{
		get { return pause; }
		set { pause = value; }
	}

	public Vector3 BossTargetPos
	{
		get { return _bossTargetPos; }
		set { _bossTargetPos = value; }
	}

	#region entry
	/// <summary>
	/// Creates the containers that the simulation fills. Delete sets them back to null.
	/// </summary>
	public virtual void Initialize()
	{
		_actionCmd = new List<ActionCommand>();
		dummyHeros = new SortedDictionary<int, List<Body>>();
	}

	public virtual void Delete()
	{
		_actionCmd.Clear();
		_actionCmd = null;
		dummyHeros.Clear();
		dummyHeros = null;
		dummyBoss = null;
	}
	/// <summary>
	/// Replay gate. PlayBossRaid sets it, while EndPlayBossRaid, PlayRunAwayBossAnimation and
	/// ClearInit clear it.
	/// </summary>
	bool _playBossRaid = false;
	/// <summary>
	/// Advances the replay by at most one queue step per call. It does so only in BossRaid battles,
	/// while replay is on and not paused.
	/// </summary>
	public void cUpdate()
	{
		if (Managers.I.Battle.MainBattleType == EUtil.BattleType.BossRaid)
		{
			if (_playBossRaid == false)
				return;

			if (pause)
				return;

			RunBossRaid();
		}
	}

	/// <summary>
	/// Resets per-raid state but keeps the containers so they can be reused by the next raid.
	/// </summary>
	public void ClearInit()
	{
		_bossRaidInfo = null;
		_bossRaidResultDamage = 0.0f;
		_bossTargetPos = Vector3.zero;
		_actionCmd.Clear();
		dummyHeros.Clear();
		dummyBoss = null;
		_playBossRaid = false;
	}
	#endregion

	#region Calculate BossRaid

	/// <summary>
	/// Shows the loading indicator and starts the off-screen simulation. The result is reported
	/// through SendHitBossRaid rather than returned.
	/// </summary>
	public void BeforeProcessBossRaid(UserManager.BossRaidInfo bossraidInfo)
	{
		CFunc.Loading(true);
		StartCoroutine(CoBeforeProcessBossRaid(bossraidInfo));
	}

	/// <summary>
	/// Maps team numbers 0 to 2 to their living dummy heroes. CheckEndBattle removes a team's key
	/// once all of its members are dead.
	/// </summary>
	IDictionary<int, List<Body>> dummyHeros;
	Body dummyBoss = null;
	/// <summary>
	/// Damage cap set by CreateBoss. It is one tenth of the boss's total HP, rounded down.
	/// </summary>
	float fMaxDamage = 0;

	IEnumerator CoBeforeProcessBossRaid(UserManager.BossRaidInfo bossraidInfo)
	{
		// The run-away cap applies only when the raid belongs to another account.
		bool IsMyBossRaid = (bossraidInfo.AccountID == Managers.I.UserInfo.AccountID);

		_actionCmd.Clear();

		CreateHeros();
		yield return new WaitForEndOfFrame();

		CreateBoss(bossraidInfo);
		yield return new WaitForEndOfFrame();

		// Starting HP. Damage is measured against this value both during and after the loop.
		float bossBeforeHp = bossraidInfo.BossRemainHP;
		Debug.Log(bossBeforeHp);
		bool isBossRunAway = false;
		// Each pass is one round covering all three teams, with a yield after each round so that a
		// long fight is spread over frames.
		while (!isBossRunAway && !CheckEndBattle())
		{
			for (int team = 0; team < 3; team++)
			{
				List<Body> tList = null;
				bool isHaveTargetHero = false;
				if (dummyHeros.TryGetValue(team, out tList))
				{
					isHaveTargetHero = true;
					for (int child = 0; child < tList.Count; child++)
					{
						Body body = tList[child];
						// Buff turns tick for every living member before any of them acts, so
						// buffs expire or apply before this team's actions.
						if (body.Stat.HP > 0.0f)
							Managers.I.Mob.BuffTurnApply(body, true);
					}

					for (int child = 0; child < tList.Count; child++)
					{
						Body body = tList[child];
						if (body.Stat.HP > 0.0f)
						{
							body.IsDefense = false;
							body.SkillMode = EUtil.SkillModeType.None;
							ProcessAction(body, team);
						}
					}
				}

				// The boss acts only after a team that exists has acted, and it targets only that
				// team.
				if (isHaveTargetHero)
				{
					if (dummyBoss.Stat.HP <= 0.0f)
						break;

					// Example: with a total HP of 12345 the cap is 1234. From a start of 5000,
					// once the boss drops to 3766 or lower, 1234 damage has been dealt, so the
					// boss flees and a RunAway command is queued.
					float fHitDamage = (bossBeforeHp - dummyBoss.Stat.HP);
					if (!IsMyBossRaid && fHitDamage >= fMaxDamage)
					{
						isBossRunAway = true;
						ProcessBossRunAway();
						break;
					}

					Managers.I.Mob.BuffTurnApply(dummyBoss, true);
					if (dummyBoss.Stat.HP > 0.0f)
					{
						dummyBoss.IsDefense = false;
						dummyBoss.SkillMode = EUtil.SkillModeType.None;
						ProcessAction(dummyBoss, team);
					}

					if (dummyBoss.Stat.HP <= 0.0f)
						break;
				}

				// This also prunes dead heroes. If every team is wiped out while the boss still
				// lives, the boss's escape is recorded.
				if (CheckEndBattle())
				{
					if (dummyBoss.Stat.HP > 0.0f)
					{
						isBossRunAway = true;
						ProcessBossRunAway();
					}

					break;
				}
			}

			yield return new WaitForEndOfFrame();
		}

		// Measured before the dummies are destroyed, because the boss's HP is read from its dummy
		// body.
		float fDamage = (bossBeforeHp - dummyBoss.Stat.HP);

		ClearDummyObject();

		Managers.I.Web.SendHitBossRaid(bossraidInfo.AccountID, bossraidInfo.Index, fDamage);

		yield break;
	}

	#region test

	/// <summary>
	/// Queues a RunAway command with the boss's current HP and skill points. RunBossRaid plays it
	/// as the escape animation.
	/// </summary>
	void ProcessBossRunAway()
	{
		ActionCommand addActionCommand = new ActionCommand();
		addActionCommand.attackerSlot = dummyBoss.eSlotNum;
		addActionCommand.syncHP = dummyBoss.Stat.HP;
		addActionCommand.syncMP = dummyBoss.Stat.SkillPoint;
		addActionCommand.actionType = EUtil.PvpActionType.RunAway;

		_actionCmd.Add(addActionCommand);
	}

	/// <summary>
	/// Queues a Die command for the boss, with HP and MP synced to zero.
	/// </summary>
	void ProcessBossDie()
	{
		ActionCommand addActionCommand = new ActionCommand();
		addActionCommand.attackerSlot = dummyBoss.eSlotNum;
		addActionCommand.syncHP = 0.0f;
		addActionCommand.syncMP = 0.0f;
		addActionCommand.actionType = EUtil.PvpActionType.Die;

		_actionCmd.Add(addActionCommand);
	}

	/// <summary>
	/// Logs every queued command between separator lines.
	/// </summary>
	void TestDebug()
	{
		Debug.Log("==============================================================================================");
		for (int i = 0; i < _actionCmd.Count; i++)
		{
			ActionCommand actionCommand = _actionCmd[i];
			Debug.Log(actionCommand.ToString());
		}
		Debug.Log("==============================================================================================");
	}
	#endregion

	/// <summary>
	/// Destroys the dummy boss and every remaining dummy hero, emptying the dictionary for the next
	/// simulation.
	/// </summary>
	void ClearDummyObject()
	{
		Destroy(dummyBoss.gameObject);

		for (int team = 0; team < 3; team++)
		{
			List<Body> tList = null;
			if (dummyHeros.TryGetValue(team, out tList))
			{
				// Walks backwards so that RemoveAt does not shift entries that have not been
				// visited yet.
				for (int child = tList.Count - 1; child >= 0; child--)
				{
					Body body = tList[child];
					tList.RemoveAt(child);
					Destroy(body.gameObject);
				}
				tList.Clear();
				dummyHeros.Remove(team);
			}
		}
	}

	/// <summary>
	/// Returns true when the boss is dead or no team has a living hero. As a side effect it
	/// destroys dead dummy heroes and drops empty teams, so later lookups see only living ones.
	/// </summary>
	bool CheckEndBattle()
	{
		if (dummyBoss.Stat.HP <= 0.0f)
			return true;

		for (int team = 0; team < 3; team++)
		{
			List<Body> tList = null;
			if (dummyHeros.TryGetValue(team, out tList))
			{
				for (int child = tList.Count - 1; child >= 0; child--)
				{
					Body body = tList[child];
					if (body.Stat.HP <= 0.0f)
					{
						tList.RemoveAt(child);
						Destroy(body.gameObject);
					}
				}

				if (tList.Count == 0)
				{
					tList.Clear();
					dummyHeros.Remove(team);
				}
			}
		}

		if (dummyHeros.Count > 0)
			return false;

		return true;
	}

	/// <summary>
	/// Builds the dummy boss in slot THIRTEEN, with its maximum HP set to the raid's total and its
	/// current HP set to the remaining HP. The position of 20000,20000 keeps it out of view.
	/// </summary>
	void CreateBoss(UserManager.BossRaidInfo bossraidInfo)
	{
		MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(bossraidInfo.BossMobIndex, bossraidInfo.Level);
		fMaxDamage = ((float)bossraidInfo.BossTotalHP / 10.0f);
		fMaxDamage = Mathf.Floor(fMaxDamage);

		GameObject bossPrefab = Managers.I.ResLoad.ResourceLoadAssetBundle((EUtil.AssetBundleData)EUtil.AssetBundleData.mob, mobInfo.Value.imageName);
		bossPrefab.transform.position = new Vector3(20000.0f, 20000.0f, 0.0f);
		dummyBoss = bossPrefab.GetComponent<Body>();
		dummyBoss.DummySetup(EUtil.MobSlot.THIRTEEN, mobInfo.Value, bossraidInfo.Level, false, null);
		dummyBoss.Stat.SetDefaultHp(bossraidInfo.BossTotalHP);
		dummyBoss.Stat.SetCurrentHp(bossraidInfo.BossRemainHP);
		dummyBoss.IsBoss = true;
	}

	/// <summary>
	/// For each of the three teams in the selected battle deck, creates up to four dummy heroes.
	/// Empty hero slots are skipped, and a team with no heroes gets no dictionary entry.
	/// </summary>
	void CreateHeros()
	{
		dummyHeros.Clear();

		int deckNum = CFunc.GetOption().BattleDeck;

		MasterData.MasterInfo? mInfo = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex);

		for (int team = 0; team < 3; team++)
		{
			List<int> passiveList = PartyData.I.GetPassiveListInParty(deckNum, team, true);
			// HeroDummy
			for (int child = 0; child < 4; child++)
			{
				// The team leader's leader skill is passed into every member's stat setup.
				UserManager.HeroInfo uhHero = Managers.I.UserInfo.GetLeaderHero(deckNum, team);
				// Slots are numbered from 1 by team. Team 1, child 2 gives slot 1*4+2+1 = 7, so
				// the three teams fill slots 1 to 12.
				EUtil.MobSlot mSlot = (EUtil.MobSlot)((team * 4) + child + 1);

				UserManager.HeroInfo heroInfo = Managers.I.UserInfo.GetHero(deckNum, team, child);

				if (heroInfo != null)
				{
					List<int> petPassiveList = null;
					MobData.MobInfo? cMobInfo = Managers.I.Mob.GetSettingMobInfo(deckNum, team, true, heroInfo, uhHero.LeaderSkillIndex, mInfo.Value, Managers.I.UserInfo.Inventory, passiveList, out petPassiveList);

					GameObject mobPrefab = Managers.I.ResLoad.ResourceLoadAssetBundle((EUtil.AssetBundleData)EUtil.AssetBundleData.mob, cMobInfo.Value.imageName);
					mobPrefab.transform.position = new Vector3(20000.0f, 20000.0f, 0);
					Body oneBody = mobPrefab.GetComponent<Body>();
					oneBody.DummySetup(mSlot, cMobInfo.Value, heroInfo.MobLevel, true, petPassiveList);

					List<Body> tList = null;
					if (!dummyHeros.TryGetValue(team, out tList))
					{
						tList = new List<Body>();
						dummyHeros.Add(team, tList);
					}

					tList.Add(oneBody);
				}
			}
		}
	}

	/// <summary>
	/// Resolves one turn for a body. It picks a skill, attack or defense, chooses targets, commits
	/// the damage or buff results to HP, adjusts skill points, and appends the resulting command.
	/// </summary>
	void ProcessAction(Body body, int team)
	{
		body.SkillMode = Managers.I.Battle.GetSkillModeType(body, true);

		// Defense is the fallback. It stays only if no skill is chosen and the non-boss
		// attack-type lookup returns Defense.
		EUtil.EMobState eMobState = EMobState.Defense;
		if (body.SkillMode == EUtil.SkillModeType.None)
		{
			if (body.IsBoss)
			{
				eMobState = EMobState.Attack;
			}
			else
			{
				eMobState = Managers.I.Battle.GetAttackTypeEMobState(body, true);
			}
		}
		else
		{
			eMobState = EMobState.Skill;
		}

		body.TargetList.Clear();
		body.AddBuffTargetList.Clear();

		EUtil.AttackType eAttackType = Managers.I.Battle.GetAttackType(body.SkillMode, body);

		if (eMobState != EUtil.EMobState.Defense)
		{
			bool isAoE = SetTargetList(body, body.SkillMode, team);

			// Draws a random number from 0 to 99 into randBuff.
			int randBuff = UnityEngine.Random.Range(0, 100);

			if (Managers.I.Battle.CanAddBuffTarget(body, body.SkillMode) == true)
			{
				SetTargetList(body, body.SkillMode, team, true);
			}

			if (eAttackType == EUtil.AttackType.BuffAttack || eAttackType == EUtil.AttackType.DeBuffAttack)
			{
				for (int i = 0; i < body.TargetList.Count; i++)
				{
					body.TargetList[i].SetBuffHit(body, false, true);
					body.TargetList[i].Stat.HP = body.TargetList[i].Stat.BeforeHP;
				}
			}
			else
			{
				for (int i = 0; i < body.TargetList.Count; i++)
				{
					// Damage is computed into BeforeHP and then copied into HP, so later actions
					// in the same round see the reduced HP.
					Managers.I.Battle.SetBeforeDamage(body, body.TargetList[i]);
					body.TargetList[i].Stat.HP = body.TargetList[i].Stat.BeforeHP;
				}

				Managers.I.Mob.AttackedBuffApply(body, true);
			}

			// The attacker's HP is also committed from BeforeHP after its action.
			body.Stat.HP = body.Stat.BeforeHP;

			if (body.SkillMode == EUtil.SkillModeType.None)
			{
				body.Cal.SetPlusSkillPoint(body.Stat.MyData.GetMagicPointOnAttack);
			}
			else
			{
				body.Cal.RestSetSkillPoint(body.SkillMode);
			}
		}
		else
		{
			body.IsDefense = true;
			body.Cal.SetPlusSkillPoint(body.Stat.MyData.GetMagicPointOnDefence);
		}

		// The command is built after HP and skill points are updated, so it records the values
		// after this action. Buff hits applied below happen after it is created.
		ActionCommand addActionCommand = body.MakeActionCommand(eMobState, true);

		if (eMobState != EUtil.EMobState.Defense)
		{
			if (addActionCommand.attackBuffApply && eAttackType != EUtil.AttackType.BuffAttack && eAttackType != EUtil.AttackType.DeBuffAttack)
			{
				for (int i = 0; i < body.TargetList.Count; i++)
				{
					body.TargetList[i].SetBuffHit(body, false, true);
				}
			}

			if (addActionCommand.addBuffApply)
			{
				for (int i = 0; i < body.AddBuffTargetList.Count; i++)
				{
					body.AddBuffTargetList[i].SetBuffHit(body, true, true);
				}
			}
		}

		_actionCmd.Add(addActionCommand);
	}

	/// <summary>
	/// Fills the attacker's TargetList, or its AddBuffTargetList when isFindAddBuffTarget is set.
	/// Friends and enemies are taken relative to the attacker and limited to the given team. It
	/// returns true for the enemy-targeting types. Target types not handled by the switch add no
	/// targets.
	/// </summary>
	bool SetTargetList(Body attacker, EUtil.SkillModeType eSkillModeType, int team, bool isFindAddBuffTarget = false)
	{
		bool isAoE = false;

		int getTargetCnt = 0;
		if (isFindAddBuffTarget == true)
			getTargetCnt = Managers.I.Battle.GetAddBuffTargetCnt(attacker, eSkillModeType);
		else
			getTargetCnt = Managers.I.Battle.GetTargetCnt(attacker, eSkillModeType);

		List<Body> targetEnemyBodyList = new List<Body>();
		List<Body> targetFriendBodyList = new List<Body>();

		// For a hero, friends are the living members of its own team and the only enemy is the
		// boss. For the boss, the roles are reversed.
		if (attacker.Hero)
		{
			List<Body> tList = null;
			if (dummyHeros.TryGetValue(team, out tList))
			{
				for (int child = 0; child < tList.Count; child++)
				{
					Body body = tList[child];
					if (body.Stat.HP > 0.0f)
						targetFriendBodyList.Add(body);
				}
			}

			targetEnemyBodyList.Add(dummyBoss);
		}
		else
		{
			targetFriendBodyList.Add(dummyBoss);

			List<Body> tList = null;
			if (dummyHeros.TryGetValue(team, out tList))
			{
				for (int child = 0; child < tList.Count; child++)
				{
					Body body = tList[child];
					if (body.Stat.HP > 0.0f)
						targetEnemyBodyList.Add(body);
				}
			}
		}

		TargetType eTargetType = EUtil.TargetType.None;

		if (isFindAddBuffTarget == true)
			eTargetType = Managers.I.Battle.GetSkillPlussBuffTargetType(eSkillModeType, attacker);
		else
			eTargetType = Managers.I.Battle.GetSkillTargetType(eSkillModeType, attacker);

		switch (eTargetType)
		{
			case EUtil.TargetType.My:
				{
					isAoE = false;
					if (isFindAddBuffTarget == true)
						attacker.AddBuffTargetList.Add(attacker);
					else
						attacker.TargetList.Add(attacker);
				}
				break;

			case EUtil.TargetType.FriendRandom:
				{
					isAoE = false;
					Managers.I.Battle.SetTargetFindRandom(attacker, targetFriendBodyList, getTargetCnt, false, eSkillModeType, isFindAddBuffTarget, true);
				}
				break;

			case EUtil.TargetType.EnemyTarget:
				{
					isAoE = true;
					Managers.I.Battle.SetTargetFindRandom(attacker, targetEnemyBodyList, getTargetCnt, true, eSkillModeType, isFindAddBuffTarget, true);
				}
				break;

			case EUtil.TargetType.EnemyRandom:
				{
					isAoE = true;
					Managers.I.Battle.SetTargetFindRandom(attacker, targetEnemyBodyList, getTargetCnt, true, eSkillModeType, isFindAddBuffTarget, true);
				}
				break;

			case EUtil.TargetType.MinHpInFriend:
				{
					isAoE = false;
					Body body = Managers.I.Battle.MinHpTargetBody(attacker, targetFriendBodyList, isFindAddBuffTarget);
					if (body)
					{
						if (isFindAddBuffTarget == true)
							attacker.AddBuffTargetList.Add(body);
						else
							attacker.TargetList.Add(body);
					}
				}
				break;

			case EUtil.TargetType.NotIncludeMeInFriend:
				{
					// With only one friend available, the attacker targets itself instead of
					// searching an otherwise empty list.
					if (targetFriendBodyList.Count == 1)
					{
						if (isFindAddBuffTarget == true)
							attacker.AddBuffTargetList.Add(attacker);
						else
							attacker.TargetList.Add(attacker);

						isAoE = false;
					}
					else
					{
						isAoE = false;

						targetFriendBodyList.Remove(attacker);

						Managers.I.Battle.SetTargetFindRandom(attacker, targetFriendBodyList, getTargetCnt, false, eSkillModeType, isFindAddBuffTarget, true);
					}
				}


				break;

			case EUtil.TargetType.TargetNearEnemy:
				{
					isAoE = true;

					if (getTargetCnt > 1)
					{
						Debug.Log("TargetNearEnemy TargetCnt > 1!!");
					}

					Managers.I.Battle.SetTargetFindRandom(attacker, targetEnemyBodyList, getTargetCnt, true, eSkillModeType, isFindAddBuffTarget, true);
					// Runs after the random search on the same enemy list, with the same add-buff
					// flag.
					Managers.I.Battle.SetTargetFindNear(attacker, targetEnemyBodyList, isFindAddBuffTarget);
				}
				break;
		}
		return isAoE;
	}
	#endregion

	#region UI

	public void StartSetting()
	{
	}

	/// <summary>
	/// Starts the replay. It does nothing unless an enemy is on the field, and it uses the first
	/// enemy as the boss.
	/// </summary>
	public void PlayBossRaid()
	{
		if (Managers.I.Mob.NowBattleEnemyList.Count == 0)
			return;

		Body boss = Managers.I.Mob.NowBattleEnemyList[0];
		boss.AnimCtrl.PlayOrder(EUtil.EOrderType.Stand);

		CFunc.eGameMode = EUtil.GameMode.Battle;

		CFunc.GetHUDC().SettingBossRaidUI(true);

		_playBossRaid = true;
	}

	public void ActionCameraBossRaid()
	{
		if (Managers.I.Mob.NowBattleEnemyList.Count == 0)
			return;

		Body boss = Managers.I.Mob.NowBattleEnemyList[0];
		boss.AnimCtrl.PlayOrder(EUtil.EOrderType.Win);
	}

	/// <summary>
	/// Handles the front command in two phases. The first call applies the body's buff turn and
	/// issues its order. A later call, after the body reports MyTurn, applies attacked buffs,
	/// resets the body's turn state and removes the command.
	/// </summary>
	void RunBossRaid()
	{
		if (_actionCmd.Count == 0)
			return;

		ActionCommand actionCommand = _actionCmd[0];
		// Slot THIRTEEN is the boss. Any other slot is looked up as a hero.
		if (actionCommand.attackerSlot == EUtil.MobSlot.THIRTEEN)
		{
			Body boss = Managers.I.Mob.GetSlotBody(actionCommand.attackerSlot, false);
			if (actionCommand.actionType == EUtil.PvpActionType.RunAway)
			{
				_actionCmd.RemoveAt(0);

				PlayRunAwayBossAnimation(boss);
				return;
			}

			// Once the replayed boss is dead, the rest of the queue is dropped.
			if (boss.IsDie == true)
			{
				_actionCmd.Clear();
				return;
			}

			if (boss.MyOneOrder == false)
			{
				Managers.I.Mob.BuffTurnApply(boss);
				boss.MyOneOrder = true;
				Managers.I.Battle.SetOrderToActionCommand(boss, actionCommand);
			}
			else
			{
				if (boss.MyOneOrder == true && boss.MyTurn == true)
				{
					Managers.I.Mob.AttackedBuffApply(boss, false);
					_actionCmd.RemoveAt(0);
					boss.MyTurn = false;
					boss.MyOneOrder = false;
					boss.IsDefense = false;
					boss.SkillMode = EUtil.SkillModeType.None;
				}
			}
		}
		else
		{
			ActionCommand pvpActionCommand = _actionCmd[0];
			Body body = Managers.I.Mob.GetSlotBody(pvpActionCommand.attackerSlot, true);
			if (body.MyOneOrder == false)
			{
				Managers.I.Mob.BuffTurnApply(body);
				body.MyOneOrder = true;
				Managers.I.Battle.SetOrderToActionCommand(body, pvpActionCommand);
			}
			else
			{
				if (body.MyOneOrder == true && body.MyTurn == true)
				{
					Managers.I.Mob.AttackedBuffApply(body, false);
					body.MyTurn = false;
					body.MyOneOrder = false;
					body.IsDefense = false;
					body.SkillMode = EUtil.SkillModeType.None;
					_actionCmd.RemoveAt(0);
				}
			}
		}


	}

	/// <summary>
	/// Ends the replay. It hides the boss UI, deletes the field's enemies, stops the camera
	/// animation and opens the result window with the current raid index.
	/// </summary>
	public void EndPlayBossRaid()
	{
		UIBossMobInfo.SetActive(false);

		Managers.I.BossRaid._playBossRaid = false;
		_actionCmd.Clear();

		Managers.I.Mob.NowAllDeleteEnemy();

		// 배틀 설정창과 연출창 끄기
		CFunc.GetHUDC().SettingBossRaidUI(false);
		CFunc.GetHUDC().BattleUIVisible(false);

		Camera.main.gameObject.GetComponent<Animation>().Stop();

		StartCoroutine(SetUIMode());

		UIBossRaidResult.SetActive(true, _currentBossRaidIndex);
	}

	/// <summary>
	/// Waits until the end of the frame before switching to the battle-result UI mode.
	/// </summary>
	IEnumerator SetUIMode()
	{
		yield return new WaitForEndOfFrame();

		CFunc.BattleResultUIMode();
	}

	/// <summary>
	/// Stops the replay and plays the escape clips on the camera and on the boss's parent object.
	/// If a named clip is not found, Play uses whatever clip is already assigned.
	/// </summary>
	public void PlayRunAwayBossAnimation(Body boss)
	{
		if (boss == null)
			return;


		string strTargetObjName;

		Debug.Log("_actionCmd Count : " + _actionCmd.Count);

		Managers.I.BossRaid._playBossRaid = false;

		GameObject camera = Camera.main.gameObject;

		strTargetObjName = "ground_boss_escape_camera_ani";
		foreach (AnimationState state in camera.GetComponent<Animation>())
		{
			if (strTargetObjName.Equals(state.clip.name))
			{
				camera.GetComponent<Animation>().clip = state.clip;
				break;
			}
		}
		camera.GetComponent<Animation>().Play();

		// 보스
		strTargetObjName = "point_12_escape_ani";
		Transform bossAnimator = boss.transform.parent;
		foreach (AnimationState state in bossAnimator.gameObject.GetComponent<Animation>())
		{
			if (strTargetObjName.Equals(state.clip.name))
			{
				bossAnimator.gameObject.GetComponent<Animation>().clip = state.clip;
				break;
			}
		}
		bossAnimator.gameObject.GetComponent<Animation>().Play();

		boss.AnimCtrl.PlayOrder(EUtil.EOrderType.Move);
	}
	#endregion


	#region oldBossRaid
	/// <summary>
	/// Stores the raid info, sets BossRaid as the battle type, and loads the boss map in
	/// BattleReady mode.
	/// </summary>
	public void StartBossRaid(UserManager.BossRaidInfo bossRaidInfo)
	{
		_bossRaidInfo = bossRaidInfo;

		CFunc.GetUICM().AllClose(UIManager.CloseMenuType.BossRaidBattle);
		Managers.I.Battle.MainBattleType = EUtil.BattleType.BossRaid;
		Managers.I.Map.IsBossMap = true;

		CFunc.eGameMode = EUtil.GameMode.BattleReady;
		Managers.I.Stage.Next(EUtil.MapType.BossRaid, "ground_boss", EUtil.BGType.Black);

	}
	#endregion

}
