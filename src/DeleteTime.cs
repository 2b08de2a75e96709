/*
 * Destroys its own game object m_fLifeTime seconds after Start, either at once or deferred
 * depending on destroyImmediate; a lifetime of zero or less schedules no deletion.
 */
using UnityEngine;

[AddComponentMenu("MyEffect/Delete")]
public class DeleteTime : MonoBehaviour {

    protected float m_fTime_cur = 0;
    public bool destroyImmediate;
    public float m_fLifeTime = 0.1f;

    void Start()
    {
        if (m_fLifeTime > 0.0f)
        {
            Invoke("Delete", m_fLifeTime);
        }
    }
    
    protected void Delete()
    {
        if (destroyImmediate)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

}
