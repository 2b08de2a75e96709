/*
 * Tests the deck-setting screen the way a player uses it. Each test makes a new player through the
 * shared ServerFixture, opens the deck screen from the Village's training button and clicks UI
 * paths. It then checks both the client's widgets and the GameServer's Account record. Server
 * records are read inside ServerFixture.Until loops, because the server's copy changes some frames
 * after the click. Persistence is checked across ReturnToVillage, which relaunches the client with
 * its PlayerPrefs kept, so anything seen afterwards has come back through a fresh login.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Decks and teams, driven from the Village's training button.
public class DecksTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Ends in a slash so child names can be appended directly, e.g. Deck + "Deck2Btn".
	/// </summary>
	const string Deck = "UI/UIChild/UIDeckSetting/";
	readonly ServerFixture f;
	/// <summary>
	/// The constructor also stores the fixture in the static f0, which the tests use to read server
	/// accounts.
	/// </summary>
	public DecksTests(ServerFixture f) { this.f = f; f0 = f; }

	/// <summary>
	/// A path that finds nothing makes GetComponent throw rather than fail an assert.
	/// </summary>
	static UIButton Button(string path) { return PlayerStart.Find(path).GetComponent<UIButton>(); }
	static ServerFixture f0;
	// The hero's card in the card list (named after its MobAccountID), clicked as the player does.
	static void ClickCard(int mobAccountID)
	{
		UIButton b = null;
		// Assigning b inside the predicate keeps the button found on the frame the wait ends; on
		// timeout the message carries the engine's last exception.
		Assert.True(ServerFixture.Until(() => (b = UICardList.GetInst().GetComponentsInChildren<UIButton>().FirstOrDefault(x => x.name == mobAccountID.ToString())) != null), "" + Engine.LastException);
		Transform card = b.transform;
		// Click needs a full scene path, so it is rebuilt from the card's parent and grandparent
		// names. This only matches when the grandparent sits directly under CardPanel.
		ServerFixture.Click("UI/UIChild/UICardList/CardPanel/" + card.parent.parent.name + "/" + card.parent.name + "/" + card.name);
	}

	// A new player of level 3 (the training menu's level) on the deck screen.
	void ToDecks(string nick)
	{
		f.NewPlayerInVillage(nick, 3);
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		// The deck screen opens some frames after the click, so the test waits for it before
		// touching its buttons.
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()), "" + Engine.LastException);
	}

	[Fact]
	public void PickedBattleDeckIsKeptForTheNextStart()
	{
		ToDecks("Deck1");
		// The tab of the deck currently chosen for battle is the disabled one, so a new player
		// starts on deck 1.
		Assert.False(Button(Deck + "Deck1Btn").isEnabled);
		ServerFixture.Click(Deck + "Deck2Btn");
		// After the click the two tabs swap: Deck2Btn disabled, Deck1Btn enabled again.
		Assert.Equal(new[] { false, true }, new[] { Button(Deck + "Deck2Btn").isEnabled, Button(Deck + "Deck1Btn").isEnabled });

		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()));
		// BattleDeck is zero-based: the second deck reads 1.
		Assert.Equal(1, CFunc.GetOption().BattleDeck);
		Assert.False(Button(Deck + "Deck2Btn").isEnabled);
		Assert.True(Engine.ExceptionCount == 0, Engine.LastException + "");
	}

	[Fact]
	public void HeroMovedToAnotherTeamStaysThereForTheNextStart()
	{
		ToDecks("Deck2");
		// ToArray copies the slots, so later server writes do not change start. Decks[deck][team]
		// indexing: [0][0] is deck 1, team 1.
		int[] start = f0.Account("Deck2").Decks[0][0].Slots.ToArray();
		ServerFixture.Click(Deck + "Team2/Team2Btn");
		Assert.True(ServerFixture.Until(() => UITeamSetting.GetActive() && UICardList.GetActive()), "" + Engine.LastException);
		// Out of team 1 (the card's EquipBtn), then into slot 0 of team 2.
		ClickCard(start[1]);
		// The first click on a card opens its info panel, whose EquipBtn takes the hero out of
		// team 1. The second click and EquipBtn then arm it for the slot clicked next.
		Assert.True(ServerFixture.Until(() => UICardInfos.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
		ClickCard(start[1]);
		ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
		ServerFixture.Click("UI/UIChild/UITeamSetting/0");
		// The cost label expected once the hero sits in team 2.
		Assert.Equal("1 / 10", PlayerStart.Find("UI/UIChild/UITeamSetting/Cost").GetComponent<UILabel>().text);
		Assert.True(ServerFixture.Until(() => f0.Account("Deck2").Decks[0][1].Slots[0] == start[1]));
		// Only the moved hero's slot empties to -1; the other three keep their places.
		Assert.Equal(new[] { start[0], -1, start[2], start[3] }, f0.Account("Deck2").Decks[0][0].Slots);
		// With the hero alone in team 2, it is also that team's leader.
		Assert.Equal(start[1], f0.Account("Deck2").Decks[0][1].Leader);

		f.ReturnToVillage();
		// After the relaunch the client's own UserManager copy is checked, not just the server's:
		// GetTeamInfo(0, 1) is deck 1, team 2.
		UserManager.teamInfo team = Managers.I.UserInfo.GetTeamInfo(0, 1);
		Assert.Equal(new[] { start[1], start[1] }, new[] { team.mobAccountIndex0, team.leaderIndex });
		Assert.Equal(-1, Managers.I.UserInfo.GetTeamInfo(0, 0).mobAccountIndex1);
		// The leader of team 1 chosen on its screen (LeaderBtn, then the hero's slot).
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		ServerFixture.Click(Deck + "Team1/Team1Btn");
		ServerFixture.Click("UI/UIChild/UITeamSetting/LeaderBtn");
		// With LeaderBtn armed, clicking slot 2 makes that slot's hero the leader instead of
		// opening its card.
		ServerFixture.Click("UI/UIChild/UITeamSetting/2");
		Assert.True(PlayerStart.Find("UI/UIChild/UITeamSetting/2/3Slot/main/LeaderBg").activeSelf);
		Assert.True(ServerFixture.Until(() => f0.Account("Deck2").Decks[0][0].Leader == start[2]));
		Assert.True(Engine.ExceptionCount == 0, Engine.LastException + "");
	}

	[Fact]
	public void SwappedTeamsChangePlaces()
	{
		ToDecks("Deck4");
		int[] start = f0.Account("Deck4").Decks[0][0].Slots.ToArray();
		// DeckChangeBtn opens the swap choices; Change1TeamBtn moves team 1 into team 2's place.
		ServerFixture.Click(Deck + "BottomButton/DeckChangeBtn");
		ServerFixture.Click(Deck + "changeDeck/Change1TeamBtn");
		Assert.True(PlayerStart.Find(Deck + "Team2/UICardItem0").activeSelf);
		Assert.False(PlayerStart.Find(Deck + "Team1/UICardItem0").activeSelf);
		// Team 2 now holds the old team 1 in the same slot order, and team 1 is left empty.
		Assert.True(ServerFixture.Until(() => f0.Account("Deck4").Decks[0][1].Slots.SequenceEqual(start)));
		Assert.True(f0.Account("Deck4").Decks[0][0].IsEmpty());
	}

	[Fact]
	public void AutoDeckFillsTheFirstTeamOfAnEmptyDeck()
	{
		ToDecks("Deck5");
		int[] start = f0.Account("Deck5").Decks[0][0].Slots.ToArray();
		// Deck 2 starts with no heroes, hence the 0 cost.
		ServerFixture.Click(Deck + "Deck2Btn");
		Assert.Equal("0 / 10", PlayerStart.Find(Deck + "Team1/Cost/Cost").GetComponent<UILabel>().text);
		ServerFixture.Click(Deck + "BottomButton/DeckAutoBtn");
		Assert.Equal("4 / 10", PlayerStart.Find(Deck + "Team1/Cost/Cost").GetComponent<UILabel>().text);
		Assert.True(ServerFixture.Until(() => !f0.Account("Deck5").Decks[1][0].IsEmpty()));
		// The auto deck may order the heroes differently, so both sides are sorted. It must use
		// the same four heroes that deck 1's first team holds.
		Assert.Equal(start.OrderBy(i => i), f0.Account("Deck5").Decks[1][0].Slots.OrderBy(i => i));
		// The auto deck's leader is whoever lands in slot 0.
		Assert.Equal(f0.Account("Deck5").Decks[1][0].Slots[0], f0.Account("Deck5").Decks[1][0].Leader);
	}

	// The server refuses a team over the account's team cost, and taking out the last hero of a deck.
	[Fact]
	public void RefusedTeamChangesShowTheirMessage()
	{
		ToDecks("Deck6");
		int[] start = f0.Account("Deck6").Decks[0][0].Slots.ToArray();
		// The limit is lowered on the server's account directly; the relaunch below makes the
		// client log in again and see it.
		f0.Account("Deck6").TeamCost = 1;
		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		ServerFixture.Click(Deck + "Deck2Btn");
		ServerFixture.Click(Deck + "Team1/Team1Btn");
		// Places start[0] in slot 0, then start[1] in slot 1; with TeamCost 1 the second placement
		// is the one refused.
		for (int i = 0; i < 2; i++)
		{
			ClickCard(start[i]);
			ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
			ServerFixture.Click("UI/UIChild/UITeamSetting/" + i);
		}
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("The team's cost is over your team cost.", UIPopup.GetInst().transform.FindChild("Label2").GetComponent<UILabel>().text);
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Assert.False(UIPopup.GetActive());
		// Only the first hero stayed in deck 2's first team.
		Assert.Equal(new[] { start[0], -1, -1, -1 }, f0.Account("Deck6").Decks[1][0].Slots);

		// Clicking the occupied slot opens that hero's card, and EquipBtn asks to take out the
		// deck's only hero.
		ServerFixture.Click("UI/UIChild/UITeamSetting/0");
		ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("A deck must keep at least one hero.", UIPopup.GetInst().transform.FindChild("Label2").GetComponent<UILabel>().text);
		Assert.Equal(start[0], f0.Account("Deck6").Decks[1][0].Slots[0]);
	}

	// The duel hall's deck buttons pick the battle deck, as the deck screen's tabs do.
	[Fact]
	public void DuelHallPicksTheBattleDeck()
	{
		// The duel hall's button is used here at level 12.
		f.NewPlayerInVillage("Deck7", 12);
		ServerFixture.Click("UI/Village/btns/PvpBtn");
		Assert.True(ServerFixture.Until(() => UIPvpBattle.GetActive()), "" + Engine.LastException);
		const string Hall = "UI/UIChild/UIPvpBattle/Top/Deck/";
		// Its Start shows the battle deck: deck 1's button disabled.
		Assert.True(ServerFixture.Until(() => !Button(Hall + "1DeckBtn").isEnabled));
		ServerFixture.Click(Hall + "3DeckBtn");
		// Same zero-based rule: the third deck's button sets BattleDeck to 2.
		Assert.Equal(2, CFunc.GetOption().BattleDeck);
		Assert.Equal(new[] { true, false }, new[] { Button(Hall + "1DeckBtn").isEnabled, Button(Hall + "3DeckBtn").isEnabled });
		Assert.False(PlayerStart.Find("UI/UIChild/UIPvpBattle/Top/Deck/Deck/1Team").activeSelf);
	}
}
