/*
 * Shows one guild war reward record in a single popup kept in s_inst. SetActive(true) creates the
 * popup and stores the record. Start, which Unity runs after that call, plays the reward sound and
 * writes every field into its label. The record must therefore be set through SetActive(true)
 * before the first frame. SetActive(false, null) closes the popup, and the record argument is
 * ignored then.
 */
using UnityEngine;

/// <summary>
/// Guild war reward (reply to rewardguildwar): the war result, the guild's rank and its change,
/// the rounds so far and left, the win/draw/loss score, and the gold for the player and the
/// guild and the item count received. OkBtn closes it.
/// </summary>
public class UIGuildBattleReward : MonoBehaviour {
    /// <summary>
    /// Plain data holder filled by the caller; the popup only reads it.
    /// </summary>
    public class GuildBattleReward
    {
        public EUtil.BattleResult Result;
        public int Rank;
        public int PlusRank;
        public int CurrentRound;
        public int RemainderRoundCount;
        public int BattleScoreWin;
        public int BattleScoreDraw;
        public int BattleScoreLose;
        public int RewardGold;
        public int RewardGuildGold;
        public int RewardItem;
    }

    /// <summary>
    /// Read only in Start, so a record passed to SetActive(true) on an already open popup is stored
    /// but not drawn.
    /// </summary>
    GuildBattleReward reward;
    static UIGuildBattleReward s_inst;
    static UIGuildBattleReward Inst
    {
        get {
            if(s_inst == null) {
                GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UIGuildBattleReward", typeof(GameObject)), Vector3.zero, Quaternion.identity );
                obj.name = "UIGuildBattleReward";
                CFunc.UIChildAttach( obj );
                obj.gameObject.transform.localPosition = Vector3.zero;
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static UIGuildBattleReward GetInst() {
        return s_inst;
    }
    void OnEnable() {
        s_inst = this;
    }

    void OnDisable() {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() {
        if( s_inst == null ) {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    public static void SetActive( bool bActive, GuildBattleReward reward )
    {
        UIGuildBattleReward objRef = null;
        if( bActive )
        {
            objRef = UIGuildBattleReward.Inst;
            objRef.reward = reward;
        }
        else
        {
            objRef = s_inst;
            if( objRef ) {
                if( objRef.gameObject.activeSelf ) {
                    objRef.gameObject.SetActive( false );
                }
                Destroy( objRef.gameObject );
            }
        }
    }
    void Start() {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Reward_Effect);
        // The title is the player's own guild name, so MyGuild must be set when the popup opens.
        transform.FindChild("Title").GetComponent<UILabel>().text = SingletonMono<Managers>.I.Guild.MyGuild.Name;
        // Win shows the sprite win, Lose shows loss, and every other result shows draw.
        transform.FindChild("Result").GetComponent<UISprite>().spriteName = reward.Result == EUtil.BattleResult.Win ? "win" : (reward.Result == EUtil.BattleResult.Lose ? "loss" : "draw");
        // Example: Rank 3 gives "3" followed by the Text_1089 string.
        transform.FindChild("Rank").GetComponent<UILabel>().text = string.Format("{0}{1}", reward.Rank, LangData.Get("Text_1089"));
        // Positive means the guild moved up: +2 from 5th to 3rd.
        transform.FindChild("PlusRank").GetComponent<UILabel>().text = reward.PlusRank > 0 ? "+" + reward.PlusRank : reward.PlusRank.ToString();
        // Total rounds are the current round plus the rounds left plus one: CurrentRound 3 and
        // RemainderRoundCount 4 show "3 / 8".
        transform.FindChild("Round").GetComponent<UILabel>().text = string.Format("{0} / {1}", reward.CurrentRound, reward.CurrentRound + reward.RemainderRoundCount + 1);
        // Example: 5 wins, 1 draw and 2 losses show "5 / 1 / 2".
        transform.FindChild("Score").GetComponent<UILabel>().text = string.Format("{0} / {1} / {2}", reward.BattleScoreWin, reward.BattleScoreDraw, reward.BattleScoreLose);
        transform.FindChild("Gold").GetComponent<UILabel>().text = reward.RewardGold.ToString();
        transform.FindChild("GuildGold").GetComponent<UILabel>().text = reward.RewardGuildGold.ToString();
        transform.FindChild("Item").GetComponent<UILabel>().text = reward.RewardItem.ToString();
        transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
    }

    public void OnBtnClick() {
        // Passing null as the record works here, since closing never reads it.
        if (UIButton.current.gameObject.name.Equals("OkBtn"))
            UIGuildBattleReward.SetActive(false, null);
    }
}
