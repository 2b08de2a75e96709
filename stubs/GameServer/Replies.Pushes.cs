// Stand-in for the game's servers: rewarded videos and partner-app offers, and the pushes the client listens
// for with no request of its own. What only an operator starts (notice, kick, custom popup, GM gift, ...) is a
// line typed into the GameServer's standard input, "push <event> <nickname, or * for everyone logged in> <json>";
// the account's part of the push is filled in (and paid) here.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>Per event: fills in the data of a push to one account and applies it to the account.</summary>
		static readonly Dictionary<string, Action<GameState, Account, JsonObject>> PushFills = new Dictionary<string, Action<GameState, Account, JsonObject>>
		{
			// ToolManager.senditem: a = 0 gold, 1 jalsanix, 2 action points; b = the amount; c = the nickname.
			["senditem"] = (s, a, d) =>
			{
				d["c"] = a.NickName;
				int amount = (int)d["b"];
				switch ((int)d["a"])
				{
					case 0: a.Gold += amount; break;
					case 1: a.Jalsanix += amount; break;
					case 2: a.ActionPoint += amount; break;
				}
			},
			// WebManager.RecvKick: the account kicked and the reason (Text_KickOut<Reason>).
			["kick"] = (s, a, d) => { d["AccountID"] = a.AccountID; if (!d.ContainsKey("Reason")) { d["Reason"] = 0; } },
			// WebManager.RevAddMob: {"MobIndex": n} gives the account a new hero of that MobData row (AddHero).
			["addmob"] = (s, a, d) =>
			{
				Hero h = new Hero { MobAccountID = s.NextMobAccountID++, MobIndex = (int)d["MobIndex"] };
				a.Heroes.Add(h);
				d["AddHero"] = new JsonArray(new JsonObject
				{
					["MobAccountID"] = h.MobAccountID, ["MobIndex"] = h.MobIndex, ["PassiveSkillA"] = -1, ["PassiveSkillB"] = -1, ["PassiveSkillC"] = -1, ["PassiveSkillD"] = -1,
				});
			},
		};

		/// <summary>The gold a watched rewarded video pays (sendadreward).</summary>
		public const int VideoRewardGold = 100;
		/// <summary>The jalsanix an installed partner app pays once (UICrossShock's install button: 20 gems).</summary>
		public const int CrossShockJalsanix = 20;
		/// <summary>rewardcrossshock with no clicked partner app left unpaid (Text_Error row).</summary>
		public const int NoCrossShockRewardError = 8002;

		static partial void AddPushes()
		{
			// ToolManager.sendadreward: arg [AccountID, AdsZoneType] after a watched video; a = 200 paid, b = the
			// nickname, c = 1 gold, d = the amount.
			Table["sendadreward"] = (r, a) =>
			{
				a.Gold += VideoRewardGold;
				return new JsonObject { ["e"] = 0, ["a"] = 200, ["b"] = a.NickName, ["c"] = 1, ["d"] = VideoRewardGold };
			};
			// WebManager.SendClickCrossShock: arg [AccountID, appKey]; kept for the reward, no reply (none is handled).
			Table["clickcrossshock"] = (r, a) => { a.CrossShockApps.Add(r.Str(1)); return null; };
			// WebManager.RecvRewardCrossShock: arg [AccountID, count]; each clicked app is paid once.
			Table["rewardcrossshock"] = (r, a) =>
			{
				int unpaid = a.CrossShockApps.Count - a.CrossShockPaid.Count;
				if (unpaid == 0) { return new JsonObject { ["e"] = NoCrossShockRewardError }; }
				a.CrossShockPaid.UnionWith(a.CrossShockApps);
				a.Jalsanix += unpaid * CrossShockJalsanix;
				return new JsonObject { ["e"] = 0, ["GetJalsanix"] = unpaid * CrossShockJalsanix, ["CurrentJalsanix"] = a.Jalsanix };
			};
		}

		/// <summary>A line typed into the GameServer: "push <event> <nickname> <json>".</summary>
		public static string Command(GameState state, string line)
		{
			string[] w = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length < 3 || w[0] != "push") { return "usage: push <event> <nickname|*> <json>"; }
			// A typed mistake (not a JSON object, a field the event needs missing) is told, and the next line read.
			try { return "push " + w[1] + " sent to " + Push(state, w[1], w[2], w.Length > 3 ? JsonNode.Parse(w[3]).AsObject() : new JsonObject()) + " connection(s)"; }
			catch (Exception ex) { return "push " + w[1] + " not sent: " + ex.Message; }
		}

		/// <summary>Sends ev with data ("e" = 0 unless given) to the connections logged in as nick (* = all);
		/// returns how many.</summary>
		public static int Push(GameState state, string ev, string nick, JsonObject data)
		{
			int sent = 0;
			lock (state)
			{
				foreach (SocketSession s in state.Sessions)
				{
					if (s.Account == null || nick != "*" && s.Account.NickName != nick) { continue; }
					JsonObject d = (JsonObject)data.DeepClone();
					if (!d.ContainsKey("e")) { d["e"] = 0; }
					Action<GameState, Account, JsonObject> fill;
					if (PushFills.TryGetValue(ev, out fill)) { fill(state, s.Account, d); }
					_ = s.EmitAsync(ev, d);
					sent++;
				}
			}
			return sent;
		}
	}

	public sealed partial class Account
	{
		/// <summary>Partner apps clicked (clickcrossshock) and those already paid (rewardcrossshock).</summary>
		public HashSet<string> CrossShockApps = new HashSet<string>();
		public HashSet<string> CrossShockPaid = new HashSet<string>();
	}
}
