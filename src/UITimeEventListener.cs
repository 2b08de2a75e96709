/*
 * Shows an info box while the attached widget is held down and hides it on release. The box holds
 * the current event's text and a countdown: the time until the event starts while that is still
 * pending, otherwise the time until it ends.
 */
using UnityEngine;

public class UITimeEventListener : MonoBehaviour 
{
    public GameObject infobox;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            infobox.SetActive(true);
            infobox.transform.FindChild("Label0").GetComponent<UILabel>().text = SingletonMono<Managers>.I.TimeEvent.TimeEvents.GetEventText();

            int tempSec = 0;

            // The start countdown takes priority over the end countdown; if neither is positive,
            // the label shows 0 seconds.
            if (SingletonMono<Managers>.I.TimeEvent.TimeEvents.startRemainTime > 0)
            {
                tempSec = (int)SingletonMono<Managers>.I.TimeEvent.TimeEvents.startRemainTime;
            }
            else if (SingletonMono<Managers>.I.TimeEvent.TimeEvents.endRemainTime > 0)
            {
                tempSec = (int)SingletonMono<Managers>.I.TimeEvent.TimeEvents.endRemainTime;
            }

            infobox.transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_29") + ": " + CFunc.SecToFullTime4(tempSec);
        }
        else
        {
            infobox.SetActive(false);
        }
    }
}
