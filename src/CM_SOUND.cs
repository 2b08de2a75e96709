/// <summary>
/// Sound ids; each value is the index of its file in SoundManager's clip name list, and
/// SOUND_MAX marks "no sound".
/// </summary>
public enum CM_SOUND
{
    BGM_01_TITLE_THEME = 0,
    BGM_02_RUN_THEME,
    BGM_03_BATTLE_THEME,
    BGM_VILLAGE_THEME,
    BGM_OPENING,
    BGM_PVP_BATTLE,
    BGM_BOSSRAID,
    BGM_WIN,

    SFX_M_Hit,

    SFX_CardRatingUp,
    SFX_CardLevelUp,
    SFX_CardTranscendence,
    SFX_CardCompose,

    SFX_MaxLevel,
    SFX_Master_Start,
    SFX_Master_Basic_Buff,
    SFX_Master_Plus_Buff,
    SFX_Trophy,
    SFX_Reward_Effect,
    SFX_Popup,
    SFX_Quick_Win,

    SFX_BuyGoldJalsanix,
    SFX_Gachya_Card,
    SFX_Gachya_Effect,
    SFX_Gachya_Effect_UP,
    SFX_Gachya_Good,
    SFX_Raid_Cry,
    SFX_skill_s_effect,

    SOUND_MAX,
}
