/*
 * Builds Socket.IO requests for dungeon clears, quests, gold, tournaments, timers, hero level-up
 * and hero compose, and applies the server's replies to local state. Each Send method puts a "pN"
 * request name and an "arg" array into a JSON object, with the account ID as the first arg, and
 * emits it on "fromclient". Several Send methods turn on the loading indicator, and the matching
 * handlers turn it off. Most handlers return on null data and show an error popup when "e" is not
 * "0". Otherwise they parse integer fields into Managers.I.UserInfo and Managers.I.Battle, then
 * refresh HUD or result panels. Reward handlers also call ChangeExp for reqExp and isLevelUp.
 */
using UnityEngine;
using System.Collections.Generic;
using SocketIO;
using System.Security;
using System;
using UnityEngine.Events;

public partial class WebManager : MonoBehaviour {

	#region Piece 관련
	/// <summary>
	/// 조각던전 종료시. 
	/// </summary>
	/// <param name="e">E.</param>
	public void RevPieceDungeonclear(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RevPieceDungeonclear =>" + e.data);

		// Loading is turned off before the error check, so the failure path and the success path
		// both end with it hidden.
		CFunc.Loading(false);
	
		// "e" is the server result code. Any value other than "0" is shown as a text from
		// CFunc.SetError, and the handler stops before any local state changes.
		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			return;
		}

		SocketJSONObject json_info = e.data.GetField ("Info");

		// These defaults stay at zero when Info is absent, so the result panel then receives zeros
		// for exp, gold, index and counts.
		int iClearExp = 0; //사용자 획득 경험치
		int iClearGold = 0;		//클리어 골드양.
		int iDungeonIndex = 0;	//던전 인덱스
		int iCount = 0;	//획득 조각 수
		int iClearFirst = 0;
		bool isEventGold = false;
		bool isEventExp = false;

		UserManager.PieceDungeonInfo pieceDungeon=null;
		if(json_info != null){
			
			// DungeonIndex is read first because it selects the local PieceDungeonInfo record that
			// the following join and clear fields are written into.
			iDungeonIndex = int.Parse(json_info.GetField ("DungeonIndex").ToString());
			pieceDungeon = Managers.I.UserInfo.GetPieceDungeon(iDungeonIndex);

			// The JoinLevel field is what ends up as the clear-exp argument of UIResultPiece.
			iClearExp = int.Parse(json_info.GetField ("JoinLevel").ToString());
			pieceDungeon.MaxJoinCount = int.Parse(json_info.GetField ("MaxJoinCount").ToString());


	

			pieceDungeon.JoinCount = int.Parse(json_info.GetField ("JoinCount").ToString());
			pieceDungeon.IsEasyClear = int.Parse(json_info.GetField ("IsEasyClear").ToString());
			pieceDungeon.IsNormalClear = int.Parse(json_info.GetField ("IsNormalClear").ToString());
			pieceDungeon.IsHardClear = int.Parse(json_info.GetField ("IsHardClear").ToString());

			iClearGold = int.Parse(json_info.GetField ("ClearGold").ToString());
			int gold = int.Parse (json_info.GetField ("CurrentGold").ToString());
			// Event flags are true only for exactly 1; 0 or any other number gives false.
			isEventGold=int.Parse(json_info.GetField ("IsEventGold").ToString())==1;
			isEventExp=int.Parse(json_info.GetField ("IsEventExp").ToString())==1;

			// Gold is replaced with the server's running total, not incremented by ClearGold.
			Managers.I.UserInfo.Gold = gold;
			Managers.I.UserInfo.CurrentMasterSkillPoint = int.Parse(json_info.GetField ("CurrentMasterSkillPoint").ToString());
			
			iClearFirst = int.Parse(json_info.GetField ("IsFirstClear").ToString());

			// FirstPieceList is read from the top level of e.data, beside Info, not from inside
			// Info.
			if (iClearFirst == 1) //첫 클리어
			{
				SocketJSONObject json_piecelist = e.data.GetField("FirstPieceList");
				if (json_piecelist!=null)
				{
					int _intTotalPiece=0;
					int _intMob = 0;
					//첫클리어시 획득한 조각 정보
					for(int i=0;i<json_piecelist.Count;i++)
					{
						// _intMob is overwritten on each pass, so the popup shows the last entry's
						// mob together with the summed count. For example, entries (mob 5, count
						// 2) and (mob 9, count 3) give mob 9 and total 5.
						_intMob = int.Parse(json_piecelist[i].GetField("MobIndex").ToString());
						int cnt = int.Parse(json_piecelist[i].GetField("Count").ToString());
						_intTotalPiece += cnt; 
					}
					string str_count = string.Format(LangData.Get("Text_520"), _intTotalPiece);

					UIPopupPiece.SetActive(true, LangData.Get("Text_519"), str_count, _intMob, _intTotalPiece, LangData.Get("Text_48"));
				}

			}

			// When the server reports a day change (1), all local piece-dungeon records are reset
			// after the current dungeon's fields were written.
			int isResetDay = int.Parse (json_info.GetField ("IsChangeDay").ToString ());
			if (isResetDay == 1) {
				Managers.I.UserInfo.ResetPieceDungeon ();
			}
			// PlayGold is replaced by the server's GetMobGold value for later requests that send
			// it.
			Managers.I.Battle.PlayGold = int.Parse (json_info.GetField ("GetMobGold").ToString ());
		}

		//조각 획득 정보 획득
		SocketJSONObject json_list = e.data.GetField("PieceList");
		// Counts of all PieceList entries are summed into iCount. For example, 2 and 3 give 5,
		// shown as the pieces gained this run.
		if (json_list != null)
		{
			int _intMob;

			//획득한 조각 정보
			for(int i=0;i<json_list.Count;i++)
			{
				_intMob = int.Parse(json_list[i].GetField("MobIndex").ToString());
				int cnt = int.Parse(json_list[i].GetField("Count").ToString());
				iCount += cnt; 


			}

		}


		//ChangePiecemobs
		SocketJSONObject json_listChange = e.data.GetField("ChangePieceList");

		// ChangePieceList carries absolute totals per mob: an existing book-piece entry has its
		// Count replaced, not added to, and a missing mob gets a new entry.
		if (json_listChange != null)
		{
			int _intMob;


			//획득한 조각 정보
			for(int i=0;i<json_listChange.Count;i++)
			{
				_intMob = int.Parse(json_listChange[i].GetField("MobIndex").ToString());
				int cnt = int.Parse(json_listChange[i].GetField("Count").ToString());


				if( Managers.I.UserInfo.GetBookHeroPiece(_intMob)==null)
				{
					UserManager.HeroBookPiece pHero = new UserManager.HeroBookPiece();
					pHero.MobIndex=_intMob;
					pHero.Count=cnt;
					Managers.I.UserInfo.heroBookPiece.Add(pHero);
				}
				else
				{
					Managers.I.UserInfo.GetBookHeroPiece(_intMob).Count=cnt;
				}

			}

		}


		int reqExp;
		bool isLevelUp=false;
		// ChangeExp reads the whole reply and supplies the required exp and level-up flag shown in
		// the result panel.
		ChangeExp(e.data, out reqExp, out isLevelUp);




		// The related monster comes from static dungeon data, looked up by the record's own
		// DungeonIndex; Value requires the lookup to return an entry.
		PieceDungeonData.DungeonInfo dInfo =PieceDungeonData.I.GetDungeon(pieceDungeon.DungeonIndex).Value;

		// Argument order: gold, required exp, play time, clear exp, dungeon index, related
		// monster, pieces gained, first-clear flag, level-up, event gold, event exp.
		UIResultPiece.SetActive(true, iClearGold,reqExp , Managers.I.Battle.PlayTime, iClearExp, iDungeonIndex,dInfo.RelatedMonster , iCount,iClearFirst, isLevelUp, isEventGold, isEventExp);


	}



	/// <summary>
	/// 일일던전 클리어 전송. 
	/// </summary>
	public void SendDailyDungeonClear()
	{

		// Loading stays on until RecDailydungeonclear turns it off.
		CFunc.Loading(true);

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "dailydungeonclear");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		// Arg order is account ID, master-skill flag, then the gold picked up from mobs.
		jsonArray.Add(Managers.I.UserInfo.AccountID);



		// The bool MasterSkillFire is sent as 1 or 0.
		int fIs = 0;
		if (Managers.I.Battle.MasterSkillFire)
			fIs = 1;

		jsonArray.Add(fIs);
		jsonArray.Add(Managers.I.Battle.PlayGold);

		Emit("fromclient", json);
	}
	/// <summary>
	/// 일일던전 완료시. 
	/// </summary>
	/// <param name="e">E.</param>
	public void RecDailydungeonclear(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RecDailydungeonclear =>" + e.data);

		// As in the piece handler, loading is hidden before the error check.
		CFunc.Loading(false);

		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Clear, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			return;
		}

		SocketJSONObject json_info = e.data.GetField ("Info");

		int iClearExp = 0;
		int iClearGold = 0;
		int iDungeonIndex = 0;
		bool isEventGold = false;
		bool isEventExp = false;

		if(json_info != null){

			iDungeonIndex = int.Parse(json_info.GetField ("DungeonIndex").ToString());
			iClearExp = int.Parse(json_info.GetField ("JoinLevel").ToString());
			// Daily join counters live directly on UserInfo rather than on a per-dungeon record.
			Managers.I.UserInfo.DailyMaxJoinCount = int.Parse(json_info.GetField ("MaxJoinCount").ToString());
			Managers.I.UserInfo.DailyJoinCount = int.Parse(json_info.GetField ("JoinCount").ToString());

			int gold = int.Parse (json_info.GetField ("CurrentGold").ToString());
			Managers.I.UserInfo.Gold = gold;

			iClearGold = int.Parse(json_info.GetField ("ClearGold").ToString());
			Managers.I.UserInfo.CurrentMasterSkillPoint = int.Parse(json_info.GetField ("CurrentMasterSkillPoint").ToString());

			int isResetDay = int.Parse (json_info.GetField ("IsChangeDay").ToString ());
			// A day change here also resets the piece-dungeon records through ResetPieceDungeon.
			if (isResetDay == 1) {
				Managers.I.UserInfo.ResetPieceDungeon ();
			}
			Managers.I.Battle.PlayGold = int.Parse (json_info.GetField ("GetMobGold").ToString ());

			isEventGold=int.Parse(json_info.GetField ("IsEventGold").ToString ())==1;
			isEventExp=int.Parse(json_info.GetField ("IsEventExp").ToString ())==1;
		}

		//진화석 정보
		SocketJSONObject json_stone = e.data.GetField("EvolutionStoneInfo");
		// Each stone color's total is replaced with the server value when EvolutionStoneInfo is
		// present.
		if (json_stone!= null) {

			Managers.I.UserInfo.EvolutionStoneBlue =int.Parse (json_stone.GetField ("EvolutionStoneBlue").ToString ());
			Managers.I.UserInfo.EvolutionStoneOrange = int.Parse (json_stone.GetField ("EvolutionStoneOrange").ToString ());
			Managers.I.UserInfo.EvolutionStoneRed = int.Parse (json_stone.GetField ("EvolutionStoneRed").ToString ());
			Managers.I.UserInfo.EvolutionStoneGreen = int.Parse (json_stone.GetField ("EvolutionStoneGreen").ToString ());
			Managers.I.UserInfo.EvolutionStoneGray=int.Parse (json_stone.GetField ("EvolutionStoneGray").ToString ());
		}


		//보상 받은 부분
		int iGetType = 0;
		int iGetCount = 0;

		SocketJSONObject json_reward = e.data.GetField("RewardList");

		// Each entry whose type matches one of the five listed cases overwrites iGetType and
		// iGetCount, so only the last matching entry reaches the panel. A type not listed, such as
		// Red, leaves the earlier values; with no match both stay 0.
		if(json_reward != null){
			for(int i=0;i<json_reward.Count;i ++){
				int _type = int.Parse(json_reward[i].GetField ("EvolutionStoneType").ToString ());
				int ccount = int.Parse (json_reward[i].GetField ("Count").ToString ());

				switch (_type) {
				case (int)EUtil.EvolutionColorType.Blue:
					iGetType = _type;
					iGetCount = ccount;
					break;

				case (int)EUtil.EvolutionColorType.Chromatic:
					iGetType = _type;
					iGetCount = ccount;
					break;

				case (int)EUtil.EvolutionColorType.orange:
					iGetType = _type;
					iGetCount = ccount;
					break;
				case (int)EUtil.EvolutionColorType.Green:
					iGetType = _type;
					iGetCount = ccount;
					break;
				case (int)EUtil.EvolutionColorType.Gray:
					iGetType = _type;
					iGetCount = ccount;
					break;



				}

			}


		}




		bool isLevelUp=false;
		int reqExp;
		ChangeExp(e.data, out reqExp, out isLevelUp);



		// The daily panel gets the single stone type and count chosen above instead of a piece
		// total.
		UIResultDaily.SetActive(true, iClearGold,reqExp , Managers.I.Battle.PlayTime, iClearExp, iGetType, iGetCount, isLevelUp,isEventGold, isEventExp);

	}
	#endregion Piece end


	#region 퀘스트관련 시작 / 골드적용 

	public void SendQuestClear(int QuestNum)
	{
		// Loading stays on until RecvQuestClear turns it off on either path.
		CFunc.Loading(true);

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "questclear");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		// Arg order is account ID, quest number, then the current PlayGold.
		jsonArray.Add(QuestNum);
		jsonArray.Add(Managers.I.Battle.PlayGold);

		Emit("fromclient", json);
	}
	public void RecvQuestClear(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RecvQuestClear !!!! =>" + e.data);


		// On failure, loading is turned off after the popup call and before returning.
		if (!e.data["e"].ToString().Equals("0"))
		{

			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GoldApply, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}

		// CurrentGold and GetMobGold sit at the top level of this reply, not under Info.
		Managers.I.UserInfo.Gold = int.Parse(e.data.GetField("CurrentGold").ToString());
		Managers.I.Battle.PlayGold = int.Parse(e.data.GetField("GetMobGold").ToString());
		UIResult.SetActive(true,true);
		CFunc.Loading(false);

	}

	/// <summary>
	/// 퀘스트나 이런 부분에서 도망갓을때.골드 반영.
	/// </summary>
	public void SendGoldApply(int iG)
	{
		// No loading indicator is shown for this request.
		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "goldapply");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		// iG is forwarded unchanged as the second arg.
		jsonArray.Add(iG);


		Emit("fromclient", json);
	}

	public void RevGoldApply(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GoldApply, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			// Loading is turned off here even though SendGoldApply never turns it on.
			CFunc.Loading(false);
			return;
		}
			
		// The new gold total is nested under "d".
		Managers.I.UserInfo.Gold = int.Parse(e.data.GetField("d").GetField("gold").ToString());
		// The HUD is refreshed so the top bar shows the new gold value.
		CFunc.GetHUDC().TopInfos.SetValueUpdate();
	}

	public void SendEndQuest(int iNum)
	{
		// With the total-debug flag set, nothing is sent and loading is never turned on.
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "endquest");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);

		if(CFunc.isWebLog)
			Debug.Log("SendEndQuest Index=>"+iNum);

		jsonArray.Add(iNum);
		// MasterSkillFire is added as a bool here, whereas the daily clear request converts it to
		// 1 or 0.
		jsonArray.Add (Managers.I.Battle.MasterSkillFire);

		Emit("fromclient", json);

		// Loading is turned on after Emit and is cleared by RevEndQuest.
		CFunc.Loading(true);
	}


	public void RevEndQuest(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RevEndQuest !!!! =>" + e.data);

		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Quest, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}

		if(CFunc.isWebLog)
			Debug.Log("RevEndQuest => " + Managers.I.UserInfo.QuestNum);

		CFunc.Loading(false);

		bool isLevelUp=false;
		int reqExp;
		// Exp is applied before QuestNum and master-skill points are updated, and its level-up
		// flag is passed on to the talk window.
		ChangeExp(e.data, out reqExp, out isLevelUp); //경험치 획득했을때.
	

		List<UserManager.RewardItem> list = GetRewardItems (e.data);

		// Info is an array; only its first element is read for quest state.
		Managers.I.UserInfo.QuestNum = int.Parse(e.data.GetField("Info")[0].GetField("QuestNum").ToString());
		// The TapJoy quest-finished placement is requested once the new quest number is stored.
		Managers.I.TapJoyMgr.RequestTapJoyQuest (PlacementEnum.QuestFinished);


		Managers.I.UserInfo.CurrentMasterSkillPoint = int.Parse(e.data.GetField("Info")[0].GetField("CurrentMasterSkillPoint").ToString());
		Managers.I.UserInfo.IsAllQuestClear = int.Parse(e.data.GetField("Info")[0].GetField("IsAllClear").ToString());

		CFunc.GetHUDC().TopInfos.SetProfileUpdate();
		CFunc.GetHUDC().TopInfos.SetValueUpdate();
	
		// Rewards and the level-up flag reach the talk window only if it is currently open.
		if(UITalk.GetActive())
			UITalk.GetInst().SetEndTalk(list,isLevelUp);
	}

	/// <summary>
	///  받은 응답이 정상이라면 subData에서 데이터들을 갱신하도록 한다.
	/// </summary>
	public void RevAddMob(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GoldApply, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}
			
		// Each AddHero entry becomes a new HeroInfo that starts at level 1 with 0 exp, marked new,
		// and is added to the user's heroes.
		int iCnt = (int)e.data.GetField("AddHero").Count;
		int skillIndex;

		for(int i = 0; i < iCnt; i++)
		{
			UserManager.HeroInfo heroInfo = new UserManager.HeroInfo();

			heroInfo.MobAccountID = int.Parse(e.data.GetField("AddHero")[i].GetField("MobAccountID").ToString());
			heroInfo.MobIndex = int.Parse(e.data.GetField("AddHero")[i].GetField("MobIndex").ToString());
			MobData.MobInfo? mobInfo = MobData.I.GetMobInfo(heroInfo.MobIndex);

			// Every MobIndex must exist in MobData, because Value on an empty nullable throws
			// InvalidOperationException.
			heroInfo.Avoid = mobInfo.Value.Avoid;
			heroInfo.Accuracy = mobInfo.Value.Accuracy;
			heroInfo.Rating = mobInfo.Value.Rating;
			heroInfo.eProperty = mobInfo.Value.eProperty;
			heroInfo.Cost = mobInfo.Value.Cost;
			heroInfo.AccountID = Managers.I.UserInfo.AccountID;
			heroInfo.LeaderSkillIndex = mobInfo.Value.LeaderSkillIndex;
			heroInfo.MobLevel = 1;
			heroInfo.MaxLevel=EtcData.MonsterBasicMAXLevel;
			heroInfo.MobExp = 0;
			heroInfo.IsNew = true;

			// Slots are filled in order: the mob's own passive skills first, skipping -1, then
			// server skills A to D, skipping -1. For example, base [10,-1,12,-1] with A=20, B=-1,
			// C=21, D=-1 gives [10,12,20,21].
			int asCnt = 0;
			//기본 갖고 있던 스킬 집어넣기.
			for(int j = 0; j < 4; j++)
			{
				if(mobInfo.Value.PassiveSkillIndexs[j] != -1 && asCnt < 4)
				{
					heroInfo.PassvieSkillIndexs[asCnt] = mobInfo.Value.PassiveSkillIndexs[j];
					asCnt++;
				}
			}
			//정해진 패시브 스킬값 순서대로 추가
			skillIndex = int.Parse(e.data.GetField("AddHero")[i].GetField("PassiveSkillA").ToString());
			if(skillIndex != -1)
			{
				heroInfo.PassvieSkillIndexs[asCnt] = skillIndex;
				asCnt++;
			}
			skillIndex = int.Parse(e.data.GetField("AddHero")[i].GetField("PassiveSkillB").ToString());
			if(skillIndex != -1)
			{
				heroInfo.PassvieSkillIndexs[asCnt] = skillIndex;
				asCnt++;
			}
			skillIndex = int.Parse(e.data.GetField("AddHero")[i].GetField("PassiveSkillC").ToString());
			if(skillIndex != -1)
			{
				heroInfo.PassvieSkillIndexs[asCnt] = skillIndex;
				asCnt++;
			}
			skillIndex = int.Parse(e.data.GetField("AddHero")[i].GetField("PassiveSkillD").ToString());
			if(skillIndex != -1)
			{
				heroInfo.PassvieSkillIndexs[asCnt] = skillIndex;
				asCnt++;
			}

			heroInfo.totalValue=0;

			// The second argument passed to AddHeros is false.
			Managers.I.UserInfo.AddHeros(heroInfo, false);
		}
	}
	#endregion 퀘스트관련 끝



	#region 토너먼트 시작

	/// <summary>
	/// 토너먼트 결과값 전송.
	/// </summary>
	public void SendTournamentClear(int isWin, int LeagueNum, int LeagueRank)
	{
		// With the total-debug flag set, nothing is sent.
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "tournamentclear");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		jsonArray.Add(isWin);
		jsonArray.Add(Managers.I.UserInfo.Difficult);
		jsonArray.Add(LeagueNum);
		// The rank is incremented before sending, so a rank of 0 is sent as 1.
		LeagueRank++;
		jsonArray.Add(LeagueRank);

		Emit("fromclient", json);

		// Loading is cleared by RevTournamentClear on both paths.
		CFunc.Loading(true);
	}

	public void RevTournamentClear(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if (!e.data["e"].ToString().Equals("0"))
		{
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Tournament, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}

		// Difficulty, league index and league ranking are replaced with the values under "d".
		Managers.I.UserInfo.Difficult = int.Parse(e.data.GetField("d").GetField("Difficult").ToString());
		Managers.I.UserInfo.LeagueNum = int.Parse(e.data.GetField("d").GetField("LeagueIndex").ToString());
		Managers.I.UserInfo.LeagueRanking = int.Parse(e.data.GetField("d").GetField("LeagueRanking").ToString());
		CFunc.Loading(false);
	}
	#endregion 토너먼트 끝

	#region 알 관련 시작

	/// <summary>
	/// 알 시간 갱신 요청.
	/// </summary>
	public void SendCapturetimeUpdate(int isPlus)
	{
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "capturetimeupdate");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		// isPlus is forwarded as given, with no check on its value.
		jsonArray.Add(isPlus); 
		if(CFunc.isWebLog)
			Debug.Log("SendCapturetimeUpdate!!!!");

		Emit("fromclient", json);
	}

	public void RevCapturetimeUpdate(SocketIOEvent e)
	{
		if(e.data == null)
			return;
		
		// On failure only loading is turned off, with no popup, and RevCheck keeps its value.
		if(!e.data["e"].ToString().Equals("0"))
		{
			CFunc.Loading(false);
			return;
		}

		// RevCheck is cleared only after a successful reply.
		Managers.I.UserInfo.RevCheck = false;
	}

	#endregion 알 관련 끝
	#region 액션포인트 시작

	/// <summary>
	/// 액션포인트 시간 재설정 요청
	/// </summary>
	public void SendActiontimeUpdate(int isPlus)
	{
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "actionpointupdate");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		jsonArray.Add(isPlus);

		Emit("fromclient", json);
	}

	public void RevActiontimeUpdate(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RevActiontimeUpdate =>" + e.data);

		// This handler has no "e" check and reads the first ActionPointInfo element directly.
		int isAdd = int.Parse(e.data.GetField("ActionPointInfo")[0].GetField("IsAdd").ToString());
		int CurrentActionPoint = int.Parse(e.data.GetField("ActionPointInfo")[0].GetField("CurrentActionPoint").ToString());

		// Both branches store the server value; only the IsAdd-not-1 branch clamps negatives. For
		// example, -3 becomes 0 when IsAdd is 0 but stays -3 when IsAdd is 1.
		if(isAdd == 1)
		{
			Managers.I.UserInfo.CurrentActionPoint = CurrentActionPoint;
		}
		else
		{
			Managers.I.UserInfo.CurrentActionPoint = CurrentActionPoint;

			if(Managers.I.UserInfo.CurrentActionPoint < 0)
				Managers.I.UserInfo.CurrentActionPoint = 0;
		}
			
		// RemainTime is treated as seconds, formatted through SecToFullTime for the HUD timer.
		Managers.I.UserInfo.ActionPointRemainTime = int.Parse(e.data.GetField("ActionPointInfo")[0].GetField("RemainTime").ToString());

		CFunc.GetHUDC().TopInfos.SetActionPoint(CFunc.SecToFullTime(Managers.I.UserInfo.ActionPointRemainTime));
		CFunc.GetHUDC().TopInfos.SetActionPointCnt();
		// RevActionPointCheck is cleared after the HUD refresh.
		Managers.I.UserInfo.RevActionPointCheck = false;

		// The version string is taken raw through str and compared with the client's
		// NetUtil.szVersion.
		string szVer =e.data.GetField("ActionPointInfo")[0].GetField("Version").str;

		// On a mismatch a Yes/No popup appears. Yes opens the store page first, and either answer
		// then quits the application.
		if(szVer!=NetUtil.szVersion)
		{



			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Login,  LangData.Get("Text_38"), LangData.Get("Text_1247"),
				(bool result) => {
					if(result)
					{
						PlatformUtil.OpenPlayStore(NetUtil.s_reviewurl);
					}
					Application.Quit();
				}, string.Empty, string.Empty, string.Empty);


		}


	}
	#endregion 액션포인트 끝

	#region 마스터스킬
	/// <summary>
	/// 포기하기!!. 
	/// </summary>
	public void SendGiveupDungeon(int isUseMasterSkill)
	{
		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "giveup_dungeon");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);

		// isUseMasterSkill is sent as the second arg after the account ID.
		jsonArray.Add(isUseMasterSkill);

		Emit("fromclient", json);
	}

	public void RecvGiveupDungeon(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RecvGiveupDungeon =>" + e.data);

		// The reply has no "e" check; CurrentMasterSkillPoint is read from its top level.
		Managers.I.UserInfo.CurrentMasterSkillPoint = int.Parse(e.data.GetField("CurrentMasterSkillPoint").ToString());
	}

	#endregion




	#region 레벨업 시작 

	/// <summary>
	/// 대상 몬스터, 선택이 불가능한  (레벨업시킬만한 몬스터가 하나도  없다면 -1입력)
	/// </summary>
	public void SendHeroLevelup(int MobAccountID, int mob0 = -1, int mob1 = -1, int mob2 = -1, int mob3 = -1, int mob4 = -1, int mob5 = -1)
	{
		// With the total-debug flag set, nothing is sent.
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "herolevelup");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		jsonArray.Add(MobAccountID);

		// Six material slots are always sent; unused slots keep the default -1.
		jsonArray.Add (mob0);
		jsonArray.Add (mob1);
		jsonArray.Add (mob2);
		jsonArray.Add (mob3);
		jsonArray.Add (mob4);
		jsonArray.Add (mob5);

		if(CFunc.isWebLog)
			Debug.Log("SendHeroLevelup =>" + Managers.I.UserInfo.AccountID + "@" + MobAccountID + "@" + mob0 + "@" + mob1 + "@" + mob2 + "@" + mob3 + "@" + mob4 + "@" + mob5);

		Emit("fromclient", json);

		// Loading is turned on after Emit and is cleared by RevHeroLevelup on both paths.
		CFunc.Loading(true);
	}

	//서버로부터 응답을 받고, 정상이라면 SubData에서 정보를 갱신하고 응답에 맞게 서브 팝업창에 레벨업 결과를 띄워준다.
	public void RevHeroLevelup(SocketIOEvent e)
	{
		if(e.data == null)
			return;

		if(CFunc.isWebLog)
			Debug.Log("RevHeroLevelup =>" + e.data);

		if (!e.data["e"].ToString().Equals("0"))
		{
			// The level-up window is told of the failure before the error popup appears.
			if(UICardLevelup.GetActive())
				UICardLevelup.GetInst().LevelupFail();

			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), 
				(bool result) => { }, string.Empty, string.Empty, string.Empty);
			CFunc.Loading(false);
			return;
		}


		int MainHero = int.Parse(e.data.GetField("Info")[0].GetField("MainHero").ToString());
		int Level = int.Parse(e.data.GetField("Info")[0].GetField("Level").ToString());
		int exp = int.Parse(e.data.GetField("Info")[0].GetField("exp").ToString());
		int gold = int.Parse(e.data.GetField("Info")[0].GetField("gold").ToString());


		// MainHero is the account ID of the hero that levelled; its level and exp are overwritten
		// with the server values.
		UserManager.HeroInfo heroInfo = Managers.I.UserInfo.GetHero (MainHero);
		// The old level is kept so LevelupResult can compare it against the new one.
		int origin_lv = heroInfo.MobLevel;
		heroInfo.MobLevel = Level;
		heroInfo.MobExp = exp;

		SocketJSONObject json_Level20 = e.data.GetField ("FirstLevel20Info");
		int isFirst20LV = 0;
		int jalsanix = 0;

		// FirstLevel20Info is optional, and jalsanix stays 0 unless IsFirst20LV is above 0. When
		// it is, the gained amount and the new Jalsanix total are both read.
		if (json_Level20 != null) {
			isFirst20LV = int.Parse (json_Level20.GetField ("IsFirst20LV").ToString ());
			if (isFirst20LV>0) {
				jalsanix = int.Parse (json_Level20.GetField ("GetJalsanix").ToString ());
				Managers.I.UserInfo.Jalsanix = int.Parse (json_Level20.GetField ("CurrentJalsanix").ToString ());
			}
		}



		SocketJSONObject json_dels = e.data.GetField("DelItem");
		//사용되어 삭제된 몬스터의 시리얼 넘버
		if(json_dels != null)
		{
			// Each DelSerialNumber names a material consumed by the level-up and is removed from
			// the local items.
			for(int i = 0, cnt = (int)json_dels.Count; i < cnt; i++)
			{
				int serailNum = int.Parse(json_dels[i].GetField("DelSerialNumber").ToString());
				Managers.I.UserInfo.DeleteItem(serailNum);
			}
		}

		// The result is shown only if the level-up window is still open.
		if(UICardLevelup.GetActive())
			UICardLevelup.GetInst().LevelupResult(origin_lv, isFirst20LV, jalsanix);
		
			
		//골드 갱신
		Managers.I.UserInfo.Gold = gold;
		// The top bar is refreshed after the new gold total is stored.
		CFunc.GetHUDC().TopInfos.SetValueUpdate();
		CFunc.Loading(false);
	}

	#endregion 레벨업 끝



	#region ★ 합성 시작

	public void SendComposehero(int MobAccountID0, int MobAccountID1)
	{
		// With the total-debug flag set, nothing is sent.
		if(CFunc.isTotalDebug)
			return;

		SocketJSONObject json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		json.AddField("pN", "composehero");

		SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		json.AddField("arg", jsonArray);
		jsonArray.Add(Managers.I.UserInfo.AccountID);
		jsonArray.Add(MobAccountID0);
		// Arg order is account ID, then the two hero account IDs in the order given.
		jsonArray.Add(MobAccountID1);

		if(CFunc.isWebLog)
			Debug.Log("SendComposehero =>" + Managers.I.UserInfo.AccountID + "@" + MobAccountID0 + "@" + MobAccountID1);

		Emit("fromclient", json);

		// Loading is turned on after Emit.
		CFunc.Loading(true);
	}
	#endregion 합성 끝
}
