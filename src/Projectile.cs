using UnityEngine;

/// <summary>
/// Moves a physics projectile from an owner body to a target body's dummy point and resolves the
/// hit on arrival. Init or ToolInit must run first. FixedUpdate drives the Rigidbody straight at
/// the fixed target point at fMoveSpeed and counts the first step where the distance stops
/// shrinking as arrival.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float fStartHeight = 0;
    private float fMoveSpeed = 40f;
	private Vector3 originPos = Vector3.zero;
	private Vector3 targetPos = Vector3.zero;
	private Body _owner;
	private Body _target;
	float lastSqrMag;
	// Use this for initialization
	void Start ()
	{
	}

	public void Init ( Body _o, Body _t, int keyPoint = 0 )
	{
		lastSqrMag = Mathf.Infinity;
		_owner = _o;
		_target = _t;
		targetPos = CFunc.GetBodyDummy( _target, keyPoint ).position;
		originPos = CFunc.GetBodyDummy( _owner, keyPoint ).position;
		originPos.z += 1f;
		originPos.y += fStartHeight;
		transform.position = originPos;
		Vector3 direction = targetPos - originPos;
		direction.y = 0f;
		direction.Normalize();
		transform.forward = direction;
		Vector3 cc = ( targetPos - originPos );
		Vector3 _newUp = Vector3.RotateTowards( cc, cc, 0.0f, 0.0f );
		// LookRotation on the full offset replaces the flat forward set above, so the projectile
		// also tilts toward a higher or lower target.
		transform.rotation = Quaternion.LookRotation( _newUp );
	}

	public void ToolInit ( Body _o, Body _t, Transform attachNode = null )
	{
		lastSqrMag = Mathf.Infinity;
		_owner = _o;
		_target = _t;
		// ToolInit aims at the target's local position and does not apply fStartHeight.
		targetPos = _target.transform.localPosition;
		if ( attachNode == null )
		{
			originPos = CFunc.GetBodyDummy( _owner, 1 ).position;
		}
		else
		{
			originPos = attachNode.position;
		}
		originPos.z += 1f;
		transform.position = originPos;
		Vector3 direction = targetPos - originPos;
		direction.y = 0f;
		direction.Normalize();
		transform.forward = direction;
		Vector3 cc = ( targetPos - originPos );
		Vector3 _newUp = Vector3.RotateTowards( cc, cc, 0.0f, 0.0f );
		transform.rotation = Quaternion.LookRotation( _newUp );
	}
	// Update is called once per frame
	private void FixedUpdate ()
	{
		if ( !_owner )
		{
			return;
		}
		// If the target is gone, the owner gets its turn back so the battle flow can continue.
		if ( !_target )
		{
			_owner.MyTurn = true;
			Destroy( this.gameObject );
			return;
		}

		Vector3 force;
		Vector3 direction = targetPos - transform.position;
		{
			force = direction.normalized * fMoveSpeed;
		}

		GetComponent<Rigidbody>().velocity = force;

		float sqrMag = ( targetPos - transform.position ).sqrMagnitude;
		// lastSqrMag starts at Infinity, so the first step cannot count as arrival; later, passing
		// the point makes the distance grow and ends the flight.
		if ( sqrMag >= lastSqrMag )
		{
			bool isHit = false;

			// 적이 공격당했다..
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			_target.SetHit( _owner, out isHit );
			if ( isHit )
			{
				// The turn returns here only on a hit, but the buff hit calls below run either
				// way.
				_owner.MyTurn = true;
			}

			enabled = false;
			Destroy( this.gameObject );

			_owner.SetAttackBuffHit( isHit );
			_owner.SetAddBuffHit( isHit );
		}
		lastSqrMag = sqrMag;
	}
}
