/*
 * Shows one level-up popup for a single owned mob. SetActive creates the prefab through Inst and
 * stores the account id, previous level, first-20 flag and reward value. Start then reads those
 * fields to fill the card, the name and the before/after stat columns. The static s_inst is set in
 * OnEnable and cleared in OnDisable, so GetActive and GetInst only see the live popup. Closing
 * through the confirm button or OnEscapeKey may open UIGetJalsanixPopup, and then destroys the
 * object.
 */
using UnityEngine;

public class UIMaxLevelPopup : MonoBehaviour
{
    public GameObject confirmBtn;
    private int IsFirst20LV;
    private int GetJalsanix;

	UserManager.HeroInfo hCurrentInfo;
    GameObject effect;
    static UIMaxLevelPopup s_inst;
    private int iMobAccountID = -1;
    private int iBeforeLevel = -1;
	
	/// <summary>
	/// Returns s_inst, creating the prefab under the UI root when none exists. The new object's
	/// OnEnable sets s_inst during Instantiate, which is why the getter can return it right after.
	/// </summary>
	static UIMaxLevelPopup Inst
	{
		get
		{
            if (s_inst == null) {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIMaxLevelPopup", typeof(GameObject)),
                    Vector3.zero, Quaternion.identity);
                go.name = "UIMaxLevelPopup";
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
        // - UI정보.

        hCurrentInfo = SingletonMono<Managers>.I.UserInfo.GetHero(iMobAccountID);
        if (hCurrentInfo == null)
            return;

        var mobInfo = MobData.I.GetMobInfo(hCurrentInfo.MobIndex);
        if (!mobInfo.HasValue)
            return;

        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_MaxLevel);

        Transform card = this.transform.FindChild("UICardItem").FindChild("main");

        card.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Value.Icon);
        card.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
        card.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = "LV." + hCurrentInfo.MobLevel;

        // - 최고 레벨 달성시에는 붉은색으로 칠해준다.
        if (hCurrentInfo.MobLevel >= EtcData.MonsterBasicMAXLevel)
        {
            card.FindChild("Level").FindChild("Label").GetComponent<UILabel>().color = Color.red;
        }

        Transform stars = card.FindChild("Stars");
        // Seven star children named "0" to "6" are toggled so that the first Rating of them show;
        // a rating of 3 shows 0, 1 and 2 and hides 3 to 6.
        for (int i = 0; i < 7; i++)
        {
            if (i < mobInfo.Value.Rating)
                stars.FindChild(i.ToString()).gameObject.SetActive(true);
            else
                stars.FindChild(i.ToString()).gameObject.SetActive(false);
        }

        // - Common Btn Text.
        this.transform.FindChild("ConfirmBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");

        this.transform.FindChild("Name").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hCurrentInfo.MobLevel + " " + LangData.Get(mobInfo.Value.Name);

        Transform bg3 = this.transform.FindChild("bg3");
        bg3.FindChild("abil").GetComponent<UILabel>().text = LangData.Get("Text_1030");

        Transform info0 = bg3.FindChild("info0");
        Transform info1 = bg3.FindChild("info1");
        info0.FindChild("0").GetComponent<UILabel>().text = LangData.Get("Text_99");
        info0.FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_100");
        info0.FindChild("2").GetComponent<UILabel>().text = LangData.Get("Text_101");
        info0.FindChild("3").GetComponent<UILabel>().text = LangData.Get("Text_102");
        info0.FindChild("4").GetComponent<UILabel>().text = LangData.Get("Text_103");

        // The left column shows stats at the level before the gain and the right column shows them
        // at MaxLevel, both read from MobData for the same mob index.
        MobData.MobInfo beforeData = MobData.I.GetMobInfo(hCurrentInfo.MobIndex, iBeforeLevel).Value;
        info0.FindChild("Label0").GetComponent<UILabel>().text = beforeData.Hp.ToString();
        info0.FindChild("Label1").GetComponent<UILabel>().text = beforeData.Attack.ToString();
        info0.FindChild("Label2").GetComponent<UILabel>().text = beforeData.Defense.ToString();
        info0.FindChild("Label3").GetComponent<UILabel>().text = beforeData.CriticalPercent.ToString() + "%";
        info0.FindChild("Label4").GetComponent<UILabel>().text = beforeData.CriticalDamage.ToString() + "%";


        MobData.MobInfo afterData = MobData.I.GetMobInfo(hCurrentInfo.MobIndex, hCurrentInfo.MaxLevel).Value; ;
        info1.FindChild("Label0").GetComponent<UILabel>().text = afterData.Hp.ToString();
        info1.FindChild("Label1").GetComponent<UILabel>().text = afterData.Attack.ToString();
        info1.FindChild("Label2").GetComponent<UILabel>().text = afterData.Defense.ToString();
        info1.FindChild("Label3").GetComponent<UILabel>().text = afterData.CriticalPercent.ToString() + "%";
        info1.FindChild("Label4").GetComponent<UILabel>().text = afterData.CriticalDamage.ToString() + "%";

        // Cached for Update, which hides this effect while an assignment popup is open.
        effect = transform.FindChild("ui_newscap_ef").gameObject;
    }
    void Update()
    {
        // - 인벤토리의 상단으로 올라오도록 한다.
        if (effect != null)
        {
            effect.SetActive(!UIAssignmentPopup.GetActive());
        }
    }

    public void OnBtnClick()
    {
        // UIButton.current is the button that raised the click, so only the object named
        // ConfirmBtn closes the popup.
        if (UIButton.current.name.Equals("ConfirmBtn"))
        {
            OnEscapeKey();
        }
    }

    public void OnEscapeKey()
    {
        // Only a value of 1 opens the reward popup; GetJalsanix is passed to it unchanged.
        if (IsFirst20LV == 1)
        {
            var mobInfo = MobData.I.GetMobInfo(hCurrentInfo.MobIndex);
            if (!mobInfo.HasValue)
                return;

            // 20레벨 달성시
            UIGetJalsanixPopup.SetActive(true,
                    LangData.Get("Text_889"),
                    LangData.Get("Text_891"),
                    mobInfo.Value.Index,
                    GetJalsanix,
                    LangData.Get("Text_892"),
                    LangData.Get("Text_48"));
        }

        // Destroy takes effect at the end of the frame; OnDisable then clears s_inst and unloads
        // unused assets.
        Destroy(gameObject);
    }
    /// <summary>
    /// False when no popup exists; otherwise reports whether the popup's own object is active.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }
    public static UIMaxLevelPopup GetInst()
    {
        return s_inst;
    }
    public static void SetActive(bool bActive, int AccountID, int iBeforeLevel
        , int IsFirst20LV, int GetJalsanix)
    {
        UIMaxLevelPopup pInst = null;
        // The fields are written right after creation, before Start runs, so Start sees these
        // values. A second call while the popup is open overwrites them, but Start does not run
        // again to rebuild the UI.
        if (bActive)
        {
            pInst = Inst;
            pInst.iMobAccountID = AccountID;
            pInst.iBeforeLevel = iBeforeLevel;
            pInst.IsFirst20LV = IsFirst20LV;
            pInst.GetJalsanix = GetJalsanix;
        }
        else
        {
            pInst = s_inst;
            if (pInst)
            {
                // 한프레임 늦게 제거될것을 대비하여 비활성화 해준후 파괴요청.
                if (pInst.gameObject.activeSelf)
                    pInst.gameObject.SetActive(false);
                
                // Disabling first runs OnDisable at once, so s_inst is null and GetActive returns
                // false even though Destroy only finishes at the end of the frame.
                Destroy(pInst.gameObject);
            }
        }
    }
}
