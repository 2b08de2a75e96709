/*
 * Holds only the popup instance plumbing: SetActive(true) loads and attaches the prefab, whose
 * OnEnable records s_inst, and SetActive(false) deactivates and destroys it. Start, Update and
 * OnBtnClick do nothing.
 */
using UnityEngine;

public class UISimulator : MonoBehaviour {

	GameObject pMyHero;
	GameObject pEnemyHero;

	static UISimulator s_inst = null;

	private static UISimulator Inst  {
		get{ 
			if (s_inst == null) {
				GameObject bmx = (GameObject)Instantiate (Resources.Load ("UI/UISimulator", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				bmx.name = "UISimulator"; 
				CFunc.UIChildAttach (bmx); 
				bmx.gameObject.transform.localPosition = new Vector3 (0f, 0f, 0f);
				bmx.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	public static void SetActive(bool bActive)
	{
		UISimulator inst = null; 

		if (bActive) {
			inst = Inst;
		} else {
			inst = s_inst;

			// Deactivating first runs OnDisable at once, so s_inst is already null before the
			// deferred Destroy finishes.
			if (inst) {
                if (inst.gameObject.activeSelf)
                    inst.gameObject.SetActive(false);
                Destroy (inst.gameObject);
			}
		}
	}

	public static bool GetActive()
	{
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}

	public static UISimulator GetInst()
	{
		return s_inst;
	}

	void OnEnable()
	{
		s_inst = this;
	}

	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets ();
	}

	// Use this for initialization
	void Start () { 
	}

	// Update is called once per frame
	void Update () {
	}
 
	public void OnBtnClick()
	{
	}
}
