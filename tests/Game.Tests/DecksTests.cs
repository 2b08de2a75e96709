using UnityEngine;
using Xunit;

// Issue 15: decks and teams (DK1-DK5), driven from the Village's training button.
public class DecksTests : IClassFixture<ServerFixture>
{
	const string Deck = "UI/UIChild/UIDeckSetting/";
	readonly ServerFixture f;
	public DecksTests(ServerFixture f) { this.f = f; }

	static UIButton Button(string path) { return PlayerStart.Find(path).GetComponent<UIButton>(); }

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
}
