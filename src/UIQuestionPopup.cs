/*
 * Shows a question popup whose eight labels are filled with localized text and which closes when
 * its "yes" button is pressed. SetActive either creates it from the "UI/UIQustionPopup" prefab or
 * removes it, and OnEnable and OnDisable keep the single static reference to the live instance.
 */
using UnityEngine;

public class UIQuestionPopup : MonoBehaviour
{
	private static UIQuestionPopup s_inst;
	public GameObject gYes;

	private static UIQuestionPopup Inst
	{
		get
		{
			if(s_inst == null)
			{
				// The resource path and object name use the spelling "UIQustionPopup", which has
				// to match the prefab's name under Resources/UI for the load to find it.
				GameObject pInst = Instantiate (Resources.Load ("UI/UIQustionPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				pInst.name = "UIQustionPopup";
				CFunc.UIChildAttach(pInst);
				
				pInst.gameObject.transform.localPosition = new Vector3(0, 0, -10);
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
	
	
	// Use this for initialization
	void Start ()
	{
		transform.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_89");
		transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_76");
		transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_92");
		transform.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_90");
		transform.FindChild("Label01").GetComponent<UILabel>().text = LangData.Get("Text_951");
		transform.FindChild("Label02").GetComponent<UILabel>().text = LangData.Get("Text_952");
		transform.FindChild("Label03").GetComponent<UILabel>().text = LangData.Get("Text_953");
		transform.FindChild("Label04").GetComponent<UILabel>().text = LangData.Get("Text_954");
	}

	
	
	void Update ()
	{
	}


	public void OnBtnClick()
	{
		// Only the button named "yes" closes the popup; other buttons sent to this handler do
		// nothing.
		if(UIButton.current.name.Equals("yes"))
		{
			Destroy(this.gameObject);
		}
	}	
	
	public static bool GetActive()
	{
		if(s_inst == null) {return false;}
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive)
	{
		UIQuestionPopup pInst = null;
		if(bActive == true)
		{
			pInst = UIQuestionPopup.Inst;
		}
		else
		{		
			pInst = UIQuestionPopup.s_inst;
			if(pInst)
			{
				// Deactivating first runs OnDisable at once, so GetActive reports false even
				// before the deferred Destroy finishes.
				if(pInst.gameObject.activeSelf == true)
				{
					pInst.gameObject.SetActive(false);
				}			
				Destroy(pInst.gameObject);
			}
		}	
	}	
}
