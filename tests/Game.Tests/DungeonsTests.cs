using GameServer;
using UnityEngine;
using Xunit;

// The story dungeons, driven as the player drives them: chapter, stage, battle ready, the battle in the
// BattleZone field frame by frame, the result.
public class DungeonsTests : IClassFixture<ServerFixture>
{
	const string Ready = "UI/UIChild/UIDungeonBattleReady/";
	readonly ServerFixture f;
	public DungeonsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	// A new player of the level at the battle-ready screen of stage 1-0.
	Account ToBattleReady(string nick, int level = 5, int gold = 0)
	{
		f.NewPlayerInVillage(nick, level, gold);
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIDungeon/pPanel/0") != null));
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIDungeonDetail/pPanel/0") != null));
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()));
		foreach (Account a in f.Host.State.Accounts.Values) { if (a.NickName == nick) { return a; } }
		return null;
	}

	[Fact]
	public void StageIsFoughtOnAutoToItsResultAndPaid()
	{
		Account a = ToBattleReady("Fighter");
		Assert.Equal("Village Gate", Label(Ready + "tMid/mLabel0").Substring(4));
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		Assert.Equal(25, a.ActionPoint);
		Assert.Equal(4, Managers.I.Mob.HeroList.Count);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Assert.Equal(3, a.ClearLevels["0-0"]);
		Assert.True(a.Gold >= 100);
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIResult/Detail/Labelgold/gold") == a.Gold.ToString()));
		Assert.Equal(a.Gold, Managers.I.UserInfo.Gold);
		Assert.Equal(50, a.Exp);
	}
}
