/*
 * Keeps a UI element above a world character by projecting a point over the character through the
 * world camera into the UI camera each frame. It destroys itself once the character's HP reaches
 * zero. Init must be called with the target body; it finds both cameras and reads the local offset
 * and parent scale of the character's top effect dummy.
 */
using UnityEngine;

public class UICaptureTarget : MonoBehaviour {

	GameObject		target;
	
	protected	Camera		worldCamera;
	protected	Camera		guiCamera;

	protected Vector3		vPos = Vector3.zero;
	float					fScale = 1.0f;
	float					fAddHeight = 0.5f;
	bool					isFirst;
	Body					tartgetBody;

	// Use this for initialization
	void Start () {
		if( target )
			worldCamera = NGUITools.FindCameraForLayer(target.layer);
		
		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

		isFirst = true;
	}

	public void Init(Body _target)
	{
		target = _target.gameObject;
		tartgetBody = target.GetComponent<Body>();
		
		if( target )
			worldCamera = NGUITools.FindCameraForLayer(target.layer);
		
		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

		GameObject top_dummy = CFunc.GetChild( target, "effect_dummy_top" );
		if( top_dummy )
		{
			vPos.x = top_dummy.transform.localPosition.x;
			vPos.y = top_dummy.transform.localPosition.y;
			vPos.z = top_dummy.transform.localPosition.z;
			// fScale is the Y scale of the dummy's parent, and LateUpdate multiplies both the
			// dummy offset and the body height by it.
			fScale = top_dummy.transform.parent.localScale.y;
		}
	}

	public void Delete()
	{
		worldCamera = null;
		guiCamera = null;
		Destroy( gameObject );
	}
	// Update is called once per frame
	void Update () {
		if( isFirst && target != null && tartgetBody.Stat.HP <= 0.0f )
		{
			Destroy(gameObject);
		}
	}

	void LateUpdate()
	{
		if (target == null)
			return;
		if (worldCamera == null || guiCamera == null) return;
		
		Vector3 pos = target.transform.position;
		Vector3 vPos2;
		if( tartgetBody )
		{
			vPos2 = target.transform.position;
			// Example: target y 0, dummy y 1, scale 2 and height 1.5 give 0 + 2 + 3 + 0.5 = 5.5.
			pos.y = (vPos2.y + vPos.y * fScale) + tartgetBody.Stat.MyData.Height * fScale + fAddHeight;
		}
		else
		{
			vPos2 = target.transform.position;
			pos.y = (vPos2.y + vPos.y * fScale) + (fScale) + fAddHeight;
		}
		
		// Viewport coordinates mean the same for both cameras, so the world point maps onto the UI
		// camera's space; z is zeroed to keep the element on the UI plane.
		Vector3 viewPoint = worldCamera.WorldToViewportPoint(pos);
		viewPoint = guiCamera.ViewportToWorldPoint (viewPoint);
		viewPoint.z = 0;
		transform.position = viewPoint;
	}
}
