using UnityEngine;
using Xunit;

// The Village's own jobs: the menu, profiles, top bar, banners, options, tutorial, missions, events, time bonus.
public class VillageTests : IClassFixture<ServerFixture>
{
	const string Btns = "UI/Village/btns/", Menu = "UI/Village/Bottom/Left/HideMenu/";
	readonly ServerFixture f;
	public VillageTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	static bool Shown(string path) { return PlayerStart.Find(path).activeInHierarchy; }

	[Fact]
	public void MenuButtonsShowTheLevelPopupBelowTheirLevelAndOpenAtIt()
	{
		f.NewPlayerInVillage("Low1");
		ServerFixture.Click(Btns + "MailBtn");
		Assert.Equal("Mail opens at level 2.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		ServerFixture.Click(Menu + "HideBtn");
		Assert.Equal("icon_slot_open_01", PlayerStart.Find(Menu + "HideBtn").GetComponent<UIButton>().normalSprite);

		f.NewPlayerInVillage("High1", 40);
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
		ServerFixture.Click(Menu + "Menu/Achievebtn");
		Assert.True(ServerFixture.Until(() => UIAssignment.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIAssignment.GetActive()), "" + Engine.LastException);
		ServerFixture.Click(Btns + "TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()));
	}

	[Fact]
	public void TownStateLightsTheMailBadgeFromTheAccount()
	{
		f.NewPlayerInVillage("Badge1", 2);
		Assert.True(ServerFixture.Until(() => !Shown(Btns + "MailBtn/New")));
		lock (f.Host.State) { f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Mails.Add(new GameServer.Mail()); }
		Engine.SendToAll("OnApplicationPause", false);
		Assert.True(ServerFixture.Until(() => Shown(Btns + "MailBtn/New")));
	}

	const string Bonus = "UI/UIChild/UITimeBonus/";
	GameServer.Account Account { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	[Fact]
	public void TimeBonusPaysEachBonusOnceItsTimeHasPassed()
	{
		f.NewPlayerInVillage("Bonus1", 4, 0, 100);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive() && Label(Bonus + "Time").StartsWith("00:04:5")));
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.Equal(0, Managers.I.UserInfo.Gold);

		lock (f.Host.State) { Account.TimeBonusOpens = System.DateTime.Now; }
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Bonus + "Bonus/Bonus0").GetComponent<UIButton>().isEnabled));
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 100));
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIRewardPopup/Grid/Reward0/Result").EndsWith(" x 100")));
		Assert.Equal(1, Managers.I.UserInfo.timeBonus.targetIndex);
		Assert.Equal(100, Account.Gold);

		ServerFixture.Click(Bonus + "ImmediatelyBuyBtn");
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10));
		Assert.Equal(20, Managers.I.UserInfo.GetBookHeroPiece(101).Count);
		Assert.False(Shown(Bonus + "ImmediatelyBuyBtn"));
	}

	[Fact]
	public void TimeBonusRefusesAnEarlyOrUnpaidClaim()
	{
		f.NewPlayerInVillage("Bonus2", 4, 0, 50);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive()));
		Managers.I.Web.SendRewardTimeBonus(0);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This bonus is not ready yet.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Managers.I.Web.SendRewardTimeBonusLast();
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("Not enough gems.", Label("UI/UIChild/UIPopup/Label2"));
		Assert.Equal(50, Account.Jalsanix);
		Assert.Empty(Account.HeroPieces);
	}
}
