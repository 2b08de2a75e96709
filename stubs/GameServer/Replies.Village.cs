// Stand-in for the game's servers: the Village's answers (time bonus, profile, tutorial, missions) and the
// per-account state they keep.
using System;
using System.Collections.Generic;
using System.Linq;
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
			Table["rewardachievement"] = RewardAchievement;
			Table["otherdeckinfo"] = OtherDeckInfo;
			Table["tutorial_herolevelup"] = TutorialHeroLevelup;
			// userinfo also carries the missions' progress (the daily ones begin again each day; the day's login counts).
			Func<Request, Account, JsonObject> userInfo = Table["userinfo"];
			Table["userinfo"] = (r, a) =>
			{
				if (a.MissionDay < DateTime.Today)
				{
					a.MissionDay = DateTime.Today;
					foreach (XElement row in Rows(r, "AchievementData", "Category", DailyMissions)) { a.Missions.Remove(Num(row, "Index")); }
				}
				a.Mission(LoginMission).Count = 1;
				bool gift = Attend(r, a);
				JsonObject o = userInfo(r, a);
				o["RollBookInfo"] = new JsonObject { ["ConnectionCount"] = a.Attendance - 1, ["IsGetGift"] = gift ? 0 : 1 };
				JsonArray list = new JsonArray();
				foreach (KeyValuePair<int, Account.MissionState> m in a.Missions) { list.Add(MissionJson(m.Key, m.Value)); }
				o["AchievementInfo"] = list;
				return o;
			};
			// TutorialManager.EndTutorial: arg [AccountID, tutorial 1-13]; userinfo's Tutorial shows it cleared from then on.
			// The battle tutorial (1) is fought as the current quest's battle: its end, played or skipped (UI.SkipTutorial
			// counts a victory), wins that battle for endquest.
			Table["cleartutorial"] = (r, a) =>
			{
				if (!a.Tutorials.Contains(r.Int(1))) { a.Tutorials.Add(r.Int(1)); }
				if (r.Int(1) == 1) { a.QuestWon = a.QuestNum; }
				return new JsonObject { ["e"] = 0 };
			};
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
			int cost = Etc(r, "FreeBonus4thPieceCost");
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
				int count = Etc(r, "FreeBonus4thPieceAmount");
				a.Pieces.TryGetValue(a.TimeBonusMob, out int had);
				a.Pieces[a.TimeBonusMob] = had + count;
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

		/// <summary>arg [AccountID, target AccountID, EUtil.ReqUserInfoType, deck]: the target's profile, guild, heroes and
		/// the teams of that deck; type echoes the request's. A target the GameServer does not hold gets ErrNoPlayer.</summary>
		static JsonObject OtherDeckInfo(Request r, Account a)
		{
			Account t;
			if (!r.State.Accounts.TryGetValue(r.Int(1), out t)) { return new JsonObject { ["e"] = ErrNoPlayer }; }
			Guild g;
			JsonObject guild = r.State.Guilds.TryGetValue(t.GuildIndex, out g)
				? new JsonObject { ["IsGuild"] = 1, ["Name"] = g.Name, ["MarkA"] = g.MarkA, ["MarkB"] = g.MarkB, ["League"] = g.League, ["CurrentRank"] = r.State.Rank(g) }
				: new JsonObject { ["IsGuild"] = 0 };
			JsonObject heroes = HeroList(r, t);
			JsonArray decks = new JsonArray();
			foreach (JsonNode team in heroes["dd"].AsArray()) { if ((int)team["DeckIdx"] == r.Int(3)) { decks.Add(team.DeepClone()); } }
			return new JsonObject
			{
				["e"] = 0, ["type"] = r.Int(2),
				["userinfo"] = new JsonArray(new JsonObject
				{
					["AccountID"] = t.AccountID, ["NickName"] = t.NickName, ["Nation"] = t.Nation, ["DuelScore"] = t.DuelScore, ["Tier"] = 1,
					["SelectMasterIndex"] = t.MasterIndex, ["UserLevel"] = t.UserLevel, ["ReputationPoint"] = 0, ["LikeCount"] = t.LikeCount,
				}),
				["guildinfo"] = new JsonArray(guild),
				["BeforePvPInfo"] = new JsonArray(new JsonObject { ["IsJoin"] = 0, ["Rank"] = 0, ["Percent"] = 0 }),
				["herolist"] = heroes["d"].DeepClone(), ["deckinfo"] = decks, ["itemlist"] = new JsonArray(),
			};
		}

		/// <summary>arg [AccountID, MobAccountID]: the training tutorial raises that hero one level for free (to Hero.MaxLevel),
		/// its exp starting over; ErrNoHero for a hero the account does not have.</summary>
		static JsonObject TutorialHeroLevelup(Request r, Account a)
		{
			Hero h = a.Heroes.Find(x => x.MobAccountID == r.Int(1));
			if (h == null) { return new JsonObject { ["e"] = ErrNoHero }; }
			h.MobLevel = Math.Min(h.MobLevel + 1, h.MaxLevel);
			h.MobExp = 0;
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonArray(new JsonObject { ["MainHero"] = h.MobAccountID, ["Level"] = h.MobLevel, ["Exp"] = h.MobExp }) };
		}

		/// <summary>The first login of a day after the account's first pays the next of the 28 attendance gifts
		/// (Event_OrdinaryAttendanceReward, Index 0-27), at once.</summary>
		static bool Attend(Request r, Account a)
		{
			if (a.AttendedOn >= DateTime.Today) { return false; }
			a.AttendedOn = DateTime.Today;
			XElement row = Row(r, "Event_OrdinaryAttendanceReward", a.Attendance % 28);
			a.Attendance++;
			int type = (int)row.Attribute("Prize_Type"), value = (int)row.Attribute("Prize_Values");
			if (type == RewardGold) { a.Gold += value; } else if (type == RewardJalsanix) { a.Jalsanix += value; }
			return true;
		}

		/// <summary>The AchievementData mission that counts the day's login.</summary>
		public const int LoginMission = 1001;
		public const int ErrNotDone = 1003, ErrTaken = 1004, ErrNoPlayer = 1005, ErrNoHero = 1006;

		static JsonObject MissionJson(int index, Account.MissionState m)
		{
			return new JsonObject { ["AchievementIndex"] = index, ["Count"] = m.Count, ["IsReward"] = m.Rewarded ? 1 : 0 };
		}

		/// <summary>arg [AccountID, AchievementIndex]: a done mission's Reward_DataClient prizes, paid once (else ErrNotDone,
		/// ErrTaken); its category's all-clear mission counts it (pushed as changeachievement).</summary>
		static JsonObject RewardAchievement(Request r, Account a)
		{
			int index = r.Int(1);
			XElement row = Row(r, "AchievementData", index);
			if (row == null) { return new JsonObject { ["e"] = ErrNotDone }; }
			Account.MissionState m = a.Mission(index);
			if (m.Rewarded) { return new JsonObject { ["e"] = ErrTaken }; }
			if (m.Count < (int)row.Attribute("MaxCount")) { return new JsonObject { ["e"] = ErrNotDone }; }
			m.Rewarded = true;
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			XElement prizes = Row(r, "Reward_DataClient", (int)row.Attribute("RewardIndex"));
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
				foreach (XElement other in Rows(r, "AchievementData"))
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

		static XElement Row(Request r, string table, int index) { return Rows(r, table, "Index", index.ToString()).FirstOrDefault(); }

		/// <summary>EUtil.AssignCategory.Day.</summary>
		const string DailyMissions = "1";
		/// <summary>EUtil.AchieveType.ALL_CLEAR.</summary>
		const int AllClear = 1;
		/// <summary>EUtil.RewardType values the replies use.</summary>
		const int RewardGold = 1, RewardJalsanix = 2, RewardCardPiece = 13;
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
		public DateTime MissionDay;
		public MissionState Mission(int index)
		{
			if (!Missions.TryGetValue(index, out MissionState m)) { Missions[index] = m = new MissionState(); }
			return m;
		}
	}
}
