/*
 * Handles the guild-related socket traffic: the guild ranking, guild war status, guild settings,
 * and the start and end of guild attacks. Each Send method builds an object holding a packet name
 * under "pN" and a positional "arg" array that starts with the player's account ID and own guild
 * index, then emits it on "fromclient". Each Recv handler ignores null data and shows an error
 * popup when "e" is not "0"; otherwise it writes the payload into the shared guild manager state
 * and updates the UI. Both war-info handlers end in SetBattleGuildUserInfo, then report the last
 * battle state back to the server.
 */
using System;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the ranking list from the "d" array and then either opens the ranking screen or
    /// refreshes the one already shown.
    /// </summary>
    public void RecvRankGuild(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvRankGuild =>" + e.data);
        }
        // The error code is compared as text, so a numeric 0 and a string "0" both pass only if
        // ToString renders them as "0"; any other value aborts before the ranking list is cleared,
        // keeping the previous list intact.
        if (!e.data["e"].ToString().Equals("0"))
        {
            // The popup callback does nothing, so dismissing the error simply returns the player
            // to the current screen.
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
            {
                return;
            }, "", "", "");
            // Turns off the loading indicator, which would otherwise stay up because this early
            // return skips the one at the end.
            CFunc.Loading(false);
            return;
        }
        //랭킹 정보
        SingletonMono<Managers>.I.Guild.ClearRankGuild();
        // A missing "d" field leaves the ranking list empty after the clear above, and the UI step
        // below still runs with that empty list.
        if (e.data.GetField("d") != null)
        {
            // Every listed field must be present and numeric: int.Parse throws on non-numeric
            // text, which would stop the loop partway and leave the list partly filled with the
            // loading indicator still on.
            for (int i = 0; i < e.data.GetField("d").Count; ++i)
            {
                var info = new GuildManager.GuildInfo();
                info.Index = int.Parse(e.data.GetField("d")[i].GetField("Index").ToString());
                info.Name = e.data.GetField("d")[i].GetField("Name").str;
                info.MarkA = int.Parse(e.data.GetField("d")[i].GetField("MarkA").ToString());
                info.MarkB = int.Parse(e.data.GetField("d")[i].GetField("MarkB").ToString());
                info.Nation = int.Parse(e.data.GetField("d")[i].GetField("Nation").ToString());
                info.Level = int.Parse(e.data.GetField("d")[i].GetField("Level").ToString());
                info.CurrentUser = int.Parse(e.data.GetField("d")[i].GetField("CurrentUser").ToString());
                info.MaxUser = int.Parse(e.data.GetField("d")[i].GetField("MaxUser").ToString());
                // The numeric codes are cast straight to the enum without range checks, so an
                // unknown value from the server becomes an unnamed enum value rather than an
                // error.
                info.JoinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("d")[i].GetField("JoinConditionType").ToString());
                info.JoinCondition = int.Parse(e.data.GetField("d")[i].GetField("JoinCondition").ToString());
                info.League = (GuildManager.LeagueType)int.Parse(e.data.GetField("d")[i].GetField("League").ToString());
                info.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(e.data.GetField("d")[i].GetField("BeforeSeasonLeague").ToString());
                info.BeforeSeasonRank = int.Parse(e.data.GetField("d")[i].GetField("BeforeSeasonRank").ToString());
                info.BeforeSeasonScore = int.Parse(e.data.GetField("d")[i].GetField("BeforeSeasonScore").ToString());
                info.NationWarScore = int.Parse(e.data.GetField("d")[i].GetField("NationWarScore").ToString());
                info.Note = e.data.GetField("d")[i].GetField("Note").str;
                info.CreateTime = e.data.GetField("d")[i].GetField("CreateTime").str;
                info.MasterAccountID = int.Parse(e.data.GetField("d")[i].GetField("MasterAccountID").ToString());
                info.League = (GuildManager.LeagueType)int.Parse(e.data.GetField("d")[i].GetField("League").ToString());
                info.CurrentRank = int.Parse(e.data.GetField("d")[i].GetField("CurrentRank").ToString());
                info.BeforeRank = int.Parse(e.data.GetField("d")[i].GetField("BeforeRank").ToString());
                info.WarWinCount = int.Parse(e.data.GetField("d")[i].GetField("WarWinCount").ToString());
                info.WarWinScore = int.Parse(e.data.GetField("d")[i].GetField("WarWinScore").ToString());
                info.GuildPower = int.Parse(e.data.GetField("d")[i].GetField("GuildPower").ToString());
                // Entries are appended in the order the server sends them, so the list order is
                // the rank order the server chose.
                SingletonMono<Managers>.I.Guild.RankingGuilds.Add(info);
            }
        }
        // When the default ranking list is requested, the screen is opened through a UI command;
        // otherwise the already open list reloads its data and ClickCheck is reset so the list
        // accepts another click.
        if (CFunc.GetUICM().IsDefaultRankingList)
        {
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildRankingList, EUtil.MainUIMode.TopMenu);
        }
        else
        {
            UIGuildRankingList.GetInst().SetInitData();
            UIGuildRankingList.GetInst().ClickCheck = false;
        }
        CFunc.Loading(false);
    }
    
    /// <summary>
    /// Requests the war state for the player's guild; the reply arrives in RecvGauildWarInfo, which
    /// turns the loading indicator off again.
    /// </summary>
    public void SendGuildWarInfo()
    {
        SocketJSONObject json;
        json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        json.AddField("pN", "guildwarinfo");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);//arg

        json.AddField("arg", arg);
        // Argument order is positional: account ID first, then own guild index; the server reads
        // them by position, so the order must not change.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendGuildWardInfo !!!!");
        }
        Emit("fromclient", json);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Loads the opponent guild, its members and both sides' battle data, then shows the guild
    /// battle lobby or refreshes it, and reports the latest battle state back to the server.
    /// </summary>
    public void RecvGauildWarInfo(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvGauildWardInfo =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
            {
                return;
            }, "", "", "");
            CFunc.Loading(false);
            return;
        }
        //적 길드 정보
        SocketJSONObject enemyguild = e.data.GetField("enemyguild");
        // Each element replaces EnemyGuild with a fresh GuildInfo, so after the loop the manager
        // holds the last element's data; with one element, that element is the opponent.
        if (enemyguild != null)
        {
            for (int i = 0; i < enemyguild.Count; ++i)
            {
                SingletonMono<Managers>.I.Guild.EnemyGuild = new GuildManager.GuildInfo();
                // info is the same object now stored in the manager, so the assignments below fill
                // EnemyGuild directly.
                GuildManager.GuildInfo info = SingletonMono<Managers>.I.Guild.EnemyGuild;
                info.Index = int.Parse(enemyguild[i].GetField("Index").ToString());
                info.Name = enemyguild[i].GetField("Name").str;
                info.MarkA = int.Parse(enemyguild[i].GetField("MarkA").ToString());
                info.MarkB = int.Parse(enemyguild[i].GetField("MarkB").ToString());
                info.Nation = int.Parse(enemyguild[i].GetField("Nation").ToString());
                info.Level = int.Parse(enemyguild[i].GetField("Level").ToString());
                info.CurrentUser = int.Parse(enemyguild[i].GetField("CurrentUser").ToString());
                info.MaxUser = int.Parse(enemyguild[i].GetField("MaxUser").ToString());
                info.JoinConditionType = (GuildManager.JoinType)int.Parse(enemyguild[i].GetField("JoinConditionType").ToString());
                info.JoinCondition = int.Parse(enemyguild[i].GetField("JoinCondition").ToString());
                
                info.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(enemyguild[i].GetField("BeforeSeasonLeague").ToString());
                info.BeforeSeasonRank = int.Parse(enemyguild[i].GetField("BeforeSeasonRank").ToString());
                info.BeforeSeasonScore = int.Parse(enemyguild[i].GetField("BeforeSeasonScore").ToString());
                info.NationWarScore = int.Parse(enemyguild[i].GetField("NationWarScore").ToString());
                info.Note = enemyguild[i].GetField("Note").str;
                info.CreateTime = enemyguild[i].GetField("CreateTime").str;
                info.League = (GuildManager.LeagueType)int.Parse(enemyguild[i].GetField("League").ToString());
                info.CurrentRank = int.Parse(enemyguild[i].GetField("CurrentRank").ToString());
                info.BeforeRank = int.Parse(enemyguild[i].GetField("BeforeRank").ToString());
                info.WarWinCount = int.Parse(enemyguild[i].GetField("WarWinCount").ToString());
                info.WarWinScore = int.Parse(enemyguild[i].GetField("WarWinScore").ToString());
                info.GuildPower = int.Parse(enemyguild[i].GetField("GuildPower").ToString());
                info.MasterAccountID = int.Parse(enemyguild[i].GetField("MasterAccountID").ToString());
            }
        }

        //적 길드원정보
        SocketJSONObject enemyguilduser = e.data.GetField("enemyguilduser");
        // This block must run after the guild block, because members are added to whatever object
        // EnemyGuild holds at this point; if "enemyguild" was absent, they go into the previously
        // stored opponent.
        if (enemyguilduser != null)
        {
            for (int i = 0; i < enemyguilduser.Count; ++i)
            {
                var guildUserInfo = new GuildManager.GuildUserInfo();
                guildUserInfo.AccountID = int.Parse(enemyguilduser[i].GetField("AccountID").ToString());
                guildUserInfo.GuildIndex = int.Parse(enemyguilduser[i].GetField("GuildIndex").ToString());
                guildUserInfo.Nation = int.Parse(enemyguilduser[i].GetField("Nation").ToString());
                guildUserInfo.Grade = (GuildManager.GuildMyPosition)int.Parse(enemyguilduser[i].GetField("Grade").ToString());
                guildUserInfo.Level = int.Parse(enemyguilduser[i].GetField("Level").ToString());
                guildUserInfo.TotalWin = int.Parse(enemyguilduser[i].GetField("TotalWin").ToString());
                guildUserInfo.TotalLose = int.Parse(enemyguilduser[i].GetField("TotalLose").ToString());
                guildUserInfo.Contribution = int.Parse(enemyguilduser[i].GetField("Contribution").ToString());
                guildUserInfo.NickName = enemyguilduser[i].GetField("NickName").str;
                guildUserInfo.JoinTime = enemyguilduser[i].GetField("JoinTime").str;
                // IsNew is kept as the raw integer from the server, not converted to a bool like
                // the battle flags further down.
                guildUserInfo.IsNew = int.Parse(enemyguilduser[i].GetField("IsNew").ToString());
                guildUserInfo.Tier = int.Parse(enemyguilduser[i].GetField("Tier").ToString());
                guildUserInfo.PrivateScore = int.Parse(enemyguilduser[i].GetField("PrivateScore").ToString());
                SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Add(guildUserInfo);
            }
        }

        //의용병 정보 가져오기
        SetBattleGuildUserInfo(e);
        // Sorting follows SetBattleGuildUserInfo because it orders members by the BlindIndex
        // values that call has just written.
        SingletonMono<Managers>.I.Guild.EnemyGuild.SortUserInfoAtBlindIndex();
        // If the battle screen is already open, only its contents are redrawn; otherwise the stage
        // switches to the guild battle lobby on a black background.
        if (UIGuildBattle.GetActive())
        {
            UIGuildBattle.GetInst().RefreshBattleInfos();
        }
        else
        {
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.LobbyGuildBattle, "LobbyGuildBattle", EUtil.BGType.Black);
        }
        // The state index comes from the battle data just synced, so the report sent to the server
        // reflects this response.
        int state = SingletonMono<Managers>.I.Guild.GetLastBattleStateIndex();
        SingletonMono<Managers>.I.Web.SendStateGuildWar(state);
        CFunc.Loading(false);
    }
    /// <summary>
    /// Requests only the members' battle data, without the opponent guild; unlike SendGuildWarInfo
    /// it does not turn the loading indicator on.
    /// </summary>
    public void SendGuildWarUserInfo()
    {
        SocketJSONObject json;
        json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        json.AddField("pN", "guildwaruserinfo");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);//arg

        json.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendGuildWarUserInfo !!!!");
        }
        Emit("fromclient", json);
    }
    /// <summary>
    /// Refreshes battle data for the current pair of guilds. It relies on EnemyGuild and its member
    /// list from an earlier RecvGauildWarInfo, because enemy entries are matched only against
    /// members already stored.
    /// </summary>
    public void RecvGuildWarUserInfo(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvGuildWarUserInfo =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
            {
                return;
            }, "", "", "");
            CFunc.Loading(false);
            return;
        }

        // The steps from here on match RecvGauildWarInfo: sync battle data, sort by BlindIndex,
        // update or open the battle screen, then report the state.
        SetBattleGuildUserInfo(e);
        SingletonMono<Managers>.I.Guild.EnemyGuild.SortUserInfoAtBlindIndex();
        if (UIGuildBattle.GetActive())
        {
            UIGuildBattle.GetInst().RefreshBattleInfos();
        }
        else
        {
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.LobbyGuildBattle, "LobbyGuildBattle", EUtil.BGType.Black);
        }
        int state = SingletonMono<Managers>.I.Guild.GetLastBattleStateIndex();
        SingletonMono<Managers>.I.Web.SendStateGuildWar(state);
        CFunc.Loading(false);
    }
    /// <summary>
    /// Writes per-member battle data, scores, rewards and first-attack data into both guild
    /// objects. Members are matched by account ID, and every field read must be numeric or
    /// int.Parse throws.
    /// </summary>
    private void SetBattleGuildUserInfo(SocketIO.SocketIOEvent e)
    {
        //나의 길드 의용군 싱크
        SocketJSONObject mywaruserinfo = e.data.GetField("mywaruserinfo");
        // Each server entry is compared with every member of the own guild, so the cost is entries
        // times members; an entry whose AccountID matches no member is skipped without notice.
        if (mywaruserinfo != null)
        {
            for (int i = 0; i < mywaruserinfo.Count; ++i)
            {
                int accountId = int.Parse(mywaruserinfo[i].GetField("AccountID").ToString());
                for (int j = 0; j < SingletonMono<Managers>.I.Guild.MyGuild._guildUsers.Count; ++j)
                {
                    if (accountId == SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].AccountID)
                    {
                        // A flag counts as set only when the value is exactly 1, so 0, 2 or -1 all
                        // become false.
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.IsCanJoinBattle = int.Parse(mywaruserinfo[i].GetField("IsJoinWar").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.IsPlayingAttackBattle = int.Parse(mywaruserinfo[i].GetField("IsWarOfAttack").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.IsPlayingDefenseBattle = int.Parse(mywaruserinfo[i].GetField("IsWarOfDefense").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.CanAttackCount = int.Parse(mywaruserinfo[i].GetField("AttackCount").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.WinOfAttackCount = int.Parse(mywaruserinfo[i].GetField("WinOfAttack").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.LoseOfAttackCount = int.Parse(mywaruserinfo[i].GetField("LoseOfAttack").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.WinOfDefenseCount = int.Parse(mywaruserinfo[i].GetField("WinOfDefense").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.LoseOfDefenseCount = int.Parse(mywaruserinfo[i].GetField("LoseOfDefense").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.BlindIndex = int.Parse(mywaruserinfo[i].GetField("BlindIndex").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.TargetAccountID = int.Parse(mywaruserinfo[i].GetField("TargetAccountID").ToString());
                        // The server field "SelectMasterIndex" is stored under the name
                        // MasterIndex.
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.MasterIndex = int.Parse(mywaruserinfo[i].GetField("SelectMasterIndex").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.AttackResultID1 = int.Parse(mywaruserinfo[i].GetField("AttackResultID1").ToString());
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.AttackResultID2 = int.Parse(mywaruserinfo[i].GetField("AttackResultID2").ToString());
                        // Result1 and Result2 pair with AttackResultID1 and AttackResultID2: a
                        // value of 1 marks that attack as won, any other value as not won.
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.AttackResultWin1 = int.Parse(mywaruserinfo[i].GetField("Result1").ToString()) == 1 ? true : false;
                        SingletonMono<Managers>.I.Guild.MyGuild._guildUsers[j].BattleInfo.AttackResultWin2 = int.Parse(mywaruserinfo[i].GetField("Result2").ToString()) == 1 ? true : false;

                    }
                }
            }
        }
        //적 길드의 의용군 싱크
        SocketJSONObject enemywaruserinfo = e.data.GetField("enemywaruserinfo");
        // Uses the same matching as the own-guild block, but against the enemy member list that
        // RecvGauildWarInfo filled; members that were never added cannot be updated.
        if (enemywaruserinfo != null)
        {
            for (int i = 0; i < enemywaruserinfo.Count; ++i)
            {
                int accountId = int.Parse(enemywaruserinfo[i].GetField("AccountID").ToString());
                for (int j = 0; j < SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers.Count; ++j)
                {
                    if (accountId == SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].AccountID)
                    {
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.IsCanJoinBattle = int.Parse(enemywaruserinfo[i].GetField("IsJoinWar").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.IsPlayingAttackBattle = int.Parse(enemywaruserinfo[i].GetField("IsWarOfAttack").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.IsPlayingDefenseBattle = int.Parse(enemywaruserinfo[i].GetField("IsWarOfDefense").ToString()) == 1;
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.CanAttackCount = int.Parse(enemywaruserinfo[i].GetField("AttackCount").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.WinOfAttackCount = int.Parse(enemywaruserinfo[i].GetField("WinOfAttack").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.LoseOfAttackCount = int.Parse(enemywaruserinfo[i].GetField("LoseOfAttack").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.WinOfDefenseCount = int.Parse(enemywaruserinfo[i].GetField("WinOfDefense").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.LoseOfDefenseCount = int.Parse(enemywaruserinfo[i].GetField("LoseOfDefense").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.BlindIndex = int.Parse(enemywaruserinfo[i].GetField("BlindIndex").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.TargetAccountID = int.Parse(enemywaruserinfo[i].GetField("TargetAccountID").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.MasterIndex = int.Parse(enemywaruserinfo[i].GetField("SelectMasterIndex").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.AttackResultID1 = int.Parse(enemywaruserinfo[i].GetField("AttackResultID1").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.AttackResultID2 = int.Parse(enemywaruserinfo[i].GetField("AttackResultID2").ToString());
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.AttackResultWin1 = int.Parse(enemywaruserinfo[i].GetField("Result1").ToString()) == 1 ? true : false;
                        SingletonMono<Managers>.I.Guild.EnemyGuild._guildUsers[j].BattleInfo.AttackResultWin2 = int.Parse(enemywaruserinfo[i].GetField("Result2").ToString()) == 1 ? true : false;

                    }
                }
            }
        }

        //전투 스코어
        SocketJSONObject score = e.data.GetField("score");
        // Each element overwrites both scores, so with several elements the last one decides; for
        // example, entries {3,1} and {5,2} leave MyScore 5 and EnemyScore 2.
        if (score != null)
        {
            for (int i = 0; i < score.Count; ++i)
            {
                SingletonMono<Managers>.I.Guild.MyGuild.BattleScore = int.Parse(score[i].GetField("MyScore").ToString());
                SingletonMono<Managers>.I.Guild.EnemyGuild.BattleScore = int.Parse(score[i].GetField("EnemyScore").ToString());
            }
        }

        //전투 보상
        SocketJSONObject guildGold = e.data.GetField("guildgold");
        // Only the first element is read, so "guildgold" must hold at least one entry whenever it
        // is present.
        if (guildGold != null)
        {
            SingletonMono<Managers>.I.Guild.MyGuild.BattleRewardGold = int.Parse(guildGold[0].GetField("MyGuildGold").ToString());
            SingletonMono<Managers>.I.Guild.EnemyGuild.BattleRewardGold = int.Parse(guildGold[0].GetField("EnemyGuildGold").ToString());
        }

        //길드 선공 정보
        SocketJSONObject fisrtInfo = e.data.GetField("firstinfo");
        // Own and enemy first-attack values come from the same first element, with the enemy
        // values under the "Enemy" prefixed keys.
        if (fisrtInfo != null)
        {
            SingletonMono<Managers>.I.Guild.MyGuild.FirstWinOfAttacker = int.Parse(fisrtInfo[0].GetField("FirstWin").ToString());
            SingletonMono<Managers>.I.Guild.MyGuild.FirstBattleAttacker = int.Parse(fisrtInfo[0].GetField("FirstAttack").ToString());
            SingletonMono<Managers>.I.Guild.EnemyGuild.FirstWinOfAttacker = int.Parse(fisrtInfo[0].GetField("EnemyFirstWin").ToString());
            SingletonMono<Managers>.I.Guild.EnemyGuild.FirstBattleAttacker = int.Parse(fisrtInfo[0].GetField("EnemyFirstAttack").ToString());
        }

        // Turns off loading here as well, so callers that reach this point have it cleared even
        // though they call it again afterwards.
        CFunc.Loading(false);
    }

    /// <summary>
    /// Sends the guild's new marks, join rule and note. The enum is sent as its integer value, and
    /// the arguments follow in the fixed order account, guild, MarkA, MarkB, join type, join value,
    /// note.
    /// </summary>
    public void SendChangeguildinfo(int MarkA, int MarkB, GuildManager.JoinType jType, int JoinPoint, string note)
    {
        SocketJSONObject json;
        json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        json.AddField("pN", "changeguildinfo");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);//arg

        json.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);
        arg.Add(MarkA);
        arg.Add(MarkB);
        arg.Add((int)jType);
        arg.Add(JoinPoint);
        arg.Add(note);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendChangeguildinfo !!!!");
        }
        Emit("fromclient", json);
        CFunc.Loading(true);
    }
    /// <summary>
    /// On success, it tells the guild management screen to save its result only if that screen is
    /// open; if it was closed meanwhile, the success is not shown anywhere.
    /// </summary>
    public void RevChangeguildinfo(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RevChangeguildinfo =>" + e.data);
        }
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
            {
                return;
            }, "", "", "");
            CFunc.Loading(false);
            return;
        }
        if (UIGuildMgr.GetActive())
        {
            UIGuildMgr.GetInst().SaveResult();
        }
        CFunc.Loading(false);
    }
    
    /// <summary>
    /// The target account ID is placed before the target guild index, the reverse of the parameter
    /// order; the server expects exactly this positional order.
    /// </summary>
    public void SendStartAttackGuild(int TargetGuildIndex, int TargetAccountID)
    {
        SocketJSONObject json;
        json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        json.AddField("pN", "startattackguild");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);//arg

        json.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);
        arg.Add(TargetAccountID);
        arg.Add(TargetGuildIndex);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendStartAttackGuild !!!!");
        }
        Emit("fromclient", json);
        CFunc.Loading(true);
    }
    /// <summary>
    /// On success, reads the confirmed target from the first "result" entry and asks for that
    /// player's deck as guild battle info, so the fight uses the target the server returned.
    /// </summary>
    public void RecvStartAttackGuild(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvStartAttackGuild =>" + e.data);
        }
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), delegate(bool result)
            {
                return;
            }, "", "", "");
            CFunc.Loading(false);
            return;
        }
        // Throws if "result" is missing or empty, or if TargetAccountID is not numeric; the
        // loading indicator then stays on.
        int TargetAccountID = int.Parse(e.data.GetField("result")[0].GetField("TargetAccountID").ToString());
        SendOtherDeckInfo(TargetAccountID, EUtil.ReqUserInfoType.GuildBattleInfo, 0);
        CFunc.Loading(false);
    }
    /// <summary>
    /// Reports the outcome of an attack, with the target account ID before the guild index as in
    /// SendStartAttackGuild, and the result enum sent as an integer last.
    /// </summary>
    public void SendEndAttackGuild(int TargetAccountId, int TargetGuildIndex, EUtil.BattleResult result)
    {
        SocketJSONObject json;
        json = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        json.AddField("pN", "endattackguild");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);//arg

        json.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);
        arg.Add(TargetAccountId);
        arg.Add(TargetGuildIndex);
        arg.Add((int)result);

        if (CFunc.isWebLog)
        {
            Debug.Log("SendEndAttackGuild !!!!");
        }
        Emit("fromclient", json);
        CFunc.Loading(true);
    }
}
