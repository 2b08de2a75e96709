/*
 * Sends and receives the socket server messages for composing, transcending and evolving heroes
 * and for listing, searching and joining guilds. Each Send method builds an object whose "pN"
 * names the request and whose "arg" array starts with the player's AccountID, passes it to Emit,
 * and turns the loading indicator on. Each Rev handler treats any "e" other than "0" as failure:
 * it shows an error popup and turns loading off. On success it writes the reply into
 * Managers.I.UserInfo or Managers.I.Guild, updates the matching screen and turns loading off. Emit
 * wraps every payload in three encrypted fields and, while disconnected, hands it to
 * ReConnectAfterEmit, which retries once per second using the shared waitingTempTime counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

using SocketIO;

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Applies a successful compose reply in a fixed order. It deletes the two consumed heroes,
    /// builds the new level-1 hero from the mob table plus rolled passives, adds it, and removes
    /// the consumed items. It then shows the hero popup if the compose screen is open, and only at
    /// the end sets gold and refreshes the top HUD.
    /// </summary>
    public void RevComposehero(SocketIOEvent e)
    {
        // With no payload the handler returns before touching any local state.
        if (e.data == null) { return; }
        if (CFunc.isWebLog) Debug.Log("RevComposehero =>" + e.data);

        // The error code is compared as text, so only an exact "0" counts as success. The popup's
        // callback is empty, so closing it does nothing. Loading has to be turned off here because
        // the matching request turned it on.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        // Both consumed heroes are removed before the new one is added, so the hero list never
        // briefly holds all three.
        int DelMobAccountID1 = int.Parse(e.data.GetField("DelMobAccountID1").ToString());
        Managers.I.UserInfo.DeleteHeros(DelMobAccountID1);
        int DelMobAccountID2 = int.Parse(e.data.GetField("DelMobAccountID2").ToString());
        Managers.I.UserInfo.DeleteHeros(DelMobAccountID2);
        // Gold is read now but assigned only at the end. The reply carries the new total, which
        // replaces the local value instead of being added to it.
        int SaveGold = int.Parse(e.data.GetField("AddHero")[0].GetField("Gold").ToString());

        UserManager.HeroInfo newAddHero = new UserManager.HeroInfo();

        // "AddHero" is an array and only its first element is read, so a reply is expected to
        // create exactly one hero.
        newAddHero.MobAccountID = int.Parse(e.data.GetField("AddHero")[0].GetField("MobAccountID").ToString());
        newAddHero.AccountID = Managers.I.UserInfo.AccountID;
        newAddHero.MobLevel = 1;
        newAddHero.MaxLevel = EtcData.MonsterBasicMAXLevel;
        newAddHero.MobExp = 0;
        newAddHero.MobIndex = int.Parse(e.data.GetField("AddHero")[0].GetField("MobIndex").ToString());
        newAddHero.IsNew = true;

        // Avoid, accuracy, rating, property, leader skill and cost come from the static mob table
        // keyed by MobIndex, not from the reply. If GetMobInfo returns null, mInfo.Value throws
        // InvalidOperationException before any hero is added.
        MobData.MobInfo? mInfo = MobData.I.GetMobInfo(newAddHero.MobIndex);

        newAddHero.Avoid = mInfo.Value.Avoid; //회피
        newAddHero.Accuracy = mInfo.Value.Accuracy; //명중
        newAddHero.Rating = mInfo.Value.Rating; //등급
        newAddHero.eProperty = mInfo.Value.eProperty; //속성
        newAddHero.LeaderSkillIndex = mInfo.Value.LeaderSkillIndex; //리더스킬 번호
        newAddHero.Cost = mInfo.Value.Cost;
        newAddHero.totalValue = 0.0f;

        newAddHero.MobLevel = (int)1;

        // Passive slots are packed from the front. First come the table's base passives with -1
        // entries skipped, then rolled passives A to D from the reply, where -1 means none.
        // Example: table {10,-1,12,-1} and reply A=30, B..D=-1 gives slots 10, 12, 30.
        int nPassiveIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            // The nPassiveIndex < 4 test caps the base passives at four slots even though the loop
            // already runs only four times.
            if (mInfo.Value.PassiveSkillIndexs[i] != -1 && nPassiveIndex < 4)
            {
                newAddHero.PassvieSkillIndexs[nPassiveIndex] = mInfo.Value.PassiveSkillIndexs[i];
                nPassiveIndex++;
            }
        }

        // Each rolled passive goes into the next free slot after the base passives, so a hero with
        // two base passives puts A in slot 2.
        int dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillA").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillB").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillC").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillD").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        // The hero must be added before the popup code below, because that code fetches it back by
        // MobAccountID through GetHero.
        Managers.I.UserInfo.AddHeros(newAddHero, false);

        // "DelItem" is optional. When it is absent no items were consumed, and otherwise every
        // entry's DelSerialNumber is removed from the inventory.
        SocketJSONObject _DelItem = e.data.GetField("DelItem");
        if (_DelItem != null)
        {
            int eCount = _DelItem.Count;

            for (int i = 0; i < eCount; i++)
            {
                int SrN = int.Parse(_DelItem[i].GetField("DelSerialNumber").ToString());
                Managers.I.UserInfo.DeleteItem(SrN);
            }
        }

        // The popup appears only while the compose screen is open. It shows the hero as stored in
        // UserInfo, not the local newAddHero.
        if (UICardCompose.GetActive() == true)
        {
            UserManager.HeroInfo tempInfo = Managers.I.UserInfo.GetHero(newAddHero.MobAccountID);
            UIPopupInfo2.SetActive(true, UICardList.SlotState.Compose, tempInfo, true);
        }

        // Gold is written after the hero and item changes so the HUD refresh right after shows the
        // final total.
        Managers.I.UserInfo.Gold = SaveGold;
        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);
    }

    /// <summary>
    /// Requests transcendence for MobAccountID0 using MobAccountID1. The server receives arg as
    /// [AccountID, MobAccountID0, MobAccountID1] and reads it by position, so the order must stay
    /// as is.
    /// </summary>
    public void SendTranscendencehero(int MobAccountID0, int MobAccountID1)
    {
        // In total-debug mode nothing is sent and the loading indicator is never turned on.
        if (CFunc.isTotalDebug) { return; }

        SocketJSONObject jobject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jobject.AddField("pN", "transcendencehero");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jobject.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(MobAccountID0);
        arg.Add(MobAccountID1);

        if (CFunc.isWebLog) Debug.Log("SendTranscendencehero =>" + Managers.I.UserInfo.AccountID + "@" + MobAccountID0 + "@" + MobAccountID1);
        // Emit either sends at once or queues a reconnect-and-retry, so the caller cannot tell
        // which happened.
        Emit("fromclient", jobject); // Send

        // Loading stays on until RevTranscendencehero, or its error branch, turns it off.
        CFunc.Loading(true);
    }

    /// <summary>
    /// Applies a successful transcendence. It sets the new MaxLevel of the hero named in "Info"[0],
    /// replaces gold, removes consumed items and, if the transcendence screen is open, asks it to
    /// show the result for that hero.
    /// </summary>
    public void RevTranscendencehero(SocketIOEvent e)
    {
        if (e.data == null) { return; }
        if (CFunc.isWebLog) Debug.Log("RevTranscendencehero =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        // Only the first element of the "Info" array is read. It carries the hero ID, the new cap
        // and the gold total.
        int MobAccountID = int.Parse(e.data.GetField("Info")[0].GetField("MobAccountID").ToString());
        int MaxLevel = int.Parse(e.data.GetField("Info")[0].GetField("MaxLevel").ToString());

        // The new MaxLevel is assigned to the HeroInfo that GetHero returns for this ID.
        UserManager.HeroInfo tempInfo = Managers.I.UserInfo.GetHero(MobAccountID);
        tempInfo.MaxLevel = MaxLevel;

        int SaveGold = int.Parse(e.data.GetField("Info")[0].GetField("Gold").ToString());
        Managers.I.UserInfo.Gold = SaveGold;

        SocketJSONObject _DelItem = e.data.GetField("DelItem");
        if (_DelItem != null)
        {
            int eCount = _DelItem.Count;
            for (int i = 0; i < eCount; i++)
            {
                int SrN = int.Parse(_DelItem[i].GetField("DelSerialNumber").ToString());
                Managers.I.UserInfo.DeleteItem(SrN);
            }
        }

        // When the transcendence screen is closed, local data is still updated and only the result
        // display is skipped.
        if (UICardTranscendence.GetActive() == true)
        {
            UICardTranscendence.GetInst().TranscendenceResult(MobAccountID);
        }
        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);
    }

    /// <summary>
    /// Requests evolution of one hero, sending arg as [AccountID, MobAccountID]. The reply is
    /// handled by RevEvolution.
    /// </summary>
    public void SendEvolution(int MobAccountID)
    {
        if (CFunc.isTotalDebug) { return; }

        SocketJSONObject jobject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jobject.AddField("pN", "evolutionhero");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jobject.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(MobAccountID);

        if (CFunc.isWebLog) Debug.Log("SendEvolution =>" + Managers.I.UserInfo.AccountID + "@" + MobAccountID);
        Emit("fromclient", jobject); // Send

        CFunc.Loading(true);
    }

    /// <summary>
    /// Applies a successful evolution. It deletes the old hero, replaces gold and one evolution
    /// stone count, builds the evolved hero, moves the deck reference from the old ID to the new
    /// one, adds the hero, removes items, and shows the hero popup if the evolution screen is open.
    /// </summary>
    public void RevEvolution(SocketIOEvent e)
    {
        if (e.data == null) { return; }
        if (CFunc.isWebLog) Debug.Log("RevEvolution =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        int DelMobAccountID = int.Parse(e.data.GetField("Info")[0].GetField("DelMobAccountID").ToString());
        Managers.I.UserInfo.DeleteHeros(DelMobAccountID);
        int SaveGold = int.Parse(e.data.GetField("Info")[0].GetField("Gold").ToString());
        Managers.I.UserInfo.Gold = SaveGold;
        // EvolutionStoneType selects which stone counter to overwrite, and EvolutionStone is the
        // new total rather than an amount spent. A type not listed in the switch leaves every
        // counter unchanged.
        int EvolutionStoneType = int.Parse(e.data.GetField("Info")[0].GetField("EvolutionStoneType").ToString());
        int EvolutionStone = int.Parse(e.data.GetField("Info")[0].GetField("EvolutionStone").ToString());
        switch (EvolutionStoneType)
        {
            case 204: // Green
                Managers.I.UserInfo.EvolutionStoneGreen = EvolutionStone;
                break;
            case 202: // Red
                Managers.I.UserInfo.EvolutionStoneRed = EvolutionStone;
                break;
            case 205: // Gray
                Managers.I.UserInfo.EvolutionStoneGray = EvolutionStone;
                break;
            case 201: // Blue
                Managers.I.UserInfo.EvolutionStoneBlue = EvolutionStone;
                break;
            case 203: // Orange
                Managers.I.UserInfo.EvolutionStoneOrange = EvolutionStone;
                break;
        }

        // The evolved hero is built the same way as in RevComposehero: it starts at level 1 with
        // the basic max level and zero experience, and takes its stats from the mob table.
        UserManager.HeroInfo newAddHero = new UserManager.HeroInfo();

        newAddHero.MobAccountID = int.Parse(e.data.GetField("AddHero")[0].GetField("MobAccountID").ToString());
        newAddHero.AccountID = Managers.I.UserInfo.AccountID;
        newAddHero.MobLevel = 1;
        newAddHero.MaxLevel = EtcData.MonsterBasicMAXLevel;
        newAddHero.MobExp = 0;
        newAddHero.MobIndex = int.Parse(e.data.GetField("AddHero")[0].GetField("MobIndex").ToString());
        newAddHero.IsNew = true;

        MobData.MobInfo? mInfo = MobData.I.GetMobInfo(newAddHero.MobIndex);

        newAddHero.Avoid = mInfo.Value.Avoid; //회피
        newAddHero.Accuracy = mInfo.Value.Accuracy; //명중
        newAddHero.Rating = mInfo.Value.Rating; //등급
        newAddHero.eProperty = mInfo.Value.eProperty; //속성
        newAddHero.LeaderSkillIndex = mInfo.Value.LeaderSkillIndex; //리더스킬 번호
        newAddHero.Cost = mInfo.Value.Cost;
        newAddHero.totalValue = 0.0f;

        // The deck is repointed from the deleted hero's ID to the new hero's ID after the old hero
        // is removed and before the new one is added to the list.
        Managers.I.UserInfo.SetRevolutionDeck(DelMobAccountID, newAddHero.MobAccountID);

        // Passive packing here matches RevComposehero: base table passives first, skipping -1,
        // then rolled A to D from "AddHero"[0].
        int nPassiveIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            if (mInfo.Value.PassiveSkillIndexs[i] != -1 && nPassiveIndex < 4)
            {
                newAddHero.PassvieSkillIndexs[nPassiveIndex] = mInfo.Value.PassiveSkillIndexs[i];
                nPassiveIndex++;
            }
        }

        int dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillA").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillB").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillC").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        dP = int.Parse(e.data.GetField("AddHero")[0].GetField("PassiveSkillD").ToString());
        if (dP != (int)-1)
        {
            newAddHero.PassvieSkillIndexs[nPassiveIndex] = dP;
            nPassiveIndex++;
        }

        Managers.I.UserInfo.AddHeros(newAddHero, false);

        SocketJSONObject _DelItem = e.data.GetField("DelItem");
        if (_DelItem != null)
        {
            int eCount = _DelItem.Count;

            for (int i = 0; i < eCount; i++)
            {
                int SrN = int.Parse(_DelItem[i].GetField("DelSerialNumber").ToString());
                Managers.I.UserInfo.DeleteItem(SrN);
            }
        }

        // The popup shows the evolved hero fetched back from UserInfo, so it must come after
        // AddHeros.
        if (UICardEvolution.GetActive() == true)
        {
            UserManager.HeroInfo tempInfo = Managers.I.UserInfo.GetHero(newAddHero.MobAccountID);
            UIPopupInfo2.SetActive(true, UICardList.SlotState.Evolution, tempInfo, true);
        }

        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);
    }

    /// <summary>
    /// Wraps a request in a three-field envelope: "a" is an encrypted random digit, "b" is the
    /// encrypted key from NetUtil.passKey1, and "c" is the encrypted request. It sends the envelope
    /// at once when CFunc.isConnecting is true and otherwise starts the retry coroutine.
    /// </summary>
    void Emit(string ev, SocketJSONObject data)
    {
        SocketJSONObject sdata = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        // Unity's integer Random.Range excludes its maximum, so the value encrypted here is 0, 1
        // or 2.
        sdata.AddField("a", DataEncryptor.EncryptValue(UnityEngine.Random.Range(0, 3).ToString()));
        sdata.AddField("b", DataEncryptor.passEncrypt1(NetUtil.passKey1));
        sdata.AddField("c", DataEncryptor.EncryptData(data));

        if (CFunc.isConnecting == true)
        {
            socket.Emit(ev, sdata);
        }
        else
        {
            // The already-encrypted envelope is handed to the coroutine, so a delayed send reuses
            // these exact fields and encrypts nothing again.
            StartCoroutine(ReConnectAfterEmit(ev, sdata));
        }
    }

    /// <summary>
    /// Retries one pending send while the connection is down. It shows the network overlay, waits
    /// one second and checks again. If still disconnected, it either gives up with a popup once
    /// waitingTempTime has reached waitingTime, or increments the counter and starts a fresh copy
    /// of itself. If connected, it hides the overlay, emits the envelope and calls SendReconnect.
    /// </summary>
    IEnumerator ReConnectAfterEmit(string ev, SocketJSONObject data)
    {
        // The overlay is shown only if it is not already up, so chained retries do not reopen it
        // each second.
        if (CFunc.isConnecting == false && UINetLoading.GetActive() == false)
        {
            UINetLoading.SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);

        if (CFunc.isConnecting == false)
        {
            // Example with waitingTime 5 and waitingTempTime starting at 0: checks one to five
            // raise the counter to 5, and the sixth check, about six seconds in, shows the popup.
            if (waitingTempTime >= waitingTime)
            {
                Debug.Log("Game Quit!!! =>" + waitingTempTime);

                // Only a positive answer from the popup disposes the process's thread objects and
                // kills the process. Any other answer leaves the app running with no further
                // retries from this chain.
                PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.NetworkError, LangData.Get("Text_536"), LangData.Get("Text_537"), (result) =>
                {
                    if (result)
                    {
                        System.Diagnostics.ProcessThreadCollection j = System.Diagnostics.Process.GetCurrentProcess().Threads;
                        foreach (System.Diagnostics.ProcessThread i in j)
                        {
                            i.Dispose();
                        }
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }, string.Empty, string.Empty, string.Empty);

                // Ending here stops the retry chain, so the pending envelope is never sent by this
                // coroutine.
                yield break;
            }

            // waitingTempTime is a field shared by all retry chains and is never reset in this
            // method. Overlapping chains therefore use up the same budget.
            waitingTempTime++;
        }
        else
        {
            if (UINetLoading.GetActive() == true)
            {
                UINetLoading.SetActive(false);
            }

            // The queued envelope is sent before SendReconnect, so the delayed request goes out
            // first.
            socket.Emit(ev, data);
            SendReconnect();

            yield break;
        }

        // Each retry runs as a new coroutine started from the old one, which then ends. This gives
        // one check per second without a loop.
        StartCoroutine(ReConnectAfterEmit(ev, data));
    }

    /// <summary>
    /// Asks for a guild list of the given kind, sent as arg [AccountID, (int)eType]. The server
    /// echoes the type back, and RevGuildList uses it to decide which screen to show.
    /// </summary>
    public void SendGuildList(EUtil.GetGuildListType eType)
    {
        if (CFunc.isTotalDebug) { return; }

        SocketJSONObject jobject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jobject.AddField("pN", "getguildlist");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jobject.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add((int)eType);

        if (CFunc.isWebLog) Debug.Log("SendGuildList !!!!");
        Emit("fromclient", jobject); // Send

        CFunc.Loading(true);
    }
    /// <summary>
    /// Rebuilds Managers.I.Guild.Guilds from the reply. Guild rows in "d" are parsed first, then
    /// member rows in "dd", which are attached to their guild by GuildIndex. Finally the echoed
    /// list type chooses the screen to open or refresh.
    /// </summary>
    public void RevGuildList(SocketIOEvent e)
    {
        if (e.data == null) { return; }
        if (CFunc.isWebLog) Debug.Log("RevGuildList =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        // The list is cleared before rebuilding so no guilds from an earlier request remain. An
        // empty or missing "d" leaves it empty.
        Managers.I.Guild.ClearGuild();

        // The branch below uses the type echoed by the server, not a value remembered from the
        // request.
        int type = int.Parse(e.data.GetField("type").ToString());
        EUtil.GetGuildListType eType = (EUtil.GetGuildListType)type;

        if (e.data.GetField("d") != null)
        {
            for (int i = 0; i < e.data.GetField("d").Count; i++)
            {
                GuildManager.GuildInfo info = new GuildManager.GuildInfo();
                info.Index = int.Parse(e.data.GetField("d")[i].GetField("Index").ToString());
                // Text fields are read through .str, while numeric fields are parsed from ToString
                // output.
                info.Name = e.data.GetField("d")[i].GetField("Name").str;
                info.MarkA = int.Parse(e.data.GetField("d")[i].GetField("MarkA").ToString());
                info.MarkB = int.Parse(e.data.GetField("d")[i].GetField("MarkB").ToString());
                info.Nation = int.Parse(e.data.GetField("d")[i].GetField("Nation").ToString());
                info.Level = int.Parse(e.data.GetField("d")[i].GetField("Level").ToString());
                info.CurrentUser = int.Parse(e.data.GetField("d")[i].GetField("CurrentUser").ToString());
                info.MaxUser = int.Parse(e.data.GetField("d")[i].GetField("MaxUser").ToString());
                info.JoinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("d")[i].GetField("JoinConditionType").ToString());
                info.JoinCondition = int.Parse(e.data.GetField("d")[i].GetField("JoinCondition").ToString());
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
                info.WarLoseCount = int.Parse(e.data.GetField("d")[i].GetField("WarLoseCount").ToString());
                info.WarWinScore = int.Parse(e.data.GetField("d")[i].GetField("WarWinScore").ToString());
                info.GuildPower = int.Parse(e.data.GetField("d")[i].GetField("GuildPower").ToString());

                Managers.I.Guild.Guilds.Add(info);
            }
        }

        // Members are processed after guilds because each one is added to the guild found by its
        // GuildIndex, which must already be in Guilds.
        if (e.data.GetField("dd") != null)
        {
            for (int i = 0; i < e.data.GetField("dd").Count; i++)
            {
                GuildManager.GuildUserInfo info = new GuildManager.GuildUserInfo();
                info.AccountID = int.Parse(e.data.GetField("dd")[i].GetField("AccountID").ToString());
                info.GuildIndex = int.Parse(e.data.GetField("dd")[i].GetField("GuildIndex").ToString());
                info.Nation = int.Parse(e.data.GetField("dd")[i].GetField("Nation").ToString());
                info.Grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("dd")[i].GetField("Grade").ToString());
                info.Level = int.Parse(e.data.GetField("dd")[i].GetField("Level").ToString());
                info.TotalWin = int.Parse(e.data.GetField("dd")[i].GetField("TotalWin").ToString());
                info.TotalLose = int.Parse(e.data.GetField("dd")[i].GetField("TotalLose").ToString());
                info.Contribution = int.Parse(e.data.GetField("dd")[i].GetField("Contribution").ToString());
                info.NickName = e.data.GetField("dd")[i].GetField("NickName").str;
                info.JoinTime = e.data.GetField("dd")[i].GetField("JoinTime").str;
                // CurrentSeasonLeague is not in the reply and is always set locally to
                // LeagueType.One.
                info.CurrentSeasonLeague = GuildManager.LeagueType.One;
                info.IsNew = int.Parse(e.data.GetField("dd")[i].GetField("IsNew").ToString());
                info.Tier = int.Parse(e.data.GetField("dd")[i].GetField("Tier").ToString());
                info.PrivateScore = int.Parse(e.data.GetField("dd")[i].GetField("PrivateScore").ToString());

                Managers.I.Guild.GetGuild(info.GuildIndex)._guildUsers.Add(info);
            }
        }

        // Recommend opens the guild list in top-menu mode, Refresh redraws it only if it is
        // already open, and Ranking opens the ranking list. Any other type only turns loading off.
        switch (eType)
        {
            case EUtil.GetGuildListType.Recommend:
                CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildList, EUtil.MainUIMode.TopMenu);
                break;

            case EUtil.GetGuildListType.Refresh:
                if (UIGuildlist.GetActive() == true)
                    UIGuildlist.GetInst().DefaultlistRefrash();
                break;

            case EUtil.GetGuildListType.Ranking:
                CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildRankingList, EUtil.MainUIMode.TopMenu);
                break;
        }
        CFunc.Loading(false);
    }

    /// <summary>
    /// Searches guilds by name, combined with the filter state held in Managers.I.Guild: league
    /// type, guild power, trophy, join type and the isJoin flag. The arg order is positional, with
    /// the list type last so the server can echo it.
    /// </summary>
    public void SendSearchguild(string gName, EUtil.GetGuildListType eType)
    {
        if (CFunc.isTotalDebug) { return; }

        SocketJSONObject jobject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jobject.AddField("pN", "searchguild");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jobject.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(gName);
        arg.Add((int)Managers.I.Guild.lType);
        arg.Add(Managers.I.Guild.GuildPower);
        arg.Add(Managers.I.Guild.Trophy);
        arg.Add((int)Managers.I.Guild.jType);
        arg.Add(Managers.I.Guild.isJoin);
        arg.Add((int)eType);

        if (CFunc.isWebLog) Debug.Log("SendSearchguild !!!!");
        Emit("fromclient", jobject); // Send

        CFunc.Loading(true);
    }
    /// <summary>
    /// Rebuilds Managers.I.Guild.SearchGuilds from the reply in the same way RevGuildList rebuilds
    /// Guilds, kept separate so the main list is untouched. It then opens the guild list or shows
    /// the search result, depending on the echoed type.
    /// </summary>
    public void RevSearchguild(SocketIOEvent e)
    {
        if (e.data == null) { return; }
        if (CFunc.isWebLog) Debug.Log("RevSearchguild =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.Capture, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        // Only the search results are cleared. The guilds already loaded by RevGuildList stay as
        // they are.
        Managers.I.Guild.ClearSearchGuild();

        int type = int.Parse(e.data.GetField("type").ToString());
        EUtil.GetGuildListType eType = (EUtil.GetGuildListType)type;

        if (e.data.GetField("d") != null)
        {
            for (int i = 0; i < e.data.GetField("d").Count; i++)
            {
                GuildManager.GuildInfo info = new GuildManager.GuildInfo();
                info.Index = int.Parse(e.data.GetField("d")[i].GetField("Index").ToString());
                info.Name = e.data.GetField("d")[i].GetField("Name").str;
                info.MarkA = int.Parse(e.data.GetField("d")[i].GetField("MarkA").ToString());
                info.MarkB = int.Parse(e.data.GetField("d")[i].GetField("MarkB").ToString());
                info.Nation = int.Parse(e.data.GetField("d")[i].GetField("Nation").ToString());
                info.Level = int.Parse(e.data.GetField("d")[i].GetField("Level").ToString());
                info.CurrentUser = int.Parse(e.data.GetField("d")[i].GetField("CurrentUser").ToString());
                info.MaxUser = int.Parse(e.data.GetField("d")[i].GetField("MaxUser").ToString());
                info.JoinConditionType = (GuildManager.JoinType)int.Parse(e.data.GetField("d")[i].GetField("JoinConditionType").ToString());
                info.JoinCondition = int.Parse(e.data.GetField("d")[i].GetField("JoinCondition").ToString());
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
                info.WarLoseCount = int.Parse(e.data.GetField("d")[i].GetField("WarLoseCount").ToString());
                info.WarWinScore = int.Parse(e.data.GetField("d")[i].GetField("WarWinScore").ToString());
                info.GuildPower = int.Parse(e.data.GetField("d")[i].GetField("GuildPower").ToString());

                Managers.I.Guild.SearchGuilds.Add(info);
            }
        }

        if (e.data.GetField("dd") != null)
        {
            for (int i = 0; i < e.data.GetField("dd").Count; i++)
            {
                GuildManager.GuildUserInfo info = new GuildManager.GuildUserInfo();
                info.AccountID = int.Parse(e.data.GetField("dd")[i].GetField("AccountID").ToString());
                info.GuildIndex = int.Parse(e.data.GetField("dd")[i].GetField("GuildIndex").ToString());
                info.Nation = int.Parse(e.data.GetField("dd")[i].GetField("Nation").ToString());
                info.Grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("dd")[i].GetField("Grade").ToString());
                info.Level = int.Parse(e.data.GetField("dd")[i].GetField("Level").ToString());
                info.TotalWin = int.Parse(e.data.GetField("dd")[i].GetField("TotalWin").ToString());
                info.TotalLose = int.Parse(e.data.GetField("dd")[i].GetField("TotalLose").ToString());
                info.Contribution = int.Parse(e.data.GetField("dd")[i].GetField("Contribution").ToString());
                info.NickName = e.data.GetField("dd")[i].GetField("NickName").str;
                info.JoinTime = e.data.GetField("dd")[i].GetField("JoinTime").str;
                info.IsNew = int.Parse(e.data.GetField("dd")[i].GetField("IsNew").ToString());
                info.Tier = int.Parse(e.data.GetField("dd")[i].GetField("Tier").ToString());
                info.PrivateScore = int.Parse(e.data.GetField("dd")[i].GetField("PrivateScore").ToString());
                info.CurrentSeasonLeague = GuildManager.LeagueType.One;

                // Members are attached through GetSearchGuild, so a member's GuildIndex must match
                // a guild just added from "d".
                Managers.I.Guild.GetSearchGuild(info.GuildIndex)._guildUsers.Add(info);
            }
        }

        // Recommend opens the guild list screen, and Reserch calls sBtnResult on the guild list
        // instance to show the search results. Other types only turn loading off.
        switch (eType)
        {
            case EUtil.GetGuildListType.Recommend:
                CFunc.GetUICM().SetUICommand(UIManager.UICommand.GuildList, EUtil.MainUIMode.TopMenu);
                break;

            case EUtil.GetGuildListType.Reserch:
                UIGuildlist.GetInst().sBtnResult();
                break;
        }
        CFunc.Loading(false);
    }

    /// <summary>
    /// Asks to join the guild with the given index, sent as arg [AccountID, guildIndex]. Loading
    /// stays on until a reply handler turns it off.
    /// </summary>
    public void SendJoinguild(int guildIndex)
    {
        if (CFunc.isTotalDebug) { return; }

        SocketJSONObject jobject = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jobject.AddField("pN", "joinguild");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jobject.AddField("arg", arg);
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(guildIndex);

        if (CFunc.isWebLog) Debug.Log("SendJoinguild !!!!");
        Emit("fromclient", jobject); // Send

        CFunc.Loading(true);
    }
}
