/*
 * Shows a quest marker button that hovers above a target object, as one lazily created instance.
 * SetActive(true) builds the instance from a Resources prefab under the HUD's quest node and sets
 * its target, mode and name. SetActive(false) hides and destroys it. LateUpdate then keeps the
 * marker over the target each frame. The isLevel flag picks the icon, whether the effect shows,
 * and what a click does.
 */
using UnityEngine;

public class UINpcQuest : MonoBehaviour {

	static UINpcQuest s_inst;
	
	float fAddHeight = 20.0f;
	
	Camera _worldCam;
	Camera _guiCam;
	
	
	Vector3 vPos = Vector3.zero;
	
	
	GameObject _target = null;
	
	
	bool isLevel = false;
	public GameObject gEffect;
	public UISprite bg;
	
	
	/// <summary>
	/// Only Instantiate is called here; s_inst is filled by OnEnable during instantiation. So the
	/// prefab must be saved active, or this returns null.
	/// </summary>
	static UINpcQuest Inst
	{
		get
		{
			if (s_inst == null) 
			{
				
				GameObject go = GameObject.Instantiate( Resources.Load("UI/UINpcQuest", typeof(GameObject)), Vector3.zero,Quaternion.identity ) as GameObject;			
				go.name = "UINpcQuest";
				go.transform.parent = CFunc.GetHUDC().Quests;
				
				go.gameObject.transform.localPosition 	= new Vector3(0,0,0);
				go.gameObject.transform.localScale 		= Vector3.one;
			}
			return s_inst;
		}
	}
	
	
	/// <summary>
	/// OnDisable does not clear s_inst, so GetInst still returns the instance after it is
	/// deactivated, until it is destroyed.
	/// </summary>
	void OnEnable () { s_inst = this; }
	void OnDisable () { }
	
	void Start () {
		SetInit();
	}
	
	//초기화
	void SetInit()
	{
		if(isLevel)
		{
			bg.transform.parent.GetComponent<UIButton>().normalSprite = "village_event_icon00";
			bg.transform.parent.GetComponent<UIButton>().hoverSprite = "village_event_icon00";	
			bg.spriteName = "village_event_icon00";
			if(!gEffect.activeSelf)
			{
				gEffect.SetActive(true);	
			}
		}
		else
		{
			bg.transform.parent.GetComponent<UIButton>().normalSprite = "village_event_icon02";
			bg.transform.parent.GetComponent<UIButton>().hoverSprite = "village_event_icon02";	
			bg.spriteName = "village_event_icon02";
			gEffect.SetActive(false);
		}
	}
		
	void LateUpdate()
	{
		if(!_target)
		{
			return;
		}
		
		_worldCam = NGUITools.FindCameraForLayer(_target.layer);
		_guiCam = NGUITools.FindCameraForLayer(gameObject.layer);
		
		if (_worldCam == null) return;
		
		// Example: a target at y = 5 is projected at y = 25, using the camera for the target's
		// layer. The point is then mapped back through the GUI layer's camera. z is fixed at 1.
		Vector3 pos = _target.transform.position;
		pos.y = pos.y+fAddHeight;
		Vector3 viewportPoint = _worldCam.WorldToViewportPoint(pos);			
		
		pos = _guiCam.ViewportToWorldPoint(viewportPoint);
		pos.z =1;
		
		transform.position = pos;
	}
	
	
	//버튼클릭시
	public void OnBtnClick()
	{
		if(isLevel)
		{
			CFunc.GetHUDC().SetActiveNpcQuest(false);	
			// The clicked button's object name must parse as an integer, or int.Parse throws.
			Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalk(_target,int.Parse(UIButton.current.gameObject.name), false);		
		}
		else
		{
			// This branch shows the current main quest's required level in a popup instead of
			// starting the talk.
			QuestData.QuestInfo info = QuestData.I.GetQuest(Managers.I.UserInfo.QuestNum).Value;	
			
			string subtitle = string.Format(LangData.Get("Text_903"),info.LimitLevel);
			
			PopupManager.P.ShowPopup(EUtil.PopType.OK,EUtil.PopupID.PopBasic
			, LangData.Get("Text_38")//메인퀘스트 타이틀 고정
			, subtitle
			, delegate(bool result)
			{
			},
			string.Empty, string.Empty, string.Empty);
			
			CFunc.Loading(false);	
			return;
		}
	}
	
	//초기화	
	public void Reset(bool isLevel,GameObject obj = null,string objName = "")
	{
		this.isLevel = isLevel;	
		this._target = obj;
		gameObject.name = objName;
		SetInit();
	}
	
	public static bool GetActive()
	{
		if ( s_inst == null)  return false;		
		return s_inst.gameObject.activeSelf;
	}
			
	public static void SetActive(bool bActive,bool isLevel,GameObject obj= null,string objName = "")
	{
		UINpcQuest inst = null;
		
		if( bActive )
		{	
			inst 			= Inst;
			inst._target 	= obj;	
			inst.isLevel 	= isLevel;	
			// SetInit runs here only in level mode. A new instance gets SetInit from Start, but a
			// reused one keeps its previous icon when isLevel is false.
			if(inst.isLevel)
			{
				inst.SetInit();	
			}
			inst.gameObject.name = objName;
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

	public static UINpcQuest GetInst()
	{
		return s_inst;
	}
}
