/*
 * Runs a popup panel for a timed bonus: it shows one monster's details, three timed reward boxes
 * and a fourth final box, along with a countdown. Only one panel exists at a time; SetActive(true)
 * instantiates the prefab, and OnEnable records it in s_inst, which the static helpers read. Start
 * builds the monster panel once and builds the box states; Update and LateUpdate then read the
 * shared user timeBonus state (targetIndex, targetRemainTime, isRecvLastTarget, rewardInfos) every
 * frame to drive the countdown label and the progress bars. Button clicks go to OnBtnClick, which
 * sends reward requests or opens the skill description popup.
 */
using System;
using UnityEngine;

public class UITimeBonus : MonoBehaviour {

	/// <summary>
	/// Holds the live panel. OnEnable sets it and OnDisable clears it, so a deactivated panel
	/// counts as absent.
	/// </summary>
	static private UITimeBonus s_inst;
	/// <summary>
	/// Lazy accessor used only when opening the panel. If no panel exists, it instantiates the
	/// prefab from Resources.
	/// </summary>
	private static UITimeBonus Inst {
		get	{
			if( null == s_inst )
			{
				// The getter never assigns s_inst itself. Unity runs OnEnable synchronously inside
				// Instantiate for an active prefab, and that is what fills s_inst before the
				// return below.
				GameObject obj = GameObject.Instantiate( Resources.Load( "UI/UITimeBonus", typeof( GameObject ) ),
					Vector3.zero, Quaternion.identity ) as GameObject;
				obj.name = "UITimeBonus";
				// The parent is attached first, and then position and scale are reset to zero and
				// one, so the panel sits at its parent's origin at native size.
				CFunc.UIChildAttach( obj );
				obj.gameObject.transform.localPosition = Vector3.zero;
				obj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst this never creates a panel; it returns null when none is open.
	/// </summary>
	public static UITimeBonus GetInst() 
	{
		return s_inst;
	}

	void OnEnable()
	{
		s_inst = this;
	}

	private void OnDisable() 
	{
		// Hides any skill description popup this panel opened, so it does not outlive the panel.
		UIDescPopup.SetActive( false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);

		s_inst = null;
		// Frees the textures this panel loaded from bundles once the panel is gone.
		Resources.UnloadUnusedAssets();
	}
	public static bool GetActive() 
	{
		if( null == s_inst )	return false;
		// Reports activeSelf rather than only checking existence, although s_inst is already null
		// whenever the object is disabled.
		return s_inst.gameObject.activeSelf;
	}
	/// <summary>
	/// Opening goes through Inst, so a second call while a panel is open reuses it instead of
	/// creating a copy.
	/// </summary>
	public static void SetActive(bool bActive) 
	{
		UITimeBonus uip = null;
		if( bActive )
		{
			uip = UITimeBonus.Inst;
		}
		else
		{
			uip = s_inst;
			if( uip )
			{	
				// Deactivating before Destroy makes OnDisable run now, clearing s_inst and hiding
				// the popup at once. Destroy itself only takes effect at the end of the frame, so
				// without this step GetActive would still return true until then.
				if( uip.gameObject.activeSelf)
				{
					uip.gameObject.SetActive(false);
				}
				Destroy( uip.gameObject );
			}
		}
	}

	/// <summary>
	/// Full wait of each of the four boxes, in the same unit as targetRemainTime. LateUpdate uses
	/// it as the denominator of the current box's progress.
	/// </summary>
	private int[] WaitTime = new int[]{ 5*60, 30*60, 60*60, 120*60};
	/// <summary>
	/// Text cached in Start so that Update does not look it up every frame once all rewards are
	/// taken.
	/// </summary>
	private string allRecvRewardText = string.Empty;

	// Use this for initialization
	void Start () 
	{
		SingletonMono<Managers>.I.Sound.EffectSoundPlay( CM_SOUND.SFX_Popup );
		allRecvRewardText	= LangData.Get("Text_1324");

		// lbTime must be found here because Update writes to it every frame, and Start runs before
		// the first Update.
		lbTime = transform.FindChild("Time").GetComponent<UILabel>();

		// Monster details are built only once. Box states are rebuilt later by UpdateBonus and by
		// Update when a countdown reaches zero.
		SetMobInfo();
		SetBonus();
		SetLastBonus();
	}

	/// <summary>
	/// Assigned in the inspector. LateUpdate indexes 0 to 3, so it needs at least four entries in
	/// box order.
	/// </summary>
	public UISlider[] progressbars;
	/// <summary>
	/// Null when the monster lookup fails. The skill buttons in OnBtnClick check this before using
	/// it.
	/// </summary>
	private MobData.MobInfo? MobInfo = null;
	/// <summary>
	/// Set while a countdown is running, so that Update rebuilds the boxes only once, on the frame
	/// the remaining time drops to zero.
	/// </summary>
	private bool isRefresh = false;
	

	private UILabel lbTime;

	/// <summary>
	/// Rebuilds only the box states and the buy button; the monster panel is left as it was.
	/// </summary>
	public void UpdateBonus()
	{
		SetBonus();
		SetLastBonus();
	}

	// set mob info
	void SetMobInfo()
	{
		// The monster comes from the shared timeBonus state, not from a parameter. The same
		// mobIndex also picks the monster image and the final box's piece texture.
		MobInfo	=	MobData.I.GetMobInfo( SingletonMono<Managers>.I.UserInfo.timeBonus.mobIndex );

		// On a failed lookup the whole monster section keeps the prefab's contents.
		if( MobInfo == null )	return;

		Transform mobInfoTr	= transform.FindChild("MobInfo");

		// set attribute
		Transform attributeTr	= mobInfoTr.FindChild("TopAttribute");
		// Each attribute row has a Label and a Sprite child, filled from the same type value
		// through paired text and texture helpers.
		UILabel subLabel	= attributeTr.FindChild("Sub").FindChild("Label").GetComponent<UILabel>();
		subLabel.text		= CFunc.GetUIMobSubText( MobInfo.Value.eSubType );
		UISprite subSprite	= attributeTr.FindChild("Sub").FindChild("Sprite").GetComponent<UISprite>();
		subSprite.spriteName= CFunc.GetUIMobSubTexture( MobInfo.Value.eSubType );
		UILabel mainLabel	= attributeTr.FindChild("Main").FindChild("Label").GetComponent<UILabel>();
		mainLabel.text		= CFunc.GetUIMobMainText( MobInfo.Value.eMainType );
		UISprite mainSprite	= attributeTr.FindChild("Main").FindChild("Sprite").GetComponent<UISprite>();
		mainSprite.spriteName= CFunc.GetUIMobMainTexture( MobInfo.Value.eMainType );
		UILabel attrLabel	= attributeTr.FindChild("Attribute").FindChild("Label").GetComponent<UILabel>();
		attrLabel.text		= CFunc.GetUIMobAttrText( MobInfo.Value.eProperty );
		UISprite attrSprite	= attributeTr.FindChild("Attribute").FindChild("Sprite").GetComponent<UISprite>();
		attrSprite.spriteName= CFunc.GetUIMobAttrTexture( MobInfo.Value.eProperty );

		// skill
		Transform skillsTr = mobInfoTr.FindChild("Skills");
		skillsTr.FindChild("ActiveTab").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_106");
		// An icon is shown only when both the skill index and its icon number are set, meaning
		// greater than -1. Otherwise the icon object is hidden.
		if( MobInfo.Value.SkillIndex0 > -1 &&
			MobInfo.Value.SkillIcon1 > -1 )
		{
			Transform skill0_iconTr = skillsTr.FindChild("skill0").FindChild("icon");
			skill0_iconTr.gameObject.SetActive( true );
			// The texture name is the icon number itself. If it is missing, the icon stays visible
			// with whatever texture the prefab had, and the miss is only logged.
			Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillimage, MobInfo.Value.SkillIcon1.ToString());
			if( tex ){
				skill0_iconTr.GetComponent<UITexture>().mainTexture = tex;
			}else{
				Debug.Log( "Image/Skill/" + MobInfo.Value.SkillIcon1.ToString() + " not exist");
			}
		}
		else
		{
			Transform skill0_iconTr = skillsTr.FindChild("skill0").FindChild("icon");
			skill0_iconTr.gameObject.SetActive( false );
		}
		if( MobInfo.Value.SkillIndex1 > -1 &&
			MobInfo.Value.SkillIcon2 > -1 )
		{
			Transform skill1_iconTr = skillsTr.FindChild("skill1").FindChild("icon");
			skill1_iconTr.gameObject.SetActive( true );
			Texture tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.skillimage, MobInfo.Value.SkillIcon2.ToString());
			if( tex ){
				skill1_iconTr.GetComponent<UITexture>().mainTexture = tex;
			}else{
				Debug.Log( "Image/Skill/" + MobInfo.Value.SkillIcon2.ToString() + " not exist");
			}
		}
		else
		{
			Transform skill1_iconTr = skillsTr.FindChild("skill1").FindChild("icon");
			skill1_iconTr.gameObject.SetActive( false );
		}

		// leader skill
		BuffData.BuffInfo? buffData = null;
		// A missing buff entry, for example from an unset LeaderSkillIndex, falls through to the
		// fallback text below.
		buffData = BuffData.I.GetBuffInfo( MobInfo.Value.LeaderSkillIndex );
		if( buffData.HasValue ){
			string leaderskillStr = LangData.GetBuff( buffData.Value.Desc );
			// Result is the localized prefix, a space and then the buff description.
			leaderskillStr			= string.Format("{0} {1}",LangData.Get("Text_117"), leaderskillStr);
			mobInfoTr.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set( leaderskillStr );
		}else{
			mobInfoTr.FindChild("LeaderSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set( LangData.Get("Text_118") );
		}
		
        // passive skill
        if (MobInfo.Value.PassiveSkillIndexs[0] != -1)
        {
            // Only the first entry of PassiveSkillIndexs is displayed; a value of -1 means none.
            BuffData.BuffInfo? buffData2 = null;
            buffData2 = BuffData.I.GetBuffInfo( MobInfo.Value.PassiveSkillIndexs[0] );
            if( buffData2.HasValue ){
                string passiveSkillStr	= LangData.Get("Text_800") + " " + LangData.GetBuff( buffData2.Value.Desc );
                mobInfoTr.FindChild("PassiveSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set( passiveSkillStr );
            }else{
                mobInfoTr.FindChild("PassiveSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set( LangData.Get("Text_801") );
            }
        }
        else
        {
            mobInfoTr.FindChild("PassiveSkillDesc").FindChild("PartyName").GetComponent<ScrollLabel>().Set( LangData.Get("Text_801") );
        }

		// mobname
		mobInfoTr.FindChild("NameLabel").GetComponent<UILabel>().text = LangData.Get( MobInfo.Value.Name );

		// star
		string starStr				= CFunc.GetRatingTexture( MobInfo.Value.Rating );
		// MakePixelPerfect resizes the sprite to its native size, because rating sprites can
		// differ in width.
		mobInfoTr.FindChild("star").GetComponent<UISprite>().spriteName = starStr;
		mobInfoTr.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();

		// mob image
		Texture mobImageTexture		= SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "mon_image_" + SingletonMono<Managers>.I.UserInfo.timeBonus.mobIndex);
		// If the image is missing, mark0 keeps the prefab texture, with no log.
		if( mobImageTexture ){
			mobInfoTr.FindChild("mark0").GetComponent<UITexture>().mainTexture = mobImageTexture;
			mobInfoTr.FindChild("mark0").GetComponent<UITexture>().MakePixelPerfect();
		}
		// mob bg image
		string mobBgImageStr = "back_0";
		if(MobInfo.Value.eProperty == EUtil.MobProperty.Light){
			mobBgImageStr = "back_2";
		}else if(MobInfo.Value.eProperty == EUtil.MobProperty.Water){
			mobBgImageStr = "back_1";
		}else if(MobInfo.Value.eProperty == EUtil.MobProperty.Fire){
			mobBgImageStr = "back_0";
		}else if(MobInfo.Value.eProperty == EUtil.MobProperty.Wind){
			mobBgImageStr = "back_4";
		}else if(MobInfo.Value.eProperty == EUtil.MobProperty.Earth){
			mobBgImageStr = "back_3";
		}
		Texture bgImageTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, mobBgImageStr.ToString());
		if( bgImageTexture ){
			mobInfoTr.FindChild("mark1").GetComponent<UITexture>().mainTexture = bgImageTexture;
			mobInfoTr.FindChild("mark1").GetComponent<UITexture>().MakePixelPerfect();
		}
	}

	// Set Bonus
	void SetBonus()
	{
		// Only the three timed boxes are handled here; the fourth (Bonus3) has its own rules in
		// SetLastBonus.
		for( int i=0; i<3; i++ ){
			Transform bonusTr = transform.FindChild("Bonus");
			Transform bonusObj = null;
			switch( i ){
			case 0:
				bonusObj = bonusTr.FindChild("Bonus0");
				break;
			case 1:
				bonusObj = bonusTr.FindChild("Bonus1");
				break;
			case 2:
				bonusObj = bonusTr.FindChild("Bonus2");
				break;
			}

			// recv reward
			if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex > i  ){
				bonusObj.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
				bonusObj.FindChild("Box").GetComponent<UISprite>().spriteName = "item_box_B_open";
				bonusObj.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box00";
				bonusObj.FindChild("Lock").gameObject.SetActive( false );
				bonusObj.GetComponent<UIButton>().normalSprite		= "item_box00";
				bonusObj.GetComponent<UIButton>().disabledSprite	= "item_box00";
				// Claimed boxes use the same sprite in normal and disabled states, so disabling
				// the button does not change how they look.
				bonusObj.GetComponent<UIButton>().isEnabled			= false;

				// set reward
				if( SingletonMono<Managers>.I.UserInfo.timeBonus.rewardInfos.Count > i ){
					bonusObj.FindChild("Reward").gameObject.SetActive( true );
					UserManager.TimeBonusReward Info = SingletonMono<Managers>.I.UserInfo.timeBonus.rewardInfos[i];
					Transform reward = bonusObj.FindChild("Reward");
					UISprite starSprite = reward.FindChild("Star").GetComponent<UISprite>();
					// The star is hidden by default; only the Sticker case turns it back on.
					starSprite.gameObject.SetActive(false);

					switch( Info.rType ){
					case EUtil.RewardType.Card:
						{
							Transform card = reward.FindChild("Card");
							card.gameObject.SetActive(true);
							reward.FindChild("Texture").gameObject.SetActive( false );

							// set Image
							MobData.MobInfo? mob = MobData.I.GetMobInfo(Info.subIndex);
							Transform m = card.FindChild("main");

							Texture t1 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mob.Value.Icon);
							m.transform.FindChild("Image").GetComponent<UITexture>().mainTexture		= t1;
							// set Property
							m.transform.FindChild("Property").GetComponent<UISprite>().spriteName	= CFunc.GetUIMobPropertyTexture( mob.Value.eProperty );
							
							// Rating
							Transform tr = m.FindChild("Stars");
							// Seven star slots named 0 to 6 are shown when below Rating. For
							// example, Rating 4 turns on 0 to 3 and turns off 4 to 6.
							for( int j=0; j<7; j++ ){
								if( j < mob.Value.Rating ){
									tr.FindChild( j.ToString()).gameObject.SetActive(true);
								}else{
									tr.FindChild( j.ToString()).gameObject.SetActive(false);
								}
							}
							
							// The Count label holds the monster's name here, not a quantity.
							reward.FindChild("Count").GetComponent<UILabel>().text		= LangData.Get( mob.Value.Name);
						}
						break;
					case EUtil.RewardType.Sticker:
						{
							reward.FindChild("Card").gameObject.SetActive(false);
							reward.FindChild("Texture").gameObject.SetActive( true );
							starSprite.gameObject.SetActive(true);

							// subIndex packs two values. For example, 312 gives rating 3, which
							// picks star_14 below, and sticker id 12, which gives the key
							// Sticker_12.
							int iRating = Info.subIndex / 100;
							Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.itemimage , (Info.subIndex).ToString() + "_0");
							reward.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
							reward.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
							
							// star
							if( iRating == 1 ){
								starSprite.spriteName = "star_12";
								
							}else if( iRating == 2 ){
								starSprite.spriteName = "star_10";
								
							}else if( iRating == 3 ){
								starSprite.spriteName = "star_14";
								
							}else if( iRating == 4 ){
								starSprite.spriteName = "star_08";
							}
							starSprite.MakePixelPerfect();	

							int iStickerID = Info.subIndex % 100;

							// sticker name
							string name = LangData.Get("Sticker_" + iStickerID);
							// Line breaks in the sticker name are flattened so that it fits on the
							// one-line label.
							name			= name.Replace("\n", " ");
							reward.FindChild("Count").GetComponent<UILabel>().text		= name;
						}
						break;
					case EUtil.RewardType.Master:
						{
							reward.FindChild("Card").gameObject.SetActive(false);
							reward.FindChild("Texture").gameObject.SetActive( true );

							// set Image
							MasterData.MasterInfo? mastdata = MasterData.I.GetMasterInfo(Info.subIndex);

							// Value is read without a null check, so subIndex must name an
							// existing master entry.
							Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.playerimage, mastdata.Value.Texture);
							reward.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
							reward.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
							
							reward.FindChild("Count").GetComponent<UILabel>().text		= LangData.Get(mastdata.Value.Name);
						}
						break;
					case EUtil.RewardType.CardPiece:
						{
							reward.FindChild("Card").gameObject.SetActive(false);
							reward.FindChild("Texture").gameObject.SetActive( true );

							// Piece rewards are offset by 1000. For example, subIndex 1005 loads
							// Piece_5 and looks up production entry 5 for the name.
							int pieceType = Info.subIndex - 1000;
							Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.pieceimage , "Piece_" + pieceType);
							reward.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
							reward.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
							
							TrainingProductionData.TrainingProductionInfo trainData = TrainingProductionData.I.GetTrainingProductionInfo( pieceType ).Value;
							// Shown as the piece name, then x, then the amount from nValue.
							reward.FindChild("Count").GetComponent<UILabel>().text		= string.Format("{0} x {1}", LangData.Get( trainData.szPieceName),  Info.nValue); 
						}
						break;
					default:
						{
							reward.FindChild("Card").gameObject.SetActive(false);
							reward.FindChild("Texture").gameObject.SetActive( true );
							// For other reward types, the icon is named after the reward type's
							// integer value and the label shows the reward text and its amount.
							Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.rewardiconimage , "" + ((int)Info.rType));
							reward.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
							reward.FindChild("Count").GetComponent<UILabel>().text		= string.Format("{0} x {1}", CFunc.GetRewardText( Info.rType ) ,  Info.nValue); 
						}
						break;
					}
				}
			}
			else{
				// The label is cleared first, so that only the open current box shows the claim
				// text.
				bonusObj.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
				if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == i ){
					bonusObj.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box01";
					bonusObj.GetComponent<UIButton>().normalSprite			= "item_box01";
					bonusObj.GetComponent<UIButton>().disabledSprite		= "item_box01";

					// wait 
					if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime == 0 ){	// open
						bonusObj.FindChild("Lock").gameObject.SetActive(false);
						bonusObj.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");
						bonusObj.GetComponent<UIButton>().isEnabled = true;
					}else{
						bonusObj.FindChild("Lock").gameObject.SetActive(true);
						bonusObj.GetComponent<UIButton>().isEnabled = false;
					}
				}
				else{
					bonusObj.FindChild("Lock").gameObject.SetActive(true);
					bonusObj.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box00";
					bonusObj.GetComponent<UIButton>().normalSprite		= "item_box00";
					bonusObj.GetComponent<UIButton>().disabledSprite	= "item_box00";
					bonusObj.GetComponent<UIButton>().isEnabled = false;
				}
				// Boxes that are unclaimed, whether current or locked, show the closed box and
				// hide any reward preview left from an earlier build.
				bonusObj.FindChild("Box").GetComponent<UISprite>().spriteName = "item_box_B";
				bonusObj.FindChild("Reward").gameObject.SetActive( false );
			}
		}
	}
	
	// Set Last Bonus
	void SetLastBonus()
	{
		// 상품선택구매버튼
		transform.FindChild("ImmediatelyBuyBtn").FindChild("Label").GetComponent<UILabel>().text =
			string.Format( "{0}\n{1}  {2}", LangData.Get("Text_1325") , LangData.Get("Text_1109") , EtcData.FreeBonus4thPieceCost );

		// Start from the flag: the buy button is visible only while the final reward is not yet
		// received. The branches below can still hide it again.
		transform.FindChild("ImmediatelyBuyBtn").gameObject.SetActive( SingletonMono<Managers>.I.UserInfo.timeBonus.isRecvLastTarget == 0 );

		Transform bonusParent = transform.FindChild("Bonus");
		Transform bonus = bonusParent.FindChild("Bonus3");

		// 기물조각 선택권으로 변경
		Texture t =  SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture( EUtil.AssetBundleData.pieceimage , "Piece_" + SingletonMono<Managers>.I.UserInfo.timeBonus.mobIndex );
		bonus.FindChild("Texture").GetComponent<UITexture>().mainTexture = t;
		bonus.FindChild("Count").GetComponent<UILabel>().text	= "X" + EtcData.FreeBonus4thPieceAmount;

		// recv all reward
		if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == 4 || SingletonMono<Managers>.I.UserInfo.timeBonus.isRecvLastTarget == 1 ){
			bonus.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box00";
			bonus.GetComponent<UIButton>().normalSprite		= "item_box00";
			bonus.GetComponent<UIButton>().disabledSprite	= "item_box00";
			bonus.GetComponent<UIButton>().isEnabled = false;
			transform.FindChild("ImmediatelyBuyBtn").gameObject.SetActive( false );
			bonus.FindChild("Lock").gameObject.SetActive(false);
			bonus.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1324");

		}
		// next bonus
		else if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == 3 ){
			bonus.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box01";
			bonus.GetComponent<UIButton>().normalSprite		= "item_box01";
			bonus.GetComponent<UIButton>().disabledSprite	= "item_box01";
			// wait 
			if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime == 0 ){	// open
				bonus.FindChild("Lock").gameObject.SetActive(false);
				bonus.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");
				bonus.GetComponent<UIButton>().isEnabled = true;
				transform.FindChild("ImmediatelyBuyBtn").gameObject.SetActive( false );
			}else{
				bonus.FindChild("Lock").gameObject.SetActive(true);
				bonus.GetComponent<UIButton>().isEnabled = false;
			}
		}
		else{
			bonus.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
			bonus.FindChild("Lock").gameObject.SetActive(true);
			bonus.FindChild("Back").GetComponent<UISprite>().spriteName = "item_box00";
			bonus.GetComponent<UIButton>().normalSprite		= "item_box00";
			bonus.GetComponent<UIButton>().disabledSprite	= "item_box00";
			bonus.GetComponent<UIButton>().isEnabled = false;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// The panel never changes targetRemainTime; it only reads it each frame.
		if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == 4 )
		{
			lbTime.text = allRecvRewardText;
		}
		else if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime > 0 )
		{
			lbTime.text = CFunc.SecToFullTime( (int)SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime, 0 );
			isRefresh = true;
			
		}
		else
		{
			// Zero or less still shows the formatted time. The boxes are rebuilt only if a
			// countdown was seen running, so a panel opened at zero relies on Start's build
			// instead.
			lbTime.text = CFunc.SecToFullTime( (int)SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime, 0 );
			if( isRefresh )
			{
				isRefresh = false;
				SetBonus();
				SetLastBonus();
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the clicked button's object name, so the prefab's names must match these
	/// strings exactly.
	/// </summary>
	public void OnBtnClick() {

		if( UIButton.current.name.Equals( "Bonus0" ) )
		{
			UIDescPopup.SetActive( false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			// Closes any open skill popup and sends the claim request for box 0. The panel is not
			// rebuilt here.
			SingletonMono<Managers>.I.Web.SendRewardTimeBonus( 0 );
		}
		else if( UIButton.current.name.Equals( "Bonus1" ) )
		{
			UIDescPopup.SetActive( false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			SingletonMono<Managers>.I.Web.SendRewardTimeBonus( 1 );
		}
		else if( UIButton.current.name.Equals( "Bonus2" ) )
		{
			UIDescPopup.SetActive( false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			SingletonMono<Managers>.I.Web.SendRewardTimeBonus( 2 );
		}
		else if( UIButton.current.name.Equals( "Bonus3" ) )
		{
			UIDescPopup.SetActive( false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			SingletonMono<Managers>.I.Web.SendRewardTimeBonus( 3 );
		}
		else if( UIButton.current.name.Equals( "attackBtn" ) )
		{
			// Each skill button toggles the description popup: a click while any popup is open
			// just closes it, even if another button opened it.
			if( UIDescPopup.GetActive() )
			{
				UIDescPopup.SetActive(false, null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			}
			else
			{
				if( MobInfo != null ){
					SkillData.SkillInfo? skillInfo = SkillData.I.GetSkill( MobInfo.Value.AttackIndex );
					if( skillInfo != null )
					{
						// Passes the clicked button as the anchor, with the skill's level-1 name
						// and description and its MP cost.
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.Value.GetName(1) , skillInfo.Value.GetDesc(1) , skillInfo.Value.GetMpConsume() , UIDescPopup.PosDir.Right);
					}
				}
			}
		}
		else if( UIButton.current.name.Equals( "skill0" ) )
		{
			if( UIDescPopup.GetActive() )
			{
				UIDescPopup.SetActive(false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			}
			else
			{
				if( MobInfo != null ){
					SkillData.SkillInfo? skillInfo = SkillData.I.GetSkill( MobInfo.Value.SkillIndex0 );
					if( skillInfo != null )
					{
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.Value.GetName(1) , skillInfo.Value.GetDesc(1) , skillInfo.Value.GetMpConsume() , UIDescPopup.PosDir.Right);
					}
				}
			}
		}       
		else if( UIButton.current.name.Equals( "skill1" ) )
		{
			if( UIDescPopup.GetActive() )
			{
				UIDescPopup.SetActive(false , null , string.Empty , string.Empty , string.Empty , UIDescPopup.PosDir.Right);
			}
			else
			{
				if( MobInfo != null ){
					SkillData.SkillInfo? skillInfo = SkillData.I.GetSkill( MobInfo.Value.SkillIndex1 );
					if( skillInfo != null )
					{
						UIDescPopup.SetActive(true, UIButton.current.gameObject, skillInfo.Value.GetName(1) , skillInfo.Value.GetDesc(1) , skillInfo.Value.GetMpConsume() , UIDescPopup.PosDir.Right);
					}
				}
			}
		}        
		else if( UIButton.current.name.Equals( "CloseBtn" ) )
		{
			// Goes through the static helper so that the singleton is cleared at once.
			UITimeBonus.SetActive( false );
		}
		// buy Reward
		else if( UIButton.current.name.Equals( "ImmediatelyBuyBtn" ) )
		{
			// The cost check is done on the client before any request. With too little currency,
			// only users at level 4 or above are offered the shop; below that, the click does
			// nothing.
			if( SingletonMono<Managers>.I.UserInfo.Jalsanix < EtcData.FreeBonus4thPieceCost ){
				if( SingletonMono<Managers>.I.UserInfo.UserLevel >= 4  )
				{
					PopupManager.P.ShowPopup( EUtil.PopType.YesNo, EUtil.PopupID.None ,
					                                   LangData.Get("Text_48") , LangData.Get("Text_474"),
					                                   (result) => {
						if( result ){
							// The shop tab is chosen before the shop command is sent, and then
							// this panel is closed.
							CFunc.GetUICM().SelectShopTab = EUtil.ShopTab.Jalsanix;
							CFunc.GetUICM().SetUICommand( UIManager.UICommand.Shop, EUtil.MainUIMode.TopMenu );
							UITimeBonus.SetActive( false );
						}
					}, string.Empty, string.Empty, string.Empty);
			   }
			}
			else{
				// With enough currency, the purchase is confirmed first, and the request is sent
				// only when the confirmation is accepted.
				PopupManager.P.ShowPopup( EUtil.MoneyType.Jalsanix, EtcData.FreeBonus4thPieceCost , EUtil.PopupID.None ,
			                                   LangData.Get("Text_49") , LangData.Get("Text_1326"),
			                                   (result) => {
					if( result ){
						SingletonMono<Managers>.I.Web.SendRewardTimeBonusLast();
					}
				});
			}
		}
	}

	public void LateUpdate()
	{
		// Each bar's fill comes from where it sits relative to targetIndex. Bars below it are
		// full, bars above it are empty, and the current bar shows the elapsed fraction.
		for( int i=0; i<4; i++)
		{
			if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == 4 ){
				progressbars[i].value = 1.0f ;
			}
			else if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex == i ){
				float maxWaitTime = WaitTime[i];
				// Elapsed time is the full wait minus the time remaining. For example, box 1 with
				// 600 left gives (1800 - 600) / 1800, about 0.67.
				float time = maxWaitTime - SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime;
				progressbars[i].value = time / maxWaitTime;
			}
			else if( SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex < i )
			{
				progressbars[i].value = 0 ;
			}
			else{
				// Reached when targetIndex is greater than i, meaning that box is already passed.
				progressbars[i].value = 1.0f ;
			}
		}
	}
}
