// Stand-in for the game's servers: mail, friends and chat. Mail comes from the game itself: a welcome notice
// letter for each new account, a friend's gift, a reward another area posts (Account.Post). Friends, gifts and
// chat go between the accounts the server holds; chat lines are pushed to the other players' connections.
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
		/// <summary>Error codes of this area (their lines are in data/Text_Error_EN.csv).</summary>
		public const int NoSuchPlayer = 7001, FriendListFull = 7002, GiftNotReady = 7003, NoSuchMail = 7004, NotAFriend = 7005;
		/// <summary>UIFriendList.MaxFriendCount.</summary>
		public const int MaxFriends = 20;
		/// <summary>Friendship points a friend's gift brings (no table holds the number).</summary>
		public const int GiftPoints = 10;
		// EUtil.MailPostType and EUtil.RewardType numbers.
		const int FriendShipPost = 0, NoticePost = 3;
		const int GoldReward = 1, JalsanixReward = 2, FriendshipPointReward = 6;

		static partial void AddSocial()
		{
			Table["postlist"] = PostList;
			Table["getpostgift"] = GetPostGift;
			Table["getpostgiftall"] = GetPostGiftAll;
			Table["friendlist"] = FriendList;
			Table["findfriend"] = FindFriend;
			Table["requestaddfriend"] = RequestAddFriend;
			Table["acceptfriend"] = AcceptFriend;
			Table["rejectfriend"] = RejectFriend;
			Table["delfriend"] = DelFriend;
			Table["giftfriend"] = GiftFriend;
			Table["giftfriendall"] = GiftFriendAll;
			Table["channelchatting"] = ChannelChatting;
			Table["changechannel"] = ChangeChannel;
			Table["guildchatting"] = GuildChatting;
			Table["reconnect"] = Reconnect;
		}

		// ---- Mail ----

		/// <summary>arg [AccountID, last index of each tab (friendship, random box, gift, notice)]: the mail after
		/// those indices (the client appends to the lists it has), and the new last indices.</summary>
		static JsonObject PostList(Request r, Account a)
		{
			a.NewDay();
			JsonObject reply = new JsonObject { ["e"] = 0, ["GetFriendshipPointOfTotay"] = a.FriendshipPointToday };
			string[] lists = { "FriendShipPostList", "RandomBoxPostList", "GiftPostList", "NoticePostList" };
			string[] lasts = { "FriendShipMailLastIndex", "RandomMailLastIndex", "GiftMailLastIndex", "NoticeMailLastIndex" };
			for (int t = 0; t < 4; t++)
			{
				int last = r.Int(1 + t);
				JsonArray list = new JsonArray();
				foreach (Mail m in a.Mails.Where(m => m.PostType == t && m.PostIndex > last))
				{
					list.Add(m.ToJson(r.State));
					last = m.PostIndex;
				}
				reply[lists[t]] = list;
				reply[lasts[t]] = last;
			}
			return reply;
		}

		/// <summary>arg [AccountID, PostIndex, PostType, IsRandomBox]: the mail's gifts into the account. A notice
		/// letter stays, marked taken.</summary>
		static JsonObject GetPostGift(Request r, Account a)
		{
			Mail m = a.Mails.Find(x => x.PostIndex == r.Int(1) && x.PostType == r.Int(2) && !x.Got);
			if (m == null) { return new JsonObject { ["e"] = NoSuchMail }; }
			JsonObject reply = new JsonObject { ["e"] = 0, ["DelPostIndex"] = m.PostIndex, ["PostType"] = m.PostType, ["IsRandomBox"] = r.Int(3) };
			Take(a, new List<Mail> { m }, reply);
			return reply;
		}

		/// <summary>arg [AccountID, PostType(, FromIndex, ToIndex)]: every mail of the tab (within the indices).</summary>
		static JsonObject GetPostGiftAll(Request r, Account a)
		{
			int type = r.Int(1);
			int from = r.arg.Count > 3 ? r.Int(2) : int.MinValue, to = r.arg.Count > 3 ? r.Int(3) : int.MaxValue;
			List<Mail> mails = a.Mails.FindAll(m => m.PostType == type && !m.Got && m.PostIndex >= from && m.PostIndex <= to);
			if (mails.Count == 0) { return new JsonObject { ["e"] = NoSuchMail }; }
			JsonObject reply = new JsonObject { ["e"] = 0, ["DelPostType"] = type };
			Take(a, mails, reply);
			return reply;
		}

		/// <summary>Adds the mails' gifts to the account and removes the mails (a notice letter is kept, taken);
		/// RewardList = what was given, ChangeList = the new totals (WebManager.GetRewardItems).</summary>
		static void Take(Account a, List<Mail> mails, JsonObject reply)
		{
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			HashSet<int> changed = new HashSet<int>();
			foreach (Mail m in mails)
			{
				foreach (int[] g in m.Gifts())
				{
					if (g[0] == GoldReward) { a.Gold += g[2]; }
					else if (g[0] == JalsanixReward) { a.Jalsanix += g[2]; }
					else if (g[0] == FriendshipPointReward) { a.FriendshipPoint += g[2]; a.FriendshipPointToday += g[2]; }
					rewards.Add(new JsonObject { ["Type"] = g[0], ["SubIndex"] = g[1], ["Value"] = g[2], ["ReceiveType"] = 0 });
					changed.Add(g[0]);
				}
				if (m.PostType == NoticePost) { m.Got = true; } else { a.Mails.Remove(m); }
			}
			if (changed.Contains(GoldReward)) { changes.Add(new JsonObject { ["Type"] = GoldReward, ["Gold"] = a.Gold }); }
			if (changed.Contains(JalsanixReward)) { changes.Add(new JsonObject { ["Type"] = JalsanixReward, ["Jalsanix"] = a.Jalsanix }); }
			if (changed.Contains(FriendshipPointReward)) { changes.Add(new JsonObject { ["Type"] = FriendshipPointReward, ["FriendShipPoint"] = a.FriendshipPoint }); }
			reply["RewardList"] = rewards;
			reply["ChangeList"] = changes;
		}

		// ---- Friends ----

		/// <summary>arg [AccountID]: friends, requests to this account, and recommended players.</summary>
		static JsonObject FriendList(Request r, Account a)
		{
			return new JsonObject
			{
				["e"] = 0, ["IsDelFriend"] = 1,
				["FriendList"] = FriendInfos(r.State, a, a.Friends),
				["RequestList"] = FriendInfos(r.State, a, a.FriendRequests),
				["RecommendList"] = FriendInfos(r.State, a, Recommended(r.State, a)),
			};
		}

		/// <summary>arg [AccountID, nickname, EUtil.FindUserType]: the player of that nickname.</summary>
		static JsonObject FindFriend(Request r, Account a)
		{
			Account found = r.State.Accounts.Values.FirstOrDefault(x => x != a && x.NickName.Length > 0 && x.NickName == r.Str(1));
			if (found == null) { return new JsonObject { ["e"] = NoSuchPlayer }; }
			JsonObject info = FriendInfo(r.State, a, found);
			info["FindType"] = r.Int(2);
			return new JsonObject { ["e"] = 0, ["FindUser"] = info };
		}

		/// <summary>arg [AccountID, ReqAccountID]: the other player gets the request (its friend list shows it).</summary>
		static JsonObject RequestAddFriend(Request r, Account a)
		{
			Account other;
			int id = r.Int(1);
			if (r.State.Accounts.TryGetValue(id, out other) && other != a && !a.Friends.Contains(id) && !other.FriendRequests.Contains(a.AccountID))
			{
				other.FriendRequests.Add(a.AccountID);
			}
			return new JsonObject { ["e"] = 0, ["RequestAccountID"] = id };
		}

		/// <summary>arg [AccountID, AcceptAccountID]: both become friends, unless either list is full.</summary>
		static JsonObject AcceptFriend(Request r, Account a)
		{
			Account other;
			int id = r.Int(1);
			if (!a.FriendRequests.Contains(id) || !r.State.Accounts.TryGetValue(id, out other)) { return new JsonObject { ["e"] = NoSuchPlayer }; }
			if (a.Friends.Count >= MaxFriends || other.Friends.Count >= MaxFriends) { return new JsonObject { ["e"] = FriendListFull }; }
			a.FriendRequests.Remove(id);
			other.FriendRequests.Remove(a.AccountID);
			a.Friends.Add(id);
			other.Friends.Add(a.AccountID);
			return new JsonObject { ["e"] = 0, ["AddFriendInfo"] = new JsonArray(FriendInfo(r.State, a, other)) };
		}

		/// <summary>arg [AccountID, RejectAccountID]: the request is dropped.</summary>
		static JsonObject RejectFriend(Request r, Account a)
		{
			a.FriendRequests.Remove(r.Int(1));
			return new JsonObject { ["e"] = 0, ["RejectAccountID"] = r.Int(1) };
		}

		/// <summary>arg [AccountID, DelAccountID]: both stop being friends.</summary>
		static JsonObject DelFriend(Request r, Account a)
		{
			Account other;
			int id = r.Int(1);
			a.Friends.Remove(id);
			if (r.State.Accounts.TryGetValue(id, out other)) { other.Friends.Remove(a.AccountID); }
			return new JsonObject { ["e"] = 0, ["IsDelFriend"] = 1, ["DelAccountID"] = id };
		}

		/// <summary>arg [AccountID, GiftAccountID]: a friendship mail for the friend, once per
		/// EtcData FriendPointWaitingTime; RemainTime = the wait until the next gift.</summary>
		static JsonObject GiftFriend(Request r, Account a)
		{
			int id = r.Int(1);
			if (!a.Friends.Contains(id)) { return new JsonObject { ["e"] = NotAFriend }; }
			if (GiftWait(r.State, a, id) > 0) { return new JsonObject { ["e"] = GiftNotReady }; }
			Gift(r.State, a, r.State.Accounts[id]);
			return new JsonObject { ["e"] = 0, ["FriendAccountID"] = id, ["RemainTime"] = GiftWait(r.State, a, id) };
		}

		/// <summary>arg [AccountID]: a gift to each friend whose wait is over.</summary>
		static JsonObject GiftFriendAll(Request r, Account a)
		{
			JsonArray sent = new JsonArray();
			foreach (int id in a.Friends.Where(id => GiftWait(r.State, a, id) == 0).ToList())
			{
				Gift(r.State, a, r.State.Accounts[id]);
				sent.Add(new JsonObject { ["FriendAccountID"] = id, ["RemainTime"] = GiftWait(r.State, a, id) });
			}
			if (sent.Count == 0) { return new JsonObject { ["e"] = GiftNotReady }; }
			return new JsonObject { ["e"] = 0, ["SendInfo"] = sent };
		}

		static void Gift(GameState s, Account from, Account to)
		{
			from.GiftSent[to.AccountID] = DateTime.Now;
			to.Post(s, new Mail { PostType = FriendShipPost, Type = FriendshipPointReward, Value = GiftPoints, FromAccountID = from.AccountID });
		}

		/// <summary>Seconds until from may gift friend id again (0: now).</summary>
		static int GiftWait(GameState s, Account from, int id)
		{
			DateTime last;
			if (!from.GiftSent.TryGetValue(id, out last)) { return 0; }
			return Math.Max(0, (int)Math.Ceiling(s.Etc("FriendPointWaitingTime") - (DateTime.Now - last).TotalSeconds));
		}

		/// <summary>Players with a nickname who are not friends of a and have no request pending either way.</summary>
		static List<int> Recommended(GameState s, Account a)
		{
			return s.Accounts.Values.Where(x => x != a && x.NickName.Length > 0 && !a.Friends.Contains(x.AccountID)
				&& !a.FriendRequests.Contains(x.AccountID) && !x.FriendRequests.Contains(a.AccountID)).Select(x => x.AccountID).Take(10).ToList();
		}

		static JsonArray FriendInfos(GameState s, Account a, List<int> ids)
		{
			JsonArray list = new JsonArray();
			foreach (int id in ids) { list.Add(FriendInfo(s, a, s.Accounts[id])); }
			return list;
		}

		/// <summary>UserManager.FriendInfo as the handlers read it; RemainTime = a's wait to gift f. No guild marks
		/// are kept here, so IsGuild is 0.</summary>
		static JsonObject FriendInfo(GameState s, Account a, Account f)
		{
			bool online = s.Sessions.Exists(x => x.Account == f);
			return new JsonObject
			{
				["SelectMasterIndex"] = f.MasterIndex, ["AccountID"] = f.AccountID, ["UserLevel"] = f.UserLevel, ["NickName"] = f.NickName,
				["LastConnectTime"] = online ? 0 : (int)(DateTime.Now - DateTime.Parse(f.Created)).TotalSeconds,
				["RemainTime"] = GiftWait(s, a, f.AccountID), ["Nation"] = f.Nation, ["DuelScore"] = f.DuelScore, ["ReputationPoint"] = 0, ["IsGuild"] = 0,
			};
		}

		// ---- Chat ----

		/// <summary>arg [AccountID, nickname, message]: the line goes to everyone in the sender's channel (the
		/// sender's own line comes back as the reply).</summary>
		static JsonObject ChannelChatting(Request r, Account a)
		{
			JsonObject line = new JsonObject { ["e"] = 0, ["ChannelInfo"] = new JsonObject { ["NickName"] = r.Str(1), ["Msg"] = r.Str(2) } };
			foreach (SocketSession s in r.State.Sessions)
			{
				if (s != r.Session && s.Account != null && s.Account.ChatChannel == a.ChatChannel && s.Account.ChatLanguage == a.ChatLanguage)
				{
					_ = s.EmitAsync("channelchatting", line.DeepClone());
				}
			}
			return line;
		}

		/// <summary>arg [AccountID, channel, language].</summary>
		static JsonObject ChangeChannel(Request r, Account a)
		{
			a.ChatChannel = r.Int(1);
			a.ChatLanguage = r.Int(2);
			return new JsonObject { ["e"] = 0, ["ChannelInfo"] = new JsonObject { ["Language"] = a.ChatLanguage, ["ChannelNumber"] = a.ChatChannel } };
		}

		/// <summary>arg [AccountID, guild name, nickname, message]: pushed to the other members of the guild (the
		/// sender's screen adds its own line), so no reply.</summary>
		static JsonObject GuildChatting(Request r, Account a)
		{
			if (a.GuildIndex < 0) { return null; }
			JsonObject line = new JsonObject { ["e"] = 0, ["Msg"] = r.Str(2) + ": " + r.Str(3) };
			foreach (SocketSession s in r.State.Sessions)
			{
				if (s != r.Session && s.Account != null && s.Account != a && s.Account.GuildIndex == a.GuildIndex)
				{
					_ = s.EmitAsync("guildchatting", line.DeepClone());
				}
			}
			return null;
		}

		/// <summary>arg [AccountID, guild name, nickname, language, channel, device ID]: the new connection is the
		/// account's again (pushes reach it), back in its channel.</summary>
		static JsonObject Reconnect(Request r, Account a)
		{
			if (!r.State.Accounts.TryGetValue(r.Int(0), out a)) { return new JsonObject { ["e"] = NoSuchPlayer }; }
			r.Session.Account = a;
			a.ChatLanguage = r.Int(3);
			a.ChatChannel = r.Int(4);
			return new JsonObject { ["e"] = 0 };
		}
	}

	public sealed partial class GameState
	{
		public int NextPostIndex = 1;

		/// <summary>The notice letter each new account finds in its mailbox, with a gift of gold.</summary>
		void PostWelcome(Account a)
		{
			a.Post(this, new Mail { PostType = 3, Text = "Welcome", Note = "Welcome to the village! Here is some gold to start with.", Type = 1, Value = 500 });
		}
	}

	public sealed partial class Account
	{
		/// <summary>Accounts that asked this one to be friends.</summary>
		public List<int> FriendRequests = new List<int>();
		/// <summary>When this account last gifted each friend.</summary>
		public Dictionary<int, DateTime> GiftSent = new Dictionary<int, DateTime>();
		public int FriendshipPoint;
		/// <summary>Friendship points taken from mail today (the client checks EtcData LimitFPReceivePerDay).</summary>
		public int FriendshipPointToday;
		DateTime today = DateTime.Today;
		public int ChatChannel = 1;
		public int ChatLanguage;

		public void NewDay()
		{
			if (today != DateTime.Today) { today = DateTime.Today; FriendshipPointToday = 0; }
		}

		/// <summary>Puts m in this account's mailbox with the next index.</summary>
		public void Post(GameState s, Mail m)
		{
			m.PostIndex = s.NextPostIndex++;
			Mails.Add(m);
		}
	}

	/// <summary>Type and Value are the (first) gift's EUtil.RewardType and amount, Text the title.</summary>
	public sealed partial class Mail
	{
		/// <summary>EUtil.MailPostType: 0 friendship, 1 random box, 2 gift, 3 notice letter.</summary>
		public int PostType = 2;
		/// <summary>EUtil.MailTitleType: 0 shows Text as the title; others show the client's own title.</summary>
		public int TitleType;
		public int SubIndex;
		public string Note = string.Empty;
		/// <summary>The friend whose gift this is.</summary>
		public int FromAccountID = -1;
		/// <summary>A notice letter's gift was taken (the letter stays).</summary>
		public bool Got;

		/// <summary>The gifts as [type, subIndex, value] (none for a letter without a gift).</summary>
		public IEnumerable<int[]> Gifts()
		{
			if (Type > 0) { yield return new[] { Type, SubIndex, Value }; }
		}

		/// <summary>One entry of RevPostList's lists; mail does not expire (IsUnLimitPost 1).</summary>
		public JsonObject ToJson(GameState s)
		{
			JsonObject o = new JsonObject
			{
				["Index"] = PostIndex, ["PostType"] = PostType, ["TitleType"] = TitleType, ["Title"] = Text,
				["RemainTime"] = 0, ["IsUnLimitPost"] = 1, ["GiftType1"] = Type > 0 ? Type : -1, ["GiftSubIndex1"] = SubIndex, ["GiftValue1"] = Value,
			};
			if (PostType == 0)
			{
				Account from;
				s.Accounts.TryGetValue(FromAccountID, out from);
				o["Title"] = from == null ? Text : from.NickName;
				o["SelectMasterIndex"] = from == null ? 1 : from.MasterIndex;
				o["Nation"] = from == null ? 1 : from.Nation;
				o["IsGuild"] = 0;
			}
			else if (PostType == 3)
			{
				o["Note"] = Note;
				o["IsGetGift"] = Got ? 1 : 0;
				for (int i = 2; i <= 5; i++) { o["GiftType" + i] = -1; o["GiftSubIndex" + i] = 0; o["GiftValue" + i] = 0; }
			}
			return o;
		}
	}
}
