/*
 * Flies an orb from a victim body to a target body and, on arrival, grants skill points or HP.
 * Init sets up the path and must run before Start. Update first raises the orb to a randomly
 * offset peak (mode 0), then curves it onto the target's dummy point (mode 1). There it applies
 * Addpoint, spawns a pickup effect and destroys itself. The orb is destroyed early if the target
 * is null, dead or inactive.
 */
using UnityEngine;

[AddComponentMenu("MyEffect/MagneticEffect")]
public class MagneticEffect : MonoBehaviour
{
	float time;
	float timer;
	float htime;
	float htimer;
	float xPow;
	float yPow;
	float zPow;
	float fAccelator = 4.0f;
	float fAddHeight = 3.0f;
	public float speed = 6.0f;
	Vector3 hPos;
	Vector3 prevPos;
	Vector3 startPos;
	Vector3 targetPos;
	Vector3 vPos;
	Vector3 vLastEffectPos;

	int iMode;
	EUtil.MagneticEffectType eType;
	Body _target;
	float Addpoint;
	// Use this for initialization
	public void Init ( Body target, Body victim, float point, EUtil.MagneticEffectType t )
	{
		CFunc.ENodeAttach( gameObject );
		_target = target;
		Body src = victim;
		Addpoint = point;
		eType = t;
		// Returns when either is missing or inactive. Start and Update destroy the orb when
		// the target is unusable.
		if ( target == null || target.gameObject.activeSelf == false
			|| victim == null || victim.gameObject.activeSelf == false )
		{
			return;
		}

		if ( eType == EUtil.MagneticEffectType.SkillPoint )
		{
			// Skill-point orbs get a wide exponent range, so each axis follows its own curve; heal
			// orbs stay near 1, which gives a nearly straight path.
			xPow = UnityEngine.Random.Range( 0.4f, 5.0f );
			yPow = UnityEngine.Random.Range( 0.4f, 5.0f );
			zPow = UnityEngine.Random.Range( 0.4f, 5.0f );
		}
		else
		{
			xPow = UnityEngine.Random.Range( 1.0f, 1.2f );
			yPow = UnityEngine.Random.Range( 1.0f, 1.2f );
			zPow = UnityEngine.Random.Range( 1.0f, 1.2f );
		}

		prevPos = src.transform.position;

		{
			GameObject tb = CFunc.GetChild( src.gameObject, "effect_dummy_top" );
			if ( tb )
			{
				vPos.x = tb.transform.localPosition.x;
				vPos.y = tb.transform.localPosition.y;
				vPos.z = tb.transform.localPosition.z;
			}
		}

		startPos = src.transform.position;
		startPos.y = startPos.y + (vPos.y * src.Stat.MyData.Size) + (src.Stat.MyData.Height * src.Stat.MyData.Size) + 0.5f;
		transform.position = src.transform.position;

		hPos = startPos;
		{
			hPos.x = hPos.x + UnityEngine.Random.Range( -0.5f, 0.5f );
			hPos.y = hPos.y + fAddHeight;
		}

		targetPos = CFunc.GetBodyDummy( _target, 1 ).position;
		// htime is the rise distance, about 3, because the peak sits fAddHeight up and at most 0.5
		// to the side.
		htime = (hPos - startPos).magnitude;
		// Flight time is the distance from the victim to the target divided by speed; for example,
		// 12 units at speed 6 gives time 2.
		time = ( targetPos - transform.position ).magnitude / speed;
	}

	void Start ()
	{
		if ( _target == null || _target.IsDie == true || _target.gameObject.activeSelf == false )
		{
			Destroy( gameObject );
			return;
		}
	}

	void Update ()
	{
		if ( _target == null || _target.IsDie == true || _target.gameObject.activeSelf == false )
		{
			Destroy( gameObject );
			return;
		}
		if ( iMode == 0 )
		{
			Vector3 vTemp = startPos;
			// Lerp clamps htimer at 1, so the orb reaches the peak when htimer hits 1 and then
			// hovers until htimer passes htime. At the SkillPoint rate of 4 per second, that is
			// 0.25 s of rising and about 0.75 s before mode 1.
			vTemp.x = Mathf.Lerp( startPos.x, hPos.x, htimer );
			vTemp.y = Mathf.Lerp( startPos.y, hPos.y, htimer );
			vTemp.z = startPos.z;
			transform.position = vTemp;

			if ( eType == EUtil.MagneticEffectType.SkillPoint )
			{
				htimer += Time.deltaTime * fAccelator;
			}
			else
			{
				htimer += Time.deltaTime * fAccelator * 1.5f;
			}
			if ( htimer > htime )
			{
				iMode = 1;
			}
		}
		else if ( iMode == 1 )
		{
			targetPos = CFunc.GetBodyDummy( _target, 1 ).position;
			Vector3 vTemp = hPos;
			// Each axis moves from the fixed peak by (timer/time) raised to its own power: powers
			// above 1 start slow, and powers below 1 start fast. The target point is read again
			// every frame, so the orb follows a moving target.
			vTemp.x = Mathf.Lerp( vTemp.x, targetPos.x, Mathf.Pow( timer / time, xPow ) );
			vTemp.y = Mathf.Lerp( vTemp.y, targetPos.y, Mathf.Pow( timer / time, yPow ) );
			vTemp.z = Mathf.Lerp( vTemp.z, targetPos.z, Mathf.Pow( timer / time, zPow ) );

			transform.position = vTemp;

			if ( eType == EUtil.MagneticEffectType.SkillPoint )
			{
				timer += Time.deltaTime * fAccelator;
			}
			else
			{
				timer += Time.deltaTime * fAccelator * 1.5f;
			}

			if ( transform.position != prevPos )
			{
				transform.rotation = Quaternion.LookRotation( transform.position - prevPos );
			}

			prevPos = transform.position;

			// With time 2, timer grows by 4 per second for SkillPoint and by 6 for heals, so the
			// flight lasts 0.5 s or about 0.33 s.
			if ( timer > time )
			{
				if ( eType == EUtil.MagneticEffectType.SkillPoint )
				{
					_target.Cal.SetPlusSkillPoint( Addpoint );
					GameObject pe = (GameObject)Instantiate( Resources.Load( "Effect/skill_eat" ) );
					pe.name = "skill_eat";
					CFunc.ENodeAttach( pe );
					pe.transform.position = _target.transform.position;
				}
				else
				{
					_target.Cal.SetPlusHP( Addpoint );
					GameObject pe = (GameObject)Instantiate( Resources.Load( "Effect/heal" ) );
					pe.name = "heal";
					CFunc.ENodeAttach( pe );
					vLastEffectPos.x = _target.transform.position.x;
					vLastEffectPos.y = _target.transform.position.y + 0.4f;
					vLastEffectPos.z = _target.transform.position.z;
					pe.transform.position = vLastEffectPos;
				}
				Destroy( gameObject );
			}
		}
	}
}
