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
			Table["equipheroitem"] = EquipHeroItem;
			Table["unequipheroitem"] = UnequipHeroItem;
			Table["sellheroitem"] = SellHeroItem;
			Table["changestickeroption"] = ChangeStickerOption;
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
				["DelMobAccountID"] = h.MobAccountID, ["Gold"] = a.Gold, ["DelEquipItem0"] = h.Equip[0], ["DelEquipItem1"] = h.Equip[1], ["DelEquipItem2"] = h.Equip[2],
			}) };
		}

		/// <summary>arg [AccountID, rating1, rating2, rating3, rating4, only below level 20] (1 = checked): every unlocked hero
		/// of a checked rating outside the deck is sold at its MobData Price.</summary>
		static JsonObject SellTotalHeros(Request r, Account a)
		{
			int[] count = new int[5];
			int gold = 0;
			JsonArray deleted = new JsonArray();
			List<Hero> sold = new List<Hero>();
			foreach (Hero h in a.Heroes.ToArray())
			{
				XElement mob = Mob(r, h.MobIndex);
				int rating = Num(mob, "Rating");
				if (rating < 1 || rating > 4 || r.Int(rating) != 1 || h.IsLock != 0 || a.InTeam(h.MobAccountID) || (r.Int(5) == 1 && h.MobLevel >= 20)) { continue; }
				count[rating]++;
				gold += Num(mob, "Price");
				sold.Add(h);
				deleted.Add(new JsonObject { ["DelMobAccountID"] = h.MobAccountID });
			}
			a.Gold += gold;
			JsonArray gone = DelItems(sold.ToArray());
			sold.ForEach(a.RemoveHero);
			return new JsonObject { ["e"] = 0, ["DelHero"] = deleted, ["DelItem"] = gone, ["SellInfo"] = new JsonArray(new JsonObject
			{
				["DelCount_Rate1"] = count[1], ["DelCount_Rate2"] = count[2], ["DelCount_Rate3"] = count[3], ["DelCount_Rate4"] = count[4],
				["SellGold"] = gold, ["TotalGold"] = a.Gold,
			}) };
		}

		/// <summary>arg [AccountID]: ten more hero slots for EtcData's InventoryBuyPrice in jalsanix, up to LimitInventoryCount.</summary>
		static JsonObject AddHeroInven(Request r, Account a)
		{
			int price = Etc(r, "InventoryBuyPrice"), limit = Etc(r, "LimitInventoryCount");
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
			JsonArray gone = DelItems(materials.ToArray());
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
			return new JsonObject { ["e"] = 0, ["DelItem"] = gone, ["Info"] = new JsonArray(new JsonObject { ["MainHero"] = h.MobAccountID, ["Level"] = h.MobLevel, ["exp"] = h.MobExp, ["gold"] = a.Gold }) };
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
		/// <summary>The stickers of heroes about to leave (the replies' DelItem).</summary>
		static JsonArray DelItems(params Hero[] heroes)
		{
			return new JsonArray(heroes.SelectMany(h => h.Equip).Where(n => n >= 0).Select(n => (JsonNode)new JsonObject { ["DelSerialNumber"] = n }).ToArray());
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
			JsonArray gone = DelItems(h, m);
			a.RemoveHero(h);
			a.RemoveHero(m);
			JsonObject made = NewHero(a.AddHero(r.State, Num(Rows(r, "MobData", "Rating", (rating + 1).ToString()).First(), "Index")));
			made["Gold"] = a.Gold;
			return new JsonObject { ["e"] = 0, ["DelMobAccountID1"] = h.MobAccountID, ["DelMobAccountID2"] = m.MobAccountID, ["AddHero"] = new JsonArray(made), ["DelItem"] = gone };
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
			JsonArray gone = DelItems(h);
			Hero made = a.AddHero(r.State, Num(mob, "EvolutionMobIndex"));
			a.ReplaceInTeams(h.MobAccountID, made.MobAccountID);
			a.RemoveHero(h);
			return new JsonObject
			{
				["e"] = 0, ["AddHero"] = new JsonArray(NewHero(made)), ["DelItem"] = gone,
				["Info"] = new JsonArray(new JsonObject { ["DelMobAccountID"] = h.MobAccountID, ["Gold"] = a.Gold, ["EvolutionStoneType"] = stone, ["EvolutionStone"] = a.Stones[stone] }),
			};
		}
		/// <summary>arg [AccountID, MobAccountID, slot, SerialNumber]: an unequipped sticker goes into a slot the hero's MobData
		/// EquipItemCount has; a sticker that was there is gone (DelItem).</summary>
		static JsonObject EquipHeroItem(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			Sticker s = a.Stickers.Find(x => x.SerialNumber == r.Int(3));
			int pos = r.Int(2);
			if (h == null || s == null || s.IsEquip != 0 || pos < 0 || pos >= Num(Mob(r, h.MobIndex), "EquipItemCount")) { return new JsonObject { ["e"] = NoSuchHero }; }
			int old = h.Equip[pos];
			a.Stickers.RemoveAll(x => x.SerialNumber == old);
			h.Equip[pos] = s.SerialNumber;
			s.IsEquip = 1;
			return new JsonObject { ["e"] = 0, ["info"] = new JsonArray(new JsonObject { ["MobAccountID"] = h.MobAccountID, ["EquipPos"] = pos, ["EquipItem"] = s.SerialNumber, ["DelItem"] = old }) };
		}

		/// <summary>arg [AccountID, MobAccountID, slot, SerialNumber]: the sticker comes off for EtcData's UnequipCost in jalsanix.</summary>
		static JsonObject UnequipHeroItem(Request r, Account a)
		{
			Hero h = a.Hero(r.Int(1));
			int pos = r.Int(2), cost = Etc(r, "UnequipCost");
			if (h == null || pos < 0 || pos > 2 || h.Equip[pos] != r.Int(3)) { return new JsonObject { ["e"] = NoSuchHero }; }
			if (a.Jalsanix < cost) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			a.Jalsanix -= cost;
			a.Stickers.Find(x => x.SerialNumber == h.Equip[pos]).IsEquip = 0;
			h.Equip[pos] = -1;
			return new JsonObject { ["e"] = 0, ["info"] = new JsonArray(new JsonObject { ["MobAccountID"] = h.MobAccountID, ["EquipPos"] = pos, ["UpEquipItem"] = r.Int(3), ["Jalsanix"] = a.Jalsanix }) };
		}

		/// <summary>arg [AccountID, SerialNumber]: an unequipped sticker is sold. No table holds a sticker's price: the stand-in
		/// pays 100 gold a rating step (Normal 100, Legend 200).</summary>
		static JsonObject SellHeroItem(Request r, Account a)
		{
			Sticker s = a.Stickers.Find(x => x.SerialNumber == r.Int(1));
			if (s == null || s.IsEquip != 0) { return new JsonObject { ["e"] = NoSuchHero }; }
			int gold = 100 * (s.Rating + 1);
			a.Stickers.Remove(s);
			a.Gold += gold;
			return new JsonObject { ["e"] = 0, ["info"] = new JsonArray(new JsonObject { ["SellEquipItem"] = s.SerialNumber, ["SellGold"] = gold, ["CurrentGold"] = a.Gold }) };
		}
		/// <summary>arg [AccountID, SerialNumber, option position]: the option becomes the next Equipment_AbilitySet row of its
		/// kind (Rarity 1 for the unique options 0-1, paid with EtcData's EquipUniqueOptionCost in jalsanix; Rarity 0 for the
		/// normal ones, EquipNormalOptionCost in gold).</summary>
		static JsonObject ChangeStickerOption(Request r, Account a)
		{
			Sticker s = a.Stickers.Find(x => x.SerialNumber == r.Int(1));
			int pos = r.Int(2);
			if (s == null || pos < 0 || pos > 4) { return new JsonObject { ["e"] = NoSuchHero }; }
			bool unique = pos < 2;
			int cost = Etc(r, unique ? "EquipUniqueOptionCost" : "EquipNormalOptionCost");
			if ((unique ? a.Jalsanix : a.Gold) < cost) { return new JsonObject { ["e"] = NotEnoughMoney }; }
			List<int> kind = Rows(r, "Equipment_AbilitySet", "Rarity", unique ? "1" : "0").Select(x => Num(x, "Index")).ToList();
			if (kind.Count == 0) { return new JsonObject { ["e"] = NotEnoughMaterial }; }
			if (unique) { a.Jalsanix -= cost; } else { a.Gold -= cost; }
			s.Abilities[pos] = kind.FirstOrDefault(i => i > s.Abilities[pos], kind[0]);
			return new JsonObject
			{
				["e"] = 0, ["AssetType"] = unique ? 1 : 0, ["CurrentAsset"] = unique ? a.Jalsanix : a.Gold,
				["AfterAbilitySetIndex"] = s.Abilities[pos], ["SerialNumber"] = s.SerialNumber, ["OptionPosition"] = pos,
			};
		}
	}

	public sealed partial class Account
	{
		/// <summary>Stickers (userinfo's ItemList).</summary>
		public List<Sticker> Stickers = new List<Sticker>();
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

		/// <summary>The hero leaves the account and its team slots; its stickers go with it.</summary>
		public void RemoveHero(Hero h)
		{
			Heroes.Remove(h);
			Stickers.RemoveAll(x => Array.IndexOf(h.Equip, x.SerialNumber) >= 0);
			foreach (Team[] deck in Decks) { foreach (Team t in deck) { int slot = Array.IndexOf(t.Slots, h.MobAccountID); if (slot >= 0) { t.Slots[slot] = -1; } } }
		}
	}

	public sealed partial class Hero
	{
		public int IsLock;
		/// <summary>SerialNumbers of the stickers in the three slots (-1: none).</summary>
		public int[] Equip = { -1, -1, -1 };
	}

	/// <summary>A sticker: ItemIndex and Name of its kind, Rating (0 normal, 1 legend), Equipment_AbilitySet indexes of its five
	/// options (stat 1-2, passive 1-3; -1 none).</summary>
	public sealed class Sticker
	{
		public int SerialNumber, ItemIndex, Rating, IsEquip;
		public string Name = string.Empty;
		public int[] Abilities = { -1, -1, -1, -1, -1 };

		public JsonObject ToJson()
		{
			return new JsonObject
			{
				["SerialNumber"] = SerialNumber, ["ItemIndex"] = ItemIndex, ["Category"] = 0, ["Rating"] = Rating, ["Name"] = Name, ["IsEquip"] = IsEquip,
				["StatAbilitySetIndex1"] = Abilities[0], ["StatAbilitySetIndex2"] = Abilities[1],
				["PassiveAbilitySetIndex1"] = Abilities[2], ["PassiveAbilitySetIndex2"] = Abilities[3], ["PassiveAbilitySetIndex3"] = Abilities[4],
			};
		}
	}
}
