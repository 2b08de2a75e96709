/*
 * Drives the client's hero, sticker, master and crafting screens end to end against the fixture's
 * in-process server. Each test makes a fresh player and sometimes edits that player's server-side
 * account directly. It then clicks UI paths and waits with Until until the client's UserInfo and
 * the server account both show the result. Account() reads the server state and
 * Managers.I.UserInfo the client state, so most tests check that the two agree. Cards and CardPath
 * read the scrolling card grid by the numeric names of its slot children, and the To... helpers
 * open a screen and wait for it to fill before anything clicks on it.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Heroes, stickers, masters and manufacture, driven from the Village's menu.
public class HeroesTests : IClassFixture<ServerFixture>
{
	const string Info = "UI/UIChild/UIMasterInfo/Middle/", Select = "UI/UIChild/UIMasterSelect/", Popup = "UI/UIChild/UIPopup/";
	readonly ServerFixture f;
	public HeroesTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// The last of the server's accounts, which these tests use as the player NewPlayerInVillage
	/// has just made; edits to it reach the client only once ReturnToVillage loads the account
	/// again or a reply carries them.
	/// </summary>
	Account Account() { return f.Host.State.Accounts.Values.Last(); }
	static bool Until(System.Func<bool> done) { return ServerFixture.Until(done); }

	// The training menu (level 3): the deck screen with the master's info beside it.
	void ToMasterInfo()
	{
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		// The failure message carries Engine.LastException, so a screen that threw while opening
		// shows why.
		Assert.True(Until(() => UIMasterInfo.GetActive()), "" + Engine.LastException);
	}

	const string List = "UI/UIChild/UICardList/", Card = "UI/UIChild/UICardInfos/";

	// The card list of team 1 (the training menu, level 3).
	void ToCardList()
	{
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		ServerFixture.Click("UI/UIChild/UIDeckSetting/Team1/Team1Btn");
		// Waits until the list is open and shows one card per hero the client knows, so later
		// Cards reads and CardPath clicks see the whole list rather than a half-built one.
		Assert.True(Until(() => UICardList.GetActive() && Cards().Length == Managers.I.UserInfo.Heros.Count), "" + Engine.LastException);
	}
	// The MobAccountIDs the card list shows, in order (the cards are named by them).
	static int[] Cards()
	{
		Transform panel = PlayerStart.Find(List + "CardPanel").transform;
		// Walks every active row of CardPanel, reads slots 0 to 8 of each, parses the name of each
		// slot's first child and keeps the positive ones; a row named 11, 12, 0, ... yields 11,
		// 12.
		return Enumerable.Range(0, panel.childCount).Select(panel.GetChild).Where(r => r.gameObject.activeSelf)
			.SelectMany(r => Enumerable.Range(0, 9).Select(i => int.Parse(r.Find("Slot" + i).GetChild(0).name))).Where(n => n > 0).ToArray();
	}
	static string CardPath(int id)
	{
		// Searches only the first row, so the card must be among the first nine shown; First
		// throws if no slot there holds it.
		string row = List + "CardPanel/UIScrollView2ItemIndex:0/";
		int slot = Enumerable.Range(0, 9).First(i => PlayerStart.Find(row + "Slot" + i).transform.GetChild(0).name == id.ToString());
		return row + "Slot" + slot + "/" + id;
	}

	[Fact]
	public void CardsAreListedByElementInspectedLockedSoldAndGivenRoom()
	{
		// The numbers below fit the third and fourth arguments as gold and Jalsanix: 0 gold
		// becomes 100 after the sale, and 150 Jalsanix becomes 50 after buying room.
		f.NewPlayerInVillage("Cards", 4, 0, 150);
		int[] ids = Account().Heroes.Select(h => h.MobAccountID).ToArray();
		ToCardList();
		// The list shows the heroes in the server account's order.
		Assert.Equal(ids, Cards());
		ServerFixture.Click(List + "fireB");
		// The fire filter leaves only the second hero, whose info screen names it Fire Imp.
		Assert.True(Until(() => Cards().SequenceEqual(new[] { ids[1] })));

		ServerFixture.Click(CardPath(ids[1]));
		Assert.True(Until(() => UICardInfos.GetActive()));
		Assert.Equal("Fire Imp", Label(Card + "CardInfo/Name"));
		ServerFixture.Click(Card + "Stat/MoreInfoBtn");
		Assert.Equal("Fire Imp", Label("UI/UIChild/UICardMoreInfoPopup/DetailTop/topname"));

		ServerFixture.Click(Card + "LockBtn");
		// A locked hero can't be sold: its sell button is disabled, and clicking it opens no
		// popup.
		Assert.True(Until(() => Account().Hero(ids[1]).IsLock == 1 && !PlayerStart.Find(Card + "SellBtn").GetComponent<UIButton>().isEnabled));
		ServerFixture.Click(Card + "SellBtn");
		Assert.False(UIPopup.GetActive());
		Engine.Run(1f);
		ServerFixture.Click(Card + "LockBtn");
		Assert.True(Until(() => Account().Hero(ids[1]).IsLock == 0));
		ServerFixture.Click(Card + "SellBtn");
		ServerFixture.Click(Popup + "yes");
		// Once unlocked, the sale pays 100 gold, removes the hero from the account and leaves
		// three heroes on the client.
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 100 && UICardList.GetActive()));
		Assert.Null(Account().Hero(ids[1]));
		Assert.Equal(3, Managers.I.UserInfo.Heros.Count);

		// Buying room costs 100 of the 150 Jalsanix and makes the counter read 3 / 60.
		ServerFixture.Click(List + "CardNum");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => Label(List + "CardNum/Label") == "3 / 60"));
		Assert.Equal(50, Account().Jalsanix);
		// With 50 Jalsanix left, a second purchase is refused with Text_474, the same text the
		// master screen shows when money is short.
		ServerFixture.Click(List + "CardNum");
		Assert.Equal(LangData.Get("Text_474"), Label(Popup + "Label2"));
	}

	// Heroes (MobData indexes, level) the account gains outside the deck, then the player logs in again to see them.
	void GainHeroes(int level, params int[] mobs)
	{
		// AddHero puts the hero into the server account only; ReturnToVillage makes the client
		// load the account again, so gained heroes sit from index 4 on, after the four starting
		// ones.
		foreach (int mob in mobs) { Account().AddHero(f.Host.State, mob).MobLevel = level; }
		f.ReturnToVillage();
	}

	[Fact]
	public void HeroesOfACheckedRatingAreSoldAll()
	{
		f.NewPlayerInVillage("SellAll", 3);
		GainHeroes(1, 101, 101);
		ToCardList();
		ServerFixture.Click(List + "AllSellBtn");
		// Rating row t0 counts the two gained heroes; selling them at 100 gold each, as in the
		// single sale above, leaves 200 gold and the account back at four heroes.
		Assert.True(Until(() => Label("UI/UIChild/UISellPopup/t0/cnt") == "2"));
		ServerFixture.Click("UI/UIChild/UISellPopup/t0/Toggle");
		ServerFixture.Click("UI/UIChild/UISellPopup/yes");
		ServerFixture.Click("UI/UIChild/UISellCheckPopup/yes");
		Assert.True(Until(() => UISellCheckPopup.GetActive() && Label("UI/UIChild/UISellCheckPopup/Rate0/Value") == "2"));
		Assert.Equal(200, Managers.I.UserInfo.Gold);
		Assert.Equal(4, Account().Heroes.Count);
		Assert.Equal(4, Managers.I.UserInfo.Heros.Count);
	}

	// Team 1's first hero on the level-up screen, with the materials the list offers.
	void ToLevelup(int main, int materials)
	{
		ToCardList();
		ServerFixture.Click(CardPath(main));
		ServerFixture.Click(Card + "EnchantBtn");
		ServerFixture.Click("UI/UIChild/UICardEnchantMenu/LevelupBtn");
		// The failure message lists the cards shown, so a wrong material count can be read from
		// it.
		Assert.True(Until(() => UICardLevelup.GetActive() && Cards().Length == materials), string.Join(",", Cards()));
	}

	[Fact]
	public void CardIsLevelledUpWithMaterialCards()
	{
		f.NewPlayerInVillage("Trainer", 4, 250);
		GainHeroes(1, 102, 103);
		// Index 0 is the first starting hero, and 4 and 5 are the two just gained.
		int main = Account().Heroes[0].MobAccountID, m1 = Account().Heroes[4].MobAccountID, m2 = Account().Heroes[5].MobAccountID;
		// Only the two gained heroes are offered as materials.
		ToLevelup(main, 2);
		ServerFixture.Click(CardPath(m1));
		ServerFixture.Click(CardPath(m2));
		ServerFixture.Click("UI/UIChild/UICardLevelup/EnChantBtn");
		// Two materials cost 200 of the 250 gold, which leaves the 50 awaited below.
		Assert.Equal("200", Label(Popup + "purchase/Count"));
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 50), "" + Engine.LastException);
		// The main hero ends at level 3 with 200 exp, the materials leave the account, and the
		// material list empties.
		Assert.Equal(new[] { 3, 200 }, new[] { Managers.I.UserInfo.GetHero(main).MobLevel, Managers.I.UserInfo.GetHero(main).MobExp });
		Assert.Equal(4, Account().Heroes.Count);
		Assert.True(Until(() => Cards().Length == 0));
	}

	[Fact]
	public void LevellingUpBeyondTheGoldOffersTheShop()
	{
		f.NewPlayerInVillage("Trainer3", 4, 50);
		GainHeroes(1, 102);
		ToLevelup(Account().Heroes[0].MobAccountID, 1);
		ServerFixture.Click(CardPath(Account().Heroes[4].MobAccountID));
		// With 50 gold and one material, which costs 100 in LevelupRefusedByTheServerIsTriedAgain,
		// the click shows Text_1173.
		ServerFixture.Click("UI/UIChild/UICardLevelup/EnChantBtn");
		Assert.Equal(LangData.Get("Text_1173"), Label(Popup + "Label2"));
	}

	[Fact]
	public void LevelupRefusedByTheServerIsTriedAgain()
	{
		f.NewPlayerInVillage("Trainer4", 4, 100);
		GainHeroes(1, 102);
		int main = Account().Heroes[0].MobAccountID, m1 = Account().Heroes[4].MobAccountID;
		ToLevelup(main, 1);
		ServerFixture.Click(CardPath(m1));
		// Gold is taken from the server account only, so the client still thinks it can pay and
		// sends the request; the server answers with error 2001, which the popup shows.
		Account().Gold = 0;
		ServerFixture.Click("UI/UIChild/UICardLevelup/EnChantBtn");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => UIPopup.GetActive() && Label(Popup + "Label2") == LangData.GetError("2001")), "" + Engine.LastException);
		ServerFixture.Click(Popup + "decide");
		// With the gold put back on the server, the same level-up is tried again and this time
		// takes all 100 gold.
		Account().Gold = 100;
		ServerFixture.Click(CardPath(m1));
		ServerFixture.Click(CardPath(m1));
		ServerFixture.Click("UI/UIChild/UICardLevelup/EnChantBtn");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => Account().Gold == 0), "" + Engine.LastException);
		// Four heroes remain: the single material is spent and the main hero is kept.
		Assert.Equal(4, Account().Heroes.Count);
	}

	[Fact]
	public void LevellingUpStopsAtTheCap()
	{
		f.NewPlayerInVillage("Trainer2", 3, 100);
		// Level 19 with 1800 exp puts the main hero one level below the cap reached below.
		Account().Heroes[0].MobLevel = 19;
		Account().Heroes[0].MobExp = 1800;
		GainHeroes(1, 102, 103);
		int main = Account().Heroes[0].MobAccountID, m1 = Account().Heroes[4].MobAccountID, m2 = Account().Heroes[5].MobAccountID;
		ToLevelup(main, 2);
		ServerFixture.Click(CardPath(m1));
		ServerFixture.Click(CardPath(m2));
		// Choosing the second material brings up the Text_156 warning; deciding lets the level-up
		// go on.
		Assert.Equal(LangData.Get("Text_156"), Label(Popup + "Label2"));
		ServerFixture.Click(Popup + "decide");
		ServerFixture.Click("UI/UIChild/UICardLevelup/EnChantBtn");
		ServerFixture.Click(Popup + "purchase");
		Assert.True(Until(() => UIMaxLevelPopup.GetActive()), "" + Engine.LastException);
		// The hero stops at level 20 with 1900 exp, though two materials were used, and the
		// level-up takes all 100 gold.
		Assert.Equal(new[] { 20, 1900, 0 }, new[] { Account().Hero(main).MobLevel, Account().Hero(main).MobExp, Account().Gold });
	}

	[Fact]
	public void CardIsTranscendedWithACardOfItsKind()
	{
		f.NewPlayerInVillage("Transcender", 4, 600);
		GainHeroes(1, 101);
		int main = Account().Heroes[0].MobAccountID, m = Account().Heroes[4].MobAccountID;
		ToCardList();
		ServerFixture.Click(CardPath(main));
		ServerFixture.Click(Card + "EnchantBtn");
		ServerFixture.Click("UI/UIChild/UICardEnchantMenu/TranscendenceBtn");
		// Only the gained hero is offered as material.
		Assert.True(Until(() => UICardTranscendence.GetActive() && Cards().SequenceEqual(new[] { m })), string.Join(",", Cards()));
		ServerFixture.Click(CardPath(m));
		ServerFixture.Click("UI/UIChild/UIPopupInfo/EquipBtn");
		ServerFixture.Click("UI/UIChild/UICardTranscendence/TranscendenceBtn");
		Assert.Equal("500", Label(Popup + "purchase/Count"));
		ServerFixture.Click(Popup + "purchase");
		// The transcendence costs 500 of the 600 gold, raises MaxLevel to 22 and takes the
		// material out of the account, and the whole run logs no exception.
		Assert.True(Until(() => Managers.I.UserInfo.GetHero(main).MaxLevel == 22), "" + Engine.LastException);
		Assert.Equal(new[] { 100, 22, 4 }, new[] { Managers.I.UserInfo.Gold, Account().Hero(main).MaxLevel, Account().Heroes.Count });
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
	}

	// Team 1's first hero (made level 20 with the given MobIndex) on the enchant menu.
	void ToEnchantMenu(int mob, int gold, int blueStones, params int[] gained)
	{
		// The MobIndex goes into the nickname, so each call makes a separate player.
		f.NewPlayerInVillage("Enchanter" + mob, 4, gold);
		// Stones[201] holds the blue evolution stones that CardEvolvesWithItsStones reads back as
		// EvolutionStoneBlue.
		Account().Stones[201] = blueStones;
		Account().Heroes[0].MobIndex = mob;
		Account().Heroes[0].MobLevel = 20;
		GainHeroes(20, gained);
		ToCardList();
		ServerFixture.Click(CardPath(Account().Heroes[0].MobAccountID));
		ServerFixture.Click(Card + "EnchantBtn");
	}

	[Fact]
	public void TwoCardsAreComposedIntoOneOfTheNextRating()
	{
		// The main hero and the gained material are both MobData 101, with 1200 gold and no
		// stones.
		ToEnchantMenu(101, 1200, 0, 101);
		int main = Account().Heroes[0].MobAccountID, m = Account().Heroes[4].MobAccountID;
		ServerFixture.Click("UI/UIChild/UICardEnchantMenu/Combine");
		Assert.True(Until(() => UICardCompose.GetActive() && Cards().SequenceEqual(new[] { m })), string.Join(",", Cards()));
		ServerFixture.Click(CardPath(m));
		ServerFixture.Click("UI/UIChild/UIPopupInfo/EquipBtn");
		ServerFixture.Click("UI/UIChild/UICardCompose/ComposeBtn");
		Assert.Equal(LangData.Get("Text_86"), Label(Popup + "Label2"));
		ServerFixture.Click(Popup + "yes");
		ServerFixture.Click("UI/UIChild/UIPopupInfo2/Before/EquipBtn");
		// Composing costs 1000 of the 1200 gold; both 101s leave, and one 2002 is appended after
		// the untouched 102, 103 and 104.
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 200), "" + Engine.LastException);
		Assert.Equal(new[] { 102, 103, 104, 2002 }, Account().Heroes.Select(h => h.MobIndex));
		Assert.Equal(2002, Managers.I.UserInfo.Heros.Last().MobIndex);
	}

	[Fact]
	public void CardEvolvesWithItsStones()
	{
		// MobData 2002 at level 20 evolves for 2000 gold and the 3 blue stones, leaving 500 gold
		// and no stones, and becomes 2003 at the end of the list.
		ToEnchantMenu(2002, 2500, 3);
		ServerFixture.Click("UI/UIChild/UICardEnchantMenu/EvolutionBtn");
		Assert.True(Until(() => UICardEvolution.GetActive()));
		ServerFixture.Click("UI/UIChild/UICardEvolution/EvolutionBtn");
		ServerFixture.Click(Popup + "yes");
		ServerFixture.Click("UI/UIChild/UIPopupInfo2/Before/EquipBtn");
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 500), "" + Engine.LastException);
		Assert.Equal(new[] { 0, 2003 }, new[] { Managers.I.UserInfo.EvolutionStoneBlue, Account().Heroes.Last().MobIndex });
		// The client takes the hero out of its team before it evolves (UIPopupInfo2), and the server's team agrees.
		Assert.Equal(new[] { -1, -1 }, new[] { Account().Decks[0][0].Slots[0], Managers.I.UserInfo.GetTeamInfo(0, 0).GetSlot(0) });
	}

	const string Items = "UI/UIChild/UIItemList/";

	[Fact]
	public void CardSkillIsShownAndStickersAreEquippedTakenOffAndSold()
	{
		f.NewPlayerInVillage("Stickers", 4, 0, 100);
		// The hero becomes MobData 2001 and gets two stickers of item 2001, serials 2001 and 2002,
		// which ReturnToVillage loads into the client.
		Account().Heroes[0].MobIndex = 2001;
		for (int i = 1; i <= 2; i++) { Account().Stickers.Add(new Sticker { SerialNumber = 2000 + i, ItemIndex = 2001, Name = "Item_Name_2001" }); }
		f.ReturnToVillage();
		ToCardList();
		ServerFixture.Click(CardPath(Account().Heroes[0].MobAccountID));
		ServerFixture.Click(Card + "Top/Skills/skill0");
		Assert.Equal("Flame Bite", Label("UI/UIChild/UIDescPopup/Right/Title"));
		ServerFixture.Click(Card + "Top/Items/Equip0");
		// Waits for the second row as well, so both stickers are listed before the first is
		// equipped.
		Assert.True(Until(() => UIItemList.GetActive() && PlayerStart.Find(Items + "ItemPanel/table/1") != null), "" + Engine.LastException);
		Assert.Equal("Flame Sticker", Label(Items + "ItemPanel/table/0/Name"));
		ServerFixture.Click(Items + "ItemPanel/table/0/EquipBtn");
		Assert.True(Until(() => Label(Items + "Equip0/info/Name") == "Flame Sticker"));
		// The hero's first equip slot holds the sticker's serial number.
		Assert.Equal(2001, Account().Heroes[0].Equip[0]);

		// Taking the sticker off costs 50 of the 100 Jalsanix and resets both the hero's slot and
		// the sticker's flag.
		ServerFixture.Click(Items + "Equip0");
		ServerFixture.Click(Popup + "yes");
		Assert.True(Until(() => Managers.I.UserInfo.Jalsanix == 50));
		Assert.Equal(new[] { -1, 0 }, new[] { Account().Heroes[0].Equip[0], Account().Stickers[0].IsEquip });

		// Selling the now unequipped first sticker pays 100 gold and leaves one sticker on the
		// server and one on the client.
		ServerFixture.Click(Items + "ItemPanel/table/0/SellBtn");
		ServerFixture.Click(Popup + "yes");
		Assert.True(Until(() => Managers.I.UserInfo.Gold == 100));
		Assert.Single(Account().Stickers);
		Assert.Single(Managers.I.UserInfo.Inventory);
	}

	[Fact]
	public void StickerOptionIsChangedForItsPrice()
	{
		f.NewPlayerInVillage("Options", 4, 400, 150);
		Account().Stickers.Add(new Sticker { SerialNumber = 2005, ItemIndex = 2001, Name = "Item_Name_2001", Abilities = new[] { 2001, -1, 2003, -1, -1 } });
		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/StickerBtn");
		Assert.True(Until(() => UIStickerList.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIStickerList/Grid/2005/OptionBtn");
		Assert.True(Until(() => UIStickerOption.GetActive()));
		// The unique option Option0 is Abilities[0], which the change turns from 2001 into 2002.
		ServerFixture.Click("UI/UIChild/UIStickerOption/Top/UniqueOption/Option0");
		ServerFixture.Click("UI/UIChild/UIStickerOption/Top/ChangeBtn");
		ServerFixture.Click("UI/UIChild/UIStickerPopup/yes");
		// The change costs 100 of the 150 Jalsanix, and the new option shows on both the server
		// sticker and the client item.
		Assert.True(Until(() => UIStickerOptionPopup.GetActive() && Managers.I.UserInfo.Jalsanix == 50), "" + Engine.LastException);
		Assert.Equal(2002, Account().Stickers[0].Abilities[0]);
		Assert.Equal(2002, Managers.I.UserInfo.GetItem(2005).AbilitySets[0].Index);

		ServerFixture.Click("UI/UIChild/UIStickerOptionPopup/BackBtn");
		// A change of a normal option is then refused with Text_1173, the same shortage text as in
		// the level-up and crafting tests.
		ServerFixture.Click("UI/UIChild/UIStickerOption/Top/NormalOption/Option2");
		ServerFixture.Click("UI/UIChild/UIStickerOption/Top/ChangeBtn");
		Assert.Equal(LangData.Get("Text_1173"), Label(Popup + "Label2"));
	}

	const string Book = "UI/UIChild/UIHeroBook/";
	// The MobIndexes the hero book shows, in order.
	static int[] BookCards()
	{
		Transform row = PlayerStart.Find(Book + "Dic/CardView/UIScrollView2ItemIndex:0").transform;
		// Reads only the book's first row, slots 0 to 8, and keeps the positive names as Cards
		// does.
		return Enumerable.Range(0, 9).Select(i => int.Parse(row.Find("Slot" + i).GetChild(0).name)).Where(n => n > 0).ToArray();
	}
	static string BookCard(int slot, int mob) { return Book + "Dic/CardView/UIScrollView2ItemIndex:0/Slot" + slot + "/" + mob; }

	[Fact]
	public void HeroBookShowsOwnedHeroesTheirTeamsAndWhereToGetThem()
	{
		f.NewPlayerInVillage("Reader", 8, 0);
		Account().Pieces[2001] = 10;
		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Myherobtn");
		// Seven MobData appear; the owned 101 is shown plainly and 2001 is blinded, though its
		// pieces are held.
		Assert.True(Until(() => UIHeroBook.GetActive() && BookCards().Length == 7), "" + Engine.LastException);
		Assert.Equal(new[] { false, true }, new[] { PlayerStart.Find(BookCard(0, 101) + "/main/blind").activeSelf, PlayerStart.Find(BookCard(4, 2001) + "/main/blind").activeSelf });
		ServerFixture.Click(Book + "fireB");
		// The fire filter keeps 102 and 2001.
		Assert.True(Until(() => BookCards().SequenceEqual(new[] { 102, 2001 })));

		ServerFixture.Click(BookCard(0, 102));
		Assert.True(Until(() => UIHeroBookInfo.GetActive()));
		Assert.Equal("Fire Imp", Label("UI/UIChild/UIHeroBookInfo/CardInfo/Name"));
		// The team view names the team that includes 102, and AllPartyBtn shows the same team in
		// the book's Team panel.
		ServerFixture.Click("UI/UIChild/UIHeroBookInfo/BottomBtn/TeamBtn");
		Assert.Equal("Sprite and Imp", Label("UI/UIChild/UIHeroBookTeamEffectView/CardView/UIScrollView2ItemIndex:0/Name"));
		ServerFixture.Click("UI/UIChild/UIHeroBookTeamEffectView/AllPartyBtn");
		Assert.True(Until(() => UIHeroBook.GetActive() && PlayerStart.Find(Book + "Team").activeSelf));
		Assert.Equal("Sprite and Imp", Label(Book + "Team/CardView/UIScrollView2ItemIndex:0/Name"));

		ServerFixture.Click(Book + "DetailTop/DicBtn");
		Assert.True(Until(() => BookCards().Length > 0));
		// For 2001, GetBtn leads to crafting.
		ServerFixture.Click(BookCard(1, 2001));
		Assert.True(Until(() => UIHeroBookInfo.GetActive()));
		ServerFixture.Click("UI/UIChild/UIHeroBookInfo/BottomBtn/GetBtn");
		Assert.True(Until(() => UIManufacture.GetActive()), "" + Engine.LastException);
	}

	[Fact]
	public void NextRatingsOfAHeroAreShown()
	{
		f.NewPlayerInVillage("Reader2", 8);
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Myherobtn");
		Assert.True(Until(() => UIHeroBook.GetActive() && BookCards().Length == 7));
		ServerFixture.Click(BookCard(4, 2002));
		ServerFixture.Click("UI/UIChild/UIHeroBookInfo/BottomBtn/NextRatingBtn");
		Assert.True(Until(() => UIEvolutionInfo.GetActive()));
		string info = "UI/UIChild/UIEvolutionInfo/EvolutionScroll/Info";
		// The two next forms appear in order, each with its label value.
		Assert.Equal(new[] { "Water Knight", "3", "Sea Lord", "5" }, new[] { Label(info + "1/Name"), Label(info + "1/Label"), Label(info + "2/Name"), Label(info + "2/Label") });
	}

	const string Craft = "UI/UIChild/UIManufactureList/";

	// The craftable heroes (the collection menu, level 8), the first one chosen.
	void ToCraftable()
	{
		ServerFixture.Click("UI/Village/btns/InvenBtn");
		Assert.True(Until(() => UIManufactureList.GetActive()), "" + Engine.LastException);
		// Picks the first card of the first row, which the crafting tests expect to be MobData
		// 2001.
		ServerFixture.Click(Craft + "CardPanel/UIScrollView2ItemIndex:0/Slot0/0");
	}

	[Fact]
	public void HeroIsCraftedFromItsPieces()
	{
		f.NewPlayerInVillage("Crafter", 8, 1500);
		Account().Pieces[2001] = 12;
		f.ReturnToVillage();
		ToCraftable();
		// The card shows pieces held over pieces needed: 12 of 10.
		Assert.Equal("12/10", Label(Craft + "CardPanel/UIScrollView2ItemIndex:0/Slot0/0/main/Info1/Label"));
		ServerFixture.Click(Craft + "tBottom/StartBtn");
		Assert.True(Until(() => UIManufacture.GetActive()));
		ServerFixture.Click("UI/UIChild/UIManufacture/popup/yes");
		Assert.True(Until(() => Managers.I.UserInfo.Heros.Count == 5));
		// Crafting spends 10 pieces and 1000 of the 1500 gold, leaving 2 pieces and 500 gold, and
		// appends the hero as the fifth.
		Assert.Equal(new[] { 500, 2 }, new[] { Managers.I.UserInfo.Gold, Managers.I.UserInfo.GetBookHeroPieceCnt(2001) });
		Assert.Equal(2001, Account().Heroes[4].MobIndex);
		Assert.True(Until(() => Label("UI/UIChild/UIManufacture/afterpopup/Label") == "Lv.1 Flame Wolf"));
	}

	[Fact]
	public void CraftingBeyondTheGoldOffersTheShop()
	{
		f.NewPlayerInVillage("Crafter2", 8, 500);
		Account().Pieces[2001] = 10;
		f.ReturnToVillage();
		ToCraftable();
		ServerFixture.Click(Craft + "tBottom/StartBtn");
		ServerFixture.Click("UI/UIChild/UIManufacture/popup/yes");
		// 500 gold falls short of the 1000 that crafting costs, so Text_1173 shows and no hero is
		// made.
		Assert.Equal(LangData.Get("Text_1173"), Label(Popup + "Label2"));
		Assert.Equal(4, Account().Heroes.Count);
	}

	[Fact]
	public void MasterIsBoughtItsSkillsShownAndTheFirstChosenAgain()
	{
		f.NewPlayerInVillage("Masters", 3, 0, 1000);
		// Counts exceptions from this point, since the fixture is shared and earlier tests may
		// have logged some.
		int errors = Engine.ExceptionCount;
		ToMasterInfo();
		ServerFixture.Click(Info + "ChangeMasterBtn");
		Assert.True(Until(() => UIMasterSelect.GetActive()));
		ServerFixture.Click(Select + "MasterSelect/Master4");
		// Master4 costs 500 of the 1000 Jalsanix; once it is bought, the account owns masters 1
		// and 2001.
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
		// Choosing Master0 again selects master 1 on both the client and the server.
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
		// With 100 Jalsanix the buy is refused with Text_474, and only master 1 stays owned; yes
		// opens the shop, whose back button returns to master select.
		Assert.Equal(LangData.Get("Text_474"), Label(Popup + "Label2"));
		Assert.Equal(new[] { 1 }, Account().OwnedMasters());
		ServerFixture.Click(Popup + "yes");
		Assert.True(Until(() => UIShop.GetActive()));
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(Until(() => UIMasterSelect.GetActive() && !UIShop.GetActive()));
	}
}
