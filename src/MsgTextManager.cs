/*
 * Builds combat log lines from localized templates and shows them on the HUD. MstBuffText and the
 * first MsgText overload pick a template by key, fill in the names, and pass the result to the
 * string overload, which is the only one that touches the HUD. The manager keeps the text last
 * returned by the HUD label, so each new message first pushes the previous one into the HUD text
 * list.
 */
using UnityEngine;

public class MsgTextManager : MonoBehaviour
{
	GameObject _root;

	string szBeforeText = string.Empty;

	public virtual void Initialize ()
	{
	}

	public void MstBuffText ( string attacker,
	                          string receiver,
	                          string buffName,
	                          EUtil.BuffEffectKind buffType )
	{
		// A unit that buffs itself gets a localized word in place of its own name as receiver.
		if( attacker.Equals( receiver ) == true )
			receiver = LangData.Get( "Text_762" );

		string szbType = buffType == EUtil.BuffEffectKind.Buff ? LangData.Get( "Text_756" ) : LangData.Get( "Text_757" );
		string szText = string.Format( LangData.Get( "Text_911" ), attacker, receiver, buffName, szbType );

		MsgText( szText, EUtil.MessageType.Buff );
	}

	public void MsgText ( string attacker,
	                      string receiver,
	                      EUtil.MessageType dType,
	                      float fAmount = 0 )
	{
		string szText = string.Empty;
		switch( dType )
		{
		case EUtil.MessageType.Critical:
			szText = string.Format( LangData.Get( "Text_912" ), attacker, receiver );

			break;
		case EUtil.MessageType.AddHP:
			szText = string.Format( LangData.Get( "Text_913" ), attacker, fAmount );

			break;
		case EUtil.MessageType.Die:
			szText = string.Format( LangData.Get( "Text_914" ), attacker, receiver );

			break;
		case EUtil.MessageType.Miss:
			// Miss and DisableDamage pass receiver before attacker, unlike Critical and Die.
			szText = string.Format( LangData.Get( "Text_915" ), receiver, attacker );

			break;
		case EUtil.MessageType.DisableDamage:
			szText = string.Format( LangData.Get( "Text_916" ), receiver, attacker );

			break;
		}

		MsgText( szText, dType, fAmount );
	}

	public void MsgText ( string szText,
	                      EUtil.MessageType dType,
	                      float fAmount = 0 )
	{
		int nVal = ( int )System.Math.Floor( fAmount );

		// HUD 이전 텍스트 추가
		CFunc.GetHUDC().TextList.Add( szBeforeText );
		// HUD
		szBeforeText = CFunc.GetHUDC().FirstLabel.GetComponent< UIStateLabel >().Setup( szText, dType );
	}

	public virtual void Delete ()
	{
		_root = null;
	}

	private void Update()
	{
	}
}
