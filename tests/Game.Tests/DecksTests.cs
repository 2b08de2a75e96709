using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Issue 15: decks and teams (DK1-DK5), driven from the Village's training button.
public class DecksTests : IClassFixture<ServerFixture>
{
	const string Deck = "UI/UIChild/UIDeckSetting/";
	readonly ServerFixture f;
	public DecksTests(ServerFixture f) { this.f = f; f0 = f; }

	static UIButton Button(string path) { return PlayerStart.Find(path).GetComponent<UIButton>(); }
	static Account Account(string nick) { return f0.Host.State.Accounts.Values.First(a => a.NickName == nick); }
	static ServerFixture f0;
	// The hero's card in the card list (named after its MobAccountID), clicked as the player does.
	static void ClickCard(int mobAccountID)
	{
		UIButton b = null;
		Assert.True(ServerFixture.Until(() => (b = UICardList.GetInst().GetComponentsInChildren<UIButton>().FirstOrDefault(x => x.name == mobAccountID.ToString())) != null), "" + Engine.LastException);
		Transform card = b.transform;
		ServerFixture.Click("UI/UIChild/UICardList/CardPanel/" + card.parent.parent.name + "/" + card.parent.name + "/" + card.name);
	}

	// A new player of level 3 (the training menu's level) on the deck screen.
	void ToDecks(string nick)
	{
		f.NewPlayerInVillage(nick, 3);
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()), "" + Engine.LastException);
	}

	[Fact]
	public void PickedBattleDeckIsKeptForTheNextStart()
	{
		ToDecks("Deck1");
		Assert.False(Button(Deck + "Deck1Btn").isEnabled);
		ServerFixture.Click(Deck + "Deck2Btn");
		Assert.Equal(new[] { false, true }, new[] { Button(Deck + "Deck2Btn").isEnabled, Button(Deck + "Deck1Btn").isEnabled });

		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
		ServerFixture.Click("UI/Village/btns/TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()));
		Assert.Equal(1, CFunc.GetOption().BattleDeck);
		Assert.False(Button(Deck + "Deck2Btn").isEnabled);
		Assert.True(Engine.ExceptionCount == 0, Engine.LastException + "");
	}

	[Fact]
	public void HeroMovedToAnotherTeamStaysThereForTheNextStart()
	{
		ToDecks("Deck2");
		int[] start = Account("Deck2").Decks[0][0].Slots.ToArray();
		ServerFixture.Click(Deck + "Team2/Team2Btn");
		Assert.True(ServerFixture.Until(() => UITeamSetting.GetActive() && UICardList.GetActive()), "" + Engine.LastException);
		// Out of team 1 (the card's EquipBtn), then into slot 0 of team 2.
		ClickCard(start[1]);
		Assert.True(ServerFixture.Until(() => UICardInfos.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
		ClickCard(start[1]);
		ServerFixture.Click("UI/UIChild/UICardInfos/EquipBtn");
		ServerFixture.Click("UI/UIChild/UITeamSetting/0");
		Assert.Equal("1 / 10", PlayerStart.Find("UI/UIChild/UITeamSetting/Cost").GetComponent<UILabel>().text);
		Assert.True(ServerFixture.Until(() => Account("Deck2").Decks[0][1].Slots[0] == start[1]));
		Assert.Equal(new[] { start[0], -1, start[2], start[3] }, Account("Deck2").Decks[0][0].Slots);
		Assert.Equal(start[1], Account("Deck2").Decks[0][1].Leader);

		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village"));
		UserManager.teamInfo team = Managers.I.UserInfo.GetTeamInfo(0, 1);
		Assert.Equal(new[] { start[1], start[1] }, new[] { team.mobAccountIndex0, team.leaderIndex });
		Assert.Equal(-1, Managers.I.UserInfo.GetTeamInfo(0, 0).mobAccountIndex1);
		Assert.True(Engine.ExceptionCount == 0, Engine.LastException + "");
	}
}
