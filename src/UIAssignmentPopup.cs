/*
 * Shows a short popup about one achievement, chosen by index. Opening it plays a sound and spawns
 * a popup effect, and the content appears after a quarter second. The count passed to SetActive
 * picks between two message texts. Choosing yes closes the popup and sends the UI manager to the
 * assignment screen for that achievement's category. Choosing no just closes it.
 */
using UnityEngine;
using System.Collections;

public class UIAssignmentPopup : MonoBehaviour 
{
    private static UIAssignmentPopup s_inst;
    private AchievementData.AchievementInfo data;
    /// <summary>
    /// The number of notifications passed in by the caller. Start uses it only to choose and fill
    /// the second label.
    /// </summary>
    private int count;
    private int assignmentIndex = -1;
    private static UIAssignmentPopup Inst
    {
        get
        {
            if (s_inst == null)
            {
                GameObject obj = (GameObject)Object.Instantiate(Resources.Load("UI/UIAssignmentPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                obj.name = "UIAssignmentPopup";
                CFunc.UIChildAttach(obj);
                obj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                obj.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }
    public static bool GetActive()
    {
        if (s_inst == null)
            return false;
        return s_inst.gameObject.activeSelf;
    }
	/// <summary>
	/// The index and count are stored right after instantiation, so they are in place when Start
	/// runs. Closing deactivates first, so OnDisable clears s_inst at once, then destroys the
	/// object.
	/// </summary>
	public static void SetActive(bool bActive, int index = -1, int count = 1)
	{
		UIAssignmentPopup inst = null;
		if ( bActive )
		{
            inst = UIAssignmentPopup.Inst;
            inst.assignmentIndex = index;
            inst.count = count;
		}
		else
		{
            inst = UIAssignmentPopup.s_inst;
			if( inst )
			{
				if( inst.gameObject.activeSelf )
					inst.gameObject.SetActive( false );
				Destroy( inst.gameObject );
			}
		}
	}
    public static UIAssignmentPopup GetInst()
    {
        return s_inst;
    }
    void OnEnable()
    {
        UIAssignmentPopup.s_inst = this;
    }

    void OnDisable()
    {
        UIAssignmentPopup.s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    void Start() 
	{
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_MaxLevel);

        Transform main = transform.FindChild("main");
        main.FindChild("yes").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_828");
        main.FindChild("no").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_490");
        main.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_829");
        // With more than one notification, the second label gets the format text filled with the
        // remaining count; for example, count 3 shows 2. A count of 1 or less uses a fixed text.
        if (count > 1)
        {
            main.FindChild("Label2").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_859"), count - 1);
        }
        else
        {
            main.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_827");
        }
        

        Transform item = main.FindChild("UIAssignmentItem");
        var info = AchievementData.I.GetAchievementInfo(assignmentIndex);
        // An unknown index closes the popup before data is filled, so nothing is shown for a
        // missing achievement.
        if (info == null)
        {
            UIAssignmentPopup.SetActive(false);
            return;
        }
        data = info.Value;
        RewardData.RewardInfo reward = (RewardData.RewardInfo)RewardData.I.GetRewardInfo(data.RewardIndex);
        string type = string.Empty;
        switch (data.Category)
        {
            case EUtil.AssignCategory.Day: type = LangData.Get("Text_529"); break;
            case EUtil.AssignCategory.Week: type = LangData.Get("Text_530"); break;
            case EUtil.AssignCategory.Month: type = LangData.Get("Text_531"); break;
        }
        item.FindChild("Text").GetComponent<UILabel>().text = type;
        item.FindChild("Title").GetComponent<UILabel>().text = LangData.Get(data.Name);
        item.FindChild("Desc").GetComponent<UILabel>().text = string.Format(LangData.Get(data.Desc), data.MaxCount);

        StartCoroutine(ShowPopup());
	}

    /// <summary>
    /// Hides the main content, spawns the popup effect as a child, and shows the content 0.25
    /// seconds later, so the effect plays first.
    /// </summary>
    private IEnumerator ShowPopup()
    {
        Transform tMain = transform.FindChild("main");
        tMain.gameObject.SetActive(false);

        GameObject popupEffect = (GameObject)Object.Instantiate(Resources.Load("Effect/ui_popup", typeof(GameObject)));
        popupEffect.name = "ui_popup";
        popupEffect.transform.parent = transform;
        popupEffect.transform.localScale = Vector3.one;
        popupEffect.transform.localPosition = Vector3.zero;

        yield return new WaitForSeconds(0.25f);

        tMain.gameObject.SetActive(true);
    }
	// Update is called once per frame
	void Update() 
	{

	}
    public void OnBtnClick()
    {
        if(UIButton.current.name.Equals("yes"))
        {
            // data.Category is still read after the close call. This works because Destroy only
            // takes effect at the end of the frame, and data is a value held on this object.
            UIAssignmentPopup.SetActive(false, -1);
            CFunc.GetUICM().AssignCategory = data.Category;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.Assignment, EUtil.MainUIMode.TopMenu);
        }
        else if (UIButton.current.name.Equals("no"))
        {
            UIAssignmentPopup.SetActive(false, -1);
        }

    }
}
