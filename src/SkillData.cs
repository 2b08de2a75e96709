using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class SkillData
{
    /// <summary>
    /// SkillDataTable builds this struct with new and never calls Init. Fields that have no column,
    /// such as TurnCnt, therefore stay at their zero defaults.
    /// </summary>
    public struct SkillInfo
    {
        public int Index;
        public string Name;
        public EUtil.AttackType attackType;
        public EUtil.AttackSubType attackSubType1;
        public EUtil.AttackSubType attackSubType2;
        public int Speed;
        public int TurnCnt;
        public float MagnificationValue;
        public float MagnificationIncrease;
        public float ConstantValue;
        public float ConstantIncrease;
        public int AttackBuffIndex1;
        public int AttackBuffIndex2;
        public EUtil.TargetType AttackTargetType;
        public int AttackTargetCnt;
        public int StartEffectImage;
        public int ImageName;
        public float EffectImageSize;
        public string HitEffectImage1;
        public string HitEffectImage2;
        public float PlusEffectSize;
        public int PlusStartEffectImage;
        public int PlusStartEffectImage2;
        public int PlusStartHitEffectImage;
        public string SkillName;
        public string SkillContent;
        public int AIUsableCheck;
        public int MPConsume;
        public int SkillRate;

        public EUtil.TargetType AddBuffTargetType;
        public int AddBuffIndex1;
        public int AddBuffIndex2;
        public int AddBuffTargetCnt;

        public int AttackBuffChance;
        public int AddBuffChance;

        /// <summary>
        /// Sets sentinels: -1 for indexes, images and sizes, the string "-1" for names, None for
        /// target types and 1 for AIUsableCheck. It leaves MagnificationIncrease, ConstantIncrease
        /// and both buff chances unchanged.
        /// </summary>
        public void Init()
        {
            Index = -1;
            Name = "-1";
            attackType = EUtil.AttackType.Attack;
            attackSubType1 = EUtil.AttackSubType.None;
            attackSubType2 = EUtil.AttackSubType.None;
            Speed = 0;
            TurnCnt = 0;
            AttackBuffIndex1 = -1;
            AttackBuffIndex2 = -1;
            MagnificationValue = -1.0f;
            StartEffectImage = -1;
            ImageName = -1;
            EffectImageSize = -1.0f;
            HitEffectImage1 = "-1";
            HitEffectImage2 = "-1";
            PlusEffectSize = -1.0f;
            AttackTargetCnt = -1;
            PlusStartEffectImage = -1;
            PlusStartEffectImage2 = -1;
            PlusStartHitEffectImage = -1;
            SkillName = "-1";
            SkillContent = "-1";
            ConstantValue = 0.0f;
            AttackTargetType = EUtil.TargetType.None;
            AIUsableCheck = 1;
            MPConsume = 0;
            SkillRate = 0;

            AddBuffTargetType = EUtil.TargetType.None;
            AddBuffTargetCnt = 0;

            AddBuffIndex1 = -1;
            AddBuffIndex2 = -1;
        }

        /// <summary>
        /// With a positive level, the localized name is a format string whose {0} receives the tier
        /// Level / 5 + 1, using integer division. For example, level 4 gives 1, level 5 gives 2 and
        /// level 12 gives 3. A level of 0 or below, including the default -1, returns the text
        /// unformatted.
        /// </summary>
        public string GetName(int Level = -1)
        {
            string szText = LangData.Get(SkillName);
            if (Level > 0)
            {
                int value = Level / 5 + 1;
                return string.Format(szText, value);
            }

            return szText;
        }

        public string GetDesc(int Level)
        {
            string szType = CFunc.SkillAttackSubTypeText(attackSubType1);
            string szSubType = CFunc.SkillAttackSubTypeText(attackSubType2);
            string szTargetType = CFunc.TargetTypeText(AttackTargetType, AttackTargetCnt);

            string szText = string.Empty;
            // For a level of 0 or below, the content text stays empty and only the header line is
            // built.
            if (Level > 0)
            {
                // Uses the same tier as GetName. Take MagnificationValue 1.2,
                // MagnificationIncrease 0.1, ConstantValue 50 and ConstantIncrease 10 at level 10:
                // the tier is 3, value1 = (1.2 + 0.3) * 100, about 150, and value2 = 50 + 30 = 80.
                // These fill {0} and {1} of the content text.
                int increase = Level / 5 + 1;
                float value1 = (MagnificationValue + increase * MagnificationIncrease) * 100.0f;
                float value2 = ConstantValue + increase * ConstantIncrease;
                szText = string.Format(LangData.Get(SkillContent), value1, value2);
            }

            // Header line with the text of both sub-types and the target, then the content text on
            // the next line.
            string szDesc = string.Format("[2290FF][{0} - {1}]   [{2}]\n[FFFFFF]{3}", szType, szSubType, szTargetType, szText);

            // This section is appended only when BuffData returns an entry for AttackBuffIndex1.
            // It uses the attack target type and count and formats AttackBuffChance with Text_772.
            BuffData.BuffInfo? buffInfo = BuffData.I.GetBuffInfo(AttackBuffIndex1);
            if (buffInfo != null)
            {
                // Buff name and description come from LangData.GetBuff; the chance text comes from
                // LangData.Get.
                string szBuffName = LangData.GetBuff(buffInfo.Value.Name);
                string szBuffTurn = CFunc.BuffTurnText(buffInfo.Value.TurnCheck, buffInfo.Value.TurnCnt);
                string szTarget = CFunc.TargetTypeText(AttackTargetType, AttackTargetCnt);
                string szAttackChanceDesc = string.Format(LangData.Get("Text_772"), AttackBuffChance);
                string szBuffDesc = LangData.GetBuff(buffInfo.Value.Desc);

                string szSubDesc = string.Format("[2290FF]{0} ({1})   [{2}]   {3}\n[FFFFFF]{4}", szBuffName, szBuffTurn, szTarget, szAttackChanceDesc, szBuffDesc);
                szDesc = szDesc + "\n" + szSubDesc;
            }

            // Same section for AddBuffIndex1, but using the added-buff target type, count and
            // AddBuffChance. When both buffs exist, it is appended after the attack buff section.
            BuffData.BuffInfo? buffInfo2 = BuffData.I.GetBuffInfo(AddBuffIndex1);
            if (buffInfo2 != null)
            {
                string szBuffName = LangData.GetBuff(buffInfo2.Value.Name);
                string szBuffTurn = CFunc.BuffTurnText(buffInfo2.Value.TurnCheck, buffInfo2.Value.TurnCnt);
                string szTarget = CFunc.TargetTypeText(AddBuffTargetType, AddBuffTargetCnt);
                string szAddChanceDesc = string.Format(LangData.Get("Text_772"), AddBuffChance);
                string szBuffDesc = LangData.GetBuff(buffInfo2.Value.Desc);

                string szSubDesc = string.Format("[2290FF]{0} ({1})   [{2}]   {3}\n[FFFFFF]{4}", szBuffName, szBuffTurn, szTarget, szAddChanceDesc, szBuffDesc);
                szDesc = szDesc + "\n" + szSubDesc;
            }

            return szDesc;
        }

        public string GetMpConsume()
        {
            // Puts MPConsume into the localized Text_771 format.
            string szFormat = LangData.Get("Text_771");
            return string.Format(szFormat, MPConsume);
        }
    }

    /// <summary>
    /// Keys are row numbers starting at 1, not skill indexes.
    /// </summary>
    public IDictionary<int, SkillInfo> SkillInfos = new SortedDictionary<int, SkillInfo>();
    public int BuffMaxIndex;

    private static SkillData i;
    public static SkillData I
    {
        get
        {
            if (i == null)
            {
                i = new SkillData();
                ArrayList pData = XMLMiniParser.ParseString(szData, EUtil.DataType.Skill);
                i.SkillDataTable(pData);
                szData = string.Empty;
            }
            return i;
        }
    }

    public static string szData = string.Empty;

    public SkillData() { }

    /// <summary>
    /// Drops the instance and its dictionary; does nothing when no instance exists.
    /// </summary>
    public static void Delete()
    {
        if (i != null)
        {
            i.SkillInfos = null;
            i = null;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Linear scan on the Index field; returns a copy of the first match in row order, or null.
    /// </summary>
    public SkillInfo? GetSkill(int SkillIndex)
    {
        foreach (SkillInfo item in SkillInfos.Values)
        {
            SkillInfo Skill = item;
            if (Skill.Index.Equals(SkillIndex))
            {
                return Skill;
            }
        }
        return null;
    }

    /// <summary>
    /// Each row after pData[0] becomes a SkillInfo stored under key i. Add throws on a repeated
    /// key, so a second call on the same instance fails. A missing column or a non-numeric cell
    /// throws before SetLoadedData is reached.
    /// </summary>
    public void SkillDataTable(ArrayList pData)
    {
        for (int i = 1; i < pData.Count; i++)
        {
            SkillInfo skillData = new SkillInfo();
            Hashtable hTable = (Hashtable)pData[i];
            string szIndex = hTable["Index"].ToString();
            skillData.Index = int.Parse(szIndex);
            skillData.Name = hTable["Name"].ToString();

            // An unrecognised Type string matches no case, so attackType stays at the enum's zero
            // value rather than Init's Attack.
            switch (hTable["Type"].ToString())
            {
                case "Attack":
                    skillData.attackType = EUtil.AttackType.Attack;
                    break;
                case "BuffAttack":
                    skillData.attackType = EUtil.AttackType.BuffAttack;
                    break;
                case "DeBuffAttack":
                    skillData.attackType = EUtil.AttackType.DeBuffAttack;
                    break;
                case "DashAttack":
                    skillData.attackType = EUtil.AttackType.DashAttack;
                    break;
                case "RangeAttack":
                    skillData.attackType = EUtil.AttackType.RangeAttack;
                    break;
            }

            string szSpeed = hTable["Speed"].ToString();
            skillData.Speed = int.Parse(szSpeed);

            string szMagnificationValue = hTable["MagnificationValue"].ToString();
            // With the invariant culture, a period-decimal cell such as 1.5 is read correctly even
            // on a device whose locale uses a comma decimal.
            skillData.MagnificationValue = float.Parse(szMagnificationValue, CultureInfo.InvariantCulture);

            string szMagnificationIncrease = hTable["MagnificationIncrease"].ToString();
            skillData.MagnificationIncrease = float.Parse(szMagnificationIncrease, CultureInfo.InvariantCulture);

            string szConstantValue = hTable["ConstantValue"].ToString();
            skillData.ConstantValue = float.Parse(szConstantValue, CultureInfo.InvariantCulture);

            string szConstantIncrease = hTable["ConstantIncrease"].ToString();
            skillData.ConstantIncrease = float.Parse(szConstantIncrease, CultureInfo.InvariantCulture);

            string szMPConsume = hTable["MPConsume"].ToString();
            skillData.MPConsume = int.Parse(szMPConsume);

            string szTargetType = hTable["AttackTargetType"].ToString();
            // The target type is a numeric enum value, cast without checking that it is a defined
            // member.
            skillData.AttackTargetType = (EUtil.TargetType)int.Parse(szTargetType);

            string szTargetCnt = hTable["AttackTargetCnt"].ToString();
            skillData.AttackTargetCnt = int.Parse(szTargetCnt);

            string szAttackBuffIndex1 = hTable["AttackBuffIndex1"].ToString();
            skillData.AttackBuffIndex1 = int.Parse(szAttackBuffIndex1);

            string szAttackBuffIndex2 = hTable["AttackBuffIndex2"].ToString();
            skillData.AttackBuffIndex2 = int.Parse(szAttackBuffIndex2);


            string szStartEffectImage = hTable["StartEffectImage"].ToString();
            skillData.StartEffectImage = int.Parse(szStartEffectImage);

            // The EffectImage column fills ImageName, and the HitEffectImage column below fills
            // HitEffectImage1.
            string szEffectImage = hTable["EffectImage"].ToString();
            skillData.ImageName = int.Parse(szEffectImage);

            string sEffectImageSize = hTable["EffectImageSize"].ToString();
            skillData.EffectImageSize = float.Parse(sEffectImageSize, CultureInfo.InvariantCulture);

            skillData.HitEffectImage1 = hTable["HitEffectImage"].ToString();
            skillData.HitEffectImage2 = hTable["HitEffectImage2"].ToString();

            string szPlusEffectSize = hTable["PlusEffectSize"].ToString();
            skillData.PlusEffectSize = float.Parse(szPlusEffectSize, CultureInfo.InvariantCulture);

            string szPlusStartEffectImage = hTable["PlusStartEffectImage"].ToString();
            skillData.PlusStartEffectImage = int.Parse(szPlusStartEffectImage);

            string szPlusStartEffectImage2 = hTable["PlusStartEffectImage2"].ToString();
            skillData.PlusStartEffectImage2 = int.Parse(szPlusStartEffectImage2);

            string szPlusStartHitEffectImage = hTable["PlusStartHitEffectImage"].ToString();
            skillData.PlusStartHitEffectImage = int.Parse(szPlusStartHitEffectImage);

            // The table's value replaces Init's default of 1; since Init is never called here, the
            // column is the only source of this value.
            string AIUsableCheck = hTable["AIUsableCheck"].ToString();
            skillData.AIUsableCheck = int.Parse(AIUsableCheck);

            skillData.SkillName = hTable["SkillName"].ToString();
            skillData.SkillContent = hTable["SkillContent"].ToString();

            string szSkillRate = hTable["SkillRate"].ToString();
            skillData.SkillRate = int.Parse(szSkillRate);
            
            // The AddTarget columns fill the AddBuff target fields. From here on, one string
            // variable is reused for every remaining cell.
            string szAddTargetType = hTable["AddTargetType"].ToString();
            skillData.AddBuffTargetType = (EUtil.TargetType)int.Parse(szAddTargetType);

            szAddTargetType = hTable["AddTargetCnt"].ToString();
            skillData.AddBuffTargetCnt = int.Parse(szAddTargetType);

            szAddTargetType = hTable["AddBuffIndex1"].ToString();
            skillData.AddBuffIndex1 = int.Parse(szAddTargetType);

            szAddTargetType = hTable["AddBuffIndex2"].ToString();
            skillData.AddBuffIndex2 = int.Parse(szAddTargetType);

            szAddTargetType = hTable["AttackSubType1"].ToString();
            skillData.attackSubType1 = (EUtil.AttackSubType)int.Parse(szAddTargetType);

            szAddTargetType = hTable["AttackSubType2"].ToString();
            skillData.attackSubType2 = (EUtil.AttackSubType)int.Parse(szAddTargetType);

            szAddTargetType = hTable["AttackBuffChance"].ToString();
            skillData.AttackBuffChance = int.Parse(szAddTargetType);

            szAddTargetType = hTable["AddBuffChance"].ToString();
            skillData.AddBuffChance = int.Parse(szAddTargetType);
            
            // Stored under the row number, which is why GetSkill has to scan for Index.
            SkillInfos.Add(i, skillData);
        }

        // Flags the skill table as loaded only after every row was added.
        Managers.I.ReadData.SetLoadedData(EUtil.DataType.Skill, true);
    }
}
