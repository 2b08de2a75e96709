using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour {
	//싱글톤으로 구성한다.
	private static PopupManager _instance;

	//각 버튼 NGUI에서 연동되어 있는 delegate를 부를 수 없음으로, Dictionary로 Delegate하나씩 저장한다.
	private Dictionary<EUtil.PopupID, Action<bool>> _delegates;

	public static PopupManager P 
	{
		get
		{
			if( _instance == null ) 
			{
				// Created on first access and kept across scene loads; Awake runs during
				// AddComponent, so the dictionary exists before the first popup.
				_instance = new GameObject( "PopupManager" ).AddComponent<PopupManager>();
				_instance.name = "PopupManager";

				DontDestroyOnLoad( _instance.gameObject );
			}
			return _instance;
		}
	}

	/// <summary>
	/// Only the first callback for an ID is kept until DelegateDialog removes it; a second popup
	/// with the same ID reuses the first callback.
	/// </summary>
	public EUtil.PopupID ShowPopup( EUtil.MoneyType purchase, int value,
	                                EUtil.PopupID pID, string title, string msg, Action<bool> del)
	{
		UIPopup.SetActive( true, pID, purchase, title, msg, value );

		//Delegate 딕셔너리 리스트에 추가.
		if(!_delegates.ContainsKey( pID ))
			_delegates.Add( pID, del);

		return pID;
	}

	public EUtil.PopupID ShowPopup( EUtil.PopType t, EUtil.PopupID pID, string title, string msg, Action< bool > del,
		                            string szyes = "", string szno = "",string szdecide = "" )
	{
		if ( szyes.Equals( string.Empty ) )
			szyes = LangData.Get( "Text_1129" );

		if (szno.Equals( string.Empty ) )
			szno = LangData.Get( "Text_1130" );

		if (szdecide.Equals( string.Empty ) )
			szdecide = LangData.Get( "Text_48" );


		UIPopup.SetActive( true, pID, t, title, msg,szdecide,szyes,szno );
		//Delegate 딕셔너리 리스트에 추가.
		if(!_delegates.ContainsKey( pID ))
			_delegates.Add( pID, del);
		return pID;
	}

	public EUtil.PopupID ShowExitPopup( EUtil.PopupID pID, string title, string msg, Action<bool> del)
	{
		UIPopup.SetActive( true, pID, title, msg );
		
		//Delegate 딕셔너리 리스트에 추가.
		if(!_delegates.ContainsKey( pID ))
			_delegates.Add( pID, del);
		
		return pID;
	}

	/// <summary>
	/// Each callback runs at most once, then it is removed; an unknown ID only logs a warning.
	/// </summary>
	public void DelegateDialog( EUtil.PopupID pID, bool bCheck)
	{
		//Delegate 딕셔너리에 해당 Value가 존재한다면...
		if(_delegates.ContainsKey( pID ))
		{
			//Delegate Dictionary List에 해당 Value의 Action(Delegate)를 Invoke한다.
			_delegates[pID]( bCheck );
			//리소스를 낭비할수없으니까 ㅇㅇ..
			_delegates.Remove( pID );
		}
		else
		{
			Debug.LogWarning( "undefined id:" + pID );
		}
	}

	private void Awake()
	{
		_delegates = new Dictionary< EUtil.PopupID, Action<bool> >();
	}

	/// 소멸자
	private void OnDestroy()
	{
		if( _delegates != null )
		{
			//완전 정리
			_delegates.Clear();
			_delegates = null;
		}
	}
}
