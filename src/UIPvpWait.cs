/*
 * Shows the waiting screen while a real-time duel match is searched for and counts the wait. Like
 * the other popups it is created from a prefab on SetActive(true) and tracked in s_inst; Start
 * fills the labels, caches the Time label and starts OnWaitTime once a second. The cancel button
 * and OnEscapekey ask the server to cancel the match search.
 */
using UnityEngine;
using System;

public class UIPvpWait : MonoBehaviour 
{ 
	private static UIPvpWait	s_inst = null;
	private static UIPvpWait Inst
	{
		get
		{
			if( s_inst == null )
			{
				GameObject obj = (GameObject)UnityEngine.Object.Instantiate( Resources.Load("UI/UIPvpWait", typeof(GameObject)), Vector3.zero, Quaternion.identity ); 
				obj.name = "UIPvpReady";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	private void OnEnable()
	{
		s_inst = this;
	}
	private void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if( null == s_inst )
		{
			return false;
		}
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive( bool bActive )
	{
		UIPvpWait kObject = null;
		if( bActive )
		{
			kObject = UIPvpWait.Inst;
		}
		else
		{
			kObject = s_inst;
			if( kObject )
			{
				if( kObject.gameObject.activeSelf )
				{
					kObject.gameObject.SetActive( false );
				}
				GameObject.Destroy( kObject.gameObject );
			}
		}
	}
	
	public static UIPvpWait GetInst()
	{
		return s_inst;
	}
	
	void Start () 
	{
		InitString();
		nWaitTime = 0;
		InvokeRepeating( "OnWaitTime", 0.0f, 1.0f );
	}
	
	void Update () 
	{

	}
	
	private int nWaitTime = 0;
	private UILabel time;
	
	void InitString()
	{
		Transform widgetTransform;
		
		widgetTransform = transform.FindChild("DetailTop").FindChild("topname");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_596");
		
		// The label is cached here and used by each OnWaitTime tick, so InitString must run before
		// InvokeRepeating starts.
		time = transform.FindChild("Time").GetComponent<UILabel>();		
		
		widgetTransform = transform.FindChild("Text");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_1105");
		
		widgetTransform = transform.FindChild("RealRanking").FindChild("Name");
		widgetTransform.GetComponent<UILabel>().text = LangData.Get("Text_584");
		widgetTransform = transform.FindChild("RealRanking").FindChild("Point");
		widgetTransform.GetComponent<UILabel>().text = string.Format(LangData.Get("Text_583"),EtcData.WinDS_RealTime); 
	}
	
	public void OnBtnClick()
	{
		if(UIButton.current.gameObject.name.Equals("CancelWaitBtn"))
		{
			OnEscapekey();
		}
	}
	
	public void OnWaitTime()
	{
		// The label shows the count before it is incremented, so the first call shows 00:00 and a
		// count of 75 shows 01:15; once minutes reach 5 the search is cancelled on the server and
		// a notice popup is shown whose callback does nothing.
		int sec = nWaitTime % 60;
		int min = nWaitTime / 60;
		time.text = string.Format("{0} : {1:D2}:{2:D2}", LangData.Get("Text_597"),min,sec);
		
		++nWaitTime;
		if(min >= 5)
		{
			SingletonMono<Managers>.I.Web.SendCancelPvpMatch();
			PopupManager.P.ShowPopup(EUtil.PopType.Decide,EUtil.PopupID.None,LangData.Get("Text_1103"),LangData.Get("Text_1104"),delegate(bool result)
			{
				return;
			}, string.Empty, string.Empty, string.Empty);
		}
	}
	
	public void OnEscapekey()
	{
		SingletonMono<Managers>.I.Web.SendCancelPvpMatch();
	}
}
