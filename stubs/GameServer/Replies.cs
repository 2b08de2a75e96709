// Stand-in for the game's servers: the game server's answers. One table maps each request name (pN) to a
// builder that makes the reply from the request's arg and the account's in-memory state; the reply goes out
// on the event of the same name (the name the client registers in WebManager.Connection.cs) with "e" = 0 (a bare
// number: the client compares e.data["e"].ToString() with "0") and every field the client's handler reads.
// A builder returning null sends nothing. It does not rebuild the game's rules.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		// Each area's replies stand in a file of their own beside this one (Replies.<Area>.cs), which adds them
		// to Table in its Add<Area>.
		static Replies()
		{
			AddLogin(); AddVillage(); AddHeroes(); AddDecks(); AddDungeons(); AddQuests(); AddPvp(); AddGuilds(); AddRaid(); AddShop(); AddSocial(); AddPushes(); AddTournament();
		}
		static partial void AddLogin();
		static partial void AddVillage();
		static partial void AddHeroes();
		static partial void AddDecks();
		static partial void AddDungeons();
		static partial void AddQuests();
		static partial void AddPvp();
		static partial void AddGuilds();
		static partial void AddRaid();
		static partial void AddShop();
		static partial void AddSocial();
		static partial void AddPushes();
		static partial void AddTournament();

		public static readonly Dictionary<string, Func<Request, Account, JsonObject>> Table = new Dictionary<string, Func<Request, Account, JsonObject>>
		{
			// WebManager.RecvCheckServerStatus: a = 200 running (400 maintenance, 404 down).
			["checkserverstatus"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = 200 },
			["userlogin"] = UserLogin,
			// WebManager.RecvMobDifficulty / RecvMobHPMultiplier: the multipliers, 1 = unchanged.
			["mobdifficulty"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = 1, ["b"] = 1, ["c"] = 1 },
			["mobhpmultiplier"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = 1 },
			["nickname"] = NickName,
			["userinfo"] = UserInfo,
			["herolist"] = HeroList,
			["townstate"] = TownState,
		};

		/// <summary>The rows of data/&lt;table&gt;.xml whose attribute key is value (all rows when key is null).</summary>
		static IEnumerable<XElement> Rows(Request r, string table, string key = null, string value = null)
		{
			return r.State.Table(table).Where(b => key == null || (string)b.Attribute(key) == value);
		}
		/// <summary>The same rows as name/value pairs.</summary>
		static List<Dictionary<string, string>> RowMaps(Request r, string table)
		{
			return Rows(r, table).Select(b => b.Attributes().ToDictionary(at => at.Name.LocalName, at => at.Value)).ToList();
		}
		static int Num(XElement row, string attr) { return row == null ? 0 : int.Parse((string)row.Attribute(attr)); }
		static int Etc(Request r, string name) { return r.State.Etc(name); }

		/// <summary>Heroes a new master starts with (MobData rows of data/), all in team 0 of deck 0.</summary>
		public static readonly int[] StartingHeroes = { 101, 102, 103, 104 };

		/// <summary>arg [userID, password, version, SDKType, country, deviceID, platform]. A guest sends no
		/// userID: its device ID names the account. The first login of a name makes the account.</summary>
		static JsonObject UserLogin(Request r, Account a)
		{
			string id = r.Str(0);
			if (r.State.WrongPassword(r)) { return new JsonObject { ["e"] = WrongPasswordError }; }
			a = r.State.Login(string.IsNullOrEmpty(id) ? r.Str(5) : id);
			if (a.Password == null) { a.Password = r.Str(1); }
			r.Session.Account = a;
			// RevUserLogin: IsNickName 0 sends a new player to the opening story; IsOpenServer 1 = open.
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonArray(new JsonObject
			{
				["AccountID"] = a.AccountID, ["IsNickName"] = a.NickName.Length > 0 ? 1 : 0, ["BlockState"] = 0,
				["IsOpenServer"] = 1, ["ServerDate"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
			}) };
		}

		/// <summary>arg [AccountID, nation, master, nickname, language]. A nickname another account holds
		/// gets 106503 (RevStartSetting's "taken" message); the first profile also brings the starting heroes.</summary>
		static JsonObject NickName(Request r, Account a)
		{
			string nick = r.Str(3);
			foreach (Account other in r.State.Accounts.Values)
			{
				if (other != a && other.NickName == nick) { return new JsonObject { ["e"] = 106503 }; }
			}
			a.Nation = r.Int(1);
			a.MasterIndex = r.Int(2);
			a.NickName = nick;
			if (a.Heroes.Count == 0)
			{
				Team team = a.Decks[0][0];
				foreach (int mob in StartingHeroes)
				{
					Hero h = new Hero { MobAccountID = r.State.NextMobAccountID++, MobIndex = mob };
					a.Heroes.Add(h);
					team.Slots[a.Heroes.Count - 1] = h.MobAccountID;
				}
				team.Leader = team.Slots[0];
			}
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonObject { ["NickName"] = a.NickName } };
		}

		/// <summary>arg [AccountID, deviceID, language]: the profile RevUserInfo reads.</summary>
		static JsonObject UserInfo(Request r, Account a)
		{
			JsonObject tutorial = new JsonObject();
			for (int i = 1; i <= 13; i++) { tutorial["Index_" + i] = a.Tutorials.Contains(i) ? 1 : 0; }
			return new JsonObject
			{
				["e"] = 0,
				["userinfo"] = new JsonObject
				{
					["UserID"] = a.UserID, ["NickName"] = a.NickName, ["FConnect"] = a.Created, ["LConnect"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
					["UserLevel"] = a.UserLevel, ["Gold"] = a.Gold, ["Exp"] = a.Exp, ["Jalsanix"] = a.Jalsanix, ["LastField"] = string.Empty,
					["AccountID"] = a.AccountID, ["QuestNum"] = a.QuestNum, ["Difficult"] = 0, ["LeagueIndex"] = a.League, ["LeagueRank"] = LeaguePlace(r, a),
					["Nation"] = a.Nation, ["IsGuild"] = a.GuildIndex < 0 ? 0 : 1, ["GuildIndex"] = a.GuildIndex, ["ManufactureStone"] = 0,
					["AllDungeonClearCount"] = a.AllDungeonClearCount, ["IsAllDungeonClear"] = a.IsAllDungeonClear, ["Tier"] = 1, ["TeamCost"] = a.TeamCost,
					["SelectMasterIndex"] = a.MasterIndex, ["ClearChapterIndex"] = a.ClearChapter, ["ClearDungeonIndex"] = a.ClearDungeon,
					["EvolutionStoneBlue"] = a.Stone(201), ["EvolutionStoneRed"] = a.Stone(202), ["EvolutionStoneOrange"] = a.Stone(203), ["EvolutionStoneGreen"] = a.Stone(204), ["EvolutionStoneGray"] = a.Stone(205),
					["FriendShipPoint"] = a.FriendshipPoint, ["ReputationPoint"] = 0, ["ClearTicket"] = a.ClearTicket, ["RaidCoin"] = a.RaidCoin, ["DuelCoin"] = a.DuelCoin, ["DuelScore"] = a.DuelScore,
					["LikeCount"] = 0, ["CurrentMasterSkillPoint"] = a.MasterSkillPoint, ["MaxMasterSkillPoint"] = a.MaxMasterSkillPoint, ["FirstMasterIndex"] = a.MasterIndex,
					["HeroInvenCount"] = a.HeroInvenCount,
				},
				["PvPInfo"] = new JsonObject { ["Ranking"] = 0, ["IsPvPJoin"] = 0 },
				["AchievementInfo"] = new JsonArray(),
				["ChannelInfo"] = new JsonObject { ["Language"] = a.ChatLanguage = r.Int(2), ["ChannelNumber"] = a.ChatChannel },
				["userleagueinfo"] = new JsonArray(new JsonObject { ["Difficult"] = 0, ["LeagueRank"] = LeaguePlace(r, a) }),
				["dungeoninfo"] = DungeonInfo(r, a),
				["masterinfo"] = new JsonArray(a.OwnedMasters().Select(m => (JsonNode)new JsonObject { ["MasterIndex"] = m }).ToArray()),
				["HeroBook"] = new JsonArray(a.BookMobs().Select(m => (JsonNode)new JsonObject { ["MobIndex"] = m, ["IsReword"] = 0, ["Is20Lv"] = 0 }).ToArray()),
				["HeroPiece"] = new JsonArray(a.Pieces.Select(p => (JsonNode)new JsonObject { ["MobIndex"] = p.Key, ["Count"] = p.Value }).ToArray()),
				["ActionPoint"] = new JsonArray(new JsonObject { ["CurrentActionPoint"] = a.ActionPoint, ["MaxActionPoint"] = a.MaxActionPoint, ["RemainTime"] = 0 }),
				["ItemList"] = new JsonArray(a.Stickers.Select(x => (JsonNode)x.ToJson()).ToArray()),
				["Tutorial"] = new JsonArray(tutorial),
				["DailyDungeonInfo"] = new JsonObject { ["MaxJoinCount"] = Etc(r, "MAXBattleCountDailyDungeon"), ["JoinCount"] = a.DailyJoinCount, ["VideoCount"] = 0 },
				["PieceDungeonInfo"] = PieceDungeonInfo(r, a),
				// IsGetGift 1: no daily gift waits (none is kept here).
				["RollBookInfo"] = new JsonObject { ["ConnectionCount"] = 1, ["IsGetGift"] = 1 },
			};
		}

		/// <summary>arg [AccountID]: d = the heroes, dd = the teams that hold heroes (Replies.Decks.cs).</summary>
		static JsonObject HeroList(Request r, Account a)
		{
			JsonArray heroes = new JsonArray();
			foreach (Hero h in a.Heroes)
			{
				heroes.Add(new JsonObject
				{
					["MobAccountID"] = h.MobAccountID, ["AccountID"] = a.AccountID, ["MobLevel"] = h.MobLevel, ["MaxLevel"] = h.MaxLevel,
					["MobExp"] = h.MobExp, ["MobIndex"] = h.MobIndex, ["IsLock"] = h.IsLock, ["EquipItem0"] = h.Equip[0], ["EquipItem1"] = h.Equip[1], ["EquipItem2"] = h.Equip[2],
					["PassiveSkillA"] = -1, ["PassiveSkillB"] = -1, ["PassiveSkillC"] = -1, ["PassiveSkillD"] = -1,
				});
			}
			return new JsonObject { ["e"] = 0, ["d"] = heroes, ["dd"] = DeckList(a) };
		}

		/// <summary>arg [AccountID]: the village's state: the account's raid boss (BossIndex -1: none, Replies.Raid.cs), no timed event.</summary>
		static JsonObject TownState(Request r, Account a)
		{
			return new JsonObject
			{
				["e"] = 0,
				["TimeBonus"] = TimeBonusJson(a, new JsonObject()),
				["BossRaid"] = new JsonObject { ["BossIndex"] = r.State.BossOf(a)?.MobIndex ?? -1, ["RemainSec"] = r.State.BossOf(a)?.RemainSec() ?? 0, ["IsFriendNew"] = 0 },
				["GameState"] = new JsonObject { ["IsNewPost"] = a.Mails.Exists(m => !m.Got) ? 1 : 0, ["IsRequestFriend"] = a.FriendRequests.Count > 0 ? 1 : 0, ["IsPvPCount"] = 0, ["IsFreeProduct"] = 0, ["IsEvent"] = 0 },
			};
		}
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
	public sealed partial class GameState
	{
		public readonly List<SocketSession> Sessions = new List<SocketSession>();
		public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
		public int NextAccountID = 1001;
		public int NextMobAccountID = 1;
		/// <summary>The GameServer's settings (the progress a new account begins with).</summary>
		public GameSettings Settings = new GameSettings();

		readonly Dictionary<string, List<XElement>> tables = new Dictionary<string, List<XElement>>();
		/// <summary>The rows of data/&lt;table&gt;.xml, the tables the client reads (one &lt;body&gt; a row), read once.</summary>
		public List<XElement> Table(string table)
		{
			List<XElement> rows;
			if (!tables.TryGetValue(table, out rows)) { tables[table] = rows = XDocument.Load(Path.Combine(Settings.DataFolder, table + ".xml")).Root.Elements("body").ToList(); }
			return rows;
		}

		/// <summary>An EtcData value by its name (0 when the table has no row of it).</summary>
		public int Etc(string name)
		{
			XElement row = Table("EtcData").FirstOrDefault(b => (string)b.Attribute("Index") == name);
			return row == null ? 0 : (int)double.Parse((string)row.Attribute("Value"), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The account of userID (a guest's device ID), made at its first userlogin with the settings'
		/// level and money; from level 2 on its tutorials count as cleared.</summary>
		public Account Login(string userID)
		{
			foreach (Account a in Accounts.Values) { if (a.UserID == userID) { return a; } }
			Account made = new Account { AccountID = NextAccountID++, UserID = userID, UserLevel = Settings.StartLevel, Gold = Settings.StartGold, Jalsanix = Settings.StartJalsanix };
			if (made.UserLevel >= 2) { for (int i = 1; i <= 13; i++) { made.Tutorials.Add(i); } }
			Accounts[made.AccountID] = made;
			PostWelcome(made);
			return made;
		}
	}

	public sealed partial class Account
	{
		public int AccountID;
		public string UserID = string.Empty;
		public string NickName = string.Empty;
		public int Nation;
		public int UserLevel = 1;
		public int Exp;
		/// <summary>The master chosen on the profile screen (-1: none yet).</summary>
		public int MasterIndex = -1;
		public int QuestNum = 1;
		/// <summary>Team cost and action points of level 1 (User_LevelUpEXPData), hero slots.</summary>
		public int TeamCost = 10;
		public int ActionPoint = 30;
		public int MaxActionPoint = 30;
		public int HeroInvenCount = 50;
		/// <summary>Numbers of the cleared tutorials (1-based, as TutorialManager.EndTutorial).</summary>
		public List<int> Tutorials = new List<int>();
		public string Created = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
		public int Gold;
		public int Jalsanix;
		public List<Hero> Heroes = new List<Hero>();
		public List<Mail> Mails = new List<Mail>();
		public List<int> Friends = new List<int>();
		public int GuildIndex = -1;
	}

	public sealed partial class Hero
	{
		public int MobAccountID;
		public int MobIndex;
		public int MaxLevel = 20;
		public int MobLevel = 1;
		public int MobExp;
	}

	public sealed partial class Mail
	{
		public int PostIndex;
		public int Type;
		public int Value;
		public string Text = string.Empty;
	}
}
