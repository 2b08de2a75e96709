/*
 * Builds a scrollable list of the dungeons where one chosen monster appears, either in a zone
 * spawn slot or among the dungeon's rewards. SetActive(true, index) creates the single instance
 * from a prefab and stores the monster index. Start then runs SetDungeon, which first counts
 * matches per chapter and dungeon into DInfo records and then creates one list item per record.
 * Each item is named "chapter/dungeon" so that OnBtnClick can parse the name back into the
 * selection it hands to the UI command manager. The static instance is set in OnEnable and cleared
 * in OnDisable, which also drops the collected records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIHeroBookDungeon : MonoBehaviour
{
	/// <summary>
	/// One matching dungeon: c is the chapter key and d is the dungeon index passed back to
	/// DungeonData, with -1 meaning unset, and MobCnt counts every spawn slot and reward slot that
	/// matched.
	/// </summary>
	class DInfo
	{
		public int c;
		public int d;
		public int MobCnt;

		public DInfo()
		{
			c = -1;
			d = -1;
			MobCnt = 0;
		}
	}
	static UIHeroBookDungeon s_inst = null;

	/// <summary>
	/// Creates the prefab when no instance exists; the getter never assigns s_inst itself but
	/// returns the value that OnEnable on the new object stores.
	/// </summary>
	static UIHeroBookDungeon Inst
	{
		get
		{
			if (s_inst == null)
			{
				GameObject pObj = Instantiate(Resources.Load("UI/UIHeroBookDungeon", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				pObj.name = "UIHeroBookDungeon";
				CFunc.UIChildAttach(pObj);
				// Position and scale are reset after attaching so the panel sits at the parent's
				// origin at unit scale.
				pObj.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				pObj.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst;
		}
	}

	public Transform tTop;

	public UIPanel pPanel;
	UIScrollView pView;

	UIGrid _listGrid;

	List<DInfo> DicDungeonInfos;
	/// <summary>
	/// Monster index searched for, -1 until SetActive supplies one; it must be set before Start
	/// runs, because SetDungeon reads it only there.
	/// </summary>
	int MobIndex = -1;

	/// <summary>
	/// Selection parsed from the clicked item's name and copied to the UI command manager.
	/// </summary>
	int SelectChpater = -1;
	int SelectDundeon = -1;

	void OnEnable()
	{
		s_inst = this;
	}
	/// <summary>
	/// Clearing the static field makes GetActive report false and lets the next SetActive(true)
	/// create a fresh object; unused assets from destroyed items are then unloaded.
	/// </summary>
	void OnDisable()
	{
		s_inst = null;
		if (DicDungeonInfos != null)
		{
			DicDungeonInfos.Clear();
			DicDungeonInfos = null;
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so removing children while iterating the grid
	/// transform does not skip any.
	/// </summary>
	void AllDelete()
	{
		DicDungeonInfos.Clear();
		if (_listGrid)
		{
			foreach (Transform eTr in _listGrid.transform)
			{
				Destroy(eTr.gameObject);
			}
		}
	}


	// Use this for initialization
	void Start()
	{
		DicDungeonInfos = new List<DInfo>();
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();

		DungeonSettting();
	}

	void DungeonSettting()
	{
		tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_409");
		SetDungeon();
	}

	/// <summary>
	/// Linear search on the (chapter, dungeon) pair; each pair is added at most once, because a
	/// record is created only when this returns false.
	/// </summary>
	bool CheckGetIndex(int cIndex, int dindex)
	{
		for (int i = 0; i < DicDungeonInfos.Count; i++)
		{
			if (DicDungeonInfos[i].c == cIndex && DicDungeonInfos[i].d == dindex)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Called only right after CheckGetIndex returned true, so the null result is not reached at
	/// those call sites.
	/// </summary>
	DInfo CheckGetData(int cIndex, int dindex)
	{
		for (int i = 0; i < DicDungeonInfos.Count; i++)
		{
			if (DicDungeonInfos[i].c == cIndex && DicDungeonInfos[i].d == dindex)
			{
				return DicDungeonInfos[i];
			}
		}
		return null;
	}

	void SetDungeon()
	{
		AllDelete();

		// Scans every chapter key and dungeon indices 0 to GetDungeonCount-1; dungeons without
		// info are skipped.
		foreach (int cKey in DungeonData.I.ChapterInfos.Keys)
		{
			int dCount = DungeonData.I.GetDungeonCount(cKey);
			for (int j = 0; j < dCount; j++)
			{
				DungeonData.DungeonInfo? Info = DungeonData.I.GetDungeonInfo(cKey, j);
				if (Info.HasValue)
				{
					//enemy 체크 하자
					int k = 0;
					while (k < MapData.I.GetMapZoneCount(Info.Value.MapIndex))
					{
						MapData.ZoneMobInfo? _zone = MapData.I.GetZoneSetting(Info.Value.MapIndex, k);
						if (_zone.HasValue)
						{
							for (int i = 0; i < _zone.Value.Monster.Count; i++)
							{
								MapData.ZoneMobInfo _ZoneInfo = _zone.Value;
								MapData.MonsterSpawnInfo _MonsterData = _ZoneInfo.Monster[i];

								// Only positive spawn indices are compared, so a MobIndex of 0 or
								// -1 never matches a spawn slot.
								if (_MonsterData.Spawn_MonsterIndex > 0)
								{
									MapData.ZoneMobInfo _ZoneInfo2 = _zone.Value;

									int checkKey = _ZoneInfo2.Monster[i].Spawn_MonsterIndex;
									// A dungeon holding the monster in three spawn slots and one
									// reward slot ends with MobCnt 4: the first match adds a
									// record with count 1, and later matches increment it.
									if (checkKey == MobIndex)
									{
										if (CheckGetIndex(cKey, j))
										{
											CheckGetData(cKey, j).MobCnt++;
										}
										else
										{
											DInfo NewDinfo = new DInfo();
											NewDinfo.c = cKey;
											NewDinfo.d = j;
											NewDinfo.MobCnt++;

											DicDungeonInfos.Add(NewDinfo);
										}
									}
								}
							}
						}

						k++;
					}

					//보상
					for (int i = 0; i < 3; i++)
					{
						if (Info.Value.rewardMobs[i] != -1)
						{
							if (Info.Value.rewardMobs[i] == MobIndex)
							{
								if (CheckGetIndex(cKey, j))
								{
									CheckGetData(cKey, j).MobCnt++;
								}
								else
								{
									DInfo NewDinfo = new DInfo();
									NewDinfo.c = cKey;
									NewDinfo.d = j;
									NewDinfo.MobCnt++;

									DicDungeonInfos.Add(NewDinfo);
								}
							}
						}
					}
				}
			}
		}

		// Records are in the order the scan found them, which sets the order of the list items.
		int dCount2 = DicDungeonInfos.Count;
		for (int j = 0; j < dCount2; j++)
		{
			DInfo eData = DicDungeonInfos[j];

			// Records exist only for dungeons whose info had a value, so reading .Value here
			// fetches that same info again.
			DungeonData.DungeonInfo Info = DungeonData.I.GetDungeonInfo(eData.c, eData.d).Value;

			GameObject pObj = Instantiate(Resources.Load("UI/UIHeroBookDungeonItem")) as GameObject;
			// Chapter 2, dungeon 5 gives the name "2/5", which OnBtnClick splits on '/'.
			pObj.name = eData.c.ToString() + "/" + eData.d.ToString();
			pObj.transform.parent = _listGrid.transform;
			pObj.transform.localScale = Vector3.one;

			Transform TrOpen = pObj.transform.FindChild("open");
			Transform TrNotOpen = pObj.transform.FindChild("notopen");

			UserManager.Dungeoninfo _ComInfo = SingletonMono<Managers>.I.UserInfo.GetDungeonInfo(eData.c, eData.d);
			// A dungeon is open when its chapter is at most one past the cleared chapter: with
			// ClearChapterIndex 3, chapters 0 to 4 are open and chapter 5 shows the locked view;
			// only open items get the click handler.
			if (SingletonMono<Managers>.I.UserInfo.ClearChapterIndex + 1 >= eData.c)
			{
				TrOpen.gameObject.SetActive(true);
				TrNotOpen.gameObject.SetActive(false);

				EventDelegate _onclick = new EventDelegate();
				_onclick.Set(this, "OnBtnClick");
				pObj.GetComponent<UIButton>().onClick.Add(_onclick);

				Texture _tex = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.chapterimage,
					Info.StageImage);
				if (_tex)
				{
					TrOpen.FindChild("mark").GetComponent<UITexture>().mainTexture = _tex;
				}

				// The chapter is shown one-based and the dungeon as stored, so c=2, d=5 shows
				// "3-5".
				TrOpen.FindChild("notice").GetComponent<UILabel>().text = (eData.c + 1).ToString() + "-" + (eData.d).ToString();
				pObj.transform.FindChild("bg").GetComponent<UISprite>().spriteName = "stage_list02";

				TrOpen.FindChild("common").gameObject.SetActive(true);

				// Without a user record for the dungeon, the trophy, Clear and NoClear objects
				// keep their prefab state.
				if (_ComInfo != null)
				{
					// Level 0 hides the trophies and shows NoClear; any other level uses the Easy
					// sprite. Levels 1 to 3 switch that many of the three trophies to trop01, and
					// only level 3 shows Clear.
					if (_ComInfo.ClearLevel == 0)
					{
						TrOpen.FindChild("common").FindChild("t0").gameObject.SetActive(false);
						TrOpen.FindChild("common").FindChild("t1").gameObject.SetActive(false);
						TrOpen.FindChild("common").FindChild("t2").gameObject.SetActive(false);

						TrOpen.FindChild("NoClear").gameObject.SetActive(true);
						TrOpen.FindChild("NoClear").GetComponent<UILabel>().text = LangData.Get("Text_208");
						TrOpen.FindChild("Clear").gameObject.SetActive(false);

						pObj.transform.FindChild("diff").GetComponent<UISprite>().spriteName = "common";
						pObj.transform.FindChild("diff").FindChild("Label").GetComponent<UILabel>().text = "DUNGEON " + eData.c;
					}
					else
					{
						pObj.transform.FindChild("diff").GetComponent<UISprite>().spriteName = "Easy";
						pObj.transform.FindChild("diff").FindChild("Label").GetComponent<UILabel>().text = "DUNGEON " + eData.c;
					}

					if (_ComInfo.ClearLevel == 1)
					{
						TrOpen.transform.FindChild("NoClear").gameObject.SetActive(false);
						TrOpen.transform.FindChild("common").FindChild("t0").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("common").FindChild("t1").GetComponent<UISprite>().spriteName = "trop00";
						TrOpen.transform.FindChild("common").FindChild("t2").GetComponent<UISprite>().spriteName = "trop00";
						TrOpen.transform.FindChild("Clear").gameObject.SetActive(false);
					}
					if (_ComInfo.ClearLevel == 2)
					{
						TrOpen.transform.FindChild("NoClear").gameObject.SetActive(false);
						TrOpen.transform.FindChild("common").FindChild("t0").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("common").FindChild("t1").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("common").FindChild("t2").GetComponent<UISprite>().spriteName = "trop00";
						TrOpen.transform.FindChild("Clear").gameObject.SetActive(false);
					}
					if (_ComInfo.ClearLevel == 3)
					{
						TrOpen.transform.FindChild("NoClear").gameObject.SetActive(false);
						TrOpen.transform.FindChild("common").FindChild("t0").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("common").FindChild("t1").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("common").FindChild("t2").GetComponent<UISprite>().spriteName = "trop01";
						TrOpen.transform.FindChild("Clear").gameObject.SetActive(true);
					}
				}
				TrOpen.FindChild("common").FindChild("reward").GetComponent<UILabel>().text = string.Format(LangData.Get("Text_206"), Info.Gold);

				TrOpen.FindChild("title").GetComponent<UILabel>().text = LangData.Get(Info.DungeonName);
				// Shows the match count gathered in the first pass.
				TrOpen.FindChild("title2").GetComponent<UILabel>().text = LangData.Get("Text_410") + " :" + eData.MobCnt;
			}
			else
			{
				TrOpen.gameObject.SetActive(false);
				TrNotOpen.gameObject.SetActive(true);
				TrNotOpen.FindChild("notice1").GetComponent<UILabel>().text = LangData.Get("Text_411");
				TrNotOpen.FindChild("notice2").GetComponent<UILabel>().text = LangData.Get("Text_412");

				pObj.transform.FindChild("diff").GetComponent<UISprite>().spriteName = "hard";
				pObj.transform.FindChild("diff").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_413") + " " + eData.c;
			}
		}

		// Runs after all items are added, so the grid lays out the new children and the scroll
		// view starts from its reset position.
		_listGrid.Reposition();
		pView.ResetPosition();
		pPanel.Refresh();
	}

	void Update()
	{

	}


	public void OnBtnClick()
	{

		// Back shows the tournament UI and tears this list down; the three numbered buttons do
		// nothing; any other button is a list item.
		if (UIButton.current.gameObject.name.Equals("BackBtn"))
		{
			UITournament.SetActive(true);
			AllDelete();
			Destroy(this.gameObject);

		}
		else if (UIButton.current.gameObject.name.Equals("0btn") ||
			UIButton.current.gameObject.name.Equals("1btn") ||
			UIButton.current.gameObject.name.Equals("2btn"))
		{
		}
		else
		{
			string[] strSplit = UIButton.current.name.Split('/');

			SelectChpater = int.Parse(strSplit[0]);
			SelectDundeon = int.Parse(strSplit[1]);

			// The team is looked up from the battle deck and team stored in the options.
			UserManager.teamInfo _team = SingletonMono<Managers>.I.UserInfo.GetTeamInfo(CFunc.GetOption().BattleDeck, CFunc.GetOption().BattleTeam);

			// An empty team opens a yes/no popup instead: yes closes this list and opens deck
			// setting, no leaves the list open. The return keeps the flow from reaching
			// battle-ready.
			if (_team.IsAllEmpty() == true)
			{
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_82"),
					LangData.Get("Text_213"),
				   (bool result) =>
				{
					if (result)
					{
						AllDelete();
						Destroy(gameObject);

						CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);

					}

				}, string.Empty, string.Empty, string.Empty);
				return;
			}
			CFunc.GetUICM().SelectChapter = SelectChpater;
			CFunc.GetUICM().SelectDungeon = SelectDundeon;
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.DungeonBattleReady, EUtil.MainUIMode.TopMenu);
		}
	}

	/// <summary>
	/// Reports false when no instance exists.
	/// </summary>
	public static bool GetActive()
	{
		if (s_inst == null)
		{
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}

	public static void SetActive(bool bActive, int MobIndex)
	{
		UIHeroBookDungeon pPop = null;
		if (bActive)
		{
			pPop = Inst;
			// Start runs after this assignment on a new instance. On an existing instance whose
			// Start has already run, only the field changes, since SetDungeon is called only from
			// Start.
			pPop.MobIndex = MobIndex;
		}
		else
		{
			pPop = s_inst;
			if (pPop)
			{
				if (pPop.gameObject.activeSelf)
				{
					// Deactivating first runs OnDisable at once, which clears s_inst and the
					// records before the deferred Destroy.
					pPop.gameObject.SetActive(false);
				}
				Destroy(pPop.gameObject);
			}
		}
	}

}
