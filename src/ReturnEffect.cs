using UnityEngine;

/// <summary>
/// Flies a Rigidbody from an owner object to a point 0.5 above a target object and destroys itself
/// on arrival, with no hit or turn handling. Init must run first.
/// </summary>
public class ReturnEffect : MonoBehaviour
{
	private float fMoveSpeed = 40f;
	private Vector3 originPos = Vector3.zero;
	private Vector3 targetPos = Vector3.zero;
	private GameObject _owner;
	private GameObject _target;
	float lastSqrMag;
	// Use this for initialization
	void Start ()
	{
	}

	public void Init ( GameObject _o, GameObject _t, Transform attachNode = null )
	{
		lastSqrMag = Mathf.Infinity;
		_owner = _o;
		_target = _t;
		targetPos = new Vector3( _target.transform.position.x, _target.transform.position.y + 0.5f, _target.transform.position.z );

		GameObject dummy = CFunc.GetChild( _target.gameObject, "effect_dummy_non" );

		Vector3 vAddPos = Vector3.zero;
		if ( dummy )
		{
			vAddPos.x = dummy.transform.localPosition.x;
			vAddPos.y = dummy.transform.localPosition.y;
			vAddPos.z = dummy.transform.localPosition.z;
		}

		// Outside tool mode, the start is always the owner's body dummy; tool mode can use
		// attachNode instead. Unless attachNode is used, the owner needs a Body component.
		if ( CFunc.isToolMode == false )
		{
			originPos = CFunc.GetBodyDummy( _owner.GetComponent<Body>(), 1 ).position;
			originPos.z += 1f;
		}
		else
		{
			if ( attachNode == null )
			{
				originPos = CFunc.GetBodyDummy( _owner.GetComponent<Body>(), 1 ).position;
			}
			else
			{
				originPos = attachNode.position;
			}
			originPos.z += 1f;
		}

		transform.position = originPos;
	}
	// Update is called once per frame
	private void FixedUpdate ()
	{
		if ( !_owner )
		{
			return;
		}
		if ( !_target )
		{
			Destroy( this.gameObject );
		}

		Vector3 force;
		Vector3 direction = targetPos - transform.position;
		{
			force = direction.normalized * fMoveSpeed;
		}

		GetComponent<Rigidbody>().velocity = force;

		float sqrMag = ( targetPos - transform.position ).sqrMagnitude;
		// Arrival is the first physics step where the distance to targetPos stops shrinking;
		// because lastSqrMag starts at Infinity, the first step cannot count.
		if ( sqrMag >= lastSqrMag )
		{
			GetComponent<Rigidbody>().velocity = Vector3.zero;

			Destroy( this.gameObject );
		}
		lastSqrMag = sqrMag;
	}
}
