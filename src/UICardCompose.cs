/*
 * Drives the card compose screen. The left side shows the card selected in the card manager, the
 * right side shows a second card picked from the list, and the screen also shows the gold cost and
 * a compose button that stays disabled until a right card is chosen. It is a lazily created
 * singleton whose instance is registered by OnEnable and cleared by OnDestroy. Open fills the left
 * side through SettCardInfo, and SelectCardInfoRight fills the right label and enables composing.
 * OnBtnCompose checks the slot, gold and slot registration before opening the confirmation popup,
 * and ComposeResult stores the composed card back as the selection and returns to the previous
 * menu.
 */
using UnityEngine;

public class UICardCompose : MonoBehaviour {
	private static UICardCompose s_inst = null;
	/// <summary>
	/// Account ID of the left card set by Open; -1 until a card is opened.
	/// </summary>
	int	nSelectCardIndex = -1;
	Transform				DetailTop;
	Transform				info0;
	Transform				info1;
	public GameObject		CardComposeBtn;
	/// <summary>
	/// Account ID of the card chosen for the right side; -1 until SelectCardInfoRight succeeds with
	/// a known hero and mob.
	/// </summary>
	public int				iRightCardIndex = -1;
	/// <summary>
	/// OnBtnCompose returns at once while this is true, and ComposeResult sets it back to false.
	/// </summary>
	private bool firstBtnClick = false;
	
	public bool FirstBtnClick
	{
		get { return firstBtnClick; }
		set { this.firstBtnClick = value; }
	}
	
	private static UICardCompose Inst
	{
		get
		{
			if( s_inst == null )
			{
				var resource = Resources.Load("UI/UICardCompose", typeof(GameObject));
				var obj = (GameObject)Instantiate( resource, Vector3.zero, Quaternion.identity );
				obj.name = "UICardCompose";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);		
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}
	
	public static UICardCompose GetInst()
	{
		return s_inst;
	}
		
	void OnEnable()
	{
		s_inst = this;
	}
	
	/// <summary>
	/// The reference is cleared on destroy, not on disable, so a deactivated instance that is not
	/// yet destroyed is still returned by GetInst, while GetActive reports false.
	/// </summary>
	void OnDestroy()
	{
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	public void Open( UserManager.HeroInfo pInfo )
	{
		if( pInfo == null )
		{
			return;
		}


		nSelectCardIndex = pInfo.MobAccountID;
		
		SettCardInfo( nSelectCardIndex );
	}

	public void SettCardInfo(int MobAccountID)
	{	
		// Both lookups must succeed before any UI is touched; a missing hero or mob entry leaves
		// the screen unchanged.
		UserManager.HeroInfo hPack = Managers.I.UserInfo.GetHero(MobAccountID);
		if(hPack == null)
			return;
		
		MobData.MobInfo? sData = MobData.I.GetMobInfo(hPack.MobIndex);
		if(sData == null)
			return;

		DetailTop = transform.FindChild("DetailTop");
		DetailTop.FindChild("topname").GetComponent<UILabel>().text = LangData.Get("Text_76");
		DetailTop.FindChild("costbg").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_77");
		
		// info0 and info1 are kept in fields because SelectCardInfoRight later writes the right
		// card's level and name into info1.
		info0 = DetailTop.FindChild("info0");
		info0.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hPack.MobLevel + " " + LangData.Get(sData.Value.Name);
		
		info1 = DetailTop.FindChild("info1");
		info1.FindChild("Label1").GetComponent<UILabel>().text = "---";
		
		Transform tipBg = DetailTop.FindChild("TipBg");
		tipBg.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Tip");
		tipBg.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_79");
		
		// The cost is looked up for one rating above the selected card, so a rating 3 card uses
		// the rating 4 compose cost; OnBtnCompose repeats the same lookup before checking gold.
		int cost = TrainingComposeConfigData.I.GetComposeConfigCost(CFunc.GetUICM().SelectInfo.Rating+1);
		
		transform.FindChild( "ComposeBtn" ).FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_80");
		// The button stays disabled until SelectCardInfoRight picks a second card.
		transform.FindChild( "ComposeBtn" ).GetComponent<UIButton>().isEnabled = false;
		DetailTop.FindChild( "Label2" ).GetComponent<UILabel>().text = cost.ToString();
		
		DetailTop.FindChild( "notice" ).FindChild("noticeLabel").GetComponent<UILabel>().text = LangData.Get("Text_783");
		
		DetailTop.FindChild( "point" ).FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_81");
		
		// MobInfo
		Transform UICardItem = DetailTop.FindChild("UICardItem");
		Transform main = UICardItem.FindChild("main");
		
		Texture t = Managers.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.monimage, "Mon"+sData.Value.Icon );
		main.FindChild( "Image" ).GetComponent<UITexture>().mainTexture = t;
		
		main.FindChild( "Property" ).GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture( hPack.eProperty );
		
		main.FindChild("Level").FindChild( "Label" ).GetComponent<UILabel>().text = LangData.Get("Text_Level") + hPack.MobLevel.ToString();
		
		// The Max marker and the red level text both appear once the level reaches the basic max
		// level.
		main.FindChild("Max").gameObject.SetActive( (hPack.MobLevel >= EtcData.MonsterBasicMAXLevel) );
		if( hPack.MobLevel >= EtcData.MonsterBasicMAXLevel )
		{
			main.FindChild("Level").FindChild( "Label" ).GetComponent<UILabel>().color = Color.red;
		}
		
		Transform lStar = main.FindChild( "Stars" );
		
		// Stars holds children named "0" to "6", and the first Rating of them are shown; rating 3
		// shows 0, 1 and 2 and hides the rest.
		for( int l = 0; l < 7; ++l )
		{
			if( l < hPack.Rating )
			{
				lStar.FindChild( l.ToString() ).gameObject.SetActive( true );
			}
			else
			{
				lStar.FindChild( l.ToString() ).gameObject.SetActive( false );
			}
		}
	}

	public void SetDefaultText( bool visible )
	{
		DetailTop.FindChild( "notice" ).gameObject.SetActive( visible );
	}
	
	void ResetLevelupSlot()
	{
		// The slot button's first child is the card placed in the slot; DestroyImmediate removes
		// it within this call, so childCount checks made right after already see an empty slot.
		Transform cardTrans = CardComposeBtn.transform.GetChild(0);
		if(cardTrans)
		{
			DestroyImmediate(cardTrans.gameObject);
		}			

		UICardList.GetInst().ResetSelectCard();
	}

	public void SelectCardInfoRight( int MobAccountID )
	{
		UserManager.HeroInfo hPack = Managers.I.UserInfo.GetHero(MobAccountID);
		if(hPack == null)
			return;
		
		MobData.MobInfo? sData = MobData.I.GetMobInfo(hPack.MobIndex);
		if(sData == null)
			return;
		
		iRightCardIndex = MobAccountID;

		info1.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_Level") + hPack.MobLevel + " " + LangData.Get(sData.Value.Name);
		transform.FindChild( "ComposeBtn" ).GetComponent<UIButton>().isEnabled = true;				
	}

	public void OnBtnCompose()
	{
		if(firstBtnClick == true)
			return;
		
		int slotMobIndex = -1;
		Transform cardTrans = null;
		// A card in the compose slot is a child named with its account ID; with no child,
		// slotMobIndex stays -1 and only the empty-slot notice is shown.
		if(CardComposeBtn.transform.childCount > 0)
		{
			cardTrans = CardComposeBtn.transform.GetChild(0);
			if(cardTrans)
			{
				slotMobIndex = int.Parse(cardTrans.name);
			}
		}

		if(slotMobIndex == -1)
		{
			PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.ComposeNoneSlot, LangData.Get("Text_82"), LangData.Get("Text_83")
			                         , (bool result) => { 
				if(result)
				{
					return;
				}
				else
				{
					return;
				}
			}, string.Empty, string.Empty, string.Empty );
		}
		else
		{
			int cost = TrainingComposeConfigData.I.GetComposeConfigCost(CFunc.GetUICM().SelectInfo.Rating+1);
			// When gold is short, only players at user level 4 or above are offered a jump to the
			// shop's charge tab; lower levels return without a popup.
			if(cost > Managers.I.UserInfo.Gold)
			{
				// 금액 모자라면 상점으로 보낸다
				if( Managers.I.UserInfo.UserLevel >= 4 )
				{
					PopupManager.P.ShowPopup( EUtil.PopType.YesNo, EUtil.PopupID.NoneGold, LangData.Get("Text_48"), LangData.Get("Text_1173")
					                         , (bool result) => { 
						if(result == true)
						{
							CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Charge;
							CFunc.GetUICM().SetUICommand(UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu);
						}
					}, string.Empty, string.Empty, string.Empty );
				}
				return;
			}

			// If either card is registered in a slot, the player must confirm releasing it before
			// the compose info popup opens; otherwise the popup opens directly.
			bool bSelect = Managers.I.UserInfo.CheckSlotExistMob(CFunc.GetUICM().SelectInfo.MobAccountID);
			bool bCompose = Managers.I.UserInfo.CheckSlotExistMob(slotMobIndex);
			UserManager.HeroInfo hInfo = Managers.I.UserInfo.GetHero(CFunc.GetUICM().SelectInfo.MobAccountID);
			
			if(bSelect || bCompose)
			{				
				PopupManager.P.ShowPopup( EUtil.PopType.YesNo, EUtil.PopupID.SlotReset, LangData.Get("Text_82"), LangData.Get("Text_86")
			                         , (bool result) => { 
					if(result)
					{
						// 슬롯에 등록된 몬스터 해제               
						UIPopupInfo2.SetActive( true, UICardList.SlotState.Compose, hInfo, false, slotMobIndex );  
					}
					else
					{
						return;
					}

				}, string.Empty, string.Empty, string.Empty );
			}
			else
			{
				UIPopupInfo2.SetActive( true, UICardList.SlotState.Compose, hInfo, false, slotMobIndex );  
			}
		}		
	}

	public void ComposeResult( UserManager.HeroInfo hInfo )
	{
		// The composed card becomes the manager's selected card before BackMenu runs, and the
		// click lock is released afterwards.
		CFunc.GetUICM().SelectInfo = hInfo;
		CFunc.GetUICM().BackMenu();

		firstBtnClick = false;
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public static bool GetActive()
	{
		if ( s_inst == null )
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive)
	{
		UICardCompose inst = null;
		if( bActive == true )
		{
			inst = UICardCompose.Inst;
		}
		else
		{
			inst = UICardCompose.s_inst;
			
			if(inst)
			{
				if(inst.gameObject.activeSelf == true)
					inst.gameObject.SetActive(false);
				Destroy(inst.gameObject);
			}
		}
	}
}
