/*
 * Sends client requests to the game server over the socket and handles its replies for tutorial
 * progress, piece-dungeon and dungeon resets, achievement and chapter rewards, PvP chat, deck and
 * rematch messages, product purchase and Facebook friend gifts. Each Send method builds an object
 * whose "pN" names the server handler and whose "arg" array starts with the account ID, then emits
 * it on "fromclient". Many Send methods raise CFunc.Loading(true), and the Recv handlers lower it.
 * Most Recv handlers treat any "e" code other than "0" as an error and show a popup. Successful
 * replies write into shared state (Managers.I.UserInfo, AchievementData.I, Managers.I.Stage,
 * requestPvpRevege) and then refresh whichever UI windows are open.
 */
using UnityEngine;
using System.Collections.Generic;
using SocketIO;
using System;

public partial class WebManager : MonoBehaviour
{
    // 튜토리얼 클리어를 보냄
    public void SendCleartutorial(int ClearNumber)
    {
        // The server reads "arg" by position, so the order of the Add calls below must match what
        // the "cleartutorial" handler expects: account ID first, then the cleared tutorial number.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "cleartutorial");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(ClearNumber);
        // Unlike most requests in this class, this one raises no loading indicator, and
        // RecvCleartutorial has none to lower.
        if (CFunc.isWebLog) Debug.Log("SendCleartutorial !!!!");
        Emit("fromclient", data);
    }

    // 튜토리얼 클리어를 받음
    public void RecvCleartutorial(SocketIOEvent e)
    {
        if (CFunc.isWebLog) Debug.Log("RecvCleartutorial =>" + e.data);

        // The reply body is only logged. Its arrival is what triggers the quest request for
        // PlacementEnum.TutorialFinished.
        Managers.I.TapJoyMgr.RequestTapJoyQuest(PlacementEnum.TutorialFinished);
    }

    // 튜토리얼에서 메인히어로를 강화시킴
    public void Sendtutorial_herolevelup(int MobAccountID)
    {
        // When CFunc.isTotalDebug is set, nothing is emitted and loading is never raised, so no
        // reply comes for this call.
        if (CFunc.isTotalDebug)
            return;

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "tutorial_herolevelup");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(MobAccountID);
        if (CFunc.isWebLog) Debug.Log("Sendtutorial_herolevelup =>" + Managers.I.UserInfo.AccountID + "@" + MobAccountID);
        Emit("fromclient", data);

        // Loading stays raised until RecvTutorial_herolevelup lowers it on either its error path
        // or its success path.
        CFunc.Loading(true);
    }

    // 튜토리얼에서 메인히어로를 강화시킴
    public void RecvTutorial_herolevelup(SocketIOEvent e)
    {
        // A null payload returns before any hero or tutorial state is touched.
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvTutorial_herolevelup =>" + e.data);

        // "e" is the server result code compared as text. For any value other than "0", the open
        // levelup window gets LevelupFail, the error popup appears, and the hero stays unchanged.
        if (!e.data["e"].ToString().Equals("0"))
        {
            if (UICardLevelup.GetActive())
            {
                UICardLevelup.GetInst().LevelupFail();
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Only the first element of Info is read. Its MainHero value is the key passed to GetHero,
        // and each int.Parse throws if the field is not numeric.
        SocketJSONObject info = e.data.GetField("Info");

        int AccountID = int.Parse(info[0].GetField("MainHero").ToString());
        int Level = int.Parse(info[0].GetField("Level").ToString());
        int Exp = int.Parse(info[0].GetField("Exp").ToString());

        UserManager.HeroInfo Hero = Managers.I.UserInfo.GetHero(AccountID);
        // The old level is captured before it is overwritten so that LevelupResult can show the
        // change. For example, a hero going from level 3 to 4 passes 3 while the hero now holds 4.
        int OldLevel = Hero.MobLevel;
        Hero.MobLevel = Level;
        Hero.MobExp = Exp;

        if (UICardLevelup.GetActive())
        {
            UICardLevelup.GetInst().LevelupResult(OldLevel, 0, 0);
        }
        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);

        // The tutorial advances only after a successful levelup: the target marker is hidden, then
        // CurrentTIndex is incremented before UITutorialTalk opens, so the talk shows the next
        // step (index 5 becomes 6 and step 6 is shown).
        UITutorialTarget.SetNotVisible();
        Managers.I.Tutorial.CurrentTIndex += 1;
        UITutorialTalk.SetActive(true, true, EUtil.TutorialIndex.Traning, Managers.I.Tutorial.CurrentTIndex);
    }

    // 피스던전 오후 둘러본 제거
    public void SendAddPieceDungeonCount()
    {
        // Like the other guarded sends, a CFunc.isTotalDebug build emits nothing here.
        if (CFunc.isTotalDebug)
            return;

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "addpiecedungeoncount");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) Debug.Log("SendAddPieceDungeonCount!!!!!");
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    // 피스던전 오후 둘러본 제거
    public void RecvAddpiecedungeoncount(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvAddpiecedungeoncount =>" + e.data);

        // On error the counts and Jalsanix are left untouched, and loading is lowered before
        // returning.
        if (!e.data["e"].ToString().Equals("0"))
        {
            if (UICardLevelup.GetActive())
            {
                UICardLevelup.GetInst().LevelupFail();
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Jalsanix is replaced with the server's total, not reduced on the client, so the client
        // cannot drift away from the server's balance.
        Managers.I.UserInfo.Jalsanix = int.Parse(e.data.GetField("CurrentJalsanix").ToString());
        int SpendJalsanix = int.Parse(e.data.GetField("SpendJalsanix").ToString());

        // PieceDungeonList is optional. Each entry overwrites MaxJoinCount and JoinCount of the
        // dungeon found by DungeonIndex, and dungeons that are not listed keep their previous
        // values.
        SocketJSONObject pdarr = e.data.GetField("PieceDungeonList");
        if (pdarr != null)
        {
            for (int i = 0; i < pdarr.Count; i++)
            {
                int DungeonIndex = int.Parse(pdarr[i].GetField("DungeonIndex").ToString());
                int MaxJoinCount = int.Parse(pdarr[i].GetField("MaxJoinCount").ToString());
                int JoinCount = int.Parse(pdarr[i].GetField("JoinCount").ToString());
                Managers.I.UserInfo.GetPieceDungeon(DungeonIndex).MaxJoinCount = MaxJoinCount;
                Managers.I.UserInfo.GetPieceDungeon(DungeonIndex).JoinCount = JoinCount;
            }
        }
        
        // The refreshes run after every count is stored, so the HUD, Reset and CountSet all read
        // the new values.
        CFunc.Loading(false);
        CFunc.GetHUDC().TopInfos.SetValueUpdate();

        if(UIPieceDungeon.GetActive())
        {
            UIPieceDungeon.GetInst().Reset();
        }

        if (UIPieceDungeonBattleReady.GetActive())
        {
            UIPieceDungeonBattleReady.GetInst().CountSet();
        }

        // The confirmation popup appears only on the success path, after all state is updated.
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_448"), LangData.Get("Text_830"), result => {
            //bool의미 true=ok, false=cancel
        }, string.Empty, string.Empty, string.Empty);
    }

    //퀘스트 변경
    public void RecvChangeAchievement(SocketIOEvent e)
    {
        // Handles achievement progress that the server sends. A null payload is ignored.
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RecvChangeAchievement =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            if (UICardLevelup.GetActive())
            {
                UICardLevelup.GetInst().LevelupFail();
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Reset flags are compared with "1" as text. Any category flagged here (day, week, month)
        // is re-initialised before the ChangeAchievement loop runs, so the new counts land on the
        // freshly reset category.
        SocketJSONObject InitAchievementInfo = e.data.GetField("InitAchievementInfo");
        if (InitAchievementInfo)
        {
            if (InitAchievementInfo.GetField("IsInitDaily").ToString() == "1")
            {
                AchievementData.I.Init(EUtil.AssignCategory.Day);
            }
            if (InitAchievementInfo.GetField("IsInitWeekly").ToString() == "1")
            {
                AchievementData.I.Init(EUtil.AssignCategory.Week);
            }
            if (InitAchievementInfo.GetField("IsInitMonthly").ToString() == "1")
            {
                AchievementData.I.Init(EUtil.AssignCategory.Month);
            }
        }

        SocketJSONObject ChangeAchievementarr = e.data.GetField("ChangeAchievement");
        if (ChangeAchievementarr)
        {
            for (int i = 0; i < ChangeAchievementarr.Count; i++)
            {
                int AchievementIndex = int.Parse(ChangeAchievementarr[i].GetField("AchievementIndex").ToString());
                int Count = int.Parse(ChangeAchievementarr[i].GetField("Count").ToString());
                // Only an IsReward value of exactly 1 counts as true; any other integer is false.
                bool IsReward = int.Parse(ChangeAchievementarr[i].GetField("IsReward").ToString()) == 1;

                // For a newly achieved entry, the popup opens at once only on LobbyMain or Village
                // with none of UIPvpStart, UIMaxLevelPopup or UIPopupInfo2 open, and continue then
                // skips the queueing. Otherwise the achievement is queued on Managers.I.Stage.
                if (AchievementData.I.SetAchievementInfo(AchievementIndex, Count, IsReward))
                { // true는 달성, false는 기존꺼나 업데이트만 완료됨
                    //토스트메시지를 바로 팝업 시킬수 없을경우 할일을 등록한다.
                    if (Managers.I.Map.CurrentMapType == EUtil.MapType.LobbyMain || Managers.I.Map.CurrentMapType == EUtil.MapType.Village)
                    {
                        if (!UIPvpStart.GetActive() && !UIMaxLevelPopup.GetActive() && !UIPopupInfo2.GetActive())
                        {
                            UIAssignmentPopup.SetActive(true, AchievementIndex, 1);
                            continue;
                        }
                    }

                    // The count accumulates, but only the last index is kept. For example,
                    // achievements 10 and 12 queued in one packet leave SuccessAssignmentCount 2
                    // and SuccessAssignmentIndex 12.
                    Managers.I.Stage.SuccessAssignmentCount += 1;
                    Managers.I.Stage.SuccessAssignmentIndex = AchievementIndex;
                    Managers.I.Stage.IsShowAssignmentPopup = true;
                }
            }
        }

        // The assignment list refreshes after all changes, including entries that were not newly
        // achieved.
        if (UIAssignment.GetActive())
        {
            UIAssignment.GetInst().RefreshCategory();
        }
    }

    // 챕터 보상 요청
    public void SendRewardDungeonChapter(int Chapterindex)
    {
        // Requests the reward for Chapterindex. Loading stays raised until
        // RecvRewardDungeonChapter lowers it.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "rewarddungeonchapter");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(Chapterindex);
        if (CFunc.isWebLog) Debug.Log("SendRewardDungeonChapter!!!!!");
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    // 챕터 보상 받음
    public void RecvRewardDungeonChapter(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvRewardDungeonChapter =>" + e.data);
        
        // Loading is lowered before the error check, so both the error path and the success path
        // clear it.
        CFunc.Loading(false);
        if (!e.data["e"].ToString().Equals("0"))
        {
            if (UICardLevelup.GetActive())
            {
                UICardLevelup.GetInst().LevelupFail();
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        // The chapter index comes from the reply rather than from the request, and that value is
        // what gets marked rewarded and shown.
        int ChapterIndex = int.Parse(e.data.GetField("ChapterIndex").ToString());
        Managers.I.UserInfo.SetRewardChapter(ChapterIndex);

        //보상받기 버튼 눌렀다는 가정
        if (UIDungeon.GetActive())
        {
            UIDungeon.GetInst().CompleteRewardChapter(ChapterIndex.ToString());
        }
        // The reward list is built from the same payload and shown under ChapterReward with the
        // chapter index.
        List<UserManager.RewardItem> datas = GetRewardItems(e.data);
        UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.ChapterReward, ChapterIndex, datas, -1, -1, 0);
    }

    // 업적 보상 요청
    public void SendRewardAchievement(int achievementIndex)
    {
        // Requests the reward for achievementIndex. Loading stays raised until
        // RecvRewardAchievement lowers it.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "rewardachievement");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(achievementIndex);
        if (CFunc.isWebLog) Debug.Log("SendRewardAchievement!!!!!");
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    // 업적 보상 받음
    public void RecvRewardAchievement(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvRewardAchievement =>" + e.data);

        CFunc.Loading(false);
        if (!e.data["e"].ToString().Equals("0"))
        {
            if (UICardLevelup.GetActive())
            {
                UICardLevelup.GetInst().LevelupFail();
            }
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        int achievementIndex = int.Parse(e.data.GetField("AchievementIndex").ToString());
        // The two-argument overload is used here, which marks the achievement's reward as taken
        // instead of updating its count.
        AchievementData.I.SetAchievementInfo(achievementIndex, true);

        //보상받기 버튼 눌렀다는 가정
        if (UIAssignment.GetActive())
        {
            UIAssignment.GetInst().RefreshAssignItem(achievementIndex);
        }
        // The reward list is built from the payload and shown under the Achievement type, keyed by
        // the index the server returned.
        List<UserManager.RewardItem> datas = GetRewardItems(e.data);
        UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.Achievement, achievementIndex, datas, -1, -1, 0);
    }

    // 조각던전전체 제거로 보냄
    public void SendAddallDungeonClearCount()
    {
        // Asks the server to reset all dungeon clears. It is skipped entirely in
        // CFunc.isTotalDebug builds.
        if (CFunc.isTotalDebug)
            return;

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "addalldungeonclearcount");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) Debug.Log("SendAddallDungeonClearCount!!!!!");
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    // 조각던전전체제거 받기
    public void RecvAddallDungeonClearCount(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvAddallDungeonClearCount =>" + e.data);

        // Unlike the other error paths in this class, this one does not call LevelupFail. It only
        // shows the popup and lowers loading.
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }
        //받은거 정리
        Managers.I.UserInfo.AllDungeonClearCount = int.Parse(e.data.GetField("AllDungeonClearCount").ToString());
        Managers.I.UserInfo.ClearChapterIndex = int.Parse(e.data.GetField("ClearChapterIndex").ToString());
        Managers.I.UserInfo.ClearDungeonIndex = int.Parse(e.data.GetField("ClearDungeonIndex").ToString());
        if (Managers.I.UserInfo.ClearDungeonIndex == -1)
            Managers.I.UserInfo.ClearDungeonIndex = 0;

        // The per-dungeon fields are zeroed locally for every entry in Dungeoninfos rather than
        // read from the reply, so the whole list starts over from uncleared.
        Managers.I.UserInfo.IsAllDungeonClear = 0;

        for (int i = 0; i < Managers.I.UserInfo.Dungeoninfos.Count; i++)
        {
            Managers.I.UserInfo.Dungeoninfos[i].ClearLevel = 0;
            Managers.I.UserInfo.Dungeoninfos[i].IsChapterClear = 0;
            Managers.I.UserInfo.Dungeoninfos[i].IsChapterGetReward = 0;
            Managers.I.UserInfo.Dungeoninfos[i].DungeonRotateClearIndex = 0;
            Managers.I.UserInfo.Dungeoninfos[i].DungeonRotateClearCount = 0;
        }

        CFunc.Loading(false);

        if(UIDungeon.GetActive())
        {
            // ResetDungeon runs only if the dungeon window is open and after the data reset, so it
            // redraws from the zeroed values.
            UIDungeon.GetInst().ResetDungeon();
        }
    }

    // 던전 주간 보상 요청
    public void SendRewardChapterRotation(int ChapterIndex)
    {
        // Requests the rotation reward for ChapterIndex. It is skipped in CFunc.isTotalDebug
        // builds.
        if (CFunc.isTotalDebug)
            return;

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "rewardchapterrotation");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(ChapterIndex);
        if (CFunc.isWebLog) Debug.Log("SendRewardChapterRotation!!!!!");
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    // 던전 주간 보상 받음
    public void RecvRewardChapterRotation(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        // Loading is lowered immediately after the null check, before logging or checking for
        // errors.
        CFunc.Loading(false);

        if (CFunc.isWebLog) Debug.Log("RecvRewardChapterRotation =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        // ChapterInfo is optional. When it is absent, no rotate info is stored, and the popup
        // below receives chapter index 0.
        SocketJSONObject cInfo = e.data.GetField("ChapterInfo");

        int ChapterIndex = 0;
        if (cInfo != null)
        {
            ChapterIndex = int.Parse(cInfo.GetField("ChapterIndex").ToString());
            int DungeonRotateClearIndex = int.Parse(cInfo.GetField("DungeonRotateClearIndex").ToString());
            int DungeonRotateClearCount = int.Parse(cInfo.GetField("DungeonRotateClearCount").ToString());
            // The rotation index and count replace the stored values for this chapter through
            // SetDungeonRotateInfo.
            Managers.I.UserInfo.SetDungeonRotateInfo(ChapterIndex, DungeonRotateClearIndex, DungeonRotateClearCount);
        }

        //보상받기 버튼 눌렀다는 가정
        if (UIDungeonDetail.GetActive())
            UIDungeonDetail.GetInst().RefreshRewardInfo();

        // The reward popup opens on every success path, whether or not ChapterInfo was present.
        List<UserManager.RewardItem> datas = GetRewardItems(e.data); 
        UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.DungeonRotateReward, ChapterIndex, datas, -1, -1, 0);
    }

    // pvp채팅 보냄
    public void SendPvpChatting(string msg)
    {
        // Sends the free-text chat message with the nickname. No loading indicator is raised and
        // no reply error code is checked.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "pvpchatting");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(Managers.I.UserInfo.NickName);
        ar.Add(msg);

        if (CFunc.isWebLog) Debug.Log("SendPvpChatting!!!!!");
        Emit("fromclient", data);
    }

    // pvp채팅 받음
    public void RecvPvpChatting(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvPvpChatting =>" + e.data);

        // The message is read as a raw string. It is shown only if UIPvpResult is open; otherwise
        // it is discarded.
        string Msg = e.data.GetField("Msg").str;
        if (UIPvpResult.GetActive())
        {
            UIPvpResult.GetInst().OnOtherChat(Msg);
        }
    }

    // pvp타입채팅 보냄
    public void SendPvpChatting_type(int type)
    {
        // Sends a numeric quick-chat type instead of text, with the same account ID and nickname
        // prefix as free-text chat.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "pvpchatting_type");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(Managers.I.UserInfo.NickName);
        ar.Add(type);

        if (CFunc.isWebLog) Debug.Log("SendPvpChatting_type!!!!!");
        Emit("fromclient", data);
    }

    // pvp타입채팅 받음
    public void RecvPvpChatting_type(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvPvpChatting_type =>" + e.data);

        // The type is forwarded to each PvP window that is open, so both can receive it if both
        // are active.
        int Type = int.Parse(e.data.GetField("Type").ToString());
        if (UIPvpResult.GetActive())
        {
            UIPvpResult.GetInst().OnOtherChat(Type);
        }
        if (UIPvpStart.GetActive())
        {
            UIPvpStart.GetInst().OnOtherQuickChat(Type);
        }
    }

    // PvP 덱 변경 보냄
    public void SendChangePvpDeck(int deck)
    {
        // Loading is raised before the packet is built, and RecvChangePvpDeck lowers it.
        CFunc.Loading(true);
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "changepvpdeck");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(deck);
        if (CFunc.isWebLog) Debug.Log("SendChangePvpDeck!!!!!");
        Emit("fromclient", data);
    }

    // PvP 덱 변경 받음
    public void RecvChangePvpDeck(SocketIOEvent e)
    {
        // Loading is lowered before the null check, so even an empty reply clears it. The reply
        // content is only logged, and its arrival closes the deck popup.
        CFunc.Loading(false);
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RecvChangePvpDeck =>" + e.data);

        if (UIDeckPopup.GetActive())
        {
            UIDeckPopup.SetActive(false);
        }
    }

    /////////////////////////////////////////// 재도전
    // 재도전 패킷을 보냄
    public void SendReqChallenge()
    {
        // Sends a rematch request that carries only the account ID. Loading is lowered by
        // RecvReqChallenge.
        CFunc.Loading(true);
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "reqchallenge");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) Debug.Log("SendReqChallenge!!!!!");
        Emit("fromclient", data);
    }

    // 재도전 요청후 재요청을 저 상대가 받음
    public void RecvReqChallenge(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvReqChallenge=>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            return;
        }

        // AccountID identifies the player who asked for the rematch. If the result window is open
        // it gets the request directly; otherwise requestPvpRevege is set so that the request is
        // recorded rather than lost.
        int AccountID = int.Parse(e.data.GetField("AccountID").ToString());
        if (UIPvpResult.GetActive())
        {
            UIPvpResult.GetInst().RecvRevenge(AccountID);
        }
        else
        {
            requestPvpRevege = true;
        }
    }

    // 승인해줌
    public void SendAckChallenge()
    {
        // Accepts a rematch. Loading is raised here and lowered only on RecvAckChallenge's error
        // path.
        CFunc.Loading(true);
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "ackchallenge");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) Debug.Log("SendAckChallenge!!!!!");
        Emit("fromclient", data);
    }

    // 승인됨
    public void RecvAckChallenge(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog) Debug.Log("RecvAckChallenge=>" + e.data);

        // Only a non-zero code is acted on here: loading is lowered and the error popup is shown.
        if (!e.data["e"].ToString().Equals("0"))
        {
            CFunc.Loading(false);
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.PieceDungeon, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), result => {
                //bool의미 true=ok, false=cancel
            }, string.Empty, string.Empty, string.Empty);
            return;
        }
    }

    /////////////////////////////////////////// 상품 구매
    public void SendBuyProduct(int iIndex, int IsRandomBox = 0, int IsHotDeals = 0)
    {
        // The product index is followed by the IsRandomBox and IsHotDeals flags, which default to
        // 0. Callers pass 1 to set them, and their positions must match the server's argument
        // order.
        CFunc.Loading(true);
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "buyproduct");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(iIndex);
        ar.Add(IsRandomBox);
        ar.Add(IsHotDeals);
        if (CFunc.isWebLog) Debug.Log("SendBuyProduct!!!!!");
        Emit("fromclient", data);
    }

    // 페이스북 친구 리스트 정보를 받음
    public void RecvFriendListFacebook(SocketIOEvent e)
    {
        if (CFunc.isWebLog) Debug.Log("RecvFriendListFacebook =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None,
                LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString())
                , result => {
                    //bool의미 true=ok, false=cancel
                }, string.Empty, string.Empty, string.Empty);

            return;
        }

        // Each FriendUserID is looked up through FaceBookMgr.GetIDFriend. IDs with no local friend
        // return null and are skipped, while a match gets RemainTime stored in GiftRemainSecond.
        SocketJSONObject FriendListarr = e.data.GetField("FriendList");
        if (FriendListarr != null)
        {
            for (int i = 0; i < FriendListarr.Count; i++)
            {
                string FBID = FriendListarr[i].GetField("FriendUserID").str;
                var FriendInfo = Managers.I.FaceBookMgr.GetIDFriend(FBID);
                if(FriendInfo != null)
                {
                    FriendInfo.GiftRemainSecond = int.Parse(FriendListarr[i].GetField("RemainTime").ToString());
                }
            }
        }

        CFunc.Loading(false);
    }

    //페이스북 하트 보냄.
    public void SendGiftFriendFacebook(string FriendUserID)
    {
        // Sends a gift to one Facebook friend by ID. No loading indicator is raised for this
        // request.
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "giftfriend_facebook");
        SocketJSONObject ar = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", ar);
        ar.Add(Managers.I.UserInfo.AccountID);
        ar.Add(FriendUserID);
        if (CFunc.isWebLog) Debug.Log("SendGiftFriendFacebook !!!!");
        Emit("fromclient", data);
    }

    // 페이스북 하트 보낸거 받음
    public void RecvGiftFriendFacebook(SocketIOEvent e)
    {
        if (CFunc.isWebLog) Debug.Log("RecvGiftFriendFacebook =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None,
                LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString())
                , result => {
                    //bool의미 true=ok, false=cancel
                }, string.Empty, string.Empty, string.Empty);

            return;
        }

        // The reply names the friend who received the gift, and only that friend's
        // GiftRemainSecond is updated, provided the friend is known locally.
        string FriendUserID = e.data.GetField("FriendUserID").str;
        var FriendInfo = Managers.I.FaceBookMgr.GetIDFriend(FriendUserID);
        if (FriendInfo != null)
        {
            FriendInfo.GiftRemainSecond = int.Parse(e.data.GetField("RemainTime").ToString());
        }
    }
}
