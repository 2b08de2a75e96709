/*
 * Shows an enhancement info popup with five tab buttons. It is created from a Resources prefab on
 * demand and tracked in a static instance that OnEnable sets and OnDisable clears. Awake caches
 * the five buttons, and Start fills the localized labels and opens the first tab. Each button
 * click passes its tab number to RefreshEhchantInfo. That method swaps the tip image and disables
 * only the selected tab's button.
 */
using UnityEngine;

public class UIEnchantInfo : MonoBehaviour
{
    public UILabel lbTitle;
    public UILabel lbDesc;
    public UISprite spTip;

    UIButton upgradeBtn;
    UIButton evolutionBtn;
    UIButton combineBtn;
    UIButton transcendenceBtn;
    UIButton equipBtn;

    static UIEnchantInfo s_inst;

    /// <summary>
    /// Creating the prefab runs the new object's OnEnable, which assigns s_inst before the getter
    /// returns it.
    /// </summary>
    private static UIEnchantInfo Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject prefab = (GameObject)Instantiate(Resources.Load("UI/UIEnchantInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                prefab.name = "UIEnchantInfo";
                CFunc.UIChildAttach(prefab);

                prefab.gameObject.transform.localPosition = Vector3.zero;
                prefab.gameObject.transform.localScale = Vector3.one;
            }

            return s_inst;
        }
    }
    public static UIEnchantInfo GetInst()
    {
        return s_inst;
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

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Passing true while the popup exists reuses it. Passing false deactivates and then destroys
    /// it, and OnDisable clears s_inst and unloads unused assets.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIEnchantInfo inst = null;

        if (bActive == true)
        {
            inst = Inst;
        }
        else
        {
            inst = s_inst;
            if ((bool)inst)
            {
                if (inst.gameObject.activeSelf == true)
                {
                    inst.gameObject.SetActive(false);
                }
                Destroy(inst.gameObject);
            }
        }
    }

    /// <summary>
    /// Awake runs before Start, so the cached buttons are ready when InitString and
    /// RefreshEhchantInfo use them. Each name passed to FindChild must exist in the prefab.
    /// </summary>
    void Awake()
    {
        upgradeBtn = transform.FindChild("UpgradeBtn").GetComponent<UIButton>();
        evolutionBtn = transform.FindChild("EvolutionBtn").GetComponent<UIButton>();
        combineBtn = transform.FindChild("CombineBtn").GetComponent<UIButton>();
        transcendenceBtn = transform.FindChild("TranscendenceBtn").GetComponent<UIButton>();
        equipBtn = transform.FindChild("EquipBtn").GetComponent<UIButton>();
    }
    // Use this for initialization
    void Start()
    {
        InitString();
        RefreshEhchantInfo(0);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void InitString()
    {
        Transform detailTop = transform.FindChild("DetailTop");
        detailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_214");
        transform.FindChild("Text").GetComponent<UILabel>().text = LangData.Get("Text_215");
        upgradeBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_216");
        evolutionBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_217");
        combineBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_218");
        transcendenceBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_219");
        equipBtn.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");

    }

    public void Open()
    {
    }

    void RefreshEhchantInfo(int index)
    {
        //0 : 강화 1 : 진화 2 : 조합 3 : 초월 4 : 부착
        string spriteName = string.Format("tip_image0{0}", index);
        spTip.spriteName = spriteName;

        // The selected tab's button is disabled so it shows as current and cannot be pressed
        // again. The other four buttons are enabled.
        upgradeBtn.isEnabled = !(index == 0);
        evolutionBtn.isEnabled = !(index == 1);
        combineBtn.isEnabled = !(index == 2);
        transcendenceBtn.isEnabled = !(index == 3);
        equipBtn.isEnabled = !(index == 4);
        // The title and description are the same fixed text for every index.
        lbTitle.text = "제목이 들어감";
        lbDesc.text = "설명이 길게 들어감 각 메뉴 마다 내용들이 따로 존재 해야 함~~~~~~~~ 니나니노 ~~ 설명 설명";

    }

    public void OnButtonClick()
    {
        // Dispatches on the clicked button's object name, matching the names looked up in Awake.
        // Any other name does nothing.
        if (UIButton.current.name.Equals("UpgradeBtn"))
        {
            RefreshEhchantInfo(0);
        }
        else if (UIButton.current.name.Equals("EvolutionBtn"))
        {
            RefreshEhchantInfo(1);
        }
        else if (UIButton.current.name.Equals("CombineBtn"))
        {
            RefreshEhchantInfo(2);
        }
        else if (UIButton.current.name.Equals("TranscendenceBtn"))
        {
            RefreshEhchantInfo(3);
        }
        else if (UIButton.current.name.Equals("EquipBtn"))
        {
            RefreshEhchantInfo(4);
        }
    }
}
