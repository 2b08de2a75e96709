/*
 * Shows a battle HUD panel for one target body. Visible creates or reuses the single instance,
 * fills in the name, rating, element and icon, and stores the HP fraction the bar should reach.
 * Update drains the slider toward that fraction, swaps the bar sprite by HP band and counts the
 * target's active buffs and debuffs. It hides the panel when the timer runs out or, with time
 * checking off, when the bar is empty.
 */
using UnityEngine;

/// <summary>
/// Mob Info
/// </summary>
public class UIMobInfo : MonoBehaviour {

    public GameObject buff;
    public GameObject debuff;

	public UILabel buffText;
	public UILabel debuffText;

	private static UIMobInfo s_inst;
    private float _TickTime = 0.0f;
    private float _VisbleTime = 2.0f;
    private UISlider _MobGauge;
    private UISprite foreground;
    private float _progressSpeed = 1.1f;
    private float _fMonsterHP;
    private float _fMonInit;
    private Color _mobColor = Color.black;

    private Body _targetBody;
    private bool _CheckTime = true;

    /// <summary>
    /// Creates the prefab under UI/HUD/TopBattleMobInfo when no instance exists. Its OnEnable sets
    /// s_inst during Instantiate, so the new instance is returned.
    /// </summary>
    private static UIMobInfo Instance
    {
        get
        {
            if (s_inst == null)
            {
                GameObject go1 = (GameObject)Instantiate(Resources.Load("UI/UIMobInfo", typeof(GameObject)),
                Vector3.zero, Quaternion.identity);
                GameObject ui = GameObject.Find("UI");
                go1.transform.parent = ui.transform.FindChild("HUD").FindChild("TopBattleMobInfo");
                go1.transform.localPosition = new Vector3(0, 0, 0);
                go1.transform.localScale = Vector3.one;
                go1.name = "UIMobInfo";
            }
            return s_inst;
        }
    }

    public static bool GetActive()
    {
        return s_inst != null;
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
        _TickTime = 0.0f;
        _MobGauge = transform.FindChild("HPBar").GetComponent<UISlider>();
        foreground = _MobGauge.transform.FindChild("Foreground").GetComponent<UISprite>();
        // Tournament, PvP and guild battles place the panel lower (y -90) than other battles (y
        // -30).
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Tournament ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp ||
            SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
        {
            transform.localPosition = new Vector3(116, -90, 0);
        }
        else
        {
            transform.localPosition = new Vector3(116, -30, 0);
        }

        _MobGauge.value = _fMonsterHP;
        SetHPTextureChange(_MobGauge.value);
    }

    void Update()
    {
        if (_MobGauge)
        {
            float value = _MobGauge.value;
            // The bar only animates downward. It falls by _progressSpeed per second and is held at
            // the target by Mathf.Max. For example, a bar at 0.8 with a target of 0.5 takes about
            // 0.27 s; a bar at 0.4 with a target of 0.6 jumps to 0.6 in one frame.
            if (value != _fMonsterHP)
            {
                value -= _progressSpeed * Time.deltaTime;
                value = Mathf.Max(_fMonsterHP, value);
                _MobGauge.value = Mathf.Clamp(value, 0.0f, 1.0f);
                SetHPTextureChange(_MobGauge.value);
            }
            if (_MobGauge.value <= 0 && !_CheckTime)
            {
                NotVisible();
            }
        }

        if (_targetBody != null)
        {
            int iBuffCount = 0;
            int iDebuffCount = 0;

            for (int i = 0; i < _targetBody.Stat.BuffStates.Count; i++)
            {
                State.BuffState pState = ((State.BuffState)_targetBody.Stat.BuffStates[i]);
                // Only timed buffs of type ActiveBuff are counted, each tallied as a buff or a
                // debuff by its effect kind.
                if (pState.buffData.TurnCheck == EUtil.TurnCheck.None) continue;
                if (pState.buffData.BuffType != EUtil.BuffType.ActiveBuff) continue;

                if (pState.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
                {
                    iBuffCount++;
                }
                else if (pState.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
                {
                    iDebuffCount++;
                }
            }

            if (iBuffCount > 0)
            {
                buff.SetActive(true);
                buffText.text = iBuffCount.ToString();
            }
            else
            {
                buff.SetActive(false);
            }

            if (iDebuffCount > 0)
            {
                debuff.SetActive(true);
                debuffText.text = iDebuffCount.ToString();
            }
            else
            {
                debuff.SetActive(false);
            }
        }

        // With checkTime on, the panel hides once _TickTime passes _VisbleTime. The time is
        // counted from the last Visible call that switched target, because repeat calls for the
        // same body do not reset _TickTime.
        if (!_CheckTime) return;
        if (_TickTime > _VisbleTime)
        {
            NotVisible();
        }
        _TickTime += Time.deltaTime;
    }

    // - HP상태에 따른 텍스처 바꿔주기.
    private void SetHPTextureChange(float hp)
    {
        // At 1.0 or more the bar uses HP01, from 0.3 up to below 1.0 it uses HP02, and below 0.3
        // it uses the low sprite; 0.3 itself falls in the middle band.
        if (hp >= 1.0f)
        {
            foreground.spriteName = "monter_info_HP01";
        }
        else if (hp < 1.0f && hp >= 0.3f)
        {
            foreground.spriteName = "monter_info_HP02";
        }
        else if (hp < 0.3f)
        {
            foreground.spriteName = "monter_info_HP";
        }
    }

    public static void Visible(Body b, float f = 0f, bool checkTime = true)
    {
        UIMobInfo pInst = Instance;
        if (!pInst)
            return;

        // For the body already shown, only the target fraction is refreshed, so Update keeps
        // draining from the current bar value without rebuilding the panel.
        if (pInst._targetBody == b)
        {
            pInst._fMonsterHP = (b.Stat.HP - f) / b.Stat.MaxHP;
            pInst._VisbleTime = 2.0f;
            return;
        }

        pInst._CheckTime = checkTime;
        pInst._TickTime = 0.0f;
        pInst._targetBody = b;
        // f is subtracted from the current HP before dividing: HP 80, MaxHP 100 and f 30 give a
        // target of (80 - 30) / 100 = 0.5.
        pInst._fMonsterHP = (b.Stat.HP - f) / b.Stat.MaxHP;
        pInst._fMonInit = b.Stat.HP / b.Stat.MaxHP;

        UISprite property = pInst.transform.FindChild("property").GetComponent<UISprite>();
        property.spriteName = CFunc.GetMobPropertyTexture(b.Stat.MyData.eProperty);

        // The bar starts at the body's current fraction so that Update can drain it down to the
        // target.
        pInst.transform.FindChild("HPBar").GetComponent<UISlider>().value = pInst._fMonInit;
        pInst.transform.FindChild("name").GetComponent<UILabel>().text = string.Format("Lv.{0} {1}", b.Stat.Level, LangData.Get(b.Stat.MyData.Name));
        pInst.transform.FindChild("Rating").GetComponent<UILabel>().text = b.Stat.MyData.Rating.ToString();


	    UITexture icon = pInst.transform.FindChild("img").GetComponent<UITexture>();
		
		Texture img = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage,
			"Mon" + b.Stat.MyData.Icon);
        if (img != null)
        {
            icon.mainTexture = img;
        }
    }

    public void NotVisible()
    {
        UIMobInfo pInst = s_inst;
        if (pInst != null)
        {
            // Disabling first runs OnDisable, which clears s_inst at once, before Destroy
            // completes at the end of the frame.
            pInst.gameObject.SetActive(false);
            Destroy(pInst.gameObject);
        }
    }

    public static void AtiveFalse()
    {
        UIMobInfo pInst = s_inst;
        if (!pInst)
            return;

        Destroy(pInst.gameObject);
    }
}
