// Stand-in for the game's servers: the shop's answers (limitproductlist, buyproduct, buyproduct_nickname,
// buyproduct_inapp, buyproduct_inappapple). Products and prices are the rows of data/Product_Data.xml and
// data/Product_Price.xml (MarketType 1), the client's own tables. What a product gives follows its row:
// ProductType 1001 gold, 1002 gems (Jalsanix), 1003 action points, each Quantity + BonusQuantity; a product of
// the RandomBox tab (ShopCategory 3) gives Quantity heroes drawn from the rows of data/MobData.xml; a product of the
// sticker tab (ShopCategory 10) gives a sticker of kind RefIndex.
// ConstraintType 1/2 (a gift) is free again FreePurchaseCycle hours after it was last taken.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>Not enough of the price's money (Text_Error_EN.csv).</summary>
		public const int ErrNotEnoughMoney = 106010;
		/// <summary>A store receipt that is not for the product asked for, or used before.</summary>
		public const int ErrBadReceipt = 106011;
		/// <summary>A product of ConstraintType 10/30/40 bought ConstraintValues times.</summary>
		public const int ErrSoldOut = 106012;

		static partial void AddShop()
		{
			Table["limitproductlist"] = LimitProductList;
			Table["buyproduct"] = BuyProduct;
			Table["buyproduct_nickname"] = BuyProductNickName;
			Table["buyproduct_inapp"] = (r, a) => BuyInApp(r, a, r.Int(1), r.arg[3]);
			// arg [AccountID, ProductID, 2, itemIndex, receipt].
			Table["buyproduct_inappapple"] = (r, a) => BuyInApp(r, a, r.Int(3), JsonNode.Parse(r.Str(4)));
		}

		/// <summary>arg [AccountID]: the account's records of the limited products it has bought.</summary>
		static JsonObject LimitProductList(Request r, Account a)
		{
			JsonArray list = new JsonArray();
			foreach (int index in a.Bought.Keys)
			{
				XElement p = Product(r, index);
				if (p != null && (int)p.Attribute("ConstraintType") != 0) { list.Add(LimitRecord(p, a)); }
			}
			return new JsonObject { ["e"] = 0, ["Product_LimitList"] = list };
		}

		/// <summary>arg [AccountID, ProductIndex, IsRandomBox, IsHotDeals]: pays the price (nothing for a
		/// gift that is free again) and gives the product.</summary>
		static JsonObject BuyProduct(Request r, Account a)
		{
			XElement p = Product(r, r.Int(1));
			XElement price = Price(r, r.Int(1));
			int cost = (int)(double)price.Attribute("SellPrice");
			int ct = (int)p.Attribute("ConstraintType");
			if ((ct == 1 || ct == 2) && FreeRemainTime(p, a) <= 0) { cost = 0; }
			int money = (int)price.Attribute("MoneyType");
			if (money == 2 || a.Money(money) < cost) { return new JsonObject { ["e"] = ErrNotEnoughMoney }; }
			if ((ct == 10 || ct == 30 || ct == 40) && a.Bought.TryGetValue(r.Int(1), out Account.Purchase b) && b.Count >= (int)p.Attribute("ConstraintValues"))
			{
				return new JsonObject { ["e"] = ErrSoldOut };
			}
			a.AddMoney(money, -cost);
			return Give(r, a, p, money, cost);
		}

		/// <summary>arg [AccountID, ProductIndex, nickname]: a name another account holds gets 106503.</summary>
		static JsonObject BuyProductNickName(Request r, Account a)
		{
			string nick = r.Str(2);
			if (r.State.Accounts.Values.Any(o => o != a && o.NickName == nick)) { return new JsonObject { ["e"] = 106503 }; }
			XElement price = Price(r, r.Int(1));
			int cost = (int)(double)price.Attribute("SellPrice");
			int money = (int)price.Attribute("MoneyType");
			if (a.Money(money) < cost) { return new JsonObject { ["e"] = ErrNotEnoughMoney }; }
			a.AddMoney(money, -cost);
			a.NickName = nick;
			return new JsonObject
			{
				["e"] = 0, ["NewNickName"] = nick, ["LimitProductData"] = new JsonObject(),
				["BuyInfo"] = new JsonObject { ["MoneyType"] = money, ["SellPrice"] = cost, ["MoneyValue"] = a.Money(money) },
			};
		}

		/// <summary>A real-money product: the store's receipt must be for this product's Product_ID and not
		/// used before; the store took the money, so only the product is given.</summary>
		static JsonObject BuyInApp(Request r, Account a, int index, JsonNode receipt)
		{
			XElement p = Product(r, index);
			string order = (string)receipt["orderId"];
			if (p == null || (string)receipt["productId"] != (string)p.Attribute("Product_ID") || !r.State.Orders.Add(order))
			{
				return new JsonObject { ["e"] = ErrBadReceipt };
			}
			return Give(r, a, p, 2, 0);
		}

		/// <summary>Gives product p and answers what RecvBuyProduct / RecvBuyproduct_Inapp read.</summary>
		static JsonObject Give(Request r, Account a, XElement p, int money, int cost)
		{
			int index = (int)p.Attribute("ProductIndex");
			int count = (int)p.Attribute("Quantity") + (int)p.Attribute("BonusQuantity");
			bool box = (int)p.Attribute("ShopCategory") == 3;
			JsonArray rewards = new JsonArray(), changes = new JsonArray();
			if (box)
			{
				List<int> mobs = MobIndexes(r);
				for (int i = 0; i < count; i++)
				{
					Hero h = new Hero { MobAccountID = r.State.NextMobAccountID++, MobIndex = mobs[Random.Shared.Next(mobs.Count)] };
					a.Heroes.Add(h);
					rewards.Add(Reward(12, h.MobIndex, 1));
					changes.Add(new JsonObject
					{
						["Type"] = 12, ["MobAccountID"] = h.MobAccountID, ["MobIndex"] = h.MobIndex, ["MobLevel"] = h.MobLevel, ["MaxLevel"] = h.MaxLevel,
						["MobExp"] = h.MobExp, ["PassiveSkillA"] = -1, ["PassiveSkillB"] = -1, ["PassiveSkillC"] = -1, ["PassiveSkillD"] = -1,
					});
				}
			}
			else if ((int)p.Attribute("ShopCategory") == 10)
			{
				Sticker st = NewSticker(r, (int)p.Attribute("RefIndex"));
				a.Stickers.Add(st);
				rewards.Add(Reward(17, st.ItemIndex, 1));
				JsonObject change = st.ToJson();
				change["Type"] = 17;
				changes.Add(change);
			}
			else
			{
				switch ((int)p.Attribute("ProductType"))
				{
					case 1001:
						a.Gold += count;
						changes.Add(new JsonObject { ["Type"] = 1, ["Gold"] = a.Gold });
						rewards.Add(Reward(1, 0, count));
						break;
					case 1002:
						a.Jalsanix += count;
						changes.Add(new JsonObject { ["Type"] = 2, ["Jalsanix"] = a.Jalsanix });
						rewards.Add(Reward(2, 0, count));
						break;
					case 1003:
						a.ActionPoint += count;
						changes.Add(new JsonObject { ["Type"] = 4, ["CurrentActionPoint"] = a.ActionPoint, ["MaxActionPoint"] = a.MaxActionPoint, ["RemainSec"] = 0 });
						rewards.Add(Reward(4, 0, count));
						break;
				}
			}
			JsonObject limit = new JsonObject();
			if ((int)p.Attribute("ConstraintType") != 0)
			{
				a.Bought.TryGetValue(index, out Account.Purchase was);
				a.Bought[index] = new Account.Purchase { Count = was.Count + 1, Last = cost == 0 ? DateTime.Now : was.Last };
				limit = LimitRecord(p, a);
			}
			return new JsonObject
			{
				["e"] = 0, ["IsRandomBox"] = box ? 1 : 0, ["ProductIndex"] = index, ["RandomBoxCount"] = box ? count : 0,
				["BuyInfo"] = new JsonObject { ["MoneyType"] = money, ["SellPrice"] = cost, ["MoneyValue"] = a.Money(money) },
				["LimitProductData"] = limit, ["RewardList"] = rewards, ["ChangeList"] = changes,
			};
		}

		/// <summary>A sticker of kind itemIndex (its name Item_Name_itemIndex) with one unique (Rarity 1) and one normal
		/// (Rarity 0) option drawn from data/Equipment_AbilitySet.xml.</summary>
		static Sticker NewSticker(Request r, int itemIndex)
		{
			Sticker st = new Sticker { SerialNumber = r.State.NextStickerSerial++, ItemIndex = itemIndex, Name = "Item_Name_" + itemIndex };
			for (int rarity = 1; rarity >= 0; rarity--)
			{
				List<XElement> kind = Rows(r, "Equipment_AbilitySet").Where(e => (int)e.Attribute("Rarity") == rarity).ToList();
				if (kind.Count > 0) { st.Abilities[rarity == 1 ? 0 : 2] = (int)kind[Random.Shared.Next(kind.Count)].Attribute("Index"); }
			}
			return st;
		}

		static JsonObject Reward(int type, int subIndex, int value)
		{
			return new JsonObject { ["Type"] = type, ["SubIndex"] = subIndex, ["Value"] = value, ["ReceiveType"] = 0 };
		}

		/// <summary>The limit record of product p: buys left of ConstraintValues, and for a gift the seconds
		/// until it is free again (0: free now).</summary>
		static JsonObject LimitRecord(XElement p, Account a)
		{
			int index = (int)p.Attribute("ProductIndex");
			return new JsonObject
			{
				["ProductIndex"] = index, ["ConstraintType"] = (int)p.Attribute("ConstraintType"),
				["RemainBuyCount"] = Math.Max(0, (int)p.Attribute("ConstraintValues") - a.Bought[index].Count),
				["FreeRemainTime"] = FreeRemainTime(p, a), ["ResetRemainTime"] = -1,
			};
		}

		static int FreeRemainTime(XElement p, Account a)
		{
			if (!a.Bought.TryGetValue((int)p.Attribute("ProductIndex"), out Account.Purchase b) || b.Last == DateTime.MinValue) { return 0; }
			return Math.Max(0, (int)(b.Last.AddHours((int)p.Attribute("FreePurchaseCycle")) - DateTime.Now).TotalSeconds);
		}

		static XElement Product(Request r, int index) { return Rows(r, "Product_Data").FirstOrDefault(e => (int)e.Attribute("ProductIndex") == index); }
		static XElement Price(Request r, int index) { return Rows(r, "Product_Price").First(e => (int)e.Attribute("ProductIndex") == index && (int)e.Attribute("MarketType") == 1); }
		static List<int> MobIndexes(Request r) { return Rows(r, "MobData").Select(e => (int)e.Attribute("Index")).ToList(); }
	}

	public sealed partial class GameState
	{
		/// <summary>Store order ids whose product was given.</summary>
		public readonly HashSet<string> Orders = new HashSet<string>();
		public int NextStickerSerial = 11501;
	}

	public sealed partial class Account
	{
		public struct Purchase { public int Count; public DateTime Last; }
		/// <summary>Limited products bought: how often, and when last taken free.</summary>
		public Dictionary<int, Purchase> Bought = new Dictionary<int, Purchase>();
		public int DuelCoin;
		public int RaidCoin;

		/// <summary>The money of an EUtil.MoneyType (0 Gold, 1 Jalsanix, 4 DuelCoin, 5 RaidCoin; 0 for others).</summary>
		public int Money(int type)
		{
			switch (type)
			{
				case 0: return Gold;
				case 1: return Jalsanix;
				case 4: return DuelCoin;
				case 5: return RaidCoin;
			}
			return 0;
		}

		public void AddMoney(int type, int value)
		{
			switch (type)
			{
				case 0: Gold += value; break;
				case 1: Jalsanix += value; break;
				case 4: DuelCoin += value; break;
				case 5: RaidCoin += value; break;
			}
		}
	}
}
