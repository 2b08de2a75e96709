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
		/// fell) and opens the next one.</summary>
		static JsonObject DungeonClear(Request r, Account a)
		{
			int chapter = r.Int(1), dungeon = r.Int(2), deaths = r.Int(4);
			Dictionary<string, string> stage = Stage(r, chapter, dungeon);
			if (stage == null) { return new JsonObject { ["e"] = ErrNotCleared }; }
			int clearGold = int.Parse(stage["Gold"]) + Etc(r, "InstalmentGoldConstant") * Math.Min(a.AllDungeonClearCount, Etc(r, "InstalmentGoldMAXCount"));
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
			a.MasterSkillPoint = Math.Min(a.MaxMasterSkillPoint, a.MasterSkillPoint + int.Parse(stage["MasterSkillPoint"]));
			JsonObject reply = new JsonObject
			{
				["e"] = 0,
				["ClearInfo"] = new JsonArray(new JsonObject
				{
					["ChapterIndex"] = chapter, ["DungeonIndex"] = dungeon, ["CurrentGold"] = a.Gold, ["ClearGold"] = clearGold, ["ClearLevel"] = a.ClearLevels[key],
					["ClearChapterIndex"] = a.ClearChapter, ["ClearDungeonIndex"] = a.ClearDungeon, ["DungeonRotateClearIndex"] = 0, ["DungeonRotateClearCount"] = a.RotateCount(chapter),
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
					["IsChapterGetReward"] = a.ChapterRewards.Contains(chapter) ? 1 : 0, ["DungeonRotateClearCount"] = a.RotateCount(chapter), ["DungeonRotateClearIndex"] = 0,
				});
			}
			return list;
		}

		static Dictionary<string, string> Stage(Request r, int chapter, int dungeon)
		{
			return RowMaps(r, "DungeonData").Find(s => s["ChapterIndex"] == chapter.ToString() && s["DungeonIndex"] == dungeon.ToString());
		}

		/// <summary>An EtcData value by its name (0 when the table has no row of it).</summary>
		static int Etc(Request r, string name)
		{
			Dictionary<string, string> row = RowMaps(r, "EtcData").Find(e => e["Index"] == name);
			return row == null ? 0 : (int)double.Parse(row["Value"], System.Globalization.CultureInfo.InvariantCulture);
		}

		static readonly Dictionary<string, List<Dictionary<string, string>>> s_tables = new Dictionary<string, List<Dictionary<string, string>>>();
		/// <summary>The rows of a data/ table (one &lt;body&gt; a row) as name/value pairs, read once.</summary>
		static List<Dictionary<string, string>> RowMaps(Request r, string table)
		{
			string file = Path.Combine(r.State.Settings.DataFolder, table + ".xml");
			List<Dictionary<string, string>> rows;
			if (s_tables.TryGetValue(file, out rows)) { return rows; }
			rows = new List<Dictionary<string, string>>();
			foreach (XElement body in XDocument.Load(file).Root.Elements("body"))
			{
				Dictionary<string, string> row = new Dictionary<string, string>();
				foreach (XAttribute at in body.Attributes()) { row[at.Name.LocalName] = at.Value; }
				rows.Add(row);
			}
			return s_tables[file] = rows;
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

		/// <summary>How many of a chapter's stages are cleared (the rotation count of the chapter bonus).</summary>
		public int RotateCount(int chapter)
		{
			int n = 0;
			foreach (string k in ClearLevels.Keys) { if (k.StartsWith(chapter + "-")) { n++; } }
			return n;
		}
	}
}
