/*
 * Keeps an NGUI name label over a world object. It projects the object's position through a world
 * camera into the GUI camera's space on every LateUpdate.
 */
using UnityEngine;

public class UIRandomInfo : MonoBehaviour {
	
	GameObject target = null;
	
	protected UnityEngine.Camera worldCamera;
	protected UnityEngine.Camera guiCamera;
	
	bool isFirst = false;

    private Body tartgetBody = null;
    private float fAddHeight = -1.0f;
	
	void OnEnable () 
	{
        
	}

	void OnDisable () 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		UnityEngine.Camera camera = GameObject.Find("StickerEffect").transform.FindChild("GameObject").FindChild("Main Camera").GetComponent<UnityEngine.Camera>();

		// The world camera is taken only if Init has already set the target, so Init must run
		// before Start; otherwise LateUpdate never moves the label.
		if(target)
		{
			worldCamera = camera;
		}
		
		guiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		
		isFirst = true;
	}
	
	
	/// <summary>
	/// Clearing the cameras stops LateUpdate from moving the label.
	/// </summary>
	public void Delete()
	{
		worldCamera = null;
		guiCamera = null;
	}
	
	public void Init(GameObject p, string szName, int level ,bool isConform = false)
	{
		target = p;
		if (isConform == true) {
			// The confirmation variant puts a red localized line above the name, using NGUI colour
			// tags.
			SetName (string.Format ("[FF0000]{0}[FFFFFF]\n{1}", LangData.Get ("Text_1240"), szName));
		} else {
			SetName (szName);
		}
	}
	//------------------------------------------------------------
	
	public void SetName(string szName)
	{
		transform.Find("Label").GetComponent<UILabel>().text = szName;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	

	void LateUpdate ()
	{
		if(target == null)
			return;
		
		if(worldCamera == null || guiCamera == null)
			return;
		

		Vector3 pos = target.transform.position;
		Vector3 targetPos = target.transform.position;
		// With fAddHeight at -1, a target at y = 3 anchors the label at world y = 2.
		pos.y = targetPos.y + fAddHeight;
		
		// Calculate the position of the target on the viewport
		Vector3 viewportPos = worldCamera.WorldToViewportPoint(pos);

		// Convert it to an actual screen position
		viewportPos = guiCamera.ViewportToWorldPoint(viewportPos);
		// Zeroing z keeps the label on the GUI plane whatever the projection depth.
		viewportPos.z = 0;

		transform.position = viewportPos;
	}
	
}
