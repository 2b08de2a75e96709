using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the GameServer stand-in on a free loopback port with data/settings.txt and a fresh persistent folder.
public sealed class ServerFixture : IAsyncLifetime
{
	public GameServerHost Host;
	public GameSettings Settings;

	// The repository: two folders above this source file.
	public static string Root { get { return SourceDir() + "/../.."; } }
	static string SourceDir([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

	public async Task InitializeAsync()
	{
		GameServerHost.Log = null;
		GameSettings s = GameSettings.Load(Path.Combine(Root, "data", "settings.txt"));
		s.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Host = await GameServerHost.StartAsync(s, 0);
		Settings = Host.Settings;
	}

	public async Task DisposeAsync()
	{
		await Host.DisposeAsync();
		Fresh();
	}

	// A device that never ran the game: no cached tables, no PlayerPrefs.
	public void Fresh()
	{
		if (Directory.Exists(Settings.PersistentDataPath)) Directory.Delete(Settings.PersistentDataPath, true);
	}

	// Starts the game as the player does, and runs frames until done() or maxSeconds of game time.
	// Like a new launch of the app, the tables that build themselves on first use (and that tests fill by
	// hand) start over.
	public void Boot()
	{
		CFunc.coinRewardAtPatch = 0; CFunc.eBossRaidState = EUtil.BossRaidState.None;
		MobData.Delete(); MasterData.Delete(); UserLevelupData.Delete(); PieceDungeonData.Delete(); DailyDungeonData.Delete(); TutorialData.Delete(); AchievementData.Delete(); EventBannerData.BannerInfos.Clear();
		PlayerStart.Boot(Settings);
	}
	// Started and settled at the login screen, the loading flow done: where the rule tests begin.
	public void BootToLogin()
	{
		Boot();
		Assert.True(Until(() => UITitleLogin.GetActive()), "" + Engine.LastException);
	}
	// The same player starting the game again (the device's PlayerPrefs kept), back in the Village.
	public void ReturnToVillage()
	{
		BootToLogin();
		Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null), "" + Engine.LastException);
	}
	public const string Setting = "UI/UIChild/UIStartSetting/";
	// A new player (a device that never ran the game) at the profile screen, its nation and master chosen.
	public void ToProfileScreen()
	{
		Fresh();
		BootToLogin();
		// The terms, agreed to on the first start.
		Assert.True(Until(() => UIAgree.GetActive() && !PlayerStart.Find("UI/UIChild/UIAgree/OkBtn").GetComponent<UIButton>().isEnabled));
		Click("UI/UIChild/UIAgree/InfoAgree/CheckBoxInfo");
		Click("UI/UIChild/UIAgree/PersonAgree/CheckBoxPerson");
		Click("UI/UIChild/UIAgree/OkBtn");
		Click("UI/UIChild/UITitleLogin/GuestBtn");
		Assert.True(Until(() => UIOpening.GetActive()));
		Click("UI/UIChild/UIOpening/SkipBtn");
		Assert.True(Until(() => UIStartSetting.GetActive()));
		Click(Setting + "Nation/Nation1");
		Click(Setting + "Bottom/NextBtn");
		Click(Setting + "Master/Master0");
		Click(Setting + "Bottom/NextBtn");
	}
	// A new player named nick in the Village, its account begun with the GameServer's progress settings.
	public void NewPlayerInVillage(string nick, int level = 1, int gold = 0, int jalsanix = 0)
	{
		Settings.StartLevel = level; Settings.StartGold = gold; Settings.StartJalsanix = jalsanix;
		ToProfileScreen();
		Type(Setting + "NickName/Input", nick);
		Click(Setting + "Bottom/NextBtn");
		Assert.True(Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null), "" + Engine.LastException);
	}
	// The GameServer's account of that nickname.
	public Account Account(string nick) { lock (Host.State) { return Host.State.Accounts.Values.First(a => a.NickName == nick); } }
	// A new player of the level at the battle-ready screen of stage 1-0.
	public Account ToBattleReady(string nick, int level = 5, int gold = 0)
	{
		NewPlayerInVillage(nick, level, gold);
		Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(Until(() => PlayerStart.Find("UI/UIChild/UIDungeon/pPanel/0") != null));
		Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(Until(() => PlayerStart.Find("UI/UIChild/UIDungeonDetail/pPanel/0") != null));
		Click("UI/UIChild/UIDungeonDetail/pPanel/0");
		Assert.True(Until(() => UIDungeonBattleReady.GetActive()));
		return Account(nick);
	}
	public static bool Until(Func<bool> done, float maxSeconds = 30f) { return Engine.RunUntil(done, maxSeconds); }
	public static void Click(string path) { Assert.True(PlayerStart.Execute("click " + path, Console.Out)); }
	public static void Type(string path, string text) { Assert.True(PlayerStart.Execute("type " + path + " " + text, Console.Out)); }
}
