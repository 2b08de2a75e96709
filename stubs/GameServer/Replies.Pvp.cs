// Stand-in for the game's servers: the duels' answers (the duel hall, duels against another account's deck
// played by the client, live duels between two connected accounts with their pairing, relayed turns, chat,
// give-up, end and rematch, friendly duels, duel tickets, the ranking and record), with the duel score,
// record and tickets each account keeps. Opponents are the other accounts the GameServer holds. Rule numbers
// come from EtcData (WinDS_/LoseDS_/WinDC_/LoseDC_ Normal and RealTime, DuelBattleCountPrice, LimitBattleCountDuel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>Duel tickets an account has each day (no table holds the number).</summary>
		public const int DuelTicketsADay = 5;
		public const int ErrNoOpponent = 109001, ErrNoDuelTicket = 109002, ErrDuelTicketLimit = 109003;

		static partial void AddPvp()
		{
			Table["getpvpinfo"] = GetPvpInfo;
			Table["startpvpmatch_ai"] = StartPvpMatchAI;
			Table["startpvp_ai"] = StartPvpAI;
			Table["endpvp_ai"] = EndPvpAI;
			Table["addpvpcount"] = AddPvpCount;
			Table["pvpranking"] = PvpRanking;
			Table["pvprecord"] = PvpRecord;
			Table["startpvpmatch"] = StartPvpMatch;
			Table["cancelpvpmatch"] = CancelPvpMatch;
			Table["pvpaction"] = (r, a) => { ToOther(r, a, "pvpaction", new JsonObject { ["e"] = 0, ["actiondata"] = r.arg[0].DeepClone() }); return null; };
			// The side whose rival let its turn run out: the rival is told (RecvPvpTurnWaitLose ends its duel).
			Table["pvpturnsync"] = (r, a) => { ToOther(r, a, "pvpturnsync", new JsonObject { ["e"] = 0 }); return null; };
			// arg [AccountID, NickName, msg]: the result screen's chat line, shown on the rival's (RecvPvpChatting reads Msg).
			Table["pvpchatting"] = (r, a) => { ToOther(r, a, "pvpchatting", new JsonObject { ["e"] = 0, ["Msg"] = r.Str(2) }); return null; };
			Table["pvpchatting_type"] = (r, a) => { ToOther(r, a, "pvpchatting_type", new JsonObject { ["e"] = 0, ["Type"] = r.Int(2) }); return null; };
			Table["pvpgiveup"] = (r, a) => ToRoom(r, a, "pvpgiveup", new JsonObject { ["e"] = 0, ["AccountID"] = a.AccountID });
			Table["leavepvproom"] = LeavePvpRoom;
			Table["endpvp"] = EndPvp;
			Table["friendshippvplist"] = FriendShipPvpList;
			Table["reqchallenge"] = ReqChallenge;
			Table["ackchallenge"] = AckChallenge;
		}

		/// <summary>arg [AccountID]: the account's duel state; the season runs to next Monday (the weekly reward).</summary>
		static JsonObject GetPvpInfo(Request r, Account a)
		{
			DateTime now = DateTime.Now;
			DateTime end = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7 + 1);
			return new JsonObject
			{
				["e"] = 0,
				["PvPInfo"] = new JsonArray(new JsonObject
				{
					["IsPvPJoin"] = a.DuelTotal > 0 ? 1 : 0, ["DuelScore"] = a.DuelScore, ["PvPCount"] = a.DuelTickets, ["MaxPvpCount"] = a.DuelTicketsBought,
					["Rank"] = DuelRank(r, a), ["TotalDuel"] = a.DuelTotal, ["WinDuel"] = a.DuelWins, ["WinningStreak"] = a.DuelStreak,
					["RemainTime"] = (int)(end - now).TotalSeconds, ["SeasonIndex"] = 1, ["IsBeforeSeason"] = 0, ["IsOpenRealPvp"] = 1,
				}),
			};
		}

		/// <summary>The account's place among the accounts that dueled, by duel score.</summary>
		static int DuelRank(Request r, Account a)
		{
			return 1 + r.State.Accounts.Values.Count(o => o != a && o.DuelTotal > 0 && o.DuelScore > a.DuelScore);
		}

		/// <summary>arg [AccountID]: up to three other accounts whose duel deck (deck 0, which the client asks for)
		/// has a hero in each of its teams, the nearest in duel score first (ErrNoOpponent when there is none);
		/// their SelectLevel (0 normal) adds no bonus.</summary>
		static JsonObject StartPvpMatchAI(Request r, Account a)
		{
			if (a.DuelTickets <= 0) { return new JsonObject { ["e"] = ErrNoDuelTicket }; }
			List<Account> found = r.State.Accounts.Values.Where(o => o != a && o.Decks[0].All(t => t.HeroCount() > 0))
				.OrderBy(o => Math.Abs(o.DuelScore - a.DuelScore)).Take(3).ToList();
			if (found.Count == 0) { return new JsonObject { ["e"] = ErrNoOpponent }; }
			JsonArray list = new JsonArray();
			foreach (Account o in found)
			{
				list.Add(new JsonObject
				{
					["SelectLevel"] = 0, ["AccountID"] = o.AccountID, ["SelectMasterIndex"] = o.MasterIndex, ["NickName"] = o.NickName,
					["UserLevel"] = o.UserLevel, ["DuelScore"] = o.DuelScore, ["Nation"] = o.Nation, ["IsGuild"] = 0,
				});
			}
			return new JsonObject { ["e"] = 0, ["SearchInfo"] = list };
		}

		/// <summary>arg [AccountID, chosen AccountID]: spends a duel ticket; the client then asks for that account's deck.</summary>
		static JsonObject StartPvpAI(Request r, Account a)
		{
			if (!r.State.Accounts.ContainsKey(r.Int(1))) { return new JsonObject { ["e"] = ErrNoPlayer }; }
			if (a.DuelTickets <= 0) { return new JsonObject { ["e"] = ErrNoDuelTicket }; }
			a.DuelTickets--;
			return new JsonObject { ["e"] = 0, ["StartInfo"] = new JsonObject { ["SelectAccountID"] = r.Int(1), ["IsDoubleGame"] = 0 } };
		}

		/// <summary>arg [AccountID, target AccountID, isWin, PvpMode]: the AI duel's end (WebManager.SendEndPvp names it
		/// endpvp_ai), answered on "endpvp", the event RecvEndPvp listens to.</summary>
		static JsonObject EndPvpAI(Request r, Account a)
		{
			Account t;
			r.State.Accounts.TryGetValue(r.Int(1), out t);
			JsonObject reply = EndDuel(r, a, t, r.Int(2) == 1, "Normal", 1);
			_ = r.Session.EmitAsync("endpvp", reply);
			return null;
		}

		/// <summary>arg [AccountID]: buys a duel ticket for EtcData DuelBattleCountPrice gems, up to LimitBattleCountDuel
		/// a day (ErrDuelTicketLimit past it, ErrNoJalsanix when the gems are short).</summary>
		static JsonObject AddPvpCount(Request r, Account a)
		{
			int price = Etc(r, "DuelBattleCountPrice");
			if (a.DuelTicketsBought >= Etc(r, "LimitBattleCountDuel")) { return new JsonObject { ["e"] = ErrDuelTicketLimit }; }
			if (a.Jalsanix < price) { return new JsonObject { ["e"] = ErrNoJalsanix }; }
			a.Jalsanix -= price;
			a.DuelTicketsBought++;
			a.DuelTickets++;
			return new JsonObject { ["e"] = 0, ["ChangeInfo"] = new JsonObject { ["CurrentJalsanix"] = a.Jalsanix, ["SpendJalsanix"] = price, ["CurrentPvPCount"] = a.DuelTickets } };
		}

		/// <summary>arg [AccountID]: the accounts that dueled, the highest duel score first, and those of the
		/// account's nation.</summary>
		static JsonObject PvpRanking(Request r, Account a)
		{
			List<Account> ranked = r.State.Accounts.Values.Where(o => o.DuelTotal > 0).OrderByDescending(o => o.DuelScore).ToList();
			return new JsonObject
			{
				["e"] = 0,
				["RankList"] = new JsonArray(ranked.Select(o => (JsonNode)DuelistJson(r, o, new JsonObject())).ToArray()),
				["NationRankList"] = new JsonArray(ranked.Where(o => o.Nation == a.Nation).Select(o => (JsonNode)DuelistJson(r, o, new JsonObject())).ToArray()),
			};
		}

		/// <summary>arg [AccountID]: the account's duels, the latest first, with each opponent as it is now.</summary>
		static JsonObject PvpRecord(Request r, Account a)
		{
			JsonArray list = new JsonArray();
			foreach (DuelRecord d in a.DuelRecords)
			{
				Account t;
				if (!r.State.Accounts.TryGetValue(d.Target, out t)) { continue; }
				list.Add(DuelistJson(r, t, new JsonObject { ["DuelType"] = d.Type, ["Result"] = d.Win ? 1 : 0, ["Createtime"] = DuelAge(d.Time), ["TargetAccountID"] = t.AccountID }));
			}
			return new JsonObject { ["e"] = 0, ["RecordList"] = list };
		}

		/// <summary>A duel's age as UIPvpRanking reads it: 1xxxx minutes (Text_224), 2xxxx hours (Text_225), 3xxxx days (Text_226).</summary>
		static string DuelAge(DateTime time)
		{
			TimeSpan age = DateTime.Now - time;
			return (age.TotalHours < 1 ? 10000 + age.Minutes : age.TotalDays < 1 ? 20000 + age.Hours : 30000 + Math.Min(9999, (int)age.TotalDays)).ToString();
		}

		/// <summary>A duelist's row of the ranking and record lists (with its guild's marks and league).</summary>
		static JsonObject DuelistJson(Request r, Account o, JsonObject row)
		{
			row["AccountID"] = o.AccountID; row["NickName"] = o.NickName; row["UserLevel"] = o.UserLevel; row["SelectMasterIndex"] = o.MasterIndex;
			row["ReputationPoint"] = 0; row["DuelScore"] = o.DuelScore; row["Nation"] = o.Nation;
			Guild g;
			row["IsGuild"] = r.State.Guilds.TryGetValue(o.GuildIndex, out g) ? 1 : 0;
			if (g != null) { row["MarkA"] = g.MarkA; row["MarkB"] = g.MarkB; row["League"] = g.League; }
			return row;
		}

		/// <summary>arg [AccountID, deck]: waits for a live duel (ErrNoDuelTicket without a ticket); with another
		/// account waiting, the two are paired: each spends a ticket and both get startpvp, the one who waited first
		/// taking the first turn.</summary>
		static JsonObject StartPvpMatch(Request r, Account a)
		{
			if (a.DuelTickets <= 0) { return new JsonObject { ["e"] = ErrNoDuelTicket }; }
			GameState st = r.State;
			st.DuelQueue.RemoveAll(w => w.Account == a);
			_ = r.Session.EmitAsync("startpvpmatch", new JsonObject { ["e"] = 0 });
			if (st.DuelQueue.Count == 0)
			{
				st.DuelQueue.Add(new DuelRoom { Account = a, Deck = r.Int(1) });
				return null;
			}
			DuelRoom room = st.DuelQueue[0];
			st.DuelQueue.RemoveAt(0);
			room.Other = a;
			room.OtherDeck = r.Int(1);
			StartDuel(r, a, room);
			return null;
		}

		/// <summary>Opens the room of two accounts: a ticket each, startpvp to both (the room's Account first).</summary>
		static void StartDuel(Request r, Account a, DuelRoom room)
		{
			r.State.DuelRooms[room.Account.AccountID] = r.State.DuelRooms[room.Other.AccountID] = room;
			room.Account.DuelTickets--;
			room.Other.DuelTickets--;
			JsonObject info = new JsonObject
			{
				["First"] = room.Account.AccountID, ["MapNumber"] = 0, ["AccountIDA"] = room.Account.AccountID, ["AccountIDB"] = room.Other.AccountID,
				["SelectDeckA"] = room.Deck, ["SelectDeckB"] = room.OtherDeck, ["IsDoubleGameA"] = 0, ["IsDoubleGameB"] = 0,
			};
			ToRoom(r, a, "startpvp", new JsonObject { ["e"] = 0, ["PvPInfo"] = info });
		}

		/// <summary>arg [AccountID]: asks the rival of an ended live duel for a rematch (both are told who asked);
		/// ErrNoOpponent when the rival left, ErrNoDuelTicket when either has no ticket.</summary>
		static JsonObject ReqChallenge(Request r, Account a)
		{
			DuelRoom room;
			if (!r.State.DuelRooms.TryGetValue(a.AccountID, out room) || room.Left) { return new JsonObject { ["e"] = ErrNoOpponent }; }
			if (room.Account.DuelTickets <= 0 || room.Other.DuelTickets <= 0) { return new JsonObject { ["e"] = ErrNoDuelTicket }; }
			room.Challenger = a;
			return ToRoom(r, a, "reqchallenge", new JsonObject { ["e"] = 0, ["AccountID"] = a.AccountID });
		}

		/// <summary>arg [AccountID]: accepts the rival's rematch: a new duel of the same decks, the asker first.</summary>
		static JsonObject AckChallenge(Request r, Account a)
		{
			DuelRoom room;
			if (!r.State.DuelRooms.TryGetValue(a.AccountID, out room) || room.Left || room.Challenger == null || room.Challenger == a) { return new JsonObject { ["e"] = ErrNoOpponent }; }
			bool asker = room.Challenger == room.Account;
			_ = r.Session.EmitAsync("ackchallenge", new JsonObject { ["e"] = 0 });
			StartDuel(r, a, new DuelRoom { Account = room.Challenger, Deck = asker ? room.Deck : room.OtherDeck, Other = a, OtherDeck = asker ? room.OtherDeck : room.Deck });
			return null;
		}

		/// <summary>arg [AccountID]: leaves the wait for a live duel.</summary>
		static JsonObject CancelPvpMatch(Request r, Account a)
		{
			r.State.DuelQueue.RemoveAll(w => w.Account == a);
			return new JsonObject { ["e"] = 0 };
		}

		/// <summary>arg [AccountID]: leaves the duel's room; both sides are told who left (the other's
		/// result screen closes its chat and rematch).</summary>
		static JsonObject LeavePvpRoom(Request r, Account a)
		{
			JsonObject o = ToRoom(r, a, "leavepvproom", new JsonObject { ["e"] = 0, ["AccountID"] = a.AccountID });
			DuelRoom room;
			if (r.State.DuelRooms.TryGetValue(a.AccountID, out room)) { room.Left = true; }
			r.State.DuelRooms.Remove(a.AccountID);
			return o;
		}

		/// <summary>arg [AccountID, target AccountID, isWin, PvpMode]: a live duel's end as its sender saw it; the
		/// first end of a room records both sides (EtcData "RealTime" score and coins) and tells both, the other
		/// side's own end then gets its recorded result.</summary>
		static JsonObject EndPvp(Request r, Account a)
		{
			DuelRoom room;
			if (!r.State.DuelRooms.TryGetValue(a.AccountID, out room)) { return new JsonObject { ["e"] = ErrNoOpponent }; }
			if (room.Ends.Count == 0)
			{
				Account t = room.Account == a ? room.Other : room.Account;
				room.Ends[a.AccountID] = EndDuel(r, a, t, r.Int(2) == 1, "RealTime", 0);
				room.Ends[t.AccountID] = EndDuel(r, t, a, r.Int(2) != 1, "RealTime", 0);
				ToOther(r, a, "endpvp", room.Ends[t.AccountID]);
			}
			return (JsonObject)room.Ends[a.AccountID].DeepClone();
		}

		/// <summary>Sends ev to the connections of a's rival in its duel room.</summary>
		static void ToOther(Request r, Account a, string ev, JsonObject data)
		{
			DuelRoom room;
			if (!r.State.DuelRooms.TryGetValue(a.AccountID, out room)) { return; }
			Account t = room.Account == a ? room.Other : room.Account;
			foreach (SocketSession s in r.State.Sessions) { if (s.Account == t) { _ = s.EmitAsync(ev, data.DeepClone()); } }
		}

		/// <summary>Sends ev to both sides of a's duel room (a's own copy as the reply).</summary>
		static JsonObject ToRoom(Request r, Account a, string ev, JsonObject data)
		{
			ToOther(r, a, ev, (JsonObject)data.DeepClone());
			if (ev != r.pN) { _ = r.Session.EmitAsync(ev, data); return null; }
			return data;
		}

		/// <summary>arg [AccountID]: the friends and the guild's other members, who may be dueled for friendship.</summary>
		static JsonObject FriendShipPvpList(Request r, Account a)
		{
			Guild g;
			IEnumerable<int> guild = r.State.Guilds.TryGetValue(a.GuildIndex, out g) ? g.Members.Where(m => m != a.AccountID) : Enumerable.Empty<int>();
			Func<IEnumerable<int>, JsonArray> list = ids => new JsonArray(ids.Where(r.State.Accounts.ContainsKey).Select(id => (JsonNode)FriendInfo(r.State, a, r.State.Accounts[id])).ToArray());
			return new JsonObject { ["e"] = 0, ["FriendList"] = list(a.Friends), ["GuildList"] = list(guild) };
		}

		/// <summary>Records a duel's result for a (type 1 AI, 0 live): the EtcData score and coins of a win or
		/// loss of that kind ("Normal" or "RealTime"), the streak; the EndInfo RecvEndPvp reads.</summary>
		static JsonObject EndDuel(Request r, Account a, Account t, bool win, string kind, int type)
		{
			int score = Etc(r, (win ? "WinDS_" : "LoseDS_") + kind), coin = Etc(r, (win ? "WinDC_" : "LoseDC_") + kind);
			a.DuelScore = Math.Max(0, a.DuelScore + score);
			a.DuelCoin += coin;
			a.DuelTotal++;
			if (win) { a.DuelWins++; a.DuelStreak++; } else { a.DuelStreak = 0; }
			if (t != null) { a.DuelRecords.Insert(0, new DuelRecord { Target = t.AccountID, Win = win, Type = type, Time = DateTime.Now }); }
			return new JsonObject
			{
				["e"] = 0,
				["EndInfo"] = new JsonObject
				{
					["WinAccountID"] = win ? a.AccountID : (t == null ? 0 : t.AccountID), ["IsSeasonEnd"] = 0, ["DuelCoin"] = a.DuelCoin, ["WinningStreak"] = a.DuelStreak,
					["DuelScore"] = a.DuelScore, ["Ranking"] = DuelRank(r, a), ["GetDuelScore"] = score, ["BonusDuelScore"] = 0, ["WinningStreakBonus"] = 0,
					["GetDuelCoin"] = coin, ["IsDoubleGame"] = 0, ["MyPvPCount"] = a.DuelTickets, ["OtherPvPCount"] = t == null ? 0 : t.DuelTickets, ["CreateTime"] = DuelAge(DateTime.Now),
				},
			};
		}
	}

	public sealed partial class Account
	{
		public int DuelScore;
		public int DuelTotal;
		public int DuelWins;
		public int DuelStreak;
		public int DuelTickets = Replies.DuelTicketsADay;
		/// <summary>Duel tickets bought today (up to EtcData LimitBattleCountDuel).</summary>
		public int DuelTicketsBought;
		/// <summary>The account's duels, the latest first.</summary>
		public List<DuelRecord> DuelRecords = new List<DuelRecord>();
	}

	public sealed partial class GameState
	{
		/// <summary>Accounts waiting for a live duel (Account and Deck of a room not yet paired).</summary>
		public readonly List<DuelRoom> DuelQueue = new List<DuelRoom>();
		/// <summary>The live duel room of each account in one.</summary>
		public readonly Dictionary<int, DuelRoom> DuelRooms = new Dictionary<int, DuelRoom>();
	}

	/// <summary>A live duel: the account that waited (Account, Deck) and its rival (Other, OtherDeck); the end each side gets.</summary>
	public sealed class DuelRoom
	{
		public Account Account;
		public int Deck;
		public Account Other;
		public int OtherDeck;
		/// <summary>Who asked for a rematch (reqchallenge), and whether a side has left the room.</summary>
		public Account Challenger;
		public bool Left;
		public readonly Dictionary<int, JsonObject> Ends = new Dictionary<int, JsonObject>();
	}

	public sealed class DuelRecord
	{
		public int Target;
		public bool Win;
		/// <summary>1 a duel against an account's deck, 0 a live duel.</summary>
		public int Type;
		public DateTime Time;
	}
}
