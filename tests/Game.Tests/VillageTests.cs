/*
 * Drives the village's screens through ServerFixture. Each test creates a new player at a chosen
 * level with f.NewPlayerInVillage, clicks object paths, waits with Until, and checks both the
 * client (Managers.I.UserInfo, UI labels) and the server's account in f.Host.State. Server-side
 * edits are made under a lock on f.Host.State. They reach the client through a restart (f.Boot,
 * then a touch on the title), through ReturnToVillage, or through an OnApplicationPause message.
 * ToBattleTutorial, TutorialSteps and TurnInFirstQuest chain together: they enter the tutorial
 * battle, click through its marked steps until a condition holds, then hand in the quest and
 * arrive at the adventure screen's next tutorial offer. Some tests call Managers.I.Web send
 * methods directly and read the server's refusal from UIPopup's Label2.
 */
using UnityEngine;
using Xunit;

// The Village's own jobs: the menu, profiles, top bar, banners, options, tutorial, missions, events, time bonus.
public class VillageTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Path prefixes for the village's buttons and for its fold-out menu.
	/// </summary>
	const string Btns = "UI/Village/btns/", Menu = "UI/Village/Bottom/Left/HideMenu/";
	/// <summary>
	/// xUnit creates one fixture for this class, and all its tests share it.
	/// </summary>
	readonly ServerFixture f;
	public VillageTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// activeInHierarchy counts an object under an inactive parent as hidden, unlike activeSelf.
	/// </summary>
	static bool Shown(string path) { return PlayerStart.Find(path).activeInHierarchy; }

	[Fact]
	public void MenuButtonsShowTheLevelPopupBelowTheirLevelAndOpenAtIt()
	{
		// A player at the default level is below the mail's level 2, so the mail button answers
		// with a popup.
		f.NewPlayerInVillage("Low1");
		ServerFixture.Click(Btns + "MailBtn");
		Assert.Equal("Mail opens at level 2.", Label("UI/UIChild/UIPopup/Label2"));
		// Closing the level popup lets the new player's welcome talk come up.
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Assert.Equal("Welcome to the village!", Label("UI/UIChild/UITutorialTalk/TopTalk/Label"));
		ServerFixture.Click("UI/UIChild/UITutorialTalk/NextBtn");
		Assert.False(UITutorialTalk.GetActive());
		// The hide button toggles the menu, and its sprite changes to the open one.
		ServerFixture.Click(Menu + "HideBtn");
		Assert.Equal("icon_slot_open_01", PlayerStart.Find(Menu + "HideBtn").GetComponent<UIButton>().normalSprite);

		// A second, level-40 player in the same test checks that every menu opens at a high enough
		// level without an exception.
		f.NewPlayerInVillage("High1", 40);
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
		ServerFixture.Click(Menu + "Menu/Achievebtn");
		Assert.True(ServerFixture.Until(() => UIAssignment.GetActive()));
		// Home closes the current screen and returns to the village.
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIAssignment.GetActive()));
		ServerFixture.Click(Btns + "TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()));
	}

	[Fact]
	public void TownStateLightsTheMailBadgeFromTheAccount()
	{
		// Level 2 opens the mail, so its "New" badge can appear.
		f.NewPlayerInVillage("Badge1", 2);
		Assert.True(ServerFixture.Until(() => !Shown(Btns + "MailBtn/New")));
		// The mail goes straight into the server's account, under the same lock on State that the
		// other tests take.
		lock (f.Host.State) { f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Mails.Add(new GameServer.Mail()); }
		// Resuming the app (pause false) is what the test relies on to fetch the town state again
		// and light the badge.
		Engine.SendToAll("OnApplicationPause", false);
		Assert.True(ServerFixture.Until(() => Shown(Btns + "MailBtn/New")));
	}

	const string Bonus = "UI/UIChild/UITimeBonus/";
	/// <summary>
	/// Reads the server account of whichever player the client is logged in as, so it follows the
	/// latest NewPlayerInVillage.
	/// </summary>
	GameServer.Account Account { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	[Fact]
	public void TimeBonusPaysEachBonusOnceItsTimeHasPassed()
	{
		f.NewPlayerInVillage("Bonus1", 4, 0, 100);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		// A time between 00:04:50 and 00:04:59 shows that the first bonus is about five minutes
		// away right after the start.
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive() && Label(Bonus + "Time").StartsWith("00:04:5")));
		// An early press pays nothing, and gold stays 0.
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.Equal(0, Managers.I.UserInfo.Gold);

		// Setting the open time to now makes the bonus due. The screen is opened again so it reads
		// the new time.
		lock (f.Host.State) { Account.TimeBonusOpens = System.DateTime.Now; }
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Bonus + "Bonus/Bonus0").GetComponent<UIButton>().isEnabled));
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 100));
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIRewardPopup/Grid/Reward0/Result").EndsWith(" x 100")));
		// Paying bonus 0 moves the target on to bonus 1.
		Assert.Equal(1, Managers.I.UserInfo.timeBonus.targetIndex);
		Assert.Equal(100, Account.Gold);

		ServerFixture.Click(Bonus + "ImmediatelyBuyBtn");
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		// The refusal test starts with 50 and still has 50 gems after its refused buy, which
		// matches the last argument being the starting gems. Here, 100 less the immediate buy
		// leaves 10.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10));
		// The immediate buy grants 20 pieces of hero 101, and the server's account holds the same
		// count. After the buy, the button is hidden.
		Assert.Equal(20, Managers.I.UserInfo.GetBookHeroPiece(101).Count);
		Assert.Equal(20, Account.Pieces[101]);
		Assert.False(Shown(Bonus + "ImmediatelyBuyBtn"));
	}

	[Fact]
	public void TimeBonusRefusesAnEarlyOrUnpaidClaim()
	{
		f.NewPlayerInVillage("Bonus2", 4, 0, 50);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive()));
		// Calling the send directly skips the screen's own checks, so the server's answer for an
		// early claim is tested.
		Managers.I.Web.SendRewardTimeBonus(0);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This bonus is not ready yet.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		// With only 50 gems, the immediate buy is refused.
		Managers.I.Web.SendRewardTimeBonusLast();
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("Not enough gems.", Label("UI/UIChild/UIPopup/Label2"));
		// The refused buy charges nothing and grants no pieces.
		Assert.Equal(50, Account.Jalsanix);
		Assert.Empty(Account.Pieces);
	}

	[Fact]
	public void OptionsAreKeptForTheNextStart()
	{
		const string Opt = "UI/UIChild/UIOption/";
		f.NewPlayerInVillage("Opt1", 2);
		ServerFixture.Click("UI/TopInfos/Option");
		Assert.True(ServerFixture.Until(() => UIOption.GetActive() && Shown(Opt + "BgmSoundBtn/On")));
		// BGM goes from on to off, and vibration from off to on. Music playback stops at once.
		ServerFixture.Click(Opt + "BgmSoundBtn");
		ServerFixture.Click(Opt + "VibBtn");
		Assert.False(Shown(Opt + "BgmSoundBtn/On"));
		Assert.True(Shown(Opt + "VibBtn/On"));
		Assert.False(Managers.I.Sound.IsMusic);
		ServerFixture.Click(Opt + "CloseBtn");

		// Restarting the client and logging in again from the title shows whether the options were
		// stored across starts.
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/TopInfos/Option") != null));
		ServerFixture.Click("UI/TopInfos/Option");
		// The options must come back as they were left, not reset to their defaults.
		Assert.True(ServerFixture.Until(() => UIOption.GetActive() && !Shown(Opt + "BgmSoundBtn/On")));
		Assert.True(Shown(Opt + "VibBtn/On"));
		Assert.False(Managers.I.Sound.IsMusic);
	}

	[Fact]
	public void ChosenLanguageStillShowsTextsOnTheNextStart()
	{
		const string Opt = "UI/UIChild/UIOption/";
		f.NewPlayerInVillage("Linguist", 2);
		ServerFixture.Click("UI/TopInfos/Option");
		Assert.True(ServerFixture.Until(() => UIOption.GetActive()));
		// One press on the language button switches to Japanese, which the title screen checks
		// after the restart.
		ServerFixture.Click(Opt + "LanguageBtn");
		ServerFixture.Click(Opt + "CloseBtn");

		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		// The language is already restored at the title, before login and before the village
		// loads.
		Assert.Equal(EUtil.Language.Japanese, LangData.lType);
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
		// The failure message shows the label actually seen.
		Assert.True(ServerFixture.Until(() => Label("UI/Village/Bottom/Right/DungeonBtn/Label") == "Adventure"), Label("UI/Village/Bottom/Right/DungeonBtn/Label"));
	}

	[Fact]
	public void MyProfileShowsTheAccountsLikesAndTeam()
	{
		const string Info = "UI/UIChild/UIUserInfo/";
		f.NewPlayerInVillage("Prof1", 2);
		// The likes are set on the server before the profile opens, so the profile shows them from
		// the account.
		lock (f.Host.State) { Account.LikeCount = 7; }
		ServerFixture.Click("UI/TopInfos/Left/MyInfo");
		Assert.True(ServerFixture.Until(() => UIUserInfo.GetActive() && Label(Info + "Top/Infos/Like") == "7"));
		Assert.Equal("Lv.2 Prof1", Label(Info + "Top/TopName/name"));
		// Btn3 is shown on the player's own profile.
		Assert.True(Shown(Info + "Center/Btn3"));
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
	}

	const string Talk = "UI/UIChild/UITutorialTalk/", Popup = "UI/UIChild/UITutorialPopup/";
	// A new player (level 1) in the battle of the elder's first quest: the battle tutorial.
	void ToBattleTutorial(string nick)
	{
		f.NewPlayerInVillage(nick);
		Assert.True(ServerFixture.Until(() => UITutorialTalk.GetActive()));
		ServerFixture.Click(Talk + "NextBtn");
		// Quest 1 is the elder's. Its talk's Yes starts the tutorial battle.
		ServerFixture.Click("UI/Village/Quests/1");
		Assert.True(ServerFixture.Until(() => UITalk.GetActive()), "" + Engine.LastException);
		// One frame lets the talk set up its buttons before NextBtn is pressed.
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UITalk/NextBtn");
		ServerFixture.Click("UI/UIChild/UITalk/YesBtn");
		// Loading BattleZone can take up to 60 seconds. The first tutorial talk and the skip
		// button come with it.
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && UITutorialTalk.GetActive(), 60f), "" + Engine.LastException);
		Assert.Equal("This is your first battle. Your heroes act on your orders.", Label(Talk + "TopTalk/Label"));
		Assert.True(Shown("UI/Skip/skiptutbtn"));
	}
	// The talks read and the marked buttons pressed until the step (or the tutorial's end).
	static void TutorialSteps(System.Func<bool> done)
	{
		while (true)
		{
			// If neither a talk, a marked target nor done appears, Until times out and the assert
			// ends the loop with a failure.
			Assert.True(ServerFixture.Until(() => done() || UITutorialTalk.GetActive() || UITutorialTarget.GetActive()), "" + Engine.LastException);
			// Done is checked before clicking, so nothing is pressed once the step is reached.
			if (done()) return;
			// A talk takes precedence when both a talk and a marked target are shown.
			ServerFixture.Click(UITutorialTalk.GetActive() ? Talk + "NextBtn" : "UI/UIChild/UITutorialTarget/TargetBtn");
		}
	}
	// Back in the Village the elder takes the quest in; its exp brings level 2.
	void TurnInFirstQuest()
	{
		// The wait is 60 seconds because the quest talk follows the scene change back from battle.
		Assert.True(ServerFixture.Until(() => UITalk.GetActive() && Label("UI/UIChild/UITalk/Subject") == "The road is free again. Take this for your trouble.", 60f), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UITalk/ConfirmBtn");
		Assert.True(ServerFixture.Until(() => UIQuestResult.GetActive()));
		// The quest's exp raises the level to 2 on both the client and the server.
		Assert.Equal(2, Managers.I.UserInfo.UserLevel);
		Assert.Equal(2, Account.UserLevel);
		ServerFixture.Click("UI/UIChild/UIQuestResult/btn");
		// The adventure button's lock shows while the talk is up. The talk's NextBtn removes it.
		Assert.True(ServerFixture.Until(() => UITutorialTalk.GetActive() && Shown("UI/Village/Bottom/Right/DungeonBtn/lock")));
		ServerFixture.Click(Talk + "NextBtn");
		Assert.True(ServerFixture.Until(() => !Shown("UI/Village/Bottom/Right/DungeonBtn/lock")));
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive() && UITutorialPopup.GetActive()), "" + Engine.LastException);
		Assert.Equal("Shall we learn how to go on an adventure?", Label(Popup + "Label2"));
	}

	// The battle tutorial's steps played, the fight won and the quest turned in; the adventure screen then
	// offers the exploration tutorial, whose steps point the way.
	[Fact]
	public void NewPlayerPlaysTheBattleTutorialAndIsOfferedTheNextOne()
	{
		ToBattleTutorial("Tut1");
		// Each marked step is pressed until the tutorial manager reports tutorial 1 cleared.
		TutorialSteps(() => Managers.I.Tutorial.GetTutorialClear(1));
		// The server records the cleared tutorial on the account.
		Assert.True(ServerFixture.Until(() => Account.Tutorials.Contains(1)));
		ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		// Exit leaves the battle, and the village's quest talk follows.
		ServerFixture.Click("UI/UIChild/UIResult/Bottom/exitBtn");
		TurnInFirstQuest();
		// Accepting the popup starts the exploration tutorial.
		ServerFixture.Click(Popup + "yes");
		Assert.True(ServerFixture.Until(() => UITutorialTalk.GetActive()));
		Assert.Equal("Let us go on an adventure! Pick the first chapter.", Label(Talk + "BottomTalk/Label"));
		ServerFixture.Click(Talk + "NextBtn");
		Assert.True(ServerFixture.Until(() => UITutorialTarget.GetActive()));
		// 21 is the tutorial step reached after the first talk of the exploration tutorial.
		Assert.Equal(21, Managers.I.Tutorial.CurrentTIndex);
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
	}

	[Fact]
	public void SkippedTutorialsAreRecordedAndNotShownAgain()
	{
		ToBattleTutorial("Tut2");
		// Skipping ends the tutorial battle straight away, yet the quest can still be handed in.
		ServerFixture.Click("UI/Skip/skiptutbtn");
		TurnInFirstQuest();
		// Skipping still records tutorial 1 as seen.
		Assert.Contains(1, Account.Tutorials);
		// Declining the popup records tutorial 2, so it is not offered again.
		ServerFixture.Click(Popup + "no");
		Assert.True(ServerFixture.Until(() => Account.Tutorials.Contains(2)));

		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive()));
		Engine.Frame();
		// On a later visit, the adventure screen no longer offers the declined tutorial.
		Assert.False(UITutorialPopup.GetActive());
	}

	const string Missions = "UI/UIChild/UIAssignment/Top/";

	[Fact]
	public void MissionAndAllClearBonusArePaidOnce()
	{
		f.NewPlayerInVillage("Mis1", 4);
		// At level 4 the missions carry a "New" badge for the login mission that is already done.
		Assert.True(ServerFixture.Until(() => Shown(Menu + "Menu/Achievebtn/New")));
		ServerFixture.Click(Menu + "Menu/Achievebtn");
		Assert.True(ServerFixture.Until(() => UIAssignment.GetActive()));
		ServerFixture.Click(Missions + "TabDaily");
		Assert.Equal("Log in 1 time today.", Label(Missions + "ScrollView/Grid/1001/Desc"));
		// The all-clear bonus is disabled until the mission's own reward has been taken.
		Assert.False(PlayerStart.Find(Missions + "AllClear/RewardClearAllBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Missions + "ScrollView/Grid/1001/RewradBtn");
		// Mission 1001 pays 500 gold. Taking it enables the all-clear bonus.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 500 && PlayerStart.Find(Missions + "AllClear/RewardClearAllBtn").GetComponent<UIButton>().isEnabled));
		// The cover marks the mission's reward as taken.
		Assert.True(Shown(Missions + "ScrollView/Grid/1001/Cover"));
		ServerFixture.Click(Missions + "AllClear/RewardClearAllBtn");
		// The all-clear bonus pays 10 gems, and the server's account matches both payments.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10));
		Assert.Equal(500, Account.Gold);
		Assert.Equal(10, Account.Jalsanix);
	}

	[Fact]
	public void MissionRewardNeedsTheMissionDoneAndIsNotPaidTwice()
	{
		f.NewPlayerInVillage("Mis2", 4);
		// Mission 1002 is not done for a new player, so the server refuses it.
		Managers.I.Web.SendRewardAchievement(1002);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This mission is not done yet.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 500));
		// A second claim of 1001 on the same day is refused, and gold stays at 500.
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This reward was already taken.", Label("UI/UIChild/UIPopup/Label2"));
		Assert.Equal(500, Account.Gold);

		// Moving the mission day back one day makes the next login start a new day. That resets
		// 1001's reward, so it can pay 500 again, reaching 1000.
		lock (f.Host.State) { Account.MissionDay = System.DateTime.Today.AddDays(-1); }
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && !AchievementData.I.GetAchievementInfo(1001).Value.IsReward));
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => Account.Gold == 1000));
	}

	const string Banner = "UI/UIChild/UIBanner/main/", Events = "UI/UIChild/UIEventPopup/";
	/// <summary>
	/// The banner counts as shown only once its texture has loaded, not just when its panel is
	/// active.
	/// </summary>
	static bool BannerShown() { return UIBanner.GetActive() && PlayerStart.Find(Banner + "Texture").GetComponent<UITexture>().mainTexture != null; }

	[Fact]
	public void EventBannerShowsOnArrivalAndLinksToTheShop()
	{
		f.NewPlayerInVillage("Ban1", 4);
		Assert.True(ServerFixture.Until(() => BannerShown()));
		Assert.Equal("event_1001_EN", PlayerStart.Find(Banner + "Texture").GetComponent<UITexture>().mainTexture.name);
		ServerFixture.Click(Banner + "CloseBtn");
		Assert.False(UIBanner.GetActive());
		// The top Event button opens the banner again after it has been closed.
		ServerFixture.Click("UI/Village/top/Event");
		Assert.True(ServerFixture.Until(() => BannerShown()));
		// Clicking the picture opens the shop on its Charge tab.
		ServerFixture.Click(Banner + "Texture");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Charge, CFunc.GetUICM().SelectShopTab);
	}

	[Fact]
	public void EventNoticesAndTheDailyAttendanceGift()
	{
		f.NewPlayerInVillage("Day1", 4);
		// The hide button opens the menu so that its Event button can be clicked.
		ServerFixture.Click(Menu + "HideBtn");
		ServerFixture.Click(Menu + "Menu/EventBtn");
		Assert.True(ServerFixture.Until(() => UIEventPopup.GetActive() && Label(Events + "tNotice/title") == "Welcome event"));
		ServerFixture.Click(Events + "DailyTab");
		Assert.True(Shown(Events + "tDaily/Week0/Reward0"));
		// The first day's reward is shown, but its check mark is not set yet.
		Assert.False(Shown(Events + "tDaily/Week0/Reward0/Check"));
		ServerFixture.Click(Events + "CloseBtn");

		// Dating the last attendance a day back makes the next login count as a new day and pay
		// the first day's gift of 100 gold.
		lock (f.Host.State) { Account.AttendedOn = System.DateTime.Today.AddDays(-1); }
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => BannerShown()));
		Assert.Equal(100, Managers.I.UserInfo.Gold);
		ServerFixture.Click(Banner + "CloseBtn");
		// Closing the banner opens the event popup, with day one now checked.
		Assert.True(ServerFixture.Until(() => UIEventPopup.GetActive() && Shown(Events + "tDaily/Week0/Reward0/Check")));
		Assert.Equal("100", Label(Events + "tDaily/Week0/Reward0/Value"));
		Assert.Equal(100, Account.Gold);
	}

	[Fact]
	public void AnotherPlayersProfileShowsTheirHeroesAndTeam()
	{
		const string Info = "UI/UIChild/UIUserInfo/", Friends = "UI/UIChild/UIFriendList/recommendFriend/Bottom/";
		f.NewPlayerInVillage("Look1", 4);
		// The other player exists only inside this block. Leaving it disposes them.
		using (OtherPlayer other = new OtherPlayer(f, "Seen1"))
		{
			lock (f.Host.State) { f.Host.State.Accounts[other.AccountID].LikeCount = 3; }
			ServerFixture.Click(Menu + "Menu/Friendbtn");
			Assert.True(ServerFixture.Until(() => UIFriendList.GetActive()));
			// One frame lets the friend list build its input before text is typed into it.
			Engine.Frame();
			ServerFixture.Type(Friends + "FindInput", "Seen1");
			ServerFixture.Click(Friends + "FindBtn");
			Assert.True(ServerFixture.Until(() => UIFriendFind.GetActive()));
			Engine.Frame();
			ServerFixture.Click("UI/UIChild/UIFriendFind/InfoBtn");
			Assert.True(ServerFixture.Until(() => UIUserInfo.GetActive() && Label(Info + "Top/Infos/Like") == "3"));
			Assert.Equal("Lv.4 Seen1", Label(Info + "Top/TopName/name"));
			Assert.Equal(other.AccountID, Managers.I.UserInfo.OtherUserInfoData.accountID);
			// Four of deck 0's hero entries are filled for the other player.
			Assert.Equal(4, System.Array.FindAll(Managers.I.UserInfo.OtherUserInfoData.deckInfos[0].heros, h => h != null).Length);
			Assert.True(Shown(Info + "Center/Btn3"));
		}
		// This account ID is one the test expects not to exist.
		Managers.I.Web.SendOtherDeckInfo(99999, EUtil.ReqUserInfoType.SearchUserInfo);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("No such player.", Label("UI/UIChild/UIPopup/Label2"));
	}

	// A level-3 player who has not had the training tutorial (its record taken off the account) opens a card's
	// enhancement; the tutorial's marked buttons level the card up for free.
	[Fact]
	public void TrainingTutorialLevelsTheHeroUpForFree()
	{
		f.NewPlayerInVillage("Tut3", 3);
		// Removing tutorial 4 from the account makes the training tutorial due again.
		// ReturnToVillage brings that state to the client.
		lock (f.Host.State) { Account.Tutorials.Remove(4); }
		f.ReturnToVillage();
		ServerFixture.Click(Btns + "TraningBtn");
		ServerFixture.Click("UI/UIChild/UIDeckSetting/Team1/Team1Btn");
		Transform panel = null;
		// The lambda stores the panel for later lines. The wait ends once the first row's Slot0
		// holds a card.
		Assert.True(ServerFixture.Until(() => UICardList.GetActive() && (panel = PlayerStart.Find("UI/UIChild/UICardList/CardPanel").transform).childCount > 0 && panel.GetChild(0).Find("Slot0").childCount > 0));
		// The card object's name is the hero's MobAccountID, which is parsed as an int below.
		string hero = panel.GetChild(0).Find("Slot0").GetChild(0).name;
		ServerFixture.Click("UI/UIChild/UICardList/CardPanel/UIScrollView2ItemIndex:0/Slot0/" + hero);
		ServerFixture.Click("UI/UIChild/UICardInfos/EnchantBtn");
		Assert.True(ServerFixture.Until(() => UITutorialPopup.GetActive()));
		Assert.Equal("Shall we learn how to train your heroes?", Label(Popup + "Label2"));
		ServerFixture.Click(Popup + "yes");
		// The marked steps are pressed until tutorial step 41 is reached.
		TutorialSteps(() => Managers.I.Tutorial.CurrentTIndex == 41);
		Assert.True(ServerFixture.Until(() => UITutorialTalk.GetActive()));
		Assert.Equal("Your hero reached a new level!", Label(Talk + "TopTalk/Label"));
		// The tutorial raises the hero from level 1 to 2 on both the client and the server while
		// gold stays 0, so the level-up is free.
		Assert.Equal(2, Managers.I.UserInfo.GetHero(int.Parse(hero)).MobLevel);
		Assert.Equal(2, Account.Heroes.Find(h => h.MobAccountID == int.Parse(hero)).MobLevel);
		Assert.Equal(0, Account.Gold);
		ServerFixture.Click(Talk + "NextBtn");
		// The tutorial is recorded on the account only after its last talk.
		Assert.True(ServerFixture.Until(() => Account.Tutorials.Contains(4)));
		Assert.False(CFunc.GetUICM().IsCardListTutorial);

		// An unknown hero ID is refused by the server.
		Managers.I.Web.Sendtutorial_herolevelup(99999);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("No such hero.", Label("UI/UIChild/UIPopup/Label2"));
	}

	[Fact]
	public void HelpTipOpensOnItsButtonAndClosesOnAClick()
	{
		f.NewPlayerInVillage("Tip1", 2);
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		// The wait is for the first chapter's title to be filled, so the list has been built
		// before it is clicked.
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive() && PlayerStart.Find("UI/UIChild/UIDungeon/pPanel/0/title").GetComponent<UILabel>().text != ""));
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonDetail.GetActive()));
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/tTop/tipBtn");
		Assert.True(ServerFixture.Until(() => UITutorialDescPopup.GetActive() && Label("UI/UIChild/UITutorialDescPopup/pLabel") != ""));
		Assert.Equal(LangData.Get("Text_955"), Label("UI/UIChild/UITutorialDescPopup/pLabel"));
		// A click on the popup itself closes it.
		ServerFixture.Click("UI/UIChild/UITutorialDescPopup");
		Assert.True(ServerFixture.Until(() => !UITutorialDescPopup.GetActive()));
	}

	[Fact]
	public void TopBarCountersOpenTheirShopTabsFromLevel4()
	{
		f.NewPlayerInVillage("Bar1", 3);
		ServerFixture.Click("UI/TopInfos/GoldCount");
		// At level 3 a gold click opens nothing. Until returns false after its 2-second wait.
		Assert.False(ServerFixture.Until(() => UIShop.GetActive(), 2f));

		f.NewPlayerInVillage("Bar2", 4);
		// From level 4, the gem and the third counter each open their own shop tab.
		ServerFixture.Click("UI/TopInfos/JalsanixCount");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Jalsanix, CFunc.GetUICM().SelectShopTab);
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIShop.GetActive()));
		ServerFixture.Click("UI/TopInfos/DoCount");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Function, CFunc.GetUICM().SelectShopTab);
	}

	// A content NPC's quest (QuestData Type Expedition, the scout's) taken on its talk opens the dungeons.
	[Fact]
	public void ContentNpcsQuestTakenOpensItsScreen()
	{
		f.NewPlayerInVillage("Scouted", 5);
		// Setting quest number 3 and restarting makes the village load with quest 3's NPC present.
		Account.QuestNum = 3;
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => UINpcQuest.GetActive() && PlayerStart.Find("UI/Village/Quests/3") != null), "" + Engine.LastException);
		ServerFixture.Click("UI/Village/Quests/3");
		Assert.True(ServerFixture.Until(() => UITalk.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		// Quest 3's talk is the scout's.
		Assert.Equal("Scout", Label("UI/UIChild/UITalk/Title"));
		ServerFixture.Click("UI/UIChild/UITalk/NextBtn");
		ServerFixture.Click("UI/UIChild/UITalk/YesBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive()), "" + Engine.LastException);
		// Taking the quest starts it as an extra quest in progress, and the dungeon screen opens.
		Assert.True(Managers.I.QuestMgr.CheckProcessExtraQuest());
	}
}
