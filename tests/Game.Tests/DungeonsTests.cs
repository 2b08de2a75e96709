/*
 * Drives the story dungeons end to end through the client's screens against the GameServer that
 * ServerFixture hosts. Each test first makes a new account through Progress, ToBattleReady,
 * ToHeroTurn or ToHeroTurnWithMasterSkill, which walk the Village dungeon button, chapter 0 and
 * its stage list. It then clicks UI paths and runs frames with ServerFixture.Until until a
 * condition holds. Results are checked on both sides: the client's Managers.I.UserInfo and the
 * server's Account. All tests share one static world and one server, so each uses its own nickname
 * to find its account.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The story dungeons, driven as the player drives them: chapter, stage, battle ready, the battle in the
// BattleZone field frame by frame, the result.
public class DungeonsTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Path prefix of the battle-ready screen's children, used for its Start and Quick buttons and
	/// its item slots.
	/// </summary>
	const string Ready = "UI/UIChild/UIDungeonBattleReady/";
	readonly ServerFixture f;
	public DungeonsTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }

	// The account's story progress set on the GameServer, seen by the client at its next login.
	Account Progress(string nick, int clearDungeon, int jalsanix, int stars = 1, int rotations = 0, bool allCleared = false)
	{
		f.NewPlayerInVillage(nick, 5, 0, jalsanix);
		Account a = f.Account(nick);
		a.ClearDungeon = clearDungeon;
		for (int i = 0; i < stars; i++) { a.ClearLevels["0-" + i] = 3; }
		a.Rotations[0] = rotations;
		a.IsAllDungeonClear = allCleared ? 1 : 0;
		f.ReturnToVillage();
		ServerFixture.Click("UI/Village/Bottom/Right/DungeonBtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIDungeon/pPanel/0") != null));
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/0");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/UIChild/UIDungeonDetail/pPanel/0") != null));
		return a;
	}

	[Fact]
	public void FallenPartyRevivesForGemsUntilTheyRunOutThenGivesUp()
	{
		// Stages cleared up to 2 and 25 gems; stage 3 is the one the party is expected to lose on
		// auto.
		Account a = Progress("Loser", 2, 25);
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/3");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()));
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle, 60f));
		// Auto is switched on if it is off, so the battle runs without hand orders until the party
		// falls.
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		string reset = "UI/HUD/BattleReset/Bottom/";
		// The BattleReset HUD being active is the sign that the party has fallen.
		System.Func<bool> fallen = () => PlayerStart.Find("UI/HUD/BattleReset").activeSelf;
		Assert.True(ServerFixture.Until(fallen, 240f), "" + Engine.LastException);
		ServerFixture.Click(reset + "Play");
		// The first revive is expected to spend all 25 gems; on failure the message shows the
		// server's gem count.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 0), "" + a.Jalsanix);
		Assert.True(ServerFixture.Until(() => !fallen()), "" + Engine.LastException);
		Assert.True(ServerFixture.Until(fallen, 240f), "" + Engine.LastException);
		ServerFixture.Click(reset + "Play");
		// With no gems left, Play opens the gem purchase popup instead of reviving; it is closed
		// by hand so Give up can be clicked.
		Assert.True(ServerFixture.Until(() => UIBuyZemPopup.GetActive()));
		UIBuyZemPopup.SetActive(false);
		ServerFixture.Click(reset + "Giveup");
		Assert.True(ServerFixture.Until(() => UIGiveupPopup.GetActive()));
		ServerFixture.Click("UI/UIChild/UIGiveupPopup/GoVillageBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && PlayerStart.Find("UI/Village/Bottom/Right/DungeonBtn") != null, 60f), "" + Engine.LastException);
		// A given-up stage must not be recorded as cleared on the server.
		Assert.False(a.ClearLevels.ContainsKey("0-3"));
	}

	[Fact]
	public void GiveUpPopupOfAFallenPartyShowsItsTexts()
	{
		// No gems, so after the fall the only way on is Give up.
		Progress("Fallen", 2, 0);
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/3");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()));
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle, 60f));
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => PlayerStart.Find("UI/HUD/BattleReset").activeSelf, 240f), "" + Engine.LastException);
		ServerFixture.Click("UI/HUD/BattleReset/Bottom/Giveup");
		Assert.True(ServerFixture.Until(() => UIGiveupPopup.GetActive()));
		// Every label shown, the popup's and the battle HUD's under it, reads a text of data/Text_*_EN.csv.
		UILabel[] shown = PlayerStart.Find("UI").GetComponentsInChildren<UILabel>();
		Assert.Equal("Defeat", Label("UI/UIChild/UIGiveupPopup/Title"));
		// Expects an empty string. Any label still reading "empty" is listed as parent/name, so a
		// failure names each text that was not filled in from the tables.
		Assert.Equal("", string.Join(" ", shown.Where(l => l.text == "empty").Select(l => l.transform.parent.name + "/" + l.name)));
		ServerFixture.Click("UI/UIChild/UIGiveupPopup/GoVillageBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village", 60f), "" + Engine.LastException);
	}

	[Fact]
	public void ClearedStageIsSweptWithATicketAndUnclearedOneIsNot()
	{
		// Progress 1 means stage 1 is not cleared, so its Quick button must be disabled. Stage 0
		// carries the 3 stars that Progress sets.
		Account a = Progress("Sweeper", 1, 0);
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/1");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()));
		Assert.False(PlayerStart.Find(Ready + "tBottom/QuickBtn").GetComponent<UIButton>().isEnabled);
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(ServerFixture.Until(() => !UIDungeonBattleReady.GetActive()));
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/pPanel/0");
		Assert.True(ServerFixture.Until(() => UIDungeonBattleReady.GetActive()));
		ServerFixture.Click(Ready + "tBottom/QuickBtn");
		Assert.True(ServerFixture.Until(() => UIQuickBattlePopup.GetActive()));
		ServerFixture.Click("UI/UIChild/UIQuickBattlePopup/Start/yes");
		// Checked without waiting: with no tickets, yes only closes the popup and nothing is
		// swept.
		Assert.False(UIQuickBattlePopup.GetActive());
		// The chained assignment gives the server and the client the same 2 tickets without
		// another login.
		a.ClearTicket = Managers.I.UserInfo.ClearTicket = 2;
		ServerFixture.Click(Ready + "tBottom/QuickBtn");
		Assert.True(ServerFixture.Until(() => UIQuickBattlePopup.GetActive()));
		ServerFixture.Click("UI/UIChild/UIQuickBattlePopup/Start/yes");
		// One sweep spends one ticket and pays 100 gold. The account's action points are then
		// expected to be 25.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.ClearTicket == 1), "" + Engine.LastException);
		Assert.Equal(100, a.Gold);
		Assert.Equal(25, a.ActionPoint);
		Assert.Equal(100, Managers.I.UserInfo.Gold);
	}

	[Fact]
	public void ChapterRewardIsPaidOnceAllItsStarsAreCollected()
	{
		// Four stages of chapter 0 at 3 stars each fill the chapter, so its reward button on the
		// chapter list is enabled.
		Account a = Progress("Collector", 3, 0, 4);
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive() && !UIDungeonDetail.GetActive()));
		string btn = "UI/UIChild/UIDungeon/pPanel/0/Reward/rewardBtn";
		Assert.True(PlayerStart.Find(btn).GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(btn);
		// The reward is 1000 gold and 3 clear tickets. Afterwards the button turns off, so the
		// reward is paid only once.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 1000), a.Gold + " " + a.ClearTicket + Engine.LastException);
		Assert.Equal(3, a.ClearTicket);
		Assert.Equal(3, Managers.I.UserInfo.ClearTicket);
		Assert.False(PlayerStart.Find(btn).GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void TenClearsInAChapterBringItsMissionRewardAndCountAgain()
	{
		// Ten clears recorded for chapter 0. The help popup is opened and closed first, to check
		// that it does not block the reward button under it.
		Account a = Progress("Rotator", 1, 0, 1, 10);
		ServerFixture.Click("UI/UIChild/UIDungeonDetail/tTop/HelpBtn");
		Assert.True(ServerFixture.Until(() => UIDungeonRotateHelpPopup.GetActive()), "" + Engine.LastException);
		ServerFixture.Click("UI/UIChild/UIDungeonRotateHelpPopup/CloseBtn");
		Assert.True(ServerFixture.Until(() => !UIDungeonRotateHelpPopup.GetActive()));
		string btn = "UI/UIChild/UIDungeonDetail/tTop/Reward/RewardBtn";
		Assert.True(PlayerStart.Find(btn).GetComponent<UIButton>().isEnabled);
		ServerFixture.Click(btn);
		// The mission reward is 10 gems, and the chapter's clear count goes back to 0 on both
		// sides.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Jalsanix == 10), "" + Engine.LastException);
		Assert.Equal(0, a.RotateCount(0));
		Assert.Equal(0, Managers.I.UserInfo.GetDungeonRotateCount(0));
	}

	[Fact]
	public void StoryClearedOpensTheNextRoundFromTheFirstStage()
	{
		// Every stage is marked cleared and the story flagged as done, so the next-round button
		// appears on the chapter list.
		Account a = Progress("Veteran", 3, 0, 4, 0, true);
		ServerFixture.Click("UI/UManager/Panel/BackBtn");
		Assert.True(ServerFixture.Until(() => UIDungeon.GetActive() && !UIDungeonDetail.GetActive()));
		ServerFixture.Click("UI/UIChild/UIDungeon/pPanel/UIDungeonNextEpisode/NextEpisodeBtn");
		ServerFixture.Click("UI/UIChild/UIPopup/yes");
		// Starting the next round counts one full clear and wipes all stage records and stars; the
		// title then reads Round 2.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.AllDungeonClearCount == 1), "" + Engine.LastException);
		Assert.Equal(0, a.ClearLevels.Count);
		Assert.Equal(0, Managers.I.UserInfo.GetAllChapterStar());
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIDungeon/tTop/Title/Label") == "Adventure - Round 2"));
	}

	[Fact]
	public void StageIsFoughtOnAutoToItsResultAndPaid()
	{
		Account a = f.ToBattleReady("Fighter");
		// Substring(4) skips the first four characters of the label, leaving only the stage name.
		Assert.Equal("Village Gate", Label(Ready + "tMid/mLabel0").Substring(4));
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "BattleZone" && CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		// After Start, the account is expected to have 25 action points and a party of 4 heroes.
		Assert.Equal(25, a.ActionPoint);
		Assert.Equal(4, Managers.I.Mob.HeroList.Count);
		if (!CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.True(ServerFixture.Until(() => UIResult.GetActive(), 240f), "" + Engine.LastException);
		Assert.Equal(3, a.ClearLevels["0-0"]);
		Assert.True(a.Gold >= 100);
		// The result screen's gold label must match the server's total, which has grown by at
		// least 100 with the stage's pay.
		Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIResult/Detail/Labelgold/gold") == a.Gold.ToString()));
		Assert.Equal(a.Gold, Managers.I.UserInfo.Gold);
		Assert.Equal(50, a.Exp);
	}

	// A stage begun, its hero turn on hand orders.
	void ToHeroTurn(string nick)
	{
		f.ToBattleReady(nick);
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle && Managers.I.Battle.IsHeroTurnCheck, 60f), "" + Engine.LastException);
		if (CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
	}

	[Fact]
	public void HeroButtonsOrderTheirAttackAndFastSpeedsTheBattle()
	{
		ToHeroTurn("Commander");
		// A hero is selected first, then its attack is ordered. Success is seen as any enemy below
		// max HP.
		ServerFixture.Click("UI/HUD/Battle/HeroBtns/hero0/rotate/hero0btn");
		ServerFixture.Click("UI/HUD/BattleSkill/skills/Attackbtn");
		Assert.True(ServerFixture.Until(() => Managers.I.Mob.NowBattleEnemyList.Exists(b => b.Stat.HP < b.Stat.MaxHP), 10f), "" + Engine.LastException);
		// The fast button toggles the time scale between 2 and 1.
		ServerFixture.Click("UI/HUD/BattleBottomHUD/fastbtn");
		Assert.Equal(2f, Time.timeScale);
		ServerFixture.Click("UI/HUD/BattleBottomHUD/fastbtn");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CriticalHitTakesTheAttackersRateAndAnAllySkillNeedsAnotherLiveAlly()
	{
		ToHeroTurn("Critic");
		Body hero = Managers.I.Mob.HeroList[0];
		Body foe = Managers.I.Mob.NowBattleEnemyList.Find(b => b != null);
		// Private members reached by reflection: the State field that holds the mob info, and the
		// Calculator's attack formula.
		System.Reflection.FieldInfo data = typeof(State).GetField("_myData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		System.Reflection.MethodInfo calcAttack = typeof(Calculator).GetMethod("CalcAttack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		MobData.MobInfo heroData = hero.Stat.MyData;
		heroData.CriticalPercent = 0f;
		// The changed info is written back into the field, so CalcAttack reads the new critical
		// rate.
		data.SetValue(hero.Stat, heroData);
		// Baseline with a critical rate of 0. CalcAttack runs on the foe's calculator with the
		// hero as attacker.
		float plain = (float)calcAttack.Invoke(foe.Cal, new object[] { hero, EUtil.SkillModeType.Attack, false });
		heroData.CriticalPercent = 1000f;
		heroData.CriticalDamage = 300f;
		data.SetValue(hero.Stat, heroData);
		// The third argument is kept in an array because reflection writes a ref or out value back
		// into it. args[2] then tells whether the hit was critical.
		object[] args = { hero, EUtil.SkillModeType.Attack, false };
		float critical = (float)calcAttack.Invoke(foe.Cal, args);
		Assert.True((bool)args[2]);
		// A rate of 1000 forces the critical hit. A critical damage of 300 is expected to give
		// three times the plain value, to 3 decimals.
		Assert.Equal(plain * 3f, critical, 3);

		// This target type needs a live ally other than the caster, so it fails once every other
		// hero is marked dead.
		Assert.True(Managers.I.Mob.IsCanAttackMob(hero, EUtil.TargetType.NotIncludeMeInFriend, EUtil.SkillModeType.Skill00));
		Managers.I.Mob.HeroList.FindAll(b => b != hero).ForEach(b => b.IsDie = true);
		Assert.False(Managers.I.Mob.IsCanAttackMob(hero, EUtil.TargetType.NotIncludeMeInFriend, EUtil.SkillModeType.Skill00));
	}

	// A stage begun with the master skill refill, its hero turn on hand orders.
	Account ToHeroTurnWithMasterSkill(string nick)
	{
		// Level 5 with 1000 gold. Item slot 1 buys the master skill refill, which is expected to
		// cost 200 gold and fill the master points to the account's maximum.
		Account a = f.ToBattleReady(nick, 5, 1000);
		ServerFixture.Click(Ready + "tMid/item1");
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle && Managers.I.Battle.IsHeroTurnCheck, 60f), "" + Engine.LastException);
		if (CFunc.isAuto) ServerFixture.Click("UI/HUD/BattleBottomHUD/autobtn");
		Assert.Equal(800, a.Gold);
		Assert.Equal(a.MaxMasterSkillPoint, Managers.I.UserInfo.CurrentMasterSkillPoint);
		return a;
	}

	[Fact]
	public void HeroAndMasterSkillsFireFromTheirButtons()
	{
		ToHeroTurnWithMasterSkill("Caster");
		const string master = "UI/HUD/BattleBottomHUD/MasterSkills/skillbtn0";
		System.Collections.Generic.List<Body> foes = Managers.I.Mob.NowBattleEnemyList.FindAll(b => b != null);
		ServerFixture.Click(master);
		// One use leaves the master skill's counter at "0", and every foe loses at least 30 HP.
		Assert.Equal("0", Label(master + "/Cnt"));
		Assert.True(ServerFixture.Until(() => foes.TrueForAll(b => b.Stat.HP <= b.Stat.MaxHP - 30), 10f), "" + Engine.LastException);
		// Waits for the master skill to end and for the hero turn to come back before the hero's
		// own skill is ordered.
		Assert.True(ServerFixture.Until(() => Managers.I.Battle.IsHeroTurnCheck && !Managers.I.Mob.MyPlayer.IsPlaySkill, 10f));
		float hp = foes.Sum(b => b.Stat.HP);
		ServerFixture.Click("UI/HUD/Battle/HeroBtns/hero0/rotate/hero0btn");
		// The selected slot is read after the hero button click, so this is the body that the
		// skill button commands.
		Body hero = Managers.I.Mob.GetHero(CFunc.GetHeroSlot(Managers.I.Mob.SelectSlotNum));
		ServerFixture.Click("UI/HUD/BattleSkill/skills/skill0btn");
		Assert.True(ServerFixture.Until(() => foes.Sum(b => b.Stat.HP) < hp, 10f), "" + Engine.LastException);
		Assert.Equal(EUtil.SkillModeType.Skill00, hero.SkillMode);
		// Casting Skill00 spends its points, leaving fewer than one more cast needs.
		Assert.True(hero.Stat.SkillPoint < hero.Stat.SkillData0.MPConsume);
	}

	[Fact]
	public void BattleGivenUpAfterTheMasterSkillSpendsItsPoints()
	{
		Account a = ToHeroTurnWithMasterSkill("Quitter");
		ServerFixture.Click("UI/HUD/BattleBottomHUD/MasterSkills/skillbtn0");
		Assert.True(ServerFixture.Until(() => Managers.I.Battle.MasterSkillFire, 10f));
		// While the skill fires, the server still holds the full points. Giving up through the
		// menu must bring both sides to 0.
		Assert.Equal(a.MaxMasterSkillPoint, a.MasterSkillPoint);
		ServerFixture.Click("UI/HUD/TopRightHUD/menubtn");
		ServerFixture.Click("UI/UIChild/UIPopup/yes");
		Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village", 60f), "" + Engine.LastException);
		Assert.Equal(0, a.MasterSkillPoint);
		Assert.Equal(0, Managers.I.UserInfo.CurrentMasterSkillPoint);
	}

	[Fact]
	public void CaptureBoostTakenBackGivesTheBattleNoCaptures()
	{
		Account a = f.ToBattleReady("Unhunter", 5, 1000);
		// A second click on item slot 0 takes the capture boost back. No gold is spent, and the
		// battle starts with no captures.
		ServerFixture.Click(Ready + "tMid/item0");
		ServerFixture.Click(Ready + "tMid/item0");
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => CFunc.eGameMode == EUtil.GameMode.Battle, 60f), "" + Engine.LastException);
		Assert.Equal(1000, a.Gold);
		Assert.Equal(0, Managers.I.UserInfo.HuntCount);
	}

	[Fact]
	public void TooFewActionPointsKeepTheTeamAtTheReadyScreen()
	{
		Account a = f.ToBattleReady("Tired");
		// Both sides are set to 4 points, too few to start a stage.
		a.ActionPoint = Managers.I.UserInfo.CurrentActionPoint = 4;
		ServerFixture.Click(Ready + "tBottom/StartBtn");
		Assert.True(ServerFixture.Until(() => UIPopup.GetActive()));
		// Runs three seconds of game time without a stop condition, so a late scene change would
		// be caught by the next check.
		ServerFixture.Until(() => false, 3f);
		Assert.Equal("Village", Application.loadedLevelName);
		Assert.Equal(4, a.ActionPoint);
	}
}
