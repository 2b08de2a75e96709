// Stand-in for the game's servers: the raid bosses. A boss appears for an account of level 10 or more when it
// leaves a dungeon and has no boss of its own; it stays RaidBossTimeStep1 seconds (EtcData), its owner's
// friends may hit it first, its owner in the last RaidBossTimeStep2 seconds. Bosses are kept by the GameState
// and seen by every account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>The raid boss's MobData row (the stage bosses' orc chief).</summary>
		public const int RaidBossMob = 14004;

		static partial void AddRaid()
		{
			Table["bossraidlist"] = BossRaidList;
			Table["findbossraid"] = FindBossRaid;
		}

		/// <summary>arg [AccountID], sent on leaving a dungeon with no boss about: the account's boss, which
		/// appears now for an account of level 10 or more that has none (BossMobIndex -1: none).</summary>
		static JsonObject FindBossRaid(Request r, Account a)
		{
			RaidBoss b = r.State.BossOf(a);
			if (b == null && a.UserLevel >= 10)
			{
				Dictionary<string, string> mob = RowMaps(r, "MobData").Find(m => m["Index"] == RaidBossMob.ToString());
				int hp = int.Parse(mob["HitPoint"]) + int.Parse(mob["HPIncreaseStep1"]) * (a.UserLevel - 1);
				b = new RaidBoss
				{
					Index = r.State.NextBossIndex++, Owner = a.AccountID, MobIndex = RaidBossMob, Level = a.UserLevel, TotalHP = hp, RemainHP = hp,
					Ends = DateTime.Now.AddSeconds(Etc(r, "RaidBossTimeStep1")),
				};
				r.State.Bosses.Add(b);
			}
			return new JsonObject { ["e"] = 0, ["BossMobIndex"] = b == null ? -1 : b.MobIndex, ["BossLevel"] = b == null ? 0 : b.Level };
		}

		/// <summary>arg [AccountID, UiVisible]: the account's own boss (MyBossRaid) and the bosses of it and its
		/// friends (BossRaidList); a friend's boss is active while the friends' time lasts.</summary>
		static JsonObject BossRaidList(Request r, Account a)
		{
			JsonObject reply = new JsonObject { ["e"] = 0 };
			RaidBoss mine = r.State.BossOf(a);
			if (mine != null)
			{
				reply["MyBossRaid"] = new JsonObject
				{
					["BossMobIndex"] = mine.MobIndex, ["JoinCount"] = mine.Hits(a.AccountID), ["IsEnd"] = mine.RemainHP <= 0 || mine.RemainSec() <= 0 ? 1 : 0,
					["RemainTime"] = mine.RemainHP <= 0 ? 0 : mine.RemainSec(), ["UiVisible"] = r.Int(1),
				};
			}
			JsonArray list = new JsonArray();
			foreach (RaidBoss b in r.State.Bosses.Where(b => b.Owner == a.AccountID || a.Friends.Contains(b.Owner)))
			{
				list.Add(new JsonObject
				{
					["Index"] = b.Index, ["AccountID"] = b.Owner, ["NickName"] = r.State.Accounts[b.Owner].NickName, ["BossMobIndex"] = b.MobIndex,
					["BossTotalHP"] = b.TotalHP, ["BossRemainHP"] = b.RemainHP, ["JoinUserCount"] = b.Damage.Count, ["Level"] = b.Level,
					["IsActive"] = b.RemainHP > 0 && b.RemainSec() > Etc(r, "RaidBossTimeStep2") ? 1 : 0, ["RemainTime"] = b.RemainSec(),
				});
			}
			reply["BossRaidList"] = list;
			return reply;
		}
	}

	/// <summary>A raid boss: whose it is, its hit points and end, the damage each account did.</summary>
	public sealed class RaidBoss
	{
		public int Index, Owner, MobIndex, Level, TotalHP, RemainHP;
		public DateTime Ends;
		public readonly Dictionary<int, long> Damage = new Dictionary<int, long>();
		public readonly Dictionary<int, int> HitCounts = new Dictionary<int, int>();
		public readonly List<int> Rewarded = new List<int>();
		public int RemainSec() { return Math.Max(0, (int)(Ends - DateTime.Now).TotalSeconds); }
		public int Hits(int account) { int n; HitCounts.TryGetValue(account, out n); return n; }
	}

	public sealed partial class GameState
	{
		public readonly List<RaidBoss> Bosses = new List<RaidBoss>();
		public int NextBossIndex = 1;
		/// <summary>The account's own boss that is not yet rewarded (null: none).</summary>
		public RaidBoss BossOf(Account a) { return Bosses.Find(b => b.Owner == a.AccountID && !b.Rewarded.Contains(a.AccountID)); }
	}
}
