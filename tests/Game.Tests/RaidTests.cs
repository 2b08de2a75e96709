using GameServer;
using UnityEngine;
using Xunit;

// The raid bosses, as the player meets them: a boss appears after a story stage, the raid list shows it.
public class RaidTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public RaidTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	// A new player of level 10 who won stage 1-0 and is back in the Village: its boss has appeared.
	Account WithBoss(string nick)
	{
		Account a = f.ToBattleReady(nick, 10);
		ServerFixture.Click("UI/UIChild/UIDungeonBattleReady/tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/villageBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/btns/BossBtn") != null, 60f), Application.loadedLevelName + Engine.LastException);
		return a;
	}

	[Fact]
	public void RaidListShowsTheBossThatAppeared()
	{
		Account a = WithBoss("Raider");
		RaidBoss b = f.Host.State.BossOf(a);
		Assert.Equal(Replies.RaidBossMob, CFunc.BossIndex);
		Assert.Equal(EUtil.BossRaidState.FriendBattle, CFunc.eBossRaidState);
		ServerFixture.Click("UI/Village/btns/BossBtn");
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		Assert.Equal("Lv.10 Orc Chief", Label("UI/UIChild/UIBossRaid/UIBossRaidListItem/title"));
		Assert.Equal(b.TotalHP + " / " + b.TotalHP, Label("UI/UIChild/UIBossRaid/UIBossRaidListItem/hpbarcnt"));
	}

	// The boss of a new player of level 10, in its owner's time, its raid list open.
	Account InOwnersTime(string nick)
	{
		Account a = WithBoss(nick);
		f.Host.State.BossOf(a).Ends = System.DateTime.Now.AddSeconds(600);
		ServerFixture.Click("UI/Village/btns/BossBtn");
		// The list brings the boss's time left; in its owner's time the list is opened again.
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive() && CFunc.eBossRaidState == EUtil.BossRaidState.MyBattle), "" + CFunc.eBossRaidState + Engine.LastException);
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(ServerFixture.Until(() => !UIBossRaid.GetActive()));
		ServerFixture.Click("UI/Village/btns/BossBtn");
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive()));
		Engine.Frame();
		return a;
	}

	// In its owner's time (the last RaidBossTimeStep2 seconds) the boss is fought on the raid field, the
	// damage done taken off its hit points (hitbossraid), with no exception logged.
	[Fact]
	public void BossIsHitInItsOwnersTime()
	{
		Account a = InOwnersTime("Hitter");
		RaidBoss b = f.Host.State.BossOf(a);
		ServerFixture.Click("UI/UIChild/UIBossRaid/UIBossRaidListItem/battleBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "ground_boss", 60f), Application.loadedLevelName + Engine.LastException);
		long damage = b.Damage[a.AccountID];
		Assert.True(damage > 0);
		Assert.Equal(b.TotalHP - damage, b.RemainHP);
		Assert.True(ServerFixture.Until(() => UIBossRaidResult.GetActive(), 240f), "" + Engine.LastException);
		Engine.Frame();
		Assert.StartsWith("DAMAGE : " + damage + "(", Label("UI/UIChild/UIBossRaidResult/ResultMy/Damage/Text"));
		// The fight's hit point bars (UIBossRaidInfo) log no exception.
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIBossRaidResult/Bottom/GoVillageBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/btns/BossBtn") != null, 60f), Application.loadedLevelName + Engine.LastException);
	}

	// A second hit costs gems: without them the player is sent to the shop, the boss untouched.
	[Fact]
	public void SecondHitWithoutGemsIsRefused()
	{
		Account a = InOwnersTime("PoorHitter");
		RaidBoss b = f.Host.State.BossOf(a);
		b.HitCounts[a.AccountID] = 1;
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(ServerFixture.Until(() => !UIBossRaid.GetActive()));
		ServerFixture.Click("UI/Village/btns/BossBtn");
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive() && Managers.I.UserInfo.JoinCount == 1));
		ServerFixture.Click("UI/UIChild/UIBossRaid/UIBossRaidListItem/battleBtn");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive() && Label("UI/UIChild/UIPopup/Label2") == LangData.Get("Text_474")));
		Assert.Equal(b.TotalHP, b.RemainHP);
		Assert.Equal("Village", Application.loadedLevelName);
	}

	// The boss's participants, the most damage first: its owner and another player who hit it (here by
	// the GameServer's state, as a second player's hit leaves it).
	[Fact]
	public void ParticipantsOfTheBossAreListed()
	{
		Account a = WithBoss("Owner");
		RaidBoss b = f.Host.State.BossOf(a);
		Account other = new Account { AccountID = 99001, NickName = "Helper", UserLevel = 12, MasterIndex = a.MasterIndex };
		f.Host.State.Accounts[other.AccountID] = other;
		b.Damage[a.AccountID] = 30;
		b.Damage[other.AccountID] = 50;
		ServerFixture.Click("UI/Village/btns/BossBtn");
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive()));
		ServerFixture.Click("UI/UIChild/UIBossRaid/UIBossRaidListItem/fBtn");
		Assert.True(ServerFixture.Until(() => UIPopupBossRaidUserList.GetActive() && Managers.I.UserInfo.BossRaidUserInfos.Count == 2), "" + Engine.LastException);
		Assert.Equal("Helper", Managers.I.UserInfo.BossRaidUserInfos[0].NickName);
		Transform grid = PlayerStart.Find("UI/UIChild/UIPopupBossRaidUserList").GetComponent<UIPopupBossRaidUserList>().pPanel.GetComponentInChildren<UIGrid>().transform;
		Assert.True(ServerFixture.Until(() => grid.childCount == 10));
		Assert.Equal("Lv.12 Helper", grid.GetChild(0).Find("name").GetComponent<UILabel>().text);
		Assert.Equal("Lv.10 Owner", grid.GetChild(1).Find("name").GetComponent<UILabel>().text);
	}

	// A beaten boss (its hit points taken, here by the GameServer's state) pays its raid coins, and is gone.
	[Fact]
	public void BeatenBossPaysItsRewardAndIsGone()
	{
		Account a = WithBoss("Victor");
		RaidBoss b = f.Host.State.BossOf(a);
		b.Damage[a.AccountID] = b.TotalHP;
		b.RemainHP = 0;
		ServerFixture.Click("UI/Village/btns/BossBtn");
		Assert.True(ServerFixture.Until(() => UIBossRaid.GetActive() && CFunc.eBossRaidState == EUtil.BossRaidState.Reward));
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIBossRaid/UIBossRaidListItem/battleBtn");
		Assert.True(ServerFixture.Until(() => UIRewardPopup.GetActive()), "" + Engine.LastException);
		Assert.Equal(10, a.RaidCoin);
		Assert.Equal(10, Managers.I.UserInfo.RaidCoin);
		Assert.Null(f.Host.State.BossOf(a));
		Assert.Equal(EUtil.BossRaidState.None, CFunc.eBossRaidState);
	}
}
