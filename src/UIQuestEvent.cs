/*
 * Shows a quest event notice whose confirm button records a quest victory and sends the player
 * back to the village. The static SetActive either builds the panel from a Resources prefab or
 * tears it down, and OnEnable and OnDisable keep one static reference to the live instance.
 */
using UnityEngine;

public class UIQuestEvent : MonoBehaviour
{
	private static UIQuestEvent s_inst;
	public Transform conBtn;
	
	private static UIQuestEvent Inst
	{
		get
		{
			// Instantiating the active prefab runs OnEnable on its copy of this component, which
			// fills s_inst before the getter returns it.
			if(s_inst == null)
			{
				GameObject pInst = Instantiate (Resources.Load ("UI/UIQuestEvent", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				pInst.name = "UIQuestEvent";
				CFunc.UIChildAttach(pInst);
				
				pInst.gameObject.transform.localPosition = new Vector3(0, 0, -200);
				pInst.gameObject.transform.localScale    = Vector3.one;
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
	
	public static UIQuestEvent GetInst()
	{
		return s_inst;
	}


	// Use this for initialization
	void Start ()
	{
		// Only quests 52 and 55 replace the notice text; any other quest keeps the prefab's text.
		if(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 52)
		{
			transform.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("304");
		}
		else if(SingletonMono<Managers>.I.QuestMgr.CurrentQuestIndex == 55)
		{
			transform.FindChild("notice").GetComponent<UILabel>().text = LangData.Get("305");
		}
		conBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("837");
	}
	
	void InitData()
	{
	}


	void Update ()
	{
	}

	public void EndAni()
	{
	}		
	
	public static void SetActive(bool bActive)
	{
		UIQuestEvent pInst = null;
		if(bActive == true)
		{
			pInst = UIQuestEvent.Inst;
		}
		else
		{		
			pInst = UIQuestEvent.s_inst;
			if(pInst)
			{
				// Deactivating first runs OnDisable at once, which clears s_inst, while Destroy
				// only completes at the end of the frame.
				if(pInst.gameObject.activeSelf == true)
				{
					pInst.gameObject.SetActive(false);
				}			
				Destroy(pInst.gameObject);	
			}
		}
	}
	
	public void OnBtnClick()
	{
		if(UIButton.current.gameObject.name.Equals("conformBtn"))
		{
			SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.Victory;
			SingletonMono<Managers>.I.Battle.ClearInit();
			SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
			Destroy(gameObject);
		}
	}
}
