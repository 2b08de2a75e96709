using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Guilds (GD1-GD11, RK2) and the guild war's lobby, record and reward, driven through the Village's guild button.
public class GuildsTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public GuildsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	// Runs frames until the label at path shows text.
	static void Shows(string path, string text)
	{
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(path) != null && Label(path) == text, 10), path + ": " + (PlayerStart.Find(path) == null ? "none" : Label(path)) + " " + Engine.LastException);
	}

	[Fact]
	public void GuildHomeOfAPlayerWithoutGuild()
	{
		f.NewPlayerInVillage("Solo", 40);
		ServerFixture.Click("UI/Village/btns/GuildBtn");
		Shows("UI/UIChild/UIGuild/Top/info0/myguild", LangData.Get("Text_269"));
	}
}
