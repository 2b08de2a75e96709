/*
 * Sends operator pushes through Replies.Command on the fixture's server state and checks what the
 * logged-in client shows. Push returns the command's text reply, so the tests check that reply,
 * which gives the number of connections reached, usage or a refusal. They also check the popups,
 * labels and UserInfo values that each pushed event produces on the client.
 */
using GameServer;
using UnityEngine;
using Xunit;

// The server's pushes an operator starts with a line typed into the GameServer ("push <event> <nickname> <json>").
// An OK that quits ends the process (Managers.OnApplicationQuit): the manual run shows it.
public class PushTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public PushTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	string Push(string line) { return Replies.Command(f.Host.State, line); }

	[Fact]
	public void NoticeAndCustomPopupShow()
	{
		f.NewPlayerInVillage("Pusher");
		// The reply counts the connections the push reached: one, this player's.
		Assert.Equal("push notice sent to 1 connection(s)", Push("push notice Pusher {\"Note\":\"Maintenance at noon\"}"));
		Assert.True(ServerFixture.Until(() => Label("UI/Village/topChat/LastChatbg/Label") == "[Notice] Maintenance at noon"));
		// Sent to * instead of a nickname, the hero notice still reaches this player.
		Push("push notice_hero * {\"NickName\":\"Lucky\",\"MobIndex\":101}");
		Assert.True(ServerFixture.Until(() => Label("UI/Village/topChat/LastChatbg/Label").StartsWith("[Notice] Lucky got the ")));
		Push("push custompopup Pusher {\"a\":\"Hello\",\"b\":\"A word from the operator\"}");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("A word from the operator", Label("UI/UIChild/UIPopup/Label2"));
		// An unknown nickname reaches no connection, a line not starting with push gets the usage
		// text, and a senditem carrying only a is not sent.
		Assert.Equal("push kick sent to 0 connection(s)", Push("push kick Nobody {}"));
		Assert.StartsWith("usage", Push("kick Pusher"));
		Assert.StartsWith("push senditem not sent", Push("push senditem Pusher {\"a\":0}"));
	}

	[Fact]
	public void GmGiftsArePaidIntoTheAccount()
	{
		f.NewPlayerInVillage("Gifted", 1, 100);
		// 500 gold on top of the 100 given at creation makes the popup, the client's gold, the top
		// bar and the server account all read 600.
		Push("push senditem Gifted {\"a\":0,\"b\":500}");
		Assert.True(ServerFixture.Until(() => UIRewardPopup.GetActive()));
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIRewardPopup/Grid/Reward0/Result") == "Gold x 500"));
		Assert.Equal(600, Managers.I.UserInfo.Gold);
		Assert.Equal("600", Label("UI/TopInfos/GoldCount/Label"));
		Assert.Equal(600, f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Gold);
		ServerFixture.Click("UI/UIChild/UIRewardPopup/OkBtn");
		Assert.False(UIRewardPopup.GetActive());
		// The pushed hero joins the four starting heroes on both the client and the server.
		Push("push addmob Gifted {\"MobIndex\":102}");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Heros.Count == 5));
		Assert.Equal(5, f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Heroes.Count);
	}

	[Fact]
	public void KickShowsItsReason()
	{
		f.NewPlayerInVillage("Kicked");
		Push("push kick Kicked {}");
		Assert.True(ServerFixture.Until(() => UIKickPopup.GetActive()));
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIKickPopup/Desc") == "You have been disconnected by the server."));
	}
	[Fact]
	public void AchievementAndEventPushesShow()
	{
		f.NewPlayerInVillage("Achiever");
		Push("push changeachievement Achiever {\"ChangeAchievement\":[{\"AchievementIndex\":1002,\"Count\":1,\"IsReward\":0}]}");
		Assert.True(ServerFixture.Until(() => UIAssignmentPopup.GetActive() && Label("UI/UIChild/UIAssignmentPopup/main/Label1") == "Mission complete!"));
		// The event runs from yesterday to a week ahead in yyyy-M-d form, and its time window
		// covers the whole day, so the test expects the GuildBattle category to be in its reward
		// time now.
		string day = System.DateTime.Today.AddDays(-1).ToString("yyyy-M-d"), end = System.DateTime.Today.AddDays(7).ToString("yyyy-M-d");
		Push("push eventinfo Achiever {\"dateinfo\":[{\"Index\":1,\"EventType\":0,\"Weekly\":-1,\"StartDate\":\"" + day + "\",\"EndDate\":\"" + end
			+ "\"}],\"timeinfo\":[{\"EventType\":0,\"Type\":3,\"StartTime\":\"0:0:0\",\"EndTime\":\"23:59:59\"}]}");
		Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.RewardTime));
	}
}
