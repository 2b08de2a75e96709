/*
 * Shows a guild battle result popup as one shared instance built from a prefab on demand.
 * SetActive(true, ...) stores the win flag and reward on the instance before Unity runs Start.
 * Start then lays out the win or loss view, and on a win ResultSetting fills the reward panel
 * according to the reward type. The OK button clears the battle and loads the village.
 * SetActive(false) hides and destroys the popup, and OnDisable clears the shared instance.
 */
using UnityEngine;

public class UIBattleResult : MonoBehaviour 
{
    public UISprite resultSprite;
    public GameObject result;
    public UILabel failText;

	/// <summary>
	/// Assigned by OnEnable and cleared by OnDisable, so it points at the popup while one is
	/// enabled and is null otherwise.
	/// </summary>
	static private UIBattleResult s_inst = null;
	static private UIBattleResult Inst
	{
		get
		{
            if (s_inst == null)
            {
                // The getter returns s_inst, not this local, so it depends on the new object's
                // OnEnable running during Instantiate; a prefab that starts disabled would make it
                // return null.
                GameObject UIBattleResult = (GameObject)GameObject.Instantiate(Resources.Load("UI/UIBattleResult", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                UIBattleResult.name = "UIBattleResult";

				CFunc.UIChildAttach(UIBattleResult);

				// Position and scale are reset after CFunc.UIChildAttach so they apply to the
				// object as attached.
				UIBattleResult.gameObject.transform.localPosition = new Vector3(0,0,0);
				UIBattleResult.gameObject.transform.localScale = Vector3.one;
            }
			return s_inst;
		}
	}

    [HideInInspector]
    public bool IsWin;

    [HideInInspector]
    public UserManager.HeroInfo rewardHero;

    [HideInInspector]
    public Item rewardItem;

    [HideInInspector]
    public EUtil.GuildBattleReward rewardType;
    /// <summary>
    /// Start reads these fields, so values passed to a popup that has already started are stored
    /// but never drawn. On deactivation a missing popup is ignored; otherwise SetActive(false) runs
    /// OnDisable at once, and Destroy removes the object at the end of the frame.
    /// </summary>
    public static void SetActive(bool bActive, bool isWin, EUtil.GuildBattleReward rewardType, UserManager.HeroInfo hInfo = null, Item item = null)
	{
		UIBattleResult p = null;
		if(bActive)
		{
			p = Inst;
            p.IsWin = isWin;
            p.rewardType = rewardType;
            p.rewardHero = hInfo;
            p.rewardItem = item;
		}
		else
		{
			p = s_inst;
			if(p)
			{
				if (p.gameObject.activeSelf) p.gameObject.SetActive(false);
				Destroy(p.gameObject);
			}	
		}

	}
    public static UIBattleResult GetInst()
    {
        return s_inst;
    }
    public static bool GetActive()
    {
        if (s_inst == null) return false;
        return s_inst.gameObject.activeSelf;
    }
    void OnEnable()
	{
		s_inst = this;
	}

	/// <summary>
	/// Besides resetting CFunc.isCameraAni, dropping s_inst makes the next SetActive(true) create a
	/// fresh popup.
	/// </summary>
	void OnDisable()
	{
		CFunc.isCameraAni = false;
		s_inst = null;
        Resources.UnloadUnusedAssets();
	}

    void Start()
    {
        InitString();
        // A win shows the win sprite and the filled reward panel; a loss shows the failure text
        // with the loss sprite and keeps the reward panel hidden.
        if (IsWin)
        {
            failText.gameObject.SetActive(false);
            resultSprite.spriteName = "win";
            result.SetActive(true);
            ResultSetting();
        }else{
            failText.gameObject.SetActive(true);
            resultSprite.spriteName = "loss";
            result.SetActive(false);
        }
    }
    private void InitString()
    {
        failText.text = LangData.Get("Text_47"); //승리 기준 부족
        transform.FindChild("OkBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
    }
    void Update()
    {

    }

    /// <summary>
    /// Only reached on a win. Gold always shows EtcData.GuildBattleBonus. Then rewardType picks one
    /// of three layouts (empty text, item icon or hero card), hiding the other children and
    /// returning. Any other rewardType leaves the children as in the prefab.
    /// </summary>
    private void ResultSetting()
    {
        result.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_49");
        result.transform.FindChild("GuildReward").GetComponent<UILabel>().text = LangData.Get("Text_50");
        result.transform.FindChild("AddReward").GetComponent<UILabel>().text = LangData.Get("Text_51");
        result.transform.FindChild("Gold").GetComponent<UILabel>().text = EtcData.GuildBattleBonus.ToString();
        if (rewardType == EUtil.GuildBattleReward.Nothing)
        {
            result.transform.FindChild("Item").gameObject.SetActive(false);
            result.transform.FindChild("CardItem").gameObject.SetActive(false);
            result.transform.FindChild("RewardEmpty").GetComponent<UILabel>().text = LangData.Get("Text_52");
            return;
        }

        if (rewardType == EUtil.GuildBattleReward.Item)
        {
            result.transform.FindChild("CardItem").gameObject.SetActive(false);
            result.transform.FindChild("RewardEmpty").gameObject.SetActive(false);
            // rewardItem must be set for this type; for example Index 1203 builds
            // "Image/Item/1203_0" before CFunc.SetString.
            Texture itemTexture = Resources.Load(CFunc.SetString("Image/Item/" + rewardItem.Index + "_0"), typeof(Texture)) as Texture;
            result.transform.FindChild("Item").GetComponent<UITexture>().mainTexture = itemTexture;
            return;
        }

        if (rewardType == EUtil.GuildBattleReward.Hero)
        {
            result.transform.FindChild("Item").gameObject.SetActive(false);
            result.transform.FindChild("RewardEmpty").gameObject.SetActive(false);
            var mobInfo = MobData.I.GetMobInfo(rewardHero.MobIndex);
            // If no mob data is found, CardItem stays visible with the prefab's default content.
            if (mobInfo != null)
            {
                Transform main = result.transform.FindChild("CardItem").transform.FindChild("main");
                Texture mobCardIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Value.Icon);
                main.transform.FindChild("Image").GetComponent<UITexture>().mainTexture = mobCardIcon;
                main.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
                main.transform.FindChild("Info1").FindChild("Label").GetComponent<UILabel>().text = mobInfo.Value.Cost.ToString();

                main.transform.FindChild("New").gameObject.SetActive(false);
                Transform stars = main.FindChild("Stars");
                // Seven star slots named 0 to 6; the first Rating are shown, e.g. Rating 3 shows 0
                // to 2 and hides 3 to 6, and 7 or more shows all.
                for (int i = 0; i < 7; i++)
                {
                    if (i < mobInfo.Value.Rating) stars.FindChild(i.ToString()).gameObject.SetActive(true);
                    else stars.FindChild(i.ToString()).gameObject.SetActive(false);
                }
                main.transform.FindChild("LeaderBg").gameObject.SetActive(false);
            }
            return;
        }

    }

    public void OnBtnClick()
    {
        // Dispatches on the clicked NGUI button's object name, so it depends on the prefab's
        // naming; only OkBtn is handled.
        switch (UIButton.current.gameObject.name)
        {
            case "OkBtn":       OnEscapekey();      break;
        }
    }
    /// <summary>
    /// Clears battle state, then loads the Village map on a black background; the popup itself is
    /// not destroyed here.
    /// </summary>
    public void OnEscapekey()
    {
        SingletonMono<Managers>.I.Battle.ClearInit();
        SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
    }
}
