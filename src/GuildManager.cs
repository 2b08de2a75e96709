using UnityEngine;
using System.Collections.Generic;

public class GuildManager : MonoBehaviour
{
	// Grade order matters: UIGuildInfo promotes with (int)pos + 1 and demotes with (int)pos - 1.
	public enum GuildMyPosition
	{
		Recon = 0,
		Elite,
		JointLeader,
		Leader,
	}

	// UIGuildList clamps the filter at Accept (0) going down and at Secret going up.
	public enum JoinType
	{
		Accept = 0,
		Free,
		No,
		Secret,
	}

	// The search filter steps through 0..Six (below 0 it wraps to Six, above Six to Zero). UIGuild's
	// four league slots test None, One, Two, Three where the ranking tabs send Zero..Three, so None
	// and Zero are the same server value.
	public enum LeagueType
	{
		None = 0,
		Zero = 0,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
	}

	public class BattleUserInfo
	{
		public bool IsCanJoinBattle;
		public bool IsPlayingAttackBattle;
		public bool IsPlayingDefenseBattle;
		public int CanAttackCount;
		public int WinOfAttackCount;
		public int LoseOfAttackCount;
		public int WinOfDefenseCount;
		public int LoseOfDefenseCount;
		public int BlindIndex;
		public int TargetAccountID;
		public int MasterIndex;
		public int AttackResultID1;
		public int AttackResultID2;
		public bool AttackResultWin1;
		public bool AttackResultWin2;

		// A defender stays hidden until someone has fought against them.
		public bool IsBlind()
		{
			return WinOfDefenseCount + LoseOfDefenseCount == 0;
		}

		public bool IsCanAttack()
		{
			return CanAttackCount > 0;
		}
	}

	public class GuildUserInfo
	{
		public int AccountID;
		public int GuildIndex;
		public int Nation;
		public GuildMyPosition Grade = GuildMyPosition.Recon;
		public int Level;
		public int TotalWin;
		public int TotalLose;
		public int Contribution;
		public string NickName = string.Empty;
		public string JoinTime = string.Empty;
		public string RequestTime = string.Empty;
		public LeagueType CurrentSeasonLeague = LeagueType.One;
		public int IsNew;
		public int Tier;
		public int PrivateScore;
		public int Ranking;
		public BattleUserInfo BattleInfo = new BattleUserInfo();
	}

	public class GuildInfo
	{
		public int Index;
		public string Name = string.Empty;
		public int MarkA;
		public int MarkB;
		public int Nation;
		public int Level;
		public int CurrentUser;
		public int MaxUser;
		public JoinType JoinConditionType = JoinType.Accept;
		public int JoinCondition;
		public LeagueType League = LeagueType.None;
		public LeagueType BeforeSeasonLeague = LeagueType.None;
		public int BeforeSeasonRank;
		public int BeforeSeasonScore;
		public int NationWarScore;
		public string Note = string.Empty;
		public string CreateTime = string.Empty;
		public int MasterAccountID;
		public int CurrentRank;
		public int BeforeRank;
		public int WarWinCount;
		public int WarLoseCount;
		public int WarWinScore;
		public int GuildPower;

		// Guild war
		public int BattleScore;
		public int BattleRewardGold;
		public int FirstWinOfAttacker;
		public int FirstBattleAttacker;

		public List<GuildUserInfo> _guildUsers = new List<GuildUserInfo>();

		// The battle screen lays members out by their war slot.
		public void SortUserInfoAtBlindIndex()
		{
			_guildUsers.Sort((a, b) => a.BattleInfo.BlindIndex.CompareTo(b.BattleInfo.BlindIndex));
		}
	}

	public class GuildRecordInfo
	{
		public int RecordIndex;
		public int SeasonIndex;
		public int Round;
		public int GuildIndexA;
		public int GuildIndexB;
		public string GuildNameA = string.Empty;
		public string GuildNameB = string.Empty;
		public int MarkAA;
		public int MarkAB;
		public int MarkBA;
		public int MarkBB;
		public int ScoreA;
		public int ScoreB;
		public int UserCountA;
		public int UserCountB;
		public int WinGuildIndex;
		public string RecordTime = string.Empty;
	}

	public class GuildBattleState
	{
		public int index;
		public int attackGuildIndex;
		public string attackUserNick = string.Empty;
		public int defenseGuildIndex;
		public string defenseUserNick = string.Empty;
		public int winGuildIndex;
		public string time = string.Empty;

		// UIChatting shows each state as one event line, from the attacker's side.
		public override string ToString()
		{
			return string.Format("[{0}] {1} -> {2} : {3}", time, attackUserNick, defenseUserNick,
				winGuildIndex == attackGuildIndex ? LangData.Get("Text_309") : LangData.Get("Text_310"));
		}
	}

	public List<GuildInfo> Guilds;
	public List<GuildInfo> RankingGuilds;
	public List<GuildInfo> SearchGuilds;

	public GuildInfo MyGuild;
	public GuildInfo EnemyGuild;
	public GuildInfo TempGuild;
	public List<GuildUserInfo> TempUsers;

	public List<GuildBattleState> BattleState;
	public List<GuildRecordInfo> GuildRecord;

	// Search filter of the guild list
	public LeagueType lType;
	public int GuildPower;
	public int Trophy;
	public JoinType jType;
	public int isJoin;

	public virtual void Initialize()
	{
		Guilds = new List<GuildInfo>();
		RankingGuilds = new List<GuildInfo>();
		SearchGuilds = new List<GuildInfo>();

		MyGuild = new GuildInfo();
		EnemyGuild = null;
		TempGuild = new GuildInfo();
		TempUsers = new List<GuildUserInfo>();

		BattleState = new List<GuildBattleState>();
		GuildRecord = new List<GuildRecordInfo>();

		lType = LeagueType.Zero;
		GuildPower = 0;
		Trophy = 0;
		jType = JoinType.Accept;
		isJoin = 0;
	}

	public virtual void Delete()
	{
		Guilds.Clear();
		RankingGuilds.Clear();
		SearchGuilds.Clear();
		TempUsers.Clear();
		BattleState.Clear();
		GuildRecord.Clear();
		MyGuild = null;
		EnemyGuild = null;
		TempGuild = null;
	}

	public void ClearGuild()
	{
		Guilds.Clear();
	}

	public void ClearRankGuild()
	{
		RankingGuilds.Clear();
	}

	public void ClearSearchGuild()
	{
		SearchGuilds.Clear();
	}

	// Drops the war of the day: the next guild button press asks for the war info again.
	public void ClearGuildBattle()
	{
		EnemyGuild = null;
		BattleState.Clear();
		if (MyGuild == null)
			return;

		MyGuild.BattleScore = 0;
		MyGuild.BattleRewardGold = 0;
		MyGuild.FirstWinOfAttacker = 0;
		MyGuild.FirstBattleAttacker = 0;
		for (int i = 0; i < MyGuild._guildUsers.Count; i++)
		{
			MyGuild._guildUsers[i].BattleInfo = new BattleUserInfo();
		}
	}

	// A recommended list already received is shown again without a new request.
	public bool CheckGetGuildList()
	{
		return Guilds.Count > 0;
	}

	public GuildInfo GetGuild(int index)
	{
		return FindGuild(Guilds, index);
	}

	public GuildInfo GetSearchGuild(int index)
	{
		return FindGuild(SearchGuilds, index);
	}

	// A guild picked on any list screen; null when no list holds it.
	public GuildInfo GetSelectGuildInfo(int index)
	{
		GuildInfo info = FindGuild(Guilds, index);
		if (info == null)
			info = FindGuild(SearchGuilds, index);
		if (info == null)
			info = FindGuild(RankingGuilds, index);
		return info;
	}

	GuildInfo FindGuild(List<GuildInfo> list, int index)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Index == index)
				return list[i];
		}
		return null;
	}

	// Own guild first, then the war opponent (attack results name members of either side).
	public GuildUserInfo GetGuildUser(int accountID)
	{
		GuildUserInfo user = GetGuildUser(MyGuild, accountID);
		if (user == null && EnemyGuild != null)
			user = GetGuildUser(EnemyGuild, accountID);
		return user;
	}

	public GuildUserInfo GetGuildUser(GuildInfo guild, int accountID)
	{
		if (guild == null)
			return null;

		for (int i = 0; i < guild._guildUsers.Count; i++)
		{
			if (guild._guildUsers[i].AccountID == accountID)
				return guild._guildUsers[i];
		}
		return null;
	}

	public GuildMyPosition GetGuildPosition(int accountID)
	{
		return GetGuildPosition(MyGuild, accountID);
	}

	public GuildMyPosition GetGuildPosition(GuildInfo guild, int accountID)
	{
		GuildUserInfo user = GetGuildUser(guild, accountID);
		if (user == null)
			return GuildMyPosition.Recon;
		return user.Grade;
	}

	public GuildMyPosition GetGuildMyPosition()
	{
		return GetGuildPosition(SingletonMono<Managers>.I.UserInfo.AccountID);
	}

	public bool CheckGuildMaster()
	{
		return GetGuildMyPosition() == GuildMyPosition.Leader;
	}

	// A leader who leaves first hands the guild over: the other members are listed and the one
	// picked is appointed Leader (UIPopupDataList, MasterEntrust).
	public void SetMasterAccrpt()
	{
		TempUsers.Clear();
		for (int i = 0; i < MyGuild._guildUsers.Count; i++)
		{
			if (MyGuild._guildUsers[i].AccountID != SingletonMono<Managers>.I.UserInfo.AccountID)
				TempUsers.Add(MyGuild._guildUsers[i]);
		}

		UIPopupDataList.SetActive(true, UIPopupDataList.PopupType.MasterEntrust, EUtil.PopType.Decide, LangData.Get("Text_1337"), LangData.Get("Text_1338"));
	}

	// The last war event received; the state request asks for the ones after it.
	public int GetLastBattleStateIndex()
	{
		if (BattleState.Count == 0)
			return 0;
		return BattleState[BattleState.Count - 1].index;
	}

	public string GetGuildMyPositionString(GuildMyPosition pos)
	{
		switch (pos)
		{
		case GuildMyPosition.Leader:
			return LangData.Get("Text_314");
		case GuildMyPosition.JointLeader:
			return LangData.Get("Text_315");
		case GuildMyPosition.Elite:
			return LangData.Get("Text_316");
		default:
			return LangData.Get("Text_317");
		}
	}

	public string GetGuildJoinString()
	{
		return GetGuildJoinString(jType);
	}

	public string GetGuildJoinString(JoinType type)
	{
		switch (type)
		{
		case JoinType.Free:
			return LangData.Get("Text_372");
		case JoinType.No:
			return LangData.Get("Text_373");
		case JoinType.Secret:
			return LangData.Get("Text_374");
		default:
			return LangData.Get("Text_371");
		}
	}

	// The league of the search filter, e.g. "3 League".
	public string GetGuildLeagueString()
	{
		return ((int)lType).ToString() + " " + LangData.Get("Text_375");
	}

	public Texture GetGuildLegueMark(LeagueType league)
	{
		return SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.guildimage, "MarkC" + (int)league);
	}

	public string GetGuildBigRankMark(LeagueType league)
	{
		return "guild_rank_big_" + (int)league;
	}

	public string GetGuildListCurrentRankMark(LeagueType league)
	{
		return "guild_rank_" + (int)league;
	}

	public string GetGuildUserRankImg(LeagueType league)
	{
		return "guild_user_rank_" + (int)league;
	}
}
