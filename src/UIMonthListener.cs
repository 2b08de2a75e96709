/*
 * Shows an info box with the remaining monthly time while the control is held down, and hides it
 * on release.
 */
using UnityEngine;

public class UIMonthListener : MonoBehaviour
{
    public GameObject infobox;

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void OnPress(bool isDown)
    {
        if (isDown)
        {
            infobox.SetActive(true);
            infobox.transform.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_959");
            // The remaining time is cast to whole seconds before formatting.
            infobox.transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + 
                CFunc.SecToFullTime4((int)SingletonMono<Managers>.I.UserInfo.MonthRemainTime);
        }
        else
        {
            infobox.SetActive(false);
        }
    }
}
