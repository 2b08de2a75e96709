/*
 * Covers the item, sticker, master, guild-war reward, cheat, chat and mail packets of the same
 * socket protocol. Every request builds an object with the packet name under "pN" and a positional
 * "arg" array that starts with the player's account ID, then emits it on "fromclient". The chat,
 * channel and reconnect requests skip the loading indicator that the others show. Reply handlers
 * ignore null data and show an error popup for a nonzero "e" where they check it. They then copy
 * server values into UserInfo and notify the HUD or any open window. Server totals such as current
 * gold replace local values instead of being recomputed on the client.
 */
using UnityEngine;
using SocketIO;
using System;
#pragma warning disable 618
public partial class WebManager : MonoBehaviour
{
    #region 아이템 판매
    public void SendSellheroitem(int itemAccountID)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "sellheroitem");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        // The arg array holds only account and item ID. The server's reply decides what is
        // actually removed.
        arg.Add(itemAccountID);

        if (CFunc.isWebLog)
            Debug.Log("SendSellheroitem !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RevSellheroitem(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvSellheroitem =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }
        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            // SellEquipItem identifies the sold item. That ID is used both to delete it from
            // UserInfo and to tell the open lists which entry to drop.
            int soldItemIndex = int.Parse(info[0].GetField("SellEquipItem").ToString());
            int SoldGold = int.Parse(info[0].GetField("SellGold").ToString());

            // Gold is overwritten with the server's CurrentGold rather than increased by SellGold.
            // SellGold is passed on only to the list windows.
            SingletonMono<Managers>.I.UserInfo.Gold = int.Parse(info[0].GetField("CurrentGold").ToString());

            //판매한 아이템 userinfo에서 삭제
            SingletonMono<Managers>.I.UserInfo.DeleteItem(soldItemIndex);

            // The two windows are checked independently, so if both are open each receives the
            // same sell result.
            if (UIItemList.GetActive())
                UIItemList.GetInst().SellItemResult(soldItemIndex, SoldGold);
            if (UIStickerList.GetActive())
                UIStickerList.GetInst().SellItemResult(soldItemIndex, SoldGold);

            // The HUD top bar is refreshed after Gold changes so it shows the new total.
            CFunc.GetHUDC().TopInfos.SetValueUpdate();
        }

        CFunc.Loading(false);
    }
    #endregion
    #region 장비 착 탈용
    /// <summary>
    /// Arguments go in the order account, hero, equip slot, item.
    /// </summary>
    public void SendEquipheroitem(int heroAccountID, int EquipPos, int itemAccountID)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "equipheroitem");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(heroAccountID);
        arg.Add(EquipPos);
        arg.Add(itemAccountID);

        if (CFunc.isWebLog)
            Debug.Log("SendEquipheroitem !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RevEquipheroitem(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevEquipheroitem =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.EquipItem, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            // The equip reply changes no UserInfo fields here. Only the item list window, when
            // open, receives the hero, slot, equipped item and DelItem values.
            int MobAccountID = int.Parse(info[0].GetField("MobAccountID").ToString());
            int EquipPos = int.Parse(info[0].GetField("EquipPos").ToString());
            int EquipItem = int.Parse(info[0].GetField("EquipItem").ToString());
            int DelItem = int.Parse(info[0].GetField("DelItem").ToString());

            if (UIItemList.GetActive())
                UIItemList.GetInst().EquipItemResult(MobAccountID, EquipPos, EquipItem, DelItem);
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// This request mirrors the equip request: same arguments and order, differing only in the
    /// packet name.
    /// </summary>
    public void SendUnEquipheroitem(int heroAccountID, int EquipPos, int itemAccountID)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "unequipheroitem");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(heroAccountID);
        arg.Add(EquipPos);
        arg.Add(itemAccountID);

        if (CFunc.isWebLog)
            Debug.Log("SendUnEquipheroitem !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RevUnEquipheroitem(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevUnEquipheroitem =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.EquipItem, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            int MobAccountID = int.Parse(info[0].GetField("MobAccountID").ToString());
            int EquipPos = int.Parse(info[0].GetField("EquipPos").ToString());
            // UpEquipItem is passed to the item list along with the slot and hero, as the list's
            // view of the removed item.
            int UpEquipItem = int.Parse(info[0].GetField("UpEquipItem").ToString());
            // The Jalsanix value from the reply overwrites the local one before the HUD refresh and
            // the list update.
            int Jalsanix = int.Parse(info[0].GetField("Jalsanix").ToString());
            SingletonMono<Managers>.I.UserInfo.Jalsanix = Jalsanix;
            CFunc.GetHUDC().TopInfos.SetValueUpdate();

            if (UIItemList.GetActive())
                UIItemList.GetInst().UnEquipItemResult(MobAccountID, EquipPos, UpEquipItem, Jalsanix);
        }

        CFunc.Loading(false);
    }
    #endregion
    #region 스티커 어빌리티 변경
    /// <summary>
    /// Arguments are account, sticker serial number and the option slot to change.
    /// </summary>
    public void SendChangeStickerOption(int SerialNumber, int OptionPosition)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "changestickeroption");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SerialNumber);
        arg.Add(OptionPosition);

        if (CFunc.isWebLog)
            Debug.Log("SendChangeStickerOption !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvChangeStickerOption(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvChangeStickerOption =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.EquipItem, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        // Loading is hidden before any field is parsed, so an int.Parse failure below leaves the
        // indicator already off.
        CFunc.Loading(false);

        // AssetType 0 updates Gold and 1 updates Jalsanix. Any other value leaves both unchanged, but
        // the HUD still refreshes.
        int AssetType = int.Parse(e.data.GetField("AssetType").ToString());
        // Unlike the other handlers, this one reads its fields from the top level of e.data rather
        // than from an "info" array.
        int CurrentAsset = int.Parse(e.data.GetField("CurrentAsset").ToString());

        if (AssetType == 0)
            SingletonMono<Managers>.I.UserInfo.Gold = CurrentAsset;
        else if (AssetType == 1)
            SingletonMono<Managers>.I.UserInfo.Jalsanix = CurrentAsset;

        CFunc.GetHUDC().TopInfos.SetValueUpdate();

        int AbilitySetIndex = int.Parse(e.data.GetField("AfterAbilitySetIndex").ToString());
        int sn = int.Parse(e.data.GetField("SerialNumber").ToString());
        int optPos = int.Parse(e.data.GetField("OptionPosition").ToString());

        // The item is looked up by the serial number echoed in the reply, not the one passed to
        // the request.
        Item item = SingletonMono<Managers>.I.UserInfo.GetItem(sn);
        ItemAbilityData.AbilityInfo ability = ItemAbilityData.I.GetAbility(AbilitySetIndex).Value;//어빌셋ㅍ인덱스
        ItemAbilityData.AbilityInfo r = new ItemAbilityData.AbilityInfo();
        r = ability;
        // The new ability keeps the data of the AfterAbilitySetIndex set, but its AbilityIndex is
        // set to the slot position.
        r.AbilityIndex = optPos;
        // Positions 0 and 1 index AbilitySets directly. From 2 upward they index
        // PassiveAbilitySets shifted by two, so optPos 3 writes PassiveAbilitySets[1].
        if (optPos < 2)
            item.AbilitySets[optPos] = r;
        else
            item.PassiveAbilitySets[optPos - 2] = r;

        // A closed option popup opens with the item and slot. An open one only redraws that slot.
        // The sticker option window is refreshed separately whenever it is showing.
        if (UIStickerOptionPopup.GetActive() == false)
            UIStickerOptionPopup.SetActive(true, item, optPos);
        else
            UIStickerOptionPopup.GetInst().UpdateAbilitySet(optPos);
        if (UIStickerOption.GetActive())
            UIStickerOption.GetInst().UpdateAbilitySet(optPos);
    }

    #endregion
    #region 마스터 설정
    public void SendSelectMaster(int masterIndex)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "selectmaster");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // Arguments are account and the chosen master index.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(masterIndex);

        if (CFunc.isWebLog)
            Debug.Log("SendSelectMaster !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvSelectMaster(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvSelectMaster =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.EquipItem, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            int AccountID = int.Parse(info[0].GetField("AccountID").ToString());
            int SelectMasterIndex = int.Parse(info[0].GetField("SelectMasterIndex").ToString());

            // The stored master index comes from the reply, then the HUD profile area is refreshed
            // instead of the value bar.
            SingletonMono<Managers>.I.UserInfo.SelectMasterIndex = SelectMasterIndex;

            CFunc.GetHUDC().TopInfos.SetProfileUpdate();
        }

        CFunc.Loading(false);
    }
    #endregion
    #region 마왕 길드 배틀
    //마왕 길드 배틀 - 길드 배틀 보상 처리
    public void SendRewardGuildWar()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "rewardguildwar");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // Only account and guild index are sent. Every reward figure shown comes back in the
        // reply.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Index);

        if (CFunc.isWebLog)
            Debug.Log("SendRewardGuildWar !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvRewardGuildWar(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvRewardGuildWar =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.EquipItem, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        // The reward object is created before the info check. A reply without "info" therefore
        // still opens the reward window, with a default-constructed reward.
        UIGuildBattleReward.GuildBattleReward reward = new UIGuildBattleReward.GuildBattleReward();

        SocketJSONObject info = e.data.GetField("info");
        if (info)
        {
            reward.RewardGold = int.Parse(info[0].GetField("RewardPrivateGold").ToString());
            reward.RewardGuildGold = int.Parse(info[0].GetField("RewardGuildWarGold").ToString());
            reward.RewardItem = int.Parse(info[0].GetField("GetItemCount").ToString());

            int beforeRank = int.Parse(info[0].GetField("BeforeRank").ToString());
            int currentRank = int.Parse(info[0].GetField("CurrentRank").ToString());
            reward.Rank = currentRank;
            // PlusRank is the number of places climbed. BeforeRank 10 and CurrentRank 7 give 3,
            // and a drop gives a negative value.
            reward.PlusRank = beforeRank - currentRank;

            int totalRound = int.Parse(info[0].GetField("TotalRound").ToString());
            int CurrentRound = int.Parse(info[0].GetField("CurrentRound").ToString());
            reward.CurrentRound = CurrentRound;
            // With TotalRound 10 and CurrentRound 4, this gives 10 - 4 - 1 = 5 remaining rounds.
            reward.RemainderRoundCount = totalRound - CurrentRound - 1;

            int winCount = int.Parse(info[0].GetField("WarWinCount").ToString());
            int loseCount = int.Parse(info[0].GetField("WarLoseCount").ToString());
            reward.BattleScoreWin = winCount;
            reward.BattleScoreLose = loseCount;
            // Draws are the rounds before the current one that were neither won nor lost.
            // CurrentRound 4 with 2 wins and 0 losses gives 4 - 1 - 2 - 0 = 1 draw.
            reward.BattleScoreDraw = CurrentRound - 1 - winCount - loseCount;

            int winGuildIndex = int.Parse(info[0].GetField("WinGuildIndex").ToString());
            // A WinGuildIndex of 0 means a draw. Otherwise the result is a win only when it equals
            // the player's own guild index, and a loss for any other value.
            if (winGuildIndex == 0)
                reward.Result = EUtil.BattleResult.Draw;
            else if (winGuildIndex == SingletonMono<Managers>.I.Guild.MyGuild.Index)
                reward.Result = EUtil.BattleResult.Win;
            else
                reward.Result = EUtil.BattleResult.Lose;
        }

        UIGuildBattleReward.SetActive(true, reward);

        CFunc.Loading(false);
    }
    #endregion
    #region 치트
    public void SendCheatGuildBattleReset()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "cheat_guildbattlereset");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // Only the account ID is sent. The reply handler below only reports an error or hides the
        // loading indicator.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

        if (CFunc.isWebLog)
            Debug.Log("SendCheatGuildBattleReset !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }

    public void RecvCheatGuildBattleReset(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RecvCheatGuildBattleReset =>" + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                                     result => { }, string.Empty, string.Empty, string.Empty);
            //서버 에러팝업
            CFunc.Loading(false);
            return;
        }

        CFunc.Loading(false);
    }
    #endregion
    #region 채팅
    public void SendGuildchatting(string szMsg)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "guildchatting");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // Arguments are account, guild name, nickname and message. No loading indicator is shown
        // and no reply is awaited before returning.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Name);
        arg.Add(SingletonMono<Managers>.I.UserInfo.NickName);
        arg.Add(szMsg);
        if (CFunc.isWebLog)
            Debug.Log("SendGuildchatting !!!!");
        Emit("fromclient", obj);
    }

    public void RevGuildchatting(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        // "Msg" is read as one finished string. It reaches only the guild chat window when open
        // and is not stored anywhere else.
        SocketJSONObject info = e.data.GetField("Msg");
        if (CFunc.isWebLog)
            Debug.Log("RevGuildchatting =>" + e.data);

        if (info)
        {
            string chatStr = info.str;
            if (CFunc.isWebLog)
                Debug.Log("RevGuildchatting =>" + chatStr);
            if (UIChatting.GetActive())
                UIChatting.GetInst().OnOtherChat(chatStr);
        }
    }

    public void SendChannelchatting(string szMsg)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "channelchatting");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.UserInfo.NickName);
        arg.Add(szMsg);
        if (CFunc.isWebLog)
            Debug.Log("SendChannelchatting !!!!");
        Emit("fromclient", obj);
    }

    public void RevChannelchatting(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevChannelchatting =>" + e.data);

        SocketJSONObject info = e.data.GetField("ChannelInfo");
        if (info)
        {
            string nickName = info.GetField("NickName").str;
            string msgStr = info.GetField("Msg").str;

            // Any nickname containing "SYSTEM" anywhere is treated as a system message. The name
            // is replaced with a bracket-tagged label and the message is wrapped in the same kind
            // of tags.
            if (nickName.Contains("SYSTEM"))
            {
                nickName = "[FFFF00][SYSTEM][FFFFFF]";
                msgStr = "[FFFF00]" + msgStr + "[FFFFFF]";
            }
            else
            {
                // Other players' messages lose every '[' and ']', so only the system branch leaves
                // bracket tags in the line.
                msgStr = msgStr.Replace("[", string.Empty);
                msgStr = msgStr.Replace("]", string.Empty);
            }

            // The line is the localized prefix, a space, the nickname, ": " and the message.
            string chatStr = LangData.Get("Text_978") + " " + nickName + ": " + msgStr;

            // The line is recorded through CFunc.AddChatting even when the chat window is closed,
            // and the HUD's last-chat display is refreshed either way.
            CFunc.AddChatting(chatStr);
            if (UIChat.GetActive())
                UIChat.GetInst().AddMsg(chatStr);

            CFunc.GetHUDC().SetLastChat();
        }
    }

    public void SendChangeChannel(EUtil.Language language, int channel)
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "changechannel");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        // Channel goes before language in the arg array, the reverse of the parameter order. The
        // log below prints the UserInfo values from before the change.
        arg.Add(channel);
        arg.Add((int)language);
        if (CFunc.isWebLog)
            Debug.Log("SendChangeChannel !!!!" + SingletonMono<Managers>.I.UserInfo.ChannelNumber + "@@" + SingletonMono<Managers>.I.UserInfo.Lang);
        Emit("fromclient", obj);
    }

    public void RevChangeChannel(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevChangeChannel =>" + e.data);

        SocketJSONObject info = e.data.GetField("ChannelInfo");
        if (info)
        {
            // Language and channel are taken from the reply, and the channel notice is formatted
            // with that stored channel number.
            SingletonMono<Managers>.I.UserInfo.Lang = int.Parse(info.GetField("Language").ToString());
            SingletonMono<Managers>.I.UserInfo.ChannelNumber = int.Parse(info.GetField("ChannelNumber").ToString());
            string chatStr = LangData.Get("Text_977") + " " + string.Format(LangData.Get("Text_979"), SingletonMono<Managers>.I.UserInfo.ChannelNumber);
            CFunc.AddChatting(chatStr);
            if (UIChat.GetActive())
            {
                // InitChannel is called before AddMsg, so the notice is added after the window's
                // channel setup.
                UIChat.GetInst().InitChannel();
                UIChat.GetInst().AddMsg(chatStr);
            }
            CFunc.GetHUDC().SetLastChat();
        }
    }

    public void SendReconnect()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "reconnect");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        // Sends the full chat identity: account, guild name, nickname, language, channel and the
        // device ID from PlatformUtil.GetUDID.
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        arg.Add(SingletonMono<Managers>.I.Guild.MyGuild.Name);
        arg.Add(SingletonMono<Managers>.I.UserInfo.NickName);
        arg.Add(SingletonMono<Managers>.I.UserInfo.Lang);
        arg.Add(SingletonMono<Managers>.I.UserInfo.ChannelNumber);
        arg.Add(PlatformUtil.GetUDID());
        if (CFunc.isWebLog)
            Debug.Log("SendReconnect !!!!");
        Emit("fromclient", obj);

    }

    public void RevreconnectChatting(SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog)
            Debug.Log("RevreconnectChatting =>" + e.data);

        // On error the handler returns without a popup, and a successful reply changes nothing
        // either.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            return;
        }
    }
    #endregion
    #region 메일 포스트 리스트
    public void SendPostList()
    {
        SocketJSONObject obj = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        obj.AddField("pN", "postlist");
        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        obj.AddField("arg", arg);
        arg.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        // Sends the last index the mail manager holds for each of the four mail kinds, in the
        // order friendship, random, gift, notice.
        arg.Add(SingletonMono<Managers>.I.MailMgr.FriendShipMailLastIndex);
        arg.Add(SingletonMono<Managers>.I.MailMgr.RandomMailLastIndex);
        arg.Add(SingletonMono<Managers>.I.MailMgr.GiftMailLastIndex);
        arg.Add(SingletonMono<Managers>.I.MailMgr.NoticeMailLastIndex);

        if (CFunc.isWebLog)
            Debug.Log("SendPostList !!!!");
        Emit("fromclient", obj);
        CFunc.Loading(true);
    }
    #endregion
}
