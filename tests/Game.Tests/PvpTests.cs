/*
 * Drives the duel hall through the client's own UI against the fixture's in-process GameServer,
 * and checks both what the screens show and the server-side Account behind them. ToHall and
 * DuelistInHall create a level 12 player and open the hall. ThreeTeams fills deck 0 so a duel can
 * start, and StartWithoutTickets reaches the ticket-purchase popup. Live duels add an OtherPlayer,
 * a second connection that sends or emits socket events and exposes the last reply of each kind.
 * The fixture is shared by the whole class, so each test uses its own nicknames, and other tests'
 * duelists stay on the server.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// Duels and the duel ranking, from the Village's duel button (level 12).
public class PvpTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Prefix of every UIPvpBattle object path; tests append relative paths such as
	/// "Top/MyInfo/Score".
	/// </summary>
	const string Hall = "UI/UIChild/UIPvpBattle/";
	/// <summary>
	/// One fixture instance serves all tests of the class (xUnit IClassFixture), so server state
	/// and the running client carry over between tests.
	/// </summary>
	readonly ServerFixture f;
	public PvpTests(ServerFixture f) { this.f = f; }

	/// <summary>
	/// Reads the UILabel text at a full scene path; callers first wait with Until where the object
	/// may not exist yet.
	/// </summary>
	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	// A new player of level 12 in the duel hall, its account first given what setup sets.
	Account ToHall(string nick, int jalsanix = 0, System.Action<Account> setup = null)
	{
		// Creates the account on the server at level 12 with the given Jalsanix, then leaves the
		// client in the Village.
		f.NewPlayerInVillage(nick, 12, 0, jalsanix);
		// Setup runs on the server account before the hall opens, so the hall loads what it
		// changed, as StartWithoutTickets' zero tickets.
		if (setup != null) setup(f.Account(nick));
		ServerFixture.Click("UI/Village/btns/PvpBtn");
		// Until polls frames until the condition holds; the failure message carries the client's
		// last exception so a crash is visible.
		Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		// One more frame after the hall turns active, before any of its labels are read.
		Engine.Frame();
		// Returns the server-side account, which tests then read or change directly.
		return f.Account(nick);
	}

	[Fact]
	public void DuelHallShowsTheAccountsDuelStateAndTheWeeklyRewards()
	{
		ToHall("Hall1");
		// A fresh account has no duels, so both the record and the league are empty.
		Assert.Equal("0 wins 0 losses (0 in a row)", Label(Hall + "Top/MyInfo/Score"));
		Assert.Equal("Leagues : --", Label(Hall + "Top/MyInfo/Ranking"));
		// The AIRanking tab selects the mode whose start button and points are read next.
		ServerFixture.Click(Hall + "Top/Menu/AIRanking");
		// A new account holds five duel tickets.
		Assert.Equal("Start (5 left)", Label(Hall + "BottomBtn/StartBtn/Label"));
		Assert.Equal("Win: +20 points", Label(Hall + "Top/Menu/AIRanking/Point"));
		ServerFixture.Click(Hall + "Top/MyInfo/RewardInfo");
		Assert.True(ServerFixture.Until(() => UIPvpRewardPopup.GetActive()));
		Engine.Frame();
		// Row 1 of the weekly reward grid is the rank band from 2 to 10, paying 100 Jalsanix.
		Assert.Equal("th 2 ~ th 10", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/1/Label"));
		Assert.Equal("100", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/1/Jalsanix/Label"));
		Assert.Equal("50%", Label("UI/UIChild/UIPvpRewardPopup/ScrollViewPanel/Grid/2/Label"));
		ServerFixture.Click("UI/UIChild/UIPvpRewardPopup/CloseBtn");
		Assert.False(UIPvpRewardPopup.GetActive());
	}

	// The account's four heroes spread over the three teams of deck 0 (a duel needs every team).
	static void ThreeTeams(Account a)
	{
		// Hero IDs in account order; at least four heroes are required, since h[3] is read.
		int[] h = a.Heroes.Select(x => x.MobAccountID).ToArray();
		// -1 marks an empty slot. With heroes a, b, c, d the teams become [a,b,-1,-1],
		// [c,-1,-1,-1] and [d,-1,-1,-1].
		int[][] teams = { new[] { h[0], h[1], -1, -1 }, new[] { h[2], -1, -1, -1 }, new[] { h[3], -1, -1, -1 } };
		// CopyTo overwrites the first four entries of each team's existing Slots array, and each
		// team's leader is its first hero.
		for (int t = 0; t < 3; t++) { teams[t].CopyTo(a.Decks[0][t].Slots, 0); a.Decks[0][t].Leader = teams[t][0]; }
	}

	// A new player of level 12 whose heroes fill the three teams, started again, in the duel hall.
	Account DuelistInHall(string nick)
	{
		Account a = ToHall(nick);
		// The decks are changed on the server after the client has already loaded them.
		ThreeTeams(a);
		// Restarting the client and logging in again makes it reload the account with the three
		// teams.
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		// Waits for the Village scene and for its duel button, which is clicked next.
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/btns/PvpBtn") != null));
		ServerFixture.Click("UI/Village/btns/PvpBtn");
		Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		return a;
	}

	[Fact]
	public void DuelAgainstAnotherAccountsDeckIsFoughtAndScored()
	{
		// The rival exists only on the server; its deck is read when it is offered as an opponent.
		f.NewPlayerInVillage("Rival2", 12);
		ThreeTeams(f.Account("Rival2"));
		Account a = DuelistInHall("Duel2");
		// The nearest in duel score is offered first (other tests' duelists score less).
		a.DuelScore = f.Account("Rival2").DuelScore = 1000;
		ServerFixture.Click(Hall + "Top/Menu/AIRanking");
		ServerFixture.Click(Hall + "BottomBtn/StartBtn");
		Assert.True(ServerFixture.Until(() => UIPvpAISelect.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		Assert.Equal("Lv.12 Rival2", Label("UI/UIChild/UIPvpAISelect/Target1/Level"));
		ServerFixture.Click("UI/UIChild/UIPvpAISelect/Target1");
		Assert.True(ServerFixture.Until(() => UIPvpStart.GetActive()), "" + Engine.LastException);
		// Choosing the target spends one ticket: 5 becomes 4.
		Assert.Equal(4, a.DuelTickets);
		// Up to 60 seconds for a pvp_ scene to load in Battle mode; the message shows the scene
		// and mode reached.
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName.StartsWith("pvp_") && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), Application.loadedLevelName + " " + CFunc.eGameMode + " " + Engine.LastException);
		// Auto is switched on only when it is off, so the fight runs without input.
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		// The whole fight gets up to 300 seconds to reach the result screen.
		Assert.True(ServerFixture.Until(() => UIPvpResult.GetActive(), 300f), "" + Engine.LastException);
		Assert.Equal(1, a.DuelTotal);
		// Won: the win's score and coins (EtcData WinDS_Normal, WinDC_Normal).
		Assert.Equal(new[] { 1, 1020, 10 }, new[] { a.DuelWins, a.DuelScore, a.DuelCoin });
		Engine.Frame();
		Assert.Equal("10", Label("UI/UIChild/UIPvpResult/Info/DuelCoin"));
		Assert.Equal("10000", Managers.I.UserInfo.PvpRecordInfos[0].Time);
		ServerFixture.Click("UI/UIChild/UIPvpResult/ExitBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && UIPvpBattle.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		// Back in the hall, the record shows the win and a streak of one.
		Assert.Equal("1 wins 0 losses (1 in a row)", Label(Hall + "Top/MyInfo/Score"));
	}

	[Fact]
	public void RankingListsTheDuelistsByScoreAndTheRecord()
	{
		f.NewPlayerInVillage("Rank2", 12);
		Account other = f.Account("Rank2");
		Account a = ToHall("Rank1");
		// Both accounts are changed on the server before the ranking is opened, so the ranking
		// request sees these scores.
		other.DuelScore = 500; other.DuelTotal = 1; other.Nation = 2;
		a.DuelScore = 400; a.DuelTotal = 1;
		// A lost record against Rank2, three hours old, for the battle tab and its age label.
		a.DuelRecords.Add(new DuelRecord { Target = other.AccountID, Win = false, Type = 1, Time = System.DateTime.Now.AddHours(-3) });
		ServerFixture.Click(Hall + "Top/MyInfo/RankingInfoBtn");
		Assert.True(ServerFixture.Until(() => UIPvpRanking.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		const string Row = "UI/UIChild/UIPvpRanking/ScrollView/UIScrollView2ItemIndex:";
		// Rows are ordered by score: Rank2's 500 comes before Rank1's 400.
		Assert.Equal(new[] { "Lv.12 Rank2", "500", "Lv.12 Rank1" }, new[] { Label(Row + "0/main/Name"), Label(Row + "0/main/Point/Label"), Label(Row + "1/main/Name") });
		// Rank2 is given nation 2, so Rank1 leads the nation tab.
		ServerFixture.Click("UI/UIChild/UIPvpRanking/TabButton/NationlBtn");
		Assert.Equal("Lv.12 Rank1", Label(Row + "0/main/Name"));
		// The battle tab lists records; its only row is the loss to Rank2.
		ServerFixture.Click("UI/UIChild/UIPvpRanking/TabButton/BattleBtn");
		Assert.Equal("Lv.12 Rank2", Label(Row + "0/main/Name"));
		Assert.Equal(1, Managers.I.UserInfo.PvpRecordInfos.Count);
		Assert.False(Managers.I.UserInfo.PvpRecordInfos[0].IsWin);
		// The record's age: 3 of the hours' unit.
		Assert.StartsWith("[FF9600]Loss [B2B2B2](3", Label(Row + "0/main/Time"));
	}

	// No tickets left: the start button offers one for EtcData DuelBattleCountPrice gems.
	UIPopup StartWithoutTickets(string nick, int jalsanix, int bought)
	{
		// No tickets left, with bought as the count already purchased today.
		ToHall(nick, jalsanix, a => { a.DuelTickets = 0; a.DuelTicketsBought = bought; });
		ServerFixture.Click(Hall + "Top/Menu/AIRanking");
		ServerFixture.Click(Hall + "BottomBtn/StartBtn");
		// With no tickets, Start opens a popup instead of a duel.
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		return UIPopup.GetInst();
	}

	[Fact]
	public void DuelTicketIsBoughtWithGems()
	{
		// 30 Jalsanix and no purchases yet.
		StartWithoutTickets("Ticket1", 30, 0);
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => Label(Hall + "BottomBtn/StartBtn/Label") == "Start (1 left)"), "" + Engine.LastException);
		// 30 − 10 gives a price of 20 Jalsanix; one ticket held and one counted as bought.
		Assert.Equal(new[] { 10, 1, 1 }, new[] { f.Account("Ticket1").Jalsanix, f.Account("Ticket1").DuelTickets, f.Account("Ticket1").DuelTicketsBought });
		// The client's copy of the gems matches the server's after the purchase.
		Assert.Equal(10, Managers.I.UserInfo.Jalsanix);
	}

	[Fact]
	public void DuelTicketIsNotBoughtShortOfGemsOrPastTheDaysLimit()
	{
		// 10 Jalsanix is short of the 20 price.
		StartWithoutTickets("Ticket2", 10, 0);
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		// Short of gems the client asks nothing: it offers the gem shop instead, on a popup of its own.
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive() && Label("UI/UIChild/UIPopup/Label2") == "You do not have enough Jalsanix. Go to the shop?"));
		// Two seconds pass so that any late request would show; the popup stays and the account is
		// unchanged.
		Engine.Run(2f);
		Assert.True(UIPopup.GetActive());
		Assert.Equal(new[] { 10, 0 }, new[] { f.Account("Ticket2").Jalsanix, f.Account("Ticket2").DuelTicketsBought });
		// 100 Jalsanix is enough, but five are already bought today, so the day's limit refuses.
		UIPopup p = StartWithoutTickets("Ticket3", 100, 5);
		// The popup instance's own Label2 is read, not a scene path.
		Assert.Equal("No more tickets can be bought today.", p.transform.FindChild("Label2").GetComponent<UILabel>().text);
	}

	[Fact]
	public void LiveDuelPairsTwoPlayersRelaysChatAndEndsForBoth()
	{
		Account a = DuelistInHall("Live1");
		// The second connection logs in as Live2 and is disposed when the using block ends.
		using (OtherPlayer other = new OtherPlayer(f, "Live2"))
		{
			ThreeTeams(f.Account("Live2"));
			// The rival queues first, so the player's Start pairs at once instead of waiting.
			other.Send("startpvpmatch", other.AccountID, 0);
			ServerFixture.Click(Hall + "Top/Menu/RealRanking");
			ServerFixture.Click(Hall + "BottomBtn/StartBtn");
			Assert.True(ServerFixture.Until(() => UIPvpStart.GetActive()), "" + Engine.LastException);
			// The server has told the rival side that the duel started.
			Assert.NotNull(other.Last("startpvp"));
			Engine.Frame();
			Assert.Equal("Lv.12 Live2", Label("UI/UIChild/UIPvpStart/Ani/EnemyInfo/Level"));
			// Quick chat both ways.
			ServerFixture.Click("UI/UIChild/UIPvpStart/BottomBtn/Quick1Btn");
			// The rival's replies arrive off the engine's frames, so SpinWait polls for up to 5000
			// ms.
			Assert.True(SpinWait.SpinUntil(() => other.Last("pvpchatting_type") != null, 5000));
			// Quick1Btn sends quick chat type 0.
			Assert.Equal(0, (int)other.Last("pvpchatting_type")["Type"]);
			other.Emit("pvpchatting_type", other.AccountID, "Live2", 3);
			Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIPvpStart/RightTalk/Label") != null && Label("UI/UIChild/UIPvpStart/RightTalk/Label") == "Well played!"));
			// The other side (first to move) never moves: its turn runs out, the player wins.
			Assert.True(ServerFixture.Until(() => UIPvpResult.GetActive(), 300f), "" + Engine.LastException);
			Assert.True(SpinWait.SpinUntil(() => other.Last("endpvp") != null, 5000));
			// The rival's endpvp names the player as the winner.
			Assert.Equal(a.AccountID, (int)other.Last("endpvp")["EndInfo"]["WinAccountID"]);
			Assert.NotNull(other.Last("pvpturnsync"));
			// A live win takes the player's score from 0 to 30; the rival gains no win.
			Assert.Equal(new[] { 1, 30, 0 }, new[] { a.DuelWins, a.DuelScore, f.Account("Live2").DuelWins });
			// The result screen's chat both ways.
			ServerFixture.Type("UI/UIChild/UIPvpResult/Chat/ChatInput", "gg");
			ServerFixture.Click("UI/UIChild/UIPvpResult/Chat/ChatBtn");
			Assert.True(SpinWait.SpinUntil(() => other.Last("pvpchatting") != null, 5000));
			// The typed text reaches the rival unchanged as Msg.
			Assert.Equal("gg", (string)other.Last("pvpchatting")["Msg"]);
			other.Emit("pvpchatting", other.AccountID, "Live2", "again?");
			Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIPvpResult/Chat/RightTalk/Label") == "again?"));
			// Leaving the result: the other side is told.
			ServerFixture.Click("UI/UIChild/UIPvpResult/ExitBtn");
			Assert.True(SpinWait.SpinUntil(() => other.Last("leavepvproom") != null, 5000));
			// The leave notice carries the leaving player's account ID.
			Assert.Equal(a.AccountID, (int)other.Last("leavepvproom")["AccountID"]);
			Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		}
	}

	[Fact]
	public void LiveDuelSearchIsCancelledAndARivalsGiveUpIsAWin()
	{
		Account a = DuelistInHall("Live3");
		ServerFixture.Click(Hall + "Top/Menu/RealRanking");
		ServerFixture.Click(Hall + "BottomBtn/StartBtn");
		Assert.True(ServerFixture.Until(() => UIPvpWait.GetActive()), "" + Engine.LastException);
		// Alone in the search, the player is the queue's single entry.
		Assert.Single(f.Host.State.DuelQueue);
		ServerFixture.Click("UI/UIChild/UIPvpReady/CancelWaitBtn");
		Assert.True(ServerFixture.Until(() => !UIPvpWait.GetActive() && UIPvpBattle.GetActive()), "" + Engine.LastException);
		// Cancelling removes the entry, so the next search starts from an empty queue.
		Assert.Empty(f.Host.State.DuelQueue);
		// Searching again, paired with a rival that gives up.
		using (OtherPlayer other = new OtherPlayer(f, "Live4"))
		{
			ThreeTeams(f.Account("Live4"));
			// A frame after the cancel, before Start is clicked again.
			Engine.Frame();
			ServerFixture.Click(Hall + "BottomBtn/StartBtn");
			Assert.True(ServerFixture.Until(() => UIPvpWait.GetActive()), "" + Engine.LastException);
			// The rival queues after the player, so the waiting player is paired.
			other.Send("startpvpmatch", other.AccountID, 0);
			Assert.True(ServerFixture.Until(() => UIPvpStart.GetActive()), "" + Engine.LastException);
			// The rival gives up during the start screen, before any turn.
			other.Send("pvpgiveup", other.AccountID);
			Assert.True(ServerFixture.Until(() => UIPvpResult.GetActive()), "" + Engine.LastException);
			// The give-up counts as a finished duel for the rival, but with no win.
			Assert.Equal(new[] { 1, 1, 0 }, new[] { a.DuelWins, f.Account("Live4").DuelTotal, f.Account("Live4").DuelWins });
			ServerFixture.Click("UI/UIChild/UIPvpResult/ExitBtn");
			Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		}
	}

	[Fact]
	public void FriendlyDuelIsFoughtAgainstAFriendWithoutScore()
	{
		f.NewPlayerInVillage("Pal2", 12);
		ThreeTeams(f.Account("Pal2"));
		Account a = DuelistInHall("Pal1");
		// The friend is added on the server after login; the friend list reads it when it opens.
		a.Friends.Add(f.Account("Pal2").AccountID);
		ServerFixture.Click(Hall + "Top/Menu/NormalBattle");
		ServerFixture.Click(Hall + "BottomBtn/StartBtn");
		Assert.True(ServerFixture.Until(() => UIPvpFriendList.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		const string Row = "UI/UIChild/UIPvpFriendList/Top/ScrollView/Grid/0/";
		Assert.Equal("Lv.12 Pal2", Label(Row + "Name"));
		ServerFixture.Click(Row + "BattleBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName.StartsWith("pvp_") && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIPvpResult.GetActive(), 300f), "" + Engine.LastException);
		// A friendly duel changes neither the duel count nor the score.
		Assert.Equal(new[] { 0, 0 }, new[] { a.DuelTotal, a.DuelScore });
		ServerFixture.Click("UI/UIChild/UIPvpResult/ExitBtn");
		Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
	}

	[Fact]
	public void LiveDuelRivalIsChallengedToARematchThatItAccepts()
	{
		Account a = DuelistInHall("Again1");
		using (OtherPlayer other = new OtherPlayer(f, "Again2"))
		{
			ThreeTeams(f.Account("Again2"));
			other.Send("startpvpmatch", other.AccountID, 0);
			ServerFixture.Click(Hall + "Top/Menu/RealRanking");
			ServerFixture.Click(Hall + "BottomBtn/StartBtn");
			Assert.True(ServerFixture.Until(() => UIPvpStart.GetActive()), "" + Engine.LastException);
			other.Send("pvpgiveup", other.AccountID);
			Assert.True(ServerFixture.Until(() => UIPvpResult.GetActive()), "" + Engine.LastException);
			Engine.Frame();
			// The rematch button sends reqchallenge to the rival.
			ServerFixture.Click("UI/UIChild/UIPvpResult/RevengeBtn");
			Assert.True(SpinWait.SpinUntil(() => other.Last("reqchallenge") != null, 5000));
			Assert.Equal(a.AccountID, (int)other.Last("reqchallenge")["AccountID"]);
			// The rival accepts, which starts the second duel.
			other.Send("ackchallenge", other.AccountID);
			// The rematch: the last duel's state cleared (startpvp), the rival's deck in again.
			Assert.True(ServerFixture.Until(() => !Managers.I.Battle.EndPvp && Managers.I.UserInfo.OtherUserInfoData != null && UIPvpStart.GetActive()), "" + Engine.LastException);
			// Each side spent one ticket per duel: 5 − 2 = 3.
			Assert.Equal(new[] { 3, 3 }, new[] { a.DuelTickets, f.Account("Again2").DuelTickets });
			other.Send("pvpgiveup", other.AccountID);
			// The second give-up brings the player's wins to 2.
			Assert.True(ServerFixture.Until(() => a.DuelWins == 2 && UIPvpResult.GetActive()), a.DuelWins + " " + Engine.LastException);
			ServerFixture.Click("UI/UIChild/UIPvpResult/ExitBtn");
			Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		}
	}

	[Fact]
	public void LiveDuelTurnsArePlayedOnTheHudAndReplayedFromTheRival()
	{
		DuelistInHall("Turn1");
		using (OtherPlayer other = new OtherPlayer(f, "Turn2"))
		{
			ThreeTeams(f.Account("Turn2"));
			other.Send("startpvpmatch", other.AccountID, 0);
			ServerFixture.Click(Hall + "Top/Menu/RealRanking");
			ServerFixture.Click(Hall + "BottomBtn/StartBtn");
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName.StartsWith("pvp_") && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
			// The rival (first to move): its slot TWO hits the player's slot ONE for 9, its slot ONE passes (SendPvpAction's fields).
			Body mine = Managers.I.Mob.GetHero(EUtil.MobSlot.ONE);
			// One hit on target slot 1 for 9 damage, neither critical nor missed.
			JsonObject hit = new JsonObject { ["targetSlot"] = 1, ["Damage"] = new JsonArray(9), ["Cri"] = new JsonArray(false), ["Miss"] = new JsonArray(false) };
			// Sent in order: the attack first, then the pass that ends the rival's turn.
			foreach (EUtil.PvpActionType t in new[] { EUtil.PvpActionType.Attack, EUtil.PvpActionType.NextTurn })
			{
				other.Emit("pvpaction", new JsonObject
				{
					["attackerSlot"] = (int)t, ["actionType"] = (int)t, ["targetEnemy"] = true, ["attackBuffApply"] = false, ["addBuffApply"] = false, ["addBuffTargetEnemy"] = false,
					["syncHP"] = 100, ["syncMP"] = 0, ["targetSlotList"] = t == EUtil.PvpActionType.Attack ? new JsonArray(hit) : new JsonArray(), ["addBuffTargetSlotList"] = new JsonArray(),
				});
			}
			// Slot ONE's hero loses exactly the 9 damage from full HP.
			Assert.True(ServerFixture.Until(() => mine.Stat.HP == mine.Stat.MaxHP - 9, 30f), mine.Stat.HP + " " + Engine.LastException);
			// The player's turn: one hero of the team may act (MobManager.ReSettingHeroBattle); hero1btn is slot ONE, hero2btn TWO.
			Assert.True(ServerFixture.Until(() => Managers.I.Battle.IsHeroTurnCheck, 30f), "" + Engine.LastException);
			// MyOneOrder decides which of the two hero buttons is clicked.
			string hero = mine.MyOneOrder ? "hero2" : "hero1";
			ServerFixture.Click("UI/HUD/Battle/HeroBtns/" + hero + "/rotate/" + hero + "btn");
			ServerFixture.Click("UI/HUD/BattleSkill/skills/Attackbtn");
			// The player's action reaches the rival wrapped in actiondata.
			Assert.True(ServerFixture.Until(() => other.Last("pvpaction") != null && (int)other.Last("pvpaction")["actiondata"]["actionType"] == (int)EUtil.PvpActionType.Attack, 10f), "" + other.Last("pvpaction"));
			// The reported attacker slot matches the button clicked: hero1 is slot 1, hero2 is
			// slot 2.
			Assert.Equal(hero == "hero1" ? 1 : 2, (int)other.Last("pvpaction")["actiondata"]["attackerSlot"]);
		}
	}
}
