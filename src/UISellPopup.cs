/*
 * Builds a popup for choosing which of the player's heroes to sell, grouped by rating 1 to 4, plus
 * one extra level option. Start counts the heroes that are unlocked and not in a slot for each
 * rating, fills the four rows t0 to t3 with those counts, resets every toggle and disables the yes
 * button. Each rating toggle callback records its flag and turns yes on or off depending on
 * whether any checked rating still has heroes. Yes passes all five flags to UISellCheckPopup, and
 * no destroys the popup. The static SetActive and GetActive methods work through the instance that
 * OnEnable registers.
 */
using UnityEngine;

public class UISellPopup : MonoBehaviour {
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is non-null only while the popup object is
    /// enabled.
    /// </summary>
    static UISellPopup s_inst;
    public Transform gYes = null;

    public Transform notice = null;
    public Transform t0 = null;
    public Transform t1 = null;
    public Transform t2 = null;
    public Transform t3 = null;

    /// <summary>
    /// Each flag is 1 while the toggle for ratings 1 to 4 is on and 0 otherwise; only Notify1 to
    /// Notify4 change them.
    /// </summary>
    int Check1 = 0;    
    int Check2 = 0;    
    int Check3 = 0;    
    int Check4 = 0;

    /// <summary>
    /// State of the "checklevel" toggle; it is passed on to the check popup but never affects the
    /// yes button.
    /// </summary>
    int Check20 = 0;

    /// <summary>
    /// Number of eligible heroes for each rating, counted once in Start and never updated
    /// afterwards.
    /// </summary>
    int Rating1 = 0;
    int Rating2 = 0;
    int Rating3 = 0;
    int Rating4 = 0;

    private static UISellPopup Inst
    {
        get
        {
            // The getter never assigns s_inst itself; it returns non-null only if OnEnable ran
            // during Instantiate, which needs the prefab to be active.
            if (s_inst == null)
            {
				GameObject obj = Instantiate(Resources.Load("UI/UISellPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

                obj.name = "UISellPopup";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
                obj.gameObject.transform.localScale = Vector3.one;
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

        gYes.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1137");
        // Yes starts disabled; only a Notify callback for a checked rating with at least one hero
        // turns it on.
        gYes.GetComponent<UIButton>().isEnabled = false;
        
        transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1138");
        transform.FindChild("Label20").GetComponent<UILabel>().text = LangData.Get("Text_1139");
        notice.FindChild("0").GetComponent<UILabel>().text = LangData.Get("Text_1140");
        notice.FindChild("1").GetComponent<UILabel>().text = LangData.Get("Text_1141");
        notice.FindChild("2").GetComponent<UILabel>().text = LangData.Get("Text_1142");

        if (SingletonMono<Managers>.I.UserInfo.Heros.Count > 0)
        {
            for (int i = 0; i < SingletonMono<Managers>.I.UserInfo.Heros.Count; ++i)
            {
                UserManager.HeroInfo info = SingletonMono<Managers>.I.UserInfo.Heros[i];

                // A hero counts only if it is non-null, has IsLock 0 and is not placed in a slot;
                // ratings outside 1 to 4 are ignored. For example, unlocked heroes rated 1, 1 and
                // 3 plus a locked one rated 1 give Rating1 = 2 and Rating3 = 1.
                if (info != null && info.IsLock == 0 && !SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob(info.MobAccountID) )
                {
                    if (info.Rating == 1)
                    {
                        Rating1++;
                    }
                    else if (info.Rating == 2)
                    {
                        Rating2++;
                    }
                    else if (info.Rating == 3)
                    {
                        Rating3++;
                    }
                    else if (info.Rating == 4)
                    {
                        Rating4++;
                    }
                }
            }
        }

        t0.transform.FindChild("cnt").GetComponent<UILabel>().text = Rating1.ToString();
        t0.transform.FindChild("label0").GetComponent<UILabel>().text = LangData.Get("Text_1143");
        // Resetting every toggle to off matches the Check fields, which start at 0.
        t0.transform.FindChild("Toggle").GetComponent<UIToggle>().value = false;

        t1.transform.FindChild("cnt").GetComponent<UILabel>().text = Rating2.ToString();
        t1.transform.FindChild("label0").GetComponent<UILabel>().text = LangData.Get("Text_1144");
        t1.transform.FindChild("Toggle").GetComponent<UIToggle>().value = false;

        t2.transform.FindChild("cnt").GetComponent<UILabel>().text = Rating3.ToString();
        t2.transform.FindChild("label0").GetComponent<UILabel>().text = LangData.Get("Text_1145");
        t2.transform.FindChild("Toggle").GetComponent<UIToggle>().value = false;

        t3.transform.FindChild("cnt").GetComponent<UILabel>().text = Rating4.ToString();
        t3.transform.FindChild("label0").GetComponent<UILabel>().text = LangData.Get("Text_1146");
        t3.transform.FindChild("Toggle").GetComponent<UIToggle>().value = false;

        transform.FindChild("checklevel").GetComponent<UIToggle>().value = false;
    }

    void Update()
    {

    }

    /// <summary>
    /// Toggle callback for rating 1; UIToggle.current is the toggle that fired. Notify2 to Notify4
    /// follow the same pattern for their own rating.
    /// </summary>
    public void Notify1()
    {
        Check1 = (UIToggle.current.value) ? 1 : 0;

        // Checking a rating never disables yes, so yes stays on if another checked rating already
        // has heroes.
        if (Check1 == 1)
        {
            if (Rating1 > 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            // On uncheck, this sums the heroes of the other checked ratings. With Rating2 = 5 and
            // Check2 = 1, unchecking rating 1 gives 5, so yes stays enabled.
            int iAllCnt = 0;

            if (Check2 == 1)
                iAllCnt += Rating2;

            if (Check3 == 1)
                iAllCnt += Rating3;

            if (Check4 == 1)
                iAllCnt += Rating4;

            if (iAllCnt <= 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    public void Notify2()
    {
        Check2 = (UIToggle.current.value) ? 1 : 0;

        if (Check2 == 1)
        {
            if (Rating2 > 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            int iAllCnt = 0;

            if (Check1 == 1)
                iAllCnt += Rating1;

            if (Check3 == 1)
                iAllCnt += Rating3;

            if (Check4 == 1)
                iAllCnt += Rating4;

            if (iAllCnt <= 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    public void Notify3()
    {
        Check3 = (UIToggle.current.value) ? 1 : 0;

        if (Check3 == 1)
        {
            if (Rating3 > 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            int iAllCnt = 0;

            if (Check1 == 1)
                iAllCnt += Rating1;

            if (Check2 == 1)
                iAllCnt += Rating2;

            if (Check4 == 1)
                iAllCnt += Rating4;

            if (iAllCnt <= 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    public void Notify4()
    {
        Check4 = (UIToggle.current.value) ? 1 : 0;

        if (Check4 == 1)
        {
            if (Rating4 > 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = true;
            }
        }
        else
        {
            int iAllCnt = 0;

            if (Check1 == 1)
                iAllCnt += Rating1;

            if (Check2 == 1)
                iAllCnt += Rating2;

            if (Check3 == 1)
                iAllCnt += Rating3;

            if (iAllCnt <= 0)
            {
                gYes.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    public void NotifyLevel()
    {
        // Only stores the flag; the yes button state is left unchanged.
        Check20 = (UIToggle.current.value) ? 1 : 0;
        Debug.Log("NotifyLevel =>" + Check20);
    }

    public void OnBtnClick()
    {
        // The action is chosen by the clicked button's object name; any name other than "yes" or
        // "no" does nothing.
        if (UIButton.current.name.Equals("yes"))
        {
            // This popup stays open while the check popup is shown.
            UISellCheckPopup.SetActive(true, UISellCheckPopup.PType.Check1, Check1, Check2, Check3, Check4, Check20);
        }
        else if (UIButton.current.name.Equals("no"))
        {
            // Destroying the object runs OnDisable, which clears s_inst.
            Destroy(this.gameObject);
        }
    }

    public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        // Returns false when no instance is registered.
        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// With true, returns the existing instance or creates one. With false, deactivating first runs
    /// OnDisable right away, so s_inst clears before the deferred Destroy takes effect at the end
    /// of the frame.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UISellPopup inst = null;

        if (bActive)
        {
            inst = UISellPopup.Inst;
        }
        else if (!bActive)
        {
            inst = s_inst;
            if (inst)
            {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);

                Destroy(inst.gameObject);
            }
        }
    }
}
