// Stand-in for the game's servers: the answers of the side contents (today's dungeon, piece dungeons, NPC
// quests, tournament), with the counts and progress each account keeps. Rule numbers come from the same data/
// tables the client reads (EtcData, DailyDungeonData, PieceDungeonData, QuestData, Reward_DataClient).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		public const int ErrNoJoinCount = 104101;

		static partial void AddQuests()
		{
			Func<Request, Account, JsonObject> story = Table["startcontent"];
			Table["startcontent"] = (r, a) => r.Int(1) == 2 ? StartDaily(r, a) : r.Int(1) == 1 ? StartPiece(r, a) : story(r, a);
			Table["piecedungeonclear"] = PieceDungeonClear;
			Table["addpiecedungeoncount"] = AddPieceDungeonCount;
			Table["questclear"] = QuestClear;
			Table["endquest"] = EndQuest;
			Table["getdailydungeonindex"] = (r, a) => new JsonObject { ["e"] = 0, ["DailyDungeonIndex"] = TodayDaily() };
			Table["dailydungeonclear"] = DailyDungeonClear;
		}

		/// <summary>Today's dungeon of DailyDungeonData: Monday 1 to Sunday 7 (as CameraEventVillage counts them).</summary>
		static int TodayDaily() { return ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1; }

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
			Dictionary<string, string> row = RowMaps(r, "DailyDungeonData").Find(d => d["Index"] == a.DailyIndex.ToString());
			int clearGold = int.Parse(row[Diffs[a.DailyDiff] + "_ClearGold"]), mobGold = Math.Max(0, r.Int(2));
			a.Gold += clearGold + mobGold;
			if (r.Int(1) == 1) { a.MasterSkillPoint = 0; }
			a.MasterSkillPoint = Math.Min(a.MaxMasterSkillPoint, a.MasterSkillPoint + int.Parse(row["MasterSkillPoint"]));
			JsonArray rewards = new JsonArray();
			Dictionary<string, string> prize = RowMaps(r, "Reward_DataClient").Find(p => p["Index"] == row[Diffs[a.DailyDiff] + "_RewardIndex"]);
			// RewardType 18..22 (Blue, Gray, Green, Orange, Red): the stone's item id (EvolutionColorType, StoneInfo.ID).
			int[] stone = { 201, 205, 204, 203, 202 };
			int type = prize == null ? 0 : int.Parse(prize["Prize0_Type"]) - 18;
			if (type >= 0 && type < 5)
			{
				int n = int.Parse(prize["Prize0_Values"]);
				a.Stones[stone[type]] = a.Stone(stone[type]) + n;
				rewards.Add(new JsonObject { ["EvolutionStoneType"] = stone[type], ["Count"] = n });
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

		/// <summary>The account's runs of a piece dungeon, begun with the day's EtcData MAXBattleCountPieceDungeon joins.</summary>
		static PieceRun Piece(Request r, Account a, int index)
		{
			PieceRun p;
			if (!a.PieceRuns.TryGetValue(index, out p)) { a.PieceRuns[index] = p = new PieceRun { MaxJoinCount = Etc(r, "MAXBattleCountPieceDungeon") }; }
			return p;
		}

		static readonly string[] Diffs = { "Easy", "Normal", "Hard" };

		/// <summary>userinfo's PieceDungeonInfo: each piece dungeon of PieceDungeonData with the account's joins
		/// and the difficulties it cleared.</summary>
		static JsonArray PieceDungeonInfo(Request r, Account a)
		{
			JsonArray list = new JsonArray();
			foreach (Dictionary<string, string> d in RowMaps(r, "PieceDungeonData")) { list.Add(PieceJson(r, a, int.Parse(d["Index"]))); }
			return list;
		}

		static JsonObject PieceJson(Request r, Account a, int index)
		{
			PieceRun p = Piece(r, a, index);
			return new JsonObject
			{
				["DungeonIndex"] = index, ["MaxJoinCount"] = p.MaxJoinCount, ["JoinCount"] = p.JoinCount,
				["IsEasyClear"] = p.Cleared[0] ? 1 : 0, ["IsNormalClear"] = p.Cleared[1] ? 1 : 0, ["IsHardClear"] = p.Cleared[2] ? 1 : 0,
			};
		}

		/// <summary>startcontent of a piece dungeon (content type 1), arg [.., DungeonIndex, Level = difficulty, ..]:
		/// spends EtcData ConsumeAPPieceDungeon and one of the dungeon's joins.</summary>
		static JsonObject StartPiece(Request r, Account a)
		{
			int ap = Etc(r, "ConsumeAPPieceDungeon");
			PieceRun p = Piece(r, a, r.Int(3));
			if (p.JoinCount >= p.MaxJoinCount) { return new JsonObject { ["e"] = ErrNoJoinCount }; }
			if (a.ActionPoint < ap) { return new JsonObject { ["e"] = ErrNoActionPoint }; }
			a.ActionPoint -= ap;
			p.JoinCount++;
			p.Diff = r.Int(4);
			return new JsonObject
			{
				["e"] = 0, ["ActionPoint"] = a.ActionPoint, ["ContentType"] = 1, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["IsChangeDay"] = 0,
				["DungonIndex"] = r.Int(3), ["JoinCount"] = p.JoinCount, ["MaxJoinCount"] = p.MaxJoinCount,
			};
		}

		/// <summary>arg [AccountID, DungeonIndex, master skill used, gold picked up]: pays the difficulty's ClearGold
		/// and the gold picked up, exp (half the clear gold), and the pieces of its reward (Reward_DataClient,
		/// RewardType CardPiece: SubIndex the hero, Values the count); a first clear of the difficulty pays its
		/// first reward's pieces too.</summary>
		static JsonObject PieceDungeonClear(Request r, Account a)
		{
			int index = r.Int(1);
			Dictionary<string, string> row = RowMaps(r, "PieceDungeonData").Find(d => d["Index"] == index.ToString());
			PieceRun p = row == null ? null : Piece(r, a, index);
			if (p == null || p.Diff < 0) { return new JsonObject { ["e"] = ErrNotCleared }; }
			string diff = Diffs[p.Diff];
			int clearGold = int.Parse(row[diff + "_ClearGold"]), mobGold = Math.Max(0, r.Int(3));
			a.Gold += clearGold + mobGold;
			if (r.Int(2) == 1) { a.MasterSkillPoint = 0; }
			a.MasterSkillPoint = Math.Min(a.MaxMasterSkillPoint, a.MasterSkillPoint + int.Parse(row["MasterSkillPoint"]));
			bool first = !p.Cleared[p.Diff];
			p.Cleared[p.Diff] = true;
			JsonArray got = PayPieces(r, a, row[diff + "_RewardIndex"]), firstGot = first ? PayPieces(r, a, row[diff + "_FirstRewardIndex"]) : new JsonArray();
			JsonObject info = PieceJson(r, a, index);
			info["JoinLevel"] = p.Diff; info["ClearGold"] = clearGold; info["CurrentGold"] = a.Gold; info["IsEventGold"] = 0; info["IsEventExp"] = 0;
			info["CurrentMasterSkillPoint"] = a.MasterSkillPoint; info["IsFirstClear"] = first ? 1 : 0; info["IsChangeDay"] = 0; info["GetMobGold"] = mobGold;
			JsonArray totals = new JsonArray();
			foreach (KeyValuePair<int, int> pc in a.Pieces) { totals.Add(new JsonObject { ["MobIndex"] = pc.Key, ["Count"] = pc.Value }); }
			JsonObject reply = new JsonObject { ["e"] = 0, ["Info"] = info, ["PieceList"] = got, ["FirstPieceList"] = firstGot, ["ChangePieceList"] = totals };
			p.Diff = -1;
			AddExp(r, a, reply, clearGold / 2);
			return reply;
		}

		/// <summary>Adds the hero pieces of a Reward_DataClient row (RewardType CardPiece = 13) to the account.</summary>
		static JsonArray PayPieces(Request r, Account a, string rewardIndex)
		{
			JsonArray got = new JsonArray();
			Dictionary<string, string> prize = RowMaps(r, "Reward_DataClient").Find(p => p["Index"] == rewardIndex);
			if (prize == null || prize["Prize0_Type"] != "13") { return got; }
			int mob = int.Parse(prize["Prize0_SubIndex"]), n = int.Parse(prize["Prize0_Values"]), have;
			a.Pieces.TryGetValue(mob, out have);
			a.Pieces[mob] = have + n;
			got.Add(new JsonObject { ["MobIndex"] = mob, ["Count"] = n });
			return got;
		}

		/// <summary>arg [AccountID]: more joins (EtcData MAXBattleCountPieceDungeon, up to LimitBattleCountPieceDungeon)
		/// for the piece dungeons whose joins are used up, for PieceDungeonBattleCountPrice gems.</summary>
		static JsonObject AddPieceDungeonCount(Request r, Account a)
		{
			int price = Etc(r, "PieceDungeonBattleCountPrice"), limit = Etc(r, "LimitBattleCountPieceDungeon");
			List<int> spent = new List<int>();
			foreach (Dictionary<string, string> d in RowMaps(r, "PieceDungeonData"))
			{
				PieceRun p = Piece(r, a, int.Parse(d["Index"]));
				if (p.JoinCount >= p.MaxJoinCount && p.MaxJoinCount < limit) { spent.Add(int.Parse(d["Index"])); }
			}
			if (spent.Count == 0) { return new JsonObject { ["e"] = ErrNoJoinCount }; }
			if (a.Jalsanix < price) { return new JsonObject { ["e"] = ErrNoJalsanix }; }
			a.Jalsanix -= price;
			JsonArray list = new JsonArray();
			foreach (int i in spent)
			{
				PieceRun p = Piece(r, a, i);
				p.MaxJoinCount = Math.Min(limit, p.MaxJoinCount + Etc(r, "MAXBattleCountPieceDungeon"));
				list.Add(PieceJson(r, a, i));
			}
			return new JsonObject { ["e"] = 0, ["CurrentJalsanix"] = a.Jalsanix, ["SpendJalsanix"] = price, ["PieceDungeonList"] = list };
		}

		/// <summary>arg [AccountID, QuestNum, gold picked up]: the battle of the account's current quest is won
		/// (the quest may be turned in); pays the gold picked up.</summary>
		static JsonObject QuestClear(Request r, Account a)
		{
			if (r.Int(1) != a.QuestNum) { return new JsonObject { ["e"] = ErrNotCleared }; }
			a.QuestWon = a.QuestNum;
			a.Gold += Math.Max(0, r.Int(2));
			return new JsonObject { ["e"] = 0, ["CurrentGold"] = a.Gold, ["GetMobGold"] = Math.Max(0, r.Int(2)) };
		}

		/// <summary>arg [AccountID, QuestNum, master skill used]: turns in the current quest, its battle won
		/// (quests of type Friend have none; those of type Duel end in the tournament's result and the client's
		/// boss-escape quests 52 and 55 in UIQuestEvent, all without questclear): pays its reward's gold, gems and exp
		/// (QuestData RewardIndex of Reward_DataClient, RewardType Gold 1, Jalsanix 2, Exp 3) and moves QuestNum on to
		/// the next quest of QuestData (IsAllClear past the last, whose reply keeps the quest turned in: the client
		/// reads its row for the result and the Village, and the login's QuestNum past the table shows no quest).</summary>
		static JsonObject EndQuest(Request r, Account a)
		{
			Dictionary<string, string> quest = RowMaps(r, "QuestData").Find(q => q["Index"] == a.QuestNum.ToString());
			if (r.Int(1) != a.QuestNum || quest == null || (quest["Type"] != "Friend" && quest["Type"] != "Duel" && a.QuestNum != 52 && a.QuestNum != 55 && a.QuestWon != a.QuestNum)) { return new JsonObject { ["e"] = ErrNotCleared }; }
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			int exp = 0;
			Dictionary<string, string> prize = RowMaps(r, "Reward_DataClient").Find(p => p["Index"] == quest["RewardIndex"]);
			for (int i = 0; prize != null && i < 4; i++)
			{
				int type = int.Parse(prize["Prize" + i + "_Type"]), n = int.Parse(prize["Prize" + i + "_Values"]);
				if (type == 1) { a.Gold += n; changes.Add(new JsonObject { ["Type"] = 1, ["Gold"] = a.Gold }); }
				else if (type == 2) { a.Jalsanix += n; changes.Add(new JsonObject { ["Type"] = 2, ["Jalsanix"] = a.Jalsanix }); }
				else if (type == 3) { exp += n; }
				else { continue; }
				rewards.Add(new JsonObject { ["Type"] = type, ["SubIndex"] = int.Parse(prize["Prize" + i + "_SubIndex"]), ["Value"] = n, ["ReceiveType"] = 0 });
			}
			List<Dictionary<string, string>> later = RowMaps(r, "QuestData").FindAll(q => int.Parse(q["Index"]) > a.QuestNum);
			bool all = later.Count == 0;
			a.QuestNum = all ? a.QuestNum + 1 : later.ConvertAll(q => int.Parse(q["Index"])).Min();
			JsonObject o = new JsonObject
			{
				["e"] = 0, ["RewardList"] = rewards, ["ChangeList"] = changes,
				["Info"] = new JsonArray(new JsonObject { ["QuestNum"] = all ? r.Int(1) : a.QuestNum, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["IsAllClear"] = all ? 1 : 0 }),
			};
			AddExp(r, a, o, exp);
			return o;
		}
	}

	/// <summary>An account's runs of one piece dungeon: joins, the difficulty being fought (-1: none), the
	/// difficulties cleared.</summary>
	public sealed class PieceRun
	{
		public int JoinCount, MaxJoinCount, Diff = -1;
		public readonly bool[] Cleared = new bool[3];
	}

	public sealed partial class Account
	{
		/// <summary>Today's dungeon: the joins made, and the dungeon and difficulty being fought (-1: none).</summary>
		public int DailyJoinCount;
		public int DailyIndex = -1;
		public int DailyDiff;
		/// <summary>The quest whose battle was won last (0: none).</summary>
		public int QuestWon;
		public readonly Dictionary<int, PieceRun> PieceRuns = new Dictionary<int, PieceRun>();
	}
}
