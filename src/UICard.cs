/*
 * Animates a card sprite from a point above a world position to a spot beside the top HUD, then
 * tells the HUD to set up the battle zone and start the card effect, and destroys itself. Setup
 * must run first: it picks the cameras, projects the start point into UI space, and computes the
 * end point and phase lengths. LateUpdate then drives phase 0, a short rise, and phase 1, the
 * flight to the end point. Both phases use unscaled time, so the motion does not depend on the
 * game's time scale.
 */
using UnityEngine;

public class UICard : MonoBehaviour {
	Camera					worldCamera;
	Camera					guiCamera;
	Vector3					vPos = Vector3.zero;
	Vector3					vTarget = Vector3.zero;
	Vector3					hPos;
	Vector3					startPos, EndPos;
	public float			Mode0Speed = 1.0f;
	public float			Mode1Speed = 0.2f;
	float					time;
	float					timer;
	float					htime;
	float					htimer;
	int						iMode = 0;
	bool					isFirst;
	float					fScale = 1.0f;
	float					fAddHeight = 0.5f;
	float					xPow, yPow, zPow;
	int						targetLayer = -1;

	// Use this for initialization	
	public void Setup(Vector3 targetPos, Vector3 Pos, float Scale, int nLayer)
	{
		EndPos = CFunc.GetHUDC().GetTopHUDPos();
		// The end point is offset from the HUD position by 140 to the right and 20 down.
		EndPos.x = EndPos.x + 140;
		EndPos.y = EndPos.y - 20;
		vTarget = targetPos;
		targetLayer = nLayer;
		isFirst = true;
		vPos = Pos;
		fScale = Scale;
		// 월드 좌표를 스크린의 UI 좌표로 변환
		// Set up the base so that it's following the character's position
		Vector3 pos = vTarget;
		if(targetLayer != -1)
		{
			worldCamera = NGUITools.FindCameraForLayer(targetLayer );
		}

		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		pos.y = (vTarget.y + vPos.y * fScale);		

		// Calculate our NGUI position around the camera's view
		Vector3 viewPoint = worldCamera.WorldToViewportPoint(pos);
		viewPoint = guiCamera.ViewportToWorldPoint (viewPoint);
		viewPoint.z = 0;
		transform.position = viewPoint;
		
		startPos = transform.localPosition;

		hPos = startPos;
		hPos.y += 0.35f;
		// htime is the rise distance, 0.35, and phase 0 ends once htimer passes it; at Mode0Speed
		// 1 that takes about 0.35 seconds of unscaled time.
		htime = (hPos - startPos).magnitude;
		time = (EndPos - transform.position).magnitude;
		xPow = Random.Range(0.4f, 5);
		yPow = Random.Range(0.4f, 5);
	}

	public void Delete()
	{
		worldCamera = null;
		guiCamera = null;
	}

	public void SetVisible( bool bcheck )
	{
		gameObject.SetActive( bcheck );
	}
		
	void LateUpdate()
	{
		if (worldCamera == null || guiCamera == null) return;
		
		Vector3 cPos;
		if(iMode == 0)
		{
			cPos = startPos;
			cPos.x = Mathf.Lerp(startPos.x, hPos.x, htimer);
			cPos.y = Mathf.Lerp(startPos.y, hPos.y, htimer);
			cPos.z = (startPos.z);
			transform.localPosition = cPos;
			htimer += Time.unscaledDeltaTime * Mode0Speed;
			if(htimer > htime)
			{
				iMode = 1;
			}
		}
		else if(iMode == 1)
		{
			cPos = transform.localPosition;
			// Lerping from the current position with a growing factor eases in: each frame covers
			// a larger share of the remaining distance, and once timer reaches 1 the card sits on
			// EndPos.
			cPos.x = Mathf.Lerp(cPos.x, EndPos.x, timer);
			cPos.y = Mathf.Lerp(cPos.y, EndPos.y, timer);
			cPos.z = Mathf.Lerp(cPos.z, EndPos.z, timer);
			transform.localPosition = cPos;
			timer += Time.unscaledDeltaTime * Mode1Speed;
			time = (EndPos - transform.localPosition).magnitude;
			// isFirst makes the HUD calls run only once, even if LateUpdate runs again before
			// Destroy completes.
			if(time < 0.5f && isFirst)
			{
				isFirst = false;
				CFunc.GetHUDC().SettingBattleZoneUI();
				CFunc.GetHUDC().CardEffectStart();
				Destroy(gameObject);
			}
		}
	}
}
