// Stand-in for the game's servers: the answers of the heroes' area (cards, masters, stickers, manufacture).
// Rule numbers come from the same data/ tables the client reads.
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
		// Error codes of this area (their English lines are in data/Text_Error_EN.csv).
		const int NotEnoughMoney = 2001, HeroLocked = 2002, NoSuchHero = 2003, InvenFull = 2004, NotEnoughMaterial = 2005;

		static partial void AddHeroes()
		{
			Table["selectmaster"] = SelectMaster;
			Table["buymaster"] = BuyMaster;
			Table["lockhero"] = LockHero;
			Table["sellhero"] = SellHero;
			Table["selltotalheros"] = SellTotalHeros;
			Table["addheroinven"] = AddHeroInven;
			Table["manufacturehero"] = ManufactureHero;
			Table["herolevelup"] = HeroLevelup;
			Table["transcendencehero"] = TranscendenceHero;
			Table["composehero"] = ComposeHero;
			Table["evolutionhero"] = EvolutionHero;
		}

		static XElement Mob(Request r, int mobIndex) { return Rows(r, "MobData", "Index", mobIndex.ToString()).FirstOrDefault(); }

		/// <summary>arg [AccountID, MasterIndex]: an owned master becomes the selected one.</summary>
		static JsonObject SelectMaster(Request r, Account a)
		{
			if (!a.OwnedMasters().Contains(r.Int(1))) { return new JsonObject { ["e"] = NoSuchHero }; }
			a.MasterIndex = r.Int(1);
			return new JsonObject { ["e"] = 0, ["info"] = new JsonArray(new JsonObject { ["AccountID"] = a.AccountID, ["SelectMasterIndex"] = a.MasterIndex }) };
		}

		/// <summary>arg [AccountID, MasterIndex]: Master_MasterData's BuyPrice in its MoneyType is spent; the master is
		/// owned and selected.</summary>
		static JsonObject BuyMaster(Request r, Account a)
		{
			XElement row = Rows(r, "Master_MasterData", "MasterIndex", r.Str(1)).FirstOrDefault();
			int type = Num(row, "MoneyType"), price = Num(row, "BuyPrice");
			if (row == null || a.OwnedMasters().Contains(r.Int(1))) { return new JsonObject { ["e"] = NoSuchHero }; }
			// MoneyType as EUtil.MoneyType: 0 gold, 1 jalsanix.
			if (type == 1 ? a.Jalsanix < price : a.Gold < price) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			if (type == 1) { a.Jalsanix -= price; } else { a.Gold -= price; }
			a.Masters.Add(r.Int(1));
			a.MasterIndex = r.Int(1);
			return new JsonObject { ["e"] = 0, ["MoneyType"] = type, ["CurrentValue"] = type == 1 ? a.Jalsanix : a.Gold, ["SelectMaster"] = a.MasterIndex };
		}

		/// <summary>arg [AccountID, MobAccountID, IsLock].</summary>
		static JsonObject LockHero(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			if (h == null) { return new JsonObject { ["e"] = NoSuchHero }; }
			h.IsLock = r.Int(2);
			return new JsonObject { ["e"] = 0, ["MobAccountID"] = h.MobAccountID, ["IsLock"] = h.IsLock };
		}

		/// <summary>arg [AccountID, MobAccountID]: the hero leaves the account and the deck, its MobData Price arrives in gold.
		/// A locked hero stays.</summary>
		static JsonObject SellHero(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			if (h == null) { return new JsonObject { ["e"] = NoSuchHero }; }
			if (h.IsLock != 0) { return new JsonObject { ["e"] = HeroLocked }; }
			a.Gold += Num(Mob(r, h.MobIndex), "Price");
			a.RemoveHero(h);
			return new JsonObject { ["e"] = 0, ["info"] = new JsonArray(new JsonObject
			{
				["DelMobAccountID"] = h.MobAccountID, ["Gold"] = a.Gold, ["DelEquipItem0"] = -1, ["DelEquipItem1"] = -1, ["DelEquipItem2"] = -1,
			}) };
		}

		/// <summary>arg [AccountID, rating1, rating2, rating3, rating4, only below level 20] (1 = checked): every unlocked hero
		/// of a checked rating outside the deck is sold at its MobData Price.</summary>
		static JsonObject SellTotalHeros(Request r, Account a)
		{
			int[] count = new int[5];
			int gold = 0;
			JsonArray deleted = new JsonArray();
			foreach (Hero h in a.Heroes.ToArray())
			{
				XElement mob = Mob(r, h.MobIndex);
				int rating = Num(mob, "Rating");
				if (rating < 1 || rating > 4 || r.Int(rating) != 1 || h.IsLock != 0 || a.InTeam(h.MobAccountID) || (r.Int(5) == 1 && h.MobLevel >= 20)) { continue; }
				count[rating]++;
				gold += Num(mob, "Price");
				a.RemoveHero(h);
				deleted.Add(new JsonObject { ["DelMobAccountID"] = h.MobAccountID });
			}
			a.Gold += gold;
			return new JsonObject { ["e"] = 0, ["DelHero"] = deleted, ["DelItem"] = new JsonArray(), ["SellInfo"] = new JsonArray(new JsonObject
			{
				["DelCount_Rate1"] = count[1], ["DelCount_Rate2"] = count[2], ["DelCount_Rate3"] = count[3], ["DelCount_Rate4"] = count[4],
				["SellGold"] = gold, ["TotalGold"] = a.Gold,
			}) };
		}

		/// <summary>arg [AccountID]: ten more hero slots for EtcData's InventoryBuyPrice in jalsanix, up to LimitInventoryCount
		/// (the client's defaults, 100 and 150, where data/EtcData.xml has no row).</summary>
		static JsonObject AddHeroInven(Request r, Account a)
		{
			int price = EtcValue(r, "InventoryBuyPrice", 100), limit = EtcValue(r, "LimitInventoryCount", 150);
			if (a.HeroInvenCount >= limit) { return new JsonObject { ["e"] = InvenFull }; }
			if (a.Jalsanix < price) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Jalsanix -= price;
			a.HeroInvenCount += 10;
			return new JsonObject { ["e"] = 0, ["CurrentJalsanix"] = a.Jalsanix, ["HeroInvenCount"] = a.HeroInvenCount };
		}
		/// <summary>arg [AccountID, MobIndex]: Training_ProductionData's RequirValues pieces and RequirGold gold are spent, the
		/// hero joins the account.</summary>
		static JsonObject ManufactureHero(Request r, Account a)
		{
			XElement row = Rows(r, "Training_ProductionData", "MobIndex", r.Str(1)).FirstOrDefault();
			int mob = r.Int(1), have;
			a.Pieces.TryGetValue(mob, out have);
			if (row == null || have < Num(row, "RequirValues")) { return new JsonObject { ["e"] = NotEnoughMaterial }; }
			if (a.Gold < Num(row, "RequirGold")) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Gold -= Num(row, "RequirGold");
			a.Pieces[mob] = have - Num(row, "RequirValues");
			Hero h = a.AddHero(r.State, mob);
			return new JsonObject
			{
				["e"] = 0,
				["Info"] = new JsonObject { ["CurrentGold"] = a.Gold, ["ProductionHeroIndex"] = mob, ["CurrentPieceCount"] = a.Pieces[mob] },
				["AddHero"] = new JsonObject { ["MobAccountID"] = h.MobAccountID, ["MobIndex"] = mob, ["PassiveSkillA"] = -1, ["PassiveSkillB"] = -1, ["PassiveSkillC"] = -1, ["PassiveSkillD"] = -1 },
				["NewInfo"] = new JsonObject { ["IsNew"] = 0 },
			};
		}
		/// <summary>arg [AccountID, MobAccountID, six material MobAccountIDs (-1: none)]: the materials leave; their
		/// Training_LevelUpEXPData ProvideExp (by rating and level) is added to the hero's exp, its level follows the table's
		/// RequireExp up to its MaxLevel; Training_LevelUpConfigData's RequireGold of its rating is spent per material.</summary>
		static JsonObject HeroLevelup(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			List<Hero> materials = Enumerable.Range(2, 6).Where(i => r.Int(i) >= 0).Select(i => a.Hero(r.Int(i))).ToList();
			if (h == null || materials.Count == 0 || materials.Any(m => m == null || m == h || m.IsLock != 0)) { return new JsonObject { ["e"] = NoSuchHero }; }
			int rating = Num(Mob(r, h.MobIndex), "Rating");
			int price = Num(Rows(r, "Training_LevelUpConfigData", "Rate", rating.ToString()).FirstOrDefault(), "RequireGold") * materials.Count;
			if (a.Gold < price) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			List<XElement> levels = Rows(r, "Training_LevelUpEXPData").ToList();
			Func<int, XElement> level = l => levels.FirstOrDefault(x => Num(x, "Level") == l);
			foreach (Hero m in materials)
			{
				h.MobExp += Num(level(m.MobLevel), "ProvideExp_Rate" + Num(Mob(r, m.MobIndex), "Rating"));
				a.RemoveHero(m);
			}
			while (h.MobLevel < h.MaxLevel && level(h.MobLevel + 1) != null && Num(level(h.MobLevel + 1), "RequireExp_Rate" + rating) <= h.MobExp) { h.MobLevel++; }
			// At the cap the exp stops at the cap's.
			if (h.MobLevel == h.MaxLevel) { h.MobExp = Math.Min(h.MobExp, Num(level(h.MaxLevel), "RequireExp_Rate" + rating)); }
			a.Gold -= price;
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonArray(new JsonObject { ["MainHero"] = h.MobAccountID, ["Level"] = h.MobLevel, ["exp"] = h.MobExp, ["gold"] = a.Gold }) };
		}
		/// <summary>arg [AccountID, MobAccountID, material MobAccountID]: a material of the same MobIndex leaves, the hero's
		/// MaxLevel rises by Training_TranscendenceData's IncreaseMAXLevel (up to LimitMAXLevel) for its TranscendenceCost.</summary>
		static JsonObject TranscendenceHero(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1)), m = a.Hero(r.Int(2));
			if (h == null || m == null || m == h || m.IsLock != 0 || m.MobIndex != h.MobIndex) { return new JsonObject { ["e"] = NoSuchHero }; }
			XElement row = Rows(r, "Training_TranscendenceData", "Rating", Num(Mob(r, h.MobIndex), "Rating").ToString()).First();
			if (h.MaxLevel >= Num(row, "LimitMAXLevel")) { return new JsonObject { ["e"] = NotEnoughMaterial }; }
			if (a.Gold < Num(row, "TranscendenceCost")) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Gold -= Num(row, "TranscendenceCost");
			a.RemoveHero(m);
			h.MaxLevel = Math.Min(h.MaxLevel + Num(row, "IncreaseMAXLevel"), Num(row, "LimitMAXLevel"));
			return new JsonObject { ["e"] = 0, ["Info"] = new JsonArray(new JsonObject { ["MobAccountID"] = h.MobAccountID, ["MaxLevel"] = h.MaxLevel, ["Gold"] = a.Gold }) };
		}
		static JsonObject NewHero(Hero h) { return new JsonObject { ["MobAccountID"] = h.MobAccountID, ["MobIndex"] = h.MobIndex, ["PassiveSkillA"] = -1, ["PassiveSkillB"] = -1, ["PassiveSkillC"] = -1, ["PassiveSkillD"] = -1 }; }

		/// <summary>arg [AccountID, MobAccountID, material MobAccountID]: two unlocked heroes of one rating below 4 at level 20
		/// leave; the first MobData hero of the next rating joins for Training_ComposeConfigData's ComposeCost of that rating.</summary>
		static JsonObject ComposeHero(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1)), m = a.Hero(r.Int(2));
			int rating = h == null ? 0 : Num(Mob(r, h.MobIndex), "Rating");
			if (h == null || m == null || m == h || h.IsLock + m.IsLock != 0 || rating >= 4 || Num(Mob(r, m.MobIndex), "Rating") != rating || Math.Min(h.MobLevel, m.MobLevel) < 20) { return new JsonObject { ["e"] = NotEnoughMaterial }; }
			int cost = Num(Rows(r, "Training_ComposeConfigData", "Rating", (rating + 1).ToString()).FirstOrDefault(), "ComposeCost");
			if (a.Gold < cost) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Gold -= cost;
			a.RemoveHero(h);
			a.RemoveHero(m);
			JsonObject made = NewHero(a.AddHero(r.State, Num(Rows(r, "MobData", "Rating", (rating + 1).ToString()).First(), "Index")));
			made["Gold"] = a.Gold;
			return new JsonObject { ["e"] = 0, ["DelMobAccountID1"] = h.MobAccountID, ["DelMobAccountID2"] = m.MobAccountID, ["AddHero"] = new JsonArray(made) };
		}

		/// <summary>arg [AccountID, MobAccountID]: a hero of level 20 becomes its MobData EvolutionMobIndex (keeping its deck slot)
		/// for Training_EvolutionConfigData's Cost and Material1_Quantity stones of Material1_Type (of the next rating and its
		/// property).</summary>
		static JsonObject EvolutionHero(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			XElement mob = h == null ? null : Mob(r, h.MobIndex);
			XElement row = mob == null ? null : Rows(r, "Training_EvolutionConfigData", "Rating", (Num(mob, "Rating") + 1).ToString()).FirstOrDefault(x => (string)x.Attribute("MonsterProperty") == (string)mob.Attribute("Property"));
			if (row == null || h.MobLevel < 20 || Num(mob, "EvolutionMobIndex") < 0) { return new JsonObject { ["e"] = NoSuchHero }; }
			int stone = Num(row, "Material1_Type"), have;
			a.Stones.TryGetValue(stone, out have);
			if (have < Num(row, "Material1_Quantity")) { return new JsonObject { ["e"] = NotEnoughMaterial }; }
			if (a.Gold < Num(row, "Cost")) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Gold -= Num(row, "Cost");
			a.Stones[stone] = have - Num(row, "Material1_Quantity");
			Hero made = a.AddHero(r.State, Num(mob, "EvolutionMobIndex"));
			a.ReplaceInTeams(h.MobAccountID, made.MobAccountID);
			a.RemoveHero(h);
			return new JsonObject
			{
				["e"] = 0, ["AddHero"] = new JsonArray(NewHero(made)),
				["Info"] = new JsonArray(new JsonObject { ["DelMobAccountID"] = h.MobAccountID, ["Gold"] = a.Gold, ["EvolutionStoneType"] = stone, ["EvolutionStone"] = a.Stones[stone] }),
			};
		}
		static int EtcValue(Request r, string name, int otherwise)
		{
			XElement row = Rows(r, "EtcData", "Index", name).FirstOrDefault();
			return row == null ? otherwise : Num(row, "Value");
		}
	}

	public sealed partial class Account
	{
		/// <summary>Evolution stones by type (EUtil's EUpgradeItem: 201 blue, 202 red, 203 orange, 204 green, 205 gray).</summary>
		public Dictionary<int, int> Stones = new Dictionary<int, int>();
		public int Stone(int type) { int n; Stones.TryGetValue(type, out n); return n; }
		/// <summary>Hero pieces by MobIndex (userinfo's HeroPiece).</summary>
		public Dictionary<int, int> Pieces = new Dictionary<int, int>();
		/// <summary>MobIndexes of the heroes the account has owned (userinfo's HeroBook), with those it holds.</summary>
		public SortedSet<int> Book = new SortedSet<int>();
		public SortedSet<int> BookMobs() { Book.UnionWith(Heroes.Select(h => h.MobIndex)); return Book; }

		/// <summary>A new hero of level 1 joins the account (and its book).</summary>
		public Hero AddHero(GameState state, int mobIndex)
		{
			Hero h = new Hero { MobAccountID = state.NextMobAccountID++, MobIndex = mobIndex };
			Heroes.Add(h);
			Book.Add(mobIndex);
			return h;
		}

		/// <summary>Masters bought with buymaster.</summary>
		public List<int> Masters = new List<int>();

		/// <summary>The master chosen on the profile screen and the bought ones.</summary>
		public List<int> OwnedMasters()
		{
			if (Masters.Count == 0 && MasterIndex >= 0) { Masters.Add(MasterIndex); }
			return Masters;
		}

		public Hero Hero(int mobAccountID) { return Heroes.Find(h => h.MobAccountID == mobAccountID); }

		/// <summary>The hero leaves the account and its team slots.</summary>
		public void RemoveHero(Hero h)
		{
			Heroes.Remove(h);
			foreach (Team[] deck in Decks) { foreach (Team t in deck) { int slot = Array.IndexOf(t.Slots, h.MobAccountID); if (slot >= 0) { t.Slots[slot] = -1; } } }
		}
	}

	public sealed partial class Hero
	{
		public int IsLock;
	}
}
