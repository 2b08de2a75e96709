using UnityEngine;
using System.Collections;

/// <summary>
/// The master (player character) model: in battle the player's own master and the rival, on
/// menu screens a display model. It plays the master's clips and fires the master skills.
/// </summary>
public class Player : MonoBehaviour
{
    EUtil.PlayerType _playerType = EUtil.PlayerType.Player;
    MasterData.MasterInfo _masterInfo;
    EUtil.EMobState _eState = EUtil.EMobState.Stand;
    bool _isPlaySkill = false;

    /// <summary>
    /// Master index this model shows (UIGuildBattle reuses a model only for the same master).
    /// </summary>
    public int Index = -1;

    public MasterData.MasterInfo MasterInfo { get { return _masterInfo; } }
    public EUtil.EMobState EState { get { return _eState; } }
    public bool IsPlaySkill { get { return _isPlaySkill; } }

    /// <summary>
    /// A battle master registers itself with the mob manager; the player's own master stands on
    /// the hero road, the rival is placed by its caller.
    /// </summary>
    public void Init(EUtil.PlayerType type, MasterData.MasterInfo info)
    {
        _playerType = type;
        _masterInfo = info;
        Index = info.MasterIndex;

        if (_playerType == EUtil.PlayerType.Player)
        {
            SingletonMono<Managers>.I.Mob.MyPlayer = this;
            CFunc.PNodeAttach(gameObject);
            transform.localPosition = Vector3.zero;
        }
        else
        {
            SingletonMono<Managers>.I.Mob.Rival = this;
        }
        SetAni("Stand");
    }

    /// <summary>
    /// Display model of a menu screen (no battle role), standing on the point it was put under
    /// (the guild war lobby's and the profile's callers place it no further).
    /// </summary>
    public void UIInit(string resources, int humanType, string texture, string weapon = "")
    {
        transform.localPosition = Vector3.zero;
        SetAni("Stand");
    }

    public void UIInit(string resources, EquipData.HumanType humanType, string texture, string weapon)
    {
        UIInit(resources, (int)humanType, texture, weapon);
    }

    bool _isCalling = false;

    /// <summary>
    /// The master leads a dungeon's zones: when the party has met a zone's enemies (BattleReady) it
    /// calls its heroes onto their spawn points, the battle begins (and the camera is released) once all
    /// have appeared (the heroes' buttons and the master's skills open on the party's turn, as at each of its
    /// turns), and when
    /// a zone that is not the last is cleared the heroes go back and the party runs on.
    /// </summary>
    void Update()
    {
        if (_playerType != EUtil.PlayerType.Player || SingletonMono<Managers>.I.Battle.MainBattleType != EUtil.BattleType.Dungeon)
            return;

        MobManager mob = SingletonMono<Managers>.I.Mob;
        if (CFunc.eGameMode == EUtil.GameMode.BattleReady && mob.NowBattleEnemyList.Count > 0)
        {
            if (!_isCalling)
            {
                if (mob.HeroList.Count == 0)
                    mob.MyMonsterSetting(CFunc.GetOption().BattleDeck, CFunc.GetOption().BattleTeam);
                mob.HeroVisible();
                _isCalling = true;
            }
            else if (mob.BattleReadyCheck())
            {
                _isCalling = false;
                CFunc.isCameraAni = false;
                CFunc.eGameMode = EUtil.GameMode.Battle;
                if (SingletonMono<Managers>.I.Battle.IsHeroTurnCheck)
                    mob.ReSettingHeroBattle(true);
                CFunc.GetHUDC().SetSkillSlotEnable(SingletonMono<Managers>.I.Battle.IsHeroTurnCheck);
                // Tutorial 1 not cleared: this is the battle tutorial (MyTutorialMonsterSetting's party).
                if (!SingletonMono<Managers>.I.Tutorial.GetTutorialClear(1))
                    SingletonMono<Managers>.I.Tutorial.StartTutorial(EUtil.TutorialIndex.Battle, true);
            }
        }
        else if (CFunc.eGameMode == EUtil.GameMode.Battle && mob.NowBattleEnemyList.Count == 0 && !CFunc.CheckZoneClear())
        {
            mob.HeroNotVisible();
            CFunc.eGameMode = EUtil.GameMode.Run;
        }
    }

    /// <summary>
    /// The rival's call (the event of its "Call" clip) in a duel, a guild battle or a tournament
    /// match: the rival's team of this round (from OtherUserInfoData; a match's from its map's zone of
    /// the round) appears, and the player's own team of the same
    /// number when it is not out yet; the battle begins once all the heroes have appeared.
    /// </summary>
    public void firecall()
    {
        EUtil.BattleType type = SingletonMono<Managers>.I.Battle.MainBattleType;
        if (_playerType == EUtil.PlayerType.Rival && (type == EUtil.BattleType.Pvp || type == EUtil.BattleType.GuildBattle || type == EUtil.BattleType.Tournament))
            StartCoroutine(CallRound());
    }

    IEnumerator CallRound()
    {
        MobManager mob = SingletonMono<Managers>.I.Mob;
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament)
            yield return StartCoroutine(SingletonMono<Managers>.I.Map.EnemyEventMonsterSetting(SingletonMono<Managers>.I.Battle.CurrnetRound));
        else
            yield return StartCoroutine(SingletonMono<Managers>.I.Map.PvpEnemyMonsterSetting(SingletonMono<Managers>.I.Battle.CurrnetRound));
        if (mob.HeroList.Count == 0)
            mob.MyMonsterSetting(CFunc.GetOption().BattleDeck, SingletonMono<Managers>.I.Battle.CurrnetRound);
        mob.HeroVisible();
        while (!mob.BattleReadyCheck())
            yield return null;
        SingletonMono<Managers>.I.Battle.RestartPvpTimer();
        CFunc.eGameMode = EUtil.GameMode.Battle;
        if (SingletonMono<Managers>.I.Battle.IsHeroTurnCheck)
            mob.ReSettingHeroBattle(true);
    }

    public void SetAni(string szAni)
    {
        if (szAni.Contains("Win"))
            _eState = EUtil.EMobState.Win;
        else if (szAni.StartsWith("Skill"))
            _eState = EUtil.EMobState.Skill;
        else
            _eState = EUtil.EMobState.Stand;

        GetComponent<Animator>().Play(szAni);
    }

    public void SetRivalAni(string szAni)
    {
        SetAni(szAni);
    }

    public void SetVisible(bool visible)
    {
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = visible;
        }
    }

    /// <summary>
    /// Fires the master's first (Skill00) or second (Skill01) active skill: a buff skill buffs
    /// the heroes, any other damages every enemy; then the battle goes on.
    /// </summary>
    public void StartSkill(EUtil.SkillModeType mode)
    {
        _isPlaySkill = true;
        int skillIndex = mode == EUtil.SkillModeType.Skill01 ? _masterInfo.ActiveSkillIndex2 : _masterInfo.ActiveSkillIndex1;
        SetAni(mode == EUtil.SkillModeType.Skill01 ? "Skill01" : "Skill00");
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Master_Start);
        StartCoroutine(FireSkill(SkillData.I.GetSkill(skillIndex)));
    }

    IEnumerator FireSkill(SkillData.SkillInfo? skill)
    {
        yield return new WaitForSeconds(1.0f);

        if (skill.HasValue)
        {
            if (skill.Value.attackType != EUtil.AttackType.BuffAttack)
                SingletonMono<Managers>.I.Mob.SetDamageMasterSkill(skill.Value.ConstantValue, true);
            SingletonMono<Managers>.I.Mob.SetMasterBuffHit(skill.Value);
        }

        SingletonMono<Managers>.I.Battle.FireMasterSkillType = EUtil.SkillModeType.None;
        SetAni("Stand");
        _isPlaySkill = false;
    }
}
