/*
 * Animates a coin from a world position to the gold counter on the top HUD. Setup maps the world
 * point into the GUI camera's space and picks the end point. LateUpdate first lifts the coin
 * slightly, then eases it toward the end point. On arrival it starts the gold effect, shows the
 * current battle gold and destroys itself; Delete clears the cameras, which stops the motion.
 */
using UnityEngine;

public class UIMoney : MonoBehaviour
{
	public float Mode0Speed = 1f;
	public float Mode1Speed = 0.2f;
	
	Vector3 vPos = Vector3.zero;
	Vector3 vTarget = Vector3.zero;
	Vector3 EndPos = Vector3.zero;
	
	float fScale = 1f;
	float fAddHeight= 0.5f;
	
    Camera worldCamera;		//< used on the canvas object, generally viewport.
    Camera guiCamera;		//< used on the sprites, generally GUI.
	int targetLayer = -1;	//< Specific layer's camera
	
    Vector3 hPos;
    Vector3 startPos;
    float time = 0;
    float timer = 0;
    float htime = 0;
    float htimer = 0;
	
    public void Setup( Vector3 targetPos, Vector3 Pos, float Scale, int nLayer )
	{
		EndPos = CFunc.GetHUDC().GetTopHUDPos();
		EndPos.x = EndPos.x + 20f;
		EndPos.y = EndPos.y - 20f;
		
		vTarget = targetPos;
		targetLayer = nLayer;
		isFirst = true;
		vPos = Pos;
		fScale = Scale;
		
		Vector3 vThePos = vTarget;
		if( -1 != targetLayer ) {
			worldCamera = NGUITools.FindCameraForLayer(targetLayer);
		} else if( worldCamera == null ) {
			worldCamera = Camera.main;
		}
		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		
		// The start point is raised by the offset's y times the scale. It is then projected to the
		// viewport through the world camera and back out through the GUI camera at z 0.
		vThePos.y = vTarget.y + (vPos.y * fScale);

        // worldCamera comes from nLayer when it is not -1; with -1 it keeps an earlier camera or
        // uses the main camera.
        Vector3 v3Pos = worldCamera.WorldToViewportPoint(vThePos);
        v3Pos = guiCamera.ViewportToWorldPoint(v3Pos);
        v3Pos.z = 0f;

        transform.position = v3Pos;
		
		startPos = transform.localPosition;
		hPos = startPos;
		hPos.y = hPos.y + 0.35f;
		htime = (hPos - startPos).magnitude;
		
        time = (EndPos - transform.position).magnitude;
		
		xPow = Random.Range( 0.4f, 5.0f );
		yPow = Random.Range( 0.4f, 5.0f );
	}
	
	public void Delete()
	{
        worldCamera = null;
        guiCamera = null;
	}
	
	public void SetVisible( bool bcheck )
	{
		if( bcheck ) { gameObject.SetActive( true ); }  else { gameObject.SetActive( false ); }
	}
	
	int iMode = 0;
	bool isFirst;
	void LateUpdate()
	{
		// - 카메라가 있어야 작동한다.
		if (worldCamera == null || guiCamera == null)
			return;

		if( 0 == iMode )
		{
			Vector3 v3Pos = startPos;
			v3Pos.x = Mathf.Lerp(startPos.x, hPos.x, htimer);
			v3Pos.y = Mathf.Lerp(startPos.y, hPos.y, htimer);
			v3Pos.z = startPos.z;
			
			// The lift is worked out from localPosition and written back to localPosition, so
			// both use the same space for a smooth rise.
			transform.localPosition = v3Pos;
			htimer += Time.unscaledDeltaTime * Mode0Speed;
			
			// htimer is both the Lerp factor and the value tested against htime, which is 0.35. At
			// Mode0Speed 1, the lift lasts about 0.35 s and covers about 0.35 of the 0.35 offset,
			// roughly 0.12.
			if( htimer > htime ) { iMode = 1; }
		}
		else if( 1 == iMode ) 
		{
			Vector3 v3Pos = transform.localPosition;
			
			// Lerping from the current position with a growing factor makes the coin speed up. At
			// Mode1Speed 0.2 the factor reaches 1 after 5 s, which places the coin on EndPos.
			v3Pos.x = Mathf.Lerp( v3Pos.x, EndPos.x, timer);
			v3Pos.y = Mathf.Lerp( v3Pos.y, EndPos.y, timer);
			v3Pos.z = Mathf.Lerp( v3Pos.z, EndPos.z, timer);
	
			transform.localPosition = v3Pos;
			timer += Time.unscaledDeltaTime * Mode1Speed;
			
	        time = (EndPos - transform.localPosition).magnitude;

            // isFirst, set in Setup, limits the arrival work to one run before DestroyImmediate
            // removes the object in the same frame.
            if ( (time < 0.5f) && isFirst)
			{	
				isFirst = false;
				
				CFunc.GetHUDC().GoldEffectStart();

                CFunc.GetHUDC().GetTopHUD("goldbtn").transform.FindChild("Label").GetComponent<UILabel>().text = CFunc.T(SingletonMono<Managers>.I.Battle.PlayGold);

                CFunc.GetHUDC().gMoneyObject = null;
				DestroyImmediate(gameObject);	
			}
		}
	}
	
	float xPow;
	float yPow;
	float zPow;
}
