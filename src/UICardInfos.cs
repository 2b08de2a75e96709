/*
 * Shows a detail panel for one hero card: its stats, skills, passive slots, experience bar,
 * equipped sticker slots, a 3D model with a scale slider, and buttons to enchant, assign to a
 * team, sell and lock. The panel is a lazily created singleton. SetActive(true) instantiates the
 * prefab through the Inst getter, OnEnable records the instance in s_inst, and OnDisable clears
 * it, destroys the model and closes the popups. SetCardInfo fills every widget and keeps pInfo,
 * pMobInfo and the deck and team numbers. OnBtnClick reads those fields and dispatches on the
 * clicked button's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICardInfos : MonoBehaviour
{
    #region UI
    /// <summary>
    /// Equip slot buttons. Index 0, 1 and 2 pair with EquipItem0, EquipItem1 and EquipItem2, and
    /// SetCardInfo reads all three, so the array needs at least three entries.
    /// </summary>
    public UIButton[]			items;
	/// <summary>
	/// Active skill buttons. SetCardInfo reads entries 0 and 1, so at least two are needed.
	/// </summary>
	public UIButton[]			activeSkills;
	/// <summary>
	/// Slider that drives OnScaleValue. SetCardInfo resets it to 0.5, which OnScaleValue maps to a
	/// zero offset.
	/// </summary>
	public UIScrollBar 			ScaleBar;
	#endregion
	#region private
	/// <summary>
	/// The 3D model made by SetCardInfo. It is destroyed before a new one is created and again in
	/// OnDisable.
	/// </summary>
	private GameObject 			pHero;
	private UserManager.HeroInfo pInfo;
	private MobData.MobInfo 	pMobInfo;
	/// <summary>
	/// Deck and team of the shown hero. A team number of -1 means the hero is treated as not placed
	/// in a team.
	/// </summary>
	private int 				nDeckNumber = -1;
	private int 				nTeamNumber = -1;
	/// <summary>
	/// Item index whose detail popup is open, or -1 for none. Clicking the same item again closes
	/// the popup.
	/// </summary>
	private int 				SelectItemSlot = -1;
	/// <summary>
	/// Scale of the model's resourceBody, captured when the model is created. The slider offset is
	/// added to this value, not multiplied.
	/// </summary>
	private Vector3 			vOriginScale = Vector3.one;
	/// <summary>
	/// Reused buffer that OnScaleValue writes before assigning it to the model.
	/// </summary>
	private Vector3 			vScale = Vector3.one;
	private Color 				greenColor = new Color(0.0f, 1.0f, 0.0f);
	/// <summary>
	/// Item detail panel. ItemInfo writes its name into the "Label" child and the ability lines
	/// into "Label1".
	/// </summary>
	public Transform			popupItemInfo;

	#endregion
	
	#region Singleton
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is non-null only while a panel is enabled.
	/// </summary>
	private static UICardInfos s_inst = null;
	private static UICardInfos Inst {
		get {
			if( s_inst == null ) {
				// After the prefab is instantiated and handed to CFunc.UIChildAttach, its local
				// position and scale are reset.
				GameObject gKey = Instantiate(Resources.Load("UI/UICardInfos", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				gKey.name = "UICardInfos";
				CFunc.UIChildAttach(gKey);
				gKey.gameObject.transform.localPosition = Vector3.zero;
				gKey.gameObject.transform.localScale = Vector3.one;
			}

			// Returns s_inst rather than gKey. This relies on the new object's OnEnable having set
			// s_inst during Instantiate.
			return s_inst;
		}
	}
	#endregion
	#region Get/Set
	/// <summary>
	/// Returns the current instance without creating one, so callers may get null.
	/// </summary>
	public static UICardInfos GetInst()
	{
		return s_inst;
	}
	#endregion
	#region Loop
	void OnEnable()
	{
		s_inst = this;
	}
	
	/// <summary>
	/// Cleanup runs on every disable: the model is destroyed at once, all popups are hidden, and
	/// the singleton is cleared. Resources.UnloadUnusedAssets runs after the model is gone, so
	/// assets referenced only by that model can be released.
	/// </summary>
	void OnDisable()
	{
		if(pHero)
		{
			DestroyImmediate(pHero);
		}

		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		UIItemDescPopup.SetActive(false, null, UIItemDescPopup.PosDir.Right);
		ItemInfo(false);

		s_inst = null;

		Resources.UnloadUnusedAssets();
	}
	#endregion
	/// <summary>
	/// Returns false when no instance exists. Otherwise it reports the panel object's own active
	/// flag.
	/// </summary>
	public static bool GetActive()
	{
		if( s_inst == null )
		{
			return false;
		}

		return s_inst.gameObject.activeSelf;
	}

	/// <summary>
	/// With true, the panel is only created if missing; an existing instance is returned as it is.
	/// With false, the object is deactivated first so OnDisable cleanup runs immediately, then
	/// destroyed.
	/// </summary>
	public static void SetActive(bool bActive)
	{
		UICardInfos cardinfos = null;
		if( bActive )
		{
			cardinfos = Inst;
		}
		else
		{
			cardinfos = s_inst;
			if( cardinfos )
			{
				if( cardinfos.gameObject.activeSelf )
				{
					cardinfos.gameObject.SetActive(bActive);
				}

				Object.Destroy(cardinfos.gameObject);
			}
		}
	}
	/// <summary>
	/// The fixed labels are localized once per instance, before the first frame.
	/// </summary>
	void Start()
	{
		InitString();
	}

	void Update()
	{
	}

	#region InitString
	/// <summary>
	/// Each child path is looked up by name. A renamed or missing child in the prefab makes the
	/// chained lookup fail here.
	/// </summary>
	void InitString()
	{
		#region Top
		Transform topTrans = transform.FindChild("DetailTop");
		topTrans.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_105");
		#endregion

		#region Top Skills
		Transform skillTrans = transform.FindChild("Top").FindChild("Skills");
		skillTrans.FindChild("ActiveTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_106");
		#endregion

		#region Button
		transform.FindChild("EnchantBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_107");
		transform.FindChild("SellBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_108");
		transform.FindChild("Top").FindChild("Items").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker"); // 스티커
		#endregion

		#region Stat
		Transform statTrans = transform.FindChild("Stat");
		statTrans.FindChild("MoreInfoBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_110");
		statTrans.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_99");
		statTrans.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_100");
		statTrans.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_101");
		statTrans.FindChild("Label3").GetComponent<UILabel>().text = LangData.Get("Text_102");
		#endregion

		#region Nav - cost 
		transform.FindChild("Top").FindChild("Cost").FindChild("CostLabel").GetComponent<UILabel>().text = LangData.Get("Text_408");
		#endregion
	}
	#endregion
	#region SetInfo
	/// <summary>
	/// Shows the hero currently selected in the UI manager.
	/// </summary>
	public void Open()
	{	
		SetCardInfo(CFunc.GetUICM().SelectInfo);
	}
	/// <summary>
	/// Rebuilds every widget for one hero and stores the values that the button handlers use later.
	/// The order matters: the stat bonuses from passives are computed in the deploy block before
	/// the final stat labels add base and item values.
	/// </summary>
	public void SetCardInfo(UserManager.HeroInfo pInfo)
	{
		// A null hero leaves the panel unchanged.
		if( pInfo == null )
		{
			return;
		}
		
		// Popups from the previously shown hero are closed first.
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		UIItemDescPopup.SetActive(false, null, UIItemDescPopup.PosDir.Right);
		ItemInfo(false);

		// pInfo and the deck and team numbers are stored before the mob lookup. If that lookup
		// fails, these fields change but the widgets keep the old hero's content.
		this.pInfo = pInfo;
		nDeckNumber = CFunc.GetUICM().SelectDeck;
		nTeamNumber = SingletonMono<Managers>.I.UserInfo.CheckTeamNumber(nDeckNumber, pInfo.MobAccountID);

		MobData.MobInfo? infoValue = MobData.I.GetMobInfo(pInfo.MobIndex);
		if( infoValue == null )
		{
			return;
		}

		pMobInfo = infoValue.Value;

		// The old model is destroyed before a new one is created near the end of this method.
		if(pHero)
		{
			DestroyImmediate(pHero);
		}

		#region Deploy
		Transform equipTrans = transform.FindChild("CardInfo");
		GameObject DeckLabel = equipTrans.FindChild("DeckEquipBg").gameObject;
		GameObject LeaderLabel = equipTrans.FindChild("LeaderEquipBg").gameObject;
		int MaxHp = 0;
		int MaxAttack = 0;
		int MaxDefense = 0;
		float CriticalPercent = 0.0f;
		float CriticalDamage = 0.0f;
		transform.FindChild("Top").FindChild("Cost").FindChild("CostValue").GetComponent<UILabel>().text = pMobInfo.Cost.ToString();
		// In the card list tutorial, the hero is always handled as not in a team. OnBtnClick
		// applies the same rule.
		if (CFunc.GetUICM().IsCardListTutorial)
		{
			nTeamNumber = -1;
		}

		List<int> PassiveList = new List<int>();
		// For a hero in a team, the passive list gathers the team leader's leader skill (if a
		// leader exists), the selected master's buffs, the party passives and then the hero's own
		// passives. A hero outside a team uses only its own passives.
		if( nTeamNumber > -1 )
		{
			UserManager.HeroInfo LeaderInfo = SingletonMono<Managers>.I.UserInfo.GetLeaderHero(nDeckNumber, nTeamNumber);
			DeckLabel.SetActive(true);
	        // The indices are shown 1-based. For example, deck 0 and team 2 show as the Deck word,
	        // then 1, then the Team word, then 3.
	        DeckLabel.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Deck") + " " + (nDeckNumber + 1) + " " + LangData.Get("Text_Team") + " " + (nTeamNumber + 1);
			if( LeaderInfo != null )
			{
				if( LeaderInfo.MobAccountID == pInfo.MobAccountID )
				{
					LeaderLabel.SetActive(true);
					LeaderLabel.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Leader");
				}
				else
				{
					LeaderLabel.SetActive(false);	
				}
			}
			else
			{
				LeaderLabel.SetActive(false);
			}

			MasterData.MasterInfo ? MasterValue = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex);
			MasterData.MasterInfo MasterInfo = MasterValue.Value;
			List<int> PartyPassive = PartyData.I.GetPassiveListInParty(nDeckNumber, nTeamNumber, true);
			

			if( LeaderInfo != null )
			{
				PassiveList.Add(LeaderInfo.LeaderSkillIndex);
			}
			PassiveList.AddRange(MasterInfo.Buffs);
			PassiveList.AddRange(PartyPassive);

			Transform unEquipTrans = transform.FindChild("EquipBtn");
			unEquipTrans.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_115");
			// 덱에 편성된 것은 파티버프를 포함한다.
			PassiveList.AddRange(pInfo.PassvieSkillIndexs);

			// Each attribute bonus is computed separately from the same passive list. The int cast
			// truncates, so a bonus of 12.7 becomes 12.
			MaxHp = (int)CFunc.GetAddValuePassiveBuff(nDeckNumber, nTeamNumber, pInfo, EUtil.AttributeType.Hp, PassiveList, true);
			MaxAttack = (int)CFunc.GetAddValuePassiveBuff(nDeckNumber, nTeamNumber, pInfo, EUtil.AttributeType.Attack, PassiveList, true);
			MaxDefense = (int)CFunc.GetAddValuePassiveBuff(nDeckNumber, nTeamNumber, pInfo, EUtil.AttributeType.Defense, PassiveList, true);
			CriticalPercent = (float)CFunc.GetAddValuePassiveBuff(nDeckNumber, nTeamNumber, pInfo, EUtil.AttributeType.CriticalPercent, PassiveList, true);
			CriticalDamage = (float)CFunc.GetAddValuePassiveBuff(nDeckNumber, nTeamNumber, pInfo, EUtil.AttributeType.CriticalDamage, PassiveList, true);
		}
		else
		{
			DeckLabel.SetActive(false);
			LeaderLabel.SetActive(false);
			Transform unEquipTrans = transform.FindChild("EquipBtn");
			unEquipTrans.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_116"); // 편성
			// 덱에 편성되지 않은 것은 파티버프를 포함하지 않는다.
			PassiveList.AddRange(pInfo.PassvieSkillIndexs);

			// -1 is passed for both deck and team, so no deck or team context reaches the
			// calculation.
			MaxHp = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Hp, PassiveList, true);
			MaxAttack = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Attack, PassiveList, true);
			MaxDefense = (int)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.Defense, PassiveList, true);
			CriticalPercent = (float)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.CriticalPercent, PassiveList, true);
			CriticalDamage = (float)CFunc.GetAddValuePassiveBuff(-1, -1, pInfo, EUtil.AttributeType.CriticalDamage, PassiveList, true);
		}
		#endregion

		// The leader skill text comes from the mob type's LeaderSkillIndex. When no buff matches,
		// a fallback text is shown.
		BuffData.BuffInfo? buffInfoValue = BuffData.I.GetBuffInfo(infoValue.Value.LeaderSkillIndex);
		if( buffInfoValue.HasValue )
		{
			BuffData.BuffInfo buffInfo = buffInfoValue.Value;
			string ExplainBuff = LangData.GetBuff(buffInfo.Desc);
			ExplainBuff = string.Format("{0} {1}", LangData.Get("Text_117"), ExplainBuff);
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(ExplainBuff);
		}
		else
		{
            transform.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set(LangData.Get("Text_118"));
		}

		// Info
		UILabel mobName = equipTrans.FindChild("Name").GetComponent<UILabel>();
		mobName.text = LangData.Get(infoValue.Value.Name);

		string RatingTexture = CFunc.GetRatingTexture(infoValue.Value.Rating);
		equipTrans.FindChild("star").GetComponent<UISprite>().spriteName = RatingTexture;
		equipTrans.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();

		// skill buttons
        if (infoValue.Value.SkillIndex0 > -1 && infoValue.Value.SkillIcon1 > -1) // 0번 스킬
        {
            activeSkills[0].gameObject.SetActive(true);
            Transform mobIcon = activeSkills[0].gameObject.transform.FindChild("icon");
            mobIcon.gameObject.SetActive(true);
            Texture inIconTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillicon, infoValue.Value.SkillIcon1.ToString());
            if (inIconTex)
            {
                mobIcon.GetComponent<UITexture>().mainTexture = inIconTex;
            }
            else
            {
                // When the texture is missing, the icon keeps whatever texture it had before.
                Debug.Log("Image/Skill/" + infoValue.Value.SkillIcon1.ToString() + " not exist");
            }
        }
        else // 스킬이 없으면 숨기기
        {
            activeSkills[0].gameObject.SetActive(false);
            Transform mobIcon = activeSkills[0].gameObject.transform.FindChild("icon");
            mobIcon.gameObject.SetActive(false);
        }
        // Slot 1 pairs SkillIndex1 with SkillIcon2, in the same way as slot 0.
        if (infoValue.Value.SkillIndex1 > -1 && infoValue.Value.SkillIcon2 > -1) // 1번 스킬
        {
            activeSkills[1].gameObject.SetActive(true);
            Transform mobIcon = activeSkills[1].gameObject.transform.FindChild("icon");
            mobIcon.gameObject.SetActive(true);
            Texture inIconTex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillicon, infoValue.Value.SkillIcon2.ToString());
            if (inIconTex)
            {
                mobIcon.GetComponent<UITexture>().mainTexture = inIconTex;
            }
            else
            {
                Debug.Log("Image/Skill/" + infoValue.Value.SkillIcon2.ToString() + " not exist");
            }
        }
        else // 스킬이 없으면 숨기기
        {
            activeSkills[1].gameObject.SetActive(false);
            Transform mobIcon = activeSkills[1].gameObject.transform.FindChild("icon");
            mobIcon.gameObject.SetActive(false);
        }

		// Passive
		int i = 0;
		Transform passiveTrans = transform.FindChild("Passive");
		// Four passive rows are filled, so both PassiveSkillIndexs arrays need at least four
		// entries. The point colour comes from the mob type: green where the type defines a
		// passive at that index, white where it does not. The label text comes from the hero's own
		// passive at that index.
		while(i < 4)
		{
			Transform passiveItem = passiveTrans.FindChild(string.Format("Passive{0}", i + 1));
			passiveItem.FindChild("Sprite").gameObject.SetActive(true);
			if( infoValue.Value.PassiveSkillIndexs[i] != -1 )
			{
				passiveItem.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_g";
				passiveItem.FindChild("Label").GetComponent<UILabel>().color = greenColor;
			}
			else
			{
				passiveItem.FindChild("Sprite").GetComponent<UISprite>().spriteName = "point_W";
				passiveItem.FindChild("Label").GetComponent<UILabel>().color = Color.white;
			}

			if( pInfo.PassvieSkillIndexs[i] != -1 )
			{
				BuffData.BuffInfo? buffInfoOtherValue = BuffData.I.GetBuffInfo(pInfo.PassvieSkillIndexs[i]);
				if( buffInfoOtherValue.HasValue )
				{
					BuffData.BuffInfo buffInfo = buffInfoOtherValue.Value;
					passiveItem.FindChild("Label").GetComponent<UILabel>().text = LangData.GetBuff(buffInfo.Name);
				}
				else
				{
					Debug.LogError("BuffIndex is Exist : index " + pInfo.PassvieSkillIndexs[i]);
				}
			}
			else
			{
				// A row with no hero passive gets an empty label, and its point sprite is hidden.
				passiveItem.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
				passiveItem.FindChild("Sprite").gameObject.SetActive(false);
			}

			++i;
		}

		// EXP
		Transform expTrans = transform.FindChild("Exp");
		// The level from exp only selects the exp bracket. The level printed below comes from
		// pInfo.MobLevel.
		int currLv = TrainingLevelupData.I.GetExpLevel(pInfo.Rating, pInfo.MobExp);
		float reqExp = 0;
		float progress = 0.0f;
		float curr = 0;
		float req = 0;
		// At or above the max level, the bar is empty and shows 0%.
		if( currLv >= pInfo.MaxLevel )
		{
			currLv = pInfo.MaxLevel;
			progress = 0.0f;
		}
		else
		{
	        req = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(pInfo.Rating, currLv + 1);
	        curr = TrainingLevelupData.I.GetLevelupRatingRequireExpInfo(pInfo.Rating, currLv);
	        // Fraction of the way through the current level. For example, curr 100, req 300 and
	        // MobExp 160 give 0.3, so the bar fill is 0.3 and the label shows 30%.
	        reqExp = (pInfo.MobExp - curr) / (req - curr);
	        progress = reqExp * 100;
		}
        expTrans.FindChild("Percent").GetComponent<UISprite>().fillAmount = reqExp;
		expTrans.FindChild("Value").GetComponent<UILabel>().text = string.Format("Lv. {0}/{1} ({2}%)", pInfo.MobLevel, pInfo.MaxLevel, Mathf.Floor(progress));
		// Sub와 Main Type
		Transform typeTrans = transform.FindChild("Top").FindChild("TopAttribute");
		UILabel subText = typeTrans.FindChild("Sub").FindChild("Label").GetComponent<UILabel>();
		subText.text = CFunc.GetUIMobSubText(infoValue.Value.eSubType);
		UISprite subTexture = typeTrans.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>();
		subTexture.spriteName = CFunc.GetUIMobSubTexture(infoValue.Value.eSubType);
		UILabel mainText = typeTrans.FindChild("Main").FindChild("Label").GetComponent<UILabel>();
		mainText.text = CFunc.GetUIMobMainText(infoValue.Value.eMainType);
		UISprite mainTexture = typeTrans.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>();
		mainTexture.spriteName = CFunc.GetUIMobMainTexture(infoValue.Value.eMainType);
		UILabel attrText = typeTrans.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>();
		attrText.text = CFunc.GetUIMobAttrText(infoValue.Value.eProperty);
		UISprite attrTexture = typeTrans.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>();
		attrTexture.spriteName = CFunc.GetUIMobAttrTexture(infoValue.Value.eProperty);

		List<Item> ItemList = SingletonMono<Managers>.I.UserInfo.Inventory;
		// Each shown stat is the base value plus the bonus from equipped items plus the passive
		// bonus computed above.
		int hp = pInfo.Hp + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.HP, ItemList) + MaxHp;
		int atk = pInfo.Attack + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.Attack, ItemList) + MaxAttack;
		int def = pInfo.Defense + (int)CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.Defence, ItemList) + MaxDefense;
		float critP = pInfo.CriticalPercent + CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.CriPercent, ItemList) + CriticalPercent;
		float critD = pInfo.CriticalDamage + CFunc.GetAddValueFromHeroItem(pInfo, EUtil.ItemAbility.CriDamage, ItemList) + CriticalDamage;
		Transform StatValues = transform.FindChild("Stat");
		StatValues.FindChild("Value0").GetComponent<UILabel>().text = hp.ToString();
		StatValues.FindChild("Value1").GetComponent<UILabel>().text = atk.ToString();
		StatValues.FindChild("Value2").GetComponent<UILabel>().text = def.ToString();
		// Critical chance is printed with a percent sign appended.
		StatValues.FindChild("Value3").GetComponent<UILabel>().text = critP.ToString() + "%";

		// Slots at or beyond EquipItemCount are hidden. For example, an EquipItemCount of 2 shows
		// slots 0 and 1 and hides slot 2. An empty slot (-1) shows the sticker label. An equipped
		// slot shows the item icon named "<item index>_0" and the rating stars.
		for( i = 0; i < 3; ++i )
		{
			if( pMobInfo.EquipItemCount > i )
			{
				items[i].gameObject.SetActive(true);
				items[i].GetComponent<UIButton>().isEnabled = true;
				if( i == 0)
				{
					if( pInfo.EquipItem0 == -1 )
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(true);
						items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
						items[i].transform.FindChild("info").gameObject.SetActive(false);
					}
					else
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(false);
						Item iteminfo = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem0);
						items[i].transform.FindChild("info").gameObject.SetActive(true);
						Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, iteminfo.Index + "_0");
						items[i].transform.FindChild("info").FindChild("icon").GetComponent<UITexture>().mainTexture = texture;
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(iteminfo.Rating);
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().MakePixelPerfect();
					}
				}
				else if( i==1 )
				{
					if( pInfo.EquipItem1 == -1 )
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(true);
						items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
						items[i].transform.FindChild("info").gameObject.SetActive(false);
					}
					else
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(false);
						Item iteminfo = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem1);
						items[i].transform.FindChild("info").gameObject.SetActive(true);
						Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, iteminfo.Index + "_0");
						items[i].transform.FindChild("info").FindChild("icon").GetComponent<UITexture>().mainTexture = texture;
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(iteminfo.Rating);
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().MakePixelPerfect();
					}
				}
				else if( i==2 )
				{
					if( pInfo.EquipItem2 == -1 )
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(true);
						items[i].transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Sticker");
						items[i].transform.FindChild("info").gameObject.SetActive(false);
					}
					else
					{
						items[i].transform.FindChild("Label").gameObject.SetActive(false);
						Item iteminfo = SingletonMono<Managers>.I.UserInfo.GetItem(pInfo.EquipItem2);
						items[i].transform.FindChild("info").gameObject.SetActive(true);
						Texture texture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, iteminfo.Index + "_0");
						items[i].transform.FindChild("info").FindChild("icon").GetComponent<UITexture>().mainTexture = texture;
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().spriteName = CFunc.GetItemEquipRaingImgName(iteminfo.Rating);
						items[i].transform.FindChild("info").FindChild("Star").GetComponent<UISprite>().MakePixelPerfect();
					}
				}
			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
		}

		// The new model is parented to the UI 3D point. The point is moved to local height 1 +
		// UIHeight at z -4, and the model is centred on it with a fixed collider size.
		pHero = SingletonMono<Managers>.I.Mob.CreateHUDHero(pInfo.MobIndex);
		Transform tr = CFunc.GetUI3DPoint();
		tr.transform.localPosition = new Vector3(0, 1 + infoValue.Value.UIHeight, -4);
		pHero.transform.parent = tr;
		pHero.transform.localPosition = Vector3.zero;
		pHero.GetComponent<CapsuleCollider>().radius = 2;
		pHero.GetComponent<CapsuleCollider>().height = 6;
		pHero.transform.localScale = new Vector3(1, 1, 1);

		// The base scale is captured before the slider is reset, so later slider moves offset from
		// the model's own scale.
		vOriginScale = pHero.GetComponent<Body>().resourceBody.transform.localScale;
		ScaleBar.value = 0.5f;

		// These read the UI manager's SelectInfo rather than the pInfo argument. Sell is enabled
		// only when IsLock is 0, and an IsLock of 1 selects the card_lock00 sprite.
		this.transform.FindChild("SellBtn").GetComponent<UIButton>().isEnabled = CFunc.GetUICM().SelectInfo.IsLock == 0;
		transform.FindChild("LockBtn").FindChild("Sprite").GetComponent<UISprite>().spriteName = CFunc.GetUICM().SelectInfo.IsLock != 1 ? "card_lock01" : "card_lock00";
		transform.FindChild("LockBtn").FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
	}
	#endregion
	#region BtnClick
	/// <summary>
	/// Every click first closes both popups and the item panel, then acts on the name of the
	/// clicked button.
	/// </summary>
	public void OnBtnClick()
	{
		UIItemDescPopup.SetActive(false, null, UIItemDescPopup.PosDir.Right);
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		ItemInfo(false);

		if (UIButton.current.name.Equals("skill0"))
		{
			if (UIDescPopup.GetActive())
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			}
			else
			{
				MobData.MobInfo? infoValue = MobData.I.GetMobInfo(pInfo.MobIndex);
				if (infoValue != null)
				{
					MobData.MobInfo Value = infoValue.Value;
					SkillData.SkillInfo? skillInfoValue = SkillData.I.GetSkill(Value.SkillIndex0);
					if (skillInfoValue != null)
					{
						SkillData.SkillInfo skillInfo = skillInfoValue.Value;
						// Skill name and description are resolved at the hero's current level. The
						// MP cost is shown for skills but left empty for the basic attack.
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.GetName(pInfo.MobLevel), skillInfo.GetDesc(pInfo.MobLevel), skillInfo.GetMpConsume(), UIDescPopup.PosDir.Right);
					}
				}
			}
		}
		else if (UIButton.current.name.Equals("skill1"))
		{
			if (UIDescPopup.GetActive())
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			}
			else
			{
				MobData.MobInfo? infoValue = MobData.I.GetMobInfo(pInfo.MobIndex);
				if (infoValue != null)
				{
					MobData.MobInfo Value = infoValue.Value;
					SkillData.SkillInfo? skillInfoValue = SkillData.I.GetSkill(Value.SkillIndex1);
					if (skillInfoValue != null)
					{
						SkillData.SkillInfo skillInfo = skillInfoValue.Value;
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.GetName(pInfo.MobLevel), skillInfo.GetDesc(pInfo.MobLevel), skillInfo.GetMpConsume(), UIDescPopup.PosDir.Right);
					}
				}
			}
		}
		else if (UIButton.current.name.Equals("attackBtn"))
		{
			if (UIDescPopup.GetActive())
			{
				UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
			}
			else
			{
				MobData.MobInfo? infoValue = MobData.I.GetMobInfo(pInfo.MobIndex);
				if (infoValue != null)
				{
					MobData.MobInfo Value = infoValue.Value;
					SkillData.SkillInfo? skillInfoValue = SkillData.I.GetSkill(Value.AttackIndex);
					if (skillInfoValue != null)
					{
						SkillData.SkillInfo skillInfo = skillInfoValue.Value;
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.GetName(pInfo.MobLevel), skillInfo.GetDesc(pInfo.MobLevel), string.Empty, UIDescPopup.PosDir.Right);
					}
				}
			}
		}
		else if(UIButton.current.name.Equals("MoreInfoBtn"))
		{
			UICardMoreInfoPopup.SetActive( true, pInfo );
		}
		else if( UIButton.current.name.Equals("Equip0"))
		{
			// The equip slots pass the stored item index. SetItemInfo treats -1 as an empty slot.
			SetItemInfo(pInfo.EquipItem0);
		}
		else if( UIButton.current.name.Equals("Equip1"))
		{
			SetItemInfo(pInfo.EquipItem1);
		}
		else if( UIButton.current.name.Equals("Equip2"))
		{
			SetItemInfo(pInfo.EquipItem2);
		}
		else if( UIButton.current.name.Equals("EnchantBtn"))
		{
			//강화 
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.EnchantMenu, EUtil.MainUIMode.TopMenu);
		}
		else if( UIButton.current.name.Equals("EquipBtn"))
		{
			// 편성
			if (CFunc.GetUICM().IsCardListTutorial)
			{
				nTeamNumber = -1;
			}
			// For a hero in a team, this button removes it: the hero's slot is found and -1 is
			// written into it before returning to the previous menu. Otherwise the team insert
			// screen opens.
			if (nTeamNumber > -1)
			{
				int nSlotNumber = SingletonMono<Managers>.I.UserInfo.CheckSlotNum(nDeckNumber, nTeamNumber, pInfo.MobAccountID);
				SingletonMono<Managers>.I.UserInfo.SetOneSlotChange(nDeckNumber, nTeamNumber, nSlotNumber, -1);
				CFunc.GetUICM().BackMenu();
			}
			else
			{
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.InsertTeam, EUtil.MainUIMode.TopMenu);
			}
		}
		else if( UIButton.current.name.Equals("SellBtn"))
		{
			// Sale price comes from the mob table. On Yes, the hero is removed from the decks
			// locally before the sell request is sent.
			int price = pMobInfo.Price;
			string sDesc = string.Format("{0} \n[FFFF00][{1} Gold]", LangData.Get("Text_120"), price);
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.None, LangData.Get("Text_108"), sDesc, (bool result) =>
			{
				if(result)
				{
					SingletonMono<Managers>.I.UserInfo.SetRemoveInDeck(pInfo.MobAccountID);
					SingletonMono<Managers>.I.Web.SendSellHero(pInfo.MobAccountID);
				}
			}, string.Empty, string.Empty, string.Empty);
		}
		else if( UIButton.current.name.Equals("LockBtn"))
		{
			// An IsLock of 1 is sent as 0, and any other value is sent as 1.
			int isLock = CFunc.GetUICM().SelectInfo.IsLock == 1 ? 0 : 1;
			SingletonMono<Managers>.I.Web.SendLockHero(CFunc.GetUICM().SelectInfo.MobAccountID, isLock);
		}
	}

	/// <summary>
	/// Writes the new lock state into the shared selection and refreshes the sell button and lock
	/// sprite the same way SetCardInfo does. The lock button is then disabled for one second so the
	/// request cannot be sent again right away.
	/// </summary>
	public void LockUpdate( int isLock )
	{
		CFunc.GetUICM().SelectInfo.IsLock = isLock;
		this.transform.FindChild("SellBtn").GetComponent<UIButton>().isEnabled = isLock == 0;
		transform.FindChild("LockBtn").FindChild("Sprite").GetComponent<UISprite>().spriteName = isLock != 1 ? "card_lock01" : "card_lock00";
		transform.FindChild("LockBtn").FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();
		transform.FindChild("LockBtn").GetComponent<UIButton>().isEnabled = false;
		this.StartCoroutine(LockBtnDelay());
	}
	/// <summary>
	/// The coroutine runs on this component, so it stops if the panel is deactivated before the
	/// second passes.
	/// </summary>
	IEnumerator LockBtnDelay()
	{
		yield return new WaitForSeconds(1.0f);
		transform.FindChild("LockBtn").GetComponent<UIButton>().isEnabled = true;
	}
	/// <summary>
	/// -1 opens the item list. Otherwise the item popup toggles: a second click on the same item
	/// index closes it and resets SelectItemSlot. An item index that is not found does nothing.
	/// </summary>
	private void SetItemInfo(int itemIndex)
	{
		if( itemIndex == -1 )
		{
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.ItemList, EUtil.MainUIMode.TopMenu);
		}
		else
		{
			Item item = SingletonMono<Managers>.I.UserInfo.GetItem(itemIndex);
			if(item == null)
			{
				return;
			}

			if( SelectItemSlot == itemIndex )
			{
				UIItemDescPopup.SetActive(false, null, UIItemDescPopup.PosDir.Right);
				ItemInfo(false);
				SelectItemSlot = -1;
			}
			else
			{
				UIItemDescPopup.SetActive(true, UIButton.current.gameObject, UIItemDescPopup.PosDir.Right);
				ItemInfo(true, item);
				SelectItemSlot = itemIndex;
			}
		}
	}
	#endregion
	#region Scroll
	/// <summary>
	/// Maps the slider's 0 to 1 range onto an offset from -0.8 to 0.8 and adds it to every axis of
	/// the original scale. With an origin of 1, a value of 0 gives 0.2, 0.5 gives 1.0, and 1 gives
	/// 1.8.
	/// </summary>
	public void OnScaleValue()
	{
		float val = UIProgressBar.current.value;
		val = Mathf.Lerp(-0.8f, 0.8f, val);
		vScale.x = vOriginScale.x + val;
		vScale.y = vOriginScale.y + val;
		vScale.z = vOriginScale.z + val;

		if(pHero != null)
		{
			pHero.GetComponent<Body>().resourceBody.transform.localScale = vScale;
		}
	}
	#endregion
	/// <summary>
	/// Shows or hides the item panel. When shown with a null item, the panel becomes visible but
	/// its text is not updated.
	/// </summary>
	public void ItemInfo(bool isVisible, Item pItem = null)
	{
		if(isVisible)
		{
			popupItemInfo.gameObject.SetActive(true);

			if(pItem == null)
			{
				return;
			}

			string itemName = LangData.Get(pItem.Name);
			// Line breaks in the localized name are replaced with spaces, so the name fits on one
			// label line.
			itemName = itemName.Replace("\n", " ");

			popupItemInfo.FindChild("Label").GetComponent<UILabel>().text = itemName;

			string sAbilityDesc = string.Empty;
			string color = string.Empty;
			// The loop's increment appends a line break after every ability line, including the
			// last one, so passive lines start on a new line. Percent, accuracy, avoid and
			// critical values get a percent suffix.
			for (int i = 0; i < pItem.AbilitySets.Count; ++i, sAbilityDesc += "\n")
			{
				color = CFunc.ItemRateColor(pItem.AbilitySets[i].Rarity);

				if( pItem.AbilitySets[i].AddType == EUtil.ItemAddType.PercentInc || 
					pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy || 
					pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid ||
					pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage ||
					pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent ||
					pItem.AbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist)
				{
					sAbilityDesc += string.Format("{0}{1} +{2}%", color, CFunc.GetItemAbility(pItem.AbilitySets[i].StatCategory) , pItem.AbilitySets[i].AddValue);
				}
				else
				{
					sAbilityDesc += string.Format("{0}{1} +{2}", color, CFunc.GetItemAbility(pItem.AbilitySets[i].StatCategory), pItem.AbilitySets[i].AddValue);
				}
			}

			for (int i = 0; i < pItem.PassiveAbilitySets.Count; ++i)
			{
				color = CFunc.ItemRateColor(pItem.PassiveAbilitySets[i].Rarity);
				string sFormat = string.Empty;

				if( pItem.PassiveAbilitySets[i].AddType == EUtil.ItemAddType.PercentInc || 
					pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Accuracy || 
					pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.Avoid ||
					pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriDamage ||
					pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriPercent ||
					pItem.PassiveAbilitySets[i].StatCategory == EUtil.ItemAbility.CriResist)
				{
					sFormat = string.Format("{0}{1} +{2}%", color, CFunc.GetItemAbility(pItem.PassiveAbilitySets[i].StatCategory) , pItem.PassiveAbilitySets[i].AddValue);
				}
				else
				{
					sFormat = string.Format("{0}{1} +{2}", color, CFunc.GetItemAbility(pItem.PassiveAbilitySets[i].StatCategory), pItem.PassiveAbilitySets[i].AddValue);
				}

				sAbilityDesc += sFormat;

				// Passive lines are separated by line breaks with none after the last one. For
				// example, two abilities and one passive produce "A\nB\nP".
				if (i < pItem.PassiveAbilitySets.Count - 1)
				{
					sAbilityDesc += "\n";
				}
			}

			popupItemInfo.FindChild("Label1").GetComponent<UILabel>().text = sAbilityDesc;
		}
		else
		{
			popupItemInfo.gameObject.SetActive(false);
		}
	}
}
