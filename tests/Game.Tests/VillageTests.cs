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
}
