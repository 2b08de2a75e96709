/*
 * Start-of-game tests: a new player types a nickname on the profile screen and reaches the
 * Village, then boots again and goes from the title tap straight to the Village; the nickname
 * field's checks show their messages and enable or disable Next.
 */
using UnityEngine;
using Xunit;

// The start job, driven as the player drives it: loading, login, intro, profile, Village.
public class StartTests : IClassFixture<ServerFixture>
{
	const string Setting = ServerFixture.Setting;
	readonly ServerFixture f;
	public StartTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	// The Village with its menu on screen and the player's name in the top bar.
	static bool InVillage()
	{
		// It also needs the level-1 Hero1 name, so this check fits only the new-player test.
		return Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null
			&& Label("UI/TopInfos/Left/Profile/Name") == "Lv.1 Hero1";
	}

	[Fact]
	public void NewPlayerReachesTheVillageAndThenLogsStraightIn()
	{
		f.ToProfileScreen();
		PlayerStart.Execute("type " + Setting + "NickName/Input Hero1", System.Console.Out);
		ServerFixture.Click(Setting + "Bottom/NextBtn");
		Assert.True(ServerFixture.Until(InVillage), "" + Engine.LastException);
		Assert.Equal(4, Managers.I.UserInfo.Heros.Count);

		// After the reboot the title tap leads straight to the Village with no profile screen,
		// because the account already exists.
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(InVillage), "" + Engine.LastException);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void NicknameChecksShowTheirMessage()
	{
		f.ToProfileScreen();
		UIButton next = PlayerStart.Find(Setting + "Bottom/NextBtn").GetComponent<UIButton>();
		PlayerStart.Execute("type " + Setting + "NickName/Input admin", System.Console.Out);
		Assert.Equal(LangData.Get("Text_1226"), Label(Setting + "NickName/Error"));
		Assert.False(next.isEnabled);
		PlayerStart.Execute("type " + Setting + "NickName/Input abc", System.Console.Out);
		Assert.Equal(LangData.Get("Text_1162"), Label(Setting + "NickName/Error"));
		PlayerStart.Execute("type " + Setting + "NickName/Input Hero2", System.Console.Out);
		Assert.True(next.isEnabled);
		PlayerStart.Execute("type " + Setting + "NickName/Input", System.Console.Out);
		// Typing nothing disables Next and clears the error label.
		Assert.False(next.isEnabled);
		Assert.Equal(string.Empty, Label(Setting + "NickName/Error"));
	}
}
