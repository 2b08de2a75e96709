using System.Collections.Generic;
using System.Linq;
using GameServer;
using SocketIO;
using UnityEngine;
using Xunit;

// UserManager's team, deck and daily rules, filled by WebManager's reply handlers.
public class UserManagerTests : IClassFixture<ServerFixture>
{
	public UserManagerTests(ServerFixture f) { f.BootToLogin(); }

	// MobData rows (index, rating, cost, hit points) through the loader, as the title loading passes the table.
	internal static void LoadMobs(params int[][] mobs)
	{
		string rows = string.Concat(mobs.Select(m => string.Format("<body Index=\"{0}\" Rating=\"{1}\" Tier=\"1\" Name=\"Mob_Name_{0}\" Image=\"mob\" Icon=\"mob\" Size=\"1\" Height=\"1\" UIHeight=\"1\" Near=\"1\" Property=\"1\" Cost=\"{2}\" MainType=\"1\" SubType=\"1\" EvolutionMobIndex=\"-1\" Price=\"100\" BattleGold=\"10\" Texture=\"1\" AttackIndex=\"-1\" SkillIndex0=\"-1\" SkillIndex1=\"-1\" EquipItemCount=\"0\" SkillIcon1=\"0\" SkillIcon2=\"0\" AttackCnt=\"1\" Skill0Cnt=\"0\" Skill1Cnt=\"0\" SkillInvokePercent=\"0\" InvokeCondition=\"0\" PlusSkillInvokePercent=\"0\" PlusAttackCnt=\"0\" PlusSkillCnt=\"0\" Skill0name=\"-1\" Skill1name=\"-1\" HitPoint=\"{3}\" HPIncreaseStep1=\"0\" HPIncreaseStep2=\"0\" Attack=\"10\" AttIncreaseStep1=\"0\" AttIncreaseStep2=\"0\" Defence=\"10\" DefIncreaseStep1=\"0\" DefIncreaseStep2=\"0\" CriticalChance=\"5\" CCIncreaseStep1=\"0\" CCIncreaseStep2=\"0\" CriticalDamageRate=\"150\" CDRIncreaseStep1=\"0\" CDRIncreaseStep2=\"0\" CriticalResist=\"0\" CRIncreaseStep1=\"0\" CRIncreaseStep2=\"0\" DodgeChance=\"5\" HitChance=\"95\" DefenceDivisor=\"100\" GetMagicPointOnAttack=\"1\" GetMagicPointOnDefence=\"1\" Desc=\"d\" LeaderSkillIndex=\"-1\" PassiveSkill0Index=\"-1\" PassiveSkill1Index=\"-1\" PassiveSkill2Index=\"-1\" PassiveSkill3Index=\"-1\" />\n", m[0], m[1], m[2], m[3])));
		MobData.Delete();
		Managers.I.Loader.ArraySet(EUtil.DataType.MobData, "<system>\n" + rows + "</system>");
		Managers.I.Loader.ArraySet(EUtil.DataType.MobPropertyPlus, "<system>\n</system>");
	}

	// The herolist reply as the server sends it: heroes {MobAccountID: MobIndex} and deck 0's teams (slots, leader).
	internal static void RecvHeroes(Dictionary<int, int> heroes, params int[][] teams)
	{
		string d = string.Join(",", heroes.Select(h => "{\"MobAccountID\":" + h.Key + ",\"AccountID\":7,\"MobLevel\":1,\"MaxLevel\":20,\"MobExp\":0,\"MobIndex\":" + h.Value
			+ ",\"IsLock\":0,\"EquipItem0\":-1,\"EquipItem1\":-1,\"EquipItem2\":-1,\"PassiveSkillA\":-1,\"PassiveSkillB\":-1,\"PassiveSkillC\":-1,\"PassiveSkillD\":-1}"));
		string dd = string.Join(",", teams.Select((t, i) => "{\"DeckIdx\":0,\"TeamIdx\":" + i + ",\"Slot0\":" + t[0] + ",\"Slot1\":" + t[1] + ",\"Slot2\":" + t[2] + ",\"Slot3\":" + t[3] + ",\"LeaderSlot\":" + t[4] + "}"));
		Managers.I.Web.RevHeroList(new SocketIOEvent("herolist", new SocketJSONObject("{\"e\":0,\"d\":[" + d + "],\"dd\":[" + dd + "]}")));
	}

	[Fact]
	public void LeaderLeavingItsTeamHandsTheLeadToWhoStays()
	{
		List<string> seen = new List<string>();
		GameServerHost.Log = l => { lock (seen) seen.Add(l); };
		try
		{
			Assert.True(ServerFixture.Until(() => CFunc.isConnecting));
			LoadMobs(new[] { 101, 1, 1, 100 }, new[] { 102, 1, 1, 100 }, new[] { 103, 1, 1, 100 });
			RecvHeroes(new Dictionary<int, int> { { 11, 101 }, { 12, 102 }, { 13, 103 } }, new[] { 11, 12, 13, -1, 11 });
			UserManager u = Managers.I.UserInfo;
			// UITeamSetting.InsertSlot moving the leader 11 into slot 2 of team 1.
			int oldTeam = u.CheckTeamNumber(0, 11);
			Assert.Equal(0, oldTeam);
			u.SetOneSlotChange(0, oldTeam, u.CheckSlotNum(0, oldTeam, 11), -1);
			u.SetOneSlotChange(0, 1, 2, 11);
			int deck, team;
			Assert.True(u.CheckSlotExistMob(11, out deck, out team));
			Assert.Equal(new[] { 0, 1, 2 }, new[] { deck, team, u.CheckSlotNum(0, 1, 11) });
			Assert.Equal(12, u.GetLeaderHero(0, 0).MobAccountID);
			Assert.Equal(102, u.GetLeaderHero(0, 0).MobIndex);
			Assert.True(u.CheckSlotLeaderMob(0, 1, 11));
			Assert.False(u.IsEmptyTeamInDeck(0) && u.GetTeamInfo(0, 1).IsAllEmpty());
			// The server hears each change with the team's leader: [account, hero, leader, deck, team, slot].
			Assert.True(ServerFixture.Until(() => { lock (seen) return seen.Exists(l => l.EndsWith("<- slotchange [0,11,11,0,1,2]")); }, 5f));
			lock (seen) Assert.Contains(seen, l => l.EndsWith("<- slotchange [0,-1,12,0,0,0]"));
			// Its last hero gone, a team has no leader.
			u.SetOneSlotChange(0, 1, 2, -1);
			Assert.Equal(-1, u.GetTeamInfo(0, 1).leaderIndex);
			Assert.False(u.CheckSlotExistMob(11));
		}
		finally { GameServerHost.Log = null; }
	}

	[Fact]
	public void AutoDeckPutsTheStrongestFirstWithinTheTeamCost()
	{
		// index, rating, cost, hp: two 3-star heroes of cost 2, a 2-star, a strong 1-star of cost 3 and a weak one.
		LoadMobs(new[] { 201, 3, 2, 300 }, new[] { 202, 3, 2, 100 }, new[] { 203, 2, 1, 100 }, new[] { 204, 1, 1, 100 }, new[] { 205, 1, 3, 900 });
		RecvHeroes(new Dictionary<int, int> { { 24, 204 }, { 22, 202 }, { 25, 205 }, { 21, 201 }, { 23, 203 } });
		UserManager u = Managers.I.UserInfo;
		u.TeamCost = 3;
		// UIDeckSetting's auto button: four entries per team, -1 for an empty slot.
		List<int> ids = u.GetAutoDeckSetting(0, false);
		Assert.Equal(new[] { 21, 23, -1, -1, 22, 24, -1, -1, 25, -1, -1, -1 }, ids);
		Assert.False(u.IsSameDeck(0, ids));
		Assert.Equal(new[] { 21, 22, 23, 25, 24, -1, -1, -1, -1, -1, -1, -1 }, u.GetAutoDeckSetting(0, true));
		Assert.True(u.IsSameDeck(0, Enumerable.Repeat(-1, 12).ToList()));
	}

	[Fact]
	public void NewDayGivesEveryPieceDungeonItsEntriesBack()
	{
		Managers.I.Loader.ArraySet(EUtil.DataType.EtcData, "<system>\n<body Index=\"MAXBattleCountPieceDungeon\" Value=\"5\"/>\n</system>");
		UserManager u = Managers.I.UserInfo;
		u.PDungeonInfo.Add(new UserManager.PieceDungeonInfo { DungeonIndex = 1, JoinCount = 5, MaxJoinCount = 5 });
		u.PDungeonInfo.Add(new UserManager.PieceDungeonInfo { DungeonIndex = 2, JoinCount = 2, MaxJoinCount = 3 });
		// The daily dungeon clear reply that crossed the day change (IsChangeDay 1).
		Managers.I.Web.RecDailydungeonclear(new SocketIOEvent("dailydungeonclear", new SocketJSONObject("{\"e\":0,\"Info\":{\"DungeonIndex\":1,\"JoinLevel\":10,\"MaxJoinCount\":3,\"JoinCount\":1,"
			+ "\"CurrentGold\":500,\"ClearGold\":50,\"CurrentMasterSkillPoint\":0,\"IsChangeDay\":1,\"GetMobGold\":5,\"IsEventGold\":0,\"IsEventExp\":0}}")));
		Assert.All(u.PDungeonInfo, p => Assert.Equal(new[] { 0, 5 }, new[] { p.JoinCount, p.MaxJoinCount }));
		Assert.Equal(1, u.DailyJoinCount);
	}
}
