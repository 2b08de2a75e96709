/*
 * Attaches itself under the UI root and adds a loaded particle effect as a child in Start.
 * cardInfo reveals the "info" child and destroys the whole object 2.4 seconds later.
 */
using UnityEngine;
using System.Collections;

public class UIResultCardEffect : MonoBehaviour {
	private GameObject info;
	void Start () {
		CFunc.UIChildAttach(gameObject);
		transform.localScale = Vector3.one;
		transform.localPosition = new Vector3(0, 80, -2.0f);
		info = transform.FindChild("info").gameObject;
		transform.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_1127");
		GameObject _Eff = Resources.Load("Effect/ui_newscap_ef") as GameObject;
		GameObject e = Instantiate(_Eff,Vector3.zero,Quaternion.identity) as GameObject;
		e.transform.parent = transform;
		e.transform.localPosition = Vector3.zero;
		e.transform.localScale = Vector3.one;
	}
	void Update () {
	}
	public void cardInfo(){
		info.SetActive(true);
		StartCoroutine(EndCheck());
	}
	IEnumerator EndCheck(){
		// Destroying this object also removes the effect child parented to it in Start.
		yield return new WaitForSeconds(2.4f);
		Destroy(gameObject);
	}
}
