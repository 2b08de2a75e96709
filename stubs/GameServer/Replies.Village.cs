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

		/// <summary>EUtil.RewardType values the replies use.</summary>
		const int RewardGold = 1, RewardCardPiece = 13;
	}

	public sealed partial class GameState
	{
		readonly Dictionary<string, int> villageEtc = new Dictionary<string, int>();

		/// <summary>A number of data/EtcData.xml (the table the client reads), by its Index.</summary>
		public int VillageEtc(string key)
		{
			if (villageEtc.Count == 0)
			{
				foreach (XElement row in XDocument.Load(Path.Combine(Settings.DataFolder, "EtcData.xml")).Root.Elements("body"))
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
		/// <summary>Hero pieces by MobIndex.</summary>
		public Dictionary<int, int> HeroPieces = new Dictionary<int, int>();
	}
}
