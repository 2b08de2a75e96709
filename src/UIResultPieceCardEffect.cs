/*
 * Each frame, hides the effect while a reward popup is active.
 */
using UnityEngine;

public class UIResultPieceCardEffect : MonoBehaviour {
	public GameObject effect;
	void Start () {
	
	}
	void Update () {
	
		if(UIRewardPopup.GetActive()){
			effect.SetActive(false);
		}
		else{
			effect.SetActive(true);
		}

	}
}
