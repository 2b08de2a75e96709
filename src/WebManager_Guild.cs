/*
 * Sends guild, guild-war and other-player requests over the socket connection and turns the
 * server's replies into client state and UI changes. Each Send method builds an object whose "pN"
 * names the request and whose "arg" array lists positional arguments, emits it on "fromclient",
 * and switches the loading indicator on. The Recv/Rev handlers check the "e" code, parse the
 * payload into heroes, items, guild battle entries or another player's profile and decks, and
 * store the result on the shared Managers state. Each handler then updates whichever screens are
 * open, and most of them switch the loading indicator back off.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// 내 길드 공격 응답
    /// </summary>
    public void RecvEndAttackGuild(SocketIO.SocketIOEvent e)
    {
        // With no data the handler returns before touching the loading indicator or any state.
        if (e.data == null)
            return;

        // Logging is gated by the global web-log flag, so release builds skip the string
        // concatenation of the whole payload.
        if (CFunc.isWebLog) Debug.Log("RecvEndAttackGuild =>" + e.data);

        // "e" is the server's result code; any value other than the string "0" is treated as
        // failure, shown in a popup with the translated error, and ends the handler after hiding
        // the loading indicator.
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
                {
                }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }


        // Only the first element of "result" is read. It carries the winning guild's index and the
        // reward kind, which picks either the hero branch or the item branch below.
        SocketJSONObject resultList = e.data.GetField("result");
        if (resultList != null)
        {

            int gWinIndex = int.Parse(resultList[0].GetField("WinGuildIndex").ToString());
            EUtil.GuildBattleReward rewardType = (EUtil.GuildBattleReward)int.Parse(resultList[0].GetField("RewardType").ToString());

            // Both stay null unless their branch finds data, and both are passed to the result
            // screen, which receives null for the kind that was not awarded.
            UserManager.HeroInfo reward = null;
            Item rewardItem = null;

            if (rewardType == EUtil.GuildBattleReward.Hero)
            {
                // The hero payload only supplies identity and extra passive slots; combat stats,
                // rating, property, leader skill and cost come from the local mob table looked up
                // by MobIndex.
                SocketJSONObject rewardHeroes = e.data.GetField("heroinfo");
                if (rewardHeroes != null)
                {
                    reward = new UserManager.HeroInfo();
                    reward.MobAccountID = int.Parse(rewardHeroes[0].GetField("MobAccountID").ToString());
                    reward.MobIndex = int.Parse(rewardHeroes[0].GetField("MobIndex").ToString());

                    var mobInfo = MobData.I.GetMobInfo(reward.MobIndex);

                    reward.Avoid = mobInfo.Value.Avoid;
                    reward.Accuracy = mobInfo.Value.Accuracy;
                    reward.Rating = mobInfo.Value.Rating;
                    reward.eProperty = mobInfo.Value.eProperty;
                    reward.LeaderSkillIndex = mobInfo.Value.LeaderSkillIndex;
                    reward.Cost = mobInfo.Value.Cost;

                    // A newly won hero always starts owned by the current account at level 1, zero
                    // experience, the basic max level and flagged new, regardless of what the
                    // server sent.
                    reward.AccountID = Managers.I.UserInfo.AccountID;
                    reward.MobLevel = 1;
                    reward.MaxLevel = EtcData.MonsterBasicMAXLevel;
                    reward.MobExp = 0;
                    reward.IsNew = true;

                    // Tracks the next free position in the passive skill array so base skills and
                    // rolled skills are packed without gaps.
                    int passiveSkillCount = 0;


                    // Copies the mob's base passives in order, skipping -1 entries. For example,
                    // base skills [5, -1, 7, -1] fill positions 0 and 1 with 5 and 7, leaving the
                    // count at 2.
                    for (int i = 0; i < 4; ++i)
                        if (mobInfo.Value.PassiveSkillIndexs[i] != -1 && passiveSkillCount < 4)
                            reward.PassvieSkillIndexs[passiveSkillCount++] = mobInfo.Value.PassiveSkillIndexs[i];

                    // The four per-hero passive fields A to D are appended after the base skills;
                    // -1 means the slot is empty. Continuing the example, PassiveSkillA = 9 lands
                    // at position 2 and the count becomes 3.
                    int slot = int.Parse(rewardHeroes[0].GetField("PassiveSkillA").ToString());
                    if (slot != -1)
                    {
                        reward.PassvieSkillIndexs[passiveSkillCount++] = slot;
                    }

                    slot = int.Parse(rewardHeroes[0].GetField("PassiveSkillB").ToString());
                    if (slot != -1)
                    {
                        reward.PassvieSkillIndexs[passiveSkillCount++] = slot;
                    }

                    slot = int.Parse(rewardHeroes[0].GetField("PassiveSkillC").ToString());
                    if (slot != -1)
                    {
                        reward.PassvieSkillIndexs[passiveSkillCount++] = slot;
                    }

                    slot = int.Parse(rewardHeroes[0].GetField("PassiveSkillD").ToString());
                    if (slot != -1)
                    {
                        reward.PassvieSkillIndexs[passiveSkillCount++] = slot;
                    }

                    reward.totalValue = 0;

                    // Adds the hero to the player's roster; the second argument is passed as false
                    // here.
                    Managers.I.UserInfo.AddHeros(reward, false);
                }
            }
            else if (rewardType == EUtil.GuildBattleReward.Item)
            {
                // Like the hero branch, only the first entry of "iteminfo" is turned into an item.
                var rewardItems = e.data.GetField("iteminfo");

                if (rewardItems != null)
                {
                    rewardItem = new Item();
                    rewardItem.ItemAccountID = int.Parse(rewardItems[0].GetField("SerialNumber").ToString());
                    rewardItem.Index = int.Parse(rewardItems[0].GetField("ItemIndex").ToString());
                    rewardItem.Category = (EUtil.ItemCategory)int.Parse(rewardItems[0].GetField("Category").ToString());
                    rewardItem.Rating = (EUtil.ItemRating)int.Parse(rewardItems[0].GetField("Rating").ToString());
                    rewardItem.Name = rewardItems[0].GetField("Name").str;
                    rewardItem.IsEquip = int.Parse(rewardItems[0].GetField("IsEquip").ToString());

                    // Each of the five ability fields is a table index or -1 for none. The two
                    // stat abilities are tagged with positions 0 and 1 and go into AbilitySets.
                    // The three passive abilities are tagged 2, 3 and 4 and go into
                    // PassiveAbilitySets.
                    int statAbillity = int.Parse(rewardItems[0].GetField("StatAbilitySetIndex1").ToString());

                    if (statAbillity != -1)
                    {
                        var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);

                        var info = abilityInfo.Value;
                        // The tag records which of the five ability fields this entry came from,
                        // independent of how many earlier fields were -1.
                        info.AbilityIndex = 0;

                        rewardItem.AbilitySets.Add(info);
                    }

                    statAbillity = int.Parse(rewardItems[0].GetField("StatAbilitySetIndex2").ToString());

                    if (statAbillity != -1)
                    {
                        var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                        var info = abilityInfo.Value;

                        info.AbilityIndex = 1;

                        rewardItem.AbilitySets.Add(info);
                    }

                    // From here the tags continue at 2 and entries go to the passive list, so
                    // positions 0 to 4 stay unique across both lists.
                    statAbillity = int.Parse(rewardItems[0].GetField("PassiveAbilitySetIndex1").ToString());

                    if (statAbillity != -1)
                    {
                        var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                        var info = abilityInfo.Value;

                        info.AbilityIndex = 2;

                        rewardItem.PassiveAbilitySets.Add(info);
                    }

                    statAbillity = int.Parse(rewardItems[0].GetField("PassiveAbilitySetIndex2").ToString());

                    if (statAbillity != -1)
                    {
                        var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                        var info = abilityInfo.Value;

                        info.AbilityIndex = 3;

                        rewardItem.PassiveAbilitySets.Add(info);
                    }

                    statAbillity = int.Parse(rewardItems[0].GetField("PassiveAbilitySetIndex3").ToString());

                    if (statAbillity != -1)
                    {
                        var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                        var info = abilityInfo.Value;

                        info.AbilityIndex = 4;

                        rewardItem.PassiveAbilitySets.Add(info);
                    }

                    Managers.I.UserInfo.Inventory.Add(rewardItem);
                }
            }

            // The result screen is shown only when the guild battle screen is closed, so a reply
            // arriving while that screen is active updates inventory or roster silently.
            if (UIGuildBattle.GetActive() == false)
            {
                // The win is "mine" when the server's winning guild index equals the cached index
                // of the player's own guild.
                bool isMyGuild = (gWinIndex == Managers.I.Guild.MyGuild.Index) ? true : false;

                UIBattleResult.SetActive(true, isMyGuild, rewardType, reward, rewardItem);
            }
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Asks for guild war state entries. lastStateIndex is sent as the third positional argument
    /// after the account and guild index, for the server to use in choosing which entries to
    /// return.
    /// </summary>
    public void SendStateGuildWar(int lastStateIndex)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "stateguildwar");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);
        jsonArray.Add(Managers.I.Guild.MyGuild.Index);
        jsonArray.Add(lastStateIndex);

        if (CFunc.isWebLog) Debug.Log("SendStateGuildWar !!!!");

        // The loading indicator is raised after emitting and is expected to be lowered by the
        // matching reply handler on success or error.
        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    public void RecvStateGuildWar(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RecvStateGuildWar =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Each "stateinfo" row becomes one battle record with attacker, defender, winner guild
        // index and end time kept as the raw string.
        SocketJSONObject resultList = e.data.GetField("stateinfo");
        if (resultList != null)
        {
            for (int i = 0; i < resultList.Count; i++)
            {
                GuildManager.GuildBattleState state = new GuildManager.GuildBattleState();

                state.index = int.Parse(resultList[i].GetField("StateIndex").ToString());
                state.attackGuildIndex = int.Parse(resultList[i].GetField("AttackGuildIndex").ToString());
                state.attackUserNick = resultList[i].GetField("AttackNickName").str;
                state.defenseGuildIndex = int.Parse(resultList[i].GetField("DefenseGuildIndex").ToString());
                state.defenseUserNick = resultList[i].GetField("DefenseNickName").str;
                state.winGuildIndex = int.Parse(resultList[i].GetField("WinGuildIndex").ToString());
                state.time = resultList[i].GetField("EndTime").str;

                // Entries are appended to the shared BattleState list rather than replacing its
                // contents.
                Managers.I.Guild.BattleState.Add(state);
            }
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Uses the same four-argument layout as SendOtherDeckInfo but identifies the target by a
    /// Facebook ID string and uses a different request name. The type value tells the reply handler
    /// which screen flow to follow, and deck defaults to 0.
    /// </summary>
    public void SendFBOtherDeckInfo(string FacebookID, EUtil.ReqUserInfoType type, int deck = 0)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "otherdeckinfo_facebook");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);
        jsonArray.Add(FacebookID);
        jsonArray.Add((int)type);
        jsonArray.Add(deck);

        if (CFunc.isWebLog) Debug.Log("SendFBOtherDeckInfo !!!!");

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    /// <summary>
    /// The requested type is echoed back in the reply's "type" field, which RecvOtherDeckInfo uses
    /// to pick between guild battle, profile view and the PvP start flows.
    /// </summary>
    public void SendOtherDeckInfo(int TargetAccountID, EUtil.ReqUserInfoType type, int deck = 0)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "otherdeckinfo");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);
        jsonArray.Add(TargetAccountID);
        jsonArray.Add((int)type);
        jsonArray.Add(deck);

        if (CFunc.isWebLog) Debug.Log("SendOtherDeckInfo !!!!");

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    public void RecvOtherDeckInfo(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RecvOtherDeckInfo =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // The type is read before the payload is parsed; it decides at the end where the assembled
        // profile goes.
        EUtil.ReqUserInfoType type = (EUtil.ReqUserInfoType)int.Parse(e.data["type"].ToString());
        UserManager.OtherUserInfo otherUserInfo = new UserManager.OtherUserInfo();

        // Each section of the reply is optional; a missing section leaves the matching fields of
        // the new profile at their defaults.
        SocketJSONObject userInfo = e.data.GetField("userinfo");
        if (userInfo != null)
        {
            otherUserInfo.accountID = int.Parse(userInfo[0].GetField("AccountID").ToString());
            otherUserInfo.nickname = userInfo[0].GetField("NickName").str;
            otherUserInfo.Nation = int.Parse(userInfo[0].GetField("Nation").ToString());
            otherUserInfo.DuelScore = int.Parse(userInfo[0].GetField("DuelScore").ToString());
            otherUserInfo.Tier = int.Parse(userInfo[0].GetField("Tier").ToString());
            otherUserInfo.masterIndex = int.Parse(userInfo[0].GetField("SelectMasterIndex").ToString());
            otherUserInfo.level = int.Parse(userInfo[0].GetField("UserLevel").ToString());
            otherUserInfo.ReputationPoint = int.Parse(userInfo[0].GetField("ReputationPoint").ToString());
            otherUserInfo.LikeCount = int.Parse(userInfo[0].GetField("LikeCount").ToString());
        }

        SocketJSONObject guildInfo = e.data.GetField("guildinfo");
        if (guildInfo != null)
        {
            // Guild name, marks, league and rank are read only when IsGuild is 1, since the other
            // fields are not parsed for players without a guild.
            otherUserInfo.IsGuild = int.Parse(guildInfo[0].GetField("IsGuild").ToString()) == 1 ? true : false;

            if (otherUserInfo.IsGuild)
            {
                otherUserInfo.GuildName = guildInfo[0].GetField("Name").str;
                otherUserInfo.MarkA = int.Parse(guildInfo[0].GetField("MarkA").ToString());
                otherUserInfo.MarkB = int.Parse(guildInfo[0].GetField("MarkB").ToString());
                otherUserInfo.League = (GuildManager.LeagueType)int.Parse(guildInfo[0].GetField("League").ToString());
                otherUserInfo.CurrentRank = int.Parse(guildInfo[0].GetField("CurrentRank").ToString());
            }
        }

        SocketJSONObject guidlInfo = e.data.GetField("BeforePvPInfo");
        if (guidlInfo != null)
        {
            otherUserInfo.IsBoforeDuelJoin = int.Parse(guidlInfo[0].GetField("IsJoin").ToString()) == 1 ? true : false;
            otherUserInfo.DuelRank = int.Parse(guidlInfo[0].GetField("Rank").ToString());
            // Parsing with the invariant culture makes a value like "12.5" read correctly on
            // devices whose locale uses a comma as the decimal separator.
            otherUserInfo.DuelPercent = float.Parse(guidlInfo[0].GetField("Percent").ToString(), CultureInfo.InvariantCulture);
        }

        SocketJSONObject heroInfo = e.data.GetField("herolist");
        // Heroes are first collected in a flat list and then placed into deck slots by matching
        // MobAccountID against the slot values in "deckinfo".
        List<UserManager.HeroInfo> herolist = new List<UserManager.HeroInfo>();
        if (heroInfo != null)
        {
            for (int i = 0; i < heroInfo.Count; i++)
            {
                UserManager.HeroInfo heroInfoData = new UserManager.HeroInfo();

                heroInfoData.MobAccountID = int.Parse(heroInfo[i].GetField("MobAccountID").ToString());
                heroInfoData.AccountID = int.Parse(heroInfo[i].GetField("AccountID").ToString());
                heroInfoData.MobLevel = int.Parse(heroInfo[i].GetField("MobLevel").ToString());
                heroInfoData.MobExp = int.Parse(heroInfo[i].GetField("MobExp").ToString());
                heroInfoData.MobIndex = int.Parse(heroInfo[i].GetField("MobIndex").ToString());
                heroInfoData.MaxLevel = int.Parse(heroInfo[i].GetField("MaxLevel").ToString());

                heroInfoData.EquipItem0 = int.Parse(heroInfo[i].GetField("EquipItem0").ToString());
                heroInfoData.EquipItem1 = int.Parse(heroInfo[i].GetField("EquipItem1").ToString());
                heroInfoData.EquipItem2 = int.Parse(heroInfo[i].GetField("EquipItem2").ToString());

                // Unlike the won hero, these heroes keep the server's level, experience, max level
                // and three equipped item ids; only combat stats and base passives come from the
                // local mob table.
                heroInfoData.IsNew = true;

                var mobInfo = MobData.I.GetMobInfo(heroInfoData.MobIndex);

                heroInfoData.Avoid = mobInfo.Value.Avoid;
                heroInfoData.Accuracy = mobInfo.Value.Accuracy;
                heroInfoData.Rating = mobInfo.Value.Rating;
                heroInfoData.eProperty = mobInfo.Value.eProperty;
                heroInfoData.LeaderSkillIndex = mobInfo.Value.LeaderSkillIndex;
                heroInfoData.Cost = mobInfo.Value.Cost;

                heroInfoData.totalValue = 0;

                int passiveSkillCount = 0;

                // Same packing as the reward hero: non -1 base passives first, then the per-hero
                // slots A to D appended after them.
                for (int j = 0; j < 4; j++)
                    if (mobInfo.Value.PassiveSkillIndexs[j] != -1 && passiveSkillCount < 4)
                        heroInfoData.PassvieSkillIndexs[passiveSkillCount++] = mobInfo.Value.PassiveSkillIndexs[j];

                int slot = int.Parse(heroInfo[i].GetField("PassiveSkillA").ToString());
                if (slot != -1)
                {
                    heroInfoData.PassvieSkillIndexs[passiveSkillCount++] = slot;
                }

                slot = int.Parse(heroInfo[i].GetField("PassiveSkillB").ToString());
                if (slot != -1)
                {
                    heroInfoData.PassvieSkillIndexs[passiveSkillCount++] = slot;
                }

                slot = int.Parse(heroInfo[i].GetField("PassiveSkillC").ToString());
                if (slot != -1)
                {
                    heroInfoData.PassvieSkillIndexs[passiveSkillCount++] = slot;
                }

                slot = int.Parse(heroInfo[i].GetField("PassiveSkillD").ToString());
                if (slot != -1)
                {
                    heroInfoData.PassvieSkillIndexs[passiveSkillCount++] = slot;
                }

                herolist.Add(heroInfoData);
            }
        }

        SocketJSONObject deckInfo = e.data.GetField("deckinfo");
        if (deckInfo != null)
        {
            for (int i = 0; i < deckInfo.Count; i++)
            {
                // TeamIdx selects which of the profile's decks this row fills, and Slot0 to Slot3
                // hold the MobAccountIDs of the heroes in that deck.
                int TeamIdx = int.Parse(deckInfo[i].GetField("TeamIdx").ToString());

                int slot0 = int.Parse(deckInfo[i].GetField("Slot0").ToString());
                int slot1 = int.Parse(deckInfo[i].GetField("Slot1").ToString());
                int slot2 = int.Parse(deckInfo[i].GetField("Slot2").ToString());
                int slot3 = int.Parse(deckInfo[i].GetField("Slot3").ToString());

                // The checks run in slot order, so a hero whose id matched more than one slot
                // would be placed only in the first. A slot whose id matches no hero in the list
                // keeps its default value.
                for (int j = 0; j < herolist.Count; j++)
                {
                    if (slot0 == herolist[j].MobAccountID)
                    {
                        otherUserInfo.deckInfos[TeamIdx].heros[0] = herolist[j];
                    }
                    else if (slot1 == herolist[j].MobAccountID)
                    {
                        otherUserInfo.deckInfos[TeamIdx].heros[1] = herolist[j];
                    }
                    else if (slot2 == herolist[j].MobAccountID)
                    {
                        otherUserInfo.deckInfos[TeamIdx].heros[2] = herolist[j];
                    }
                    else if (slot3 == herolist[j].MobAccountID)
                    {
                        otherUserInfo.deckInfos[TeamIdx].heros[3] = herolist[j];
                    }
                }

                // The leader is stored as a MobAccountID, not as a slot position.
                otherUserInfo.deckInfos[TeamIdx].leaderMobAccountID = int.Parse(deckInfo[i].GetField("LeaderSlot").ToString());
            }
            // The temporary list is dropped once every deck row has been resolved; the heroes
            // themselves stay referenced from the deck slots.
            herolist.Clear();
            herolist = null;
        }

        SocketJSONObject itemList = e.data.GetField("itemlist");
        if (itemList != null)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                var item = new Item();

                // Items use the same five-field ability layout as the reward item: positions 0 and
                // 1 are stat abilities, and 2 to 4 are passive abilities, with -1 meaning none.
                item.ItemAccountID = int.Parse(itemList[i].GetField("SerialNumber").ToString());
                item.Index = int.Parse(itemList[i].GetField("ItemIndex").ToString());
                item.Category = (EUtil.ItemCategory)int.Parse(itemList[i].GetField("Category").ToString());
                item.Rating = (EUtil.ItemRating)int.Parse(itemList[i].GetField("Rating").ToString());
                item.Name = itemList[i].GetField("Name").str;
                item.IsEquip = int.Parse(itemList[i].GetField("IsEquip").ToString());

                int statAbillity = int.Parse(itemList[i].GetField("StatAbilitySetIndex1").ToString());

                if (statAbillity != -1)
                {
                    var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);

                    var info = abilityInfo.Value;
                    info.AbilityIndex = 0;

                    item.AbilitySets.Add(info);
                }

                statAbillity = int.Parse(itemList[i].GetField("StatAbilitySetIndex2").ToString());

                if (statAbillity != -1)
                {
                    var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                    var info = abilityInfo.Value;

                    info.AbilityIndex = 1;

                    item.AbilitySets.Add(info);
                }

                statAbillity = int.Parse(itemList[i].GetField("PassiveAbilitySetIndex1").ToString());

                if (statAbillity != -1)
                {
                    var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                    var info = abilityInfo.Value;

                    info.AbilityIndex = 2;

                    item.PassiveAbilitySets.Add(info);
                }

                statAbillity = int.Parse(itemList[i].GetField("PassiveAbilitySetIndex2").ToString());

                if (statAbillity != -1)
                {
                    var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                    var info = abilityInfo.Value;

                    info.AbilityIndex = 3;

                    item.PassiveAbilitySets.Add(info);
                }

                statAbillity = int.Parse(itemList[i].GetField("PassiveAbilitySetIndex3").ToString());

                if (statAbillity != -1)
                {
                    var abilityInfo = ItemAbilityData.I.GetAbility(statAbillity);
                    var info = abilityInfo.Value;

                    info.AbilityIndex = 4;

                    item.PassiveAbilitySets.Add(info);
                }

                // Items go into the other player's inventory on the profile, not the local
                // player's.
                otherUserInfo.Inventory.Add(item);
            }
        }

        // The loading indicator is cleared before the type dispatch, so every branch below,
        // including the early return for empty decks, leaves it off.
        CFunc.Loading(false);

        if (type == EUtil.ReqUserInfoType.GuildBattleInfo)
        {
            // For guild battles the profile is stored as the opponent and the battle starts at
            // once if the guild battle screen is open; otherwise it is only stored.
            Managers.I.UserInfo.OtherUserInfoData = otherUserInfo;
            if (UIGuildBattle.GetActive())
                UIGuildBattle.GetInst().StartGuildBattle();
        }
        else if (type == EUtil.ReqUserInfoType.SearchUserInfo || type == EUtil.ReqUserInfoType.UserInfo)
        {
            Managers.I.UserInfo.OtherUserInfoData = otherUserInfo;
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.UserInfo, EUtil.MainUIMode.TopMenu);
        }
        else if (type == EUtil.ReqUserInfoType.AIPvpBattleInfo || type == EUtil.ReqUserInfoType.RealPvpBattleInfo || type == EUtil.ReqUserInfoType.FriendPvpBattleInfo)
        {
            // For PvP types, each of the first three decks must exist and be non-empty. The first
            // failing deck shows an error popup and stops the flow before any battle setup.
            for (int i = 0; i < 3; ++i)
            {
                if (otherUserInfo.deckInfos[i] == null || otherUserInfo.deckInfos[i].IsEmpty() == true)
                {
                    // The popup's callback cleans up according to mode. Real matches cancel the
                    // pending match, and AI matches clear the duel selection, store the opponent
                    // and report the battle as ended with the flag set to true. Friend matches
                    // only close the wait screen.
                    PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1239"), (result) =>
                        {
                            if(UIPvpWait.GetActive())
                                UIPvpWait.SetActive(false);

                            if (type == EUtil.ReqUserInfoType.RealPvpBattleInfo)
                            {
                                Managers.I.Web.SendCancelPvpMatch();
                            }
                            else if (type == EUtil.ReqUserInfoType.AIPvpBattleInfo)
                            {
                                Managers.I.UserInfo.duelSelectInfo.Clear();
                                Managers.I.UserInfo.OtherUserInfoData = otherUserInfo;

                                Managers.I.Web.SendEndPvp(otherUserInfo.accountID, EUtil.PvpMode.AI, true);
                            }
                        }, string.Empty, string.Empty, string.Empty);

                    return;
                }
            }

            // Success path: close PvP-related menus, store the opponent, and hide the wait, AI
            // select and result screens so only the start screen remains.
            CFunc.GetUICM().AllClose(UIManager.CloseMenuType.PvpBattle);

            Managers.I.UserInfo.OtherUserInfoData = otherUserInfo;

            if(UIPvpWait.GetActive())
                UIPvpWait.SetActive(false);

            if (UIPvpAISelect.GetActive())
                UIPvpAISelect.SetActive(false);

            if (UIPvpResult.GetActive())
                UIPvpResult.SetActive(false, null, false);

            // Battle type and PvP mode must be set before the start screen opens, since the screen
            // is shown last. AI mode also clears the previous duel selection.
            Managers.I.Battle.MainBattleType = EUtil.BattleType.Pvp;
            if (type == EUtil.ReqUserInfoType.AIPvpBattleInfo)
            {
                Managers.I.UserInfo.duelSelectInfo.Clear();
                Managers.I.Battle.PvpMode = EUtil.PvpMode.AI;
            }
            else if (type == EUtil.ReqUserInfoType.RealPvpBattleInfo)
                Managers.I.Battle.PvpMode = EUtil.PvpMode.Real;
            else if (type == EUtil.ReqUserInfoType.FriendPvpBattleInfo)
                Managers.I.Battle.PvpMode = EUtil.PvpMode.Friend;

            if (UIPvpStart.GetActive() == false)
                UIPvpStart.SetActive(true);
        }
    }

    /// <summary>
    /// Sends a request for the master role in guild GIndex on behalf of the current account.
    /// </summary>
    public void SendRequestmaster(int GIndex)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "requestmaster");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);
        jsonArray.Add(GIndex);

        if (CFunc.isWebLog) Debug.Log("SendRequestmaster !!!!");

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    /// <summary>
    /// Success only shows a confirmation popup; the callback does nothing, and no guild state is
    /// changed here.
    /// </summary>
    public void RevRequestmaster(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RevRequestmaster =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            // Unlike the other handlers, this error is also written to the error log
            // unconditionally, not only when web logging is on.
            Debug.LogError("RevRequestmaster Error!! =>" + CFunc.SetError(e.data["e"].ToString()));
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
            }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1342"), (result) =>
            {
                if (result)
                {
                    
                }
            }, string.Empty, string.Empty, string.Empty);

        CFunc.Loading(false);
    }

    /// <summary>
    /// The positional order sent is own account, target account, guild index, grade, iType, which
    /// differs from the parameter order; the server reads arguments by position.
    /// </summary>
    public void SendAppointguildgrade(int GIndex, int AccountID, GuildManager.GuildMyPosition grade, int iType)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "appointguildgrade");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);
        jsonArray.Add(AccountID);
        jsonArray.Add(GIndex);
        jsonArray.Add((int)grade);
        jsonArray.Add(iType);

        if (CFunc.isWebLog) Debug.Log("SendAppointguildgrade !!!!" + Managers.I.UserInfo.AccountID + "@@" + AccountID);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    public void RevAppointguildgrade(SocketIO.SocketIOEvent e)
    {
        if (e.data == null)
            return;

        if (CFunc.isWebLog) Debug.Log("RevAppointguildgrade =>" + e.data);

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (result) =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);

            CFunc.Loading(false);
            return;
        }

        // The reply's "type" picks the UI follow-up below: 0 resets the master view and confirms,
        // 1 refreshes the guild info screen.
        int mode = int.Parse(e.data.GetField("type").ToString());
        // "d" holds two accounts with their new grades, the acting account and the target, so both
        // sides of a grade change are applied to the cached member list in one pass.
        if (e.data.GetField("d") != null)
        {
            int guildindex = int.Parse(e.data.GetField("d")[0].GetField("guildindex").ToString());
            int accountid = int.Parse(e.data.GetField("d")[0].GetField("accountid").ToString());
            GuildManager.GuildMyPosition grade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("d")[0].GetField("grade").ToString());

            int tagetaccountid = int.Parse(e.data.GetField("d")[0].GetField("tagetaccountid").ToString());
            GuildManager.GuildMyPosition targetgrade = (GuildManager.GuildMyPosition)int.Parse(e.data.GetField("d")[0].GetField("targetgrade").ToString());

            // Members are matched by AccountID. The acting account is checked first, so if both
            // ids were equal only the acting account's grade would be applied.
            for (int i = 0; i < Managers.I.Guild.MyGuild._guildUsers.Count; i++)
            {
                var member = Managers.I.Guild.MyGuild._guildUsers[i];
                if (member.AccountID == accountid)
                {
                    member.Grade = grade;
                }
                else if (member.AccountID == tagetaccountid)
                {
                    member.Grade = targetgrade;
                }
            }

        }

        if (mode == 0)
        {
            // The master view is reset only when its screen is open; the confirmation popup is
            // shown either way.
            if (UIGuildMgr.GetActive())
            {
                UIGuildMgr.GetInst().MsterReset();
            }

            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.GuildJoin, LangData.Get("Text_1040"), LangData.Get("Text_1343"), (result) =>
            {
                if (result)
                {

                }
            }, string.Empty, string.Empty, string.Empty);
        }
        else if (mode == 1)
        {
            // Refreshes the guild info screen's member list when it is open, passing 1 to the
            // refresh.
            if (UIGuildInfo.GetActive())
                UIGuildInfo.GetInst().ResetGuildUserInfo(1);
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Sends only the current account id; the server is expected to work out the guild from it.
    /// </summary>
    public void SendGuildstate()
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        data.AddField("pN", "guildstate");

        SocketJSONObject jsonArray = new SocketJSONObject(SocketJSONObject.Type.ARRAY);

        data.AddField("arg", jsonArray);

        jsonArray.Add(Managers.I.UserInfo.AccountID);

        if (CFunc.isWebLog) Debug.Log("SendGuildstate !!!!");

        Emit("fromclient", data);
        CFunc.Loading(true);
    }
}
