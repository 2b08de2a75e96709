// Stand-in for the game's servers: the guild replies (home, lists, search, join and leave, grades, applicants,
// settings, league ranking) and the guild war's lobby, record and reward, over the guilds the GameServer holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Replies
	{
		// Error codes of the guild replies (their English lines are in data/Text_Error_EN.csv).
		const int NoSuchGuild = 5001, GuildNameTaken = 5002, GuildGoldShort = 5003, GuildFull = 5004, GuildNotAllowed = 5005, AlreadyInGuild = 5006,
			NoEnemyGuild = 5007, WarRewardTaken = 5008, NotWarTime = 5009;

		static partial void AddGuilds()
		{
			Table["guildstate"] = GuildStateReply;
			Table["getguildinfo"] = GetGuildInfo;
			Table["getguildlist"] = (r, a) => GuildList(r.State.Guilds.Values.Where(g => g.Members.Count < Guild.MaxUser), "type", r.Int(1));
			Table["searchguild"] = (r, a) => GuildList(r.State.Guilds.Values.Where(g => g.Name.Contains(r.Str(1), StringComparison.OrdinalIgnoreCase)), "type", r.Int(7));
			Table["joinguild"] = JoinGuild;
			Table["checkoverlapguild"] = (r, a) => GuildOk("d", new JsonObject { ["result"] = r.State.Guilds.Values.Any(g => g.Name == r.Str(1)) ? 1 : 0 });
			Table["createguild"] = CreateGuild;
			Table["leaveguild"] = LeaveGuild;
			Table["appointguildgrade"] = AppointGrade;
			Table["waitjoinlist"] = WaitJoinList;
			Table["confirmguilduser"] = ConfirmGuildUser;
			Table["changeguildinfo"] = ChangeGuildInfo;
			Table["requestmaster"] = RequestMaster;
			Table["leaguerank"] = LeagueRank;
			Table["guildwarinfo"] = (r, a) => GuildWarInfo(r, a, true);
			Table["guildwaruserinfo"] = (r, a) => GuildWarInfo(r, a, false);
			Table["stateguildwar"] = (r, a) => new JsonObject { ["e"] = 0, ["stateinfo"] = new JsonArray(r.State.War.States.Where(x => (int)x["StateIndex"] > r.Int(2)).Select(x => x.DeepClone()).ToArray()) };
			Table["rewardguildwar"] = RewardGuildWar;
			Table["recordseasonguildwar"] = RecordSeason;
			// UIGuildBattle's debug button: the war of the day starts over (pairs, attacks, scores, rewards).
			Table["cheat_guildbattlereset"] = (r, a) => { r.State.War.Reset(); return new JsonObject { ["e"] = 0 }; };
			Table["startattackguild"] = StartWarAttack;
			Table["reportguildround"] = (r, a) => { GuildWar.Fighter w = r.State.War.Of(a.AccountID); w.RoundWin = r.Int(2); w.RoundLose = r.Int(3); return new JsonObject { ["e"] = 0 }; };
			Table["reconnectguildwar"] = ReconnectWar;
			Table["endattackguild"] = EndWarAttack;
		}

		/// <summary>arg [AccountID, guildIndex, targetID, targetGuildIndex]: while the war plays, a member with attacks
		/// left attacks an enemy member not under attack; the attack is his until endattackguild.</summary>
		static JsonObject StartWarAttack(Request r, Account a)
		{
			Guild g;
			if (r.State.Settings.GuildWarState != 0) { return GuildError(NotWarTime); }
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !g.Members.Contains(a.AccountID)) { return GuildError(NoSuchGuild); }
			Guild e = r.State.War.Enemy(r.State, g);
			int target = r.Int(2);
			GuildWar.Fighter w = r.State.War.Of(a.AccountID);
			if (e == null || e.Index != r.Int(3) || !e.Members.Contains(target) || w.Attacks <= 0 || w.Target > 0 || r.State.War.Fighters.Values.Any(x => x.Target == target)) { return GuildError(GuildNotAllowed); }
			w.Attacks--; w.Target = target; w.RoundWin = w.RoundLose = 0; w.Started = DateTime.Now;
			return GuildOk("result", new JsonObject { ["TargetAccountID"] = target });
		}

		/// <summary>arg [AccountID, guildIndex]: the attack left unfinished, its rounds and the seconds left of it.</summary>
		static JsonObject ReconnectWar(Request r, Account a)
		{
			GuildWar.Fighter w = r.State.War.Of(a.AccountID);
			if (w.Target <= 0) { return GuildError(GuildNotAllowed); }
			int left = GuildWar.AttackSeconds - (int)(DateTime.Now - w.Started).TotalSeconds;
			return GuildOk("info", new JsonObject { ["RoundWin"] = w.RoundWin, ["RoundLose"] = w.RoundLose, ["TargetAccountID"] = w.Target, ["RemainTime"] = left });
		}

		/// <summary>arg [AccountID, guildIndex, targetID, targetGuildIndex, result]: the attack ends (EUtil.BattleResult: 0 won,
		/// 1 lost, 2 drawn): the wins go to the attacker or the defender, the war's events get the fight and the attacker's
		/// war slot its target and result.</summary>
		static JsonObject EndWarAttack(Request r, Account a)
		{
			Guild g, e;
			GuildWar.Fighter w = r.State.War.Of(a.AccountID);
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !r.State.Guilds.TryGetValue(r.Int(3), out e) || w.Target != r.Int(2)) { return GuildError(GuildNotAllowed); }
			GuildWar.Fighter d = r.State.War.Of(w.Target);
			int result = r.Int(4), winner = result == 0 ? g.Index : result == 1 ? e.Index : 0;
			if (result == 0) { w.WinAttack++; d.LoseDefense++; }
			else if (result == 1) { w.LoseAttack++; d.WinDefense++; }
			r.State.War.States.Add(new JsonObject
			{
				["StateIndex"] = r.State.War.States.Count + 1, ["AttackGuildIndex"] = g.Index, ["AttackNickName"] = a.NickName, ["DefenseGuildIndex"] = e.Index,
				["DefenseNickName"] = r.State.Accounts[w.Target].NickName, ["WinGuildIndex"] = winner, ["EndTime"] = DateTime.Now.ToString("HH:mm:ss"),
			});
			int n = GuildWar.AttacksADay - w.Attacks - 1;
			w.Targets[n] = w.Target; w.Results[n] = result == 0 ? 1 : 0;
			w.Target = -1;
			return GuildOk("result", new JsonObject { ["WinGuildIndex"] = winner, ["RewardType"] = 0 });
		}

		/// <summary>arg [AccountID, guildIndex]: the war of the day: both guilds' members' war slots, scores, the reward gold
		/// and first attacks; with enemy, the enemy guild and its members too. A guild meets the guild next to it in the
		/// ranking that has no enemy yet; with none left the war has no enemy for it.</summary>
		static JsonObject GuildWarInfo(Request r, Account a, bool enemy)
		{
			Guild g, e;
			if (r.State.Settings.GuildWarState < 0) { return GuildError(NotWarTime); }
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !g.Members.Contains(a.AccountID)) { return GuildError(NoSuchGuild); }
			if ((e = r.State.War.Enemy(r.State, g)) == null) { return GuildError(NoEnemyGuild); }
			JsonObject reply = new JsonObject
			{
				["e"] = 0,
				["mywaruserinfo"] = WarRows(r.State, g), ["enemywaruserinfo"] = WarRows(r.State, e),
				["score"] = new JsonArray(new JsonObject { ["MyScore"] = r.State.War.Score(g), ["EnemyScore"] = r.State.War.Score(e) }),
				["guildgold"] = new JsonArray(new JsonObject { ["MyGuildGold"] = GuildWar.WinGold, ["EnemyGuildGold"] = GuildWar.WinGold }),
				["firstinfo"] = new JsonArray(new JsonObject { ["FirstWin"] = 0, ["FirstAttack"] = 0, ["EnemyFirstWin"] = 0, ["EnemyFirstAttack"] = 0 }),
			};
			if (enemy)
			{
				reply["enemyguild"] = new JsonArray(GuildRow(r.State, e));
				reply["enemyguilduser"] = MemberRows(r.State, e);
			}
			return reply;
		}

		static JsonArray WarRows(GameState s, Guild g)
		{
			JsonArray rows = new JsonArray();
			for (int i = 0; i < g.Members.Count; i++)
			{
				GuildWar.Fighter w = s.War.Of(g.Members[i]);
				rows.Add(new JsonObject
				{
					["AccountID"] = g.Members[i], ["IsJoinWar"] = 1, ["IsWarOfAttack"] = w.Target > 0 ? 1 : 0, ["IsWarOfDefense"] = 0, ["AttackCount"] = w.Attacks,
					["WinOfAttack"] = w.WinAttack, ["LoseOfAttack"] = w.LoseAttack, ["WinOfDefense"] = w.WinDefense, ["LoseOfDefense"] = w.LoseDefense,
					["BlindIndex"] = i, ["TargetAccountID"] = w.Target, ["SelectMasterIndex"] = s.Accounts[g.Members[i]].MasterIndex,
					["AttackResultID1"] = w.Targets[0], ["AttackResultID2"] = w.Targets[1], ["Result1"] = w.Results[0], ["Result2"] = w.Results[1],
				});
			}
			return rows;
		}

		/// <summary>arg [AccountID, guildIndex]: in the reward phase, the round is settled (the guild with more wins takes it,
		/// the record is written) and the member takes his reward gold once: win, draw or loss pays its share. The
		/// round it answers is the next one (the one settled is over).</summary>
		static JsonObject RewardGuildWar(Request r, Account a)
		{
			Guild g, e;
			if (r.State.Settings.GuildWarState != GuildWar.RewardTime) { return GuildError(NotWarTime); }
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !g.Members.Contains(a.AccountID)) { return GuildError(NoSuchGuild); }
			if ((e = r.State.War.Enemy(r.State, g)) == null) { return GuildError(NoEnemyGuild); }
			if (!r.State.War.Rewarded.Add(a.AccountID)) { return GuildError(WarRewardTaken); }
			int before = r.State.Rank(g);
			int winner = r.State.War.Settle(r.State, g, e);
			int gold = winner == g.Index ? GuildWar.WinGold : winner == 0 ? GuildWar.WinGold / 2 : GuildWar.WinGold / 5;
			a.Gold += gold;
			return GuildOk("info", new JsonObject
			{
				["RewardPrivateGold"] = gold, ["RewardGuildWarGold"] = gold, ["GetItemCount"] = 0, ["BeforeRank"] = before, ["CurrentRank"] = r.State.Rank(g),
				["TotalRound"] = GuildWar.TotalRound, ["CurrentRound"] = r.State.War.Round + 1, ["WarWinCount"] = g.WarWin, ["WarLoseCount"] = g.WarLose, ["WinGuildIndex"] = winner,
			});
		}

		/// <summary>arg [AccountID, guildIndex, from]: the guild's war records of the season, newest first.</summary>
		static JsonObject RecordSeason(Request r, Account a)
		{
			JsonArray d = new JsonArray();
			foreach (JsonObject rec in Enumerable.Reverse(r.State.War.Records).Where(x => (int)x["GuildIndexA"] == r.Int(1) || (int)x["GuildIndexB"] == r.Int(1))) { d.Add(rec.DeepClone()); }
			return new JsonObject { ["e"] = 0, ["d"] = d };
		}

		static JsonObject GuildOk(string key, JsonObject row) { return new JsonObject { ["e"] = 0, [key] = new JsonArray(row) }; }
		static JsonObject GuildError(int code) { return new JsonObject { ["e"] = code }; }


		/// <summary>arg [AccountID]: d = the membership and the season's rounds (RevGuildstate).</summary>
		static JsonObject GuildStateReply(Request r, Account a)
		{
			_ = r.Session.EmitAsync("eventinfo", EventInfo(r.State));
			bool member = a.GuildIndex > 0 && r.State.Guilds.ContainsKey(a.GuildIndex);
			return GuildOk("d", new JsonObject
			{
				["IsGuild"] = member ? 1 : 0, ["GuildIndex"] = member ? a.GuildIndex : 0,
				["SeasonIndex"] = r.State.War.Season, ["TotalRound"] = GuildWar.TotalRound, ["CurrentRound"] = r.State.War.Round,
			});
		}

		/// <summary>The guild war's season (dateinfo: this week) and, when the settings open one, its phase for all of
		/// today (timeinfo), as RecvEventInfo reads them; the client pushes no request for it, so it goes out with guildstate.</summary>
		static JsonObject EventInfo(GameState s)
		{
			JsonArray time = new JsonArray();
			if (s.Settings.GuildWarState >= 0) { time.Add(new JsonObject { ["EventType"] = 0, ["Type"] = s.Settings.GuildWarState, ["StartTime"] = "0:0:0", ["EndTime"] = "23:59:59" }); }
			return new JsonObject
			{
				["e"] = 0,
				["dateinfo"] = new JsonArray(new JsonObject
				{
					["Index"] = s.War.Season, ["EventType"] = 0, ["Weekly"] = -1,
					["StartDate"] = DateTime.Today.AddDays(-1).ToString("yyyy-M-d"), ["EndDate"] = DateTime.Today.AddDays(7).ToString("yyyy-M-d"),
				}),
				["timeinfo"] = time,
			};
		}

		/// <summary>A guild row as RevGetguildinfo, RevGuildList and RecvRankGuild read it.</summary>
		static JsonObject GuildRow(GameState s, Guild g)
		{
			return new JsonObject
			{
				["Index"] = g.Index, ["Name"] = g.Name, ["MarkA"] = g.MarkA, ["MarkB"] = g.MarkB, ["Nation"] = g.Nation, ["Level"] = 1,
				["CurrentUser"] = g.Members.Count, ["MaxUser"] = Guild.MaxUser, ["JoinConditionType"] = g.JoinType, ["JoinCondition"] = g.JoinCondition,
				["BeforeSeasonLeague"] = 0, ["BeforeSeasonRank"] = 0, ["BeforeSeasonScore"] = 0, ["NationWarScore"] = 0, ["Note"] = g.Note,
				["CreateTime"] = g.Created, ["MasterAccountID"] = g.Master, ["League"] = g.League, ["CurrentRank"] = s.Rank(g), ["BeforeRank"] = 0,
				["WarWinCount"] = g.WarWin, ["WarLoseCount"] = g.WarLose, ["WarWinScore"] = g.WarScore, ["GuildPower"] = g.Members.Count * 100,
			};
		}

		/// <summary>A member row (RevGetguildinfo "ddd", RevGuildList "dd", RevConfirmguilduser "dd").</summary>
		static JsonObject MemberRow(GameState s, Guild g, int id)
		{
			Account m = s.Accounts[id];
			return new JsonObject
			{
				["AccountID"] = id, ["GuildIndex"] = g.Index, ["Nation"] = m.Nation, ["Grade"] = g.Grades[id], ["Level"] = m.UserLevel,
				["TotalWin"] = 0, ["TotalLose"] = 0, ["Contribution"] = 0, ["NickName"] = m.NickName, ["JoinTime"] = g.Joined[id],
				["IsNew"] = 0, ["Tier"] = 1, ["PrivateScore"] = 0,
			};
		}

		static JsonArray MemberRows(GameState s, Guild g) { return new JsonArray(g.Members.Select(id => (JsonNode)MemberRow(s, g, id)).ToArray()); }

		/// <summary>arg [AccountID, guildIndex, type]: the guild (dd) and its members (ddd); type is echoed.</summary>
		static JsonObject GetGuildInfo(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g)) { return GuildError(NoSuchGuild); }
			JsonObject reply = GuildOk("d", new JsonObject { ["guildindex"] = g.Index, ["result"] = 1 });
			reply["type"] = r.Int(2);
			reply["dd"] = new JsonArray(GuildRow(r.State, g));
			reply["ddd"] = MemberRows(r.State, g);
			return reply;
		}

		/// <summary>Guilds with their members as RevGuildList / RevSearchguild read them (d, dd), the type echoed.</summary>
		static JsonObject GuildList(IEnumerable<Guild> guilds, string typeKey, int type)
		{
			JsonArray d = new JsonArray(), dd = new JsonArray();
			foreach (Guild g in guilds)
			{
				d.Add(GuildRow(g.State, g));
				foreach (JsonNode m in MemberRows(g.State, g)) { dd.Add(m.DeepClone()); }
			}
			return new JsonObject { ["e"] = 0, [typeKey] = type, ["d"] = d, ["dd"] = dd };
		}

		/// <summary>arg [AccountID, guildIndex]: a free guild takes the player in; one that accepts keeps the request
		/// for its leaders (waitjoinlist); a closed or full one refuses.</summary>
		static JsonObject JoinGuild(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g)) { return GuildError(NoSuchGuild); }
			if (a.GuildIndex > 0) { return GuildError(AlreadyInGuild); }
			if (g.Members.Count >= Guild.MaxUser) { return GuildError(GuildFull); }
			if (g.JoinType == Guild.Free) { g.Add(a, 0); }
			else if (g.JoinType == Guild.Accept) { g.Applicants[a.AccountID] = GuildNow(); }
			else { return GuildError(GuildNotAllowed); }
			return GuildOk("d", new JsonObject { ["result"] = 1, ["guildindex"] = g.Index, ["joinconditiontype"] = g.JoinType });
		}

		static string GuildNow() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }

		/// <summary>arg [AccountID, name, markA, markB, nation, joinType, joinPoint, notice]: a new guild led by the
		/// player, paid with EtcData's RequireGoldGuildCreation.</summary>
		static JsonObject CreateGuild(Request r, Account a)
		{
			int cost = Etc(r, "RequireGoldGuildCreation");
			if (r.State.Guilds.Values.Any(x => x.Name == r.Str(1))) { return GuildError(GuildNameTaken); }
			if (a.GuildIndex > 0) { return GuildError(AlreadyInGuild); }
			if (a.Gold < cost) { return GuildError(GuildGoldShort); }
			a.Gold -= cost;
			Guild g = new Guild
			{
				State = r.State, Index = r.State.NextGuildIndex++, Name = r.Str(1), MarkA = r.Int(2), MarkB = r.Int(3), Nation = a.Nation,
				JoinType = r.Int(5), JoinCondition = r.Int(6), Note = r.Str(7), Master = a.AccountID,
			};
			r.State.Guilds[g.Index] = g;
			g.Add(a, Guild.Leader);
			JsonObject reply = GuildOk("d", new JsonObject { ["result"] = 1, ["guildindex"] = g.Index });
			reply["dd"] = new JsonArray(GuildRow(r.State, g));
			reply["ddd"] = MemberRows(r.State, g);
			return reply;
		}

		/// <summary>arg [AccountID, guildIndex, type]: type 0 the player leaves (a leader only when alone, else he hands
		/// over first), type 1 a leader or joint leader kicks the member AccountID; type is echoed.</summary>
		static JsonObject LeaveGuild(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !g.Members.Contains(r.Int(0))) { return GuildError(NoSuchGuild); }
			int target = r.Int(0), type = r.Int(2);
			if (type == 1 ? !g.Grades.ContainsKey(a.AccountID) || g.Grades[a.AccountID] <= g.Grades[target] : target != a.AccountID) { return GuildError(GuildNotAllowed); }
			if (type == 0 && g.Master == target && g.Members.Count > 1) { return GuildError(GuildNotAllowed); }
			g.Remove(r.State.Accounts[target]);
			if (g.Members.Count == 0) { r.State.Guilds.Remove(g.Index); }
			return new JsonObject { ["e"] = 0, ["type"] = type };
		}

		/// <summary>arg [AccountID, targetID, guildIndex, grade, type]: a higher grade sets a lower member's grade; Leader
		/// hands the guild over (the old leader becomes joint leader). d = both new grades, type echoed.</summary>
		static JsonObject AppointGrade(Request r, Account a)
		{
			Guild g;
			int target = r.Int(1), grade = r.Int(3);
			if (!r.State.Guilds.TryGetValue(r.Int(2), out g) || !g.Members.Contains(target)) { return GuildError(NoSuchGuild); }
			int mine = g.Grades.GetValueOrDefault(a.AccountID, -1);
			if (target == a.AccountID || mine <= g.Grades[target] || grade < 0 || grade > mine) { return GuildError(GuildNotAllowed); }
			g.Grades[target] = grade;
			if (grade == Guild.Leader) { g.Grades[a.AccountID] = Guild.Leader - 1; g.Master = target; }
			JsonObject reply = GuildOk("d", new JsonObject
			{
				["guildindex"] = g.Index, ["accountid"] = a.AccountID, ["grade"] = g.Grades[a.AccountID], ["tagetaccountid"] = target, ["targetgrade"] = grade,
			});
			reply["type"] = r.Int(4);
			return reply;
		}

		/// <summary>arg [AccountID, guildIndex]: the join requests (dd), for a leader or joint leader.</summary>
		static JsonObject WaitJoinList(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g)) { return GuildError(NoSuchGuild); }
			if (g.Grades.GetValueOrDefault(a.AccountID, -1) < Guild.Leader - 1) { return GuildError(GuildNotAllowed); }
			JsonArray dd = new JsonArray();
			foreach (KeyValuePair<int, string> ap in g.Applicants)
			{
				Account m = r.State.Accounts[ap.Key];
				dd.Add(new JsonObject { ["GuildIndex"] = g.Index, ["AccountID"] = m.AccountID, ["NickName"] = m.NickName, ["Level"] = m.UserLevel, ["PrivateScore"] = 0, ["RequestTime"] = ap.Value });
			}
			return new JsonObject { ["e"] = 0, ["dd"] = dd };
		}

		/// <summary>arg [AccountID, targetID, isAccept, guildIndex]: the request is taken off the list; accepted, the
		/// applicant becomes a member (dd) unless the guild is full or he joined another meanwhile.</summary>
		static JsonObject ConfirmGuildUser(Request r, Account a)
		{
			Guild g;
			int target = r.Int(1), accept = r.Int(2);
			if (!r.State.Guilds.TryGetValue(r.Int(3), out g) || !g.Applicants.ContainsKey(target)) { return GuildError(NoSuchGuild); }
			if (g.Grades.GetValueOrDefault(a.AccountID, -1) < Guild.Leader - 1) { return GuildError(GuildNotAllowed); }
			Account m = r.State.Accounts[target];
			if (accept == 1 && g.Members.Count >= Guild.MaxUser) { return GuildError(GuildFull); }
			g.Applicants.Remove(target);
			if (accept == 1 && m.GuildIndex > 0) { return GuildError(AlreadyInGuild); }
			JsonObject reply = GuildOk("d", new JsonObject { ["isjoin"] = accept });
			if (accept == 1)
			{
				g.Add(m, 0);
				reply["dd"] = new JsonArray(MemberRow(r.State, g, target));
			}
			return reply;
		}

		/// <summary>arg [AccountID, guildIndex, markA, markB, joinType, joinPoint, note]: the leader's new settings.</summary>
		static JsonObject ChangeGuildInfo(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g)) { return GuildError(NoSuchGuild); }
			if (g.Master != a.AccountID) { return GuildError(GuildNotAllowed); }
			g.MarkA = r.Int(2); g.MarkB = r.Int(3); g.JoinType = r.Int(4); g.JoinCondition = r.Int(5); g.Note = r.Str(6);
			return new JsonObject { ["e"] = 0 };
		}

		/// <summary>arg [AccountID, guildIndex]: a member asks for the leadership; the request is kept for the leader.</summary>
		static JsonObject RequestMaster(Request r, Account a)
		{
			Guild g;
			if (!r.State.Guilds.TryGetValue(r.Int(1), out g) || !g.Members.Contains(a.AccountID)) { return GuildError(NoSuchGuild); }
			if (g.Master == a.AccountID) { return GuildError(GuildNotAllowed); }
			g.MasterRequests.Add(a.AccountID);
			return new JsonObject { ["e"] = 0 };
		}

		/// <summary>arg [AccountID, league, startRank]: the guilds of that league from startRank on, best first.</summary>
		static JsonObject LeagueRank(Request r, Account a)
		{
			JsonArray d = new JsonArray();
			foreach (Guild g in r.State.Ranked().Where(g => g.League == r.Int(1)).Skip(Math.Max(0, r.Int(2) - 1)).Take(20)) { d.Add(GuildRow(r.State, g)); }
			return new JsonObject { ["e"] = 0, ["d"] = d };
		}
	}

	/// <summary>A guild the GameServer holds: its settings, members with their grades (GuildManager.GuildMyPosition:
	/// 0 Recon .. 3 Leader), join requests and war record.</summary>
	public sealed partial class Guild
	{
		public const int MaxUser = 30, Leader = 3;
		/// <summary>Join rules (GuildManager.JoinType).</summary>
		public const int Accept = 0, Free = 1;
		public GameState State;
		public int Index;
		public string Name = string.Empty;
		public int MarkA, MarkB, Nation, JoinType, JoinCondition, Master;
		public string Note = string.Empty;
		public string Created = DateTime.Now.ToString("yyyy-MM-dd");
		/// <summary>The league (GuildManager.LeagueType; new guilds play in league 1) and the war record.</summary>
		public int League = 1, WarWin, WarLose, WarScore;
		public readonly List<int> Members = new List<int>();
		public readonly Dictionary<int, int> Grades = new Dictionary<int, int>();
		public readonly Dictionary<int, string> Joined = new Dictionary<int, string>();
		/// <summary>Join requests: AccountID and the time asked.</summary>
		public readonly Dictionary<int, string> Applicants = new Dictionary<int, string>();
		public readonly List<int> MasterRequests = new List<int>();

		public void Add(Account a, int grade)
		{
			Members.Add(a.AccountID);
			Grades[a.AccountID] = grade;
			Joined[a.AccountID] = DateTime.Now.ToString("yyyy-MM-dd");
			a.GuildIndex = Index;
			foreach (Guild g in State.Guilds.Values) { g.Applicants.Remove(a.AccountID); }
		}

		public void Remove(Account a)
		{
			Members.Remove(a.AccountID);
			Grades.Remove(a.AccountID);
			a.GuildIndex = -1;
		}
	}

	/// <summary>The guild war's season as the GameServer keeps it: the round of the day's pairs of guilds, each member's
	/// attacks, the war events (stateguildwar), the rewards taken and the records of settled rounds.</summary>
	public sealed partial class GuildWar
	{
		public const int TotalRound = 10, WinGold = 1000, AttacksADay = 2, RewardTime = 3, AttackSeconds = 600;
		public int Season = 1, Round = 1;
		public readonly Dictionary<int, int> Pairs = new Dictionary<int, int>();
		public readonly Dictionary<int, Fighter> Fighters = new Dictionary<int, Fighter>();
		public readonly List<JsonObject> States = new List<JsonObject>();
		public readonly HashSet<int> Rewarded = new HashSet<int>();
		public readonly HashSet<int> Settled = new HashSet<int>();
		public readonly List<JsonObject> Records = new List<JsonObject>();

		/// <summary>A member's war of the day: attacks left, fights won and lost, the attack going on (its target,
		/// rounds reported and start), and each ended attack's target and result (1 won).</summary>
		public sealed class Fighter
		{
			public int Attacks = AttacksADay, WinAttack, LoseAttack, WinDefense, LoseDefense, Target = -1, RoundWin, RoundLose;
			public int[] Targets = { -1, -1 }, Results = new int[2];
			public DateTime Started = DateTime.Now;
		}

		public Fighter Of(int account) { Fighter f; if (!Fighters.TryGetValue(account, out f)) { Fighters[account] = f = new Fighter(); } return f; }

		/// <summary>The guild's enemy of the day, paired on first asking with the next guild of the ranking left unpaired.</summary>
		public Guild Enemy(GameState s, Guild g)
		{
			int e;
			if (!Pairs.TryGetValue(g.Index, out e))
			{
				Guild free = s.Ranked().FirstOrDefault(x => x != g && !Pairs.ContainsKey(x.Index));
				if (free == null) { return null; }
				Pairs[g.Index] = free.Index; Pairs[free.Index] = g.Index;
				e = free.Index;
			}
			return s.Guilds.TryGetValue(e, out Guild enemy) ? enemy : null;
		}

		/// <summary>The guild's wins of the day (its members' attack wins and defense wins).</summary>
		public int Score(Guild g) { return g.Members.Sum(m => Of(m).WinAttack + Of(m).WinDefense); }

		/// <summary>Ends the pair's round once: wins, losses and score go to the guilds and a record is written. The
		/// winner's index, 0 for a draw.</summary>
		public int Settle(GameState s, Guild g, Guild e)
		{
			int mine = Score(g), theirs = Score(e), winner = mine == theirs ? 0 : mine > theirs ? g.Index : e.Index;
			if (Settled.Add(Math.Min(g.Index, e.Index)))
			{
				if (winner != 0) { Guild w = s.Guilds[winner], l = winner == g.Index ? e : g; w.WarWin++; l.WarLose++; w.WarScore += 3; }
				else { g.WarScore++; e.WarScore++; }
				Records.Add(new JsonObject
				{
					["RecordIndex"] = Records.Count + 1, ["SeasonIndex"] = Season, ["Round"] = Round, ["GuildIndexA"] = g.Index, ["GuildIndexB"] = e.Index,
					["GuildNameA"] = g.Name, ["GuildNameB"] = e.Name, ["MarkAA"] = g.MarkA, ["MarkAB"] = g.MarkB, ["MarkBA"] = e.MarkA, ["MarkBB"] = e.MarkB,
					["ScoreA"] = mine, ["ScoreB"] = theirs, ["UserCountA"] = g.Members.Count, ["UserCountB"] = e.Members.Count, ["WinGuildIndex"] = winner,
					["RecordTime"] = DateTime.Now.ToString("yyyy-MM-dd"),
				});
			}
			return winner;
		}

		/// <summary>A new day of war: after a settled round, the next round.</summary>
		public void Reset() { if (Settled.Count > 0) { Round++; } Pairs.Clear(); Fighters.Clear(); States.Clear(); Rewarded.Clear(); Settled.Clear(); }
	}

	public sealed partial class GameState
	{
		public readonly GuildWar War = new GuildWar();
		public readonly Dictionary<int, Guild> Guilds = new Dictionary<int, Guild>();
		public int NextGuildIndex = 1;

		/// <summary>Guilds by war score, then by size: the league ranking.</summary>
		public List<Guild> Ranked() { return Guilds.Values.OrderByDescending(g => g.WarScore).ThenByDescending(g => g.Members.Count).ThenBy(g => g.Index).ToList(); }
		public int Rank(Guild g) { return Ranked().Where(x => x.League == g.League).ToList().IndexOf(g) + 1; }
	}
}
