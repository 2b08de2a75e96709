using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it draw only the screen region between the topLeft and bottomRight transforms,
/// as seen by the source camera.
/// </summary>
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// While the top-left marker is inactive the camera is switched off and keeps its last
			// rect.
			if (topLeft.gameObject.activeInHierarchy!= true){				
				GetComponent<Camera>().enabled = false;
				return;
			}
				
			Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen-space y grows upward, so the bottom-right marker gives the rect's bottom
			// edge. Example: on a 1000x500 screen with v0=(100,400) and v1=(300,100), the rect is
			// (0.1, 0.2, 0.2, 0.6).
			Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
				(v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);

			// Modifying camera's rect and orthographicSize directly so that children gameobjects can be updated without a frame's delay
			float os = fullSize * rect.height;

			// Assign only on change, so an unchanged rect or size is not rewritten every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != os) mCam.orthographicSize = os;
			GetComponent<Camera>().enabled = true;
		}
	}
}
