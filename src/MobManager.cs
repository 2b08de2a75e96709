/*
 * Owns the battle's units: heroes in _heroList, enemies waiting in the zone in _allEnemyList
 * (paired by index with a trigger string in _allEnemyFightSettingString), and the enemies of the
 * fight now running in _NowBattleEnemyList. Creation methods load a model from the mob asset
 * bundle, compute its stats from the mob table plus items, passives and help items, and register
 * the Body in those lists; AddEnemyRigidbody later moves the enemies of one trigger out of the
 * waiting pair into the battle list. Turn methods reset per-turn flags, and the buff methods read
 * each Body.Stat.BuffStates to turn status effects into HP, skill point, damage and stat
 * adjustments. Initialize must run before any other member touches the lists, and Delete releases
 * them again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EUtil;
using BuffState = State.BuffState;

public class MobManager : MonoBehaviour
{
	// All Serv User 가 소유하고 있는 Hero List
	protected List<Body> _heroList;
	// Serv에서 받아온 적 몬스터 리스트
	protected List<Body> _allEnemyList;
	// All Enemy Serv에서 받아온 적 몬스터 리스트에 있는 FightSetting String 리스트 
	protected List<string> _allEnemyFightSettingString;

	// 지금 전투하고 있는 적 몬스터 리스트
	protected List<Body> _NowBattleEnemyList;
	/// <summary>
	/// Record list kept alongside _NowBattleEnemyList and appended in the same step of
	/// AddEnemyRigidbody. OneDeleteNowBattleEnemy removes only the Body, so records of defeated
	/// enemies stay here until the next AddEnemyRigidbody, ClearInit or Delete;
	/// GetNowBattleEnemyIndex therefore answers for every enemy that entered the current fight.
	/// </summary>
	protected List<BattleInfo> _NowBattleEnemyInfoList;
	/// <summary>
	/// Snapshot of one battle enemy taken in AddEnemyRigidbody; the three fields are copied values
	/// and do not follow later changes to the Body.
	/// </summary>
	public class BattleInfo
	{
		public EUtil.MobSlot eSlotNum;
		public int MobIndex;
		/// <summary>
		/// Copied from Body.Spawn_Index; GetNowBattleEnemyIndex and GetNowBattleEnemyMobIndex
		/// search the records by this value.
		/// </summary>
		public int Spawn_Index;
	}

	/// <summary>
	/// Within this class the list is only created in Initialize and cleared and released in Delete;
	/// NowBattleDropHero hands out this same instance to callers.
	/// </summary>
	protected List<Body> _NowBattleDropHero;

	public List<Body> HeroList
	{
		get {return _heroList;}
	}
	
	/// <summary>
	/// -1 means no slot is selected; ClearInit resets it, and so does OneDeleteNowBattleEnemy once
	/// the last battle enemy is removed.
	/// </summary>
	int _SelectSlotNum = -1;
	public int SelectSlotNum
	{
		get{return _SelectSlotNum;}
		set{_SelectSlotNum = value;}
	}

	public List<Body> AllEnemyList
	{
		get {return _allEnemyList;}
	}
	public List<string> AllEnemyFightSettingString
	{
		get {return _allEnemyFightSettingString;}
	}
	public List<Body> NowBattleEnemyList
	{
		get {return _NowBattleEnemyList;}
	}
	public List<BattleInfo> NowBattleEnemyInfoList
	{
		get {return _NowBattleEnemyInfoList;}
	}
	public List<Body> NowBattleDropHero
	{
		get {return _NowBattleDropHero;}
	}

	/// <summary>
	/// The player's chosen enemy slot. UpdateControl toggles it on tap, and IsCanAttackMob tries
	/// this slot first for EnemyTarget attacks before falling back to any valid target; None means
	/// no selection.
	/// </summary>
	private EUtil.MobSlot _SelectEnemyMob = EUtil.MobSlot.None;
	public EUtil.MobSlot SelectEnemyMob
	{
		get {return _SelectEnemyMob;}
		set {_SelectEnemyMob= value;}
	}

	/// <summary>
	/// Player components of both sides. Delete and ClearInit destroy them; CreateHero reads
	/// _MyPlayer.MasterInfo and CreatePvpHero reads _Rival.MasterInfo, so those must be set before
	/// units are created.
	/// </summary>
	protected Player _MyPlayer;
	protected Player _Rival;
	public Player MyPlayer
	{
		get 
		{ 
			return _MyPlayer;
		}
		set
		{
			_MyPlayer = value;
		}
	}
	public Player Rival
	{
		get{return _Rival;}
		set{_Rival = value;}
	}
	
	protected bool _IsRivalSpawn = false;
	public bool IsRivalSpawn
	{
		get{return _IsRivalSpawn;}
		set{_IsRivalSpawn = value;}
	}
	private Vector3 vCenterPos = Vector3.zero;
	protected GameObject _AllEffect;
	public GameObject AllEffect
	{
		get{return _AllEffect;}
		set{_AllEffect = value;}
	}
	/// <summary>
	/// Set by CheckHPDownMob to the low-HP enemy whose name matched a capture tap; it keeps that
	/// value until something assigns it again.
	/// </summary>
	protected Body _CheckClickMob = null;
	public Body CheckClickMob
	{
		get {return _CheckClickMob;}
		set {_CheckClickMob = value;}
	}


	/// <summary>
	/// Reused buffer: UpdateControl copies the touch position into it with z 0 before asking
	/// CFunc.IsUITouch, so no new Vector3 is needed per touch.
	/// </summary>
	private Vector3 _touchPosition = Vector3.zero;
	private int _touchFingerId = -1;
	private Vector3 vPos = Vector3.zero;
	/// <summary>
	/// Destination of the camera move in ZoomInAndOut; that move runs only while isCheck is true.
	/// </summary>
	private Vector3 vTargetPos = Vector3.zero;

	/// <summary>
	/// Sums of MaxHP over the battle enemies and over the heroes, taken when TotalMobHpSetting is
	/// called and zeroed by ClearInit; they do not follow later HP changes.
	/// </summary>
	private float _totalEnemyHp;
	public float TotalEnemyHp
	{
		get{return _totalEnemyHp;}
	}
	private float _totalHeroHp;
	public float TotalHeroHp
	{
		get{return _totalHeroHp;}
	}

	void Start()
	{
	}

	/// <summary>
	/// Tears down everything Initialize built. Each list is cleared and set to null, so a second
	/// Delete, or any list method afterwards, needs Initialize in between or it dereferences null.
	/// The bodies inside the lists are not deleted here; AllDeleteHero and AllDeleteEnemy do that.
	/// </summary>
	virtual public void Delete()
	{
		_heroList.Clear(); 		_heroList 		= null;
		_allEnemyList.Clear(); 	_allEnemyList 	= null;
		_allEnemyFightSettingString.Clear(); 	_allEnemyFightSettingString 	= null;
		_NowBattleEnemyList.Clear(); 	_NowBattleEnemyList 	= null;
		_NowBattleEnemyInfoList.Clear(); 	_NowBattleEnemyInfoList 	= null;
		_NowBattleDropHero.Clear(); 	_NowBattleDropHero 		= null;

		// UnityEngine.Object's bool conversion is false for both null and destroyed objects, so an
		// already destroyed player is skipped.
		if (_MyPlayer)
		{
			// Destroy on a Player component removes that component at the end of the frame; the
			// GameObject it sits on is not passed to Destroy here.
			Destroy(_MyPlayer);
			_MyPlayer = null;
		}
		if (_Rival)
		{
			Destroy(_Rival);
			_Rival = null;
		}
	}
	
	/// <summary>
	/// Creates fresh empty lists. Must run before any method that reads or adds to them; calling it
	/// again drops the old lists without deleting the bodies in them.
	/// </summary>
	virtual public void Initialize()
	{
		_heroList 		= new List<Body>();
		_allEnemyList 	= new List<Body>();
		_allEnemyFightSettingString 	= new List<string>();
		_NowBattleEnemyList 	= new List<Body>();
		_NowBattleEnemyInfoList 	= new List<BattleInfo>();
		_NowBattleDropHero 		= new List<Body>();
	}

	/// <summary>
	/// Returns the manager to an empty battle while keeping the lists allocated, unlike Delete.
	/// Order matters: capture marks and hero turn flags are reset while _heroList still holds the
	/// bodies, then players and bodies are destroyed, the lists emptied and both HP totals set back
	/// to 0.
	/// </summary>
	public void ClearInit()
	{
		DeleteAllMobMark();
		// false leaves the HUD hero buttons untouched; the call only resets turn, defense and
		// skill flags of living heroes.
		ReSettingHeroBattle(false);
		SelectSlotNum = -1;
		Destroy(_MyPlayer);
		Destroy(_Rival);

		// AllDeleteHero calls Body.Delete on each hero; AllDeleteEnemy also destroys the
		// GameObjects of enemies still waiting in the zone and clears their trigger strings with
		// them.
		AllDeleteHero();
		AllDeleteEnemy();
		// The battle enemy list and its records are emptied here without deleting their bodies;
		// after AddEnemyRigidbody those bodies are no longer in _allEnemyList.
		NowBattleEnemyList.Clear();
		_NowBattleEnemyInfoList.Clear();
		AllEnemyFightSettingString.Clear();
		_totalEnemyHp = 0f;
		_totalHeroHp = 0f;
	}

	public int GetHeroCount()
	{
		return _heroList.Count;
	}
	

	public int GetNowBattleEnemyCount()
	{
		return _NowBattleEnemyList.Count;
	}
	/// <summary>
	/// Linear search; returns the first battle enemy whose slot equals nSlotNum, or null when none
	/// matches.
	/// </summary>
	public Body GetNowBattleEnemy(EUtil.MobSlot nSlotNum)
	{
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			if(nSlotNum == _NowBattleEnemyList[i].eSlotNum)
			{
				return _NowBattleEnemyList[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Searches the records, not the bodies, so an enemy already removed from the battle list still
	/// counts as present for the current fight.
	/// </summary>
	public bool GetNowBattleEnemyIndex(int SpawnIndex)
	{
		for(int i = 0 ; i < _NowBattleEnemyInfoList.Count ; i++)
		{
			if(SpawnIndex == _NowBattleEnemyInfoList[i].Spawn_Index)
			{
				return true;
			}
		}
		
		return false;
	}
	public BattleInfo GetNowBattleEnemyMobIndex(int SpawnIndex)
	{
		for(int i = 0 ; i < _NowBattleEnemyInfoList.Count ; i++)
		{
			if(SpawnIndex == _NowBattleEnemyInfoList[i].Spawn_Index)
			{
				return _NowBattleEnemyInfoList[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Starts the coroutine, so the spawn effects appear over several frames and this call returns
	/// at once.
	/// </summary>
	public void HeroVisible()
	{
		StartCoroutine(HeroVisibleDetail());
	}
	/// <summary>
	/// Builds a random order of hero indexes, then spawns one spawn effect per living hero in that
	/// order, pausing 0.1 s after each one.
	/// </summary>
	private IEnumerator HeroVisibleDetail()
	{
		// Identity permutation: with 4 heroes iCnt starts as [0,1,2,3].
		int[] iCnt = new int[_heroList.Count];
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			iCnt[i] = i;
		}
		// Shuffles by Count random swaps. Random.Range with int arguments excludes the maximum, so
		// both indexes fall in 0..Count-1, and a swap with equal indexes changes nothing. Example
		// with 4 heroes: swaps (0,3), (1,1), (2,0), (3,2) turn [0,1,2,3] into [2,1,0,3].
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			int index1 = UnityEngine.Random.Range(0, _heroList.Count);
			int index2 = UnityEngine.Random.Range(0, _heroList.Count);
			int re = iCnt[index1];
			iCnt[index1] = iCnt[index2];
			iCnt[index2] = re;
		}
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body pBody = _heroList[iCnt[i]];
			// Dead or destroyed heroes get no effect and cost no wait, since the yield sits inside
			// this branch.
			if(pBody &&!pBody.IsDie)
			{
				// Rating picks the prefab: 3 or below loads "Effect/scap", above 3 loads
				// "Effect/scap_s"; either is named after its path and handed the Body through
				// SpawnEffect.Init.
				if(pBody.Stat.MyData.Rating <= 3)
				{
					GameObject effectObj = (GameObject)GameObject.Instantiate(Resources.Load("Effect/scap"));
					effectObj.name = "scap";
					effectObj.GetComponent<SpawnEffect>().Init(pBody);
				}
				else
				{
					GameObject effectObj = (GameObject)GameObject.Instantiate(Resources.Load("Effect/scap_s"));
					effectObj.name = "scap_s";
					effectObj.GetComponent<SpawnEffect>().Init(pBody);
				}
				// The next hero's effect starts 0.1 s later, so four living heroes appear over
				// about 0.3 s after the first.
				yield return new WaitForSeconds(0.1f);
			}
		}
	}

	/// <summary>
	/// Hides every hero by deactivating its GameObject and clears their battle-ready flags, so
	/// BattleReadyCheck fails until each hero sets bBattleReady again.
	/// </summary>
	public void HeroNotVisible()
	{
		ZoneSetting ToalStruct = CFunc.GetZoneSetting();
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			_heroList[i].gameObject.SetActive(false);
		}
		ResetBattleReady();
	}
	/// <summary>
	/// Counts units with IsDie false; isHero false counts the current battle enemies, true the
	/// heroes. Units flagged only IsBeforeDie still count as alive here.
	/// </summary>
	public int GetLiveHeroCount(bool isHero)
	{
		List<Body> _list = !isHero ? _NowBattleEnemyList : _heroList;
		int Count = 0;
		for(int i = 0 ; i < _list.Count ; i++)
		{
			if(!_list[i].IsDie)
			{
				Count++;
			}
		}
		return Count;
	}
	
	/// <summary>
	/// True when every living hero passes AnimCtrl.ClickCameraCheck; null and dead heroes are
	/// skipped, so an empty or all-dead party also gives true.
	/// </summary>
	public bool isSkillHero()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			if(_heroList[i] && !_heroList[i].IsDie && !_heroList[i].AnimCtrl.ClickCameraCheck())
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns -1 when no listed hero carries nSlotNum. For the first match it returns 1 when the
	/// entry equals null under Unity's destroyed-object equality and 0 otherwise.
	/// </summary>
	public int GetHeroDie(EUtil.MobSlot nSlotNum)
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			if(nSlotNum == _heroList[i].eSlotNum)
			{
				if(_heroList[i] == null)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Linear search over the heroes; the first hero with the slot, or null.
	/// </summary>
	public Body GetHero(EUtil.MobSlot nSlotNum)
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			if(nSlotNum == _heroList[i].eSlotNum)
			{
				return _heroList[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// 가장 HP가 낮은 유닛을 리턴해준다.
	/// </summary>
	public Body GetMinHPMob(bool isHero)
	{
		// Chooses the side's list, then keeps the living unit with the smallest Stat.HP. minHp -1
		// marks that nothing has been taken yet, and the comparison is strict, so among equal HP
		// the earlier list entry wins. Example: HP 50, 30, 30 returns the first body with 30.
		// Returns null when no unit is alive.
		List<Body> targetList = !isHero ? _NowBattleEnemyList : _heroList;
		Body minBody = null;
		float minHp = -1;
		for(int i = 0 ; i < targetList.Count ; i++)
		{	
			if(targetList[i] != null && !targetList[i].IsDie)
			{
				if(minHp == -1)
				{
					minBody = targetList[i];
					minHp = targetList[i].Stat.HP;
				}
				else
				{
					if(minHp > targetList[i].Stat.HP)
					{
						minBody = targetList[i];
						minHp = targetList[i].Stat.HP;
					}
				}
				
			}
		}
		return minBody;
	}

	/// <summary>
	/// Same slot search as GetHero over whatever list the caller passes.
	/// </summary>
	public Body GetMob(List<Body> LtargetList, EUtil.MobSlot nSlotNum)
	{
		for(int i = 0 ; i < LtargetList.Count ; i++)
		{
			if(nSlotNum == LtargetList[i].eSlotNum)
			{
				return LtargetList[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// nCount is a zero-based slot position: it matches a body whose slot value minus one equals
	/// it, so nCount 0 finds slot value 1. A match that is dead or IsBeforeDie is passed over and
	/// the scan continues; null when nothing fits.
	/// </summary>
	public Body FindCountbody(int nCount, List<Body> LtargetList)
	{
		int nIndex = 0;
		for(int i = 0; i < LtargetList.Count; ++i)
		{
			if(nCount == (int)LtargetList[i].eSlotNum-1)
			{
				if(!LtargetList[i].IsBeforeDie && !LtargetList[i].IsDie)
				{
					return LtargetList[i];
				}
			}
			nIndex++;
		}
		
		return null;
	}

	/// <summary>
	/// Calls Body.Delete on every valid entry and then empties the list. Unlike AllDeleteEnemy
	/// there is no Destroy call here, so teardown beyond Body.Delete is not done by this method.
	/// </summary>
	public void AllDeleteHero()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body pBody = _heroList[i];
			
			if(pBody)
			{
				pBody.Delete();
			}
		}
		_heroList.Clear();
		s.dbg(s.LogType.Server, "AllDeleteHero!!! : "+_heroList.Count);
	}
	
	/// <summary>
	/// Builds the boss raid scene: up to twelve heroes from three teams of four in the selected
	/// battle deck, each parented to a named point under "ground_boss_Character_point", then one
	/// boss under point_12 whose HP comes from the raid info. Heroes go straight into _heroList and
	/// the boss into _NowBattleEnemyList, without the waiting enemy list or AddEnemyRigidbody.
	/// </summary>
	public void BossRaidMonsterSetting()
	{
		// Deck index from the options; the same deck is used for all three teams.
		int deck = CFunc.GetOption().BattleDeck;
		MasterData.MasterInfo? masterInfo = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex);
		GameObject _pPointParent = GameObject.Find("ground_boss_Character_point");
		
		// Twelve hero points: team 0 uses point_00..03, team 1 point_04..07, team 2 point_08..11.
		for(int team = 0; team < 3; team++)
		{
			List<int> teamEffect = PartyData.I.GetPassiveListInParty(deck, team, true);
			for(int slotIndex = 0 ; slotIndex < 4 ; slotIndex++)
			{
				UserManager.HeroInfo leaderHero = Managers.I.UserInfo.GetLeaderHero(deck, team);
				// Example: team 2, slot 1 gives pointIndex 9, point name "point_09" and MobSlot
				// value 10, so hero slot values run from 1 to 12.
				int pointIndex = team*4 + slotIndex;
				EUtil.MobSlot mobSlot = (EUtil.MobSlot)(pointIndex+1);
				UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(deck, team, slotIndex);
				// Empty team slots are skipped and their point stays unused.
				if(hero != null)
				{
					// D2 pads to two digits, which the child names need: 4 becomes "point_04".
					string pointName = string.Format("point_{0:D2}", pointIndex);
					Transform point = _pPointParent.transform.FindChild(pointName);
					
					List<int> tempBuffs = null;
					// Same stat pipeline as CreateHero, with the player's selected master, the
					// player's inventory and the leader skill of this team's leader.
					MobData.MobInfo? info = GetSettingMobInfo(deck, team , true, hero, leaderHero.LeaderSkillIndex, masterInfo.Value, Managers.I.UserInfo.Inventory, teamEffect, out tempBuffs);
					// A hero whose mob entry is missing is left out without stopping the rest.
					if(!info.HasValue)
					{
						continue;
					}
					MobData.MobInfo _temp = info.Value;
					
					// Size is halved on the local copy before Setup; the mob table entry is not
					// changed, because MobInfo is a value type (it is used through Nullable).
					_temp.Size = _temp.Size/2.0f;
					
					GameObject hero_obj = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, _temp.imageName);
					hero_obj.name = _temp.Name;
					hero_obj.transform.parent = point;
					hero_obj.transform.localPosition = Vector3.zero;
					hero_obj.tag = "MyMob";
					CFunc.SetChildLayer(hero_obj, LayerMask.NameToLayer("MyMob"));
					Body body = hero_obj.GetComponent<Body> ();
					// true is the same flag every hero creation in this class passes; enemy
					// creation passes false.
					body.Setup(deck, team, mobSlot, _temp, hero.MobLevel, hero.MobAccountID, true, tempBuffs);
					_heroList.Add(hero_obj.GetComponent<Body>());
				}
			}
		}

		// All heroes get the Stand order once the whole party is placed.
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			_heroList[i].AnimCtrl.PlayOrder(EOrderType.Stand);
		}

		//Boss SPAWN
		Transform bossPoint1 = _pPointParent.transform.FindChild("boss_target");
		// The raid manager receives the world position of "boss_target"; below, CFunc.tEnemyCenter
		// gets that transform and tMyCenter the point_04 transform.
		Managers.I.BossRaid.BossTargetPos = bossPoint1.position;

		UserManager.BossRaidInfo bossRaidInfo = Managers.I.BossRaid.BossRaidInfo;
		Transform bossPoint = _pPointParent.transform.FindChild("point_12");
		CFunc.tEnemyCenter = bossPoint1.transform;
		CFunc.tMyCenter = _pPointParent.transform.FindChild("point_04");
		MobData.MobInfo? ninfo = MobData.I.GetMobInfo(bossRaidInfo.BossMobIndex, bossRaidInfo.Level);
		// With no mob entry for the boss index and level the heroes stay placed, but no boss is
		// spawned and the point animation does not play.
		if(!ninfo.HasValue)
		{
			return;
		}

		MobData.MobInfo _temp2 = ninfo.Value;
		GameObject _enemy = null;
		_enemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, _temp2.imageName);
		_enemy.name = _temp2.Name;
		_enemy.tag="EnemyMob";
		_enemy.transform.parent = bossPoint;
		_enemy.transform.localPosition = Vector3.zero;
		_enemy.transform.localRotation = Quaternion.identity;
		CFunc.SetChildLayer(_enemy, LayerMask.NameToLayer("EnemyMob"));
		Body bossBody = _enemy.GetComponent<Body> ();
		// deck, team and account id are -1, as for map enemies, and the slot is THIRTEEN.
		bossBody.Setup(-1, -1, EUtil.MobSlot.THIRTEEN, _temp2, bossRaidInfo.Level, -1, false, null);
		// SetDefaultHp receives the raid's total HP and SetCurrentHp the remaining HP, so the boss
		// enters at the HP the raid info reports rather than full.
		bossBody.Stat.SetDefaultHp(bossRaidInfo.BossTotalHP);
		bossBody.Stat.SetCurrentHp(bossRaidInfo.BossRemainHP);
		bossBody.IsBoss = true;
		bossBody.AnimCtrl.PlayOrder(EUtil.EOrderType.Move);
		_NowBattleEnemyList.Add(bossBody);
	
		// Auto Move	
		string nAniName = "point_12_ani";

		// Iterating an Animation component yields one AnimationState per clip; the one named
		// "point_12_ani" becomes the default clip. If none matches, the clip already assigned
		// stays and Play runs that one.
		foreach (AnimationState state in bossPoint.gameObject.GetComponent<Animation>()) 
		{
			if (nAniName.Equals(state.clip.name) == true) 
			{
				bossPoint.gameObject.GetComponent<Animation>().clip = state.clip;
				break;
			}
		}
		// Play() without a name plays the default clip, which is the one chosen above.
		bossPoint.gameObject.GetComponent<Animation>().Play();
	}
	
	/// <summary>
	/// Spawns one team of the given deck. Before tutorial stage 1 is cleared, the fixed tutorial
	/// party replaces it. Otherwise each of the team's four stored account indexes is read: -1
	/// marks an empty slot, and an index that resolves to no hero is skipped. Slot numbers come
	/// from UserInfo.CheckSlotNum plus one, not from the field order.
	/// </summary>
	public void MyMonsterSetting(int deck = 0, int team = 0)
	{
		if(!Managers.I.Tutorial.GetTutorialClear(1))
		{
			MyTutorialMonsterSetting();
			return;
		}
		
		UserManager.HeroInfo leaderHero = Managers.I.UserInfo.GetLeaderHero(deck, team);
		List<int> teamEffect = PartyData.I.GetPassiveListInParty(deck, team, true);
		
		int index = 0;
		
		// The four stored indexes are read one by one; the four blocks differ only in the field
		// they read.
		index = Managers.I.UserInfo.HeroDeckInfos[deck].teamInfos[team].mobAccountIndex0;
		if(index != -1)
		{
			UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(index);
			if(hero != null)
			{
				// Creation goes through Managers.I.Mob.CreateHero with the team leader's skill and
				// the party passive list; the returned object is not used further here.
				GameObject heroObj = Managers.I.Mob.CreateHero (deck, team, hero, (EUtil.MobSlot)(Managers.I.UserInfo.CheckSlotNum(deck, team, hero.MobAccountID)+1), leaderHero.LeaderSkillIndex, teamEffect); 
			}
		}
		
		index = Managers.I.UserInfo.HeroDeckInfos[deck].teamInfos[team].mobAccountIndex1;
		if(index != -1)
		{
			UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(index);
			if(hero != null)
			{
				GameObject heroObj = Managers.I.Mob.CreateHero (deck, team, hero, (EUtil.MobSlot)(Managers.I.UserInfo.CheckSlotNum(deck, team, hero.MobAccountID)+1), leaderHero.LeaderSkillIndex, teamEffect); 
			}
		}
		
		index = Managers.I.UserInfo.HeroDeckInfos[deck].teamInfos[team].mobAccountIndex2;
		if(index != -1)
		{
			UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(index);
			if(hero != null)
			{
				GameObject heroObj = Managers.I.Mob.CreateHero (deck, team, hero, (EUtil.MobSlot)(Managers.I.UserInfo.CheckSlotNum(deck, team, hero.MobAccountID)+1), leaderHero.LeaderSkillIndex, teamEffect); 
			}
		}
		
		index = Managers.I.UserInfo.HeroDeckInfos[deck].teamInfos[team].mobAccountIndex3;
		if(index != -1)
		{
			UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(index);
			if(hero != null)
			{
				GameObject heroObj = Managers.I.Mob.CreateHero (deck, team, hero, (EUtil.MobSlot)(Managers.I.UserInfo.CheckSlotNum(deck, team, hero.MobAccountID)+1), leaderHero.LeaderSkillIndex, teamEffect); 
			}
		}
		
		// The HUD rebuilds its hero widgets after the team exists.
		CFunc.GetHUDC().UIHeroSetting();	
	}
	
	/// <summary>
	/// Computes final stats for one hero as a copy of its mob table entry. Buff indexes go into
	/// tempBuffs in this order: leader buff, master buffs, the hero's own passives, then the party
	/// passives for this deck and team. Each stat then adds an item bonus and a passive bonus from
	/// CFunc, and finally the help items enabled in Battle.BattleReadyBuffValue. Returns null when
	/// the table has no entry for the hero's index and level.
	/// </summary>
	public MobData.MobInfo? GetSettingMobInfo(int deck , int team, bool isHero, UserManager.HeroInfo hero, int LeaderBuffIndex, MasterData.MasterInfo masterInfo, List<Item> Inventory, List<int> teamEffect, out List<int> tempBuffs)
	{
		// The out list is created first, so it is assigned even when the method returns null.
		tempBuffs = new List<int>();
		MobData.MobInfo? pMobInfo = MobData.I.GetMobInfo(hero.MobIndex, hero.MobLevel);
		if(!pMobInfo.HasValue)
		{
			return null;
		}
		
		tempBuffs.Add(LeaderBuffIndex);
		tempBuffs.AddRange(masterInfo.Buffs);  // 마스터 버프적용
		tempBuffs.AddRange(hero.PassvieSkillIndexs);  //고유 패시브 적용
		tempBuffs.AddRange(PartyData.I.GetPassiveListInParty(deck, team, isHero));  //적용 가능한 팀원 List 애소드 적용
		
		// MobInfo is a value type, so every change below edits only this copy.
		MobData.MobInfo tempValues = pMobInfo.Value;
		// Hp, Attack and Defense are integers: each of the two bonuses is truncated before adding.
		// Example: item bonus 12.7 and passive bonus 5.9 add 12 + 5 = 17. The float stats on the
		// following lines keep fractions.
		tempValues.Hp += (int)CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.HP, Inventory) + (int)CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.Hp, tempBuffs, isHero);
		tempValues.Attack +=  (int)CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.Attack, Inventory) + (int)CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.Attack, tempBuffs, isHero);
		tempValues.Defense +=  (int)CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.Defence, Inventory) + (int)CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.Defense, tempBuffs, isHero);
		tempValues.CriticalPercent +=  (CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.CriPercent, Inventory) + CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.CriticalPercent, tempBuffs, isHero));
		tempValues.CriticalDamage +=  (CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.CriDamage, Inventory) + CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.CriticalDamage, tempBuffs, isHero));
		tempValues.CriticalResist +=  (CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.CriResist, Inventory) + CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.CriticalResist, tempBuffs, isHero));
		tempValues.Avoid +=  (CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.Avoid, Inventory) + CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.Avoid, tempBuffs, isHero));
		tempValues.Accuracy +=  (CFunc.GetAddValueFromHeroItem(hero, EUtil.ItemAbility.Accuracy, Inventory) + CFunc.GetAddValuePassiveBuff(deck, team, hero, EUtil.AttributeType.Accuracy, tempBuffs, isHero));

		// BattleReadyBuffValue is a bit mask. Bits 1, 2 and 4 each enable the help item with that
		// same id, and any mix can be set: value 5 applies items 1 and 4.
		if(((int)Managers.I.Battle.BattleReadyBuffValue & 1) > 0)
		{
			DungeonHelpItemData.DungeonHelpItemInfo? nHelpItemInfo = DungeonHelpItemData.I.GetDungeonHelpItem(1);
			DungeonHelpItemData.DungeonHelpItemInfo tDungeonHelpInfo = nHelpItemInfo.Value;
			switch(tDungeonHelpInfo.aType)
			{
			case EUtil.AttributeType.Hp:
				// Help items scale the hero record's own stat, not the boosted value built above.
				// Example: hero.Hp 1000 and item Value 0.1 add 100.
				tempValues.Hp += (int)(hero.Hp*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Attack:
				tempValues.Attack += (int)(hero.Attack*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Defense:
				tempValues.Defense += (int)(hero.Defense*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.CriticalPercent:
				tempValues.CriticalPercent += hero.CriticalPercent*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalDamage:
				tempValues.CriticalDamage += hero.CriticalDamage*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalResist:
				tempValues.CriticalResist += hero.CriticalResist*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Avoid:
				tempValues.Avoid += hero.Avoid*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Accuracy:
				tempValues.Accuracy += hero.Accuracy*nHelpItemInfo.Value.Value;
				break;
			}
		}
		// Second help item, with the same attribute switch as the first.
		if(((int)Managers.I.Battle.BattleReadyBuffValue & 2) > 0)
		{
			DungeonHelpItemData.DungeonHelpItemInfo? nHelpItemInfo = DungeonHelpItemData.I.GetDungeonHelpItem(2);
			DungeonHelpItemData.DungeonHelpItemInfo tDungeonHelpInfo = nHelpItemInfo.Value;
			switch(tDungeonHelpInfo.aType)
			{
			case EUtil.AttributeType.Hp:
				tempValues.Hp += (int)(hero.Hp*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Attack:
				tempValues.Attack += (int)(hero.Attack*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Defense:
				tempValues.Defense += (int)(hero.Defense*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.CriticalPercent:
				tempValues.CriticalPercent += hero.CriticalPercent*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalDamage:
				tempValues.CriticalDamage += hero.CriticalDamage*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalResist:
				tempValues.CriticalResist += hero.CriticalResist*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Avoid:
				tempValues.Avoid += hero.Avoid*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Accuracy:
				tempValues.Accuracy += hero.Accuracy*nHelpItemInfo.Value.Value;
				break;
			}
		}
		// Third help item, with the same attribute switch.
		if(((int)Managers.I.Battle.BattleReadyBuffValue & 4) > 0)
		{
			DungeonHelpItemData.DungeonHelpItemInfo? nHelpItemInfo = DungeonHelpItemData.I.GetDungeonHelpItem(4);
			DungeonHelpItemData.DungeonHelpItemInfo tDungeonHelpInfo = nHelpItemInfo.Value;
			switch(tDungeonHelpInfo.aType)
			{
			case EUtil.AttributeType.Hp:
				tempValues.Hp += (int)(hero.Hp*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Attack:
				tempValues.Attack += (int)(hero.Attack*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.Defense:
				tempValues.Defense += (int)(hero.Defense*nHelpItemInfo.Value.Value);
				break;
			case EUtil.AttributeType.CriticalPercent:
				tempValues.CriticalPercent += hero.CriticalPercent*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalDamage:
				tempValues.CriticalDamage += hero.CriticalDamage*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.CriticalResist:
				tempValues.CriticalResist += hero.CriticalResist*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Avoid:
				tempValues.Avoid += hero.Avoid*nHelpItemInfo.Value.Value;
				break;
			case EUtil.AttributeType.Accuracy:
				tempValues.Accuracy += hero.Accuracy*nHelpItemInfo.Value.Value;
				break;
			}
		}

		// The returned copy carries all bonuses; tempBuffs goes back through the out parameter for
		// Body.Setup.
		return tempValues;
	}
	
	/// <summary>
	/// Creates and places one player hero. Stats come from GetSettingMobInfo with _MyPlayer's
	/// master and the player's inventory, so _MyPlayer must be set. The Body is added to _heroList
	/// before Setup runs. Revival places it at ground height with a revive effect; a normal spawn
	/// places it 0.2 higher and has the map reset hero spawn points. Returns null when the mob
	/// entry is missing.
	/// </summary>
	public GameObject CreateHero(int deck, int team, UserManager.HeroInfo hero, EUtil.MobSlot eSlotNum , int LeaderBuffIndex, List<int> teamEffect, bool bRevival = false) 
	{
		// 해당 Hero의 Buffindex가 가지고 있는 Buff값과 LeaderSkill의 Buff값을 받아온다.
		List<int> tempBuffs = null;
		MobData.MobInfo? pMobInfo = GetSettingMobInfo(deck, team , true, hero, LeaderBuffIndex, _MyPlayer.MasterInfo, Managers.I.UserInfo.Inventory, teamEffect, out tempBuffs);
		if(!pMobInfo.HasValue)
		{
			return null;
		}
		MobData.MobInfo _temp = pMobInfo.Value;

		if(CFunc.isWebLog) Debug.Log ("MOBHEROID: "+  hero.MobAccountID  + " NAME: " + _temp.imageName + " NAME2 " + _temp.Name);
		// The account id is written into the stat copy as well as passed to Setup.
		_temp.MobAccountID = hero.MobAccountID;
		GameObject hero_obj = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, _temp.imageName);
		hero_obj.name = _temp.Name;
		hero_obj.tag = "MyMob";
		CFunc.SetChildLayer(hero_obj, LayerMask.NameToLayer("MyMob"));
		// PNodeAttach runs before the position is set, and the positions written below are local
		// positions.
		CFunc.PNodeAttach(hero_obj);

		ZoneSetting myStruct = CFunc.GetZoneSetting();
		// Slots are 1-based and HeroSp is 0-based: slot value 3 reads HeroSp[2].
		int spIndex = (int)eSlotNum - 1;
		
		GameObject go = null;
		// Only slots ONE to FOUR get a position in either branch; any other slot keeps the
		// transform the loaded prefab had.
		if(bRevival)
		{
			_heroList.Add(hero_obj.GetComponent<Body>());
			switch (eSlotNum)
			{
			case EUtil.MobSlot.ONE:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0, myStruct.HeroSp[spIndex].position.z);
				// The revive effect is parented to the hero at zero offset, so it follows the
				// hero.
				go = (GameObject)GameObject.Instantiate(Resources.Load(CFunc.SetString( "Effect/revive" ), typeof(GameObject)));
				go.transform.parent = hero_obj.transform;
				go.transform.localPosition = Vector3.zero;
				break;
			case EUtil.MobSlot.TWO:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0, myStruct.HeroSp[spIndex].position.z);
				go = (GameObject)GameObject.Instantiate(Resources.Load(CFunc.SetString( "Effect/revive" ), typeof(GameObject)));
				go.transform.parent = hero_obj.transform;
				go.transform.localPosition = Vector3.zero;
				break;
			case EUtil.MobSlot.THREE:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0, myStruct.HeroSp[spIndex].position.z);
				go = (GameObject)GameObject.Instantiate(Resources.Load(CFunc.SetString( "Effect/revive" ), typeof(GameObject)));
				go.transform.parent = hero_obj.transform;
				go.transform.localPosition = Vector3.zero;
				break;
			case EUtil.MobSlot.FOUR:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0, myStruct.HeroSp[spIndex].position.z);
				go = (GameObject)GameObject.Instantiate(Resources.Load(CFunc.SetString( "Effect/revive" ), typeof(GameObject)));
				go.transform.parent = hero_obj.transform;
				go.transform.localPosition = Vector3.zero;
				break;
			}			
		}
		else
		{
			_heroList.Add(hero_obj.GetComponent<Body>());
			switch (eSlotNum)
			{
			case EUtil.MobSlot.ONE:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0.2f, myStruct.HeroSp[spIndex].position.z);
				break;
			case EUtil.MobSlot.TWO:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0.2f, myStruct.HeroSp[spIndex].position.z);
				break;
			case EUtil.MobSlot.THREE:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0.2f, myStruct.HeroSp[spIndex].position.z);
				break;
			case EUtil.MobSlot.FOUR:
				hero_obj.transform.localPosition = new Vector3(myStruct.HeroSp[spIndex].position.x, 0.2f, myStruct.HeroSp[spIndex].position.z);
				break;
			}
			
			// Tournament, Pvp and GuildBattle use ReSettingToHeroSp; every other battle type uses
			// ReSettingHeroSp.
			if(Managers.I.Battle.MainBattleType == EUtil.BattleType.Tournament  || Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp || Managers.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
			{
				Managers.I.Map.ReSettingToHeroSp();
			}
			else
			{

				Managers.I.Map.ReSettingHeroSp();
			}

		}

		// Setup receives the boosted stats, the hero's level and account id, and the buff list
		// from GetSettingMobInfo.
		hero_obj.GetComponent<Body>().Setup(deck, team, eSlotNum, _temp, hero.MobLevel, hero.MobAccountID, true, tempBuffs);

		// Every listed hero, not only the new one, is sent the Stand order again.
		for (int i = 0 ; i < _heroList.Count ; i++)
		{
			_heroList[i].AnimCtrl.PlayOrder(EUtil.EOrderType.Stand);
		}

		return hero_obj;
	}

	/// <summary>
	/// Creates an opponent's hero as an enemy for PvP-style fights. Stats use isHero false, deck 0
	/// and the current round as team for party passives, plus the rival's master and the other
	/// user's inventory, so _Rival must be set. The Body joins the waiting enemy list with its
	/// trigger string so AddEnemyRigidbody can later pull it into battle. Returns null when the mob
	/// entry is missing.
	/// </summary>
	public GameObject CreatePvpHero(int team, int iIndex, UserManager.HeroInfo hero, EUtil.MobSlot eSlotNum, Transform pParent, int SpawnIndex, string nFightSettingString, int LeaderBuffIndex, List<int> teamEffect) 
	{
		// 해당 Hero의 Buffindex가 가지고 있는 Buff값과 LeaderSkill의 Buff값을 받아온다.
		List<int> tempBuffs = null;
		MobData.MobInfo? pMobInfo = GetSettingMobInfo(0, Managers.I.Battle.CurrnetRound, false, hero, LeaderBuffIndex, _Rival.MasterInfo, Managers.I.UserInfo.OtherUserInfoData.Inventory, teamEffect, out tempBuffs);
		if(!pMobInfo.HasValue)
		{
			return null;
		}
		MobData.MobInfo _temp = pMobInfo.Value;
		
		GameObject oEnemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, pMobInfo.Value.imageName);
		oEnemy.name = _temp.Name;
		oEnemy.tag="EnemyMob";
		CFunc.SetChildLayer(oEnemy, LayerMask.NameToLayer("EnemyMob"));
		oEnemy.transform.parent = pParent;
		oEnemy.transform.localPosition = Vector3.zero;
		oEnemy.transform.localRotation = Quaternion.identity;
		// Body and trigger string are appended together; the two lists must stay the same length,
		// because removals use one index on both.
		_allEnemyList.Add(oEnemy.GetComponent<Body>());
		// The stored value is what CFunc.SetString builds from "trigger" and nFightSettingString;
		// trigger lookups compare against this exact string.
		_allEnemyFightSettingString.Add(CFunc.SetString("trigger", nFightSettingString ));
		oEnemy.GetComponent<Body>().Setup(0, team, eSlotNum, _temp, hero.MobLevel, hero.MobAccountID, false, tempBuffs);
		// Spawn_Index is assigned after Setup; AddEnemyRigidbody copies it into the BattleInfo
		// record.
		oEnemy.GetComponent<Body>().Spawn_Index = SpawnIndex;
		
		return oEnemy;
	}
	
	/// <summary>
	/// Creates one map enemy. Outside quests in Normal dungeons the spawn level is scaled by
	/// chapter and by the player's total clear count; spawn bonuses and the instalment revision for
	/// that clear count are then added. The Body goes into the waiting list with its trigger string
	/// and is named with its slot index. Returns null when no mob entry exists for the final level.
	/// </summary>
	public GameObject CreateEnemy(MapData.MonsterSpawnInfo nMapMobData, string nFightSettingString, Transform nParent, int nMobSoltIndex) 
	{
		int Check_Level = nMapMobData.Spawn_MonsterLv;

		// Level scaling applies only when the battle is not a quest and the dungeon type is
		// Normal; every other case keeps the map's Spawn_MonsterLv.
		if(Managers.I.Battle.IsQuest == false)
		{
			if((int)Managers.I.Battle.DungeonType == (int)EUtil.DungeonType.Normal)
			{
				if((int)(CFunc.GetUICM().SelectChapter) >= 0 && (int)(CFunc.GetUICM().SelectChapter) < 2)
				{
					// Chapters 0-1: with no clears the level is 1, otherwise base × clears ×
					// MOB_DIFF_EASY. Example: base 3 and 2 clears give 6 × MOB_DIFF_EASY.
					Check_Level = Managers.I.UserInfo.AllDungeonClearCount == 0 ? 1 : (Check_Level*Managers.I.UserInfo.AllDungeonClearCount) * CFunc.MOB_DIFF_EASY;
				}
				else if((int)(CFunc.GetUICM().SelectChapter) >= 2 && (int)(CFunc.GetUICM().SelectChapter) < 5)
				{
					// Chapters 2-4 use MOB_DIFF_NORMAL with the same zero-clear rule.
					Check_Level = Managers.I.UserInfo.AllDungeonClearCount == 0 ? 1 : (Check_Level*Managers.I.UserInfo.AllDungeonClearCount) * CFunc.MOB_DIFF_NORMAL;
				}
				else if((int)(CFunc.GetUICM().SelectChapter) >= 5 && (int)(CFunc.GetUICM().SelectChapter) < 8)
				{
					// Chapters 5-7 have no zero-clear case: base × (clears + 1) × MOB_DIFF_HARD,
					// so base 3 with 0 clears gives 3 × MOB_DIFF_HARD. Chapters 8 and above keep
					// the base level.
					Check_Level = (Check_Level*(Managers.I.UserInfo.AllDungeonClearCount+1) * CFunc.MOB_DIFF_HARD);
				}
			}
		}

		// The table lookup uses the scaled level, so a scaled level with no table entry yields
		// null.
		MobData.MobInfo? pMobInfo = MobData.I.GetMobInfo(nMapMobData.Spawn_MonsterIndex, Check_Level);
		if(!pMobInfo.HasValue)
		{
			return null;
		}
		
		if(CFunc.isWebLog) Debug.Log ("MOBID: " +pMobInfo.Value);
		MobData.MobInfo _temp = pMobInfo.Value;

		// Spawn bonuses apply only when positive; zero or negative values leave the stat as it is.
		if(nMapMobData.PlusHP_Spawn > 0)
		{
			_temp.Hp += nMapMobData.PlusHP_Spawn;
		}
		if(nMapMobData.PlusAttack_Spawn > 0)
		{
			_temp.Attack += (int)nMapMobData.PlusAttack_Spawn;
		}
		if(nMapMobData.PlusDefence_Spawn > 0)
		{
			_temp.Defense += (int)nMapMobData.PlusDefence_Spawn;
		}
		if(nMapMobData.PlusCriticalResist_Spawn > 0)
		{
			_temp.CriticalResist += nMapMobData.PlusCriticalResist_Spawn;
		}


		// 클렌업 던전 비율에 따라  플레이어가 클리어한 던전의 레벨만큼 체력과 능력치를 추가시켜준다.
		if(Managers.I.Battle.IsQuest == false && (int)Managers.I.Battle.DungeonType == (int)EUtil.DungeonType.Normal)
		{
			Debug.Log("HELLO");
			// Revision row keyed by the player's total clear count; comparing a Nullable with null
			// tests HasValue.
			DungeonInstalmentData.DungeonInstalmentInfo? _dungeonInstalmentInfo = DungeonInstalmentData.I.GetDungeonInstalmentData(Managers.I.UserInfo.AllDungeonClearCount);
			if(_dungeonInstalmentInfo != null)
			{
				// Both HP additions are computed from the HP before either is added. Example: Hp
				// 1000, RevisionHP 15 and MOB_HP_MULT 20 add 150 + 200, giving 1350.
				int plushp = _temp.Hp*_dungeonInstalmentInfo.Value.RevisionHP/100;
				int hpMult = (int)(_temp.Hp*(CFunc.MOB_HP_MULT/100f));
				_temp.Hp += plushp + hpMult;
				// Integer percent math truncates: Attack 205 with RevisionAtk 10 adds 2050 / 100 =
				// 20.
				_temp.Attack += _temp.Attack*_dungeonInstalmentInfo.Value.RevisionAtk/100;
				_temp.Defense += _temp.Defense*_dungeonInstalmentInfo.Value.RevisionDef/100;
				// RevisionCritDmg is added flat to CriticalResist.
				_temp.CriticalResist += _dungeonInstalmentInfo.Value.RevisionCritDmg;
			}
		}

		GameObject oEnemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, _temp.imageName);
		// The suffix keeps names distinct for enemies of the same type, e.g. "Name_0" and
		// "Name_2"; CheckHPDownMob and the capture marks find enemies by this name.
		oEnemy.name = _temp.Name + "_" + nMobSoltIndex;
		oEnemy.tag="EnemyMob";
		CFunc.SetChildLayer(oEnemy, LayerMask.NameToLayer("EnemyMob"));
		_allEnemyList.Add(oEnemy.GetComponent<Body>());
		_allEnemyFightSettingString.Add(CFunc.SetString("trigger", nFightSettingString ));
		oEnemy.transform.parent = nParent;
		oEnemy.transform.localPosition = Vector3.zero;
		oEnemy.transform.localRotation = Quaternion.identity;
		// The zero-based index becomes a 1-based slot: index 0 gives slot value 1.
		EUtil.MobSlot mobSlot = (EUtil.MobSlot)(nMobSoltIndex + 1);
		Body mobBody = oEnemy.GetComponent<Body>();
		// Setup gets Check_Level, the scaled level, with deck, team and account -1; the boss flag
		// and spawn index are set right after.
		mobBody.Setup(-1, -1, mobSlot, _temp, Check_Level, -1, false, null);
		mobBody.IsBoss = nMapMobData.isBoss;
		mobBody.Spawn_Index = nMapMobData.Spawn_Index;
		
		return oEnemy;
	}
	
	public void ResetPlayer()
	{

	}

	/// <summary>
	/// Replaces the tournament rival: destroys the current rival's GameObject, loads the master
	/// model for the map's current NPC, initialises it as a Rival, parents it at the rival point
	/// "spawn_10", then resets both tournament win counters. _Rival must be non-null on entry.
	/// </summary>
	public void SetNextRival()
	{
		if(_Rival.gameObject)
		{
			// DestroyImmediate removes the object within this call instead of at the end of the
			// frame.
			DestroyImmediate(_Rival.gameObject);
		}
		// .Value requires a master entry for CurrentMapNPC.
		MasterData.MasterInfo MasterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
		GameObject oEnemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.player, MasterInfo.Resources);
		oEnemy.GetComponent<Player>().Init(EUtil.PlayerType.Rival, MasterInfo);
		
		if ( oEnemy)
		{
			Transform t = SingletonMono<Managers>.I.Map.GetRivalTrans("spawn_10");
			oEnemy.transform.parent = t;
			oEnemy.transform.localPosition = new Vector3(0,0,0);
			oEnemy.transform.localRotation = Quaternion.Euler(0f,0f,0);
		}				
		// Both win counts restart at 0 for the new rival.
		SingletonMono<Managers>.I.Battle.TournamentWinHero = 0;
		SingletonMono<Managers>.I.Battle.TournamentWinEnemy = 0;
		
		// The call animation plays on whatever Managers.I.Mob.Rival holds at this point.
		if(Managers.I.Mob.Rival)
		{
			Managers.I.Mob.Rival.SetRivalAni("Call");
		}		
	}	
	
	
	/// <summary>
	/// Loads and initialises the rival model for the current map NPC and returns it unparented;
	/// placing it and storing it are left to the caller.
	/// </summary>
	public GameObject RivalSetting()
	{	
		if(CFunc.isWebLog) Debug.Log ("Rival =>" + Managers.I.Map.CurrentMapNPC);
		MasterData.MasterInfo MasterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.Map.CurrentMapNPC).Value;
		string sResourceName = MasterInfo.Resources;
		GameObject oEnemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.player, sResourceName);
		oEnemy.GetComponent<Player>().Init(EUtil.PlayerType.Rival, MasterInfo);

		return oEnemy;			
	}
	
	/// <summary>
	/// Same as RivalSetting for the player's selected master, initialised as Player; the created
	/// object is not returned.
	/// </summary>
	public void MyPlayerSetting() 
	{
		MasterData.MasterInfo MasterInfo = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
		string sResourceName = MasterInfo.Resources;
		GameObject oEnemy = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.player, sResourceName);
		oEnemy.GetComponent<Player>().Init(EUtil.PlayerType.Player, MasterInfo);	
	}
	
	/// <summary>
	/// Builds a display model for the HUD rather than a battle unit: SpinMouse is added,
	/// Body.UISetup gets slot None and level 1, and it plays the Win order. It is not added to any
	/// list.
	/// </summary>
	public GameObject CreateHUDHero(int iMobIndex) 
	{
		MobData.MobInfo? pMobInfo = MobData.I.GetMobInfo(iMobIndex);
		if(!pMobInfo.HasValue)
		{
			return null;
		}		
		
		GameObject hero_obj = Managers.I.ResLoad.ResourceLoadAssetBundle(AssetBundleData.mob, pMobInfo.Value.imageName);
		hero_obj.name = pMobInfo.Value.Name;
		hero_obj.tag = "MyMob";
		CFunc.SetChildLayer(hero_obj, LayerMask.NameToLayer("MyMob"));
		hero_obj.AddComponent<SpinMouse>();

		hero_obj.GetComponent<Body>().UISetup(true, EUtil.MobSlot.None, pMobInfo.Value, 1);
		hero_obj.GetComponent<Body>().AnimCtrl.PlayOrder(EUtil.EOrderType.Win);
		return hero_obj;
	}

	/// <summary>
	/// True when every non-null hero has bBattleReady; null entries are ignored and an empty party
	/// counts as ready.
	/// </summary>
	public bool BattleReadyCheck()
	{
		bool bCheck = true;
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body pBody = _heroList[i];
			if(pBody && !pBody.bBattleReady)
			{
				bCheck = false;
			}
		}
		
		if(!bCheck)
		{						
			return false;
		}
		return true;
	}
	/// <summary>
	/// Clears bBattleReady on every hero, so BattleReadyCheck waits for each of them again.
	/// </summary>
	public void ResetBattleReady()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body pBody = _heroList[i];
			if(pBody)
			{
				pBody.bBattleReady = false;
			}
		}
	}
	/// <summary>
	/// Clears bRunReady on every valid hero.
	/// </summary>
	public void ResetRunReady()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body pBody = _heroList[i];
			if(pBody)
			{
				
				pBody.bRunReady = false;
			}
		}
	}
	
	/// <summary>
	/// Per-frame entry; it is not a Unity message, so an owner must call it each frame for touch
	/// input and the camera move to run.
	/// </summary>
	public void cUpdate()
	{
		UpdateControl(Time.deltaTime);
		ZoomInAndOut();
	}
	
	/// <summary>
	/// Handles exactly one touch and acts only when it ends. A tap outside the UI during the hero
	/// turn selects an enemy, starts a capture camera clip in capture mode, or, in BattleReady
	/// mode, makes a tapped own unit or player play a win pose. Two or more touches do nothing.
	/// </summary>
	private void UpdateControl(float deltaTime)
	{
		int touchCount = Input.touchCount;

		if (touchCount == 1)
		{
			// With touchCount 1 this loop runs once, for touch 0.
			for (int j = 0; j < touchCount; j++)
			{
				Touch touch = Input.GetTouch(j);
				if(touch.phase == TouchPhase.Began)
				{
				}
				else if(touch.phase == TouchPhase.Moved)
				{

				}
				else if(touch.phase == TouchPhase.Ended)
				{
					// Screen position as a Vector3 with z 0, the form CFunc.IsUITouch takes.
					_touchPosition.Set(touch.position.x, touch.position.y, 0);
					// Taps over UI, or outside the hero turn, are ignored entirely.
					if (!CFunc.IsUITouch(_touchPosition) && Managers.I.Battle.IsHeroTurnCheck)
					{
						RaycastHit hitInfo;
						// Enemy picking is tried first; own units are considered only when no
						// enemy was hit.
						if (CFunc.GetEnemyMobPick(touch.position, out hitInfo) == true)
						{
							Body pBody = hitInfo.transform.GetComponent<Body>();
							if(pBody && !pBody.IsDie)
							{
								if(!CFunc.isCaptureMode)
								{
									// Tapping the already selected enemy clears the selection and
									// hides the target marker; tapping another sets it and moves
									// the marker. The info panel shows the tapped enemy either
									// way.
									if(_SelectEnemyMob == pBody.eSlotNum)
									{
										_SelectEnemyMob = EUtil.MobSlot.None;
										UITarget.SetNotVisible();
										UIMobInfo.Visible(pBody);
									}
									else
									{
										_SelectEnemyMob = pBody.eSlotNum;
										UITarget.SetVisible(hitInfo.transform.gameObject);
										UIMobInfo.Visible(pBody);
									}
								}
								else
								{
									// isCameraAni blocks new capture taps while it is set; in
									// capture mode CheckCapture(false) is where this class clears
									// it.
									if(!CFunc.isCameraAni)
									{
										// CheckHPDownMob also stores the enemy in CheckClickMob
										// when its HP ratio is low enough.
										if(Managers.I.Mob.CheckHPDownMob(pBody.gameObject.name))
										{
											// The flag is set before the clip search, so it is on
											// from this tap onward.
											CFunc.isCameraAni = true;
											GameObject main_camera = Camera.main.gameObject;
											// The clip name is "capture_" plus the name of the
											// enemy's parent transform, so each spawn point needs
											// a matching camera clip. Example: an enemy under
											// "spawn_03" plays "capture_spawn_03".
											string str = "capture_" + pBody.gameObject.transform.parent.name;
											foreach (AnimationState state in main_camera.GetComponent<Animation>()) 
											{
												if (str.Equals(state.clip.name) == true) 
												{
													CFunc.GetHUDC().UseCapture();
													main_camera.GetComponent<Animation>().clip = state.clip;
													main_camera.GetComponent<Animation>().Play();
													break;
												}
											}
										}
									}
								}
							}
						}
						else if (CFunc.GetMyMobPick(touch.position, out hitInfo) == true && (int)CFunc.eGameMode == (int)EUtil.GameMode.BattleReady)
						{
							// Own units react only in BattleReady mode; a Body not already in Win
							// plays the Win order.
							Body pBody = hitInfo.transform.GetComponent<Body>();
							if(pBody)
							{
								if(pBody.AnimCtrl.eMobState != EMobState.Win)
								{
									pBody.AnimCtrl.PlayOrder(EUtil.EOrderType.Win);
								}
							}
							else
							{
								// Without a Body the hit may be a Player, which plays "UIWin"
								// unless the map is LobbyGuildBattle or it is already in Win.
								Player _player = hitInfo.transform.GetComponent<Player>();
								if(_player && Managers.I.Map.CurrentMapType != MapType.LobbyGuildBattle && _player.EState != EMobState.Win)
								{
									_player.SetAni("UIWin");
								}
							}
						}
					}
				}
				else if(touch.phase == TouchPhase.Canceled)
				{
					if ( touch.fingerId == _touchFingerId )
					{
					}
				}
			}
		}
		else if (touchCount == 2)
		{ 
		}
	}

	private bool isCheck = false;
	private Camera c;
	/// <summary>
	/// While isCheck is true, moves the camera's local position toward vTargetPos and turns it to
	/// face it, stopping once within 2 units.
	/// </summary>
	private void ZoomInAndOut()
	{
		if(isCheck)
		{
			// Lerp with t = deltaTime × 3 covers a fixed share of the remaining gap each frame,
			// about 5% at 60 fps, so the move slows as it nears the target.
			c.transform.localPosition = Vector3.Lerp(c.transform.localPosition, vTargetPos, Time.deltaTime*3f);
			c.transform.LookAt(vTargetPos);		
			float size =  Math.Abs(Vector3.Distance(c.transform.position, vTargetPos));
			if(size <= 2f)
			{
				isCheck = false;
				Debug.Log("@#$@# ZoomInEnd!!!!!");
			}	
		}
	}

	private Transform _lookTargetTransform;


	/// <summary>
	/// Fills attacker.TargetList with targetCnt random picks from one side: isHero true picks from
	/// _heroList, false from _NowBattleEnemyList. Each pick excludes bodies already in TargetList,
	/// so targets do not repeat; once no candidate is left RangeBuffFind returns null and that null
	/// is appended as well. The do-while repeats only when the side's list changed size during the
	/// picks.
	/// </summary>
	public void RangeBuffFindBody(bool isHero, Body attacker, int targetCnt)
	{
		if(isHero)
		{
			bool isBreak = false;
			do{
				int TargetCnt = _heroList.Count;
				for(int i = 0 ; i < targetCnt ; i++)
				{
					Body _temp = RangeBuffFind(isHero, attacker.TargetList);
					attacker.TargetList.Add(_temp);
				}
				if(TargetCnt == _heroList.Count)
				{
					isBreak = true;
				}
			}while(!isBreak);
		}
		else
		{
			bool isBreak = false;
			do{
				int TargetCnt = _NowBattleEnemyList.Count;
				for(int i = 0 ; i < targetCnt ; i++)
				{
					Body _temp = RangeBuffFind(isHero, attacker.TargetList);
					attacker.TargetList.Add(_temp);
				}
				if(TargetCnt == _NowBattleEnemyList.Count)
				{
					isBreak = true;
				}
			}while(!isBreak);
		}
	}
	/// <summary>
	/// Two passes over the chosen side. The first counts candidates: non-null, not dead, not
	/// IsBeforeDie and not in targetList. A random k in 0..Cnt-1 is drawn and the second pass
	/// returns the k-th candidate in list order. Example: candidates at list indexes 0, 2 and 3
	/// give Cnt 3, and k 1 returns index 2. With Cnt 0 nothing can match and the result is null.
	/// </summary>
	public Body RangeBuffFind(bool isHero, List<Body> targetList)
	{
		if(isHero)
		{
			int Cnt = 0;
			for(int i = 0 ; i < _heroList.Count ; i++)
			{
				Body _temp = _heroList[i];
				if(_temp && !_temp.IsDie && !_temp.IsBeforeDie)
				{
					if(IsNoBeTargetList(targetList, _temp))
					{
						Cnt++;
					}
				}
			}
			
			// Random.Range with int arguments excludes the maximum, so every candidate has an
			// equal chance.
			int TargetCnt = UnityEngine.Random.Range(0, Cnt);
			int AppCnt = 0;
			for(int i = 0 ; i < _heroList.Count ; i++)
			{
				Body _temp = _heroList[i];
				if(_temp && !_temp.IsDie && !_temp.IsBeforeDie && IsNoBeTargetList(targetList, _temp))
				{
					if(AppCnt == TargetCnt)
					{
						return _temp;
					}
					AppCnt++;
				}
			}
		}
		else
		{
			int Cnt = 0;
			for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
			{
				Body _temp = _NowBattleEnemyList[i];
				if(_temp && !_temp.IsDie && !_temp.IsBeforeDie)
				{
					if(IsNoBeTargetList(targetList, _temp))
					{
						Cnt++;
					}
				}
			}
			
			int TargetCnt = UnityEngine.Random.Range(0, Cnt);
			int AppCnt = 0;
			for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
			{
				Body _temp = _NowBattleEnemyList[i];
				if(_temp && !_temp.IsDie && !_temp.IsBeforeDie && IsNoBeTargetList(targetList, _temp))
				{
					if(AppCnt == TargetCnt)
					{
						return _temp;
					}
					AppCnt++;
				}
			}
		}
			
		return null;
	}
	
	/// <summary>
	/// Enemy-only form of RangeBuffFindBody: appends targetCnt random distinct battle enemies to
	/// attacker.TargetList, with null appended once candidates run out.
	/// </summary>
	public void RangeHerotoMobBody(Body attacker, int targetCnt)
	{
		bool isBreak = false;
		do{
			int TargetCnt = _NowBattleEnemyList.Count;
			for(int i = 0 ; i < targetCnt ; i++)
			{
				Body _temp = RangeHerotoMob(attacker.TargetList);
				attacker.TargetList.Add(_temp);
			}
			if(TargetCnt == _NowBattleEnemyList.Count)
			{
				isBreak = true;
			}
		}while(!isBreak);
	}
	/// <summary>
	/// Same two-pass uniform pick as RangeBuffFind, always over the battle enemies.
	/// </summary>
	public Body RangeHerotoMob(List<Body> targetList)
	{

		int Cnt = 0;
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp && !_temp.IsDie && !_temp.IsBeforeDie)
			{
				if(IsNoBeTargetList(targetList, _temp))
				{
					Cnt++;
				}
			}
		}
		
		int TargetCnt = UnityEngine.Random.Range(0, Cnt);
		int AppCnt = 0;
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp && !_temp.IsDie && !_temp.IsBeforeDie && IsNoBeTargetList(targetList, _temp))
			{
				if(AppCnt == TargetCnt)
				{
					return _temp;
				}
				AppCnt++;
			}
		}
		return null;
	}
	/// <summary>
	/// True when b is not in targetList; a linear scan using Unity's object equality.
	/// </summary>
	public bool IsNoBeTargetList(List<Body> targetList, Body b)
	{
		for(int i = 0 ; i < targetList.Count ; i++)
		{
			if(targetList[i] == b)
			{
				return false;
			}
		}
		return true;		
	}
	
	/// <summary>
	/// Counts units that are done for this turn: those with MyTurn set, dead ones, and null
	/// entries. Example: 4 heroes with 2 acted and 1 dead give 3; the count equals the list size
	/// once every unit is done, which IsCanCapture tests.
	/// </summary>
	public int GetTurnCount(bool isHero)
	{
		List<Body> _list = !isHero ? _NowBattleEnemyList : _heroList;
		int iCnt = 0;
		for(int i = 0 ; i < _list.Count ; i++)
		{
			Body _temp = _list[i];
			if(_temp)
			{
				if(_temp.MyTurn || _temp.IsDie)
				{
					iCnt++;
				}
			}
			else
			{
				iCnt++;
			}
		}
		return iCnt;
	}

	/// <summary>
	/// True when some hero has been given an order (MyOneOrder) and has a skill mode chosen but has
	/// not finished its turn (MyTurn false).
	/// </summary>
	public bool IsHeroSkillIng()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body _temp = _heroList[i];
			if(_temp && !_temp.MyTurn && _temp.MyOneOrder && _temp.SkillMode != EUtil.SkillModeType.None)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Finds a battle enemy by GameObject name and reports whether it is alive with HP/MaxHP at or
	/// below CFunc.ChecklowHP; on success it stores the enemy in CheckClickMob.
	/// </summary>
	public bool CheckHPDownMob(string szName)
	{
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp && _temp.name.Equals(szName))
			{
				float ratio = _temp.Stat.HP/_temp.Stat.MaxHP;
				if(!_temp.IsDie && ratio <= CFunc.ChecklowHP)
				{
					_CheckClickMob = _temp;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Capture marks live under the HUD child "CaptureTargets" and are named after their enemy;
	/// this reports whether a mark named szName exists.
	/// </summary>
	public bool CheckHpMark(string szName)
	{
		Transform _parentTrans = CFunc.GetHUDC().transform.FindChild("CaptureTargets");
		for(int i=0; i < _parentTrans.childCount; i++)
		{
			Transform _childTrans = _parentTrans.GetChild(i);
			if(_childTrans.name.Equals(szName))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Destroys every mark named szName, not only the first.
	/// </summary>
	public void DeleteHpMark(string szName)
	{
		Transform _parentTrans = CFunc.GetHUDC().transform.FindChild("CaptureTargets");
		for(int i=0; i < _parentTrans.childCount; i++)
		{
			Transform _childTrans = _parentTrans.GetChild(i);
			if(_childTrans.name.Equals(szName))
			{
				Destroy(_childTrans.gameObject);
			}
		}
	}
	/// <summary>
	/// Destroys every capture mark. Destroy is deferred to the end of the frame, so childCount and
	/// the child indexes stay stable while the loop runs.
	/// </summary>
	public void DeleteAllMobMark()
	{
		Transform _parentTrans = CFunc.GetHUDC().transform.FindChild("CaptureTargets");
		if(_parentTrans.childCount > 0)
		{
			for(int i=0; i < _parentTrans.childCount; i++)
			{
				Transform _childTrans = _parentTrans.GetChild(i);
				Destroy(_childTrans.gameObject);
			}
		}
	}
		
	
	/// <summary>
	/// Capture is allowed only between hero actions: false if any living hero has an order pending
	/// but has not finished its turn, and false once every hero is done for the turn (GetTurnCount
	/// reaches the hero count).
	/// </summary>
	public bool IsCanCapture()
	{
		bool check = true;
		for(int i=0; i < _heroList.Count; i++)
		{
			Body _temp = _heroList[i];
			
			if(_temp && !_temp.IsDie && _temp.MyOneOrder && !_temp.MyTurn)
			{
				check = false;
				break;
			}
		}
		
		if(check && SingletonMono<Managers>.I.Mob.GetTurnCount(true) >= SingletonMono<Managers>.I.Mob.GetHeroCount())
		{
			check = false;
		}
		
		return check;
	}

	
	/// <summary>
	/// With show true the capture button is visible only when IsCanCapture passes, the user's
	/// capture flag is on, some enemy is low on HP (CheckHPDown) and the hunter button has not been
	/// pressed. With show false, capture mode is left if it was on, resetting its flags and
	/// removing all marks, and the button is hidden.
	/// </summary>
	public void CheckCapture(bool show)
	{
		if(show)
		{
			bool isPossibleCapture = IsCanCapture();
			if(isPossibleCapture && SingletonMono<Managers>.I.UserInfo.isCapture && SingletonMono<Managers>.I.Mob.CheckHPDown() && !SingletonMono<Managers>.I.UserInfo.HunterBtnClick)
			{
				CFunc.GetHUDC().VisibleCaptureButton(true);
			}
			else
			{
				CFunc.GetHUDC().VisibleCaptureButton(false);
			}
		}
		else
		{
			if(CFunc.isCaptureMode)
			{
				CFunc.isCaptureMode = false;
				CFunc.isCameraAni = false;
				SingletonMono<Managers>.I.UserInfo.HunterBtnClick = false;
				SingletonMono<Managers>.I.Mob.DeleteAllMobMark();
			}
			CFunc.GetHUDC().VisibleCaptureButton(false);
		}
	}
	
	/// <summary>
	/// Same low-HP test as CheckHPDownMob over all battle enemies, but enemies placed under
	/// "spawn_11" are ignored and nothing is stored.
	/// </summary>
	public bool CheckHPDown()
	{
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp)
			{
				float ratio = _temp.Stat.HP/_temp.Stat.MaxHP;
				if(!_temp.IsDie && ratio <= CFunc.ChecklowHP && !_temp.gameObject.transform.parent.name.Equals("spawn_11"))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Makes sure every living low-HP battle enemy has a capture mark: creates a UICaptureTarget
	/// under "CaptureTargets" named after the enemy, or reactivates the existing one. Unlike
	/// CheckHPDown, enemies under "spawn_11" are included.
	/// </summary>
	public void IsHPDown()
	{
		GameObject ob;
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp)
			{
				float ratio = _temp.Stat.HP/_temp.Stat.MaxHP;
				if(!_temp.IsDie && ratio <= CFunc.ChecklowHP )
				{
					Body _enemy = _NowBattleEnemyList[i];

					if(!CheckHpMark(_enemy.name))
					{
						ob = (GameObject)GameObject.Instantiate(Resources.Load("UI/UICaptureTarget", typeof(GameObject)), Vector3.zero, Quaternion.identity);
						ob.GetComponent<UICaptureTarget>().Init(_enemy);
						// Setting Transform.parent keeps the world transform, so the local scale
						// is reset to one right after reparenting.
						ob.transform.parent = CFunc.GetHUDC().transform.FindChild("CaptureTargets");
						ob.transform.localScale = Vector3.one;
						// Naming the mark after the enemy is what CheckHpMark, DeleteHpMark and
						// the reactivation branch rely on.
						ob.name = _enemy.name;
					}
					else
					{
						CFunc.GetHUDC().transform.FindChild("CaptureTargets").FindChild(_enemy.name).gameObject.SetActive(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True as soon as any one battle enemy is dead; an empty list gives false.
	/// </summary>
	public bool IsEnemyListDie()
	{
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp && _temp.IsDie)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when no valid battle enemy is outside the Stand state; an empty list gives true.
	/// </summary>
	public bool IsAllStandEnemy()
	{
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp && _temp.AnimCtrl.eMobState != EUtil.EMobState.Stand)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// True when every battle enemy is in none of the Action, Skill or Attack states, that is, no
	/// enemy is acting; an empty list gives true. Null entries are not counted toward the total.
	/// </summary>
	public bool IsEnemySkillAndAttacking()
	{
		int Cnt = 0;
		for(int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _temp = _NowBattleEnemyList[i];
			if(_temp)
			{
				if(_temp.AnimCtrl.eMobState != EUtil.EMobState.Action && (_temp.AnimCtrl.eMobState != EUtil.EMobState.Skill && _temp.AnimCtrl.eMobState != EUtil.EMobState.Attack))
				{
					Cnt++;
				}
			}
		}
		
		if(Cnt == _NowBattleEnemyList.Count)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts a new hero turn. Every living hero loses defense and skill mode. A stunned hero is
	/// marked as already done and, in real-time PvP that has not ended, its next-turn action fires
	/// at once; the others are marked able to act and collected in _DisableList. UIButtonSetting
	/// decides whether the HUD select buttons follow.
	/// </summary>
	public void ReSettingHeroBattle(bool UIButtonSetting)
	{

		List<Body> _DisableList = new List<Body>();
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			// Dead heroes keep their flags untouched.
			if (!_heroList[i].IsDie)
			{
				bool checkSturn = IsSturn(_heroList[i]);
				
				if(UIButtonSetting)
				{
					CFunc.GetHUDC().SelectBtnEnable(_heroList[i].eSlotNum, !checkSturn);
				}
				
				_heroList[i].IsDefense = false;
				_heroList[i].SkillMode = EUtil.SkillModeType.None;
				if(checkSturn)
				{
					_heroList[i].MyTurn = true;
					_heroList[i].MyOneOrder = true;
					
					// Fires only in Real PvP mode while the match is still running.
					if( (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real && !SingletonMono<Managers>.I.Battle.EndPvp) )
					{
						_heroList[i].FireNextTurnActionCommand();
					}
				}
				else
				{
					_heroList[i].MyTurn = false;
					_heroList[i].MyOneOrder = false;
					_DisableList.Add(_heroList[i]);
				}
			}				
		}
		
		// In Pvp the number of heroes allowed to act grows with the turns played: iValue = enemy
		// turns + own turns + 1. When that is below the number of able heroes, iValue of them stay
		// able at random and the rest are marked done. Example: on the first turn iValue is 1, so
		// with 4 able heroes one acts; with both counts at 1 iValue is 3 and three act; from 4 on,
		// all act.
		if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
		{
			int iValue = SingletonMono<Managers>.I.Battle.CountEnemyTurn + SingletonMono<Managers>.I.Battle.CountMyTurn + 1;
			if(iValue < _DisableList.Count)
			{
				for(int i = 0 ; i < iValue ; i++)
				{
					// Removing a hero from _DisableList is what keeps it able to act; whoever is
					// left in the list after this loop is marked done.
					int r = UnityEngine.Random.Range(0, _DisableList.Count);
					_DisableList.RemoveAt(r);
				}
				
				for(int i = 0 ; i < _DisableList.Count ; i++)
				{
					// These heroes are handled like stunned ones: turn spent, button disabled when
					// UIButtonSetting is true, and the real-time PvP action fired.
					_DisableList[i].MyTurn = true;
					_DisableList[i].MyOneOrder = true;
					
					if(UIButtonSetting)
					{
						CFunc.GetHUDC().SelectBtnEnable(_DisableList[i].eSlotNum, false);
					}
					
					if( SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.Real && !SingletonMono<Managers>.I.Battle.EndPvp)
					{
						_DisableList[i].FireNextTurnActionCommand();
					}
				}
				_DisableList.Clear();
			}
		}
	}
	
	/// <summary>
	/// Enemy counterpart without HUD or PvP handling: each living enemy is marked done exactly when
	/// stunned and loses defense and skill mode.
	/// </summary>
	public void ReSettingEnemyBattle()
	{
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
		
			if (!_NowBattleEnemyList[i].IsDie)
			{
				bool isSkip = IsSturn(_NowBattleEnemyList[i]);
				_NowBattleEnemyList[i].MyTurn = isSkip;
				_NowBattleEnemyList[i].MyOneOrder = isSkip;
				
				_NowBattleEnemyList[i].IsDefense = false;
				_NowBattleEnemyList[i].SkillMode = EUtil.SkillModeType.None;
			}
		}
	}
	
	/// <summary>
	/// Clears IsAversion on units of one side that are neither dead nor IsBeforeDie.
	/// </summary>
	public void ReSettingEndTurn(bool isHero)
	{
		List<Body> _list = !isHero ? _NowBattleEnemyList : _heroList;
		for(int i = 0 ; i < _list.Count ; i++)
		{
			if (!_list[i].IsDie && !_list[i].IsBeforeDie)
			{
				_list[i].IsAversion = false;
			}
		}
	}
	
	/// <summary>
	/// Stunned means carrying Lethargy, Fainting or Sleep.
	/// </summary>
	public bool IsSturn(Body b)
	{
		if(IsHaveBuff(b, EUtil.BuffEffect.Lethargy) || IsHaveBuff(b, EUtil.BuffEffect.Fainting) || IsHaveBuff(b, EUtil.BuffEffect.Sleep))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Each Set* wrapper returns false outside Battle mode and otherwise returns the result of the
	/// matching Body command.
	/// </summary>
	public bool SetDefense(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		return attacker.SetDefense();
	}
	public bool SetAttack(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetAttack();
	}
	public bool SetDashAttack(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetDashAttack();
	}
	public bool SetRangeAttack(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetRangeAttack();
	}
	public bool SetBuffAttack(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetBuffAttack();
	}
	public bool SetSkill(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetSkill();
	}
	public bool SetDashSkill(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetDashSkill();
	}
	public bool SetRangeSkill(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetRangeSkill();
	}
	public bool SetBuffSkill(Body attacker)
	{
		if(CFunc.eGameMode != EUtil.GameMode.Battle)
		{
			return false;
		}
		
		return attacker.SetBuffSkill();
	}

	/// <summary>
	/// Counts enemies still waiting in the zone, not those in the current fight.
	/// </summary>
	public int GetEnemyCount()
	{
		return _allEnemyList.Count;
	}
	
	/// <summary>
	/// Deletes and destroys every waiting enemy and empties both paired lists together, so they
	/// stay aligned.
	/// </summary>
	public void AllDeleteEnemy()
	{
		for(int i = 0 ; i < _allEnemyList.Count ; i++)
		{
			Body pBody = _allEnemyList[i];
			
			if(pBody)
			{
				pBody.Delete();
				Destroy(pBody.gameObject);
			}
		}

		_allEnemyList.Clear();
		_allEnemyFightSettingString.Clear();
	}
	
	/// <summary>
	/// Removes every enemy of the current fight, spawning a "return2" effect at each one's first
	/// body dummy before the body is deleted. The records in _NowBattleEnemyInfoList are kept.
	/// </summary>
	public void NowAllDeleteEnemy()
	{
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			Body pBody = _NowBattleEnemyList[i];
			
			if(pBody)
			{
				GameObject returnobj = (GameObject)GameObject.Instantiate(Resources.Load("Effect/return2"));
				returnobj.name = "return2";
				returnobj.transform.position = CFunc.GetBodyDummy(pBody.GetComponent<Body>(), 0).position;
				pBody.Delete();
				Destroy(pBody.gameObject);
			}
		}
		
		_NowBattleEnemyList.Clear();
	}
	
	
	/// <summary>
	/// Calls OneDeleteEnemy once per waiting enemy counted at the start; each call removes the
	/// first matching entry with a valid body, so enough calls are made to remove every such enemy
	/// of the trigger group.
	/// </summary>
	public void DeleteEnemy(string nTriggerName)
	{
		for(int i = _allEnemyList.Count - 1 ; i >= 0 ; i--)
		{
			OneDeleteEnemy(nTriggerName);
		}
	}
	
	/// <summary>
	/// Removes the first entry of the trigger group whose Body is still valid, deleting and
	/// destroying it and removing the same index from both lists. An entry whose Body evaluates
	/// false is skipped and left in place.
	/// </summary>
	public void OneDeleteEnemy(string nTriggerName)
	{
		for(int i = 0 ; i < _allEnemyList.Count ; i++)
		{	
			if(_allEnemyFightSettingString[i] == nTriggerName)
			{
				Body pBody = _allEnemyList[i];
				
				if(pBody)
				{
					pBody.Delete();
					Destroy(pBody.gameObject);
					_allEnemyList.RemoveAt(i);
					_allEnemyFightSettingString.RemoveAt(i);
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the GameObject of the first boss in the trigger group, or null.
	/// </summary>
	public GameObject CheckBoss(string nTriggerName)
	{
		for(int i = 0 ; i < _allEnemyList.Count ; i++)
		{
			if(_allEnemyFightSettingString[i] == nTriggerName)
			{
				if(_allEnemyList[i].IsBoss)
				{
					return _allEnemyList[i].gameObject;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Starts the fight for one trigger group. The battle list and its records are rebuilt from the
	/// waiting enemies whose trigger string matches; each gets a capsule radius from its size and a
	/// Rigidbody with frozen rotation. Afterwards the same number of matching entries is removed
	/// from the waiting pair, so those bodies now belong only to the battle list.
	/// </summary>
	public void AddEnemyRigidbody(string nTriggerName)
	{
		// The previous battle contents are dropped, not deleted.
		_NowBattleEnemyList.Clear();
		_NowBattleEnemyInfoList.Clear();

		for(int i = 0 ; i < _allEnemyList.Count ; i++)
		{
			if(_allEnemyFightSettingString[i] == nTriggerName)
			{
				_NowBattleEnemyList.Add(_allEnemyList[i]);
				BattleInfo value = new BattleInfo();
				value.eSlotNum = _allEnemyList[i].eSlotNum;
				value.MobIndex = _allEnemyList[i].Stat.MyData.Index;
				value.Spawn_Index = _allEnemyList[i].Spawn_Index;
				
				_NowBattleEnemyInfoList.Add(value);
				// Index of the body just appended.
				int _iIndex = _NowBattleEnemyList.Count -1;
				float r = 0;
				// Radius is Size capped at 3: Size 4.5 gives 3, Size 1.2 gives 1.2. The capsule
				// center is then raised so its y equals the radius.
				if(_NowBattleEnemyList[_iIndex].Stat.MyData.Size > 3)
				{
					r = 3;
				}
				else
				{
					r = _NowBattleEnemyList[_iIndex].Stat.MyData.Size;
				}
				_NowBattleEnemyList[_iIndex].gameObject.GetComponent<CapsuleCollider>().radius = r;
				float y = _NowBattleEnemyList[_iIndex].gameObject.GetComponent<CapsuleCollider>().radius;
				Vector3 v = _NowBattleEnemyList[_iIndex].gameObject.GetComponent<CapsuleCollider>().center;
				_NowBattleEnemyList[_iIndex].gameObject.GetComponent<CapsuleCollider>().center = new Vector3(v.x, y, v.z);
				// Added to the same object as the battle entry, since both lists hold the same
				// Body here.
				_allEnemyList[i].gameObject.AddComponent<Rigidbody>();
				if(_allEnemyList[i].GetComponent<Rigidbody>())
				{
					_allEnemyList[i].GetComponent<Rigidbody>().freezeRotation = true;
				}
				
				
			}
		}
		
		
		// 배틀시에 사용된 적들은 EnemyList에서 지운다.
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			// Each call removes the first remaining match, so one call per battle enemy removes
			// all of them without touching other trigger groups.
			EnemyRemoveAt(nTriggerName);
		}	
	}
	
	/// <summary>
	/// Removes the first entry of the trigger group from both waiting lists without deleting its
	/// body.
	/// </summary>
	private void EnemyRemoveAt(string nTriggerName)
	{
		for(int i = 0 ; i < _allEnemyFightSettingString.Count ; i++)
		{
			if(_allEnemyFightSettingString[i] == nTriggerName)
			{
				_allEnemyList.RemoveAt(i);
				_allEnemyFightSettingString.RemoveAt(i);
				return;
			}
		}
	}
	/// <summary>
	/// Daily dungeons show only the info panel of the first battle enemy, so at least one must
	/// exist. Other types get one UIGaugebar per enemy under the HUD's "MonsterGauge", scaled to
	/// 0.7 and named "bar" plus the enemy name.
	/// </summary>
	public void AddEnemyGaugeBar()
	{
		GameObject pGaugeBar;

		if(SingletonMono<Managers>.I.Battle.DungeonType == DungeonType.Daily)
		{
			UIMobInfo.Visible(_NowBattleEnemyList[0], 0, false);
		}
		else
		{
			for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
			{
				pGaugeBar = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/UIGaugebar", typeof(GameObject)));
				pGaugeBar.GetComponent<UIGaugebar>().Setup(_NowBattleEnemyList[i].gameObject);
				pGaugeBar.GetComponent<UIGaugebar>().SetVisible (true);
				pGaugeBar.transform.parent = CFunc.GetHUDChild("MonsterGauge").transform;
				pGaugeBar.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				pGaugeBar.name = "bar"+_NowBattleEnemyList[i].gameObject.name;
			}
		}
	}
	
	/// <summary>
	/// Removes a defeated enemy from the current fight. When the list is empty afterwards, the hero
	/// button order is cleared; outside the tutorial the zone is cleared and, in dungeons, the HUD
	/// MiniZoneMove runs with the current zone index. The selected slot then resets to -1.
	/// </summary>
	public void OneDeleteNowBattleEnemy(Body DeleteObj)
	{
		if(_NowBattleEnemyList.Count > 0)
		{
			_NowBattleEnemyList.Remove(DeleteObj);
		}

		// This block also runs when the list was already empty before the call.
		if(_NowBattleEnemyList.Count == 0)
		{
			SingletonMono<Managers>.I.Battle.ButtonOrderHeroIndex.Clear();
			
			// Before tutorial stage 1 is cleared, no zone clear happens here.
			if(!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(1))
			{

			}
			else
			{
				SingletonMono<Managers>.I.Battle.ZoneClear();

				// The HUD move is skipped only when NowFightZoneIndx - 1 equals the map's zone
				// count.
				if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon && MapData.I.GetMapZoneCount(SingletonMono<Managers>.I.Map.CurrentMapID) != SingletonMono<Managers>.I.Map.NowFightZoneIndx-1)
				{
					CFunc.GetHUDC().MiniZoneMove(SingletonMono<Managers>.I.Map.NowFightZoneIndx);
				}
			}
			_SelectSlotNum = -1;
		}
	}
	
	/// <summary>
	/// Runs the defeat handling once per battle: only when every hero is dead or really dead and
	/// AllDieCheck is not yet set, which it then sets. Tournament and PvP rounds, boss raids,
	/// quests and ordinary dungeons each end differently.
	/// </summary>
	public void OneDeleteNowBattleHero()
	{		
		if(SingletonMono<Managers>.I.Mob.IsAllRealDie(true) && !SingletonMono<Managers>.I.Battle.AllDieCheck)
		{
			SingletonMono<Managers>.I.Battle.AllDieCheck = true;
			
			// Tournament: a lost round advances the round and the enemy's win count; once the
			// enemy has won as many rounds as CurrentTourment has entries the result screen opens,
			// otherwise the next round screen shows the rounds played so far.
			if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
			{
				SingletonMono<Managers>.I.Battle.CurrnetRound = SingletonMono<Managers>.I.Battle.CurrnetRound+1;
				SingletonMono<Managers>.I.Battle.TournamentWinEnemy = SingletonMono<Managers>.I.Battle.TournamentWinEnemy+1;
				SingletonMono<Managers>.I.Mob.NowAllDeleteEnemy();
				CFunc.GetHUDC().WinSetting(false, SingletonMono<Managers>.I.Battle.TournamentWinEnemy);

				// With 3 tournament entries the result opens when TournamentWinEnemy reaches 3.
				if(SingletonMono<Managers>.I.Battle.TournamentWinEnemy > SingletonMono<Managers>.I.Map.CurrentTourment.Value.Count-1)
				{
					if(CFunc.GetOption().gameOption.BattleEndVib == 1)
					{
						Handheld.Vibrate();
					}
				
					CFunc.isCameraAni = true;
					CFunc.BattleResultUIMode();
					CFunc.GetHUDC().BattleUIVisible(false);
					UIResult.SetActive(true);
				}
				else
				{
					// The round number shown is the sum of both win counts.
					int roundCount = SingletonMono<Managers>.I.Battle.TournamentWinHero+SingletonMono<Managers>.I.Battle.TournamentWinEnemy;
					UIRoundFight.SetActive(true, RoundType.All, roundCount);
				}
			}
			else if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
			{
				SingletonMono<Managers>.I.Battle.CurrnetRound = SingletonMono<Managers>.I.Battle.CurrnetRound+1;
				SingletonMono<Managers>.I.Battle.TournamentWinEnemy = SingletonMono<Managers>.I.Battle.TournamentWinEnemy+1;
				SingletonMono<Managers>.I.Mob.NowAllDeleteEnemy();
				CFunc.GetHUDC().WinSetting(false, SingletonMono<Managers>.I.Battle.TournamentWinEnemy);
				// Two enemy wins end the match: the first loss gives TournamentWinEnemy 1 and play
				// continues, the second gives 2 and ends it.
				int maxCnt = 2;
				if(SingletonMono<Managers>.I.Battle.TournamentWinEnemy > maxCnt-1)
				{
					if(CFunc.GetOption().gameOption.BattleEndVib == 1)
					{
						Handheld.Vibrate();
					}
					
					CFunc.GetHUDC().BattleUIVisible(false);
					CFunc.isCameraAni = true;
					CFunc.BattleResultUIMode();
					
					if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
					{
						// A guild battle reports the loss to the server.
						Managers.I.Web.SendEndAttackGuild(Managers.I.UserInfo.OtherUserInfoData.accountID, Managers.I.Guild.EnemyGuild.Index, EUtil.BattleResult.Lose);
					}
					else if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp)
					{
						Managers.I.Battle.FinishPvp();
						// Friend PvP shows the result screen locally with the current duel score
						// and ranking as the before values; other PvP modes report the loss to the
						// server instead.
						if(Managers.I.Battle.PvpMode == EUtil.PvpMode.Friend)
						{
							UIPvpResult.ResultInfo value = new UIPvpResult.ResultInfo();
							value.isWin = false;
							value.beforeDuelScore = Managers.I.UserInfo.DuelScore;
							value.beforeRank = Managers.I.UserInfo.DuelRanking;
							UIPvpResult.SetActive(true, value);
						}
						else
						{
							Managers.I.Web.SendEndPvp(Managers.I.UserInfo.OtherUserInfoData.accountID, Managers.I.Battle.PvpMode, false);
						}
					}
				}
				else
				{
					int roundCount = SingletonMono<Managers>.I.Battle.TournamentWinHero+SingletonMono<Managers>.I.Battle.TournamentWinEnemy;
					UIRoundFight.SetActive(true, RoundType.All, roundCount);
					if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
					{
						// Guild battles also report each intermediate round with both win counts.
						Managers.I.Web.SendReportGuildRound(SingletonMono<Managers>.I.Battle.TournamentWinHero, SingletonMono<Managers>.I.Battle.TournamentWinEnemy);
					}
				}
			}
			else if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.BossRaid)
			{
				// A boss raid only vibrates here, when the option is on.
				if(CFunc.GetOption().gameOption.BattleEndVib == 1)
				{
					Handheld.Vibrate();
				}				
			}
			else
			{
				if(CFunc.GetOption().gameOption.BattleEndVib == 1)
				{
					Handheld.Vibrate();
				}
				// Quest: enemies are removed, the battle manager is reset and the result screen
				// opens.
				if(SingletonMono<Managers>.I.Battle.IsQuest)
				{
					CFunc.isCameraAni = true;
					CFunc.BattleResultUIMode();

					SingletonMono<Managers>.I.Mob.NowAllDeleteEnemy();
					CFunc.GetHUDC().BattleUIVisible(false);
					SingletonMono<Managers>.I.Battle.ClearInit();

					UIResult.SetActive(true);
				}
				else
				{
					// Ordinary dungeon: the player plays Lose, the HUD shows
					// TrueButtonAllHeroRevival, the camera turns gray and the game is paused.
					SingletonMono<Managers>.I.Mob.MyPlayer.SetAni("Lose");
					CFunc.GetHUDC().TrueButtonAllHeroRevival(true);
					CFunc.MCamera().SetGrayScaleEffect(true);
					CFunc.isPause = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Enables the HUD change button of each living hero in slots ONE to FOUR. Button indexes do
	/// not follow slot order: ONE uses 1, TWO uses 2, THREE uses 0 and FOUR uses 3.
	/// </summary>
	public void ResetHeros()
	{

		// The loop covers slot values 1 to 4.
		for(EUtil.MobSlot eSlot = EUtil.MobSlot.ONE ; (int)eSlot < 5 ; eSlot++)
		{
			Body b = SingletonMono<Managers>.I.Mob.GetHero(eSlot);
			if(b == null)
			{
				continue;
			}
			switch(eSlot)
			{
			case EUtil.MobSlot.ONE:
				if(!b.IsDie)
				{
					CFunc.GetHUDC().SettingHeroChangeBtnEnable(1);
				}
				break;
			case EUtil.MobSlot.TWO:
				if(!b.IsDie)
				{
					CFunc.GetHUDC().SettingHeroChangeBtnEnable(2);
				}
				break;
			case EUtil.MobSlot.THREE:
				if(!b.IsDie)
				{
					CFunc.GetHUDC().SettingHeroChangeBtnEnable(0);
				}
				break;
			case EUtil.MobSlot.FOUR:
				if(!b.IsDie)
				{
					CFunc.GetHUDC().SettingHeroChangeBtnEnable(3);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the party for the current battle deck and team as revived heroes, then restores
	/// battle state: revival in the battle manager, the hero turn, fresh turn flags with HUD
	/// buttons, full skill points, all four change buttons and Battle mode.
	/// </summary>
	public void AllHeroRevival()
	{
		// The list is cleared without deleting the old hero bodies; the new ones replace them.
		_heroList.Clear();
		
		int deck = CFunc.GetOption().BattleDeck;
		int team = CFunc.GetOption().BattleTeam;
		UserManager.HeroInfo leaderHero = Managers.I.UserInfo.GetLeaderHero(deck, team);
		List<int> teamEffect = PartyData.I.GetPassiveListInParty(deck, team, true);
		// Here slots come straight from position (index 0 is slot ONE), unlike MyMonsterSetting,
		// which uses CheckSlotNum.
		for(int index = 0 ; index < 4 ; index++)
		{
			UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(deck,team,index);
			if(hero != null)
			{
				// bRevival true places heroes at ground height with the revive effect and skips
				// the map spawn point reset.
				GameObject heroObj = Managers.I.Mob.CreateHero (deck, team, hero, (EUtil.MobSlot)(index+1), leaderHero.LeaderSkillIndex, teamEffect, true); 
			}
		}

		SingletonMono<Managers>.I.Battle.Revival();
		SingletonMono<Managers>.I.Battle.IsHeroTurnCheck = true;
		// Turn flags are reset after the heroes exist, so their HUD buttons are set too.
		ReSettingHeroBattle(true);
		AllFillSkillPoint();
		CFunc.GetHUDC().SetBattleVisible(true);
		CFunc.GetHUDC().SettingHeroChangeBtnEnable(0);
		CFunc.GetHUDC().SettingHeroChangeBtnEnable(1);
		CFunc.GetHUDC().SettingHeroChangeBtnEnable(2);
		CFunc.GetHUDC().SettingHeroChangeBtnEnable(3);
		CFunc.eGameMode = EUtil.GameMode.Battle;
	}
	
	/// <summary>
	/// True when every non-null unit of the side is IsBeforeDie; an empty list gives true.
	/// </summary>
	public bool IsAllBeforeDie(bool isHero)
	{
		List<Body> tempList = !isHero ? _NowBattleEnemyList : _heroList;
		for(int i = 0 ; i < tempList.Count ; i++)
		{
			Body _temp = tempList[i];
			if(_temp != null && !_temp.IsBeforeDie)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Same check on IsDie.
	/// </summary>
	public bool IsAllDie(bool isHero)
	{
		List<Body> tempList = !isHero ? _NowBattleEnemyList : _heroList;
		for(int i = 0 ; i < tempList.Count ; i++)
		{
			Body _temp = tempList[i];
			if(_temp != null && !_temp.IsDie)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// A unit counts as gone when either IsDie or IsRealDie is set; null entries and an empty list
	/// count as gone.
	/// </summary>
	public bool IsAllRealDie(bool isHero)
	{
		List<Body> tempList = !isHero ? _NowBattleEnemyList : _heroList;
		for(int i = 0 ; i < tempList.Count ; i++)
		{
			Body _temp = tempList[i];
			if(_temp != null && !_temp.IsDie && !_temp.IsRealDie)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Sets each hero's skill points to the MP cost of its highest skill: SkillData0 for one skill,
	/// SkillData1 for two. Other skill counts leave the points unchanged. This matches the cap in
	/// AddHeroSkillPoint.
	/// </summary>
	public void AllFillSkillPoint()
	{
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body body = _heroList[i];
			if(body != null)
			{
				MobData.MobInfo mobInfo = body.Stat.MyData;
				if(mobInfo.SkillTotalCnt == 1)
				{
					body.Stat.SkillPoint = body.Stat.SkillData0.MPConsume;
				}
				else if(body.Stat.MyData.SkillTotalCnt == 2)
				{
					body.Stat.SkillPoint = body.Stat.SkillData1.MPConsume;
				}
			}
		}
	}
	
	/// <summary>
	/// Advances the counter of every turn-limited buff on each living unit of one side, removes the
	/// expired ones, then refreshes the HUD buff cards once.
	/// </summary>
	public void IncreBuffTurn(bool isHero)
	{
		List<Body> tempList = !isHero ? _NowBattleEnemyList : _heroList;
		if(tempList.Count > 0)
		{
			for(int i = 0 ; i < tempList.Count; i++)
			{
				Body _temp = tempList[i];
				if(_temp && !_temp.IsDie)
				{
					// Backward index over BuffStates; CheckRemoveBuff then runs once per unit.
					for(int j = _temp.Stat.BuffStates.Count-1 ; j >= 0 ; j--)
					{
						BuffState _s = _temp.Stat.BuffStates[j];
						if(_s.buffData.TurnCheck != EUtil.BuffCheckType.NONE)
						{
							_s.TurnC = _s.TurnC+1;
						}
					}
					
					CheckRemoveBuff(_temp, false);
				}
			}
		}
		
		CFunc.GetHUDC().CardBuffUpdate();
	}
	
	/// <summary>
	/// Runs BuffTurnApply on every unit of one side and refreshes the HUD buff cards; an empty side
	/// returns false without a refresh.
	/// </summary>
	public bool BuffApply(bool isHero)
	{
		List<Body> tempList = !isHero ? _NowBattleEnemyList : _heroList;
		if(tempList.Count > 0)
		{
			bool check = false;
			for(int i = 0 ; i < tempList.Count; i++)
			{
				Body _temp = tempList[i];				
				check = BuffTurnApply(_temp);
			}
			
			CFunc.GetHUDC().CardBuffUpdate();
			return check;
		}
		return false;
	}
	
	// 턴당 적용되는 버프데미지
	public bool BuffTurnApply(Body body, bool isDummyTest = false) 
	{
		// Per-turn buff pass for one living unit. HP effects are summed first, plusHpValue for
		// heals and minusHpValue for damage over time, while skill point effects apply at once,
		// and every turn-limited buff's counter advances. Returns true only when an HP change was
		// applied, and always ends with CheckRemoveBuff for a living unit.
		bool bApply = false;
		if(body != null && !body.IsDie)
		{
			float plusHpValue = 0;
			float minusHpValue = 0;
			
			if(body.Stat.BuffStates.Count > 0)
			{
				// Effective property, taking the GetXProperty buffs into account; the heal filter
				// and the element MP gains compare against it.
				EUtil.MobProperty mobProperty = GetMobBuffProperty(body);
				for(int i = body.Stat.BuffStates.Count- 1; i >= 0; i--)
				{
					BuffState _state = body.Stat.BuffStates[i];
					if(_state != null) 
					{
						EUtil.BuffEffect eType = _state.buffData.BuffEffect;
						switch(eType)
						{
						// Damage-over-time statuses read only their first attribute. Only a
						// negative total is applied below, so a positive AddValue here causes no
						// HP loss.
						case EUtil.BuffEffect.Burn:
						case EUtil.BuffEffect.Chilled:
						case EUtil.BuffEffect.Poisoned:
						case EUtil.BuffEffect.StaticCharge:
							BuffData.BuffAttributeInfo value1 = _state.buffData.BuffAttType[0];
							if(value1.AddType == EUtil.BuffAddType.Constant)
							{
								minusHpValue = minusHpValue + value1.AddValue;
							}
							else if(value1.AddType == EUtil.BuffAddType.PercentInc)
							{
								// PercentInc is a share of MaxHP: AddValue -5 on MaxHP 1000 adds
								// -50.
								minusHpValue = minusHpValue + (body.Stat.MaxHP*value1.AddValue)/100f;
							}
							break;
						case EUtil.BuffEffect.Heal:
						{
							bool check = false;
							BuffData.BuffTargetInfo s = _state.buffData.BuffTargetInfo[0];
							// Target filter: None in a field matches any unit, and all three
							// fields must match.
							if( s.Property == EUtil.MobProperty.None || mobProperty == s.Property )
							{
								if( s.MainType == EUtil.MobMainType.None || body.Stat.MyData.eMainType == s.MainType )
								{
									if( s.SubType == EUtil.MobSubType.None || body.Stat.MyData.eSubType == s.SubType )
									{
										check = true;
									}
								}
							}
							
							if(check)
							{
								// All attributes of a matching heal are summed, Constant as is and
								// PercentInc as a share of MaxHP.
								for(int j = 0 ; j < _state.buffData.BuffAttType.Length; j++)
								{
									BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
									if(value.AddType == EUtil.BuffAddType.Constant)
									{
										plusHpValue = plusHpValue + value.AddValue;
									}
									else if(value.AddType == EUtil.BuffAddType.PercentInc)
									{
										plusHpValue = plusHpValue + (body.Stat.MaxHP*value.AddValue)/100f;
									}
								}
							}
							break;
						}
						// Bleeding reads its first attribute like the damage statuses above.
						case EUtil.BuffEffect.Bleeding:
							BuffData.BuffAttributeInfo bleedValue = _state.buffData.BuffAttType[0];
							if(bleedValue.AddType == EUtil.BuffAddType.Constant)
							{
								minusHpValue = minusHpValue + bleedValue.AddValue;
							}
							else if(bleedValue.AddType == EUtil.BuffAddType.PercentInc)
							{
								minusHpValue = minusHpValue + (body.Stat.MaxHP*bleedValue.AddValue)/100f;
							}
							break;	
						// The first attribute's value goes straight to skill points.
						case EUtil.BuffEffect.Concentrate:
							{
								AddHeroSkillPoint(body, (float)_state.buffData.BuffAttType[0].AddValue);
							}
							break;
						// Element MP gains compare the effective property; the darkness variant
						// checks the sub type instead. Only Constant attributes are summed.
						case EUtil.BuffEffect.Fire_MPGain:
						case EUtil.BuffEffect.Wind_MPGain:
						case EUtil.BuffEffect.Earth_MPGain:
						case EUtil.BuffEffect.Water_MPGain:
						case EUtil.BuffEffect.Darkness_TurnMPGain:
							{
								bool check = false;
								if( _state.buffData.BuffEffect == EUtil.BuffEffect.Fire_MPGain )
								{
									check = mobProperty == EUtil.MobProperty.Fire;
								}
								else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Wind_MPGain )
								{
									check = mobProperty == EUtil.MobProperty.Wind;
								}
								else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Earth_MPGain )
								{
									check = mobProperty == EUtil.MobProperty.Earth;
								}
								else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Water_MPGain )
								{
									check = mobProperty == EUtil.MobProperty.Water;
								}
								else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Darkness_TurnMPGain)
								{
									check = body.Stat.MyData.eSubType == EUtil.MobSubType.Darkness;
								}
								
								if(check)
								{
									float tempHp = 0;
									for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
									{
										BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
										if(value.AddType == EUtil.BuffAddType.Constant)
										{
											tempHp += value.AddValue;
										}
									}								
									AddHeroSkillPoint(body, tempHp);
								}								
							}
							break;
						// Darkness units only: attribute 0 heals (Constant or a share of MaxHP)
						// and a Constant attribute 1 adds skill points.
						case EUtil.BuffEffect.TurnMPHPGain:
							{
								if( body.Stat.MyData.eSubType == EUtil.MobSubType.Darkness )
								{
									BuffData.BuffAttributeInfo hb = _state.buffData.BuffAttType[0];
									if(hb.AddType == EUtil.BuffAddType.Constant)
									{
										plusHpValue += hb.AddValue;
									}
									else if(hb.AddType == EUtil.BuffAddType.PercentInc)
									{
										plusHpValue += (body.Stat.MaxHP*hb.AddValue)/100f;
									}
									
									float tempHp = 0;
									BuffData.BuffAttributeInfo mp = _state.buffData.BuffAttType[1];
									if(mp.AddType == EUtil.BuffAddType.Constant)
									{
										tempHp += mp.AddValue;
									}
		
									AddHeroSkillPoint(body, tempHp);
								}
							}
							break;
						}
						
						// The counter advances even for buff types this switch ignores;
						// CheckRemoveBuff at the end removes those that reached their limit.
						if (_state.buffData.TurnCheck != EUtil.BuffCheckType.NONE)
						{
							_state.TurnC = _state.TurnC+1;
						}
					}
				}
				
				// 치유 방지 능력체크
				if(IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Heal))
				{
					// Tolerance_Heal cancels all healing of this pass; damage still applies.
					plusHpValue = 0f;
				}
				
				// Example: Burn Constant -30 and Poisoned PercentInc -5 on MaxHP 1000 give
				// minusHpValue -80, applied as 80 through BuffMinusHP and shown as -80. Values are
				// not floored in this method.
				if(minusHpValue < 0 || plusHpValue > 0)
				{
					if(plusHpValue > 0)
					{
						body.Cal.SetPlusHP(plusHpValue);
						if(!isDummyTest)
						{
							body.AddDamageText(EUtil.DamageType.Recovery, plusHpValue);
						}
					}
					
					if(minusHpValue < 0)
					{
						body.Cal.BuffMinusHP(null, Mathf.Abs(minusHpValue));
						if(!isDummyTest)
						{
							body.AddDamageText(EUtil.DamageType.Common, minusHpValue);
						}
					}
					bApply = true;
				}
				else
				{
					bApply = false;
				}
			}
			
			// Runs whether or not HP changed, so buffs that reached their limit this turn are
			// removed now.
			CheckRemoveBuff(body, isDummyTest);
		}		
		
		
		return bApply;
	}

	// 액션시에 적용되는 버프데미지
	public void ActionBuffApply(Body body, BuffState bS, bool isDummyTest = false)
	{
		// Applies one buff state at the moment of an action. Heals, MP changes and counter changes
		// on other buffs happen at once; bS's own counter then advances by one, and buffs at their
		// limit are removed at the end.
		float plusHpValue = 0;
		float minusHpValue = 0;
		
		// Effective property, used by the heal filter and the element MP gains.
		EUtil.MobProperty mobProperty = GetMobBuffProperty(body);
		
		if(bS != null)
		{
			EUtil.BuffEffect eType = bS.buffData.BuffEffect;
			switch(eType)
			{
			case EUtil.BuffEffect.Heal:
			{
				bool check = false;
				BuffData.BuffTargetInfo s = bS.buffData.BuffTargetInfo[0];
				if( s.Property == EUtil.MobProperty.None || mobProperty == s.Property )
				{
					if( s.MainType == EUtil.MobMainType.None || body.Stat.MyData.eMainType == s.MainType)
					{
						if( s.SubType == EUtil.MobSubType.None || body.Stat.MyData.eSubType == s.SubType )
						{
							check = true;
						}
					}
				}
				
				if(check)
				{
					for(int i = 0; i < bS.buffData.BuffAttType.Length; i++)
					{
						BuffData.BuffAttributeInfo value = bS.buffData.BuffAttType[i];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							plusHpValue = plusHpValue + value.AddValue;
						}
						else if(value.AddType == EUtil.BuffAddType.PercentInc)
						{
							plusHpValue = plusHpValue + (body.Stat.MaxHP*value.AddValue)/100f;
						}
					}
				}
				break;
			}
			// Despair adds its first AddValue to the counters of the unit's turn-limited debuffs,
			// moving them toward the TurnC >= TurnCnt removal. Example: a debuff with TurnCnt 3
			// and TurnC 1 hit by Despair 2 reaches 3 and is removed by CheckRemoveBuff at the end
			// of this call.
			case EUtil.BuffEffect.Despair:
				{
					BuffData.BuffAttributeInfo cnt = bS.buffData.BuffAttType[0];
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if (_s != null && _s.buffData.TurnCheck != EUtil.BuffCheckType.NONE)
						{
							if(_s.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
							{
								_s.TurnC = _s.TurnC+(int)cnt.AddValue;
							}
						}
					}
				}
				break;
			case EUtil.BuffEffect.Concentrate:
			{
				AddHeroSkillPoint(body, (float)bS.buffData.BuffAttType[0].AddValue);
			}
				break;
			

			// Subtracts one skill point; AddHeroSkillPoint keeps the result at 0 or above.
			case EUtil.BuffEffect.MPHalf:
				{
					AddHeroSkillPoint(body, -1f);
				}
				break;
			// Subtracts the current points, leaving 0.
			case EUtil.BuffEffect.MPBurn:
				{
					AddHeroSkillPoint(body, -body.Stat.SkillPoint);
				}
				break;
			case EUtil.BuffEffect.Fire_MPGain:
			case EUtil.BuffEffect.Wind_MPGain:
			case EUtil.BuffEffect.Earth_MPGain:
			case EUtil.BuffEffect.Water_MPGain:
			case EUtil.BuffEffect.Darkness_TurnMPGain:
				{
					bool check = false;
					if( bS.buffData.BuffEffect == EUtil.BuffEffect.Fire_MPGain )
					{
						check = mobProperty == EUtil.MobProperty.Fire;
					}
					else if( bS.buffData.BuffEffect == EUtil.BuffEffect.Wind_MPGain )
					{
						check = mobProperty == EUtil.MobProperty.Wind;
					}
					else if( bS.buffData.BuffEffect == EUtil.BuffEffect.Earth_MPGain )
					{
						check = mobProperty == EUtil.MobProperty.Earth;
					}
					else if( bS.buffData.BuffEffect == EUtil.BuffEffect.Water_MPGain )
					{
						check = mobProperty == EUtil.MobProperty.Water;
					}
					else if( bS.buffData.BuffEffect == EUtil.BuffEffect.Darkness_TurnMPGain)
					{
						check = body.Stat.MyData.eSubType == EUtil.MobSubType.Darkness;
					}
					
					if(check)
					{
						float tempHp = 0;
						for(int i = 0; i < bS.buffData.BuffAttType.Length; i++)
						{
							BuffData.BuffAttributeInfo value = bS.buffData.BuffAttType[i];
							if(value.AddType == EUtil.BuffAddType.Constant)
							{
								tempHp += value.AddValue;
							}
						}								
						AddHeroSkillPoint(body, tempHp);
					}								
				}
				break;
			// Gaining any property expires every property-granting buff on the unit by setting its
			// counter to its limit; CheckRemoveBuff at the end removes them.
			case EUtil.BuffEffect.GetFireProperty:
			case EUtil.BuffEffect.GetWindProperty:
			case EUtil.BuffEffect.GetEarthProperty:
			case EUtil.BuffEffect.GetWaterProperty:
			case EUtil.BuffEffect.GetNoneProperty:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if(_s != null)
						{
							if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetFireProperty
								|| _s.buffData.BuffEffect == EUtil.BuffEffect.GetWindProperty
								|| _s.buffData.BuffEffect == EUtil.BuffEffect.GetEarthProperty
								|| _s.buffData.BuffEffect == EUtil.BuffEffect.GetWaterProperty
								|| _s.buffData.BuffEffect == EUtil.BuffEffect.GetNoneProperty )
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
				}
				break;
			// Each Tolerance buff expires the matching status already on the unit by setting its
			// counter to the limit.
			case EUtil.BuffEffect.Tolerance_Burn:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Burn )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
			case EUtil.BuffEffect.Tolerance_Chilled:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Chilled )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
			case EUtil.BuffEffect.Tolerance_Poisoned:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Poisoned )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
			case EUtil.BuffEffect.Tolerance_StaticCharge:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.StaticCharge )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
			case EUtil.BuffEffect.Tolerance_Bleeding:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Bleeding )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
			case EUtil.BuffEffect.Tolerance_HitImpact:
				{
					for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
					{
						BuffState _s = body.Stat.BuffStates[i];
						if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.HitImpact )
						{
							_s.TurnC = _s.buffData.TurnCnt;
						}
					}
				}
				break;
				
			// The remaining effects go through this chain; types not listed only log and still
			// advance bS's counter.
			default:
				{
					if(eType == EUtil.BuffEffect.Refine )
					{
						for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
						{
							BuffState _s = body.Stat.BuffStates[i];
							// Refine expires every turn-limited debuff except Immune_Buff.
							if( _s != null && _s.buffData.TurnCheck != EUtil.BuffCheckType.NONE && _s.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff && _s.buffData.BuffEffect != EUtil.BuffEffect.Immune_Buff)
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
					else if(eType == EUtil.BuffEffect.Purify )
					{
						// Purify expires every turn-limited state, whatever its kind.
						for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
						{
							BuffState _s = body.Stat.BuffStates[i];
							if( _s != null && _s.buffData.TurnCheck != EUtil.BuffCheckType.NONE)
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
					else if(eType == EUtil.BuffEffect.Wild )
					{
						// Wild expires every turn-limited buff except Immune_Debuff.
						for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
						{
							BuffState _s = body.Stat.BuffStates[i];
							if( _s != null && _s.buffData.TurnCheck != EUtil.BuffCheckType.NONE && _s.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff && _s.buffData.BuffEffect != EUtil.BuffEffect.Immune_Debuff)
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
					else if(eType == EUtil.BuffEffect.Burn)
					{
						// Burn and Chilled cancel each other: an incoming Burn expires an existing
						// Chilled, and the next branch does the reverse.
						for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
						{
							BuffState _s = body.Stat.BuffStates[i];
							if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Chilled )
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
					else if(eType == EUtil.BuffEffect.Chilled)
					{
						for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
						{
							BuffState _s = body.Stat.BuffStates[i];
							if( _s != null && _s.buffData.BuffEffect == EUtil.BuffEffect.Burn )
							{
								_s.TurnC = _s.buffData.TurnCnt;
							}
						}
					}
					else
					{
						Debug.Log("To do ActionBuffApply Buff : "+bS.buffData.BuffEffect);				
					}
				}
				break;
			}
			
			// bS's counter advances after its effect, whichever branch ran.
			bS.TurnC = bS.TurnC+1;
		}
		
		// 치유 방지 능력체크
		if(IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Heal))
		{
			// Tolerance_Heal cancels the heal from this action.
			plusHpValue = 0;
		}
		
		if(minusHpValue < 0 || plusHpValue > 0)
		{
			if(plusHpValue > 0)
			{
				// Heals are floored before applying: 12.7 becomes 12.
				plusHpValue = Mathf.Floor(plusHpValue);
				body.Cal.SetPlusHP(plusHpValue);
				if(!isDummyTest)
				{
					body.AddDamageText(EUtil.DamageType.Recovery, plusHpValue);
				}
			}
			
			if(minusHpValue < 0)
			{
				minusHpValue = Mathf.Floor(minusHpValue);
				body.Cal.BuffMinusHP(null, Mathf.Abs(minusHpValue));
				if(!isDummyTest)
				{
					body.AddDamageText(EUtil.DamageType.Common, minusHpValue);
				}
			}
		}

		// Removes every buff at its limit, including any expired by the effect above, and
		// refreshes icons unless this is a dummy test.
		CheckRemoveBuff(body, isDummyTest);
	}
	
	//복수의 칼날 적용파트
	public float BuffDamageUpDownApply(Body body)
	{
		// Returns 100 plus the first attribute of every DeathBlow on the unit: one DeathBlow of 30
		// gives 130; no body or no buffs gives 100.
		float CriUp = 100f; // 원래 풀뎀 체크
		if(body && body.Stat.BuffStates.Count > 0)
		{				
			for(int k=body.Stat.BuffStates.Count-1; k >= 0; k--)
			{
				BuffState _state = body.Stat.BuffStates[k];
				if(_state != null
				   && _state.buffData.BuffEffect  == EUtil.BuffEffect.DeathBlow)
				{
					CriUp = CriUp+_state.buffData.BuffAttType[0].AddValue;
				} 
				
				
			}
		}
		
		return CriUp;
	}
	
	/// <summary>
	/// Adds buff bonuses to an incoming hit. Every bonus is computed from the original damage and
	/// summed, never compounded. Example: damage 100 with defender FinalDamageDown PercentInc -20
	/// and attacker DefAll PercentInc -10 gives 100 - 20 - 10 = 70. Defender buffs are scanned
	/// first, then attacker buffs, and the adjusted damage is returned.
	/// </summary>
	public float BuffFinalDamage(float damage, Body defender, Body attacker)
	{
		float Dmg = damage;
		// iAfterCnt counts the defender's buffs and iBefareCnt its debuffs; Passive_Nor later
		// scales with iBefareCnt.
		int iAfterCnt = 0;
		int iBefareCnt = 0;
		if(defender && defender.Stat.BuffStates.Count > 0)
		{
			// Effective property of the defender, for the element damage reductions.
			EUtil.MobProperty mobProperty = GetMobBuffProperty(defender);
			for(int i=defender.Stat.BuffStates.Count-1; i >= 0 ; i--)
			{
				BuffState _state = defender.Stat.BuffStates[i];
				if(_state.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
				{
					iAfterCnt++;
				}
				else if(_state.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
				{
					iBefareCnt++;
				}
				if(_state != null
				)
				{
					bool check = false;
					// Effects that set check add all their attributes at the end of the pass; the
					// passive branches that add directly leave check false.
					if( _state.buffData.BuffEffect == EUtil.BuffEffect.FinalDamageDown )
					{
						check = true;
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Fire_ReduceDmg )
					{
						check = mobProperty == EUtil.MobProperty.Fire;
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Wind_ReduceDmg )
					{
						check = mobProperty == EUtil.MobProperty.Wind;
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Earth_ReduceDmg )
					{
						check = mobProperty == EUtil.MobProperty.Earth;
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Water_ReduceDmg )
					{
						check = mobProperty == EUtil.MobProperty.Water;
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Molebi  || _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Cattleya || _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_GhostCap)
					{
						// Picks the attacker's current attack or skill data by SkillMode; the
						// passives below test its two sub types.
						SkillData.SkillInfo skilldata = attacker.Stat.AttackData;
						if(attacker.SkillMode == EUtil.SkillModeType.None)
						{
							skilldata = attacker.Stat.AttackData;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill00)
						{
							skilldata = attacker.Stat.SkillData0;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill01)
						{
							skilldata = attacker.Stat.SkillData1;
						}
						
						if(_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Molebi)
						{
							if(skilldata.attackSubType1 == EUtil.AttackSubType.Throw || skilldata.attackSubType2 == EUtil.AttackSubType.Throw)
							{
								check = true;
							}
						}
						else if(_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Cattleya)
						{
							if(skilldata.attackSubType1 == EUtil.AttackSubType.Element || skilldata.attackSubType2 == EUtil.AttackSubType.Element)
							{
								check = true;
							}
						}
						else if(_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_GhostCap)
						{
							if(skilldata.attackSubType1 == EUtil.AttackSubType.Near || skilldata.attackSubType2 == EUtil.AttackSubType.Near)
							{
								check = true;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_TwoSwordsGiant)
					{
						// Defender-side status passives read attribute 1 when the attacker carries
						// the named status; the attacker-side versions further down read attribute
						// 0 and test the defender's status.
						if(IsHaveBuff(attacker, EUtil.BuffEffect.HitImpact))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[1];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}				
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_WolfRun)
					{
						if(IsHaveBuff(attacker, EUtil.BuffEffect.Bleeding))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[1];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_KnightRyo)
					{
						if(IsHaveBuff(attacker, EUtil.BuffEffect.Chilled))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[1];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Taurus)
					{
						if(IsHaveBuff(attacker, EUtil.BuffEffect.Burn))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[1];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_CastleRook)
					{
						if(IsHaveBuff(attacker, EUtil.BuffEffect.Poisoned))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[1];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_RushOgre)
					{
						SkillData.SkillInfo skilldata = new SkillData.SkillInfo(); 
						skilldata.Init();
						
						if(attacker.SkillMode == EUtil.SkillModeType.None)
						{
							skilldata = attacker.Stat.AttackData;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill00)
						{
							skilldata = attacker.Stat.SkillData0;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill01)
						{
							skilldata = attacker.Stat.SkillData1;
						}
						
						// RangeTarget attacks add the first attribute as a percent of damage,
						// whatever its AddType.
						if(skilldata.attackSubType1 == EUtil.AttackSubType.RangeTarget || skilldata.attackSubType2 == EUtil.AttackSubType.RangeTarget)
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							Dmg += (damage*ba.AddValue)/100f;
						}
					}
					else if(	_state.buffData.BuffEffect == EUtil.BuffEffect.DefHit || 
					           _state.buffData.BuffEffect == EUtil.BuffEffect.DefCut ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.DefThrow ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.DefNear ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.DefElement ||
					           
					           _state.buffData.BuffEffect == EUtil.BuffEffect.Marking_Hit || 
					           _state.buffData.BuffEffect == EUtil.BuffEffect.Marking_Cut ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.Marking_Throw ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.Marking_Near ||
					           _state.buffData.BuffEffect == EUtil.BuffEffect.Marking_Element
					           )
					{
						// Def* and Marking_* apply when the attack's sub type matches the named
						// kind; each pair shares one test.
						SkillData.SkillInfo skilldata = new SkillData.SkillInfo(); 
						skilldata.Init();
						
						if(attacker.SkillMode == EUtil.SkillModeType.None)
						{
							skilldata = attacker.Stat.AttackData;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill00)
						{
							skilldata = attacker.Stat.SkillData0;
						}
						else if(attacker.SkillMode == EUtil.SkillModeType.Skill01)
						{
							skilldata = attacker.Stat.SkillData1;
						}
						
						switch( _state.buffData.BuffEffect )
						{
						case EUtil.BuffEffect.DefHit:
						case EUtil.BuffEffect.Marking_Hit:
							check = skilldata.attackSubType1 == EUtil.AttackSubType.Hit || skilldata.attackSubType2 == EUtil.AttackSubType.Hit;
							break;
						case EUtil.BuffEffect.DefCut:
						case EUtil.BuffEffect.Marking_Cut:
							check = skilldata.attackSubType1 == EUtil.AttackSubType.Cut || skilldata.attackSubType2 == EUtil.AttackSubType.Cut;
							break;
						case EUtil.BuffEffect.DefThrow:
						case EUtil.BuffEffect.Marking_Throw:
							check = skilldata.attackSubType1 == EUtil.AttackSubType.Throw || skilldata.attackSubType2 == EUtil.AttackSubType.Throw;
							break;
						case EUtil.BuffEffect.DefNear:
						case EUtil.BuffEffect.Marking_Near:
							check = skilldata.attackSubType1 == EUtil.AttackSubType.Near || skilldata.attackSubType2 == EUtil.AttackSubType.Near;
							break;
						case EUtil.BuffEffect.DefElement:
						case EUtil.BuffEffect.Marking_Element:
							check = skilldata.attackSubType1 == EUtil.AttackSubType.Element || skilldata.attackSubType2 == EUtil.AttackSubType.Element;
							break;
						}
					}
					
					if(check)
					{
						// Constant adds its value; PercentInc adds that percent of the original
						// damage, e.g. 15 on 200 adds 30.
						for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
						{
							BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
							if(value.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg = Dmg + value.AddValue;
							}
							else if(value.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg = Dmg + (damage*value.AddValue)/100f;
							}
						}
					}
				}
			}
		}
		
		// Attacker-side buffs, mostly depending on the defender's statuses.
		if(attacker && attacker.Stat.BuffStates.Count > 0)
		{
			for(int i=attacker.Stat.BuffStates.Count-1; i >= 0 ; i--)
			{
				BuffState _state = attacker.Stat.BuffStates[i];
				if(_state != null
				)
				{
					bool check = false;
					if( _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Burn )
					{
						check = IsHaveBuff(defender, EUtil.BuffEffect.Burn);
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_StaticCharge )
					{
						check = IsHaveBuff(defender, EUtil.BuffEffect.StaticCharge);
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Poisoned )
					{
						check = IsHaveBuff(defender, EUtil.BuffEffect.Poisoned);
					}
					else if( _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Chilled )
					{
						check = IsHaveBuff(defender, EUtil.BuffEffect.Chilled);
					}
					else if(_state.buffData.BuffEffect == EUtil.BuffEffect.DefAll)
					{
						// DefAll applies to every hit.
						check = true;
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_TwoSwordsGiant)
					{
						if(IsHaveBuff(defender, EUtil.BuffEffect.HitImpact))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_WolfRun)
					{
						if(IsHaveBuff(defender, EUtil.BuffEffect.Bleeding))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}	
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_KnightRyo)
					{
						if(IsHaveBuff(defender, EUtil.BuffEffect.Chilled))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Taurus)
					{
						if(IsHaveBuff(defender, EUtil.BuffEffect.Burn))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_CastleRook)
					{
						if(IsHaveBuff(defender, EUtil.BuffEffect.Poisoned))
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg += ba.AddValue;
							}
							else if(ba.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Earthlock)
					{
						// Earthlock: against an Earth defender, attribute 0 is a chance in percent
						// and attribute 1 the bonus percent. Random.Range(0, 100) yields 0..99, so
						// a chance of 30 succeeds on 30 of the 100 values, and damage 200 with
						// bonus 50 then adds 100.
						EUtil.MobProperty mobProperty = GetMobBuffProperty(defender);
						
						if( mobProperty == EUtil.MobProperty.Earth )
						{
							BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
							if(ba.AddValue > UnityEngine.Random.Range(0, 100))
							{
								ba = ba = _state.buffData.BuffAttType[1];
								Dmg += (damage*ba.AddValue)/100f;
							}
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Nor)
					{
						// Grows with the defender's debuff count: damage 100, AddValue 5 and 3
						// debuffs add 15.
						BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
						Dmg += (damage*ba.AddValue*iBefareCnt)/100f;
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Cat)
					{
						if( IsHaveBuff(defender, EUtil.BuffEffect.Bleeding))
						{
							check = true;
						}
					}
					else if (_state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Crab)
					{
						int _checkCount = 0;
						if( IsHaveBuff(defender, EUtil.BuffEffect.Buff_DodDown))
						{
							_checkCount++;
						}
						else if( IsHaveBuff(defender, EUtil.BuffEffect.Buff_AccDown))
						{
							_checkCount++;
						}
						else if( IsHaveBuff(defender, EUtil.BuffEffect.AttackDown))
						{
							_checkCount++;
						}
						else if( IsHaveBuff(defender, EUtil.BuffEffect.DefenseDown))
						{
							_checkCount++;
						}
						else if( IsHaveBuff(defender, EUtil.BuffEffect.CriticalDown))
						{
							_checkCount++;
						}
						
						{
							// The first two attributes are each scaled by _checkCount, with the
							// same formula for either AddType.
							for(int j = 0; j < 2; j++)
							{
								BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
								if(value.AddType == EUtil.BuffAddType.Constant)
								{
									Dmg = Dmg + ((damage*value.AddValue*_checkCount)/100f);
								}
								else if(value.AddType == EUtil.BuffAddType.PercentInc)
								{
									Dmg = Dmg + ((damage*value.AddValue*_checkCount)/100f);
								}
							}
						}
					}
					else if(	_state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Marking_Hit || 
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Marking_Cut ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Marking_Throw ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Marking_Near ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Marking_Element ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_AttackDown ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_DefenseDown ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_DodgeDown ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_CritDwon ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_AccuracyDown ||
					        _state.buffData.BuffEffect == EUtil.BuffEffect.Utilize_Bleeding)
					{
						// Each Utilize_* applies when the defender carries the matching status.
						switch( _state.buffData.BuffEffect )
						{
						case EUtil.BuffEffect.Utilize_Marking_Hit:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Marking_Hit);
							break;
						case EUtil.BuffEffect.Utilize_Marking_Cut:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Marking_Cut);
							break;
						case EUtil.BuffEffect.Utilize_Marking_Throw:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Marking_Throw);
							break;
						case EUtil.BuffEffect.Utilize_Marking_Near:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Marking_Near);
							break;
						case EUtil.BuffEffect.Utilize_Marking_Element:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Marking_Element);
							break;
						case EUtil.BuffEffect.Utilize_DodgeDown:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Buff_DodDown);
							break;
						case EUtil.BuffEffect.Utilize_AccuracyDown:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Buff_AccDown);
							break;
						case EUtil.BuffEffect.Utilize_Bleeding:
							check = IsHaveBuff(defender, EUtil.BuffEffect.Bleeding);
							break;
						case EUtil.BuffEffect.Utilize_AttackDown:
							check = IsHaveBuff(defender, EUtil.BuffEffect.AttackDown);
							break;
						case EUtil.BuffEffect.Utilize_DefenseDown:
							check = IsHaveBuff(defender, EUtil.BuffEffect.DefenseDown);
							break;
						case EUtil.BuffEffect.Utilize_CritDwon:
							check = IsHaveBuff(defender, EUtil.BuffEffect.CriticalDown);
							break;
						}
					}
					
					if(check)
					{
						for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
						{
							BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
							if(value.AddType == EUtil.BuffAddType.Constant)
							{
								Dmg = Dmg + value.AddValue;
							}
							else if(value.AddType == EUtil.BuffAddType.PercentInc)
							{
								Dmg = Dmg + (damage*value.AddValue)/100f;
							}
						}
					}
				}
			}
		}
		return Dmg;
	}
	

	
	/// <summary>
	/// Returns only the attack bonus from the attacker's buffs, starting at 0 rather than at
	/// damage; callers add it themselves.
	/// </summary>
	public float GetDamageBuffApply(float damage, Body attacker, Body defender, EUtil.SkillModeType eSkillNum) 
	{
		float Dmg = 0;
		for(int i=attacker.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = attacker.Stat.BuffStates[i];
			if(_state != null)
			{
				// AttackUp and AttackDown sum all attributes: Constant adds flat, PercentInc a
				// percent of damage.
				if( _state.buffData.BuffEffect  == EUtil.BuffEffect.AttackUp 
				   || _state.buffData.BuffEffect  == EUtil.BuffEffect.AttackDown )
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Dmg = Dmg + value.AddValue;
						}
						else if(value.AddType == EUtil.BuffAddType.PercentInc)
						{
							Dmg = Dmg + (damage*value.AddValue)/100f;
						}
					}
				}
				else if(_state.buffData.BuffEffect == EUtil.BuffEffect.Poisoned)
				{
					// Poisoned changes attack through its second attribute.
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[1];
					if(value.AddType == EUtil.BuffAddType.Constant)
					{
						Dmg = Dmg + value.AddValue;
					}
					else if(value.AddType == EUtil.BuffAddType.PercentInc)
					{
						Dmg = Dmg + (damage*value.AddValue)/100f;
					}
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_HalloweenArcher )
				{
					// HP tiers: a ratio of 100 or more gives 50%, 90 gives 40, 80 gives 30, 70
					// gives 20, 60 gives 10 and below 60 nothing. Example: ratio 85 gives 30%, so
					// damage 200 adds 60.
					float ratio = attacker.Stat.HP / attacker.Stat.MaxHP * 100f;
					float percent = 0f;
					if( ratio >= 100f )
						percent = 50f;
					else if( ratio >= 90f )
						percent = 40f;
					else if( ratio >= 80f )
						percent = 30f;
					else if( ratio >= 70f )
						percent = 20f;
					else if( ratio >= 60f )
						percent = 10f;
					Dmg += damage*percent/100f;
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_BlackCommander )
				{
					// Counts the attacker's own debuffs of the listed kinds; that count scales the
					// first attribute as a percent of damage.
					int _checkCount = 0;
					if( IsHaveBuff(attacker, EUtil.BuffEffect.Buff_DodDown))
					{
						_checkCount++;
					}
					else if( IsHaveBuff(attacker, EUtil.BuffEffect.Buff_AccDown))
					{
						_checkCount++;
					}
					else if( IsHaveBuff(attacker, EUtil.BuffEffect.AttackDown))
					{
						_checkCount++;
					}
					else if( IsHaveBuff(attacker, EUtil.BuffEffect.DefenseDown))
					{
						_checkCount++;
					}
					else if( IsHaveBuff(attacker, EUtil.BuffEffect.CriticalDown))
					{
						_checkCount++;
					}
					
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Dmg = Dmg + ((damage*value.AddValue*_checkCount)/100f);
						}
						else if(value.AddType == EUtil.BuffAddType.PercentInc)
						{
							Dmg = Dmg + ((damage*value.AddValue*_checkCount)/100f);
						}
					}
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_SoulEagle )
				{
					// Applies only while the attacker has IsAversion set.
					if(attacker.IsAversion)
					{
						BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
						Dmg += (damage*ba.AddValue)/100f;
					}
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Valkyrie )
				{
					// Needs at least three living, non-dying units on the attacker's own side,
					// itself included; the bonus is added once, when the third is found.
					bool selfCheck = attacker.Hero;
					int _checkCount = 0;
					List<Body> _list = !selfCheck ? _NowBattleEnemyList : _heroList;
					for(int k = 0 ; k < _list.Count ; k++)
					{
						Body _temp = _list[k];
						if(_temp != null && !_temp.IsDie && !_temp.IsBeforeDie)
						{
							_checkCount++;
							if(_checkCount >= 3)
							{
								BuffData.BuffAttributeInfo ba = _state.buffData.BuffAttType[0];
								if(ba.AddType == EUtil.BuffAddType.Constant)
								{
									Dmg += ba.AddValue;
								}
								else if(ba.AddType == EUtil.BuffAddType.PercentInc)
								{
									Dmg += ((damage*ba.AddValue)/100f);
								}
								break;
							}
						}
					}
				}
			}
		}
		
		return Dmg;
	}
	
	/// <summary>
	/// Returns fValue plus Accumulated bonuses that grow with the side's turn count. A buff counts
	/// when its first attribute targets abt and its target filter matches the unit; attribute 1
	/// caps the turns used.
	/// </summary>
	public float GetAccumulated(Body body, float fValue, EUtil.AttributeType abt)
	{
		// Heroes use CountMyTurn, enemies CountEnemyTurn.
		int iTurn = !body.Hero ? SingletonMono<Managers>.I.Battle.CountEnemyTurn : SingletonMono<Managers>.I.Battle.CountMyTurn;
		float Dmg = fValue;
		
		EUtil.MobProperty mobProperty = GetMobBuffProperty(body);
		
		for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				bool check = false;
				EUtil.BuffEffect eType = _state.buffData.BuffEffect;
				switch(eType)
				{
				case EUtil.BuffEffect.Accumulated:
						BuffData.BuffTargetInfo s = _state.buffData.BuffTargetInfo[0];
					if( _state.buffData.BuffAttType[0].AttrType == abt )
					{
						if( s.Property == EUtil.MobProperty.None || mobProperty == s.Property )
						{
							if( s.MainType == EUtil.MobMainType.None || body.Stat.MyData.eMainType == s.MainType )
							{
								if( s.SubType == EUtil.MobSubType.None || body.Stat.MyData.eSubType == s.SubType )
								{
									check = true;
								}
							}
						}
					}
					break;
				}
				
				if(check)
				{
					BuffData.BuffAttributeInfo value0 = _state.buffData.BuffAttType[0];
					BuffData.BuffAttributeInfo value1 = _state.buffData.BuffAttType[1];
					// Cap: with 5 turns and attribute 1 equal to 3, 3 turns are used. The lowered
					// count carries over to later Accumulated buffs in this loop.
					if(iTurn > value1.AddValue)
					{
						iTurn = (int)value1.AddValue;
					}
					if(value0.AddType == EUtil.BuffAddType.Constant)
					{
						Dmg = Dmg + (value0.AddValue*iTurn);
					}
					else if(value0.AddType == EUtil.BuffAddType.PercentInc)
					{
						// PercentInc grows per turn: fValue 200, 3 turns and 10 add 60, so 260 is
						// returned.
						Dmg = Dmg + ((fValue*iTurn*value0.AddValue)/100f);
					}
				}		
			}
		}
		
		return Dmg;
	}
	
	/// <summary>
	/// Returns only the defense bonus, starting at 0; callers add it to the base value.
	/// </summary>
	public float GetDefenseBuffApply(float defense, Body body)
	{
		float Dmg = 0;
		for(int i=body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if( _state.buffData.BuffEffect == EUtil.BuffEffect.DefenseUp 
				   || _state.buffData.BuffEffect == EUtil.BuffEffect.DefenseDown )
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Dmg = Dmg + value.AddValue;
						}
						else if(value.AddType == EUtil.BuffAddType.PercentInc)
						{
							Dmg = Dmg + (defense*value.AddValue)/100f;
						}
					}
				}
				else if(_state.buffData.BuffEffect == EUtil.BuffEffect.Burn)
				{
					// Burn changes defense through its second attribute.
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[1];
					if(value.AddType == EUtil.BuffAddType.Constant)
					{
						Dmg = Dmg + value.AddValue;
					}
					else if(value.AddType == EUtil.BuffAddType.PercentInc)
					{
						Dmg = Dmg + (defense*value.AddValue)/100f;
					}
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Golem ||  _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_Pumpkin)
				{
					// Golem and Pumpkin passives add their percent only while the unit is
					// defending.
					if(body.IsDefense)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
						Dmg += (defense*value.AddValue)/100f;
					}
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_CrazyBeholder )
				{
					// Scales with the unit's own debuff count: defense 100, AddValue 5 and 2
					// debuffs add 10.
					int _checkCount = 0;
					for(int k=body.Stat.BuffStates.Count-1; k >= 0 ; k--)
					{
						BuffState _tempBuff = body.Stat.BuffStates[k];
						if(_tempBuff != null)
						{
							if(_tempBuff.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
							{
								_checkCount++;
							}
						}
					}
					
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
					Dmg += (defense*value.AddValue*_checkCount)/100f;
				}
				else if ( _state.buffData.BuffEffect == EUtil.BuffEffect.Passive_FireBerserker )
				{
					// Attribute 0 is an HP threshold in percent; at or below it, a PercentInc
					// attribute 1 adds that percent of defense. Example: a ratio of 30 against a
					// threshold of 40 qualifies.
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
					float percent = (float)value.AddValue;
					float ratio = body.Stat.HP / body.Stat.MaxHP * 100f;
					if( ratio <= percent )
					{
						value = _state.buffData.BuffAttType[1];
						if(value.AddType == EUtil.BuffAddType.PercentInc)
						{
							Dmg += (defense*value.AddValue)/100f;
						}
					}
				}
			}
		}
		
		return Dmg;
	}
	
	/// <summary>
	/// Adds a flat AllKillGoldEarningUp and a Passive_Scavenger percent of the base gold; both buff
	/// values are truncated to int first, and the percent uses integer division. Example: gold 150
	/// and Scavenger 20 add 150 × 20 / 100 = 30.
	/// </summary>
	public int GetKillGoldBuffApply(int gold, Body attacker)
	{
		int _fValue = gold;
		_fValue += (int)SingletonMono<Managers>.I.Mob.GetAddValueBuff( attacker, EUtil.BuffEffect.AllKillGoldEarningUp );
		_fValue += gold * (int)SingletonMono<Managers>.I.Mob.GetAddValueBuff( attacker, EUtil.BuffEffect.Passive_Scavenger ) / 100;
		return _fValue;
	}


	/// <summary>
	/// Sums Constant attributes of the critical chance buffs; PercentInc entries add nothing.
	/// StaticCharge contributes through its second attribute.
	/// </summary>
	public float GetCriticalPercentBuffApply(Body body)
	{
		float Cri = 0;
		for(int i= body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if( _state.buffData.BuffEffect == EUtil.BuffEffect.CriticalUp || 
				   _state.buffData.BuffEffect == EUtil.BuffEffect.CriticalDown || 
				   _state.buffData.BuffEffect == EUtil.BuffEffect.CritUp_Per)
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Cri = Cri + value.AddValue;
						}
					}
				}
				else if(_state.buffData.BuffEffect == EUtil.BuffEffect.StaticCharge)
				{
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[1];
					if(value.AddType == EUtil.BuffAddType.Constant)
					{
						Cri = Cri + value.AddValue;
					}
				}
			}
		}
		return Cri;
	}
	/// <summary>
	/// Sums Constant attributes of CritDmgUp_Per only.
	/// </summary>
	public float GetCriticalDamageBuffApply(Body body)
	{
		float Cri = 0;
		for(int i=body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if( _state.buffData.BuffEffect == EUtil.BuffEffect.CritDmgUp_Per)
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Cri = Cri + value.AddValue;
						}
					}
				}
			}
		}
		return Cri;
	}
	
	/// <summary>
	/// Sums Constant attributes of CritResUp_Per only.
	/// </summary>
	public float GetCriticalResistBuffApply(Body body)
	{
		float Cri = 0;
		for(int i=body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if( _state.buffData.BuffEffect == EUtil.BuffEffect.CritResUp_Per)
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Cri = Cri + value.AddValue;
						}
					}
				}
			}
		}
		
		return Cri;
	}
	
	/// <summary>
	/// Chilled contributes its second attribute, and Sleep, Buff_DodUp and Buff_DodDown their
	/// first, each only when Constant.
	/// </summary>
	public float GetAvoidBuffApply(Body body)
	{
		float Avoid = 0;
		for(int i=body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if(_state.buffData.BuffEffect  == EUtil.BuffEffect.Chilled)
				{
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[1];
					if(value.AddType == EUtil.BuffAddType.Constant)
					{
						Avoid = Avoid + value.AddValue;
					}
				}
				else if( _state.buffData.BuffEffect  == EUtil.BuffEffect.Sleep 
				        || _state.buffData.BuffEffect  == EUtil.BuffEffect.Buff_DodUp 
				        || _state.buffData.BuffEffect  == EUtil.BuffEffect.Buff_DodDown )
				{
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
					if(value.AddType == EUtil.BuffAddType.Constant)
					{
						Avoid = Avoid + value.AddValue;
					}
				}
				else if ( _state.buffData.BuffEffect  == EUtil.BuffEffect.Passive_Angelus)
				{
					// Scales with how many players of the unit's side have died: heroes use
					// MyPlayerDieCnt, enemies use EnemyPlayerDieCnt except in dungeons, where the
					// count stays 0. AddType is not checked.
					int playerDieCount = 0;
					if( body.Hero )
					{
						playerDieCount = SingletonMono<Managers>.I.Battle.MyPlayerDieCnt;
					}
					else if( SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Dungeon )
					{
						playerDieCount = SingletonMono<Managers>.I.Battle.EnemyPlayerDieCnt;
					}
					BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[0];
						Avoid = Avoid + value.AddValue*playerDieCount;
				}				
			}
		}
		return Avoid;
	}
	
	/// <summary>
	/// Sums Constant attributes of the accuracy up and down buffs.
	/// </summary>
	public float GetAccuracyBuffApply(Body body)
	{
		float Acc = 0;
		for(int i=body.Stat.BuffStates.Count-1; i >= 0 ; i--)
		{
			BuffState _state = body.Stat.BuffStates[i];
			if(_state != null)
			{
				if( _state.buffData.BuffEffect  == EUtil.BuffEffect.Buff_AccDown || _state.buffData.BuffEffect == EUtil.BuffEffect.Buff_AccUp )
				{
					for(int j = 0; j < _state.buffData.BuffAttType.Length; j++)
					{
						BuffData.BuffAttributeInfo value = _state.buffData.BuffAttType[j];
						if(value.AddType == EUtil.BuffAddType.Constant)
						{
							Acc = Acc + value.AddValue;
						}
					}
				}
			}
		}
		
		return Acc;
	}
	

	
	/// <summary>
	/// A bleeding unit takes reflection damage when hit: the absolute value of Bleeding's second
	/// attribute goes to its own Cal.ReflectionDamage.
	/// </summary>
	public void AttackedBuffApply(Body body, bool isDummyTest = false)
	{
		if( IsHaveBuff(body, EUtil.BuffEffect.Bleeding) )
		{
			float fValue = GetAddValueBuff( body, EUtil.BuffEffect.Bleeding, 1 );
			fValue = Mathf.Abs(fValue);
			body.Cal.ReflectionDamage(body, fValue, isDummyTest);
		}
	}
	
	/// <summary>
	/// Value of attribute ValueIndex of the last matching buff in BuffStates, found by scanning
	/// from the end; 0 when the unit is null or lacks the buff.
	/// </summary>
	public float GetAddValueBuff(Body body, EUtil.BuffEffect buffType, int ValueIndex = 0)
	{
		if(body)
		{
			for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
			{
				BuffState _s = body.Stat.BuffStates[i];
				if( _s != null && _s.buffData.BuffEffect  == buffType )
				{
					return _s.buffData.BuffAttType[ValueIndex].AddValue;
				}
			}
		}
		return 0;
	}
	

	/// <summary>
	/// True when the defender ignores this hit entirely. GradeDamageInvalidity blocks attackers
	/// rated two or more above it, e.g. rating 5 against 3; PerfectShield blocks every hit; the
	/// Tolerance buffs block attacks whose sub type matches.
	/// </summary>
	public bool BuffDisableDamage(Body defender, Body attacker, EUtil.SkillModeType eSkillNum)
	{
		if(defender && defender.Stat.BuffStates.Count > 0)
		{
			for(int j=defender.Stat.BuffStates.Count-1; j >= 0; j--)
			{
				BuffState _state = defender.Stat.BuffStates[j];
				if(_state != null)
				{
					if( _state.buffData.BuffEffect  == EUtil.BuffEffect.GradeDamageInvalidity )
					{
						if(attacker != null)
						{
							MobData.MobInfo mt = attacker.Stat.MyData;
							if(mt.Rating - defender.Stat.MyData.Rating >= 2)
							{
								return true;
							}
						}
					}
					if( _state.buffData.BuffEffect  == EUtil.BuffEffect.PerfectShield )
					{
						return true;
					}
					{
						if( _state.buffData.BuffEffect  == EUtil.BuffEffect.Tolerance_Hit 
						   || _state.buffData.BuffEffect  == EUtil.BuffEffect.Tolerance_Cut
						   || _state.buffData.BuffEffect  == EUtil.BuffEffect.Tolerance_Throw
						   || _state.buffData.BuffEffect  == EUtil.BuffEffect.Tolerance_Near
						   || _state.buffData.BuffEffect  == EUtil.BuffEffect.Tolerance_Element)
						{
							SkillData.SkillInfo skilldata = new SkillData.SkillInfo(); 
							skilldata.Init();
							
							// The attack data follows the eSkillNum passed in, not
							// attacker.SkillMode.
							if(eSkillNum == EUtil.SkillModeType.None)
							{
								skilldata = attacker.Stat.AttackData;
							}
							else if(eSkillNum == EUtil.SkillModeType.Skill00)
							{
								skilldata = attacker.Stat.SkillData0;
							}
							else if(eSkillNum == EUtil.SkillModeType.Skill01)
							{
								skilldata = attacker.Stat.SkillData1;
							}
							
							bool check = false;
							
							switch( _state.buffData.BuffEffect )
							{
							case EUtil.BuffEffect.Tolerance_Hit:
								check = skilldata.attackSubType1 == EUtil.AttackSubType.Hit || skilldata.attackSubType2 == EUtil.AttackSubType.Hit;
								break;
							case EUtil.BuffEffect.Tolerance_Cut:
								check = skilldata.attackSubType1 == EUtil.AttackSubType.Cut || skilldata.attackSubType2 == EUtil.AttackSubType.Cut;
								break;
							case EUtil.BuffEffect.Tolerance_Throw:
								check = skilldata.attackSubType1 == EUtil.AttackSubType.Throw || skilldata.attackSubType2 == EUtil.AttackSubType.Throw;
								break;
							case EUtil.BuffEffect.Tolerance_Near:
								check = skilldata.attackSubType1 == EUtil.AttackSubType.Near || skilldata.attackSubType2 == EUtil.AttackSubType.Near;
								break;
							case EUtil.BuffEffect.Tolerance_Element:
								check = skilldata.attackSubType1 == EUtil.AttackSubType.Element || skilldata.attackSubType2 == EUtil.AttackSubType.Element;
								break;
							}

							if(check)
								{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	// BossRaid 면역처리 버프
	public bool IsImmunityBuffCheck(Body body, BuffData.BuffInfo buff)
	{
		// true means the incoming buff is ignored. Bosses first reject the listed control and MP
		// effects.
		if(body.IsBoss)
		{
			if( buff.BuffEffect == EUtil.BuffEffect.EasyTatget_S 
			   || buff.BuffEffect == EUtil.BuffEffect.EasyTatget_M 
			   || buff.BuffEffect == EUtil.BuffEffect.Sticky 
			   || buff.BuffEffect == EUtil.BuffEffect.RestrictNear 
			   || buff.BuffEffect == EUtil.BuffEffect.Handcuffs 
			   || buff.BuffEffect == EUtil.BuffEffect.Silence 
			   || buff.BuffEffect == EUtil.BuffEffect.Lethargy 
			   || buff.BuffEffect == EUtil.BuffEffect.Sleep 
			   || buff.BuffEffect == EUtil.BuffEffect.Fainting  
			   || buff.BuffEffect == EUtil.BuffEffect.MPHalf  
			   || buff.BuffEffect == EUtil.BuffEffect.MPBurn  )
			{
				return true;	//무시
			}
		}
		
		// Purify, Refine and Wild are never blocked by any later rule.
		if( buff.BuffEffect == EUtil.BuffEffect.Purify  
		   || buff.BuffEffect == EUtil.BuffEffect.Refine  
		   || buff.BuffEffect == EUtil.BuffEffect.Wild  )
		{
			return false;
		}
		
		// Debuffs are blocked by Tolerance_Debuff or Immune_Debuff, and buffs below by
		// Tolerance_Buff or Immune_Buff.
		if(buff.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
		{
			//내성체크
			if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Debuff)
			   || IsHaveBuff(body, EUtil.BuffEffect.Immune_Debuff))
			{
				return true;
			}
		}
		
		if(buff.BuffEffectKind == EUtil.BuffEffectKind.Buff)
		{
			//내성체크
			if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Buff)
			   || IsHaveBuff(body, EUtil.BuffEffect.Immune_Buff))
			{
				return true;
			}
		}
		
		// Specific passives and tolerances block specific statuses; the first rule that matches
		// returns true.
		if( IsHaveBuff(body, EUtil.BuffEffect.Passive_Stealbi) )
		{
			if( buff.BuffEffect == EUtil.BuffEffect.Burn
			   || buff.BuffEffect == EUtil.BuffEffect.Chilled )
			{
				return true;
			}
		}
		
		if( IsHaveBuff(body, EUtil.BuffEffect.Passive_Stump) )
		{
			if( buff.BuffEffect == EUtil.BuffEffect.Bleeding )
			{
				return true;
			}
		}
		
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Burn)
		   && buff.BuffEffect == EUtil.BuffEffect.Burn )
		{
			return true;
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Chilled)
		   && buff.BuffEffect == EUtil.BuffEffect.Chilled )
		{
			return true;
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Poisoned)
		   && buff.BuffEffect == EUtil.BuffEffect.Poisoned )
		{
			return true;
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_StaticCharge)
		   && buff.BuffEffect == EUtil.BuffEffect.StaticCharge )
		{
			return true;
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Bleeding)
		   && buff.BuffEffect == EUtil.BuffEffect.Bleeding )
		{
			return true;
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_HitImpact)
		   && buff.BuffEffect == EUtil.BuffEffect.HitImpact )
		{
			return true;
		}
		
		if( IsHaveBuff(body, EUtil.BuffEffect.Passive_SporeMon)
		   && buff.BuffEffect == EUtil.BuffEffect.Poisoned )
		{
			return true;
		}
		// Sleep tolerance covers Sleep and Lethargy; fainting tolerance also covers Fainting.
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Sleep) )
		{
			if( buff.BuffEffect == EUtil.BuffEffect.Sleep
			   || buff.BuffEffect == EUtil.BuffEffect.Lethargy )
			{
				return true;
			}
		}
		if( IsHaveBuff(body, EUtil.BuffEffect.Tolerance_Fainting) )
		{
			if( buff.BuffEffect == EUtil.BuffEffect.Sleep
			   || buff.BuffEffect == EUtil.BuffEffect.Lethargy
			   || buff.BuffEffect == EUtil.BuffEffect.Fainting )
			{
				return true;
			}
		}
		
		// GiantLizard blocks bleeding and every marking; only units without it get the Beholder
		// chance below.
		if( IsHaveBuff(body, EUtil.BuffEffect.Passive_GiantLizard) )
		{
			if(buff.BuffEffect == EUtil.BuffEffect.Bleeding
			   || buff.BuffEffect == EUtil.BuffEffect.Marking_Hit
			   || buff.BuffEffect == EUtil.BuffEffect.Marking_Cut
			   || buff.BuffEffect == EUtil.BuffEffect.Marking_Throw
			   || buff.BuffEffect == EUtil.BuffEffect.Marking_Near
			   || buff.BuffEffect == EUtil.BuffEffect.Marking_Element
			   )
			{
				return true;
			}
		}
		else
		{
			if(buff.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
			{
				if( IsHaveBuff(body, EUtil.BuffEffect.Passive_Beholder) )
				{
					BuffData.BuffAttributeInfo value = buff.BuffAttType[0];
					// Random.Range(0, 100) yields 0..99, so an AddValue of 25 ignores the debuff
					// on 25 of the 100 rolls.
					if( UnityEngine.Random.Range(0, 100) < value.AddValue )
					{
						return true;//무시
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Heals the attacker by percents of its MaxHP: each Bloodsucking adds its first attribute,
	/// e.g. 5 on MaxHP 800 adds 40, and Passive_IceSpear adds its share only on normal attacks by a
	/// unit with a real deck and team that passes CFunc.CheckNotSameTemMobMainTypeInTeam. SetPlusHP
	/// is called even when the total is 0.
	/// </summary>
	public void ApplyBloodysuckingBuff(Body attacker)
	{
		float hp = 0;
		for(int i = attacker.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
		{
			BuffState _s = attacker.Stat.BuffStates[i];
			if( _s != null )
			{
				switch( _s.buffData.BuffEffect  )
				{
				case EUtil.BuffEffect.Bloodsucking:
				{
					BuffData.BuffAttributeInfo value = _s.buffData.BuffAttType[0];
					hp += attacker.Stat.MaxHP*value.AddValue/100f;
				}
					break;
				case EUtil.BuffEffect.Passive_IceSpear:
					if( attacker.SkillMode == EUtil.SkillModeType.None 
					   && attacker.MyDeck != -1 && attacker.MyTeam != -1
					   && CFunc.CheckNotSameTemMobMainTypeInTeam(attacker.MyDeck,attacker.MyTeam, attacker.Hero) )
					{
						BuffData.BuffAttributeInfo value = _s.buffData.BuffAttType[0];
						hp += attacker.Stat.MaxHP*value.AddValue/100f;
					}
					break;
				}
			}
		}
		
		attacker.Cal.SetPlusHP(hp);
	}
	
	/// <summary>
	/// Removes only the last buff with the given effect, then tells the Body to drop one instance
	/// of its icon; a dummy test removes it without touching the icon.
	/// </summary>
	public void RemoveBuff(Body body, EUtil.BuffEffect effect, bool isDummyTest)
	{
		for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
		{
			BuffState _s = body.Stat.BuffStates[i];
			if( _s != null && _s.buffData.BuffEffect  == effect )
			{
				// Single-entry map: the removed buff's image index with count 1.
				IDictionary<int, int> dActiveBuff = new SortedDictionary<int, int>();
				body.Stat.BuffStates.Remove(_s);
				if(isDummyTest)
				{
					break;
				}
				dActiveBuff.Add(_s.buffData.ImageIndex, 1);
				body.DeleteBuffEffect(dActiveBuff);
				dActiveBuff.Clear();
				dActiveBuff = null;
				break;
			}
		}
	}
	
	/// <summary>
	/// Tests a unit for a buff effect; a null or destroyed body gives false.
	/// </summary>
	public bool IsHaveBuff(Body body, EUtil.BuffEffect buffEffect)
	{
		if(body)
		{
			for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
			{
				BuffState _s = body.Stat.BuffStates[i];
				if( _s != null && _s.buffData.BuffEffect  == buffEffect )
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The latest property-granting buff in BuffStates decides the effective property, with
	/// GetNoneProperty giving Free; without one the unit's table property is returned.
	/// </summary>
	public EUtil.MobProperty GetMobBuffProperty(Body body)
	{
		for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i-- )
		{
			BuffState _s = body.Stat.BuffStates[i];
			if( _s != null )
			{
				if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetFireProperty )
				{
					return EUtil.MobProperty.Fire;
				}
				else if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetWindProperty )
				{
					return EUtil.MobProperty.Wind;
				}
				else if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetEarthProperty )
				{
					return EUtil.MobProperty.Earth;
				}
				else if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetWaterProperty )
				{
					return EUtil.MobProperty.Water;
				}
				else if( _s.buffData.BuffEffect == EUtil.BuffEffect.GetNoneProperty )
				{
					return EUtil.MobProperty.Free;
				}
			}
		}
		
		return body.Stat.MyData.eProperty;
	}


	/// <summary>
	/// Removes every turn-limited buff whose counter reached its limit, then sends the Body a count
	/// of the remaining buffs per image index for its icons. Example: two buffs with image 7 and
	/// one with image 3 send {3:1, 7:2}. A dummy test stops after the removal.
	/// </summary>
	private void CheckRemoveBuff(Body body , bool isDummyTest)
	{
		if(body)
		{
			IDictionary<int, int> dActiveBuff = new SortedDictionary<int, int>();
			// Backward loop, so removing an entry does not skip the next one.
			for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
			{
				BuffState _s = body.Stat.BuffStates[i];
				if( _s != null && _s.buffData.TurnCheck != EUtil.BuffCheckType.NONE && _s.TurnC >= _s.buffData.TurnCnt )
				{
					body.Stat.BuffStates.Remove(_s);
				}
			}

			if(isDummyTest)
			{
				return;
			}
			// 중복 count
			for(int i = body.Stat.BuffStates.Count-1 ; i >= 0 ; i--)
			{
				BuffState _s = body.Stat.BuffStates[i];
				if(dActiveBuff.ContainsKey(_s.buffData.ImageIndex))
				{
					dActiveBuff[_s.buffData.ImageIndex]++;
				}
				else
				{
					dActiveBuff.Add(_s.buffData.ImageIndex, 1);
				}
			}
			
			body.DeleteBuffEffect(dActiveBuff);
			dActiveBuff.Clear();
			dActiveBuff = null;
		}
	}

	/// <summary>
	/// Prepares the next tournament or PvP round: BattleReady mode, the team for the current round
	/// is spawned, change buttons reset, heroes deactivated, the HUD battle view hidden, the
	/// starting side chosen and both turn counts zeroed.
	/// </summary>
	public void TournamentGameReSetting()
	{
		CFunc.eGameMode = EUtil.GameMode.BattleReady;
		
		// The list is cleared without deleting the previous round's hero bodies.
		_heroList.Clear();
		// Rounds cycle 0, 1, 2: a round value of 3 becomes 0. The round value is also the team
		// index spawned.
		if(SingletonMono<Managers>.I.Battle.CurrnetRound > 2)
		{
			SingletonMono<Managers>.I.Battle.CurrnetRound = 0;
		}
		SingletonMono<Managers>.I.Mob.MyMonsterSetting (CFunc.GetOption().BattleDeck, SingletonMono<Managers>.I.Battle.CurrnetRound);
		SingletonMono<Managers>.I.Mob.ResetHeros ();
		SingletonMono<Managers>.I.Mob.HeroNotVisible ();
		
		CFunc.GetHUDC().SetBattleVisible(false);

		// Pvp and GuildBattle alternate the starting side every round; other types always start
		// with the heroes.
		if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
		{
			SingletonMono<Managers>.I.Battle.IsNextRoundStartHero = !SingletonMono<Managers>.I.Battle.IsNextRoundStartHero;
			SingletonMono<Managers>.I.Battle.IsHeroTurnCheck = SingletonMono<Managers>.I.Battle.IsNextRoundStartHero;
		}
		else
		{
			SingletonMono<Managers>.I.Battle.IsHeroTurnCheck = true;
		}
		SingletonMono<Managers>.I.Battle.CountMyTurn = 0;
		SingletonMono<Managers>.I.Battle.CountEnemyTurn = 0;
	}
	
	/// <summary>
	/// Adds value to a living, non-dying unit's skill points and clamps them to 0 below and to the
	/// MP cost of its highest skill above. Example: two skills with SkillData1.MPConsume 5, points
	/// 4 plus 3 become 5; points 1 minus 3 become 0. Units with other skill counts have no upper
	/// cap.
	/// </summary>
	public void AddHeroSkillPoint(Body body, float value)
	{
		if(body != null)
		{
			if(body != null && !body.IsDie && !body.IsBeforeDie)
			{
				body.Stat.SkillPoint = body.Stat.SkillPoint + value;
				if(body.Stat.SkillPoint < 0)
				{
					body.Stat.SkillPoint = 0;
				}
				else
				{
					MobData.MobInfo mobInfo = body.Stat.MyData;
					if(mobInfo.SkillTotalCnt == 1)
					{
						if(body.Stat.SkillPoint >= body.Stat.SkillData0.MPConsume)
						{
							body.Stat.SkillPoint = body.Stat.SkillData0.MPConsume;
						}
					}
					else if(body.Stat.MyData.SkillTotalCnt == 2)
					{
						if(body.Stat.SkillPoint >= body.Stat.SkillData1.MPConsume)
						{
							body.Stat.SkillPoint = body.Stat.SkillData1.MPConsume;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Snapshots the total MaxHP of both sides into TotalEnemyHp and TotalHeroHp.
	/// </summary>
	public void TotalMobHpSetting()
	{
		_totalEnemyHp = CurrentMobTotalMaxHp(false);
		_totalHeroHp = CurrentMobTotalMaxHp(true);
	}
	
	/// <summary>
	/// Sum of MaxHP over one side; an empty side gives 0.
	/// </summary>
	public float CurrentMobTotalMaxHp(bool isHero)
	{
		List<Body> _temp = !isHero ? _NowBattleEnemyList : _heroList;
		float Hp = 0;
		
		for(int i=0; i < _temp.Count; i++)
		{
			Hp += _temp[i].Stat.MaxHP;
		}
		return Hp;
	}	
	
	/// <summary>
	/// Sum of current HP over one side.
	/// </summary>
	public float CurrentMobTotalHp(bool isHero)
	{
		List<Body> _temp = !isHero ? _NowBattleEnemyList : _heroList;
		float Hp = 0;
		
		for(int i=0; i < _temp.Count; i++)
		{	
			Hp += _temp[i].Stat.HP;
		}

		return Hp;
	}
	
	/// <summary>
	/// True when the attacker has at least one valid target for targetType; target types not
	/// handled below return false.
	/// </summary>
	public bool IsCanAttackMob(Body attacker, EUtil.TargetType targetType, EUtil.SkillModeType eSKillModeType)
	{
		// The attacker's opponents: heroes for an enemy and enemies for a hero.
		// NotIncludeMeInFriend scans the attacker's own side instead.
		List<Body> _temp = !attacker.Hero ? _heroList : _NowBattleEnemyList;
		bool bCanAttack = false;
		
		if(targetType == EUtil.TargetType.EnemyTarget)
		{
			// For EnemyTarget the player's selected slot is tried first; if that unit is dying,
			// dead or immune to this hit, any other valid opponent still makes the result true.
			if(SelectEnemyMob != EUtil.MobSlot.None)
			{
				for(int i=0; i < _temp.Count; i++)
				{
					if(_temp[i].eSlotNum == SelectEnemyMob)
					{
						if(!_temp[i].IsBeforeDie && !_temp[i].IsDie && !BuffDisableDamage(_temp[i], attacker, eSKillModeType))
						{
							bCanAttack = true;
						}
						break;	
					}								
				}
			}
			
			if(!bCanAttack)
			{
				for(int i=0; i < _temp.Count; i++)
				{							
					if(!_temp[i].IsBeforeDie && !_temp[i].IsDie && !BuffDisableDamage(_temp[i], attacker, eSKillModeType))
					{
						bCanAttack = true;
						break;	
					}								
				}
			}
		}
		else if(targetType == EUtil.TargetType.EnemyRandom || targetType == EUtil.TargetType.TargetNearEnemy)
		{
			// Random and nearest targeting need any opponent that is alive, not dying and not
			// immune according to BuffDisableDamage.
			for(int i=0; i < _temp.Count; i++)
			{
				if(!_temp[i].IsBeforeDie && !_temp[i].IsDie && !BuffDisableDamage(_temp[i], attacker, eSKillModeType))
				{
					bCanAttack = true;
					break;	
				}								
			}
		}
		else if(targetType == EUtil.TargetType.NotIncludeMeInFriend)
		{
			// Allies other than the attacker count when alive and not dying; immunity is not
			// checked here.
			_temp = attacker.Hero ? _heroList : _NowBattleEnemyList;
			for(int i=0; i < _temp.Count; i++)
			{	
				if(_temp[i] == attacker)
				{
					continue;
				}
				
				if(!_temp[i].IsBeforeDie && !_temp[i].IsDie)
				{
					bCanAttack = true;
					break;	
				}								
			}
		}
		
		return bCanAttack;
	}
	
	/// <summary>
	/// Sends master skill damage to every battle enemy through its Cal.
	/// </summary>
	public void SetDamageMasterSkill(float value, bool isLast)
	{
		for (int i=0; i < _NowBattleEnemyList.Count; ++i)
		{
			Body _enemy = _NowBattleEnemyList[i];
			if(_enemy)
			{
				_enemy.Cal.MasterSkillMinusHP(value, isLast);
			}
		}
	}
	
	/// <summary>
	/// Applies a master skill's buffs: BuffAttack type targets the heroes, anything else the
	/// enemies. Each buff index other than -1 is applied to every unit whose table property, main
	/// type and sub type match the buff's first target entry, None matching anything.
	/// </summary>
	public void SetMasterBuffHit(SkillData.SkillInfo skillInfo)
	{
		bool isHero = skillInfo.attackType == EUtil.AttackType.BuffAttack ? true : false;
		List<Body> _temp = !isHero ? _NowBattleEnemyList : _heroList;
		for(int i = 0 ; i < _temp.Count ; i++)
		{
			Body _mob = _temp[i];
			if(_mob)
			{
				if(skillInfo.AttackBuffIndex1 != -1)
				{
					BuffData.BuffInfo? _b = BuffData.I.GetBuffInfo(skillInfo.AttackBuffIndex1);
					if(_b.HasValue)
					{
						BuffData.BuffTargetInfo bT = _b.Value.BuffTargetInfo[0];
						bool isTarget = true;
						// Compares the unit's table property, not the buff-modified property.
						if(bT.Property != EUtil.MobProperty.None)
						{
							if(_mob.Stat.MyData.eProperty != bT.Property)
							{
								isTarget = false;
							}
						}
						if(bT.MainType != EUtil.MobMainType.None)
						{
							if(_mob.Stat.MyData.eMainType != bT.MainType)
							{
								isTarget = false;
							}
						}
						if(bT.SubType != EUtil.MobSubType.None)
						{
							if(_mob.Stat.MyData.eSubType != bT.SubType)
							{
								isTarget = false;
							}
						}
						
						if(isTarget)
						{
							_mob.SetBuffHit(skillInfo.AttackBuffIndex1, _mob, false);
						}
					}
				}
				if(skillInfo.AttackBuffIndex2 != -1)
				{
					BuffData.BuffInfo? _b = BuffData.I.GetBuffInfo(skillInfo.AttackBuffIndex2);
					if(_b.HasValue)
					{
						BuffData.BuffTargetInfo bT = _b.Value.BuffTargetInfo[0];
						if(bT.Property != EUtil.MobProperty.None)
						{
							if(_mob.Stat.MyData.eProperty != bT.Property)
							{
								// continue ends the work on this unit only; the first buff has
								// already been handled for it.
								continue;
							}
						}
						if(bT.MainType != EUtil.MobMainType.None)
						{
							if(_mob.Stat.MyData.eMainType != bT.MainType)
							{
								continue;
							}
						}
						if(bT.SubType != EUtil.MobSubType.None)
						{
							if(_mob.Stat.MyData.eSubType != bT.SubType)
							{
								continue;
							}
						}
						
						_mob.SetBuffHit(skillInfo.AttackBuffIndex2, _mob, false);
					}
				}
				
			}
		}
	}
	

	
	/// <summary>
	/// Focus view for an attack. The player is shown or hidden; heroes that are neither the
	/// attacker nor in its TargetList change visibility and buff effects; enemies in the TargetList
	/// are forced visible while the rest only toggle their buff effects.
	/// </summary>
	public void FocusTargetVisible(Body attacker, bool visible)
	{
		if(_MyPlayer != null)
		{
			_MyPlayer.SetVisible(visible);
		}
		
		for(int i = 0 ; i < _heroList.Count ; i++)
		{
			Body body = _heroList[i];	

			// List.Find returns null when nothing matches, so the test is true for bodies outside
			// TargetList.
			if(body != attacker && !attacker.TargetList.Find(b => b == body))
			{
				body.SetVisible(visible);
				body.HideBuffEffect(visible);
			}
			
		}
		
		for(int i = 0 ; i < _NowBattleEnemyList.Count ; i++)
		{
			Body body = _NowBattleEnemyList[i];	
			if(attacker.TargetList.Find(b => b == body))
			{
				body.SetVisible(true);
			}
			else
			{
				body.HideBuffEffect(visible);
			}
		}
	}
	
	/// <summary>
	/// Neighbouring units on the same side as body. Enemies: ONE and FIVE only have the next slot,
	/// FOUR and SEVEN only the previous one, EIGHT none, and every other slot both, so THREE gives
	/// TWO and FOUR. Heroes use a fixed map: ONE gives THREE and TWO, TWO gives ONE and FOUR, THREE
	/// gives ONE, FOUR gives TWO.
	/// </summary>
	public List<Body> GetNearMonsters(Body body)
	{
		List<Body> targetList = !body.Hero ? _NowBattleEnemyList : _heroList;
		List<Body> cnt = new List<Body>();
		EUtil.MobSlot mobSlot1 = EUtil.MobSlot.None;
		EUtil.MobSlot mobSlot2 = EUtil.MobSlot.None;

		if(!body.Hero)
		{
			if(body.eSlotNum == EUtil.MobSlot.ONE || body.eSlotNum == EUtil.MobSlot.FIVE)
			{
				// Enum arithmetic moves one slot value: FIVE + 1 is the next enum value.
				mobSlot2 = body.eSlotNum+1;
			}
			else if(body.eSlotNum == EUtil.MobSlot.FOUR || body.eSlotNum == EUtil.MobSlot.SEVEN)
			{
				mobSlot1 = body.eSlotNum-1;
			}
			else if(body.eSlotNum == EUtil.MobSlot.EIGHT)
			{
				
			}
			else
			{
				mobSlot1 = body.eSlotNum-1;
				mobSlot2 = body.eSlotNum+1;
			}				
		}
		else
		{
			switch (body.eSlotNum)
			{
			case EUtil.MobSlot.ONE:
				mobSlot1 = EUtil.MobSlot.THREE;
				mobSlot2 = EUtil.MobSlot.TWO;
				break;
			case EUtil.MobSlot.TWO:
				mobSlot1 = EUtil.MobSlot.ONE;
				mobSlot2 = EUtil.MobSlot.FOUR;
				break;
			case EUtil.MobSlot.THREE:
				mobSlot2 = EUtil.MobSlot.ONE;
				break;
			case EUtil.MobSlot.FOUR:
				mobSlot1 = EUtil.MobSlot.TWO;
				break;
			}
		}
		
		// slot 번호가 체크한 slot 번호가 있는지 확인하고 리턴시켜준다.
		for(int i = 0 ; i < targetList.Count ; i++)
		{
			Body _b = targetList[i];
			// A neighbour left unset stays None.
			if(_b.eSlotNum == mobSlot1 || _b.eSlotNum == mobSlot2)
			{
				cnt.Add(_b);
			}
		}
		
		return cnt;
	}
	
	/// <summary>
	/// The first unit of the side in the slot, or null.
	/// </summary>
	public Body GetSlotBody(EUtil.MobSlot slot, bool isHero)
	{
		List<Body> targetList = !isHero ? _NowBattleEnemyList : _heroList;
		Body body = null;
		for(int i = 0 ; i < targetList.Count ; i++)
		{
			if(targetList[i].eSlotNum == slot)
			{
				body = targetList[i];
				break;
			}
		}
		return body;
	}
	
	/// <summary>
	/// Builds the fixed tutorial party: four HeroInfo records filled from the mob table for fixed
	/// mob indexes, created in slots ONE to FOUR with deck 0, team 0, account ids -1, no leader
	/// buff (-1) and no party list.
	/// </summary>
	public void MyTutorialMonsterSetting()
	{
		MobData.MobInfo? nMobInfo;
		nMobInfo = null;
		UserManager.HeroInfo tHeroInfo = new UserManager.HeroInfo ();
		tHeroInfo.MobAccountID = -1;
		tHeroInfo.AccountID = -1;
		// Mob index for slot ONE; the other three records follow the same pattern.
		tHeroInfo.MobIndex = 517;
		
		nMobInfo = MobData.I.GetMobInfo (tHeroInfo.MobIndex);
		tHeroInfo.Rating = nMobInfo.Value.Rating;
		tHeroInfo.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo.Avoid = nMobInfo.Value.Avoid;
		tHeroInfo.Accuracy = nMobInfo.Value.Accuracy;
		tHeroInfo.Rating = nMobInfo.Value.Rating;
		tHeroInfo.eProperty = nMobInfo.Value.eProperty;
		tHeroInfo.totalValue = 0;
		tHeroInfo.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo.Cost = nMobInfo.Value.Cost;
		// Goes through CreateHero like a normal spawn, so _MyPlayer must be set.
		SingletonMono<Managers>.I.Mob.CreateHero (0, 0, tHeroInfo, EUtil.MobSlot.ONE, -1, null, false);
		
		UserManager.HeroInfo tHeroInfo1 = new UserManager.HeroInfo ();
		tHeroInfo1.MobAccountID = -1;
		tHeroInfo1.AccountID = -1;
		tHeroInfo1.MobIndex = 510;
		
		nMobInfo = MobData.I.GetMobInfo (tHeroInfo1.MobIndex);
		tHeroInfo1.Rating = nMobInfo.Value.Rating;
		tHeroInfo1.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo1.Avoid = nMobInfo.Value.Avoid;
		tHeroInfo1.Accuracy = nMobInfo.Value.Accuracy;
		tHeroInfo1.Rating = nMobInfo.Value.Rating;
		tHeroInfo1.eProperty = nMobInfo.Value.eProperty;
		tHeroInfo1.totalValue = 0;
		tHeroInfo1.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo1.Cost = nMobInfo.Value.Cost;
		SingletonMono<Managers>.I.Mob.CreateHero (0, 0, tHeroInfo1, EUtil.MobSlot.TWO, -1, null, false);
		
		UserManager.HeroInfo tHeroInfo2 = new UserManager.HeroInfo ();
		tHeroInfo2.MobAccountID = -1;
		tHeroInfo2.AccountID = -1;
		tHeroInfo2.MobIndex = 521;
		
		nMobInfo = MobData.I.GetMobInfo (tHeroInfo2.MobIndex);
		tHeroInfo2.Rating = nMobInfo.Value.Rating;
		tHeroInfo2.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo2.Avoid = nMobInfo.Value.Avoid;
		tHeroInfo2.Accuracy = nMobInfo.Value.Accuracy;
		tHeroInfo2.Rating = nMobInfo.Value.Rating;
		tHeroInfo2.eProperty = nMobInfo.Value.eProperty;
		tHeroInfo2.totalValue = 0;
		tHeroInfo2.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo2.Cost = nMobInfo.Value.Cost;
		SingletonMono<Managers>.I.Mob.CreateHero (0, 0, tHeroInfo2, EUtil.MobSlot.THREE, -1, null, false);
		
		UserManager.HeroInfo tHeroInfo3 = new UserManager.HeroInfo ();
		tHeroInfo3.MobAccountID = -1;
		tHeroInfo3.AccountID = -1;
		tHeroInfo3.MobIndex = 507;
		
		nMobInfo = MobData.I.GetMobInfo (tHeroInfo3.MobIndex);
		tHeroInfo3.Rating = nMobInfo.Value.Rating;
		tHeroInfo3.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo3.Avoid = nMobInfo.Value.Avoid;
		tHeroInfo3.Accuracy = nMobInfo.Value.Accuracy;
		tHeroInfo3.Rating = nMobInfo.Value.Rating;
		tHeroInfo3.eProperty = nMobInfo.Value.eProperty;
		tHeroInfo3.totalValue = 0;
		tHeroInfo3.LeaderSkillIndex = nMobInfo.Value.LeaderSkillIndex;
		tHeroInfo3.Cost = nMobInfo.Value.Cost;
		SingletonMono<Managers>.I.Mob.CreateHero (0, 0, tHeroInfo3, EUtil.MobSlot.FOUR, -1, null, false);
		
		// The HUD rebuilds its hero widgets after the four heroes exist.
		CFunc.GetHUDC().UIHeroSetting();
	}
}
