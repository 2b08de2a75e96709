using UnityEngine;

/// <summary>
/// Runs a timed spawn effect at a body's spawn point and, for heroes, reveals the hero half a
/// second before the effect ends. Init is for heroes and uses the zone's hero spawn point for the
/// body's slot; InitEnemy takes a position and skips the reveal. The effect destroys itself once
/// m_fLifeTime has passed.
/// </summary>
public class SpawnEffect : MonoBehaviour
{
    public float m_fLifeTime = 0.1f;
	protected float m_fTime_cur;
	private Body _owner;
    private bool first = true;
    private bool isPlayer;

	// Use this for initialization
	void Start ()
    {
	}

	public void Init ( Body hero )
    {
		_owner = hero;
        isPlayer = true;
		ZoneSetting zoneSetting = CFunc.GetZoneSetting();
		// The spawn point index is the slot's enum value minus one; slots other than ONE to FOUR
		// leave the effect where it is.
		int slot = ( int )_owner.eSlotNum - 1;
		switch ( _owner.eSlotNum )
		{
			case EUtil.MobSlot.ONE: transform.position = zoneSetting.HeroSp[slot].position; break;
			case EUtil.MobSlot.TWO: transform.position = zoneSetting.HeroSp[slot].position; break;
			case EUtil.MobSlot.THREE: transform.position = zoneSetting.HeroSp[slot].position; break;
			case EUtil.MobSlot.FOUR: transform.position = zoneSetting.HeroSp[slot].position; break;
		}
	}

    public void InitEnemy(Body Emeny, Vector3 vPos)
    {        
        isPlayer = false;
        _owner = Emeny;
        transform.position = vPos;        
    }

    // Update is called once per frame
    void Update ()
    {
		m_fTime_cur += Time.deltaTime;
		// With the default lifetime of 0.1, the threshold is -0.4, so the reveal happens on the
		// first frame; first keeps it to a single run.
		if ( m_fLifeTime - 0.5f <= m_fTime_cur && first == true )
		{
            ZoneSetting zoneSetting = CFunc.GetZoneSetting();
            if (_owner && isPlayer)
            {
                _owner.gameObject.SetActive(true);
                _owner.AnimCtrl.PlayOrder(EUtil.EOrderType.Stand);
                int slot = (int)_owner.eSlotNum - 1;
                switch (_owner.eSlotNum)
                {
                    // The hero is placed at the spawn point's x and z in its local space, with y
                    // set to 0.
                    case EUtil.MobSlot.ONE: _owner.transform.localPosition = new Vector3(zoneSetting.HeroSp[slot].position.x, 0, zoneSetting.HeroSp[slot].position.z); break;
                    case EUtil.MobSlot.TWO: _owner.transform.localPosition = new Vector3(zoneSetting.HeroSp[slot].position.x, 0, zoneSetting.HeroSp[slot].position.z); break;
                    case EUtil.MobSlot.THREE: _owner.transform.localPosition = new Vector3(zoneSetting.HeroSp[slot].position.x, 0, zoneSetting.HeroSp[slot].position.z); break;
                    case EUtil.MobSlot.FOUR: _owner.transform.localPosition = new Vector3(zoneSetting.HeroSp[slot].position.x, 0, zoneSetting.HeroSp[slot].position.z); break;
                }
                _owner.bBattleReady = true;
                first = false;
            }
		}
        if (m_fLifeTime <= m_fTime_cur)
        {
            Destroy(gameObject);
        }
    }
}
