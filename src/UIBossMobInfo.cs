/*
 * Shows a boss HUD for one Body, made up of an animated HP gauge, a reward or damage-goal banner,
 * and counts of active buffs and debuffs. SetActive(true, b) creates one instance under the UI
 * root's HUD child and stores the body. Start reads the body and, for the player's own raid, shows
 * the reward banner; for anyone else's raid it places a target marker 10 percent below the boss's
 * starting HP. Each frame, Update lowers the gauge toward the live HP ratio, swaps banner sprites
 * when a goal is reached, and refreshes the buff icons.
 */
using UnityEngine;

public class UIBossMobInfo : MonoBehaviour
{
    static private UIBossMobInfo s_inst = null;
    static private UIBossMobInfo Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject UIBossMobInfo = (GameObject)Instantiate(Resources.Load("UI/UIBossMobInfo", typeof(GameObject)),
                    Vector3.zero, Quaternion.identity);

                // Parents under the HUD child of the object named "UI"; Find returns null if no
                // such object is active. Position and scale are reset after parenting so they are
                // local to HUD.
                GameObject EcTutorial = GameObject.Find("UI");
                UIBossMobInfo.transform.parent = EcTutorial.transform.FindChild("HUD");
                UIBossMobInfo.transform.localPosition = new Vector3(0, 0, 0);
                UIBossMobInfo.transform.localScale = Vector3.one;
                UIBossMobInfo.name = "UIBossMobInfo";
            }
            return s_inst;
        }
    }

    /// <summary>
    /// b must be non-null on activation since Start and Update read _targetBody.
    /// </summary>
    public static void SetActive(bool bActive, Body b = null)
    {
        UIBossMobInfo p = null;
        if (bActive)
        {
            p = Inst;
            p._targetBody = b;
            
        }
        else
        {
            p = s_inst;
            if (p)
            {
                if (p.gameObject.activeSelf) p.gameObject.SetActive(false);
                Destroy(p.gameObject);
            }
        }
    }

    public GameObject buff;
    public GameObject debuff;

    public UILabel buffText;
    public UILabel debuffText;
    public UILabel percent;

    UISprite targetBack;//보유 보상 배너
    UISprite rewardBack;//획득 보상배너

    private Body _targetBody;
    private UISlider _MobGauge;
    /// <summary>
    /// Gauge drop per second as a fraction of full HP; a full bar empties in under a second, about
    /// 0.018 per frame at 60 fps.
    /// </summary>
    float _progressSpeed = 1.1f;
    bool isMyBossRaid = false;
    /// <summary>
    /// Gauge value that changes the target banner in another player's raid, fixed in Start at 0.1
    /// below the starting HP ratio.
    /// </summary>
    float targetValue = 0;

    void OnEnable()
    {
        s_inst = this;
    }

    void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start()
    {
        isMyBossRaid = SingletonMono<Managers>.I.BossRaid.BossRaidInfo.AccountID == SingletonMono<Managers>.I.UserInfo.AccountID;

        transform.FindChild("name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", _targetBody.Stat.Level, LangData.Get(_targetBody.Stat.MyData.Name));
        transform.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_727");// Reward.

        // The gauge starts at this ratio clamped to 0..1, so damage taken before the HUD opened is
        // not animated.
        float HP = _targetBody.Stat.HP / _targetBody.Stat.MaxHP;
        targetValue = HP - 0.1f;

        Transform target = transform.FindChild("Target");
        Transform reward = transform.FindChild("Reward");

        targetBack = target.FindChild("Back").GetComponent<UISprite>();
        rewardBack = reward.GetComponent<UISprite>();

        if (isMyBossRaid)
        {
            target.gameObject.SetActive(false);
            reward.gameObject.SetActive(true);
        }
        else
        {
            reward.gameObject.SetActive(false);
            target.gameObject.SetActive(true);
            target.transform.FindChild("Percent").GetComponent<UILabel>().text = string.Format("{0}%", Mathf.Floor(targetValue * 100));
            Vector3 pos = target.transform.localPosition;
            // Maps the goal from 0..1 onto x -181..181, e.g. full HP gives targetValue 0.9 and x =
            // 362 * 0.9 - 181 ≈ 144.8.
            pos.x = (362 * targetValue) - 181f;
            target.transform.localPosition = pos;
        }

        _MobGauge = transform.FindChild("HpBar").GetComponent<UISlider>();
        _MobGauge.value = Mathf.Clamp(HP, 0, 1);
        transform.FindChild("HpBar").FindChild("Current").GetComponent<UISprite>().fillAmount = _MobGauge.value;
        percent.text = string.Format("{0:F0} / {1:F0}", _targetBody.Stat.HP, _targetBody.Stat.MaxHP);
    }

    void Update()
    {
        if (_MobGauge)
        {
            float HP = _targetBody.Stat.HP / _targetBody.Stat.MaxHP;
            float value = _MobGauge.value;
            // Steps down by speed times frame time but never below the live ratio, so damage
            // animates while healing above the gauge snaps straight up to it.
            if (value != HP)
            {
                value -= (_progressSpeed * Time.deltaTime);
                value = Mathf.Max(HP, value);
                _MobGauge.value = Mathf.Clamp(value, 0, 1);
            }

            percent.text = string.Format("{0:F0} / {1:F0}", _targetBody.Stat.HP, _targetBody.Stat.MaxHP);

            if (isMyBossRaid)
            {
                // Neither banner change is reverted, so the new sprite stays until the HUD is
                // destroyed.
                if (_MobGauge.value <= 0) //낮출 때마다 체크
                {
                    rewardBack.spriteName = "reword_box_back_B01"; //광고 볼 수 있는 딜량 도달
                }
            }
            else
            {
                if (_MobGauge.value <= targetValue)
                {
                    targetBack.spriteName = "raid_coin_back01";
                }
            }
        }

        if (_targetBody != null)
        {
            int nBuff = 0;
            int nDeBuff = 0;
            // Only ActiveBuff entries count, split by Buff or Debuff effect kind; each icon hides
            // when its count is zero.
            for (int i = 0; i < _targetBody.Stat.BuffStates.Count; i++)
            {
                State.BuffState curBuff = _targetBody.Stat.BuffStates[i];
                if (curBuff.buffData.BuffType != EUtil.BuffType.ActiveBuff)
                    continue;
                if (curBuff.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
                    nBuff++;
                else if (curBuff.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
                    nDeBuff++;
            }
            if (nBuff > 0)
            {
                buff.SetActive(true);
                buffText.text = nBuff.ToString(); 
            }
            else
            {
                buff.SetActive(false);
            }
            if (nDeBuff > 0)
            {
                debuff.SetActive(true);
                debuffText.text = nDeBuff.ToString();
            }
            else
            {
                debuff.SetActive(false);
            }
        }
    }
}
