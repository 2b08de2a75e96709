using GameServer;
using UnityEngine;
using Xunit;

// The tournament, driven as the player drives it: its leagues (reached from where the hero book tells where
// to get a hero), a league's ranking, a match against an opponent and its result.
public class TournamentTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public TournamentTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	static string Sprite(string path) { return PlayerStart.Find(path).GetComponent<UISprite>().spriteName; }
	const string Leagues = "UI/UIChild/UITournament/pPanel/";

	// A new player of level 8 at the tournament's leagues: the hero book, a hero's "where to get", back.
	void ToLeagues(string nick)
	{
		f.NewPlayerInVillage(nick, 8);
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Myherobtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIHeroBook/Dic/CardView/UIScrollView2ItemIndex:0/Slot0/101") != null), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIHeroBook/Dic/CardView/UIScrollView2ItemIndex:0/Slot0/101");
		Assert.True(ServerFixture.Until(() => UIHeroBookInfo.GetActive()));
		ServerFixture.Click("UI/UIChild/UIHeroBookInfo/BottomBtn/GetBtn");
		Assert.True(ServerFixture.Until(() => UIHeroBookDungeon.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIHeroBookDungeon/BackBtn");
		Assert.True(ServerFixture.Until(() => UITournament.GetActive() && PlayerStart.Find(Leagues + "1") != null), "" + Engine.LastException);
	}

	[Fact]
	public void LeaguesShowThePlaceInTheCurrentOneAndLockTheNext()
	{
		ToLeagues("Rookie");
		Assert.Equal("Rookie League", Label(Leagues + "0/main/title"));
		Assert.Equal("4", Sprite(Leagues + "0/main/num2"));
		Assert.False(PlayerStart.Find(Leagues + "0/main/lock").activeSelf);
		Assert.True(PlayerStart.Find(Leagues + "1/main/lock").activeSelf);
		Assert.Equal("Win the Rookie League first.", Label(Leagues + "1/main/locklabel"));
	}
}
