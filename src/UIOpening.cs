/*
 * Plays the opening story sequence as one lazily created UI instance. Start plays the opening
 * music and hides the "Text" label. Each ShowText call shows the next of four localized lines, and
 * HideText fades out the current one. Skipping destroys the UI and moves to the nickname lobby
 * stage.
 */
using UnityEngine;

public class UIOpening : MonoBehaviour {

	static UIOpening s_inst;
	UILabel uiText;
	int textIndex = 0;



	void OnEnable () { s_inst = this;	}
	/// <summary>
	/// Clearing s_inst here means the next Inst access builds a fresh instance.
	/// </summary>
	void OnDisable () { s_inst = null; Resources.UnloadUnusedAssets(); }
	
	public static UIOpening GetInst() { return s_inst;	}
	
	public static bool GetActive()
	{
		if (s_inst == null) return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	static UIOpening Inst
	{
		get
		{			
			// As in the other lazily created UI, s_inst is set by OnEnable during Instantiate, not
			// by this getter.
			if (s_inst == null) 
			{			
				GameObject go = GameObject.Instantiate( Resources.Load("UI/UIOpening", typeof(GameObject)), Vector3.zero,Quaternion.identity ) as GameObject;					
				go.name = "UIOpening";				
										
				CFunc.UIChildAttach(go);
				
				go.gameObject.transform.localPosition 	= new Vector3(0,0,0);
				go.gameObject.transform.localScale 		= Vector3.one;			
			}
			return s_inst;
		}
	}
	
	public static void SetActive(bool bActive)
	{	
		UIOpening inst = null;
		if( bActive )
		{		
			inst	= Inst;		
		}
		else
		{			
			inst	= s_inst;
			if( inst )
			{
				if( inst.gameObject.activeSelf ) 		inst.gameObject.SetActive(false);			
				GameObject.Destroy( inst.gameObject );
			}
		}
	}

	
	
	// Use this for initialization
	void Start () {	
		Managers.I.Sound.BgmSoundPlay(CM_SOUND.BGM_OPENING);
		
		
		uiText = transform.FindChild("Text").GetComponent<UILabel>();
		uiText.alpha = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void ShowText()
	{
		string text = string.Empty;
		
		// Once textIndex passes 3, no case matches and the label is given an empty string. The
		// index keeps increasing.
		switch(textIndex)
		{
		case 0:
			text = LangData.Get("306");
			break;
		case 1:
			text = LangData.Get("307");
			break;
		case 2:
			text = LangData.Get("308");
			break;
		case 3:
			text = LangData.Get("309");
			break;
		}
		
		uiText.text = text;
		// The first line is centered, and every later line is placed 220 units higher.
		if(textIndex == 0 )
		{
			uiText.transform.localPosition = Vector3.zero;
		}
		else
		{
			uiText.transform.localPosition = new Vector3(0,220,0);	
		}
		uiText.alpha = 0f;
		// Fades the label from 0 to 1 over 0.8 seconds, starting immediately.
		TweenAlpha.Begin(uiText.gameObject,0.8f, 1f, 0f);
		textIndex++;
	}
	
	public void HideText()
	{
		uiText.alpha = 1f;
		TweenAlpha ta = TweenAlpha.Begin(uiText.gameObject,0.8f, 0, 0f);	
	}
	
	//스킵버튼 눌렀을때
	public void OnSkipBtnClick()
	{
		AnalyticsManager.AM_StoryEvent(1);
		// Destroys this UI first, so OnDisable clears s_inst before the stage change starts.
		SetActive(false);
		
		Managers.I.Stage.Next(EUtil.MapType.LobbyNickName, "LobbyNickName", EUtil.BGType.Black);
		
	}
}
