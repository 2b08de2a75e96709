using UnityEngine;

public class UITutorialPopup : MonoBehaviour {
	static UITutorialPopup s_inst = null;

	public GameObject gYes;
	public GameObject gNo;

	EUtil.TutorialIndex tIndex = EUtil.TutorialIndex.None;

	/// <summary>
	/// Creates the popup from the prefab when none is live; the returned instance exists only
	/// because the new object's OnEnable assigns s_inst during Instantiate.
	/// </summary>
	static UITutorialPopup Inst
	{
		get
		{
			if(s_inst==null)
			{
				GameObject go = Instantiate(Resources.Load("UI/UITutorialPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				go.name = "UITutorialPopup";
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
		// Clearing the instance here makes GetActive report false and makes the next Inst access
		// build a fresh popup.
		s_inst = null;

		Resources.UnloadUnusedAssets();
	}

	void Start()
	{
		transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1198");
	}

	void Update()
	{

	}

	public void OnSubmit(string sz)
	{
	}

	/// <summary>
	/// Buttons are told apart by GameObject name; a name other than "yes" or "no" leaves the popup
	/// open and does nothing.
	/// </summary>
	public void OnBtnClick()
	{
		if(UIButton.current.name.Equals("yes"))
		{
			SetData(true);
            Destroy(gameObject);
		}
		else if(UIButton.current.name.Equals("no"))
		{
			SetData(false);
            Destroy(gameObject);
        }
	}

	/// <summary>
	/// The second analytics argument is 0 when the tutorial is started and 1 when it is skipped.
	/// Indices without a case, such as None, do nothing.
	/// </summary>
	void SetData(bool isGo)
	{
		switch (tIndex)
		{
			case EUtil.TutorialIndex.Deck:
				if (isGo)
                {
                    AnalyticsManager.AM_TutorialSkip((int)tIndex, 0);
                    Managers.I.Tutorial.StartTutorial(tIndex, false);
                }
				else
				{
                    AnalyticsManager.AM_TutorialSkip((int)tIndex, 1);
                    Managers.I.Tutorial.EndTutorial((int)tIndex);
                    // Only a skipped Deck tutorial also opens the deck setting screen.
                    UIDeckSetting.GetInst().Open();
                }
				break;
			case EUtil.TutorialIndex.Exploration:
			case EUtil.TutorialIndex.Traning:
			case EUtil.TutorialIndex.FriendAdd:
			case EUtil.TutorialIndex.PVP:
			case EUtil.TutorialIndex.BossRaidOne:
			case EUtil.TutorialIndex.BossRaidTwo:
			case EUtil.TutorialIndex.BossRaidThree:
				if (isGo)
                {
                    AnalyticsManager.AM_TutorialSkip((int)tIndex, 0);
					Managers.I.Tutorial.StartTutorial(tIndex, false);
				}
				else
				{
					AnalyticsManager.AM_TutorialSkip((int)tIndex, 1);
					Managers.I.Tutorial.EndTutorial((int)tIndex);
				}
				break;
		}
	}

	public static UITutorialPopup GetInst()
	{
		return s_inst;
	}

	static public bool GetActive()
	{
		if(s_inst==null)
			return false;
		return s_inst.gameObject.activeSelf;
	}

	static public void SetActive(bool bActive, EUtil.TutorialIndex tIndex, string szSubject)
	{
		UITutorialPopup scr = null;
		if(bActive)
		{
			scr = Inst;
			// The index must be set before a button is pressed, because SetData decides what to do
			// from it.
			scr.tIndex = tIndex;

			scr.gYes.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1129");
			scr.gNo.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_1130");

			scr.transform.FindChild("Label2").GetComponent<UILabel>().text = szSubject;
		} 
		else
		{
			scr = s_inst;
			if(scr)
			{
				// Deactivating first runs OnDisable at once, so s_inst is cleared before the
				// deferred Destroy takes effect.
				if(scr.gameObject.activeSelf)
					scr.gameObject.SetActive(false);
				Destroy(scr.gameObject);
			}
		}
	}

	/// <summary>
	/// Escape acts like pressing "no": the tutorial is skipped and the popup is closed.
	/// </summary>
	public void OnEscapeKey()
	{
		SetData(false);
        Destroy(gameObject);
    }
}
