/*
 * Shows a single notice mail as a popup, with its title, its note text and up to five attached
 * gifts, and lets the player claim those gifts. A caller uses the static SetActive(true, ...) to
 * create or reuse the one tracked popup and hand it the mail. Start then runs on a later frame and
 * reads that mail. It sets the state of the decide button and fills the gift slots through
 * SetNoticeMailSetting. The static s_inst is the shared handle: OnEnable sets it and OnDisable
 * clears it. Pressing decide either closes the popup or sends a claim request for the mail.
 */
using UnityEngine;

#pragma warning disable 109

public class UIMailNoticePopup : MonoBehaviour {
	//Inst
	private static UIMailNoticePopup s_inst;
	public GameObject gDecide;
	EUtil.MailPostType mPType = EUtil.MailPostType.Gift;
	/// <summary>
	/// The mail being shown. Only SetActive(true, ...) assigns it, and it must be non-null before
	/// Start runs, because Start and OnBtnClick read it without checks.
	/// </summary>
	MailManager.NoticePost noticeMail;
	/// <summary>
	/// Gift slots that SetNoticeMailSetting indexes from 0 to 4, so the array needs at least five
	/// entries.
	/// </summary>
	public GameObject[] items;


	private static UIMailNoticePopup Inst {
		get {
			if(s_inst == null) {
				// Instantiating the active prefab runs OnEnable at once, which sets s_inst, so the
				// getter returns the new component. If the prefab lacks this component, s_inst
				// stays null.
				GameObject goPopup = (GameObject)Instantiate(Resources.Load("UI/UIMailNoticePopup", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				goPopup.name = "UIMailNoticePopup";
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
		// Clearing the handle here lets the next Inst call build a fresh popup once this one is
		// hidden or destroyed.
		s_inst = null;
		Resources.UnloadUnusedAssets();
	}

	// Use this for initialization
	void Start () {
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(CM_SOUND.SFX_Popup);
        gDecide.gameObject.transform.Find("Label").GetComponent<UILabel>().text = LangData.Get("Text_773");
		transform.Find("GetLabel").GetComponent<UILabel>().text = string.Empty;
		// A mail already claimed disables decide and shows GetLabel. An unclaimed mail disables
		// decide when it has no gifts and enables it when it has gifts. GetLabel stays hidden in
		// both unclaimed cases.
		if(noticeMail.IsGetGift)
		{
			gDecide.GetComponent<UIButton>().isEnabled = false;	
			transform.Find("GetLabel").gameObject.SetActive(true);
		}
		else
		{
			if(noticeMail.Gifts.Count <= 0)
			{
				gDecide.GetComponent<UIButton>().isEnabled = false;	
				transform.Find("GetLabel").gameObject.SetActive(false);
			}
			else
			{
				gDecide.GetComponent<UIButton>().isEnabled = true;	
				transform.Find("GetLabel").gameObject.SetActive(false);
			}
		}
		transform.FindChild("Label1").GetComponent<UILabel>().text = noticeMail.Title;
		SetNoticeMailSetting();
	}
	
	void SetNoticeMailSetting()
	{
		transform.FindChild("Texts").GetComponent<UITextList>().Add(noticeMail.Note);
		// Always walks five slots. Slot i shows gift i while i is below the gift count and is
		// hidden otherwise. With 2 gifts, slots 2 to 4 are hidden, and gifts past the fifth are
		// never shown.
		for(int i = 0; i < 5; i++)
		{
			GameObject goGift = items[i];
			if(i < noticeMail.Gifts.Count)
			{
				MailManager.MailGift gift = noticeMail.Gifts[i];
				Transform texture = items[i].transform.FindChild("icon");
				Transform card = items[i].transform.FindChild("card");
				UISprite star = items[i].transform.FindChild("Star").GetComponent<UISprite>();
				// Star is hidden by default, and only the sticker branch turns it back on.
				star.gameObject.SetActive(false);
				UILabel label = items[i].transform.FindChild("Label").GetComponent<UILabel>();
				switch(gift.rewardType)
				{
				case EUtil.RewardType.Card:
					{
						texture.gameObject.SetActive(false);
						card.gameObject.SetActive(true);

						// GetMobInfo returns a nullable, and the Value reads below throw
						// InvalidOperationException when it holds no info.
						System.Nullable<MobData.MobInfo> mobInfo = MobData.I.GetMobInfo(gift.RewardSubIndex);

						Transform tMain = card.FindChild("main");
						card.transform.FindChild("main/Image").GetComponent<UITexture>().mainTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.illustimage, "Mon" + mobInfo.Value.Icon);
						tMain.transform.FindChild("Property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
						Transform tStars = tMain.FindChild("Stars");
						// There are seven star children named 0 to 6, and the first Rating of them
						// are shown. For example, Rating 3 shows 0, 1 and 2 and hides 3 to 6.
						for(int j = 0; j < 7; j++)
						{
							if (j < mobInfo.Value.Rating){
								tStars.FindChild(j.ToString()).gameObject.SetActive(true);
							}
							else{
								tStars.FindChild(j.ToString()).gameObject.SetActive(false);
							}
						}

						label.text = LangData.Get(mobInfo.Value.Name);
					}
					break;
				case EUtil.RewardType.Sticker:
					{
						texture.gameObject.SetActive(true);
						card.gameObject.SetActive(false);
						star.gameObject.SetActive(true);
						Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, string.Format("{0}_0", gift.RewardSubIndex));
						texture.GetComponent<UITexture>().mainTexture = itemTexture;
						texture.GetComponent<UITexture>().MakePixelPerfect();

						// RewardSubIndex packs two values. For 312, the name key is Sticker_12
						// (312 % 100), the star index is 3 (312 / 100) and the texture key is
						// 312_0.
						int itemIndex = gift.RewardSubIndex % 100;
						string itemName = LangData.Get(string.Format("Sticker_{0}", itemIndex));
						itemName = itemName.Replace("\n", " ");
						label.text = itemName;

						int iStarIndex = gift.RewardSubIndex / 100;
						// A star index outside 1 to 4 leaves the sprite name as the prefab set it.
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
						// Piece sub-indexes are offset by 1000. For example, 1005 gives piece
						// index 5, texture Piece_5, and the same index for the name lookup.
						int pieceIndex = gift.RewardSubIndex - 1000;
						Texture itemTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_"+pieceIndex);
						texture.GetComponent<UITexture>().mainTexture = itemTexture;
                        texture.GetComponent<UITexture>().MakePixelPerfect();
						TrainingProductionData.TrainingProductionInfo pieceInfo = (TrainingProductionData.I.GetTrainingProductionInfo(pieceIndex)).Value;
						label.text = string.Format("{0}\n{1}", LangData.Get(pieceInfo.szPieceName), gift.RewardValue);
					}
					break;
				default:
					{
						texture.gameObject.SetActive(true);
						card.gameObject.SetActive(false);
						string rewardTexturePath = string.Format("Image/RewardIcon/{0}", (int)gift.rewardType);
						// Other reward types use their numeric enum value as the icon key, and the
						// label shows the type text above the amount.
						Texture rewardTexture = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)gift.rewardType).ToString());
				        texture.GetComponent<UITexture>().mainTexture = rewardTexture;
						string rewardText = CFunc.GetRewardText(gift.rewardType);
						label.text = string.Format("{0}\n{1}",rewardText, gift.RewardValue);
					}
					break;
				}
			}
			else
			{
				goGift.SetActive(false);
			}
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void Close(){
		Destroy(gameObject);
	}
	
	public void OnBtnClick() {	
		// Only the button named decide is handled. When the mail is already claimed or has no
		// gifts, the popup just closes. Otherwise a claim request is sent for this mail with the
		// Notice post type, and the popup stays open.
		if (UIButton.current.name.Equals("decide")) {
			if(noticeMail.IsGetGift || noticeMail.Gifts.Count <= 0){
				Destroy(gameObject);
			}else{
				SingletonMono<Managers>.I.Web.SendGetPostGift(noticeMail.Index, EUtil.MailPostType.Notice, 0);
            }
		}
	}

	#region Static
	// GetInst
	public static UIMailNoticePopup GetInst() { 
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
	public static void SetActive(bool bActive, EUtil.MailPostType mPType, MailManager.NoticePost noticemail = null) { 
		UIMailNoticePopup goPopup = null;
		if(bActive){
			goPopup = Inst;
			goPopup.noticeMail = noticemail;
			goPopup.mPType = mPType;
		}else{
			goPopup = s_inst;
			if(goPopup)						
			{
				// Deactivating first runs OnDisable now and clears s_inst at once, while Destroy
				// only removes the object at the end of the frame.
				if(goPopup.gameObject.activeSelf) {
					goPopup.gameObject.SetActive(false);
				}
				Destroy(goPopup.gameObject);
			}
		}
	}
	#endregion
}
