/*
 * Shows a reward result popup after mail is claimed, either for one gift or for a claim-all
 * result. SetActive(true, ...) creates or reuses the tracked popup and stores the mode, post type,
 * gift and friendship total. Start runs on a later frame, fills the main panel from those values
 * and then starts ShowPopup. ShowPopup plays the opening effects and reveals the panel in timed
 * steps. SetGiftSetting draws a single gift, while a claim-all result shows either a friendship
 * point total or one fixed text. The static s_inst, set in OnEnable and cleared in OnDisable, is
 * the shared handle, and the decide button closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 109
public class UIMailPopup : MonoBehaviour {
	//Inst
	private static UIMailPopup s_inst;
	public GameObject gDecide;
	/// <summary>
	/// True for a claim-all result. In that case Start ignores gift and uses mPType and
	/// allFriendShipCount instead.
	/// </summary>
	bool isAll = false;
	/// <summary>
	/// The single gift to show. It must be non-null when isAll is false, because SetGiftSetting
	/// reads it without checks.
	/// </summary>
	MailManager.MailGift gift;
	EUtil.MailPostType mPType = EUtil.MailPostType.Gift;
	/// <summary>
	/// The total friendship points shown in the claim-all friendship case.
	/// </summary>
	int allFriendShipCount = 0;

	/// <summary>
	/// Effect objects that ShowPopup spawns. They are parented under this popup, so they are
	/// destroyed together with it.
	/// </summary>
	GameObject popupEffect;
	GameObject rewardEffect;

	private static UIMailPopup Inst {
		get {
			if(s_inst == null) {
				// Instantiating the active prefab runs OnEnable immediately, which sets s_inst
				// before the getter returns it.
				GameObject goPopup = (GameObject)Instantiate(Resources.Load("UI/UIMailPopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				goPopup.name = "UIMailPopup";
				CFunc.UIChildAttach(goPopup);
				goPopup.gameObject.transform.localPosition = new Vector3(0,0,-200);
				goPopup.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}

	}
	void OnEnable(){
		s_inst = this;
	}

	void OnDisable(){
		// Clearing the handle here lets the next Inst call create a new popup once this one is
		// disabled or destroyed.
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	void Start () {
		Transform tMain = transform.FindChild("main");
		gDecide.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
		tMain.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_49");
		// Star is hidden by default, and only the sticker branch of SetGiftSetting shows it again.
		tMain.FindChild("Star").gameObject.SetActive(false);
		// There are three layouts. A single gift goes through SetGiftSetting. A claim-all result
		// with the friendship post type shows the friendship icon and the total. Any other
		// claim-all result hides the icon, card and bgbox and shows one fixed text.
		if(!isAll)
		{
			SetGiftSetting();
		}else{
			if(mPType == EUtil.MailPostType.FreindShipPointPost)
			{
				tMain.FindChild("card").gameObject.SetActive(false);
				tMain.FindChild("icon").gameObject.SetActive(true);
				Texture rewardTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)EUtil.RewardType.FriendShipPoint).ToString());
				tMain.FindChild("icon").GetComponent<UITexture>().mainTexture = rewardTexture;
				tMain.FindChild("icon").GetComponent<UITexture>().MakePixelPerfect();
				int rewardValue = 0;
				if(isAll)
				{
					rewardValue = allFriendShipCount;
				}else{
					rewardValue = gift.RewardValue;
				}
				tMain.FindChild("Label2").GetComponent<UILabel>().text = string.Format("{0} {1} {2}", LangData.Get("Text_563"),rewardValue, LangData.Get("Text_790"));
			}else{
				tMain.FindChild("icon").gameObject.SetActive(false);
				tMain.FindChild("card").gameObject.SetActive(false);
				tMain.FindChild("bgbox").gameObject.SetActive(false);
				tMain.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_680");
			}
		}

		// The coroutine starts last, so the panel is already filled when ShowPopup reveals it.
		StartCoroutine(ShowPopup());
	}

	System.Collections.IEnumerator ShowPopup(){
		// Hides the panel, plays the popup sound and spawns ui_popup, then waits 0.25 s. It then
		// shows the panel and waits 0.1 s more. Finally it plays the reward sound and spawns a
		// second effect at the bgbox position, about 0.35 s after the start.
		Transform tMain = transform.FindChild("main");
		tMain.gameObject.SetActive(false);
		if(popupEffect != null){
			DestroyImmediate(rewardEffect);
		}
		if(rewardEffect != null){
			DestroyImmediate(rewardEffect);
		}
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        popupEffect = (GameObject) ((GameObject) Instantiate(Resources.Load("Effect/ui_popup", typeof(GameObject))));
		popupEffect.name = "ui_popup";
		popupEffect.transform.parent = transform;
		popupEffect.transform.localScale = Vector3.one;
		popupEffect.transform.localPosition = Vector3.zero;

		yield return new WaitForSeconds(0.25f);

		tMain.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Reward_Effect);
        rewardEffect = (GameObject) ((GameObject) Instantiate(Resources.Load("Effect/ui_non", typeof(GameObject))));
		rewardEffect.name = "effect";
		rewardEffect.transform.parent = tMain;
		rewardEffect.transform.localScale = Vector3.one;
		// bgbox is looked up even when Start has deactivated it, because FindChild also finds
		// inactive children.
		rewardEffect.transform.localPosition = tMain.FindChild("bgbox").localPosition;
	}
	void SetGiftSetting()
	{
		Transform tMain = transform.FindChild("main");
		Transform texture = tMain.FindChild("icon");
		Transform card = tMain.FindChild("card");
		UILabel label = tMain.FindChild("Label2").GetComponent<UILabel>();
		// The layout is chosen by reward type, and each label ends with the Text_790 string.
		switch(gift.rewardType)
		{
		case EUtil.RewardType.Card:
			{
				texture.gameObject.SetActive(false);
				card.gameObject.SetActive(true);
				System.Nullable<MobData.MobInfo> mobInfo = MobData.I.GetMobInfo(gift.RewardSubIndex);
				Transform tMain2 = card.FindChild("main");
				card.transform.FindChild("main/Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.illustimage, "Mon" + mobInfo.Value.Icon);
				tMain2.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
				Transform tStars = tMain2.FindChild("Stars");
				// There are seven star children named 0 to 6, and the first Rating of them are
				// shown. For example, Rating 4 shows 0 to 3 and hides 4 to 6, and a rating above 7
				// still shows only seven.
				for(int j = 0; j < 7; j++)
				{
					if (j < mobInfo.Value.Rating){
						tStars.FindChild(j.ToString()).gameObject.SetActive(true);
					}
					else{
						tStars.FindChild(j.ToString()).gameObject.SetActive(false);
					}
				}
				string mobName = LangData.Get(mobInfo.Value.Name);
				label.text = string.Format("{0} {1}",mobName, LangData.Get("Text_790"));            
			}
			break;
		case EUtil.RewardType.Sticker:
			{
				texture.gameObject.SetActive(true);
				card.gameObject.SetActive(false);
				UISprite star = tMain.FindChild("Star").GetComponent<UISprite>();
				star.gameObject.SetActive(true);
				Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, string.Format("{0}_0", gift.RewardSubIndex));
				texture.GetComponent<UITexture>().mainTexture = itemTexture;
                texture.GetComponent<UITexture>().MakePixelPerfect();
				// For sub-index 208, the name key is Sticker_8, the star index is 2 and the
				// texture key is 208_0. A star index outside 1 to 4 keeps the prefab's sprite.
				int itemIndex = gift.RewardSubIndex % 100;
				string itemName = LangData.Get(string.Format("Sticker_{0}", itemIndex));
				itemName = itemName.Replace("\n", " ");
				label.text = string.Format("{0} {1}", itemName, LangData.Get("Text_790"));
				int iStarIndex = gift.RewardSubIndex / 100;

				if(iStarIndex == 1){
					star.spriteName = "star_12";
				}else if(iStarIndex == 2){
					star.spriteName = "star_10";
				}else if(iStarIndex == 3){
					star.spriteName = "star_14";
				}else if(iStarIndex == 4){
					star.spriteName = "star_08";
				}
				star.MakePixelPerfect();
			}
			break;
		case EUtil.RewardType.CardPiece:
			{
				texture.gameObject.SetActive(true);
				card.gameObject.SetActive(false);
				// Piece sub-indexes are offset by 1000. For example, 1012 gives piece index 12 and
				// texture Piece_12.
				int pieceIndex = gift.RewardSubIndex - 1000;
				Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_"+pieceIndex);
				texture.GetComponent<UITexture>().mainTexture = itemTexture;
                texture.GetComponent<UITexture>().MakePixelPerfect();
				// Value throws InvalidOperationException when no production info exists for
				// pieceIndex.
				TrainingProductionData.TrainingProductionInfo pieceInfo = (TrainingProductionData.I.GetTrainingProductionInfo(pieceIndex)).Value;
				label.text = string.Format("{0} {1} {2}", LangData.Get(pieceInfo.szPieceName),gift.RewardValue, LangData.Get("Text_790"));
			}
			break;
		default:
			{
				texture.gameObject.SetActive(true);
				card.gameObject.SetActive(false);
				string rewardTexturePath = string.Format("Image/RewardIcon/{0}", (int)gift.rewardType);
				// Other reward types use their numeric enum value as the icon key and show the
				// type text, the amount and Text_790.
				Texture rewardTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)gift.rewardType).ToString());
				texture.GetComponent<UITexture>().mainTexture = rewardTexture;
				string rewardText = CFunc.GetRewardText(gift.rewardType);
				label.text = string.Format("{0} {1} {2}",rewardText, gift.RewardValue, LangData.Get("Text_790"));
			}
			break;
		}
	}
	void Update () {
	}
	public void OnSubmit(string sz)
	{

	}
	public void OnBtnClick() {	
		// Only the decide button is handled, and it simply destroys the popup.
		if (UIButton.current.name.Equals("decide")) {
			Destroy(gameObject);
		}
	}
	#region Static
	// GetInst
	public static UIMailPopup GetInst() { 
		return s_inst; 
	}
	
	// Check if active
	public static bool GetActive() { 
		// Returns false when no popup exists, and otherwise the popup's own active flag.
		if(s_inst == null)
		{
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	// Destroy If its active
	public static void SetActive(bool bActive, bool isAll = false, EUtil.MailPostType mPType = default, MailManager.MailGift gift = null, int allFriendShipCount = 0) { 
		UIMailPopup goPopup = null;
		if(bActive){
			goPopup = Inst;
			goPopup.isAll = isAll;
			goPopup.gift = gift;
			goPopup.mPType = mPType;
			goPopup.allFriendShipCount = allFriendShipCount;
		}else{
			goPopup = s_inst;
			if(goPopup)						
			{
				// Deactivating first runs OnDisable now and clears s_inst at once, while Destroy
				// only takes effect at the end of the frame.
				if(goPopup.gameObject.activeSelf) {
					goPopup.gameObject.SetActive(false);
				}
				Destroy(goPopup.gameObject);
			}
		}
	}
	#endregion
}
