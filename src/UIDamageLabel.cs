/*
 * Shows a floating combat result or buff name above a battle unit and makes it rise. Setup
 * (damage, miss, immunity, heal) or SetBuff (buff names) must be called before Start, because
 * Start reads the target at once. Both pick the text, font size and a colour pair, which
 * SetTextColor applies. Start and every LateUpdate anchor the label by projecting a point above
 * the target from the unit's camera into the GUI camera. After the delay, LateUpdate adds a
 * growing upward offset to that anchor.
 */
using UnityEngine;

public class UIDamageLabel : MonoBehaviour 
{
    /// <summary>
    /// Seconds LateUpdate waits before showing and moving the label. Setup leaves it at its
    /// inspector value, and SetBuff overwrites it with buffDelayTime.
    /// </summary>
    public float delayTime;

	public float buffDelayTime = 0.5f;
    public float moveSpeed = 10.0f;
	public float buffMoveSpeed = 10.0f;

	public int commonFontSize = 70;
	public int criticalFontSize = 70;
	public int missFontSize = 70;
	public int disableFontSize = 70;
	public int recoveryFontSize = 70;
	public int buffFontSize = 30;

	public Color greenTop = new Color (100f / 255f, 255f / 255f, 0f);
	public Color greenBottom = new Color (0f, 150f / 255f, 0f);
	public Color redTop = Color.red;
	public Color redBottom = new Color (110f / 255f, 0f, 0f);
	public Color purpleTop = new Color (1, 0, 200f / 255f);
	public Color purpleBottom = new Color (95f / 255f, 10f/ 255f, 128f / 255f);
	public Color blueTop = new Color (0, 100f / 255f, 1);
	public Color blueBottom = new Color (0, 50 / 255f, 128f / 255f);
	public Color yellowTop = new Color (240f / 255f, 250f / 255f, 0);
	public Color yellowBottom = new Color (1, 150f / 255f, 0);
	
	Camera _worldCam;
    Camera _guiCam;
	
	protected Body _target;
	protected bool IsHero;
    
	EUtil.DamageType damageType;
	int idamageAmount;  

	/// <summary>
	/// World-space heights added above the target. fhHeight is used for non-hero units in slots
	/// ONE, THREE, FIVE and SEVEN, and flHeight for every other unit.
	/// </summary>
	float flHeight = 2.0f;
	float fhHeight = 3.0f;
	
	UILabel pLabel;
	/// <summary>
	/// Running total of speed times seconds since the delay ended. LateUpdate multiplies it by 10
	/// to get the label's offset.
	/// </summary>
	float riseDeltaY = 0.0f;
	float curTime = 0.0f;

	Color cMyMob = new Color(1.0f , 0.0f , 0.0f , 1.0f);
	Color cEnemyMob = new Color(1.0f , 1.0f , 1.0f , 1.0f);
	Color cPurple = new Color(1.0f , 0.0f , 0.894117647f , 1.0f);
	Vector3 vlocalScale = new Vector3(1 , 1, 1);
	
	Vector3 OriginPos = Vector3.zero;
	Vector3 increasePos = Vector3.zero;
	
	void Start () 
	{
		gameObject.name = _target.name;
		
		riseDeltaY = 0.0f;
		transform.localScale = vlocalScale;
		transform.localPosition = Vector3.zero;

		_worldCam = NGUITools.FindCameraForLayer(_target.gameObject.layer);
        _guiCam = NGUITools.FindCameraForLayer(gameObject.layer);


        Vector3 temp = Vector3.zero;

        // A boss in a boss raid is anchored at the shared BossTargetPos plus 10, not at its own
        // transform.
        if (Managers.I.Battle.MainBattleType == EUtil.BattleType.BossRaid && _target.IsBoss) 
        {
            temp = Managers.I.BossRaid.BossTargetPos;
            temp.y += 10.0f;
        }
        else
        {
			temp = _target.transform.position;
			
			float height = flHeight;
			if( false == _target.Hero )
			{				
				switch(_target.eSlotNum)
				{
				case EUtil.MobSlot.ONE:
				case EUtil.MobSlot.THREE:
				case EUtil.MobSlot.FIVE:
				case EUtil.MobSlot.SEVEN:
					height = fhHeight;
					break;				
				}
			}
			
			temp.y += height;
        }
        
        // Goes from world to viewport on the unit's camera, then from viewport to world on the GUI
        // camera. This keeps the label on the unit's screen point, and z is zeroed to keep it on
        // the UI plane.
        Vector3 targetPos = _worldCam.WorldToViewportPoint(temp);
        targetPos = _guiCam.ViewportToWorldPoint(targetPos);
        targetPos.z = 0.0f;

        transform.position = targetPos;		
		OriginPos = transform.localPosition;
	}

    /// <summary>
    /// Only drops the camera references. If the object keeps running, LateUpdate looks them up
    /// again.
    /// </summary>
    public void Delete()
    {
        _worldCam = null;
        _guiCam = null;
    }

	/// <summary>
	/// Common hits above 3200 are purple and lower ones red, so 3200 is red and 3201 is purple.
	/// Critical puts a localized heading over the number. Miss and DisableDamage show only
	/// localized text. Recovery adds a localized suffix to the amount.
	/// </summary>
	public void Setup(Body pTarget , bool isHero ,EUtil.DamageType dType , int damageAmount)
	{
		if( CFunc.isTestLog ) Debug.Log("DAMAGEP: " + damageAmount);
		
		pLabel = transform.FindChild("Text").GetComponent<UILabel>();
		
		_target = pTarget;
		IsHero = isHero;
		damageType = dType;
		idamageAmount = damageAmount;
		
		EUtil.TextColorType ItextcolorType = EUtil.TextColorType.Yellow;
		switch( dType )
		{
		    case EUtil.DamageType.Common:
				
				if(idamageAmount > 3200)
				{
					ItextcolorType =  EUtil.TextColorType.Purple;
				}
				else
				{
					ItextcolorType =  EUtil.TextColorType.Red;
				}
				
			    pLabel.fontSize = commonFontSize;
                pLabel.text = damageAmount.ToString();								
		        break;

            case EUtil.DamageType.Critical:
				pLabel.fontSize = criticalFontSize;
				pLabel.text = string.Format("{0}\n{1}", LangData.Get("Text_179"), damageAmount);
			    ItextcolorType =  EUtil.TextColorType.Yellow;
			    break;

            case EUtil.DamageType.Miss:
				pLabel.fontSize = missFontSize;			
			    ItextcolorType =  EUtil.TextColorType.Blue;
				pLabel.text = LangData.Get("Text_182");
                break;

            case EUtil.DamageType.DisableDamage:
				pLabel.fontSize = disableFontSize;
			    ItextcolorType =  EUtil.TextColorType.Yellow;
				pLabel.text = LangData.Get("Text_180");
                break;

            case EUtil.DamageType.Recovery:
				pLabel.fontSize = recoveryFontSize;
			    pLabel.text = damageAmount.ToString()+" "+LangData.Get("Text_181");
			    ItextcolorType =  EUtil.TextColorType.Green;
                break;
		}

		SetTextColor(ItextcolorType);
	}

	/// <summary>
	/// Debuffs are red and every other kind is green. The label, its alpha tween and DeleteTime are
	/// switched off here, and LateUpdate turns them back on only after buffDelayTime has passed.
	/// </summary>
	public void SetBuff(Body pTarget ,string buffName, EUtil.BuffEffectKind buffKind)
	{
		pLabel = transform.FindChild("Text").GetComponent<UILabel>();
		
		damageType = EUtil.DamageType.Buff;
		_target = pTarget;
		
		pLabel.fontSize = buffFontSize;

		delayTime = buffDelayTime;

		EUtil.TextColorType colorType = EUtil.TextColorType.Green;
		if(buffKind == EUtil.BuffEffectKind.Debuff) colorType = EUtil.TextColorType.Red;
		else colorType = EUtil.TextColorType.Green;
		
		pLabel.text = buffName;
		
		pLabel.enabled = false;
		pLabel.transform.GetComponent<TweenAlpha>().enabled = false;
		GetComponent<DeleteTime>().enabled = false;

		SetTextColor(colorType);
	}

    // 색을 지정해서 텍스트에 사용할수 있게끔
	void SetTextColor(EUtil.TextColorType nColorType)
	{
		// The base colour is reset to white before a gradient pair is chosen. Purple gets a white
		// effect colour; the others get black.
		pLabel.color = Color.white;
		
		switch(nColorType)
		{
		    case EUtil.TextColorType.Green:
		    	pLabel.gradientTop = greenTop;
		    	pLabel.gradientBottom = greenBottom;
		    	pLabel.effectColor = Color.black;
		    	break;
		    	
		    case EUtil.TextColorType.Red:
		    	pLabel.gradientTop = redTop;
		    	pLabel.gradientBottom = redBottom;
		    	pLabel.effectColor = Color.black;
		    	break;
		    	
		    case EUtil.TextColorType.Purple:
		    	pLabel.gradientTop = purpleTop;
		    	pLabel.gradientBottom = purpleBottom;
		    	pLabel.effectColor = Color.white;
		    	break;
		    	
		    case EUtil.TextColorType.Blue:
		    	pLabel.gradientTop = blueTop;
		    	pLabel.gradientBottom = blueBottom;
		    	pLabel.effectColor = Color.black;
		    	break;
		    	
		    case EUtil.TextColorType.Yellow:
		    	pLabel.gradientTop = yellowTop;
		    	pLabel.gradientBottom = yellowBottom;
		    	pLabel.effectColor = Color.black;
		    	break;
		}
	}
	
	/// <summary>
	/// Re-anchors every frame so the label follows a moving target. It returns early when there is
	/// no target, and also while curTime is below delayTime.
	/// </summary>
	void LateUpdate()
	{
		if (_target == null)
			return;

        if (_worldCam == null)
            _worldCam = NGUITools.FindCameraForLayer(_target.gameObject.layer);

        if (_guiCam == null)
            _guiCam = NGUITools.FindCameraForLayer(gameObject.layer);

		curTime += Time.deltaTime;
		
		if( curTime < delayTime )
		{
			return;
		}
		
		// Turns back on what SetBuff disabled, on every frame after the delay.
		pLabel.enabled = true;
		pLabel.transform.GetComponent<TweenAlpha>().enabled = true;
		GetComponent<DeleteTime>().enabled = true;
		
		Vector3 temp = Vector3.zero;
		if (Managers.I.Battle.MainBattleType == EUtil.BattleType.BossRaid && _target.IsBoss) {
			temp = Managers.I.BossRaid.BossTargetPos;
			temp.y += 10.0f;
		}
		else
		{
			temp = _target.transform.position;
			
			float height = flHeight;
			if( false == _target.Hero )
			{				
				switch(_target.eSlotNum)
				{
					case EUtil.MobSlot.ONE:
					case EUtil.MobSlot.THREE:
					case EUtil.MobSlot.FIVE:
					case EUtil.MobSlot.SEVEN:
					height = fhHeight;
					break;				
				}
			}
			
			temp.y += height;
		}
		Vector3 targetPos = _worldCam.WorldToViewportPoint(temp);
		targetPos = _guiCam.ViewportToWorldPoint(targetPos);
		targetPos.z = 0.0f;
		transform.position = targetPos;


		// Non-buff labels use buffMoveSpeed and buff labels use moveSpeed; both default to 10.
		float flspeed = damageType != EUtil.DamageType.Buff ? buffMoveSpeed : moveSpeed;
		
		//텍스트 올라가게
		riseDeltaY += Time.deltaTime * flspeed;

		// The position was just reset to the anchor, so the offset is the whole riseDeltaY times
		// 10. For example, at speed 10, half a second after the delay riseDeltaY is 5 and the
		// label sits 50 local units up.
		increasePos.x = transform.localPosition.x;
		increasePos.y = transform.localPosition.y + riseDeltaY * 10;
		increasePos.z = transform.localPosition.z;
		transform.localPosition = increasePos;
	}
}
