/*
 * Queues battle actions for units and releases them after an optional delay. AddOrder appends to a
 * pending list. Each OrderUpdate call moves at most one ready order into a fire list, then
 * dispatches every fired order to the mob manager's Set methods by its state and offense.
 * Initialize must run before any other call, since it creates both lists and Delete sets them back
 * to null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued action: who acts, in which state and with which offense, and the delay it waits for;
/// AccrueTime counts up from zero toward DelayTime.
/// </summary>
public class BattleOrder
{
	public Body Attacker;
	public EUtil.Offense eOffense;
	public EUtil.EMobState eState;
	public float DelayTime;
	public float AccrueTime;

	public BattleOrder ( Body attacker,
	                     EUtil.EMobState estate,
	                     EUtil.Offense offense,
	                     float delayTime )
	{
		Attacker = attacker;
		eState = estate;
		DelayTime = delayTime;
		eOffense = offense;
		AccrueTime = 0f;
	}
}

public class OrderManager : MonoBehaviour
{
	protected List< BattleOrder > _OrderList;
	protected List< BattleOrder > _fireOrderList;

	private void Start()
	{
	}

	public virtual void Initialize ()
	{
		_OrderList = new List< BattleOrder >();
		_fireOrderList = new List< BattleOrder >();
	}

	public virtual void Delete ()
	{
		_OrderList.Clear();
		_OrderList = null;

		_fireOrderList.Clear();
		_fireOrderList = null;
	}

	public void ClearOrderAll ()
	{
		_OrderList.Clear();
		_fireOrderList.Clear();
	}

	public bool IsOrder ()
	{
		return _OrderList.Count > 0;
	}

	public void AddOrder ( Body attacker , EUtil.EMobState et, EUtil.Offense offense, float delayTime = 0f )
	{
		BattleOrder _order = new BattleOrder( attacker, et, offense, delayTime );
		_OrderList.Add( _order );
	}

	public void OrderUpdate ( float deltaTime )
	{
		for ( int i=0; i<_OrderList.Count; i++ )
		{
			bool bOrder = false;
			BattleOrder order = _OrderList[i];
			// A delayed order gathers deltaTime until it reaches DelayTime. With DelayTime 0.5 and
			// deltaTime 0.2 it fires on the third call (0.2, 0.4, 0.6). The loop stops at the
			// first ready order, so orders after it gain no time in that call.
			if ( order.DelayTime > 0f )
			{
				order.AccrueTime += deltaTime;
				if ( order.AccrueTime >= order.DelayTime )
					bOrder = true;
			}
			else
				bOrder = true;

			if ( bOrder )
			{
				_fireOrderList.Add( order );
				_OrderList.RemoveAt( i );
				i--;
				break;
			}
		}

		foreach( BattleOrder bOrder in _fireOrderList )
		{
			// With targets, only the Attack and Skill states dispatch. Without targets, Defense
			// still runs and buff or debuff skills still fire, while any other attack or skill
			// only logs.
			if ( bOrder.Attacker.TargetList.Count > 0 )
			{
				if ( bOrder.eState == EUtil.EMobState.Attack )
				{
					if( bOrder.eOffense == EUtil.Offense.DashAttack )
						Managers.I.Mob.SetDashAttack( bOrder.Attacker );
					else if( bOrder.eOffense == EUtil.Offense.RangeAttack )
						Managers.I.Mob.SetRangeAttack( bOrder.Attacker );
					else if( bOrder.eOffense == EUtil.Offense.BuffAttack
					     ||   bOrder.eOffense == EUtil.Offense.DeBuffAttack)
						Managers.I.Mob.SetBuffAttack( bOrder.Attacker );
					else
						Managers.I.Mob.SetAttack( bOrder.Attacker );
				}
				else if ( bOrder.eState == EUtil.EMobState.Skill )
				{
					if( bOrder.eOffense == EUtil.Offense.DashSkill )
						Managers.I.Mob.SetDashSkill( bOrder.Attacker );
					else if( bOrder.eOffense == EUtil.Offense.RangeSkill )
						Managers.I.Mob.SetRangeSkill( bOrder.Attacker );
					else if( bOrder.eOffense == EUtil.Offense.BuffSkill
					     ||  bOrder.eOffense == EUtil.Offense.DeBuffSkill )
						Managers.I.Mob.SetBuffSkill( bOrder.Attacker );
					else
						Managers.I.Mob.SetSkill( bOrder.Attacker );
				}
			}
			else
			{
				if ( bOrder.eState == EUtil.EMobState.Defense )
					Managers.I.Mob.SetDefense( bOrder.Attacker );
				else if( bOrder.eState == EUtil.EMobState.Skill || bOrder.eState == EUtil.EMobState.Attack )
				{
					if( bOrder.eOffense == EUtil.Offense.BuffSkill || bOrder.eOffense == EUtil.Offense.DeBuffSkill )
						Managers.I.Mob.SetBuffSkill( bOrder.Attacker );
					else
						Debug.Log("Target count is zero!!!");
				}
			}
		}

		_fireOrderList.Clear();
	}
}
