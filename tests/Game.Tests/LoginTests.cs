/*
 * Drives the game client through its title and login screens against a shared ServerFixture,
 * clicking UI object paths and polling with ServerFixture.Until until a screen shows or a time
 * limit passes. Most tests first reset with f.Fresh() or create a player with
 * f.NewPlayerInVillage, then boot. Each test checks both what the screens show and what the
 * fixture's server holds in f.Host.State, or what the client wrote to PlayerPrefs. LogInWith and
 * Return are helpers that drive an ID/password login and a reboot back into the Village. All tests
 * share one fixture, so each test sets up the state it needs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The ways in besides the guest (sign-in services, ID and password), the intro story and the forced update.
public class LoginTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Every title login path below is this prefix plus a child name.
	/// </summary>
	const string Login = "UI/UIChild/UITitleLogin/";
	readonly ServerFixture f;
	public LoginTests(ServerFixture f) { this.f = f; }

	/// <summary>
	/// Reads the text of the UILabel on the object that PlayerStart.Find returns for the path.
	/// </summary>
	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void SignInServicesFailAndTheGuestWayStaysOpen()
	{
		f.Fresh();
		f.BootToLogin();
		// The login screen is built some time after boot, so the test waits for the button to
		// exist before clicking it.
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Login + "GoogleLoginBtn") != null));
		ServerFixture.Click(Login + "GoogleLoginBtn");
		Assert.True(PlayerStart.Find(Login + "GuestBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Login + "FBStartBtn");
		// After the failed Facebook attempt, its button component is off and no loading overlay is
		// left up.
		Assert.False(PlayerStart.Find(Login + "FBStartBtn").GetComponent<UIButton>().enabled);
		Assert.False(UILoading.GetActive());
		Assert.False(PlayerStart.Find(Login + "GameCenterBtn").activeSelf);
		ServerFixture.Click(Login + "GuestBtn");
		Assert.True(ServerFixture.Until(() => UIOpening.GetActive()));
	}

	/// <summary>
	/// Opens the ID fields with ShowInput, types both values and presses Start. It does not wait
	/// for a result, so callers poll for the next screen.
	/// </summary>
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
		// The server's entry for the new account holds the typed password, while the client keeps
		// only the ID in PlayerPrefs and leaves "PW" empty.
		Assert.Equal("secret", f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Password);
		Assert.Equal("tester", PlayerPrefs.GetString("ID", string.Empty));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("PW", string.Empty));

		// No Fresh() runs between the two logins, so the account from the first login still exists
		// and the new password is refused.
		LogInWith("tester", "guess");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("Wrong ID or password.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Assert.False(UIPopup.GetActive());
	}

	[Fact]
	public void TheIntroWaitedThroughShowsItsFourLinesThenTheProfile()
	{
		f.Fresh();
		f.BootToLogin();
		Assert.True(ServerFixture.Until(() => UIAgree.GetActive()));
		ServerFixture.Click("UI/UIChild/UIAgree/InfoAgree/CheckBoxInfo");
		ServerFixture.Click("UI/UIChild/UIAgree/PersonAgree/CheckBoxPerson");
		ServerFixture.Click("UI/UIChild/UIAgree/OkBtn");
		ServerFixture.Click(Login + "GuestBtn");
		List<string> shown = new List<string>();
		// Collects each distinct intro line as it appears, until the start setting screen shows,
		// for up to 60 seconds. On failure the message is the engine's last exception.
		Assert.True(ServerFixture.Until(() =>
		{
			string text = UIOpening.GetActive() ? Label("UI/UIChild/UIOpening/Text") : "";
			if (text != "" && !shown.Contains(text)) shown.Add(text);
			return UIStartSetting.GetActive();
		}, 60f), "" + Engine.LastException);
		// Order counts: the lines must be texts 306 to 309 in that order.
		Assert.Equal(new[] { LangData.Get("306"), LangData.Get("307"), LangData.Get("308"), LangData.Get("309") }, shown);
		Assert.False(UIOpening.GetActive());
	}

	[Fact]
	public void AnOldBuildIsAskedToUpdateAndItsButtonOpensTheStore()
	{
		f.Fresh();
		// One above the build number: a build of 100 would require 101. The finally resets it to 0
		// so later tests on the shared fixture boot normally.
		f.Settings.MinVersion = int.Parse(NetUtil.buildVersionNum) + 1;
		try
		{
			f.Boot();
			List<string> log = new List<string>();
			// Subscribed before the click, so the OpenURL log line is captured.
			Application.logMessageReceived += (text, stack, type) => log.Add(text);
			Assert.True(ServerFixture.Until(() => UITitleLoading.GetInst() != null && UITitleLoading.GetInst().forceUpdateObj.activeSelf));
			Assert.False(UITitleLoading.GetInst().miniGameObj.activeSelf);
			// Until returns false after 5 seconds, which shows the login screen never opened.
			Assert.False(ServerFixture.Until(() => UITitleLogin.GetActive(), 5f));
			Assert.StartsWith("A new version", Label("UITitleLoading/forceUpdateObj/Label"));
			// Managers.OnApplicationQuit would end the test's process (it kills its own).
			Managers.I.enabled = false;
			Assert.False(PlayerStart.Execute("click UITitleLoading/forceUpdateObj/UpdateBtn", System.Console.Out));
			Assert.Contains(log, l => l.StartsWith("OpenURL: market://details?id="));
			Assert.True(Engine.QuitRequested);
		}
		finally { f.Settings.MinVersion = 0; }
	}

	[Fact]
	public void TermsAreAgreedOnceBeforeTheFirstLogin()
	{
		const string Agree = "UI/UIChild/UIAgree/";
		f.Fresh();
		f.BootToLogin();
		Assert.True(ServerFixture.Until(() => UIAgree.GetActive() && Label(Agree + "OkBtn/Label") == "OK"));
		ServerFixture.Click(Agree + "InfoAgree/CheckBoxInfo");
		// With one box checked, OK leaves the terms open; both boxes are needed.
		ServerFixture.Click(Agree + "OkBtn");
		Assert.True(UIAgree.GetActive());
		ServerFixture.Click(Agree + "PersonAgree/CheckBoxPerson");
		ServerFixture.Click(Agree + "OkBtn");
		Assert.False(UIAgree.GetActive());
		// A second boot without Fresh() remembers the agreement, so the terms stay hidden for 2
		// seconds.
		f.BootToLogin();
		Assert.False(ServerFixture.Until(() => UIAgree.GetActive(), 2f));
	}

	const string Option = "UI/UIChild/UIOption/";
	[Fact]
	public void OptionsRedeemNoUnknownCouponShowTheTermsAndStayGuest()
	{
		const string Coupon = "UI/UIChild/UIInputPopup/";
		f.NewPlayerInVillage("Couponer", 2);
		ServerFixture.Click("UI/TopInfos/Option");
		Assert.True(UIOption.GetActive());
		ServerFixture.Click(Option + "AccountBtn");
		Assert.False(UILoading.GetActive());
		Assert.Equal("Guest", Label(Option + "LoginType"));
		ServerFixture.Click(Option + "CouponBtn");
		Assert.True(ServerFixture.Until(() => UIInputPopup.GetActive()));
		// With the input empty, decide raises no popup within 2 seconds.
		ServerFixture.Click(Coupon + "decide");
		Assert.False(ServerFixture.Until(() => UIPopup.GetActive(), 2f));
		ServerFixture.Type(Coupon + "Input", "FREEGOLD");
		ServerFixture.Click(Coupon + "decide");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This coupon code does not exist.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		ServerFixture.Click(Coupon + "closebtn");
		ServerFixture.Click(Option + "AgreeBtn");
		Assert.True(ServerFixture.Until(() => UIAgree.GetActive()));
		// Opened from the options, the terms close on OK with no box checked.
		ServerFixture.Click("UI/UIChild/UIAgree/OkBtn");
		Assert.False(UIAgree.GetActive());
		ServerFixture.Click(Option + "CloseBtn");
		Assert.False(UIOption.GetActive());
	}

	[Fact]
	public void BackKeyAsksBeforeQuitting()
	{
		f.NewPlayerInVillage("Leaver", 2);
		PlayerStart.Execute("key Escape", System.Console.Out);
		Assert.True(ServerFixture.Until(() => UIExitPopup.GetActive() && Label("UI/UIChild/UIExitPopup/Desc") == "Do you want to quit the game?"));
		ServerFixture.Click("UI/UIChild/UIExitPopup/NoBtn");
		Assert.False(UIExitPopup.GetActive());
	}

	/// <summary>
	/// Reboots and taps the title loading screen the given number of times, then enters the Village
	/// through touch.
	/// </summary>
	void Return(int taps)
	{
		f.Boot();
		for (int i = 0; i < taps; i++) ServerFixture.Click("UITitleLoading");
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Login + "touch").activeSelf));
		ServerFixture.Click(Login + "touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
	}

	[Fact]
	public void CoinsTappedWhileLoadingArePaidOnce()
	{
		// Gold starts at 10, and each tap during loading pays one coin: 3 taps give 13, then 1
		// more gives 14.
		f.NewPlayerInVillage("Tapper", 2, 10);
		Return(3);
		Assert.True(ServerFixture.Until(() => Label("UI/TopInfos/GoldCount/Label") == "13"));
		Return(1);
		Assert.True(ServerFixture.Until(() => Label("UI/TopInfos/GoldCount/Label") == "14"));
		// The server also holds 14, so no tap was paid twice.
		Assert.Equal(14, f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Gold);
	}
}
