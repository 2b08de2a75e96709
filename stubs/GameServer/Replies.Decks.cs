// Stand-in for the game's servers: the answers about decks and teams (slotchange, teamslotchange,
// deckslotchange, leaderslot, changepvpdeck) and the decks each account keeps (herolist's dd).
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>Error codes (Text_Error): a team over the account's TeamCost; taking out the last hero of a deck.</summary>
		public const int OverTeamCost = 3001, LastHeroInDeck = 3002;

		static partial void AddDecks()
		{
			Table["slotchange"] = SlotChange;
			Table["teamslotchange"] = TeamSlotChange;
			Table["deckslotchange"] = DeckSlotChange;
			// WebManager.SendLeaderSlot: arg [AccountID, MobAccountID, deck * 3 + team, isSet].
			Table["leaderslot"] = (r, a) => { a.Decks[r.Int(2) / 3][r.Int(2) % 3].Leader = r.Int(1); return new JsonObject { ["e"] = 0 }; };
			// WebManager.SendChangePvpDeck: arg [AccountID, deck]; the reply only closes the popup.
			Table["changepvpdeck"] = (r, a) => { a.PvpDeck = r.Int(1); return new JsonObject { ["e"] = 0 }; };
			// Sent before userlogin, they have no account to change: no reply.
			foreach (string pN in new[] { "slotchange", "teamslotchange", "deckslotchange", "leaderslot", "changepvpdeck" })
			{
				Func<Request, Account, JsonObject> build = Table[pN];
				Table[pN] = (r, a) => a == null ? null : build(r, a);
			}
		}

		/// <summary>herolist's dd: every team of every deck that holds a hero.</summary>
		static JsonArray DeckList(Account a)
		{
			JsonArray decks = new JsonArray();
			for (int d = 0; d < 3; d++)
			{
				for (int t = 0; t < 3; t++)
				{
					Team team = a.Decks[d][t];
					if (team.IsEmpty()) { continue; }
					JsonObject o = new JsonObject { ["DeckIdx"] = d, ["TeamIdx"] = t, ["LeaderSlot"] = team.Leader };
					for (int i = 0; i < 4; i++) { o["Slot" + i] = team.Slots[i]; }
					decks.Add(o);
				}
			}
			return decks;
		}

		/// <summary>arg [AccountID, MobAccountID (-1 takes out), leader, deck, team, slot].</summary>
		static JsonObject SlotChange(Request r, Account a)
		{
			Team team = a.Decks[r.Int(3)][r.Int(4)];
			int[] slots = (int[])team.Slots.Clone();
			slots[r.Int(5)] = r.Int(1);
			if (r.Int(1) == -1 && a.DeckHeroCount(r.Int(3)) == 1 && team.HeroCount() == 1)
			{
				return new JsonObject { ["e"] = LastHeroInDeck };
			}
			return SetTeam(r, a, team, r.Int(2), slots);
		}

		/// <summary>arg [AccountID, deck, team, leader, slot0..slot3].</summary>
		static JsonObject TeamSlotChange(Request r, Account a)
		{
			return SetTeam(r, a, a.Decks[r.Int(1)][r.Int(2)], r.Int(3), new[] { r.Int(4), r.Int(5), r.Int(6), r.Int(7) });
		}

		/// <summary>arg [AccountID, deck, then for teams 0-2: team index, leader, slot0..slot3]. The deck changes
		/// whole or not at all.</summary>
		static JsonObject DeckSlotChange(Request r, Account a)
		{
			for (int t = 0; t < 3; t++)
			{
				int at = 2 + t * 6;
				if (TeamCost(r, a, new[] { r.Int(at + 2), r.Int(at + 3), r.Int(at + 4), r.Int(at + 5) }) > a.TeamCost) { return new JsonObject { ["e"] = OverTeamCost }; }
			}
			for (int t = 0; t < 3; t++)
			{
				int at = 2 + t * 6;
				Team team = a.Decks[r.Int(1)][r.Int(at)];
				team.Leader = r.Int(at + 1);
				for (int i = 0; i < 4; i++) { team.Slots[i] = r.Int(at + 2 + i); }
			}
			return new JsonObject { ["e"] = 0 };
		}

		static JsonObject SetTeam(Request r, Account a, Team team, int leader, int[] slots)
		{
			if (TeamCost(r, a, slots) > a.TeamCost) { return new JsonObject { ["e"] = OverTeamCost }; }
			team.Leader = leader;
			slots.CopyTo(team.Slots, 0);
			return new JsonObject { ["e"] = 0 };
		}

		/// <summary>The sum of MobData's Cost over the heroes in the slots.</summary>
		static int TeamCost(Request r, Account a, int[] slots)
		{
			int cost = 0;
			foreach (int id in slots)
			{
				Hero h = a.Heroes.Find(x => x.MobAccountID == id);
				if (h != null) { cost += Num(Mob(r, h.MobIndex), "Cost"); }
			}
			return cost;
		}
	}

	/// <summary>One team of a deck: four slots of MobAccountIDs (-1: empty) and its leader.</summary>
	public sealed class Team
	{
		public int Leader = -1;
		public readonly int[] Slots = { -1, -1, -1, -1 };
		public int HeroCount() { return Array.FindAll(Slots, s => s != -1).Length; }
		public bool IsEmpty() { return HeroCount() == 0; }
	}

	public sealed partial class Account
	{
		/// <summary>Decks[deck][team]: three decks of three teams.</summary>
		public readonly Team[][] Decks =
		{
			new[] { new Team(), new Team(), new Team() }, new[] { new Team(), new Team(), new Team() }, new[] { new Team(), new Team(), new Team() },
		};
		/// <summary>The deck the account fights PvP with (changepvpdeck).</summary>
		public int PvpDeck;

		/// <summary>Whether the hero stands in a team of any deck.</summary>
		public bool InTeam(int mobAccountID)
		{
			foreach (Team[] deck in Decks) { foreach (Team t in deck) { if (Array.IndexOf(t.Slots, mobAccountID) >= 0) { return true; } } }
			return false;
		}

		/// <summary>The hero made of another (evolution) takes its slots and leads where it led.</summary>
		public void ReplaceInTeams(int old, int made)
		{
			foreach (Team[] deck in Decks)
			{
				foreach (Team t in deck)
				{
					int slot = Array.IndexOf(t.Slots, old);
					if (slot >= 0) { t.Slots[slot] = made; }
					if (t.Leader == old) { t.Leader = made; }
				}
			}
		}

		public int DeckHeroCount(int deck)
		{
			int n = 0;
			foreach (Team t in Decks[deck]) { n += t.HeroCount(); }
			return n;
		}
	}
}
