/*
 * Builds a tournament ranking screen: a header showing the selected league and the player's rank,
 * then a scrolling list with one row per rank, where the player's own row is inserted among the
 * league's NPC opponents. Start reads the selected league and the player's stored rank.
 * RankingSettting fills the header and starts the SetRanking coroutine, which builds the rows and
 * then scrolls the list near the player's row. OnBtnClick maps a clicked row back to an opponent
 * index and opens tournament setup. The static SetActive and GetActive create, query and destroy
 * the shared instance held in s_inst.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIRankingList : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null whenever no enabled instance exists.
	/// </summary>
	private static UIRankingList						s_inst;												
	
	public Transform									tTop;
	public Transform									tBottom;
	public Transform									tMid;
	/// <summary>
	/// Index of the league being shown, read in Start; -1 until then.
	/// </summary>
	private int											SelectLeague = -1;
	/// <summary>
	/// Zero-based player rank, forced to 0 when viewing a league the player has passed; the
	/// player's one-based row in the list is LeagueRanking+1.
	/// </summary>
	private int											LeagueRanking = -1;
	
	public UIPanel 										pPanel;
	private UIScrollView								pView;
	private UIGrid										_listGrid;
	
	/// <summary>
	/// Mob indices gathered for the row being built; it is cleared for every row, so it stays empty
	/// for the player's row.
	/// </summary>
	private List<int> 									arrayMob = new List<int>();
	
	/// <summary>
	/// Local positions of a row's num2 digit sprite: vTwo for two-digit ranks, vOne for
	/// single-digit ranks.
	/// </summary>
	Vector3											vTwo = new Vector3(-185,8,0);
	Vector3											vOne = new Vector3(-197,8,0);
	
	
	void OnEnable() { s_inst = this; }
	/// <summary>
	/// Clearing s_inst here means the next read of Inst instantiates a new prefab.
	/// </summary>
	void OnDisable() { s_inst = null; Resources.UnloadUnusedAssets(); }
	private static UIRankingList Inst
	{
		get 
		{
			// The returned value comes from s_inst, which the new object's OnEnable sets during
			// Instantiate, not from ins.
			if (s_inst == null)
			{
				GameObject ins = Instantiate(Resources.Load("UI/UIRankingList", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
				ins.name = "UIRankingList";
				CFunc.UIChildAttach(ins);
				
				ins.gameObject.transform.localPosition =  new Vector3(0,0,0);			
				ins.gameObject.transform.localScale = Vector3.one;
			}
			return s_inst; 
		}
	}
	
	private void AllDelete()
	{
		arrayMob.Clear();
		if (_listGrid)
		{
			foreach (Transform tmp in _listGrid.transform)
				Destroy(tmp.gameObject);
		}
	}
	
	void Start () 
	{
		SelectLeague = CFunc.GetUICM().SelectTournamentIndex;
		
		RankingSettting(SingletonMono<Managers>.I.UserInfo.Difficult, SingletonMono<Managers>.I.UserInfo.LeagueRanking);
	}
	
	// Ranking Setting
	private void RankingSettting(int Difficult, int _LeagueRanking)
	{
		// Head
		TournamentData.LeagueInfo lInfo = TournamentData.I.GetLeague(SelectLeague);
		LeagueRanking = _LeagueRanking;
		
		tMid.FindChild("mark").GetComponent<UISprite>().spriteName = lInfo.Symbol;
		tMid.FindChild("title").GetComponent<UILabel>().text = LangData.Get(lInfo.TournamentName);
		tMid.FindChild("subject").GetComponent<UILabel>().text = LangData.Get(lInfo.TournamentName+"_1");
		
		tBottom.FindChild("0btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_383");
		tBottom.FindChild("1btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_384");
		tBottom.FindChild("2btn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_Gold");
		
		tBottom.FindChild("0btn").gameObject.SetActive(false);
		tBottom.FindChild("1btn").gameObject.SetActive(false);
		tBottom.FindChild("2btn").gameObject.SetActive(false);
		
		// For a league below the player's current league, the player is shown as first and the
		// trophy sprites switch to bronze, silver and gold.
		if (SingletonMono<Managers>.I.UserInfo.LeagueNum > SelectLeague) // 이전 리그
		{
			
			LeagueRanking = 0;
			
			tMid.FindChild("t").FindChild("t0").GetComponent<UISprite>().spriteName = "Trophy_Bronze";
			tMid.FindChild("t").FindChild("t0").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("t").FindChild("t1").GetComponent<UISprite>().spriteName = "Trophy_Silver";
			tMid.FindChild("t").FindChild("t1").GetComponent<UISprite>().MakePixelPerfect();

			tMid.FindChild("t").FindChild("t2").GetComponent<UISprite>().spriteName = "Trophy_gold";
			tMid.FindChild("t").FindChild("t2").GetComponent<UISprite>().MakePixelPerfect();
			

		}
		
		// The header rank is shown one-based. A single digit uses only num2; otherwise the first
		// two characters feed num1 and num2, e.g. rank 12 gives "1_w" and "2_w", rank 15 gives
		// "1_w" and "5".
		if (LeagueRanking+1 >= 0 && LeagueRanking+1 <= 9)
		{
			tMid.FindChild("num1").gameObject.SetActive(false);
			tMid.FindChild("num2").GetComponent<UISprite>().spriteName = (LeagueRanking + 1).ToString();
			tMid.FindChild("num2").localPosition = new Vector3(12,-9.2f,0);
			
			if (LeagueRanking + 1 == 1)
				tMid.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
			else if (LeagueRanking + 1 == 2)
				tMid.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
			else if (LeagueRanking + 1 == 3)
				tMid.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
			else
				tMid.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
			
			
		}
		else 
		{
			tMid.FindChild("num2").gameObject.SetActive(true);
			tMid.FindChild("num2").localPosition = new Vector3(25,-9.2f,0);
			string tIndex = (LeagueRanking + 1).ToString();
			tMid.FindChild("num1").GetComponent<UISprite>().spriteName = tIndex[0].ToString()+"_w"; // ok
			if (tIndex[1].ToString() == "1" || tIndex[1].ToString() == "2" || tIndex[1].ToString() == "3") // 1,2,3 white
				tMid.FindChild("num2").GetComponent<UISprite>().spriteName = tIndex[1].ToString()+"_w"; // ok
			else
				tMid.FindChild("num2").GetComponent<UISprite>().spriteName = tIndex[1].ToString(); // ok
		}
		
		// Grid and scroll view are looked up here, before SetRanking uses them.
		_listGrid = pPanel.GetComponentInChildren<UIGrid>();
		pView = pPanel.GetComponent<UIScrollView>();
		
		tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_1114");
		
		StartCoroutine(SetRanking(lInfo, LeagueRanking));
	}
	
	private IEnumerator SetRanking(TournamentData.LeagueInfo LInfo, int LeagueRanking)
	{
		AllDelete();
		
		// One row more than totalRank; the extra row is the player's.
		int totalrank = LInfo.totalRank+1;
		// Becomes 1 once the player's row is passed, so later rows read tournament entry i-2
		// instead of i-1 and no NPC entry is skipped. Example: LeagueRanking 2 puts the player at
		// row 3; rows 1 and 2 use entries 0 and 1, rows 4 and 5 use entries 2 and 3.
		int isPlay = 0;

		for (int i = 1; i <= totalrank; i++)
		{
			GameObject item;
			item = Instantiate(Resources.Load("UI/UIRankItem")) as GameObject;
			// The row name is its zero-based position; OnBtnClick parses it back to pick the
			// opponent.
			item.name = (i-1).ToString();			
			item.transform.parent = _listGrid.transform;
			item.transform.localScale = Vector3.one;
			
			arrayMob.Clear();
			TournamentData.TournamentInfo? tInfo = null;
			if (LeagueRanking+1 != i)
			{
				if (isPlay == 0)
					tInfo = TournamentData.I.GetTournament(LInfo.TournamentName, i-1).Value;
				else
					tInfo = TournamentData.I.GetTournament(LInfo.TournamentName, i-2).Value;
				// Collects every positive spawn monster index from all zones of the opponent's
				// map; duplicates are kept.
				for (int j=0;j<MapData.I.GetMapZoneCount(tInfo.Value.MapIndex);j++) // zone의 수 
				{
					MapData.ZoneMobInfo? mInfo = MapData.I.GetZoneSetting(tInfo.Value.MapIndex, j);
					if (mInfo.HasValue)
					{
						for (int z=0;z<mInfo.Value.Monster.Count;z++)
						{
							if (mInfo.Value.Monster[z].Spawn_MonsterIndex > 0)
								arrayMob.Add(mInfo.Value.Monster[z].Spawn_MonsterIndex);
						}
					}
				}
				Debug.Log("Npc Index : "+tInfo.Value.NpcIndex.ToString());
				MasterData.MasterInfo? mInfoM = MasterData.I.GetMasterInfo(tInfo.Value.NpcIndex);
				item.transform.FindChild("name").GetComponent<UILabel>().text = LangData.Get(mInfoM.Value.Name); // ok
				if (LeagueRanking+1 != i)
				{
					Texture t = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.playerimage, mInfoM.Value.Texture);
					if (t)
					{
						item.transform.FindChild("photo").GetComponent<UITexture>().mainTexture = t;
					}
				}
			}
			
			// +++ 몹 그리기 부분 +++
			
			for (int z=0;z<arrayMob.Count;z++)
			{
				MobData.MobInfo? mInfo = MobData.I.GetMobInfo(arrayMob[z]);
				if (mInfo.HasValue)
				{
					GameObject mobitem = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
					mobitem.transform.parent = item.transform.FindChild("point");
					mobitem.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
					// Icons are laid out left to right, 45 units apart at half scale.
					float wy = 45.0f * z;
					float hy = 0;
					mobitem.transform.localPosition = new Vector3(wy, hy, -1);
					
					Texture tempMob = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage,("Mon"+mInfo.Value.Icon));
					mobitem.transform.FindChild("img").GetComponent<UITexture>().mainTexture = tempMob; // ok
					mobitem.transform.FindChild("img").gameObject.name = mInfo.Value.Index.ToString(); // 해당 몹의 인덱스로 
					mobitem.transform.FindChild("p").GetComponent<UISprite>().spriteName = CFunc.GetUIMobPropertyTexture(mInfo.Value.eProperty); // ok
					// Star children 0 to 6 are shown for j below Rating, so a rating above 7 shows
					// all seven.
					for (int j=0;j<7;j++)
					{
						if (j < mInfo.Value.Rating)
						{
							mobitem.transform.FindChild(j.ToString()).gameObject.SetActive(true);
						}else
						{
							mobitem.transform.FindChild(j.ToString()).gameObject.SetActive(false);
						}
					}
					mobitem.name = LangData.Get(mInfo.Value.Name); // ok
				}
			}
			//............ 몹 그리기 부분 ...........
			
			if (LeagueRanking == i)
			{
				item.transform.FindChild("startbtn").GetComponent<UIButton>().isEnabled = true;
				item.transform.FindChild("startbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1115"); // 시작하기
				item.transform.FindChild("playerbg").gameObject.SetActive(false);
				EventDelegate tmp = new EventDelegate();
				tmp.Set(this, "OnBtnClick");
				item.transform.FindChild("startbtn").GetComponent<UIButton>().onClick.Add(tmp);
				item.AddComponent<UICenterOnClick>();
			} else if (LeagueRanking + 1 < i)
			{
				item.transform.FindChild("startbtn").GetComponent<UIButton>().isEnabled = true;
				item.transform.FindChild("startbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_1115"); // 시작하기
				item.transform.FindChild("playerbg").gameObject.SetActive(false);
				EventDelegate tmp = new EventDelegate();
				tmp.Set(this, "OnBtnClick");
				item.transform.FindChild("startbtn").GetComponent<UIButton>().onClick.Add(tmp);
			} else if (LeagueRanking+1 == i)
			{
				isPlay = 1;
				item.transform.FindChild("name").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.NickName; // ok
				item.transform.FindChild("startbtn").FindChild("Label").GetComponent<UILabel>().text = "";
				item.transform.FindChild("startbtn").gameObject.SetActive(false);
				item.transform.FindChild("playerbg").gameObject.SetActive(true);
			}else
			{
				item.transform.FindChild("startbtn").FindChild("Label").GetComponent<UILabel>().text = "";
				item.transform.FindChild("startbtn").GetComponent<UIButton>().isEnabled = false;
				item.transform.FindChild("playerbg").gameObject.SetActive(false);
			}
			
			// Same two-digit split as the header, but positioned with vOne or vTwo; i is already
			// one-based here.
			if (i >= 0 && i <= 9)
			{
				item.transform.FindChild("num1").gameObject.SetActive(false);
				item.transform.FindChild("num2").GetComponent<UISprite>().spriteName = (i).ToString();
				item.transform.FindChild("num2").localPosition = vOne;
			} else
			{
				string tIndex = (i).ToString();
				item.transform.FindChild("num1").GetComponent<UISprite>().spriteName = tIndex[0].ToString()+"_w"; // ok
				if (tIndex[1].ToString() == "1" || tIndex[1].ToString() == "2" || tIndex[1].ToString() == "3") // 1,2,3 white
					item.transform.FindChild("num2").GetComponent<UISprite>().spriteName = tIndex[1].ToString()+"_w"; // ok
				else
					item.transform.FindChild("num2").GetComponent<UISprite>().spriteName = tIndex[1].ToString(); // ok
				item.transform.FindChild("num2").localPosition = vTwo;
			}
			if (i == 1)
				item.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_gold";
			else if (i == 2)
				item.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_Silver";
			else if (i == 3)
				item.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_bronze";
			else
				item.transform.FindChild("rank").GetComponent<UISprite>().spriteName = "rank_00";
		}
				
		// The scroll math below runs after the end of this frame.
		yield return new WaitForEndOfFrame();
		
		// This local shadows the tTop field and holds the number of rows to scroll past. Within
		// the last four rows it is clamped to totalrank-5, and the remainder of view height modulo
		// cell height is subtracted. Example: cellHeight 100, totalrank 20, LeagueRanking 17, view
		// height 350 gives tTop 15, Div 50 and offset 1450; LeagueRanking 3 gives offset 300.
		int tTop = LeagueRanking;
		float Div = 0;
		float listGridWidth = 0;
		listGridWidth = _listGrid.cellHeight;
		if (tTop >= totalrank - 4)
		{
			tTop = totalrank - 5;
			Div = pPanel.GetViewSize().y;
			Div = Div % (listGridWidth);
		}
		
		Vector3 vec = new Vector3(0, (listGridWidth * tTop - ( Div )), 0);
		
		// ResetPosition runs first, so the offset is measured from the reset scroll position.
		pView.ResetPosition();
		pView.MoveRelative(vec);
		
		_listGrid.Reposition();
		pPanel.Refresh();
		
		yield return new WaitForEndOfFrame();
	}
	
	void Update () 
	{
	}
	
	public void OnBtnClick()
	{
		// The three bottom buttons (0btn, 1btn, 2btn) have no action here; any other caller is a
		// row's start button.
		if (UIButton.current.gameObject.name.Equals("0btn"))
		{
			
		}else
		if (UIButton.current.gameObject.name.Equals("1btn"))
		{
			
		}else
		if (UIButton.current.gameObject.name.Equals("2btn"))
		{
			
		}else
		{
			// Row names are zero-based positions; positions at or past the player's row shift down
			// by one to become tournament entry indices, matching SetRanking. Example: with
			// LeagueRanking 2, row "4" gives entry 3 and row "1" gives entry 1.
			int Tindex = int.Parse(UIButton.current.transform.parent.name);
			if ((LeagueRanking+1) <= Tindex)
			{
				Tindex = Tindex - 1;
			}
			// 출전시킨몹이 하나도없는지 검사  ( 없으면 경고창 )
			if( SingletonMono<Managers>.I.UserInfo.IsEmptyTeamInDeck(0)==true )
			{
				PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.BattleSlotCheck, LangData.Get("Text_1093"), LangData.Get("Text_213"),
					(bool result) => {
						if (result)
							CFunc.GetUICM().SetUICommand(UIManager.UICommand.DeckSetting, EUtil.MainUIMode.TopMenu);
					}, string.Empty, string.Empty, string.Empty);
				
				
				return;
			}
			
			// Stores the chosen opponent before switching to the tournament setup screen.
			CFunc.GetUICM().SelectTournamentNpc = Tindex;
			CFunc.GetUICM().SetUICommand(UIManager.UICommand.TournamentReady, EUtil.MainUIMode.TopMenu);
		}
	}
	
	#region static bool GetActive()
	public static bool GetActive()
	{
		// Returns false when no enabled instance exists.
		if (s_inst == null) { return false; }
		return s_inst.gameObject.activeSelf;
	}
	#endregion
	
	#region static void SetActive()
	public static void SetActive(bool bActive)
	{
		if (bActive) 
		{ 
			// Reading Inst is what creates and attaches the prefab when no instance exists.
			UIRankingList inst = Inst; 
		}
		else
		{
			UIRankingList t = s_inst;
			if (t)
			{
				if (t.gameObject.activeSelf)
				{
					// Deactivating first fires OnDisable, which clears s_inst and unloads unused
					// assets before the object is destroyed.
					t.gameObject.SetActive(false);
				}
				Destroy(t.gameObject);
			}
		}
	}
	#endregion
}
