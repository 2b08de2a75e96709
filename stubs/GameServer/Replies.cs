// Stand-in for the game's servers: the game server's answers. One table maps each request name (pN) to a
// builder that makes the reply from the request's arg and the account's in-memory state; the reply goes out
// on the event of the same name (the name the client registers in WebManager.2.cs) with "e" = 0 (a bare
// number: the client compares e.data["e"].ToString() with "0") and every field the client's handler reads.
// A builder returning null sends nothing. It does not rebuild the game's rules.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Replies
	{
		public static readonly Dictionary<string, Func<Request, Account, JsonObject>> Table = new Dictionary<string, Func<Request, Account, JsonObject>>
		{
			// WebManager.RecvCheckServerStatus: a = 200 running (400 maintenance, 404 down).
			["checkserverstatus"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = 200 },
		};
	}

	/// <summary>One decoded "fromclient" packet: pN and its arg array, and the connection it came on.</summary>
	public sealed class Request
	{
		public readonly string pN;
		public readonly JsonArray arg;
		public readonly SocketSession Session;

		public Request(string pN, JsonArray arg, SocketSession session)
		{
			this.pN = pN;
			this.arg = arg;
			Session = session;
		}

		public GameState State { get { return Session.State; } }

		/// <summary>arg[i] as a number (the client sends ints, but some as strings).</summary>
		public long Long(int i) { JsonNode n = arg[i]; return n.GetValueKind() == System.Text.Json.JsonValueKind.String ? long.Parse((string)n) : (long)(double)n; }
		public int Int(int i) { return (int)Long(i); }
		public string Str(int i) { JsonNode n = arg[i]; return n == null ? null : n.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)n : n.ToJsonString(); }
	}

	/// <summary>What the game server keeps, in memory only; replies are built under a lock on it.</summary>
	public sealed class GameState
	{
		public readonly List<SocketSession> Sessions = new List<SocketSession>();
		public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
		public int NextAccountID = 1001;
		public int NextMobAccountID = 1;
		public int NextPostIndex = 1;

		/// <summary>The account of userID, made at its first userlogin.</summary>
		public Account Login(string userID)
		{
			foreach (Account a in Accounts.Values) { if (a.UserID == userID) { return a; } }
			Account made = new Account { AccountID = NextAccountID++, UserID = userID };
			Accounts[made.AccountID] = made;
			return made;
		}
	}

	public sealed class Account
	{
		public int AccountID;
		public string UserID = string.Empty;
		public string NickName = string.Empty;
		public int Nation;
		public int UserLevel = 1;
		public int Exp;
		public int Gold;
		public int Jalsanix;
		public List<Hero> Heroes = new List<Hero>();
		/// <summary>MobAccountIDs of the heroes in the deck slots (-1: empty).</summary>
		public List<int> Deck = new List<int>();
		public List<Mail> Mails = new List<Mail>();
		public List<int> Friends = new List<int>();
		public int GuildIndex = -1;
	}

	public sealed class Hero
	{
		public int MobAccountID;
		public int MobIndex;
		public int MobLevel = 1;
		public int MobExp;
	}

	public sealed class Mail
	{
		public int PostIndex;
		public int Type;
		public int Value;
		public string Text = string.Empty;
	}
}
