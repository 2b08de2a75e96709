using UnityEngine;
using Xunit;

// The Village's own jobs: the menu, profiles, top bar, banners, options, tutorial, missions, events, time bonus.
public class VillageTests : IClassFixture<ServerFixture>
{
	const string Btns = "UI/Village/btns/", Menu = "UI/Village/Bottom/Left/HideMenu/";
	readonly ServerFixture f;
	public VillageTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	static bool Shown(string path) { return PlayerStart.Find(path).activeInHierarchy; }

	[Fact]
	public void MenuButtonsShowTheLevelPopupBelowTheirLevelAndOpenAtIt()
	{
		f.NewPlayerInVillage("Low1");
		ServerFixture.Click(Btns + "MailBtn");
		Assert.Equal("Mail opens at level 2.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Assert.Equal("Welcome to the village!", Label("UI/UIChild/UITutorialTalk/TopTalk/Label"));
		ServerFixture.Click("UI/UIChild/UITutorialTalk/NextBtn");
		Assert.False(UITutorialTalk.GetActive());
		ServerFixture.Click(Menu + "HideBtn");
		Assert.Equal("icon_slot_open_01", PlayerStart.Find(Menu + "HideBtn").GetComponent<UIButton>().normalSprite);

		f.NewPlayerInVillage("High1", 40);
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
		ServerFixture.Click(Menu + "Menu/Achievebtn");
		Assert.True(ServerFixture.Until(() => UIAssignment.GetActive()));
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIAssignment.GetActive()));
		ServerFixture.Click(Btns + "TraningBtn");
		Assert.True(ServerFixture.Until(() => UIDeckSetting.GetActive()));
	}

	[Fact]
	public void TownStateLightsTheMailBadgeFromTheAccount()
	{
		f.NewPlayerInVillage("Badge1", 2);
		Assert.True(ServerFixture.Until(() => !Shown(Btns + "MailBtn/New")));
		lock (f.Host.State) { f.Host.State.Accounts[Managers.I.UserInfo.AccountID].Mails.Add(new GameServer.Mail()); }
		Engine.SendToAll("OnApplicationPause", false);
		Assert.True(ServerFixture.Until(() => Shown(Btns + "MailBtn/New")));
	}

	const string Bonus = "UI/UIChild/UITimeBonus/";
	GameServer.Account Account { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	[Fact]
	public void TimeBonusPaysEachBonusOnceItsTimeHasPassed()
	{
		f.NewPlayerInVillage("Bonus1", 4, 0, 100);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive() && Label(Bonus + "Time").StartsWith("00:04:5")));
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.Equal(0, Managers.I.UserInfo.Gold);

		lock (f.Host.State) { Account.TimeBonusOpens = System.DateTime.Now; }
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Bonus + "Bonus/Bonus0").GetComponent<UIButton>().isEnabled));
		ServerFixture.Click(Bonus + "Bonus/Bonus0");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 100));
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIRewardPopup/Grid/Reward0/Result").EndsWith(" x 100")));
		Assert.Equal(1, Managers.I.UserInfo.timeBonus.targetIndex);
		Assert.Equal(100, Account.Gold);

		ServerFixture.Click(Bonus + "ImmediatelyBuyBtn");
		ServerFixture.Click("UI/UIChild/UIPopup/purchase");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10));
		Assert.Equal(20, Managers.I.UserInfo.GetBookHeroPiece(101).Count);
		Assert.False(Shown(Bonus + "ImmediatelyBuyBtn"));
	}

	[Fact]
	public void TimeBonusRefusesAnEarlyOrUnpaidClaim()
	{
		f.NewPlayerInVillage("Bonus2", 4, 0, 50);
		ServerFixture.Click("UI/Village/top/BonusBtn");
		Assert.True(ServerFixture.Until(() => UITimeBonus.GetActive()));
		Managers.I.Web.SendRewardTimeBonus(0);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This bonus is not ready yet.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Managers.I.Web.SendRewardTimeBonusLast();
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("Not enough gems.", Label("UI/UIChild/UIPopup/Label2"));
		Assert.Equal(50, Account.Jalsanix);
		Assert.Empty(Account.HeroPieces);
	}

	[Fact]
	public void OptionsAreKeptForTheNextStart()
	{
		const string Opt = "UI/UIChild/UIOption/";
		f.NewPlayerInVillage("Opt1", 2);
		ServerFixture.Click("UI/TopInfos/Option");
		Assert.True(ServerFixture.Until(() => UIOption.GetActive() && Shown(Opt + "BgmSoundBtn/On")));
		ServerFixture.Click(Opt + "BgmSoundBtn");
		ServerFixture.Click(Opt + "VibBtn");
		Assert.False(Shown(Opt + "BgmSoundBtn/On"));
		Assert.True(Shown(Opt + "VibBtn/On"));
		Assert.False(Managers.I.Sound.IsMusic);
		ServerFixture.Click(Opt + "CloseBtn");

		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/TopInfos/Option") != null));
		ServerFixture.Click("UI/TopInfos/Option");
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
		ServerFixture.Click(Opt + "LanguageBtn");
		ServerFixture.Click(Opt + "CloseBtn");

		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		Assert.Equal(EUtil.Language.Japanese, LangData.lType);
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
		Assert.True(ServerFixture.Until(() => Label("UI/Village/Bottom/Right/DungeonBtn/Label") == "Adventure"), Label("UI/Village/Bottom/Right/DungeonBtn/Label"));
	}

	[Fact]
	public void MyProfileShowsTheAccountsLikesAndTeam()
	{
		const string Info = "UI/UIChild/UIUserInfo/";
		f.NewPlayerInVillage("Prof1", 2);
		lock (f.Host.State) { Account.LikeCount = 7; }
		ServerFixture.Click("UI/TopInfos/Left/MyInfo");
		Assert.True(ServerFixture.Until(() => UIUserInfo.GetActive() && Label(Info + "Top/Infos/Like") == "7"));
		Assert.Equal("Lv.2 Prof1", Label(Info + "Top/TopName/name"));
		Assert.True(Shown(Info + "Center/Btn3"));
		Assert.True(Engine.ExceptionCount == 0, "" + Engine.LastException);
	}

	// A level-2 player whose tutorials the GameServer has not recorded, back in the Village, at the adventure screen.
	void ToUnclearedExploration(string nick)
	{
		f.NewPlayerInVillage(nick, 2);
		lock (f.Host.State) { Account.Tutorials.Clear(); }
		ReturnAndOpenAdventure();
	}
	void ReturnAndOpenAdventure()
	{
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null));
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive()));
		Engine.Frame();
	}

	[Fact]
	public void SkippedTutorialIsRecordedAndNotShownAgain()
	{
		ToUnclearedExploration("Tut1");
		Assert.True(UITutorialPopup.GetActive());
		ServerFixture.Click("UI/UIChild/UITutorialPopup/no");
		Assert.True(ServerFixture.Until(() => Account.Tutorials.Contains(2)));

		ReturnAndOpenAdventure();
		Assert.False(UITutorialPopup.GetActive());
	}

	[Fact]
	public void AcceptedTutorialTalksAndPointsItsSteps()
	{
		ToUnclearedExploration("Tut2");
		ServerFixture.Click("UI/UIChild/UITutorialPopup/yes");
		Assert.True(ServerFixture.Until(() => UITutorialTalk.GetActive()));
		Assert.Equal("Let us go on an adventure! Pick the first chapter.", Label("UI/UIChild/UITutorialTalk/BottomTalk/Label"));
		ServerFixture.Click("UI/UIChild/UITutorialTalk/NextBtn");
		Assert.True(ServerFixture.Until(() => UITutorialTarget.GetActive()));
		Assert.Equal(21, Managers.I.Tutorial.CurrentTIndex);
	}

	const string Missions = "UI/UIChild/UIAssignment/Top/";

	[Fact]
	public void MissionAndAllClearBonusArePaidOnce()
	{
		f.NewPlayerInVillage("Mis1", 4);
		Assert.True(ServerFixture.Until(() => Shown(Menu + "Menu/Achievebtn/New")));
		ServerFixture.Click(Menu + "Menu/Achievebtn");
		Assert.True(ServerFixture.Until(() => UIAssignment.GetActive()));
		ServerFixture.Click(Missions + "TabDaily");
		Assert.Equal("Log in 1 time today.", Label(Missions + "ScrollView/Grid/1001/Desc"));
		Assert.False(PlayerStart.Find(Missions + "AllClear/RewardClearAllBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(Missions + "ScrollView/Grid/1001/RewradBtn");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 500 && PlayerStart.Find(Missions + "AllClear/RewardClearAllBtn").GetComponent<UIButton>().isEnabled));
		Assert.True(Shown(Missions + "ScrollView/Grid/1001/Cover"));
		ServerFixture.Click(Missions + "AllClear/RewardClearAllBtn");
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10));
		Assert.Equal(500, Account.Gold);
		Assert.Equal(10, Account.Jalsanix);
	}

	[Fact]
	public void MissionRewardNeedsTheMissionDoneAndIsNotPaidTwice()
	{
		f.NewPlayerInVillage("Mis2", 4);
		Managers.I.Web.SendRewardAchievement(1002);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This mission is not done yet.", Label("UI/UIChild/UIPopup/Label2"));
		ServerFixture.Click("UI/UIChild/UIPopup/decide");
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 500));
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("This reward was already taken.", Label("UI/UIChild/UIPopup/Label2"));
		Assert.Equal(500, Account.Gold);

		lock (f.Host.State) { Account.MissionDay = System.DateTime.Today.AddDays(-1); }
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && !AchievementData.I.GetAchievementInfo(1001).Value.IsReward));
		Managers.I.Web.SendRewardAchievement(1001);
		Assert.True(ServerFixture.Until(() => Account.Gold == 1000));
	}

	const string Banner = "UI/UIChild/UIBanner/main/", Events = "UI/UIChild/UIEventPopup/";
	static bool BannerShown() { return UIBanner.GetActive() && PlayerStart.Find(Banner + "Texture").GetComponent<UITexture>().mainTexture != null; }

	[Fact]
	public void EventBannerShowsOnArrivalAndLinksToTheShop()
	{
		f.NewPlayerInVillage("Ban1", 4);
		Assert.True(ServerFixture.Until(() => BannerShown()));
		Assert.Equal("event_1001_EN", PlayerStart.Find(Banner + "Texture").GetComponent<UITexture>().mainTexture.name);
		ServerFixture.Click(Banner + "CloseBtn");
		Assert.False(UIBanner.GetActive());
		ServerFixture.Click("UI/Village/top/Event");
		Assert.True(ServerFixture.Until(() => BannerShown()));
		ServerFixture.Click(Banner + "Texture");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Charge, CFunc.GetUICM().SelectShopTab);
	}

	[Fact]
	public void EventNoticesAndTheDailyAttendanceGift()
	{
		f.NewPlayerInVillage("Day1", 4);
		ServerFixture.Click(Menu + "HideBtn");
		ServerFixture.Click(Menu + "Menu/EventBtn");
		Assert.True(ServerFixture.Until(() => UIEventPopup.GetActive() && Label(Events + "tNotice/title") == "Welcome event"));
		ServerFixture.Click(Events + "DailyTab");
		Assert.True(Shown(Events + "tDaily/Week0/Reward0"));
		Assert.False(Shown(Events + "tDaily/Week0/Reward0/Check"));
		ServerFixture.Click(Events + "CloseBtn");

		lock (f.Host.State) { Account.AttendedOn = System.DateTime.Today.AddDays(-1); }
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => BannerShown()));
		Assert.Equal(100, Managers.I.UserInfo.Gold);
		ServerFixture.Click(Banner + "CloseBtn");
		Assert.True(ServerFixture.Until(() => UIEventPopup.GetActive() && Shown(Events + "tDaily/Week0/Reward0/Check")));
		Assert.Equal("100", Label(Events + "tDaily/Week0/Reward0/Value"));
		Assert.Equal(100, Account.Gold);
	}

	[Fact]
	public void AnotherPlayersProfileShowsTheirHeroesAndTeam()
	{
		const string Info = "UI/UIChild/UIUserInfo/", Friends = "UI/UIChild/UIFriendList/recommendFriend/Bottom/";
		f.NewPlayerInVillage("Look1", 4);
		using (OtherPlayer other = new OtherPlayer(f, "Seen1"))
		{
			lock (f.Host.State) { f.Host.State.Accounts[other.AccountID].LikeCount = 3; }
			ServerFixture.Click(Menu + "Menu/Friendbtn");
			Assert.True(ServerFixture.Until(() => UIFriendList.GetActive()));
			Engine.Frame();
			ServerFixture.Type(Friends + "FindInput", "Seen1");
			ServerFixture.Click(Friends + "FindBtn");
			Assert.True(ServerFixture.Until(() => UIFriendFind.GetActive()));
			Engine.Frame();
			ServerFixture.Click("UI/UIChild/UIFriendFind/InfoBtn");
			Assert.True(ServerFixture.Until(() => UIUserInfo.GetActive() && Label(Info + "Top/Infos/Like") == "3"));
			Assert.Equal("Lv.4 Seen1", Label(Info + "Top/TopName/name"));
			Assert.Equal(other.AccountID, Managers.I.UserInfo.OtherUserInfoData.accountID);
			Assert.Equal(4, System.Array.FindAll(Managers.I.UserInfo.OtherUserInfoData.deckInfos[0].heros, h => h != null).Length);
			Assert.True(Shown(Info + "Center/Btn3"));
		}
		Managers.I.Web.SendOtherDeckInfo(99999, EUtil.ReqUserInfoType.SearchUserInfo);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("No such player.", Label("UI/UIChild/UIPopup/Label2"));
	}

	[Fact]
	public void TrainingTutorialLevelsTheHeroUpForFree()
	{
		f.NewPlayerInVillage("Tut3", 3);
		int hero = Managers.I.UserInfo.Heros[0].MobAccountID;
		Managers.I.Tutorial.tIndex = EUtil.TutorialIndex.Traning;
		Managers.I.Tutorial.CurrentTIndex = 40;
		Managers.I.Web.Sendtutorial_herolevelup(hero);
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.GetHero(hero).MobLevel == 2 && UITutorialTalk.GetActive()));
		Assert.Equal("Your hero reached a new level!", Label("UI/UIChild/UITutorialTalk/TopTalk/Label"));
		Assert.Equal(2, Account.Heroes.Find(h => h.MobAccountID == hero).MobLevel);
		Assert.Equal(0, Account.Gold);

		Managers.I.Web.Sendtutorial_herolevelup(99999);
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		Assert.Equal("No such hero.", Label("UI/UIChild/UIPopup/Label2"));
	}

	[Fact]
	public void HelpTipOpensOnItsButtonAndClosesOnAClick()
	{
		f.NewPlayerInVillage("Tip1", 2);
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive() && PlayerStart.Find("UI/UIChild/UIDungeon/pPanel/0/title").GetComponent<UILabel>().text != ""));
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonDetail.GetActive()));
		Engine.Frame();
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/tTop/tipBtn");
		Assert.True(ServerFixture.Until(() => UITutorialDescPopup.GetActive() && Label("UI/UIChild/UITutorialDescPopup/pLabel") != ""));
		Assert.Equal(LangData.Get("Text_955"), Label("UI/UIChild/UITutorialDescPopup/pLabel"));
		ServerFixture.Click("UI/UIChild/UITutorialDescPopup");
		Assert.True(ServerFixture.Until(() => !UITutorialDescPopup.GetActive()));
	}

	[Fact]
	public void TopBarCountersOpenTheirShopTabsFromLevel4()
	{
		f.NewPlayerInVillage("Bar1", 3);
		ServerFixture.Click("UI/TopInfos/GoldCount");
		Assert.False(ServerFixture.Until(() => UIShop.GetActive(), 2f));

		f.NewPlayerInVillage("Bar2", 4);
		ServerFixture.Click("UI/TopInfos/JalsanixCount");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Jalsanix, CFunc.GetUICM().SelectShopTab);
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIShop.GetActive()));
		ServerFixture.Click("UI/TopInfos/DoCount");
		Assert.True(ServerFixture.Until(() => UIShop.GetActive()));
		Assert.Equal(EUtil.ShopTab.Function, CFunc.GetUICM().SelectShopTab);
	}

	// VL2: a content NPC's quest (QuestData Type Expedition, the scout's) taken on its talk opens the dungeons.
	[Fact]
	public void ContentNpcsQuestTakenOpensItsScreen()
	{
		f.NewPlayerInVillage("Scouted", 5);
		Account.QuestNum = 3;
		f.Boot();
		Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
		ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
		Assert.True(ServerFixture.Until(() => UINpcQuest.GetActive() && PlayerStart.Find("UI/Village/Quests/3") != null), "" + Engine.LastException);
		ServerFixture.Click("UI/Village/Quests/3");
		Assert.True(ServerFixture.Until(() => UITalk.GetActive()), "" + Engine.LastException);
		Engine.Frame();
		Assert.Equal("Scout", Label("UI/UIChild/UITalk/Title"));
		ServerFixture.Click("UI/UIChild/UITalk/NextBtn");
		ServerFixture.Click("UI/UIChild/UITalk/YesBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive()), "" + Engine.LastException);
		Assert.True(Managers.I.QuestMgr.CheckProcessExtraQuest());
	}
}
