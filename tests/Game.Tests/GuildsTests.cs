/*
 * Tests the guild screens from the Village against the GameServer's in-process state. Seed writes
 * other accounts' guilds straight into GameState under its lock, and AtGuildHome makes a new
 * level-40 player, optionally placing it in such a guild before opening the guild home. The local
 * Click, Type and Shows wait until the screen named in the path is active, then act or poll the
 * label. Expected texts come from LangData keys rather than literals where the game uses them. War
 * tests set the fixture's GuildWarState through War and put back -1 in finally, so a failure does
 * not leave a war running for the next test.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Guilds and the guild war's lobby, record and reward, driven through the Village's guild button.
public class GuildsTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Screen prefixes, each ending in a slash so child names append directly.
	/// </summary>
	const string Home = "UI/UIChild/UIGuild/", List = "UI/UIChild/UIGuildlist/", Info = "UI/UIChild/UIGuildInfo/", Popup = "UI/UIChild/UIPopup/",
		Data = "UI/UIChild/UIPopupDataList/", Mgr = "UI/UIChild/UIGuildMgr/";
	readonly ServerFixture f;
	public GuildsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	// The screen of a UI/UIChild/<Screen>/... path is up (looking into it before would make a blank one).
	static bool Up(string path)
	{
		// For "UI/UIChild/UIGuild/Top" the third segment is "UIGuild". The type of that exact name
		// is looked up in the game assembly, and its static parameterless GetActive is invoked. A
		// screen without such a type or method throws here.
		System.Reflection.MethodInfo active = typeof(UIGuild).Assembly.GetType(path.Split('/')[2]).GetMethod("GetActive");
		return (bool)active.Invoke(null, null);
	}
	// Runs frames until the label at path shows text.
	static void Shows(string path, string text)
	{
		// On timeout the message shows the label's current text, or "none" if its screen never
		// came up.
		Assert.True(ServerFixture.Until(() => Up(path) && Label(path) == text), path + ": " + (Up(path) ? Label(path) : "none") + " " + Engine.LastException);
	}
	static void Click(string path)
	{
		Assert.True(ServerFixture.Until(() => Up(path)), path + " " + Engine.LastException);
		// The false predicate is never met, so this just runs about 0.1 s of game time before
		// clicking; its result is ignored.
		ServerFixture.Until(() => false, 0.1f);
		ServerFixture.Click(path);
	}
	static void Type(string path, string text)
	{
		Assert.True(ServerFixture.Until(() => Up(path)), path + " " + Engine.LastException);
		ServerFixture.Type(path, text);
	}

	// Another account's guild in the GameServer's state, led by its first member.
	Guild Seed(string name, int joinType, params string[] members)
	{
		// GameState is locked while the guild and accounts are built, the same object the
		// fixture's Account lookup locks.
		GameState s = f.Host.State;
		lock (s)
		{
			// The post-increment gives each seeded guild a new index.
			Guild g = new Guild { State = s, Index = s.NextGuildIndex++, Name = name, JoinType = joinType };
			s.Guilds[g.Index] = g;
			foreach (string nick in members)
			{
				// The login name carries the guild index, so "Ann" seeded in guild 5 logs in as
				// "Ann5". The same nickname in several tests therefore gets separate accounts.
				Account a = s.Login(nick + g.Index);
				a.NickName = nick; a.UserLevel = 40; a.MasterIndex = 1;
				// The first member gets Guild.Leader; every later one gets grade 0.
				g.Add(a, g.Members.Count == 0 ? Guild.Leader : 0);
			}
			g.Master = g.Members[0];
			return g;
		}
	}
	/// <summary>
	/// Reads the server account of whoever the client is logged in as, so it is only valid after a
	/// player exists.
	/// </summary>
	Account Me { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	// A new level-40 player at the guild home, put into guild g with that grade first.
	void AtGuildHome(string nick, int gold = 0, Guild g = null, int grade = 0)
	{
		// The old game saves its PlayerPrefs (the device's UDID) again as it quits: drop them first for a new device.
		PlayerPrefs.DeleteAll();
		f.NewPlayerInVillage(nick, 40, gold);
		// Joining as Leader demotes the seeded master to 0 and moves Master to the new player, so
		// the guild keeps a single leader.
		if (g != null) { lock (f.Host.State) { g.Add(Me, grade); if (grade == Guild.Leader) { g.Grades[g.Master] = 0; g.Master = Me.AccountID; } } }
		ServerFixture.Click("UI/Village/btns/GuildBtn");
		Assert.True(ServerFixture.Until(() => UIGuild.GetActive()), "" + Engine.LastException);
	}

	[Fact]
	public void GuildHomeOfAPlayerWithoutGuildBrowsesTheGuilds()
	{
		Guild g = Seed("Wolves", 1, "Ann");
		AtGuildHome("Solo");
		// A player with no guild sees Text_269 in place of a guild name.
		Shows(Home + "Top/info0/myguild", LangData.Get("Text_269"));
		Click(Home + "Bottom/Btn");
		Shows(List + "pPanel/" + g.Index + "/name", "Wolves");
		// The count reads members over the cap, here one seeded member.
		Assert.Equal("1/30", Label(List + "pPanel/" + g.Index + "/count"));
	}

	[Fact]
	public void CreatingAGuildChecksTheNameAndPaysItsCost()
	{
		Seed("Taken", 0, "Ann");
		AtGuildHome("Maker", 50000);
		Click(Home + "Bottom/Btn");
		Click(List + "Top/CreateBtn");
		Type(List + "Top/CreateTop/NameInput", "Taken");
		Click(List + "Top/CreateTop/CheckBtn");
		// A taken name answers Text_367 and a free one Text_366; creating then shows Text_368.
		Shows(Popup + "Label2", LangData.Get("Text_367"));
		Click(Popup + "decide");
		Type(List + "Top/CreateTop/NameInput", "Alpha");
		Click(List + "Top/CreateTop/CheckBtn");
		Shows(Popup + "Label2", LangData.Get("Text_366"));
		Click(Popup + "decide");
		Click(List + "Bottom/CreateBottom/CreateBtn");
		Shows(Popup + "Label2", LangData.Get("Text_368"));
		Click(Popup + "decide");
		Shows(Home + "Top/guildinfo/name", "Alpha");
		// Starting from 50000 gold, the guild cost 10000.
		Assert.Equal(40000, Me.Gold);
		// The creator is graded Leader in the new guild.
		Assert.Equal(Guild.Leader, f.Host.State.Guilds[Me.GuildIndex].Grades[Me.AccountID]);
	}

	// From the guild list to a guild's page through the search box.
	void Find(string name, int index)
	{
		Type(List + "Top/JoinTop/NickInput", name);
		Click(List + "Top/JoinTop/sBtn");
		// List rows are named after the guild's index.
		Click(List + "pPanel/" + index);
		Shows(Info + "Top/Info/name", name);
	}

	[Fact]
	public void SearchingFindsAGuildToViewAndJoin()
	{
		Guild g = Seed("Wolves", 1, "Ann");
		AtGuildHome("Joiner");
		Click(Home + "Bottom/Btn");
		Type(List + "Top/JoinTop/NickInput", "Bears");
		Click(List + "Top/JoinTop/sBtn");
		// A search with no match leaves the result list empty and clears the input box.
		Assert.True(ServerFixture.Until(() => Managers.I.Guild.SearchGuilds.Count == 0 && PlayerStart.Find(List + "Top/JoinTop/NickInput").GetComponent<UIInput>().value == ""));
		Find("Wolves", g.Index);
		// Member rows are named after account IDs and show level and nickname.
		Assert.Equal("Lv.40 Ann", Label(Info + "pPanel/" + g.Members[0] + "/name"));
		// JoinType 1 lets the player in at once after confirming; the member list then ends with
		// the joiner.
		Click(Info + "Top/gBtn");
		Shows(Popup + "Label2", LangData.Get("Text_331"));
		Click(Popup + "yes");
		Click(Popup + "decide");
		Shows(Home + "Top/guildinfo/name", "Wolves");
		Assert.Equal(new[] { g.Members[0], Me.AccountID }, g.Members);
	}

	[Fact]
	public void AskingToJoinWaitsForTheLeader()
	{
		Guild asks = Seed("Owls", 0, "Ann");
		AtGuildHome("Asker");
		Click(Home + "Bottom/Btn");
		Find("Owls", asks.Index);
		Click(Info + "Top/gBtn");
		Click(Popup + "yes");
		// Under JoinType 0 the request waits as an applicant entry, and the account stays
		// guildless (-1).
		Assert.True(ServerFixture.Until(() => asks.Applicants.ContainsKey(Me.AccountID)));
		Assert.Equal(-1, Me.GuildIndex);
	}

	[Fact]
	public void AClosedGuildRefusesWithoutAsking()
	{
		Guild closed = Seed("Crows", 2, "Bo");
		AtGuildHome("Refused");
		Click(Home + "Bottom/Btn");
		Find("Crows", closed.Index);
		Click(Info + "Top/gBtn");
		// JoinType 2 refuses with Text_328 and never asks for confirmation.
		Shows(Popup + "Label2", LangData.Get("Text_328"));
	}

	// The own guild's page from its home.
	void MyGuildPage(string name)
	{
		Click(Home + "Top/guildMgrBtn");
		Shows(Info + "Top/Info/name", name);
	}

	[Fact]
	public void ALeaderHandsTheGuildOverBeforeLeaving()
	{
		Guild g = Seed("Foxes", 0, "Ann");
		int ann = g.Members[0];
		AtGuildHome("Boss", 0, g, Guild.Leader);
		MyGuildPage("Foxes");
		// A leader pressing leave is first asked (Text_334) to hand the guild over, picking the
		// heir from the data list.
		Click(Info + "Top/gBtn");
		Shows(Popup + "Label2", LangData.Get("Text_334"));
		Click(Popup + "yes");
		Click(Data + "pPanel/" + ann);
		Click(Data + "decide");
		Shows(Popup + "Label2", LangData.Get("Text_1343"));
		// Master has already moved to Ann when Text_1343 shows.
		Assert.Equal(ann, g.Master);
		Click(Popup + "decide");
		// Now an ordinary member, the same button leaves the guild (Text_335, then Text_1336).
		Click(Info + "Top/gBtn");
		Shows(Popup + "Label2", LangData.Get("Text_335"));
		Click(Popup + "yes");
		Shows(Popup + "Label2", LangData.Get("Text_1336"));
		Click(Popup + "decide");
		Shows(Home + "Top/info0/myguild", LangData.Get("Text_269"));
		Assert.Equal(new[] { ann }, g.Members);
	}

	[Fact]
	public void TheLeaderPromotesDemotesAndKicks()
	{
		Guild g = Seed("Hawks", 0, "Ann", "Cid");
		int ann = g.Members[0], cid = g.Members[1];
		AtGuildHome("Chief", 0, g, Guild.Leader);
		MyGuildPage("Hawks");
		// Clicking a member's row opens its action buttons, UpBtn, DownBtn and KickBtn.
		Click(Info + "pPanel/" + cid);
		Click(Info + "pPanel/" + cid + "/UpBtn");
		Click(Popup + "yes");
		// Promotion sets grade 1, shown as Text_316; demotion puts it back to 0.
		Assert.True(ServerFixture.Until(() => g.Grades[cid] == 1));
		Shows(Info + "pPanel/" + cid + "/position", LangData.Get("Text_316"));
		Click(Info + "pPanel/" + cid);
		Click(Info + "pPanel/" + cid + "/DownBtn");
		Click(Popup + "yes");
		Assert.True(ServerFixture.Until(() => g.Grades[cid] == 0));
		Click(Info + "pPanel/" + ann);
		Click(Info + "pPanel/" + ann + "/KickBtn");
		Click(Popup + "yes");
		Shows(Info + "Top/Info/userCnt", "2/30");
		// The kicked member leaves the list and its account's GuildIndex is reset to -1.
		Assert.Equal(new[] { cid, Me.AccountID }, g.Members);
		Assert.Equal(-1, f.Host.State.Accounts[ann].GuildIndex);
	}

	[Fact]
	public void TheLeaderTakesInAnApplicantAndChangesTheJoinRule()
	{
		Guild g = Seed("Lynx", 0, "Ann");
		Account dan = f.Host.State.Login("Dan");
		dan.NickName = "Dan"; dan.UserLevel = 40;
		// Dan gets an applicant entry without asking through the client; the stored text is only
		// shown as the request's value.
		g.Applicants[dan.AccountID] = "today";
		AtGuildHome("Head", 0, g, Guild.Leader);
		MyGuildPage("Lynx");
		Click(Info + "Top/MgrBtn");
		Click(Mgr + "JoinListBtn");
		Shows(Data + "pPanel/" + dan.AccountID + "/name", "Lv.40 Dan");
		Click(Data + "pPanel/" + dan.AccountID);
		Click(Data + "yes");
		Click(Popup + "decide");
		Shows(Popup + "Label2", LangData.Get("Text_JoinAnswered"));
		// Accepting puts Dan in the guild before the answer's popup is closed.
		Assert.Equal(g.Index, dan.GuildIndex);
		Click(Popup + "decide");
		Click(Data + "closeBtn");
		// joinRightBtn switches the join rule, shown as Text_372, and SaveBtn sends it with the
		// note.
		Click(Mgr + "joinRightBtn");
		Shows(Mgr + "JoinType", LangData.Get("Text_372"));
		Type(Mgr + "Note", "Night hunters");
		Click(Mgr + "SaveBtn");
		Assert.True(ServerFixture.Until(() => g.JoinType == 1 && g.Note == "Night hunters"), "" + Engine.LastException);
	}

	[Fact]
	public void TheLeagueRankingShowsEachLeaguesGuildsBestFirst()
	{
		Guild low = Seed("Pawns", 0, "Ann"), high = Seed("Kings", 0, "Bo"), other = Seed("Dukes", 0, "Cy");
		// Kings gets the only nonzero WarScore; Dukes is moved to league 2, out of the default
		// list.
		high.WarScore = 50; other.League = 2;
		AtGuildHome("Ranker");
		Click(Home + "Top/info1");
		const string Rank = "UI/UIChild/UIGuildRankingList/";
		Shows(Rank + "pPanel/" + high.Index + "/name", "Kings");
		System.Collections.Generic.List<string> names = Managers.I.Guild.RankingGuilds.Select(g => g.Name).ToList();
		Assert.True(names.IndexOf("Kings") == 0 && names.Contains("Pawns") && !names.Contains("Dukes"), string.Join(",", names));
		Click(Rank + "Top/Top3/2Btn");
		// The 2Btn tab switches the list to league 2, where Dukes is alone.
		Assert.True(ServerFixture.Until(() => Managers.I.Guild.RankingGuilds.Select(g => g.Name).SequenceEqual(new[] { "Dukes" })));
	}

	// The war of the day in phase state (TimeEventManager.DailyTimeStateType) between guilds a and b.
	void War(Guild a, Guild b, int state)
	{
		// Reset clears earlier pairings; each guild is then paired with the other in both
		// directions. These tests use state 0 for play time and 3 for reward time.
		f.Host.State.War.Reset();
		f.Host.State.War.Pairs[a.Index] = b.Index;
		f.Host.State.War.Pairs[b.Index] = a.Index;
		f.Settings.GuildWarState = state;
	}

	[Fact]
	public void AtWarTheGuildEntersTheLobbyFacingItsEnemyAndTheDebugButtonResetsTheWar()
	{
		Guild mine = Seed("Reds", 0, "Ann"), enemy = Seed("Blues", 0, "Bo", "Cy");
		War(mine, enemy, 0);
		try
		{
			// Joins as grade 1, not leader.
			AtGuildHome("Warrior", 0, mine, 1);
			Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.PlayTime));
			Click(Home + "Bottom/Btn");
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "LobbyGuildBattle" && UIGuildBattle.GetActive()), "" + Engine.LastException);
			Shows("UI/UIChild/UIGuildBattle/scoreBoard/EnemyGuild/Name", "Blues");
			Click("UI/UIChild/UIGuildBattle/scoreBoard/EnemyGuild");
			Click("UI/UIChild/UIGuildBattleInfo/EnemyGuildTab");
			// Grid rows are zero-based, so row 1 is the second enemy member, Cy, with no attacks
			// or defenses yet.
			Shows("UI/UIChild/UIGuildBattleInfo/ScrollView/Grid/1/Label", "Lv.40 Cy  Attack 0/0  Defense 0/0");
			Click("UI/UIChild/UIGuildBattleInfo/CloseBtn");
			// The debug Reset button empties the war's pairings on the server.
			Click("UI/UIChild/UIGuildBattle/Reset");
			Assert.True(ServerFixture.Until(() => f.Host.State.War.Pairs.Count == 0));
		}
		finally { f.Settings.GuildWarState = -1; }
	}

	[Fact]
	public void TheRewardIsTakenOnceAndSettlesTheRoundIntoTheSeasonRecord()
	{
		Guild mine = Seed("Golds", 0, "Ann"), enemy = Seed("Irons", 0, "Bo");
		War(mine, enemy, 3);
		try
		{
			AtGuildHome("Victor", 0, mine, 1);
			// One attack win is written on the player's war record before the reward is asked for.
			f.Host.State.War.Of(Me.AccountID).WinAttack = 1;
			Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.RewardTime));
			Click(Home + "Bottom/Btn");
			Shows("UI/UIChild/UIGuildBattleReward/Gold", "1000");
			Assert.Equal("1 / 0 / 0", Label("UI/UIChild/UIGuildBattleReward/Score"));
			// The 1000 gold is already on the server account while the reward screen shows.
			Assert.Equal(1000, Me.Gold);
			Click("UI/UIChild/UIGuildBattleReward/OkBtn");
			Click(Home + "Bottom/Btn");
			// A second claim is refused with error 5008.
			Shows(Popup + "Label2", LangData.GetError("5008"));
			Click(Popup + "decide");
			Click(Home + "Top/leagueInfoBtn");
			Assert.True(ServerFixture.Until(() => UIGuildRecord.GetActive()), "" + Engine.LastException);
			// Single also checks that the season record holds exactly this one round.
			GuildManager.GuildRecordInfo rec = Managers.I.Guild.GuildRecord.Single();
			Assert.Equal(new object[] { "Golds", "Irons", 1, 0, mine.Index }, new object[] { rec.GuildNameA, rec.GuildNameB, rec.ScoreA, rec.ScoreB, rec.WinGuildIndex });
			Assert.Equal(1, mine.WarWin);
		}
		finally { f.Settings.GuildWarState = -1; }
	}

	// A member at war (play phase) whose attack on the enemy's first member was cut off, at the war lobby's resume prompt.
	Account CutOffAttack(string nick)
	{
		// The guild names carry nick, so each call seeds its own pair of guilds.
		Guild mine = Seed("Ants" + nick, 0, "Ann"), enemy = Seed("Bees" + nick, 0, "Bo");
		Account bo = f.Host.State.Accounts[enemy.Members[0]];
		for (int t = 0; t < 3; t++)
		{
			// Three new heroes, one per team of Bo's deck 1 and each its team's leader, so he has
			// a defense to fight. NextMobAccountID keeps their IDs unique.
			Hero h = new Hero { MobAccountID = f.Host.State.NextMobAccountID++, MobIndex = 101 };
			bo.Heroes.Add(h);
			bo.Decks[0][t].Slots[0] = bo.Decks[0][t].Leader = h.MobAccountID;
		}
		War(mine, enemy, 0);
		AtGuildHome(nick, 0, mine, 1);
		GuildWar.Fighter w = f.Host.State.War.Of(Me.AccountID);
		// A target with one attack begun and none ended is what the lobby shows as the Reconnect
		// prompt.
		w.Target = bo.AccountID; w.Attacks = 1;
		Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.PlayTime));
		Click(Home + "Bottom/Btn");
		Assert.True(ServerFixture.Until(() => UIGuildBattle.GetActive() && UIGuildBattle.GetInst().CurrentUIState == UIGuildBattle.BattleUIState.Reconnect), "" + Engine.LastException);
		return bo;
	}

	[Fact]
	public void TouchingAnEnemyFigureOpensItsPanelWhoseAttackStartsTheBattle()
	{
		Guild mine = Seed("Oaks", 0, "Ann"), enemy = Seed("Elms", 0, "Bo");
		Account bo = f.Host.State.Accounts[enemy.Members[0]];
		for (int t = 0; t < 3; t++)
		{
			Hero h = new Hero { MobAccountID = f.Host.State.NextMobAccountID++, MobIndex = 101 };
			bo.Heroes.Add(h);
			bo.Decks[0][t].Slots[0] = bo.Decks[0][t].Leader = h.MobAccountID;
		}
		War(mine, enemy, 0);
		try
		{
			AtGuildHome("Toucher", 0, mine, 1);
			// A hero in each team of deck 0, which the client reads at its next login.
			for (int t = 0; t < 3; t++) Me.Decks[0][t].Slots[0] = Me.Decks[0][t].Leader = Me.Heroes[t].MobAccountID;
			// Boot relaunches the client so it reloads the decks written above.
			f.Boot();
			Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
			ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
			Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/Village/btns/GuildBtn") != null));
			// The Village is settled once the login's event banner shows.
			Assert.True(ServerFixture.Until(() => UIBanner.GetActive()));
			ServerFixture.Click("UI/Village/btns/GuildBtn");
			Assert.True(ServerFixture.Until(() => UIGuild.GetActive()), "" + Engine.LastException);
			Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.PlayTime));
			Click(Home + "Bottom/Btn");
			// Waits until the figures are placed under Point0 before touching one.
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "LobbyGuildBattle" && UIGuildBattle.GetActive() && GameObject.Find("HNode/Point0").GetComponentsInChildren<Player>().Length > 0), "" + Engine.LastException);
			// The enemy's figure under Point0 opens its PlayerInfo panel when clicked.
			ServerFixture.Click("HNode/Point0/master_1");
			Assert.Equal(UIGuildBattle.BattleUIState.PlayerInfo, UIGuildBattle.GetInst().CurrentUIState);
			Click("UI/UIChild/UIGuildBattle/playerInfo/StartGameBtn");
			Click(Popup + "yes");
			// Loading the battle scene may take up to 60 s of game time.
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName.StartsWith("pvp_0") && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), Application.loadedLevelName + " " + CFunc.eGameMode + " " + Engine.LastException);
			Assert.Equal(EUtil.BattleType.GuildBattle, Managers.I.Battle.MainBattleType);
			Assert.Equal("Bo", Managers.I.UserInfo.OtherUserInfoData.nickname);
			// Auto play is turned on if it is off, so the battle can end without input within 300
			// s.
			if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
			Assert.True(ServerFixture.Until(() => UIBattleResult.GetActive(), 300f), "" + Engine.LastException);
			GuildWar.Fighter me = f.Host.State.War.Of(Me.AccountID);
			// Exactly one attack ended, won or lost, and the target was cleared to -1.
			Assert.Equal(new[] { 1, -1 }, new[] { me.WinAttack + me.LoseAttack, me.Target });
			// The war keeps one state entry naming Bo as the defender.
			Assert.Equal("Bo", (string)f.Host.State.War.States.Single()["DefenseNickName"]);
			Click("UI/UIChild/UIBattleResult/OkBtn");
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village"), "" + Engine.LastException);
		}
		finally { f.Settings.GuildWarState = -1; }
	}

	[Fact]
	public void AnEnemysPanelShowsTheTargetAndResultOfItsEndedAttack()
	{
		Guild mine = Seed("Firs", 0, "Ann"), enemy = Seed("Yews", 0, "Cy");
		// A second client logged in as Bo; using disposes it at the end.
		using (OtherPlayer bo = new OtherPlayer(f, "Bo"))
		{
			// Bo joins the enemy guild under the state lock.
			lock (f.Host.State) { enemy.Add(f.Host.State.Accounts[bo.AccountID], 0); f.Host.State.Accounts[bo.AccountID].MasterIndex = 1; }
			War(mine, enemy, 0);
			try
			{
				// Bo attacks Ann and loses; he has been attacked once too (so he is no longer hidden).
				bo.Send("startattackguild", bo.AccountID, enemy.Index, mine.Members[0], mine.Index);
				bo.Send("endattackguild", bo.AccountID, enemy.Index, mine.Members[0], mine.Index, 1);
				f.Host.State.War.Of(bo.AccountID).WinDefense = 1;
				AtGuildHome("Spotter", 0, mine, 1);
				Assert.True(ServerFixture.Until(() => Managers.I.TimeEvent.GetStateEvent(TimeEventManager.DailyEventCategory.GuildBattle) == TimeEventManager.DailyTimeStateType.PlayTime));
				Click(Home + "Bottom/Btn");
				Assert.True(ServerFixture.Until(() => UIGuildBattle.GetActive() && GameObject.Find("HNode/Point1").GetComponentsInChildren<Player>().Length > 0), "" + Engine.LastException);
				ServerFixture.Click("HNode/Point1/master_1");
				// The line names the target and the result, with its colour tag.
				Shows("UI/UIChild/UIGuildBattle/playerInfo/AttackCount1", "Attack 1: Ann [FFFF00]Loss");
			}
			finally { f.Settings.GuildWarState = -1; }
		}
	}

	[Fact]
	public void AnAttackCutOffIsResumedOnTheBattleField()
	{
		try
		{
			CutOffAttack("Resumer");
			// ReBattleBtn takes the cut-off attack back into a battle against the same defender.
			Click("UI/UIChild/UIGuildBattle/reconnect/ReBattleBtn");
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName.StartsWith("pvp_0")), "" + Engine.LastException);
			Assert.Equal(EUtil.BattleType.GuildBattle, Managers.I.Battle.MainBattleType);
			Assert.Equal("Bo", Managers.I.UserInfo.OtherUserInfoData.nickname);
		}
		finally { f.Settings.GuildWarState = -1; }
	}

	[Fact]
	public void GivingUpAnAttackCutOffLosesIt()
	{
		try
		{
			Account bo = CutOffAttack("Quitter");
			// Giving up and confirming counts a defense win for Bo and a lost attack for the
			// player, whose target clears to -1.
			Click("UI/UIChild/UIGuildBattle/reconnect/EndBattleBtn");
			Click(Popup + "yes");
			Assert.True(ServerFixture.Until(() => f.Host.State.War.Of(bo.AccountID).WinDefense == 1));
			Assert.Equal(new[] { 1, -1 }, new[] { f.Host.State.War.Of(Me.AccountID).LoseAttack, f.Host.State.War.Of(Me.AccountID).Target });
			Assert.Equal("Bo", (string)f.Host.State.War.States.Single()["DefenseNickName"]);
		}
		finally { f.Settings.GuildWarState = -1; }
	}
}
