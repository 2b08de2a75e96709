/*
 * Shows a popup for one hero card action, either before the player confirms it or after the result
 * arrives. SetActive stores the slot state, the hero, the after flag and a second hero's account
 * id on the single instance, then runs Init. In the before view, Init fills two cards under Before
 * for evolution or compose. In the after view, Init plays an effect, then a timed coroutine chain
 * reveals the result under After. The Equip, Confirm and Close buttons and the escape key route on
 * eSlotState, and SetActive(false) tears the popup down.
 */
using UnityEngine;
using System.Collections;

public class UIPopupInfo2 : MonoBehaviour {
	
	/// <summary>
	/// Tracks the live instance. OnEnable sets it and OnDisable clears it, so it is null whenever
	/// no popup is enabled.
	/// </summary>
	private static UIPopupInfo2 s_inst;
	
	private UserManager.HeroInfo pInfo;
	private bool isAfter;
	private bool isEffecting;
	
	public Transform Before;
	public Transform After;
	
	private UICardList.SlotState eSlotState;
	
	/// <summary>
	/// Account id of the second hero in a compose. It defaults to -1 when SetActive gets no value.
	/// </summary>
	private int RightMobAccountID = -1;
	
	private static UIPopupInfo2 Inst
	{
		get
		{
			// The getter never assigns s_inst itself. It relies on the new instance's OnEnable
			// having set it by the time Instantiate returns.
			if (s_inst == null) {
				string name = "UI/UIPopupInfo2";
				GameObject o = (GameObject)GameObject.Instantiate(Resources.Load(name, typeof(GameObject)), Vector3.zero, Quaternion.identity);
				o.name = "UIPopupInfo2";
				
				CFunc.UIChildAttach(o);
				o.gameObject.transform.localPosition = Vector3.zero;
				o.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	public static UIPopupInfo2 GetInst()
	{
		return s_inst;
	}
	
	void OnEnable()
	{
		s_inst = this;
	}
	
	void OnDisable()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}
	
	public static bool GetActive()
	{
		if (s_inst == null) {
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Showing reuses the live popup if one exists, overwrites all four fields and re-runs Init.
	/// Hiding is a no-op when nothing is open.
	/// </summary>
	public static void SetActive( bool bActive, UICardList.SlotState eSlotState = UICardList.SlotState.None, UserManager.HeroInfo hInfo = null, bool isAfter = false, int RightMob = -1)
	{
		UIPopupInfo2 ui = null;
		if( bActive )
		{
			ui = Inst;
			ui.pInfo = hInfo;
			ui.eSlotState = eSlotState;
			ui.isAfter = isAfter;
			ui.RightMobAccountID = RightMob;
			ui.Init();
		}
		else
		{
			ui = s_inst;
			if ( ui )
			{
				// Deactivating first fires OnDisable at once, which clears s_inst. Destroy only
				// takes effect at the end of the frame, so without this step GetActive and Inst
				// could still see the dying popup.
				if( ui.gameObject.activeSelf )
					ui.gameObject.SetActive(false);
				
				Destroy(ui.gameObject);
			}
		}
	}
	
	void Start()
	{
		// Runs Init again on the first frame, using the field values SetActive already stored.
		Init();
	}
	
	private void Init()
	{
		InitString();
		
		// In the before view only Evolution and Compose fill the cards. Levelup and Transcendence
		// leave the prefab contents as they are.
		if( isAfter == false )
		{
			if(eSlotState == UICardList.SlotState.Evolution)
				SetCardEvolutionInfo(pInfo);
			else if(eSlotState == UICardList.SlotState.Compose)
				SetCardComposeInfo(pInfo,RightMobAccountID);
		}
		else
		{
			SetAfterCardInfoOne(pInfo);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void InitString()
	{
		
		transform.FindChild("title").GetComponent<UILabel>().text = LangData.Get("Text_105");
		
		
		// Every state other than Evolution gets the compose wording.
		if(eSlotState == UICardList.SlotState.Evolution)
		{
			Before.FindChild("EquipBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_96");
			
			Before.FindChild("label1").GetComponent<UILabel>().text = LangData.Get("Text_1072");
			Before.FindChild("label2").GetComponent<UILabel>().text = LangData.Get("Text_1073");
		}
		else
		{
			Before.FindChild("EquipBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_80");
			
			Before.FindChild("label1").GetComponent<UILabel>().text = LangData.Get("Text_1075");
			Before.FindChild("label2").GetComponent<UILabel>().text = LangData.Get("Text_1076");
		}
	}
	
	private void SetCardEvolutionInfo( UserManager.HeroInfo pInfo )
	{
		// Both setters return early on a missing hero or mob entry. A late return leaves the card
		// half filled.
		if( pInfo == null )
			return;
		
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		
		Before.gameObject.SetActive(true);
		After.gameObject.SetActive(false);
		
		this.pInfo = pInfo;
		
		MobData.MobInfo? Info1 = MobData.I.GetMobInfo(pInfo.MobIndex);
		if (Info1 == null)
			return;
		
		Transform tCard = Before.FindChild("UICardItem").FindChild("main");
		
		
		Transform tCard1ffter = Before.FindChild("UICardItem1").FindChild("main");
		
		
		Before.FindChild("Sprite").GetComponent<UISprite>().spriteName = "right2";
		
		Texture tImg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + pInfo.MobIndex);
		tCard.FindChild("Image").GetComponent<UITexture>().mainTexture = tImg;
		tCard.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(pInfo.eProperty);
		Transform tStars = tCard.FindChild("Stars");
		// Each card has seven star children named "0" to "6", and the first Rating of them are
		// lit. For example, Rating 3 shows 0, 1 and 2 and hides 3 to 6. A Rating of 7 or more
		// lights all seven.
		for (int i = 0; i < 7; i++)
		{
			if (i < pInfo.Rating)
				tStars.FindChild("" + i).gameObject.SetActive(true);
			else
				tStars.FindChild("" + i).gameObject.SetActive(false);
		}
		
		// The right card previews the evolved form, read from the evolution index in the source
		// mob's data.
		MobData.MobInfo? Info2 = MobData.I.GetMobInfo(Info1.Value.EvolutionMobIndex);
		if (Info2 == null)
			return;
		
		Texture tImg1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + Info2.Value.Index);
		tCard1ffter.FindChild("Image").GetComponent<UITexture>().mainTexture = tImg1;
		tCard1ffter.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(Info2.Value.eProperty);
		
		
		Transform t1Starts = tCard1ffter.FindChild("Stars");
		for (int i = 0; i < 7; i++)
		{
			if (i < Info2.Value.Rating)
				t1Starts.FindChild("" + i).gameObject.SetActive(true);
			else
				t1Starts.FindChild("" + i).gameObject.SetActive(false);
		}
	}
	
	private void SetCardComposeInfo( UserManager.HeroInfo pInfo ,int RightMobAccountID)
	{
		if( pInfo == null )
			return;
		
		UIDescPopup.SetActive(false, null, string.Empty, string.Empty, string.Empty, UIDescPopup.PosDir.Right);
		
		Before.gameObject.SetActive(true);
		After.gameObject.SetActive(false);
		
		this.pInfo = pInfo;
		
		MobData.MobInfo? compose = MobData.I.GetMobInfo(pInfo.MobIndex);
		if (compose == null)
			return;
		
		Transform tCard1 = Before.FindChild("UICardItem").FindChild("main");
		Transform tCard2 = Before.FindChild("UICardItem1").FindChild("main");
		
		// The middle sprite is a plus for compose, where the evolution view shows an arrow sprite.
		Before.FindChild("Sprite").GetComponent<UISprite>().spriteName = "plus";
		
		Texture tImg = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + pInfo.MobIndex);
		tCard1.FindChild("Image").GetComponent<UITexture>().mainTexture = tImg;
		tCard1.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(pInfo.eProperty);
		Transform tStars = tCard1.FindChild("Stars");
		for (int i = 0; i < 7; i++)
		{
			if (i < pInfo.Rating)
				tStars.FindChild("" + i).gameObject.SetActive(true);
			else
				tStars.FindChild("" + i).gameObject.SetActive(false);
		}
		
		// The right card comes from a second owned hero, looked up by account id. Its texture name
		// uses the mob's Icon field rather than its Index.
		UserManager.HeroInfo pInfo1 = Managers.I.UserInfo.GetHero(RightMobAccountID);
		MobData.MobInfo? Info0 = MobData.I.GetMobInfo(pInfo1.MobIndex);
		
		if (Info0 == null)
			return;
		
		Texture tImg1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + Info0.Value.Icon);
		tCard2.FindChild("Image").GetComponent<UITexture>().mainTexture = tImg1;
		tCard2.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(Info0.Value.eProperty);
		
		
		Transform tStars1 = tCard2.FindChild("Stars");
		for (int i = 0; i < 7; i++)
		{
			if (i < Info0.Value.Rating)
				tStars1.FindChild("" + i).gameObject.SetActive(true);
			else
				tStars1.FindChild("" + i).gameObject.SetActive(false);
		}
	}
	
	public void OnBtnClick()
	{
		// Which button was pressed is told apart only by the name of UIButton.current.
		if (UIButton.current.name.Equals("EquipBtn"))
		{
			// Hiding EquipBtn and CloseBtn stops a second press while a request is pending.
			Before.FindChild("EquipBtn").gameObject.SetActive(false);
			transform.FindChild("CloseBtn").gameObject.SetActive(false);
			if( eSlotState == UICardList.SlotState.Levelup )
			{
				UICardList.GetInst().InsertLevelupCard(pInfo.MobAccountID);
				SetActive(false);
			}
			else if( eSlotState == UICardList.SlotState.Compose )
			{
				// For compose and evolution, the heroes are first taken out of the deck, then the
				// request is sent. The popup stays open with its buttons hidden.
				SingletonMono<Managers>.I.UserInfo.SetRemoveInDeck(CFunc.GetUICM().SelectInfo.MobAccountID);
				SingletonMono<Managers>.I.UserInfo.SetRemoveInDeck(RightMobAccountID);
				UICardCompose.GetInst().FirstBtnClick = true;
				
				SingletonMono<Managers>.I.Web.SendComposehero(CFunc.GetUICM().SelectInfo.MobAccountID, RightMobAccountID);
			}
			else if( eSlotState == UICardList.SlotState.Transcendence )
			{
				UICardList.GetInst().InsertTranscendenceCard( pInfo.MobAccountID );
				SetActive(false);
			}
			else if( eSlotState == UICardList.SlotState.Evolution )
			{
				SingletonMono<Managers>.I.UserInfo.SetRemoveInDeck(pInfo.MobAccountID);
				UICardEvolution.GetInst().FirstBtnClick = true;
				SingletonMono<Managers>.I.Web.SendEvolution(pInfo.MobAccountID);
			}
		}
		else if( UIButton.current.name.Equals("ConfirmBtn") )
		{
			if( eSlotState == UICardList.SlotState.Levelup )
			{
			}
			else if(eSlotState == UICardList.SlotState.Compose)
			{
				// Confirm hands the result hero back to the compose screen and closes. A compose
				// may also open the achievement popup.
				UICardCompose.GetInst().ComposeResult(pInfo);
					
				if(Managers.I.Stage.IsShowAssignmentPopup)
				{
					Managers.I.Stage.OpenAchievementPopup();
				}
					
				SetActive(false);
			}
			else if( eSlotState == UICardList.SlotState.Transcendence )
			{
				
			}
			else if( eSlotState == UICardList.SlotState.Evolution )
			{
				UICardEvolution.GetInst().EvolutionResult(pInfo);
				
				SetActive(false);
			}
		}
		else if (UIButton.current.name.Equals("CloseBtn"))
		{
			// Before a result, Close just dismisses the popup. After a result, Close does the same
			// work as Confirm.
			if (isAfter == false)
			{
				SetActive(false);
			}
			else
			{
				if( eSlotState == UICardList.SlotState.Levelup )
				{
				}
				else if(eSlotState == UICardList.SlotState.Compose)
				{
					UICardCompose.GetInst().ComposeResult(pInfo);
						
					if(Managers.I.Stage.IsShowAssignmentPopup)
					{
						Managers.I.Stage.OpenAchievementPopup();
					}
						
					SetActive(false);
				}
				else if( eSlotState == UICardList.SlotState.Transcendence )
				{
					
				}
				else if( eSlotState == UICardList.SlotState.Evolution )
				{
					UICardEvolution.GetInst().EvolutionResult(pInfo);
					
					SetActive(false);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Plays a compose sound and effect for Compose, and the rating-up pair for every other state.
	/// The effect is created at the scene root rather than under the popup, so destroying the popup
	/// does not remove it.
	/// </summary>
	void SetEffect()
	{
		GameObject oRes = null;
		
		if (eSlotState == UICardList.SlotState.Compose)
		{
			Managers.I.Sound.EffectSoundPlay( CM_SOUND.SFX_CardCompose );
			oRes = Resources.Load("Effect/scap_synthesis") as GameObject;
		}
		else
		{
			Managers.I.Sound.EffectSoundPlay( CM_SOUND.SFX_CardRatingUp );
			oRes = Resources.Load("Effect/scap_evolution") as GameObject;
		}
		
		if (oRes == null)
			return;
		
		GameObject fx = (GameObject)Instantiate(oRes);
		
		fx.transform.localPosition = Vector3.zero;
		fx.transform.localScale = new Vector3(1, 1, 1);
	}
	
	public void SetAfterCardInfoOne( UserManager.HeroInfo pInfo )
	{
		// While this flag is set, OnEscapekey ignores the key. It is cleared only at the end of
		// SetAfterCardInfoThree.
		isEffecting = true;
		
		StartCoroutine(SetAfterCardInfoTwo(pInfo));
	}
	
	/// <summary>
	/// Timeline from the call: the effect fires at 0 s, and both panels are hidden at 0.3 s.
	/// </summary>
	private IEnumerator SetAfterCardInfoTwo( UserManager.HeroInfo pInfo )
	{
		SetEffect();
		
		yield return new WaitForSeconds(0.3f);
		
		Before.gameObject.SetActive(false);
		After.gameObject.SetActive(false);
		
		StartCoroutine(SetAfterCardInfoThree(pInfo));
	}
	
	private IEnumerator SetAfterCardInfoThree( UserManager.HeroInfo pInfo )
	{
		
		// At about 2.5 s from the start, the After panel appears with ConfirmBtn hidden. The
		// buttons return at about 3.5 s.
		yield return new WaitForSeconds(2.2f);
		Before.gameObject.SetActive(false);
		After.gameObject.SetActive(true);
		After.FindChild("ConfirmBtn").gameObject.SetActive(false);
		
		Transform tCard1 = After.FindChild("UICardItem").FindChild("main");
		
		Texture tImg1 = Managers.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + pInfo.MobIndex);
		tCard1.FindChild("Image").GetComponent<UITexture>().mainTexture = tImg1;
		tCard1.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(pInfo.eProperty);
		
		Transform tStars = tCard1.FindChild("Stars");
		for (int i = 0; i < 7; i++)
		{
			if (i < pInfo.Rating)
				tStars.FindChild("" + i).gameObject.SetActive(true);
			else
				tStars.FindChild("" + i).gameObject.SetActive(false);
		}
		
		if( eSlotState == UICardList.SlotState.Compose )
		{
			After.FindChild("L1").GetComponent<UILabel>().text = LangData.Get("Text_1077");			
		}
		else if( eSlotState == UICardList.SlotState.Evolution )
		{
			After.FindChild("L1").GetComponent<UILabel>().text = LangData.Get("Text_1078");
		}
		
		After.FindChild("info").FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_137");
		// The level shown is always 1, followed by the localized mob name.
		After.FindChild("info").FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_Level") + "1 " + LangData.Get(MobData.I.GetMobInfo(pInfo.MobIndex).Value.Name);
		After.FindChild("ConfirmBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
		
		yield return new WaitForSeconds(1.0f);
		
		// CloseBtn comes back only here, since EquipBtn hid it before the request.
		After.FindChild("ConfirmBtn").gameObject.SetActive(true);
		transform.FindChild("CloseBtn").gameObject.SetActive(true);
		
		isEffecting = false;
		
	}
	
	/// <summary>
	/// Does the same as CloseBtn, except a compose here never opens the achievement popup.
	/// </summary>
	public void OnEscapekey()
	{
		if(isEffecting == true)
		{
			return;
		}
		
		if (isAfter == false)
		{
			SetActive(false);
		}
		else
		{
			if( eSlotState == UICardList.SlotState.Levelup )
			{
			}
			else if(eSlotState == UICardList.SlotState.Compose)
			{
				UICardCompose.GetInst().ComposeResult(pInfo);
				
				SetActive(false);
			}
			else if( eSlotState == UICardList.SlotState.Transcendence )
			{
				
			}
			else if( eSlotState == UICardList.SlotState.Evolution )
			{
				UICardEvolution.GetInst().EvolutionResult(pInfo);
				
				SetActive(false);
			}
			
		}
	}
}
