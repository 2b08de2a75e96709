/*
 * Builds the tournament pre-battle screen. It shows the player's and the opponent's rankings as
 * digit sprites with medals, the models of the player's master and the opponent master, cards for
 * the player's slotted heroes, and cards for the monsters of the first configured zone of the
 * tournament map. Start reads the selected league and opponent from the UI manager and loads the
 * tournament record into tInfo. OnBtnClick later hands tInfo to the map and battle managers before
 * switching to the battle zone stage. s_inst is set in OnEnable and cleared in OnDisable, and
 * SetActive creates or destroys the single instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIBattleReady : MonoBehaviour {
	
	private static UIBattleReady s_inst;
	
	public Transform tTop;
	public Transform tBottom;
	public Transform tMid;

	/// <summary>
	/// These are zero-based values, and the screen shows rankings as value + 1.
	/// </summary>
	int SelectLeague         = -1;
	int SelectmapID;
	int MyRanking            = -1;
	
	/// <summary>
	/// Tournament record for the chosen league and opponent. It is loaded in Start and passed to
	/// the map manager when the battle starts.
	/// </summary>
	TournamentData.TournamentInfo tInfo;

	GameObject Hero;
	GameObject Rival;

	/// <summary>
	/// Monster indices of the opponent's lineup, refilled in Start and used to build the second
	/// card row.
	/// </summary>
	List<int> pMobList       = new List<int>();
	
	Vector3 vTwo             = new Vector3(-185, 8, 0);
	Vector3 vOne             = new Vector3(-197, 8, 0);
	
	/// <summary>
	/// When no instance exists, instantiates the prefab under the UI root. The return value relies
	/// on OnEnable having set s_inst during Instantiate.
	/// </summary>
	private static UIBattleReady Inst
	{
		get
		{
			if (s_inst == null) {
				GameObject obj = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("UI/UIBattleReady", typeof(GameObject)), Vector3.zero, Quaternion.identity);
				obj.name = "UIBattleReady";
				CFunc.UIChildAttach(obj);
				obj.gameObject.transform.localPosition = new Vector3(0, 0, 0);
				obj.gameObject.transform.localScale = Vector3.one;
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
	/// <summary>
	/// Destroys both models and drops the monster list, which leaves pMobList null afterwards.
	/// </summary>
	void AllDelete()
	{
		if (Hero)
		{
			Destroy(Hero);
		}
		if (Rival)
		{
			Destroy(Rival);
		}
		if (pMobList != null)
		{
			pMobList.Clear();
			pMobList = null;
		}
	}
	void Start ()
	{
		SelectLeague = CFunc.GetUICM().SelectTournamentIndex;
		MyRanking    = SingletonMono<Managers>.I.UserInfo.LeagueRanking;
		// The league at the selected index gives the tournament name, and that name with the
		// selected NPC gives the record. Reading .Value throws if GetTournament returns no record.
		tInfo        = TournamentData.I.GetTournament(TournamentData.I.GetLeague(SelectLeague).TournamentName, CFunc.GetUICM().SelectTournamentNpc).Value;

		tTop.FindChild("name").GetComponent<UILabel>().text = LangData.Get("Text_40");

		// A displayed rank of 0 to 9 uses one digit sprite: the tens sprite is hidden and the
		// units sprite is moved to -191. The medal is gold, silver or bronze for 1 to 3, and
		// rank_00 otherwise.
		if (MyRanking + 1 >= 0 && MyRanking + 1 <= 9)
		{
			tMid.FindChild("num10").gameObject.SetActive(false);
			
			tMid.FindChild("num11").GetComponent<UISprite>().spriteName = (MyRanking + 1).ToString();
			tMid.FindChild("num11").localPosition = new Vector3(-191 , 338, 0);
			
			if (MyRanking + 1 == 1)
			{
				tMid.FindChild("rank1").GetComponent<UISprite>().spriteName = "rank_gold";
			}
			else if (MyRanking + 1 == 2)
			{
				tMid.FindChild("rank1").GetComponent<UISprite>().spriteName = "rank_Silver";
			}
			else if (MyRanking + 1 == 3)
			{
				tMid.FindChild("rank1").GetComponent<UISprite>().spriteName = "rank_bronze";
			}
			else
			{
				tMid.FindChild("rank1").GetComponent<UISprite>().spriteName = "rank_00";
			}
		}
		else
		{
			// Two-digit ranks read only the first two characters. The tens digit always uses the
			// "_w" sprite, and the units digit uses it only for 1, 2 or 3. For example, a
			// MyRanking of 14 shows 15 as "1_w" and "5", and the medal sprite keeps its prefab
			// value.
			tMid.FindChild("num10").gameObject.SetActive(true);
			tMid.FindChild("num11").localPosition = new Vector3(-178 , 338, 0);
			
			string sNum = (MyRanking + 1).ToString();
			tMid.FindChild("num10").GetComponent<UISprite>().spriteName = sNum[0] + "_w";
			
			if (sNum[1] == '1' || sNum[1] == '2' || sNum[1] == '3')
			{
				tMid.FindChild("num11").GetComponent<UISprite>().spriteName = sNum[1] + "_w";
			}
			else
			{
				tMid.FindChild("num11").GetComponent<UISprite>().spriteName = sNum[1].ToString();
			}
		}
		
		// The opponent's rank is the tournament index + 1, pushed down by one when the player's
		// displayed rank is at or above it. For example, Index 4 gives 5: with the player shown at
		// 3, the opponent shows 6; with the player at 8, it stays 5.
		int TorNum = tInfo.Index + 1;
		if (MyRanking + 1 <= TorNum)
		{
			TorNum = TorNum + 1;
		}
		
		// Follows the same one-digit and two-digit sprite rules as the player's rank, using num20,
		// num21 and rank2.
		if (TorNum >= 0 && TorNum <= 9)
		{
			tMid.FindChild("num20").gameObject.SetActive(false);
			
			tMid.FindChild("num21").GetComponent<UISprite>().spriteName = TorNum.ToString();
			tMid.FindChild("num21").localPosition = new Vector3(198, 338, 0);
			
			if (TorNum == 1)
			{
				tMid.FindChild("rank2").GetComponent<UISprite>().spriteName = "rank_gold";
			}
			else if (TorNum == 2)
			{
				tMid.FindChild("rank2").GetComponent<UISprite>().spriteName = "rank_Silver";
			}
			else if (TorNum == 3)
			{
				tMid.FindChild("rank2").GetComponent<UISprite>().spriteName = "rank_bronze";
			}
			else
			{
				tMid.FindChild("rank2").GetComponent<UISprite>().spriteName = "rank_00";
			}
		}
		else
		{
			tMid.FindChild("num20").gameObject.SetActive(true);
			tMid.FindChild("num21").localPosition = new Vector3(210 , 338, 0);
			
			string sNum = TorNum.ToString();
			tMid.FindChild("num20").GetComponent<UISprite>().spriteName = sNum[0] + "_w";
			
			if (sNum[1] == '1' || sNum[1] == '2' || sNum[1] == '3')
			{
				tMid.FindChild("num21").GetComponent<UISprite>().spriteName = sNum[1] + "_w";
			}
			else
			{
				tMid.FindChild("num21").GetComponent<UISprite>().spriteName = sNum[1].ToString();
			}
		}

		MasterData.MasterInfo mInfo = MasterData.I.GetMasterInfo(tInfo.NpcIndex).Value;
		
		tMid.FindChild("name1").GetComponent<UILabel>().text = SingletonMono<Managers>.I.UserInfo.NickName;
		tMid.FindChild("name2").GetComponent<UILabel>().text = LangData.Get(mInfo.Name);
		
		tMid.FindChild("t1").GetComponent<UILabel>().text = LangData.Get("Text_41");
		tMid.FindChild("t2").GetComponent<UILabel>().text = LangData.Get("Text_42");
		
		tMid.FindChild("buffname").GetComponent<UILabel>().text = LangData.Get("Text_833");
		tMid.FindChild("buffsubject").GetComponent<UILabel>().text = LangData.Get("Text_834");
		
		
		
		tMid.FindChild("btn1").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_43");
		tMid.FindChild("fullbtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_44");
		tMid.FindChild("changebtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_45");
		
		tBottom.FindChild("StartBtn").FindChild("Label").GetComponent<UILabel>().text = LangData.Get("Text_46");
		
		// Any existing model is destroyed immediately, so only the newly loaded model sits under
		// each point.
		if (Hero != null)
		{
			DestroyImmediate(Hero);
		}

		{
			// The player's selected master is loaded from the player asset bundle and moved, with
			// its children, to the UI layer. It is scaled to 80 and placed 100 units back on z.
			MasterData.MasterInfo info = MasterData.I.GetMasterInfo(SingletonMono<Managers>.I.UserInfo.SelectMasterIndex).Value;
			
			Hero = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle(EUtil.AssetBundleData.player, info.Resources);
			Hero.transform.parent = tMid.FindChild("point1");
			Hero.GetComponent<Player>().UIInit(info.Resources, 0,info.Texture,string.Empty);
			CFunc.SetChildLayer(Hero, LayerMask.NameToLayer("UI"));
			Hero.transform.localScale = new Vector3(80, 80, 80);
			Hero.transform.localPosition = new Vector3(0, 0, 100);
		}

		if (Rival != null)
		{
			DestroyImmediate(Rival);
		}

		{
			// The rival reuses the master record already looked up for the opponent's name label.
			MasterData.MasterInfo info = mInfo;
			
			Rival = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundle(EUtil.AssetBundleData.player ,info.Resources);
			Rival.transform.parent = tMid.FindChild("point2");
			Rival.GetComponent<Player>().UIInit(info.Resources, 0, info.Texture, string.Empty);
			CFunc.SetChildLayer(Rival, LayerMask.NameToLayer("UI"));
			Rival.transform.localScale = new Vector3(80, 80, 80);
			Rival.transform.localPosition = new Vector3(0, 0, 100);
		}

		// nPos counts only the cards actually created, so skipped heroes leave no gap in the
		// 45-unit spacing.
		int nPos = 0;
		for (int i = 0; i < SingletonMono<Managers>.I.UserInfo.Heros.Count; i++)
		{
			// Only heroes for which CheckSlotNum(0, 0, account id) returns more than -1 get a
			// card, and then only if their MobInfo exists.
			if (SingletonMono<Managers>.I.UserInfo.CheckSlotNum(0, 0, SingletonMono<Managers>.I.UserInfo.Heros[i].MobAccountID)	> -1)
			{
				MobData.MobInfo? sOrder = MobData.I.GetMobInfo(SingletonMono<Managers>.I.UserInfo.Heros[i].MobIndex);

				if (sOrder.HasValue)
				{
					GameObject obj = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
					obj.transform.parent           = tMid.FindChild("card1");
					obj.transform.localScale       = new Vector3(0.5f,0.5f,0.5f);
					float fPosX                    = 45 * nPos;
					float fPosY                    = 0;
					obj.transform.localPosition    = new Vector3(fPosX,fPosY,-1);
					
					Texture sIcon                  = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + sOrder.Value.Icon); 
					obj.transform.FindChild("img").GetComponent<UITexture>().mainTexture       = sIcon;
					
					// The image child is renamed to the monster index, and the card itself is
					// renamed to the localized monster name.
					GameObject cp                  = obj.transform.FindChild("img").gameObject;
					{
						MobData.MobInfo sTemp      = sOrder.Value;
						cp.name                    = sTemp.Index.ToString();
					}
					
					obj.transform.FindChild("p").GetComponent<UISprite>().spriteName       = CFunc.GetUIMobPropertyTexture(sOrder.Value.eProperty);
					
					// Star children named "0" to "6" are turned on while j is below Rating. For
					// example, Rating 3 shows stars 0 to 2, and any rating of 7 or more shows all
					// seven.
					for (int j = 0; j < 7; j++)
					{
						if(j < sOrder.Value.Rating)
						{
							obj.transform.FindChild(j.ToString()).gameObject.SetActive(true);
						}
						else
						{
							obj.transform.FindChild(j.ToString()).gameObject.SetActive(false);
						}
					}
					
					obj.name                       = LangData.Get(sOrder.Value.Name);
					nPos = nPos + 1;
				}
			}
		}

		// Clearing first keeps a repeated fill from stacking entries.
		pMobList.Clear();
		// Only the first zone that returns a setting is read, because of the break. Its monsters
		// with an index above 0 make up the list.
		for (int i = 0; i < MapData.I.GetMapZoneCount(tInfo.MapIndex); i++)
		{
			MapData.ZoneMobInfo? zmInfo = MapData.I.GetZoneSetting(tInfo.MapIndex, i);
			if (zmInfo.HasValue)
			{
				for (int j = 0; j < zmInfo.Value.Monster.Count; j++)
				{
					MapData.ZoneMobInfo temp = zmInfo.Value;
					MapData.MonsterSpawnInfo mInfoData = temp.Monster[j];
					if (mInfoData.Spawn_MonsterIndex > 0)
					{
						pMobList.Add(zmInfo.Value.Monster[j].Spawn_MonsterIndex);
					}
				}

				break;
			}
		}

		for (int i = 0; i < pMobList.Count; i++)
		{
			MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(pMobList[i]);
			if (mobInfo.HasValue)
			{
				GameObject obj = Instantiate(Resources.Load("UI/UIResultCardMob")) as GameObject;
				obj.transform.parent           = tMid.FindChild("card2");
				obj.transform.localScale       = new Vector3(0.5f,0.5f,0.5f);
				// The position uses the list index rather than a counter, so an index with no
				// MobInfo leaves an empty 45-unit gap.
				float fPosX                    = 45 * i;
				float fPosY                    = 0;
				obj.transform.localPosition    = new Vector3(fPosX,fPosY,-1);
				
				Texture sIcon                  = SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleTexture(EUtil.AssetBundleData.monimage, "Mon" + mobInfo.Value.Icon);
				obj.transform.FindChild("img").GetComponent<UITexture>().mainTexture       = sIcon;
				
				GameObject cp                  = obj.transform.FindChild("img").gameObject;
				{
					MobData.MobInfo sTemp      = mobInfo.Value;
					cp.name                    = sTemp.Index.ToString();
				}
				
				obj.transform.FindChild("p").GetComponent<UISprite>().spriteName       = CFunc.GetUIMobPropertyTexture(mobInfo.Value.eProperty);
				
				for (int j = 0; j < 7; j++)
				{
					if(j < mobInfo.Value.Rating)
					{
						obj.transform.FindChild(j.ToString()).gameObject.SetActive(true);
					}
					else
					{
						obj.transform.FindChild(j.ToString()).gameObject.SetActive(false);
					}
				}
				
				obj.name                       = LangData.Get(mobInfo.Value.Name);
			}
		}
	}	
	void Update ()
	{
		
	}

	public void OnBtnClick()
	{
		if (UIButton.current.gameObject.name.Equals("StartBtn"))
		{
			// Menus are closed and every tournament value is written to the managers before
			// Stage.Next requests the battle zone with the map image and a black background.
			CFunc.GetUICM().AllClose(UIManager.CloseMenuType.TournamentBattle);

			SingletonMono<Managers>.I.Map.CurrentTourment = tInfo;
			SingletonMono<Managers>.I.Battle.IsQuest = false;
			SingletonMono<Managers>.I.Map.IsBossMap = false;
			SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Tournament;
			SingletonMono<Managers>.I.Map.CurrentMapID = tInfo.MapIndex;
			SingletonMono<Managers>.I.Map.CurrentMapNPC = tInfo.NpcIndex;
			SingletonMono<Managers>.I.Map.CurrentLeagueNum = SelectLeague;
			CFunc.eGameMode = EUtil.GameMode.BattleReady;
			SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone,tInfo.MapImage,EUtil.BGType.Black);
		}
	}

	public static bool GetActive()
	{
		if (s_inst == null) 
		{
			return false;
		}
		return s_inst.gameObject.activeSelf;
	}
	
	public static void SetActive(bool bActive)
	{
		UIBattleReady isPopupUI = null;
		if (bActive == true)
		{
			isPopupUI = UIBattleReady.Inst;
		}
		else 
		{
			isPopupUI = s_inst;
			// Deactivating first runs OnDisable at once, so s_inst is cleared before Destroy
			// completes at the end of the frame.
			if (isPopupUI)
			{
				if (isPopupUI.gameObject.activeSelf == true)  
				{
					isPopupUI.gameObject.SetActive(false);
				}
				Destroy(isPopupUI.gameObject);
			}
		}
	}
}
