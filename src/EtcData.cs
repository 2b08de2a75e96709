/*
 * Holds game-wide tuning numbers as static fields and overwrites them from a key/value table given
 * at load time. Fields with initializers act as built-in defaults, while fields without one stay 0
 * until a matching row arrives. EtcDataTable walks the rows and maps each row's Index text to a
 * case number through the lazily built KeyHash. It then parses Value into the matching field, as
 * an int or as an invariant-culture float. After the last row it reports the EtcData type as
 * loaded to the ReadData object of the Managers singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class EtcData
{
    /// <summary>
    /// An initial value here is kept only when the table has no row for its key. For example, a row
    /// for AttackSkillPointMin replaces 2 with the parsed number, and a later row with the same key
    /// replaces it again.
    /// </summary>
    public static int AttackSkillPointMin = 2;  //공격형 스킬포인트 최소값
    public static int AttackSkillPointMax = 4;  //공격형 스킬포인트 최대값
    public static int SkillSkillPointMin = 2;   //스킬형 스킬포인트 최소값
    public static int SkillSkillPointMax = 4;   //스킬형 스킬포인트 최대값
    /// <summary>
    /// DefenceInc through SkillDefenceActiveInc are floats, so their cases use float.Parse. If a
    /// field here becomes int, its float.Parse assignment no longer compiles. If an int field
    /// becomes float, its int.Parse case still compiles but throws on a value such as "0.5".
    /// </summary>
    public static float DefenceInc = 0.3f;      //방어형 기본 [방어자세] 공격자세 대미지 감소율
    public static float AttackDefenceActiveInc = 1.4f; //리더몬스터 공격형 기본 [공격자세] 공격력 증가율
    public static float SkillDefenceActiveInc = 2; //리더몬스터 스킬형 기본 [스킬자세] 노멀스킬 데미지 증가율
    /// <summary>
    /// These two are whole numbers, so a table value of "5" works but "5.5" makes int.Parse throw.
    /// </summary>
    public static int CriPercentProperty = 5; //속성 일치시 치명확률
    public static int CriPercentNoneProperty = 1; //속성 불일치시 치명확률
    public static float CriPercentDamage = 1.5f; //치명타 대미지 증가율
    public static int RatingInc = 1;			//레이팅 포인트 차이
    public static float TurnDelayTime = 2;		//턴 사이 딜레이(전투 속도 조절)
    public static float HpPercentBossMinHpTarget = 30.0f; 	//보스몬스터 최소 체력 타겟 발동 %
    public static float HpPercentNoBossMinHpTarget = 30.0f; 	//일반몬스터 최소 체력 타겟 발동 %
    /// <summary>
    /// HeroTurnEndDelay and EnemyTurnEndDelay have no entry in KeyHash, so the table can never
    /// change them; only these initializers or assignments elsewhere set them.
    /// </summary>
    public static float HeroTurnEndDelay = 0.7f;
    public static float EnemyTurnEndDelay = 1.2f;

    //아레나
    public static int AttackHpPointMin = 2;
    public static int AttackHpPointMax = 4;
    /// <summary>
    /// LimitInventoryCount and MAXInventoryCount are separate keys (85 and 24) stored in separate
    /// fields, so a row for one leaves the other unchanged.
    /// </summary>
    public static int LimitInventoryCount = 150;	//최대 인벤 갯수
    public static int InventoryBuyPrice = 100;		//인벤토리 구입 비용 크리스탈
    /// <summary>
    /// Despite its default of 10, this field is key 60, and a table row replaces the 10 like any
    /// other value.
    /// </summary>
    public static int DuelTurnDelayOverTime = 10;		//턴 사이 딜레이(턴 시간 초과)
    public static int NormalDungeonMAXInstalment = 99;		//일반던전 최대 할부 갯수
    public static int MAXMasterRefUserLevel = 60;
    public static int UseClearTicketCount = 1;
    public static int DungeonReplayJalsanix = 25; // 던전 리플레이비용 크리스탈
    public static float GameSpeed = 1.0f; //게임 배속 기본 1
    public static int EquipUniqueOptionCost = 100; //유니크 옵션 재굴림
    public static int EquipNormalOptionCost = 10000; //쓸만한 옵션 재굴림
    public static int LocalPushTimeGift = 19; //알림 시간 슬롯머신 살때 또는 상점에 있는것 구입할때
    public static int LocalPushSwitchGift = 1; //알림 설정 슬롯머신 살때 또는 상점에 있는것 구입할때
    public static int FreeBonus4thPieceAmount = 20; // 부활석 무료 보너스 구매 갯수
    public static int FreeBonus4thPieceCost = 90; // 부활석 무료 보너스 구매 비용

    /// <summary>
    /// The fields from here on have no initializer, so each is 0 until EtcDataTable reads a row for
    /// its key. Reading one before the table is applied gives 0, not a usable limit, cost or time.
    /// </summary>
    public static int TranscendenceMAXLevel;
    public static int MonsterBasicMAXLevel;
    public static int SearchGuildPowerMIN;
    public static int SearchGuildPowerMAX;
    public static int SearchGuildJoinConditionMIN;
    public static int SearchGuildJoinConditionMAX;
    public static int RequireGoldGuildCreation;
    public static int GuildMarkAMax;
    public static int GuildMarkBMax;
    public static int MAXInventoryCount;
    public static int MAXMonsterCount;
    /// <summary>
    /// Filled from the table key GuildBattleGuildBonus (case 26); KeyHash has no key spelled like
    /// this field's name.
    /// </summary>
    public static int GuildBattleBonus;
    public static int RaidBossEnterCost;
    public static int RaidBossMAXJoinCount;
    public static int ConsumeAPMonsterBattle;
    public static int ConsumeAPPieceDungeon;
    public static int ConsumeAPDailyDungeon;
    public static int MAXBattleCountPieceDungeon;
    public static int LimitBattleCountPieceDungeon;
    public static int MAXBattleCountDailyDungeon;
    public static int PieceDungeonBattleCountPrice;
    public static int RaidBossTimeStep1;
    public static int RaidBossTimeStep2;
    public static int WinningStreakBonus1;
    public static int WinningStreakBonus2;
    public static int WinningStreakBonus3;
    public static int WinningStreakBonus4;
    public static int WinningStreakBonus5;
    public static int WinningStreakBonus6;
    public static int WinningStreakBonus7;
    public static int WinningStreakBonus8;
    public static int WinningStreakBonus9;
    public static int WinningStreakBonus10;
    public static int WinDC_Normal;
    public static int LoseDC_Normal;
    public static int WinDS_Normal;
    public static int LoseDS_Normal;
    public static int WinDC_RealTime;
    public static int LoseDC_RealTime;
    public static int WinDS_RealTime;
    public static int LoseDS_RealTime;
    public static int DifficultyBonus_Nightmare;
    public static int DifficultyBonus_Hell;
    public static int DuelTurnDelayTime;
    public static int DuelRoundDelayTime;
    public static int DuelBattleCountPrice;
    public static int LimitBattleCountDuel;
    public static int FriendPointWaitingTime;
    public static int MAXFriendshipPoint;
    /// <summary>
    /// Filled from the table key LimitFPReceivePerDay (case 80); KeyHash has no key spelled like
    /// this field's name.
    /// </summary>
    public static int DailyMaxFriendshipPoint;
    public static int InstalmentGoldConstant;
    public static int InstalmentGoldMAXCount;
    public static int RaidBossLevelBase;
    public static int UnequipCost;
    public static int MAXCaptureCountPerBattle;
    public static int RefillCaptureCountPrice;
    public static int RefillMasterSkillPrice;
    public static int ActionPointChargeTime;
    public static int ActionPointChargeAmount;

    /// <summary>
    /// Maps each accepted table key to its switch case number. It starts null, is built while the
    /// first row is handled, and is then reused by later rows and later calls. Lookups use the
    /// default string comparer, so keys match only by exact, case-sensitive text.
    /// </summary>
    static Dictionary<string, int> KeyHash = null;

    public static void Delete()
    {
    }

    /// <summary>
    /// Applies a loaded table to the static fields. pData holds Hashtable rows, each with an
    /// "Index" cell naming the key and a "Value" cell holding the value as text. Example: for rows
    /// [r0, {Index:"GameSpeed", Value:"1.5"}, {Index:"UnequipCost", Value:"300"}], r0 is not read,
    /// GameSpeed becomes 1.5f and UnequipCost becomes 300. An empty list, or a list with a single
    /// element, changes no field but still sets the loaded flag.
    /// </summary>
    public static void EtcDataTable(ArrayList pData)
    {
        int i;

        // Starting at 1 skips the first element whatever it holds. Rows are applied in list order,
        // so when a key appears twice, the later row's value is the one kept.
        for (i = 1; i < pData.Count; i++)
        {
            // Every element after the first must be a Hashtable. Any other type makes this cast
            // throw, which stops the load before the loaded flag is set.
            Hashtable item = (Hashtable)pData[i];

            // Both cells are turned into text with ToString, so a cell stored as a number and a
            // cell stored as text are treated the same. Value is only parsed when Index names a
            // known key.
            string Index = item["Index"].ToString();
            string Value = item["Value"].ToString();

            if (Index != null)
            {
                // The dictionary is built on first use rather than when the class loads. Its
                // capacity of 89 equals the number of keys, numbered 0 to 88, so it does not need
                // to grow while the initializer fills it.
                if (KeyHash == null)
                {
                    // Key text must match the table's Index exactly. The numbers are only labels
                    // for the switch below, so adding a key means adding an entry here with a new
                    // number and a case with that same number. A number with no case is looked up
                    // and then ignored.
                    KeyHash = new Dictionary<string, int>(89)
                    {
                        {"AttackSkillPointMin" , 0},
                        {"AttackSkillPointMax" , 1},
                        {"SkillSkillPointMin" , 2},
                        {"SkillSkillPointMax" , 3},
                        {"DefenceInc" , 4},
                        {"AttackDefenceActiveInc" , 5},
                        {"SkillDefenceActiveInc" , 6},
                        {"CriPercentProperty" , 7},
                        {"CriPercentNoneProperty" , 8},
                        {"CriPercentDamage" , 9},
                        {"RatingInc" , 10},
                        {"TurnDelayTime" , 11},
                        {"HpPercentBossMinHpTarget" , 12},
                        {"HpPercentNoBossMinHpTarget" , 13},
                        {"AttackHpPointMin" , 14},
                        {"AttackHpPointMax" , 15},
                        {"TranscendenceMAXLevel" , 16},
                        {"SearchGuildPowerMIN" , 17},
                        {"SearchGuildPowerMAX" , 18},
                        {"SearchGuildJoinConditionMIN" , 19},
                        {"SearchGuildJoinConditionMAX" , 20},
                        {"RequireGoldGuildCreation" , 21},
                        {"GuildMarkAMax" , 22},
                        {"GuildMarkBMax" , 23},
                        {"MAXInventoryCount" , 24},
                        {"MAXMonsterCount" , 25},
                        {"GuildBattleGuildBonus" , 26},
                        {"MonsterBasicMAXLevel" , 27},
                        {"RaidBossEnterCost" , 28},
                        {"RaidBossMAXJoinCount" , 29},
                        {"ConsumeAPMonsterBattle" , 30},
                        {"ConsumeAPPieceDungeon" , 31},
                        {"ConsumeAPDailyDungeon" , 32},
                        {"MAXBattleCountPieceDungeon" , 33},
                        {"LimitBattleCountPieceDungeon" , 34},
                        {"MAXBattleCountDailyDungeon" , 35},
                        {"PieceDungeonBattleCountPrice" , 36},
                        {"RaidBossTimeStep1" , 37},
                        {"RaidBossTimeStep2" , 38},
                        {"WinningStreakBonus1" , 39},
                        {"WinningStreakBonus2" , 40},
                        {"WinningStreakBonus3" , 41},
                        {"WinningStreakBonus4" , 42},
                        {"WinningStreakBonus5" , 43},
                        {"WinningStreakBonus6" , 44},
                        {"WinningStreakBonus7" , 45},
                        {"WinningStreakBonus8" , 46},
                        {"WinningStreakBonus9" , 47},
                        {"WinningStreakBonus10" , 48},
                        {"WinDC_Normal" , 49},
                        {"LoseDC_Normal" , 50},
                        {"WinDS_Normal" , 51},
                        {"LoseDS_Normal" , 52},
                        {"WinDC_RealTime" , 53},
                        {"LoseDC_RealTime" , 54},
                        {"WinDS_RealTime" , 55},
                        {"LoseDS_RealTime" , 56},
                        {"DifficultyBonus_Nightmare" , 57},
                        {"DifficultyBonus_Hell" , 58},
                        {"DuelTurnDelayTime" , 59},
                        {"DuelTurnDelayOverTime" , 60},
                        {"DuelRoundDelayTime" , 61},
                        {"DuelBattleCountPrice" , 62},
                        {"FriendPointWaitingTime" , 63},
                        {"MAXFriendshipPoint" , 64},
                        {"NormalDungeonMAXInstalment" , 65},
                        {"InstalmentGoldConstant" , 66},
                        {"InstalmentGoldMAXCount" , 67},
                        {"RaidBossLevelBase" , 68},
                        {"UnequipCost" , 69},
                        {"MAXMasterRefUserLevel" , 70},
                        {"UseClearTicketCount" , 71},
                        {"LimitBattleCountDuel" , 72},
                        {"GameSpeed" , 73},
                        {"MAXCaptureCountPerBattle" , 74},
                        {"RefillCaptureCountPrice" , 75},
                        {"RefillMasterSkillPrice" , 76},
                        {"DungeonReplayJalsanix" , 77},
                        {"ActionPointChargeTime" , 78},
                        {"ActionPointChargeAmount" , 79},
                        {"LimitFPReceivePerDay" , 80},
                        {"EquipUniqueOptionCost" , 81},
                        {"EquipNormalOptionCost" , 82},
                        {"LocalPushTimeGift" , 83},
                        {"LocalPushSwitchGift" , 84},
                        {"LimitInventoryCount" , 85},
                        {"InventoryBuyPrice" , 86},
                        {"FreeBonus4thPieceAmount" , 87},
                        {"FreeBonus4thPieceCost" , 88},
                    };
                }

                int val;
                // Rows whose Index is not in KeyHash are skipped without any error. A misspelled
                // key in the table therefore leaves its field at its initializer value or 0.
                if (KeyHash.TryGetValue(Index, out val))
                {
                    // Each case parses Value and overwrites exactly one field. int.Parse without a
                    // culture argument reads the current culture's number format. Text that
                    // int.Parse or float.Parse cannot read throws FormatException, and a number
                    // outside the int range throws OverflowException. Either exception ends the
                    // load, leaves later rows unapplied and skips the loaded flag.
                    switch (val)
                    {
                        // Example: the row {Index:"AttackSkillPointMin", Value:"3"} looks up 0,
                        // lands here and changes the field from 2 to 3.
                        case 0: AttackSkillPointMin = int.Parse(Value); break;
                        case 1: AttackSkillPointMax = int.Parse(Value); break;
                        case 2: SkillSkillPointMin = int.Parse(Value); break;
                        case 3: SkillSkillPointMax = int.Parse(Value); break;
                        // float.Parse uses the invariant culture, so "0.3" parses the same
                        // under every device locale.
                        case 4: DefenceInc = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 5: AttackDefenceActiveInc = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 6: SkillDefenceActiveInc = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 7: CriPercentProperty = int.Parse(Value); break;
                        case 8: CriPercentNoneProperty = int.Parse(Value); break;
                        case 9: CriPercentDamage = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 10: RatingInc = int.Parse(Value); break;
                        case 11: TurnDelayTime = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 12: HpPercentBossMinHpTarget = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 13: HpPercentNoBossMinHpTarget = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 14: AttackHpPointMin = int.Parse(Value); break;
                        case 15: AttackHpPointMax = int.Parse(Value); break;
                        case 16: TranscendenceMAXLevel = int.Parse(Value); break;
                        case 17: SearchGuildPowerMIN = int.Parse(Value); break;
                        case 18: SearchGuildPowerMAX = int.Parse(Value); break;
                        case 19: SearchGuildJoinConditionMIN = int.Parse(Value); break;
                        case 20: SearchGuildJoinConditionMAX = int.Parse(Value); break;
                        case 21: RequireGoldGuildCreation = int.Parse(Value); break;
                        case 22: GuildMarkAMax = int.Parse(Value); break;
                        case 23: GuildMarkBMax = int.Parse(Value); break;
                        case 24: MAXInventoryCount = int.Parse(Value); break;
                        case 25: MAXMonsterCount = int.Parse(Value); break;
                        // The key text is GuildBattleGuildBonus while the field is
                        // GuildBattleBonus. Renaming either side means keeping this case and its
                        // KeyHash entry in step.
                        case 26: GuildBattleBonus = int.Parse(Value); break;
                        case 27: MonsterBasicMAXLevel = int.Parse(Value); break;
                        case 28: RaidBossEnterCost = int.Parse(Value); break;
                        case 29: RaidBossMAXJoinCount = int.Parse(Value); break;
                        case 30: ConsumeAPMonsterBattle = int.Parse(Value); break;
                        case 31: ConsumeAPPieceDungeon = int.Parse(Value); break;
                        case 32: ConsumeAPDailyDungeon = int.Parse(Value); break;
                        case 33: MAXBattleCountPieceDungeon = int.Parse(Value); break;
                        case 34: LimitBattleCountPieceDungeon = int.Parse(Value); break;
                        case 35: MAXBattleCountDailyDungeon = int.Parse(Value); break;
                        case 36: PieceDungeonBattleCountPrice = int.Parse(Value); break;
                        case 37: RaidBossTimeStep1 = int.Parse(Value); break;
                        case 38: RaidBossTimeStep2 = int.Parse(Value); break;
                        case 39: WinningStreakBonus1 = int.Parse(Value); break;
                        case 40: WinningStreakBonus2 = int.Parse(Value); break;
                        case 41: WinningStreakBonus3 = int.Parse(Value); break;
                        case 42: WinningStreakBonus4 = int.Parse(Value); break;
                        case 43: WinningStreakBonus5 = int.Parse(Value); break;
                        case 44: WinningStreakBonus6 = int.Parse(Value); break;
                        case 45: WinningStreakBonus7 = int.Parse(Value); break;
                        case 46: WinningStreakBonus8 = int.Parse(Value); break;
                        case 47: WinningStreakBonus9 = int.Parse(Value); break;
                        case 48: WinningStreakBonus10 = int.Parse(Value); break;
                        case 49: WinDC_Normal = int.Parse(Value); break;
                        case 50: LoseDC_Normal = int.Parse(Value); break;
                        case 51: WinDS_Normal = int.Parse(Value); break;
                        case 52: LoseDS_Normal = int.Parse(Value); break;
                        case 53: WinDC_RealTime = int.Parse(Value); break;
                        case 54: LoseDC_RealTime = int.Parse(Value); break;
                        case 55: WinDS_RealTime = int.Parse(Value); break;
                        case 56: LoseDS_RealTime = int.Parse(Value); break;
                        case 57: DifficultyBonus_Nightmare = int.Parse(Value); break;
                        case 58: DifficultyBonus_Hell = int.Parse(Value); break;
                        case 59: DuelTurnDelayTime = int.Parse(Value); break;
                        // A value read here replaces the default of 10 declared with the arena
                        // values above, just as the keys without a default replace 0.
                        case 60: DuelTurnDelayOverTime = int.Parse(Value); break;
                        case 61: DuelRoundDelayTime = int.Parse(Value); break;
                        case 62: DuelBattleCountPrice = int.Parse(Value); break;
                        case 63: FriendPointWaitingTime = int.Parse(Value); break;
                        case 64: MAXFriendshipPoint = int.Parse(Value); break;
                        case 65: NormalDungeonMAXInstalment = int.Parse(Value); break;
                        case 66: InstalmentGoldConstant = int.Parse(Value); break;
                        case 67: InstalmentGoldMAXCount = int.Parse(Value); break;
                        case 68: RaidBossLevelBase = int.Parse(Value); break;
                        case 69: UnequipCost = int.Parse(Value); break;
                        case 70: MAXMasterRefUserLevel = int.Parse(Value); break;
                        case 71: UseClearTicketCount = int.Parse(Value); break;
                        case 72: LimitBattleCountDuel = int.Parse(Value); break;
                        // GameSpeed is the only float among keys 16 to 88. A table value of "2"
                        // becomes 2.0f and replaces the default 1.0f.
                        case 73: GameSpeed = float.Parse(Value, CultureInfo.InvariantCulture); break;
                        case 74: MAXCaptureCountPerBattle = int.Parse(Value); break;
                        case 75: RefillCaptureCountPrice = int.Parse(Value); break;
                        case 76: RefillMasterSkillPrice = int.Parse(Value); break;
                        case 77: DungeonReplayJalsanix = int.Parse(Value); break;
                        case 78: ActionPointChargeTime = int.Parse(Value); break;
                        case 79: ActionPointChargeAmount = int.Parse(Value); break;
                        // The key text is LimitFPReceivePerDay while the field is
                        // DailyMaxFriendshipPoint, so a search by field name will not find the key
                        // in the table.
                        case 80: DailyMaxFriendshipPoint = int.Parse(Value); break;
                        case 81: EquipUniqueOptionCost = int.Parse(Value); break;
                        case 82: EquipNormalOptionCost = int.Parse(Value); break;
                        case 83: LocalPushTimeGift = int.Parse(Value); break;
                        case 84: LocalPushSwitchGift = int.Parse(Value); break;
                        case 85: LimitInventoryCount = int.Parse(Value); break;
                        case 86: InventoryBuyPrice = int.Parse(Value); break;
                        case 87: FreeBonus4thPieceAmount = int.Parse(Value); break;
                        case 88: FreeBonus4thPieceCost = int.Parse(Value); break;
                    }
                }
            }
        }

        // This runs once, after every row has been applied, even when no row matched any key. An
        // exception thrown by an earlier row means this call is never reached.
        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.EtcData, true);
    }
}
