/*
 * While the mouse drags over this object, rotates it about its local vertical axis by the
 * horizontal mouse movement scaled by -0.5 × speed.
 */
using UnityEngine;

public class SpinMouse : MonoBehaviour
{
	public Transform target;
	private Transform mTrans;
	

	private void Start () 
	{ 
		mTrans = transform; 
	}
	
	public float speed = 10f;

	private void OnMouseDrag ()
	{
		mTrans.localRotation = Quaternion.Euler(0f, -0.5f * Input.GetAxis("Mouse X") * speed, 0f) * mTrans.localRotation; 
	}
}
