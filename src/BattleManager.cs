/// <summary>
/// Runs a turn-based battle one frame at a time. cUpdate acts only in the battle zone and battle
/// game mode, and gives the turn to the hero side or the enemy side according to _IsHeroTurnCheck.
/// On each frame at most one body gets an order: from the master skill, the manual button queue, AI
/// selection, or (for the enemy side in real PvP) commands queued through AddComandTurnAction.
/// Before an order goes to the order manager, the target helpers fill the body's TargetList and
/// AddBuffTargetList and SetBeforeDamage precomputes the hits. When a side has used all its turns,
/// a coroutine applies buffs and passes the turn to the other side; orderAttacker, CheckHeroBuff
/// and the PvP timers carry state across frames. ZoneClear ends a zone or round, and ClearInit
/// resets the battle state.
/// </summary>
public class BattleManager : UnityEngine.MonoBehaviour
{
	public  bool IsPlayingBattle
	{
		get
		{
			return this.isPlayingBattle;
		}
		set
		{
			this.isPlayingBattle = value;
		}
	}
	public  bool IsPauseBattle
	{
		get
		{
			return this.isPauseBattle;
		}
		set
		{
			this.isPauseBattle = value;
		}
	}
	public EUtil.DungeonType DungeonType
	{
		get
		{
			return this._DungeonType;
		}
		set
		{
			this._DungeonType = value;
		}
	}
	public EUtil.BattleType MainBattleType
	{
		get
		{
			return this._mainBattleType;
		}
		set
		{
			this._mainBattleType = value;
		}
	}
	/// <summary>
	/// Holds the rematch info; ClearInit sets it back to null.
	/// </summary>
	public BattleManager.ReBattleInfo reBattleInfo
	{
		get
		{
			return this._reBattleInfo;
		}
		set
		{
			this._reBattleInfo = value;
		}
	}
	public int BattleReadyBuffValue
	{
		get
		{
			return this._battleReadyBuffValue;
		}
		set
		{
			this._battleReadyBuffValue = value;
		}
	}
	/// <summary>
	/// True while the hero side is acting. ClearInit sets it to true, and NextToMobTurn and
	/// SetZoneClear flip it.
	/// </summary>
	public bool IsHeroTurnCheck
	{
		get
		{
			return this._IsHeroTurnCheck;
		}
		set
		{
			this._IsHeroTurnCheck = value;
		}
	}
	public bool IsNextRoundStartHero
	{
		get
		{
			return this._IsNextRoundStartHero;
		}
		set
		{
			this._IsNextRoundStartHero = value;
		}
	}
	/// <summary>
	/// Counts finished enemy-side turns. NextToMobTurn increments it, EnemyPvpAITurnProcess reads
	/// it to cap PvP AI actions, and round changes reset it.
	/// </summary>
	public int CountEnemyTurn
	{
		get
		{
			return this._CountEnemyTurn;
		}
		set
		{
			this._CountEnemyTurn = value;
		}
	}
	/// <summary>
	/// Counts finished hero-side turns. NextToMobTurn increments it when the hero side ends, and
	/// Revival, round changes and ClearInit reset it.
	/// </summary>
	public int CountMyTurn
	{
		get
		{
			return this._CountMyTurn;
		}
		set
		{
			this._CountMyTurn = value;
		}
	}
	public bool CheckPlayTime
	{
		get
		{
			return this._CheckPlayTime;
		}
		set
		{
			this._CheckPlayTime = value;
		}
	}
	public float PlayTime
	{
		get
		{
			return this._PlayTime;
		}
		set
		{
			this._PlayTime = value;
		}
	}
	public int PlayGold
	{
		get
		{
			return this._PlayGold;
		}
		set
		{
			this._PlayGold = value;
		}
	}
	public bool AllDieCheck
	{
		get
		{
			return this._AllDieCheck;
		}
		set
		{
			this._AllDieCheck = value;
		}
	}
	public int TournamentWinEnemy
	{
		get
		{
			return this._TournamentWinEnemy;
		}
		set
		{
			this._TournamentWinEnemy = value;
		}
	}
	public int TournamentWinHero
	{
		get
		{
			return this._TournamentWinHero;
		}
		set
		{
			this._TournamentWinHero = value;
		}
	}
	public System.Collections.Generic.List<ButtonOrderHero> ButtonOrderHeroIndex
	{
		get
		{
			return this._ButtonOrderHeroIndex;
		}
		set
		{
			this._ButtonOrderHeroIndex = value;
		}
	}
	/// <summary>
	/// Increased only through IncDieMobCount; reset on round changes, Revival and ClearInit.
	/// </summary>
	public int MyPlayerDieCnt
	{
		get
		{
			return this._myPlayerDieCnt;
		}
	}
	public int EnemyPlayerDieCnt
	{
		get
		{
			return this._enemyPlayerDieCnt;
		}
	}
	/// <summary>
	/// Write-only. While the value is not None, cUpdate makes the player's master body start this
	/// skill on the hero turn, ahead of any other order.
	/// </summary>
	public EUtil.SkillModeType FireMasterSkillType
	{
		set
		{
			this._fireMasterSkillType = value;
		}
	}
	/// <summary>
	/// SetZoneClear increments it whenever a zone is not yet fully cleared in dungeon, tournament,
	/// PvP or guild battles; ClearInit does not reset it.
	/// </summary>
	public int CurrnetRound
	{
		get
		{
			return this._currentRound;
		}
		set
		{
			this._currentRound = value;
		}
	}
	/// <summary>
	/// While true, GetSkillModeType returns None, so AI bodies can only attack or defend.
	/// HeroNextTrunCheck clears it when the hero side's turn ends.
	/// </summary>
	public bool IsFirstPvpAttackNonSkill
	{
		get
		{
			return this._isFirstPvpAttackNonSkill;
		}
		set
		{
			this._isFirstPvpAttackNonSkill = value;
		}
	}
	public bool IsPvpOwnerPlayer
	{
		get
		{
			return this._isPvpOwnerPlayer;
		}
		set
		{
			this._isPvpOwnerPlayer = value;
		}
	}
	public EUtil.PvpMode PvpMode
	{
		get
		{
			return this._pvpMode;
		}
		set
		{
			this._pvpMode = value;
		}
	}
	/// <summary>
	/// True while the turn-wait countdown is stopped; it starts only when the PvP turn timer
	/// expires on the enemy turn.
	/// </summary>
	public bool stopPvpTurnWaitTimer
	{
		get
		{
			return this._stopPvpTurnWaitTimer;
		}
	}
	/// <summary>
	/// Seconds left in the current real-PvP turn, counted down in unscaled time by OnRealPvpTimer.
	/// </summary>
	public float PvpTimer
	{
		get
		{
			return this._pvpTimer;
		}
	}
	/// <summary>
	/// Set by FinishPvp and cleared only by ClearInit; while it is set, NextToMobTurn no longer
	/// resets the idle flag.
	/// </summary>
	public  bool EndPvp
	{
		get
		{
			return this._endPvp;
		}
	}
	public  int PvpMap
	{
		get
		{
			return this._pvpMap;
		}
		set
		{
			this._pvpMap = value;
		}
	}
	public bool PvpDoubleScoreMode
	{
		get
		{
			return this._pvpDoubleScoreMode;
		}
		set
		{
			this._pvpDoubleScoreMode = value;
		}
	}
	public bool MasterSkillFire
	{
		get
		{
			return this._masterSkillFire;
		}
		set
		{
			this._masterSkillFire = value;
		}
	}
	public BattleManager()
	{
	}
	/// <summary>
	/// Creates the manual order queue. The field has no initializer, so this (or the setter) must
	/// run before cUpdate or AddButtonOrderHero read the list.
	/// </summary>
	public virtual void Initialize()
	{
		this._ButtonOrderHeroIndex = new System.Collections.Generic.List<ButtonOrderHero>();
	}
	public virtual void Delete()
	{
	}
	/// <summary>
	/// Unity calls this once before the first frame. It resets only the pause, ready-buff, all-die
	/// and tournament-win values; the rest waits for ClearInit.
	/// </summary>
	private void Start()
	{
		this.isPauseBattle = false;
		this._battleReadyBuffValue = 0;
		this._AllDieCheck = false;
		this._TournamentWinHero = 0;
		this._TournamentWinEnemy = 0;
	}
	/// <summary>
	/// Puts the global turn time back to 1.0. NextToMobTurn calls this each time the turn passes
	/// back to the hero side.
	/// </summary>
	public void TuneTimeReset()
	{
		Option.Inst.TurnTime = 1.0f;
	}
	/// <summary>
	/// Must be called every frame by the owner. At most one order is issued per call, and several
	/// early returns leave the rest of the frame's work undone.
	/// </summary>
	public void cUpdate()
	{
		if (SingletonMono<Managers>.I.Map.CurrentMapType != EUtil.MapType.BattleZone)
		{
			return;
		}
		if (this._CheckPlayTime && SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone)
		{
			// Play time accumulates scaled delta time, so it keeps counting even when the battle
			// logic below returns early.
			this._PlayTime += (float)UnityEngine.Time.deltaTime;
		}
		if (CFunc.eGameMode == EUtil.GameMode.Battle)
		{
			if (CFunc.isPause)
			{
				return;
			}
			if (this.isPauseBattle)
			{
				return;
			}
			// With no enemies in the current battle there is nothing to fight, so neither side
			// acts.
			if (SingletonMono<Managers>.I.Mob.NowBattleEnemyList.Count == 0)
			{
				return;
			}
			// The capture check runs only in non-quest normal dungeons. It gets true only during
			// the hero turn, before the turn-end buff coroutine has started and while no master
			// skill is pending.
			if (!this.IsQuest && SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon && SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Normal)
			{
				SingletonMono<Managers>.I.Mob.CheckCapture(this._IsHeroTurnCheck && !this.CheckHeroBuff && this._fireMasterSkillType == EUtil.SkillModeType.None);
			}
			if (this._IsHeroTurnCheck)
			{
				// Nothing new starts while every enemy is dead or a hero skill animation is still
				// playing.
				if (!SingletonMono<Managers>.I.Mob.IsEnemyListDie() && !SingletonMono<Managers>.I.Mob.IsHeroSkillIng())
				{
					// A pending master skill wins over hero orders. MasterSkillFire is set before
					// StartSkill so other code can see that the skill comes from the master.
					if (this._fireMasterSkillType != EUtil.SkillModeType.None && !SingletonMono<Managers>.I.Mob.MyPlayer.IsPlaySkill)
					{
						SingletonMono<Managers>.I.Battle.MasterSkillFire = true;
						SingletonMono<Managers>.I.Mob.MyPlayer.StartSkill(this._fireMasterSkillType);
					}
					else if (!SingletonMono<Managers>.I.Mob.MyPlayer.IsPlaySkill)
					{
						// In auto mode the AI picks the acting hero; otherwise the front of the
						// button queue is used. Either returns true when it handled something this
						// frame.
						if (CFunc.isAuto)
						{
							if (this.AITurnAction(true))
							{
								return;
							}
						}
						else if (this.HeroButtonStepByStep())
						{
							return;
						}
						// Reached only when no hero is waiting for an AI order or the button queue
						// is empty, so the end-of-turn check can run.
						this.HeroNextTrunCheck();
					}
				}
			}
			else
			{
				// In real PvP the opponent's moves arrive as commands. CommandTurnAction returns
				// nothing, so the enemy end-of-turn check runs every frame in that mode.
				if (this._pvpMode == EUtil.PvpMode.Real)
				{
					this.CommandTurnAction(false);
				}
				else if (this.AITurnAction(false))
				{
					return;
				}
				this.EnemyNextTrunCheck();
			}
			// The PvP timers tick only on frames that get this far; frames that return early above
			// skip them.
			if (this._pvpMode == EUtil.PvpMode.Real)
			{
				this.OnRealPvpTimer();
				this.OnRealPvpWaitTurnTimer();
			}
		}
	}
	/// <summary>
	/// Consumes at most one entry from the manual order queue. Returns true when an entry was
	/// handled or when Mob.IsAllDie(false) holds, the same check AITurnAction makes for heroes. It
	/// returns false when the queue is empty or the entry's hero is missing, which lets
	/// HeroNextTrunCheck run on that frame.
	/// </summary>
	private bool HeroButtonStepByStep()
	{
		if (SingletonMono<Managers>.I.Mob.IsAllDie(false))
		{
			return true;
		}
		if (this._ButtonOrderHeroIndex.Count > 0)
		{
			// A manual order counts as activity, so the idle count and idle flag used by
			// OnRealPvpTimer are reset.
			this._pvpNotDoingCount = 0;
			this._isNotDoingPvp = false;
			ButtonOrderHero buttonOrderHero = this._ButtonOrderHeroIndex[0];
			Body hero = SingletonMono<Managers>.I.Mob.GetHero(CFunc.GetHeroSlot(buttonOrderHero.Index));
			if (hero != null)
			{
				// Only a hero that has neither ordered nor finished its turn gets a real order.
				// Pressing again for a hero that already acted just marks it as done and drops the
				// entry.
				if (this.IsAttackerOneOrderTurn(hero))
				{
					hero.MyOneOrder = true;
					hero.SkillMode = buttonOrderHero.SkillMode;
					// Targets picked by the player are kept. The manual flag is cleared right
					// after, so the hero's next order picks targets automatically again.
					if (!hero.IsManualSelectTarget)
					{
						hero.TargetList.Clear();
					}
					hero.AddBuffTargetList.Clear();
					EUtil.EMobState state = buttonOrderHero.State;
					EUtil.Offense off = EUtil.Offense.None;
					if (state != EUtil.EMobState.Defense)
					{
						EUtil.AttackType attackType = this.GetAttackType(hero.SkillMode, hero);
						if (!hero.IsManualSelectTarget)
						{
							this.SetTargetList(hero, hero.SkillMode, false);
						}
						hero.IsManualSelectTarget = false;
						// A second pass fills AddBuffTargetList when the chosen attack or skill
						// has an extra buff index set.
						if (this.CanAddBuffTarget(hero, hero.SkillMode))
						{
							this.SetTargetList(hero, hero.SkillMode, true);
						}
						// Damage for every target is computed now, before the order is queued, so
						// the order plays results that are already known.
						for (int i = 0; i < hero.TargetList.Count; i++)
						{
							this.SetBeforeDamage(hero, hero.TargetList[i]);
						}
						off = CFunc.GetOffenseType(attackType, state);
					}
					else
					{
						off = EUtil.Offense.None;
					}
					// In real PvP the hero's action is also sent out as a command before it is
					// queued locally.
					if (this.MainBattleType == EUtil.BattleType.Pvp && this._pvpMode == EUtil.PvpMode.Real)
					{
						hero.FireActionCommand(state);
					}
					// The queued order has zero delay; off stays None for a Defense order.
					SingletonMono<Managers>.I.Order.AddOrder(hero, state, off, 0.0f);
					this._ButtonOrderHeroIndex.Remove(this._ButtonOrderHeroIndex[0]);
					return true;
				}
				hero.MyOneOrder = true;
				hero.MyTurn = true;
				this._ButtonOrderHeroIndex.Remove(this._ButtonOrderHeroIndex[0]);
				return true;
			}
			else
			{
				this._ButtonOrderHeroIndex.Remove(this._ButtonOrderHeroIndex[0]);
			}
		}
		return false;
	}
	/// <summary>
	/// Drives one AI action for the given side. orderAttacker persists between frames: on frame 1 a
	/// body is picked and ordered; on frame 2 its MyOneOrder is set, so it is cleared; on frame 3
	/// the next body is picked. Returns true whenever a body was handled or the side is all dead,
	/// and false only when no body is waiting, which lets the caller check for the end of the turn.
	/// </summary>
	private bool AITurnAction(bool isHero)
	{
		if (SingletonMono<Managers>.I.Mob.IsAllDie(!isHero))
		{
			return true;
		}
		// GetRandomOrderWaitBody returns null while any body on that side is still carrying out an
		// order, so a new pick waits for the running action to finish.
		if (this.orderAttacker == null)
		{
			this.orderAttacker = this.GetRandomOrderWaitBody(isHero);
		}
		if (this.orderAttacker != null)
		{
			if (this.IsAttackerOneOrderTurn(this.orderAttacker) && this.IsNoDie(this.orderAttacker))
			{
				// For an auto hero, the hero's select button is disabled and the skill panel
				// hidden so the player cannot add a second order.
				if (isHero)
				{
					CFunc.GetHUDC().SelectBtnEnable(this.orderAttacker.eSlotNum, false);
					CFunc.GetHUDC().ActiveFalse(CFunc.GetHUDC().BattleSkill.gameObject);
				}
				this.orderAttacker.MyOneOrder = true;
				this.orderAttacker.SetOrdering();
				// The skill is chosen first. Only when no skill is chosen does
				// GetAttackTypeEMobState roll between attack and defense.
				this.orderAttacker.SkillMode = this.GetSkillModeType(this.orderAttacker, false);
				EUtil.EMobState eMobState = EUtil.EMobState.Defense;
				if (this.orderAttacker.SkillMode == EUtil.SkillModeType.None)
				{
					eMobState = this.GetAttackTypeEMobState(this.orderAttacker, false);
				}
				else
				{
					eMobState = EUtil.EMobState.Skill;
				}
				this.orderAttacker.TargetList.Clear();
				this.orderAttacker.AddBuffTargetList.Clear();
				// A Defense order has no targets and no offense type; every other state gets
				// targets and precomputed damage first.
				if (eMobState != EUtil.EMobState.Defense)
				{
					EUtil.AttackType attackType = this.GetAttackType(this.orderAttacker.SkillMode, this.orderAttacker);
					this.SetTargetList(this.orderAttacker, this.orderAttacker.SkillMode, false);
					if (this.CanAddBuffTarget(this.orderAttacker, this.orderAttacker.SkillMode))
					{
						this.SetTargetList(this.orderAttacker, this.orderAttacker.SkillMode, true);
					}
					for (int i = 0; i < this.orderAttacker.TargetList.Count; i++)
					{
						this.SetBeforeDamage(this.orderAttacker, this.orderAttacker.TargetList[i]);
					}
					EUtil.Offense off = CFunc.GetOffenseType(attackType, eMobState);
					SingletonMono<Managers>.I.Order.AddOrder(this.orderAttacker, eMobState, off, 0.0f);
				}
				else
				{
					EUtil.Offense noOffense = EUtil.Offense.None;
					SingletonMono<Managers>.I.Order.AddOrder(this.orderAttacker, eMobState, noOffense, 0.0f);
				}
				// After an AI enemy order in PvP, EnemyPvpAITurnProcess may end the turns of the
				// enemies that have not acted yet.
				if (this.MainBattleType == EUtil.BattleType.Pvp && !isHero)
				{
					this.EnemyPvpAITurnProcess();
				}
			}
			else
			{
				this.orderAttacker = null;
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Replays queued opponent commands in real PvP, one per call. While the previous command's
	/// body has not both ordered and finished its turn, the call returns without taking a new
	/// command.
	/// </summary>
	public void CommandTurnAction(bool isHero)
	{
		if (this.orderAttacker != null)
		{
			if (this.orderAttacker.MyOneOrder && this.orderAttacker.MyTurn)
			{
				this.orderAttacker = null;
			}
			else
			{
				return;
			}
		}
		if (this.ActionQueue.Count == 0)
		{
			return;
		}
		ActionCommand actionCommand = this.ActionQueue[0];
		// The second argument passed on is the isHero flag, so the slot is looked up on the side
		// that is acting.
		this.orderAttacker = SingletonMono<Managers>.I.Mob.GetSlotBody(actionCommand.attackerSlot, isHero);
		this.ActionQueue.RemoveAt(0);
		// A command whose body is missing, dead or has already acted is removed from the queue
		// without effect. orderAttacker still holds that body, so the next call waits on its
		// flags.
		if (this.orderAttacker && !this.orderAttacker.IsDie && this.IsAttackerOneOrderTurn(this.orderAttacker))
		{
			this.orderAttacker.MyOneOrder = true;
			this.SetOrderToActionCommand(this.orderAttacker, actionCommand);
		}
	}
	/// <summary>
	/// Turns one received PvP command into a local order. HP and skill points are overwritten from
	/// the command before anything else.
	/// </summary>
	public void SetOrderToActionCommand(Body b, ActionCommand cmd)
	{
		EUtil.EMobState state = EUtil.EMobState.Defense;
		if (b == null)
		{
			UnityEngine.Debug.Log("SetOrderToActionCommand : " + cmd.ToString());
		}
		b.Stat.SyncHp(cmd.syncHP);
		b.Stat.SkillPoint = cmd.syncMP;
		EUtil.PvpActionType actionType = cmd.actionType;
		switch (actionType)
		{
		// NextTurn ends the body's turn without queuing an order.
		case EUtil.PvpActionType.NextTurn:
			b.MyOneOrder = true;
			b.MyTurn = true;
			return;
		case EUtil.PvpActionType.Attack:
			b.SkillMode = EUtil.SkillModeType.None;
			state = EUtil.EMobState.Attack;
			break;
		case EUtil.PvpActionType.Defense:
			b.SkillMode = EUtil.SkillModeType.None;
			state = EUtil.EMobState.Defense;
			break;
		case EUtil.PvpActionType.Skill1:
			b.SkillMode = EUtil.SkillModeType.Skill00;
			state = EUtil.EMobState.Skill;
			break;
		case EUtil.PvpActionType.Skill2:
			b.SkillMode = EUtil.SkillModeType.Skill01;
			state = EUtil.EMobState.Skill;
			break;
		// Die queues a death order directly and leaves the turn flags unchanged.
		case EUtil.PvpActionType.Die:
		{
			EUtil.Offense off = EUtil.Offense.None;
			SingletonMono<Managers>.I.Order.AddOrder(b, EUtil.EMobState.Die, off, 0.0f);
			return;
		}
		}
		// The buff-apply results come from the command instead of being rolled locally.
		b.IsCommandAddBuffApply = cmd.addBuffApply;
		b.IsCommandAttackBuffApply = cmd.attackBuffApply;
		b.TargetList.Clear();
		b.AddBuffTargetList.Clear();
		if (state != EUtil.EMobState.Defense)
		{
			EUtil.AttackType attackType = this.GetAttackType(b.SkillMode, b);
			// The command's enemy flag is relative to the attacker: for a hero attacker the flag
			// is negated before being passed as GetSlotBody's side argument, for other attackers
			// it is passed as is. Either way, targetEnemy true resolves to the side opposite the
			// attacker.
			for (int i = 0; i < cmd.addBuffTargetSlotList.Count; i++)
			{
				bool isEnemy = false;
				if (b.Hero)
				{
					isEnemy = !cmd.addBuffTargetEnemy;
				}
				else
				{
					isEnemy = cmd.addBuffTargetEnemy;
				}
				Body addBuffTargetBody = SingletonMono<Managers>.I.Mob.GetSlotBody(cmd.addBuffTargetSlotList[i], isEnemy);
				b.AddBuffTargetList.Add(addBuffTargetBody);
			}
			for (int j = 0; j < cmd.targetSlotList.Count; j++)
			{
				ActionTarget actionTarget = cmd.targetSlotList[j];
				bool isTargetHeroSide = false;
				if (b.Hero)
				{
					isTargetHeroSide = !cmd.targetEnemy;
				}
				else
				{
					isTargetHeroSide = cmd.targetEnemy;
				}
				Body targetBody = SingletonMono<Managers>.I.Mob.GetSlotBody(actionTarget.targetSlot, isTargetHeroSide);
				b.TargetList.Add(targetBody);
				// Damage, critical and miss values come from the command instead of
				// SetBeforeDamage. Null or dead targets stay in TargetList but get no damage.
				if (targetBody != null && !targetBody.IsDie)
				{
					targetBody.Cal.SetActionCommandDamage(b, actionTarget.Damage, actionTarget.Cri, actionTarget.Miss);
				}
			}
			EUtil.Offense attackOffense = CFunc.GetOffenseType(attackType, state);
			SingletonMono<Managers>.I.Order.AddOrder(b, state, attackOffense, 0.0f);
		}
		else
		{
			EUtil.Offense noOffense = EUtil.Offense.None;
			SingletonMono<Managers>.I.Order.AddOrder(b, state, noOffense, 0.0f);
		}
	}
	/// <summary>
	/// Limits PvP AI enemies on their early turns. turnNumber is finished enemy turns plus finished
	/// hero turns plus 1, and is used as an action cap. Example: after the first hero turn the
	/// counts are 0 and 1, so the cap is 2; after the second hero turn it is 1+2+1=4; after that it
	/// is 6, which is above 4 and returns with no cap.
	/// </summary>
	public void EnemyPvpAITurnProcess()
	{
		int turnNumber = this._CountEnemyTurn + this._CountMyTurn + 1;
		if (turnNumber > 4)
		{
			return;
		}
		System.Collections.Generic.List<Body> nowBattleEnemyList = SingletonMono<Managers>.I.Mob.NowBattleEnemyList;
		int orderedEnemyCount = 0;
		for (int i = 0; i < nowBattleEnemyList.Count; i++)
		{
			Body enemy = nowBattleEnemyList[i];
			if (enemy && this.IsNoDie(enemy) && enemy.MyOneOrder)
			{
				orderedEnemyCount++;
			}
		}
		// Once enough living enemies have ordered, every living enemy that has not ordered is
		// marked as done, which ends the enemy turn early.
		if (orderedEnemyCount >= turnNumber)
		{
			for (int j = 0; j < nowBattleEnemyList.Count; j++)
			{
				Body enemy = nowBattleEnemyList[j];
				if (enemy && this.IsNoDie(enemy) && !enemy.MyOneOrder)
				{
					enemy.MyOneOrder = true;
					enemy.MyTurn = true;
				}
			}
		}
	}
	/// <summary>
	/// Starts the enemy side's end of turn once no order is pending, the enemy turn count has
	/// reached the number of enemies in battle, and all enemies are standing. CheckHeroBuff stops
	/// the coroutine from being started again on later frames until NextToMobTurn clears it.
	/// </summary>
	private void EnemyNextTrunCheck()
	{
		if (SingletonMono<Managers>.I.Mob.IsAllDie(false))
		{
			return;
		}
		if (!SingletonMono<Managers>.I.Order.IsOrder() && SingletonMono<Managers>.I.Mob.GetTurnCount(false) >= SingletonMono<Managers>.I.Mob.GetNowBattleEnemyCount() && SingletonMono<Managers>.I.Mob.IsAllStandEnemy() && !this.CheckHeroBuff)
		{
			// Passing true makes NextToMobTurn hand the turn to the hero side after
			// EnemyTurnEndDelay seconds.
			this.BattleBuffApply(true, EtcData.EnemyTurnEndDelay);
			this.CheckHeroBuff = true;
		}
	}
	private void HeroNextTrunCheck()
	{
		if (SingletonMono<Managers>.I.Mob.IsAllDie(true))
		{
			return;
		}
		// The hero turn ends once at least one hero exists and the hero turn count has reached the
		// hero count; the CheckHeroBuff guard works as it does on the enemy side.
		if (SingletonMono<Managers>.I.Mob.GetHeroCount() > 0 && SingletonMono<Managers>.I.Mob.GetTurnCount(true) >= SingletonMono<Managers>.I.Mob.GetHeroCount() && !this.CheckHeroBuff)
		{
			// Capture mode ends with the hero turn: the flags are cleared and mob marks removed
			// before the enemy side acts.
			if (CFunc.isCaptureMode)
			{
				CFunc.isCaptureMode = false;
				CFunc.isCameraAni = false;
				SingletonMono<Managers>.I.UserInfo.HunterBtnClick = false;
				SingletonMono<Managers>.I.Mob.DeleteAllMobMark();
			}
			CFunc.GetHUDC().VisibleCaptureButton(false);
			// From the first hero turn-end on, GetSkillModeType may choose skills again.
			this._isFirstPvpAttackNonSkill = false;
			this.BattleBuffApply(false, EtcData.HeroTurnEndDelay);
			this.CheckHeroBuff = true;
		}
	}
	private void BattleBuffApply(bool isHero, float time)
	{
		base.StartCoroutine(this.NextToMobTurn(isHero, time));
	}
	/// <summary>
	/// Switches sides after a delay. isHero false means the hero side just finished: its count goes
	/// up and the enemy battle is reset. isHero true does the reverse and also resets the turn
	/// time. If Mob.BuffApply returns true, an extra 0.5 s passes before the switch.
	/// </summary>
	private System.Collections.IEnumerator NextToMobTurn(bool isHero, float time)
	{
		yield return new UnityEngine.WaitForSeconds(time);
		if (SingletonMono<Managers>.I.Mob.BuffApply(isHero))
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
		}
		// Both PvP timers restart at every turn switch; RestartPvpTimer does nothing outside real
		// PvP.
		this.RestartPvpTimer();
		SingletonMono<Managers>.I.Mob.ReSettingEndTurn(!isHero);
		if (!isHero)
		{
			this._CountMyTurn++;
			this._IsHeroTurnCheck = false;
			SingletonMono<Managers>.I.Mob.ReSettingEnemyBattle();
			// Clearing CheckHeroBuff in both branches lets the next side's end-of-turn check start
			// this coroutine again.
			this.CheckHeroBuff = false;
		}
		else
		{
			this._CountEnemyTurn++;
			this._IsHeroTurnCheck = true;
			SingletonMono<Managers>.I.Mob.ReSettingHeroBattle(true);
			this.TuneTimeReset();
			this.CheckHeroBuff = false;
		}
		CFunc.GetHUDC().ShowNextTurn(this._IsHeroTurnCheck);
		// Each new turn in an ongoing real PvP starts as idle. A manual order clears the flag; if
		// the turn timer runs out while it is still set, it counts toward the three-idle-turns
		// give-up.
		if (this._mainBattleType == EUtil.BattleType.Pvp && this._pvpMode == EUtil.PvpMode.Real && !this._endPvp)
		{
			this._isNotDoingPvp = true;
		}
		CFunc.GetHUDC().SetSkillSlotEnable(this._IsHeroTurnCheck);
		yield break;
	}
	/// <summary>
	/// Maps a skill mode to its data: None reads AttackData, Skill00 reads SkillData0 and Skill01
	/// reads SkillData1. Any other mode keeps the default Attack. The next five helpers follow the
	/// same mapping with their own defaults.
	/// </summary>
	public EUtil.AttackType GetAttackType(EUtil.SkillModeType nSkillMode, Body attacker)
	{
		EUtil.AttackType result = EUtil.AttackType.Attack;
		if (nSkillMode != EUtil.SkillModeType.None)
		{
			if (nSkillMode != EUtil.SkillModeType.Skill00)
			{
				if (nSkillMode == EUtil.SkillModeType.Skill01)
				{
					result = attacker.Stat.SkillData1.attackType;
				}
			}
			else
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				result = skillData.attackType;
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			result = attackData.attackType;
		}
		return result;
	}
	/// <summary>
	/// Same mode mapping as GetAttackType for the main target type; any other mode gives
	/// TargetType.None.
	/// </summary>
	public EUtil.TargetType GetSkillTargetType(EUtil.SkillModeType nSkillMode, Body attacker)
	{
		EUtil.TargetType result = EUtil.TargetType.None;
		if (nSkillMode != EUtil.SkillModeType.None)
		{
			if (nSkillMode != EUtil.SkillModeType.Skill00)
			{
				if (nSkillMode == EUtil.SkillModeType.Skill01)
				{
					result = attacker.Stat.SkillData1.AttackTargetType;
				}
			}
			else
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				result = skillData.AttackTargetType;
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			result = attackData.AttackTargetType;
		}
		return result;
	}
	/// <summary>
	/// Same mode mapping for the extra-buff target type used when SetTargetList fills
	/// AddBuffTargetList.
	/// </summary>
	public EUtil.TargetType GetSkillPlussBuffTargetType(EUtil.SkillModeType nSkillMode, Body attacker)
	{
		EUtil.TargetType result = EUtil.TargetType.None;
		if (nSkillMode != EUtil.SkillModeType.None)
		{
			if (nSkillMode != EUtil.SkillModeType.Skill00)
			{
				if (nSkillMode == EUtil.SkillModeType.Skill01)
				{
					result = attacker.Stat.SkillData1.AddBuffTargetType;
				}
			}
			else
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				result = skillData.AddBuffTargetType;
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			result = attackData.AddBuffTargetType;
		}
		return result;
	}
	/// <summary>
	/// Returns the living, not-dying body with the highest BeforeHP that is not yet in the
	/// attacker's TargetList. The -10000 start lets any real HP win. Ties keep the earlier body,
	/// and the result is null when nothing qualifies.
	/// </summary>
	private Body MaxHpTargetIndex(Body attacker, System.Collections.Generic.List<Body> LtargetList)
	{
		Body result = null;
		float maxHp = -10000f;
		for (int i = 0; i < LtargetList.Count; i++)
		{
			Body target = LtargetList[i];
			if (target && !target.IsDie && !target.IsBeforeDie && SingletonMono<Managers>.I.Mob.IsNoBeTargetList(attacker.TargetList, target) && target.Stat.BeforeHP > maxHp)
			{
				maxHp = target.Stat.BeforeHP;
				result = target;
			}
		}
		return result;
	}
	/// <summary>
	/// Returns the valid body with the lowest HP divided by MaxHP, skipping dead, dying and
	/// already-listed bodies. The first valid body seeds the minimum, and ties keep the earlier
	/// body. The already-listed check uses AddBuffTargetList or TargetList depending on the flag,
	/// and the result is null if none qualify.
	/// </summary>
	public Body MinHpTargetBody(Body attacker, System.Collections.Generic.List<Body> LtargetList, bool isFindAddBuffTarget)
	{
		int validTargetCount = 0;
		Body result = null;
		float minHpRatio = 0f;
		System.Collections.Generic.List<Body> currentTargetList;
		if (isFindAddBuffTarget)
		{
			currentTargetList = attacker.AddBuffTargetList;
		}
		else
		{
			currentTargetList = attacker.TargetList;
		}
		for (int i = 0; i < LtargetList.Count; i++)
		{
			Body target = LtargetList[i];
			if (target && !target.IsDie && !target.IsBeforeDie && SingletonMono<Managers>.I.Mob.IsNoBeTargetList(currentTargetList, target))
			{
				if (validTargetCount == 0)
				{
					minHpRatio = target.Stat.HP / target.Stat.MaxHP;
					result = target;
				}
				else
				{
					float hpRatio = target.Stat.HP / target.Stat.MaxHP;
					if (hpRatio < minHpRatio)
					{
						minHpRatio = hpRatio;
						result = target;
					}
				}
				validTargetCount++;
			}
		}
		return result;
	}
	/// <summary>
	/// Re-enables the first hero button, then runs the zone-clear sequence as a coroutine.
	/// </summary>
	public void ZoneClear()
	{
		CFunc.GetHUDC().SelectFirstBtnEnable();
		base.StartCoroutine(this.SetZoneClear());
	}
	/// <summary>
	/// CFunc.CheckZoneClear decides the path. If the whole zone is cleared, the victory sequence
	/// plays at once. Otherwise, after 0.5 s, the next round is set up by battle type: dungeons
	/// reset counters and give the first turn to the enemy side; tournament, PvP and guild battles
	/// remove the heroes and count a hero round win; any other type refills heroes and lets the
	/// stage continue.
	/// </summary>
	private System.Collections.IEnumerator SetZoneClear()
	{
		if (UIBattleInfo.GetActive())
		{
			UIBattleInfo.SetActive(false);
		}
		if (UIBattleInfoDetail.GetActive())
		{
			UIBattleInfoDetail.SetActive(false, null);
		}
		if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
		{
			SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_02_RUN_THEME);
		}
		if (CFunc.CheckZoneClear())
		{
			if (this._mainBattleType == EUtil.BattleType.Pvp)
			{
				this.FinishPvp();
			}
			// Time scale returns to 1 so the victory animations run at normal speed even after a
			// speed-up.
			UnityEngine.Time.timeScale = 1f;
			this._CheckPlayTime = false;
			CFunc.GetHUDC().BattleUIVisible(false);
			SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_WIN);
			CFunc.isCameraAni = true;
			UnityEngine.GameObject cameraObject = UnityEngine.Camera.main.gameObject;
			string endClipName = "ani_camera_end_point";
			// Enumerating an Animation component yields its AnimationState entries. The matching
			// end clip is made the default before Play; if no clip matches, Play uses the current
			// default clip.
			foreach (UnityEngine.AnimationState animationState in cameraObject.GetComponent<UnityEngine.Animation>())
			{
				if (endClipName.Equals(animationState.clip.name))
				{
					cameraObject.GetComponent<UnityEngine.Animation>().clip = animationState.clip;
					break;
				}
			}
			cameraObject.GetComponent<UnityEngine.Animation>().Play();
			for (int i = 0; i < SingletonMono<Managers>.I.Mob.HeroList.Count; i++)
			{
				Body hero = SingletonMono<Managers>.I.Mob.HeroList[i];
				if (hero)
				{
					hero.AnimCtrl.PlayOrder(EUtil.EOrderType.Win);
				}
			}
			SingletonMono<Managers>.I.Mob.MyPlayer.SetAni("Win");
		}
		else
		{
			yield return new UnityEngine.WaitForSeconds(0.5f);
			if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon)
			{
				SingletonMono<Managers>.I.Mob.IsRivalSpawn = false;
				SingletonMono<Managers>.I.Battle.CurrnetRound++;
				this._CountMyTurn = 0;
				this._CountEnemyTurn = 0;
				this._myPlayerDieCnt = 0;
				this._enemyPlayerDieCnt = 0;
				// In dungeons the next round starts on the enemy side's turn.
				this._IsHeroTurnCheck = false;
				if (SingletonMono<Managers>.I.Mob.Rival)
				{
					SingletonMono<Managers>.I.Mob.Rival.SetRivalAni("Call");
				}
			}
			else if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
			{
				SingletonMono<Managers>.I.Mob.IsRivalSpawn = false;
				SingletonMono<Managers>.I.Battle.CurrnetRound++;
				for (int j = 0; j < SingletonMono<Managers>.I.Mob.HeroList.Count; j++)
				{
					Body hero = SingletonMono<Managers>.I.Mob.HeroList[j];
					if (hero)
					{
						// Each hero gets a return effect at its body dummy position. Its scene
						// node, found by name under the parent node, is then deleted and destroyed
						// at once, not at the end of the frame.
						UnityEngine.GameObject returnEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect/return2")) as UnityEngine.GameObject;
						returnEffect.name = "return2";
						returnEffect.transform.position = CFunc.GetBodyDummy(hero.GetComponent<Body>(), 0).position;
						UnityEngine.Transform heroNode = CFunc.GetPNode().FindChild(hero.gameObject.name);
						heroNode.GetComponent<Body>().Delete();
						UnityEngine.Object.DestroyImmediate(heroNode.gameObject);
					}
				}
				// This branch counts the round as won by the hero side. round is the total of both
				// sides' wins, e.g. 1 hero win and 1 enemy win show round 2.
				this._TournamentWinHero++;
				CFunc.GetHUDC().WinSetting(true, this._TournamentWinHero);
				this._IsHeroTurnCheck = false;
				this._CountMyTurn = 0;
				this._CountEnemyTurn = 0;
				this._myPlayerDieCnt = 0;
				this._enemyPlayerDieCnt = 0;
				int round = this._TournamentWinHero + this._TournamentWinEnemy;
				UIRoundFight.SetActive(true, EUtil.RoundType.All, round);
				if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
				{
					SingletonMono<Managers>.I.Web.SendReportGuildRound(this._TournamentWinHero, this._TournamentWinEnemy);
				}
			}
			else
			{
				// Other battle types keep the same heroes: their SP and buff turns are refreshed,
				// the hero side gets the turn, and each hero's SP trigger is cleared.
				SingletonMono<Managers>.I.Map.ReSettingHeroSp();
				SingletonMono<Managers>.I.Mob.IncreBuffTurn(true);
				this._IsHeroTurnCheck = true;
				SingletonMono<Managers>.I.Mob.ReSettingHeroBattle(false);
				for (int k = 0; k < SingletonMono<Managers>.I.Mob.HeroList.Count; k++)
				{
					Body hero = SingletonMono<Managers>.I.Mob.HeroList[k];
					if (hero)
					{
						hero.MySpTrigger = null;
					}
				}
				SingletonMono<Managers>.I.Stage.ZoneClearSetting();
			}
		}
		yield break;
	}
	/// <summary>
	/// Precomputes the target's damage by calling SetDamage once per hit. A normal attack has
	/// AttackEventCnt × AttackCnt hits, e.g. 2 animation events × 3 gives 6 calls. Buff and debuff
	/// attacks compute no damage, and a negative count only logs and runs no loop.
	/// </summary>
	public void SetBeforeDamage(Body nAttacker, Body nBEnemy)
	{
		MobData.MobInfo myData = nAttacker.Stat.MyData;
		if (myData.AttackCnt < 0)
		{
			UnityEngine.Debug.LogError("MobIndex : " + nAttacker.Stat.MyData.Index + " AttackCnt is -1 !!");
		}
		if (nAttacker.SkillMode == EUtil.SkillModeType.None)
		{
			int attackHitCount = nAttacker.AnimCtrl.AttackEventCnt * nAttacker.Stat.MyData.AttackCnt;
			SkillData.SkillInfo attackData = nAttacker.Stat.AttackData;
			if (attackData.attackType != EUtil.AttackType.BuffAttack)
			{
				SkillData.SkillInfo attackData2 = nAttacker.Stat.AttackData;
				if (attackData2.attackType != EUtil.AttackType.DeBuffAttack)
				{
					for (int i = 0; i < attackHitCount; i++)
					{
						nBEnemy.Cal.SetDamage(nAttacker, nAttacker.SkillMode, true);
					}
				}
			}
		}
		else
		{
			int skillHitCount = 0;
			// The skill hit count follows the animation type that will play, but the buff/debuff
			// check below follows SkillMode. An animation type other than Skill00 or Skill01
			// leaves the count at 0, so no damage is set.
			EUtil.SkillModeType playSkillAniType = CFunc.GetPlaySkillAniType(nAttacker);
			if (playSkillAniType != EUtil.SkillModeType.Skill00)
			{
				if (playSkillAniType == EUtil.SkillModeType.Skill01)
				{
					skillHitCount = nAttacker.AnimCtrl.Skill1EventCnt * nAttacker.Stat.MyData.Skill1Cnt;
				}
			}
			else
			{
				skillHitCount = nAttacker.AnimCtrl.Skill0EventCnt * nAttacker.Stat.MyData.Skill0Cnt;
			}
			if (nAttacker.SkillMode == EUtil.SkillModeType.Skill00)
			{
				SkillData.SkillInfo skillData = nAttacker.Stat.SkillData0;
				if (skillData.attackType != EUtil.AttackType.BuffAttack)
				{
					SkillData.SkillInfo skillData2 = nAttacker.Stat.SkillData0;
					if (skillData2.attackType != EUtil.AttackType.DeBuffAttack)
					{
						for (int j = 0; j < skillHitCount; j++)
						{
							nBEnemy.Cal.SetDamage(nAttacker, nAttacker.SkillMode, true);
						}
					}
				}
			}
			else if (nAttacker.SkillMode == EUtil.SkillModeType.Skill01)
			{
				SkillData.SkillInfo skillData3 = nAttacker.Stat.SkillData1;
				if (skillData3.attackType != EUtil.AttackType.BuffAttack)
				{
					if (nAttacker.Stat.SkillData1.attackType != EUtil.AttackType.DeBuffAttack)
					{
						for (int k = 0; k < skillHitCount; k++)
						{
							nBEnemy.Cal.SetDamage(nAttacker, nAttacker.SkillMode, true);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Queues a manual hero order. HeroButtonStepByStep takes entries from the front, one per
	/// frame, in the order they were added.
	/// </summary>
	public void AddButtonOrderHero(int nIndex, EUtil.SkillModeType nSkillMode, EUtil.EMobState state)
	{
		ButtonOrderHero buttonOrderHero = new ButtonOrderHero(nIndex, nSkillMode, state);
		this.ButtonOrderHeroIndex.Add(buttonOrderHero);
	}
	/// <summary>
	/// True while a body has neither ordered nor finished its turn, the only state in which a new
	/// order is issued.
	/// </summary>
	private bool IsAttackerOneOrderTurn(Body Attacker)
	{
		return !Attacker.MyOneOrder && !Attacker.MyTurn;
	}
	/// <summary>
	/// True while a body has ordered and is still carrying the order out; GetRandomOrderWaitBody
	/// stops picking while any body is in this state.
	/// </summary>
	private bool IsAttackerOrdering(Body Attacker)
	{
		return Attacker.MyOneOrder && Attacker.MyOrdering;
	}
	private bool IsNoDie(Body Attacker)
	{
		return !Attacker.IsDie && !Attacker.IsBeforeDie;
	}
	/// <summary>
	/// Number of main targets for the mode, using the same mapping as GetAttackType; unknown modes
	/// give 0.
	/// </summary>
	public int GetTargetCnt(Body attacker, EUtil.SkillModeType skillMode)
	{
		int result = 0;
		if (skillMode != EUtil.SkillModeType.None)
		{
			if (skillMode != EUtil.SkillModeType.Skill00)
			{
				if (skillMode == EUtil.SkillModeType.Skill01)
				{
					result = attacker.Stat.SkillData1.AttackTargetCnt;
				}
			}
			else
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				result = skillData.AttackTargetCnt;
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			result = attackData.AttackTargetCnt;
		}
		return result;
	}
	/// <summary>
	/// Number of extra-buff targets for the mode; unknown modes give 0.
	/// </summary>
	public int GetAddBuffTargetCnt(Body attacker, EUtil.SkillModeType skillMode)
	{
		int result = 0;
		if (skillMode != EUtil.SkillModeType.None)
		{
			if (skillMode != EUtil.SkillModeType.Skill00)
			{
				if (skillMode == EUtil.SkillModeType.Skill01)
				{
					result = attacker.Stat.SkillData1.AddBuffTargetCnt;
				}
			}
			else
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				result = skillData.AddBuffTargetCnt;
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			result = attackData.AddBuffTargetCnt;
		}
		return result;
	}
	/// <summary>
	/// True when the mode's data has either extra-buff index other than -1, which is the marker for
	/// no buff. For unknown modes it returns false.
	/// </summary>
	public bool CanAddBuffTarget(Body attacker, EUtil.SkillModeType skillMode)
	{
		bool result = false;
		if (skillMode != EUtil.SkillModeType.None)
		{
			if (skillMode != EUtil.SkillModeType.Skill00)
			{
				if (skillMode == EUtil.SkillModeType.Skill01)
				{
					SkillData.SkillInfo skillData = attacker.Stat.SkillData1;
					if (skillData.AddBuffIndex1 != -1 || attacker.Stat.SkillData1.AddBuffIndex2 != -1)
					{
						result = true;
					}
				}
			}
			else
			{
				SkillData.SkillInfo skillData2 = attacker.Stat.SkillData0;
				if (skillData2.AddBuffIndex1 != -1)
				{
					result = true;
				}
				else
				{
					SkillData.SkillInfo skillData3 = attacker.Stat.SkillData0;
					if (skillData3.AddBuffIndex2 != -1)
					{
						result = true;
					}
				}
			}
		}
		else
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			if (attackData.AddBuffIndex1 != -1)
			{
				result = true;
			}
			else
			{
				SkillData.SkillInfo attackData2 = attacker.Stat.AttackData;
				if (attackData2.AddBuffIndex2 != -1)
				{
					result = true;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Resets the battle for reuse: PvP state, pause flags, turn counters, queued commands and
	/// orders. Hero side first, and game mode becomes OutGame so cUpdate stays idle. The round
	/// counter, tournament wins, play time, the button queue and orderAttacker are not reset here.
	/// </summary>
	public void ClearInit()
	{
		this.isPlayingBattle = false;
		StansAssets.Animation.iTween.Stop();
		SingletonMono<Managers>.I.Battle.FireMasterSkillType = EUtil.SkillModeType.None;
		SingletonMono<Managers>.I.Order.ClearOrderAll();
		UIMobInfo.AtiveFalse();
		this._isNotDoingPvp = true;
		this._pvpNotDoingCount = 0;
		this._endPvp = false;
		// Both PvP timers stop until RestartPvpTimer runs at the next turn switch.
		this._stopPvpTimer = true;
		this._stopPvpTurnWaitTimer = true;
		SingletonMono<Managers>.I.UserInfo.OtherUserInfoData = null;
		this.ActionQueue.Clear();
		CFunc.bActiveAllGroundAndMonsterGauge = true;
		UnityEngine.Time.timeScale = 1f;
		this._pvpDoubleScoreMode = false;
		this.isPauseBattle = false;
		CFunc.isPause = false;
		CFunc.isCaptureMode = false;
		this._reBattleInfo = null;
		this._IsHeroTurnCheck = true;
		this._IsNextRoundStartHero = true;
		this._myPlayerDieCnt = 0;
		this._enemyPlayerDieCnt = 0;
		this._CountEnemyTurn = 0;
		this._CountMyTurn = 0;
		this._PlayGold = 0;
		CFunc.eGameMode = EUtil.GameMode.OutGame;
		this._pvpMode = EUtil.PvpMode.None;
		SingletonMono<Managers>.I.Map.NowFightZoneIndx = 1;
		SingletonMono<Managers>.I.Mob.ResetPlayer();
		SingletonMono<Managers>.I.Mob.ClearInit();
		this._battleReadyBuffValue = 0;
		this._masterSkillFire = false;
	}
	/// <summary>
	/// Resets only the hero turn count and hero death count; enemy counters are kept.
	/// </summary>
	public void Revival()
	{
		this._CountMyTurn = 0;
		this._myPlayerDieCnt = 0;
	}
	/// <summary>
	/// Fills attacker.TargetList, or AddBuffTargetList when the flag is set, according to the
	/// mode's target type. Candidates on both sides exclude null, dead and dying bodies. Returns
	/// true only for the three opponent-targeting types; target types not listed add nothing and
	/// return false.
	/// </summary>
	private bool SetTargetList(Body attacker, EUtil.SkillModeType eSkillModeType, bool isFindAddBuffTarget = false)
	{
		bool result = false;
		int targetCount = 0;
		if (isFindAddBuffTarget)
		{
			targetCount = this.GetAddBuffTargetCnt(attacker, eSkillModeType);
		}
		else
		{
			targetCount = this.GetTargetCnt(attacker, eSkillModeType);
		}
		System.Collections.Generic.List<Body> opponentList = new System.Collections.Generic.List<Body>();
		System.Collections.Generic.List<Body> allyList = new System.Collections.Generic.List<Body>();
		if (attacker.Hero)
		{
			for (int i = 0; i < SingletonMono<Managers>.I.Mob.HeroList.Count; i++)
			{
				Body ally = SingletonMono<Managers>.I.Mob.HeroList[i];
				if (ally != null && !ally.IsDie && !ally.IsBeforeDie)
				{
					allyList.Add(ally);
				}
			}
			for (int j = 0; j < SingletonMono<Managers>.I.Mob.NowBattleEnemyList.Count; j++)
			{
				Body opponent = SingletonMono<Managers>.I.Mob.NowBattleEnemyList[j];
				if (opponent != null && !opponent.IsDie && !opponent.IsBeforeDie)
				{
					opponentList.Add(opponent);
				}
			}
		}
		else
		{
			for (int k = 0; k < SingletonMono<Managers>.I.Mob.NowBattleEnemyList.Count; k++)
			{
				Body ally = SingletonMono<Managers>.I.Mob.NowBattleEnemyList[k];
				if (ally != null && !ally.IsDie && !ally.IsBeforeDie)
				{
					allyList.Add(ally);
				}
			}
			for (int l = 0; l < SingletonMono<Managers>.I.Mob.HeroList.Count; l++)
			{
				Body opponent = SingletonMono<Managers>.I.Mob.HeroList[l];
				if (opponent != null && !opponent.IsDie && !opponent.IsBeforeDie)
				{
					opponentList.Add(opponent);
				}
			}
		}
		EUtil.TargetType targetType = EUtil.TargetType.None;
		if (isFindAddBuffTarget)
		{
			targetType = this.GetSkillPlussBuffTargetType(eSkillModeType, attacker);
		}
		else
		{
			targetType = this.GetSkillTargetType(eSkillModeType, attacker);
		}
		switch (targetType)
		{
		// My targets only the attacker itself, whatever the target count.
		case EUtil.TargetType.My:
			result = false;
			if (isFindAddBuffTarget)
			{
				attacker.AddBuffTargetList.Add(attacker);
			}
			else
			{
				attacker.TargetList.Add(attacker);
			}
			break;
		case EUtil.TargetType.FriendRandom:
			result = false;
			this.SetTargetFindRandom(attacker, allyList, targetCount, false, eSkillModeType, isFindAddBuffTarget, false);
			break;
		case EUtil.TargetType.EnemyTarget:
			result = true;
			this.SetTargetFindRandom(attacker, opponentList, targetCount, true, eSkillModeType, isFindAddBuffTarget, false);
			break;
		case EUtil.TargetType.EnemyRandom:
			result = true;
			this.SetTargetFindRandom(attacker, opponentList, targetCount, true, eSkillModeType, isFindAddBuffTarget, false);
			break;
		// MinHpInFriend adds at most one ally, the one with the lowest HP ratio, ignoring the
		// target count.
		case EUtil.TargetType.MinHpInFriend:
		{
			result = false;
			Body minHpAlly = this.MinHpTargetBody(attacker, allyList, isFindAddBuffTarget);
			if (minHpAlly)
			{
				if (isFindAddBuffTarget)
				{
					attacker.AddBuffTargetList.Add(minHpAlly);
				}
				else
				{
					attacker.TargetList.Add(minHpAlly);
				}
			}
			break;
		}
		// If the attacker is the only living ally, it targets itself; otherwise it is removed from
		// the candidates and the others are picked at random.
		case EUtil.TargetType.NotIncludeMeInFriend:
			result = false;
			if (allyList.Count == 1)
			{
				if (isFindAddBuffTarget)
				{
					attacker.AddBuffTargetList.Add(attacker);
				}
				else
				{
					attacker.TargetList.Add(attacker);
				}
			}
			else
			{
				allyList.Remove(attacker);
				this.SetTargetFindRandom(attacker, allyList, targetCount, false, eSkillModeType, isFindAddBuffTarget, false);
			}
			break;
		// One main target is picked first. SetTargetFindNear then adds that target's neighbours,
		// and it does nothing unless TargetList holds exactly one body. A count above 1 only logs.
		case EUtil.TargetType.TargetNearEnemy:
			result = true;
			if (targetCount > 1)
			{
				UnityEngine.Debug.Log("TargetNearEnemy TargetCnt > 1!!");
			}
			this.SetTargetFindRandom(attacker, opponentList, targetCount, true, eSkillModeType, isFindAddBuffTarget, false);
			this.SetTargetFindNear(attacker, opponentList, isFindAddBuffTarget);
			break;
		}
		// The temporary lists are emptied and released after each call; the selected bodies live
		// in the attacker's lists.
		opponentList.Clear();
		opponentList = null;
		allyList.Clear();
		allyList = null;
		return result;
	}
	/// <summary>
	/// Appends up to nFindCount bodies from findList to the attacker's target or buff-target list.
	/// If the count is at least the list size, every entry is added without checking for entries
	/// already present. Otherwise opponents are chosen by aggro, player selection, weighting and a
	/// damage-immune fallback, and allies by lowest HP for heals, then at random.
	/// </summary>
	public void SetTargetFindRandom(Body attacker, System.Collections.Generic.List<Body> findList, int nFindCount, bool isFindEnemy, EUtil.SkillModeType eSkillModeType, bool isFindBuffTarget = false, bool isDummyTest = false)
	{
		System.Collections.Generic.List<Body> targetList;
		if (isFindBuffTarget)
		{
			targetList = attacker.AddBuffTargetList;
		}
		else
		{
			targetList = attacker.TargetList;
		}
		if (nFindCount >= findList.Count)
		{
			for (int i = 0; i < findList.Count; i++)
			{
				targetList.Add(findList[i]);
			}
		}
		else if (isFindEnemy)
		{
			if (nFindCount > 0)
			{
				for (int j = 0; j < findList.Count; j++)
				{
					if (SingletonMono<Managers>.I.Mob.IsNoBeTargetList(targetList, findList[j]))
					{
						// Aggro: each unlisted opponent is taken with a chance equal to its Aggro
						// buff value in percent. The roll is 0–99, so a value of 30 succeeds on 30
						// of 100 rolls and a value of 0 never does.
						float addValueBuff = SingletonMono<Managers>.I.Mob.GetAddValueBuff(findList[j], EUtil.BuffEffect.Aggro, 0);
						int aggroRoll = UnityEngine.Random.Range(0, 100);
						if ((float)aggroRoll < addValueBuff)
						{
							targetList.Add(findList[j]);
							nFindCount--;
							if (nFindCount == 0)
							{
								break;
							}
						}
					}
				}
				if (nFindCount == 0)
				{
					return;
				}
				// For a hero attacker the enemy slot selected by the player is taken next; dummy
				// tests skip this step.
				if (!isDummyTest)
				{
					if (attacker.Hero)
					{
						if (SingletonMono<Managers>.I.Mob.SelectEnemyMob != EUtil.MobSlot.None)
						{
							for (int k = 0; k < findList.Count; k++)
							{
								if (findList[k].eSlotNum == SingletonMono<Managers>.I.Mob.SelectEnemyMob)
								{
									targetList.Add(findList[k]);
									nFindCount--;
									break;
								}
							}
						}
					}
				}
				if (nFindCount == 0)
				{
					return;
				}
				// The remaining unlisted opponents are split. Those BuffDisableDamage reports as
				// immune are set aside and used only if the normal candidates cannot fill the
				// count.
				System.Collections.Generic.List<Body> candidateList = new System.Collections.Generic.List<Body>();
				System.Collections.Generic.List<Body> damageImmuneList = new System.Collections.Generic.List<Body>();
				for (int l = 0; l < findList.Count; l++)
				{
					if (SingletonMono<Managers>.I.Mob.IsNoBeTargetList(targetList, findList[l]))
					{
						if (SingletonMono<Managers>.I.Mob.BuffDisableDamage(findList[l], attacker, eSkillModeType))
						{
							damageImmuneList.Add(findList[l]);
						}
						else
						{
							candidateList.Add(findList[l]);
						}
					}
				}
				// When the candidates do not exceed the count, all of them are taken.
				if (candidateList.Count <= nFindCount)
				{
					for (int m = 0; m < candidateList.Count; m++)
					{
						targetList.Add(candidateList[m]);
						nFindCount--;
						if (nFindCount == 0)
						{
							break;
						}
					}
				}
				else if (this._mainBattleType == EUtil.BattleType.Dungeon && attacker.Hero && isFindEnemy)
				{
					// Hero attacks in dungeons pick uniformly at random without repeats.
					for (; nFindCount > 0; nFindCount--)
					{
						int candidateCount = candidateList.Count;
						int pickIndex = UnityEngine.Random.Range(0, candidateCount);
						targetList.Add(candidateList[pickIndex]);
						candidateList.Remove(candidateList[pickIndex]);
					}
				}
				else if (isDummyTest)
				{
					for (; nFindCount > 0; nFindCount--)
					{
						int candidateCount = candidateList.Count;
						int pickIndex = UnityEngine.Random.Range(0, candidateCount);
						targetList.Add(candidateList[pickIndex]);
						candidateList.Remove(candidateList[pickIndex]);
					}
				}
				else
				{
					// Other cases pick with weights from BattlePosAdvantageData, using slot number
					// minus 1 as the index. The scan starts from the last candidate. Example:
					// weights 10, 20, 30 give a total of 60; roll 25 falls under the last one
					// (30), roll 45 under the middle one (30+20=50), and roll 55 under the first
					// one.
					while (nFindCount > 0)
					{
						int weightTotal = 0;
						for (int n = 0; n < candidateList.Count; n++)
						{
							int eSlotNum = (int)candidateList[n].eSlotNum;
							int positionAdvantage = BattlePosAdvantageData.I.GetPosAdvantageBeAttacted(eSlotNum - 1);
							weightTotal += positionAdvantage;
						}
						int weightRoll = UnityEngine.Random.Range(0, weightTotal);
						int accumulatedWeight = 0;
						for (int candidateIndex = candidateList.Count - 1; candidateIndex >= 0; candidateIndex--)
						{
							int candidateSlotNum = (int)candidateList[candidateIndex].eSlotNum;
							int candidateWeight = BattlePosAdvantageData.I.GetPosAdvantageBeAttacted(candidateSlotNum - 1);
							accumulatedWeight += candidateWeight;
							if (weightRoll < accumulatedWeight)
							{
								targetList.Add(candidateList[candidateIndex]);
								candidateList.Remove(candidateList[candidateIndex]);
								nFindCount--;
								break;
							}
						}
					}
				}
				// Any shortfall is filled from the damage-immune bodies in list order, skipping
				// null and dying ones.
				if (nFindCount > 0)
				{
					for (int immuneIndex = 0; immuneIndex < damageImmuneList.Count; immuneIndex++)
					{
						if (damageImmuneList[immuneIndex] != null && !damageImmuneList[immuneIndex].IsBeforeDie)
						{
							UnityEngine.Debug.Log(damageImmuneList[immuneIndex].eSlotNum.ToString());
							targetList.Add(damageImmuneList[immuneIndex]);
							nFindCount--;
							if (nFindCount == 0)
							{
								break;
							}
						}
					}
				}
				candidateList.Clear();
				candidateList = null;
				damageImmuneList.Clear();
				damageImmuneList = null;
			}
		}
		else
		{
			if (eSkillModeType != EUtil.SkillModeType.None)
			{
				// Any non-None mode other than Skill00 reads SkillData1 here.
				SkillData.SkillInfo skillInfo = (eSkillModeType != EUtil.SkillModeType.Skill00) ? attacker.Stat.SkillData1 : attacker.Stat.SkillData0;
				if (skillInfo.attackType == EUtil.AttackType.BuffAttack)
				{
					for (int buffSlot = 0; buffSlot < 2; buffSlot++)
					{
						int attackBuffIndex = (buffSlot == 0) ? skillInfo.AttackBuffIndex1 : skillInfo.AttackBuffIndex2;
						if (attackBuffIndex != -1)
						{
							BuffData.BuffInfo? buffInfo = BuffData.I.GetBuffInfo(attackBuffIndex);
							if (buffInfo != null)
							{
								// For a healing buff, findList (the caller's list) is sorted in
								// place by HP percent, lowest first. Bodies that are not at full
								// HP are taken first, so heals go to the most hurt allies.
								if (buffInfo.Value.BuffEffect == EUtil.BuffEffect.Heal)
								{
									findList.Sort((Body b1, Body b2) => b1.Stat.NowHpPercent.CompareTo(b2.Stat.NowHpPercent));
									for (int hpOrderIndex = 0; hpOrderIndex < findList.Count; hpOrderIndex++)
									{
										if (!findList[hpOrderIndex].Stat.IsFullHp())
										{
											targetList.Add(findList[hpOrderIndex]);
											nFindCount--;
											if (nFindCount == 0)
											{
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The rest of the count is filled by random indexes; an index already in the list is
			// rolled again.
			while (nFindCount > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, findList.Count);
				if (SingletonMono<Managers>.I.Mob.IsNoBeTargetList(targetList, findList[randomIndex]))
				{
					targetList.Add(findList[randomIndex]);
					nFindCount--;
				}
			}
		}
	}
	/// <summary>
	/// Adds the bodies next to the single main target, taken from the first entry of the chosen
	/// list. Outside dungeons and for enemy targets in dungeons, neighbours come from slot
	/// arithmetic: ONE and FIVE have only the next slot, FOUR and SEVEN only the previous one,
	/// EIGHT has none, and others both (SIX gives FIVE and SEVEN). This relies on adjacent slots
	/// having consecutive enum values.
	/// </summary>
	public void SetTargetFindNear(Body attacker, System.Collections.Generic.List<Body> findList, bool isFindBuffTarget)
	{
		if (attacker.TargetList.Count != 1)
		{
			return;
		}
		System.Collections.Generic.List<Body> targetList;
		if (isFindBuffTarget)
		{
			targetList = attacker.AddBuffTargetList;
		}
		else
		{
			targetList = attacker.TargetList;
		}
		Body mainTarget = targetList[0];
		EUtil.MobSlot firstNearSlot = EUtil.MobSlot.None;
		EUtil.MobSlot secondNearSlot = EUtil.MobSlot.None;
		if (this.MainBattleType == EUtil.BattleType.Dungeon)
		{
			if (!mainTarget.Hero)
			{
				if (mainTarget.eSlotNum == EUtil.MobSlot.FIVE || mainTarget.eSlotNum == EUtil.MobSlot.ONE)
				{
					secondNearSlot = (mainTarget.eSlotNum + 1);
				}
				else if (mainTarget.eSlotNum == EUtil.MobSlot.FOUR || mainTarget.eSlotNum == EUtil.MobSlot.SEVEN)
				{
					firstNearSlot = (mainTarget.eSlotNum - 1);
				}
				else if (mainTarget.eSlotNum != EUtil.MobSlot.EIGHT)
				{
					firstNearSlot = (mainTarget.eSlotNum - 1);
					secondNearSlot = (mainTarget.eSlotNum + 1);
				}
			}
			else
			{
				// Hero targets in dungeons use a fixed table: ONE → THREE and TWO, TWO → ONE and
				// FOUR, THREE → ONE, FOUR → TWO; other slots get no neighbours.
				switch (mainTarget.eSlotNum)
				{
				case EUtil.MobSlot.ONE:
					firstNearSlot = EUtil.MobSlot.THREE;
					secondNearSlot = EUtil.MobSlot.TWO;
					break;
				case EUtil.MobSlot.TWO:
					firstNearSlot = EUtil.MobSlot.ONE;
					secondNearSlot = EUtil.MobSlot.FOUR;
					break;
				case EUtil.MobSlot.THREE:
					secondNearSlot = EUtil.MobSlot.ONE;
					break;
				case EUtil.MobSlot.FOUR:
					firstNearSlot = EUtil.MobSlot.TWO;
					break;
				}
			}
		}
		else if (mainTarget.eSlotNum == EUtil.MobSlot.FIVE || mainTarget.eSlotNum == EUtil.MobSlot.ONE)
		{
			secondNearSlot = (mainTarget.eSlotNum + 1);
		}
		else if (mainTarget.eSlotNum == EUtil.MobSlot.FOUR || mainTarget.eSlotNum == EUtil.MobSlot.SEVEN)
		{
			firstNearSlot = (mainTarget.eSlotNum - 1);
		}
		else if (mainTarget.eSlotNum != EUtil.MobSlot.EIGHT)
		{
			firstNearSlot = (mainTarget.eSlotNum - 1);
			secondNearSlot = (mainTarget.eSlotNum + 1);
		}
		// A body is added only if it is in findList, so dead or dying neighbours, already filtered
		// out by SetTargetList, are skipped.
		for (int i = 0; i < findList.Count; i++)
		{
			Body candidate = findList[i];
			if (candidate.eSlotNum == firstNearSlot || candidate.eSlotNum == secondNearSlot)
			{
				targetList.Add(candidate);
			}
		}
	}
	/// <summary>
	/// Picks the next AI actor on a side, or null. It returns null at once if any body is still
	/// carrying out an order. Among living bodies that have not acted, a higher eMainType value
	/// wins, and on a tie a later body replaces the current pick with a 50% chance. With three tied
	/// bodies, the last is picked 50% of the time and each earlier one 25%.
	/// </summary>
	private Body GetRandomOrderWaitBody(bool isHero)
	{
		Body pickedBody = null;
		System.Collections.Generic.List<Body> sideList;
		if (isHero)
		{
			sideList = SingletonMono<Managers>.I.Mob.HeroList;
		}
		else
		{
			sideList = SingletonMono<Managers>.I.Mob.NowBattleEnemyList;
		}
		for (int i = 0; i < sideList.Count; i++)
		{
			Body candidate = sideList[i];
			if (candidate)
			{
				if (this.IsAttackerOrdering(candidate))
				{
					return null;
				}
				if (this.IsAttackerOneOrderTurn(candidate) && this.IsNoDie(candidate))
				{
					MobData.MobInfo myData = candidate.Stat.MyData;
					if (pickedBody != null && myData.eMainType <= pickedBody.Stat.MyData.eMainType)
					{
						if (myData.eMainType == pickedBody.Stat.MyData.eMainType && UnityEngine.Random.Range(0, 100) >= 50)
						{
							pickedBody = candidate;
						}
					}
					else
					{
						pickedBody = candidate;
					}
				}
			}
		}
		return pickedBody;
	}
	/// <summary>
	/// Chooses between Attack and Defense for a normal action. Handcuffs forces Defense, and so
	/// does RestrictNear when the normal attack is near-range. The roll is 0–99 compared with ≤, so
	/// a 95 chance attacks on 96 of 100 rolls, 90 on 91, and a main type not listed (chance 0) only
	/// on a roll of 0. A winning roll still needs a reachable target unless it is a dummy test.
	/// </summary>
	public EUtil.EMobState GetAttackTypeEMobState(Body attacker, bool isDummyTest = false)
	{
		if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.Handcuffs))
		{
			return EUtil.EMobState.Defense;
		}
		if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.RestrictNear))
		{
			SkillData.SkillInfo attackData = attacker.Stat.AttackData;
			SkillData.SkillInfo attackData2 = attacker.Stat.AttackData;
			if (attackData.attackSubType1 == EUtil.AttackSubType.Near || attackData2.attackSubType2 == EUtil.AttackSubType.Near)
			{
				return EUtil.EMobState.Defense;
			}
		}
		float attackChance = 0f;
		MobData.MobInfo myData = attacker.Stat.MyData;
		switch (myData.eMainType)
		{
		case EUtil.MobMainType.Attack:
			attackChance = 95f;
			break;
		case EUtil.MobMainType.Defense:
			attackChance = 90f;
			break;
		case EUtil.MobMainType.Support:
			attackChance = 95f;
			break;
		case EUtil.MobMainType.Multiple:
			attackChance = 90f;
			break;
		}
		if ((float)UnityEngine.Random.Range(0, 100) <= attackChance)
		{
			if (this.isCanFindTarget(attacker, EUtil.SkillModeType.None) || isDummyTest)
			{
				return EUtil.EMobState.Attack;
			}
		}
		return EUtil.EMobState.Defense;
	}
	/// <summary>
	/// Chooses the AI skill, or None. Silence and the first-PvP flag block skills. Bodies with one
	/// skill check only skill 0. Bodies with two skills try skill 1 first, on 95 of 100 rolls when
	/// affordable, then fall back to skill 0. Every choice also needs isCanFindTarget unless it is
	/// a dummy test.
	/// </summary>
	public EUtil.SkillModeType GetSkillModeType(Body attacker, bool isDummyTest = false)
	{
		if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.Silence))
		{
			return EUtil.SkillModeType.None;
		}
		if (this._isFirstPvpAttackNonSkill)
		{
			return EUtil.SkillModeType.None;
		}
		MobData.MobInfo myData = attacker.Stat.MyData;
		if (myData.SkillIndex1 == -1)
		{
			if (attacker.Stat.SkillPoint >= attacker.Stat.SkillData0.MPConsume)
			{
				EUtil.AttackType attackType = this.GetAttackType(EUtil.SkillModeType.Skill00, attacker);
				float teamHpPercent = SingletonMono<Managers>.I.Mob.CurrentMobTotalHp(attacker.Hero) / SingletonMono<Managers>.I.Mob.CurrentMobTotalMaxHp(attacker.Hero) * 100f;
				float skill0UseChance = 0f;
				// Plain attack, dash and range skills are always used when affordable. Other
				// skills have 40% plus a heal bonus of 30 - teamHpPercent/4, e.g. 45 at full team
				// HP and 65 at 20%.
				if (attackType != EUtil.AttackType.Attack && attackType != EUtil.AttackType.DashAttack && attackType != EUtil.AttackType.RangeAttack)
				{
					skill0UseChance = 40f;
					SkillData.SkillInfo skillInfo = attacker.Stat.SkillData0;
					if (skillInfo.attackSubType1 == EUtil.AttackSubType.Heal || attacker.Stat.SkillData0.attackSubType2 == EUtil.AttackSubType.Heal)
					{
						skill0UseChance += 30f - teamHpPercent / 4f;
					}
				}
				else
				{
					skill0UseChance = 100f;
				}
				if ((float)UnityEngine.Random.Range(0, 100) < skill0UseChance)
				{
					if (this.isCanFindTarget(attacker, EUtil.SkillModeType.Skill00) || isDummyTest)
					{
						return EUtil.SkillModeType.Skill00;
					}
				}
			}
		}
		else
		{
			// With two skills, skill 1 is expected to cost more MP than skill 0; otherwise both
			// costs are logged as an error and selection goes on.
			if (attacker.Stat.SkillData1.MPConsume <= attacker.Stat.SkillData0.MPConsume)
			{
				string format = "Error Attacker : {0}, skill0 Mp : index {1} count {2}, skill1 Mp : index {3} count {4}";
				object[] formatArgs = new object[5];
				int mobIndexPos = 0;
				MobData.MobInfo myData2 = attacker.Stat.MyData;
				formatArgs[mobIndexPos] = myData2.Index;
				int skill0IndexPos = 1;
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				formatArgs[skill0IndexPos] = skillData.Index;
				int skill0MpPos = 2;
				SkillData.SkillInfo skillData2 = attacker.Stat.SkillData0;
				formatArgs[skill0MpPos] = skillData2.MPConsume;
				int skill1IndexPos = 3;
				SkillData.SkillInfo skillData3 = attacker.Stat.SkillData1;
				formatArgs[skill1IndexPos] = skillData3.Index;
				int skill1MpPos = 4;
				SkillData.SkillInfo skillData4 = attacker.Stat.SkillData1;
				formatArgs[skill1MpPos] = skillData4.MPConsume;
				string errorMessage = string.Format(format, formatArgs);
				UnityEngine.Debug.LogError(errorMessage);
			}
			bool skill1Skipped = false;
			if (attacker.Stat.SkillPoint >= attacker.Stat.SkillData1.MPConsume)
			{
				if (UnityEngine.Random.Range(0, 100) < 95)
				{
					if (this.isCanFindTarget(attacker, EUtil.SkillModeType.Skill01) || isDummyTest)
					{
						return EUtil.SkillModeType.Skill01;
					}
				}
				else
				{
					// If the 5% roll skips skill 1, skill 0 is forced without its own roll. If
					// skill 1 won the roll but had no target, skill 0 still gets its normal roll.
					skill1Skipped = true;
				}
			}
			if (attacker.Stat.SkillPoint >= attacker.Stat.SkillData0.MPConsume)
			{
				EUtil.AttackType attackType = this.GetAttackType(EUtil.SkillModeType.Skill00, attacker);
				float teamHpPercent = SingletonMono<Managers>.I.Mob.CurrentMobTotalHp(attacker.Hero) / SingletonMono<Managers>.I.Mob.CurrentMobTotalMaxHp(attacker.Hero) * 100f;
				float skill0UseChance = 0f;
				// For non-plain types, skill 0's chance rises by 3 per MP of cost gap: costs 10
				// and 4 give 33 + 18 = 51, plus any heal bonus. Plain types use 60 -
				// teamHpPercent/6 + 4 per MP of gap, e.g. 60% HP and a gap of 6 give 60 - 10 + 24
				// = 74.
				if (attackType != EUtil.AttackType.Attack && attackType != EUtil.AttackType.DashAttack && attackType != EUtil.AttackType.RangeAttack)
				{
					skill0UseChance = 33f + (attacker.Stat.SkillData1.MPConsume - attacker.Stat.SkillData0.MPConsume) * 3;
					SkillData.SkillInfo skillInfo = attacker.Stat.SkillData0;
					if (skillInfo.attackSubType1 == EUtil.AttackSubType.Heal || attacker.Stat.SkillData0.attackSubType2 == EUtil.AttackSubType.Heal)
					{
						skill0UseChance += 30f - teamHpPercent / 4f;
					}
				}
				else
				{
					skill0UseChance = 60f - teamHpPercent / 6f + (attacker.Stat.SkillData1.MPConsume - attacker.Stat.SkillData0.MPConsume) * 4;
				}
				if (skill1Skipped || (float)UnityEngine.Random.Range(0, 100) < skill0UseChance)
				{
					if (this.isCanFindTarget(attacker, EUtil.SkillModeType.Skill00) || isDummyTest)
					{
						return EUtil.SkillModeType.Skill00;
					}
				}
			}
		}
		return EUtil.SkillModeType.None;
	}
	/// <summary>
	/// Tells whether the mode has a sensible target. RestrictNear blocks near-range skills. For
	/// skills, AIUsableCheck 0 blocks use, and buff or debuff skills are skipped when a heal or
	/// bloodsucking buff would do nothing at full HP; otherwise skills pass. The normal attack asks
	/// Mob.IsCanAttackMob only when its target count is positive, and passes otherwise.
	/// </summary>
	private bool isCanFindTarget(Body attacker, EUtil.SkillModeType eSkillType)
	{
		if (SingletonMono<Managers>.I.Mob.IsHaveBuff(attacker, EUtil.BuffEffect.RestrictNear))
		{
			if (eSkillType == EUtil.SkillModeType.Skill00)
			{
				SkillData.SkillInfo skillData = attacker.Stat.SkillData0;
				SkillData.SkillInfo skillData2 = attacker.Stat.SkillData0;
				if (skillData.attackSubType1 == EUtil.AttackSubType.Near || skillData2.attackSubType2 == EUtil.AttackSubType.Near)
				{
					return false;
				}
			}
			else if (eSkillType == EUtil.SkillModeType.Skill01)
			{
				SkillData.SkillInfo skillData3 = attacker.Stat.SkillData1;
				SkillData.SkillInfo skillData4 = attacker.Stat.SkillData1;
				if (skillData3.attackSubType1 == EUtil.AttackSubType.Near || skillData4.attackSubType2 == EUtil.AttackSubType.Near)
				{
					return false;
				}
			}
		}
		int targetCnt = this.GetTargetCnt(attacker, eSkillType);
		if (eSkillType == EUtil.SkillModeType.Skill00 || eSkillType == EUtil.SkillModeType.Skill01)
		{
			SkillData.SkillInfo skillInfo = (eSkillType != EUtil.SkillModeType.Skill00) ? attacker.Stat.SkillData1 : attacker.Stat.SkillData0;
			if (skillInfo.AIUsableCheck == 0)
			{
				return false;
			}
			if (skillInfo.attackType == EUtil.AttackType.BuffAttack || skillInfo.attackType == EUtil.AttackType.DeBuffAttack)
			{
				for (int i = 0; i < 2; i++)
				{
					int attackBuffIndex = (i == 0) ? skillInfo.AttackBuffIndex1 : skillInfo.AttackBuffIndex2;
					if (attackBuffIndex != -1)
					{
						BuffData.BuffInfo? buffInfo = BuffData.I.GetBuffInfo(attackBuffIndex);
						if (buffInfo != null)
						{
							switch (buffInfo.Value.BuffEffect)
							{
							case EUtil.BuffEffect.Heal:
								// A self-targeted heal is skipped at full HP; any other heal is
								// skipped only when the whole team's HP is full.
								if (skillInfo.AttackTargetType == EUtil.TargetType.My)
								{
									if (attacker.Stat.HP == attacker.Stat.MaxHP)
									{
										return false;
									}
								}
								else if (SingletonMono<Managers>.I.Mob.CurrentMobTotalHp(attacker.Hero) == SingletonMono<Managers>.I.Mob.CurrentMobTotalMaxHp(attacker.Hero))
								{
									return false;
								}
								break;
							case EUtil.BuffEffect.Bloodsucking:
								if (attacker.Stat.MaxHP == attacker.Stat.HP)
								{
									return false;
								}
								break;
							}
						}
					}
				}
			}
		}
		else if (targetCnt > 0)
		{
			EUtil.TargetType skillTargetType = this.GetSkillTargetType(eSkillType, attacker);
			return SingletonMono<Managers>.I.Mob.IsCanAttackMob(attacker, skillTargetType, eSkillType);
		}
		return true;
	}
	/// <summary>
	/// Counts a death on the hero side when isHero is true, otherwise on the enemy side.
	/// </summary>
	public void IncDieMobCount(bool isHero)
	{
		if (isHero)
		{
			this._myPlayerDieCnt++;
		}
		else
		{
			this._enemyPlayerDieCnt++;
		}
	}
	/// <summary>
	/// Appends a received PvP command; CommandTurnAction takes them from the front in arrival
	/// order.
	/// </summary>
	public void AddComandTurnAction(ActionCommand cmd)
	{
		this.ActionQueue.Add(cmd);
	}
	/// <summary>
	/// Runs only after the turn timer has expired on the enemy turn, counting down in unscaled time
	/// so time scale does not affect it. Clamping with Max makes the exact zero check reliable. On
	/// expiry it finishes the PvP and calls SendPvpTurnWaitLose and SendEndPvp for the current
	/// opponent.
	/// </summary>
	private void OnRealPvpWaitTurnTimer()
	{
		if (this._stopPvpTurnWaitTimer)
		{
			return;
		}
		this._pvpTurnWaitTimer -= UnityEngine.Time.unscaledDeltaTime;
		this._pvpTurnWaitTimer = UnityEngine.Mathf.Max(this._pvpTurnWaitTimer, 0f);
		if (this._pvpTurnWaitTimer == 0f)
		{
			this._stopPvpTurnWaitTimer = true;
			SingletonMono<Managers>.I.Battle.FinishPvp();
			SingletonMono<Managers>.I.Web.SendPvpTurnWaitLose();
			SingletonMono<Managers>.I.Web.SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, true);
		}
	}
	/// <summary>
	/// On expiry during the hero turn, a turn still marked idle adds to the idle count, and the
	/// third idle turn finishes the PvP and gives up. Otherwise every living hero that has not
	/// ordered is forced to end its turn and sends a next-turn command. On expiry during the enemy
	/// turn, the turn-wait countdown starts instead.
	/// </summary>
	private void OnRealPvpTimer()
	{
		if (this._stopPvpTimer)
		{
			return;
		}
		this._pvpTimer -= UnityEngine.Time.unscaledDeltaTime;
		this._pvpTimer = UnityEngine.Mathf.Max(this._pvpTimer, 0f);
		if (this._pvpTimer == 0f)
		{
			this._stopPvpTimer = true;
			if (this._IsHeroTurnCheck)
			{
				if (this._isNotDoingPvp)
				{
					this._pvpNotDoingCount++;
					UnityEngine.Debug.Log("Not doing Pvp Count : " + this._pvpNotDoingCount);
					if (this._pvpNotDoingCount >= 3)
					{
						SingletonMono<Managers>.I.Battle.FinishPvp();
						SingletonMono<Managers>.I.Web.SendPvpGiveup();
						return;
					}
				}
				System.Collections.Generic.List<Body> heroList = SingletonMono<Managers>.I.Mob.HeroList;
				for (int i = 0; i < heroList.Count; i++)
				{
					Body hero = heroList[i];
					if (hero && this.IsNoDie(hero) && !hero.MyOneOrder)
					{
						hero.MyOneOrder = true;
						hero.MyTurn = true;
						hero.FireNextTurnActionCommand();
						CFunc.GetHUDC().SelectBtnEnable(hero.eSlotNum, false);
						CFunc.GetHUDC().ActiveFalse(CFunc.GetHUDC().BattleSkill.gameObject);
					}
				}
			}
			else
			{
				this._stopPvpTurnWaitTimer = false;
			}
		}
	}
	/// <summary>
	/// Real PvP only: both countdowns get their full values from EtcData, the turn timer runs and
	/// the wait timer stays stopped until the turn timer expires on an enemy turn.
	/// </summary>
	public void RestartPvpTimer()
	{
		if (this._pvpMode == EUtil.PvpMode.Real)
		{
			this._pvpTurnWaitTimer = EtcData.DuelTurnDelayOverTime;
			this._pvpTimer = EtcData.DuelTurnDelayTime;
			this._stopPvpTimer = false;
			this._stopPvpTurnWaitTimer = true;
		}
	}
	/// <summary>
	/// Ends a PvP battle locally. Game mode becomes OutGame and both pause flags are set, so
	/// cUpdate does nothing more; both timers stop and EndPvp becomes true.
	/// </summary>
	public void FinishPvp()
	{
		UnityEngine.GameObject cameraObject = UnityEngine.Camera.main.gameObject;
		cameraObject.GetComponent<UnityEngine.Animation>().Stop();
		CFunc.GetHUDC().BattleUIVisible(false);
		SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_WIN);
		CFunc.isCameraAni = true;
		CFunc.eGameMode = EUtil.GameMode.OutGame;
		this.isPauseBattle = true;
		CFunc.isPause = true;
		this._endPvp = true;
		this._stopPvpTimer = true;
		this._stopPvpTurnWaitTimer = true;
	}
	private bool isPlayingBattle;
	private bool isPauseBattle;
	/// <summary>
	/// When true, the capture check in cUpdate is skipped even in normal dungeons.
	/// </summary>
	public bool IsQuest;
	private EUtil.DungeonType _DungeonType = EUtil.DungeonType.None;
	private EUtil.BattleType _mainBattleType = EUtil.BattleType.None;
	private BattleManager.ReBattleInfo _reBattleInfo;
	private int _battleReadyBuffValue;
	/// <summary>
	/// The hero side acts first unless SetZoneClear or NextToMobTurn changes this.
	/// </summary>
	private bool _IsHeroTurnCheck = true;
	private bool _IsNextRoundStartHero = true;
	private int _CountEnemyTurn;
	private int _CountMyTurn;
	private bool _CheckPlayTime;
	private float _PlayTime;
	private int _PlayGold;
	protected bool _AllDieCheck;
	protected int _TournamentWinEnemy;
	protected int _TournamentWinHero;
	private System.Collections.Generic.List<ButtonOrderHero> _ButtonOrderHeroIndex;
	private int _myPlayerDieCnt;
	private int _enemyPlayerDieCnt;
	private EUtil.SkillModeType _fireMasterSkillType = EUtil.SkillModeType.None;
	private int _currentRound;
	/// <summary>
	/// True from the start of a turn-end coroutine until it hands over the turn; it stops the
	/// end-of-turn checks from starting a second coroutine and blocks the capture check.
	/// </summary>
	private bool CheckHeroBuff;
	/// <summary>
	/// The body being handled by AITurnAction or CommandTurnAction, kept across frames so each body
	/// is ordered once and then released.
	/// </summary>
	private Body orderAttacker;
	/// <summary>
	/// Received PvP commands waiting to be played, first in first out.
	/// </summary>
	private System.Collections.Generic.List<ActionCommand> ActionQueue = new System.Collections.Generic.List<ActionCommand>();
	private bool _isFirstPvpAttackNonSkill;
	private bool _isPvpOwnerPlayer;
	private EUtil.PvpMode _pvpMode = EUtil.PvpMode.None;
	private float _pvpTurnWaitTimer;
	/// <summary>
	/// Starts stopped; only an expired turn timer on the enemy turn starts it.
	/// </summary>
	private bool _stopPvpTurnWaitTimer = true;
	private bool _stopPvpTimer;
	private float _pvpTimer;
	private bool _endPvp;
	private int _pvpMap;
	private bool _pvpDoubleScoreMode;
	private int _pvpNotDoingCount;
	/// <summary>
	/// True from each turn switch until a manual order is consumed; OnRealPvpTimer uses it to count
	/// idle turns.
	/// </summary>
	private bool _isNotDoingPvp = true;
	private bool _masterSkillFire;
	/// <summary>
	/// Win counts for a rematch. Round is the total of both sides' wins, and the series is lost
	/// once the enemy has 2 wins, e.g. WinHero 1 and WinEnemy 2 give round 3 and IsLose true.
	/// </summary>
	public class ReBattleInfo
	{
		public int Round
		{
			get
			{
				return this.WinHero + this.WinEnemy;
			}
		}
		public bool IsLose
		{
			get
			{
				return this.WinEnemy >= 2;
			}
		}
		public ReBattleInfo()
		{
			this.RemainTime = 0;
			this.WinHero = 0;
			this.WinEnemy = 0;
			this.IsHeroTurn = true;
		}
		public int TargetAccountID;
		public int WinHero;
		public int WinEnemy;
		public bool IsHeroTurn;
		public int RemainTime;
	}
}
