/*
 * Handles the PvP side of the socket protocol. Each Send method builds a message whose "pN" names
 * a server command and whose "arg" array holds the parameters, then emits it on "fromclient". Each
 * Recv method checks the reply's "e" code, parses the payload, and writes the results into the
 * shared Managers singletons (Battle, UserInfo, Stage) and the PvP UI panels. A match starts in
 * RecvStartPvp and exchanges turns through SendPvpAction/RecvPvpAction. It ends through
 * SendEndPvp, which a turn-wait loss, a give-up or the opponent leaving can trigger, and
 * RecvEndPvp then shows the result. The requestPvpRevege and isExistOtherPlayer fields carry state
 * from the leave handler into that result screen.
 */
using UnityEngine;
using SocketIO;
using System.Globalization;

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Turns the loading indicator on before the null check, so an empty event returns with it
    /// still on. The First account decides turn order: that one bool is written to three Battle
    /// flags, so the player who moves first is also the owner and starts the next round.
    /// </summary>
    public void RecvStartPvp(SocketIOEvent e)
    {
        CFunc.Loading(true);

        if (e.data == null)
        {
            return;
        }

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvStartPvp =>" + e.data);
        }

        // Battle state is cleared only when a result panel instance exists. The clear runs before
        // the new PvP fields below are assigned.
        if (UIPvpResult.GetInst())
        {
            SingletonMono<Managers>.I.Battle.ClearInit();
        }

        SocketJSONObject PvPInfo = e.data.GetField("PvPInfo");
        if (PvPInfo != null)
        {
            // Each value is read through ToString and int.Parse, so text that is not numeric
            // throws instead of falling back to a default.
            int firstUserID = int.Parse(PvPInfo.GetField("First").ToString());
            // Example: with own AccountID 1001 and First 1001, isHeroTurn is true and this client
            // moves first. If First is 2002, all three flags become false.
            bool isHeroTurn = SingletonMono<Managers>.I.UserInfo.AccountID == firstUserID;
            SingletonMono<Managers>.I.Battle.IsHeroTurnCheck = isHeroTurn;
            SingletonMono<Managers>.I.Battle.IsNextRoundStartHero = isHeroTurn;
            SingletonMono<Managers>.I.Battle.IsPvpOwnerPlayer = isHeroTurn;

            int map = int.Parse(PvPInfo.GetField("MapNumber").ToString());
            SingletonMono<Managers>.I.Battle.PvpMap = map;

            int AccountIDA = int.Parse(PvPInfo.GetField("AccountIDA").ToString());
            // The opponent is whichever of A and B is not this account. Trace: A = 2002 and own =
            // 1001, so this client is B. It reads IsDoubleGameB for the double-score flag and
            // SelectDeckA for the opponent's deck, then requests account 2002's deck info.
            if (AccountIDA != SingletonMono<Managers>.I.UserInfo.AccountID)
            {
                int IsDoubleGameB = int.Parse(PvPInfo.GetField("IsDoubleGameB").ToString());
                SingletonMono<Managers>.I.Battle.PvpDoubleScoreMode = (IsDoubleGameB == 1) ? true : false;

                int hero = int.Parse(PvPInfo.GetField("SelectDeckA").ToString());
                SendOtherDeckInfo(AccountIDA, EUtil.ReqUserInfoType.RealPvpBattleInfo, hero);
            }
            else
            {
                // The AccountIDA variable is reused to hold B's id here. If B also equals the own
                // account, no deck request is sent and PvpDoubleScoreMode keeps its earlier value.
                AccountIDA = int.Parse(PvPInfo.GetField("AccountIDB").ToString());
                if (AccountIDA != SingletonMono<Managers>.I.UserInfo.AccountID)
                {
                    int IsDoubleGameA = int.Parse(PvPInfo.GetField("IsDoubleGameA").ToString());
                    SingletonMono<Managers>.I.Battle.PvpDoubleScoreMode = (IsDoubleGameA == 1) ? true : false;

                    int hero = int.Parse(PvPInfo.GetField("SelectDeckB").ToString());
                    SendOtherDeckInfo(AccountIDA, EUtil.ReqUserInfoType.RealPvpBattleInfo, hero);
                }
            }
        }
    }

    /// <summary>
    /// Serializes one ActionCommand into a "pvpaction" message. The key names and nesting must
    /// match what RecvPvpAction parses, so renaming a key here requires the same change there. Enum
    /// fields are sent as their int values.
    /// </summary>
    public void SendPvpAction(ActionCommand cmd)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        obj.AddField("pN", "pvpaction");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("attackerSlot", (int)cmd.attackerSlot); // 공격자
        data.AddField("actionType", (int)cmd.actionType); // 행동액션 타입
        data.AddField("targetEnemy", cmd.targetEnemy); // 타겟이 적 진영인지
        data.AddField("attackBuffApply", cmd.attackBuffApply); // 공격자 버프 받았는지
        data.AddField("addBuffApply", cmd.addBuffApply); // 부가효과 버프 받았는지    
        data.AddField("addBuffTargetEnemy", cmd.addBuffTargetEnemy); // 타겟이 적 진영인지
        // HP and MP are sent as floats. The receiving side parses them with InvariantCulture.
        data.AddField("syncHP", cmd.syncHP);
        data.AddField("syncMP", cmd.syncMP);

        SocketJSONObject targetSlotList = new SocketJSONObject(SocketJSONObject.Type.ARRAY); // 공격 타겟 
        data.AddField("targetSlotList", targetSlotList );
        // Each target becomes an object with three arrays: Damage, Cri and Miss. Each array copies
        // its list's full length, and nothing here checks that the three lengths agree.
        for( int i = 0; i < cmd.targetSlotList.Count; i++) 
        {
            SocketJSONObject targetSlotInfo = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

            ActionTarget target = cmd.targetSlotList[i];
            targetSlotInfo.AddField("targetSlot", (int)target.targetSlot);

            SocketJSONObject Damage = new SocketJSONObject(SocketJSONObject.Type.ARRAY); // 받은 데미지 
            targetSlotInfo.AddField("Damage",  Damage );
            for( int j = 0; j < target.Damage.Count; j++) 
            {
                Damage.Add( target.Damage[j]); 
            }                        
            
            SocketJSONObject Cri = new SocketJSONObject(SocketJSONObject.Type.ARRAY); // 크리 여부
            targetSlotInfo.AddField("Cri",  Cri );
            for( int j = 0; j < target.Cri.Count; j++) 
            {
                Cri.Add( target.Cri[j]); 
            }  
            
            SocketJSONObject Miss = new SocketJSONObject(SocketJSONObject.Type.ARRAY); // 회피 여부
            targetSlotInfo.AddField("Miss",  Miss );
            for( int j = 0; j < target.Miss.Count; j++) 
            {
                Miss.Add( target.Miss[j]); 
            }                 
           
            targetSlotList.Add(targetSlotInfo); 
        }

        SocketJSONObject addBuffTargetSlotList = new SocketJSONObject(SocketJSONObject.Type.ARRAY); // 부가효과 버프 여부
        data.AddField("addBuffTargetSlotList", addBuffTargetSlotList);
        for (int i = 0; i < cmd.addBuffTargetSlotList.Count; i++)
        {
            addBuffTargetSlotList.Add((int)cmd.addBuffTargetSlotList[i]);
        }
        // The whole action object is the single element of arg, so the server reads it as arg[0].
        arg.Add(data);

        if (CFunc.isWebLog)
        {
            Debug.Log("Send : " + obj.ToString());
        }

        // Unlike most senders in this file, no loading indicator is shown, so sending an action
        // does not block the UI.
        Emit("fromclient", obj);
    }

    /// <summary>
    /// Rebuilds an ActionCommand from "actiondata" in the same shape SendPvpAction writes and
    /// queues it on Battle. This handler never touches the loading indicator.
    /// </summary>
    public void RecvPvpAction(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvPvpAction =>" + e.data);
        }

        // Error convention shared by the handlers: the "e" field printed as "0" means success. Any
        // other value shows a Decide popup titled with the Text_38 string and the SetError
        // message. The popup callback is empty, so the handler simply stops.
        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }

        ActionCommand actionCmd = new ActionCommand();
        SocketJSONObject actiondata = e.data.GetField("actiondata");

        // The parsed int is cast straight to the enum with no range check, so an unknown number
        // becomes an enum value with no named member.
        actionCmd.attackerSlot          = (EUtil.MobSlot)int.Parse(  actiondata.GetField("attackerSlot").ToString());
        actionCmd.actionType            = (EUtil.PvpActionType)int.Parse(actiondata.GetField("actionType").ToString());
        actionCmd.targetEnemy           = bool.Parse(actiondata.GetField("targetEnemy").ToString());
        actionCmd.attackBuffApply       = bool.Parse(actiondata.GetField("attackBuffApply").ToString());
        actionCmd.addBuffApply          = bool.Parse(actiondata.GetField("addBuffApply").ToString());
        actionCmd.addBuffTargetEnemy    = bool.Parse(actiondata.GetField("addBuffTargetEnemy").ToString());
        // InvariantCulture makes "12.5" parse as 12.5 on every device locale, including locales
        // that use a comma as the decimal separator.
        actionCmd.syncHP                = float.Parse(actiondata.GetField("syncHP").ToString(), CultureInfo.InvariantCulture);
        actionCmd.syncMP                = float.Parse(actiondata.GetField("syncMP").ToString(), CultureInfo.InvariantCulture);

        SocketJSONObject targetSlotList = actiondata.GetField("targetSlotList");
        // Targets are appended in received order. Each target gets its own Damage, Cri and Miss
        // lists, filled element by element.
        for( int i = 0; i < targetSlotList.Count; i++)
        {            
            ActionTarget actionTarget   = new ActionTarget();
            actionTarget.targetSlot     = (EUtil.MobSlot)int.Parse(targetSlotList[i].GetField("targetSlot").ToString());

            SocketJSONObject Damage     = targetSlotList[i].GetField("Damage"); // 받은 데미지 
            for( int j = 0; j < Damage.Count; j++)
            {
                actionTarget.Damage.Add(float.Parse(Damage[j].ToString(), CultureInfo.InvariantCulture));
            }            
            SocketJSONObject Cri        = targetSlotList[i].GetField("Cri"); // 크리 여부
            for( int j = 0; j < Cri.Count; j++)
            {
                actionTarget.Cri.Add(bool.Parse(Cri[j].ToString()));
            }            
            SocketJSONObject Miss       = targetSlotList[i].GetField("Miss"); // 회피 여부
            for( int j = 0; j < Miss.Count; j++)
            {
                actionTarget.Miss.Add(bool.Parse(Miss[j].ToString()));
            }            
            
            actionCmd.targetSlotList.Add(actionTarget);
        }

       // Buff target slots arrive as plain ints and are cast to MobSlot, the reverse of the int
       // cast in SendPvpAction.
       SocketJSONObject addBuffTargetSlotList = actiondata.GetField("addBuffTargetSlotList");
       for(int i = 0; i < addBuffTargetSlotList.Count; i++)
       {
            actionCmd.addBuffTargetSlotList.Add( (EUtil.MobSlot)int.Parse(addBuffTargetSlotList[i].ToString()) );
       }

        // Commands are queued in arrival order. Battle decides when each one plays.
        SingletonMono<Managers>.I.Battle.AddComandTurnAction(actionCmd);
    }

    /// <summary>
    /// Sends "pvpturnsync" with an empty arg array, so no account id goes with it. The server reply
    /// is handled by RecvPvpTurnWaitLose.
    /// </summary>
    public void   SendPvpTurnWaitLose()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "pvpturnsync");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendPvpTurnSync !!!!");
        }

        Emit("fromclient", obj);        
    }

    /// <summary>
    /// On success this ends the match if the client is in the battle zone. Otherwise it only sets a
    /// flag on Stage.
    /// </summary>
    public void RecvPvpTurnWaitLose(SocketIOEvent e)
    {        
        if (e.data == null)
        {
            return;
        }

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvPvpTurnSync =>" + e.data);
        }

        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }
        
        if( SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone)
        {
            SingletonMono<Managers>.I.Battle.FinishPvp();
            // The side whose turn it currently is reports the loss. Example: if IsHeroTurnCheck is
            // true, SendEndPvp goes out with isWin false; if it is false, it goes out with isWin
            // true.
            if( SingletonMono<Managers>.I.Battle.IsHeroTurnCheck)
            {
                SingletonMono<Managers>.I.Web.SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, false);
            }
            else
            {
                SingletonMono<Managers>.I.Web.SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, true );
            }
        }
        else
        {
            // Outside the battle zone nothing is sent. Stage.PvpRealLose records the loss for
            // whatever reads it later.
            SingletonMono<Managers>.I.Stage.PvpRealLose = true;
        }       
    }

    /// <summary>
    /// Turns loading on; RecvEndPvp turns it off. Only PvpMode.Real uses "endpvp". Every other mode
    /// sends "endpvp_ai".
    /// </summary>
    public void SendEndPvp(int TargetAccountID, EUtil.PvpMode mode, bool isWin )
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        if (mode == EUtil.PvpMode.Real)
        {
            obj.AddField("pN", "endpvp");
        }
        else
        {
            obj.AddField("pN", "endpvp_ai");
        }
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        obj.AddField("arg", arg);

        // Arguments are positional: own account, target account, win as 1 or 0, and the mode as an
        // int. Keep this order.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(TargetAccountID);        
        arg.Add(isWin? 1 : 0);
        arg.Add((int)mode);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendEndPvp !!!!" + obj.ToString());
        }

        Emit("fromclient", obj);
    }

    /// <summary>
    /// Clears loading and resets CanRefreshRankingTime to 0 before the error check, so both happen
    /// even when the server reports an error.
    /// </summary>
    public void RecvEndPvp(SocketIOEvent e)
    {
        CFunc.Loading(false);
        SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime = 0;

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvEndPvp =>" + e.data);
        }

        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }
        // The camera animation is stopped and the battle and AI-select panels are hidden before
        // the result is parsed. These run even if EndInfo turns out to be absent.
        Camera.main.GetComponent<Animation>().Stop();
        if (UIBattleInfo.GetActive())
            UIBattleInfo.SetActive(false);

        if (UIBattleInfoDetail.GetActive())
            UIBattleInfoDetail.SetActive(false);

        if (UIPvpAISelect.GetActive())
            UIPvpAISelect.SetActive(false);

        // If EndInfo is missing, the panels are already closed and no result screen appears.
        SocketJSONObject EndInfo = e.data.GetField("EndInfo");
        if (EndInfo != null)
        {
            CFunc.BattleResultUIMode();

            int WinID = int.Parse(EndInfo.GetField("WinAccountID").ToString());
            // At season end the result panel opens with only the win flag and the current score
            // and rank as "before" values. No UserInfo fields are updated, and the final argument
            // is true.
            bool isSeasonEnd = (int.Parse(EndInfo.GetField("IsSeasonEnd").ToString()) == 1 ) ? true : false;
            bool isWin = ( WinID == SingletonMono<Managers>.I.UserInfo.AccountID );

            if (isSeasonEnd)
            {
                UIPvpResult.ResultInfo resultinfo = new UIPvpResult.ResultInfo();
                resultinfo.isWin = isWin;
                resultinfo.beforeDuelScore = SingletonMono<Managers>.I.UserInfo.DuelScore;
                resultinfo.beforeRank = SingletonMono<Managers>.I.UserInfo.DuelRanking;  
                UIPvpResult.SetActive(true, resultinfo, true);
            }
            else
            {
                SingletonMono<Managers>.I.UserInfo.DuelCoin = int.Parse(EndInfo.GetField("DuelCoin").ToString());
                SingletonMono<Managers>.I.UserInfo.DuelWinningStreak = int.Parse(EndInfo.GetField("WinningStreak").ToString());

                // Each "before" value is read before UserInfo is overwritten. Example: DuelScore
                // 1200 and server DuelScore 1230 give beforeDuelScore 1200 and then
                // UserInfo.DuelScore 1230. Moving an assignment above its read would make before
                // equal after.
                UIPvpResult.ResultInfo resultinfo = new UIPvpResult.ResultInfo();
                resultinfo.beforeDuelScore = SingletonMono<Managers>.I.UserInfo.DuelScore;
                SingletonMono<Managers>.I.UserInfo.DuelScore = int.Parse(EndInfo.GetField("DuelScore").ToString());
                resultinfo.beforeRank = SingletonMono<Managers>.I.UserInfo.DuelRanking;
                SingletonMono<Managers>.I.UserInfo.DuelRanking = int.Parse(EndInfo.GetField("Ranking").ToString());
                resultinfo.getDuelScore = int.Parse(EndInfo.GetField("GetDuelScore").ToString());
                resultinfo.levelsScore = int.Parse(EndInfo.GetField("BonusDuelScore").ToString());
                resultinfo.winningStreakBonus = int.Parse(EndInfo.GetField("WinningStreakBonus").ToString());
                resultinfo.getDuelcoin = int.Parse(EndInfo.GetField("GetDuelCoin").ToString());
                resultinfo.isDubleGame = int.Parse(EndInfo.GetField("IsDoubleGame").ToString()) == 1;
                resultinfo.isWin = isWin;
                // Both shared flags are copied into this result and then reset to false, so they
                // apply to exactly one result screen. isExistOtherPlayer is set in
                // RecvLeavePvpRoom when the opponent left before this screen opened.
                resultinfo.requestPvpRevenge = requestPvpRevege;
                resultinfo.isExitOtherPlayer = isExistOtherPlayer;
                requestPvpRevege = false;
                isExistOtherPlayer = false;
                
                int MyPvPCount    = int.Parse(EndInfo.GetField("MyPvPCount").ToString());
                int OtherPvPCount = int.Parse(EndInfo.GetField("OtherPvPCount").ToString());
                // Revenge is offered only when both players still have PvP count left. Example:
                // MyPvPCount 0 and OtherPvPCount 3 give false.
                resultinfo.canRevenge = MyPvPCount > 0 && OtherPvPCount > 0;

                UIPvpResult.SetActive(true, resultinfo, false);

                // Whether the match was against the AI comes from Battle.PvpMode, not from the
                // reply. CreateTime is taken as its raw string.
                bool isAI = (SingletonMono<Managers>.I.Battle.PvpMode == EUtil.PvpMode.AI)? true : false;
                string createTime = EndInfo.GetField("CreateTime").str;
                // The achievement is incremented only when the platform's local user is
                // authenticated. The local record is added either way.
                if (Social.localUser.authenticated)
                {
                    PlatformUtil.IncrementAchievement("YOUR_PVP_ACHIEVEMENT_ID");
                }   
                SingletonMono<Managers>.I.UserInfo.AddPvpRecordInfo(isWin, isAI, createTime);
            }  
        }
    }

    /// <summary>
    /// Reports that this account is leaving the PvP room. Loading is cleared in RecvLeavePvpRoom.
    /// </summary>
    public void SendLeavePvpRoom()
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "leavepvproom");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendLeavePvpRoom !!!!");
        }

        Emit("fromclient", obj);
    }

     /// <summary>
     /// Clears loading, then acts only when the AccountID that left is someone else's. When it is
     /// this account's own id, only the loading indicator changes.
     /// </summary>
     public void RecvLeavePvpRoom(SocketIOEvent e)
     {
        CFunc.Loading(false);
        
         if (CFunc.isWebLog)
         {
             Debug.Log("RecvLeavePvpRoom =>" + e.data);
         }
         
         if ( !e.data["e"].ToString().Equals("0"))
         {
             PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                         CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                         {
                                         });
             return;
         }

        int AccountID = int.Parse(e.data.GetField("AccountID").ToString());
        if (SingletonMono<Managers>.I.UserInfo.AccountID != AccountID)
        {
            // Three cases are handled. If the match has already ended, the open result panel is
            // notified, or the flag is stored for RecvEndPvp. If the player is in the village with
            // the start panel open, that panel closes and a win is reported. If the player is in
            // the battle zone outside commonGame mode, the battle finishes and a win is reported.
            // Any other state does nothing.
            if (SingletonMono<Managers>.I.Battle.EndPvp)
            {
                if (UIPvpResult.GetActive())
                {
                    UIPvpResult.GetInst().ExitOtherPlayer();
                }
                else
                {
                    // The result panel is not open yet, so the flag is read and cleared when
                    // RecvEndPvp builds the result.
                    isExistOtherPlayer = true;
                }
            }
            else if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.Village)
            {
                // The opponent left during the start screen. This client plays the win BGM and
                // reports the match as won.
                if (UIPvpStart.GetActive())
                {
                    UIPvpStart.SetActive(false);
                    isExistOtherPlayer = true;
                    SingletonMono<Managers>.I.Sound.BgmSoundPlay(CM_SOUND.BGM_WIN);
                    SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, true);
                }
            }
            else if (SingletonMono<Managers>.I.Map.CurrentMapType == EUtil.MapType.BattleZone)
            {
                // In commonGame mode an opponent leaving in the battle zone is ignored by this
                // handler.
                if (CFunc.eGameMode != EUtil.GameMode.commonGame)
                {
                    //상대방 나감 처리 
                    SingletonMono<Managers>.I.Battle.FinishPvp();
                    CFunc.BattleResultUIMode();
                    isExistOtherPlayer = true;
                    SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, true);
                }
            }
        }
     }
    /// <summary>
    /// Requests more PvP count for this account. RecvAddPvpCount applies the server's updated
    /// totals.
    /// </summary>
    public void SendAddPvpCount()
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "addpvpcount");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendAddPvpCount !!!!");
        }

        Emit("fromclient", obj);
    }
    /// <summary>
    /// Clears loading and, on success, applies the server's current currency and PvP count.
    /// </summary>
    public void RecvAddPvpCount(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvAddPvpCount =>" + e.data);
        }
                
        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }

        SocketJSONObject ChangeInfo = e.data.GetField("ChangeInfo");
        if (ChangeInfo != null)
        {
            // These are absolute values from the server, not deltas, so local totals are replaced
            // and no local arithmetic is done.
            SingletonMono<Managers>.I.UserInfo.Jalsanix = int.Parse(ChangeInfo.GetField("CurrentJalsanix").ToString()) ;
            int addJalsanix = int.Parse(ChangeInfo.GetField("SpendJalsanix").ToString());
            SingletonMono<Managers>.I.UserInfo.DuelUseCount = int.Parse(ChangeInfo.GetField("CurrentPvPCount").ToString());
            
            // This only clears IsPvPCount when the count reaches 0. Any other count leaves the
            // flag as it was.
            if (SingletonMono<Managers>.I.UserInfo.DuelUseCount == 0)
            {
                SingletonMono<Managers>.I.UserInfo.IsPvPCount = false;
            }
            
            if (UIPvpBattle.GetActive())
                UIPvpBattle.GetInst().RefreshDuelUseCount();
                    
            CFunc.GetHUDC().TopInfos.SetValueUpdate();
        }
    }

    /// <summary>
    /// Requests the ranking lists. The reply may then trigger SendPvpRecord before the ranking UI
    /// opens.
    /// </summary>
    public void SendPvpRanking()
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "pvpranking");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendPvpRanking !!!!");
        }

        Emit("fromclient", obj);
    }
    /// <summary>
    /// Rebuilds the overall and nation ranking lists. It then requests the match record once, or
    /// opens the ranking UI directly.
    /// </summary>
    public void RecvPvpRanking(SocketIOEvent e)
    {        
        CFunc.Loading(false);  

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvPvpRanking =>" + e.data);
        }
                
        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }
        UserManager.PvpRankInfo userinfo;

        SocketJSONObject RankList = e.data.GetField("RankList");
        if (RankList != null)
        {
            // Each list is cleared only when its array is present. A reply without RankList keeps
            // the old entries.
            SingletonMono<Managers>.I.UserInfo.PvpAllRankUserInfos.Clear();

            for ( int i = 0; i < RankList.Count; ++i)
            {
                userinfo = new UserManager.PvpRankInfo();                
                // A JSON null AccountID prints as "null". Such entries are skipped here, before
                // int.Parse would throw. The nation list below has no such check.
                if ( RankList[i].GetField("AccountID").ToString() == "null")
                {
                    continue;
                }

                userinfo.AccountID          = int.Parse(RankList[i].GetField("AccountID").ToString());
                userinfo.NickName           = RankList[i].GetField("NickName").str;
                userinfo.Level              = int.Parse(RankList[i].GetField("UserLevel").ToString());
                userinfo.MasterIndex        = int.Parse(RankList[i].GetField("SelectMasterIndex").ToString());
                userinfo.ReputationPoint    = int.Parse(RankList[i].GetField("ReputationPoint").ToString());
                userinfo.DuelScore          = int.Parse(RankList[i].GetField("DuelScore").ToString());   
                userinfo.Nation             = int.Parse(RankList[i].GetField("Nation").ToString());
                userinfo.IsGuild            = int.Parse(RankList[i].GetField("IsGuild").ToString()) == 1;

                // Guild mark and league fields are read only for guild members. Other entries keep
                // PvpRankInfo's default values for them.
                if (userinfo.IsGuild)
                {
                    userinfo.MarkA = int.Parse(RankList[i].GetField("MarkA").ToString());
                    userinfo.MarkB = int.Parse(RankList[i].GetField("MarkB").ToString());
                    userinfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(RankList[i].GetField("League").ToString());
                    
                }
                
                SingletonMono<Managers>.I.UserInfo.PvpAllRankUserInfos.Add( userinfo);
            }
        }
       
       
        SocketJSONObject NationRankList = e.data.GetField("NationRankList");
        if (NationRankList != null)
        {            
            // Same parsing as the overall list, written into PvpNationRankUserInfos.
            SingletonMono<Managers>.I.UserInfo.PvpNationRankUserInfos.Clear();
            for ( int i = 0; i < NationRankList.Count; ++i)
            {
                UserManager.PvpRankInfo nationUserInfo = new UserManager.PvpRankInfo();
                nationUserInfo.AccountID        = int.Parse(NationRankList[i].GetField("AccountID").ToString());
                nationUserInfo.NickName         = NationRankList[i].GetField("NickName").str;
                nationUserInfo.Level            = int.Parse(NationRankList[i].GetField("UserLevel").ToString());
                nationUserInfo.MasterIndex      = int.Parse(NationRankList[i].GetField("SelectMasterIndex").ToString());
                nationUserInfo.ReputationPoint  = int.Parse(NationRankList[i].GetField("ReputationPoint").ToString());
                nationUserInfo.DuelScore        = int.Parse(NationRankList[i].GetField("DuelScore").ToString());
                nationUserInfo.Nation           = int.Parse(NationRankList[i].GetField("Nation").ToString());
                nationUserInfo.IsGuild          = int.Parse(NationRankList[i].GetField("IsGuild").ToString()) == 1;
                
                if (nationUserInfo.IsGuild)
                {
                    nationUserInfo.MarkA = int.Parse(NationRankList[i].GetField("MarkA").ToString());
                    nationUserInfo.MarkB = int.Parse(NationRankList[i].GetField("MarkB").ToString());
                    
                    nationUserInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(NationRankList[i].GetField("League").ToString());
                }
                
                SingletonMono<Managers>.I.UserInfo.PvpNationRankUserInfos.Add( nationUserInfo);
            }
        }
        
        // On the first ranking reply the record is fetched next, and RecvPvpRecord opens the UI.
        // Later replies open the UI here. Each path opens it once.
        if( !SingletonMono<Managers>.I.UserInfo.ReceivedRecordData)
        {
            SendPvpRecord();
        }
        else
        {
            // Uses the same 3600 that RecvPvpRecord sets. RecvEndPvp resets it to 0.
            SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime = 3600;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.PvpRanking, EUtil.MainUIMode.TopMenu);
        }
    }

    /// <summary>
    /// Called from RecvPvpRanking until ReceivedRecordData is set. It turns loading on again right
    /// after the ranking reply cleared it.
    /// </summary>
    public void SendPvpRecord()
    {
        CFunc.Loading(true);  

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "pvprecord");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendPvpRecord !!!!");
        }

        Emit("fromclient", obj);
    }
    /// <summary>
    /// Fills PvpRecordInfos using the PvpRankInfo type. Null-tolerant parsing covers fields that
    /// may be absent for the opponent.
    /// </summary>
    public void RecvPvpRecord(SocketIOEvent e)
    {        
        CFunc.Loading(false);  

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvPvpRecord =>" + e.data);
        }
                
        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }

        SocketJSONObject RecordList = e.data.GetField("RecordList");
        if (RecordList != null)
        {
            SingletonMono<Managers>.I.UserInfo.PvpRecordInfos.Clear();
            for ( int i = 0; i < RecordList.Count; ++i)
            {
                UserManager.PvpRankInfo userinfo = new UserManager.PvpRankInfo();

                // DuelType 1 marks an AI match and Result 1 marks a win. Any other number reads as
                // false.
                userinfo.IsAIBattle         = int.Parse(RecordList[i].GetField("DuelType").ToString()) == 1 ? true : false;
                userinfo.IsWin              = int.Parse(RecordList[i].GetField("Result").ToString()) == 1 ? true : false;
                userinfo.Time               = RecordList[i].GetField("Createtime").str;

                userinfo.AccountID          = int.Parse(RecordList[i].GetField("TargetAccountID").ToString());
                userinfo.NickName           = RecordList[i].GetField("NickName").str;
                userinfo.Level              = int.Parse(RecordList[i].GetField("UserLevel").ToString());
                userinfo.MasterIndex        = int.Parse(RecordList[i].GetField("SelectMasterIndex").ToString());
                string reputationpoint      = RecordList[i].GetField("ReputationPoint").ToString();
                // A JSON null becomes 0 instead of throwing. Example: "null" gives 0, and "350"
                // gives 350.
                userinfo.ReputationPoint    = reputationpoint.Equals("null") ? 0 : int.Parse(reputationpoint);
                string duelScore            = RecordList[i].GetField("DuelScore").ToString();
                userinfo.DuelScore = duelScore.Equals("null") ? 0 : int.Parse(duelScore);
                userinfo.Nation             = int.Parse(RecordList[i].GetField("Nation").ToString());
                userinfo.IsGuild            = int.Parse(RecordList[i].GetField("IsGuild").ToString()) == 1;

                if (userinfo.IsGuild)
                {
                    userinfo.MarkA = int.Parse(RecordList[i].GetField("MarkA").ToString());
                    userinfo.MarkB = int.Parse(RecordList[i].GetField("MarkB").ToString());
                    
                    // A guild member with no league yet gets league 0 in the same way.
                    string beforeSeason = RecordList[i].GetField("League").ToString();
                    if (beforeSeason.Equals("null"))
                    {
                        beforeSeason = "0";
                    }
                    
                    userinfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(beforeSeason);
                }
                
                SingletonMono<Managers>.I.UserInfo.PvpRecordInfos.Add(userinfo);
            }
        }
        // The flag is set even when RecordList is missing, so later ranking replies skip the
        // record request and open the UI directly.
        SingletonMono<Managers>.I.UserInfo.ReceivedRecordData = true;
        SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime = 3600;
        
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.PvpRanking, EUtil.MainUIMode.TopMenu);
    }

    /// <summary>
    /// Reports that this account gives up. RecvPvpGiveup then sends the end-of-match result.
    /// </summary>
    public void SendPvpGiveup()
    {
        CFunc.Loading(true);

        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "pvpgiveup");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendPvpGiveup !!!!");
        }

        Emit("fromclient", obj);
    }
    /// <summary>
    /// Clears loading and finishes the battle. The result then goes out through SendEndPvp, which
    /// turns loading back on.
    /// </summary>
    public void RecvPvpGiveup(SocketIOEvent e)
    {        
        CFunc.Loading(false); 

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvPvpGiveup =>" + e.data);
        }
                
        if ( !e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup( EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"),
                                        CFunc.SetError(e.data["e"].ToString()),(bool result) => 
                                        {
                                        });            
            return;
        }

        int accountid = int.Parse(e.data.GetField("AccountID").ToString());
        // AccountID is the player who gave up, so this client wins only when it is someone else's
        // id. Example: own 1001 and AccountID 1001 give isWin false; AccountID 2002 gives isWin
        // true.
        bool isWin = ( accountid == SingletonMono<Managers>.I.UserInfo.AccountID)== false;
        SingletonMono<Managers>.I.Battle.FinishPvp();

        SendEndPvp(SingletonMono<Managers>.I.UserInfo.OtherUserInfoData.accountID, SingletonMono<Managers>.I.Battle.PvpMode, isWin );
    }

    /// <summary>
    /// Sends this account's id and then the target's id. No loading indicator is shown, and no
    /// reply handler is in this file.
    /// </summary>
    public void SendAddLikeCount( int targetAccountID)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "addlikecount");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);

        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(targetAccountID);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendAddLikeCount !!!!");
        }

        Emit("fromclient", obj);
    }
    /// <summary>
    /// Sends this account's id and then the manufacture index. It uses the same pattern, with no
    /// loading indicator.
    /// </summary>
    public void SendManufacturehero(int ManufactureIndex)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "manufacturehero");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(ManufactureIndex);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendManufacturehero !!!!");
        }

        Emit("fromclient", obj);
    }
}
