/*
 * Named integer constants shared across the game's code: data-table slots, asset bundles,
 * languages, battle and buff states, rewards, shop, mail, popups and tutorials. Nothing here runs
 * or holds state. The enums matter through their numbers, which other code uses as array indices
 * or compares with server values. Most members take implicit values counted from 0 in declaration
 * order, so moving or inserting a member renumbers every member after it. A few enums pin explicit
 * values or give one value several names, and the static classes only add extra constant names for
 * existing enum members.
 */
namespace EUtil
{
	// DataType values index ReadDataManager.filename[] (same order, Max = its length).
	public enum DataType
	{
		/// <summary>
		/// Counting from ServerStatus = 0, PatchABIOS is 45 and Max is 46. A new table belongs just
		/// before Max and at the same position in the filename list; otherwise every later DataType
		/// would point at its neighbour's entry.
		/// </summary>
		ServerStatus, Patch, Map, Skill, MobData, MobPropertyPlus, EtcData, EffectData, QuestData, NpcData, CaptureData,
		BuffData1, TournamentData, TrainingEvolutionData, TrainingEvolutionConfigData, TrainingLevelUpData,
		TrainingProductionData, TrainingLevelUpExpData, BattlePosAdvantageData, TrainingComposeConfigData,
		TrainingTranscendenceData, User_LevelUpEXPData, MasterData, ItemAbilityData, ChapterData, DungeonData, PartyData,
		TutorialData, BuffData2, DailyDungeonData, PieceDungeonData, AchievementData, RewardData, BattleDungeonHelpItem,
		DuealWeeklyRewardData, ProductData, ProductPrice, DungeonInstalmentData, EventBanner, QuestMasterReward,
		DailyEventRewardData, EventNoticeData, BuffData3, PatchAC, PatchAB, PatchABIOS, Max
	}
	public enum CSVType { Text_0, Text_1, Text_Error, Text_UI, Text_Buff, Text_Words }
	public enum FileData { force, local, web, localImg, webImg }
	public enum EResource { }
	public enum AssetBundleData
	{
		/// <summary>
		/// Values are positional, so rewardiconimage is 26. TypeBigTexture.icon is written as a
		/// cast of that member, so it follows rewardiconimage if members move. Pairs such as MOB
		/// and mob, or skillIcon and skillicon, are separate members with separate numbers (2 and
		/// 17, 28 and 29).
		/// </summary>
		AB_UI_Image_002, Card, MOB, Mon, SkillIconTex, UITexture, UI_RETEXTURE, cardart, cardimage, chapterimage, effectimage,
		guildimage, illustimage, inbox_item, itemimage, masterskillimage, menuimage, mob, monimage, monsterIcon,
		monster_normal_icon, monster_skill_icon, pieceimage, player, playerimage, portraitimage, rewardiconimage, shopimage,
		skillIcon, skillicon, skillimage, sounds, stageimage, starsimage
	}
	// UIMasterSelect casts icon to AssetBundleData and loads reward-icon ids (0, 1, 103, ...) from it.
	public enum TypeBigTexture { icon = (int)AssetBundleData.rewardiconimage }
	public enum OverhaulState { Normal }
	// 1-based: ServerStatus reads line (lang - 1); PlayerPrefs "Language" 0 = None. Order of UIChatChannel.GetLang.
	public enum Language
	{
		None, Korean, English, Japanese, Chinese, Chinese_TW, Spanish, Russian, Portuguese, German, French, Italian, Thai,
		Indonesian, Vietnamese, Turkish, India
	}
	public enum SDKType { None, Guest, Facebook, GoogleLogin, GameCenter }
	public enum MapType { Opening, LobbyLoading, LobbyLogin, LobbyNickName, LobbyMain, Village, Scene, BattleZone, BossRaid, LobbyGuildBattle }
	public enum BGType { Black }
	public enum UIMode { Login, NickName, Main, Village, Battle, Friend, Guild }
	public enum MainUIMode { TopMenu }
	/// <summary>
	/// None is listed first in both GameMode and BattleType, so it is 0, and a field of either type
	/// that was never assigned reads as None.
	/// </summary>
	public enum GameMode { None, OutGame, commonGame, RunReady, Run, BattleReady, Battle }
	public enum BattleType { None, Normal, Dungeon, AI, Pvp, Tournament, BossRaid, GuildBattle, Defense }
	public enum BattleBtnMode { Battle, Buff }
	public enum BattleTalkTarget { My, Rival, RivalTwo }
	public enum BattleResult { Win, Lose, Draw }
	public enum BossRaidState { None, MyBattle, FriendBattle, Reward }
	// Server ContentType: 0 = story (sent as Common, checked as Normal), 1 = piece, 2 = daily.
	public enum DungeonType { None = -1, Common, Normal = 0, Piece, Daily }
	public enum PvpMode { None, AI, Friend, Real }
	public enum PvpActionType { None, NextTurn, Attack, Defense, Skill1, Skill2, Die, RunAway }
	public enum PlayerType { Player, Rival }
	public enum RoundType { All }
	public enum ExitType
	{
		None, Village, Make, GiveupManager, GiveupShop, CommonDungeon, CommonDungeonReady, DailyDungeonReady, PieceDungeon,
		PieceDungeonReady, BossRaid
	}
	public enum GiveUpType { None, MasterSkill }
	public enum AnalyticsGiveupType { Giveup, Proceed }
	public enum MapAnalyticsVisit { Exploration, DailyDungeon, PieceDungeon, Duel, Raid }
	// 1-based: UI/MobManager index decks with slot - 1; THIRTEEN is the raid boss.
	public enum MobSlot { None, ONE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, ELEVEN, TWELVE, THIRTEEN, Max }
	/// <summary>
	/// None takes 0, so the elements count from Water = 1 up to Nuetrality = 8, and a property read
	/// as 0 is None.
	/// </summary>
	public enum MobProperty { None, Water, Fire, Wind, Earth, Free, Light, Dark, Nuetrality }
	public enum MobMainType { None, Attack, Defense, Support, Multiple }
	public enum MobSubType { None, Human, Animal, Nature, Heaven, Darkness }
	public enum EMobState { Stand, Move, Attack, Skill, Defense, Hit, HitDown, StandUp, Die, Win, Action }
	public enum DieState { CommonDie }
	public enum EOrderType
	{
		Stand, Move, Attack, RangeAttack, DashAttack, DashAttackMove, DashAction, DashBack, BuffAttack, Skill, RangeSkill,
		DashSkill, DashSkillMove, BuffSkill, StartSkill, StartRangeSkill, StartBuffSkill, ToolSkill0, ToolSkill1, Defense, Hit,
		HitDown, StandUp, Miss, Die, Win
	}
	public enum AttackType { Attack, RangeAttack, DashAttack, BuffAttack, DeBuffAttack }
	public enum AttackSubType { None, Cut, Hit, Throw, Near, Element, Heal, RangeTarget }
	public enum Offense { None, RangeAttack, DashAttack, BuffAttack, DeBuffAttack, RangeSkill, DashSkill, BuffSkill, DeBuffSkill }
	public enum TargetType { None, My, EnemyTarget, EnemyRandom, TargetNearEnemy, FriendRandom, MinHpInFriend, NotIncludeMeInFriend }
	public enum SkillModeType { None, Attack, Skill00, Skill01 }
	public enum SkillFireLevel { None, OneFull, TwoFull }
	public enum DamageType { Common, Critical, Miss, Buff, Recovery, DisableDamage }
	public enum MessageType { AddHP, Buff, Critical, Die, DisableDamage, Miss }
	public enum RangeEffectType { Projectile, Line, End }
	public enum MagneticEffectType { SkillPoint }
	public enum AttributeType { Hp, Attack, Defense, Accuracy, Avoid, CriticalPercent, CriticalDamage, CriticalResist }
	public enum BuffType { ActiveBuff }
	public enum BuffEffectKind { Buff, Debuff, BuffStatus }
	public enum BuffAddType { Constant, PercentInc }
	public enum BuffTurnCheckType { None, Immediately }
	// Other names the code compares BuffInfo.TurnCheck (a BuffTurnCheckType) with.
	public static class BuffTurnCheck { public const BuffTurnCheckType None = BuffTurnCheckType.None, DirectUse = BuffTurnCheckType.Immediately; }
	/// <summary>
	/// These are const fields of type BuffTurnCheckType, so the names hold the enum value itself.
	/// They compare directly with BuffInfo.TurnCheck and can serve as switch case labels. Every
	/// None here equals BuffTurnCheckType.None (0), and DirectUse above equals Immediately (1).
	/// </summary>
	public static class BuffCheckType { public const BuffTurnCheckType NONE = BuffTurnCheckType.None; }
	public static class TurnCheck { public const BuffTurnCheckType None = BuffTurnCheckType.None; }
	public enum BuffEffect
	{
		/// <summary>
		/// The names are in alphabetical order with implicit values, so Accumulated is 0, Aggro is
		/// 1, and each later number depends on every name before it. Adding an effect in its
		/// alphabetical place renumbers all that follow it, wherever the number rather than the
		/// name is kept.
		/// </summary>
		Accumulated, Aggro, AllKillGoldEarningUp, AttackDown, AttackUp, Bleeding, Bloodsucking, Buff_AccDown,
		Buff_AccUp, Buff_DodDown, Buff_DodUp, Burn, Chilled, Concentrate, CritDmgUp_Per, CritResUp_Per, CritUp_Per,
		CriticalDown, CriticalUp, Darkness_TurnMPGain, DeathBlow, DefAll, DefCut, DefElement, DefHit, DefNear,
		DefThrow, DefenseDown, DefenseUp, Despair, Earth_MPGain, Earth_ReduceDmg, EasyTatget_M, EasyTatget_S,
		Fainting, FinalDamageDown, Fire_MPGain, Fire_ReduceDmg, GetEarthProperty, GetFireProperty, GetNoneProperty,
		GetWaterProperty, GetWindProperty, GradeDamageInvalidity, Handcuffs, Heal, HitImpact, HitTakeGold,
		Immune_Buff, Immune_Debuff, Leader_Team_HealUp, Lethargy, MPBurn, MPHalf, Marking_Cut, Marking_Element,
		Marking_Hit, Marking_Near, Marking_Throw, Passive_Angelus, Passive_Beholder, Passive_BlackCommander,
		Passive_CastleRook, Passive_Cat, Passive_Cattleya, Passive_Crab, Passive_CrazyBeholder, Passive_Earthlock,
		Passive_FireBerserker, Passive_GhostCap, Passive_GiantLizard, Passive_Golem, Passive_HalloweenArcher,
		Passive_IceSpear, Passive_KnightRyo, Passive_Molebi, Passive_Nor, Passive_Pumpkin, Passive_RushOgre,
		Passive_Scavenger, Passive_SeniorPriest, Passive_SoulEagle, Passive_SporeMon, Passive_Stealbi, Passive_Stump,
		Passive_Taurus, Passive_TwoSwordsGiant, Passive_Valkyrie, Passive_Win, Passive_WolfRun, Passive_Wood,
		PerfectShield, Poisoned, Purify, Refine, Reflection, RestrictNear, Silence, Sleep, StaticCharge, Sticky,
		Tolerance_Bleeding, Tolerance_Buff, Tolerance_Burn, Tolerance_Chilled, Tolerance_Cut, Tolerance_Debuff,
		Tolerance_Element, Tolerance_Fainting, Tolerance_Heal, Tolerance_Hit, Tolerance_HitImpact, Tolerance_Near,
		Tolerance_Poisoned, Tolerance_Sleep, Tolerance_StaticCharge, Tolerance_Throw, TurnMPHPGain,
		Utilize_AccuracyDown, Utilize_AttackDown, Utilize_Bleeding, Utilize_Burn, Utilize_Chilled, Utilize_CritDwon,
		Utilize_DefenseDown, Utilize_DodgeDown, Utilize_Marking_Cut, Utilize_Marking_Element, Utilize_Marking_Hit,
		Utilize_Marking_Near, Utilize_Marking_Throw, Utilize_Poisoned, Utilize_StaticCharge, Water_MPGain,
		Water_ReduceDmg, Wild, Wind_MPGain, Wind_ReduceDmg
	}
	/// <summary>
	/// ItemAbility lists the same eight stats in the same order as AttributeType, so a cast maps
	/// each to its counterpart by number. For example, Defence (2) maps to Defense (2) and
	/// CriResist (7) to CriticalResist (7).
	/// </summary>
	public enum ItemAbility { HP, Attack, Defence, Accuracy, Avoid, CriPercent, CriDamage, CriResist }
	public enum ItemAddType { Plus, PercentInc }
	public enum ItemCategory { AttackRune }
	public enum ItemRating { Normal, Legend }
	// The stones' item ids (UpgradeData.EUpgradeItem, StoneInfo.ID), as dailydungeonclear's EvolutionStoneType sends them.
	public enum EvolutionColorType { Blue = 201, Chromatic, orange, Green, Gray }
	// MoneyType 0 = Gold, 1 = Jalsanix (UIMasterSelect checks the balances by these numbers).
	public enum MoneyType { Gold, Jalsanix, Cash, FriendShipPoint, DuelCoin, RaidCoin }
	public enum MarketType { None, PlayStore }
	// Shop tabs: UIShop Tab1..Tab6 = Recommend..Function, UISpecialShop Tab1..Tab3 = DuelCoin..StickerGacya.
	public enum ShopTab { None, Recommend, Package, RandomBox, Charge, Jalsanix, Function, SpecialItem, DuelCoin, RaidCoin, StickerGacya }
	// Same numbers as UIShop's ConstraintType checks (1, 2, 70, 10, 30, 40 in the order UIShopSpecial tests them).
	public enum ConstraintType { Gift = 1, Gift_Everyday = 2, Everyday = 10, OneTimeOnly = 30, CountLimit = 40, TimeLimit = 70 }
	// The daily package lock: bought and ResetRemainTime >= 0 (UIShop's type 70).
	public enum ShopConstraintType { DayOnlyone = 70 }
	// = the ProductType UIShop.SetItemClick checks for the nickname change.
	public enum ShopItemType { CharNickChange = 1101 }
	public enum RandomBoxEffectType { Shop, MailBox }
	public enum RewardType
	{
		/// <summary>
		/// FriendShipPoint (5) and FriendshipPoint (6) differ only in case and are distinct values.
		/// The stone rewards run from 18 to 22 in the order Blue, Gray, Green, Orange, Red. That
		/// order and numbering differ from EvolutionColorType's ids 201 to 205, so converting
		/// between the two takes a name-by-name mapping rather than a cast.
		/// </summary>
		None, Gold, Jalsanix, Exp, ActionPoint, FriendShipPoint, FriendshipPoint, DuelCoin, DuelScore, RaidCoin,
		ReputationPoint, ClearTicket, Card, CardPiece, CardPackageItem1_3, CardPackageItem2_4, Master, Sticker,
		EvolutionStoneBlue, EvolutionStoneGray, EvolutionStoneGreen, EvolutionStoneOrange, EvolutionStoneRed
	}
	// 0 = received directly (WebManager.HeroesAndTimeBonus).
	public enum RewardReceiveType { Mail = 1 }
	public enum RewardUsedPlace { }
	// = UserInfo.timeBonus.targetIndex once all four bonuses are taken.
	public enum RemainTimeBonusType { Download = 4 }
	// UIMailBox tabs 0..3; tab 0 (friendship) is sent and received as FriendShip.
	public enum MailPostType { FriendShip, FriendShipPoint = 0, FreindShipPointPost = 0, Random, Gift, Notice }
	public enum MailTitleType { Normal, AdminReward, AttendEvent, ContactEvent, RaidReward, Event, Notice, Monthly, ShopBuy }
	public enum FrinedType { Friend, Request, Recommend }
	public enum FindUserType { Friend, Battle }
	public enum ReqUserInfoType { UserInfo, SearchUserInfo, AIPvpBattleInfo, FriendPvpBattleInfo, RealPvpBattleInfo, GuildBattleInfo }
	public enum KickOut { }
	public enum GetGuildListType { Recommend, Refresh, Reserch, Ranking }
	public enum GetGuildType { My, Other }
	public enum GuildBattleReward { Nothing, Hero, Item }
	public enum AssignCategory { Character, Day, Week, Month }
	// UIAssignment compares AchievementInfo.Type (an AchieveType) with it.
	public static class AssignType { public const AchieveType ALL_CLEAR = AchieveType.ALL_CLEAR; }
	/// <summary>
	/// ALL_CLEAR is 1. AssignType above already refers to it, which C# allows because declaration
	/// order within a namespace does not matter for constants of another type.
	/// </summary>
	public enum AchieveType { None, ALL_CLEAR }
	public enum HeroBookCheckType { New, Index, MaxLevel, Reward }
	public enum ExtraQuestType { None, Process, End }
	public enum EventState { None, Success, Failed, Victory }
	public enum TalkType { None, Start, Yes, No, Failed }
	public enum TextColorType { Red, Yellow, Green, Blue, Purple }
	public enum PopType { OK, YesNo, Decide }
	/// <summary>
	/// None comes first, so 0 is None, the value of any PopupID field never assigned. Common is 1,
	/// and sellhero, the last member, is 35.
	/// </summary>
	public enum PopupID
	{
		None, Common, PopBasic, BattleSlotCheck, Capture, Clear, ComposeNoneSlot, DungeonCount, DungeonIn, DungeonOpen,
		EquipItem, Exit, FaceBook, GoldApply, GuildCreate, GuildInfo, GuildJoin, HeroBook, LeaderChange, LevelLimit, Levelup,
		Login, Mail, MailList, MakeCard, Manufacture, NetworkError, NoneGold, PieceDungeon, PvpEnterRoom, Quest, Shop,
		SlotChange, SlotReset, Tournament, sellhero
	}
	// GetTutorialClear/EndTutorial numbers (1-based): Deck 3, PVP 6, BossRaidOne..Three 7..9 (UIBossRaid).
	public enum TutorialIndex { None, Battle, Exploration, Deck, Traning, FriendAdd, PVP, BossRaidOne, BossRaidTwo, BossRaidThree, Starter, Other }
	// UIFriendList gates the FriendAdd tutorial with it.
	public enum TutorialClear { Login = (int)TutorialIndex.FriendAdd }
}
