using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Issue 18: duels (PV1-PV9) and the duel ranking (RK1), from the Village's duel button (level 12).
public class PvpTests : IClassFixture<ServerFixture>
{
	const string Hall = "UI/UIChild/UIPvpBattle/";
	readonly ServerFixture f;
	public PvpTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	Account Account(string nick) { return f.Host.State.Accounts.Values.First(a => a.NickName == nick); }

	// A new player of level 12 in the duel hall.
	Account ToHall(string nick, int jalsanix = 0)
	{
		f.NewPlayerInVillage(nick, 12, 0, jalsanix);
		ServerFixture.Click("UI/Village/btns/PvpBtn");
		Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		return Account(nick);
	}

	[Fact]
	public void DuelHallShowsTheAccountsDuelStateAndTheWeeklyRewards()
	{
		ToHall("Hall1");
		Assert.Equal("0 wins 0 losses (0 in a row)", Label(Hall + "Top/MyInfo/Score"));
		Assert.Equal("Leagues : --", Label(Hall + "Top/MyInfo/Ranking"));
		ServerFixture.Click(Hall + "Top/Menu/AIRanking");
		Assert.Equal("Start (5 left)", Label(Hall + "BottomBtn/StartBtn/Label"));
		Assert.Equal("Win: +20 points", Label(Hall + "Top/Menu/AIRanking/Point"));
		ServerFixture.Click(Hall + "Top/MyInfo/RewardInfo");
		Assert.True(ServerFixture.Until(() => UIPvpRewardPopup.GetActive()));
		Engine.Frame();
		Assert.Equal("th 2 ~ th 10", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/1/Label"));
		Assert.Equal("100", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/1/Jalsanix/Label"));
		Assert.Equal("50%", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/2/Label"));
		ServerFixture.Click("UI/UIChild/UIPvpRewardPopup/CloseBtn");
		Assert.False(UIPvpRewardPopup.GetActive());
	}
}
