using UnityEngine;
using SocketIO;
using System;

public partial class WebManager : MonoBehaviour
{
	void Start()
	{
        this.waitingTime = 120f;
        this.waitingTempTime = 0f;

		socket = Managers.I.Socket;
		socket.On("open", OpenServer);
		socket.On("openS", OpenSServer);
		socket.On("error", SysError)
;		socket.On("close", CloseEvent);
		socket.On("connect", Connect);
		socket.On("disconnect", Disconnect);

		socket.On("eventinfo", RecvEventInfo);

		// Login
		socket.On("userlogin", RevUserLogin);
		socket.On("changeaccount", RecvChangeAccount);
		socket.On("userinfo", RevUserInfo);
		socket.On("nickname", RevStartSetting);
		socket.On("exituserinfo", RevExitUserInfoSave);

		// Hero
		socket.On("herolist", RevHeroList);
		socket.On("likecount", RecvMyInfo);
		socket.On("slotchange", RevSlotChange);
		socket.On("teamslotchange", RevTeamSlotChange);
		socket.On("deckslotchange", RevDeckSlotChange);
		socket.On("leaderslot", RevLeaderSlotChange);
		socket.On("sellhero", RevSellHero);
		socket.On("selltotalheros", RevSelltotalheros);

		// Battle
		socket.On("zoneclear", RevZoneClear);
		socket.On("continuedungeon", RecvContinueDungeon);
		socket.On("dungeonclear", RevDungeonclear);
        socket.On("quickdungeonclear", RecvQuickDungeonClear);
        socket.On("piecedungeonclear", RevPieceDungeonclear);
        socket.On("dailydungeonclear", RecDailydungeonclear);

        socket.On("questclear", RecvQuestClear);
        socket.On("goldapply", RevGoldApply);
        socket.On("endquest", RevEndQuest);

		socket.On("addmob", RevAddMob);
		socket.On("tournamentclear", RevTournamentClear);
		socket.On("capturetimeupdate", RevCapturetimeUpdate);
		socket.On("actionpointupdate", RevActiontimeUpdate);
		socket.On("giveup_dungeon", RecvGiveupDungeon);

		// Composition
		socket.On("herolevelup", RevHeroLevelup);
		socket.On("composehero", RevComposehero);
		socket.On("transcendencehero", RevTranscendencehero);
		socket.On("evolutionhero", RevEvolution);

		// Guild
		socket.On("getguildlist", RevGuildList);
		socket.On("searchguild", RevSearchguild);
		socket.On("joinguild", RevJoinguild);
		socket.On("leaveguild", RevLeaveguild);
		socket.On("getguildinfo", RevGetguildinfo);
		socket.On("confirmguilduser", RevConfirmguilduser);
		socket.On("waitjoinlist", RevWaitjoinlist);
		socket.On("requestmaster", RevRequestmaster);
		socket.On("appointguildgrade", RevAppointguildgrade);
		socket.On("checkoverlapguild", RevCheckoverlapguild);
		socket.On("createguild", RevCreateguild);
		socket.On("leaguerank", RecvRankGuild);

        // Guild War 
        socket.On("guildwarinfo", RecvGauildWarInfo);
        socket.On("guildwaruserinfo", RecvGuildWarUserInfo);
        socket.On("changeguildinfo", RevChangeguildinfo);
        socket.On("guildstate", RevGuildstate);
        socket.On("recordseasonguildwar", RevRecordseasonguildwar);
        socket.On("startattackguild", RecvStartAttackGuild);
        socket.On("endattackguild", RecvEndAttackGuild);
        socket.On("stateguildwar", RecvStateGuildWar);
        socket.On("reconnectguildwar", RecvReconnectGuildWar);
        socket.On("reportguildround", RecvReportGuildRound);
        socket.On("rewardguildwar", RecvRewardGuildWar);
        socket.On("cheat_guildbattlereset", RecvCheatGuildBattleReset);

        // Item
        socket.On("sellheroitem", RevSellheroitem);
        socket.On("equipheroitem", RevEquipheroitem);
        socket.On("unequipheroitem", RevUnEquipheroitem);
        socket.On("changestickeroption", RecvChangeStickerOption);
        socket.On("otherdeckinfo", RecvOtherDeckInfo);
        socket.On("selectmaster", RecvSelectMaster);

		// Chatting
		socket.On("guildchatting", RevGuildchatting);
		socket.On("reconnect", RevreconnectChatting);
		socket.On("channelchatting", RevChannelchatting);
		socket.On("changechannel", RevChangeChannel);

		// postboy
		socket.On("postlist", RevPostList);
		socket.On("getpostgift", RevGetPostGift);
		socket.On("getpostgiftall", RevGetPostGiftAll);

		// PVP
		socket.On("getpvpinfo", RecvGetPvpInfo);
		socket.On("startpvpmatch_ai", RecvStartAIPvpMatch);
        socket.On("startpvp_ai", RecvStartAIPvp);
		socket.On("startpvpmatch", RecvStartPvpMatch);
		socket.On("startpvp", RecvStartPvp);
		socket.On("cancelpvpmatch", RecvCancelPvpMatch);
		socket.On("endpvp", RecvEndPvp);
		socket.On("pvpaction", RecvPvpAction);
		socket.On("pvpturnsync", RecvPvpTurnWaitLose);
		socket.On("pvpchatting", RecvPvpChatting);
		socket.On("pvpchatting_type", RecvPvpChatting_type);
		socket.On("changepvpdeck", RecvChangePvpDeck);
		socket.On("reqchallenge", RecvReqChallenge);
		socket.On("ackchallenge", RecvAckChallenge);
		socket.On("leavepvproom", RecvLeavePvpRoom);
		socket.On("addpvpcount", RecvAddPvpCount);
		socket.On("pvpranking", RecvPvpRanking);
		socket.On("pvprecord", RecvPvpRecord);
		socket.On("pvpgiveup", RecvPvpGiveup);

		// Manufacture
		socket.On("manufacturehero", RecvManufacturehero);

		socket.On("startcontent", RecvStartcontent);
		socket.On("townstate", RecvTownstate);

		//--BossRaid
		socket.On("findbossraid", RecvFindbossraid);
		socket.On("bossraidlist", RecvBossraidlist);
		socket.On("hitbossraid", RecvHitBossRaid);
		socket.On("bossraidjoinuser", RecvBossraidjoinuser);
		socket.On("rewardbossraid", RecvRewardbossraid);

		//--Event
		socket.On("friendlist", RecvFriendList);
		socket.On("refreshfriendlist", RecvRefreshFriendList);
		socket.On("friendshippvplist", RecvFriendShipPvpList);
		socket.On("findfriend", RecvFindFriend);
		socket.On("requestaddfriend", RecvRequestAddFriend);
		socket.On("delfriend", RecvDelFriend);
		socket.On("acceptfriend", RecvAcceptFriend);
		socket.On("rejectfriend", RecvRejectFriend);
		socket.On("giftfriend", RecvGiftFriend);
		socket.On("giftfriendall", RecvGiftFriendAll);
		socket.On("friendlist_facebook", RecvFriendListFacebook);
		socket.On("giftfriend_facebook", RecvGiftFriendFacebook);

		//--Tutorial
		socket.On("cleartutorial", RecvCleartutorial);
		socket.On("tutorial_herolevelup", RecvTutorial_herolevelup);

		//--Addpiecedungeoncount
		socket.On("addpiecedungeoncount", RecvAddpiecedungeoncount);

		//--Achievement
		socket.On("changeachievement", RecvChangeAchievement);
		socket.On("rewarddungeonchapter", RecvRewardDungeonChapter);
		socket.On("rewardachievement", RecvRewardAchievement);
		socket.On("rewardchapterrotation", RecvRewardChapterRotation);

        //--Dungeon
        socket.On("addalldungeonclearcount", RecvAddallDungeonClearCount);

		//--Product
		socket.On("buyproduct", RecvBuyProduct);
        socket.On("limitproductlist", RecvLimitProductList);
        socket.On("buyproduct_nickname", RecvBuyProductNickName);

		//--Notice
		socket.On("notice_hero", RecvNoticeHero);
		socket.On("notice", RecvNotice);
		socket.On("buyproduct_inapp", RecvBuyproduct_Inapp);
        socket.On("buyproduct_inappapple", RecvBuyproduct_inappapple);
        
        //--Achievement
        socket.On("getdailydungeonindex", RecvGetdailydungeonindex);

		//--Login
		socket.On("facebooklogin", RecvFacebooklogin);
		socket.On("sendcoupon", RecvCouponN);
		socket.On("coupon", RecvCoupon);
		socket.On("kick", RecvKick);

		socket.On("lockhero", RecvLockHero);
        socket.On("addheroinven", RecvAddHeroInven);

		socket.On("buymaster", RecvBuyMaster);
		socket.On("rewardtimebonus", RecvRewardTimeBonus);
		socket.On("timebonusinfo", RecvTimeBonusInfo);
		socket.On("rewardtimebonus_last", RecvRewardTimeBonusLast);
		socket.On("rewardshowvideo", RecvShowVideoReward);
        socket.On("rewardcrossshock", RecvRewardCrossShock);
        socket.On("minigamereward", RecvMinigameReward);

        socket.On("versionchecker", RecvVersionChecker);
        socket.On("versioncheckerex", RecvVersionChecker);
        socket.On("playminigame", RecvPlayMiniGame);

        socket.On("custompopup", RecvCustomPopup);

        socket.On("checkserverstatus", RecvCheckServerStatus);

        // mob multipliers
        socket.On("mobdifficulty", RecvMobDifficulty);
        socket.On("checkdamage", RecvCheckDamage);
        socket.On("mobhpmultiplier", RecvMobHPMultiplier);
	}

	public void Initialize()
	{
	}

	public void SysError(SocketIOEvent e)
	{
	}

	public void SendAppQuit()
	{
		socket.Emit("appquit");
	}

	public void CloseEvent(SocketIOEvent e)
	{
		Debug.Log("Close received: " + e.name + " " + e.data);
	}

	public void Delete()
	{
		if( Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp && Managers.I.Battle.PvpMode == EUtil.PvpMode.Real ) {
			SendLeavePvpRoom();
		}

		Debug.Log("Web Manager Delete");
	}


	public void Connect(SocketIOEvent e)
	{
		Debug.Log("Connect received: " + e.name + " ##" + e.data);
        CFunc.isConnecting = true;
	}

	public void Disconnect(SocketIOEvent e)
	{
		Debug.Log("Disconnect received: " + e.name + " " + e.data);
        CFunc.isConnecting = false;

		if( Managers.I.Battle.MainBattleType == EUtil.BattleType.Pvp && Managers.I.Battle.PvpMode == EUtil.PvpMode.Real ) {
			//연결 끊김. 양쪽다 나간팝업 띄우고 나가기
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Login, LangData.Get("Text_38"), LangData.Get("Text_1248"), (result)=> 
			{ 
				if(result)
				{
					CFunc.GetHUDC().ExitGame( true );
				}
			}, string.Empty, string.Empty, string.Empty );
		}
	}

	public void OpenServer(SocketIOEvent e)
	{
        UnityEngine.Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
    }

	public void OpenSServer(SocketIOEvent e)
	{
		Debug.Log("OpenSServer received: " + e.name + " " + e.data);
	}

	public void ToClient(SocketIOEvent e)
	{
		if(e.data==null)
			return;

		if(CFunc.isWebLog)
		{
			UnityEngine.Debug.Log(e.data);
			UnityEngine.Debug.Log("ToClient received: " + e.name + " " + e.data);
		}
	}

	public void RecvCustomPopup(SocketIOEvent e)
	{
		if(e.data==null)
			return;

		PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, e.data.GetField("a").str, e.data.GetField("b").str, 
			(result)=> 
			{ 
			}, 
			string.Empty, 
			string.Empty, 
			string.Empty ); 
	}


    public void SendMobHPMultiplier() {

        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "mobhpmultiplier");

        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        Emit("fromclient", pData);
    }

    public void RecvMobHPMultiplier(SocketIOEvent e) {
        if( e.data == null )
            return;

        CFunc.MOB_HP_MULT = int.Parse( e.data.GetField( "a" ).ToString() );

        UnityEngine.Debug.Log("MOB HP MULT :" + CFunc.MOB_HP_MULT);

        CFunc.hasRecvMobHP = true;
    }

    public void SendCheckMobDifficulty() {

        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "mobdifficulty");

        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        Emit("fromclient", pData);
    }

    public void RecvMobDifficulty(SocketIOEvent e) {
        if( e.data == null )
            return;

        CFunc.MOB_DIFF_EASY = int.Parse( e.data.GetField( "a" ).ToString() );
        CFunc.MOB_DIFF_NORMAL = int.Parse( e.data.GetField( "b" ).ToString() );
        CFunc.MOB_DIFF_HARD = int.Parse( e.data.GetField( "c" ).ToString() );

        UnityEngine.Debug.Log ("MOBMULTEASY :" + CFunc.MOB_DIFF_EASY);
        UnityEngine.Debug.Log ("MOBMULTNORMAL :" + CFunc.MOB_DIFF_NORMAL);
        UnityEngine.Debug.Log ("MOBMULTHARD :" + CFunc.MOB_DIFF_HARD);

        CFunc.hasRecvMobDiff = true;
    }

    public void SendCheckDamage(int accountID, float mDamage, int difficulty, int mobMult) {

        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "checkdamage");

        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);
        aData.Add(accountID);
        aData.Add(mDamage);
        aData.Add(difficulty);
        aData.Add(mobMult);

        Emit("fromclient", pData);
    }

    public void RecvCheckDamage(SocketIOEvent e) {
        if( e.data == null )
            return;
        if (e.data.GetField("a").ToString() == "404"){
            CFunc.MAX_ATK_DMG = int.Parse( e.data.GetField( "a" ).ToString() );
            CFunc.GetHUDC().KickOut();
        }
    }

	// 쿠폰 입력
	public void SendUserCoupon(int accountID, string nickname, int redeemCode, string inputA, string inputB)
	{
		SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		pData.AddField("pN", "sendcoupon");
		SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		pData.AddField("arg", aData);
		aData.Add(accountID);
		aData.Add(nickname);
		aData.Add(redeemCode);
		aData.Add(inputA);
		aData.Add(inputB);

		Emit("fromclient", pData);

		CFunc.Loading(true);
	}

	public void RecvCouponN(SocketIOEvent e)
	{
		if(e.data==null)
			return;

        CFunc.Loading( false );

        int result = int.Parse( e.data.GetField("a").ToString() );

		switch( result ) {

		case 0: //실패
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1241"), (result1)=> { }, string.Empty, string.Empty, string.Empty );
			break;

        case 405: //코드값이 0임
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1454"), (result1)=> { }, string.Empty, string.Empty, string.Empty );
            break;
		case 202:
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1452"), (result1)=> { }, string.Empty, string.Empty, string.Empty );
			break;

        case 404:
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1453"), (result1)=> { }, string.Empty, string.Empty, string.Empty );
            break;
		}
	}

	// 로긴
	public void SendUserLogin(EUtil.SDKType sdkType, string userID, string DeviceID, string Pass, string countryCode)
	{
		SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		pData.AddField("pN", "userlogin");
		SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		pData.AddField("arg", aData);
		aData.Add(userID);
		aData.Add(Pass);
		aData.Add(NetUtil.szVersion);
		aData.Add((int)sdkType);
		aData.Add(countryCode);
		aData.Add(DeviceID);
		aData.Add(1); //클라의 플랫폼타입을 섞버로 넘긴다

		Emit("fromclient", pData);
		CFunc.Loading(true);

        UnityEngine.Debug.Log("WEBCHECKLOGIN-SENDUSERLOGIN");
	}

	public void RevUserLogin(SocketIOEvent e)
	{
		if(e.data==null)
			return;

        UnityEngine.Debug.Log("WEBCHECKLOGIN-REVUSERLOGIN");
		Debug.Log("REVUSERLOGIN: " + e.name + " " + e.data);

		if( e.data["e"].ToString() == "100102" ) //현무버젼아님 
		{
			CFunc.Loading( false );
			PopupManager.P.ShowPopup(EUtil.PopType.YesNo, EUtil.PopupID.Login, LangData.Get("Text_38"), LangData.Get("Text_1247"),  (result)=> 
				{ 
					if(result)
					{
						PlatformUtil.OpenPlayStore( NetUtil.s_reviewurl );
					}

					Application.Quit();
				}, string.Empty, string.Empty, string.Empty ); 

			return;
		}

		if(!e.data["e"].ToString().Equals("0"))
		{
			CFunc.Loading( false );
			UITitleLogin.ResetFirst();
			//Send Popup
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Login, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),  (result)=> { }, string.Empty, string.Empty, string.Empty );
			return;
		}

		if(CFunc.isWebLog)
		{
			Debug.Log("RevUserLogin received: " + e.name + " " + e.data);
		}

		SocketJSONObject ArrayData = e.data["Info"];


		bool isNickName = false;
		bool isBlock = false;
        int overhaulType = 0;

		if(ArrayData != null)
		{
			Managers.I.UserInfo.AccountID = int.Parse(ArrayData[0].GetField("AccountID").ToString());
            isNickName = int.Parse(ArrayData[0].GetField("IsNickName").ToString()) == 1 ? true : false;
            isBlock = int.Parse(ArrayData[0].GetField("BlockState").ToString()) == 0 ? false : true;
            overhaulType = int.Parse(ArrayData[0].GetField("IsOpenServer").ToString());

            CFunc.BliendNation1 = -1;
            CFunc.BliendNation1 = -1;

			string stringDT = ArrayData[0].GetField("ServerDate").str;
			Managers.I.TimeEvent.Now = System.Convert.ToDateTime(stringDT);
		}

        if (overhaulType != 1) //정비모드
        {
            CFunc.Loading(false);
            
            ServerStatus.OpenOverhaulPopup(overhaulType);
        }
		else if(isBlock) //차단여부
		{
			CFunc.Loading(false);

			//Send Popup
			PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1235"),  (result)=> { Application.Quit(); }, string.Empty, string.Empty, string.Empty );
		}
		else
		{
			if(!isNickName)
			{
				CFunc.Loading(false);
				Managers.I.Stage.Next(EUtil.MapType.Opening, "Opening", EUtil.BGType.Black);
			}
			else
			{
				SendUserInfo(Managers.I.UserInfo.AccountID);
			}
		}

		Managers.I.AnalyticsMgr.Initialize();
		Managers.I.AnalyticsMgr.SendAdBrixAnalytics(AnalyticsManager.AdBrixEvents.COMM_Login, Managers.I.UserInfo.AccountID.ToString(), string.Empty);
		Managers.I.AdsMgr.InitializeIronsourceAgent(  );

        // 몹 체력배율 체크
        UnityEngine.Debug.Log("CHECKING MOB DIFFICULTY");
        this.SendCheckMobDifficulty();
	}

    public void SendVersionChecker()
    {
        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "versionchecker");
        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        int osType = 0;

        #if UNITY_EDITOR
        osType = 0;
        #elif UNITY_ANDROID
        osType = 0;
        #elif UNITY_IPHONE
        osType = 1;
        #endif

        aData.Add(osType);
        aData.Add(NetUtil.buildVersionNum);

        if (CFunc.isWebLog)
            UnityEngine.Debug.Log(pData.ToString());
        
        Emit("fromclient", pData);
    }

    public void SendVersionCheckerEx()
    {
        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "versioncheckerex");
        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        aData.Add("1");

        if (CFunc.isWebLog)
            UnityEngine.Debug.Log(pData.ToString());

        Emit("fromclient", pData);
    }

    public void RecvVersionChecker(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        int result = int.Parse( e.data.GetField("a").ToString() );

        if (result == 200)
        {
            // Asks whether the tap game is open; RecvPlayMiniGame then loads the server status.
            PlayMiniGame();
        }
        else if (result == 404)
        {
            // Open Update Popup
            UITitleLoading.GetInst().OpenUpdateNotice();
        }
    }

    public void PlayMiniGame()
    {
        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "playminigame");
        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        if (CFunc.isWebLog)
            UnityEngine.Debug.Log(pData.ToString());

        Emit("fromclient", pData);
    }

    public void RecvPlayMiniGame(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        int result = int.Parse( e.data.GetField("a").ToString() );

        if (result == 200)
        {
            CFunc.TagUsedMiniGame(true);
        }
        else if( result == 404 )
        {
            CFunc.TagUsedMiniGame(false);
        }
        
        CFunc.Loading(false);

        Managers.I.ReadData.LoadXMLData( EUtil.DataType.ServerStatus, "ManagementServerStatus" );
    }

    public void SendMinigameReward()
    {
        SocketJSONObject pData = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        pData.AddField("pN", "minigamereward");
        SocketJSONObject aData = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        pData.AddField("arg", aData);

        aData.Add(Managers.I.UserInfo.AccountID);
        aData.Add(CFunc.coinRewardAtPatch);

        if (CFunc.isWebLog)
            UnityEngine.Debug.Log(pData.ToString());

        CFunc.Loading( true );
        Emit("fromclient", pData);
    }

}
