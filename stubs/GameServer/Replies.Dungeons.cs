// Stand-in for the game's servers: the story dungeons' and battles' answers (chapters, stages, start, clear,
// revive, give up, sweep, chapter and rotation rewards), with the progress each account keeps. Rule numbers
// come from the same data/ tables the client reads (EtcData, DungeonData, ChapterData, Reward_DataClient,
// User_LevelUpEXPData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Replies
	{
		// Error codes the client shows through Text_Error (CFunc.SetError).
		public const int ErrNoActionPoint = 104001, ErrNoGold = 104002, ErrNoJalsanix = 104003, ErrNotCleared = 104004, ErrNoTicket = 104005, ErrAlreadyTaken = 104006;

		static partial void AddDungeons()
		{
			Table["startcontent"] = StartContent;
			Table["dungeonclear"] = DungeonClear;
			// WebManager.RecvCheckDamage: arg [AccountID, damage, difficulty, mob type]; a 404 would put the client
			// out (KickOut), 200 lets the battle go on: a hit beyond any the tables allow is refused.
			Table["checkdamage"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = r.Long(1) > MaxDamage || r.Long(1) < 0 ? 404 : 200 };
			Table["continuedungeon"] = ContinueDungeon;
			// arg [AccountID, GiveUpType]: a give-up after the master skill was fired has spent its points.
			Table["giveup_dungeon"] = (r, a) => { if (r.Int(1) == 1) { a.MasterSkillPoint = 0; } return new JsonObject { ["e"] = 0, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint }; };
			Table["quickdungeonclear"] = QuickDungeonClear;
			Table["rewarddungeonchapter"] = RewardDungeonChapter;
			Table["rewardchapterrotation"] = RewardChapterRotation;
			Table["addalldungeonclearcount"] = AddAllDungeonClearCount;
			// WebManager.RecvFindbossraid, sent on leaving a dungeon battle: no raid boss has appeared (BossMobIndex
			// -1); the raid area's reply takes this one's place where a battle calls one up.
			if (!Table.ContainsKey("findbossraid")) { Table["findbossraid"] = (r, a) => new JsonObject { ["e"] = 0, ["BossMobIndex"] = -1, ["BossLevel"] = 0 }; }
		}

		const long MaxDamage = 999999;

		/// <summary>arg [AccountID]: revives the fallen party for EtcData DungeonReplayJalsanix gems (25 when the
		/// table has no row, as the client's default).</summary>
		static JsonObject ContinueDungeon(Request r, Account a)
		{
			int cost = Etc(r, "DungeonReplayJalsanix");
			if (cost == 0) { cost = 25; }
			if (a.Jalsanix < cost) { return new JsonObject { ["e"] = ErrNoJalsanix }; }
			a.Jalsanix -= cost;
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonObject { ["CurrentJalsanix"] = a.Jalsanix, ["SpendJalsanix"] = cost } };
		}

		/// <summary>arg [AccountID, chapter, dungeon]: sweeps a stage cleared with two stars or more for
		/// EtcData UseClearTicketCount tickets and a battle's action points, paying as dungeonclear does.</summary>
		static JsonObject QuickDungeonClear(Request r, Account a)
		{
			int chapter = r.Int(1), dungeon = r.Int(2), level;
			Dictionary<string, string> stage = Stage(r, chapter, dungeon);
			int tickets = Math.Max(1, Etc(r, "UseClearTicketCount")), ap = Etc(r, "ConsumeAPMonsterBattle");
			if (stage == null || !a.ClearLevels.TryGetValue(chapter + "-" + dungeon, out level) || level < 2) { return new JsonObject { ["e"] = ErrNotCleared }; }
			if (a.ClearTicket < tickets) { return new JsonObject { ["e"] = ErrNoTicket }; }
			if (a.ActionPoint < ap) { return new JsonObject { ["e"] = ErrNoActionPoint }; }
			a.ClearTicket -= tickets;
			a.ActionPoint -= ap;
			int gold = StageGold(r, a, stage);
			a.Gold += gold;
			JsonObject reply = new JsonObject
			{
				["e"] = 0,
				["ClearInfo"] = new JsonArray(new JsonObject
				{
					["ChapterIndex"] = chapter, ["DungeonIndex"] = dungeon, ["CurrentGold"] = a.Gold, ["ClearGold"] = gold, ["IsEventGold"] = 0, ["IsEventExp"] = 0,
					["CurrentClearTicket"] = a.ClearTicket, ["CurrentActionPoint"] = a.ActionPoint,
				}),
				["RewardList"] = new JsonArray(), ["ChangeList"] = new JsonArray(),
			};
			AddExp(r, a, reply, gold / 2);
			return reply;
		}

		/// <summary>arg [AccountID, chapter]: once every star of the chapter is collected, pays its reward
		/// (Reward_DataClient ChapterRwrd, the row after it for each round played), once.</summary>
		static JsonObject RewardDungeonChapter(Request r, Account a)
		{
			int chapter = r.Int(1), stars = 0;
			Dictionary<string, string> row = RowMaps(r, "ChapterData").Find(c => c["ChapterIndex"] == chapter.ToString());
			foreach (KeyValuePair<string, int> c in a.ClearLevels) { if (c.Key.StartsWith(chapter + "-")) { stars += c.Value; } }
			if (row == null || stars < int.Parse(row["MaxStar"])) { return new JsonObject { ["e"] = ErrNotCleared }; }
			if (a.ChapterRewards.Contains(chapter)) { return new JsonObject { ["e"] = ErrAlreadyTaken }; }
			a.ChapterRewards.Add(chapter);
			JsonObject reply = new JsonObject { ["e"] = 0, ["ChapterIndex"] = chapter };
			Pay(r, a, reply, int.Parse(row["ChapterRwrd"]) + a.AllDungeonClearCount);
			return reply;
		}

		/// <summary>arg [AccountID, chapter]: after ten clears in the chapter, pays the chapter's next mission
		/// reward (ChapterData MissionReward1-4 in turn) and starts the count again.</summary>
		static JsonObject RewardChapterRotation(Request r, Account a)
		{
			int chapter = r.Int(1), index;
			Dictionary<string, string> row = RowMaps(r, "ChapterData").Find(c => c["ChapterIndex"] == chapter.ToString());
			if (row == null || a.RotateCount(chapter) < 10) { return new JsonObject { ["e"] = ErrNotCleared }; }
			a.RotateIndex.TryGetValue(chapter, out index);
			a.Rotations[chapter] = 0;
			a.RotateIndex[chapter] = (index + 1) % 4;
			JsonObject reply = new JsonObject
			{
				["e"] = 0, ["ChapterInfo"] = new JsonObject { ["ChapterIndex"] = chapter, ["DungeonRotateClearIndex"] = a.RotateIndex[chapter], ["DungeonRotateClearCount"] = 0 },
			};
			Pay(r, a, reply, int.Parse(row["MissionReward" + (index + 1)]));
			return reply;
		}

		/// <summary>arg [AccountID]: once the story is cleared, starts it over one round up (the stages' stars
		/// and chapter rewards begin again; mobs and gold grow with the round).</summary>
		static JsonObject AddAllDungeonClearCount(Request r, Account a)
		{
			if (a.IsAllDungeonClear != 1) { return new JsonObject { ["e"] = ErrNotCleared }; }
			a.AllDungeonClearCount++;
			a.IsAllDungeonClear = 0;
			a.ClearChapter = 0;
			a.ClearDungeon = 0;
			a.ClearLevels.Clear();
			a.ChapterRewards.Clear();
			a.Rotations.Clear();
			a.RotateIndex.Clear();
			return new JsonObject { ["e"] = 0, ["AllDungeonClearCount"] = a.AllDungeonClearCount, ["ClearChapterIndex"] = a.ClearChapter, ["ClearDungeonIndex"] = a.ClearDungeon };
		}

		/// <summary>Pays the prizes of a Reward_DataClient row into the account: RewardList names them,
		/// ChangeList carries the new totals (WebManager.GetRewardItems).</summary>
		static void Pay(Request r, Account a, JsonObject reply, int rewardIndex)
		{
			JsonArray got = new JsonArray(), changes = new JsonArray();
			Dictionary<string, string> row = RowMaps(r, "Reward_DataClient").Find(w => w["Index"] == rewardIndex.ToString());
			for (int i = 0; row != null && i < 4; i++)
			{
				int type = int.Parse(row["Prize" + i + "_Type"]), value = int.Parse(row["Prize" + i + "_Values"]);
				JsonObject change = new JsonObject { ["Type"] = type };
				switch (type)
				{
					case 1: a.Gold += value; change["Gold"] = a.Gold; break;
					case 2: a.Jalsanix += value; change["Jalsanix"] = a.Jalsanix; break;
					case 11: a.ClearTicket += value; change["ClearTicket"] = a.ClearTicket; break;
					default: continue;
				}
				got.Add(new JsonObject { ["Type"] = type, ["SubIndex"] = int.Parse(row["Prize" + i + "_SubIndex"]), ["Value"] = value, ["ReceiveType"] = 0 });
				changes.Add(change);
			}
			reply["RewardList"] = got;
			reply["ChangeList"] = changes;
		}

		/// <summary>A stage's clear gold: DungeonData Gold, plus EtcData InstalmentGoldConstant for each round
		/// played (up to InstalmentGoldMAXCount), as the stage screens show it.</summary>
		static int StageGold(Request r, Account a, Dictionary<string, string> stage)
		{
			return int.Parse(stage["Gold"]) + Etc(r, "InstalmentGoldConstant") * Math.Min(a.AllDungeonClearCount, Etc(r, "InstalmentGoldMAXCount"));
		}

		/// <summary>arg [AccountID, content type, isTutorial, DungeonIndex, Level, isbuff, isCapture, isMasterSkill]:
		/// spends the action points of a battle (EtcData ConsumeAPMonsterBattle) and the gold of the chosen items
		/// (RefillCaptureCountPrice, RefillMasterSkillPrice); the master skill item fills the master skill points.</summary>
		static JsonObject StartContent(Request r, Account a)
		{
			int ap = Etc(r, "ConsumeAPMonsterBattle");
			int gold = (r.Int(6) == 1 ? Etc(r, "RefillCaptureCountPrice") : 0) + (r.Int(7) == 1 ? Etc(r, "RefillMasterSkillPrice") : 0);
			if (a.ActionPoint < ap) { return new JsonObject { ["e"] = ErrNoActionPoint }; }
			if (a.Gold < gold) { return new JsonObject { ["e"] = ErrNoGold }; }
			a.ActionPoint -= ap;
			a.Gold -= gold;
			if (r.Int(7) == 1) { a.MasterSkillPoint = a.MaxMasterSkillPoint; }
			return new JsonObject
			{
				["e"] = 0, ["ActionPoint"] = a.ActionPoint, ["ContentType"] = r.Int(1), ["CurrentMasterSkillPoint"] = a.MasterSkillPoint,
				["HelpItem"] = r.Int(5), ["CurrentGold"] = a.Gold, ["CurrentJalsanix"] = a.Jalsanix,
			};
		}

		/// <summary>arg [AccountID, chapter, dungeon, turns, deaths, master skill used, drops x5, gold picked up]:
		/// pays the stage's gold (DungeonData Gold, plus EtcData InstalmentGoldConstant a round) and the gold
		/// picked up, the stage's exp (half its gold), marks the stage cleared (three stars, fewer when heroes
		/// fell) and opens the next one; the master skill's use spends its points before the stage adds its own.</summary>
		static JsonObject DungeonClear(Request r, Account a)
		{
			int chapter = r.Int(1), dungeon = r.Int(2), deaths = r.Int(4);
			Dictionary<string, string> stage = Stage(r, chapter, dungeon);
			if (stage == null) { return new JsonObject { ["e"] = ErrNotCleared }; }
			int clearGold = StageGold(r, a, stage);
			int mobGold = Math.Max(0, r.Int(11));
			a.Gold += clearGold + mobGold;
			int level = Math.Max(1, 3 - deaths);
			string key = chapter + "-" + dungeon;
			int before;
			a.ClearLevels.TryGetValue(key, out before);
			a.ClearLevels[key] = Math.Max(before, level);
			bool openNext = false;
			int stages = RowMaps(r, "DungeonData").FindAll(s => s["ChapterIndex"] == chapter.ToString()).Count;
			if (chapter == a.ClearChapter && dungeon >= a.ClearDungeon)
			{
				a.ClearDungeon = dungeon;
				if (dungeon == stages - 1 && RowMaps(r, "ChapterData").Exists(c => c["ChapterIndex"] == (chapter + 1).ToString()))
				{
					a.ClearChapter = chapter + 1;
					a.ClearDungeon = 0;
					openNext = true;
				}
				else if (dungeon == stages - 1) { a.IsAllDungeonClear = 1; }
			}
			if (r.Int(5) == 1) { a.MasterSkillPoint = 0; }
			a.MasterSkillPoint = Math.Min(a.MaxMasterSkillPoint, a.MasterSkillPoint + int.Parse(stage["MasterSkillPoint"]));
			int rotations;
			a.Rotations.TryGetValue(chapter, out rotations);
			a.Rotations[chapter] = Math.Min(10, rotations + 1);
			JsonObject reply = new JsonObject
			{
				["e"] = 0,
				["ClearInfo"] = new JsonArray(new JsonObject
				{
					["ChapterIndex"] = chapter, ["DungeonIndex"] = dungeon, ["CurrentGold"] = a.Gold, ["ClearGold"] = clearGold, ["ClearLevel"] = a.ClearLevels[key],
					["ClearChapterIndex"] = a.ClearChapter, ["ClearDungeonIndex"] = a.ClearDungeon, ["DungeonRotateClearIndex"] = a.RotateIndex.GetValueOrDefault(chapter), ["DungeonRotateClearCount"] = a.RotateCount(chapter),
					["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["IsAllDungeonClear"] = a.IsAllDungeonClear, ["IsOpenBoss"] = 0, ["IsOpenNextChapter"] = openNext ? 1 : 0,
					["GetMobGold"] = mobGold, ["IsEventGold"] = 0, ["IsEventExp"] = 0,
				}),
				["RewardList"] = new JsonArray(), ["ChangeList"] = new JsonArray(),
			};
			AddExp(r, a, reply, clearGold / 2);
			return reply;
		}

		/// <summary>Adds exp to the account; each RequireEXP of User_LevelUpEXPData reached is a level up, which
		/// brings the next level's action points and team cost (ChangeExp and LevelUpInfo of the reply).</summary>
		static void AddExp(Request r, Account a, JsonObject reply, int exp)
		{
			a.Exp += exp;
			bool up = false;
			while (true)
			{
				Dictionary<string, string> now = RowMaps(r, "User_LevelUpEXPData").Find(l => l["UserLevel"] == a.UserLevel.ToString());
				Dictionary<string, string> next = RowMaps(r, "User_LevelUpEXPData").Find(l => l["UserLevel"] == (a.UserLevel + 1).ToString());
				if (now == null || next == null || a.Exp < int.Parse(now["RequireEXP"])) { break; }
				a.Exp -= int.Parse(now["RequireEXP"]);
				a.UserLevel++;
				a.MaxActionPoint = int.Parse(next["TotalActionPoint"]);
				a.ActionPoint = Math.Max(a.ActionPoint, a.MaxActionPoint);
				a.TeamCost = int.Parse(next["TeamCost"]);
				up = true;
			}
			reply["ChangeExp"] = new JsonArray(new JsonObject { ["UserLevel"] = a.UserLevel, ["Exp"] = a.Exp, ["IsLevelUp"] = up ? 1 : 0, ["AddExp"] = exp });
			reply["LevelUpInfo"] = new JsonArray(new JsonObject { ["CurrentActionPoint"] = a.ActionPoint, ["MaxActionPoint"] = a.MaxActionPoint, ["RemainSec"] = 0, ["TeamCost"] = a.TeamCost });
		}

		/// <summary>userinfo's dungeoninfo: a row for every stage of the story (DungeonData), with its stars
		/// (ClearLevel 0: not cleared), its chapter's state and rotation count.</summary>
		static JsonArray DungeonInfo(Request r, Account a)
		{
			JsonArray list = new JsonArray();
			foreach (Dictionary<string, string> s in RowMaps(r, "DungeonData"))
			{
				int chapter = int.Parse(s["ChapterIndex"]);
				int level;
				a.ClearLevels.TryGetValue(chapter + "-" + s["DungeonIndex"], out level);
				list.Add(new JsonObject
				{
					["ChapterIndex"] = chapter, ["DungeonIndex"] = int.Parse(s["DungeonIndex"]), ["ClearLevel"] = level, ["IsChapterClear"] = chapter < a.ClearChapter ? 1 : 0,
					["IsChapterGetReward"] = a.ChapterRewards.Contains(chapter) ? 1 : 0, ["DungeonRotateClearCount"] = a.RotateCount(chapter), ["DungeonRotateClearIndex"] = a.RotateIndex.GetValueOrDefault(chapter),
				});
			}
			return list;
		}

		static Dictionary<string, string> Stage(Request r, int chapter, int dungeon)
		{
			return RowMaps(r, "DungeonData").Find(s => s["ChapterIndex"] == chapter.ToString() && s["DungeonIndex"] == dungeon.ToString());
		}
	}

	public sealed partial class Account
	{
		/// <summary>The story progress: the open chapter and its last cleared stage (0 before any).</summary>
		public int ClearChapter;
		public int ClearDungeon;
		/// <summary>Stars (1-3) of each cleared stage, keyed "chapter-dungeon".</summary>
		public Dictionary<string, int> ClearLevels = new Dictionary<string, int>();
		public int AllDungeonClearCount;
		public int IsAllDungeonClear;
		/// <summary>Chapters whose chapter reward was taken.</summary>
		public List<int> ChapterRewards = new List<int>();
		public int ClearTicket;
		public int MasterSkillPoint;
		public int MaxMasterSkillPoint = 10;

		/// <summary>Clears in each chapter since its last rotation reward (up to ten), and which of its four
		/// mission rewards comes next.</summary>
		public Dictionary<int, int> Rotations = new Dictionary<int, int>();
		public Dictionary<int, int> RotateIndex = new Dictionary<int, int>();
		public int RotateCount(int chapter) { int n; Rotations.TryGetValue(chapter, out n); return n; }
	}
}
