/*
 * Pins a single UI marker above a chosen world object. SetVisible creates the marker from the
 * UI/UITarget resource on first use and records the target and an offset from its effect_dummy_top
 * child. Start finds the cameras, LateUpdate reprojects the marker each frame, and Update destroys
 * it once the target is gone or its Body HP is zero or below.
 */
using UnityEngine;

public class UITarget : MonoBehaviour {

	private static UITarget s_inst = null;
	private static UITarget Instance {
		
		get {
			// Instantiating the prefab runs OnEnable at once, which sets s_inst, so the getter
			// returns the new instance; if OnEnable did not run, it returns null.
			if (s_inst == null) {
				GameObject obj = (GameObject)GameObject.Instantiate (Resources.Load ("UI/UITarget", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				CFunc.UIChildAttach (obj);
				obj.gameObject.transform.localPosition = new Vector3 (0, 0, 0);
				obj.gameObject.transform.localScale = Vector3.one;
			}
			
			return s_inst;
		}
	}

	GameObject target;
	protected Camera worldCamera;
	protected Camera guiCamera;
	protected Vector3  vPos     = Vector3.zero;
	private float    fScale   = 1.0f;
	private float    fAddHeight = 0.5f;
	private bool     isFirst;
	private Body     tartgetBody;			// モンスータ情報

	void  OnEnable() {
		s_inst = this;
	}

	void OnDisable(){
		Resources.UnloadUnusedAssets();
	}

	void OnDestroy(){
		if (s_inst == this) {
			s_inst = null;
		}
	}

	void Start (){
		// The world camera is looked up only here, so the target must be set before Start runs, as
		// SetVisible does right after creation; otherwise LateUpdate never moves the marker.
		if( target ){
			worldCamera = NGUITools.FindCameraForLayer (target.layer);
		}
		guiCamera = NGUITools.FindCameraForLayer (gameObject.layer);
		isFirst = true;
	}

	public void Delete() {
		worldCamera = null;
		guiCamera = null;

		Destroy( gameObject );
	}
	public static void SetVisibleCheck( bool bCheck ){
		if( s_inst ){
			s_inst.gameObject.SetActive( bCheck );
		}
	}

	///<summary>
	/// 見えるようにする
	///</summary>
	public static void SetVisible ( GameObject p ){
		UITarget p2 = Instance;
		if( !p2 ){
			return;
		}
		p2.target = p;
		p2.tartgetBody = p2.target.GetComponent<Body> ();
		GameObject obj = CFunc.GetChild(p2.target, "effect_dummy_top" );
		if (obj) {
			p2.vPos.x = obj.transform.localPosition.x;
			p2.vPos.y = obj.transform.localPosition.y;
			p2.vPos.z = obj.transform.localPosition.z;
			p2.fScale  = obj.transform.parent.localScale.y;
		}
	}

	///<summary>
	/// 見えなくする
	///</summary>
	public static void SetNotVisible ( ){
		UITarget p = Instance;
		if( !p ){
			return;
		}
		p.Delete ();
	}

	void Update () {
		if (isFirst) {
			if (target != null) {
				// モンスターのHPが0以下になったら削除

				if (tartgetBody && tartgetBody.Stat.HP <= 0) {
					Destroy (gameObject);	//削除
				}
			} else {
				Destroy (gameObject);	//削除
			}
		}
	}

	void LateUpdate(){
		if (target == null) { return; }
		if( worldCamera == null || guiCamera == null ){
			return;
		}

		Vector3 vPos = target.transform.position;
		if (tartgetBody) {
			MobData.MobInfo info = tartgetBody.Stat.MyData;
			// Example: target y 2, offset y 1, fScale 2 and Height 1.5 give 2 + 2 + 3 + 0.5 = 7.5.
			vPos.y = target.transform.position.y + this.vPos.y * fScale + info.Height * fScale + fAddHeight;
		} else {
			vPos.y = target.transform.position.y + this.vPos.y * fScale + fScale + fAddHeight;
		}
		// The world position goes to viewport coordinates through the world camera, then back out
		// through the GUI camera, and is flattened to z 0.
		Vector3 sRealPos = worldCamera.WorldToViewportPoint (vPos);
		sRealPos = guiCamera.ViewportToWorldPoint (sRealPos);
		sRealPos.z = 0; 
		transform.position = sRealPos;
	}
}
