/*
 * Holds the monster stat table and the element property table as a lazily built singleton, filled
 * from two static text tables on the first read of I. The getter hands each string to
 * XMLMiniParser, fills MobInfos through MobDataTable and MobPlusInfos through
 * MobPropertyDataTable, then empties both strings, so they must be assigned before that first
 * read. MobDataTable also builds the four fixed spawn orderings. Each loader reports its table as
 * loaded to the shared ReadData. Lookups scan the stored values for a matching field, and
 * GetMobInfo(int,int) returns a copy whose stats are grown to a given level.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class MobData
{
    /// <summary>
    /// Raw table text for MobInfos; must be assigned before the first read of I, which parses it
    /// once and then resets it to empty.
    /// </summary>
    public static string szMobData = string.Empty;
    /// <summary>
    /// Raw table text for MobPlusInfos, parsed and emptied by the same first read of I.
    /// </summary>
    public static string szMobPropertyData = string.Empty;

    /// <summary>
    /// One row of the monster table; most fields come straight from a column of the same or a
    /// similar name in MobDataTable, and the stat fields hold base values that GetMobInfo(int,int)
    /// grows by level.
    /// </summary>
    public struct MobInfo
    {
        public int MobAccountID;
        public int Index;
        public int Rating;
        public int Tier;
        public string Name;
        public string imageName;
        public float Size;
        public float Height;
        public float UIHeight;
        public float Near;
        public string Icon;

        public EUtil.MobProperty eProperty;
        public int Cost;
        public EUtil.MobMainType eMainType;
        public EUtil.MobSubType eSubType;
        public int EvolutionMobIndex;
        public int Price;
        public int BattleGold;
        public int Texture;  // 몹 이미지 타입
        public int AttackIndex;

        /// <summary>
        /// Set to 0, 1 or 2 by MobDataTable: one for each of the SkillIndex0 and SkillIndex1
        /// columns whose text is not exactly "-1".
        /// </summary>
        public int SkillTotalCnt;
        public int SkillIndex0;
        public int SkillIndex1;
        public int SkillIcon1;
        public int SkillIcon2;
        public int AttackCnt;

        public int Skill0Cnt;
        public int Skill1Cnt;
        //배율데이터
        public int SkillInvokePercent;
        public int InvokeCondition;
        
        public float PlusSkillPercent;
        public int PlusAttackCnt;
        public int PlusSkillCnt;
        /// <summary>
        /// Always four entries, filled from PassiveSkill0Index to PassiveSkill3Index; being an
        /// array, it is shared by every copy of the same MobInfo, including the copies GetMobInfo
        /// returns.
        /// </summary>
        public int[] PassiveSkillIndexs;

        public int EquipItemCount;

        /// <summary>
        /// "Skill00" when the Skill0name column is 0, "Skill01" when it is 1, and empty for any
        /// other number; Skill1Name follows the same rule from Skill1name.
        /// </summary>
        public string Skill0Name;
        public string Skill1Name;	

        public int Hp;
        /// <summary>
        /// Step1 fields add once per level above 1 and Step2 fields once per level above 20; the
        /// same pairing holds for attack, defense, critical chance, critical damage and critical
        /// resist.
        /// </summary>
        public float HPIncreaseStep1;
        public float HPIncreaseStep2;
        public int Attack;
        public float AttIncreaseStep1;
        public float AttIncreaseStep2;
        public int Defense;
        public float DefIncreaseStep1;
        public float DefIncreaseStep2;
        public float CriticalPercent;	
        public float CCIncreaseStep1;
        public float CCIncreaseStep2;
        public float CriticalDamage;	
        public float CDRIncreaseStep1;	
        public float CDRIncreaseStep2;
        public float CriticalResist;
        public float CRIncreaseStep1;
        public float CRIncreaseStep2;
        /// <summary>
        /// Read from the DodgeChance column, while Accuracy comes from HitChance.
        /// </summary>
        public float Avoid;
        public float Accuracy;
        public float DefenceDivisor;	
        public float GetMagicPointOnAttack;	
        public float GetMagicPointOnDefence;

        public int LeaderSkillIndex;
        public string Desc;
    };

    /// <summary>
    /// One row of the property table, found by its eProperty value through GetMobPlusInfo.
    /// </summary>
    public struct MobProperty
    {
        public EUtil.MobProperty eProperty;
        public float free;
        public float water;
        public float fire;
        public float wind;
        public float earth;
    };

    /// <summary>
    /// Each instance holds one ordering of the values 0 to 3 across its four fields;
    /// CreateRandPointData builds the four instances kept in spRand.
    /// </summary>
    public struct SpwanPoint
    {
        public int one;
        public int two;
        public int three;
        public int four;
    };

    public MobData()
    {

    }

    private static MobData i;

    /// <summary>
    /// On first access creates the instance, loads the mob table and then the property table, and
    /// empties both source strings; every later access returns the same instance until Delete.
    /// </summary>
    public static MobData I
    {
        get
        {
            if( i == null )
            {
                i = new MobData();
                ArrayList kArray = XMLMiniParser.ParseString( szMobData, EUtil.DataType.MobData );
                i.MobDataTable( kArray );

                kArray = XMLMiniParser.ParseString( szMobPropertyData, EUtil.DataType.MobPropertyPlus );
                i.MobPropertyDataTable( kArray );

                szMobData = string.Empty;
                szMobPropertyData = string.Empty;
            }

            return i;
        }
    }

    public static void Delete()
    {
        if( i != null ) 
        {
            i.MobInfos = null;		
            i.MobPlusInfos = null;

            i = null;	
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Keys are row positions in the parsed list, starting at 1, not the mob Index, which is why
    /// every lookup scans Values instead of indexing by key.
    /// </summary>
    public System.Collections.Generic.IDictionary<int, MobInfo> MobInfos = new System.Collections.Generic.SortedDictionary<int, MobInfo>();
    public System.Collections.Generic.IDictionary<int, MobProperty> MobPlusInfos = new System.Collections.Generic.SortedDictionary<int, MobProperty>();

    /// <summary>
    /// Counts the levels beyond 20 for the second growth step: Level 23 gives 3, and any level up
    /// to 20 gives 0.
    /// </summary>
    int ResLevel( int Level )
    {
        if (Level > 20)
            return (Level - 20);
        return 0;
    }
    /// <summary>
    /// Returns a copy of the first mob whose Index matches, with six stats grown for Level, or null
    /// if none; the stored entry keeps its base values because MobInfo is a struct.
    /// </summary>
    public MobInfo? GetMobInfo( int MobIndex, int Level )
    {
        foreach(MobInfo mob in MobInfos.Values)
        {
            if( mob.Index == MobIndex )
            {
                MobInfo kMob = mob;
                // Each growth term is cut to int on its own before adding: for Attack 100,
                // AttIncreaseStep1 2.5 and AttIncreaseStep2 4 at Level 25, (int)(24 * 2.5) = 60
                // plus (int)(5 * 4) = 20 gives 180. At Level 1 both terms are 0.
                kMob.Attack += (int)((Level - 1) * kMob.AttIncreaseStep1) + (int)(ResLevel(Level) * kMob.AttIncreaseStep2);
                kMob.Defense += (int)((Level - 1) * kMob.DefIncreaseStep1) + (int)(ResLevel(Level) * kMob.DefIncreaseStep2);
                kMob.Hp += (int)((Level - 1) * kMob.HPIncreaseStep1) + (int)(ResLevel(Level) * kMob.HPIncreaseStep2);
                // The three critical stats stay float, so their growth is not truncated.
                kMob.CriticalPercent += ((Level - 1) * kMob.CCIncreaseStep1 + ResLevel(Level) * kMob.CCIncreaseStep2);
                kMob.CriticalDamage += ((Level - 1) * kMob.CDRIncreaseStep1 + ResLevel(Level) * kMob.CDRIncreaseStep2);
                kMob.CriticalResist += ((Level - 1) * kMob.CRIncreaseStep1 + ResLevel(Level) * kMob.CRIncreaseStep2);
                
                return kMob;
            }
        }

        return null;
    }

    // 몹북에 등록될수 있는 몹 숫자 ( 특정 인덱스 ) - 지금은 10000이 기준
    public int GetHeroBookMobCount()
    {
        int cnt = 0;

        foreach( MobInfo mob in MobInfos.Values )
        {
            // Strictly below, so a mob whose Index is exactly 10000 is not counted.
            if( mob.Index < 10000 )
                ++cnt;
        }

        return cnt;
    }

	/// <summary>
	/// Base values with no level growth; returns the first match in key order, or null.
	/// </summary>
	public MobInfo? GetMobInfo( int MobIndex )
	{
		foreach(MobInfo mob in MobInfos.Values)
		{
			if( mob.Index == MobIndex )
				return mob;
		}
			
		return null;
	}

    /// <summary>
    /// Linear scan; returns the first property row with the given eProperty, or null.
    /// </summary>
    public MobProperty? GetMobPlusInfo( EUtil.MobProperty eP )
    {
        foreach( MobProperty mob in MobPlusInfos.Values )
        {
            if (mob.eProperty == eP)
                return mob;
        }

        return null;
    }

    /// <summary>
    /// Turns each parsed row, a Hashtable of column name to text, into a MobInfo, starting at entry
    /// 1, so entry 0 of the list is never read as a mob. A missing column makes ToString throw on
    /// null, and text that int.Parse or float.Parse cannot read throws too, stopping the load
    /// before spRand is built and before the table is marked loaded.
    /// </summary>
    public void MobDataTable(ArrayList pData)
    {
        for( int i =1; i < pData.Count; ++i )
        {
            MobInfo mob = new MobInfo();
            Hashtable htMData = (Hashtable)pData[i];
            string szIdx = htMData["Index"].ToString();
            mob.Index = int.Parse(szIdx);
            string szRating = htMData["Rating"].ToString();
            mob.Rating = int.Parse(szRating);
            string szTier = htMData["Tier"].ToString();
            mob.Tier = int.Parse(szTier);
            mob.Name = htMData["Name"].ToString();
            mob.imageName = htMData["Image"].ToString();
            mob.Icon = htMData["Icon"].ToString();
            string szSize = htMData["Size"].ToString();
            // Floats use the invariant culture, so text such as "1.5" parses the same whatever the
            // device's regional settings.
            mob.Size = float.Parse(szSize, CultureInfo.InvariantCulture);
            string szHeight = htMData["Height"].ToString();
            mob.Height = float.Parse(szHeight, CultureInfo.InvariantCulture);
            string UIHeight = htMData["UIHeight"].ToString();
            mob.UIHeight = float.Parse(UIHeight, CultureInfo.InvariantCulture);
            string near = htMData["Near"].ToString();
            mob.Near = float.Parse(near, CultureInfo.InvariantCulture);

            string szProperty = htMData["Property"].ToString();
            mob.eProperty = (EUtil.MobProperty)int.Parse(szProperty);
            string szCost = htMData["Cost"].ToString();
            mob.Cost = int.Parse(szCost);
            mob.eMainType = (EUtil.MobMainType)int.Parse(htMData["MainType"].ToString());
            mob.eSubType = (EUtil.MobSubType)int.Parse(htMData["SubType"].ToString()); 
            mob.EvolutionMobIndex = int.Parse(htMData["EvolutionMobIndex"].ToString()); 
            string szPrice = htMData["Price"].ToString();
            mob.Price = int.Parse(szPrice);
            string szBattleGold = htMData["BattleGold"].ToString();
            mob.BattleGold = int.Parse(szBattleGold);
            string szTexture = htMData["Texture"].ToString();
            mob.Texture = int.Parse(szTexture);
            // -1 이면 보통 몹.
            string szAttIndex = htMData["AttackIndex"].ToString();
            // Only the exact text "-1" takes the else branch; any other text, such as "-01", goes
            // through int.Parse.
            if( !szAttIndex.Equals("-1") ) 
                mob.AttackIndex = int.Parse(szAttIndex);
            else
                mob.AttackIndex = -1;

            int skilTotalCnt = 0;
            string szSkillIndex0 = htMData["SkillIndex0"].ToString();
            if( !szSkillIndex0.Equals("-1") ) 
            { 
                mob.SkillIndex0 = int.Parse(szSkillIndex0); 
                skilTotalCnt++; 
            }
            else
                mob.SkillIndex0 = -1;

            string szSkillIndex1 = htMData["SkillIndex1"].ToString();
            if( !szSkillIndex1.Equals("-1") ) 
            { 
                mob.SkillIndex1 = int.Parse(szSkillIndex1); 
                skilTotalCnt++; 
            }
            else
                mob.SkillIndex1 = -1;

            mob.SkillTotalCnt = skilTotalCnt;


            string szEquipItemCount = htMData["EquipItemCount"].ToString();
            mob.EquipItemCount = int.Parse(szEquipItemCount);

            string szSkillIcon1 = htMData["SkillIcon1"].ToString();
            mob.SkillIcon1 = int.Parse(szSkillIcon1);
            string szSkillIcon2 = htMData["SkillIcon2"].ToString();
            mob.SkillIcon2 = int.Parse(szSkillIcon2);

            string AttackCnt = htMData["AttackCnt"].ToString();
            mob.AttackCnt = int.Parse(AttackCnt);
            string Skill0Cnt = htMData["Skill0Cnt"].ToString();
            mob.Skill0Cnt = int.Parse(Skill0Cnt);
            string Skill1Cnt = htMData["Skill1Cnt"].ToString();
            mob.Skill1Cnt = int.Parse(Skill1Cnt);

            //배율데이터
            string szSkillInvokePercent = htMData["SkillInvokePercent"].ToString();
            mob.SkillInvokePercent = int.Parse(szSkillInvokePercent);
            string szInvokeCondition = htMData["InvokeCondition"].ToString();
            mob.InvokeCondition = int.Parse(szInvokeCondition);

            // The PlusSkillInvokePercent column feeds the PlusSkillPercent field.
            string szPlusSkillInvokePercent = htMData["PlusSkillInvokePercent"].ToString();
            mob.PlusSkillPercent = float.Parse(szPlusSkillInvokePercent, CultureInfo.InvariantCulture);
            string szPlusAttackCnt = htMData["PlusAttackCnt"].ToString();
            mob.PlusAttackCnt = int.Parse(szPlusAttackCnt);
            string szPlusSkillCnt = htMData["PlusSkillCnt"].ToString();
            mob.PlusSkillCnt = int.Parse(szPlusSkillCnt);


            string sz = htMData["Skill0name"].ToString();
            int i0 = int.Parse(sz);
            if (i0 == 0)
                mob.Skill0Name = "Skill00";
            else if (i0 == 1)
                mob.Skill0Name = "Skill01";
            else
                mob.Skill0Name = string.Empty;

            string sz2 = htMData["Skill1name"].ToString();
            int i1 = int.Parse(sz2);
            if (i1 == 0)
                mob.Skill1Name = "Skill00";
            else if (i1 == 1)
                mob.Skill1Name = "Skill01";
            else
                mob.Skill1Name = string.Empty;	

            // Several stat columns are named differently from their fields: HitPoint fills Hp,
            // Defence fills Defense, CriticalChance fills CriticalPercent and CriticalDamageRate
            // fills CriticalDamage.
            string szHitPoint = htMData["HitPoint"].ToString();
            mob.Hp = int.Parse(szHitPoint);
            string szHPIncreaseStep1 = htMData["HPIncreaseStep1"].ToString();
            mob.HPIncreaseStep1 = float.Parse(szHPIncreaseStep1, CultureInfo.InvariantCulture);
            string szHPIncreaseStep2 = htMData["HPIncreaseStep2"].ToString();
            mob.HPIncreaseStep2 = float.Parse(szHPIncreaseStep2, CultureInfo.InvariantCulture);
            string szAttack = htMData["Attack"].ToString();
            mob.Attack = int.Parse(szAttack);
            string szAttackStep1 = htMData["AttIncreaseStep1"].ToString();
            mob.AttIncreaseStep1 = float.Parse(szAttackStep1, CultureInfo.InvariantCulture);
            string szAttackStep2 = htMData["AttIncreaseStep2"].ToString();
            mob.AttIncreaseStep2 = float.Parse(szAttackStep2, CultureInfo.InvariantCulture);
            string szDefence = htMData["Defence"].ToString();
            mob.Defense = int.Parse(szDefence);
            string szDefenceStep1 = htMData["DefIncreaseStep1"].ToString();
            mob.DefIncreaseStep1 = float.Parse(szDefenceStep1, CultureInfo.InvariantCulture);
            string szDefenceStep2 = htMData["DefIncreaseStep2"].ToString();
            mob.DefIncreaseStep2 = float.Parse(szDefenceStep2, CultureInfo.InvariantCulture);
            string szCriticalChance = htMData["CriticalChance"].ToString();
            mob.CriticalPercent = float.Parse(szCriticalChance, CultureInfo.InvariantCulture);
            string szCCIncreaseStep1 = htMData["CCIncreaseStep1"].ToString();
            mob.CCIncreaseStep1 = float.Parse(szCCIncreaseStep1, CultureInfo.InvariantCulture);
            string szCCIncreaseStep2 = htMData["CCIncreaseStep2"].ToString();
            mob.CCIncreaseStep2 = float.Parse(szCCIncreaseStep2, CultureInfo.InvariantCulture);

            string szCriticalDamageRate = htMData["CriticalDamageRate"].ToString();
            mob.CriticalDamage = float.Parse(szCriticalDamageRate, CultureInfo.InvariantCulture);
            string szCDRIncreaseStep1 = htMData["CDRIncreaseStep1"].ToString();
            mob.CDRIncreaseStep1 = float.Parse(szCDRIncreaseStep1, CultureInfo.InvariantCulture);
            string szCDRIncreaseStep2 = htMData["CDRIncreaseStep2"].ToString();
            mob.CDRIncreaseStep2 = float.Parse(szCDRIncreaseStep2, CultureInfo.InvariantCulture);

            string szCriticalResist = htMData["CriticalResist"].ToString();
            mob.CriticalResist = float.Parse(szCriticalResist, CultureInfo.InvariantCulture);
            string CRIncreaseStep1 = htMData["CRIncreaseStep1"].ToString();
            mob.CRIncreaseStep1 = float.Parse(CRIncreaseStep1, CultureInfo.InvariantCulture);
            string CRIncreaseStep2 = htMData["CRIncreaseStep2"].ToString();
            mob.CRIncreaseStep2 = float.Parse(CRIncreaseStep2, CultureInfo.InvariantCulture);

            string szAvoid = htMData["DodgeChance"].ToString();
            mob.Avoid = float.Parse(szAvoid, CultureInfo.InvariantCulture);
            string szAccuracy = htMData["HitChance"].ToString();
            mob.Accuracy = float.Parse(szAccuracy, CultureInfo.InvariantCulture);

            string szDefenceDivisor = htMData["DefenceDivisor"].ToString();
            string szGetMagicPointOnAttack = htMData["GetMagicPointOnAttack"].ToString();
            string szGetMagicPointOnDefence = htMData["GetMagicPointOnDefence"].ToString();

            mob.DefenceDivisor = float.Parse(szDefenceDivisor, CultureInfo.InvariantCulture);
            mob.GetMagicPointOnAttack = float.Parse(szGetMagicPointOnAttack, CultureInfo.InvariantCulture);
            mob.GetMagicPointOnDefence = float.Parse(szGetMagicPointOnDefence, CultureInfo.InvariantCulture);

            mob.Desc = htMData["Desc"].ToString();	
            string szLeaderSkillIndex = htMData["LeaderSkillIndex"].ToString();
            mob.LeaderSkillIndex = int.Parse(szLeaderSkillIndex);	
            mob.PassiveSkillIndexs = new int[4];
            string sz0 = htMData["PassiveSkill0Index"].ToString();
            string sz1 = htMData["PassiveSkill1Index"].ToString();
            string sz2_ = htMData["PassiveSkill2Index"].ToString();
            string sz3 = htMData["PassiveSkill3Index"].ToString();
            mob.PassiveSkillIndexs[0] = int.Parse(sz0);
            mob.PassiveSkillIndexs[1] = int.Parse(sz1);
            mob.PassiveSkillIndexs[2] = int.Parse(sz2_);
            mob.PassiveSkillIndexs[3] = int.Parse(sz3);

            // Keyed by row position, so within one call Add meets no duplicate key even when two
            // rows share an Index; the lookups then return the earlier row.
            MobInfos.Add( i, mob );
        }

        // spRand exists only after this runs, so GetRandSpPos needs the mob table to be loaded
        // first.
        spRand = new System.Collections.Generic.List<SpwanPoint>();
        CreateRandPointData();

        SingletonMono<Managers>.I.ReadData.SetLoadedData(EUtil.DataType.MobData, true);
    }

    public System.Collections.Generic.List<SpwanPoint> spRand;
    /// <summary>
    /// Adds four fixed orderings in the order one, two, three, four, so GetRandSpPos(0) gives 0, 1,
    /// 2, 3 and GetRandSpPos(3) gives 0, 3, 1, 2.
    /// </summary>
    void CreateRandPointData()
    {
        SpwanPoint one = new SpwanPoint();
        one.one		= 0;
        one.two		= 1;
        one.three		= 2;
        one.four		= 3;

        SpwanPoint two = new SpwanPoint();
        two.one		= 1;
        two.two		= 0;
        two.three		= 3;
        two.four		= 2;

        SpwanPoint three = new SpwanPoint();
        three.one		= 2;
        three.two		= 3;
        three.three	= 0;
        three.four		= 1;

        SpwanPoint four = new SpwanPoint();
        four.one		= 0;
        four.two		= 3;
        four.three	= 1;
        four.four		= 2;

        spRand.Add(one);
        spRand.Add(two);
        spRand.Add(three);
        spRand.Add(four);
    }

    /// <summary>
    /// Valid for i from 0 to 3; any other value makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public SpwanPoint GetRandSpPos(int i)
    {
        return spRand[i];
    }

    /// <summary>
    /// Uses the same row loop as MobDataTable, starting at entry 1 and keying by row position; it
    /// reads Property and the water, fire, wind and earth columns, the last four as
    /// invariant-culture floats.
    /// </summary>
    public void MobPropertyDataTable(ArrayList pData)
    {
        for( int i =1; i < pData.Count; ++i )
        {
            MobProperty mob = new MobProperty();
            Hashtable htMData = (Hashtable)pData[i];

            string szIdx = htMData["Property"].ToString();
            mob.eProperty = (EUtil.MobProperty)int.Parse(szIdx);

            string s = string.Empty;
            s = htMData["water"].ToString();
            mob.water = float.Parse(s, CultureInfo.InvariantCulture);

            s = htMData["fire"].ToString();
            mob.fire = float.Parse(s, CultureInfo.InvariantCulture);

            s = htMData["wind"].ToString();
            mob.wind = float.Parse(s, CultureInfo.InvariantCulture);


            s = htMData["earth"].ToString();
            mob.earth = float.Parse(s, CultureInfo.InvariantCulture);


            MobPlusInfos.Add(i, mob);
        }

        SingletonMono<Managers>.I.ReadData.SetLoadedData( EUtil.DataType.MobPropertyPlus, true );
    }
}
