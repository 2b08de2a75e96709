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
