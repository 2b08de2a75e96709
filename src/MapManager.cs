/*
 * Keeps the current map's identity and fight-zone state as plain properties, and places enemy
 * units and battle anchors into the loaded scene. The spawning methods find anchors by name: a
 * ground object named after the loaded level plus a suffix, then its "_data" child, then an
 * SP_Dummy child, then that child's "spawn_point", and finally numbered spawn_NN slots. PvP and
 * event setup run as coroutines that wait 0.1 s per spawned unit. When they finish, they publish
 * the enemy and self center transforms through CFunc and tell the mob manager that rivals are
 * spawned. EnemyMonsterSetting works on blocks of three zone settings and renames grounds, dummies
 * and triggers so their names match the global setting index. The ReSetting methods later point
 * the hero spawn slots at the dummy for a chosen zone.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    protected string currentMapName;
    protected int currentMapID;
    protected int currentLeagueNum;
    protected int currentChpaterIndex;
    protected int currentDungeonIndex;
    protected int currentDungeonDiff;
    protected int _currentMapNPC;

    protected EUtil.MapType currentMapType;
    protected int _mapFightZoneSettingIndex = 1;
    /// <summary>
    /// Written with the battle count by PvP and event setup. ReSettingHeroSp splits it into setting
    /// = value / 3 and dummy = value % 3, so a value of 5 selects SP_Dummy_01_02.
    /// </summary>
    protected int _NowFightZoneIndx = 1;
    /// <summary>
    /// Holds the name of the last spawned enemy's grandparent transform. ActiveMyNoGround keeps the
    /// child of that name untouched while it toggles the other ground children.
    /// </summary>
    protected string _strNowground = string.Empty;

    /// <summary>
    /// ResetLoad empties this list and Delete drops the reference.
    /// </summary>
    System.Collections.ArrayList _LoadArray = new System.Collections.ArrayList();

    protected TournamentData.TournamentInfo? _currentTourment;
    protected bool _isBossMap;

    /// <summary>
    /// Offset from a unit slot to its spawn point number. Slot 0 goes to spawn_04 and slot 5 to
    /// spawn_09; spawn_00..03 are the hero slots that the ReSetting methods read.
    /// </summary>
    const int StartSpawnMonster = 4;
    /// <summary>
    /// Size of one Index block in EnemyMonsterSetting, and also the number of triggers it deletes
    /// from the earlier block.
    /// </summary>
    const int MaxEnemyZoneSettingIndex = 3;
    /// <summary>
    /// Divisor that splits a fight-zone index into the setting digit and the dummy digit of an
    /// SP_Dummy name.
    /// </summary>
    const int MaxOneZoneIndex = 3;
    /// <summary>
    /// Only ReSettingToHeroSp uses this and the next constant. Integer division gives setting 0 / 3
    /// = 0 and dummy 4 / 3 = 1, so the target is SP_Dummy_00_01.
    /// </summary>
    const int NoEnemySettingIndex = 0;
    const int BossMobSoltIndex = 4;

    public string CurrentMapName {
        get { return currentMapName; }
        set { currentMapName = value;}
    }
    public int CurrentMapID {
        get { return currentMapID; }
        set { currentMapID = value;}
    }   
    public int CurrentLeagueNum {
        get { return currentLeagueNum; }
        set { currentLeagueNum = value;}
    }
    public int CurrentChpaterIndex {
        get { return currentChpaterIndex; }
        set { currentChpaterIndex = value;}
    }
    public int CurrentDungeonIndex {
        get { return currentDungeonIndex; }
        set { currentDungeonIndex = value;}
    }
    public int CurrentDungeonDiff {
        get { return currentDungeonDiff; }
        set { currentDungeonDiff = value;}
    }
    public int CurrentMapNPC{
        get { return _currentMapNPC; }
        set { _currentMapNPC = value;}
    }

    
    public EUtil.MapType CurrentMapType {
        get { return currentMapType; }
        set { currentMapType = value;}
    }

    public int MapFightZoneSettingIndex {
        get { return _mapFightZoneSettingIndex; }
        set { _mapFightZoneSettingIndex = value;}
    }
    public int NowFightZoneIndx {
        get { return _NowFightZoneIndx; }
        set { _NowFightZoneIndx = value;}
    }
    public string strNowground {
        get { return _strNowground; }
        set { _strNowground = value;}
    }
    
    public TournamentData.TournamentInfo? CurrentTourment {
        get { return _currentTourment; }
        set { _currentTourment = value;}
    }
    public bool IsBossMap {
        get { return _isBossMap; }
        set { _isBossMap = value;}
    }

    public virtual void Initialize()
    {

    }
    
    public void ResetLoad()
    {
        _LoadArray.Clear();
    }

    public virtual void Delete()
    {
        _LoadArray = null;
    }

    private void Start()
    {
    }

    public void MakeLoad()
    {
    }

    /// <summary>
    /// Returns true only for the LobbyMain and LobbyGuildBattle map types; every other type gives
    /// false.
    /// </summary>
    public bool MapTutorialCheck(EUtil.MapType eType)
    {
        if(eType == EUtil.MapType.LobbyMain || eType == EUtil.MapType.LobbyGuildBattle)
           return true;
        else
            return false;
    }

    
    /// <summary>
    /// Resolves "&lt;scene&gt;_00" / "&lt;scene&gt;_00_data" / "SP_Dummy_00_01" / "spawn_point" /
    /// szPoint. If no ground object has that name, GameObject.Find returns null and the .transform
    /// access throws before any child lookup.
    /// </summary>
    public Transform GetRivalTrans(string szPoint)
    {
        int count = MapData.I.GetMapZoneCount(currentMapID) + 1;
        string szSceneName = Application.loadedLevelName;
        string spGround = CFunc.SetString(szSceneName,"_00");
        string strSPDummy = "SP_Dummy_00";
        Transform spGround_Tr = null;
        Transform spGround_Data = null;

        spGround_Tr = GameObject.Find(spGround).transform;
        spGround_Data = spGround_Tr.FindChild(CFunc.SetString(spGround_Tr.name,"_data"));

        Transform spParent = null;
        Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, "_01"));
        spParent = spSPDummy.FindChild("spawn_point").FindChild(szPoint);

        return spParent;
    }

    /// <summary>
    /// Asks the mob manager for the rival object and parents it under spawn_09 of SP_Dummy_00_01.
    /// Zero local position and rotation make it take that anchor's exact pose. A null result from
    /// the mob manager leaves the scene unchanged.
    /// </summary>
    public void RivalSetting()
    {
        string szSceneName = Application.loadedLevelName;
        string spGround = CFunc.SetString(szSceneName,"_00");
        string strSPDummy = "SP_Dummy_00";
        Transform spGround_Tr = null;
        Transform spGround_Data = null;
        spGround_Tr = GameObject.Find(spGround).transform;
        spGround_Data = spGround_Tr.FindChild(CFunc.SetString(spGround_Tr.name,"_data"));

        Transform spParent = null;
        Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, "_01"));
        spParent = spSPDummy.FindChild("spawn_point");
        GameObject obj = SingletonMono<Managers>.I.Mob.RivalSetting();
        if(obj)
        {
            Transform tParent = spParent.FindChild("spawn_09");
            obj.transform.parent = tParent;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public IEnumerator PvpEnemyMonsterSetting(int BattleCount)
    {
        // Wraps the battle count so that only decks 0..2 are read; for example, 3 becomes 0. The
        // wrapped value is the one later stored in NowFightZoneIndx.
        if (BattleCount > 2) BattleCount = 0;

        string szSceneName = Application.loadedLevelName;
        string strGround = CFunc.SetString(szSceneName,"_00");
        string strSPDummy = "SP_Dummy_00";
        Transform spGround = null;
        Transform spGround_Data = null;

        spGround = GameObject.Find(strGround).transform;
        spGround_Data = spGround.FindChild(CFunc.SetString(spGround.name,"_data"));

        Transform spParent = null;
        Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, "_01"));
        spParent = spSPDummy.FindChild("spawn_point");
        UserManager.HeroInfo[] heros = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[BattleCount].heros;
        UserManager.HeroInfo leaderHero = null;
        // The leader is the hero whose MobAccountID equals the deck's leaderMobAccountID. If
        // several match, the last one wins. If none match, -1 is passed as the leader skill.
        for(int i = 0; i < heros.Length; ++i)
        {
            UserManager.HeroInfo info = heros[i];
            if(info != null && info.MobAccountID == SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[BattleCount].leaderMobAccountID)
            {
                leaderHero = info;
            }
        }

        // The party passive list is fetched once and shared by every hero created below.
        List<int> teamEffect = PartyData.I.GetPassiveListInParty(0, BattleCount, false);

        for(int i = 0; i < heros.Length; i++)
        {
            UserManager.HeroInfo destHero = heros[i];

            if(destHero != null)
            {
                // Pads the slot number to two digits. Hero 2 maps to spawn_06 and hero 6 to
                // spawn_10, where the padding "0" is no longer added.
                string spParentName = "spawn_";
                if ((i + StartSpawnMonster) < 10)
                    spParentName = "spawn_0";

                // Always "_00_01", the suffix of the single SP_Dummy_00_01 dummy and trigger_00_01
                // that PvP and event battles use.
                string nFightSettingString = CFunc.SetString("_00","_01");
                Transform tParent = spParent.FindChild(CFunc.SetString(spParentName,(i + StartSpawnMonster).ToString()));
                int spawnIndex = i + StartSpawnMonster;

                // The mob slot enum is one-based (hero 0 becomes slot 1), while spawnIndex is the
                // spawn point number, hero index + 4.
                GameObject newChar = SingletonMono<Managers>.I.Mob.CreatePvpHero(BattleCount, i, destHero, (EUtil.MobSlot)(i + 1), tParent, spawnIndex,  nFightSettingString, leaderHero != null ? leaderHero.LeaderSkillIndex : -1, teamEffect);

                // Units rated 3 or lower get the "scap" spawn effect and higher ratings get
                // "scap_s". Both effects start at the spawn point position.
                if(newChar.GetComponent<Body>().Stat.MyData.Rating <= 3)
                {
                    GameObject effect = Instantiate(Resources.Load("Effect/scap")) as GameObject;
                    effect.name = "scap";
                    effect.GetComponent<SpawnEffect>().InitEnemy(newChar.GetComponent<Body>(), tParent.position);
                }
                else
                {
                    GameObject effect = Instantiate(Resources.Load("Effect/scap_s")) as GameObject;
                    effect.name = "scap_s";
                    effect.GetComponent<SpawnEffect>().InitEnemy(newChar.GetComponent<Body>(), tParent.position);
                }
                // Each spawn overwrites this value, so the ground of the last created unit is the
                // one kept.
                SingletonMono<Managers>.I.Map.strNowground = newChar.transform.parent.parent.name;
                
                
                // The wait happens only for non-null heroes, so empty deck slots add no delay.
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Runs after all heroes exist. spawn_09 is the point that slot 5 would use, and it becomes
        // the enemy center.
        CFunc.tEnemyCenter = spParent.FindChild("spawn_09");

        SingletonMono<Managers>.I.Map.NowFightZoneIndx = BattleCount;

        SingletonMono<Managers>.I.Mob.IsRivalSpawn = true;

        // Rigidbodies, gauge bars and the total HP setup come after the spawn loop, so they cover
        // the whole enemy team just created.
        SingletonMono<Managers>.I.Mob.AddEnemyRigidbody("trigger_00_01");
        SingletonMono<Managers>.I.Mob.AddEnemyGaugeBar();

        SingletonMono<Managers>.I.Mob.TotalMobHpSetting();
    }
    
    /// <summary>
    /// Spawns the event monsters of zone setting BattleCount into SP_Dummy_00_01. If the zone
    /// setting is null, nothing is spawned and no centers or flags are set. Entries with
    /// Spawn_MonsterIndex -1 are skipped, but positions still use the entry index, so gaps stay
    /// empty.
    /// </summary>
    public IEnumerator EnemyEventMonsterSetting(int BattleCount)
    {
        string szSceneName = Application.loadedLevelName;
        string strGround = CFunc.SetString(szSceneName,"_00");
        string strSPDummy = "SP_Dummy_00";
        Transform spGround = null;
        Transform spGround_Data = null;

        spGround = GameObject.Find(strGround).transform;
        spGround_Data = spGround.FindChild(CFunc.SetString(spGround.name,"_data"));
        
        Transform spParent = null;
        Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, "_01"));
        spParent = spSPDummy.FindChild("spawn_point");
        
        var nZoneInfo = MapData.I.GetZoneSetting(currentMapID, BattleCount);
        if(nZoneInfo != null)
        {
            int icount = 0;
            for( int i=0; i < nZoneInfo.Value.Monster.Count; i++ )
            {
                if(nZoneInfo.Value.Monster[i].Spawn_MonsterIndex != -1)
                {                   
                    string spParentName = "spawn_";
                    if ((i + StartSpawnMonster) < 10)
                        spParentName = "spawn_0";

                    string nFightSettingString = CFunc.SetString("_00","_01");
                    Transform tParent = spParent.FindChild(CFunc.SetString(spParentName,(i + StartSpawnMonster).ToString()));
                    // icount counts only non-skipped entries, so it can differ from the slot index
                    // i. For example, if entry 0 is skipped, entry 1 gets icount 0 but spawn_05.
                    GameObject newMob = SingletonMono<Managers>.I.Mob.CreateEnemy(nZoneInfo.Value.Monster[i], nFightSettingString, tParent, icount);
                    if (newMob != null)
                    {
                        if( newMob.GetComponent<Body>().Stat.MyData.Rating <= 3 )
                        {
                            GameObject Effect = Instantiate(Resources.Load("Effect/scap")) as GameObject;
                            Effect.name = "scap";
                            Effect.GetComponent<SpawnEffect>().InitEnemy(newMob.GetComponent<Body>(), tParent.position);
                        }
                        else
                        {
                            GameObject Effect = Instantiate(Resources.Load("Effect/scap_s")) as GameObject;
                            Effect.name = "scap_s";
                            Effect.GetComponent<SpawnEffect>().InitEnemy(newMob.GetComponent<Body>(), tParent.position);                        
                        }
                        SingletonMono<Managers>.I.Map.strNowground = newMob.transform.parent.parent.name;

                    }
                    // The wait and the icount increment run even when CreateEnemy returns null.
                    yield return new WaitForSeconds(0.1f);
                    icount++;
                }
            }
            CFunc.tEnemyCenter = spParent.FindChild("spawn_09");
            // Unlike PvP setup, event setup also sets the self center to spawn_center.
            CFunc.tMyCenter = spParent.FindChild("spawn_center");
            SingletonMono<Managers>.I.Map.NowFightZoneIndx = BattleCount;
            SingletonMono<Managers>.I.Mob.IsRivalSpawn = true;

            SingletonMono<Managers>.I.Mob.AddEnemyRigidbody("trigger_00_01");
            SingletonMono<Managers>.I.Mob.AddEnemyGaugeBar();
        }
    }

    /// <summary>
    /// Index selects a block of three zone settings: from 3 * (Index - 1) up to the smaller of
    /// count and 3 * Index. It first deletes the enemies of triggers trigger_0{Index-3}_00..02; for
    /// example, Index 5 clears trigger_02_00, _01 and _02.
    /// </summary>
    public void EnemyMonsterSetting(int Index)
    {
        for (var i = 0; i < MaxEnemyZoneSettingIndex; ++i)
        {
            SingletonMono<Managers>.I.Mob.DeleteEnemy(CFunc.SetString("trigger","_0",(Index - MaxEnemyZoneSettingIndex).ToString(),"_0",i.ToString()));
        }
        
        if(CFunc.isTestLog) Debug.Log("MAPID: " + currentMapID);

        // Example: a zone count of 7 gives count 8. Index 3 passes the check (8 >= 6), maxsetting
        // = min(8, 9) = 8, so settings 6 and 7 are built. Index 4 returns early because 8 < 9.
        int count = MapData.I.GetMapZoneCount(currentMapID) + 1;
        if (count < MaxEnemyZoneSettingIndex * (Index - 1))
        {
            Debug.Log(CFunc.SetString("No EnemyMonsterSetting() No Index : ",Index.ToString()));
            return;
        }

        int maxsetting = 0;
        if (count <= MaxEnemyZoneSettingIndex * Index) 
            maxsetting = count;
        else
            maxsetting = MaxEnemyZoneSettingIndex * Index;

        string szSceneName = Application.loadedLevelName;
        string strGround = CFunc.SetString(szSceneName,"_0");
        string strSPDummy = "SP_Dummy_0";
        string strTrigger = "trigger_0";

        // Starts at 3, so the rename branch first runs when i / 3 exceeds 3, that is at i = 12
        // (Index 5). Raising nGroundCount there makes later settings of the same block use the
        // found-by-name branch.
        int nGroundCount = 3;       

        for(int i = MaxEnemyZoneSettingIndex * (Index - 1); i < maxsetting; ++i)
        {
            int nIndexZone = (i - MaxEnemyZoneSettingIndex * (Index - 1)) / MaxEnemyZoneSettingIndex; // 9개.. 0 1 2  0 1 2  0 1 2    3 4 5 
            int nSettingIndex = i / MaxEnemyZoneSettingIndex;

            // Inside one block, i minus the block start is 0..2. So nIndexZone is always 0,
            // nSettingIndex equals Index - 1, and nIndexDummy equals nSettingDummy. Index 5, for
            // example, gives settings 4 with dummies 0, 1 and 2.
            int nIndexDummy = (i - MaxEnemyZoneSettingIndex * (Index - 1)) % MaxEnemyZoneSettingIndex;
            int nSettingDummy = i % MaxEnemyZoneSettingIndex;

            Transform spGround = null;
            Transform spGround_Data = null;
        
            if( nSettingIndex > nGroundCount )
            {
                nGroundCount = nSettingIndex;
                  
                // Reuses the "<scene>_00" ground and renames it (and its _data child) to the
                // current setting. With Index 5 it becomes "<scene>_04", and the else branch then
                // finds it under that name.
                spGround = GameObject.Find(CFunc.SetString(strGround, nIndexZone.ToString())).transform;
                spGround_Data = spGround.FindChild(CFunc.SetString(spGround.name, "_data"));

                spGround.name = CFunc.SetString(strGround, nSettingIndex.ToString());
                spGround_Data.name = CFunc.SetString(spGround.name, "_data");
            }
            else
            {
                spGround = GameObject.Find(CFunc.SetString(strGround, nSettingIndex.ToString())).transform;
                spGround_Data = spGround.FindChild(CFunc.SetString(spGround.name, "_data"));
            }

            Transform spParent = null;
            // For Index 4 or less, the dummy is found directly by its global setting name. For
            // larger Index, the block-0 dummy and trigger (SP_Dummy_00_0d, trigger_00_0d) are
            // found and renamed. Index 5, dummy 1 becomes SP_Dummy_04_01 and trigger_04_01,
            // matching the fight setting string built below.
            if (Index <= 4)
            {
                Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, nSettingIndex.ToString(), "_0",nIndexDummy.ToString()));
                spParent = spSPDummy.FindChild("spawn_point");
            }
            else
            {
                Transform spSPDummy = spGround_Data.FindChild(CFunc.SetString(strSPDummy, nIndexZone.ToString(), "_0",nIndexDummy.ToString()));
                spSPDummy.name = CFunc.SetString(strSPDummy, nSettingIndex.ToString(), "_0", nSettingDummy.ToString());
                spParent = spSPDummy.FindChild("spawn_point");


                Transform spTrigger = spGround_Data.FindChild(CFunc.SetString(strTrigger, nIndexZone.ToString(), "_0",nIndexDummy.ToString()));
                spTrigger.name = CFunc.SetString(strTrigger, nSettingIndex.ToString(), "_0", nSettingDummy.ToString());
            }
                
            //==========================
            // 몬스터 데이터 받아오기
            //==========================
            
            var nZoneInfo = MapData.I.GetZoneSetting(currentMapID, i-1); 
            if(nZoneInfo != null)
            {
                int icount = 0;
                for( int k=0; k < nZoneInfo.Value.Monster.Count; k++ )
                {
                    if(nZoneInfo.Value.Monster[k].Spawn_MonsterIndex != -1)
                    {                   
                        string spParentName = "spawn_";
                        if ((k + StartSpawnMonster) < 10)
                            spParentName = "spawn_0";

                        // Builds "_0{setting}_0{dummy}", for example "_04_01", the same suffix as
                        // the renamed dummy and trigger. This loop creates enemies at once, with
                        // no spawn effects and no waits.
                        string nFightSettingString = CFunc.SetString("_0",nSettingIndex.ToString(),"_0",nSettingDummy.ToString());
                        Transform tParent = spParent.FindChild(CFunc.SetString(spParentName,(k + StartSpawnMonster).ToString()));
                        GameObject newMob = SingletonMono<Managers>.I.Mob.CreateEnemy(nZoneInfo.Value.Monster[k], nFightSettingString, tParent, icount);
                        icount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points the hero slots 0..3 at spawn_00..03 of the dummy for NowFightZoneIndx. It returns
    /// with nothing changed if that dummy is absent. Daily dungeons use spawn_11 as the enemy
    /// center; every other battle uses spawn_09.
    /// </summary>
    public void ReSettingHeroSp()
    {
        int setting = _NowFightZoneIndx / MaxOneZoneIndex;
        int dummy = _NowFightZoneIndx % MaxOneZoneIndex;
        string szSceneName = CFunc.SetString("SP_Dummy_0", setting.ToString(), "_0", dummy.ToString());
        GameObject target = CFunc.GetChild(CFunc.GetZoneSetting().gameObject, szSceneName);

        if(target == null)
            return;

        if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Dungeon && SingletonMono<Managers>.I.Battle.DungeonType == EUtil.DungeonType.Daily)
            CFunc.tEnemyCenter = CFunc.GetChild(target,"spawn_11").transform;
        else
            CFunc.tEnemyCenter = CFunc.GetChild(target,"spawn_09").transform;
        CFunc.tMyCenter = CFunc.GetChild(target,"spawn_center").transform;
        CFunc.GetZoneSetting().HeroSp[0] = CFunc.GetChild(target,"spawn_00").transform;
        CFunc.GetZoneSetting().HeroSp[1] = CFunc.GetChild(target,"spawn_01").transform;
        CFunc.GetZoneSetting().HeroSp[2] = CFunc.GetChild(target,"spawn_02").transform;
        CFunc.GetZoneSetting().HeroSp[3] = CFunc.GetChild(target,"spawn_03").transform;
    }

    /// <summary>
    /// Same wiring as ReSettingHeroSp, but the dummy is fixed by the constants to SP_Dummy_00_01,
    /// and the enemy center is always spawn_09.
    /// </summary>
    public void ReSettingToHeroSp()
    {
        int setting = NoEnemySettingIndex / MaxOneZoneIndex;
        int dummy = BossMobSoltIndex / MaxOneZoneIndex;
        string szSceneName = CFunc.SetString("SP_Dummy_0", setting.ToString(), "_0", dummy.ToString());
        GameObject target = CFunc.GetChild(CFunc.GetZoneSetting().gameObject, szSceneName);
        if(target == null)
            return;

        CFunc.tEnemyCenter = CFunc.GetChild(target,"spawn_09").transform;
        CFunc.tMyCenter = CFunc.GetChild(target,"spawn_center").transform;
        CFunc.GetZoneSetting().HeroSp[0] = CFunc.GetChild(target,"spawn_00").transform;
        CFunc.GetZoneSetting().HeroSp[1] = CFunc.GetChild(target,"spawn_01").transform;
        CFunc.GetZoneSetting().HeroSp[2] = CFunc.GetChild(target,"spawn_02").transform;
        CFunc.GetZoneSetting().HeroSp[3] = CFunc.GetChild(target,"spawn_03").transform;
    }

    /// <summary>
    /// Re-enables the trigger stored earlier, then stores obj and disables it, so only the newest
    /// trigger given here stays off. Passing the same object twice leaves it inactive, because the
    /// deactivation comes last.
    /// </summary>
    public void SettingBattleTrigger(GameObject obj)
    {
        if(CFunc.GetZoneSetting().BeforeBattleTrigger)
        {
            CFunc.GetZoneSetting().BeforeBattleTrigger.SetActive(true);
        }
        CFunc.GetZoneSetting().BeforeBattleTrigger = obj;
        CFunc.GetZoneSetting().BeforeBattleTrigger.SetActive(false);
    }

    /// <summary>
    /// Sets the active state of every base-ground child except the current fight ground and
    /// "&lt;scene&gt;_collider". Passing false hides the other grounds while the fight ground and
    /// collider stay as they are.
    /// </summary>
    public void ActiveMyNoGround(bool b)
    {
        GameObject baseGround = CFunc.GetBaseGround();

        string scene = Application.loadedLevelName;

        for(int i = 0 ; i< baseGround.transform.childCount; ++i)
        {
            Transform childground = baseGround.transform.GetChild(i);
            if(childground.name != _strNowground && childground.name != CFunc.SetString(scene, "_collider"))
                childground.gameObject.SetActive(b);
        }
    }

}
