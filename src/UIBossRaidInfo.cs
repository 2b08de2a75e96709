/*
 * Shows a boss-raid panel with twelve hero slots grouped in teams of four, each slot holding an
 * element icon, a portrait, a level label and an HP bar. A static Inst getter builds the panel
 * from a Resources prefab on demand, and OnEnable/OnDisable keep s_inst pointing at the enabled
 * copy. Start fills the slots once through InitString, which also caches the sliders that Update
 * refreshes every frame from each hero's current HP.
 */
using UnityEngine;

public class UIBossRaidInfo : MonoBehaviour
{
    public GameObject[] Team;
    /// <summary>
    /// Twelve HP bars, with index i matching MobSlot i+1. InitString fills them from Start, which
    /// Unity runs before the first Update that reads them.
    /// </summary>
    UISlider[] hpSlider;

	static UIBossRaidInfo s_inst = null;
    static UIBossRaidInfo Inst
	{
		get
		{
			if(s_inst == null)
			{
                // The new object's OnEnable assigns s_inst, and that is what the getter returns
                // below. The panel is then attached under the UI root with its position and scale
                // reset.
                GameObject Obj = (GameObject)Instantiate(Resources.Load("UI/UIBossRaidInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                Obj.name = "UIBossRaidInfo";
                CFunc.UIChildAttach(Obj);
                Obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                Obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	void OnEnable() { s_inst = this; }
	void OnDisable()
    {
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

	public static bool GetActive() { if(s_inst == null) return false; return s_inst.gameObject.activeSelf; }

	public static void SetActive(bool bActive) 
	{
		UIBossRaidInfo inst = null;
		if(bActive)
			inst = Inst;
		else
		{
			// Hiding never creates an instance. With no panel this does nothing; otherwise the
			// object is deactivated and destroyed, and OnDisable clears s_inst.
			inst = s_inst;
			if(inst){
				if(inst.gameObject.activeSelf)
					inst.gameObject.SetActive(false);
				Destroy(inst.gameObject);
			}
		}
	}
	public static UIBossRaidInfo GetInst() { return s_inst; }

    // Use this for initialization
    void Start ()
    {
        InitString();
    }
	
	// Update is called once per frame
	void Update ()
    {
        for (int i = 0; i < 12; ++i)
        {
            Body hero = SingletonMono<Managers>.I.Mob.GetHero((EUtil.MobSlot)i + 1);
            if (hero != null)
            {
                // The ratio picks the bar sprite: 1.0 or more uses battle_hp01, 0.3 up to 1 uses
                // battle_hp02, and below 0.3 uses battle_hp03. For example, 45 of 100 HP gives
                // 0.45 and battle_hp02.
                float hp = hero.Stat.HP / hero.Stat.MaxHP;

                UISprite foreground = hpSlider[i].transform.FindChild("Foreground").GetComponent<UISprite>();
                if (hp >= 1.0f)
                {
                    foreground.spriteName = "battle_hp01";
                }
                else if (hp < 1.0f && hp >= 0.3f)
                {
                    foreground.spriteName = "battle_hp02";
                }
                else if(hp < 0.3f)
                {
                    foreground.spriteName = "battle_hp03";
                }

                hpSlider[i].value = hp;
            }
            else
            {
                // An empty slot shows an empty bar. Its slider was still cached, because
                // InitString looks up every slider before checking for a hero.
                hpSlider[i].value = 0.0f;
            }
        }
    }

    void InitString()
    {
        hpSlider = new UISlider[12];

        for (int i=0; i<12; ++i)
        {
            // Index i maps to team i/4 and 1-based slot i%4+1. For example, i=5 gives Team[1] and
            // "2Slot", so Team needs at least three entries.
            int team = i / 4;
            int slot = (i % 4) + 1; // 시작값 1
            Transform slotTr = Team[team].transform.FindChild(string.Format("{0}Slot", slot));
            hpSlider[i] = slotTr.FindChild("Slider").GetComponent<UISlider>();

            Body hero = SingletonMono<Managers>.I.Mob.GetHero((EUtil.MobSlot)i + 1);
            if (hero != null)
            {
                slotTr.gameObject.SetActive(true);
                Transform cardTr = slotTr.FindChild("card");

                UISprite property = cardTr.FindChild("Property").GetComponent<UISprite>();
                MobData.MobInfo minfo = hero.Stat.MyData;
                property.spriteName = CFunc.GetMobPropertyTexture(minfo.eProperty);
                
                // The portrait is optional: when the bundle load returns nothing, the card keeps
                // the texture it had in the prefab.
                Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + hero.Stat.MyData.Icon);
                if (texture)
                {
                    cardTr.FindChild("Texture").GetComponent<UITexture>().mainTexture = texture;
                }

                slotTr.FindChild("Label").GetComponent<UILabel>().text = string.Format("Lv.{0}", hero.Stat.Level);
            }
            else
            {
                slotTr.gameObject.SetActive(false);
            }
        }
    }
}
