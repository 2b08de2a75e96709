/*
 * Builds and runs a scrolling chapter list for dungeons, held as a single instance created from
 * the "UI/UIDungeon" prefab. SetActive(true) goes through Inst, which instantiates the prefab and
 * relies on that object's OnEnable to fill s_inst. Start caches the grid and scroll view and then
 * runs the SetChapter coroutine. SetChapter clears the grid and adds one item per chapter below
 * index 1000, plus an optional next-round item, and wires their buttons to OnBtnClick or
 * OnBtnRewardClick. Each chapter item is named with its chapter index, which the click handlers
 * parse back and CompleteRewardChapter matches to update a claimed reward.
 */
using System;
using UnityEngine;
using System.Collections;

public class UIDungeon : MonoBehaviour 
{
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null whenever no enabled instance exists.
	/// </summary>
	static UIDungeon s_inst;
	public Transform tTop;											// 상단
	public UIPanel	 pPanel;										// 챕타입 스크롤뷰에 들어가는 UIPanel
	private UIScrollView pView;		 								// 드레그(UIPanel)
	private UIGrid _listGrid;
	
	/// <summary>
	/// Creates the screen only when no instance is enabled. The returned value comes from the new
	/// object's OnEnable, which Unity calls during Instantiate if the prefab is active. If the
	/// prefab is saved inactive, s_inst stays null and so does the result.
	/// </summary>
	static UIDungeon Inst
	{
		get
		{
			if(s_inst == null)
			{
				// create a new Object
				GameObject go = Instantiate(Resources.Load("UI/UIDungeon", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				go.name = "UIDungeon";
				CFunc.UIChildAttach(go);
				// The local position and scale are reset after the attach call, so the screen sits
				// at the origin of whatever parent it now has.
				go.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				go.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	/// <summary>
	/// Unlike Inst, this never creates the screen and returns null when none is enabled.
	/// </summary>
	public static UIDungeon GetInst()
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

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the old children still sit under the grid
	/// for the rest of this frame. That is why SetChapter waits a frame before Reposition.
	/// </summary>
	void AllDelete()
	{
		if(_listGrid)
		{
			foreach(Transform childT in _listGrid.transform)
			{
				Destroy(childT.gameObject);
			}
		}
	}
	
	/// <summary>
	/// The grid and scroll view must be cached before SetChapter runs, because it parents items to
	/// _listGrid and hands pView to each item. ResetDungeon relies on these references too.
	/// </summary>
	void Start()
	{
		if(!Managers.I.Tutorial.GetTutorialClear((int)EUtil.TutorialIndex.Exploration) )
			UITutorialPopup.SetActive(true, EUtil.TutorialIndex.Exploration, LangData.Get("Text_188") );
		
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView	  = pPanel.GetComponent<UIScrollView>();
		InitString();

		StartCoroutine(SetChapter());
	}
	
	public void ResetDungeon()
	{
		StartCoroutine(SetChapter());
	}
	
	void InitString()
	{
		var tTopDetail = tTop.FindChild("DetailTop");
		tTopDetail.FindChild("infoLabel").GetComponent<UILabel>().text = LangData.Get("Text_533");
		tTopDetail.FindChild("Label0").GetComponent<UILabel>().text = LangData.Get("Text_534");
		tTopDetail.FindChild("Label1").GetComponent<UILabel>().text = LangData.Get("Text_535");
	}

	IEnumerator SetChapter()
	{
		AllDelete();	
		// The round shown is the clear count plus one. For example, a count of 0 shows round 1.
		tTop.FindChild("Title").FindChild("Label").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_543"), SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount + 1);
		
		// 1000 이상인 챕터는 스킵
		foreach(int chapterIndex in DungeonData.I.ChapterInfos.Keys)
		{
			DungeonData.ChapterInfo chapterInfo = DungeonData.I.GetChapter(chapterIndex).Value;
			if(chapterInfo.ChapterIndex >= 1000) 
				continue;

			int reward 			= SingletonMono<Managers>.I.UserInfo.GetRewardChapter( chapterIndex );	 // 서버에서 받아온 보상데이터
			int cStar 			= SingletonMono<Managers>.I.UserInfo.GetChapterStar( chapterIndex );	 // 서버에서 가져온 별 개수[사용자]	
			// For example, 9 stars of a MaxStar of 12 gives 0.75. With a MaxStar of 0, float
			// division yields NaN or infinity rather than throwing.
			float fStarBarRatio = (float)cStar / (float)chapterInfo.MaxStar; 						// 별 slider 비율
			
			// add it to the UIGrid list transform
			GameObject item 	= Instantiate(Resources.Load("UI/UIDungeonItem")) as GameObject;
			// The name is the chapter index as text. OnBtnClick and OnBtnRewardClick parse it with
			// int.Parse, and CompleteRewardChapter compares against it.
			item.name		 	= chapterInfo.ChapterIndex.ToString();									// 챕터Index
			item.transform.parent	  = _listGrid.transform;
			item.transform.localScale = Vector3.one;
			// Forwards drags on the item to the shared scroll view so the list scrolls.
			item.GetComponent<UIDragScrollView>().scrollView = pView;
			
			Texture texture 					= SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.chapterimage, chapterInfo.Symbol);
			if(texture) 		
				item.transform.FindChild("mark").GetComponent<UITexture>().mainTexture = texture;						// Chapter별 이미지	
			// This runs even when no texture loaded, so the mark is then sized from the prefab's
			// own texture.
			item.transform.FindChild("mark").GetComponent<UITexture>().MakePixelPerfect();
				
			item.transform.FindChild("title").GetComponent<UILabel>().text 		= LangData.Get(chapterInfo.ChapterName);// 제이틀
			item.transform.FindChild("subject").GetComponent<UILabel>().text 	= LangData.Get(chapterInfo.ChapterDesc);// 설명

			item.transform.FindChild("mark").GetComponent<UITexture>().color 	= Color.white;	// 마크 활성화
			
			// The reward row is offset by the clear count. For example, a ChapterReward of 500
			// with 2 clears reads reward 502, so each repeated round shows a different reward.
			RewardData.RewardInfo rewardInfo = RewardData.I.GetRewardInfo(chapterInfo.ChapterReward+SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount).Value;
			Transform tCard 					= item.transform.FindChild("RewardItem").FindChild("Card");
			Transform tTexture 					= item.transform.FindChild("RewardItem").FindChild("Texture");
			Transform tQuestionMark				= item.transform.FindChild("RewardItem").FindChild("Question");
			Transform tReward 					= item.transform.FindChild("Reward");
			Transform tLock 					= item.transform.FindChild("Lock");
			// A chapter is unlocked when its index is at most ClearChapterIndex. For example, a
			// ClearChapterIndex of 3 unlocks every chapter with index 3 or less.
			if(SingletonMono<Managers>.I.UserInfo.ClearChapterIndex >= chapterInfo.ChapterIndex)
			{
				// 보상에 리스너인포 추가
				UIInfoListener infoListener = item.transform.FindChild("RewardItem").GetComponent<UIInfoListener>();
				// The listener is added when the prefab lacks one. Its tooltip text describes only
				// the first prize.
				if(infoListener == null)
					infoListener = item.transform.FindChild("RewardItem").gameObject.AddComponent<UIInfoListener>();
				
				infoListener.name 		= CFunc.GetRewardText(rewardInfo.PrizeDatas[0].Type) + " x " + rewardInfo.PrizeDatas[0].Value;
				infoListener.pos  		= UIInfoListener.Pos.Right;
				infoListener.enabled 	= true;
				item.transform.FindChild("mark").GetComponent<UITexture>().color = Color.white;	// 마크 활성화
				
				tQuestionMark.gameObject.SetActive(false);										// [?] 비활성화
				tReward.gameObject.SetActive(true); 											// 별표시, 별이미지 활성화
				tLock.gameObject.SetActive(false);
					
				EventDelegate eventDelegate = new EventDelegate();
				eventDelegate.Set(this, "OnBtnClick");
				// Clicking the chapter item opens its detail view through OnBtnClick.
				item.GetComponent<UIButton>().onClick.Add(eventDelegate);

				int chapterMaxStar 	= DungeonData.I.ChapterMaxStar(chapterInfo.ChapterIndex);
				UIButton btnReward 		= tReward.FindChild("rewardBtn").GetComponent<UIButton>();						// 보상버튼 붉은색 배경버튼
				// There are three states. A reward of 1 means it has already been claimed, and the
				// button is disabled with the claimed label. GetMaxCheck false leaves the button
				// disabled with a different sprite. Otherwise the button is enabled and wired to
				// OnBtnRewardClick.
				if(reward == 1)
				{
					btnReward.disabledSprite = "reword_button00";
					btnReward.isEnabled	= false; 																	// 보상받전 비활성화
					btnReward.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
				}
				else if( SingletonMono<Managers>.I.UserInfo.GetMaxCheck(chapterInfo.ChapterIndex) == false)
				{
					btnReward.disabledSprite = "reword_button02";
					btnReward.isEnabled	= false; 																	// 보상받전 비활성화
					btnReward.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_192");
				}
				else
				{
					btnReward.transform.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_192");
					btnReward.GetComponent<UIButton>().isEnabled 		= true;			// 보상받고 활성화
					EventDelegate eventBtnDelegate 						= new EventDelegate();
					eventBtnDelegate.Set(this, "OnBtnRewardClick");
					btnReward.GetComponent<UIButton>().onClick.Add(eventBtnDelegate);
				}
				
				// The full-bar sprite is used once the ratio reaches 1, including any ratio above
				// 1.
				if(fStarBarRatio >= 1.0f)
					tReward.FindChild("starBar").FindChild("Foreground").GetComponent<UISprite>().spriteName = "Chapter_bar02";
				else
					tReward.FindChild("starBar").FindChild("Foreground").GetComponent<UISprite>().spriteName = "Chapter_bar01";
				tReward.FindChild("starBar").GetComponent<UISlider>().value 	= fStarBarRatio;				// 별 slider 비율
				tReward.FindChild("starBar").FindChild("Label").GetComponent<UILabel>().text = cStar + " / " + chapterInfo.MaxStar;				// 전체 별 개수

				// Only the first prize decides which icon is shown.
				EUtil.RewardType eRewardType = rewardInfo.PrizeDatas[0].Type;
				switch(eRewardType) 
				{
				case EUtil.RewardType.Card:
					tCard.gameObject.SetActive(true);
					tTexture.gameObject.SetActive(false);

					MobData.MobInfo? mobInfo    = MobData.I.GetMobInfo(rewardInfo.PrizeDatas[0].SubIndex);
					Transform tMain 			= tCard.FindChild("main");
					Texture textureImg 			= null;
					textureImg 					= SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.cardart, "Mon" + mobInfo.Value.Icon);
					tMain.transform.FindChild("Image").GetComponent<UITexture>().mainTexture	= textureImg;
					tMain.transform.FindChild("Property").GetComponent<UISprite>().spriteName	= CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
								
					Transform tStars = tMain.FindChild("Stars");
					// There are seven star slots, named "0" to "6", and the first Rating of them
					// are shown. For example, a Rating of 4 shows stars 0 to 3.
					for(int z = 0; z < 7; ++z)
					{
						if(z < mobInfo.Value.Rating)
							tStars.FindChild(z.ToString()).gameObject.SetActive(true);
						else
							tStars.FindChild(z.ToString()).gameObject.SetActive(false);
					}
					break;

				case EUtil.RewardType.CardPiece:
					tCard.gameObject.SetActive(false);
					tTexture.gameObject.SetActive(true);
					// For example, a SubIndex of 1025 loads "Piece_25".
					int itemImgIndex = rewardInfo.PrizeDatas[0].SubIndex - 1000;
					Texture itemTexture  = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.pieceimage, "Piece_" + itemImgIndex);
					tTexture.GetComponent<UITexture>().mainTexture = itemTexture;
					break;

				default:
					tCard.gameObject.SetActive(false);
					tTexture.gameObject.SetActive(true);
					// The icon name is the reward type's integer value as text.
					Texture itemTexture2 = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.rewardiconimage, 
					    string.Format("{0}",(int)rewardInfo.PrizeDatas[0].Type));
					tTexture.GetComponent<UITexture>().mainTexture = itemTexture2;
					break;
				}
			}
			else
			{
				// 리스너인포 비활성화
				UIInfoListener infoListener = item.transform.FindChild("RewardItem").GetComponent<UIInfoListener>();
				if(infoListener)
					infoListener.enabled = false;

				// 마크[챕터번호] RGB(50, 50, 50)
				item.transform.FindChild("mark").GetComponent<UITexture>().color = new Color { r = 50.0f / 255.0f, g = 50.0f / 255.0f, b = 50.0f / 255.0f, a = 255.0f / 255.0f };
				
				tQuestionMark.gameObject.SetActive(true);										// [?] 활성화
				
				tCard.gameObject.SetActive(false); 												// 보상카드, 보상이미지 비활성화
				tTexture.gameObject.SetActive(false);							
				tReward.gameObject.SetActive(false);											// 별표시, 별이미지 비활성화

				tLock.gameObject.SetActive(true);												// [Lock] 활성화
				tLock.FindChild("locklabel").GetComponent<UILabel>().text = LangData.Get("dungeon_lock");
			}
									
			// This runs for both locked and unlocked items, even when tTexture was hidden.
			tTexture.GetComponent<UITexture>().MakePixelPerfect();
		}


		// 연장하기 버튼
		if(SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount <= EtcData.NormalDungeonMAXInstalment)		// 최대 회차 이하시 연장하기 버튼 추가
		{
			GameObject Item 	= Instantiate(Resources.Load("UI/UIDungeonNextEpisode")) as GameObject;
			Item.name		 	= "UIDungeonNextEpisode";													// UIDungeonNextEpisode
			Item.transform.parent	  = _listGrid.transform;
			Item.transform.localScale = Vector3.one;
			
			int nStar						= SingletonMono<Managers>.I.UserInfo.GetAllChapterStar();
			int nMaxAllStar 				= 0;
			foreach(int chapterIndex in DungeonData.I.ChapterInfos.Keys)
			{
				DungeonData.ChapterInfo chapterInfo = DungeonData.I.GetChapter(chapterIndex).Value;
				nMaxAllStar 	+= chapterInfo.MaxStar;
			}

			Item.transform.FindChild("Count").GetComponent<UILabel>().text = "(" + nStar + " / " + nMaxAllStar + ")"; 

			UIButton btnNextEpisode = Item.transform.FindChild("NextEpisodeBtn").GetComponent<UIButton>();
			// The title shows the clear count plus one as the current round, so the button offers
			// the next one. For example, a count of 0 gives 2.
			int nWantCount = SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount + 2;
			btnNextEpisode.transform.FindChild("Label").GetComponent<UILabel>().text 	= string.Format(LangData.Get("Text_554"), nWantCount);
			UILabel npc			= Item.transform.FindChild("Title").GetComponent<UILabel>();
			UISprite nextBack	= Item.transform.FindChild("Back").GetComponent<UISprite>();
			UILabel nextDesc	= Item.transform.FindChild("Desc").GetComponent<UILabel>();
			npc.text			= LangData.Get("Text_540");
			// The button is wired only when IsAllDungeonClear equals 1. OnBtnClick recognises it
			// by its name "NextEpisodeBtn".
			if(SingletonMono<Managers>.I.UserInfo.IsAllDungeonClear == 1)
			{
				btnNextEpisode.isEnabled = true;
				EventDelegate eventDelegate = new EventDelegate(this, "OnBtnClick");
				btnNextEpisode.GetComponent<UIButton>().onClick.Add(eventDelegate);
				npc.color			= Color.yellow;
				nextBack.spriteName	= "chapter_over_listbar";
				nextDesc.color		= Color.red;
				nextDesc.text		= LangData.Get("Text_552");
			}
			else
			{
				btnNextEpisode.isEnabled = false;
				npc.color			= Color.white;
				nextBack.spriteName	= "chapter_over_listbar2";
				nextDesc.color		= Color.white;
				nextDesc.text		= LangData.Get("Text_542");
			}
		}

		// Waits until the deferred destroys from AllDelete have happened, so Reposition lays out
		// only the new items. The scroll view is then reset to the top and the panel refreshed.
		yield return new WaitForEndOfFrame();
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh();
		yield return new WaitForEndOfFrame();
	}

	void Update()
	{
	}

	public void OnBtnRewardClick()
	{
		// The reward button sits under "Reward", which sits under the chapter item, so
		// parent.parent is the item named with its chapter index.
		GameObject go = UIButton.current.transform.parent.parent.gameObject;
		int index = int.Parse(go.name);
		SingletonMono<Managers>.I.Web.SendRewardDungeonChapter(index);
	}

	/// <summary>
	/// Finds the item whose name equals the given index text and applies the same claimed look as
	/// the reward == 1 case in SetChapter. This also swaps the background sprite, because a
	/// disabled UIButton is not redrawn from disabledSprite alone.
	/// </summary>
	public void CompleteRewardChapter(string chapterIndex)
	{
		if(_listGrid)
		{
			foreach(Transform childT in _listGrid.transform)
			{
				if(childT.gameObject.name.Equals(chapterIndex))
				{
					Transform t = childT.FindChild("Reward").FindChild("rewardBtn");
					t.GetComponent<UIButton>().isEnabled = false;
					t.GetComponent<UIButton>().disabledSprite = "reword_button00";
					t.FindChild("Background").GetComponent<UISprite>().spriteName = "reword_button00";
					
					t.FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_532");
				}
			}
		}
	}
	
	/// <summary>
	/// Shared by chapter items and the next-round button. Any button not named "NextEpisodeBtn"
	/// must have a numeric name, or int.Parse throws.
	/// </summary>
	public void OnBtnClick()
	{
		if(UIButton.current.name.Equals("NextEpisodeBtn"))
		{
			OnReCountBtn();
		}
		else
		{
				SelectNum = int.Parse(UIButton.current.gameObject.name);
				CFunc.GetUICM().SelectChapter = SelectNum;
				CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonDetail, EUtil.MainUIMode.TopMenu);
		}
	}

	private static System.Action<bool> ber;
	/// <summary>
	/// Asks for confirmation and sends the clear-count request only when the player answers yes.
	/// </summary>
	public void OnReCountBtn()
	{
		PopupManager.P.ShowPopup(EUtil.PopType.YesNo, 
		                         EUtil.PopupID.DungeonCount,
		                         LangData.Get("Text_784"),
									LangData.Get("Text_785"),
                                 delegate(bool result)
                                 {
									if(result)
									{
										SingletonMono<Managers>.I.Web.SendAddallDungeonClearCount();
									}
                                 },
		                         string.Empty, string.Empty, string.Empty);
	}
	// static 
	public static bool GetActive()
	{
		// Reports false when no enabled instance exists. Otherwise it reports the instance's own
		// active flag.
		if(s_inst == null)
			return false;
		return s_inst.gameObject.activeSelf;
	}
	int SelectNum = -1;
	Vector3 vTwo = new Vector3(25f, -9.2f, 0f);
	Vector3 vOne = new Vector3(13f, -9.2f, 0f);
	/// <summary>
	/// True creates the screen if needed. False deactivates it first, which runs OnDisable at once
	/// and clears s_inst, and then destroys it at the end of the frame.
	/// </summary>
	public static void SetActive(bool bActive)
	{
		UIDungeon t = null;
		if(bActive)
		{
			t = UIDungeon.Inst;
		}
		else
		{
			t = s_inst;
			if(t)
			{
				if(t.gameObject.activeSelf)
					t.gameObject.SetActive(false);
				GameObject.Destroy(t.gameObject);
			}
		}
	}
}
