using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterSkillDamage : MonoBehaviour
{
    [Range(1, 999)]
    public int count = 1;
    public GameObject callBackReceiver;
    public string callBackFuncName;
    public float startDelayTime;
    public float delayTime;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(CallBack());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Sends callBackFuncName count times, delayTime apart, with hit index 1 to count. A null receiver
    /// skips the send but keeps the timing.
    /// </summary>
    IEnumerator CallBack()
    {
        yield return new WaitForSeconds(startDelayTime);
		for (int i = 1; i <= count; i++)
        {
            yield return new WaitForSeconds(delayTime);
            if (callBackReceiver != null)
            {
                callBackReceiver.SendMessage(callBackFuncName, i);
            }
        }
    }
}
