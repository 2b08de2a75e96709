using UnityEngine;

/// <summary>
/// Attaching this script to an object will make it rotate when dragged by the mouse.
/// </summary>

[AddComponentMenu("NGUI/Custom/SpinMouse")]
public class UISpinMouse : MonoBehaviour
{
	public Transform target;
	public float speed = 1f;

	Transform mTrans;

	void Start () 
    { 
        mTrans = transform; 
    }

    void OnDrag(Vector2 delta)
	{
        // Stops the drag from also counting as a click on release.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

        if (target != null)
        {
            // Pre-multiplying turns about the parent's Y axis; a 20-unit drag right at speed 1
            // gives -10 degrees.
            target.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * target.localRotation;
        }
        else
        {
            mTrans.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * mTrans.localRotation;
        }
	}
}
