/*
 * Builds and runs a single battle info popup that shows a card for each of up to four hero slots
 * and for enemy battle indexes 4 to 11, with HP bar, buff and debuff counts, level, type icons,
 * and team and leader-skill lines. One instance is tracked in the static s_inst. SetActive(true)
 * creates it from Resources through Inst, OnEnable registers it, and SetActive(false) disables and
 * destroys it. Start turns auto-battle off and fills every card once through InitData; OnDisable
 * restores auto-battle. Afterwards OnDieMonster greys out one card and OnInfoClick maps a clicked
 * card back to its battle body to open UIBattleInfoDetail, so the slot-to-card tables in InitData,
 * OnDieMonster and OnInfoClick must stay consistent.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBattleInfo : MonoBehaviour
{
    // 시작 전 오토설정 
    protected bool isBeforeAuto = false;

    /// <summary>
    /// Changing this while the panel is open changes the auto-battle state that OnDisable restores,
    /// because that value is written back when the panel closes.
    /// </summary>
    public bool IsBeforeAuto
    {
        get
        {
            return isBeforeAuto;
        }
        set
        {
            isBeforeAuto = value;
        }
    }

    /// <summary>
    /// The only live panel. OnEnable sets it and OnDisable clears it, so it is non-null only while
    /// a panel is enabled.
    /// </summary>
    private static UIBattleInfo s_inst = null;
    /// <summary>
    /// Lazily creates the panel. The getter never assigns s_inst itself, so the value it returns is
    /// whatever OnEnable stored while Instantiate ran.
    /// </summary>
    private static UIBattleInfo Inst {
        get { 
            if(s_inst == null)
            {
                // Loads the prefab from the Resources path and places it at the origin; the result
                // is cast straight to GameObject.
                GameObject instObj = (GameObject)Instantiate(Resources.Load("UI/UIBattleInfo", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                instObj.name = "UIBattleInfo";
                instObj.UIChildAttach();
                instObj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                instObj.gameObject.transform.localScale = Vector3.one;
            }
            // After a fresh Instantiate this returns the instance OnEnable registered, not instObj
            // directly.
            return s_inst; 
        }
    }

    private void OnEnable()
    {
        s_inst = this;
    }
    /// <summary>
    /// Undoes what Start changed: auto-battle returns to its saved value, the HUD hero buttons are
    /// refreshed, the static reference is dropped, and unused assets, such as the loaded portrait
    /// textures, can be unloaded.
    /// </summary>
    private void OnDisable()
    {
        // Writes back the saved value even if auto was changed elsewhere while the panel was open.
        CFunc.isAuto = isBeforeAuto;
        CFunc.GetHUDC().HeroBtnsVislble();
        s_inst = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns false when no panel exists; otherwise reports the panel's own active flag, not its
    /// hierarchy state.
    /// </summary>
    public static bool GetActive() {
        
        if (s_inst == null)
        {
            return false;
        }

        return s_inst.gameObject.activeSelf;
    }
    
    /// <summary>
    /// true shows the panel, creating it if needed. false tears down any existing panel; with no
    /// panel it does nothing.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UIBattleInfo inst = null;
        
        if (bActive)
        {
            // Reading Inst is what creates the panel. An existing panel is left as it is and is
            // not re-shown or refreshed.
            inst = Inst;
        }
        else
        {
            inst = s_inst;
            
            if (inst) 
            {
                // Deactivating first makes OnDisable run right away, restoring auto-battle and
                // clearing s_inst before this call returns. Destroy on its own would wait until
                // the end of the frame.
                if (inst.gameObject.activeSelf)
                {
                    inst.gameObject.SetActive(false);
                }
                // Destroying the panel means the next SetActive(true) builds a fresh one and runs
                // Start and InitData again, so cards are never reused between openings.
                Destroy(inst.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Unlike Inst, this never creates a panel and returns null when none is open.
    /// </summary>
    public static UIBattleInfo GetInst()
    {
        return s_inst;
    }

#region UI
    /// <summary>
    /// Top holds the "info" legend rows that InitString fills.
    /// </summary>
    public Transform Top;
	public Transform Center;
	public Transform Bottom;
	
	/// <summary>
	/// Parents of the card children. Hero cards are named "0" to "3" and enemy cards by number, and
	/// each side also has an "add" group for the team and leader text.
	/// </summary>
	public Transform hero;
	public Transform enemy;
	
	/// <summary>
	/// Order matters: auto-battle is saved before it is switched off, and InitString runs before
	/// InitData, which fills the cards.
	/// </summary>
	void Start()
	{
		// Saves the current auto flag so that closing the panel restores it. Auto stays off while
		// the panel is open.
		isBeforeAuto = CFunc.isAuto;
		CFunc.isAuto = false;
		
		InitString();
		InitData();
	}
	
	/// <summary>
	/// Fills the fixed caption labels from LangData. The left, middle and right legend columns have
	/// five, four and five rows, each reached by name under Top/info.
	/// </summary>
	void InitString()
	{
		enemy.FindChild ("title").GetComponent<UILabel> ().text = LangData.Get ("Text_777");
		hero.FindChild ("title").GetComponent<UILabel> ().text = LangData.Get ("Text_778");

		Transform info = Top.FindChild ("info");
		info.FindChild ("l0").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_132");
		info.FindChild ("l1").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_131");
		info.FindChild ("l2").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_133");
		info.FindChild ("l3").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_134");
		info.FindChild ("l4").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_135");

		info.FindChild ("m0").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_127");
		info.FindChild ("m1").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_128");
		info.FindChild ("m2").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_130");
		info.FindChild ("m3").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_129");

		info.FindChild ("r0").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_124");
		info.FindChild ("r1").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_123");
		info.FindChild ("r2").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_126");
		info.FindChild ("r3").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_122");
		info.FindChild ("r4").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_125");

	}
	
	/// <summary>
	/// Picks the HP bar foreground sprite from the fill ratio. For example, 1.0 or more gives
	/// hp_bar01, 0.45 gives hp_bar02 and 0.2 gives hp_bar03. A NaN ratio fails all three tests and
	/// leaves the sprite unchanged.
	/// </summary>
	void SetHPTextureChange(UISprite sp , float hp)
	{
		// The middle branch re-checks hp < 1f, which the first test already rules out.
		if (hp >= 1f) {
			sp.spriteName = "hp_bar01";
		} else if( hp < 1f && hp >= 0.3f ){
			sp.spriteName = "hp_bar02";
		}else if( hp < 0.3f ){
			sp.spriteName = "hp_bar03";
		}

	}

    /// <summary>
    /// Fills every card once. Enemy indexes 4 to 11 are matched to enemy children, hero slots ONE
    /// to FOUR to hero children "0" to "3", and then the team and leader-skill lines for both sides
    /// are set. Cards with no occupant are hidden, dead occupants are greyed out, and living ones
    /// show live Body stats.
    /// </summary>
    void InitData()
    {
		// Passed as the last argument of the enemy party lookup below; nothing in this method sets
		// it to true.
		bool bPvp = false;
        // 여기서 적캐릭터 찾아서 세팅해줌 ㅅㄱ. 
        for (int j = 4; j <= 11; j++)
        {
            // A null result means nothing occupies this battle index, which sends the loop to the
            // else branch that hides the matching card.
            MobManager.BattleInfo info = SingletonMono<Managers>.I.Mob.GetNowBattleEnemyMobIndex(j);

            if (info != null)
            {
                Body body = SingletonMono<Managers>.I.Mob.GetNowBattleEnemy(info.eSlotNum);

				// In Pvp and GuildBattle the card is chosen by the occupant's slot (ONE to child
				// 6, TWO to 5, THREE to 7, FOUR to 4). In other modes the child named after the
				// battle index j is used. A slot outside ONE to FOUR in Pvp leaves this at 0.
				int nUndex = 0;
				if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp
					 || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
				{
					 if(info.eSlotNum == EUtil.MobSlot.ONE){
				 		 nUndex = 6;
					 }else if(info.eSlotNum == EUtil.MobSlot.TWO){
						 nUndex = 5;
					 }else if(info.eSlotNum == EUtil.MobSlot.THREE){
						 nUndex = 7;
					 }else if(info.eSlotNum == EUtil.MobSlot.FOUR){
						 nUndex = 4;
					 }
				}else{
					nUndex = j;
				}
	            // The child must exist under enemy with this number as its name, or the FindChild
	            // calls that follow have nothing to work on.
	            Transform enemyT = enemy.FindChild(nUndex.ToString());

                Transform main = enemyT.FindChild("main");
                
                var mobInfo = MobData.I.GetMobInfo(info.MobIndex);
                
                MobData.MobInfo mobInfoData = mobInfo.Value;

                // Portrait textures come from the monster image asset bundle, named "Mon" plus the
                // table's icon value.
                Texture mobTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfoData.Icon);

                main.FindChild("Image").GetComponent<UITexture>().mainTexture = mobTexture;
                main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfoData.eProperty);
                
                main.FindChild("Star").FindChild("Label").GetComponent<UILabel>().text = mobInfoData.Rating.ToString();
                // 죽었는지 살았는지를 체크해야됨. 
                if (body != null)
                {
                    // A null body is treated as dead and handled in the else branch. A living
                    // enemy has its death overlay hidden.
                    enemyT.FindChild("Diecover").gameObject.SetActive(false);
					enemyT.FindChild("Die").gameObject.SetActive(false);
					// The death caption is set now while it is hidden, so OnDieMonster only needs
					// to switch it on when this enemy dies.
					enemyT.FindChild("Die").GetComponent<UILabel>().text = LangData.Get ("Text_30");

                    main.FindChild("Hpbar").gameObject.SetActive(true);
                    main.FindChild("buff").gameObject.SetActive(true);
                    main.FindChild("debuff").gameObject.SetActive(true);
					main.FindChild("Level").gameObject.SetActive(true);

					main.FindChild("Level").GetComponent<UILabel>().text = LangData.Get("Text_Level") + body.Stat.Level.ToString();
					// Levels at or above EtcData.MonsterBasicMAXLevel show in red, and lower
					// levels in white.
					if (body.Stat.Level >= EtcData.MonsterBasicMAXLevel) {
						main.FindChild ("Level").GetComponent<UILabel> ().color = Color.red;
					} else {
						main.FindChild ("Level").GetComponent<UILabel> ().color = Color.white;
					}

                    // buff / debuff 를 체크함. 
                    int nBuffCnt = 0;
                    int nDebuffCnt = 0;
                    // Counts only non-null entries that are ActiveBuff and whose TurnCheck is not
                    // None. Each of those adds one to the buff or debuff count by its effect kind,
                    // and any other effect kind is not counted. For example, two such buffs and
                    // one such debuff give badges reading 2 and 1.
                    for (int i = 0; i < body.Stat.BuffStates.Count; i++)
                    {
                        var aBuffStates = body.Stat.BuffStates[i];
                        if (aBuffStates != null && aBuffStates.buffData.TurnCheck != EUtil.BuffTurnCheck.None && aBuffStates.buffData.BuffType == EUtil.BuffType.ActiveBuff)
                        {
                            if (aBuffStates.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
                            {
                                nBuffCnt += 1;
                            }else if (aBuffStates.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
                            {
                                nDebuffCnt += 1;
                            }
                        }
                    }

                    // A count of zero hides its badge. Otherwise the badge is shown with the
                    // count.
                    if (nBuffCnt <= 0)
                    {
                        main.FindChild("buff").gameObject.SetActive(false);
                    }
                    else
                    {
                        main.FindChild("buff").gameObject.SetActive(true);
                        main.FindChild("buff").FindChild("Label").GetComponent<UILabel>().text = nBuffCnt.ToString();
                    }

                    if (nDebuffCnt <= 0)
                    {
                        main.FindChild("debuff").gameObject.SetActive(false);
                    }
                    else
                    {
                        main.FindChild("debuff").gameObject.SetActive(true);
                        main.FindChild("debuff").FindChild("Label").GetComponent<UILabel>().text = nDebuffCnt.ToString();
                    }

                    // 체력바 구해야됨 
					
                    float fHp = body.Stat.HP;
                    float fMaxHp = body.Stat.MaxHP;
					
					
					
					
                    // The slider value is the HP fraction. For example, HP 300 of 1000 gives 0.3,
                    // which draws hp_bar02.
                    float fBarValue = fHp / fMaxHp;
					
                    main.FindChild("Hpbar").GetComponent<UISlider>().value = fBarValue;
					SetHPTextureChange (main.FindChild ("Hpbar").FindChild ("Foreground").GetComponent<UISprite> (), fBarValue);

                    GetUIMobSubIcon(main.FindChild("Type0"), mobInfoData.eSubType);
                    GetUIMobMainIcon(main.FindChild("Type1"), mobInfoData.eMainType);

					// For living cards the third type icon shows the property returned by
					// GetMobBuffProperty for the current body, which can differ from the table
					// property used for dead cards.
					EUtil.MobProperty buffProperty = SingletonMono<Managers>.I.Mob.GetMobBuffProperty(body);
                    GetUIMobPropertyIcon(main.FindChild("Type2"), buffProperty);

                }
                else
                {
                    // A dead card's button is disabled so OnInfoClick cannot fire for it, and its
                    // overlay hides the HP bar, badges and level.
                    enemyT.GetComponent<UIButton>().isEnabled = false;
                    enemyT.FindChild("Diecover").gameObject.SetActive(true);
                    enemyT.FindChild("Die").gameObject.SetActive(true);
					enemyT.FindChild("Die").GetComponent<UILabel>().text = LangData.Get ("Text_30");

                    main.FindChild("Hpbar").gameObject.SetActive(false);
                    main.FindChild("buff").gameObject.SetActive(false);
                    main.FindChild("debuff").gameObject.SetActive(false);
					main.FindChild("Level").gameObject.SetActive(false);

					main.FindChild("Level").GetComponent<UILabel>().text = string.Empty;
					
					GetUIMobSubIcon(main.FindChild("Type0"), mobInfoData.eSubType);
					GetUIMobMainIcon(main.FindChild("Type1"), mobInfoData.eMainType);
					// Dead enemies have no Body, so the icons come from the static MobData
					// property instead.
					GetUIMobPropertyIcon(main.FindChild("Type2"), mobInfoData.eProperty);

                }
            }
            else
            {
                // In Pvp and GuildBattle the empty battle index is mapped to its child with the
                // same table OnInfoClick reverses.
                int nHide = j;
                if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp
                   || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
                {
                    if(j == 4){
                        nHide = 6;
                    }else if(j == 6){
                        nHide = 7;
                    }else if(j == 7){
                        nHide = 4;
                    }
                }
                // Indexes 5 and 8 to 11 keep their own number in every mode.
                enemy.FindChild(nHide.ToString()).gameObject.SetActive(false);
            }

        }

        // hero 
        for (int i = 0; i < 4; i++)
        {
            // A result of -1 hides the card, 0 shows a living hero from its Body, and 1 shows a
            // dead hero rebuilt from the user's deck. Any other value leaves the card untouched.
            int nDieStatus = SingletonMono<Managers>.I.Mob.GetHeroDie((EUtil.MobSlot)(i + 1));
            // Maps zero-based slot i to a hero card: slot ONE to "1", TWO to "2", THREE to "0",
            // FOUR to "3". OnInfoClick uses the reverse table.
            int n = 0;

            if (i == 0)
            {
                n = 1;
            }
            else if (i == 1)
            {
                n = 2;
            }
            else if (i == 2)
            {
                n = 0;
            }
            else if (i == 3)
            {
                n = 3;
            }
            if (nDieStatus != -1)
            {
                
                Transform heroT = hero.FindChild(n.ToString());
                Transform main = heroT.FindChild("main");

                // A living hero reads its portrait icon from its own Body data, while its type and
                // rating come from the MobData table.
                if (nDieStatus == 0)
                {
                    Body body = SingletonMono<Managers>.I.Mob.GetHero((EUtil.MobSlot)(i + 1));
                    // The table entry is read through .Value, so the index must be present in
                    // MobData.
                    var mobInfo = MobData.I.GetMobInfo(body.Stat.MyData.Index);
                    MobData.MobInfo mobInfoData = mobInfo.Value;

                    Texture mobTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + body.Stat.MyData.Icon);

                    main.FindChild("Image").GetComponent<UITexture>().mainTexture = mobTexture;
                    main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfoData.eProperty);
					main.FindChild("Star").FindChild("Label").GetComponent<UILabel>().text = mobInfoData.Rating.ToString();

                    heroT.FindChild("Diecover").gameObject.SetActive(false);
                    heroT.FindChild("Die").gameObject.SetActive(false);
                    
                    main.FindChild("Hpbar").gameObject.SetActive(true);
                    main.FindChild("buff").gameObject.SetActive(true);
                    main.FindChild("debuff").gameObject.SetActive(true);
					main.FindChild("Level").gameObject.SetActive(true);
					
					main.FindChild("Level").GetComponent<UILabel>().text = LangData.Get("Text_Level") + body.Stat.Level.ToString();
					if (body.Stat.Level >= EtcData.MonsterBasicMAXLevel) {
						main.FindChild ("Level").GetComponent<UILabel> ().color = Color.red;
					} else {
						main.FindChild ("Level").GetComponent<UILabel> ().color = Color.white;
					}


                    // buff / debuff 를 체크함. 
                    int nBuffCnt = 0;
                    int nDebuffCnt = 0;
                    for (int j = 0; j < body.Stat.BuffStates.Count; j++)
                    {
                        var aBuffStates = body.Stat.BuffStates[j];
                        if (aBuffStates != null && aBuffStates.buffData.TurnCheck != EUtil.BuffTurnCheck.None && aBuffStates.buffData.BuffType == EUtil.BuffType.ActiveBuff)
                        {
                            if (aBuffStates.buffData.BuffEffectKind == EUtil.BuffEffectKind.Buff)
                            {
                                nBuffCnt += 1;
                            }else if (aBuffStates.buffData.BuffEffectKind == EUtil.BuffEffectKind.Debuff)
                            {
                                nDebuffCnt += 1;
                            }
                        }
                    }

                    if (nBuffCnt <= 0)
                    {
                        main.FindChild("buff").gameObject.SetActive(false);
                    }
                    else
                    {
                        main.FindChild("buff").gameObject.SetActive(true);
                        main.FindChild("buff").FindChild("Label").GetComponent<UILabel>().text = nBuffCnt.ToString();
                    }

                    if (nDebuffCnt <= 0)
                    {
                        main.FindChild("debuff").gameObject.SetActive(false);
                    }
                    else
                    {
                        main.FindChild("debuff").gameObject.SetActive(true);
                        main.FindChild("debuff").FindChild("Label").GetComponent<UILabel>().text = nDebuffCnt.ToString();
                    }

                    // 체력바 구해야됨 
                    float fHp = body.Stat.HP;
                    float fMaxHp = body.Stat.MaxHP;
                    float fBarValue = fHp / fMaxHp;
                    main.FindChild("Hpbar").GetComponent<UISlider>().value = fBarValue;
					SetHPTextureChange (main.FindChild ("Hpbar").FindChild ("Foreground").GetComponent<UISprite> (), fBarValue);

                    GetUIMobSubIcon(main.FindChild("Type0"), mobInfoData.eSubType);
                    GetUIMobMainIcon(main.FindChild("Type1"), mobInfoData.eMainType);

                    EUtil.MobProperty buffProperty = SingletonMono<Managers>.I.Mob.GetMobBuffProperty(body);
                    GetUIMobPropertyIcon(main.FindChild("Type2"), buffProperty);

                }
                else if( nDieStatus == 1)
                {
					// A dead hero has no usable Body, so its account entry is found from the saved
					// deck and team option and the zero-based slot i, and then looked up in the
					// user's hero list.
					int nHeroYolok = SingletonMono<Managers>.I.UserInfo.CheckSlotMobIndex(CFunc.GetOption().BattleDeck, CFunc.GetOption().BattleTeam, i);
					
                    var aHero = SingletonMono<Managers>.I.UserInfo.GetHero(nHeroYolok);
					
					var mobInfo = MobData.I.GetMobInfo(aHero.MobIndex);
					
					MobData.MobInfo mobInfoData = mobInfo.Value;
					
					// Like the enemy cards, the dead-hero portrait uses the MobData icon, whereas
					// living heroes use the Body's own icon.
					Texture mobTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfoData.Icon);
					
					
					main.FindChild("Image").GetComponent<UITexture>().mainTexture = mobTexture;
					main.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfoData.eProperty);
					main.FindChild("Star").FindChild("Label").GetComponent<UILabel>().text = mobInfoData.Rating.ToString();

                    // Unlike the enemy path, this path does not reset the Level label text. It
                    // only hides the label.
                    heroT.GetComponent<UIButton>().isEnabled = false;
                    heroT.FindChild("Diecover").gameObject.SetActive(true);
                    heroT.FindChild("Die").gameObject.SetActive(true);
					heroT.FindChild("Die").GetComponent<UILabel>().text = LangData.Get ("Text_30");

                    main.FindChild("Hpbar").gameObject.SetActive(false);
                    main.FindChild("buff").gameObject.SetActive(false);
                    main.FindChild("debuff").gameObject.SetActive(false);
					main.FindChild("Level").gameObject.SetActive(false);
				
					GetUIMobSubIcon(main.FindChild("Type0"), mobInfoData.eSubType);
					GetUIMobMainIcon(main.FindChild("Type1"), mobInfoData.eMainType);
					GetUIMobPropertyIcon(main.FindChild("Type2"), mobInfoData.eProperty);

                }
            }
            else
            {
                // Slot is empty (-1), so its mapped card is hidden.
                hero.FindChild(n.ToString()).gameObject.SetActive(false);
            }
        }

		// 팀정보 구하는 부분은 여기에서 해줘야됨. 
		// 영웅정보와 몬스터 정보 구하기  
		
		// 영웅부분 
		int defaultTeam = CFunc.GetOption ().BattleDeck;
		// Team starts as the saved BattleTeam but is overwritten in Pvp and GuildBattle. The
		// hero-side lookups after that block use the value as it stands then.
		int Team = CFunc.GetOption ().BattleTeam; 

        // 몬스터 
        if (SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
        {
            // In Pvp and GuildBattle, the current round number selects both the opponent's deck
            // and, later, the Team used for the hero-side lookups.
            Team = SingletonMono<Managers>.I.Battle.CurrnetRound;
			
            // The enemy lookup passes deck 0 and bPvp, while the hero lookup below passes
            // defaultTeam and true.
            List<PartyData.PartyInfo> mPartys = PartyData.I.GetPartyInfoByTeam(0, Team, bPvp);
			if( mPartys.Count > 0 ){
				PartyData.PartyInfo aPartyInfo = mPartys[0];
				string strTeam = string.Format("[{0}] ", LangData.Get("Text_392"));
				// With more than one party, the first party's name and the number of others are
				// formatted through Text_990. For example, three parties give the first name and
				// 2. With exactly one party only its name is shown.
				if(mPartys.Count > 1){
					strTeam += string.Format(LangData.Get("Text_990"), LangData.Get (aPartyInfo.name), mPartys.Count - 1);
				}else{
					strTeam += string.Format(LangData.Get(aPartyInfo.name));
				}
				// 인게임 리스트에 추가해줌. 
				enemy.FindChild("add").FindChild("Panel").FindChild("team").GetComponent<ScrollLabel>().Set(strTeam);
			}else{
				enemy.FindChild("add").FindChild("Panel").FindChild("team").GetComponent<ScrollLabel>().Set(string.Format("[{0}] {1}", LangData.Get("Text_392"), LangData.Get("Text_None")));
			}
			
			// Scans the opponent deck's four heroes for the one whose account ID equals the deck's
			// leader ID. Null entries are skipped, and if none match the leader line is left as it
			// was.
			for(int i = 0 ; i < 4 ; i ++ )
			{
				UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[Team].heros[i];
				
				// deckInfos is indexed by the round number, so it must hold an entry for every
				// round reached.
				if (heroInfo != null && SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.deckInfos[Team].leaderMobAccountID == heroInfo.MobAccountID)
				{
					var buffData = BuffData.I.GetBuffInfo(heroInfo.LeaderSkillIndex);
					
					if( buffData.HasValue )
					{
						var mBuffInfo = buffData.Value;
						string strBuffInfo = LangData.GetBuff(mBuffInfo.Desc);
						
						enemy.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(string.Format("{0} {1}", LangData.Get("Text_117"), strBuffInfo));
					}else{
						enemy.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
					}
					// Stops at the first matching hero, so only one leader line is written.
					break;
				}
			}
        }else{

			// Outside Pvp and GuildBattle the enemy side shows no team or leader info: p0 and p1
			// are hidden and both scroll labels are cleared.
			enemy.FindChild("add").FindChild("p0").gameObject.SetActive(false);
			enemy.FindChild("add").FindChild("p1").gameObject.SetActive(false);
            enemy.FindChild("add").FindChild("Panel").FindChild("team").GetComponent<ScrollLabel>().Set(string.Empty);
            enemy.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(string.Empty);

        }

        // 영웅 영역부분 팀정보 
		List<PartyData.PartyInfo> Partys = PartyData.I.GetPartyInfoByTeam(defaultTeam, Team, true);
		
		// The hero team line uses the same format rules as the enemy team line above.
		if( Partys.Count > 0 ){
			PartyData.PartyInfo aPartyInfo = Partys[0];
			string strTeam = string.Format("[{0}] ", LangData.Get("Text_392"));
			if(Partys.Count > 1){
				strTeam += string.Format(LangData.Get("Text_990"), LangData.Get (aPartyInfo.name), Partys.Count - 1);
			}else{
				strTeam += string.Format(LangData.Get(aPartyInfo.name));
			}
			hero.FindChild("add").FindChild("Panel").FindChild("team").GetComponent<ScrollLabel>().Set(strTeam);
		}else{
			hero.FindChild("add").FindChild("Panel").FindChild("team").GetComponent<ScrollLabel>().Set(string.Format("[{0}] {1}", LangData.Get("Text_392"), LangData.Get("Text_None")));
		}
		
		// The loop body does not use i, so all four passes run the same leader lookup and write
		// the same leader label.
		for(int i = 0 ; i < 4 ; i ++ )
		{
			// A null leader, or a leader whose skill index has no BuffData entry, falls back to
			// the Text_118 caption.
			UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetLeaderHero(defaultTeam, Team);
			
			if( heroInfo != null )
			{

				var buffData = BuffData.I.GetBuffInfo(heroInfo.LeaderSkillIndex);
				
				if( buffData.HasValue )
				{
					var mBuffInfo = buffData.Value;
					string strBuffInfo = LangData.GetBuff(mBuffInfo.Desc);
					
					hero.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(string.Format("{0} {1}", LangData.Get("Text_117"), strBuffInfo));
				}else{
					hero.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
				}
			}else{
				hero.FindChild("add").FindChild("Panel").FindChild("leader").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
			}
		}
	}
	
	/// <summary>
	/// Sets the property frame sprite on t and the glyph sprite on its "d" child. Water, Fire, Wind
	/// and Earth each have a pair, and every other property, including any added later, uses the
	/// default pair.
	/// </summary>
	void GetUIMobPropertyIcon(Transform t, EUtil.MobProperty eProperty)
	{
		
		switch (eProperty) {
		case EUtil.MobProperty.Water:
			t.GetComponent<UISprite> ().spriteName = "type02";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_08";
			break;
		case EUtil.MobProperty.Fire:
			t.GetComponent<UISprite> ().spriteName = "type01";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_05";
			break;
		case EUtil.MobProperty.Wind:
			t.GetComponent<UISprite> ().spriteName = "type03";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_11";
			break;
		case EUtil.MobProperty.Earth:
			t.GetComponent<UISprite> ().spriteName = "type00";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_02";
			break;
		// The default case makes sure the icon is always overwritten, whatever property value is
		// passed.
		default:
			t.GetComponent<UISprite> ().spriteName = "type04";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_13";
			break;
		}
	}
	
	/// <summary>
	/// Sets the main-type frame and glyph the same way. There is no default case, so a main type
	/// other than the four listed leaves both sprites as they were.
	/// </summary>
	void GetUIMobMainIcon(Transform t, EUtil.MobMainType eMainType)
	{
		switch (eMainType) {
		case EUtil.MobMainType.Attack:
			t.GetComponent<UISprite> ().spriteName = "type01";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_04";
			break;
		case EUtil.MobMainType.Defense:
			t.GetComponent<UISprite> ().spriteName = "type02";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_07";
			break;
		case EUtil.MobMainType.Multiple:
			t.GetComponent<UISprite> ().spriteName = "type03";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_10";
			break;
		case EUtil.MobMainType.Support:
			t.GetComponent<UISprite> ().spriteName = "type00";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_01";
			break;
		}
	}
	
	/// <summary>
	/// Sets the sub-type frame and glyph. Like GetUIMobMainIcon, it has no default case, so an
	/// unlisted sub type leaves both sprites unchanged.
	/// </summary>
	void GetUIMobSubIcon(Transform t, EUtil.MobSubType eSubType)
	{
		switch (eSubType) {
		case EUtil.MobSubType.Human:
			t.GetComponent<UISprite> ().spriteName = "type02";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_06";
			break;
		case EUtil.MobSubType.Animal:
			t.GetComponent<UISprite> ().spriteName = "type01";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_03";
			break;
		case EUtil.MobSubType.Nature:
			t.GetComponent<UISprite> ().spriteName = "type00";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_00";
			break;
		case EUtil.MobSubType.Darkness:
			t.GetComponent<UISprite> ().spriteName = "type04";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_12";
			break;
		case EUtil.MobSubType.Heaven:
			t.GetComponent<UISprite> ().spriteName = "type03";
			t.FindChild ("d").GetComponent<UISprite> ().spriteName = "icon_09";
			break;
		}
	}

	void Update()
	{
	}

	/// <summary>
	/// Greys out the card of a body that just died, and closes the detail popup if it is showing
	/// that body. Heroes map by slot and enemies by searching the battle indexes, using the same
	/// tables as InitData.
	/// </summary>
	public void OnDieMonster( Body body )
	{
		
		Transform target = null;
		int nUndex = 0;
		if( body.Hero ){
			// Converts the one-based slot to the zero-based i used in InitData. For example, slot
			// THREE gives 2, which maps to card "0".
			int nSlot = (int)body.eSlotNum - 1 ;
			 if(nSlot == 0){
				nUndex = 1;
			 }else if(nSlot == 1){
				nUndex = 2;
			 }else if(nSlot == 2){
				nUndex = 0;
			 }else if(nSlot == 3){
				nUndex = 3;
			 }
			target = hero.FindChild(nUndex.ToString());
		}else{
			// 몬스터  
			 for (int j = 4; j <= 11; j++)
			 {
				MobManager.BattleInfo info = SingletonMono<Managers>.I.Mob.GetNowBattleEnemyMobIndex(j);
				if (info != null)
				{
					Body bodyTmp = SingletonMono<Managers>.I.Mob.GetNowBattleEnemy(info.eSlotNum);

					// Matches by reference against the current body at each battle index. The
					// first match fixes the card number.
					if( bodyTmp == body)
					{
						// If no index holds this body, nUndex stays 0 and the enemy child named
						// "0" is used.
						nUndex = 0;
						if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp
						   || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
						{
							if(info.eSlotNum == EUtil.MobSlot.ONE){
								nUndex = 6;
							}else if(info.eSlotNum == EUtil.MobSlot.TWO){
								nUndex = 5;
							}else if(info.eSlotNum == EUtil.MobSlot.THREE){
								nUndex = 7;
							}else if(info.eSlotNum == EUtil.MobSlot.FOUR){
								nUndex = 4;
							}
						}else{
							nUndex = j;
						}
						break;
					}
				}
			 }
			
			target = enemy.FindChild(nUndex.ToString());
		}
		
		Transform main =  target.FindChild("main");
		// The death caption text was already set by InitData, so here it only has to be shown.
		target.GetComponent<UIButton>().isEnabled = false;
        target.FindChild("Diecover").gameObject.SetActive(true);
        target.FindChild("Die").gameObject.SetActive(true);
        
        main.FindChild("Hpbar").gameObject.SetActive(false);
        main.FindChild("buff").gameObject.SetActive(false);
        main.FindChild("debuff").gameObject.SetActive(false);
		main.FindChild("Level").gameObject.SetActive(false);
		
		// 열려있는 UI가 죽은 몬스터라면 꺼줌.
		if (UIBattleInfoDetail.GetActive() && UIBattleInfoDetail.GetInst().selectBody == body)
		{
			// Closes the detail popup only when it shows this exact body, so a detail open for
			// another unit stays up.
			UIBattleInfoDetail.SetActive(false);
		}
	}
	
	/// <summary>
	/// Handles only the button named "CloseBtn". Clicks from any other button are ignored here.
	/// </summary>
	public void OnBtnClick()
	{
		if (UIButton.current.gameObject.name.Equals ("CloseBtn")) {
			OnEscapekey();
		}
	}
	
	/// <summary>
	/// Closing goes through the static teardown, which runs OnDisable and then destroys the panel.
	/// </summary>
	public void OnEscapekey(){
		
		SetActive(false);
	}
	
	/// <summary>
	/// Opens the detail popup for a living unit on the clicked card. The card's name is its number,
	/// and its parent's name tells which side it is on.
	/// </summary>
	public void OnInfoClick()
	{
		// Int32.Parse throws if the button's name is not a number, so every button routed here
		// must be named with digits.
		int nNum = System.Int32.Parse(UIButton.current.gameObject.name);
		if (UIButton.current.transform.parent.name.Equals ("enemy")) {
			// 슬롯 번호를 계산함 
			// 전투에서 몬스터 정보 가져오기 
			int nEnemyNum = 0;
			// Reverses the Pvp card layout back to battle indexes: card 4 to 7, 5 to 5, 6 to 4, 7
			// to 6. This undoes the mapping InitData uses when hiding empty indexes.
			if(SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.Pvp
			   || SingletonMono<Managers>.I.Battle.MainBattleType == EUtil.BattleType.GuildBattle)
			{
				if( nNum == 4){
					nEnemyNum = 7;
				}else if(nNum == 5 ){
					nEnemyNum = 5;
				}else if(nNum == 6 ){
					nEnemyNum = 4;
				}else if(nNum == 7 ){
					nEnemyNum = 6;
				}
			}else{
				nEnemyNum = nNum;
			}
			
			MobManager.BattleInfo info = SingletonMono<Managers>.I.Mob.GetNowBattleEnemyMobIndex(nEnemyNum);
			Body body = SingletonMono<Managers>.I.Mob.GetNowBattleEnemy(info.eSlotNum);
			// 살아있는 몹일때만 
			if (body == null || body.IsDie) return;
			
			// Only living bodies reach here, so the detail popup is never opened for a null or
			// dead unit.
			UIBattleInfoDetail.SetActive(true, body);
		} else if (UIButton.current.transform.parent.name.Equals ("hero")) {
			// Reverses the hero card layout to one-based slots: card "0" to 3, "1" to 1, "2" to 2,
			// "3" to 4, which undoes the table in InitData.
			int nSlotNumber = 0;
			if ( nNum == 0){
				nSlotNumber = 3;
			}else if(nNum == 1 ){
				nSlotNumber = 1;
			}else if( nNum == 2 ){
				nSlotNumber = 2;
			}else if( nNum == 3 ){
				nSlotNumber = 4;
			}
			
			// Any card name outside 0 to 3 leaves the slot at 0, and that slot value is passed to
			// GetHero unchanged.
			Body body = SingletonMono<Managers>.I.Mob.GetHero((EUtil.MobSlot)nSlotNumber);
			// 살아있는 몹일때만 
			if ( body == null || body.IsDie) return;
			
			UIBattleInfoDetail.SetActive(true, body);
		}
	}
#endregion
}
