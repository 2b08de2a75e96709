using GameServer;
using UnityEngine;
using Xunit;

// The side contents, driven as the player drives them: today's dungeon, the piece dungeons, the NPC quests,
// the tournament.
public class QuestsTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public QuestsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	const string Daily = "UI/UIChild/UIDailyDungeonBattleReady/";
	static bool PopupSays(string text) { return UIPopup.GetActive() && Label("UI/UIChild/UIPopup/Label2") == text; }

	// A new player of level 6 at today's dungeon's battle ready.
	Account ToDaily(string nick)
	{
		f.NewPlayerInVillage(nick, 6);
		ServerFixture.Click("UI/Village/btns/DayBtn");
		Assert.True(ServerFixture.Until(() => UIDailyDungeonBattleReady.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		return f.Account(nick);
	}

	[Fact]
	public void TodaysDungeonIsFoughtAndPaysItsStones()
	{
		Account a = ToDaily("DayFighter");
		Assert.EndsWith(" : 0/3", Label(Daily + "tMid/Level/cnt"));
		ServerFixture.Click(Daily + "tMid/Level/Normal");
		ServerFixture.Click(Daily + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		Assert.Equal(1, a.DailyJoinCount);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResultDaily.GetActive(), 240f), "" + Engine.LastException);
		Assert.Equal(2, a.Stone(201));
		Assert.Equal(2, Managers.I.UserInfo.EvolutionStoneBlue);
		Assert.True(a.Gold >= 400);
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIResultDaily/Detail/exp") == "200"));
		Assert.Equal("Dark Stone", Label("UI/UIChild/UIResultDaily/Ani/Label"));
		Assert.Equal("Up_stone", PlayerStart.Find("UI/UIChild/UIResultDaily/Ani/piece").GetComponent<UISprite>().spriteName);
		ServerFixture.Click("UI/UIChild/UIResultDaily/Bottom/exitBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/btns/DayBtn") != null, 60f), Application.loadedLevelName + Engine.LastException);
	}

	// The day's joins used up (here on the server alone): the start is refused with its message.
	[Fact]
	public void TodaysDungeonWithNoJoinsLeftIsRefused()
	{
		Account a = ToDaily("DayLate");
		a.DailyJoinCount = 3;
		ServerFixture.Click(Daily + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => PopupSays("No entries left today.")));
		Assert.Equal(30, a.ActionPoint);
		Assert.True(UIDailyDungeonBattleReady.GetActive());
	}

	const string PieceReady = "UI/UIChild/UIPieceDungeonBattleReady/";

	// A new player of level 8 at the battle ready of piece dungeon 1 (Flame Wolf's pieces).
	Account ToPieceDungeon(string nick, int jalsanix = 0)
	{
		f.NewPlayerInVillage(nick, 8, 0, jalsanix);
		ServerFixture.Click("UI/Village/Bottom/Right/PieceDungeonBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIPieceDungeon/ScrollView/Grid/1/EnterBtn") != null), "" + Engine.LastException);
		Assert.EndsWith(" : 0/3", Label("UI/UIChild/UIPieceDungeon/ScrollView/Grid/1/cnt"));
		ServerFixture.Click("UI/UIChild/UIPieceDungeon/ScrollView/Grid/1/EnterBtn");
		Assert.True(ServerFixture.Until(() => UIPieceDungeonBattleReady.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		return f.Account(nick);
	}

	[Fact]
	public void PieceDungeonIsFoughtAndPaysItsPieces()
	{
		Account a = ToPieceDungeon("PieceFighter");
		Assert.Equal("0/10", Label(PieceReady + "tTop/cnt"));
		a.Pieces[2001] = 4;
		ServerFixture.Click(PieceReady + "tMid/Hard");
		ServerFixture.Click(PieceReady + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResultPiece.GetActive(), 240f), "" + Engine.LastException);
		// Hard pays 3 pieces, and its first clear 3 more: the 10 that make the hero.
		Assert.Equal(10, a.Pieces[2001]);
		Assert.Equal(10, Managers.I.UserInfo.GetBookHeroPiece(2001).Count);
		Assert.True(UIPopupPiece.GetActive());
		Assert.Equal(1, Managers.I.UserInfo.GetPieceDungeon(1).IsHardClear);
		Assert.True(a.Gold >= 400);
		// The popup closed, the piece slot's tween ends in the buttons and the card to make.
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIPopupPiece/decide");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIResultPiece/info/Bottom").activeSelf), "" + Engine.LastException);
		Assert.Equal("Craftable", Label("UI/UIChild/UIResultPieceCardEffect/MakeBtn/Label"));
	}

	// With no joins left, the start offers more for gems; bought, the dungeon has three more.
	[Fact]
	public void PieceDungeonJoinsAreBoughtWhenNoneAreLeft()
	{
		Account a = ToPieceDungeon("PieceBuyer", 20);
		a.PieceRuns[1].JoinCount = Managers.I.UserInfo.GetPieceDungeon(1).JoinCount = 3;
		ServerFixture.Click(PieceReady + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.GetPieceDungeon(1).MaxJoinCount == 6), "" + Engine.LastException);
		Assert.Equal(0, a.Jalsanix);
		Assert.EndsWith(" : 3/6", Label(PieceReady + "tMid/cnt"));
	}

	const string Talk = "UI/UIChild/UITalk/";

	// A new player of level 2 who took the elder's quest (its talk read to its end), in its battle.
	Account TakeQuest(string nick)
	{
		f.NewPlayerInVillage(nick, 2);
		Assert.True(ServerFixture.Until(() => UINpcQuest.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/Village/Quests/1");
		Assert.True(ServerFixture.Until(() => UITalk.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		Assert.Equal("Elder", Label(Talk + "Title"));
		Assert.Equal("Orcs have taken the road to the mine.", Label(Talk + "Subject"));
		Assert.False(PlayerStart.Find(Talk + "YesBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Talk + "NextBtn");
		Assert.Equal("Will you drive them out for me?", Label(Talk + "Subject"));
		Assert.Equal("500", Label(Talk + "gold/Result"));
		ServerFixture.Click(Talk + "YesBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		return f.Account(nick);
	}

	[Fact]
	public void NpcQuestIsTakenToItsBattle()
	{
		TakeQuest("Questor");
		Assert.True(Managers.I.Battle.IsQuest);
	}

	// The quest's battle won (questclear), back in the Village the elder pays its reward (endquest) and
	// the next quest comes.
	[Fact]
	public void NpcQuestWonIsTurnedIn()
	{
		Account a = TakeQuest("QuestWinner");
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Assert.Equal(1, a.QuestWon);
		int gold = a.Gold;
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/exitBtn");
		Assert.True(ServerFixture.Until(() => a.QuestNum == 2 && UITalk.GetActive(), 60f), "" + Engine.LastException);
		Assert.Equal(gold + 500, a.Gold);
		Assert.True(ServerFixture.Until(() => Label(Talk + "Subject") == "The road is free again. Take this for your trouble."));
		ServerFixture.Click(Talk + "ConfirmBtn");
		Assert.True(ServerFixture.Until(() => UIQuestResult.GetActive()), "" + Engine.LastException);
		Assert.Equal(a.Gold, Managers.I.UserInfo.Gold);
		Assert.Equal(2, Managers.I.UserInfo.QuestNum);
	}
	// Quest 52 (the code's boss-escape quest): the Valkyrie brought low flees (CameraEvent), UIQuestEvent's
	// button goes back to the Village and the elder takes the quest in (endquest).
	[Fact]
	public void NpcQuestBossEscapesToTheQuestEvent()
	{
		Account a = TakeQuestAt("Chaser", 52);
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIQuestEvent.GetInst() != null, 240f), "" + Engine.LastException);
		Engine.Frame();
		Assert.Null(GameObject.Find("Valkyrie_4"));
		Assert.Equal("The Valkyrie has fled. Report to the elder.", Label("UI/UIChild/UIQuestEvent/notice"));
		ServerFixture.Click("UI/UIChild/UIQuestEvent/conformBtn");
		Assert.True(ServerFixture.Until(() => a.QuestNum == 53 && UITalk.GetActive(), 60f), "" + Engine.LastException);
	}

	// A new player of level 4 whose account stands at the quest (the GameServer's QuestNum set, then logged in
	// again; for a match, its first team's heroes spread over the three teams), who took that quest (its talk
	// read to the Yes).
	Account TakeQuestAt(string nick, int quest, bool teams = false)
	{
		f.NewPlayerInVillage(nick, 4);
		Account a = f.Account(nick);
		Team[] deck = a.Decks[0];
		for (int t = 1; t < 3 && teams; t++) { deck[t].Slots[0] = deck[t].Leader = deck[0].Slots[t]; deck[0].Slots[t] = -1; }
		a.QuestNum = quest;
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => UINpcQuest.GetActive() && PlayerStart.Find("UI/Village/Quests/" + quest) != null, 60f), "" + Engine.LastException);
		ServerFixture.Click("UI/Village/Quests/" + quest);
		Assert.True(ServerFixture.Until(() => UITalk.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click(Talk + "NextBtn");
		ServerFixture.Click(Talk + "YesBtn");
		return a;
	}

	// Quest 53, the scout's duel (type Duel): fought on the tournament's field against the scout's heroes of its
	// map, won and turned in with no questclear; past the last quest all are cleared, and the reward's window shows
	// and closes without an exception.
	[Fact]
	public void NpcDuelQuestIsFoughtOnTheTournamentFieldAndTurnedIn()
	{
		Account a = TakeQuestAt("Duelist", 53, true);
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "pvp_00" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), Application.loadedLevelName + CFunc.eGameMode + Engine.LastException);
		Assert.NotEmpty(Managers.I.Mob.NowBattleEnemyList);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/exitBtn");
		Assert.True(ServerFixture.Until(() => a.QuestNum == 54 && UITalk.GetActive(), 60f), "" + Engine.LastException);
		Assert.Equal(1, Managers.I.UserInfo.IsAllQuestClear);
		int errors = Engine.ExceptionCount;
		ServerFixture.Click(Talk + "ConfirmBtn");
		Assert.True(ServerFixture.Until(() => UIQuestResult.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		Assert.Equal("500", Label("UI/UIChild/UIQuestResult/gold/Result"));
		ServerFixture.Click("UI/UIChild/UIQuestResult/btn");
		Engine.Run(3f);
		Assert.True(errors == Engine.ExceptionCount, "" + Engine.LastException);
	}

	// Quest 3, the scout's expedition: taken, the dungeons open; a dungeon's battle won is the quest's, and once
	// it is turned in the next quest of QuestData (52) comes, past the indexes the table does not hold.
	[Fact]
	public void NpcExpeditionQuestIsWonInADungeonAndTheNextQuestInTheTableComes()
	{
		Account a = TakeQuestAt("Explorer", 3);
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive(), 60f), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonDetail.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIDungeonBattleReady/tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		Assert.True(Managers.I.Battle.IsQuest);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Assert.Equal(3, a.QuestWon);
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/exitBtn");
		Assert.True(ServerFixture.Until(() => a.QuestNum == 52 && UITalk.GetActive(), 60f), "" + Engine.LastException);
	}
}
