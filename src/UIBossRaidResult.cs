/*
 * Plays the result screen after a boss-raid hit, showing the damage dealt and the boss HP bar
 * dropping, then offers two exit buttons. SetActive(true, index) creates the panel through Inst
 * and stores the raid index, which Start uses to fetch the raid record. Start fills the labels and
 * runs one of two coroutines: the player's own raid, with markers at 100/80/60/40/20 percent, or a
 * friend's raid, with one marker ten points below the starting HP. Both reveal elements step by
 * step, count the bar down and slide the buttons up; the buttons and the escape key destroy the
 * panel and call ExitGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBossRaidResult : MonoBehaviour
{
	static UIBossRaidResult s_inst = null;
    static UIBossRaidResult Inst
    {
        get
        {
            if (s_inst == null)
            {
                // The new object's OnEnable sets s_inst, which the getter returns. Attaching under
                // the UI root is followed by resetting position and scale.
                GameObject Obj = (GameObject)Instantiate(Resources.Load("UI/UIBossRaidResult", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                Obj.name = "UIBossRaidResult";
                CFunc.UIChildAttach(Obj);
                Obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                Obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    /// <summary>
    /// s_inst tracks the enabled instance. Disabling clears it, so GetActive reports false and Inst
    /// builds a fresh panel next time; assets no longer referenced are released as well.
    /// </summary>
    void OnEnable() { s_inst = this; }
    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    public static bool GetActive() { if (s_inst == null) return false; return s_inst.gameObject.activeSelf; }

    /// <summary>
    /// Raid record loaded in Start. Both coroutines read its remaining and total boss HP.
    /// </summary>
    UserManager.BossRaidInfo bossraidInfo;
    /// <summary>
    /// Stays -1 until SetActive(true, …) assigns it. Start reads it, and Start never runs inside
    /// Instantiate, so the assignment made after Inst returns is seen in time.
    /// </summary>
    int currentBossRaidIndex = -1;
    public static void SetActive(bool bActive, int bossraidIndex)
    {
        UIBossRaidResult inst = null;
        if (bActive)
        {
            inst = Inst;
            // This is set after Inst has built the panel, and before Start, which is the only
            // place that reads the index.
            inst.currentBossRaidIndex = bossraidIndex;
        }
        else
        {
            // Hiding never creates a panel; any existing one is deactivated and destroyed, and
            // OnDisable clears s_inst.
            inst = s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy(inst.gameObject);
            }
        }
    }
    public static UIBossRaidResult GetInst() { return s_inst; }

    // Use this for initialization
    void Start()
    {
        // Looks up the raid record by the index passed to SetActive. Every later step in Start and
        // in the coroutines dereferences bossraidInfo.
        bossraidInfo = SingletonMono<Managers>.I.UserInfo.GetBossRaidInfoFromRaidIndex(currentBossRaidIndex);

        Transform bottomTr = transform.FindChild("Bottom");
        bottomTr.FindChild("BossListBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_75");
        bottomTr.FindChild("GoVillageBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_74");

        // Me
        bool isMine = bossraidInfo.AccountID == SingletonMono<Managers>.I.UserInfo.AccountID;
        // 보스 전체 체력에 대한 현재 데미지의 비율
        float damageRatio = SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage / (float)bossraidInfo.BossTotalHP * 100.0f;

        // 내가 데미지를 입혔을경우
        if (isMine)
        {
            // Own raid: the labels are filled here, and StartResultMyAni then hides them and
            // reveals them in sequence.
            Transform resultMyTr = transform.FindChild("ResultMy");

            // The boss counts as dead when this hit reaches or passes the remaining HP. For
            // example, 3000 remaining and 3000 damage gives isAlive false, which shows the two
            // header texts; otherwise they are cleared.
            bool isAlive = bossraidInfo.BossRemainHP - SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage > 0;
            if(!isAlive)
            {
                resultMyTr.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_722");
                resultMyTr.FindChild("Text2").GetComponent<UILabel>().text = LangData.Get("Text_723");
            }
            else
            {
                resultMyTr.FindChild("Text").GetComponent<UILabel>().text = string.Empty;
                resultMyTr.FindChild("Text2").GetComponent<UILabel>().text = string.Empty;
            }

            resultMyTr.FindChild("Damage").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_725");
            // The percentage is this hit over the boss's total HP, with two decimals. For example,
            // 500 damage on 20000 total HP prints "DAMAGE : 500(2.50%)".
            resultMyTr.FindChild("Damage").FindChild("Text").GetComponent<UILabel>().text = string.Format("DAMAGE : {0}({1:F2}%)", SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage, damageRatio);
            // The five marker counts are fixed strings and do not depend on the raid data.
            resultMyTr.FindChild("Damage").FindChild("Target1").FindChild("Count").GetComponent<UILabel>().text = "2";
            resultMyTr.FindChild("Damage").FindChild("Target2").FindChild("Count").GetComponent<UILabel>().text = "4";
            resultMyTr.FindChild("Damage").FindChild("Target3").FindChild("Count").GetComponent<UILabel>().text = "6";
            resultMyTr.FindChild("Damage").FindChild("Target4").FindChild("Count").GetComponent<UILabel>().text = "8";
            resultMyTr.FindChild("Damage").FindChild("Target5").FindChild("Count").GetComponent<UILabel>().text = "10";

            // The coroutine belongs to this MonoBehaviour, so destroying the panel through
            // SetActive(false) stops it mid-sequence.
            StartCoroutine(StartResultMyAni());
        }
        // 프렌드가 데미지를 줬을 경우
        else
        {
            // Friend's raid: this branch fills the reward and damage labels of the friend group
            // before its own reveal sequence.
            Transform resultFriendTr = transform.FindChild("ResultFriend");

            resultFriendTr.FindChild("Reward").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_726");
            resultFriendTr.FindChild("Damage").FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_727");
            resultFriendTr.FindChild("Damage").FindChild("Text").GetComponent<UILabel>().text = string.Format("DAMAGE : {0}({1:F2}%)", SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage, damageRatio);
            resultFriendTr.FindChild("Damage").FindChild("Target").FindChild("Count").GetComponent<UILabel>().text = "3";

            StartCoroutine(StartResultFriendAni());
        }
    }

    System.Collections.IEnumerator StartResultFriendAni()
    {
        // Only one of the two result groups stays visible, so the other one is switched off first.
        transform.FindChild("ResultMy").gameObject.SetActive(false);

        Transform resultfriend = transform.FindChild("ResultFriend");
        resultfriend.gameObject.SetActive(true);

        GameObject ResultBack = transform.FindChild("ResultBack").gameObject;
        GameObject ResultText = transform.FindChild("ResultText").gameObject;
        Transform Reward = resultfriend.FindChild("Reward");
        GameObject RewardBack = Reward.FindChild("Back").gameObject;
        GameObject RewardName = Reward.FindChild("Name").gameObject;
        GameObject RewardTexture = Reward.FindChild("Texture").gameObject;
        GameObject RewardCount = Reward.FindChild("Count").gameObject;
        Transform Damage = resultfriend.FindChild("Damage");
        GameObject DamageBack = Damage.FindChild("Back").gameObject;
        GameObject DamageName = Damage.FindChild("Name").gameObject;
        GameObject DamageHp = Damage.FindChild("Hp").gameObject;
        GameObject DamageTarget = Damage.FindChild("Target").gameObject;
        GameObject DamageText = Damage.FindChild("Text").gameObject;
        Transform Bottom = transform.FindChild("Bottom");
        GameObject BottomBtn1 = Bottom.FindChild("BossListBtn").gameObject;
        GameObject BottomBtn2 = Bottom.FindChild("GoVillageBtn").gameObject;

        // Every animated element starts hidden so the steps below can reveal them one at a time.
        // Each scaled reveal sets a start scale before TweenScale grows it to one.
        ResultBack.SetActive(false);
        ResultText.SetActive(false);
        RewardBack.SetActive(false);
        RewardName.SetActive(false);
        RewardTexture.SetActive(false);
        RewardCount.SetActive(false);
        DamageBack.SetActive(false);
        DamageName.SetActive(false);
        DamageHp.SetActive(false);
        DamageTarget.SetActive(false);
        DamageText.SetActive(false);
        BottomBtn1.SetActive(false);
        BottomBtn2.SetActive(false);

        // ResultBack Scale Up
        ResultBack.gameObject.SetActive(true);
        // The back panel grows from 80 percent height over 0.2s, and the 0.3s wait lets it finish
        // before the next element appears.
        ResultBack.transform.localScale = new Vector3(1.0f, 0.8f, 1.0f);
        TweenScale.Begin(ResultBack, 0.2f, Vector3.one);
        yield return new WaitForSeconds(0.3f);
        // ResultText Scale Up
        ResultText.gameObject.SetActive(true);
        // A zero x scale makes the text open out horizontally over 0.3s.
        ResultText.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        TweenScale.Begin(ResultText, 0.3f, Vector3.one);
        yield return new WaitForSeconds(0.3f);

        // Reward Back Scale Up
        RewardBack.gameObject.SetActive(true);
        RewardBack.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        TweenScale.Begin(RewardBack, 0.3f, Vector3.one);
        yield return new WaitForSeconds(0.3f);
        // RewardName Show
        RewardName.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        // RewardTexture, RewardCount Show
        RewardTexture.SetActive(true);
        RewardCount.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        // RewardCount + 1, +2 Anim
        for (int i = 1; i <= 2; i++)
        {
            // The reward count ticks to +1 and then +2 at 0.2s intervals. The counts +3 to +5
            // follow further down, and only when the reward succeeds.
            RewardCount.GetComponent<UILabel>().text = string.Format("+{0}", i);
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.3f);

        // DamageBack Scale Up
        DamageBack.gameObject.SetActive(true);
        DamageBack.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        TweenScale.Begin(DamageBack, 0.3f, Vector3.one);
        yield return new WaitForSeconds(0.3f);
        // DamageName Show
        DamageName.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        DamageHp.gameObject.SetActive(true);
        DamageTarget.gameObject.SetActive(true);

        // DamageHp, DamageTarget down
        float current = (float)bossraidInfo.BossRemainHP / (float)bossraidInfo.BossTotalHP * 100.0f;
        // target is ten percentage points under the starting HP percent, and damage is the HP
        // percent left after this hit. For example, 6000 of 10000 remaining gives current 60 and
        // target 50, and a 1500 hit leaves 45.
        float target = current - 10.0f;
        float damage = (float)(bossraidInfo.BossRemainHP - SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage) / bossraidInfo.BossTotalHP * 100.0f;
        // The reward succeeds when the hit takes HP to or below the marker. In the example above,
        // 45 <= 50 is a success, while an 800 hit (leaving 52) is not.
        bool isSuccessReward = (target >= damage);

        // Default keeps showing the pre-hit fill, while Current is drained by the countdown loop.
        DamageHp.transform.FindChild("Default").GetComponent<UISprite>().fillAmount = current / 100.0f;
        DamageHp.transform.FindChild("Current").GetComponent<UISprite>().fillAmount = current / 100.0f;
        DamageHp.transform.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(current));

        Vector3 pos = DamageTarget.transform.localPosition;
        // Maps a 0–100 percent onto a 368-unit bar centred at zero, so 0 sits at -184, 50 at 0 and
        // 100 at 184. A target below zero places the marker left of -184.
        float posX = (368f * target) / 100f - 184.0f;
        pos.x = posX;
        DamageTarget.transform.localPosition = pos;
        DamageTarget.transform.FindChild("Percent").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(target));

        yield return new WaitForSeconds(0.3f);

        // Overkill gives a negative percent, and clamping it at zero makes the countdown stop at
        // an empty bar.
        if (damage < 0.0f)
        {
            damage = 0.0f;
        }

        // The end point is floored, but i starts at the unrounded current. For example, a current
        // of 60.4 with an end of 45 steps 60.4, 59.4, … down to 45.4.
        damage = Mathf.Floor(damage);
        for (float i = current; i >= damage; i--)
        {
            DamageHp.transform.FindChild("Current").GetComponent<UISprite>().fillAmount = (float)i / 100.0f;
            DamageHp.transform.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(i));
            // The marker background switches once the bar reaches the target and stays switched
            // for the remaining steps.
            if (i <= target)
            {
                DamageTarget.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
            }
            // Each step takes 0.05s, so a drop from 60 to 45 runs 16 steps, about 0.8s.
            yield return new WaitForSeconds(0.05f);
        }
        DamageText.gameObject.SetActive(true);
        // RewardCount + 3, +4, +5 Anim
        if (isSuccessReward)
        {
            // The bonus counts play only on a success; otherwise the count stays at +2.
            yield return new WaitForSeconds(0.4f);
            for (int i = 3; i <= 5; i++)
            {
                RewardCount.GetComponent<UILabel>().text = string.Format("+{0}", i);
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return new WaitForSeconds(0.2f);

        // The Button is Moved Up
        BottomBtn1.SetActive(true);
        pos = BottomBtn1.transform.localPosition;
        // Each button is placed at y=-30 and tweened to y=30 over 0.3s, keeping the x it has in
        // the scene.
        pos.y = -30.0f;
        BottomBtn1.transform.localPosition = pos;
        pos.y = 30.0f;
        TweenPosition.Begin(BottomBtn1, 0.3f, pos);

        BottomBtn2.SetActive(true);
        pos = BottomBtn2.transform.localPosition;
        pos.y = -30.0f;
        BottomBtn2.transform.localPosition = pos;
        pos.y = 30.0f;
        TweenPosition.Begin(BottomBtn2, 0.3f, pos);
    }

    System.Collections.IEnumerator StartResultMyAni()
    {
        // Mirrors the friend sequence for the own-raid group, using five threshold markers and a
        // reward box instead of the reward counter.
        transform.FindChild("ResultFriend").gameObject.SetActive(false);

        Transform resultMy = transform.FindChild("ResultMy");
        resultMy.gameObject.SetActive(true);

        GameObject ResultBack = transform.FindChild("ResultBack").gameObject;
        GameObject ResultText = transform.FindChild("ResultText").gameObject;
        Transform Damage = resultMy.FindChild("Damage");
        GameObject DamageBack = Damage.FindChild("Back").gameObject;
        GameObject DamageName = Damage.FindChild("Name").gameObject;
        GameObject DamageHp = Damage.FindChild("Hp").gameObject;
        GameObject DamageTarget1 = Damage.FindChild("Target1").gameObject;
        GameObject DamageTarget2 = Damage.FindChild("Target2").gameObject;
        GameObject DamageTarget3 = Damage.FindChild("Target3").gameObject;
        GameObject DamageTarget4 = Damage.FindChild("Target4").gameObject;
        GameObject DamageTarget5 = Damage.FindChild("Target5").gameObject;
        GameObject DamageReward = Damage.FindChild("Reward").gameObject;
        GameObject DamageText = Damage.FindChild("Text").gameObject;
        GameObject Text1 = resultMy.transform.FindChild("Text").gameObject;
        GameObject Text2 = resultMy.transform.FindChild("Text2").gameObject;
        Transform Bottom = transform.FindChild("Bottom");
        GameObject BottomBtn1 = Bottom.FindChild("BossListBtn").gameObject;
        GameObject BottomBtn2 = Bottom.FindChild("GoVillageBtn").gameObject;

        // Everything starts hidden, including the two header texts that Start filled or cleared.
        ResultBack.SetActive(false);
        ResultText.SetActive(false);
        DamageBack.SetActive(false);
        DamageName.SetActive(false);
        DamageHp.SetActive(false);
        DamageTarget1.SetActive(false);
        DamageTarget2.SetActive(false);
        DamageTarget3.SetActive(false);
        DamageTarget4.SetActive(false);
        DamageTarget5.SetActive(false);
        DamageReward.SetActive(false);
        DamageText.SetActive(false);
        Text1.SetActive(false);
        Text2.SetActive(false);
        BottomBtn1.SetActive(false);
        BottomBtn2.SetActive(false);

        // ResultBack Scale Up
        ResultBack.gameObject.SetActive(true);
        ResultBack.transform.localScale = new Vector3(1.0f, 0.8f, 1.0f);
        TweenScale.Begin(ResultBack, 0.2f, Vector3.one);
        yield return new WaitForSeconds(0.3f);
        // ResultText Scale Up
        ResultText.gameObject.SetActive(true);
        ResultText.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        TweenScale.Begin(ResultText, 0.3f, Vector3.one);
        yield return new WaitForSeconds(0.3f);

        // DamageBack Scale Up
        DamageBack.gameObject.SetActive(true);
        DamageBack.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        TweenScale.Begin(DamageBack, 0.3f, Vector3.one);
        yield return new WaitForSeconds(0.3f);
        // DamageName Show
        DamageName.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        DamageHp.gameObject.SetActive(true);
        DamageReward.SetActive(true);
        DamageTarget1.gameObject.SetActive(true);
        DamageTarget2.gameObject.SetActive(true);
        DamageTarget3.gameObject.SetActive(true);
        DamageTarget4.gameObject.SetActive(true);
        DamageTarget5.gameObject.SetActive(true);

        // DamageHp, DamageTarget down
        float current = (float)bossraidInfo.BossRemainHP / (float)bossraidInfo.BossTotalHP * 100.0f;
        // These are the same percentages as in the friend version: current is the HP before the
        // hit and damage is the HP left after it. There is no single target here.
        float damage = (float)(bossraidInfo.BossRemainHP - SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage) / bossraidInfo.BossTotalHP * 100.0f;

        // Markers sit at 100, 80, 60, 40 and 20 percent. Target1 is always lit, and each other
        // marker is lit up front if the starting HP is already at or below its threshold; for
        // example, a current of 55 lights Target1, Target2 and Target3.
        DamageTarget1.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
        if (current <= 80)
        {
            DamageTarget2.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
        }
        if (current <= 60)
        {
            DamageTarget3.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
        }
        if (current <= 40)
        {
            DamageTarget4.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
        }
        if (current <= 20)
        {
            DamageTarget5.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
        }

        // The bar and its label show the pre-hit value before the countdown starts.
        DamageHp.transform.FindChild("Current").GetComponent<UISprite>().fillAmount = (float)current / 100.0f;
        DamageHp.transform.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(current));

        yield return new WaitForSeconds(0.3f);

        if (damage < 0.0f)
        {
            damage = 0.0f;
        }

        damage = Mathf.Floor(damage);
        // Counts down one point every 0.05s, lighting each marker whose threshold the bar reaches.
        // For example, going from 55 down to 18 lights Target4 at 40 and Target5 at 20.
        for (float i = current; i >= damage; i--)
        {
            DamageHp.transform.FindChild("Current").GetComponent<UISprite>().fillAmount = (float)i / 100.0f;
            DamageHp.transform.FindChild("Value").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(i));
            if (i <= 80)
            {
                DamageTarget2.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
            }
            if (i <= 60)
            {
                DamageTarget3.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
            }
            if (i <= 40)
            {
                DamageTarget4.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
            }
            if (i <= 20)
            {
                DamageTarget5.transform.FindChild("Back").GetComponent<UISprite>().spriteName = "raid_coin_back01";
            }
            yield return new WaitForSeconds(0.05f);
        }
        DamageText.gameObject.SetActive(true);
        // Zero here means the post-hit HP floored to zero, which includes clamped overkill. It
        // also includes a boss left with 50 of 10000 HP (0.5%), which still counts as alive in
        // Start; in every such case the reward box sprite is swapped.
        if (damage == 0.0f)
        {
            DamageReward.GetComponent<UISprite>().spriteName = "reword_box_back_B01";
        }
        // The header texts are shown in every case, but Start left them empty unless the hit was
        // fatal.
        Text1.SetActive(true);
        Text2.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        // The Button is Moved Up
        BottomBtn1.SetActive(true);
        Vector3 pos = BottomBtn1.transform.localPosition;
        pos.y = -30.0f;
        BottomBtn1.transform.localPosition = pos;
        pos.y = 30.0f;
        TweenPosition.Begin(BottomBtn1, 0.3f, pos);

        BottomBtn2.SetActive(true);
        pos = BottomBtn2.transform.localPosition;
        pos.y = -30.0f;
        BottomBtn2.transform.localPosition = pos;
        pos.y = 30.0f;
        TweenPosition.Begin(BottomBtn2, 0.3f, pos);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBtnClick()
    {
        // The clicked button is identified by the name of UIButton.current. Both paths destroy
        // this panel first, then store the exit destination before calling ExitGame(true).
        if (UIButton.current.name.Equals("BossListBtn"))
        {
            // With false, SetActive ignores the index and only destroys the panel.
            SetActive(false, 0);
            CFunc.GetUICM().exitType = EUtil.ExitType.BossRaid;
            CFunc.GetHUDC().ExitGame(true);
        }
        else if (UIButton.current.name.Equals("GoVillageBtn"))
        {
            SetActive(false, 0);
            CFunc.GetUICM().exitType = EUtil.ExitType.Village;
            CFunc.GetHUDC().ExitGame(true);
        }
    }

    public void OnEscapekey()
    {
        // The escape key behaves the same as the village button.
        SetActive(false, 0);
        CFunc.GetUICM().exitType = EUtil.ExitType.Village;
        CFunc.GetHUDC().ExitGame(true);
    }
}
