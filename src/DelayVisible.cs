/*
 * Switches objects on after delays: visibleTimes[i] is the elapsed second at which
 * visibleObject[i] is activated. Each frame Update advances the timer, collects every due index
 * and activates those objects that are still inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayVisible : MonoBehaviour
{
    public float[] visibleTimes;
    public GameObject[] visibleObject;

    protected float m_fTime_cur = 0;
    private bool isAllVisible = false;
    private List<int> timeIndexs = new List<int>();

    void Start()
    {
    }

    void Update()
    {
        if (isAllVisible)
        { // 이미 다 체크 완료 한경우 
            return;
        }

        if(visibleTimes == null || visibleTimes.Length == 0)
        {
            return;
        }

        if (visibleObject == null || visibleObject.Length == 0)
        {
            return;
        }

        // Missing, empty or mismatched arrays make Update return before the timer advances, so no
        // time accumulates while they stay invalid.
        if (visibleTimes.Length != visibleObject.Length)
        {
            return;
        }

        m_fTime_cur += Time.deltaTime;

        timeIndexs.Clear();
        for (int i = 0; i < visibleTimes.Length; i++)
        {
            float setTime = visibleTimes[i];
            if (setTime <= m_fTime_cur)
            {
                timeIndexs.Add(i);
            }
        }

        for (int i = 0; i < timeIndexs.Count; i++)
        {
            int timeIndex = timeIndexs[i];
            GameObject targetObj = visibleObject[timeIndex];

            if (targetObj != null && targetObj.activeSelf == false)
            { 
                // set true
                targetObj.SetActive(true);
            }
        }

        // Example: times {0.5, 1.0} activate index 0 at 0.5s; at 1.0s both indices are due, so
        // checking stops for good.
        if (timeIndexs.Count == visibleTimes.Length)
        {
            isAllVisible = true;  
            timeIndexs.Clear();
        }
    }
}
