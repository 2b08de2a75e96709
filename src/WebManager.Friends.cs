/*
 * Client-side friend features work as pairs of Send methods and Recv handlers over Socket.IO. Most
 * Send methods raise the loading indicator, build an object whose "pN" names the operation and
 * whose "arg" array starts with the local AccountID, and emit it on "fromclient". The matching
 * Recv handler lowers the indicator, logs the payload when web logging is on, and parses the reply
 * into FriendInfo records kept on Managers.I.UserInfo. After that it refreshes UIFriendList if
 * that window is open, or sends a UI or stage command. Guild fields are read from a record only
 * when its IsGuild flag is 1.
 */
using UnityEngine;
using SocketIO;
using System;

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Fills GameFriends and GuildFriends for the friendship PvP screen, and opens that screen only
    /// when the reply lists at least one friend.
    /// </summary>
    public void RecvFriendShipPvpList(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvFriendShipPvpList =>" + e.data);
        }

        // The reply carries a status code in "e", and any text other than "0" counts as an error.
        // On error a popup shows the localized title and the text CFunc.SetError builds from the
        // code, and the handler returns before either list is touched.
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        // Both lists are cleared before parsing, so the reply replaces earlier contents instead of
        // appending to them. Because this happens before the emptiness check below, a reply with
        // no friends also leaves both lists empty.
        Managers.I.UserInfo.GameFriends.Clear();
        Managers.I.UserInfo.GuildFriends.Clear();

        // If FriendList is missing or has Count 0, control goes to the else branch, GuildList is
        // never read, and the PvP friend screen is not opened.
        SocketJSONObject frList = e.data.GetField("FriendList");
        if (frList != null && frList.Count > 0)
        {
            if (frList != null)
            {
                for (int i = 0; i < frList.Count; i++)
                {
                    UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                    // Numeric fields are read by turning the node into text and passing it to
                    // int.Parse. Text that is not a plain integer makes int.Parse throw, which
                    // stops the handler partway with only the earlier entries added.
                    tempFriendInfo.MasterIndex = int.Parse(frList[i].GetField("SelectMasterIndex").ToString());
                    tempFriendInfo.AccountID = int.Parse(frList[i].GetField("AccountID").ToString());
                    tempFriendInfo.Level = int.Parse(frList[i].GetField("UserLevel").ToString());
                    tempFriendInfo.NickName = frList[i].GetField("NickName").str;
                    tempFriendInfo.LastAcessTime = int.Parse(frList[i].GetField("LastConnectTime").ToString());
                    tempFriendInfo.Nation = int.Parse(frList[i].GetField("Nation").ToString());
                    tempFriendInfo.DuelScore = int.Parse(frList[i].GetField("DuelScore").ToString());
                    tempFriendInfo.ReputationPoint = int.Parse(frList[i].GetField("ReputationPoint").ToString());
                    // The flag is true only when the value is exactly 1, so 0 or any other number
                    // counts as not in a guild. In that case MarkA, MarkB and BeforeSeasonLeague
                    // keep whatever FriendInfo starts with.
                    tempFriendInfo.IsGuild = int.Parse(frList[i].GetField("IsGuild").ToString()) == 1;
                    if (tempFriendInfo.IsGuild)
                    {
                        tempFriendInfo.MarkA = int.Parse(frList[i].GetField("MarkA").ToString());
                        tempFriendInfo.MarkB = int.Parse(frList[i].GetField("MarkB").ToString());
                        // Casting an int to an enum accepts any value, so a league number with no
                        // named LeagueType member is still stored without error.
                        tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(frList[i].GetField("League").ToString());
                    }
                    Managers.I.UserInfo.GameFriends.Add(tempFriendInfo);
                }
            }

            // Guild members are read from the same reply but stored in GuildFriends, separate from
            // GameFriends.
            SocketJSONObject guildList = e.data.GetField("GuildList");
            if (guildList != null)
            {
                for (int i = 0; i < guildList.Count; i++)
                {
                    UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                    tempFriendInfo.MasterIndex = int.Parse(guildList[i].GetField("SelectMasterIndex").ToString());
                    tempFriendInfo.AccountID = int.Parse(guildList[i].GetField("AccountID").ToString());
                    tempFriendInfo.Level = int.Parse(guildList[i].GetField("UserLevel").ToString());
                    tempFriendInfo.NickName = guildList[i].GetField("NickName").str;
                    tempFriendInfo.LastAcessTime = int.Parse(guildList[i].GetField("LastConnectTime").ToString());
                    tempFriendInfo.Nation = int.Parse(guildList[i].GetField("Nation").ToString());
                    tempFriendInfo.DuelScore = int.Parse(guildList[i].GetField("DuelScore").ToString());
                    tempFriendInfo.ReputationPoint = int.Parse(guildList[i].GetField("ReputationPoint").ToString());
                    // Guild members take IsGuild, marks and league from the local user's own
                    // guild, not from the payload. Each entry in this list therefore shows the
                    // same emblem and league as the player's guild.
                    tempFriendInfo.IsGuild = Managers.I.UserInfo.IsGuild;
                    tempFriendInfo.MarkA = Managers.I.Guild.MyGuild.MarkA;
                    tempFriendInfo.MarkB = Managers.I.Guild.MyGuild.MarkB;
                    tempFriendInfo.BeforeSeasonLeague = Managers.I.Guild.MyGuild.BeforeSeasonLeague;
                    Managers.I.UserInfo.GuildFriends.Add(tempFriendInfo);
                }
            }

            // Switches the top-menu UI to the PvP friend list only after both lists have been
            // rebuilt, so the screen reads complete data.
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.PvpFriendList, EUtil.MainUIMode.TopMenu);
        }
        else
        {
            // The empty-list case shows a fixed-text popup and opens no screen.
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, "Warning", "Please add at least (1) One friend to participate in this mode.", (result) => { });
            return;
        }
    }

    /// <summary>
    /// Asks the server for the full friends view: the friend, request and recommend lists, plus the
    /// delete permission flag that RecvFriendList reads.
    /// </summary>
    public void SendFriendList()
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "friendlist");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        // The only argument is the local account, so the server decides which lists to return for
        // that account.
        args.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) { Debug.Log("SendFriendList !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Replaces GameFriends, RequestFriends and RecommendFriends with the three lists in the reply,
    /// and then opens the friend list UI on its recommend tab. GuildFriends is not touched here.
    /// </summary>
    public void RecvFriendList(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvFriendList =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        Managers.I.UserInfo.GameFriends.Clear();
        Managers.I.UserInfo.RequestFriends.Clear();
        Managers.I.UserInfo.RecommendFriends.Clear();

        // IsDelFriend is stored as a bool that is true only for the value 1. RecvDelFriend also
        // rewrites it, so the latest reply of either kind decides whether deletion is allowed.
        Managers.I.UserInfo.IsCanDeleteFriend = int.Parse(e.data.GetField("IsDelFriend").ToString()) == 1;

        // A missing list is skipped, and the list it would fill stays cleared, since all three
        // were emptied above.
        SocketJSONObject frList = e.data.GetField("FriendList");
        if (frList != null)
        {
            for (int i = 0; i < frList.Count; i++)
            {
                UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                tempFriendInfo.MasterIndex = int.Parse(frList[i].GetField("SelectMasterIndex").ToString());
                tempFriendInfo.AccountID = int.Parse(frList[i].GetField("AccountID").ToString());
                tempFriendInfo.Level = int.Parse(frList[i].GetField("UserLevel").ToString());
                tempFriendInfo.NickName = frList[i].GetField("NickName").str;
                tempFriendInfo.LastAcessTime = int.Parse(frList[i].GetField("LastConnectTime").ToString());
                // Only accepted friends carry RemainTime, which becomes the gift cooldown in
                // seconds. Request and recommend entries leave GiftRemainSecond at its default.
                tempFriendInfo.GiftRemainSecond = int.Parse(frList[i].GetField("RemainTime").ToString());
                tempFriendInfo.Nation = int.Parse(frList[i].GetField("Nation").ToString());
                tempFriendInfo.DuelScore = int.Parse(frList[i].GetField("DuelScore").ToString());
                tempFriendInfo.ReputationPoint = int.Parse(frList[i].GetField("ReputationPoint").ToString());
                tempFriendInfo.IsGuild = int.Parse(frList[i].GetField("IsGuild").ToString()) == 1;
                if (tempFriendInfo.IsGuild)
                {
                    tempFriendInfo.MarkA = int.Parse(frList[i].GetField("MarkA").ToString());
                    tempFriendInfo.MarkB = int.Parse(frList[i].GetField("MarkB").ToString());
                    tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(frList[i].GetField("League").ToString());
                }
                Managers.I.UserInfo.GameFriends.Add(tempFriendInfo);
            }
        }

        SocketJSONObject reqList = e.data.GetField("RequestList");
        if (reqList != null)
        {
            for (int i = 0; i < reqList.Count; i++)
            {
                UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                tempFriendInfo.MasterIndex = int.Parse(reqList[i].GetField("SelectMasterIndex").ToString());
                tempFriendInfo.AccountID = int.Parse(reqList[i].GetField("AccountID").ToString());
                tempFriendInfo.Level = int.Parse(reqList[i].GetField("UserLevel").ToString());
                tempFriendInfo.NickName = reqList[i].GetField("NickName").str;
                tempFriendInfo.LastAcessTime = int.Parse(reqList[i].GetField("LastConnectTime").ToString());
                tempFriendInfo.Nation = int.Parse(reqList[i].GetField("Nation").ToString());
                tempFriendInfo.DuelScore = int.Parse(reqList[i].GetField("DuelScore").ToString());
                tempFriendInfo.ReputationPoint = int.Parse(reqList[i].GetField("ReputationPoint").ToString());
                tempFriendInfo.IsGuild = int.Parse(reqList[i].GetField("IsGuild").ToString()) == 1;
                if (tempFriendInfo.IsGuild)
                {
                    tempFriendInfo.MarkA = int.Parse(reqList[i].GetField("MarkA").ToString());
                    tempFriendInfo.MarkB = int.Parse(reqList[i].GetField("MarkB").ToString());
                    tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(reqList[i].GetField("League").ToString());
                }
                Managers.I.UserInfo.RequestFriends.Add(tempFriendInfo);
            }
        }

        SocketJSONObject recList = e.data.GetField("RecommendList");
        if (recList != null)
        {
            for (int i = 0; i < recList.Count; i++)
            {
                UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                tempFriendInfo.MasterIndex = int.Parse(recList[i].GetField("SelectMasterIndex").ToString());
                tempFriendInfo.AccountID = int.Parse(recList[i].GetField("AccountID").ToString());
                tempFriendInfo.Level = int.Parse(recList[i].GetField("UserLevel").ToString());
                tempFriendInfo.NickName = recList[i].GetField("NickName").str;
                tempFriendInfo.LastAcessTime = int.Parse(recList[i].GetField("LastConnectTime").ToString());
                tempFriendInfo.Nation = int.Parse(recList[i].GetField("Nation").ToString());
                tempFriendInfo.DuelScore = int.Parse(recList[i].GetField("DuelScore").ToString());
                tempFriendInfo.ReputationPoint = int.Parse(recList[i].GetField("ReputationPoint").ToString());
                tempFriendInfo.IsGuild = int.Parse(recList[i].GetField("IsGuild").ToString()) == 1;
                if (tempFriendInfo.IsGuild)
                {
                    tempFriendInfo.MarkA = int.Parse(recList[i].GetField("MarkA").ToString());
                    tempFriendInfo.MarkB = int.Parse(recList[i].GetField("MarkB").ToString());
                    tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(recList[i].GetField("League").ToString());
                }
                Managers.I.UserInfo.RecommendFriends.Add(tempFriendInfo);
            }
        }

        // The tab is set before the UI command is sent, so the friend list window opens on the
        // recommend tab.
        CFunc.GetUICM().CurrentFriendTab = UIFriendList.FriendTab.RecommendFriend;
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.FriendList, EUtil.MainUIMode.TopMenu);
    }

    /// <summary>
    /// Requests a fresh copy of a single list. The type goes out as its integer value, and the
    /// reply echoes it back as RequestType.
    /// </summary>
    public void SendRefreshFriendList(EUtil.FrinedType type)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "refreshfriendlist");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add((int)type);

        if (CFunc.isWebLog) { Debug.Log("SendRefreshFriendList !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Rebuilds only the list named by RequestType, reading the entries from "ListInfo" in every
    /// case.
    /// </summary>
    public void RecvRefreshFriendList(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvRefreshFriendList =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        // A RequestType that matches none of the three branches below changes nothing, and the
        // handler ends with the loading indicator already closed.
        EUtil.FrinedType reqType = (EUtil.FrinedType)int.Parse(e.data.GetField("RequestType").ToString());
        if (reqType == EUtil.FrinedType.Friend)
        {
            // The target list is cleared only when ListInfo is present. A reply without it leaves
            // the previous entries in place instead of emptying the list.
            SocketJSONObject frList = e.data.GetField("ListInfo");
            if (frList != null)
            {
                Managers.I.UserInfo.GameFriends.Clear();

                for (int i = 0; i < frList.Count; i++)
                {
                    UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                    tempFriendInfo.MasterIndex = int.Parse(frList[i].GetField("SelectMasterIndex").ToString());
                    tempFriendInfo.AccountID = int.Parse(frList[i].GetField("AccountID").ToString());
                    tempFriendInfo.Level = int.Parse(frList[i].GetField("UserLevel").ToString());
                    tempFriendInfo.NickName = frList[i].GetField("NickName").str;
                    tempFriendInfo.LastAcessTime = int.Parse(frList[i].GetField("LastConnectTime").ToString());
                    // As in RecvFriendList, only friend entries read RemainTime as their gift
                    // cooldown.
                    tempFriendInfo.GiftRemainSecond = int.Parse(frList[i].GetField("RemainTime").ToString());
                    tempFriendInfo.Nation = int.Parse(frList[i].GetField("Nation").ToString());
                    tempFriendInfo.DuelScore = int.Parse(frList[i].GetField("DuelScore").ToString());
                    tempFriendInfo.ReputationPoint = int.Parse(frList[i].GetField("ReputationPoint").ToString());
                    tempFriendInfo.IsGuild = int.Parse(frList[i].GetField("IsGuild").ToString()) == 1;
                    if (tempFriendInfo.IsGuild)
                    {
                        tempFriendInfo.MarkA = int.Parse(frList[i].GetField("MarkA").ToString());
                        tempFriendInfo.MarkB = int.Parse(frList[i].GetField("MarkB").ToString());
                        tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(frList[i].GetField("League").ToString());
                    }
                    Managers.I.UserInfo.GameFriends.Add(tempFriendInfo);
                }
            }

            // Only the friend refresh ends with a move to the Village map behind a black
            // background. It runs even when ListInfo was absent and no list was rebuilt.
            Managers.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
        }
        else if (reqType == EUtil.FrinedType.Recommend)
        {
            SocketJSONObject recList = e.data.GetField("ListInfo");
            if (recList != null)
            {
                Managers.I.UserInfo.RecommendFriends.Clear();

                for (int i = 0; i < recList.Count; i++)
                {
                    UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                    tempFriendInfo.MasterIndex = int.Parse(recList[i].GetField("SelectMasterIndex").ToString());
                    tempFriendInfo.AccountID = int.Parse(recList[i].GetField("AccountID").ToString());
                    tempFriendInfo.Level = int.Parse(recList[i].GetField("UserLevel").ToString());
                    tempFriendInfo.NickName = recList[i].GetField("NickName").str;
                    tempFriendInfo.LastAcessTime = int.Parse(recList[i].GetField("LastConnectTime").ToString());
                    tempFriendInfo.Nation = int.Parse(recList[i].GetField("Nation").ToString());
                    tempFriendInfo.DuelScore = int.Parse(recList[i].GetField("DuelScore").ToString());
                    tempFriendInfo.ReputationPoint = int.Parse(recList[i].GetField("ReputationPoint").ToString());
                    tempFriendInfo.IsGuild = int.Parse(recList[i].GetField("IsGuild").ToString()) == 1;
                    if (tempFriendInfo.IsGuild)
                    {
                        tempFriendInfo.MarkA = int.Parse(recList[i].GetField("MarkA").ToString());
                        tempFriendInfo.MarkB = int.Parse(recList[i].GetField("MarkB").ToString());
                        tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(recList[i].GetField("League").ToString());
                    }
                    Managers.I.UserInfo.RecommendFriends.Add(tempFriendInfo);
                }
            }
        }
        else if (reqType == EUtil.FrinedType.Request)
        {
            SocketJSONObject reqList = e.data.GetField("ListInfo");
            if (reqList != null)
            {
                Managers.I.UserInfo.RequestFriends.Clear();

                for (int i = 0; i < reqList.Count; i++)
                {
                    UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
                    tempFriendInfo.MasterIndex = int.Parse(reqList[i].GetField("SelectMasterIndex").ToString());
                    tempFriendInfo.AccountID = int.Parse(reqList[i].GetField("AccountID").ToString());
                    tempFriendInfo.Level = int.Parse(reqList[i].GetField("UserLevel").ToString());
                    tempFriendInfo.NickName = reqList[i].GetField("NickName").str;
                    tempFriendInfo.LastAcessTime = int.Parse(reqList[i].GetField("LastConnectTime").ToString());
                    tempFriendInfo.Nation = int.Parse(reqList[i].GetField("Nation").ToString());
                    tempFriendInfo.DuelScore = int.Parse(reqList[i].GetField("DuelScore").ToString());
                    tempFriendInfo.ReputationPoint = int.Parse(reqList[i].GetField("ReputationPoint").ToString());
                    tempFriendInfo.IsGuild = int.Parse(reqList[i].GetField("IsGuild").ToString()) == 1;
                    if (tempFriendInfo.IsGuild)
                    {
                        tempFriendInfo.MarkA = int.Parse(reqList[i].GetField("MarkA").ToString());
                        tempFriendInfo.MarkB = int.Parse(reqList[i].GetField("MarkB").ToString());
                        tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(reqList[i].GetField("League").ToString());
                    }
                    Managers.I.UserInfo.RequestFriends.Add(tempFriendInfo);
                }
            }
        }
    }

    /// <summary>
    /// Looks up a user by nickname. The type argument is sent as its integer value, and the reply
    /// states which kind of search it was.
    /// </summary>
    public void SendFindFriend(string nickName, EUtil.FindUserType type)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "findfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(nickName);
        args.Add((int)type);

        if (CFunc.isWebLog) { Debug.Log("SendFindFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Shows one found user in the find window. If the reply has no FindUser object, the loading
    /// indicator closes and nothing else happens.
    /// </summary>
    public void RecvFindFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvFindFriend =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        SocketJSONObject findUser = e.data.GetField("FindUser");
        if (findUser != null)
        {
            // The search type is taken from the reply's own FindType field, not from the value
            // passed to SendFindFriend, and is then passed on to the find window.
            EUtil.FindUserType type = (EUtil.FindUserType)int.Parse(findUser.GetField("FindType").ToString());

            UserManager.FriendInfo tempFriendInfo = new UserManager.FriendInfo();
            tempFriendInfo.MasterIndex = int.Parse(findUser.GetField("SelectMasterIndex").ToString());
            tempFriendInfo.AccountID = int.Parse(findUser.GetField("AccountID").ToString());
            tempFriendInfo.Level = int.Parse(findUser.GetField("UserLevel").ToString());
            tempFriendInfo.NickName = findUser.GetField("NickName").str;
            tempFriendInfo.LastAcessTime = int.Parse(findUser.GetField("LastConnectTime").ToString());
            tempFriendInfo.Nation = int.Parse(findUser.GetField("Nation").ToString());
            tempFriendInfo.DuelScore = int.Parse(findUser.GetField("DuelScore").ToString());
            tempFriendInfo.ReputationPoint = int.Parse(findUser.GetField("ReputationPoint").ToString());
            tempFriendInfo.IsGuild = int.Parse(findUser.GetField("IsGuild").ToString()) == 1;
            if (tempFriendInfo.IsGuild)
            {
                tempFriendInfo.MarkA = int.Parse(findUser.GetField("MarkA").ToString());
                tempFriendInfo.MarkB = int.Parse(findUser.GetField("MarkB").ToString());
                tempFriendInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(findUser.GetField("League").ToString());
            }
            // The result is stored in CFunc.tempFindResultInfo before the window opens, so other
            // code can read the last found user after this handler returns.
            CFunc.tempFindResultInfo = tempFriendInfo;

            // The find window receives the same record and the search type.
            UIFriendFind.SetActive(true, tempFriendInfo, type);
        }
    }

    /// <summary>
    /// Sends a friend request. The first argument is the sender's account and the second is the
    /// account being asked.
    /// </summary>
    public void SendRequestAddFriend(int ReqAccountID)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "requestaddfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(ReqAccountID);

        if (CFunc.isWebLog) { Debug.Log("SendReqestAddFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// This handler does not check "e". It reads RequestAccountID from the reply and takes that
    /// account out of the recommend list.
    /// </summary>
    public void RecvRequestAddFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvReqestAddFriend =>" + e.data);
        }

        int RequestAccountID = int.Parse(e.data.GetField("RequestAccountID").ToString());

        // FindIndex returns -1 when no recommendation has that account, so an unknown ID leaves
        // the list and the UI alone. Only the first matching entry is removed.
        int index = Managers.I.UserInfo.RecommendFriends.FindIndex(f => f.AccountID == RequestAccountID);
        if (index >= 0)
        {
            Managers.I.UserInfo.RecommendFriends.RemoveAt(index);
            // The recommend tab is rebuilt only while the friend list window is active, because
            // GetInst is used only after GetActive returns true.
            if (UIFriendList.GetActive())
            {
                UIFriendList.GetInst().SettingRecommendTab();
            }
        }
    }

    /// <summary>
    /// Asks the server to remove a friend, given the local account and the friend's account.
    /// </summary>
    public void SendDelFriend(int DelAccountID)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "delfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(DelAccountID);

        if (CFunc.isWebLog) { Debug.Log("SendDelFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// This handler has no "e" check. It refreshes the delete permission and then drops the friend
    /// named in the reply from GameFriends.
    /// </summary>
    public void RecvDelFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvDelFriend =>" + e.data);
        }

        // The permission flag is updated even when the removed account is not in the local list.
        Managers.I.UserInfo.IsCanDeleteFriend = int.Parse(e.data.GetField("IsDelFriend").ToString()) == 1;

        int DelAccountID = int.Parse(e.data.GetField("DelAccountID").ToString());

        // Only the first GameFriends entry with a matching AccountID is removed. The game friend
        // tab is rebuilt only after a removal, and only while the window is open.
        int index = Managers.I.UserInfo.GameFriends.FindIndex(f => f.AccountID == DelAccountID);
        if (index >= 0)
        {
            Managers.I.UserInfo.GameFriends.RemoveAt(index);
            if (UIFriendList.GetActive())
            {
                UIFriendList.GetInst().SettingGameFriendTab();
            }
        }
    }

    /// <summary>
    /// Accepts a pending friend request from the given account.
    /// </summary>
    public void SendAcceptFriend(int AcceptAccountID)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "acceptfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(AcceptAccountID);
        if (CFunc.isWebLog) { Debug.Log("SendAcceptFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// On success, builds a FriendInfo from the reply, appends it to GameFriends, and removes the
    /// matching entry from RequestFriends.
    /// </summary>
    public void RecvAcceptFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvAcceptFriend =>" + e.data);
        }

        bool isMax = false;

        // A non-"0" status shows the error popup and returns, so a failed accept changes neither
        // list.
        if (!e.data["e"].ToString().Equals("0"))
        {
            isMax = true;
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        // AddFriendInfo is read as an array, and only its element 0 is used. Any further elements
        // are ignored.
        SocketJSONObject addFriend = e.data.GetField("AddFriendInfo");
        if (addFriend != null)
        {
            UserManager.FriendInfo fInfo = new UserManager.FriendInfo();

            fInfo.MasterIndex = int.Parse(addFriend[0].GetField("SelectMasterIndex").ToString());
            fInfo.AccountID = int.Parse(addFriend[0].GetField("AccountID").ToString());
            fInfo.Level = int.Parse(addFriend[0].GetField("UserLevel").ToString());
            fInfo.NickName = addFriend[0].GetField("NickName").str;
            fInfo.LastAcessTime = int.Parse(addFriend[0].GetField("LastConnectTime").ToString());
            fInfo.GiftRemainSecond = int.Parse(addFriend[0].GetField("RemainTime").ToString());
            fInfo.Nation = int.Parse(addFriend[0].GetField("Nation").ToString());
            fInfo.DuelScore = int.Parse(addFriend[0].GetField("DuelScore").ToString());
            fInfo.ReputationPoint = int.Parse(addFriend[0].GetField("ReputationPoint").ToString());
            fInfo.IsGuild = int.Parse(addFriend[0].GetField("IsGuild").ToString()) == 1;
            if (fInfo.IsGuild)
            {
                fInfo.MarkA = int.Parse(addFriend[0].GetField("MarkA").ToString());
                fInfo.MarkB = int.Parse(addFriend[0].GetField("MarkB").ToString());
                fInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(addFriend[0].GetField("League").ToString());
            }

            if (!isMax)
            {
                Managers.I.UserInfo.GameFriends.Add(fInfo);
            }

            // The pending request is matched by the AccountID parsed from the reply, not by the ID
            // given to SendAcceptFriend.
            int index = Managers.I.UserInfo.RequestFriends.FindIndex(f => f.AccountID == fInfo.AccountID);
            if (index >= 0)
            {
                Managers.I.UserInfo.RequestFriends.RemoveAt(index);
                if (UIFriendList.GetActive())
                {
                    UIFriendList.GetInst().SettingRequestTab();
                }

                // IsRequestFriend is recomputed only after a request entry is removed. With 3
                // pending and one accepted, 2 remain and it stays true; with 1 pending it becomes
                // false.
                Managers.I.UserInfo.IsRequestFriend = Managers.I.UserInfo.RequestFriends.Count > 0;
            }
        }
    }

    /// <summary>
    /// Declines a pending friend request from the given account.
    /// </summary>
    public void SendRejectFriend(int RejectAccountID)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "rejectfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(RejectAccountID);

        if (CFunc.isWebLog) { Debug.Log("SendRejectFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Has no "e" check. It removes the request named by RejectAccountID and, as in
    /// RecvAcceptFriend, recomputes IsRequestFriend from what remains.
    /// </summary>
    public void RecvRejectFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvRejectFriend =>" + e.data);
        }

        int RejectAccountID = int.Parse(e.data.GetField("RejectAccountID").ToString());

        int index = Managers.I.UserInfo.RequestFriends.FindIndex(f => f.AccountID == RejectAccountID);
        if (index >= 0)
        {
            Managers.I.UserInfo.RequestFriends.RemoveAt(index);
            // The flag is updated before the tab redraw, so a tab that reads it sees the new
            // count.
            Managers.I.UserInfo.IsRequestFriend = Managers.I.UserInfo.RequestFriends.Count > 0;
            if (UIFriendList.GetActive())
            {
                UIFriendList.GetInst().SettingRequestTab();
            }
        }
    }

    /// <summary>
    /// Sends a gift to a single friend. The server answers with that friend's new cooldown.
    /// </summary>
    public void SendGiftFriend(int GiftAccountID)
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "giftfriend");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        args.Add(GiftAccountID);
        if (CFunc.isWebLog) { Debug.Log("SendGiftFriend !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Sets the new gift cooldown on the matching friend and, if the window is open, redraws only
    /// that friend's timer instead of the whole tab.
    /// </summary>
    public void RecvGiftFriend(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvGiftFriend =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        int FriendAccountID = int.Parse(e.data.GetField("FriendAccountID").ToString());
        // The search stops at the first friend with a matching AccountID, because of the break
        // below.
        for (int i = 0; i < Managers.I.UserInfo.GameFriends.Count; i++)
        {
            UserManager.FriendInfo gFInfo = Managers.I.UserInfo.GameFriends[i];
            if (gFInfo.AccountID == FriendAccountID)
            {
                // RemainTime sits at the top level of the reply, not inside a friend record.
                gFInfo.GiftRemainSecond = int.Parse(e.data.GetField("RemainTime").ToString());
                if (UIFriendList.GetActive())
                {
                    UIFriendList.GetInst().RefreshFriendGiftTime(gFInfo);
                }
                break;
            }
        }
        // Achievement progress is reported only when the platform's local user is signed in. This
        // runs after any successful gift, even when no local friend matched the ID.
        if (UnityEngine.Social.localUser.authenticated) { PlatformUtil.ReportProgress("YOUR_ACHIEVEMENT_ID"); }
    }

    /// <summary>
    /// Sends gifts to every friend at once. Only the local account is sent, so the server chooses
    /// the recipients.
    /// </summary>
    public void SendGiftFriendAll()
    {
        CFunc.Loading(true);

        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "giftfriendall");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);
        if (CFunc.isWebLog) { Debug.Log("SendGiftFriendAll !!!!"); }
        Emit("fromclient", data);
    }

    /// <summary>
    /// Applies each cooldown listed in SendInfo to the matching friends and then rebuilds the whole
    /// game friend tab once.
    /// </summary>
    public void RecvGiftFriendAll(SocketIOEvent e)
    {
        CFunc.Loading(false);

        if (CFunc.isWebLog)
        {
            Debug.Log("RecvGiftFriendAll =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) => { });
            return;
        }

        SocketJSONObject sendInfo = e.data.GetField("SendInfo");
        if (sendInfo != null)
        {
            // Each SendInfo entry is checked against every GameFriends entry with no early exit.
            // Three entries and 20 friends make 60 comparisons, and duplicate AccountIDs in
            // GameFriends are all updated.
            for (int i = 0; i < sendInfo.Count; i++)
            {
                int FriendAccountID = int.Parse(sendInfo[i].GetField("FriendAccountID").ToString());

                for (int j = 0; j < Managers.I.UserInfo.GameFriends.Count; j++)
                {
                    UserManager.FriendInfo gFInfo = Managers.I.UserInfo.GameFriends[j];
                    if (gFInfo.AccountID == FriendAccountID)
                    {
                        gFInfo.GiftRemainSecond = int.Parse(sendInfo[i].GetField("RemainTime").ToString());
                    }
                }
            }
        }

        // The tab is rebuilt whenever the window is open, even if SendInfo was missing and no
        // cooldown changed.
        if (UIFriendList.GetActive())
        {
            UIFriendList.GetInst().SettingGameFriendTab();
        }

        // Reports the same achievement progress as the single gift, under the same sign-in
        // condition.
        if (UnityEngine.Social.localUser.authenticated) { PlatformUtil.ReportProgress("YOUR_ACHIEVEMENT_ID"); }
    }

    /// <summary>
    /// Requests the friend list tied to the Facebook login, sending only the local account. Unlike
    /// the other Send methods it does not raise the loading indicator, so nothing blocks the UI
    /// while it waits for a reply.
    /// </summary>
    public void SendFriendListFacebook()
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "friendlist_facebook");
        SocketJSONObject args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", args);

        args.Add(Managers.I.UserInfo.AccountID);

        if (CFunc.isWebLog) { Debug.Log("SendFriendListFacebook !!!!"); }
        Emit("fromclient", data);
    }
}
