/*
 * Holds the signed-in player's data: account values, inventory, heroes, decks, dungeon progress,
 * hero book, friends, duel and raid lists. Each player has three decks of three teams, and each
 * team has four slots of MobAccountIDs, where -1 means empty. Initialize must run before any
 * lookup, because it allocates every collection. Delete nulls several of them, and ClearInit
 * resets the public fields by reflection and then calls Initialize again. Slot-changing methods
 * update the local team first and then send it through Managers' Web. Team totals are computed per
 * hero by Mob.GetSettingMobInfo, using the master, the leader skill and the party passives.
 */
using System.Collections.Generic;
using System.Linq;
using EUtil;
using UnityEngine;

public class UserManager : MonoBehaviour
{
	#region data
	/// <summary>
	/// A hero owned by the player. The equip fields and leader skill start at -1, each of the four
	/// passive skill entries starts at -1, and MobLevel starts at 1.
	/// </summary>
	public class HeroInfo
	{
		public int AccountID;
		public int MobAccountID;
		public int MobIndex;
		public int MobLevel = 1;
		public int MaxLevel;
		public int MobExp;
		public int IsLock;
		public int EquipItem0 = -1;
		public int EquipItem1 = -1;
		public int EquipItem2 = -1;
		public int LeaderSkillIndex = -1;
		public int Rating;
		public int Cost;
		public float Avoid;
		public float Accuracy;
		/// <summary>
		/// Overwritten by GetAutoDeckSetting with Hp + Attack + Defense just before it sorts the
		/// heroes.
		/// </summary>
		public float totalValue;
		public MobProperty eProperty;
		public bool IsNew;
		public int[] PassvieSkillIndexs = new int[] { -1, -1, -1, -1 };

		// Base stats at the hero's level, from the mob table.
		MobData.MobInfo LevelInfo
		{
			get
			{
				// If the table has no row for this index and level, a default MobInfo is used, so
				// every stat below reads 0.
				MobData.MobInfo? info = MobData.I.GetMobInfo(MobIndex, MobLevel);
				return info.HasValue ? info.Value : new MobData.MobInfo();
			}
		}
		public int Hp { get { return LevelInfo.Hp; } }
		public int Attack { get { return LevelInfo.Attack; } }
		public int Defense { get { return LevelInfo.Defense; } }
		public float CriticalPercent { get { return LevelInfo.CriticalPercent; } }
		public float CriticalDamage { get { return LevelInfo.CriticalDamage; } }
		public float CriticalResist { get { return LevelInfo.CriticalResist; } }
	}

	/// <summary>
	/// The four slots are separate fields, reached by index through GetSlot and SetSlot.
	/// </summary>
	public class teamInfo
	{
		public int index;
		public int leaderIndex = -1;
		public int mobAccountIndex0 = -1;
		public int mobAccountIndex1 = -1;
		public int mobAccountIndex2 = -1;
		public int mobAccountIndex3 = -1;

		public int GetSlot(int slot)
		{
			switch (slot)
			{
			case 0: return mobAccountIndex0;
			case 1: return mobAccountIndex1;
			case 2: return mobAccountIndex2;
			case 3: return mobAccountIndex3;
			}
			// A slot outside 0-3 reads as empty, and SetSlot ignores it.
			return -1;
		}

		public void SetSlot(int slot, int mobAccountID)
		{
			switch (slot)
			{
			case 0: mobAccountIndex0 = mobAccountID; break;
			case 1: mobAccountIndex1 = mobAccountID; break;
			case 2: mobAccountIndex2 = mobAccountID; break;
			case 3: mobAccountIndex3 = mobAccountID; break;
			}
		}

		public bool IsAllEmpty()
		{
			return mobAccountIndex0 == -1 && mobAccountIndex1 == -1 && mobAccountIndex2 == -1 && mobAccountIndex3 == -1;
		}
	}

	public class DeckInfo
	{
		/// <summary>
		/// Each deck always starts with TEAM_COUNT teams whose index matches their position.
		/// </summary>
		public teamInfo[] teamInfos = new teamInfo[TEAM_COUNT];

		public DeckInfo()
		{
			for (int i = 0; i < TEAM_COUNT; i++)
			{
				teamInfos[i] = new teamInfo();
				teamInfos[i].index = i;
			}
		}
	}

	public class FriendInfo
	{
		public int AccountID;
		public string NickName;
		public int Level;
		public int MasterIndex;
		public int Nation;
		public int DuelScore;
		public int ReputationPoint;
		public int LastAcessTime;
		public float GiftRemainSecond;
		public bool IsGuild;
		public int MarkA;
		public int MarkB;
		public GuildManager.LeagueType BeforeSeasonLeague;
	}

	public class Dungeoninfo
	{
		public int ChapterIndex;
		public int DungeonIndex;
		public int ClearLevel;
		public int IsChapterClear;
		public int IsChapterGetReward;
		public int DungeonRotateClearCount;
		public int DungeonRotateClearIndex;
	}

	public class PieceDungeonInfo
	{
		public int DungeonIndex;
		public int JoinCount;
		public int MaxJoinCount;
		public int IsEasyClear;
		public int IsNormalClear;
		public int IsHardClear;
	}

	public class HeroBook
	{
		public int MobIndex;
		public int IsReward;
		public int Is20Lv;
		public bool IsNew;
	}

	public class HeroBookPiece
	{
		public int MobIndex;
		public int Count;
	}

	public class OtherTeamInfo
	{
		/// <summary>
		/// The four hero slots of another player's team; a null entry is an empty slot.
		/// </summary>
		public HeroInfo[] heros = new HeroInfo[4];
		public int leaderMobAccountID = -1;

		public bool IsEmpty()
		{
			return heros.All(h => h == null);
		}
	}

	public class OtherUserInfo
	{
		public int accountID;
		public string nickname;
		public int level;
		public int masterIndex;
		public int Nation;
		public int DuelScore;
		public int Tier;
		public int ReputationPoint;
		public int LikeCount;
		public bool IsGuild;
		public string GuildName;
		public int MarkA;
		public int MarkB;
		public GuildManager.LeagueType League;
		public int CurrentRank;
		public bool IsBoforeDuelJoin;
		public int DuelRank;
		public float DuelPercent;
		public List<OtherTeamInfo> deckInfos = new List<OtherTeamInfo>();
		public List<Item> Inventory = new List<Item>();

		public OtherUserInfo()
		{
			// One team entry per team, so deckInfos[team] is valid for team 0-2.
			for (int i = 0; i < TEAM_COUNT; i++)
				deckInfos.Add(new OtherTeamInfo());
		}

		public Item GetItem(int itemAccountID)
		{
			return Inventory.Find(x => x.ItemAccountID == itemAccountID);
		}
	}

	public class DuelSelectInfo
	{
		public int AccountID;
		public string Nickname;
		public int Level;
		public int SelectLevel;
		public int MasterIndex;
		public int Nation;
		public int DuelScore;
		public bool IsGuild;
		public int MarkA;
		public int MarkB;
		public GuildManager.LeagueType BeforeSeasonLeague;
	}

	public class BossRaidInfo
	{
		public int Index;
		public int AccountID;
		public string NickName;
		public int BossMobIndex;
		public float BossTotalHP;
		public float BossRemainHP;
		public int JoinUserCount;
		public int Level;
		public int IsActive;
		public int RemainTime;
		public float cTime;
		public BossRaidState bState;
	}

	public class BossRaidUserInfo
	{
		public string NickName;
		public int Level;
		public int MasterIndex;
		public int TotalHit;
	}

	public class LeagueDifficultInfo
	{
		public int LeagueNum;
		public int Difficult;
		public int LeagueRank;
	}

	public class PvpRankInfo
	{
		public int AccountID;
		public string NickName;
		public int Level;
		public int MasterIndex;
		public int Nation;
		public int DuelScore;
		public int ReputationPoint;
		public bool IsGuild;
		public int MarkA;
		public int MarkB;
		public GuildManager.LeagueType BeforeSeasonLeague;
		public bool IsAIBattle;
		public bool IsWin;
		public string Time;
	}

	public class RewardItem
	{
		public RewardType rType;
		public int SubIndex;
		public int Value;
		public RewardReceiveType ReceiveType;
	}

	public class TimeBonusReward
	{
		public int targetIndex;
		public RewardType rType;
		public int subIndex;
		public int nValue;
	}

	public class TimeBonusInfo
	{
		public int mobIndex;
		public int targetIndex;
		public float targetRemainTime;
		public float initRemainTime;
		public int isRecvLastTarget;
		public List<TimeBonusReward> rewardInfos = new List<TimeBonusReward>();
	}
	#endregion

	/// <summary>
	/// The deck loops use HeroDeckInfos.Count, while team and slot loops use TEAM_COUNT and
	/// SLOT_COUNT.
	/// </summary>
	public const int DECK_COUNT = 3;
	public const int TEAM_COUNT = 3;
	public const int SLOT_COUNT = 4;
	/// <summary>
	/// The length of IsContent.
	/// </summary>
	const int CONTENT_COUNT = 13;

	#region user
	public string UserID = string.Empty;
	public string NickName = string.Empty;
	public string FConnect = string.Empty;
	public string LConnect = string.Empty;
	public string LastField = string.Empty;
	public int AccountID;
	public int UserLevel;
	public int Exp;
	public int Gold;
	public int Jalsanix;
	public int LeaderSlot;
	public int QuestNum;
	public int Difficult;
	public int LeagueNum;
	public int LeagueRanking;
	public int Nation;
	public int Lang;
	public int ChannelNumber;
	public int Tier;
	public int TeamCost;
	public int SelectMasterIndex;
	public int FirstMasterIndex;
	public int CurrentMasterSkillPoint;
	public int MaxMasterSkillPoint;
	public int CurrentHeroInvenCount;
	public int ManufactureStone;
	public int EvolutionStoneBlue;
	public int EvolutionStoneRed;
	public int EvolutionStoneOrange;
	public int EvolutionStoneGreen;
	public int EvolutionStoneGray;
	public int FriendShipPoint;
	public int FriendshipPointOfTotay;
	public int ReputationPoint;
	public int ClearTicket;
	public int RaidCoin;
	public int DuelCoin;
	public int LikeCount;
	public int CurrentActionPoint;
	public int MaxActionPoint;
	public int ActionPointRemainTime;
	public float MonthRemainTime;
	public bool IsGuild;
	public int GuildIndex;
	public bool IsNewPost;
	public bool IsFreeProduct;
	public bool isCapture;
	public bool HunterBtnClick;
	public int HuntCount;
	public int HuntFailCount;
	public bool RevCheck;
	public bool RevActionPointCheck;
	public int IsAllQuestClear;
	public List<int> MasterIndexs;
	public List<int> Tutorials;
	/// <summary>
	/// Flags sized CONTENT_COUNT by Initialize; isNewContent is true when any of them is set.
	/// </summary>
	public bool[] IsContent;
	public List<Item> Inventory;
	#endregion

	#region dungeon
	public int ClearChapterIndex;
	public int ClearDungeonIndex;
	public int AllDungeonClearCount;
	public int IsAllDungeonClear;
	public int IsDungeonOpenEffect;
	public bool IsDungeonBossOpenEffect;
	public bool IsChapterOpenEffect;
	public bool isDungeonRePlay;
	public int DailyJoinCount;
	public int DailyMaxJoinCount;
	public int DailyDungeonVideoCount;
	public int DailyEventDay;
	public bool RecvDailyEventGift;
	public List<Dungeoninfo> Dungeoninfos;
	public List<PieceDungeonInfo> PDungeonInfo;
	public List<LeagueDifficultInfo> _LeagueDifficultInfo;
	public TimeBonusInfo timeBonus;
	#endregion

	#region hero
	public List<HeroInfo> Heros;
	public List<HeroInfo> TempHeros;
	public List<DeckInfo> HeroDeckInfos;
	public List<HeroBook> heroBook;
	public List<HeroBookPiece> heroBookPiece;
	#endregion

	#region friend / pvp / raid
	public List<FriendInfo> GameFriends;
	public List<FriendInfo> GuildFriends;
	public List<FriendInfo> RequestFriends;
	public List<FriendInfo> RecommendFriends;
	public bool IsRequestFriend;
	public bool IsCanDeleteFriend;
	public bool IsNewFriendRaid;
	public OtherUserInfo OtherUserInfoData;
	public int DuelScore;
	public int DuelRanking;
	public int DuelWin;
	public int DuelLose;
	public int DuelWinningStreak;
	public int DuelUseCount;
	public int DuelMaxUseCount;
	public int DuelSeasonIndex;
	public float DuelTime;
	public bool IsDuelJoin;
	public bool IsOpenRealPvp;
	public bool IsPvPCount;
	public int BeforeDuelScore;
	public int BeforeDuelRanking;
	public int BeforeDuelGrade;
	public float BeforeDuelPercent;
	public bool IsBeforeDuelJoin;
	public bool IsBeforeRewardShow;
	public int SeasonIndex;
	public int CurrentRound;
	public int TotalRound;
	public float CanRefreshRankingTime;
	public bool ReceivedRecordData;
	public List<DuelSelectInfo> duelSelectInfo;
	public List<PvpRankInfo> PvpAllRankUserInfos;
	public List<PvpRankInfo> PvpNationRankUserInfos;
	public List<PvpRankInfo> PvpRecordInfos;
	public int JoinCount;
	public int IsEnd;
	public List<BossRaidInfo> BossRaidInfos;
	public List<BossRaidUserInfo> BossRaidUserInfos;
	#endregion

	/// <summary>
	/// Every list must exist before the other methods run; for example, GetHero calls Heros.Find.
	/// </summary>
	public virtual void Initialize()
	{
		MasterIndexs = new List<int>();
		Tutorials = new List<int>();
		IsContent = new bool[CONTENT_COUNT];
		Inventory = new List<Item>();
		Dungeoninfos = new List<Dungeoninfo>();
		PDungeonInfo = new List<PieceDungeonInfo>();
		_LeagueDifficultInfo = new List<LeagueDifficultInfo>();
		timeBonus = new TimeBonusInfo();
		Heros = new List<HeroInfo>();
		TempHeros = new List<HeroInfo>();
		HeroDeckInfos = new List<DeckInfo>();
		// Each deck is built with empty teams (-1 slots, -1 leader).
		for (int i = 0; i < DECK_COUNT; i++)
			HeroDeckInfos.Add(new DeckInfo());
		heroBook = new List<HeroBook>();
		heroBookPiece = new List<HeroBookPiece>();
		GameFriends = new List<FriendInfo>();
		GuildFriends = new List<FriendInfo>();
		RequestFriends = new List<FriendInfo>();
		RecommendFriends = new List<FriendInfo>();
		OtherUserInfoData = new OtherUserInfo();
		duelSelectInfo = new List<DuelSelectInfo>();
		PvpAllRankUserInfos = new List<PvpRankInfo>();
		PvpNationRankUserInfos = new List<PvpRankInfo>();
		PvpRecordInfos = new List<PvpRankInfo>();
		BossRaidInfos = new List<BossRaidInfo>();
		BossRaidUserInfos = new List<BossRaidUserInfo>();
	}

	/// <summary>
	/// The lists set to null here throw on the next lookup until Initialize runs again.
	/// </summary>
	public virtual void Delete()
	{
		Heros.Clear();
		Heros = null;
		TempHeros.Clear();
		TempHeros = null;
		HeroDeckInfos.Clear();
		HeroDeckInfos = null;
		Inventory.Clear();
		Inventory = null;
		Dungeoninfos.Clear();
		Dungeoninfos = null;
		PDungeonInfo.Clear();
		PDungeonInfo = null;
		BossRaidInfos.Clear();
		BossRaidInfos = null;
		OtherUserInfoData = null;
	}

	/// <summary>
	/// Back to a signed-out state for the next login. UserID is kept: the account change sets the
	/// new ID just before calling this.
	/// </summary>
	public void ClearInit()
	{
		// The ID is saved before the loop, because the loop resets strings to empty.
		string userID = UserID;
		foreach (var f in typeof(UserManager).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			// Constant and readonly fields are left alone. Only public instance fields are
			// visited, so the private _tutorialDeck keeps its value.
			if (f.IsLiteral || f.IsInitOnly)
				continue;
			// Strings become empty and value types take their default (0 or false). Other
			// reference fields, such as the lists, are skipped here and replaced by Initialize.
			if (f.FieldType == typeof(string))
				f.SetValue(this, string.Empty);
			else if (f.FieldType.IsValueType)
				f.SetValue(this, System.Activator.CreateInstance(f.FieldType));
		}
		Initialize();
		UserID = userID;
	}

	#region hero
	// isServerList: the hero comes with its full server record (hero list, mailed card) rather
	// than built here at level 1. Either way a hero never seen before enters the hero book as new.
	public void AddHeros(HeroInfo hero, bool isServerList)
	{
		Heros.Add(hero);
		// A book entry is added only when none exists for this MobIndex, so an existing entry
		// keeps its IsNew and reward state.
		if (heroBook.Find(x => x.MobIndex == hero.MobIndex) == null)
		{
			HeroBook book = new HeroBook();
			book.MobIndex = hero.MobIndex;
			book.IsNew = true;
			heroBook.Add(book);
		}
	}

	// Only the roster: deck slots keep the ID (SetRevolutionDeck moves them, SetRemoveInDeck clears them).
	public void DeleteHeros(int mobAccountID)
	{
		// Removes every hero with that ID; an unknown ID removes nothing.
		Heros.RemoveAll(x => x.MobAccountID == mobAccountID);
	}

	public HeroInfo GetHero(int mobAccountID)
	{
		// An empty slot (-1) returns null without searching.
		if (mobAccountID == -1)
			return null;
		return Heros.Find(x => x.MobAccountID == mobAccountID);
	}

	public HeroInfo GetHero(int deck, int team, int slot)
	{
		return GetHero(GetTeamInfo(deck, team).GetSlot(slot));
	}

	public HeroInfo GetLeaderHero(int deck, int team)
	{
		// A team with no leader (-1) gives null.
		return GetHero(GetTeamInfo(deck, team).leaderIndex);
	}

	public bool IsNewHero()
	{
		return Heros.Exists(x => x.IsNew);
	}

	public void ClearNewHero()
	{
		for (int i = 0; i < Heros.Count; i++)
			Heros[i].IsNew = false;
	}
	#endregion

	#region item
	public Item GetItem(int itemAccountID)
	{
		// Returns null when the item is not in the inventory.
		return Inventory.Find(x => x.ItemAccountID == itemAccountID);
	}

	public void DeleteItem(params int[] itemAccountIDs)
	{
		for (int i = 0; i < itemAccountIDs.Length; i++)
		{
			int id = itemAccountIDs[i];
			// The ID is copied to a local, so each RemoveAll matches that iteration's value.
			Inventory.RemoveAll(x => x.ItemAccountID == id);
		}
	}
	#endregion

	#region deck
	// Deck d holds teams 0-2, each with slots 0-3 of MobAccountIDs (-1 = empty) and a leader
	// MobAccountID. In battle, slot s of team t stands at MobSlot t*4+s+1.
	public teamInfo GetTeamInfo(int deck, int team)
	{
		// deck must be within HeroDeckInfos (0-2 after Initialize) and team 0-2; otherwise the
		// array or list index throws.
		return HeroDeckInfos[deck].teamInfos[team];
	}

	public bool CheckSlotExistMob(int mobAccountID)
	{
		int deck, team;
		return CheckSlotExistMob(mobAccountID, out deck, out team);
	}

	public bool CheckSlotExistMob(int mobAccountID, out int deck, out int team)
	{
		// Decks are searched in order, and the first deck and team that hold the hero are
		// returned.
		for (deck = 0; deck < HeroDeckInfos.Count; deck++)
		{
			team = CheckTeamNumber(deck, mobAccountID);
			if (team > -1)
				return true;
		}
		deck = -1;
		team = -1;
		return false;
	}

	public int CheckTeamNumber(int deck, int mobAccountID)
	{
		for (int team = 0; team < TEAM_COUNT; team++)
		{
			if (CheckSlotNum(deck, team, mobAccountID) > -1)
				return team;
		}
		return -1;
	}

	public int CheckSlotNum(int deck, int team, int mobAccountID)
	{
		// Searching for -1 never matches an empty slot. This lets SetOneSlotChange treat a missing
		// leader (-1) as not found.
		if (mobAccountID == -1)
			return -1;
		teamInfo info = GetTeamInfo(deck, team);
		for (int slot = 0; slot < SLOT_COUNT; slot++)
		{
			if (info.GetSlot(slot) == mobAccountID)
				return slot;
		}
		return -1;
	}

	public int CheckSlotMobIndex(int deck, int team, int slot)
	{
		// Returns the MobAccountID in the slot (-1 when empty), not a mob index.
		return GetTeamInfo(deck, team).GetSlot(slot);
	}

	public bool CheckSlotLeaderMob(int deck, int mobAccountID)
	{
		for (int team = 0; team < TEAM_COUNT; team++)
		{
			if (CheckSlotLeaderMob(deck, team, mobAccountID))
				return true;
		}
		return false;
	}

	public bool CheckSlotLeaderMob(int deck, int team, int mobAccountID)
	{
		// The -1 check keeps a team without a leader from matching an empty ID.
		return mobAccountID != -1 && GetTeamInfo(deck, team).leaderIndex == mobAccountID;
	}

	public bool IsEmptyTeamInDeck(int deck)
	{
		// True as soon as any team of the deck has all four slots empty.
		for (int team = 0; team < TEAM_COUNT; team++)
		{
			if (GetTeamInfo(deck, team).IsAllEmpty())
				return true;
		}
		return false;
	}

	/// <summary>
	/// Puts mobAccountID (-1 to empty it) into one slot and tells the server. A team never keeps a
	/// leader that left it: the leader passes to its first remaining hero (-1 when empty), and a
	/// team without a leader takes the hero put in.
	/// </summary>
	public void SetOneSlotChange(int deck, int team, int slot, int mobAccountID)
	{
		teamInfo info = GetTeamInfo(deck, team);
		info.SetSlot(slot, mobAccountID);
		// Example: team [5, 7, -1, -1] with leader 5. Putting -1 into slot 0 leaves 5 nowhere, so
		// the leader becomes 7. On an empty team with leader -1, putting 9 into slot 2 makes the
		// leader 9.
		if (CheckSlotNum(deck, team, info.leaderIndex) == -1)
			info.leaderIndex = FirstHeroInTeam(info);
		// Sent after the local change, with the leader as it now stands.
		SingletonMono<Managers>.I.Web.SendSlotChanage(mobAccountID, deck, team, slot, info.leaderIndex);
	}

	int FirstHeroInTeam(teamInfo info)
	{
		for (int slot = 0; slot < SLOT_COUNT; slot++)
		{
			if (info.GetSlot(slot) != -1)
				return info.GetSlot(slot);
		}
		return -1;
	}

	public void SetRemoveInDeck(int mobAccountID)
	{
		for (int deck = 0; deck < HeroDeckInfos.Count; deck++)
		{
			for (int team = 0; team < TEAM_COUNT; team++)
			{
				// Each slot found is emptied through SetOneSlotChange, so leaders are reassigned
				// and one message is sent per slot.
				int slot = CheckSlotNum(deck, team, mobAccountID);
				if (slot > -1)
					SetOneSlotChange(deck, team, slot, -1);
			}
		}
	}

	// The evolved hero takes the old one's slots and leadership; the server has moved them already.
	public void SetRevolutionDeck(int oldMobAccountID, int newMobAccountID)
	{
		for (int deck = 0; deck < HeroDeckInfos.Count; deck++)
		{
			for (int team = 0; team < TEAM_COUNT; team++)
			{
				teamInfo info = GetTeamInfo(deck, team);
				int slot = CheckSlotNum(deck, team, oldMobAccountID);
				if (slot > -1)
					info.SetSlot(slot, newMobAccountID);
				// The leader is checked separately, so a leader ID is replaced even in a team
				// where the slot search found nothing.
				if (info.leaderIndex == oldMobAccountID)
					info.leaderIndex = newMobAccountID;
			}
		}
	}

	public void SetDeckSlotChange(int deck, teamInfo team0, teamInfo team1, teamInfo team2)
	{
		teamInfo[] teams = HeroDeckInfos[deck].teamInfos;
		teams[0] = team0;
		teams[1] = team1;
		teams[2] = team2;
		// Resets index so each team's index again matches its position after the teams are
		// replaced.
		for (int i = 0; i < TEAM_COUNT; i++)
			teams[i].index = i;
		SingletonMono<Managers>.I.Web.SendDeckSlotChanage(deck, team0, team1, team2);
	}

	// Swaps the positions of two teams of the deck.
	public void SetDeckSlotPosChange(int deck, int teamA, int teamB)
	{
		teamInfo[] teams = HeroDeckInfos[deck].teamInfos;
		teamInfo temp = teams[teamA];
		teams[teamA] = teams[teamB];
		teams[teamB] = temp;
		// The swapped array is passed back in, so the indexes are renumbered and the whole deck is
		// sent.
		SetDeckSlotChange(deck, teams[0], teams[1], teams[2]);
	}

	/// <summary>
	/// Twelve MobAccountIDs in slot order (team 0 slots 0-3, team 1, team 2; -1 = empty): the
	/// strongest heroes (rating, then level stats) fill the teams in turn, each team within
	/// TeamCost unless ignoreCost.
	/// </summary>
	public List<int> GetAutoDeckSetting(int deck, bool ignoreCost)
	{
		for (int i = 0; i < Heros.Count; i++)
			Heros[i].totalValue = Heros[i].Hp + Heros[i].Attack + Heros[i].Defense;
		// Highest Rating first; ties are broken by the stat sum just stored, e.g. two rating-5
		// heroes with totals 900 and 850 come in that order.
		List<HeroInfo> sorted = Heros.OrderByDescending(x => x.Rating).ThenByDescending(x => x.totalValue).ToList();

		List<int>[] teams = new List<int>[TEAM_COUNT];
		int[] costs = new int[TEAM_COUNT];
		for (int t = 0; t < TEAM_COUNT; t++)
			teams[t] = new List<int>();

		for (int i = 0; i < sorted.Count; i++)
		{
			for (int t = 0; t < TEAM_COUNT; t++)
			{
				// Greedy placement. Each hero goes to the first team with a free slot and room in
				// its cost; otherwise it is skipped. Example with TeamCost 10 and costs 6, 5, 5: 6
				// goes to team 0; the first 5 would make team 0 cost 11, so it goes to team 1; the
				// second 5 joins team 1 (10). With ignoreCost, heroes fill team 0, then team 1,
				// then team 2, and any past the twelfth are left out.
				if (teams[t].Count < SLOT_COUNT && (ignoreCost || costs[t] + sorted[i].Cost <= TeamCost))
				{
					teams[t].Add(sorted[i].MobAccountID);
					costs[t] += sorted[i].Cost;
					break;
				}
			}
		}

		List<int> result = new List<int>();
		for (int t = 0; t < TEAM_COUNT; t++)
		{
			for (int slot = 0; slot < SLOT_COUNT; slot++)
				result.Add(slot < teams[t].Count ? teams[t][slot] : -1);
		}
		return result;
	}

	public bool IsSameDeck(int deck, List<int> mobAccountIDs)
	{
		for (int i = 0; i < TEAM_COUNT * SLOT_COUNT; i++)
		{
			// Entry i is team i / 4, slot i % 4 (i = 5 is team 1, slot 1). Missing entries are
			// compared as -1.
			int id = i < mobAccountIDs.Count ? mobAccountIDs[i] : -1;
			if (CheckSlotMobIndex(deck, i / SLOT_COUNT, i % SLOT_COUNT) != id)
				return false;
		}
		return true;
	}

	/// <summary>
	/// -1 when no deck is marked for the tutorial.
	/// </summary>
	int _tutorialDeck = -1;

	// The deck tutorial needs cards in the deck's first team: an empty one gets the first heroes
	// of the roster (leader: the first).
	public void SetTutorialInitDeck(int deck)
	{
		_tutorialDeck = deck;
		teamInfo team = GetTeamInfo(deck, 0);
		// A team that already has heroes is kept and nothing is sent, but the deck is still
		// recorded as the tutorial deck.
		if (team.IsAllEmpty() == false)
			return;
		// With fewer than four heroes, the remaining slots stay -1.
		for (int slot = 0; slot < SLOT_COUNT && slot < Heros.Count; slot++)
			team.SetSlot(slot, Heros[slot].MobAccountID);
		team.leaderIndex = FirstHeroInTeam(team);
		SingletonMono<Managers>.I.Web.SendTeamSlotChanage(deck, team);
	}

	// After the tutorial the deck is the player's own: it stays as it is.
	public void ResetTutorialDeck(int deck)
	{
		// Only the marker is cleared; slots and leader are not touched.
		if (_tutorialDeck == deck)
			_tutorialDeck = -1;
	}

	/// <summary>
	/// Team totals for the rank and the stat chart: attack, defense, hp, avoid and critical
	/// percent, summed over the team's heroes with their levels, items, leader, master and party
	/// buffs as in battle.
	/// </summary>
	public void GetAttributeTeamValue(int deck, int team, out float attack, out float defense, out float hp, out float avoid, out float critical)
	{
		HeroInfo[] heros = new HeroInfo[SLOT_COUNT];
		for (int slot = 0; slot < SLOT_COUNT; slot++)
			heros[slot] = GetHero(deck, team, slot);
		HeroInfo leader = GetLeaderHero(deck, team);
		// Own heroes pass their deck and isHero true, so party passives are looked up for this
		// deck.
		SumTeamValue(deck, team, true, heros, leader, SelectMasterIndex, Inventory, out attack, out defense, out hp, out avoid, out critical);
	}

	public void GetAttributeTeamValue(OtherUserInfo other, int team, out float attack, out float defense, out float hp, out float avoid, out float critical)
	{
		OtherTeamInfo info = other.deckInfos[team];
		// The leader is taken from the shown heroes by ID. With no match it is null, and the
		// leader skill becomes -1.
		HeroInfo leader = info.heros.FirstOrDefault(h => h != null && h.MobAccountID == info.leaderMobAccountID);
		// Another player's team has no own deck, so deck is -1 and isHero is false.
		SumTeamValue(-1, team, false, info.heros, leader, other.masterIndex, other.Inventory, out attack, out defense, out hp, out avoid, out critical);
	}

	void SumTeamValue(int deck, int team, bool isHero, HeroInfo[] heros, HeroInfo leader, int masterIndex, List<Item> inventory,
		out float attack, out float defense, out float hp, out float avoid, out float critical)
	{
		attack = defense = hp = avoid = critical = 0;
		MasterData.MasterInfo? master = MasterData.I.GetMasterInfo(masterIndex);
		// An unknown master index gives a default MasterInfo. Its null Buffs array is replaced
		// next by an empty one, so the per-hero calculation sees no master buffs.
		MasterData.MasterInfo masterInfo = master.HasValue ? master.Value : new MasterData.MasterInfo();
		if (masterInfo.Buffs == null)
			masterInfo.Buffs = new int[0];
		int leaderSkill = leader != null ? leader.LeaderSkillIndex : -1;
		List<int> teamEffect = PartyData.I.GetPassiveListInParty(deck, team, isHero);
		for (int i = 0; i < heros.Length; i++)
		{
			if (heros[i] == null)
				continue;
			List<int> buffs;
			MobData.MobInfo? value = SingletonMono<Managers>.I.Mob.GetSettingMobInfo(deck, team, isHero, heros[i], leaderSkill, masterInfo, inventory, teamEffect, out buffs);
			// A hero whose stats cannot be computed adds nothing, like an empty slot.
			if (value.HasValue == false)
				continue;
			attack += value.Value.Attack;
			defense += value.Value.Defense;
			hp += value.Value.Hp;
			avoid += value.Value.Avoid;
			critical += value.Value.CriticalPercent;
		}
	}
	#endregion

	#region dungeon
	public Dungeoninfo GetDungeonInfo(int chapter, int dungeon)
	{
		// Returns null for a dungeon never cleared.
		return Dungeoninfos.Find(x => x.ChapterIndex == chapter && x.DungeonIndex == dungeon);
	}

	List<Dungeoninfo> GetChapterInfos(int chapter)
	{
		return Dungeoninfos.FindAll(x => x.ChapterIndex == chapter);
	}

	// Stars of a chapter: the clear levels (0-3 trophies) of its dungeons added up.
	public int GetChapterStar(int chapter)
	{
		// A chapter with no records sums to 0.
		return GetChapterInfos(chapter).Sum(x => x.ClearLevel);
	}

	public int GetAllChapterStar()
	{
		return Dungeoninfos.Sum(x => x.ClearLevel);
	}

	// Every star of the chapter collected: its reward can be claimed.
	public bool GetMaxCheck(int chapter)
	{
		// Compares the collected total with the table's maximum for the chapter.
		return GetChapterStar(chapter) >= DungeonData.I.ChapterMaxStar(chapter);
	}

	// 1 when the chapter reward has been claimed.
	public int GetRewardChapter(int chapter)
	{
		// One dungeon record with the flag is enough, since SetRewardChapter marks them all.
		return GetChapterInfos(chapter).Exists(x => x.IsChapterGetReward == 1) ? 1 : 0;
	}

	public void SetRewardChapter(int chapter)
	{
		foreach (Dungeoninfo info in GetChapterInfos(chapter))
			info.IsChapterGetReward = 1;
	}

	public int GetDungeonRotateCount(int chapter)
	{
		// The rotation state is read from the chapter's first record. SetDungeonRotateInfo writes
		// the same values to every record, so any record gives the same answer.
		Dungeoninfo info = GetChapterInfos(chapter).FirstOrDefault();
		return info != null ? info.DungeonRotateClearCount : 0;
	}

	public int GetChapterClearMissionIndex(int chapter)
	{
		Dungeoninfo info = GetChapterInfos(chapter).FirstOrDefault();
		return info != null ? info.DungeonRotateClearIndex : 0;
	}

	public void SetDungeonRotateInfo(int chapter, int rotateClearIndex, int rotateClearCount)
	{
		foreach (Dungeoninfo info in GetChapterInfos(chapter))
		{
			info.DungeonRotateClearIndex = rotateClearIndex;
			info.DungeonRotateClearCount = rotateClearCount;
		}
	}

	/// <summary>
	/// Records a clear: the dungeon keeps its best clear level, the chapter takes the rotation
	/// state, and it counts as cleared once the progress (clearChapterIndex) has moved past it.
	/// </summary>
	public void SetDungeonInfoClear(int chapter, int dungeon, int clearLevel, int clearChapterIndex, int rotateClearIndex, int rotateClearCount)
	{
		Dungeoninfo info = GetDungeonInfo(chapter, dungeon);
		if (info == null)
		{
			info = new Dungeoninfo();
			info.ChapterIndex = chapter;
			info.DungeonIndex = dungeon;
			Dungeoninfos.Add(info);
		}
		// Keeps the best result: a stored 2 and a new clear of 1 stay 2.
		info.ClearLevel = Mathf.Max(info.ClearLevel, clearLevel);
		SetDungeonRotateInfo(chapter, rotateClearIndex, rotateClearCount);
		// The chapter counts as cleared only when the progress index is past it; clearing inside
		// the current chapter marks nothing.
		if (clearChapterIndex > chapter)
		{
			foreach (Dungeoninfo c in GetChapterInfos(chapter))
				c.IsChapterClear = 1;
		}
	}

	// The hidden (boss) dungeon shows once every other dungeon of the chapter is cleared.
	public bool GetHiddenVisibleCheck(int chapter)
	{
		int count = DungeonData.I.GetDungeonCount(chapter);
		for (int i = 0; i < count; i++)
		{
			DungeonData.DungeonInfo? data = DungeonData.I.GetDungeonInfo(chapter, i);
			// Hidden dungeons and indexes the table lacks are skipped. A chapter with no dungeons
			// returns true.
			if (data.HasValue == false || data.Value.Hidden)
				continue;
			Dungeoninfo info = GetDungeonInfo(chapter, i);
			// A dungeon with no record or with clear level 0 keeps the hidden one out of sight.
			if (info == null || info.ClearLevel == 0)
				return false;
		}
		return true;
	}

	public PieceDungeonInfo GetPieceDungeon(int dungeonIndex)
	{
		return PDungeonInfo.Find(x => x.DungeonIndex == dungeonIndex);
	}

	// A new day: every piece dungeon's entries are used up again from zero, with the daily maximum.
	public void ResetPieceDungeon()
	{
		for (int i = 0; i < PDungeonInfo.Count; i++)
		{
			PDungeonInfo[i].JoinCount = 0;
			// Every record gets the same daily maximum from EtcData.
			PDungeonInfo[i].MaxJoinCount = EtcData.MAXBattleCountPieceDungeon;
		}
	}

	public bool isNewContent()
	{
		return IsContent.Any(x => x);
	}
	#endregion

	#region hero book
	public HeroBookPiece GetBookHeroPiece(int mobIndex)
	{
		return heroBookPiece.Find(x => x.MobIndex == mobIndex);
	}

	public int GetBookHeroPieceCnt(int mobIndex)
	{
		HeroBookPiece piece = GetBookHeroPiece(mobIndex);
		// 0 when no pieces of that hero are recorded.
		return piece != null ? piece.Count : 0;
	}

	public int GetBookMaxLevelCnt()
	{
		return heroBook.Count(x => x.Is20Lv == 1);
	}

	public void SetBookMaxLevel(int mobIndex)
	{
		HeroBook book = heroBook.Find(x => x.MobIndex == mobIndex);
		if (book != null)
			book.Is20Lv = 1;
	}

	public bool IsGetHeroBookValue(int mobIndex, HeroBookCheckType type)
	{
		HeroBook book = heroBook.Find(x => x.MobIndex == mobIndex);
		// With no book entry, every check type is false, even Index.
		if (book == null)
			return false;
		switch (type)
		{
		case HeroBookCheckType.Index: return true;
		case HeroBookCheckType.Reward: return book.IsReward == 1;
		case HeroBookCheckType.New: return book.IsNew;
		case HeroBookCheckType.MaxLevel: return book.Is20Lv == 1;
		}
		return false;
	}

	// Already in the book before this session (the result screen then skips the new-card effect);
	// a hero first met now is marked IsNew by AddHeros.
	public bool IsNewBookHero(int mobIndex)
	{
		HeroBook book = heroBook.Find(x => x.MobIndex == mobIndex);
		// A hero not yet in the book, or one marked new, returns false.
		return book != null && book.IsNew == false;
	}
	#endregion

	#region pvp / raid
	// The duel just finished goes to the top of the record list, against the opponent in OtherUserInfoData.
	public void AddPvpRecordInfo(bool isWin, bool isAI, string createTime)
	{
		// OtherUserInfoData must still hold the opponent of the duel just played.
		OtherUserInfo other = OtherUserInfoData;
		PvpRankInfo info = new PvpRankInfo();
		info.IsWin = isWin;
		info.IsAIBattle = isAI;
		info.Time = createTime;
		info.AccountID = other.accountID;
		info.NickName = other.nickname;
		info.Level = other.level;
		info.MasterIndex = other.masterIndex;
		info.ReputationPoint = other.ReputationPoint;
		info.DuelScore = other.DuelScore;
		info.Nation = other.Nation;
		info.IsGuild = other.IsGuild;
		info.MarkA = other.MarkA;
		info.MarkB = other.MarkB;
		info.BeforeSeasonLeague = other.League;
		// Inserted at 0, so the list stays newest first.
		PvpRecordInfos.Insert(0, info);
	}

	public BossRaidInfo GetBossRaidInfo(int ownerAccountID)
	{
		return BossRaidInfos.Find(x => x.AccountID == ownerAccountID);
	}

	public BossRaidInfo GetBossRaidInfoFromRaidIndex(int raidIndex)
	{
		return BossRaidInfos.Find(x => x.Index == raidIndex);
	}

	public BossRaidInfo GetMyBossRaidInfo()
	{
		// Looks up the raid owned by the player's own account.
		return GetBossRaidInfo(AccountID);
	}

	// The raid index of the raid the account owns, -1 when it has none.
	public int GetBossRaidAccountID(int ownerAccountID)
	{
		BossRaidInfo info = GetBossRaidInfo(ownerAccountID);
		// Returns the raid's Index, not an account ID.
		return info != null ? info.Index : -1;
	}
	#endregion
}
