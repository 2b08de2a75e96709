/*
 * Handles the account and login exchanges with the game server over Socket.IO. Each Send method
 * builds an object whose "pN" field names the request and whose "arg" array carries positional
 * arguments, then emits it on the "fromclient" event. Each receive handler returns on empty data,
 * checks the reply and writes the result into the shared UserInfo held by
 * SingletonMono<Managers>.I. Handlers chain into further requests: a successful start setting
 * re-requests user info, RevUserInfo ends by calling SendMinigameReward, and RecvMinigameReward
 * requests the hero list. Several senders turn CFunc.Loading on, and the handlers for user info
 * and start setting turn it off again when they report an error.
 */
using UnityEngine;
using SocketIO;
using System;
using EUtil;

public partial class WebManager : MonoBehaviour
{
	// 미니게임 보상을 보낸 이후 서버에 보상 정보 저장 완료하면 호출
	public void RecvMinigameReward(SocketIOEvent e)
	{
		// 받아온 데이터가 없다면 리턴한다.
		if (!e.data) {
			return;
		}

		if (CFunc.isWebLog) {
			Debug.Log ("RevUserInfo received: " + e.name + " " + e.data);
		}

		// The server's value replaces Gold outright rather than being added to it; a value that
		// int.Parse cannot read throws a FormatException here, before the hero list is requested.
		SingletonMono<Managers>.I.UserInfo.Gold = int.Parse(e.data.GetField ("a").ToString());

		// Chains the next request once Gold is stored; SendHeroList turns the loading indicator on
		// again.
		SendHeroList ();
	}

	/// <summary>
	/// Sends the ch.
	/// </summary>
	public void SendCH()
	{
		// Builds a "deleteallcard" request whose only positional argument is AccountID, plus a
		// "stats" array with one object per entry of Mob.HeroList, in list order; an empty hero
		// list sends an empty array.
		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "deleteallcard");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		SocketJSONObject stats = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("stats", stats);
		for(int i = 0; i < SingletonMono<Managers>.I.Mob.HeroList.Count; i++) {
			SocketJSONObject stat = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
			int mobAccountID = SingletonMono<Managers>.I.Mob.HeroList [i].Stat.MyData.MobAccountID;
			int index = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Index;
			int rating = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Rating;
			// Every other value comes from Stat.MyData, but Level is read from Stat itself.
			int level = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.Level;
			int hp = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Hp;
			int attack = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Attack;
			int defense = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Defense;
			float criticalPercent = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.CriticalPercent;
			float criticalDamage = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.CriticalDamage;
			float criticalResist = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.CriticalResist;
			float avoid = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Avoid;
			float accuracy = SingletonMono<Managers>.I.Mob.HeroList[i].Stat.MyData.Accuracy;
			// The keys are written as shown, so the Hp value travels under "HP" while the
			// remaining keys match the field names.
			stat.AddField ("Index", index);
			stat.AddField ("Rating", rating);
			stat.AddField ("Level", level);
			stat.AddField ("HP", hp);
			stat.AddField ("Attack", attack);
			stat.AddField ("Defense", defense);
			stat.AddField ("CriticalPercent", criticalPercent);
			stat.AddField ("CriticalDamage", criticalDamage);
			stat.AddField ("CriticalResist", criticalResist);
			stat.AddField ("Avoid", avoid);
			stat.AddField ("Accuracy", accuracy);

			// The hero's MobAccountID is looked up in UserInfo to add a second set of Hp, Attack
			// and Defense values under the Value* keys, so each stat object carries both the
			// Stat.MyData numbers and the UserInfo hero's numbers.
			UserManager.HeroInfo heroInfo = SingletonMono<Managers>.I.UserInfo.GetHero (mobAccountID);
			int valueHP = heroInfo.Hp;
			int valueAttack = heroInfo.Attack;
			int valueDefense = heroInfo.Defense;
			stat.AddField ("MobAccountID", mobAccountID);
			stat.AddField ("ValueHP", valueHP);
			stat.AddField ("ValueAttack", valueAttack);
			stat.AddField ("ValueDefense", valueDefense);
			stats.Add (stat);
		}
		if (CFunc.isWebLog) {
			Debug.Log (data.ToString ());
		}
		Emit ("fromclient", data);
	}

	/// <summary>
	/// Sends the change account request.
	/// </summary>
	public void SendChangeAccount(string id, SDKType sdkType)
	{
		// Arguments are positional: current AccountID, current UserID, the new id, the login type
		// saved in options, then the new SDK type, with both enums sent as ints.
		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "changeaccount");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		arg.Add (SingletonMono<Managers>.I.UserInfo.UserID);
		arg.Add (id);
		arg.Add ((int) CFunc.GetOption ().etcData.LoginType);
		arg.Add ((int) sdkType);
		Emit ("fromclient", data);
	}

	/// <summary>
	/// Handles an account-change reply: on success it stores the returned UserID and SDK type as
	/// the current login, either after a confirm popup and full reset or in place.
	/// </summary>
	public void RecvChangeAccount(SocketIOEvent e)
	{
		if (!e.data) {
			return;
		}

		// Loading is cleared before the error check, so it goes off on both the failure and the
		// success paths.
		CFunc.Loading (false);

		// Any "e" other than "0" signs out of the platform login first, then shows the error text
		// that CFunc.SetError builds from the code; no account data changes on this path.
		if(!e.data["e"].ToString().Equals("0")) {
			// 구글 SignOut
			PlatformUtil.SignOut();

			PopupManager.P.ShowPopup(PopType.Decide, PopupID.Login, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate (bool result) {
			},"","","");
			return;
		}

		// IsReConnect equal to 1 selects the confirm-and-restart branch; any other number takes
		// the in-place update branch below.
		bool isReConnect = int.Parse (e.data.GetField ("IsReConnect").ToString ()) == 1;
		string newUserID = e.data.GetField ("UserID").str;
		SDKType newLoginType = (SDKType) int.Parse (e.data.GetField ("SDKType").ToString ());
		if (isReConnect) {
			// On yes, the options window and menus close, the new UserID and login type are saved,
			// user and quest state are reset, and the stage moves to LobbyLogin. On no, only the
			// platform sign-out runs and UserInfo keeps its old UserID.
			PopupManager.P.ShowPopup(PopType.YesNo, PopupID.Login, LangData.Get("Text_38"), LangData.Get("Text_995"), delegate (bool result) {
				if(result) {
					CFunc.ClearInit();
					if (UIOption.GetActive ()) {
						UIOption.SetActive (false);
					}
					CFunc.GetUICM ().AllClose (UIManager.CloseMenuType.None);
					// UI를 지운다.
					CFunc.GetHUDC ().SetActiveNpcQuest (false);
					SingletonMono<Managers>.I.UserInfo.UserID = newUserID;
					CFunc.GetOption ().etcData.LoginType = newLoginType;
					CFunc.GetOption ().SaveEtc ();
					SingletonMono<Managers>.I.UserInfo.ClearInit ();
					SingletonMono<Managers>.I.QuestMgr.ClearInit ();
					// The stage change comes last, after every reset and save, so LobbyLogin
					// starts from the cleared state with the new login type already stored.
					SingletonMono<Managers>.I.Stage.Next (MapType.LobbyLogin, "LobbyLogin", BGType.Black);
				}else {
					PlatformUtil.SignOut();
				}
			},"","","");
		}else {
			// Without a reconnect, the same UserID and login type updates apply without resetting
			// game state, and an open options window refreshes its login button.
			SingletonMono<Managers>.I.UserInfo.UserID = newUserID;
			CFunc.GetOption ().etcData.LoginType = newLoginType;
			CFunc.GetOption ().SaveEtc ();
			if (UIOption.GetActive ()) {
				UIOption.GetInst ().SetLoginBtn ();
			}
		}
	}

	/// <summary>
	/// 유저정보. AccoundID(구글) - A, DeviceID - D
	/// </summary>
	public void SendUserInfo(int AccountID)
	{
		// Loading is turned on here, and RevUserInfo turns it off only on its error path. The
		// arguments are positional: AccountID, device UDID, then the option language as an int.
		CFunc.Loading (true);

		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "userinfo");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (AccountID);
		arg.Add (PlatformUtil.GetUDID()); // 디바이스 고유 ID를 전송하기로 변경됨, 국가코드는 너무 잘못 잡히기도 하고 어뷰징도 있을 수 있다.
		arg.Add ((int) CFunc.GetOption ().gameOption.Language); // 인앱결제 나라
		Emit("fromclient", data);
	}

	/// <summary>
	/// Rev the user info.
	/// </summary>
	public void RevUserInfo(SocketIOEvent e)
	{
		// 받아온 데이터가 없다면 리턴한다.
		if (!e.data) {
			return;
		}

		// A nonzero "e" resets the title login screen through UITitleLogin.ResetFirst, shows the
		// server error and clears loading, leaving UserInfo untouched.
		if(!e.data["e"].ToString().Equals("0")) {
			UITitleLogin.ResetFirst ();

			PopupManager.P.ShowPopup(PopType.Decide, PopupID.Login, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate (bool result) {
			},"","","");

			CFunc.Loading (false);
			return;
		}

		if (CFunc.isWebLog) {
			Debug.Log ("RevUserInfo received: " + e.name + " " + e.data);
		}

		// 유저 정보 셋팅
		SocketJSONObject userData = e.data.GetField ("userinfo");
		// Each field in this block is parsed in turn; a value that int.Parse cannot read throws
		// and stops the rest of the handler, including every later section.
		if (userData != null) {
			// 스트링
			SingletonMono<Managers>.I.UserInfo.UserID = userData.GetField ("UserID").str;
            SingletonMono<Managers>.I.UserInfo.NickName = userData.GetField ("NickName").str;
            SingletonMono<Managers>.I.UserInfo.FConnect = userData.GetField ("FConnect").str;
            SingletonMono<Managers>.I.UserInfo.LConnect = userData.GetField ("LConnect").str;

			// 숫자
            SingletonMono<Managers>.I.UserInfo.UserLevel = int.Parse (userData.GetField ("UserLevel").ToString ());
			
			// A level below 1 is only logged as an error; the value is kept and parsing continues.
			if (SingletonMono<Managers>.I.UserInfo.UserLevel < 1) {
				Debug.LogError ("User Level : " + SingletonMono<Managers>.I.UserInfo.UserLevel);
			}
			
			SingletonMono<Managers>.I.UserInfo.Gold = int.Parse (userData.GetField ("Gold").ToString ());
            SingletonMono<Managers>.I.UserInfo.Exp = int.Parse (userData.GetField ("Exp").ToString ());
            SingletonMono<Managers>.I.UserInfo.Jalsanix = int.Parse (userData.GetField ("Jalsanix").ToString ());

            SingletonMono<Managers>.I.UserInfo.LastField = userData.GetField ("LastField").str;
            SingletonMono<Managers>.I.UserInfo.AccountID = int.Parse (userData.GetField ("AccountID").ToString ());

            // LeaderSlot is not read from the reply but reset to 0 on every user-info load, and
            // SendExitUserInfoSave later sends it as its first argument.
            SingletonMono<Managers>.I.UserInfo.LeaderSlot = 0;
			
			// 퀘스트 번호
			SingletonMono<Managers>.I.UserInfo.QuestNum = int.Parse(userData.GetField ("QuestNum").ToString());

			SingletonMono<Managers>.I.UserInfo.Difficult = int.Parse(userData.GetField ("Difficult").ToString());
			SingletonMono<Managers>.I.UserInfo.LeagueNum = int.Parse(userData.GetField ("LeagueIndex").ToString());
			SingletonMono<Managers>.I.UserInfo.LeagueRanking = int.Parse(userData.GetField ("LeagueRank").ToString());
			SingletonMono<Managers>.I.UserInfo.Nation = int.Parse(userData.GetField ("Nation").ToString());
			// Integer flags become bool by comparing with 1, so 0, 2 or -1 all give false.
			SingletonMono<Managers>.I.UserInfo.IsGuild = int.Parse(userData.GetField ("IsGuild").ToString()) == 1;
			SingletonMono<Managers>.I.UserInfo.GuildIndex = int.Parse(userData.GetField ("GuildIndex").ToString());
			SingletonMono<Managers>.I.UserInfo.ManufactureStone = int.Parse(userData.GetField ("ManufactureStone").ToString());
			SingletonMono<Managers>.I.UserInfo.AllDungeonClearCount = int.Parse (userData.GetField ("AllDungeonClearCount").ToString ());
			SingletonMono<Managers>.I.UserInfo.IsAllDungeonClear = int.Parse (userData.GetField ("IsAllDungeonClear").ToString ());
			SingletonMono<Managers>.I.UserInfo.Tier = int.Parse (userData.GetField ("Tier").ToString ());
			SingletonMono<Managers>.I.UserInfo.TeamCost = int.Parse (userData.GetField ("TeamCost").ToString ());
			SingletonMono<Managers>.I.UserInfo.SelectMasterIndex = int.Parse (userData.GetField ("SelectMasterIndex").ToString ());
			SingletonMono<Managers>.I.UserInfo.ClearChapterIndex = int.Parse (userData.GetField ("ClearChapterIndex").ToString ());
			// A -1 from the server is stored as 0 for both ClearChapterIndex and
			// ClearDungeonIndex, so neither index is left negative in UserInfo.
			if (SingletonMono<Managers>.I.UserInfo.ClearChapterIndex == -1) {
				SingletonMono<Managers>.I.UserInfo.ClearChapterIndex = 0;
			}
			SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex = int.Parse (userData.GetField ("ClearDungeonIndex").ToString ());
			if (SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex == -1) {
				SingletonMono<Managers>.I.UserInfo.ClearDungeonIndex = 0;
			}
			SingletonMono<Managers>.I.UserInfo.EvolutionStoneBlue = int.Parse (userData.GetField ("EvolutionStoneBlue").ToString ());
			SingletonMono<Managers>.I.UserInfo.EvolutionStoneRed = int.Parse (userData.GetField ("EvolutionStoneRed").ToString ());
			SingletonMono<Managers>.I.UserInfo.EvolutionStoneOrange = int.Parse (userData.GetField ("EvolutionStoneOrange").ToString ());
			SingletonMono<Managers>.I.UserInfo.EvolutionStoneGreen = int.Parse (userData.GetField ("EvolutionStoneGreen").ToString ());
			SingletonMono<Managers>.I.UserInfo.EvolutionStoneGray = int.Parse (userData.GetField ("EvolutionStoneGray").ToString ());
			SingletonMono<Managers>.I.UserInfo.FriendShipPoint = int.Parse (userData.GetField ("FriendShipPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.ReputationPoint = int.Parse (userData.GetField ("ReputationPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.ClearTicket = int.Parse (userData.GetField ("ClearTicket").ToString ());
			SingletonMono<Managers>.I.UserInfo.RaidCoin = int.Parse (userData.GetField ("RaidCoin").ToString ());
			SingletonMono<Managers>.I.UserInfo.DuelCoin = int.Parse (userData.GetField ("DuelCoin").ToString ());
			SingletonMono<Managers>.I.UserInfo.DuelScore = int.Parse (userData.GetField ("DuelScore").ToString ());
			SingletonMono<Managers>.I.UserInfo.LikeCount = int.Parse (userData.GetField ("LikeCount").ToString ());
			SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint = int.Parse (userData.GetField ("CurrentMasterSkillPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.MaxMasterSkillPoint = int.Parse (userData.GetField ("MaxMasterSkillPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.FirstMasterIndex = int.Parse (userData.GetField ("FirstMasterIndex").ToString ());
			SingletonMono<Managers>.I.UserInfo.CurrentHeroInvenCount = int.Parse (userData.GetField ("HeroInvenCount").ToString ());
		}

		// 듀얼 정보 셋팅
		SocketJSONObject duelData = e.data.GetField ("PvPInfo");
		// This section and ChannelInfo are tested with SocketJSONObject's bool conversion, the
		// same test used on e.data, rather than with a null check.
		if (duelData) {
			SingletonMono<Managers>.I.UserInfo.DuelRanking = int.Parse (duelData.GetField ("Ranking").ToString());
			SingletonMono<Managers>.I.UserInfo.IsDuelJoin = int.Parse (duelData.GetField ("IsPvPJoin").ToString()) == 1;
		}

		// 업적 정보 셋팅
		SocketJSONObject achData = e.data.GetField ("AchievementInfo");
		if (achData != null) {
			// Each achievement entry is passed to AchievementData.I.SetAchievementInfo by its
			// index; IsReward is true only for 1.
			for(int i = 0; i < achData.Count; i++) {
				int Index = int.Parse (achData [i].GetField ("AchievementIndex").ToString ());
				int Count = int.Parse (achData [i].GetField ("Count").ToString ());
				bool IsReward = int.Parse (achData [i].GetField ("IsReward").ToString ()) == 1;
				AchievementData.I.SetAchievementInfo (Index, Count, IsReward);
			}
		}

		// 채널 정보 셋팅
		SocketJSONObject etcData = e.data.GetField ("ChannelInfo");
		if (etcData) {
			SingletonMono<Managers>.I.UserInfo.Lang = int.Parse (etcData.GetField ("Language").ToString ());
			SingletonMono<Managers>.I.UserInfo.ChannelNumber = int.Parse (etcData.GetField ("ChannelNumber").ToString ());
		}

		// 확보 정보 셋팅
		SocketJSONObject captureData = e.data.GetField ("captureinfo");
		if (captureData != null) {
		}

		// 리그 난이도 정보 셋팅
		SocketJSONObject leagueData = e.data.GetField ("userleagueinfo");
		// This section and the later list sections append to UserInfo collections without clearing
		// them; only Inventory is cleared in this method before refilling.
		if (leagueData != null) {
			for (int i = 0; i < leagueData.Count; i++) {
				// LeagueNum is fixed at 0 for each entry, and only Difficult and LeagueRank come
				// from the reply; entries are appended in reply order.
				UserManager.LeagueDifficultInfo data = new UserManager.LeagueDifficultInfo ();
				data.LeagueNum = 0;
				data.Difficult = int.Parse (leagueData [i].GetField ("Difficult").ToString ());
				data.LeagueRank = int.Parse (leagueData [i].GetField ("LeagueRank").ToString ());
				SingletonMono<Managers>.I.UserInfo._LeagueDifficultInfo.Add (data);
			}
		}

		// 던전 정보 셋팅
		SocketJSONObject dungeonData = e.data.GetField ("dungeoninfo");
		if (dungeonData != null) {
			for (int i = 0; i < dungeonData.Count; i++) {
				UserManager.Dungeoninfo data = new UserManager.Dungeoninfo ();
				data.ChapterIndex = int.Parse (dungeonData [i].GetField ("ChapterIndex").ToString ());
				data.DungeonIndex = int.Parse (dungeonData [i].GetField ("DungeonIndex").ToString ());
				data.ClearLevel = int.Parse (dungeonData [i].GetField ("ClearLevel").ToString ());
				data.IsChapterClear = int.Parse (dungeonData[i].GetField ("IsChapterClear").ToString ());
				data.IsChapterGetReward = int.Parse (dungeonData[i].GetField ("IsChapterGetReward").ToString ());
				data.DungeonRotateClearCount = int.Parse (dungeonData[i].GetField ("DungeonRotateClearCount").ToString ());
				data.DungeonRotateClearIndex = int.Parse (dungeonData[i].GetField ("DungeonRotateClearIndex").ToString ());
				SingletonMono<Managers>.I.UserInfo.Dungeoninfos.Add(data);
			}
		}

		// 마스터 정보 셋팅
		SocketJSONObject masterData = e.data.GetField ("masterinfo");
		if (masterData != null) {
			for (int i = 0; i < masterData.Count; i++) {
				// Master indexes are appended as plain ints in reply order.
				SingletonMono<Managers>.I.UserInfo.MasterIndexs.Add (int.Parse(masterData[i].GetField ("MasterIndex").ToString ()));
			}
		}

        // Hero Book 셋팅
        SocketJSONObject HeroBook = e.data.GetField("HeroBook");
        if (HeroBook != null)
        {
            for (int i = 0; i < HeroBook.Count; i++)
            {
                UserManager.HeroBook hero = new UserManager.HeroBook();
                hero.MobIndex = int.Parse(HeroBook[i].GetField("MobIndex").ToString());
                hero.IsReward = int.Parse(HeroBook[i].GetField("IsReword").ToString());
                hero.Is20Lv = int.Parse(HeroBook[i].GetField("Is20Lv").ToString());
                // Hero book entries loaded from the server are marked IsNew false, while the
                // reward and level flags stay as integers.
                hero.IsNew = false;
                SingletonMono<Managers>.I.UserInfo.heroBook.Add(hero);
            }
        }

        // Hero Piece 셋팅
        SocketJSONObject HeroBookPiece = e.data.GetField("HeroPiece");
        if (HeroBookPiece != null)
        {
            for (int i = 0; i < HeroBookPiece.Count; i++)
            {
                UserManager.HeroBookPiece data = new UserManager.HeroBookPiece();
                data.MobIndex = int.Parse(HeroBookPiece[i].GetField("MobIndex").ToString());
                data.Count = int.Parse(HeroBookPiece[i].GetField("Count").ToString());
                SingletonMono<Managers>.I.UserInfo.heroBookPiece.Add(data);
            }
        }

        // 유저 액션포인트 셋팅
        SocketJSONObject actionPointData = e.data.GetField ("ActionPoint");
		if (actionPointData != null) {
			// Only the first element of the ActionPoint array is read; the remaining time is
			// formatted through CFunc.SecToFullTime and pushed to the HUD top bar right away.
			SingletonMono<Managers>.I.UserInfo.CurrentActionPoint = int.Parse (actionPointData [0].GetField ("CurrentActionPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.MaxActionPoint = int.Parse (actionPointData [0].GetField ("MaxActionPoint").ToString ());
			SingletonMono<Managers>.I.UserInfo.ActionPointRemainTime = int.Parse (actionPointData [0].GetField ("RemainTime").ToString ());
			CFunc.GetHUDC ().TopInfos.SetActionPoint (CFunc.SecToFullTime (SingletonMono<Managers>.I.UserInfo.ActionPointRemainTime, 0));
		}

		// These -1 replacements run after every section whether or not the userinfo block was
		// present, so they act on whatever values UserInfo already holds.
		if (SingletonMono<Managers>.I.UserInfo.Difficult == -1) {
			SingletonMono<Managers>.I.UserInfo.Difficult = 0;
		}

		if (SingletonMono<Managers>.I.UserInfo.LeagueNum == -1) {
			SingletonMono<Managers>.I.UserInfo.LeagueNum = 0;
		}

		// Order matters: LeagueNum is normalised first, so with LeagueNum -1 and LeagueRanking -1,
		// LeagueNum becomes 0 and LeagueRanking becomes TournamentData.I.GetLeague(0).totalRank.
		if (SingletonMono<Managers>.I.UserInfo.LeagueRanking == -1) {
			SingletonMono<Managers>.I.UserInfo.LeagueRanking = TournamentData.I.GetLeague(SingletonMono<Managers>.I.UserInfo.LeagueNum).totalRank;
		}

		// 유저 아이템 목록 셋팅
		SingletonMono<Managers>.I.UserInfo.Inventory.Clear ();
		// Inventory was just emptied, so this reply's item list replaces any earlier one;
		// SerialNumber becomes ItemAccountID and ItemIndex becomes Index.
		SocketJSONObject itemListData = e.data.GetField ("ItemList");
		if (itemListData != null) {
			for (int i = 0; i < itemListData.Count; i++) {
				Item userItem = new Item ();

				userItem.ItemAccountID = int.Parse (itemListData [i].GetField ("SerialNumber").ToString ());
				userItem.Index = int.Parse (itemListData [i].GetField ("ItemIndex").ToString ());
				userItem.Category = (ItemCategory) int.Parse (itemListData [i].GetField ("Category").ToString ());
				userItem.Rating = (ItemRating) int.Parse (itemListData [i].GetField ("Rating").ToString ());
				userItem.Name = itemListData [i].GetField ("Name").str;
				userItem.IsEquip = int.Parse (itemListData [i].GetField ("IsEquip").ToString ());

				// Each of the five ability columns uses -1 for an empty slot. A filled slot looks
				// the ability up in ItemAbilityData, and because the lookup returns a nullable
				// AbilityInfo, reading .Value throws InvalidOperationException when the index is
				// unknown.
				int statAbilityIndex1 = int.Parse (itemListData [i].GetField ("StatAbilitySetIndex1").ToString ());
				if (statAbilityIndex1 != -1) {
					ItemAbilityData.AbilityInfo? info = ItemAbilityData.I.GetAbility (statAbilityIndex1);
					ItemAbilityData.AbilityInfo ai = info.Value;
					ItemAbilityData.AbilityInfo newStatAbility = new ItemAbilityData.AbilityInfo ();
					// AbilityInfo is a struct, so this assignment copies the table entry, and
					// setting AbilityIndex changes only the item's copy.
					newStatAbility = ai;
					newStatAbility.AbilityIndex = 0; // 능력치 목록에서 몇번째 칸인지 정해준다.
					userItem.AbilitySets.Add (newStatAbility);
				}

				int statAbilityIndex2 = int.Parse (itemListData [i].GetField ("StatAbilitySetIndex2").ToString ());
				if (statAbilityIndex2 != -1) {
					ItemAbilityData.AbilityInfo? info = ItemAbilityData.I.GetAbility (statAbilityIndex2);
					ItemAbilityData.AbilityInfo ai = info.Value;
					ItemAbilityData.AbilityInfo newStatAbility = new ItemAbilityData.AbilityInfo ();
					newStatAbility = ai;
					newStatAbility.AbilityIndex = 1;
					userItem.AbilitySets.Add (newStatAbility);
				}

				int passiveAbilityIndex1 = int.Parse (itemListData [i].GetField ("PassiveAbilitySetIndex1").ToString ());
				if (passiveAbilityIndex1 != -1) {
					ItemAbilityData.AbilityInfo? info = ItemAbilityData.I.GetAbility (passiveAbilityIndex1);
					ItemAbilityData.AbilityInfo ai = info.Value;
					ItemAbilityData.AbilityInfo newPassiveAbility = new ItemAbilityData.AbilityInfo ();
					newPassiveAbility = ai;
					// Passive slots continue the numbering after the two stat slots but go into
					// PassiveAbilitySets, so an item with only its third passive filled holds one
					// passive entry with AbilityIndex 4.
					newPassiveAbility.AbilityIndex = 2;
					userItem.PassiveAbilitySets.Add (newPassiveAbility);
				}

				int passiveAbilityIndex2 = int.Parse (itemListData [i].GetField ("PassiveAbilitySetIndex2").ToString ());
				if (passiveAbilityIndex2 != -1) {
					ItemAbilityData.AbilityInfo? info = ItemAbilityData.I.GetAbility (passiveAbilityIndex2);
					ItemAbilityData.AbilityInfo ai = info.Value;
					ItemAbilityData.AbilityInfo newPassiveAbility = new ItemAbilityData.AbilityInfo ();
					newPassiveAbility = ai;
					newPassiveAbility.AbilityIndex = 3;
					userItem.PassiveAbilitySets.Add (newPassiveAbility);
				}

				int passiveAbilityIndex3 = int.Parse (itemListData [i].GetField ("PassiveAbilitySetIndex3").ToString ());
				if (passiveAbilityIndex3 != -1) {
					ItemAbilityData.AbilityInfo? info = ItemAbilityData.I.GetAbility (passiveAbilityIndex3);
					ItemAbilityData.AbilityInfo ai = info.Value;
					ItemAbilityData.AbilityInfo newPassiveAbility = new ItemAbilityData.AbilityInfo ();
					newPassiveAbility = ai;
					newPassiveAbility.AbilityIndex = 4;
					userItem.PassiveAbilitySets.Add (newPassiveAbility);
				}
				SingletonMono<Managers>.I.UserInfo.Inventory.Add (userItem);
			}
		}
		// 튜토리얼 세팅
		SocketJSONObject tutorialData = e.data.GetField ("Tutorial");
		if (tutorialData != null) {
			// Exactly 13 flags, Index_1 through Index_13, are read from the first array element
			// and appended in order, so Tutorials[0] holds Index_1 when the list starts empty.
			for (int i = 1; i <= 13; i++) {
				string index = "Index_" + i;
				int index_Value = int.Parse (tutorialData [0].GetField (index).ToString ());
				// 1렙은 강제 실행
				if (i == 1 && SingletonMono<Managers>.I.UserInfo.UserLevel == 1) {
					// Example: a level 1 user whose Index_1 is 1 stores 0 for the first tutorial,
					// while at level 2 the server's 1 is kept.
					index_Value = 0;
				}
				SingletonMono<Managers>.I.UserInfo.Tutorials.Add (index_Value);
			}
		}


		// 일일던전 정보
		SocketJSONObject dailyDungeonData = e.data.GetField ("DailyDungeonInfo");
		if (dailyDungeonData != null) {
			// The daily dungeon counters are copied directly, with no -1 handling.
			SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount = int.Parse (dailyDungeonData.GetField ("MaxJoinCount").ToString());
			SingletonMono<Managers>.I.UserInfo.DailyJoinCount = int.Parse (dailyDungeonData.GetField ("JoinCount").ToString());
			SingletonMono<Managers>.I.UserInfo.DailyDungeonVideoCount = int.Parse (dailyDungeonData.GetField ("VideoCount").ToString ());
		}

		// 조각던전 정보
		SocketJSONObject pieceDungeonData = e.data.GetField ("PieceDungeonInfo");
		if (pieceDungeonData != null) {
			for (int i = 0; i < pieceDungeonData.Count; i++) {
				// One entry per piece dungeon is appended to PDungeonInfo, and the three clear
				// flags stay as integers.
				UserManager.PieceDungeonInfo data = new UserManager.PieceDungeonInfo ();
				data.DungeonIndex = int.Parse (pieceDungeonData [i].GetField ("DungeonIndex").ToString ());
				data.MaxJoinCount = int.Parse (pieceDungeonData [i].GetField ("MaxJoinCount").ToString ());
				data.JoinCount = int.Parse (pieceDungeonData [i].GetField ("JoinCount").ToString ());
				data.IsEasyClear = int.Parse (pieceDungeonData [i].GetField ("IsEasyClear").ToString ());
				data.IsNormalClear = int.Parse (pieceDungeonData [i].GetField ("IsNormalClear").ToString ());
				data.IsHardClear = int.Parse (pieceDungeonData [i].GetField ("IsHardClear").ToString ());
				SingletonMono<Managers>.I.UserInfo.PDungeonInfo.Add (data);
			}
		}

		// 일일 보상 정보
		SocketJSONObject rollBookData = e.data.GetField ("RollBookInfo");
		if (rollBookData != null) {
			SingletonMono<Managers>.I.UserInfo.DailyEventDay = int.Parse(rollBookData.GetField ("ConnectionCount").ToString());
			// The flag is inverted: IsGetGift 0 sets RecvDailyEventGift true, and any other value
			// sets it false.
			SingletonMono<Managers>.I.UserInfo.RecvDailyEventGift = int.Parse(rollBookData.GetField ("IsGetGift").ToString()) == 0;
		}

		// Analytics is logged after all sections are applied, so the nickname and level reported
		// are the ones just received.
		SingletonMono<Managers>.I.Analytics.LogEvent ("UserInfo", "GameIn", SingletonMono<Managers>.I.UserInfo.NickName, SingletonMono<Managers>.I.UserInfo.UserLevel);

		// The handler ends by calling SendMinigameReward; the loading indicator set by
		// SendUserInfo is not turned off on this path.
		SendMinigameReward ();
	}

	/// <summary>
	/// Sent under the packet name "nickname" with positional arguments AccountID, Nation,
	/// SelectMasterIndex, the nickname, then the device language as an int. Loading stays on until
	/// RevStartSetting reports an error or re-requests user info.
	/// </summary>
	public void SendStartSetting(string nickName, int Nation, int SelectMasterIndex)
	{
		CFunc.Loading (true);
		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "nickname");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		arg.Add (Nation);
		arg.Add (SelectMasterIndex);
		arg.Add (nickName);
		arg.Add ((int) CFunc.GetDeviceLanguage ());
		Emit ("fromclient", data);
	}

	/// <summary>
	/// Both error branches reset UIStartSetting and clear loading; success stores the nickname and
	/// reloads the full user info.
	/// </summary>
	public void RevStartSetting(SocketIOEvent e)
	{
		if (!e.data) {
			return;
		}

		// The 106503 check must come before the general nonzero check, since that code is also
		// nonzero; it shows the fixed Text_1243 message with PopupID.None instead of the server
		// error text built by CFunc.SetError.
		if(e.data["e"].ToString().Equals("106503")) {
			UIStartSetting.ResetFirst ();

			PopupManager.P.ShowPopup(PopType.Decide, PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1243"), delegate (bool result) {
			},"","","");

			CFunc.Loading (false);
			return;
		}

		if(!e.data["e"].ToString().Equals("0")) {
			UIStartSetting.ResetFirst ();

			PopupManager.P.ShowPopup(PopType.Decide, PopupID.Login, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate (bool result) {
			},"","","");

			CFunc.Loading (false);
			return;
		}

		if (CFunc.isWebLog) {
			Debug.Log ("RevNickName received: " + e.name + " " + e.data);
		}

		// 데이터 저장.
		SingletonMono<Managers>.I.UserInfo.NickName = e.data.GetField ("Info").GetField ("NickName").str;
		// 재접속 시도.
		SendUserInfo (SingletonMono<Managers>.I.UserInfo.AccountID);
	}

	/// <summary>
	/// Sends the exit user info save.
	/// </summary>
	/// <param name="userID">User identifier.</param>
	public void SendExitUserInfoSave(string userID)
	{
		// Arguments are LeaderSlot, which RevUserInfo resets to 0, then the given userID.
		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "exituserinfo");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (SingletonMono<Managers>.I.UserInfo.LeaderSlot);
		arg.Add (userID);
		Emit ("fromclient", data);
	}

	/// <summary>
	/// Rev the exit user info save.
	/// </summary>
	/// <param name="e">E.</param>
	public void RevExitUserInfoSave(SocketIOEvent e)
	{
		if (!e.data) {
			return;
		}

		if (CFunc.isWebLog) {
			Debug.Log ("RevExitUserInfoSave received: " + e.name + " " + e.data);
		}

		// Any nonempty reply quits the application without checking the "e" code; Application.Quit
		// has no effect when running inside the Unity editor.
		Application.Quit ();
	}

	/// <summary>
	/// Sends the hero list.
	/// </summary>
	public void SendHeroList()
	{
		// Requests the hero list for the current AccountID; loading is turned on just before the
		// emit, and nothing in this method turns it off.
		SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		data.AddField ("pN", "herolist");
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		data.AddField ("arg", arg);
		arg.Add (SingletonMono<Managers>.I.UserInfo.AccountID);
		CFunc.Loading (true);

		Emit ("fromclient", data);
	}
}
