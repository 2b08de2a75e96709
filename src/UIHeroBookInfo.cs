/*
 * Shows one hero's card in a hero book: its names, stats, skills, type icons, the state of its
 * action buttons and a tinted 3D model whose size a slider controls. A single live instance is
 * kept in s_inst, which OnEnable sets and OnDisable clears, and SetActive creates or destroys it.
 * Start fills the fixed localized labels, then SetCardInfo reads the mob selected through
 * SetActive and builds everything else, including the model held in pHero. OnBtnClick routes every
 * button by its GameObject name, using the pMobInfo cached by SetCardInfo, and OnScaleValue
 * rescales that model from the slider.
 */
using UnityEngine;
using System;
using EUtil;

public class UIHeroBookInfo : MonoBehaviour 
{	
	enum ValueType
	{
		None =-1,
		Attack = 0,
		Defense,
		Hp,
		CriticalPercent,
		CriticalDamage,
		CriticalResist,
		Avoid,
		Accuracy,
	}
	
	public UIButton[] activeSkills;
	public UIScrollBar ScaleBar;
    public UILabel activeLabel;

	/// <summary>
	/// Mob table index to display; set by SetActive before Start runs, so SetCardInfo reads the
	/// chosen value instead of this -1 default.
	/// </summary>
	int SelectMobIndex = -1;
	int nTeamNumber = -1;
	/// <summary>
	/// Model built by SetCardInfo; it is destroyed before each rebuild and in OnDisable, so at most
	/// one copy exists per panel.
	/// </summary>
	GameObject pHero;
	
	/// <summary>
	/// Tint for heroes whose hero book check passes, about 0.59 on each channel, while BlackColor,
	/// about 0.05, nearly blacks out the rest.
	/// </summary>
	Color OriginColor = new Color(150.0f/255, 150.0f/255, 150.0f/255);
	Color BlackColor = new Color(12.0f/255, 12.0f/255, 12.0f/255);
	/// <summary>
	/// Body scale captured after the model is built; OnScaleValue adds its offset to this, so
	/// scaling never compounds over repeated slider moves.
	/// </summary>
	Vector3 vOriginScale = Vector3.one;
	Vector3 vScale = Vector3.one;
	
	/// <summary>
	/// Cached by SetCardInfo for OnBtnClick; it stays default if the mob lookup failed.
	/// </summary>
	MobData.MobInfo pMobInfo;
	
	static UIHeroBookInfo s_inst = null;

    /// <summary>
    /// Lazily creates the panel from the Resources prefab and returns s_inst. The returned value
    /// relies on OnEnable running during Instantiate, which Unity does when the prefab is saved
    /// active; otherwise this returns null.
    /// </summary>
    static UIHeroBookInfo Inst
    {
        get
        {
            if( s_inst == null )
            {
				GameObject go = (GameObject)Instantiate( Resources.Load( "UI/UIHeroBookInfo", typeof( GameObject ) ),
													Vector3.zero, Quaternion.identity );
				go.name = "UIHeroBookInfo";
				
				// Attaches under the UI root first, and only then resets the local position and
				// scale, so those values are relative to the new parent.
				CFunc.UIChildAttach(go);
				go.gameObject.transform.localPosition = Vector3.zero;
				go.gameObject.transform.localScale = Vector3.one;
            }
            return s_inst;
        }
    }

    public static UIHeroBookInfo GetInst()
    {
        return s_inst;
    }
	
	void OnEnable()
	{
		s_inst = this;
	}
	
	/// <summary>
	/// Runs both when SetActive(false) deactivates the panel and when the object is destroyed. It
	/// removes the model, hides any open description popup and clears s_inst, so the next Inst call
	/// builds a fresh panel.
	/// </summary>
	void OnDisable()
	{
		if(pHero)
		{
			DestroyImmediate(pHero);
		}
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		
        s_inst = null;
		// Releases assets no longer referenced now that the model is gone.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Reports whether the panel exists and is active on its own, ignoring whether its parents are
	/// active.
	/// </summary>
	public static bool GetActive()
    {
        if (s_inst == null)
            return false;

        return s_inst.gameObject.activeSelf;
    }
	
	/// <summary>
	/// With true, reuses or creates the panel and stores the index. Start runs only once per
	/// instance, so calling this again on a live panel changes the index without redrawing the
	/// card. With false, the panel is deactivated first so that OnDisable clears s_inst at once,
	/// because Destroy only takes effect at the end of the frame.
	/// </summary>
	public static void SetActive(bool bActive, int SelectMobIndex)
	{
		UIHeroBookInfo pInst = null;
		if (bActive) 
		{
			pInst = Inst;
			pInst.SelectMobIndex = SelectMobIndex;
		} 
		else 
		{
			pInst = s_inst;
			if (pInst) 
			{
				if (pInst.gameObject.activeSelf) 
				{
					pInst.gameObject.SetActive(false);				
				}
				Destroy(pInst.gameObject);
			}
		}		
	}
	
	// Use this for initialization
	void Start () 
	{
		// The labels are filled before the card data, and both steps wait for Start, after
		// SetActive has stored SelectMobIndex.
		InitString();
		SetCardInfo();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Sets the fixed localized captions. Every child path must exist in the prefab: FindChild
	/// returns null for a missing child, and the chained GetComponent call then throws.
	/// </summary>
	void InitString()
	{
		{
			Transform TopName = transform.FindChild("DetailTop");
			TopName.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_105");
		}
		
		{
			Transform Name = transform.FindChild("Stat");
			Name.FindChild("StatLabelOrigin").GetComponent<UILabel>().text = LangData.Get("Text_415");			
			Name.FindChild("StatLabelMax").GetComponent<UILabel>().text = LangData.Get("Text_416");
			
			
			Name.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_99");
			Name.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_100");
			Name.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_101");			
			Name.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_102");
			Name.FindChild("Label4").GetComponent<UILabel>().text = LangData.Get("Text_103");
			Name.FindChild("Label5").GetComponent<UILabel>().text = LangData.Get("Text_167");
			Name.FindChild("Label6").GetComponent<UILabel>().text = LangData.Get("Text_168");			
			Name.FindChild("Label7").GetComponent<UILabel>().text = LangData.Get("Text_169");
			
			// The second stat column reuses the same eight captions as the first.
			Name.FindChild("Label00").GetComponent<UILabel>().text = LangData.Get("Text_99");
			Name.FindChild("Label11").GetComponent<UILabel>().text = LangData.Get("Text_100");
			Name.FindChild("Label22").GetComponent<UILabel>().text = LangData.Get("Text_101");			
			Name.FindChild("Label33").GetComponent<UILabel>().text = LangData.Get("Text_102");
			Name.FindChild("Label44").GetComponent<UILabel>().text = LangData.Get("Text_103");
			Name.FindChild("Label55").GetComponent<UILabel>().text = LangData.Get("Text_167");
			Name.FindChild("Label66").GetComponent<UILabel>().text = LangData.Get("Text_168");			
			Name.FindChild("Label77").GetComponent<UILabel>().text = LangData.Get("Text_169");
		}
		
		{
			Transform Name = transform.FindChild("Cost");
			Name.FindChild("CostLabel").GetComponent<UILabel>().text = LangData.Get("Text_408");
		}
        activeLabel.text = LangData.Get("Text_106");
	}
	
	/// <summary>
	/// Fills the whole card from the mob table. When the lookup has no value it returns at once,
	/// which leaves the prefab defaults in place and builds no model.
	/// </summary>
	void SetCardInfo()
	{
		// Closes any description popup that is still open for the previously shown card.
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		
		System.Nullable<MobData.MobInfo> pMob = MobData.I.GetMobInfo(SelectMobIndex);
		if(pMob.HasValue == false)
		{
			return;
		}

		pMobInfo = (MobData.MobInfo)pMob;
		
		if(pHero)
		{
			DestroyImmediate(pHero);
		}
		
		Transform pBottomBtn = transform.FindChild("BottomBtn");
		
		// The get button depends on the hero's rating. At rating 5 or more with a production
		// entry, the label shows owned versus required pieces: with 30 owned and 50 required it
		// reads "(30/50)" in gray and the button is disabled, while at 50 or more it turns green
		// and enabled. In every other case only the label text changes, and the button keeps
		// whatever enabled state it had.
		if( pMobInfo.Rating >= 5 )
		{			
			System.Nullable<TrainingProductionData.TrainingProductionInfo> pTrainingInfo =
				TrainingProductionData.I.GetTrainingProductionInfo(pMobInfo.Index);
			int nHaveValue = 0;
			if(pTrainingInfo.HasValue)
			{
				UserManager pUser = Managers.I.UserInfo;
				nHaveValue = pUser.GetBookHeroPieceCnt(((TrainingProductionData.TrainingProductionInfo)pTrainingInfo).MobIndex);		
				
				if(nHaveValue >= ((TrainingProductionData.TrainingProductionInfo)pTrainingInfo).RequirValues)
				{
					pBottomBtn.FindChild("GetBtn").GetComponent<UIButton>().isEnabled = true;
					pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().text = 
						LangData.Get("Text_419")+" ("+
						nHaveValue.ToString()+"/"+
						((TrainingProductionData.TrainingProductionInfo)pTrainingInfo).RequirValues.ToString()+")";
					pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().color = Color.green;
				}
				else 
				{
					pBottomBtn.FindChild("GetBtn").GetComponent<UIButton>().isEnabled = false;
					pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().text = 
						LangData.Get("Text_419")+" ("+
						nHaveValue.ToString()+"/"+
						((TrainingProductionData.TrainingProductionInfo)pTrainingInfo).RequirValues.ToString()+")";
					pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().color = Color.gray;
				}
			}			
			else 
			{
				pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_409");
			}
			
		}
		else 
		{
			pBottomBtn.FindChild("GetBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_409");
		}
		
		Transform CostTrans = transform.FindChild("Cost");
		CostTrans.FindChild("CostValue").GetComponent<UILabel>().text = pMobInfo.Cost.ToString();
		
		pBottomBtn.FindChild("TeamBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_392");
		// A hero at rating 5 gets its own caption on the next rating button; every other rating
		// shares Text_421.
		if(pMobInfo.Rating != 5)
		{
			pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_421");
		}
		else 
		{
			pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1016");
		}
		
		// The out value is not read here; only whether an evolution entry exists matters.
		int nTableAddress = 0;
		System.Nullable<TrainingEvolutionData.EvolutionInfo> pEvolution =
			TrainingEvolutionData.I.GetEvolutionInfo(SelectMobIndex, out nTableAddress);
		// Below rating 5 an evolution entry enables the button; at rating 5 it is always enabled;
		// at 6 or more the button is hidden outright when no evolution entry exists.
		if(pMobInfo.Rating < 5)
		{
				if(pEvolution.HasValue)
				{
					pBottomBtn.FindChild("NextRatingBtn").GetComponent<UIButton>().isEnabled = true;
					pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().color = Color.white;
				}
				else 
				{
					pBottomBtn.FindChild("NextRatingBtn").GetComponent<UIButton>().isEnabled = false;
					pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().color = Color.gray;
				}
		}
		else if(pMobInfo.Rating == 5)
		{			
			pBottomBtn.FindChild("NextRatingBtn").GetComponent<UIButton>().isEnabled = true;
			pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().color = Color.white;
		}
		else if(pMobInfo.Rating >= 6)
		{
			if(pEvolution.HasValue)
			{
					pBottomBtn.FindChild("NextRatingBtn").gameObject.SetActive(true);
					pBottomBtn.FindChild("NextRatingBtn").FindChild("Label").GetComponent<UILabel>().color = Color.white;
			}
			else 
			{
				pBottomBtn.FindChild("NextRatingBtn").gameObject.SetActive(false);
			}
		}
		
		Transform CardInfo = transform.FindChild("CardInfo");
		
		System.Nullable<BuffData.BuffInfo> pBuffInfo = BuffData.I.GetBuffInfo(pMobInfo.LeaderSkillIndex);
		if(pBuffInfo.HasValue)
		{
			BuffData.BuffInfo bi = (BuffData.BuffInfo)pBuffInfo;
			string LeaderDesc = LangData.GetBuff(bi.Desc);
			
			// The prefix caption and the buff description are joined with a single space.
			LeaderDesc = string.Format("{0} {1}", LangData.Get("Text_117"), LeaderDesc);
			
			transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LeaderDesc);
		}
		else 
		{
			transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
		}
		
		// Only the first passive skill is described; an empty array clears pBuffInfo so that the
		// fallback text is shown.
		if(pMobInfo.PassiveSkillIndexs.Length > 0)
		{
			pBuffInfo = BuffData.I.GetBuffInfo(pMobInfo.PassiveSkillIndexs[0]);
		}
		else 
		{
			pBuffInfo = null;
		}
		
		if(pBuffInfo.HasValue)
		{
			BuffData.BuffInfo bi = (BuffData.BuffInfo)pBuffInfo;
			string PassiveDesc = LangData.GetBuff(bi.Desc);
			
			PassiveDesc = string.Format("{0} {1}", LangData.Get("Text_800"), PassiveDesc);
			transform.FindChild("PassiveDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(PassiveDesc);
		}
		else 
		{
			transform.FindChild("PassiveDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_801"));
		}
		
		
		string cardName = LangData.Get(pMobInfo.Name);
		CardInfo.FindChild("Name").GetComponent<UILabel>().text = cardName;
		
		string StarTexture = CFunc.GetRatingTexture(pMobInfo.Rating);
		CardInfo.FindChild("star").GetComponent<UISprite>().spriteName = StarTexture;
		CardInfo.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
		
		// Skill slot 0 pairs SkillIndex0 with SkillIcon1. When either value is -1 the whole button
		// is hidden, not just its icon.
		if((((MobData.MobInfo)pMob).SkillIndex0 > -1) && ((MobData.MobInfo)pMob).SkillIcon1 > -1)
		{
			Transform IconTrans = activeSkills[0].gameObject.transform.FindChild("icon");
			IconTrans.gameObject.SetActive(true);
			Texture texMob = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.SkillIconTex, ((MobData.MobInfo)pMob).SkillIcon1.ToString());
			// When the texture is missing, the event is logged and the icon keeps the texture the
			// prefab already had.
			if(texMob)
			{
				IconTrans.GetComponent<UITexture>().mainTexture = texMob;
			}
			else 
			{
				Debug.Log("Image/Skill/"+((MobData.MobInfo)pMob).SkillIcon1.ToString()+" not exist");
			}			
		}
		else 
		{
			activeSkills[0].gameObject.SetActive(false);
		}
		
		// Slot 1 follows the same rules and pairs SkillIndex1 with SkillIcon2.
		if((((MobData.MobInfo)pMob).SkillIndex1 > -1) && ((MobData.MobInfo)pMob).SkillIcon2 > -1)
		{
			Transform IconTrans = activeSkills[1].gameObject.transform.FindChild("icon");
			IconTrans.gameObject.SetActive(true);
			Texture texMob = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.SkillIconTex, ((MobData.MobInfo)pMob).SkillIcon2.ToString());
			if(texMob)
			{
				IconTrans.GetComponent<UITexture>().mainTexture = texMob;
			}
			else 
			{
				Debug.Log("Image/Skill/"+((MobData.MobInfo)pMob).SkillIcon2.ToString()+" not exist");
			}			
		}
		else 
		{
			activeSkills[1].gameObject.SetActive(false);
		}
		
		// Each helper returns an empty string for an enum value it does not list, which leaves a
		// blank label or an empty sprite name.
		Transform Attribute = transform.FindChild("TopAttribute");
		Attribute.FindChild("Sub").FindChild("Label").GetComponent<UILabel>().text = GetUIMobSubText(pMobInfo.eSubType);
		Attribute.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobSubTexture(pMobInfo.eSubType);
		Attribute.FindChild("Main").FindChild("Label").GetComponent<UILabel>().text = GetUIMobMainText(pMobInfo.eMainType);
		Attribute.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobMainTexture(pMobInfo.eMainType);
		Attribute.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>().text = GetUIMobAttrText(pMobInfo.eProperty);
		Attribute.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>().spriteName = GetUIMobAttrTexture(pMobInfo.eProperty);
		
		int nHpValue = pMobInfo.Hp;
		int nAttackValue = pMobInfo.Attack;
		int nDefenseValue = pMobInfo.Defense;
		float fCriticalPercentValue = pMobInfo.CriticalPercent;
		float fCriticalDamageValue = pMobInfo.CriticalDamage;
		float fCriticalResist = pMobInfo.CriticalResist;
		float fAvoidValue = pMobInfo.Avoid;
		float fAccuracyValue = pMobInfo.Accuracy;
		
		// The double-digit value labels show the base table row; the single-digit ones show the
		// row returned by the second lookup below.
		Transform Stat = transform.FindChild("Stat");
		Stat.FindChild("Value00").GetComponent<UILabel>().text = nHpValue.ToString();
		Stat.FindChild("Value11").GetComponent<UILabel>().text = nAttackValue.ToString();
		Stat.FindChild("Value22").GetComponent<UILabel>().text = nDefenseValue.ToString();
		Stat.FindChild("Value33").GetComponent<UILabel>().text = fCriticalPercentValue.ToString()+"%";
		Stat.FindChild("Value44").GetComponent<UILabel>().text = fCriticalDamageValue.ToString()+"%";		
		Stat.FindChild("Value55").GetComponent<UILabel>().text = fCriticalResist.ToString()+"%";
		Stat.FindChild("Value66").GetComponent<UILabel>().text = fAvoidValue.ToString()+"%";
		Stat.FindChild("Value77").GetComponent<UILabel>().text = fAccuracyValue.ToString()+"%";
		
		{
			// The cast from the nullable throws InvalidOperationException when this lookup has no
			// value, even though the base lookup passed.
			MobData.MobInfo pAddValue = (MobData.MobInfo)MobData.I.GetMobInfo(SelectMobIndex, 20);
			
			Stat.FindChild("Value0").GetComponent<UILabel>().text = pAddValue.Hp.ToString();
			Stat.FindChild("Value1").GetComponent<UILabel>().text = pAddValue.Attack.ToString();
			Stat.FindChild("Value2").GetComponent<UILabel>().text = pAddValue.Defense.ToString();
			Stat.FindChild("Value3").GetComponent<UILabel>().text = pAddValue.CriticalPercent.ToString()+"%";
			Stat.FindChild("Value4").GetComponent<UILabel>().text = pAddValue.CriticalDamage.ToString()+"%";
			Stat.FindChild("Value5").GetComponent<UILabel>().text = pAddValue.CriticalResist.ToString()+"%";
			Stat.FindChild("Value6").GetComponent<UILabel>().text = fAvoidValue.ToString()+"%";
			Stat.FindChild("Value7").GetComponent<UILabel>().text = fAccuracyValue.ToString()+"%";
			
		}
		
		// Creating model		
		pHero = Managers.I.Mob.CreateHUDHero(pMobInfo.Index);
		
		Transform capsule = CFunc.GetUI3DPoint();
		// The mount point is lowered by 1.4 and raised by the hero's UIHeight: with a UIHeight of
		// 0.3, y becomes -1.1, at a depth of -4.
		capsule.transform.localPosition = new Vector3(0, -1.4f + pMobInfo.UIHeight, -4);

		pHero.transform.parent = capsule;
		pHero.transform.localPosition = Vector3.zero;
		pHero.GetComponent<CapsuleCollider>().radius = 2.0f;
		pHero.GetComponent<CapsuleCollider>().height = 6.0f;
		pHero.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		// The scale is read from resourceBody, not from the root that was just reset to one,
		// because OnScaleValue scales resourceBody.
		vOriginScale = pHero.GetComponent<Body>().resourceBody.transform.localScale;
		
		// Heroes that pass the hero book check get the gray tint and the others get the near-black
		// one. Both skinned and static meshes are tinted so that every part of the model matches.
		if(Managers.I.UserInfo.IsGetHeroBookValue(pMobInfo.Index, HeroBookCheckType.Index))
		{
			SkinnedMeshRenderer[] MeshArr = pHero.GetComponent<Body>().resourceBody.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var Value in MeshArr)
			{
				// Setting material gives each renderer its own copy, so the tint applies to
				// this model only.
				Value.material.color = OriginColor;
			}
			
			MeshRenderer[] StatMeshArr = pHero.GetComponent<Body>().resourceBody.GetComponentsInChildren<MeshRenderer>();
			foreach(var Value in StatMeshArr)
			{
				Value.material.color = OriginColor;
			}
		}
		else 
		{
			SkinnedMeshRenderer[] MeshArr = pHero.GetComponent<Body>().resourceBody.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(var Value in MeshArr)
			{
				Value.material.color = BlackColor;
			}
			
			MeshRenderer[] StatMeshArr = pHero.GetComponent<Body>().resourceBody.GetComponentsInChildren<MeshRenderer>();
			foreach(var Value in StatMeshArr)
			{
				Value.material.color = BlackColor;
			}
		}
		
		// The midpoint maps through OnScaleValue to an offset of 0, which is the captured original
		// scale.
		ScaleBar.value = 0.5f;
	}
	/// <summary>
	/// Routes clicks by the GameObject name of UIButton.current. Each click first closes any open
	/// description popup, so only one popup is open at a time.
	/// </summary>
	public void OnBtnClick()
	{
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		
		if(UIButton.current.gameObject.name.Equals("GetBtn"))
		{
			// Below rating 5 this opens the hero book dungeon. At 6 or more it shows a notice
			// whose callback does nothing. At exactly 5 it goes to production when an entry
			// exists, and to the dungeon otherwise.
			if( pMobInfo.Rating < 5 )
			{
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBookDungeon, MainUIMode.TopMenu);
			}
			else if(pMobInfo.Rating >= 5) 
			{
				if(pMobInfo.Rating >= 6)
				{
					PopupManager.P.ShowPopup(PopType.Decide, PopupID.HeroBook, LangData.Get("Text_38"), 
						LangData.Get("Text_860"),
					delegate(bool result) 
					{						
						return;
					}
					, string.Empty, string.Empty, string.Empty);
				}
				else 
				{
					System.Nullable<TrainingProductionData.TrainingProductionInfo> pTrainingInfo =
						TrainingProductionData.I.GetTrainingProductionInfo(pMobInfo.Index);
					if(pTrainingInfo.HasValue)
					{
						// The previous screen and the hero index are stored before switching, so
						// the production screen knows where it came from and which hero to use.
						CFunc.GetUICM().BeforeUI = UIManager.UICommand.HeroBookInfo;
						CFunc.GetUICM().SelectHeroBookIndex = SelectMobIndex;
						CFunc.GetUICM().SetUICommand(UIManager.UICommand.Manufacture, MainUIMode.TopMenu);
					}
					else 
					{
						CFunc.GetUICM().SetUICommand(UIManager.UICommand.HeroBookDungeon, MainUIMode.TopMenu);
					}
				}
			}
		}
		else if(UIButton.current.gameObject.name.Equals("TeamBtn"))
		{
			UIHeroBookTeamEffectView.SetActive(true, UIHeroBookTeamEffectView.TeamEffectOpenType.CanUseEffect);
		}
		else if(UIButton.current.gameObject.name.Equals("skill0"))
		{
			if(pMobInfo.SkillIndex0 > -1)
			{
				System.Nullable<SkillData.SkillInfo> pSkill = SkillData.I.GetSkill(pMobInfo.SkillIndex0);
				if(pSkill.HasValue)
				{
					SkillData.SkillInfo si = (SkillData.SkillInfo)pSkill;
					UIDescPopup.SetActive(true, UIButton.current.gameObject, si.GetName(1), si.GetDesc(1), si.GetMpConsume(), UIDescPopup.PosDir.Right);
				}
			}
		}
		else if(UIButton.current.gameObject.name.Equals("skill1"))
		{
			if(pMobInfo.SkillIndex1 > -1)
			{
				System.Nullable<SkillData.SkillInfo> pSkill = SkillData.I.GetSkill(pMobInfo.SkillIndex1);
				if(pSkill.HasValue)
				{
					SkillData.SkillInfo si = (SkillData.SkillInfo)pSkill;
					UIDescPopup.SetActive(true, UIButton.current.gameObject, si.GetName(1), si.GetDesc(1), si.GetMpConsume(), UIDescPopup.PosDir.Right);
				}
			}
		}
		else if(UIButton.current.name.Equals("attackBtn"))
		{
			System.Nullable<SkillData.SkillInfo> pSkill = SkillData.I.GetSkill(pMobInfo.AttackIndex);
			if(pSkill.HasValue)
			{
				SkillData.SkillInfo si = (SkillData.SkillInfo)pSkill;
				UIDescPopup.SetActive(true, UIButton.current.gameObject, si.GetName(1), si.GetDesc(1), string.Empty, UIDescPopup.PosDir.Right);
			}
		}
		else if(UIButton.current.gameObject.name.Equals("NextRatingBtn"))
		{
			// Users below level 8 get a popup that shows 8 in its formatted text, and the method
			// returns before any navigation.
			if(Managers.I.UserInfo.UserLevel < 8)
			{
				PopupManager.P.ShowPopup(PopType.Decide, PopupID.Common, LangData.Get("Text_38"), 
										string.Format(LangData.Get("Text_1283"), 8),
										delegate(bool result) 
										{
											return;
										}
										, string.Empty, string.Empty, string.Empty);
				
				return;
			}
			
			// Any rating other than 5 opens the evolution screen. Rating 5 instead picks one
			// popup, in order: the special 502 entry, then a piece dungeon for the hero, then a
			// piece product, then the shop fallback.
			if(pMobInfo.Rating != 5)
			{
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.EvolutionInfo, MainUIMode.TopMenu);
			}
			else 
			{
				System.Nullable<TrainingProductionData.TrainingProductionInfo> pTraining = TrainingProductionData.I.GetTrainingProductionInfo(pMobInfo.Index);
				if(pTraining.HasValue == false)
				{
					// Without a production entry the click does nothing.
					return;
				}
				
				// The cast runs only once a production entry is known to exist for this hero.
				TrainingProductionData.TrainingProductionInfo tpi = (TrainingProductionData.TrainingProductionInfo)pTraining;
				if(tpi.MobIndex == 502)
				{
					PopupManager.P.ShowPopup(PopType.Decide, PopupID.Manufacture, LangData.Get("Text_38"), 
						LangData.Get("Text_902"),
						delegate(bool result) 
						{
							
							return;
						}
					, LangData.Get("Text_1218"), LangData.Get("Text_490"), string.Empty);
				}
				else if(PieceDungeonData.I.GetDungeonMobIndex(pTraining.Value.MobIndex).HasValue)
				{
					PopupManager.P.ShowPopup(PopType.YesNo, PopupID.Manufacture, LangData.Get("Text_38"), 
						LangData.Get("Text_802"),
					delegate(bool result) 
					{
						
						if(result)
						{
							
							CFunc.GetUICM().SetUICommand(UIManager.UICommand.PieceDungeon, MainUIMode.TopMenu);
							
						}
					}
					, LangData.Get("Text_1218"), LangData.Get("Text_490"), string.Empty);
				}
				else if(ProductData.GetPieceCheck(pTraining.Value.PieceIndex).HasValue)
				{
					PopupManager.P.ShowPopup(PopType.YesNo, PopupID.Manufacture, LangData.Get("Text_38"), 
						LangData.Get("Text_803"),
						delegate(bool result)
						{
							if(result)
							{
								// This branch sets SelectSpecialShopTab, while the fallback below
								// sets SelectShopTab, and both then open the special shop.
								CFunc.GetUICM().SelectSpecialShopTab = ShopTab.DuelCoin;
								CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, MainUIMode.TopMenu);
							}
						}
					, LangData.Get("Text_20"), LangData.Get("Text_490"), string.Empty);
				}
				else
				{
					PopupManager.P.ShowPopup(PopType.YesNo, PopupID.Manufacture, LangData.Get("Text_38"), 
						LangData.Get("Text_804"),
						delegate(bool result)
						{
							if(result)
							{
								CFunc.GetUICM().SelectShopTab = ShopTab.DuelCoin;
								CFunc.GetUICM().SetUICommand(UIManager.UICommand.SpecialShop, MainUIMode.TopMenu);
							}
						}
					, LangData.Get("Text_20"), LangData.Get("Text_490"), string.Empty);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Maps the element to its localized caption, or to an empty string for an unlisted value.
	/// </summary>
	string GetUIMobAttrText(MobProperty eProperty)
	{
		string Texture = string.Empty;
		switch(eProperty)
		{
		case MobProperty.Free:
			Texture = LangData.Get("Text_122");
			break;
		case MobProperty.Water:
			Texture = LangData.Get("Text_123");
			break;
		case MobProperty.Fire:
			Texture = LangData.Get("Text_124");
			break;
		case MobProperty.Wind:
			Texture = LangData.Get("Text_125");
			break;
		case MobProperty.Earth:
			Texture = LangData.Get("Text_126");
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Maps the element to the sprite name of its icon; its cases match GetUIMobAttrText.
	/// </summary>
	string GetUIMobAttrTexture(MobProperty eProperty)
	{
		string Texture = string.Empty;
		switch(eProperty)
		{
		case MobProperty.Free:
			Texture = "icon_Attribute_Unknow";
			break;
		case MobProperty.Water:
			Texture = "icon_Attribute_water";
			break;
		case MobProperty.Fire:
			Texture = "icon_Attribute_fire";
			break;
		case MobProperty.Wind:
			Texture = "icon_Attribute_wind";
			break;
		case MobProperty.Earth:
			Texture = "icon_Attribute_grand";
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Maps the role type to its localized caption.
	/// </summary>
	string GetUIMobMainText(MobMainType eMainType)
	{
		string Texture = string.Empty;
		switch (eMainType) 
		{
		case MobMainType.Attack:
			Texture = LangData.Get("Text_127");
			break;
		case MobMainType.Defense:
			Texture = LangData.Get("Text_128");
			break;
		case MobMainType.Multiple:
			Texture = LangData.Get("Text_129");
			break;
		case MobMainType.Support:
			Texture = LangData.Get("Text_130");
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Maps the role type to its icon sprite.
	/// </summary>
	string GetUIMobMainTexture(MobMainType eMainType)
	{
		string Texture = string.Empty;
		switch (eMainType) 
		{
		case MobMainType.Attack:
			Texture = "icon_form_ATT";
			break;
		case MobMainType.Defense:
			Texture = "icon_form_DEF";
			break;
		case MobMainType.Multiple:
			Texture = "icon_form_ALL";
			break;
		case MobMainType.Support:
			Texture = "icon_form_sur";
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Maps the tribe to its localized caption.
	/// </summary>
	string GetUIMobSubText(MobSubType eSubType)
	{
		string Texture = string.Empty;
		switch (eSubType) 
		{
		case MobSubType.Human:
			Texture = LangData.Get("Text_131");
			break;
		case MobSubType.Animal:
			Texture = LangData.Get("Text_132");
			break;
		case MobSubType.Nature:
			Texture = LangData.Get("Text_133");
			break;
		case MobSubType.Darkness:
			Texture = LangData.Get("Text_134");
			break;
		case MobSubType.Heaven:
			Texture = LangData.Get("Text_135");
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Maps the tribe to its icon sprite.
	/// </summary>
	string GetUIMobSubTexture(MobSubType eSubType)
	{
		string Texture = string.Empty;
		switch (eSubType) 
		{
		case MobSubType.Human:
			Texture = "icon_Tribe_Human";
			break;
		case MobSubType.Animal:
			Texture = "icon_Tribe_Animal";
			break;
		case MobSubType.Nature:
			Texture = "icon_Tribe_Nature";
			break;
		case MobSubType.Darkness:
			Texture = "icon_Tribe_dark";
			break;
		case MobSubType.Heaven:
			Texture = "icon_Tribe_sky";
			break;
		}
		return Texture;
	}
	
	/// <summary>
	/// Converts the slider's 0 to 1 range into an offset from -0.8 to 0.8 and adds it to every axis
	/// of the captured scale. For example, 0.75 gives an offset of 0.4, so a scale of (1,1,1)
	/// becomes (1.4,1.4,1.4). Because the offset is added and not multiplied, a non-uniform
	/// original scale keeps the same absolute differences between its axes.
	/// </summary>
	public void OnScaleValue()
	{
		float fValue = UIProgressBar.current.value;
		fValue = Mathf.Lerp(-0.8f, 0.8f, fValue);
		
		vScale.x = vOriginScale.x + fValue;
		vScale.y = vOriginScale.y + fValue;
		vScale.z = vOriginScale.z + fValue;
		
		// The model is absent when SetCardInfo returned early or has not run yet.
		if(pHero != null)
			pHero.GetComponent<Body>().resourceBody.transform.localScale = vScale;
	}
}
