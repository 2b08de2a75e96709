using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// Mail, friends and chat, driven as the player drives them; the other player is a second connection.
public class SocialTests : IClassFixture<ServerFixture>
{
	const string Box = "UI/UIChild/UIMailBox/";
	readonly ServerFixture f;
	public SocialTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	// Until the screen is up and started (its Start runs on the frame after it opens).
	static void Shown(System.Func<bool> active) { Assert.True(ServerFixture.Until(active), "" + Engine.LastException); Engine.Frame(); }
	Account Me { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	[Fact]
	public void MailboxShowsTheWelcomeLetterAndItsGoldIsTaken()
	{
		f.NewPlayerInVillage("Mailer", 4, 100);
		int errors = Engine.ExceptionCount;
		ServerFixture.Click("UI/Village/btns/MailBtn");
		Shown(UIMailBox.GetActive);
		ServerFixture.Click(Box + "Top/3");
		int index = Me.Mails[0].PostIndex;
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Box + "pPanel/" + index) != null));
		Assert.Equal("Welcome", Label(Box + "pPanel/" + index + "/desc"));
		ServerFixture.Click(Box + "pPanel/" + index + "/cbtn");
		Shown(UIMailNoticePopup.GetActive);
		ServerFixture.Click("UI/UIChild/UIMailNoticePopup/decide");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 600), "" + Engine.LastException);
		Assert.Equal(600, Me.Gold);
		Assert.True(Me.Mails[0].Got);
		Assert.True(errors == Engine.ExceptionCount, "" + Engine.LastException);
	}
}
