/*
 * Shows the rewards earned for a finished quest and, for four set quests, the master granted with
 * them. SetActive(true) creates the panel through Inst and stores the quest index, reward list and
 * level-up flag on it. Unity calls Start on a later frame, so InitData reads values that are
 * already set. InitData hides every reward panel and passes each reward to SettingReward, which
 * fills the panel for that type. OnEscapekey closes the panel, restores the village camera and may
 * open an achievement or review popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuestResult : MonoBehaviour
{
	private static UIQuestResult s_inst;
	public Transform btn;
	public Transform hero;
	public Transform item;
	public Transform jalsanix;
	public Transform gold;
	public Transform exp;
	public Transform piece;
	public Transform master;
	public Transform LevelUpEffect;
	
	public List<UserManager.RewardItem> rewardItem;
	private bool isLevelup=false;
	
	/// <summary>
	/// These are the quests that also grant a master. The same numbers appear as the cases in
	/// SettingReward that pick Quest1 to Quest4.
	/// </summary>
	private const int QUESTNUM1 = 7;
	private const int QUESTNUM2 = 17;
	private const int QUESTNUM3 = 29;
	private const int QUESTNUM4 = 40;
	
	private static UIQuestResult Inst
	{
		get
		{
			if(s_inst == null)
			{
				GameObject pInst = Instantiate (Resources.Load ("UI/UIQuestResult", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				pInst.name = "UIQuestResult";
				CFunc.UIChildAttach(pInst);
				
				pInst.gameObject.transform.localPosition = new Vector3(0, 0, -10);
				pInst.gameObject.transform.localScale    = Vector3.one;
			}
			return s_inst;
		}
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
	
	void Start ()
	{
		InitData();
	}
	
	
	void InitData()
	{		
		// iQuestIndex must already have been stored by SetActive; it stays -1 on an instance
		// created any other way.
		QuestData.QuestInfo iInfo =QuestData.I.GetQuest(iQuestIndex).Value;
		transform.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_1106");
		transform.FindChild("Label2").GetComponent<UILabel>().text = LangData.Get("Text_1107");
		transform.FindChild("btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_48");
		
		if(isLevelup == true)
		{
			LevelUpEffect.gameObject.SetActive(true);
		}
		// All reward panels start hidden so that only the types present in rewardItem appear. The
		// level-up effect is only ever switched on here, never off.
		gold.gameObject.SetActive(false);		
		hero.gameObject.SetActive(false);
		item.gameObject.SetActive(false);
		jalsanix.gameObject.SetActive(false);
		exp.gameObject.SetActive(false);
		piece.gameObject.SetActive(false);
		master.gameObject.SetActive(false);		
		
		// If the quest's reward index has no reward data, the method stops with every panel still
		// hidden, even when rewardItem has entries.
		if(!RewardData.I.GetRewardInfo(iInfo.RewardIndex).HasValue ) 
			return;
		
		if(rewardItem != null && rewardItem.Count > 0) 
		{
			for(int i=0;i<rewardItem.Count;i++)
			{
				// Entries of type None are skipped. Two rewards of the same type share one panel,
				// so the later entry overwrites the earlier one's text.
				if(rewardItem[i].rType != EUtil.RewardType.None)
				{
					Debug.Log("@#$@#$"+rewardItem[i].rType);
					if(iQuestIndex == QUESTNUM1 || iQuestIndex == QUESTNUM2 || 
					   iQuestIndex == QUESTNUM3 || iQuestIndex == QUESTNUM4)
					{
						SettingReward(iInfo, rewardItem[i], true);
					}
					else
					{
						SettingReward(iInfo, rewardItem[i], false);
					}
				}
			}			
		}		
	}
	
	
	
	/// <summary>
	/// Turns on the panel for pD's reward type and fills its image and labels. When isMaster is
	/// set, it also fills the master panel for the current quest index.
	/// </summary>
	void SettingReward(QuestData.QuestInfo qInfo, UserManager.RewardItem pD, bool isMaster=false)
	{
		switch(pD.rType)
		{
		case EUtil.RewardType.Gold:
			{
				gold.gameObject.SetActive(true);
				
				gold.FindChild("text").GetComponent<UILabel>().text = LangData.Get("Text_Gold");
				gold.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			}
			break;
		case EUtil.RewardType.Jalsanix:
			{
				jalsanix.gameObject.SetActive(true);
				
				jalsanix.FindChild("text").GetComponent<UILabel>().text = LangData.Get("Text_1109");//jalsanix
				jalsanix.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			}
			break;
		case EUtil.RewardType.Card:
			{
				hero.gameObject.SetActive(true);
				
				MobData.MobInfo mobInfo = MobData.I.GetMobInfo(pD.SubIndex).Value;
				
				Texture monImage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon"+ mobInfo.Icon);			
				hero.FindChild("img").GetComponent<UITexture>().mainTexture = monImage;			
				hero.FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture( mobInfo.eProperty );
				hero.FindChild("Result").GetComponent<UILabel>().text = LangData.Get( mobInfo.Name );		
				
				UISprite sStar = hero.transform.FindChild("star").GetComponent<UISprite>();
				// Ratings 1 to 7 each map to a star sprite. Any other rating keeps the sprite
				// already set, which MakePixelPerfect then resizes.
				if(mobInfo.Rating == 1)
				{
					sStar.spriteName = "star_13";	
				}
				else if(mobInfo.Rating == 2)
				{
					sStar.spriteName = "star_09";
				}
				else if(mobInfo.Rating == 3)
				{
					sStar.spriteName = "star_12";
				}
				else if(mobInfo.Rating == 4)
				{
					sStar.spriteName = "star_10";
				}
				else if(mobInfo.Rating == 5)
				{
					sStar.spriteName = "star_14";
				}
				else if(mobInfo.Rating == 6)
				{
					sStar.spriteName = "star_08";
				}
				else if(mobInfo.Rating == 7)
				{
					sStar.spriteName = "star_11";
				}
				sStar.MakePixelPerfect();
			}
			break;
		case EUtil.RewardType.Exp:
			{
				exp.gameObject.SetActive(true);		
				
				exp.FindChild("text").GetComponent<UILabel>().text = "EXP";//EXP
				exp.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			}
			break;
		case EUtil.RewardType.Sticker:
			{
				item.gameObject.SetActive(true);
				
				// SubIndex holds a category in the hundreds and a sticker number below that. For
				// 215, category 2 picks "star_10", the texture is "215_0" and the text key is
				// "Sticker_15". Categories outside 1 to 4 keep the existing star.
				int iCategory = pD.SubIndex/100;
				switch(iCategory)
				{
				case 1:
					item.FindChild("star").GetComponent<UISprite>().spriteName = "star_12";	
					break;
				case 2:
					item.FindChild("star").GetComponent<UISprite>().spriteName = "star_10";
					break;
				case 3:
					item.FindChild("star").GetComponent<UISprite>().spriteName = "star_14";
					break;
				case 4:
					item.FindChild("star").GetComponent<UISprite>().spriteName = "star_08";
					break;
				}
				item.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
				Texture skillimage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, pD.SubIndex+"_0");
				item.FindChild("img").GetComponent<UITexture>().mainTexture = skillimage;							
				
				int idemasu = pD.SubIndex % 100;		
				string sText = LangData.Get(string.Format("Sticker_{0}", idemasu));
				// Line breaks in the sticker text become spaces, keeping the name on one line.
				sText = sText.Replace("\n", " ");
				item.FindChild("Result").GetComponent<UILabel>().text = sText;
			}
			break;
		case EUtil.RewardType.CardPiece:
			{
				piece.gameObject.SetActive(true);
				
				// Card piece ids are offset by 1000. SubIndex 1003 loads "Piece_3" and looks up
				// production entry 3 for the name, shown as "name x count".
				int iTrainingProductId = pD.SubIndex - 1000;
				Texture cardpieceimage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_"+iTrainingProductId);			
				piece.FindChild("img").GetComponent<UITexture>().mainTexture = cardpieceimage;
				
				TrainingProductionData.TrainingProductionInfo sInfo = TrainingProductionData.I.GetTrainingProductionInfo(iTrainingProductId).Value;
				piece.FindChild("Result").GetComponent<UILabel>().text = string.Format("{0} x {1}", LangData.Get(sInfo.szPieceName), pD.Value);
			}
			break;
		default:
			{
				// Any other non-Master type reuses the piece panel, with its icon named after the
				// enum's integer value. A Master entry fills no panel in this switch.
				if(pD.rType != EUtil.RewardType.Master)
				{
					piece.gameObject.SetActive(true);
				
					Texture cardpieceimage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)pD.rType).ToString());			
					piece.FindChild("img").GetComponent<UITexture>().mainTexture = cardpieceimage;
									
					piece.FindChild("Result").GetComponent<UILabel>().text = string.Format("{0} x {1}", CFunc.GetRewardText(pD.rType), pD.Value);
				}
			}
			break;
		}
		
		
		if(isMaster)
		{
			master.gameObject.SetActive(true);
			
			// With FirstMasterIndex at -1 or lower no lookup is made. The master panel is still
			// shown with its prefab content, and only a log line is written.
			if(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex > -1)
			{
				int masterIndex = 0;
				// The quest index picks which of the row's four fields holds the master to show;
				// masterIndex stays 0 for any other quest.
				switch(iQuestIndex)
				{
				case 7:
					{
						QuestRewardMaster.QuestMasterInfo questMasterInfo = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value;
						masterIndex = questMasterInfo.Quest1;
					}
					break;
				case 17:
					{
						QuestRewardMaster.QuestMasterInfo questMasterInfo = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value;
						masterIndex = questMasterInfo.Quest2;
					}
					break;
				case 29:
					{
						QuestRewardMaster.QuestMasterInfo questMasterInfo = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value;
						masterIndex = questMasterInfo.Quest3;
					}
					break;
				case 40:
					{
						QuestRewardMaster.QuestMasterInfo questMasterInfo = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value;
						masterIndex = questMasterInfo.Quest4;
					}
					break;
				}
					
				MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(masterIndex).Value;			
				Texture masterimage = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, "master"+masterIndex);		
				// The image is only replaced when the texture loaded, so a missing texture keeps
				// the prefab image while the name is still set.
				if(masterimage)
				{
					master.FindChild("img").GetComponent<UITexture>().mainTexture = masterimage;
				}
				
				master.FindChild("Result").GetComponent<UILabel>().text = LangData.Get(mInfo.Name);
			}
			else
			{
				Debug.Log("Not Find MasterData!!!");	
			}
		}
	}
			
	public void OnBtnClick()
	{		
		if(UIButton.current.gameObject.name.Equals("btn"))
		{
			OnEscapekey();
		}
	}	
	
	
	
	public static bool GetActive()
	{
		if(s_inst == null) {return false;}
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Holds the quest whose result is shown; it stays -1 until SetActive(true) stores the caller's
	/// value.
	/// </summary>
	int iQuestIndex = -1;
	
	public static void SetActive(bool bActive, int iQuestIndex, List<UserManager.RewardItem> rewardList, bool isLevelup)
	{
		UIQuestResult pInst = null;
		if(bActive == true)
		{
			// Inst runs the new instance's OnEnable during Instantiate, so these fields are set
			// before Start runs InitData.
			pInst = UIQuestResult.Inst;
			pInst.iQuestIndex = iQuestIndex;
			pInst.isLevelup = isLevelup;
			pInst.rewardItem = rewardList;
		}
		else
		{		
			pInst = UIQuestResult.s_inst;
			if(pInst)
			{
				// Deactivating runs OnDisable straight away, clearing s_inst before the deferred
				// Destroy completes.
				if(pInst.gameObject.activeSelf == true)
				{
					pInst.gameObject.SetActive(false);
				}			
				Destroy(pInst.gameObject);	
			}
		}
	}
	
	
	public static UIQuestResult GetInst()
	{
		return s_inst;
	}
	
	
	void Update ()
	{
		
	}
	
	public void OnEscapekey()
	{		
		// A CameraEventVillage must be on the main camera. Destroy is deferred to the end of the
		// frame, so the popup checks below still run. The achievement popup takes priority, and
		// the review popup shows once because its flag is cleared first.
		Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
		Destroy(this.gameObject);
		
		if(SingletonMono<Managers>.I.Stage.IsShowAssignmentPopup)
		{
			SingletonMono<Managers>.I.Stage.OpenAchievementPopup();	
		}
		else if(SingletonMono<Managers>.I.Stage.IsShowReview)
		{
			SingletonMono<Managers>.I.Stage.IsShowReview = false;
			UIReviewPopup.SetActive(true);
		}
	}
}
