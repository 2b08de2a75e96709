using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Issue 14: heroes, stickers, masters and manufacture, driven from the Village's menu.
public class HeroesTests : IClassFixture<ServerFixture>
{
	const string Info = "UI/UIChild/UIMasterInfo/Middle/", Select = "UI/UIChild/UIMasterSelect/", Popup = "UI/UIChild/UIPopup/";
	readonly ServerFixture f;
	public HeroesTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	Account Account() { return f.Host.State.Accounts.Values.Last(); }
	static bool Until(System.Func<bool> done) { return ServerFixture.Until(done); }

	// The training menu (level 3): the deck screen with the master's info beside it.
	void ToMasterInfo()
	{
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		Assert.True(Until(() => UIMasterInfo.GetActive()), "" + Engine.LastException);
	}

	const string List = "UI/UIChild/UICardList/", Card = "UI/UIChild/UICardInfos/";

	// The card list of team 1 (the training menu, level 3).
	void ToCardList()
	{
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		ServerFixture.Click("UI/UIChild/UIDeckSetting/Team1/Team1Btn");
		Assert.True(Until(() => UICardList.GetActive()), "" + Engine.LastException);
	}
	// The MobAccountIDs the card list shows, in order (the cards are named by them).
	static int[] Cards()
	{
		Transform panel = PlayerStart.Find(List + "CardPanel").transform;
		return Enumerable.Range(0, panel.childCount).Select(panel.GetChild).Where(r => r.gameObject.activeSelf)
			.SelectMany(r => Enumerable.Range(0, 9).Select(i => int.Parse(r.Find("Slot" + i).GetChild(0).name))).Where(n => n > 0).ToArray();
	}
	static string CardPath(int id)
	{
		string row = List + "CardPanel/UIScrollView2ItemIndex:0/";
		int slot = Enumerable.Range(0, 9).First(i => PlayerStart.Find(row + "Slot" + i).transform.GetChild(0).name == id.ToString());
		return row + "Slot" + slot + "/" + id;
	}

	[Fact]
	public void CardsAreListedByElementInspectedLockedSoldAndGivenRoom()
	{
		f.NewPlayerInVillage("Cards", 4, 0, 150);
		int[] ids = Account().Heroes.Select(h => h.MobAccountID).ToArray();
		ToCardList();
		Assert.True(Until(() => Cards().SequenceEqual(ids)), string.Join(",", Cards()));
		ServerFixture.Click(List + "fireB");
		Assert.True(Until(() => Cards().SequenceEqual(new[] { ids[1] })));

		ServerFixture.Click(CardPath(ids[1]));
		Assert.True(Until(() => UICardInfos.GetActive()));
		Assert.Equal("Fire Imp", Label(Card + "CardInfo/Name"));
		ServerFixture.Click(Card + "Stat/MoreInfoBtn");
		Assert.Equal("Fire Imp", Label("UI/UIChild/UICardMoreInfoPopup/DetailTop/topname"));

		ServerFixture.Click(Card + "LockBtn");
		Assert.True(Until(() => Account().Hero(ids[1]).IsLock == 1 && !PlayerStart.Find(Card + "SellBtn").GetComponent<UIButton>().isEnabled));
		ServerFixture.Click(Card + "SellBtn");
		Assert.False(UIPopup.GetActive());
		Engine.Run(1f);
		ServerFixture.Click(Card + "LockBtn");
		Assert.True(Until(() => Account().Hero(ids[1]).IsLock == 0));
		ServerFixture.Click(Card + "SellBtn");
		ServerFixture.Click(Popup + "yes");
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 100 && UICardList.GetActive()));
		Assert.Null(Account().Hero(ids[1]));
		Assert.Equal(3, Managers.I.UserInfo.Heros.Count);

		ServerFixture.Click(List + "CardNum");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => Label(List + "CardNum/Label") == "3 / 60"));
		Assert.Equal(50, Account().Jalsanix);
		ServerFixture.Click(List + "CardNum");
		Assert.Equal(LangData.Get("Text_474"), Label(Popup + "Label2"));
	}

	// Heroes (MobData indexes, level) the account gains outside the deck, then the player logs in again to see them.
	void GainHeroes(int level, params int[] mobs)
	{
		foreach (int mob in mobs) { Account().AddHero(f.Host.State, mob).MobLevel = level; }
		LogInAgain();
	}
	void LogInAgain()
	{
		f.Boot();
		Assert.True(Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
	}

	[Fact]
	public void HeroesOfACheckedRatingAreSoldAll()
	{
		f.NewPlayerInVillage("SellAll", 3);
		GainHeroes(1, 101, 101);
		ToCardList();
		ServerFixture.Click(List + "AllSellBtn");
		Assert.True(Until(() => Label("UI/UIChild/UISellPopup/t0/cnt") == "2"));
		ServerFixture.Click("UI/UIChild/UISellPopup/t0/Toggle");
		ServerFixture.Click("UI/UIChild/UISellPopup/yes");
		ServerFixture.Click("UI/UIChild/UISellCheckPopup/yes");
		Assert.True(Until(() => UISellCheckPopup.GetActive() && Label("UI/UIChild/UISellCheckPopup/Rate0/Value") == "2"));
		Assert.Equal(200, Managers.I.UserInfo.Gold);
		Assert.Equal(4, Account().Heroes.Count);
		Assert.Equal(4, Managers.I.UserInfo.Heros.Count);
	}

	const string Craft = "UI/UIChild/UIManufactureList/";

	// The craftable heroes (the collection menu, level 8), the first one chosen.
	void ToCraftable()
	{
		ServerFixture.Click("UI/Village/btns/InvenBtn");
		Assert.True(Until(() => UIManufactureList.GetActive()), "" + Engine.LastException);
		ServerFixture.Click(Craft + "CardPanel/UIScrollView2ItemIndex:0/Slot0/0");
	}

	[Fact]
	public void HeroIsCraftedFromItsPieces()
	{
		f.NewPlayerInVillage("Crafter", 8, 1500);
		Account().Pieces[2001] = 12;
		LogInAgain();
		ToCraftable();
		Assert.Equal("12/10", Label(Craft + "CardPanel/UIScrollView2ItemIndex:0/Slot0/0/main/Info1/Label"));
		ServerFixture.Click(Craft + "tBottom/StartBtn");
		Assert.True(Until(() => UIManufacture.GetActive()));
		ServerFixture.Click("UI/UIChild/UIManufacture/popup/yes");
		Assert.True(Until(() => Managers.I.UserInfo.Heros.Count == 5));
		Assert.Equal(new[] { 500, 2 }, new[] { Managers.I.UserInfo.Gold, Managers.I.UserInfo.GetBookHeroPieceCnt(2001) });
		Assert.Equal(2001, Account().Heroes[4].MobIndex);
		Assert.True(Until(() => Label("UI/UIChild/UIManufacture/afterpopup/Label") == "Lv.1 Flame Wolf"));
	}

	[Fact]
	public void CraftingBeyondTheGoldOffersTheShop()
	{
		f.NewPlayerInVillage("Crafter2", 8, 500);
		Account().Pieces[2001] = 10;
		LogInAgain();
		ToCraftable();
		ServerFixture.Click(Craft + "tBottom/StartBtn");
		ServerFixture.Click("UI/UIChild/UIManufacture/popup/yes");
		Assert.Equal(LangData.Get("Text_1173"), Label(Popup + "Label2"));
		Assert.Equal(4, Account().Heroes.Count);
	}

	[Fact]
	public void MasterIsBoughtItsSkillsShownAndTheFirstChosenAgain()
	{
		f.NewPlayerInVillage("Masters", 3, 0, 1000);
		int errors = Engine.ExceptionCount;
		ToMasterInfo();
		ServerFixture.Click(Info + "ChangeMasterBtn");
		Assert.True(Until(() => UIMasterSelect.GetActive()));
		ServerFixture.Click(Select + "MasterSelect/Master4");
		Assert.Equal("500", Label(Select + "BuyBtn/Count"));
		ServerFixture.Click(Select + "BuyBtn");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => Managers.I.UserInfo.Jalsanix == 500 && UIPopup.GetActive()));
		Assert.Equal(new[] { 1, 2001 }, Account().Masters);
		ServerFixture.Click(Popup + "decide");

		ToMasterInfo();
		Assert.Equal("Storm Lord", Label(Info + "MasterBack/Name"));
		ServerFixture.Click(Info + "Skills/SkillBox1");
		Assert.Equal("Thunder Strike", Label(Info + "DescPopup/Title"));

		ServerFixture.Click(Info + "ChangeMasterBtn");
		ServerFixture.Click(Select + "MasterSelect/Master0");
		ServerFixture.Click(Select + "Bottom/SelectBtn");
		Assert.True(Until(() => Managers.I.UserInfo.SelectMasterIndex == 1));
		Assert.Equal(1, Account().MasterIndex);
		Assert.True(Engine.ExceptionCount == errors, Engine.LastException + "");
	}

	[Fact]
	public void MasterBeyondTheMoneyIsNotBought()
	{
		f.NewPlayerInVillage("Poor", 3, 0, 100);
		ToMasterInfo();
		ServerFixture.Click(Info + "ChangeMasterBtn");
		ServerFixture.Click(Select + "MasterSelect/Master4");
		ServerFixture.Click(Select + "BuyBtn");
		Assert.Equal(LangData.Get("Text_474"), Label(Popup + "Label2"));
		Assert.Equal(new[] { 1 }, Account().OwnedMasters());
	}
}
