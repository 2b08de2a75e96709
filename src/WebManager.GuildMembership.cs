/*
 * Builds the guild-related requests this client sends over Socket.IO and handles the server's
 * replies, plus one reply that fills the daily time-event schedule. Each Send method returns at
 * once in total-debug mode; otherwise it builds an object whose "pN" field names the server
 * procedure and whose "arg" array carries the values, emits it on the "fromclient" channel and
 * turns the loading indicator on. Each Rev or Recv handler ignores a null payload, and shows a
 * generic error popup and clears loading when field "e" is not "0". On success it parses the "d",
 * "dd" and "ddd" arrays into shared state under Managers.I (UserInfo, Guild, TimeEvent) and
 * refreshes whichever guild windows are open. Joining a free guild chains into SendGetguildinfo,
 * whose reply is routed by its "type" field against the same GetGuildInfoType values the request
 * carried.
 */
using SocketIO;
using UnityEngine;
using System.Linq;

public partial class WebManager : MonoBehaviour
{

    #region 길드
    /// <summary>
    /// Handles the reply to a join request: reads the guild index and join condition from the first
    /// element of "d", then takes the Free branch (immediate membership) or the Accept branch
    /// (application pending); any other join type only clears loading.
    /// </summary>
    public void RevJoinguild(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevJoinguild =>" + e.data);
        // The reply counts as a success only when field "e" prints as "0"; anything else shows the
        // error popup text from CFunc.SetError, clears loading and stops, so no state below is
        // touched.
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin,LangData.Get("Text_38") , CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }        

        // Without a "d" array neither branch runs and control falls through to clear loading at
        // the end.
        if (e.data.GetField("d") != null)
        {
            int result = int.Parse(e.data.GetField("d")[0].GetField("result").ToString());
            if (result == 0)
            {
                //가입 실패
            }

            // The guild index and join condition both come from element 0 of "d"; further elements
            // are ignored.
            int guildIndex = int.Parse(e.data.GetField("d")[0].GetField("guildindex").ToString());
            GuildManager.JoinType joinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("d")[0].GetField("joinconditiontype").ToString());
            // A free join is immediate: the full guild record is requested with type Join, so
            // RevGetguildinfo fills the selected-guild entry and makes it MyGuild. The membership
            // flags are set locally, and confirming the popup closes all UI and opens the guild
            // main screen.
            if (joinConditionType == GuildManager.JoinType.Free)
            {
                SendGetguildinfo(guildIndex, (int)CFunc.GetGuildInfoType.Join);
                Managers.I.UserInfo.IsGuild = true;
                Managers.I.UserInfo.GuildIndex = guildIndex;
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, "Join Guild", "Congratulations.\n You're in the guild.", (result) => {  
                    CFunc.GetUICM().AllClose();
                    CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMain, EUtil.MainUIMode.TopMenu);
                    ; }, string.Empty, string.Empty, string.Empty);
            }
            else if (joinConditionType == GuildManager.JoinType.Accept)
            {
                Managers.I.UserInfo.GuildIndex = guildIndex;
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, "Join Guild", "길드에 가입 신청되었습니다\n승인을 기다리는 동안 다른\n게임용소를 즐기십시오.", (result) => {; }, string.Empty,string.Empty,string.Empty);
                CFunc.Loading(false);
                return;
            }
        }
        CFunc.Loading(false);
    }

    /// <summary>
    /// Requests one guild's full record; itype is a GetGuildInfoType value cast to int, and
    /// RevGetguildinfo uses the matching reply type to choose which GuildInfo object to fill and
    /// which screen to open.
    /// </summary>
    public void SendGetguildinfo(int guildIndex,int itype)
    {
        if (CFunc.isTotalDebug) return;
        CFunc.Loading(true);
        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "getguildinfo");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(guildIndex);
        arg.Add(itype);


        if (CFunc.isWebLog) Debug.Log("SendGetguildinfo !!!!");
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Fills a GuildInfo object from the reply, then acts on it according to the reply's "type"
    /// field. The object is chosen first, written second, and used third.
    /// </summary>
    public void RevGetguildinfo(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevGetguildinfo =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin,LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Both stay -1 when "d" is absent, so the Join and Other lookups below then receive -1 as
        // the guild index.
        int result = -1;
        int nGuildIndex = -1;
        if (e.data.GetField("d") != null)
        {
            nGuildIndex = int.Parse(e.data.GetField("d")[0].GetField("guildindex").ToString());
            result = int.Parse(e.data.GetField("d")[0].GetField("result").ToString());
            if (result == 0)
            {
                //가입 실패
            }
        }
        // First dispatch picks the target object. Example: a free join from RevJoinguild sends
        // type Join, so the entry returned by GetSelectGuildInfo(guildindex) is filled here and
        // then assigned to MyGuild further down.
        int guildtype = int.Parse(e.data["type"].ToString());
        GuildManager.GuildInfo info = null;
        if (guildtype == (int)CFunc.GetGuildInfoType.Guildmain ||
            guildtype == (int)CFunc.GetGuildInfoType.Apply ||
            guildtype == (int)CFunc.GetGuildInfoType.Leaguerank)
        {
            // These three types overwrite the player's own guild object in place, so every holder
            // of the MyGuild reference sees the new values.
            info = Managers.I.Guild.MyGuild;
        }
        else if (guildtype == (int)CFunc.GetGuildInfoType.Join ||
            guildtype == (int)CFunc.GetGuildInfoType.Other)
        {
            // Join and Other look up a guild by the index read from "d", not from "dd".
            info = Managers.I.Guild.GetSelectGuildInfo(nGuildIndex);
        }
        else if (guildtype == (int)CFunc.GetGuildInfoType.SearchOther)
        {
            // SearchOther writes into the TempGuild scratch object, leaving MyGuild and the
            // selected-guild entries untouched.
            info = Managers.I.Guild.TempGuild;
        }
        

        // "dd" holds a single guild record at index 0, copied field by field with int.Parse, so a
        // missing field or a non-numeric value stops the handler with an exception before loading
        // is cleared.
        if (e.data.GetField("dd") != null)
        {
            info.Index = int.Parse(e.data.GetField("dd")[0].GetField("Index").ToString());
            info.Name = e.data.GetField("dd")[0].GetField("Name").str;
            info.MarkA = int.Parse(e.data.GetField("dd")[0].GetField("MarkA").ToString());
            info.MarkB = int.Parse(e.data.GetField("dd")[0].GetField("MarkB").ToString());
            info.Nation = int.Parse(e.data.GetField("dd")[0].GetField("Nation").ToString());
            info.Level = int.Parse(e.data.GetField("dd")[0].GetField("Level").ToString());
            info.CurrentUser = int.Parse(e.data.GetField("dd")[0].GetField("CurrentUser").ToString());
            info.MaxUser = int.Parse(e.data.GetField("dd")[0].GetField("MaxUser").ToString());
            info.JoinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("dd")[0].GetField("JoinConditionType").ToString());
            info.JoinCondition = int.Parse(e.data.GetField("dd")[0].GetField("JoinCondition").ToString());
            info.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonLeague").ToString());
            info.BeforeSeasonRank = int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonRank").ToString());
            info.BeforeSeasonScore = int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonScore").ToString());
            info.NationWarScore = int.Parse(e.data.GetField("dd")[0].GetField("NationWarScore").ToString());
            info.Note = e.data.GetField("dd")[0].GetField("Note").str;
            info.CreateTime = e.data.GetField("dd")[0].GetField("CreateTime").str;
            info.MasterAccountID = int.Parse(e.data.GetField("dd")[0].GetField("MasterAccountID").ToString());
            info.League = (GuildManager.LeagueType)int.Parse(e.data.GetField("dd")[0].GetField("League").ToString());
            info.CurrentRank = int.Parse(e.data.GetField("dd")[0].GetField("CurrentRank").ToString());
            info.BeforeRank = int.Parse(e.data.GetField("dd")[0].GetField("BeforeRank").ToString());
            info.WarWinCount = int.Parse(e.data.GetField("dd")[0].GetField("WarWinCount").ToString());
            info.WarLoseCount = int.Parse(e.data.GetField("dd")[0].GetField("WarLoseCount").ToString());
            info.WarWinScore = int.Parse(e.data.GetField("dd")[0].GetField("WarWinScore").ToString());
            info.GuildPower = int.Parse(e.data.GetField("dd")[0].GetField("GuildPower").ToString());
            // The member list is cleared before the refill, so it mirrors only this reply; when
            // "ddd" is missing the guild ends up with no members listed.
            info._guildUsers.Clear();
            if (e.data.GetField("ddd") != null)
            {
                for (int i = 0; i < e.data.GetField("ddd").Count; i++)
                {

                    GuildManager.GuildUserInfo userinfo = new GuildManager.GuildUserInfo();
                    userinfo.AccountID = int.Parse(e.data.GetField("ddd")[i].GetField("AccountID").ToString());
                    userinfo.GuildIndex = int.Parse(e.data.GetField("ddd")[i].GetField("GuildIndex").ToString());
                    userinfo.Nation = int.Parse(e.data.GetField("ddd")[i].GetField("Nation").ToString());
                    userinfo.Grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("ddd")[i].GetField("Grade").ToString());
                    userinfo.Level = int.Parse(e.data.GetField("ddd")[i].GetField("Level").ToString());
                    userinfo.TotalWin = int.Parse(e.data.GetField("ddd")[i].GetField("TotalWin").ToString());
                    userinfo.TotalLose = int.Parse(e.data.GetField("ddd")[i].GetField("TotalLose").ToString());
                    userinfo.Contribution = int.Parse(e.data.GetField("ddd")[i].GetField("Contribution").ToString());
                    userinfo.NickName = e.data.GetField("ddd")[i].GetField("NickName").str;
                    userinfo.JoinTime = e.data.GetField("ddd")[i].GetField("JoinTime").str;
                    userinfo.IsNew = int.Parse(e.data.GetField("ddd")[i].GetField("IsNew").ToString());
                    userinfo.Tier = int.Parse(e.data.GetField("ddd")[i].GetField("Tier").ToString());
                    userinfo.PrivateScore = int.Parse(e.data.GetField("ddd")[i].GetField("PrivateScore").ToString());
                    // The season league is not read from the reply; each member is set to League
                    // One.
                    userinfo.CurrentSeasonLeague = GuildManager.LeagueType.One;
                    info._guildUsers.Add(userinfo);

                }

            }
        }

        // Second dispatch decides what happens with the filled object; a type not listed here only
        // clears loading and requests the product list.
        if (guildtype == (int)CFunc.GetGuildInfoType.Guildmain)
        {
            // Guildmain moves the player to the Village map with a black background instead of
            // opening a window.
            Managers.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
        else if (guildtype == (int)CFunc.GetGuildInfoType.Join)
        {
            // Join makes the filled selected-guild entry the player's guild; GuildInfo is a
            // reference type, so MyGuild and that entry are now the same object. The guild info
            // window is refreshed only if it is already open.
            Managers.I.Guild.MyGuild = info;
            if (UIGuildInfo.GetActive()) UIGuildInfo.GetInst().ResetInitData(EUtil.GetGuildType.My);
        }
        else if (guildtype == (int)CFunc.GetGuildInfoType.SearchOther || guildtype == (int)CFunc.GetGuildInfoType.Other ||
            guildtype == (int)CFunc.GetGuildInfoType.Apply )
        {
            // The guild info window opens on the guild just loaded; it is shown in My mode when
            // its index equals the player's GuildIndex (for example both 12) and in Other mode
            // otherwise.
            CFunc.GetUICM().SelectGuild = info.Index;
            if (CFunc.GetUICM().SelectGuild == Managers.I.UserInfo.GuildIndex) CFunc.GetUICM().gType = EUtil.GetGuildType.My;
            else CFunc.GetUICM().gType = EUtil.GetGuildType.Other;

            CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildInfo, EUtil.MainUIMode.TopMenu);
        }
        else if (guildtype == (int)CFunc.GetGuildInfoType.Leaguerank)
        {
            // The league-rank case reassigns MyGuild, which was already the object filled above,
            // then shows the guild window.
            Managers.I.Guild.MyGuild = info;
            UIGuild.SetActive(true);
        }

        // On every successful reply, whatever the type, loading is cleared and the limited product
        // list is requested next.
        CFunc.Loading(false);
        SendLimitProductList();
    }
    /// <summary>
    /// Answers a pending join application. The arg order is own account, applicant account, the
    /// accept flag, then MyGuild.Index, so MyGuild must already be loaded.
    /// </summary>
    public void SendConfirmguilduser(int targetAccountID, int isAccept)
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "confirmguilduser");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(targetAccountID);
        arg.Add(isAccept);
        arg.Add(Managers.I.Guild.MyGuild.Index);
        if (CFunc.isWebLog) Debug.Log("SendConfirmguilduser !!!!");
        Emit("fromclient", e);
        CFunc.Loading(true);
    }

    public void RevConfirmguilduser(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevConfirmguilduser =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin,LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // The handled applicant is removed from the open application list before the result is
        // read, so the row disappears whether the applicant ended up joining or not.
        if (UIPopupDataList.GetActive()) UIPopupDataList.GetInst().DeleteAcceptUser();
        // Reads "isjoin" from element 0 of "d" with no presence check on "d".
        int nIsJoin = int.Parse(e.data.GetField("d")[0].GetField("isjoin").ToString());
        // When the applicant joined, the member record from "dd"[0] is appended to MyGuild locally
        // and CurrentUser goes up by one (for example 19 to 20) instead of fetching the whole
        // guild again.
        if (nIsJoin == 1)
        {
            GuildManager.GuildUserInfo userinfo = new GuildManager.GuildUserInfo();
            userinfo.AccountID = int.Parse(e.data.GetField("dd")[0].GetField("AccountID").ToString());
            userinfo.GuildIndex = int.Parse(e.data.GetField("dd")[0].GetField("GuildIndex").ToString());
            userinfo.Nation = int.Parse(e.data.GetField("dd")[0].GetField("Nation").ToString());
            userinfo.Grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("dd")[0].GetField("Grade").ToString());
            userinfo.Level = int.Parse(e.data.GetField("dd")[0].GetField("Level").ToString());
            userinfo.TotalWin = int.Parse(e.data.GetField("dd")[0].GetField("TotalWin").ToString());
            userinfo.TotalLose = int.Parse(e.data.GetField("dd")[0].GetField("TotalLose").ToString());
            userinfo.Contribution = int.Parse(e.data.GetField("dd")[0].GetField("Contribution").ToString());
            userinfo.NickName = e.data.GetField("dd")[0].GetField("NickName").str;
            userinfo.JoinTime = e.data.GetField("dd")[0].GetField("JoinTime").str;
            userinfo.IsNew = int.Parse(e.data.GetField("dd")[0].GetField("IsNew").ToString());
            userinfo.Tier = int.Parse(e.data.GetField("dd")[0].GetField("Tier").ToString());
            userinfo.PrivateScore = int.Parse(e.data.GetField("dd")[0].GetField("PrivateScore").ToString());
            userinfo.CurrentSeasonLeague = GuildManager.LeagueType.One;
            Managers.I.Guild.MyGuild._guildUsers.Add(userinfo);
            Managers.I.Guild.MyGuild.CurrentUser += 1;

            if (UIGuildInfo.GetActive()) UIGuildInfo.GetInst().ResetInitData(EUtil.GetGuildType.My);
        }

        // The same answered popup appears for both outcomes.
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1341"), LangData.Get("Text_JoinAnswered"), (result) => {; }, string.Empty, string.Empty, string.Empty);

        CFunc.Loading(false);
    }

    /// <summary>
    /// Asks for the applications waiting to join the player's guild; MyGuild.Index must already be
    /// set.
    /// </summary>
    public void SendWaitjoinlist()
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "waitjoinlist");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(Managers.I.Guild.MyGuild.Index);
        if (CFunc.isWebLog) Debug.Log("SendWaitjoinlist !!!!" + Managers.I.UserInfo.AccountID);
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
    public void RevWaitjoinlist(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevWaitjoinlist =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // TempUsers is cleared first, so a reply with no "dd" leaves an empty list rather than
        // stale applicants.
        Managers.I.Guild.TempUsers.Clear();
        if (e.data.GetField("dd") != null)
        {
            for (int i = 0; i < e.data.GetField("dd").Count; i++)
            {
                GuildManager.GuildUserInfo userinfo = new GuildManager.GuildUserInfo();
                userinfo.GuildIndex = int.Parse(e.data.GetField("dd")[i].GetField("GuildIndex").ToString());
                userinfo.AccountID = int.Parse(e.data.GetField("dd")[i].GetField("AccountID").ToString());
                userinfo.NickName = e.data.GetField("dd")[i].GetField("NickName").str;
                userinfo.Level = int.Parse(e.data.GetField("dd")[i].GetField("Level").ToString());
                userinfo.PrivateScore = int.Parse(e.data.GetField("dd")[i].GetField("PrivateScore").ToString());
                // Ranking is not in the reply; each applicant gets the fixed value 10, and the
                // season league is set to One.
                userinfo.Ranking = 10;
                userinfo.RequestTime = e.data.GetField("dd")[i].GetField("RequestTime").str;
                userinfo.CurrentSeasonLeague = GuildManager.LeagueType.One;
                Managers.I.Guild.TempUsers.Add(userinfo);
            }
        }

        // The new-join list popup opens even when no applicants were returned.
        UIPopupDataList.SetActive(true, UIPopupDataList.PopupType.NewJoinList, EUtil.PopType.YesNo, LangData.Get("Text_1339"), LangData.Get("Text_1340"), string.Empty, LangData.Get("Text_1129"), LangData.Get("Text_1130"));

        CFunc.Loading(false);
    }
    /// <summary>
    /// Uses the same "leaveguild" procedure as SendLeaveguild; it differs in sending the target's
    /// account ID instead of the player's own and GuildLeave.Kick as the third argument, which
    /// RevLeaveguild tells apart by the reply's "type".
    /// </summary>
    public void SendKickLeaveguild(int AccountID)
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "leaveguild");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(AccountID);
        arg.Add(Managers.I.Guild.MyGuild.Index);
        arg.Add((int)CFunc.GuildLeave.Kick);
        if (CFunc.isWebLog) Debug.Log("SendKickLeaveguild !!!!");
        Emit("fromclient", e);
        CFunc.Loading(true);
    }

    /// <summary>
    /// The player's own departure: own account, current guild index, GuildLeave.Leave.
    /// </summary>
    public void SendLeaveguild()
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "leaveguild");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(Managers.I.Guild.MyGuild.Index);
        arg.Add((int)CFunc.GuildLeave.Leave);
        if (CFunc.isWebLog) Debug.Log("SendLeaveguild !!!!");
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
    public void RevLeaveguild(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevLeaveguild =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }
        /*
        0:탈퇴
        1:킥요청
        2:만료로 쫒겨남
        */
        int nType = int.Parse(e.data.GetField("type").ToString());
        // Leaving clears the local membership (IsGuild false, GuildIndex 0); the guild main screen
        // opens only if the popup callback reports true.
        if (nType == (int)CFunc.GuildLeave.Leave)
        {
            Managers.I.UserInfo.IsGuild = false;
            Managers.I.UserInfo.GuildIndex = 0;

            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1335"), LangData.Get("Text_1336"), (result) => {
                if(result)CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildMain, EUtil.MainUIMode.TopMenu); }, string.Empty, string.Empty, string.Empty);

            //길드홈으로가겠끔
        }
        else if (nType == (int)CFunc.GuildLeave.Kick)
        {
            // A kick only refreshes the member view when the guild info window is open; MyGuild's
            // member list is not edited here. Any type other than Leave and Kick changes no state
            // and only clears loading.
            if (UIGuildInfo.GetActive())
            {
                UIGuildInfo.GetInst().ResetGuildUserInfo(0);
            }
        }
        CFunc.Loading(false);
    }
    /// <summary>
    /// Asks the server whether a guild name is already taken; the name is sent as typed.
    /// </summary>
    public void SendCheckoverlapguild(string szGuildName)
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "checkoverlapguild");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(szGuildName);
        if (CFunc.isWebLog) Debug.Log("SendCheckoverlapguild !!!!" + szGuildName);
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
    public void RevCheckoverlapguild(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevCheckoverlapguild =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // The result stays -1 when "d" is missing, and is handed to the guild list window only if
        // that window is open; otherwise it is dropped.
        int result = -1;
        if (e.data.GetField("d") != null)
        {
            result = int.Parse(e.data.GetField("d")[0].GetField("result").ToString());
        }
        if (UIGuildlist.GetActive()) UIGuildlist.GetInst().DupiicateResult(result);

        CFunc.Loading(false);
    }
    /// <summary>
    /// Creates a guild; the server expects the arguments in exactly this order: account, name, both
    /// mark values, nation, join type as int, tPoint, notice.
    /// </summary>
    public void SendCreateguild(string szName, int MarkA, int MarkB, int Nation, GuildManager.JoinType jType,int tPoint, string notice)
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "createguild");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(szName);
        arg.Add(MarkA);
        arg.Add(MarkB);
        arg.Add(Nation);
        arg.Add((int)jType);
        arg.Add(tPoint);
        arg.Add(notice);
        if (CFunc.isWebLog) Debug.Log("SendCheckoverlapguild !!!!" + szName);
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Handles guild creation: marks the player as a member of the returned guild index, copies the
    /// new guild's record and members into MyGuild, then tells the guild list window that creation
    /// finished.
    /// </summary>
    public void RevCreateguild(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RevCreateguild =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        int result = -1;
        int guildIndex = -1;
        if (e.data.GetField("d") != null)
        {
            result = int.Parse(e.data.GetField("d")[0].GetField("result").ToString());
            guildIndex = int.Parse(e.data.GetField("d")[0].GetField("guildindex").ToString());
            // Membership is set only when "d" is present; without it IsGuild and GuildIndex keep
            // their previous values.
            Managers.I.UserInfo.IsGuild = true;
            Managers.I.UserInfo.GuildIndex = guildIndex;
        }

        // The existing MyGuild object is overwritten in place rather than replaced, so every
        // reference to it sees the new guild.
        GuildManager.GuildInfo info = null;
        info = Managers.I.Guild.MyGuild;

        if (e.data.GetField("dd") != null)
        {
            info.Index = int.Parse(e.data.GetField("dd")[0].GetField("Index").ToString());
            info.Name = e.data.GetField("dd")[0].GetField("Name").str;
            info.MarkA = int.Parse(e.data.GetField("dd")[0].GetField("MarkA").ToString());
            info.MarkB = int.Parse(e.data.GetField("dd")[0].GetField("MarkB").ToString());
            info.Nation = int.Parse(e.data.GetField("dd")[0].GetField("Nation").ToString());
            info.Level = int.Parse(e.data.GetField("dd")[0].GetField("Level").ToString());
            info.CurrentUser = int.Parse(e.data.GetField("dd")[0].GetField("CurrentUser").ToString());
            info.MaxUser = int.Parse(e.data.GetField("dd")[0].GetField("MaxUser").ToString());
            info.JoinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("dd")[0].GetField("JoinConditionType").ToString());
            info.JoinCondition = int.Parse(e.data.GetField("dd")[0].GetField("JoinCondition").ToString());
            info.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonLeague").ToString());
            info.BeforeSeasonRank = int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonRank").ToString());
            info.BeforeSeasonScore = int.Parse(e.data.GetField("dd")[0].GetField("BeforeSeasonScore").ToString());
            info.NationWarScore = int.Parse(e.data.GetField("dd")[0].GetField("NationWarScore").ToString());
            info.Note = e.data.GetField("dd")[0].GetField("Note").str;
            info.CreateTime = e.data.GetField("dd")[0].GetField("CreateTime").str;
            info.MasterAccountID = int.Parse(e.data.GetField("dd")[0].GetField("MasterAccountID").ToString());
            info.League = (GuildManager.LeagueType)int.Parse(e.data.GetField("dd")[0].GetField("League").ToString());
            info.CurrentRank = int.Parse(e.data.GetField("dd")[0].GetField("CurrentRank").ToString());
            info.BeforeRank = int.Parse(e.data.GetField("dd")[0].GetField("BeforeRank").ToString());
            info.WarWinCount = int.Parse(e.data.GetField("dd")[0].GetField("WarWinCount").ToString());
            info.WarWinScore = int.Parse(e.data.GetField("dd")[0].GetField("WarWinScore").ToString());
            info.GuildPower = int.Parse(e.data.GetField("dd")[0].GetField("GuildPower").ToString());
            // As in RevGetguildinfo, the member list is emptied first and rebuilt only from "ddd".
            info._guildUsers.Clear();
            if (e.data.GetField("ddd") != null)
            {
                for (int i = 0; i < e.data.GetField("ddd").Count; i++)
                {

                    GuildManager.GuildUserInfo userinfo = new GuildManager.GuildUserInfo();
                    userinfo.AccountID = int.Parse(e.data.GetField("ddd")[i].GetField("AccountID").ToString());
                    userinfo.GuildIndex = int.Parse(e.data.GetField("ddd")[i].GetField("GuildIndex").ToString());
                    userinfo.Nation = int.Parse(e.data.GetField("ddd")[i].GetField("Nation").ToString());
                    userinfo.Grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("ddd")[i].GetField("Grade").ToString());
                    userinfo.Level = int.Parse(e.data.GetField("ddd")[i].GetField("Level").ToString());
                    userinfo.TotalWin = int.Parse(e.data.GetField("ddd")[i].GetField("TotalWin").ToString());
                    userinfo.TotalLose = int.Parse(e.data.GetField("ddd")[i].GetField("TotalLose").ToString());
                    userinfo.Contribution = int.Parse(e.data.GetField("ddd")[i].GetField("Contribution").ToString());
                    userinfo.NickName = e.data.GetField("ddd")[i].GetField("NickName").str;
                    userinfo.JoinTime = e.data.GetField("ddd")[i].GetField("JoinTime").str;
                    userinfo.IsNew = int.Parse(e.data.GetField("ddd")[i].GetField("IsNew").ToString());
                    userinfo.Tier = int.Parse(e.data.GetField("ddd")[i].GetField("Tier").ToString());
                    userinfo.PrivateScore = int.Parse(e.data.GetField("ddd")[i].GetField("PrivateScore").ToString());
                    userinfo.CurrentSeasonLeague = GuildManager.LeagueType.One;
                    info._guildUsers.Add(userinfo);

                }
            }
        }
        // The guild list window is notified only if it is open; loading is cleared in every
        // success case.
        if (UIGuildlist.GetActive()) UIGuildlist.GetInst().CreateGuildResult();
        CFunc.Loading(false);
    }
    #endregion

    #region TimeEvent
    /// <summary>
    /// Loads the daily event schedule: "dateinfo" rebuilds one DailyEventDate per event category,
    /// and "timeinfo" appends time windows to those category entries.
    /// </summary>
    public void RecvEventInfo(SocketIOEvent e)
    {
        if (e.data == null) return;
        if (CFunc.isWebLog) Debug.Log("RecvEventInfo =>" + e.data);
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => {; }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject ds = e.data.GetField("dateinfo");
        if (ds)
        {
            // The whole date table is cleared and rebuilt only when "dateinfo" is present; each
            // entry is keyed by its EventType category.
            Managers.I.TimeEvent.DailyEvents.Clear();
            for (int i = 0; i < ds.Count; i++)
            {
                TimeEventManager.DailyEventDate newEventDate = new TimeEventManager.DailyEventDate();
                newEventDate.index = (int.Parse(ds[i].GetField("Index").ToString()));
                newEventDate.eventCategory = (TimeEventManager.DailyEventCategory)(int.Parse(ds[i].GetField("EventType").ToString()));

                newEventDate.week = (int.Parse(ds[i].GetField("Weekly").ToString()));
                string startDate = ds[i].GetField("StartDate").str;
                newEventDate.SetStartDate(startDate);
                string endDate = ds[i].GetField("EndDate").str;
                newEventDate.SetEndDate(endDate);

                // Start and end dates are passed as raw strings to SetStartDate and SetEndDate,
                // which do the conversion.
                Managers.I.TimeEvent.DailyEvents.Add(newEventDate.eventCategory, newEventDate);
            }
        }

        // Each time entry is looked up by category, so its category must already exist in
        // DailyEvents from this reply's "dateinfo" or an earlier one.
        SocketJSONObject dt = e.data.GetField("timeinfo");
        if (dt)
        {
            for (int i = 0; i < dt.Count; i++)
            {
                TimeEventManager.DailyEventCategory eventCategory = (TimeEventManager.DailyEventCategory)(int.Parse(dt[i].GetField("EventType").ToString()));
                TimeEventManager.DailyEventTime newEventTime = new TimeEventManager.DailyEventTime();

                newEventTime.stateType = (TimeEventManager.DailyTimeStateType)(int.Parse(dt[i].GetField("Type").ToString()));
                string startDate = dt[i].GetField("StartTime").str;
                newEventTime.SetStartTime(startDate);
                string endDate = dt[i].GetField("EndTime").str;
                newEventTime.SetEndTime(endDate);

                // Time lists are not cleared here: fresh lists come only from the new
                // DailyEventDate objects built above, so a reply with "timeinfo" but no "dateinfo"
                // appends to the existing lists.
                Managers.I.TimeEvent.DailyEvents[eventCategory].timeDatas.Add(newEventTime);
            }
        }
        CFunc.Loading(false);
    }
    #endregion

    /// <summary>
    /// Requests a league ranking page: own account, league as int, and the rank to start from,
    /// under the procedure name "leaguerank".
    /// </summary>
    public void SendRankguild(GuildManager.LeagueType lType, int StartRank)
    {
        if (CFunc.isTotalDebug) return;

        SocketJSONObject e = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        e.AddField("pN", "leaguerank");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        e.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add((int)lType);
        arg.Add(StartRank);
        if (CFunc.isWebLog) Debug.Log("SendRankguild !!!!" + lType);
        Emit("fromclient", e);
        CFunc.Loading(true);
    }
}
