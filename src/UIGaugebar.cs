/*
 * Shows a floating gauge over one battle unit. It follows the unit on screen, animates an HP bar
 * and an HP label, and shows counts of active buffs and debuffs. It also swaps a property sprite
 * and shows advantage or disadvantage markers against the hero picked in the battle skill panel.
 * The target must be assigned before Start runs, because Start reads its Body and data without a
 * null check. Update handles self-destruction and the buff badges, and LateUpdate handles HP,
 * position and the markers. Delete clears the slider and both cameras, which makes LateUpdate
 * return early without destroying the object.
 */
using UnityEngine;

public class UIGaugebar : MonoBehaviour{
    [HideInInspector]
    public GameObject target;
    public float progressSpeed = 2;
    UISlider  s;
    GameObject up,down,goodText,badText;
    GameObject buff,debuff;
    UILabel buffText,debuffText;
    UISprite foreground;

    UISprite property;
    EUtil.MobProperty mobProperty;

    /// <summary>
    /// Local offset of the target's effect_dummy_top child, copied in Setup; only its y is used
    /// when placing the gauge.
    /// </summary>
    protected Vector3 vPos = Vector3.zero;
    /// <summary>
    /// Y scale of that dummy's parent. It multiplies both vPos.y and the mob height so the gauge
    /// follows the model's scale, and it stays 1 when no dummy is found.
    /// </summary>
    float fScale = 1;
    /// <summary>
    /// Extra lift in world units added above the computed top of the unit.
    /// </summary>
    float fAddHeight = 0.5f;
    protected Camera worldCamera;
    protected Camera guiCamera;
    /// <summary>
    /// Set only by Setup; until then Update never destroys the gauge.
    /// </summary>
    bool isFirst = false;
    /// <summary>
    /// Hero slot the markers were last computed for; -1 forces a recompute the next time the skill
    /// panel is shown.
    /// </summary>
    int nSelectSlot = -1;
    /// <summary>
    /// Last HP fraction passed to SetHPTextureChange; starting at -1 makes the first LateUpdate
    /// always set the sprite.
    /// </summary>
    float tempBeforeHP = -1;
    Body tartgetBody = null;

    UILabel labelhp;

    void Start() {
        s = gameObject.GetComponent<UISlider>();
        if( target ) {
            // If target is still null here, worldCamera stays null and LateUpdate returns at its
            // camera check.
            worldCamera = NGUITools.FindCameraForLayer( target.layer );
        }
        
        guiCamera = NGUITools.FindCameraForLayer( gameObject.layer );

        property = transform.FindChild("Background").GetComponent<UISprite>();
        // The property sprite is chosen from the mob's current buff property; Update swaps it
        // whenever that property changes.
        mobProperty = SingletonMono<Managers>.I.Mob.GetMobBuffProperty(target.GetComponent<Body>());
        property.spriteName = CFunc.GetMobGaugePropertyTexture(mobProperty);

        labelhp = transform.FindChild("Hp").GetComponent<UILabel>();
        
        up = transform.FindChild("Up").gameObject;
        down = transform.FindChild("Down").gameObject;
        buff      = transform.FindChild("buff").gameObject;
        buffText  = buff.transform.FindChild("Label").GetComponent<UILabel>();
        goodText = transform.FindChild("GText").gameObject;
        badText  = transform.FindChild("BText").gameObject;
        debuff    =transform.FindChild("debuff").gameObject;
        debuffText = debuff.transform.FindChild("Label").GetComponent<UILabel>();

        foreground = transform.FindChild("Foreground").GetComponent<UISprite>();

        UILabel rat = transform.FindChild("Rating").GetComponent<UILabel>();
        MobData.MobInfo mi = target.GetComponent<Body>().Stat.MyData;
        rat.text = mi.Rating.ToString();
    }

    public void Setup( GameObject p )
    {
        target = p;
        tartgetBody = target.GetComponent<Body>();
        isFirst = true;
        // Example: a dummy at local y 1.2 under a parent scaled 2, with the target at y 0, gives 0
        // + 1.2 * 2 + 0.5 = 2.9.
        GameObject top = CFunc.GetChild(target, "effect_dummy_top");
        if( top ) {
            vPos.x = top.transform.localPosition.x;
            vPos.y = top.transform.localPosition.y;
            vPos.z = top.transform.localPosition.z;
            fScale = top.transform.parent.localScale.y;
        }
        Vector3 v = target.transform.position;

        if( s )
        {
            v.y = target.transform.position.y + vPos.y * fScale + fAddHeight;
            // World point to world-camera viewport, then viewport to GUI-camera world point, puts
            // the gauge over the unit on the UI layer; z is then flattened to 0.
            Vector3 vUI = worldCamera.WorldToViewportPoint( v );
            vUI = guiCamera.ViewportToWorldPoint( vUI );
            vUI.z = 0.0f;
            
            this.transform.position = vUI;
        }
    }

    public void Delete()
    {
        s = null;
        worldCamera = null;
        guiCamera = null;
    }
    
    public void SetVisible( bool bcheck )
    {
        this.gameObject.SetActive(bcheck);
    }

    private void Update() {
        // Checked only after Setup: the gauge removes itself once the target is gone or its HP
        // drops to 0 or below.
        if( isFirst ) {
            if( target != null ) {
                if( tartgetBody.Stat.HP <= 0 ) {
                    // Destroy is deferred to the end of the frame, so the rest of Update still
                    // runs this frame.
                    Destroy( gameObject );
                }
            }
            else {
                Destroy( gameObject );
            }
        }

        if( target != null )
        {
            Body b = target.GetComponent<Body>();

            EUtil.MobProperty mp = SingletonMono<Managers>.I.Mob.GetMobBuffProperty(target.GetComponent<Body>());
            if( mobProperty != mp) {
                mobProperty = mp;
                property.spriteName = CFunc.GetMobGaugePropertyTexture(mobProperty);
            }

            int na = 0;
            int nd = 0;
            // Only states whose TurnCheck is not None and whose BuffType is ActiveBuff are
            // counted, with BuffStatus as a buff and Debuff as a debuff; any other effect kind is
            // ignored.
            for (int i = 0; i < b.Stat.BuffStates.Count; i++) {
                State.BuffState bs = b.Stat.BuffStates[i];
                if( bs.buffData.TurnCheck !=  EUtil.BuffTurnCheck.None) {
                    if( bs.buffData.BuffType ==  EUtil.BuffType.ActiveBuff ) {
                        if( bs.buffData.BuffEffectKind == EUtil.BuffEffectKind.BuffStatus) {
                            na++;
                        }
                        else if( bs.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff ) {
                            nd++;
                        }
                    }
                }
            }
            // A badge is hidden when its count is 0, so a zero never appears on screen.
            if( na > 0 ) {
                buff.SetActive(true);
                buffText.text = na.ToString();
            }else {
                buff.SetActive(false);
            }
            if( nd > 0) {
                debuff.SetActive(true);
                debuffText.text = nd.ToString();
            }else {
                debuff.SetActive(false);
            }               
        }
        
    }
    private void LateUpdate()
    {
        if(target == null) {
            return;
        }
        if( worldCamera == null || guiCamera == null )
            return;

        Vector3 v = target.transform.position;
        if( s )
        {
            float nCurValue = target.GetComponent<Body>().Stat.HP;
            float nMaxValue = target.GetComponent<Body>().Stat.MaxHP;

            // Shows raw values, for example 300/1200, before the fraction is taken.
            labelhp.text = string.Format("{0}/{1}", nCurValue, nMaxValue);

            float nCurPercent = 0;
            // Example: 300 / 1200 gives 0.25, which drives both the sprite choice and the slider
            // target.
            nCurPercent = nCurValue / nMaxValue;

            if( nCurPercent != tempBeforeHP ) {
                tempBeforeHP = nCurPercent;
                SetHPTextureChange( nCurPercent );
            }

            if( tartgetBody )
            {
                // With a Body, the unit's data height is added. For example, y 0, vPos.y 1, Height
                // 0.8 and fScale 2 give 0 + 2 + 1.6 + 0.5 = 4.1; without a Body, fScale itself
                // stands in for the height.
                v.y = target.transform.position.y + (vPos.y*fScale);
                MobData.MobInfo mi = tartgetBody.Stat.MyData;
                v.y = v.y + mi.Height*fScale + fAddHeight;
            }
            else  {
                v.y = target.transform.position.y + (vPos.y*fScale) + fScale + fAddHeight;
            }
            
            Vector3 vUI = worldCamera.WorldToViewportPoint( v );
            vUI = guiCamera.ViewportToWorldPoint( vUI );
            vUI.z = 0.0f;
            
            this.transform.position = vUI;
            
            float nValue = s.value;
            // The slider moves toward the HP fraction by progressSpeed per second and is capped so
            // it never passes the target. For example, from 1 to 0.5 with speed 2 and a delta time
            // of 0.1, it goes 0.8, then 0.6, then 0.5.
            if( nValue != nCurPercent )
            {
                if( nCurPercent > nValue ) {
                    nValue += progressSpeed * Time.deltaTime;
                    nValue = Mathf.Min( nCurPercent, nValue );
                }
                else
                {
                    nValue -= progressSpeed * Time.deltaTime;
                    nValue = Mathf.Max( nCurPercent, nValue );
                }
                s.value = Mathf.Clamp( nValue, 0, 1 );
            }
            SetIncompatible();           
        }
    }

    void  SetHPTextureChange( float hp ) {
        // Full HP uses HP01, from 0.3 up to but not including 1 uses HP02, and below 0.3 uses HP;
        // for example, 0.25 gives HP.
        if( hp >= 1f ) {
            foreground.spriteName = "HP01";
        }else if( hp < 1f && hp >= 0.3f ) {
            foreground.spriteName = "HP02";
        }else if( hp < 0.3f ) {
            foreground.spriteName = "HP";
        }
    }

    void SetIncompatible()
    {
        // Markers are only shown while the battle skill panel is active.
        if( CFunc.GetHUDC().BattleSkill.gameObject.activeSelf )
        {
            // The comparison is redone only when the selected slot changes, not every frame.
            if( nSelectSlot != SingletonMono<Managers>.I.Mob.SelectSlotNum )
            {
                nSelectSlot = SingletonMono<Managers>.I.Mob.SelectSlotNum;
                Body mc = SingletonMono<Managers>.I.Mob.GetHero(CFunc.GetHeroSlot(SingletonMono<Managers>.I.Mob.SelectSlotNum));
                if( mc == null ) {
                    mc = SingletonMono<Managers>.I.Mob.GetHero(CFunc.GetHeroSlot(SingletonMono<Managers>.I.Mob.SelectSlotNum));                
                    if( mc == null ) {
                        // Returning here leaves nSelectSlot already updated, so the markers are
                        // not recomputed until the selection changes again.
                        return;
                    }
                }
                int nOffset = 0;
                EUtil.MobProperty myProp = mc.Stat.MyData.eProperty;
                EUtil.MobProperty otherProp = tartgetBody.Stat.MyData.eProperty; 
                // The cycle the switch encodes is that Water beats Fire, Fire beats Earth, Earth
                // beats Wind and Wind beats Water. Any same-property pair or unlisted pair leaves
                // nOffset at 0; for example, a Fire hero against an Earth mob gives +1.
                if( otherProp != myProp )
                {
                    switch( myProp )
                    {
                        case EUtil.MobProperty.Water:       // 물
                            { 
                                if( otherProp == EUtil.MobProperty.Fire ) nOffset = 1;          // 불에 유리
                                else if( otherProp == EUtil.MobProperty.Wind ) nOffset = -1;    // 바람에 불리                                        
                            }   
                            break;
                        case EUtil.MobProperty.Fire:        // 불
                            { 
                                if( otherProp == EUtil.MobProperty.Water ) nOffset = -1;        // 물에 불리
                                else if( otherProp == EUtil.MobProperty.Earth ) nOffset = 1;    // 땅에 유리                                       
                            }   
                            break;
                        case EUtil.MobProperty.Wind:        // 바람
                            { 
                                if( otherProp == EUtil.MobProperty.Water ) nOffset = 1;         // 물에 유리
                                else if( otherProp == EUtil.MobProperty.Earth ) nOffset = -1;   // 땅에 불리                                        
                            }   
                            break;
                        case EUtil.MobProperty.Earth:       // 땅
                            { 
                                if( otherProp == EUtil.MobProperty.Fire ) nOffset = -1;         // 불에 불리
                                else if( otherProp == EUtil.MobProperty.Wind ) nOffset = 1;     // 바람에 유리                                      
                            }   
                            break;
                    }
                }

                // Each SetActive is guarded by activeSelf so that only real state changes are
                // applied. A negative offset shows up and badText, a positive one shows down and
                // goodText, and 0 hides all four.
                if( nOffset < 0 ) {     // 불리
                    if( down.activeSelf) {
                        down.SetActive( false );
                    }
                    if( up.activeSelf == false ) {
                        up.SetActive( true );
                    }
                    if( goodText.activeSelf ) {
                        goodText.SetActive(false);
                    }
                    if( badText.activeSelf == false ) {
                        badText.SetActive(true);
                    }
                }
                else if( nOffset > 0 ) {    // 유리
                    if( up.activeSelf ) {
                        up.SetActive( false );
                    }
                    if( down.activeSelf == false ) {
                        down.SetActive( true );
                    }
                    if( badText.activeSelf ) {
                        badText.SetActive(false);
                    }
                    if( goodText.activeSelf == false ) {
                        goodText.SetActive(true);
                    }
                }
                else {              // 동일
                    if( up.activeSelf ) {
                        up.SetActive( false );
                    }
                    if( down.activeSelf ) {
                        down.SetActive( false );
                    }
                    if( badText.activeSelf ) {
                        badText.SetActive(false);
                    }
                    if( goodText.activeSelf ) {
                        goodText.SetActive(false);
                    }
                }
            }
        }
        else {
            // Resetting to -1 makes the next opening of the panel recompute the markers even if
            // the same slot is still selected.
            nSelectSlot = -1;
            if( up.activeSelf ) {
                up.SetActive( false );
            }
            if( down.activeSelf ) {
                down.SetActive( false );
            }
            if( badText.activeSelf ) {
                badText.SetActive(false);
            }
            if( goodText.activeSelf ) {
                goodText.SetActive(false);
            }
        }
    }   
}
