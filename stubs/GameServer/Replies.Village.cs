// Stand-in for the game's servers: the Village's answers (time bonus, profile, tutorial, missions) and the
// per-account state they keep.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Replies
	{
		static partial void AddVillage()
		{
			Table["timebonusinfo"] = TimeBonusInfo;
			Table["rewardtimebonus"] = RewardTimeBonus;
			Table["rewardtimebonus_last"] = RewardTimeBonusLast;
			// WebManager.RecvMyInfo: arg [AccountID]; the likes the account has been given.
			Table["likecount"] = (r, a) => new JsonObject { ["e"] = 0, ["likecount"] = a.LikeCount };
			// TutorialManager.EndTutorial: arg [AccountID, tutorial 1-13]; userinfo's Tutorial shows it cleared from then on.
			Table["rewardachievement"] = RewardAchievement;
			// userinfo also carries the missions' progress (and counts the day's login mission).
			Func<Request, Account, JsonObject> userInfo = Table["userinfo"];
			Table["userinfo"] = (r, a) =>
			{
				a.Mission(LoginMission).Count = 1;
				bool gift = Attend(r.State, a);
				JsonObject o = userInfo(r, a);
				o["RollBookInfo"] = new JsonObject { ["ConnectionCount"] = a.Attendance - 1, ["IsGetGift"] = gift ? 0 : 1 };
				JsonArray list = new JsonArray();
				foreach (KeyValuePair<int, Account.MissionState> m in a.Missions) { list.Add(MissionJson(m.Key, m.Value)); }
				o["AchievementInfo"] = list;
				return o;
			};
			Table["cleartutorial"] = (r, a) => { if (!a.Tutorials.Contains(r.Int(1))) { a.Tutorials.Add(r.Int(1)); } return new JsonObject { ["e"] = 0 }; };
		}

		/// <summary>Seconds each of the four time bonuses waits after the one before (UITimeBonus.WaitTime).</summary>
		public static readonly int[] TimeBonusWait = { 5 * 60, 30 * 60, 60 * 60, 120 * 60 };
		/// <summary>Error codes of the Village's requests (Text_Error_EN.csv).</summary>
		public const int ErrNotYet = 1001;

		/// <summary>The time bonus as timebonusinfo and townstate's TimeBonus carry it: State = the next bonus
		/// (4: all taken), RemainTimeSec until it opens, GetRewardTimeBonus = the bonuses taken.</summary>
		static JsonObject TimeBonusJson(Account a, JsonObject o)
		{
			int remain = a.TimeBonusState >= 4 ? 0 : Math.Max(0, (int)Math.Ceiling((a.TimeBonusOpens - DateTime.Now).TotalSeconds));
			o["MobIndex"] = a.TimeBonusMob; o["State"] = a.TimeBonusState; o["IsGetLastBonus"] = a.TimeBonusLast ? 1 : 0;
			o["RemainTimeSec"] = remain; o["InitRemainTimeSec"] = a.TimeBonusState >= 4 ? 0 : TimeBonusWait[a.TimeBonusState];
			JsonArray taken = new JsonArray();
			foreach (JsonObject r in a.TimeBonusTaken) { taken.Add(r.DeepClone()); }
			o["GetRewardTimeBonus"] = taken;
			return o;
		}

		/// <summary>arg [AccountID].</summary>
		static JsonObject TimeBonusInfo(Request r, Account a)
		{
			return TimeBonusJson(a, new JsonObject { ["e"] = 0 });
		}

		/// <summary>arg [AccountID, bonus 0-3]: the bonus whose turn it is, once its time has passed (else ErrNotYet).
		/// Bonuses 0-2 pay gold, 100 for each of their place; the fourth pays EtcData FreeBonus4thPieceAmount pieces of
		/// the bonus hero.</summary>
		static JsonObject RewardTimeBonus(Request r, Account a)
		{
			int bonus = r.Int(1);
			if (bonus != a.TimeBonusState || DateTime.Now < a.TimeBonusOpens) { return new JsonObject { ["e"] = ErrNotYet }; }
			return TakeTimeBonus(r, a, bonus, false);
		}

		/// <summary>arg [AccountID]: the fourth bonus bought now for EtcData FreeBonus4thPieceCost gems.</summary>
		static JsonObject RewardTimeBonusLast(Request r, Account a)
		{
			int cost = r.State.VillageEtc("FreeBonus4thPieceCost");
			if (a.TimeBonusLast || a.TimeBonusState >= 4) { return new JsonObject { ["e"] = ErrNotYet }; }
			if (a.Jalsanix < cost) { return new JsonObject { ["e"] = ErrNoJalsanix }; }
			a.Jalsanix -= cost;
			a.TimeBonusLast = true;
			JsonObject o = TakeTimeBonus(r, a, 3, true);
			o["Jalsanix"] = a.Jalsanix;
			return o;
		}

		/// <summary>Pays a bonus; a bought fourth leaves the three before it to be taken in their time.</summary>
		static JsonObject TakeTimeBonus(Request r, Account a, int bonus, bool bought)
		{
			JsonObject reward, change;
			if (bonus < 3)
			{
				int gold = 100 * (bonus + 1);
				a.Gold += gold;
				reward = new JsonObject { ["State"] = bonus, ["Type"] = RewardGold, ["SubIndex"] = 0, ["Value"] = gold, ["ReceiveType"] = 0 };
				change = new JsonObject { ["Type"] = RewardGold, ["Gold"] = a.Gold };
			}
			else
			{
				int count = r.State.VillageEtc("FreeBonus4thPieceAmount");
				a.HeroPieces.TryGetValue(a.TimeBonusMob, out int had);
				a.HeroPieces[a.TimeBonusMob] = had + count;
				reward = new JsonObject { ["State"] = bonus, ["Type"] = RewardCardPiece, ["SubIndex"] = 1000 + a.TimeBonusMob, ["Value"] = count, ["ReceiveType"] = 0 };
				change = new JsonObject { ["Type"] = RewardCardPiece, ["MobIndex"] = a.TimeBonusMob, ["Count"] = had + count };
			}
			a.TimeBonusTaken.Add(reward);
			a.TimeBonusTaken.Sort((x, y) => (int)x["State"] - (int)y["State"]);
			if (!bought)
			{
				a.TimeBonusState = bonus == 2 && a.TimeBonusLast ? 4 : bonus + 1;
				if (a.TimeBonusState < 4) { a.TimeBonusOpens = DateTime.Now.AddSeconds(TimeBonusWait[a.TimeBonusState]); }
			}
			JsonObject o = TimeBonusJson(a, new JsonObject { ["e"] = 0 });
			o["NextState"] = a.TimeBonusState;
			o["RewardList"] = new JsonArray(reward.DeepClone());
			o["ChangeList"] = new JsonArray(change);
			return o;
		}

		/// <summary>The first login of a day after the account's first pays the next of the 28 attendance gifts
		/// (Event_OrdinaryAttendanceReward, Index 0-27), at once.</summary>
		static bool Attend(GameState s, Account a)
		{
			if (a.AttendedOn >= DateTime.Today) { return false; }
			a.AttendedOn = DateTime.Today;
			XElement row = s.VillageRow("Event_OrdinaryAttendanceReward", a.Attendance % 28);
			a.Attendance++;
			int type = (int)row.Attribute("Prize_Type"), value = (int)row.Attribute("Prize_Values");
			if (type == RewardGold) { a.Gold += value; } else if (type == RewardJalsanix) { a.Jalsanix += value; }
			return true;
		}

		/// <summary>The AchievementData mission that counts the day's login.</summary>
		public const int LoginMission = 1001;
		public const int ErrNotDone = 1003, ErrTaken = 1004;

		static JsonObject MissionJson(int index, Account.MissionState m)
		{
			return new JsonObject { ["AchievementIndex"] = index, ["Count"] = m.Count, ["IsReward"] = m.Rewarded ? 1 : 0 };
		}

		/// <summary>arg [AccountID, AchievementIndex]: a done mission's Reward_DataClient prizes, paid once (else ErrNotDone,
		/// ErrTaken); its category's all-clear mission counts it (pushed as changeachievement).</summary>
		static JsonObject RewardAchievement(Request r, Account a)
		{
			int index = r.Int(1);
			XElement row = r.State.VillageRow("AchievementData", index);
			if (row == null) { return new JsonObject { ["e"] = ErrNotDone }; }
			Account.MissionState m = a.Mission(index);
			if (m.Rewarded) { return new JsonObject { ["e"] = ErrTaken }; }
			if (m.Count < (int)row.Attribute("MaxCount")) { return new JsonObject { ["e"] = ErrNotDone }; }
			m.Rewarded = true;
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			XElement prizes = r.State.VillageRow("Reward_DataClient", (int)row.Attribute("RewardIndex"));
			for (int i = 0; prizes != null && i < 4; i++)
			{
				int type = (int)prizes.Attribute("Prize" + i + "_Type"), value = (int)prizes.Attribute("Prize" + i + "_Values");
				if (type != RewardGold && type != RewardJalsanix) { continue; }
				if (type == RewardGold) { a.Gold += value; } else { a.Jalsanix += value; }
				rewards.Add(new JsonObject { ["Type"] = type, ["SubIndex"] = 0, ["Value"] = value, ["ReceiveType"] = 0 });
				changes.Add(type == RewardGold ? new JsonObject { ["Type"] = type, ["Gold"] = a.Gold } : new JsonObject { ["Type"] = type, ["Jalsanix"] = a.Jalsanix });
			}
			if ((int)row.Attribute("Type") != AllClear)
			{
				foreach (XElement other in r.State.VillageRows("AchievementData"))
				{
					if ((int)other.Attribute("Type") != AllClear || (int)other.Attribute("Category") != (int)row.Attribute("Category")) { continue; }
					int all = (int)other.Attribute("Index");
					Account.MissionState clear = a.Mission(all);
					clear.Count = Math.Min(clear.Count + 1, (int)other.Attribute("MaxCount"));
					_ = r.Session.EmitAsync("changeachievement", new JsonObject { ["e"] = 0, ["ChangeAchievement"] = new JsonArray(MissionJson(all, clear)) });
				}
			}
			return new JsonObject { ["e"] = 0, ["AchievementIndex"] = index, ["RewardList"] = rewards, ["ChangeList"] = changes };
		}

		/// <summary>EUtil.AchieveType.ALL_CLEAR.</summary>
		const int AllClear = 1;
		/// <summary>EUtil.RewardType values the replies use.</summary>
		const int RewardGold = 1, RewardJalsanix = 2, RewardCardPiece = 13;
	}

	public sealed partial class GameState
	{
		/// <summary>The rows of a data/ table (the one the client reads).</summary>
		public IEnumerable<XElement> VillageRows(string table)
		{
			return XDocument.Load(Path.Combine(Settings.DataFolder, table + ".xml")).Root.Elements("body");
		}
		public XElement VillageRow(string table, int index)
		{
			foreach (XElement row in VillageRows(table)) { if ((int)row.Attribute("Index") == index) { return row; } }
			return null;
		}

		readonly Dictionary<string, int> villageEtc = new Dictionary<string, int>();

		/// <summary>A number of data/EtcData.xml (the table the client reads), by its Index.</summary>
		public int VillageEtc(string key)
		{
			if (villageEtc.Count == 0)
			{
				foreach (XElement row in VillageRows("EtcData"))
				{
					if (int.TryParse((string)row.Attribute("Value"), out int v)) { villageEtc[(string)row.Attribute("Index")] = v; }
				}
			}
			return villageEtc.TryGetValue(key, out int value) ? value : 0;
		}
	}

	public sealed partial class Account
	{
		/// <summary>The next time bonus (0-3, 4: all taken), when it opens, whether the fourth was bought, the hero
		/// whose pieces the fourth pays, and the bonuses taken (GetRewardTimeBonus rows).</summary>
		public int TimeBonusState;
		public DateTime TimeBonusOpens = DateTime.Now.AddSeconds(Replies.TimeBonusWait[0]);
		public bool TimeBonusLast;
		public int TimeBonusMob = Replies.StartingHeroes[0];
		public List<JsonObject> TimeBonusTaken = new List<JsonObject>();
		public int LikeCount;
		/// <summary>Attendance gifts taken, and the day of the last (the day the account began, before the first).</summary>
		public int Attendance;
		public DateTime AttendedOn = DateTime.Today;
		/// <summary>Missions (AchievementData) by Index: progress and whether their reward was taken.</summary>
		public sealed class MissionState { public int Count; public bool Rewarded; }
		public SortedDictionary<int, MissionState> Missions = new SortedDictionary<int, MissionState>();
		public MissionState Mission(int index)
		{
			if (!Missions.TryGetValue(index, out MissionState m)) { Missions[index] = m = new MissionState(); }
			return m;
		}
		/// <summary>Hero pieces by MobIndex.</summary>
		public Dictionary<int, int> HeroPieces = new Dictionary<int, int>();
	}
}
