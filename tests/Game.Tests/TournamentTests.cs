/*
 * Drives the tournament through the UI against the game server that ServerFixture hosts. ToLeagues
 * makes a level-8 player, rearranges its first deck, sets its league rank, then reaches the
 * leagues screen by way of the hero book, a hero's "where to get" list and that list's back
 * button. Each test clicks object paths found with PlayerStart.Find and waits with
 * ServerFixture.Until. It checks both the client's Managers.I.UserInfo and the server's Account
 * from f.Account. All tests share one fixture, and each uses its own nick.
 */
using GameServer;
using UnityEngine;
using Xunit;

// The tournament, driven as the player drives it: its leagues (reached from where the hero book tells where
// to get a hero), a league's ranking, a match against an opponent and its result.
public class TournamentTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// xUnit creates one ServerFixture for this class, and every test here runs against it.
	/// </summary>
	readonly ServerFixture f;
	public TournamentTests(ServerFixture f) { this.f = f; }

	/// <summary>
	/// Throws if the path is not found yet, so callers first wait for the object to exist, as the
	/// Champ test does before reading row 1's name.
	/// </summary>
	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	static string Sprite(string path) { return PlayerStart.Find(path).GetComponent<UISprite>().spriteName; }
	/// <summary>
	/// The children under this panel are named by league index: "0" is the Rookie League and "1" is
	/// the league after it.
	/// </summary>
	const string Leagues = "UI/UIChild/UITournament/pPanel/";

	// A new player of level 8, a hero of its first team moved into each other team (a match needs all three),
	// at the tournament's leagues: the hero book, a hero's "where to get", back.
	void ToLeagues(string nick, bool teams = true, int rank = -1)
	{
		f.NewPlayerInVillage(nick, 8);
		Team[] deck = f.Account(nick).Decks[0];
		// Worked example: if team 0 holds heroes a, b, c in slots 0 to 2, then team 1 gets b in
		// slot 0 as its leader, team 2 gets c the same way, and team 0 keeps only a. In that team,
		// -1 marks the emptied slots 1 and 2. With teams false, teams 1 and 2 stay as the new
		// player has them.
		for (int t = 1; t < 3 && teams; t++) { deck[t].Slots[0] = deck[t].Leader = deck[0].Slots[t]; deck[0].Slots[t] = -1; }
		// The default -1 is written too, so every call sets LeagueRank.
		f.Account(nick).LeagueRank = rank;
		// The deck and rank are edited on the server before this, so they are in place when the
		// village is entered again.
		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Myherobtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIHeroBook/Dic/CardView/UIScrollView2ItemIndex:0/Slot0/101") != null), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIHeroBook/Dic/CardView/UIScrollView2ItemIndex:0/Slot0/101");
		Assert.True(ServerFixture.Until(() => UIHeroBookInfo.GetActive()));
		ServerFixture.Click("UI/UIChild/UIHeroBookInfo/BottomBtn/GetBtn");
		Assert.True(ServerFixture.Until(() => UIHeroBookDungeon.GetActive()), "" + Engine.LastException);
		// Stage 2-0 spawns the hero in its first zone (its row is named chapter/stage).
		Engine.Frame();
		// Single throws unless the grid has exactly one row, so the hero must have exactly one
		// place to get it.
		Transform row = System.Linq.Enumerable.Single(System.Linq.Enumerable.Cast<Transform>(PlayerStart.Find("UI/UIChild/UIHeroBookDungeon/pPanel").GetComponentInChildren<UIGrid>().transform));
		Assert.Equal("2-0", row.Find("open/notice").GetComponent<UILabel>().text);
		// Back on this list is expected to land on the tournament's leagues rather than on the
		// hero book.
		ServerFixture.Click("UI/UIChild/UIHeroBookDungeon/BackBtn");
		// Waiting for entry "1" as well means both league entries exist before a test reads them.
		Assert.True(ServerFixture.Until(() => UITournament.GetActive() && PlayerStart.Find(Leagues + "1") != null), "" + Engine.LastException);
	}

	[Fact]
	public void LeaguesShowThePlaceInTheCurrentOneAndLockTheNext()
	{
		ToLeagues("Rookie");
		Assert.Equal("Rookie League", Label(Leagues + "0/main/title"));
		// The place is drawn as a digit sprite. "4" is the fourth place the new player holds below
		// the three opponents of the ranking.
		Assert.Equal("4", Sprite(Leagues + "0/main/num2"));
		Assert.False(PlayerStart.Find(Leagues + "0/main/lock").activeSelf);
		// The second league stays locked until the first is won.
		Assert.True(PlayerStart.Find(Leagues + "1/main/lock").activeSelf);
		Assert.Equal("Win the Rookie League first.", Label(Leagues + "1/main/locklabel"));
	}

	/// <summary>
	/// Rows are numbered from the top, starting at 0.
	/// </summary>
	const string Ranking = "UI/UIChild/UIRankingList/pPanel/";

	[Fact]
	public void LeagueOpponentAboveIsBeatenAndItsPlaceTaken()
	{
		ToLeagues("Climber");
		ServerFixture.Click(Leagues + "0");
		Assert.True(ServerFixture.Until(() => UIRankingList.GetActive() && PlayerStart.Find(Ranking + "3") != null), "" + Engine.LastException);
		// Three opponents are ranked above the new player, who is last at row 3.
		Assert.Equal(new[] { "Priest", "Mage", "Archer", "Climber" }, new[] { Label(Ranking + "0/name"), Label(Ranking + "1/name"), Label(Ranking + "2/name"), Label(Ranking + "3/name") });
		// Only the opponent directly above can be challenged. Row 1, two places up, is disabled.
		Assert.True(PlayerStart.Find(Ranking + "2/startbtn").GetComponent<UIButton>().isEnabled);
		Assert.False(PlayerStart.Find(Ranking + "1/startbtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Ranking + "2/startbtn");
		Assert.True(ServerFixture.Until(() => UIBattleReady.GetActive()), "" + Engine.LastException);
		// One frame lets the ready screen fill its labels before name2 is read.
		Engine.Frame();
		Assert.Equal("Archer", Label("UI/UIChild/UIBattleReady/tMid/name2"));
		ServerFixture.Click("UI/UIChild/UIBattleReady/tBottom/StartBtn");
		// Loading the match scene can take up to 60 seconds. The failure message shows the scene
		// and the mode reached.
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "pvp_00" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), Application.loadedLevelName + CFunc.eGameMode + Engine.LastException);
		// The button is clicked only while auto is off, so the press can't switch it back off.
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Account a = f.Account("Climber");
		// LeagueRank counts from 0, like the rows. Beating row 2 makes it 2 on both the server and
		// the client, and the result screen shows it one higher as "3".
		Assert.True(ServerFixture.Until(() => a.LeagueRank == 2 && Managers.I.UserInfo.LeagueRanking == 2), "" + a.LeagueRank);
		Assert.Equal("3", Sprite("UI/UIChild/UIResult/tRanking/1/num2"));

		// The main button starts the next match without leaving battle mode. The opponent is the
		// one now directly above, row 1.
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/mainBtn");
		Assert.True(ServerFixture.Until(() => !UIResult.GetActive() && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		Assert.Equal(1, Managers.I.Map.CurrentTourment.Value.Index);
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		// A second win moves the player up one more place, to rank 1.
		Assert.True(ServerFixture.Until(() => a.LeagueRank == 1), "" + a.LeagueRank);
	}

	[Fact]
	public void FirstPlaceClearsTheLeagueAndOpensTheNext()
	{
		// Starting at rank 1 puts the player at row 1, so the only opponent to challenge is row 0.
		ToLeagues("Champ", true, 1);
		ServerFixture.Click(Leagues + "0");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Ranking + "1/name") != null && Label(Ranking + "1/name") == "Champ"), "" + Engine.LastException);
		ServerFixture.Click(Ranking + "0/startbtn");
		Assert.True(ServerFixture.Until(() => UIBattleReady.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIBattleReady/tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Account a = f.Account("Champ");
		// The wait is on the client's league number. The message shows the server's league and
		// rank if it never changes.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.LeagueNum == 1), a.League + " " + a.LeagueRank);
		// Clearing the league moves the player into league 1 at rank 2 on the server, and the
		// client shows the same ranking.
		Assert.Equal(new[] { 1, 2, 2 }, new[] { a.League, a.LeagueRank, Managers.I.UserInfo.LeagueRanking });
	}

	[Fact]
	public void MatchWithAnEmptyTeamAsksForTheDeck()
	{
		// Without the hero moves, the other two teams of the new player stay empty.
		ToLeagues("Loner", false);
		ServerFixture.Click(Leagues + "0");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Ranking + "2/startbtn") != null), "" + Engine.LastException);
		ServerFixture.Click(Ranking + "2/startbtn");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive() && Label("UI/UIChild/UIPopup/Label2") == "Every team needs a hero first. Set up the deck?"));
		// The refusal comes before the ready screen opens.
		Assert.False(UIBattleReady.GetActive());
	}
}
