using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MapData
{
	private static MapData i;

	public IDictionary<int, ZoneMobInfo> ZoneInfos = new SortedDictionary<int, ZoneMobInfo>();
    public static string szData = string.Empty;

	// 스폰 시작 인덱스 수치
	private const int StartSpawnIndex = 4;
	/// <summary>
	/// Slots run from StartSpawnIndex to EndSpawnIndex inclusive, 4 through 11. That gives eight
	/// spawn entries per zone and the column suffixes _4 to _11.
	/// </summary>
	private const int EndSpawnIndex = 11;

	public static MapData I
	{
		get
		{
            if (i == null)
            {
                i = new MapData();

                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.Map);
                i.MapSettingDataTable(pData);
                szData = string.Empty;
            }

            return i;
		}
	}

	/// <summary>
	/// This is a value type, so storing it in a list or in a ZoneMobInfo copies its fields, and
	/// later changes to the source do not reach the copy.
	/// </summary>
	public struct MonsterSpawnInfo
	{
		/// <summary>
		/// Position 값
		/// </summary>
		public int Spawn_Index;
		
		/// <summary>
		/// Monster Index Value
		/// </summary>
		public int Spawn_MonsterIndex;
		
		/// <summary>
		/// Hp Value
		/// </summary>
		public int PlusHP_Spawn;

		/// <summary>
		/// Damage Value
		/// </summary>
		public float PlusAttack_Spawn;
		
		/// <summary>
		/// Defence Value
		/// </summary>
		public float PlusDefence_Spawn;

        /// <summary>
        /// Critical 방어력
        /// </summary>
        public float PlusCriticalResist_Spawn;

		/// <summary>
		/// Level Value
		/// </summary>
		public int Spawn_MonsterLv;

        /// <summary>
        /// 보스 몬스터 유무
        /// </summary>
        public bool isBoss;

		/// <summary>
		/// The loader creates entries with new rather than calling this, so the boss entry keeps
		/// Spawn_Index 0 and isBoss false.
		/// </summary>
		public void Init()
		{
			Spawn_Index             = -1;
			Spawn_MonsterIndex      = -1;
			PlusHP_Spawn            = 0;
			PlusAttack_Spawn        = 0;
			PlusDefence_Spawn       = 0;
            PlusCriticalResist_Spawn = 0;
			Spawn_MonsterLv         = 1;
            isBoss                  = false;
		}
	}

	public struct ZoneMobInfo
	{
		public int Index_D;
		public int Index_Z;

        public MonsterSpawnInfo Boss;

        /// <summary>
        /// Holds all eight slots in slot order, starting with slot 4. A slot whose monster matches
        /// the boss also appears here, with isBoss set.
        /// </summary>
        public List<MonsterSpawnInfo> Monster;
	}

	public static void Delete()
	{
		if (i != null)
		{
            // Monster is a List, a reference type, so clearing it through the copied struct
            // empties the same list the stored zone holds.
            foreach (var zoneMobInfo in i.ZoneInfos.Values)
            {
                zoneMobInfo.Monster.Clear();
            }
            i.ZoneInfos = null;
            i = null;
            System.GC.Collect();
		}
	}

	// Zoneset 개수 반환
	public int GetMapZoneCount(int nDIndex)
	{
		// Counts zones whose Index_D matches. For example, rows with Index_D 1, 1 and 2 give 2 for
		// nDIndex 1 and 0 for nDIndex 3.
		int Num = 0;
		ZoneMobInfo zoneMobInfo;
		
		foreach (var mobInfo in ZoneInfos.Values)
		{
			zoneMobInfo = mobInfo;
			if (zoneMobInfo.Index_D.Equals(nDIndex))
			{
				Num++;
			}
		}
		return Num;
	}

	// 몬스터 설정값 반환
	public ZoneMobInfo? GetZoneSetting(int nDIndex, int nZoneIndex)
	{
		// Returns the first match in row order, or null when no zone has both indexes.
		foreach (var zoneMobInfo in ZoneInfos.Values)
		{
            if (zoneMobInfo.Index_D.Equals(nDIndex) && zoneMobInfo.Index_Z.Equals(nZoneIndex))
                return zoneMobInfo;
		}
		return null;
	}

    public void LogZoneIndex(int nDIndex, int nIndex_Z)
    {
        ZoneMobInfo zoneMobInfo;

        // Called during loading before the current row is added. It therefore warns only when an
        // earlier row already holds the same Index_D and Index_Z, and only while CFunc.isWebLog is
        // true. The repeated row is still stored under its own key.
        foreach (var mobInfo in ZoneInfos.Values)
        {
            zoneMobInfo = mobInfo;
            if (zoneMobInfo.Index_D.Equals(nDIndex) && zoneMobInfo.Index_Z == nIndex_Z && CFunc.isWebLog)
            {
                Debug.LogWarning(CFunc.SetString(new string[]{ "nDIndex  : ", nDIndex.ToString(), "nIndex_Z  : ", nIndex_Z.ToString(), "    LogZoneIndex()"}));
            }
        }
    }

	// CSV Data 적재용
	public void MapSettingDataTable(ArrayList pData)
	{
        // The loop starts at 1, so the first entry of pData is skipped, and each later row becomes
        // key i.
        for(int i = 1; i < pData.Count; i ++)
		{
			ZoneMobInfo zoneMobInfo     = new ZoneMobInfo();
            MonsterSpawnInfo spawnInfo  = new MonsterSpawnInfo();
			Hashtable data              = (Hashtable)pData[i];

			string Get                  = data["Index_D"].ToString();
			zoneMobInfo.Index_D         = int.Parse(Get);
			Get                         = data["Index_Z"].ToString();
            LogZoneIndex(zoneMobInfo.Index_D, int.Parse(Get));
			zoneMobInfo.Index_Z         = int.Parse(Get);
            MonsterSpawnInfo Boss;
            // zoneMobInfo is a local variable, so the following writes to zoneMobInfo.Boss fields
            // change its boss entry in place.
            Boss                        = new MonsterSpawnInfo();
            zoneMobInfo.Boss            = Boss;
            Get                         = data["Spawn_BossMonsterIndex"].ToString();
            zoneMobInfo.Boss.Spawn_MonsterIndex = int.Parse(Get);
            Get                         = data["PlusHP_SpawnBoss"].ToString();
            zoneMobInfo.Boss.PlusHP_Spawn = int.Parse(Get);
            Get                         = data["PlusAttack_SpawnBoss"].ToString();
            zoneMobInfo.Boss.PlusAttack_Spawn = float.Parse(Get, CultureInfo.InvariantCulture);
            Get                         = data["PlusDefence_SpawnBoss"].ToString();
            zoneMobInfo.Boss.PlusDefence_Spawn = float.Parse(Get, CultureInfo.InvariantCulture);
            // The boss critical text is held in its own string because Get is reused below, and
            // the slot loop parses this value again.
            string GetBossCritical      = data["PlusCriticalResist_SpawnBoss"].ToString();
            zoneMobInfo.Boss.PlusCriticalResist_Spawn = float.Parse(GetBossCritical, CultureInfo.InvariantCulture);
            Get                         = data["Spawn_BossMonsterLv"].ToString();
            zoneMobInfo.Boss.Spawn_MonsterLv = int.Parse(Get);
            zoneMobInfo.Monster         = new List<MonsterSpawnInfo>();
            // spawnInfo is one struct reused for every slot. Add copies it, so each stored slot
            // keeps the values it had when added.
            for (int j = StartSpawnIndex; j <= EndSpawnIndex; j++)
			{
				// These -1 values are overwritten by the parses below whenever every column
				// exists; a missing column throws before Add is reached.
				spawnInfo.Spawn_MonsterIndex    = -1;
				spawnInfo.PlusHP_Spawn      = -1;
				spawnInfo.PlusAttack_Spawn  = -1;
				spawnInfo.PlusDefence_Spawn = -1;

                // Column names are a base plus the slot number, such as "Spawn_MonsterIndex_4" for
                // j = 4. The critical-resist columns use "PlusCriticalResist_" without "Spawn".
                Get = data[CFunc.SetString(new string[] { "Spawn_MonsterIndex_", j.ToString() })].ToString();
                string Get1 = data[CFunc.SetString(new string[] { "PlusHP_Spawn_", j.ToString() })].ToString();
                string Get2 = data[CFunc.SetString(new string[] { "PlusAttack_Spawn_", j.ToString() })].ToString();
                string Get3 = data[CFunc.SetString(new string[] { "PlusDefence_Spawn_", j.ToString() })].ToString();
                string Get4 = data[CFunc.SetString(new string[] { "PlusCriticalResist_", j.ToString() })].ToString();
                string Get5 = data[CFunc.SetString(new string[] { "Spawn_MonsterLv_", j.ToString() })].ToString();
                zoneMobInfo.Boss.PlusCriticalResist_Spawn = float.Parse(GetBossCritical, CultureInfo.InvariantCulture);
                spawnInfo.Spawn_Index = j;
                spawnInfo.Spawn_MonsterIndex = int.Parse(Get);
                spawnInfo.PlusHP_Spawn = int.Parse(Get1);
                spawnInfo.PlusAttack_Spawn = float.Parse(Get2, CultureInfo.InvariantCulture);
                spawnInfo.PlusDefence_Spawn = float.Parse(Get3, CultureInfo.InvariantCulture);
                spawnInfo.PlusCriticalResist_Spawn = float.Parse(Get4, CultureInfo.InvariantCulture);
                spawnInfo.Spawn_MonsterLv = int.Parse(Get5);

                // A slot whose monster index equals the boss index takes its level, HP, attack,
                // defence and critical values from the boss columns instead of its own. For
                // example, boss 7 and slot monster 7 give a boss slot at Spawn_BossMonsterLv.
                if (zoneMobInfo.Boss.Spawn_MonsterIndex == spawnInfo.Spawn_MonsterIndex)
                {
                    spawnInfo.isBoss = true;
                    spawnInfo.Spawn_MonsterLv = zoneMobInfo.Boss.Spawn_MonsterLv;
                    spawnInfo.PlusHP_Spawn = zoneMobInfo.Boss.PlusHP_Spawn;
                    spawnInfo.PlusAttack_Spawn = zoneMobInfo.Boss.PlusAttack_Spawn;
                    spawnInfo.PlusDefence_Spawn = zoneMobInfo.Boss.PlusDefence_Spawn;
                    spawnInfo.PlusCriticalResist_Spawn = zoneMobInfo.Boss.PlusCriticalResist_Spawn;
                }
                else
                    spawnInfo.isBoss = false;

				zoneMobInfo.Monster.Add(spawnInfo);
			}
            // The key is the row position rather than Index_D or Index_Z, so repeated zone pairs
            // never collide here.
            ZoneInfos.Add(i, zoneMobInfo);
		}
        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.Map, true);
	}
}
