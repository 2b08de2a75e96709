/*
 * Runs an NPC quest dialogue panel. It pages through localized dialogue lines, lists the quest's
 * rewards, and acts on the player's choice. One live panel is tracked in s_inst: it is created on
 * demand from a prefab and registered and cleared by OnEnable and OnDisable. SetActive(true)
 * stores the quest index and return flag before Start runs, and Start either opens the first
 * conversation or, on return, sends the quest end or shows the failure talk. SetupTalk lays out
 * labels, buttons and the dialogue key range for a talk type, then fills reward slots through
 * SettingReward. OnBtnClick reads tType and page_start to move between talk types, advance pages,
 * start battles or close the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITalk : MonoBehaviour
{
	#region Static Method

	/// <summary>
	/// Only OnEnable and OnDisable assign this field, so it is non-null exactly while a panel
	/// component is enabled.
	/// </summary>
	static UITalk s_inst;
	
	/// <summary>
	/// Never assigns s_inst itself: it relies on OnEnable of the UITalk on the instantiated prefab,
	/// which Unity calls during Instantiate when that object is active, so the getter can return
	/// the new panel.
	/// </summary>
	static UITalk Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject temp = (GameObject)GameObject.Instantiate(Resources.Load("UI/UITalk", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				temp.name = "UITalk";

				// The local position and scale are reset after the attach call, so the panel sits
				// at its new parent's origin at unit scale.
				CFunc.UIChildAttach(temp);
				temp.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				temp.gameObject.transform.localScale = Vector3.one;
			}

			return s_inst;
		}
	}
	
	/// <summary>
	/// Unlike Inst, this never creates a panel and returns null when none is enabled.
	/// </summary>
	public static UITalk GetInst()
	{
		return s_inst;
	}

	public static bool GetActive()
	{
		if (s_inst == null)
			return false;
		
		return s_inst.gameObject.activeSelf;
	}
	
	/// <summary>
	/// With true, the fields are written right after Inst instantiates the panel, before Start
	/// runs, so Start sees them. If a panel already existed and its Start had already run, the new
	/// values are stored but no talk is rebuilt. With false, deactivating fires OnDisable, which
	/// clears s_inst at once, while Destroy removes the object later in the frame.
	/// </summary>
	public static void SetActive( bool bActive, int questIndex = 0, bool isReturn = false )
	{
		//사용할 의도에 맞는 코드로만 조작해서 사용하도록 하삼..
		UITalk uTalk = null;

		if ( bActive )
		{
			uTalk = UITalk.Inst;
			uTalk.IsReturn = isReturn;
			uTalk.SelectQuest = questIndex;
		}
		else
		{
			uTalk = s_inst;
			if (uTalk)
			{
				if ( uTalk.gameObject.activeSelf )
				{
					uTalk.gameObject.SetActive( false );
				}
				
				Destroy (uTalk.gameObject);			
			}	
		}	
	}
	
	
	#endregion
	
	/// <summary>
	/// Quest key for every QuestData lookup. The values 6, 16, 28 and 39 also turn on the master
	/// reward slot; -1 stays until SetActive(true) writes a real index.
	/// </summary>
	int SelectQuest = -1;
	

	
	/// <summary>
	/// Cached quest row from the last successful SetupTalk; OnBtnClick reads its dialogue ranges,
	/// map data and type string.
	/// </summary>
	QuestData.QuestInfo qInfo;
	
	/// <summary>
	/// Current dialogue key. It is turned into a string and passed to LangData.Get, so consecutive
	/// integers are consecutive dialogue pages.
	/// </summary>
	int page_start;
	
	/// <summary>
	/// True when the panel is reopened after the quest was played; Start then checks the event
	/// result instead of showing the opening talk.
	/// </summary>
	bool IsReturn = false;
	       
	/// <summary>
	/// Label tint for enabled Yes, No and Confirm buttons; NotActiveColor greys them while pages
	/// remain.
	/// </summary>
	Color ActiveColor = new Color(255f/255f, 255f/255f, 255f/255f, 1f);
	Color NotActiveColor = new Color(86f/255f, 86f/255f, 86f/255f, 1f);
	Color deactivatedColor = new Color(101f, 101f, 101f, 255f);
	
	
	
	// UIü Obj
	public Transform YesBtn;
	public Transform NoBtn;
	public Transform ConfirmBtn;
	public Transform Title;
	public Transform Subject;
	public Transform NextBtn;
	public Transform reward;
	public Transform hero;
	public Transform item;
	public Transform jalsanix;
	public Transform gold;
	public Transform exp;
	public Transform piece;
	public Transform master;
	
	
	/// <summary>
	/// Set only by SetEndTalk and handed to UIQuestResult when Confirm is pressed in the Yes talk;
	/// OnDisable drops it.
	/// </summary>
	List<UserManager.RewardItem> rewardList = null;
	bool isLevelup = false;
	bool isYesClick = false;
	/// <summary>
	/// Talk type currently on screen; every OnBtnClick branch checks it to decide what a button
	/// does.
	/// </summary>
	EUtil.TalkType tType = EUtil.TalkType.None;
	
	// Use this for initialization
	void OnEnable ()
	{
		s_inst = this;		
	}
	
	/// <summary>
	/// Clearing s_inst lets the next Inst call build a fresh panel; unused assets, such as reward
	/// textures loaded for this panel, are then released.
	/// </summary>
	void OnDisable ()
	{
		rewardList = null;		
		s_inst = null;		
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Closes the panel and re-enables the HUD's NPC quest display and village view. The Confirm
	/// and escape paths destroy the panel without these two HUD calls.
	/// </summary>
	void Delete()
	{
		CFunc.GetHUDC().SetActiveNpcQuest(true);
		CFunc.GetHUDC().SetVillageVisible(true);
		DestroyImmediate(this.gameObject);
	}
	
	/// <summary>
	/// On a fresh open it shows the opening talk. On return, a Victory sends the quest end and
	/// builds no talk here. A non-battle quest whose extra-quest check passes sends the end unless
	/// the event state is Failed. Every other case shows the failure talk.
	/// </summary>
	void Start () 
	{
		if (!IsReturn)
		{
			SetupTalk(EUtil.TalkType.Start);
		}
		else
		{
			if (SingletonMono<Managers>.I.QuestMgr.eEventState == EUtil.EventState.Victory)
			{
				SingletonMono<Managers>.I.Web.SendEndQuest(SingletonMono<Managers>.I.UserInfo.QuestNum);
			}
			else if (SingletonMono<Managers>.I.QuestMgr.NotBattleQuest() &&
				     SingletonMono<Managers>.I.QuestMgr.CheckEndExtraQuest())
			{
				if (SingletonMono<Managers>.I.QuestMgr.eEventState != EUtil.EventState.Failed)
				{
					SingletonMono<Managers>.I.Web.SendEndQuest(SingletonMono<Managers>.I.UserInfo.QuestNum);
				}
				else
				{
					SetupTalk(EUtil.TalkType.Failed);
				}
			}
			else
			{
				SetupTalk(EUtil.TalkType.Failed);	
			}
			
			// Resetting the event state keeps a later reopen from acting on this quest's result
			// again.
			SingletonMono<Managers>.I.QuestMgr.eEventState = EUtil.EventState.None;
		}
	}


	/// <summary>
	/// Stores the rewards and level-up flag that the Yes path's Confirm forwards to UIQuestResult,
	/// then switches to the Yes talk.
	/// </summary>
	public void SetEndTalk(List<UserManager.RewardItem> _rewardList, bool _isLevelup)
	{
		rewardList = _rewardList;
		isLevelup = _isLevelup;
		SetupTalk(EUtil.TalkType.Yes);
	}
	
	//유저대화 생성
	void SetupTalk(EUtil.TalkType _tType)
	{
		// An unknown quest returns here with the UI, qInfo and tType left as they were.
		var quest_value = QuestData.I.GetQuest(SelectQuest);
		
		if (quest_value == null) return;
		
		qInfo = QuestData.I.GetQuest(SelectQuest).Value;
		
		var NpcValue = NpcData.I.GetNpc(qInfo.NpcIndex);
		
		// The quest's NPC index must resolve; reading Value on an empty lookup result throws.
		NpcData.NpcInfo npcInfo = NpcValue.Value;
		
		tType = _tType;
		
		// 공통
		Title.GetComponent<UILabel>().text = LangData.Get(npcInfo.Name);
		ConfirmBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Select");
		NextBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1170");
		reward.FindChild("r").GetComponent<UILabel>().text = LangData.Get("Text_1171");
		
		// 상태에 따른 UI 변경
		if (tType == EUtil.TalkType.Start)
		{
			// UI단순 제어
			ConfirmBtn.gameObject.SetActive(false);
			YesBtn.gameObject.SetActive(true);
			NoBtn.gameObject.SetActive(true);
			
			// 텍스트 처리
			Subject.GetComponent<UILabel>().text = LangData.Get(qInfo.Dialog_S_Start.ToString());
			page_start = qInfo.Dialog_S_Start;
			
			// Yes 버튼 다음
			int number = qInfo.Dialog_S_End - qInfo.Dialog_S_Start;
			
			if (number > 0)
			{
				reward.gameObject.SetActive(false);
				NextBtn.gameObject.SetActive(true);
				YesBtn.FindChild("Label").GetComponent<UILabel>().color = NotActiveColor;
				NoBtn.FindChild("Label").GetComponent<UILabel>().color = NotActiveColor;
				YesBtn.GetComponent<UIButton>().isEnabled = false;
				NoBtn.GetComponent<UIButton>().isEnabled = false;
			}
			else
			{
				reward.gameObject.SetActive(true);
				NextBtn.gameObject.SetActive(false);
				YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				YesBtn.GetComponent<UIButton>().isEnabled = true;
				NoBtn.GetComponent<UIButton>().isEnabled = true;
			}
		}
		else if (tType == EUtil.TalkType.Yes)
		{
			// Confirm replaces Yes/No and stays grey until the last Yes page is reached.
			YesBtn.gameObject.SetActive(false);
			NoBtn.gameObject.SetActive(false);
			ConfirmBtn.gameObject.SetActive(true);
			ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.gray;
			
			Subject.GetComponent<UILabel>().text = LangData.Get(qInfo.Dialog_E_Yes_Start.ToString());
			page_start = qInfo.Dialog_E_Yes_Start;
			
			// Same page count as the opening talk, over the Yes range; with a count of 0, Confirm
			// is enabled and white right away.
			int number = qInfo.Dialog_E_Yes_End - qInfo.Dialog_E_Yes_Start;
			
			if (number > 0)
			{
				NextBtn.gameObject.SetActive(true);
				ConfirmBtn.GetComponent<UIButton>().isEnabled = false;
				ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.gray;
			}
			else
			{
				NextBtn.gameObject.SetActive(false);
				YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.white;
				YesBtn.GetComponent<UIButton>().isEnabled = true;
				NoBtn.GetComponent<UIButton>().isEnabled = true;
			}
		}
		else if (tType == EUtil.TalkType.No)
		{
			// The No talk uses the same layout as Yes, driven by the No dialogue range.
			YesBtn.gameObject.SetActive(false);
			NoBtn.gameObject.SetActive(false);
			ConfirmBtn.gameObject.SetActive(true);
			ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.gray;
			
			Subject.GetComponent<UILabel>().text = LangData.Get(qInfo.Dialog_E_No_Start.ToString());
			page_start = qInfo.Dialog_E_No_Start;
			
			int number = qInfo.Dialog_E_No_End - qInfo.Dialog_E_No_Start;
			
			if (number > 0)
			{
				NextBtn.gameObject.SetActive(true);
				ConfirmBtn.GetComponent<UIButton>().isEnabled = false;
			}
			else
			{
				NextBtn.gameObject.SetActive(false);
				YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				ConfirmBtn.GetComponent<UIButton>().isEnabled = true;
				ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.white;
			}
		}
		else if (tType == EUtil.TalkType.Failed)
		{
			// When the extra-quest check passes, the quest and battle flags are cleared so the
			// failed quest no longer counts as in progress.
			if (SingletonMono<Managers>.I.QuestMgr.CheckEndExtraQuest())
			{
				SingletonMono<Managers>.I.Battle.IsQuest = false;
				SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.None;
			}
			
			YesBtn.gameObject.SetActive(false);
			NoBtn.gameObject.SetActive(false);
			ConfirmBtn.gameObject.SetActive(true);
			ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.white;
			
			// The failure talk is a single page keyed by the end of the fail range, so Next is
			// hidden and Confirm is active at once.
			Subject.GetComponent<UILabel>().text = LangData.Get(qInfo.Dialog_E_Fail_End.ToString());
			page_start = qInfo.Dialog_E_Fail_End;
			NextBtn.gameObject.SetActive(false);
		}
		
		if (tType == EUtil.TalkType.Start)
		{
			// Yes/No captions are looked up by the quest type string plus a suffix, so each quest
			// type can word the buttons differently.
			YesBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(qInfo.type+"_Yes");
			NoBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(qInfo.type+"_No");
		}
		else if (tType == EUtil.TalkType.Yes)
		{
			YesBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(qInfo.type+"_Yes");
			NoBtn.FindChild("Label").GetComponent<UILabel>().text = LangData.Get(qInfo.type+"_No");
		}
		
		// 보상 비우기
		gold.gameObject.SetActive(false);
		hero.gameObject.SetActive(false);
		item.gameObject.SetActive(false);
		jalsanix.gameObject.SetActive(false);
		exp.gameObject.SetActive(false);
		piece.gameObject.SetActive(false);
		master.gameObject.SetActive(false);
		
		var reward_value = RewardData.I.GetRewardInfo(qInfo.RewardIndex);
		if (reward_value == null) return;
		
		// Reads four prize entries, so PrizeDatas must hold at least four. Entries of type None
		// are skipped, and the four listed quest indexes also get the master slot.
		for (int i = 0; i < 4; i++)
		{
			RewardData.RewardInfo rInfo = reward_value.Value;
			if (rInfo.PrizeDatas[i].Type != EUtil.RewardType.None)
			{
				if (SelectQuest == 6 || SelectQuest == 16 || SelectQuest == 28 || SelectQuest == 39)
				{
					SettingReward(qInfo, reward_value.Value.PrizeDatas[i], true);
				}
				else
				{
					SettingReward(qInfo, reward_value.Value.PrizeDatas[i]);
				}
			}
		}
	}
	// 보상 정보를 갱신합니다.
	void SettingReward(QuestData.QuestInfo qInfo, RewardData.PrizeData pD, bool isMaster = false )
	{
		switch (pD.Type)
		{
		case EUtil.RewardType.Gold:		// 골드
			gold.gameObject.SetActive(true);
			gold.FindChild("text").GetComponent<UILabel>().text = LangData.Get("Text_Gold");
			gold.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			break;
		case EUtil.RewardType.Jalsanix:		// 유료재화 오후
			jalsanix.gameObject.SetActive(true);
			jalsanix.FindChild("text").GetComponent<UILabel>().text = LangData.Get("Text_1109");
			jalsanix.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			break;
		case EUtil.RewardType.Card:		// 영웅 카드
			hero.gameObject.SetActive(true);
			
			// The card's mob index must resolve, as Value is read without a check.
			var mob_value = MobData.I.GetMobInfo(pD.SubIndex);
			
			MobData.MobInfo mInfo = mob_value.Value;
			
			// 이미지.
			Texture MonIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mInfo.Icon);
			hero.FindChild("img").GetComponent<UITexture>().mainTexture = MonIcon;
			
			// 속성.
			hero.FindChild("property").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mInfo.eProperty);
			
			// 이름.
			hero.FindChild("Result").GetComponent<UILabel>().text = LangData.Get(mInfo.Name);
			
			// 별.
			UISprite starSprite = hero.transform.FindChild("star").GetComponent<UISprite>();
			// Maps ratings 1 to 7 to star sprites; any other rating keeps the sprite already on
			// the object, and MakePixelPerfect then resizes it to its native size.
			if (mInfo.Rating == 1) { starSprite.spriteName = "star_13"; }
			else if (mInfo.Rating == 2) { starSprite.spriteName = "star_09"; }
			else if (mInfo.Rating == 3) { starSprite.spriteName = "star_12"; }
			else if (mInfo.Rating == 4) { starSprite.spriteName = "star_10"; }
			else if (mInfo.Rating == 5) { starSprite.spriteName = "star_14"; }
			else if (mInfo.Rating == 6) { starSprite.spriteName = "star_08"; }
			else if (mInfo.Rating == 7) { starSprite.spriteName = "star_11"; }
			starSprite.MakePixelPerfect();
			break;
		case EUtil.RewardType.Exp:		// 경험치(영웅)
			exp.gameObject.SetActive(true);
			exp.FindChild("text").GetComponent<UILabel>().text =  LangData.Get("Text_561") + " " + LangData.Get("Text_790");
			exp.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			break;
		
		case EUtil.RewardType.Sticker:  // 스티커
			item.gameObject.SetActive(true);
			item.FindChild("Result").GetComponent<UILabel>().text = LangData.Get("Text_1110");
			item.FindChild("star").GetComponent<UISprite>().spriteName = "star_12";
			item.FindChild("star").GetComponent<UISprite>().MakePixelPerfect();
			
			// 스티커 이미지.
			
			Texture StickerIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.itemimage, pD.SubIndex + "_0");
			item.FindChild("img").GetComponent<UITexture>().mainTexture = StickerIcon;
			item.FindChild("img").GetComponent<UITexture>().MakePixelPerfect();
			break;
		case EUtil.RewardType.CardPiece: // 영웅파편
			piece.gameObject.SetActive(true);
			
			Texture PieceIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + pD.SubIndex);
			piece.FindChild("img").GetComponent<UITexture>().mainTexture = PieceIcon;
			
			piece.FindChild("Result").GetComponent<UILabel>().text = pD.Value.ToString();
			break;
		default: // 기타등등
			piece.gameObject.SetActive(true);
			
			string path = string.Format("{0}/{1}/{2}", "Image", "RewardIcon", (int)pD.Type);
			// The icon is loaded from the reward icon bundle by the numeric value of the reward
			// type.
			Texture RewardIcon = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, ((int)pD.Type).ToString());
			piece.FindChild("img").GetComponent<UITexture>().mainTexture = RewardIcon;
			
			// Shows the reward name and amount, for example a value of 3 gives "<name> x 3".
			piece.FindChild ("Result").GetComponent<UILabel> ().text = string.Format ("{0} x {1}", CFunc.GetRewardText (pD.Type), pD.Value);
			break;
		}
		
		if (isMaster == true)
		{
			master.gameObject.SetActive(true);
			
			// A FirstMasterIndex of -1 or below skips the lookup and leaves the master slot
			// visible with whatever it last held.
			if (SingletonMono<Managers>.I.UserInfo.FirstMasterIndex > -1)
			{
				int idx = 0;
				// Picks the reward column for this quest: 6 reads Quest1, 16 Quest2, 28 Quest3, 39
				// Quest4; any other index leaves idx at 0.
				switch (SelectQuest)
				{
				case 6:
					idx = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value.Quest1;
					break;
				case 16:
					idx = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value.Quest2;
					break;
				case 28:
					idx = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value.Quest3;
					break;
				case 39:
					idx = QuestRewardMaster.I.GetQuest(SingletonMono<Managers>.I.UserInfo.FirstMasterIndex).Value.Quest4;
					break;
				}
				
				MasterData.MasterInfo MInfo = MasterData.I.GetMasterInfo(idx).Value;
					
					Texture MasterPic = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, MInfo.Texture);
					master.FindChild("img").GetComponent<UITexture>().mainTexture = MasterPic;
					master.FindChild("Result").GetComponent<UILabel>().text = LangData.Get(MInfo.Name);
			}
			else
			{
				Debug.Log("Not Find MasterData!!!");
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Kept so the empty-deck popup callback can re-enable the Yes button that was pressed.
	/// </summary>
	UIButton currentBtn;
	// 버튼 처리
	public void OnBtnClick()
	{
		// Dispatches on the GameObject name of the NGUI button that fired the event, so the button
		// objects must keep these exact names.
		if (UIButton.current.gameObject.name.Equals("YesBtn"))
		{
			currentBtn = UIButton.current;
			// Disabling Yes blocks repeated clicks while a battle or popup starts; only the popup
			// callback turns it back on.
			currentBtn.enabled = false;
			
			if (tType == EUtil.TalkType.Start)
			{
				// 전투로 연결합니다
				UserManager.teamInfo team = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, CFunc.GetOption().BattleTeam);

				// 팀 체크 정보가 모두 비어있는 경우 재요청 하도록 한다.
				if(team.IsAllEmpty())
				{
                    // With an empty deck no battle starts. The button is re-enabled whatever the
                    // answer, and accepting closes the panel and opens deck setting from the top
                    // menu.
                    PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_213"), (bool result) =>
                    {
						currentBtn.enabled = true;
                        if (result)
                        {
                            Delete();
                            CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
                            return;
                        };
                    });

					return;
				}

				// Battle and map state is written before any branch below; the non-battle types
				// still receive it.
				SingletonMono<Managers>.I.Battle.IsQuest = true;
				SingletonMono<Managers>.I.Map.IsBossMap = false;					// 보스맵이 아님.
				SingletonMono<Managers>.I.Map.CurrentMapID = qInfo.MapIndex; 			// 전투 맵 ID 전달.
				NpcData.NpcInfo nInfo = NpcData.I.GetNpc(qInfo.NpcIndex).Value;
				SingletonMono<Managers>.I.Map.CurrentMapNPC = nInfo.MasterIndex;		// NPC MasterIndex 전달
				
				// The three battle types set a game mode and battle type and load the battle zone.
				// The five extra-quest types mark the quest as in progress, close the panel and
				// turn the camera back. Any other type continues into the Yes talk.
				if(qInfo.type.Equals("DungeonMaster"))
				{
					
					CFunc.eGameMode = EUtil.GameMode.Run;
					SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.AI;
					
					SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, qInfo.MapImage, EUtil.BGType.Black);
				}
				else if(qInfo.type.Equals("Dungeon"))
				{
					
					CFunc.eGameMode = EUtil.GameMode.Run;
					SingletonMono<Managers>.I.Battle.DungeonType = EUtil.DungeonType.Common;
					SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Dungeon;
					
					SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, qInfo.MapImage, EUtil.BGType.Black);
				}
				else if(qInfo.type.Equals("Duel"))
				{
					CFunc.eGameMode = EUtil.GameMode.BattleReady;
					SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Tournament;
					
					SingletonMono<Managers>.I.Map.CurrentTourment = TournamentData.I.GetTournament(qInfo.TournamentName, qInfo.TournamentIndex).Value;
					
					SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, qInfo.MapImage, EUtil.BGType.Black);
				}
				else if(qInfo.type.Equals("Friend"))
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.Process;
					DestroyImmediate(this.gameObject);
					Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
				}
				else if(qInfo.type.Equals("Daily"))
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.Process;
					DestroyImmediate(this.gameObject);
					Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
				}
				else if(qInfo.type.Equals("Expedition"))
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.Process;
					DestroyImmediate(this.gameObject);
					Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
				}
				else if(qInfo.type.Equals("Piece"))
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.Process;
					DestroyImmediate(this.gameObject);
					Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
				}
				else if(qInfo.type.Equals("DuelContents"))
				{
					SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.Process;
					DestroyImmediate(this.gameObject);
					Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
				}
				else
				{
					SetupTalk(EUtil.TalkType.Yes);
				}
			}
			else
			{
				// Outside the opening talk, Yes closes the panel through Delete, restoring the
				// HUD.
				Delete();
			}
		}
		else if (UIButton.current.gameObject.name.Equals("NoBtn"))
		{
			// From the opening talk, No shows the No dialogue; otherwise it closes through Delete.
			if (tType == EUtil.TalkType.Start)
			{
				SetupTalk(EUtil.TalkType.No);
			}
			else
			{
				Delete();
			}
		}
		else if (UIButton.current.gameObject.name.Equals("ConfirmBtn"))
		{
			// Each Confirm path ends by destroying the panel. In the Yes talk it first clears
			// quest flags, removes the quest mark, opens the result screen with the stored rewards
			// and returns to the village; No and Failed only turn the camera back.
			if (tType == EUtil.TalkType.Start)
			{
				
			}
			else if (tType == EUtil.TalkType.Yes)
			{
				SingletonMono<Managers>.I.Battle.IsQuest = false;
				SingletonMono<Managers>.I.QuestMgr.IsProcessQuest = EUtil.ExtraQuestType.None;
				CFunc.GetHUDC().DeleteQuestMark(SingletonMono<Managers>.I.UserInfo.QuestNum);
				UIQuestResult.SetActive(true, SingletonMono<Managers>.I.UserInfo.QuestNum, rewardList, isLevelup);
				SingletonMono<Managers>.I.Stage.SetVillage(true);
			}
			else if (tType == EUtil.TalkType.No)
			{
				Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
			}
			else if (tType == EUtil.TalkType.Failed)
			{
				Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
			}
			
			DestroyImmediate(this.gameObject);
		}
		else if (UIButton.current.gameObject.name.Equals("NextBtn"))
		{			
			// Advances one key and clamps at the range end. For example, with start 1001 and end
			// 1003, the first click shows 1002 and the second reaches 1003, which hides Next and
			// enables the buttons. The Failed talk has no branch here because its Next button is
			// hidden.
			if (tType == EUtil.TalkType.Start)
			{
				page_start++;
					
				if (page_start >= qInfo.Dialog_S_End)
				{
					page_start = qInfo.Dialog_S_End;
					NextBtn.gameObject.SetActive(false);
					reward.gameObject.SetActive(true);
					YesBtn.GetComponent<UIButton>().isEnabled = true;
					NoBtn.GetComponent<UIButton>().isEnabled = true;
					
					YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
					NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
				}
				
				Subject.GetComponent<UILabel>().text = LangData.Get(page_start.ToString());
			}
			else if (tType == EUtil.TalkType.Yes)
			{
				page_start++;
				
				if (page_start >= qInfo.Dialog_E_Yes_End)
				{
					page_start = qInfo.Dialog_E_Yes_End;
					NextBtn.gameObject.SetActive(false);
					ConfirmBtn.GetComponent<UIButton>().isEnabled = true;
					
					YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
					NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
					ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.white;
				}
				
				Subject.GetComponent<UILabel>().text = LangData.Get(page_start.ToString());
			}
			else if (tType == EUtil.TalkType.No)
			{
				page_start++;
				
				if (page_start >= qInfo.Dialog_E_No_End)
				{
					page_start = qInfo.Dialog_E_No_End;
					NextBtn.gameObject.SetActive(false);
					ConfirmBtn.GetComponent<UIButton>().isEnabled = true;
					
					YesBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
					NoBtn.FindChild("Label").GetComponent<UILabel>().color = ActiveColor;
					ConfirmBtn.FindChild("Label").GetComponent<UILabel>().color = Color.white;
				}
				
				Subject.GetComponent<UILabel>().text = LangData.Get(page_start.ToString());
			}
		}
	}
	
	/// <summary>
	/// Turns the camera back and destroys the panel without the HUD calls that Delete makes.
	/// </summary>
	public void OnEscapekey()
	{
		Camera.main.GetComponent<CameraEventVillage>().NpcCameraTalkReverse();
		DestroyImmediate(this.gameObject);
	}
}
