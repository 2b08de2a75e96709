using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup listing the rewards a reply handed out (time bonus, GM gift, ad reward, shop card
/// pieces, chapter, achievement, rotating dungeon and boss raid rewards). One row "Reward0",
/// "Reward1", ... under "Grid" per reward; OkBtn closes it.
/// </summary>
public class UIRewardPopup : MonoBehaviour
{
    public enum RewardRecvType
    {
        None,
        TimeBonus,
        ShopPiece,
        ChapterReward,
        Achievement,
        DungeonRotateReward,
        BossRaid,
    }

    static UIRewardPopup s_inst;

    RewardRecvType recvType = RewardRecvType.None;
    List<UserManager.RewardItem> rewardItems = null;
    int nBossIndex = -1;
    int nBossLevel = -1;
    int nIsKill = 0;

    static UIRewardPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIRewardPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIRewardPopup";
                CFunc.UIChildAttach(go);
                go.gameObject.transform.localPosition = new Vector3(0, 0, -10);
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);

        transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_727");
        transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        // Boss raid rewards also name the boss level and whether it was killed.
        Transform boss = transform.FindChild("BossInfo");
        boss.gameObject.SetActive(recvType == RewardRecvType.BossRaid && nBossIndex != -1);
        if (recvType == RewardRecvType.BossRaid && nBossIndex != -1)
        {
            boss.FindChild("Level").GetComponent<UILabel>().text = LangData.Get("Text_Level") + nBossLevel;
            boss.FindChild("Kill").gameObject.SetActive(nIsKill == 1);
        }

        Transform grid = transform.FindChild("Grid");
        if (rewardItems == null)
            return;

        for (int i = 0; i < rewardItems.Count; i++)
        {
            UserManager.RewardItem reward = rewardItems[i];
            Transform row = grid.FindChild("Reward" + i);
            row.gameObject.SetActive(true);

            string name = CFunc.GetRewardText(reward.rType);
            // Card pieces name the hero they belong to (SubIndex is its mob index).
            if (reward.rType == EUtil.RewardType.CardPiece || reward.rType == EUtil.RewardType.Card)
            {
                MobData.MobInfo? mob = MobData.I.GetMobInfo(reward.SubIndex);
                if (mob.HasValue)
                    name = LangData.Get(mob.Value.Name);
            }
            row.FindChild("Result").GetComponent<UILabel>().text = string.Format("{0} x {1}", name, reward.Value);
            row.FindChild("Result").GetComponent<UILabel>().color = CFunc.GetRewardColorText(reward.rType);
            // Rewards sent by mail are marked as such.
            row.FindChild("Mail").gameObject.SetActive(reward.ReceiveType == EUtil.RewardReceiveType.Mail);
        }
    }

    public void OnBtnClick()
    {
        if (UIButton.current.name.Equals("OkBtn"))
        {
            SetActive(false, RewardRecvType.None);
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    public static UIRewardPopup GetInst()
    {
        return s_inst;
    }

    /// <summary>
    /// The values are set right after Instantiate, before Start fills the rows on the next frame.
    /// index (the chapter or achievement rewarded) is already applied by the reply handler.
    /// </summary>
    public static void SetActive(bool bActive, RewardRecvType type, int index = -1, List<UserManager.RewardItem> rewards = null,
        int bossIndex = -1, int bossLevel = -1, int isKill = 0)
    {
        UIRewardPopup pInst = null;
        if (bActive)
        {
            pInst = Inst;
            pInst.recvType = type;
            pInst.rewardItems = rewards;
            pInst.nBossIndex = bossIndex;
            pInst.nBossLevel = bossLevel;
            pInst.nIsKill = isKill;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);

                Destroy(pInst.gameObject);
            }
        }
    }
}
