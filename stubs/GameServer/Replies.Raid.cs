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
			Table["hitbossraid"] = HitBossRaid;
			Table["bossraidjoinuser"] = BossRaidJoinUser;
			Table["rewardbossraid"] = RewardBossRaid;
		}

		/// <summary>The reward row (Reward_DataClient) of a beaten boss: raid coins.</summary>
		const string BeatenBossReward = "10007";

		/// <summary>arg [AccountID, BossRaidIndex]: the end of the account's boss, once: a beaten boss pays
		/// its reward's raid coins (RewardType RaidCoin 9), one that got away nothing; the boss is then gone.</summary>
		static JsonObject RewardBossRaid(Request r, Account a)
		{
			RaidBoss b = r.State.Bosses.Find(x => x.Index == r.Int(1) && (x.Owner == a.AccountID || x.Damage.ContainsKey(a.AccountID)));
			if (b == null || (b.RemainHP > 0 && b.RemainSec() > 0)) { return new JsonObject { ["e"] = ErrNotCleared }; }
			if (b.Rewarded.Contains(a.AccountID)) { return new JsonObject { ["e"] = ErrAlreadyTaken }; }
			b.Rewarded.Add(a.AccountID);
			bool killed = b.RemainHP <= 0;
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			Dictionary<string, string> prize = RowMaps(r, "Reward_DataClient").Find(p => p["Index"] == BeatenBossReward);
			if (killed && prize != null)
			{
				int n = int.Parse(prize["Prize0_Values"]);
				a.RaidCoin += n;
				rewards.Add(new JsonObject { ["Type"] = 9, ["SubIndex"] = -1, ["Value"] = n, ["ReceiveType"] = 0 });
				changes.Add(new JsonObject { ["Type"] = 9, ["RaidCoin"] = a.RaidCoin });
			}
			return new JsonObject
			{
				["e"] = 0, ["RewardList"] = rewards, ["ChangeList"] = changes,
				["Info"] = new JsonObject { ["BossIndex"] = b.MobIndex, ["BossLevel"] = b.Level, ["IsKill"] = killed ? 1 : 0 },
			};
		}

		/// <summary>arg [AccountID, OwnerAccountID, BossRaidIndex]: the accounts that hit the boss, the most damage
		/// first.</summary>
		static JsonObject BossRaidJoinUser(Request r, Account a)
		{
			RaidBoss b = r.State.Bosses.Find(x => x.Index == r.Int(2) && x.Owner == r.Int(1));
			if (b == null) { return new JsonObject { ["e"] = ErrNotCleared }; }
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, long> d in b.Damage.OrderByDescending(d => d.Value))
			{
				Account u = r.State.Accounts[d.Key];
				list.Add(new JsonObject { ["MasterIndex"] = u.MasterIndex, ["Level"] = u.UserLevel, ["NickName"] = u.NickName, ["TotalHit"] = d.Value });
			}
			return new JsonObject { ["e"] = 0, ["TotalBossHP"] = b.TotalHP, ["OwnerAccountID"] = b.Owner, ["BossJoinUserList"] = list };
		}

		/// <summary>arg [AccountID, OwnerAccountID, BossRaidIndex, damage]: a hit on a boss, the account's first on
		/// it free and each further one for EtcData RaidBossEnterCost gems; the damage comes off its hit points.
		/// RemainHitPoint + HitPoint is what the boss had before the hit (RecvHitBossRaid adds them back).</summary>
		static JsonObject HitBossRaid(Request r, Account a)
		{
			RaidBoss b = r.State.Bosses.Find(x => x.Index == r.Int(2) && x.Owner == r.Int(1));
			if (b == null || b.RemainHP <= 0 || b.RemainSec() <= 0) { return new JsonObject { ["e"] = ErrNotCleared }; }
			int cost = b.Hits(a.AccountID) == 0 ? 0 : Etc(r, "RaidBossEnterCost");
			if (a.Jalsanix < cost) { return new JsonObject { ["e"] = ErrNoJalsanix }; }
			a.Jalsanix -= cost;
			int before = b.RemainHP, hit = Math.Min(before, (int)Math.Max(0, r.Long(3)));
			b.RemainHP -= hit;
			b.HitCounts[a.AccountID] = b.Hits(a.AccountID) + 1;
			long done;
			b.Damage.TryGetValue(a.AccountID, out done);
			b.Damage[a.AccountID] = done + hit;
			return new JsonObject
			{
				["e"] = 0, ["RewardList"] = new JsonArray(), ["ChangeList"] = new JsonArray(),
				["Info"] = new JsonObject { ["Jalsanix"] = a.Jalsanix, ["SpendJalsanix"] = cost, ["BossRaidIndex"] = b.Index, ["RemainHitPoint"] = before - hit, ["HitPoint"] = hit, ["GetRaidCoin"] = 0 },
			};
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
