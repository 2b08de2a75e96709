// Stand-in for the game's servers: the answers of the side contents (today's dungeon, piece dungeons, NPC
// quests, tournament), with the counts and progress each account keeps. Rule numbers come from the same data/
// tables the client reads (EtcData, DailyDungeonData, Reward_DataClient).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		public const int ErrNoJoinCount = 104101;

		static partial void AddQuests()
		{
			Func<Request, Account, JsonObject> story = Table["startcontent"];
			Table["startcontent"] = (r, a) => r.Int(1) == 2 ? StartDaily(r, a) : story(r, a);
			Table["getdailydungeonindex"] = (r, a) => new JsonObject { ["e"] = 0, ["DailyDungeonIndex"] = TodayDaily() };
			Table["dailydungeonclear"] = DailyDungeonClear;
		}

		/// <summary>Today's dungeon of DailyDungeonData: Monday 0 to Sunday 6.</summary>
		static int TodayDaily() { return ((int)DateTime.Now.DayOfWeek + 6) % 7; }

		/// <summary>startcontent of today's dungeon (content type 2), arg [.., Level = difficulty, ..]: spends
		/// EtcData ConsumeAPDailyDungeon and one of the day's MAXBattleCountDailyDungeon joins.</summary>
		static JsonObject StartDaily(Request r, Account a)
		{
			int ap = Etc(r, "ConsumeAPDailyDungeon");
			if (a.DailyJoinCount >= Etc(r, "MAXBattleCountDailyDungeon")) { return new JsonObject { ["e"] = ErrNoJoinCount }; }
			if (a.ActionPoint < ap) { return new JsonObject { ["e"] = ErrNoActionPoint }; }
			a.ActionPoint -= ap;
			a.DailyJoinCount++;
			a.DailyIndex = TodayDaily();
			a.DailyDiff = r.Int(4);
			return new JsonObject
			{
				["e"] = 0, ["ActionPoint"] = a.ActionPoint, ["ContentType"] = 2, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["IsChangeDay"] = 0,
				["DungonIndex"] = a.DailyIndex, ["JoinCount"] = a.DailyJoinCount, ["MaxJoinCount"] = Etc(r, "MAXBattleCountDailyDungeon"),
			};
		}

		/// <summary>arg [AccountID, master skill used, gold picked up]: pays the started dungeon's ClearGold of its
		/// difficulty and the gold picked up, exp (half the clear gold), and the evolution stones of its reward
		/// (Reward_DataClient, RewardType EvolutionStoneBlue..Red).</summary>
		static JsonObject DailyDungeonClear(Request r, Account a)
		{
			if (a.DailyIndex < 0) { return new JsonObject { ["e"] = ErrNotCleared }; }
			string[] diff = { "Easy", "Normal", "Hard" };
			Dictionary<string, string> row = RowMaps(r, "DailyDungeonData").Find(d => d["Index"] == a.DailyIndex.ToString());
			int clearGold = int.Parse(row[diff[a.DailyDiff] + "_ClearGold"]), mobGold = Math.Max(0, r.Int(2));
			a.Gold += clearGold + mobGold;
			a.MasterSkillPoint = Math.Min(a.MaxMasterSkillPoint, a.MasterSkillPoint + int.Parse(row["MasterSkillPoint"]));
			JsonArray rewards = new JsonArray();
			Dictionary<string, string> prize = RowMaps(r, "Reward_DataClient").Find(p => p["Index"] == row[diff[a.DailyDiff] + "_RewardIndex"]);
			// RewardType 18..22 (Blue, Gray, Green, Orange, Red): the account's stone and EvolutionColorType.
			int[] stone = { 201, 205, 204, 203, 202 }, color = { 0, 4, 3, 2, 1 };
			int type = prize == null ? 0 : int.Parse(prize["Prize0_Type"]) - 18;
			if (type >= 0 && type < 5)
			{
				int n = int.Parse(prize["Prize0_Values"]);
				a.Stones[stone[type]] = a.Stone(stone[type]) + n;
				rewards.Add(new JsonObject { ["EvolutionStoneType"] = color[type], ["Count"] = n });
			}
			JsonObject reply = new JsonObject
			{
				["e"] = 0,
				["Info"] = new JsonObject
				{
					["DungeonIndex"] = a.DailyIndex, ["JoinLevel"] = a.DailyDiff, ["MaxJoinCount"] = Etc(r, "MAXBattleCountDailyDungeon"), ["JoinCount"] = a.DailyJoinCount,
					["CurrentGold"] = a.Gold, ["ClearGold"] = clearGold, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["IsChangeDay"] = 0, ["GetMobGold"] = mobGold,
					["IsEventGold"] = 0, ["IsEventExp"] = 0,
				},
				["EvolutionStoneInfo"] = new JsonObject
				{
					["EvolutionStoneBlue"] = a.Stone(201), ["EvolutionStoneRed"] = a.Stone(202), ["EvolutionStoneOrange"] = a.Stone(203), ["EvolutionStoneGreen"] = a.Stone(204), ["EvolutionStoneGray"] = a.Stone(205),
				},
				["RewardList"] = rewards,
			};
			a.DailyIndex = -1;
			AddExp(r, a, reply, clearGold / 2);
			return reply;
		}
	}

	public sealed partial class Account
	{
		/// <summary>Today's dungeon: the joins made, and the dungeon and difficulty being fought (-1: none).</summary>
		public int DailyJoinCount;
		public int DailyIndex = -1;
		public int DailyDiff;
	}
}
