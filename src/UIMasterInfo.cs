/*
 * Shows the currently selected master as a Unity UI panel: a 3D model, two active-skill icons with
 * level labels, up to four passive buff names, and a popup that describes a skill. SetActive(true)
 * creates the panel on demand from a Resources prefab. OnEnable registers the instance in a static
 * field, and OnDisable clears it, destroys the model and unloads unused assets. Start fills the
 * fixed localized labels and caches the popup. Open rebuilds the master display from MasterData
 * for the user's selected master index. OnButtonClick routes NGUI button clicks by the clicked
 * object's name.
 */
using UnityEngine;

public class UIMasterInfo : MonoBehaviour 
{
    public UIMasterInfo() { }
    /// <summary>
    /// The 3D model built by RefreshMasterInfo; it is destroyed before each rebuild and again in
    /// OnDisable.
    /// </summary>
    GameObject pMaster;

    #region singleton
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so it is non-null only while an instance is
    /// enabled.
    /// </summary>
    static UIMasterInfo s_inst;

    /// <summary>
    /// Creates the panel when none is registered, but does not assign s_inst itself. It relies on
    /// the new object's OnEnable, which Unity runs during Instantiate when the prefab is active;
    /// otherwise the getter returns null.
    /// </summary>
    static UIMasterInfo Inst
    {
        get
        {
            if(s_inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("UI/UIMasterInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                go.name = "UIMasterInfo";
                
                // 부모 UI, 아틀라스등록
                CFunc.UIChildAttach(go);
                
                go.gameObject.transform.localPosition = Vector3.zero;
                go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    /// <summary>
    /// Unlike Inst, this never creates the panel and returns null when none is enabled.
    /// </summary>
    public static UIMasterInfo GetInst()
    {
        return s_inst;
    }
    void OnEnable()
    {
        s_inst = this;
    }
    /// <summary>
    /// The model is destroyed before UnloadUnusedAssets so that its assets can count as unused and
    /// be released.
    /// </summary>
    void OnDisable()
    {
        if (pMaster)
        {
            DestroyImmediate(pMaster);
        }

        if (DescPopup != null)
        {
            DescPopup.SetActive(false);
        }

        s_inst = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    /// <summary>
    /// Reports false rather than failing when no instance exists.
    /// </summary>
    public static bool GetActive()
    {
        if(s_inst == null)
        {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }

    /// <summary>
    /// Passing true only ensures the panel exists; it does not call Open, so the caller must do
    /// that to fill in the master data.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIMasterInfo uiNode = null;
        if (bActive)
        {
            uiNode = Inst;
        }
        else
        {
            uiNode = s_inst;
            if (uiNode)
            {
                if(uiNode.gameObject.activeSelf)
                {
                    // Deactivating first runs OnDisable at once, clearing s_inst and the model
                    // now, because Destroy only takes effect at the end of the frame.
                    uiNode.gameObject.SetActive(false);
                }                
                Destroy(uiNode.gameObject);
            }
        }
    }

    // Initialization
    void Start()
    {
        InitString();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Cached by InitString during Start, so it is null until Start has run; OnDisable checks for
    /// that.
    /// </summary>
    GameObject DescPopup;

    /// <summary>
    /// Writes localized text into fixed labels found by child path, then hides the description
    /// popup so the panel opens without it.
    /// </summary>
    void InitString()
    {
        transform.FindChild("DetailTop").FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_1020");
        Transform middle = transform.FindChild("Middle");
        middle.FindChild("Skills").FindChild("Title").GetComponent<UILabel>().text = LangData.Get("Text_1021");
        middle.FindChild("Skills").FindChild("TextActive").GetComponent<UILabel>().text = LangData.Get("Text_106");
        middle.FindChild("Skills").FindChild("TextPassive").GetComponent<UILabel>().text = LangData.Get("Text_109");
        middle.FindChild("ChangeMasterBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1024");

        DescPopup = middle.FindChild("DescPopup").gameObject;
        DescPopup.SetActive(false);
    }

    /// <summary>
    /// Public entry point that redraws the panel for the master currently selected in the user's
    /// info.
    /// </summary>
    public void Open()
    {
        RefreshMasterInfo();
    }

    void RefreshMasterInfo()
    {
        // Stops any coroutine running on this component before the display is rebuilt.
        StopAllCoroutines();

        if (pMaster)
        {
            DestroyImmediate(pMaster);
        }

        MasterData.MasterInfo info = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex).Value;
        Transform middle = transform.FindChild("Middle");

        pMaster = Managers.I.ResLoad.ResourceLoadAssetBundle(EUtil.AssetBundleData.player, info.Resources);
        pMaster.GetComponent<Player>().UIInit(info.Resources, EquipData.HumanType.MALE, info.Texture, string.Empty);
        Transform uiTrans = CFunc.GetUI3DPoint();
        // The shared UI 3D anchor is moved to a fixed spot on every refresh, and the model is
        // placed at its origin.
        uiTrans.transform.localPosition = new Vector3(-2.4f, +2.4f, -1.0f);
        pMaster.transform.parent = uiTrans;
        // This is a world rotation, tilted 20 degrees on X and turned 180 degrees on Y, applied
        // after parenting.
        pMaster.transform.rotation = Quaternion.Euler(new Vector3(20, 180, 0));
        pMaster.transform.localPosition = Vector3.zero;
        pMaster.GetComponent<CapsuleCollider>().radius = 1f;
        pMaster.GetComponent<CapsuleCollider>().height = 3;
        pMaster.transform.localScale = new Vector3(1f, 1f, 1f);

        Transform skillObj = transform.FindChild("Middle").FindChild("Skills");

        // 스킬1
        if (info.ActiveSkillIndex1 != -1)
        {
            // An index of -1 means the slot is empty, and the else branch then hides both the icon
            // and the label. The label reads Lv. followed by the smaller of the cap and the user
            // level; for example, a cap of 30 and user level 45 give "Lv.30". Buff and debuff
            // skills show no level.
            UITexture tex1 = skillObj.FindChild("SkillBox1").FindChild("Texture").GetComponent<UITexture>();
            tex1.gameObject.SetActive(true);

            Texture t1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage, info.ActiveSkillIcon1.ToString());

            tex1.mainTexture = t1;
            SkillData.SkillInfo skillInfo1 = SkillData.I.GetSkill(info.ActiveSkillIndex1).Value;
            if(skillInfo1.attackType == EUtil.AttackType.BuffAttack || skillInfo1.attackType == EUtil.AttackType.DeBuffAttack)
            {
                skillObj.FindChild("SkillBox1").FindChild("Label").gameObject.SetActive(false);
            }
            else
            {
                skillObj.FindChild("SkillBox1").FindChild("Label").GetComponent<UILabel>().text = string.Format("Lv.{0}", Mathf.Min(EtcData.MAXMasterRefUserLevel, Managers.I.UserInfo.UserLevel));
            }
        }
        else
        {
            skillObj.FindChild("SkillBox1").FindChild("Texture").gameObject.SetActive(false);
            skillObj.FindChild("SkillBox1").FindChild("Label").gameObject.SetActive(false);
        }

        // 스킬2
        if (info.ActiveSkillIndex2 != -1)
        {
            // Same handling as slot 1, using the second skill index and icon.
            UITexture tex2 = skillObj.FindChild("SkillBox2").FindChild("Texture").GetComponent<UITexture>();
            tex2.gameObject.SetActive(true);

            Texture t2 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.masterskillimage, info.ActiveSkillIcon2.ToString());

            tex2.mainTexture = t2;
            SkillData.SkillInfo skillInfo2 = SkillData.I.GetSkill(info.ActiveSkillIndex2).Value;
            if (skillInfo2.attackType == EUtil.AttackType.BuffAttack || skillInfo2.attackType == EUtil.AttackType.DeBuffAttack)
            {
                skillObj.FindChild("SkillBox2").FindChild("Label").gameObject.SetActive(false);
            }
            else
            {
                skillObj.FindChild("SkillBox2").FindChild("Label").GetComponent<UILabel>().text = string.Format("Lv.{0}", Mathf.Min(EtcData.MAXMasterRefUserLevel, Managers.I.UserInfo.UserLevel));
            }
        }
        else
        {
            skillObj.FindChild("SkillBox2").FindChild("Texture").gameObject.SetActive(false);
            skillObj.FindChild("SkillBox2").FindChild("Label").gameObject.SetActive(false);
        }


        // 패시브 스킬
        UIPanel panel = skillObj.FindChild("Panel").GetComponent<UIPanel>();
        // Reads exactly four entries from info.Buffs. An entry of -1 blanks the matching label and
        // hides its One object; for example, i = 2 blanks Skill3 and hides One3.
        for (int i = 0; i < 4; ++i)
        {
            UILabel lab = panel.transform.FindChild(string.Format("Skill{0}", i + 1)).GetComponent<UILabel>();
            if (info.Buffs[i] != -1)
            {
                // Only the localized buff name is shown; the rest of the buff info is not used
                // here.
                BuffData.BuffInfo buffInfo = BuffData.I.GetBuffInfo(info.Buffs[i]).Value;

                {
                    string str = LangData.GetBuff(buffInfo.Name);
                    lab.transform.GetComponent<ScrollLabel>().Set(str);
                }


            }
            else
            {
                lab.transform.GetComponent<ScrollLabel>().Set(string.Empty);

                skillObj.FindChild(string.Format("One{0}", i + 1)).gameObject.SetActive(false);
            }
        }

        // The master's name is localized from the key stored in the master info.
        middle.FindChild("MasterBack").FindChild("Name").GetComponent<UILabel>().text = LangData.Get(info.Name);
    }

    /// <summary>
    /// Branches on the name of the NGUI button that fired. It reads DescPopup without a null check,
    /// so a click before Start has run would fail here.
    /// </summary>
    public void OnButtonClick()
    {
        if (UIButton.current.name.Equals("ChangeMasterBtn"))
        {
            // Switches the top menu to master selection and hides any open skill popup.
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.MasterSelect, EUtil.MainUIMode.TopMenu);

            if (DescPopup.activeSelf)
            {
                DescPopup.SetActive(false);
            }
        }

        {
            if (UIButton.current.name.Equals("SkillBox1"))
            {
                // Re-reads the selected master on each click, so the popup describes the current
                // master even if the panel was not refreshed.
                MasterData.MasterInfo info = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex).Value;

                SkillData.SkillInfo? skillInfo = SkillData.I.GetSkill(info.ActiveSkillIndex1);
                // GetSkill returns a nullable value; when no skill is found the popup is left as
                // it was.
                if(skillInfo != null)
                {
                    if(!DescPopup.activeSelf)
                    {
                        DescPopup.SetActive(true);
                    }

                    Vector3 pos = DescPopup.transform.localPosition;
                    // Only x changes, to -50 for the first skill box and +30 for the second, so
                    // the popup sits near the box that was clicked while keeping its y and z.
                    pos.x = -50;
                    DescPopup.transform.localPosition = pos;

                    SkillData.SkillInfo value = skillInfo.Value;
                    DescPopup.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get(value.SkillName);
                    DescPopup.transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(value.SkillContent);
                }
            }
            else if (UIButton.current.name.Equals("SkillBox2"))
            {
                MasterData.MasterInfo info = MasterData.I.GetMasterInfo(Managers.I.UserInfo.SelectMasterIndex).Value;

                SkillData.SkillInfo? skillInfo = SkillData.I.GetSkill(info.ActiveSkillIndex2);
                if (skillInfo != null)
                {
                    if (!DescPopup.activeSelf)
                    {
                        DescPopup.SetActive(true);
                    }

                    Vector3 pos = DescPopup.transform.localPosition;
                    pos.x = +30;
                    DescPopup.transform.localPosition = pos;

                    SkillData.SkillInfo value = skillInfo.Value;
                    DescPopup.transform.FindChild("Title").GetComponent<UILabel>().text = LangData.Get(value.SkillName);
                    DescPopup.transform.FindChild("Desc").GetComponent<UILabel>().text = LangData.Get(value.SkillContent);
                }
            }
            else if (UIButton.current.name.Equals("DescPopup"))
            {
                // Clicking the popup itself closes it.
                if(DescPopup.activeSelf)
                {
                    DescPopup.SetActive(false);
                }
            }
        }
    }
}
