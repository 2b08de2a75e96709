/*
 * Shop tests drive the client as the player does: they open the shop from the Village or the
 * special-item button, pick tabs, and buy through the detail popup. They then check what the
 * client shows and what the server's account holds. Row, Buy and PopupSays are the shared steps.
 * Row is polled through ServerFixture.Until, because shop rows and popups appear only after the
 * server answers. The price and count checks give worked numbers for each product's cost.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The shop jobs, driven as the player drives them from the Village's Shop button.
public class ShopTests : IClassFixture<ServerFixture>
{
	const string Shop = "UI/UIChild/UIShop/";
	const string Grid = Shop + "tTop/ScrollView/Grid/";
	const string Special = "UI/UIChild/UIShopSpecial/";
	readonly ServerFixture f;
	public ShopTests(ServerFixture f) { this.f = f; }

	// A row the shop has made (Find would make a missing child of a placeholder).
	static bool Row(string index, string grid = Grid)
	{
		// Row is false while neither shop is open, so Until keeps polling instead of looking in a
		// grid that is not there; the grid path is passed with its trailing slash and trimmed
		// here.
		GameObject g = UIShop.GetActive() || UISpecialShop.GetActive() ? PlayerStart.Find(grid.TrimEnd('/')) : null;
		// Only a child with exactly the index as its name counts, so a row is found only once the
		// shop has built it.
		return g != null && g.transform.Cast<Transform>().Any(c => c.name == index);
	}
	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	/// <summary>
	/// The player is made at level 4 with the given gold and gems. Each test uses its own nickname
	/// so its account is separate on the shared fixture.
	/// </summary>
	void OpenShop(string nick, int gold, int jalsanix)
	{
		f.NewPlayerInVillage(nick, 4, gold, jalsanix);
		ServerFixture.Click("UI/Village/btns/StoreBtn");
		// Row 6002 is on the tab the shop opens on. The last client exception is the failure
		// message, so a crash while opening shows up here.
		Assert.True(ServerFixture.Until(() => Row("6002")), "" + Engine.LastException);
	}

	// Buys the product of the row on the open tab through its detail popup.
	static void Buy(string index)
	{
		ServerFixture.Click(Grid + index + "/Right/BuyBtn");
		// Checked right after the click with no wait: the detail popup opens on the client before
		// anything is sent.
		Assert.True(UIShopSpecial.GetActive());
		ServerFixture.Click(Special + "buy_btn");
	}

	/// <summary>
	/// A popup counts only if it is up and its second label matches the localized text for the key,
	/// so a popup left over with other text does not match.
	/// </summary>
	static bool PopupSays(string key) { return UIPopup.GetActive() && Label("UI/UIChild/UIPopup/Label2") == LangData.Get(key); }

	[Fact]
	public void TabsListTheirProductsAndAGiftTakenShowsItsPrice()
	{
		OpenShop("Shopper1", 0, 0);
		// Rows are named after their product index, and each row's Right child holds the Name
		// label and the BuyBtn with its Price.
		Assert.Equal("Gold Package", Label(Grid + "6001/Right/Name"));
		Assert.Equal(LangData.Get("Text_846"), Label(Grid + "6002/Right/BuyBtn/Price"));
		ServerFixture.Click(Shop + "Tab5");
		Assert.True(ServerFixture.Until(() => Row("6036")));
		// Waiting for 6036 means the new tab's grid is filled before 6031's price is read.
		Assert.Equal("0.99", Label(Grid + "6031/Right/BuyBtn/Price"));
		ServerFixture.Click(Shop + "Tab2");
		Assert.True(ServerFixture.Until(() => Row("6002")));

		// The daily gift is free: taken, it costs its price until tomorrow, also in a shop opened again.
		Buy("6002");
		// The gift goes through the same Buy path as paid products, and the popup appears only
		// after the server's reply.
		Assert.True(ServerFixture.Until(() => PopupSays("Text_744")));
		Assert.Equal(40, Managers.I.UserInfo.CurrentActionPoint);
		// Once taken, the row shows 500 in place of the Text_846 label it had before.
		Assert.Equal("500", Label(Grid + "6002/Right/BuyBtn/Price"));
		// The condition never holds, so this just lets 1.5 seconds of game time pass for the
		// countdown to tick below a full day.
		ServerFixture.Until(() => false, 1.5f);
		// After that wait the remaining time is between 23:59:50 and 23:59:59, so only the prefix
		// up to the tens of seconds is compared.
		Assert.StartsWith(LangData.Get("Text_741") + " : 23:59:5", Label(Grid + "6002/Right/t/timeLabel"));
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		// The back button must close the shop, so the next Village click opens a freshly built
		// one.
		Assert.False(UIShop.GetActive());
		ServerFixture.Click("UI/Village/btns/StoreBtn");
		Assert.True(ServerFixture.Until(() => Row("6002")));
		// The reopened shop still shows 500, so the taken state outlives the closed shop.
		Assert.Equal("500", Label(Grid + "6002/Right/BuyBtn/Price"));
	}

	[Fact]
	public void BuyingWithGemsPaysAndGives()
	{
		OpenShop("Shopper2", 1000, 150);
		Buy("6001");
		Assert.True(ServerFixture.Until(() => PopupSays("Text_744")));
		// Worked numbers: 1000 gold and 150 gems before; 6000 gold and 50 gems after, so package
		// 6001 costs 100 gems and gives 5000 gold.
		Assert.Equal(6000, Managers.I.UserInfo.Gold);
		Assert.Equal(50, Managers.I.UserInfo.Jalsanix);
		// The top bar's gem count must follow the purchase too, not only the client's UserInfo.
		Assert.Equal("50", Label("UI/TopInfos/JalsanixCount/Label"));
		// The server account must match the client, so the gold was saved on the server.
		Assert.Equal(6000, f.Account("Shopper2").Gold);

		// A random box: the heroes drawn from MobData join the account, and the cards are shown.
		ServerFixture.Click(Shop + "Tab3");
		Assert.True(ServerFixture.Until(() => Row("6011")));
		Buy("6011");
		// A random box ends in the card reveal instead of a text popup, so the wait is on
		// UIItemEffect.
		Assert.True(ServerFixture.Until(() => UIItemEffect.GetActive()), "" + Engine.LastException);
		Assert.Equal(9, Managers.I.UserInfo.Heros.Count);
		Assert.Equal(9, f.Account("Shopper2").Heroes.Count);
		// The box takes the remaining 50 gems.
		Assert.Equal(0, Managers.I.UserInfo.Jalsanix);
	}

	[Fact]
	public void TooFewGemsForTheSpecialPackageLeadsToTheGemTab()
	{
		// Ten gems is less than the 200 that SpecialPackageFromTheVillageSellsOnce shows this
		// package taking (250 down to 50).
		f.NewPlayerInVillage("Shopper3", 4, 0, 10);
		const string Btn = "UI/Village/Bottom/Left/SpecialItems/Special_ItemBtn1";
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Btn) != null && Label(Btn + "/Label") == "Special Package"));
		ServerFixture.Click(Btn);
		ServerFixture.Click(Special + "buy_btn");
		// No wait: the shortfall popup appears on the click itself.
		Assert.True(PopupSays("Text_474"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		// Confirming the popup opens the shop at the tab holding row 6031 and closes the package
		// popup.
		Assert.True(ServerFixture.Until(() => Row("6031")));
		Assert.False(UIShopSpecial.GetActive());
		// Nothing was charged on the server.
		Assert.Equal(10, f.Account("Shopper3").Jalsanix);
	}

	[Fact]
	public void BoughtNicknameChangeRenamesUnlessTheNameIsTaken()
	{
		// A second account is logged in and given the nickname that the rename will try to take.
		// This is done under the state's lock because the server also uses that state.
		lock (f.Host.State) { f.Host.State.Login("someone-else").NickName = "TakenName"; }
		OpenShop("Shopper4", 0, 300);
		ServerFixture.Click(Shop + "Tab6");
		Assert.True(ServerFixture.Until(() => Row("6041")));
		Buy("6041");
		Assert.True(UINickPopup.GetActive());
		const string Nick = "UI/UIChild/UINickPopup/";
		ServerFixture.Type(Nick + "Input", "admin");
		ServerFixture.Click(Nick + "yes");
		// The name is refused on the client with no wait, so no request is sent and nothing is
		// charged.
		Assert.Equal(LangData.Get("Text_1226"), Label(Nick + "Error"));

		ServerFixture.Type(Nick + "Input", "TakenName");
		ServerFixture.Click(Nick + "yes");
		// A taken name is refused only by the server, so this is awaited.
		Assert.True(ServerFixture.Until(() => PopupSays("Text_1243")));
		// The refused rename charged nothing: 300 gems remain.
		Assert.Equal(300, f.Account("Shopper4").Jalsanix);

		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		ServerFixture.Type(Nick + "Input", "Renamed4");
		ServerFixture.Click(Nick + "yes");
		Assert.True(ServerFixture.Until(() => !UINickPopup.GetActive()));
		Assert.Equal("Lv.4 Renamed4", Label("UI/TopInfos/Left/Profile/Name"));
		// The account is now found by its new nickname, and it paid 100 gems: 300 down to 200.
		Assert.Equal(200, f.Account("Renamed4").Jalsanix);
	}

	[Fact]
	public void RealMoneyPurchaseGivesOnlyWhatTheStorePaid()
	{
		OpenShop("Shopper5", 0, 0);
		ServerFixture.Click(Shop + "Tab5");
		Assert.True(ServerFixture.Until(() => Row("6031")));
		// The store answers unpaid: the loading screen goes and nothing is given.
		Buy("6031");
		// Waiting for the loading screen to close means the store's answer has come back.
		Assert.True(ServerFixture.Until(() => !UILoading.GetActive()));
		// A further second passes so that any late grant would have reached the account before the
		// checks.
		ServerFixture.Until(() => false, 1f);
		Assert.Equal(0, f.Account("Shopper5").Jalsanix);
		Assert.False(UIPopup.GetActive());

		// NextPurchaseSucceeds is set just before the second Buy, so only this purchase gets a
		// paid answer from the store.
		Soomla.Store.StoreStandIn.NextPurchaseSucceeds = true;
		Buy("6031");
		Assert.True(ServerFixture.Until(() => PopupSays("Text_744")));
		Assert.Equal(100, Managers.I.UserInfo.Jalsanix);
		// Row 6031 gives 100 gems, seen on both the client and the server.
		Assert.Equal(100, f.Account("Shopper5").Jalsanix);
	}

	[Fact]
	public void SpecialPackageFromTheVillageSellsOnce()
	{
		f.NewPlayerInVillage("Shopper6", 4, 0, 250);
		const string Btn = "UI/Village/Bottom/Left/SpecialItems/Special_ItemBtn1";
		// The Village's special-item button appears only after its data arrives, so both its
		// presence and its label are polled.
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Btn) != null && Label(Btn + "/Label") == "Special Package"));
		ServerFixture.Click(Btn);
		// The package's contents list is built from a cloned item template; its label2 gives the
		// gold amount.
		Assert.Equal("25,000 Gold", Label(Special + "itemcontentTable/UIShopSpecialItem(Clone)/label2"));
		ServerFixture.Click(Special + "buy_btn");
		Assert.True(ServerFixture.Until(() => PopupSays("Text_744")));
		Assert.Equal(25000, Managers.I.UserInfo.Gold);
		// Worked numbers: 250 gems down to 50 and 0 gold up to 25000, so the package costs 200
		// gems.
		Assert.Equal(50, f.Account("Shopper6").Jalsanix);
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		ServerFixture.Click(Btn);
		// When the button is clicked again the popup opens with buy disabled, so the package
		// cannot be bought a second time.
		Assert.False(PlayerStart.Find(Special + "buy_btn").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void CoinShopSellsForDuelCoinsAndSaysWhenRaidCoinsAreShort()
	{
		f.NewPlayerInVillage("Shopper7", 10, 0, 0);
		// The duel coins are set straight on the server account, under the lock. The client learns
		// them only from a new login, hence the reboot and title tap that follow.
		lock (f.Host.State) { f.Account("Shopper7").DuelCoin = 15; }
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		// Both the scene and the reloaded coin count are awaited, so the shop opens with 15 coins.
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && Managers.I.UserInfo.DuelCoin == 15));
		ServerFixture.Click("UI/Village/btns/SpecialShopBtn");
		const string Coins = "UI/UIChild/UISpecialShop/tTop/ScrollView/Grid/";
		Assert.True(ServerFixture.Until(() => Row("6051", Coins)));
		ServerFixture.Click(Coins + "6051/Right/BuyBtn");
		// The coin shop asks for confirmation in a UIPopup with a purchase button rather than the
		// detail popup that Buy uses.
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => PopupSays("Text_744")));
		// Row 6051 costs 10 of the 15 duel coins and gives 2000 gold.
		Assert.Equal(5, Managers.I.UserInfo.DuelCoin);
		Assert.Equal(2000, f.Account("Shopper7").Gold);

		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		ServerFixture.Click("UI/UIChild/UISpecialShop/Tab2");
		Assert.True(ServerFixture.Until(() => Row("6061", Coins)));
		ServerFixture.Click(Coins + "6061/Right/BuyBtn");
		// The second tab pays in raid coins, and the player has none given. The popup with key
		// Text_745 shows on the click with no wait.
		Assert.True(PopupSays("Text_745"));
	}
	[Fact]
	public void StickerTabSellsAStickerForGemsAndSaysWhenGemsAreShort()
	{
		const string Row1 = "UI/UIChild/UISpecialShop/tTop/ScrollView/Grid/11501/";
		// OpenStickers makes a level-10 player with the given gems, opens the coin shop's third
		// tab and clicks the first sticker row's buy button. That leaves either a confirmation or
		// a shortfall popup up.
		void OpenStickers(string nick, int gems)
		{
			f.NewPlayerInVillage(nick, 10, 0, gems);
			ServerFixture.Click("UI/Village/btns/SpecialShopBtn");
			ServerFixture.Click("UI/UIChild/UISpecialShop/Tab3");
			Assert.True(ServerFixture.Until(() => Row("11501", "UI/UIChild/UISpecialShop/tTop/ScrollView/Grid/")));
			ServerFixture.Click(Row1 + "Right/BuyBtn");
		}
		OpenStickers("Sticker1", 40);
		Assert.Equal("Sticker Draw", Label(Row1 + "Right/Name"));
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => UIItemEffect.GetActive() && Label("UI/UIChild/UIItemEffect/info/Name") == "Flame Sticker"), "" + Engine.LastException);
		// Worked numbers: 40 gems down to 10, so the sticker draw costs 30.
		Assert.Equal(10, Managers.I.UserInfo.Jalsanix);
		// Exactly one sticker is on the account, and its item index is 2001.
		Assert.Equal(2001, f.Account("Sticker1").Stickers.Single().ItemIndex);
		// The reveal's end shows the confirm button, which goes back to the coin shop.
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIItemEffect/conformBtn").activeSelf));
		ServerFixture.Click("UI/UIChild/UIItemEffect/conformBtn");
		Assert.True(ServerFixture.Until(() => !UIItemEffect.GetActive() && UISpecialShop.GetActive()), "" + Engine.LastException);

		OpenStickers("Sticker2", 20);
		// With 20 gems, less than the 30 the draw costs, the shortfall popup is up straight after
		// the click.
		Assert.True(PopupSays("Text_474"));
	}
}
