using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns fMaxCount copies of the named effect at random XZ offsets under this object, one every
/// fDelayTime after fStartDelayTime. It then waits out the last copy's lifetime and destroys
/// itself.
/// </summary>
public class Meteo : MonoBehaviour
{
    public string effectName;

    public int fMaxCount = 9;
    public float fStartDelayTime = 1.0f;
    public float fDelayTime = 1.0f;
	
	public float fRandomMinX = -5.0f;
	public float fRandomMaxX = 5.0f;
	public float fRandomMinZ = -5.0f;
	public float fRandomMaxZ = 5.0f;

    void Start()
    {
        StartCoroutine(RandomMeteo());
    }

    void Update()
    {

    }

    IEnumerator RandomMeteo()
    {
        float fLastTime = 0;
        yield return new WaitForSeconds(fStartDelayTime);
        for (int Count = 0; Count < fMaxCount; Count++)
        {
            string effectPath = string.Format("Effect/{0}", effectName);
            GameObject effect = (GameObject)Instantiate(Resources.Load(effectPath));
            effect.name = "meteo_area";
            effect.transform.parent = transform;
            effect.transform.localPosition = Vector3.zero;
            Vector3 tempPos = Vector3.zero;
            tempPos.y = effect.transform.localPosition.y;
            tempPos.x = UnityEngine.Random.Range(fRandomMinX, fRandomMaxX);
            tempPos.z = UnityEngine.Random.Range(fRandomMinZ, fRandomMaxZ);
            effect.transform.localPosition = tempPos;
            // The prefab must carry DeleteTime; the lifetime read from the final spawn sets the
            // closing wait.
            fLastTime = effect.GetComponent<DeleteTime>().m_fLifeTime;
            // There is no delay after the last spawn. With the defaults of 9 spawns, 1 s apart
            // after a 1 s start, the last one appears at 9 s.
            if (Count != fMaxCount - 1)
            {
                yield return new WaitForSeconds(fDelayTime);
            }
        }

        yield return new WaitForSeconds(fLastTime);
        Destroy(gameObject);
    }
}
