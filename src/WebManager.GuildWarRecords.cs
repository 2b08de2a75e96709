/*
 * Handles the guild-war packets of the socket protocol. Each Send method builds an object with a
 * packet name under "pN" and a positional "arg" array. It emits that object on the "fromclient"
 * event and shows the loading indicator. The matching Rev/Recv handler parses the reply. Every
 * handler returns early on null data, before the loading indicator is touched. A nonzero "e" code
 * becomes an error popup, and otherwise the handler hides the indicator on the success path.
 * Replies write into shared state on the Managers singleton (UserInfo, Guild, Battle) and then
 * refresh whichever window is open.
 */
using UnityEngine;
using SocketIO;
using System;
#pragma warning disable 618
public partial class WebManager : MonoBehaviour
{
    public void RevGuildstate(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevGuildstate =>" + e.data);

        // A reply counts as successful only when "e" renders as exactly "0". Any other text takes
        // the error path, which leaves all local state untouched.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }
        if (e.data.GetField("d") != null)
        {
            // Only the first element of the "d" array is read. IsGuild is true only for the value
            // 1, so 0 or any other number counts as false.
            var isguild = int.Parse(e.data.GetField("d")[0].GetField("IsGuild").ToString()) == 1;
            var guildindex = int.Parse(e.data.GetField("d")[0].GetField("GuildIndex").ToString());
            // Season index, total round and current round are stored before the branch, so they
            // update whatever the guild state turns out to be.
            SingletonMono<Managers>.I.UserInfo.SeasonIndex = int.Parse(e.data.GetField("d")[0].GetField("SeasonIndex").ToString());
            SingletonMono<Managers>.I.UserInfo.TotalRound = int.Parse(e.data.GetField("d")[0].GetField("TotalRound").ToString());
            SingletonMono<Managers>.I.UserInfo.CurrentRound = int.Parse(e.data.GetField("d")[0].GetField("CurrentRound").ToString());

            // Only this branch stores IsGuild and GuildIndex and chains a follow-up guild info
            // request. An isguild reply with a zero guild index matches no branch, so only the
            // round fields change.
            if (isguild && guildindex > 0)      //길드 시즌, 길드 가입시
            {
                SingletonMono<Managers>.I.UserInfo.IsGuild = isguild;
                SingletonMono<Managers>.I.UserInfo.GuildIndex = guildindex;
                SendGetguildinfo(guildindex, 4);
            }
            else if (!isguild && guildindex > 0)        //길드 시즌밖, 길드 가입시
            {
                // The guild window opens only if it is not already showing, so a repeated reply
                // does not reopen it.
                if (UIGuild.GetActive() == false)
                    UIGuild.SetActive(true);
            }
            else if (!isguild && guildindex == 0)       //길드 시즌밖, 길드 없을시 
            {
                // This branch takes the same action as the one above. The two cases differ only in
                // whether the player has a guild index.
                if (UIGuild.GetActive() == false)
                    UIGuild.SetActive(true);
            }
        }
        CFunc.Loading(false);
    }

    public void SendRecordseasonguildwar()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "recordseasonguildwar");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // The order of these Add calls fixes each value's position in the arg array: account, own
        // guild index, then list start index.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);
        arg.Add(0);         //리스트 내려 받을 인덱스, 0 은 최신

        if (CFunc.isWebLog)
            Debug.Log("SendRecordseasonguildwar !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RevRecordseasonguildwar(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevRecordseasonguildwar =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }
        // The record list is cleared only after the error check passes. A failed request therefore
        // keeps the previous records, while a successful reply without "d" leaves the list empty.
        SingletonMono<Managers>.I.Guild.GuildRecord.Clear();
        if (e.data.GetField("d") != null)
        {
            // Each entry's numeric fields go through int.Parse, which throws on text that is not a
            // plain integer. That throw aborts the handler before Loading(false) runs. Names and
            // RecordTime are taken as raw strings through .str.
            for (int i = 0; i < e.data["d"].Count; i++)
            {
                GuildManager.GuildRecordInfo guildrecordinfo = new GuildManager.GuildRecordInfo();

                guildrecordinfo.RecordIndex = int.Parse(e.data.GetField("d")[i].GetField("RecordIndex").ToString());
                guildrecordinfo.SeasonIndex = int.Parse(e.data.GetField("d")[i].GetField("SeasonIndex").ToString());
                guildrecordinfo.Round = int.Parse(e.data.GetField("d")[i].GetField("Round").ToString());
                guildrecordinfo.GuildIndexA = int.Parse(e.data.GetField("d")[i].GetField("GuildIndexA").ToString());
                guildrecordinfo.GuildIndexB = int.Parse(e.data.GetField("d")[i].GetField("GuildIndexB").ToString());
                guildrecordinfo.GuildNameA = e.data.GetField("d")[i].GetField("GuildNameA").str;
                guildrecordinfo.GuildNameB = e.data.GetField("d")[i].GetField("GuildNameB").str;
                guildrecordinfo.MarkAA = int.Parse(e.data.GetField("d")[i].GetField("MarkAA").ToString());
                guildrecordinfo.MarkAB = int.Parse(e.data.GetField("d")[i].GetField("MarkAB").ToString());
                guildrecordinfo.MarkBA = int.Parse(e.data.GetField("d")[i].GetField("MarkBA").ToString());
                guildrecordinfo.MarkBB = int.Parse(e.data.GetField("d")[i].GetField("MarkBB").ToString());
                guildrecordinfo.ScoreA = int.Parse(e.data.GetField("d")[i].GetField("ScoreA").ToString());
                guildrecordinfo.ScoreB = int.Parse(e.data.GetField("d")[i].GetField("ScoreB").ToString());
                guildrecordinfo.UserCountA = int.Parse(e.data.GetField("d")[i].GetField("UserCountA").ToString());
                guildrecordinfo.UserCountB = int.Parse(e.data.GetField("d")[i].GetField("UserCountB").ToString());
                guildrecordinfo.WinGuildIndex = int.Parse(e.data.GetField("d")[i].GetField("WinGuildIndex").ToString());
                guildrecordinfo.RecordTime = e.data.GetField("d")[i].GetField("RecordTime").str;
                SingletonMono<Managers>.I.Guild.GuildRecord.Add(guildrecordinfo);
            }
        }
        // The record view is requested only after the list is fully rebuilt, so it sees every
        // parsed entry.
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildRecord, EUtil.MainUIMode.TopMenu);
        CFunc.Loading(false);
    }

    //마왕 길드 배틀 - 길드 배틀 경기 결과 보고
    public void SendReportGuildRound(int myWin, int EnemyWin)
    {
        // The arg array carries account and guild index, followed by the player's and the enemy's
        // win counts, in that order.
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "reportguildround");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);
        arg.Add(myWin);
        arg.Add(EnemyWin);

        if (CFunc.isWebLog)
            Debug.Log("SendReportGuildRound !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvReportGuildRound(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvReportGuildRound =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }
        // A successful report changes no local state; it only hides the loading indicator.
        CFunc.Loading(false);
    }

    //어택스테이지와 대전 승패 요청, 방어측 재전투요청
    public void SendReconnectGuildWar()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "reconnectguildwar");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);

        if (CFunc.isWebLog)
            Debug.Log("SendReconnectGuildWar !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvReconnectGuildWar(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvReconnectGuildWar =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        // reBattleInfo is replaced with a fresh object only when "info" is present. Without it,
        // the previous value stays, yet the reconnect battle below still starts if the battle
        // window is open.
        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            SingletonMono<Managers>.I.Battle.reBattleInfo = new BattleManager.ReBattleInfo();
            // RoundWin is stored as WinHero and RoundLose as WinEnemy, and only the first element
            // of "info" is read.
            SingletonMono<Managers>.I.Battle.reBattleInfo.WinHero = int.Parse(info[0].GetField("RoundWin").ToString());
            SingletonMono<Managers>.I.Battle.reBattleInfo.WinEnemy = int.Parse(info[0].GetField("RoundLose").ToString());
            SingletonMono<Managers>.I.Battle.reBattleInfo.TargetAccountID = int.Parse(info[0].GetField("TargetAccountID").ToString());
            SingletonMono<Managers>.I.Battle.reBattleInfo.RemainTime = int.Parse(info[0].GetField("RemainTime").ToString());
        }

        // StartReconnectBattle is called only while the guild battle window is active; otherwise
        // the parsed info just waits in BattleManager.
        if (UIGuildBattle.GetActive())
            UIGuildBattle.GetInst().StartReconnectBattle();

        CFunc.Loading(false);
    }
}
