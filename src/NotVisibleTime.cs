using UnityEngine;

[AddComponentMenu("MyEffect/NotVisible")]
public class NotVisibleTime : MonoBehaviour
{
    public float m_fLifeTime = 0.1f;
    protected float m_fTime_cur;

    // Use this for initialization
    void Start()
    {
        m_fTime_cur = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        m_fTime_cur += Time.deltaTime;
        if (m_fLifeTime <= m_fTime_cur)
        {
            gameObject.SetActive(false);
            // The timer is reset because Update stops while inactive, so re-enabling restarts the
            // countdown.
            m_fTime_cur = 0.0f;
        }
    }
}
