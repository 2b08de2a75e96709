/*
 * Sets the UIRoot scaling limits and the UI camera's orthographic size when the object awakes.
 */
using UnityEngine;

public class UIResize : MonoBehaviour {
		

	private Rect _screenSize;
	
	public Camera uiCamera;
	
	void Awake()
	{
		this.SetHightRatio();
	}

	void Start () {
	}
	
	public void SetHightRatio()
	{
		UIRoot rt = this.gameObject.GetComponent<UIRoot>();
		rt.shrinkPortraitUI = true;
		rt.manualHeight = 480;
		rt.minimumHeight = 480;
		rt.maximumHeight = 1920;
		
		float tWidth = 800f / Screen.width;
		float tHeight = 480f / Screen.height;
		float tSize = 0f;
		
		// The larger ratio wins, e.g. 1280x480 gives 0.625 and 1, so 1.
		tSize = (tWidth > tHeight)? tWidth : tHeight;
	
		uiCamera.orthographicSize = tSize;

	}
}
