/*
 * A Unity card-evolution panel that shows a hero card's current stats beside the stats of the form
 * it evolves into, along with the gold and stone cost of the next rating. One instance at a time
 * is kept in a static field: the prefab instance registers itself in OnEnable, and
 * SetActive(false) destroys it. Open fills the panel through SettCardInfo and then SetDefaultInfo.
 * OnBtnEvolution checks the currently selected hero's gold and material stock before handing off
 * to UIPopupInfo2. EvolutionResult takes the evolved hero back, returns to the previous menu and
 * re-arms the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardEvolution : MonoBehaviour
{
	/// <summary>
	/// Holds the MobAccountID passed to Open, and stays -1 until Open receives a non-null hero.
	/// </summary>
	private int nSelectCardIndex = -1;

	/// <summary>
	/// Set by OnEnable and cleared by OnDestroy, so it is null whenever no panel object exists.
	/// </summary>
	private static UICardEvolution s_inst;

	/// <summary>
	/// Re-found under this object on each SettCardInfo call, and again in SetDefaultInfo.
	/// </summary>
	Transform DetailTop;
	Transform info0;
	Transform info1;
	/// <summary>
	/// While true, OnBtnEvolution returns at once; EvolutionResult sets it back to false.
	/// </summary>
	bool firstBtnClick = false;
    
	public bool FirstBtnClick
	{
		get{ return firstBtnClick; }
		set{ firstBtnClick = value;}
	}
	/// <summary>
	/// Creates the panel only when none exists. It relies on the new instance's OnEnable having
	/// already stored itself in s_inst, because the getter returns s_inst rather than the
	/// instantiated object.
	/// </summary>
	private static UICardEvolution Inst
	{
		get
		{
            if (s_inst == null)
            {
                GameObject attach = (GameObject)Instantiate(Resources.Load("UI/UICardEvolution", typeof(GameObject)), Vector3.zero, Quaternion.identity);
                attach.name = "UICardEvolution";
                CFunc.UIChildAttach(attach);
				attach.gameObject.transform.localPosition = new Vector3(0,0,0);
				attach.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
   }
	/// <summary>
	/// Unlike Inst, never creates the panel, so callers get null when it is closed.
	/// </summary>
	public static UICardEvolution GetInst()
	{
		return s_inst;
	}

	void OnEnable()
	{
        s_inst = this;  
  	}
    void OnDestroy()
    {
        s_inst = null;

		// Runs after the panel is gone so textures loaded for the card image can be released.
		Resources.UnloadUnusedAssets();
    }
    void Start()
    {
    }
    /// <summary>
    /// A null hero leaves the panel untouched. SettCardInfo may still return early if the hero or
    /// its mob data is not found, but the static texts are filled either way.
    /// </summary>
    public void Open(UserManager.HeroInfo pInfo)
    {
        if (pInfo == null)
        {
            return;
        }
        nSelectCardIndex = pInfo.MobAccountID;
        SettCardInfo(nSelectCardIndex);
		SetDefaultInfo ();
    }
	/// <summary>
	/// Fills only localized captions that do not depend on the hero.
	/// </summary>
	void SetDefaultInfo()
	{
		DetailTop = transform.FindChild ("DetailTop");
		Transform TipBg = DetailTop.FindChild ("TipBg");

		TipBg.FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get ("Text_Tip");
		TipBg.FindChild ("Label1").GetComponent<UILabel> ().text = LangData.Get ("Text_94");
		DetailTop.FindChild ("notice").GetComponent<UILabel> ().text = LangData.Get ("Text_95");
		DetailTop.FindChild ("price").GetComponent<UILabel> ().text=LangData.Get("Text_77");

		transform.FindChild ("EvolutionBtn").FindChild ("Label").GetComponent<UILabel> ().text = LangData.Get("Text_96");

	}

	/// <summary>
	/// Draws everything from the stored hero and its mob template. If either lookup fails, it
	/// returns before touching any widget.
	/// </summary>
	public void SettCardInfo(int MobAccountID)
    {
        UserManager.HeroInfo hInfo = SingletonMono<Managers>.I.UserInfo.GetHero(MobAccountID);
        if (hInfo == null)
        {
            return;
        }
        MobData.MobInfo? mInfo = MobData.I.GetMobInfo(hInfo.MobIndex);
        if (mInfo == null)
        {
            return;
        }

		DetailTop = transform.FindChild("DetailTop");
		DetailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_92");

		UILabel uilName = DetailTop.FindChild("Name").GetComponent<UILabel>();
		uilName.text =  LangData.Get("Text_Level")+ hInfo.MobLevel + " " + LangData.Get(mInfo.Value.Name);

		Transform MainTr = DetailTop.FindChild("UICardItem").FindChild("main");
		MainTr.FindChild("Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.UITexture,"Mon"+mInfo.Value.Icon);
		MainTr.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(hInfo.eProperty);
		MainTr.FindChild("Level").FindChild("Label").GetComponent<UILabel>().text = "LV."+ hInfo.MobLevel.ToString();
		// Both the Max marker and the red level text appear once the level reaches
		// EtcData.MonsterBasicMAXLevel or higher.
		MainTr.FindChild("Max").gameObject.SetActive(hInfo.MobLevel >= EtcData.MonsterBasicMAXLevel);
		if (hInfo.MobLevel >= EtcData.MonsterBasicMAXLevel) {
						MainTr.FindChild ("Level").FindChild ("Label").GetComponent<UILabel> ().color = Color.red;		
				}

		Transform StarsTr = MainTr.FindChild ("Stars");
		// There are seven star slots named "0" to "6". For Rating 3, stars 0, 1 and 2 are shown
		// and 3 to 6 are hidden.
		for (int i=0;i<7;i++)
		{
			if (i < hInfo.Rating) {
							StarsTr.FindChild (i.ToString ()).gameObject.SetActive (true);
					} else {
							StarsTr.FindChild (i.ToString ()).gameObject.SetActive (false);
					}
		}


		// The cost shown is for reaching the next rating, looked up by Rating + 1 and the mob's
		// property.
		TrainingEvolutionData.EvolutionConfigInfo? evoInfo = TrainingEvolutionData.I.GetEvolutionConfigInfo (hInfo.Rating + 1, mInfo.Value.eProperty);
		DetailTop.FindChild ("Label2").GetComponent<UILabel> ().text = evoInfo.Value.Cost.ToString ();
			
			int curitemcnt = 0;		
			UISprite itemSprite=DetailTop.FindChild ("j").GetComponent<UISprite>();		
			// Maps the required material type to the player's stock and its icon sprite. If the
			// type matches no case, the count stays 0 and the sprite keeps its previous name.
			switch (evoInfo.Value.Material1_Type) 
			{
			//전용 진화 재료								//전용 랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleG: curitemcnt=SingletonMono<Managers>.I.UserInfo.EvolutionStoneGreen;itemSprite.spriteName = "Up_stone_01"; break;		//녹색 랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleR:	curitemcnt=SingletonMono<Managers>.I.UserInfo.EvolutionStoneRed;itemSprite.spriteName = "Up_stone_03"; break;	//빨간색 랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleGray:	curitemcnt=SingletonMono<Managers>.I.UserInfo.EvolutionStoneGray;itemSprite.spriteName = "Up_stone_02"; break;		//랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleB: curitemcnt=SingletonMono<Managers>.I.UserInfo.EvolutionStoneBlue;itemSprite.spriteName = "Up_stone"; break;		//파란색 랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleO: curitemcnt=SingletonMono<Managers>.I.UserInfo.EvolutionStoneOrange;itemSprite.spriteName = "Up_stone_04"; break;		//오란색 랭크 업 재료
			}
			
			// Shown as owned/required; for example, 3 owned and 5 needed reads "3/5".
			DetailTop.FindChild ("Labelj").GetComponent<UILabel> ().text=curitemcnt.ToString()+"/"+evoInfo.Value.Material1_Quantity;

		info0 = DetailTop.FindChild ("bgLeft");
		info0.FindChild ("StatLabel").GetComponent<UILabel> ().text = LangData.Get ("Text_98");
		info0.FindChild ("Label0").GetComponent<UILabel> ().text = LangData.Get ("Text_99");
		info0.FindChild ("Label1").GetComponent<UILabel> ().text = LangData.Get ("Text_100");
		info0.FindChild ("Label2").GetComponent<UILabel> ().text = LangData.Get ("Text_101");
		info0.FindChild ("Label3").GetComponent<UILabel> ().text = LangData.Get ("Text_408");
		info0.FindChild ("Label4").GetComponent<UILabel> ().text = LangData.Get ("Text_103");

		int hp = 0;
		int atk = 0;
		int def = 0;
		float cp = 0f;
		float cd = 0f;
		int leaderDeckIndex = CFunc.GetUICM ().SelectDeck;
		// A value above -1 means the hero sits in a team of the currently selected deck, which
		// unlocks the leader, master and party bonuses below.
		int myTeamIndex = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber (leaderDeckIndex, hInfo.MobAccountID);
		List<int> passiveMasterList = new List<int> ();
		// In a team, the bonus list gathers the team leader's leader skill, the selected master's
		// buffs and the party passives. Otherwise the -1, -1 indices and an empty list are passed.
		if (myTeamIndex > -1) {
						UserManager.HeroInfo myLeader = SingletonMono<Managers>.I.UserInfo.GetLeaderHero (leaderDeckIndex,myTeamIndex);
						MasterData.MasterInfo? myMaster = MasterData.I.GetMasterInfo (SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);
						List<int> passiveList = PartyData.I.GetPassiveListInParty (leaderDeckIndex,myTeamIndex, true);
						passiveMasterList.Add (myLeader.LeaderSkillIndex);
						passiveMasterList.AddRange (myMaster.Value.Buffs);
						passiveMasterList.AddRange (passiveList);
						// These bonus values are computed once and added to both the current stats
						// and the evolved stats, so both panels include the same passive buffs.
						hp = (int)CFunc.GetAddValuePassiveBuff (leaderDeckIndex,myTeamIndex, hInfo, EUtil.AttributeType.Hp, passiveMasterList, true);
						atk = (int)CFunc.GetAddValuePassiveBuff (leaderDeckIndex,myTeamIndex, hInfo, EUtil.AttributeType.Attack, passiveMasterList, true);
						def = (int)CFunc.GetAddValuePassiveBuff (leaderDeckIndex,myTeamIndex, hInfo, EUtil.AttributeType.Defense, passiveMasterList, true);
						cp = CFunc.GetAddValuePassiveBuff (leaderDeckIndex,myTeamIndex, hInfo, EUtil.AttributeType.CriticalPercent, passiveMasterList, true);
						cd = CFunc.GetAddValuePassiveBuff (leaderDeckIndex,myTeamIndex, hInfo, EUtil.AttributeType.CriticalDamage, passiveMasterList, true);
				} else {
						hp = (int)CFunc.GetAddValuePassiveBuff (-1,-1, hInfo, EUtil.AttributeType.Hp, passiveMasterList, true);
						atk = (int)CFunc.GetAddValuePassiveBuff (-1,-1, hInfo, EUtil.AttributeType.Attack, passiveMasterList, true);
						def = (int)CFunc.GetAddValuePassiveBuff (-1,-1, hInfo, EUtil.AttributeType.Defense, passiveMasterList, true);
						cp = CFunc.GetAddValuePassiveBuff (-1,-1, hInfo, EUtil.AttributeType.CriticalPercent, passiveMasterList, true);
						cd = CFunc.GetAddValuePassiveBuff (-1,-1, hInfo, EUtil.AttributeType.CriticalDamage, passiveMasterList, true);
				}

		passiveMasterList.AddRange (hInfo.PassvieSkillIndexs);




		List<Item> items = SingletonMono<Managers>.I.UserInfo.Inventory;
		// Current stat = base + equipped item bonus + passive bonus; for example, Hp 1000, items
		// 200 and passive 50 show 1250.
		int ohp =  hInfo.Hp + (int)CFunc.GetAddValueFromHeroItem(hInfo,EUtil.ItemAbility.HP, items) + hp;
		int oatk =  hInfo.Attack+ (int)CFunc.GetAddValueFromHeroItem(hInfo,EUtil.ItemAbility.Attack, items) + atk;
		int odef =  hInfo.Defense+ (int)CFunc.GetAddValueFromHeroItem(hInfo,EUtil.ItemAbility.Defence, items) + def;
		float ocp =  hInfo.CriticalPercent+ CFunc.GetAddValueFromHeroItem(hInfo,EUtil.ItemAbility.CriPercent, items)+cp;
		float ocd =  hInfo.CriticalDamage+ CFunc.GetAddValueFromHeroItem(hInfo,EUtil.ItemAbility.CriDamage, items)+cd;
		
		Transform tr = transform.FindChild ("Stat");
		info0.FindChild ("Value0").GetComponent<UILabel> ().text =ohp.ToString();
		info0.FindChild ("Value1").GetComponent<UILabel> ().text =oatk.ToString();
		info0.FindChild ("Value2").GetComponent<UILabel> ().text =odef.ToString();
		// This slot shows the hero's cost, not a derived stat. Value4 shows critical damage with a
		// percent sign.
		info0.FindChild ("Value3").GetComponent<UILabel> ().text = hInfo.Cost.ToString();
		info0.FindChild ("Value4").GetComponent<UILabel> ().text = ocd.ToString()+"%";

		info1=DetailTop.FindChild ("bgRight");
		info1.FindChild ("StatLabel").GetComponent<UILabel> ().text = LangData.Get ("Text_104");
		info1.FindChild ("Label0").GetComponent<UILabel> ().text = LangData.Get ("Text_99");
		info1.FindChild ("Label1").GetComponent<UILabel> ().text = LangData.Get ("Text_100");
		info1.FindChild ("Label2").GetComponent<UILabel> ().text = LangData.Get ("Text_101");
		info1.FindChild ("Label3").GetComponent<UILabel> ().text = LangData.Get ("Text_408");
		info1.FindChild ("Label4").GetComponent<UILabel> ().text = LangData.Get ("Text_103");
		// If the evolved form has no mob data, the method returns here, and the right-hand values
		// keep whatever they showed before.
		MobData.MobInfo? ev = MobData.I.GetMobInfo (mInfo.Value.EvolutionMobIndex);
		if (ev == null) {
			return;		
		}
		// Evolved stats use the target mob's base values plus the same passive bonuses, without
		// item bonuses.
		ohp = ev.Value.Hp + hp;
		oatk = ev.Value.Attack+ atk;
		odef = ev.Value.Defense+ def;
		ocp = ev.Value.CriticalPercent+cp;
		ocd = ev.Value.CriticalDamage+cd;
		info1.FindChild ("Value0").GetComponent<UILabel> ().text =ohp.ToString();
		info1.FindChild ("Value1").GetComponent<UILabel> ().text =oatk.ToString();
		info1.FindChild ("Value2").GetComponent<UILabel> ().text =odef.ToString();
		info1.FindChild ("Value3").GetComponent<UILabel> ().text = ev.Value.Cost.ToString();
		info1.FindChild ("Value4").GetComponent<UILabel> ().text = ocd.ToString()+"%";

	}

	/// <summary>
	/// Checks run in a fixed order: gold first, then material, then whether the hero is equipped.
	/// Each failing check returns after at most one popup. The checks use the UI manager's
	/// SelectInfo, not nSelectCardIndex.
	/// </summary>
	public void OnBtnEvolution()
	{

		if (firstBtnClick == true) {
			return;		
		}

		TrainingEvolutionData.EvolutionConfigInfo? evoInfo = TrainingEvolutionData.I.GetEvolutionConfigInfo (CFunc.GetUICM().SelectInfo.Rating + 1, CFunc.GetUICM().SelectInfo.eProperty);

		//골드 검사
		if (evoInfo.Value.Cost > SingletonMono<Managers>.I.UserInfo.Gold) {
			// Only players at level 4 or above get the offer to open the shop; lower levels simply
			// return with no message.
			if (SingletonMono<Managers>.I.UserInfo.UserLevel >= 4) {
				PopupManager.P.ShowPopup (EUtil.PopType.YesNo,
				                          EUtil.PopupID.NoneGold,
				                          LangData.Get ("Text_Gold"),
				                          LangData.Get ("Text_1173"),
				                          (bool result) => {
					if (result){
						// The tab is set before the shop command so the shop opens on the Charge
						// tab.
						CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge; 
										   		   CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop,EUtil.MainUIMode.TopMenu);	
					}
					else {
						return;		
					}
				}, string.Empty, string.Empty, string.Empty);
								return;		
	
						} else {
								return;		
						}
				}

				int curitemcnt = 0;

				switch (evoInfo.Value.Material1_Type) {
			//전용 진화 재료								//전용 랭크 업 재료
			case (int)UpgradeData.EUpgradeItem.CircleG:		//녹색 랭크 업 재료
				curitemcnt = SingletonMono<Managers>.I.UserInfo.EvolutionStoneGreen;
				break;
			case (int)UpgradeData.EUpgradeItem.CircleR:	//빨간색 랭크 업 재료
				curitemcnt = SingletonMono<Managers>.I.UserInfo.EvolutionStoneRed;
				break;
			case (int)UpgradeData.EUpgradeItem.CircleGray:		//랭크 업 재료
				curitemcnt = SingletonMono<Managers>.I.UserInfo.EvolutionStoneGray;
				break;
			case (int)UpgradeData.EUpgradeItem.CircleB: 	//파란색 랭크 업 재료
				curitemcnt = SingletonMono<Managers>.I.UserInfo.EvolutionStoneBlue;
				break;
			case (int)UpgradeData.EUpgradeItem.CircleO: 	//오란색 랭크 업 재료
				curitemcnt = SingletonMono < Managers>.I.UserInfo.EvolutionStoneOrange;
				break;
				}
				
				// The popup here reuses the NoneGold ID, and its callback does nothing whichever
				// button is pressed.
				if (evoInfo.Value.Material1_Quantity > curitemcnt) {
				
					PopupManager.P.ShowPopup (EUtil.PopType.Decide,
					                          EUtil.PopupID.NoneGold,
					                          LangData.Get ("Text_569"),
					                          LangData.Get ("Text_1209"),
					                          (bool result) => {
							if (result) {
						
								return;		
						} else {
								return;
						}
				}, string.Empty, string.Empty, string.Empty);

				
								return;		
						} else {
								// An equipped hero needs a Yes on the confirmation popup before
								// the evolution popup opens; an unequipped hero goes straight to
								// it.
								bool exist_equip_Hero = SingletonMono<Managers>.I.UserInfo.CheckSlotExistMob (CFunc.GetUICM ().SelectInfo.MobAccountID);
								if (exist_equip_Hero == true) {
										PopupManager.P.ShowPopup (EUtil.PopType.YesNo,
			                        	 	EUtil.PopupID.SlotReset, 
			                        		LangData.Get ("Text_82"), LangData.Get ("Text_86"), 
			                            	(bool result) => {
												if (result) {
														// The hero is fetched again by account ID inside the
														// callback, so it reflects the data at the time the
														// button is pressed.
														UserManager.HeroInfo tmp_Hinfo = SingletonMono<Managers>.I.UserInfo.GetHero (CFunc.GetUICM ().SelectInfo.MobAccountID);
														UIPopupInfo2.SetActive (true, UICardList.SlotState.Evolution, tmp_Hinfo, false);
							
						
					} else
						return;
				}, string.Empty, string.Empty, string.Empty);
					return;
				}else
				{
						UserManager.HeroInfo tmp_Hinfo = SingletonMono<Managers>.I.UserInfo.GetHero (CFunc.GetUICM ().SelectInfo.MobAccountID);
						UIPopupInfo2.SetActive (true, UICardList.SlotState.Evolution, tmp_Hinfo, false);
				}
		}
	}

	/// <summary>
	/// Replacing SelectInfo before BackMenu means the previous menu shows the evolved hero.
	/// </summary>
	public void EvolutionResult(UserManager.HeroInfo hInfo)
    {
		CFunc.GetUICM().SelectInfo = hInfo;  
		CFunc.GetUICM().BackMenu();
		firstBtnClick = false;  
	}

    void Update()
    {
    }
	#region other
    /// <summary>
    /// Reports false when no panel exists, without creating one.
    /// </summary>
    public static bool GetActive()
    {
        if (s_inst == null)
        {
            return false;
        }
        return s_inst.gameObject.activeSelf;
    }
    /// <summary>
    /// Showing goes through Inst, which only creates a panel when none exists and does not
    /// reactivate an existing inactive one. Hiding destroys the object, so the next show builds a
    /// fresh panel.
    /// </summary>
    public static void SetActive(bool bActive)
    {
        UICardEvolution tmp_inst = null;
        if (bActive)
        {
            tmp_inst = Inst;
        }
        else
        {
            tmp_inst = s_inst;
            if (tmp_inst)
            {
                if (tmp_inst.gameObject.activeSelf)
                {
                    // Deactivating first hides the panel in the current frame, because Destroy
                    // only takes effect at the end of the frame.
                    tmp_inst.gameObject.SetActive(false);
                }
                Destroy(tmp_inst.gameObject);
            
            }
        }
    }
    	#endregion
}
