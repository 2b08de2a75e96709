using UnityEngine;
using Xunit;

// The ways in besides the guest (sign-in services, ID and password) and the forced update.
public class LoginTests : IClassFixture<ServerFixture>
{
	const string Login = "UI/UIChild/UITitleLogin/";
	readonly ServerFixture f;
	public LoginTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void SignInServicesFailAndTheGuestWayStaysOpen()
	{
		f.Fresh();
		f.BootToLogin();
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Login + "GoogleLoginBtn") != null));
		ServerFixture.Click(Login + "GoogleLoginBtn");
		Assert.True(PlayerStart.Find(Login + "GuestBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Login + "FBStartBtn");
		Assert.False(PlayerStart.Find(Login + "FBStartBtn").GetComponent<UIButton>().enabled);
		Assert.False(UILoading.GetActive());
		Assert.False(PlayerStart.Find(Login + "GameCenterBtn").activeSelf);
		ServerFixture.Click(Login + "GuestBtn");
		Assert.True(ServerFixture.Until(() => UIOpening.GetActive()));
	}

	void LogInWith(string id, string password)
	{
		f.BootToLogin();
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Login + "GuestBtn") != null));
		ServerFixture.Click(Login + "ShowInput");
		ServerFixture.Type(Login + "inputObject/InputID", id);
		ServerFixture.Type(Login + "inputObject/InputP", password);
		ServerFixture.Click(Login + "inputObject/StartBtn");
	}

	[Fact]
	public void IdLoginMakesTheAccountAndAWrongPasswordIsRefused()
	{
		f.Fresh();
		LogInWith("tester", "secret");
		Assert.True(ServerFixture.Until(() => UIOpening.GetActive()));
		Assert.Equal("secret", f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Password);

		LogInWith("tester", "guess");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("Wrong ID or password.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Assert.False(UIPopup.GetActive());
	}

	[Fact]
	public void AnOldBuildIsAskedToUpdate()
	{
		f.Fresh();
		f.Settings.MinVersion = int.Parse(NetUtil.buildVersionNum) + 1;
		try
		{
			f.Boot();
			Assert.True(ServerFixture.Until(() => UITitleLoading.GetInst() != null && UITitleLoading.GetInst().forceUpdateObj.activeSelf));
			Assert.False(UITitleLoading.GetInst().miniGameObj.activeSelf);
			Assert.False(ServerFixture.Until(() => UITitleLogin.GetActive(), 5f));
		}
		finally { f.Settings.MinVersion = 0; }
	}
}
