/*
 * Sends socket requests and handles their replies for hero locking, hero inventory expansion,
 * master purchase, time bonus claims, video-ad rewards and cross-promotion clicks. It also holds
 * the reward parser that several of these replies share. Each Send method builds a JSON object
 * whose "pN" names the request and whose "arg" array starts with the account id, then emits it on
 * "fromclient". Each Recv handler stops on null data, logs when web logging is on, and shows an
 * error popup when the result code "e" is not "0". Otherwise it writes the server's absolute
 * values into Managers.I.UserInfo, refreshes any open screen and clears the loading overlay.
 * GetRewardItems splits a reward reply into RewardList, which is returned for display, and
 * ChangeList, which is applied to user state.
 */
using UnityEngine;
using SocketIO;
using System.Collections.Generic;
using System;
using EUtil;
using UnityEngine.SceneManagement;

//네트워크
public partial class WebManager : MonoBehaviour
{
    /// <summary>
    /// Turns a reward reply into the list shown to the player and, as a side effect, applies every
    /// state change the server reports. ChangeList entries carry current totals, which are assigned
    /// rather than added, so applying the same reply twice leaves the same state. If either list is
    /// missing it logs and returns null before touching any state, and callers here pass that null
    /// straight to the reward popup.
    /// </summary>
    public List<UserManager.RewardItem> GetRewardItems(SocketJSONObject data)
    {
        SocketJSONObject dataRewardList = data.GetField("RewardList");
        SocketJSONObject dataChangeList = data.GetField("ChangeList");

        if (dataRewardList == null || dataChangeList == null)
        {
            Debug.LogError("Not Find RewardList, ChangeList");
            return null;
        }

        List<UserManager.RewardItem> rewardItems = new List<UserManager.RewardItem>();
        // Each RewardList entry must hold Type, SubIndex, Value and ReceiveType as integer text,
        // because int.Parse throws on anything else and the method stops partway through.
        for (int i = 0; i < dataRewardList.Count; i++)
        {
            UserManager.RewardItem item = new UserManager.RewardItem();
            item.rType = (RewardType)int.Parse(dataRewardList[i].GetField("Type").ToString());
            item.SubIndex = int.Parse(dataRewardList[i].GetField("SubIndex").ToString());
            item.Value = int.Parse(dataRewardList[i].GetField("Value").ToString());
            item.ReceiveType = (RewardReceiveType)int.Parse(dataRewardList[i].GetField("ReceiveType").ToString());

            // A reward sent by mail only raises the new-post flag here. The item is still added to
            // the returned list so the popup can show it.
            if (item.ReceiveType == RewardReceiveType.Mail)
            {
                Managers.I.UserInfo.IsNewPost = true;
            }

            rewardItems.Add(item);
        }

        // Each ChangeList entry goes through two switches. The first handles point, coin and
        // evolution stone types and uses continue to skip the second. Only types it does not match
        // reach the second switch, where an unknown type is logged as "no type" and skipped.
        for (int i = 0; i < dataChangeList.Count; i++)
        {
            RewardType rType = (RewardType)int.Parse(dataChangeList[i].GetField("Type").ToString());

            switch (rType)
            {
                // Action point entries also carry the maximum and RemainSec. The HUD timer is
                // refreshed at once with the seconds formatted by SecToFullTime, while the other
                // types wait for the single HUD refresh at the end.
                case RewardType.ActionPoint:
                    int nActivePoint = int.Parse(dataChangeList[i].GetField("CurrentActionPoint").ToString());
                    int nMaxActionPoint = int.Parse(dataChangeList[i].GetField("MaxActionPoint").ToString());
                    int nRemainTime = int.Parse(dataChangeList[i].GetField("RemainSec").ToString());

                    Managers.I.UserInfo.CurrentActionPoint = nActivePoint;
                    Managers.I.UserInfo.MaxActionPoint = nMaxActionPoint;
                    Managers.I.UserInfo.ActionPointRemainTime = nRemainTime;

                    CFunc.GetHUDC().TopInfos.SetActionPoint(CFunc.SecToFullTime(Managers.I.UserInfo.ActionPointRemainTime));
                    continue;
                case RewardType.FriendshipPoint:
                    // Each case reads the field that matches its type name, except that the
                    // friendship key is spelled "FriendShipPoint" with a capital S.
                    int nFriendshipPoint = int.Parse(dataChangeList[i].GetField("FriendShipPoint").ToString());
                    Managers.I.UserInfo.FriendShipPoint = nFriendshipPoint;
                    continue;
                case RewardType.ReputationPoint:
                    int nReputationPoint = int.Parse(dataChangeList[i].GetField("ReputationPoint").ToString());
                    Managers.I.UserInfo.ReputationPoint = nReputationPoint;
                    continue;
                case RewardType.ClearTicket:
                    int nTicket = int.Parse(dataChangeList[i].GetField("ClearTicket").ToString());
                    Managers.I.UserInfo.ClearTicket = nTicket;
                    continue;
                case RewardType.DuelCoin:
                    int nDuelCoin = int.Parse(dataChangeList[i].GetField("DuelCoin").ToString());
                    Managers.I.UserInfo.DuelCoin = nDuelCoin;
                    continue;
                case RewardType.RaidCoin:
                    int nRaidCoin = int.Parse(dataChangeList[i].GetField("RaidCoin").ToString());
                    Managers.I.UserInfo.RaidCoin = nRaidCoin;
                    continue;

                case RewardType.EvolutionStoneBlue:
                    int nEvolutionStoneBlue = int.Parse(dataChangeList[i].GetField("EvolutionStoneBlue").ToString());
                    Managers.I.UserInfo.EvolutionStoneBlue = nEvolutionStoneBlue;
                    continue;
                case RewardType.EvolutionStoneRed:
                    int nEvolutionStoneRed = int.Parse(dataChangeList[i].GetField("EvolutionStoneRed").ToString());
                    Managers.I.UserInfo.EvolutionStoneRed = nEvolutionStoneRed;
                    continue;
                case RewardType.EvolutionStoneOrange:
                    int nEvolutionStoneOrange = int.Parse(dataChangeList[i].GetField("EvolutionStoneOrange").ToString());
                    Managers.I.UserInfo.EvolutionStoneOrange = nEvolutionStoneOrange;
                    continue;
                case RewardType.EvolutionStoneGreen:
                    int nEvolutionStoneGreen = int.Parse(dataChangeList[i].GetField("EvolutionStoneGreen").ToString());
                    Managers.I.UserInfo.EvolutionStoneGreen = nEvolutionStoneGreen;
                    continue;
                case RewardType.EvolutionStoneGray:
                    int nEvolutionStoneGray = int.Parse(dataChangeList[i].GetField("EvolutionStoneGray").ToString());
                    Managers.I.UserInfo.EvolutionStoneGray = nEvolutionStoneGray;
                    continue;
            }

            switch (rType)
            {
                case RewardType.Gold:
                    int nGold = int.Parse(dataChangeList[i].GetField("Gold").ToString());
                    Managers.I.UserInfo.Gold = nGold;
                    break;
                case RewardType.Jalsanix:
                    int nJalsanix = int.Parse(dataChangeList[i].GetField("Jalsanix").ToString());
                    Managers.I.UserInfo.Jalsanix = nJalsanix;
                    break;
                // A Card entry is a newly created hero. Level, experience and ids come from the
                // entry, and the owner is the current account. The three equip slots start at -1,
                // the same marker this method uses for an absent skill or ability, and IsNew is
                // set. Static stats are then copied from the local MobData table by MobIndex.
                case RewardType.Card:
                    UserManager.HeroInfo heroinfo = new UserManager.HeroInfo();
                    heroinfo.MobAccountID = int.Parse(dataChangeList[i].GetField("MobAccountID").ToString());
                    heroinfo.AccountID = Managers.I.UserInfo.AccountID;
                    heroinfo.MobLevel = int.Parse(dataChangeList[i].GetField("MobLevel").ToString());
                    heroinfo.MaxLevel = int.Parse(dataChangeList[i].GetField("MaxLevel").ToString());
                    heroinfo.MobExp = int.Parse(dataChangeList[i].GetField("MobExp").ToString());
                    heroinfo.MobIndex = int.Parse(dataChangeList[i].GetField("MobIndex").ToString());
                    heroinfo.EquipItem0 = -1;
                    heroinfo.EquipItem1 = -1;
                    heroinfo.EquipItem2 = -1;
                    heroinfo.IsNew = true;

                    // The table lookup uses the index from the server. A miss is logged and this
                    // entry is skipped, so the remaining change entries are still applied.
                    MobData.MobInfo? heroTable = MobData.I.GetMobInfo(heroinfo.MobIndex);

                    if (heroTable == null)
                    {
                        Debug.LogError(heroinfo.MobIndex);
                        break;
                    }

                    heroinfo.LeaderSkillIndex = heroTable.Value.LeaderSkillIndex;
                    heroinfo.Avoid = heroTable.Value.Avoid;
                    heroinfo.Accuracy = heroTable.Value.Accuracy;
                    heroinfo.Rating = heroTable.Value.Rating;
                    heroinfo.eProperty = heroTable.Value.eProperty;

                    heroinfo.totalValue = 0;
                    heroinfo.LeaderSkillIndex = heroTable.Value.LeaderSkillIndex;
                    heroinfo.Cost = heroTable.Value.Cost;

                    // Passive skills are packed without gaps. Table slots that are not -1 come
                    // first in table order, then the server's PassiveSkillA to D are appended when
                    // they are not -1. For example, a table of [5, -1, 7, -1] with PassiveSkillA =
                    // 9 and the rest -1 gives 5, 7, 9 in slots 0 to 2 and a count of 3.
                    int passiveSkillCount = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (heroTable.Value.PassiveSkillIndexs[j] != -1 && passiveSkillCount < 4)
                        {
                            heroinfo.PassvieSkillIndexs[passiveSkillCount] = heroTable.Value.PassiveSkillIndexs[j];
                            passiveSkillCount++;
                        }
                    }

                    int gettemp = int.Parse(dataChangeList[i].GetField("PassiveSkillA").ToString());
                    if (gettemp != -1)
                    {
                        heroinfo.PassvieSkillIndexs[passiveSkillCount] = gettemp;
                        passiveSkillCount++;
                    }

                    gettemp = int.Parse(dataChangeList[i].GetField("PassiveSkillB").ToString());
                    if (gettemp != -1)
                    {
                        heroinfo.PassvieSkillIndexs[passiveSkillCount] = gettemp;
                        passiveSkillCount++;
                    }

                    gettemp = int.Parse(dataChangeList[i].GetField("PassiveSkillC").ToString());
                    if (gettemp != -1)
                    {
                        heroinfo.PassvieSkillIndexs[passiveSkillCount] = gettemp;
                        passiveSkillCount++;
                    }

                    gettemp = int.Parse(dataChangeList[i].GetField("PassiveSkillD").ToString());
                    if (gettemp != -1)
                    {
                        heroinfo.PassvieSkillIndexs[passiveSkillCount] = gettemp;
                        passiveSkillCount++;
                    }

                    // Only entries whose MobIndex was found in the table reach this call, because
                    // a miss breaks out of the case earlier.
                    Managers.I.UserInfo.AddHeros(heroinfo, true);
                    break;

                case RewardType.CardPiece:                  // 영웅을 획득했는데 이미 가지고 있는영웅일 경우
                    {
                        // Count is the absolute piece total from the server. An existing
                        // HeroBookPiece for this MobIndex gets its Count overwritten; otherwise a
                        // new entry is appended. This path therefore never creates a second entry
                        // for the same MobIndex.
                        int MobIndex = int.Parse(dataChangeList[i].GetField("MobIndex").ToString());
                        int Count = int.Parse(dataChangeList[i].GetField("Count").ToString());

                        if (Managers.I.UserInfo.GetBookHeroPiece(MobIndex) == null)
                        {
                            UserManager.HeroBookPiece info = new UserManager.HeroBookPiece();

                            info.MobIndex = MobIndex;
                            info.Count = Count;

                            Managers.I.UserInfo.heroBookPiece.Add(info);
                        }
                        else
                        {
                            Managers.I.UserInfo.GetBookHeroPiece(MobIndex).Count = Count;
                        }
                        break;
                    }
                // A Sticker entry becomes a new, unequipped Item in the inventory. Five ability
                // set indexes are read, and each one that is not -1 is looked up in
                // ItemAbilityData and stored with AbilityIndex set to its slot. Slots 0 and 1 are
                // the two stat sets, kept in AbilitySets; slots 2 to 4 are the three passive sets,
                // kept in PassiveAbilitySets.
                case RewardType.Sticker:
                    Item getSticker = new Item();
                    getSticker.ItemAccountID = int.Parse(dataChangeList[i].GetField("SerialNumber").ToString());
                    getSticker.Index = int.Parse(dataChangeList[i].GetField("ItemIndex").ToString());
                    getSticker.Category = (ItemCategory)int.Parse(dataChangeList[i].GetField("Category").ToString());
                    getSticker.Rating = (ItemRating)int.Parse(dataChangeList[i].GetField("Rating").ToString());
                    getSticker.Name = dataChangeList[i].GetField("Name").str;

                    getSticker.IsEquip = 0;
                    int getIndex = int.Parse(dataChangeList[i].GetField("StatAbilitySetIndex1").ToString());
                    if (getIndex != -1)
                    {
                        ItemAbilityData.AbilityInfo getAbility = ItemAbilityData.I.GetAbility(getIndex).Value;
                        ItemAbilityData.AbilityInfo tempGetAbility = new ItemAbilityData.AbilityInfo();
                        tempGetAbility = getAbility;
                        tempGetAbility.AbilityIndex = 0;
                        getSticker.AbilitySets.Add(tempGetAbility);
                    }

                    getIndex = int.Parse(dataChangeList[i].GetField("StatAbilitySetIndex2").ToString());
                    if (getIndex != -1)
                    {
                        ItemAbilityData.AbilityInfo getAbility = ItemAbilityData.I.GetAbility(getIndex).Value;
                        ItemAbilityData.AbilityInfo tempGetAbility = new ItemAbilityData.AbilityInfo();
                        tempGetAbility = getAbility;
                        tempGetAbility.AbilityIndex = 1;
                        getSticker.AbilitySets.Add(tempGetAbility);
                    }

                    getIndex = int.Parse(dataChangeList[i].GetField("PassiveAbilitySetIndex1").ToString());
                    if (getIndex != -1)
                    {
                        ItemAbilityData.AbilityInfo getAbility = ItemAbilityData.I.GetAbility(getIndex).Value;
                        ItemAbilityData.AbilityInfo tempGetAbility = new ItemAbilityData.AbilityInfo();
                        tempGetAbility = getAbility;
                        tempGetAbility.AbilityIndex = 2;
                        getSticker.PassiveAbilitySets.Add(tempGetAbility);
                    }

                    getIndex = int.Parse(dataChangeList[i].GetField("PassiveAbilitySetIndex2").ToString());
                    if (getIndex != -1)
                    {
                        ItemAbilityData.AbilityInfo getAbility = ItemAbilityData.I.GetAbility(getIndex).Value;
                        ItemAbilityData.AbilityInfo tempGetAbility = new ItemAbilityData.AbilityInfo();
                        tempGetAbility = getAbility;
                        tempGetAbility.AbilityIndex = 3;
                        getSticker.PassiveAbilitySets.Add(tempGetAbility);
                    }

                    getIndex = int.Parse(dataChangeList[i].GetField("PassiveAbilitySetIndex3").ToString());
                    if (getIndex != -1)
                    {
                        ItemAbilityData.AbilityInfo getAbility = ItemAbilityData.I.GetAbility(getIndex).Value;
                        ItemAbilityData.AbilityInfo tempGetAbility = new ItemAbilityData.AbilityInfo();
                        tempGetAbility = getAbility;
                        tempGetAbility.AbilityIndex = 4;
                        getSticker.PassiveAbilitySets.Add(tempGetAbility);
                    }
                    Managers.I.UserInfo.Inventory.Add(getSticker);
                    break;

                // A Master entry only appends the index to the owned list. Unlike RecvBuyMaster,
                // it leaves the selected master unchanged.
                case RewardType.Master:
                    Managers.I.UserInfo.MasterIndexs.Add(int.Parse(dataChangeList[i].GetField("MasterIndex").ToString()));
                    break;

                default:
                    Debug.LogError("no type");
                    break;
            }
        }

        // After all entries are applied, the top bar is refreshed once for values and once for
        // profile, so every balance set above appears together.
        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.GetHUDC().TopInfos.SetProfileUpdate();

        return rewardItems;
    }

    public UserManager.HeroInfo pInfo { get; set; }

    /// <summary>
    /// Asks the server to set the lock state of one owned hero. The local hero does not change
    /// until RecvLockHero reads the echoed MobAccountID and IsLock.
    /// </summary>
    public void SendLockHero(int MobAccountID, int IsLock)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "lockhero");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        // The arg array is positional: account id first, then the hero's MobAccountID, then the
        // lock flag as an int.
        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(MobAccountID);
        arg.Add(IsLock);

        Emit("fromclient", data);
        // The overlay turned on here is turned off by the reply handler on both its success and
        // error paths.
        CFunc.Loading(true);
    }

    public void RecvLockHero(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvLockHero received: " + e.name + " " + e.data);

        // Any result code other than "0" is a failure. The text comes from CFunc.SetError, the
        // popup callback does nothing, and no user state is changed.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        // If the hero is no longer in UserInfo, the lock flag is not stored anywhere, but an open
        // card info screen is still given the new state.
        int nAccountID = int.Parse(e.data.GetField("MobAccountID").ToString());
        int nIsLock = int.Parse(e.data.GetField("IsLock").ToString());

        UserManager.HeroInfo hero = Managers.I.UserInfo.GetHero(nAccountID);
        if (hero != null)
        {
            hero.IsLock = nIsLock;
        }

        if (UICardInfos.GetActive())
        {
            UICardInfos.GetInst().LockUpdate(nIsLock);
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Requests one hero inventory expansion. The request carries only the account id, and the
    /// price and new size come from the reply.
    /// </summary>
    public void SendAddHeroInven()
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "addheroinven");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    /// <summary>
    /// Expanding the hero inventory costs Jalsanix. Both the balance and the new slot count are taken
    /// as absolute values from the reply.
    /// </summary>
    public void RecvAddHeroInven(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvAddHeroInven received: " + e.name + " " + e.data);

        // Unlike the other handlers in this file, a failure here shows a fixed localized message
        // instead of text built from the server's error code.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), LangData.Get("Text_1328"),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        Managers.I.UserInfo.Jalsanix = int.Parse(e.data.GetField("CurrentJalsanix").ToString());
        Managers.I.UserInfo.CurrentHeroInvenCount = int.Parse(e.data.GetField("HeroInvenCount").ToString());

        // The card list is refreshed only when it is already open. The HUD refresh that follows
        // shows the new Jalsanix balance.
        if (UICardList.GetActive())
        {
            UICardList.GetInst().AddInvenUpdate();
        }

        CFunc.GetHUDC().TopInfos.SetValueUpdate();

        CFunc.Loading(false);
    }

    /// <summary>
    /// Buys the master with this index. The reply states which currency was spent and its new
    /// balance.
    /// </summary>
    public void SendBuyMaster(int masterindex)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "buymaster");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(masterindex);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    void RecvBuyMaster(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvBuyMaster received: " + e.name + " " + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        // MoneyType picks which balance CurrentValue replaces. For a type outside the five cases
        // below, no balance changes, but the master is still recorded.
        MoneyType type = (MoneyType)int.Parse(e.data.GetField("MoneyType").ToString());

        int currentvalue = int.Parse(e.data.GetField("CurrentValue").ToString());
        int selectmaster = int.Parse(e.data.GetField("SelectMaster").ToString());

        switch (type)
        {
            case MoneyType.Gold:
                Managers.I.UserInfo.Gold = currentvalue;
                break;
            case MoneyType.Jalsanix:
                Managers.I.UserInfo.Jalsanix = currentvalue;
                break;
            case MoneyType.DuelCoin:
                Managers.I.UserInfo.DuelCoin = currentvalue;
                break;
            case MoneyType.FriendShipPoint:
                Managers.I.UserInfo.FriendShipPoint = currentvalue;
                break;
            case MoneyType.RaidCoin:
                Managers.I.UserInfo.RaidCoin = currentvalue;
                break;
        }

        // The bought master becomes the selected one and is also appended to the owned list.
        Managers.I.UserInfo.SelectMasterIndex = selectmaster;
        Managers.I.UserInfo.MasterIndexs.Add(selectmaster);

        if (UIMasterSelect.GetActive())
        {
            UIMasterSelect.GetInst().BuyComplete();
        }

        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);
    }

    /// <summary>
    /// Claims the final time bonus reward. Unlike SendRewardTimeBonus, it sends no target index.
    /// </summary>
    public void SendRewardTimeBonusLast()
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "rewardtimebonus_last");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    void RecvRewardTimeBonusLast(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvRewardTimeBonusLast received: " + e.name + " " + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        // Marks the last bonus as received locally. RecvTimeBonusInfo later overwrites this flag
        // with the server's IsGetLastBonus.
        Managers.I.UserInfo.timeBonus.isRecvLastTarget = 1;

        // NextState becomes the next target; RemainTimeSec and InitRemainTimeSec are its remaining
        // and starting countdowns in seconds.
        Managers.I.UserInfo.timeBonus.targetIndex = int.Parse(e.data.GetField("NextState").ToString());
        Managers.I.UserInfo.timeBonus.targetRemainTime = int.Parse(e.data.GetField("RemainTimeSec").ToString());
        Managers.I.UserInfo.timeBonus.initRemainTime = int.Parse(e.data.GetField("InitRemainTimeSec").ToString());

        // Jalsanix is set from the reply before GetRewardItems runs. A Jalsanix entry in
        // ChangeList is applied afterwards and therefore wins.
        Managers.I.UserInfo.Jalsanix = int.Parse(e.data.GetField("Jalsanix").ToString());

        // The reward table is cleared and rebuilt from GetRewardTimeBonus. If that field is
        // absent, the table stays empty rather than keeping the old rewards.
        Managers.I.UserInfo.timeBonus.rewardInfos.Clear();

        SocketJSONObject rewardTimeBonus = e.data.GetField("GetRewardTimeBonus");

        if (rewardTimeBonus != null)
        {
            for (int i = 0; i < rewardTimeBonus.Count; i++)
            {
                UserManager.TimeBonusReward reward = new UserManager.TimeBonusReward();
                reward.targetIndex = int.Parse(rewardTimeBonus[i].GetField("State").ToString());
                reward.rType = (RewardType)int.Parse(rewardTimeBonus[i].GetField("Type").ToString());
                reward.subIndex = int.Parse(rewardTimeBonus[i].GetField("SubIndex").ToString());
                reward.nValue = int.Parse(rewardTimeBonus[i].GetField("Value").ToString());

                Managers.I.UserInfo.timeBonus.rewardInfos.Add(reward);
            }
        }

        // GetRewardItems applies ChangeList and returns RewardList. The result goes straight to
        // the reward popup as a TimeBonus reward with -1 as the third argument.
        List<UserManager.RewardItem> rewardItems = GetRewardItems(e.data);
        UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardItems);

        // The time bonus screen is refreshed only if it is already open; this reply never opens
        // it.
        if (UITimeBonus.GetActive())
        {
            UITimeBonus.GetInst().UpdateBonus();
        }

        CFunc.GetHUDC().TopInfos.SetValueUpdate();
        CFunc.Loading(false);
    }

    /// <summary>
    /// Claims the time bonus reward at targetindex, sent after the account id.
    /// </summary>
    public void SendRewardTimeBonus(int targetindex)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "rewardtimebonus");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(targetindex);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    /// <summary>
    /// Same as the last-bonus handler, except that it does not touch isRecvLastTarget, Jalsanix or the
    /// HUD, and relies on GetRewardItems to apply the currency changes.
    /// </summary>
    void RecvRewardTimeBonus(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvRewardTimeBonus received: " + e.name + " " + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        // The next target and both countdowns are replaced, in seconds, just as in the last-bonus
        // handler.
        Managers.I.UserInfo.timeBonus.targetIndex = int.Parse(e.data.GetField("NextState").ToString());
        Managers.I.UserInfo.timeBonus.targetRemainTime = int.Parse(e.data.GetField("RemainTimeSec").ToString());
        Managers.I.UserInfo.timeBonus.initRemainTime = int.Parse(e.data.GetField("InitRemainTimeSec").ToString());

        // The reward table is rebuilt from scratch. A reply without GetRewardTimeBonus leaves it
        // empty.
        Managers.I.UserInfo.timeBonus.rewardInfos.Clear();

        SocketJSONObject rewardTimeBonus = e.data.GetField("GetRewardTimeBonus");

        if (rewardTimeBonus != null)
        {
            for (int i = 0; i < rewardTimeBonus.Count; i++)
            {
                UserManager.TimeBonusReward reward = new UserManager.TimeBonusReward();
                reward.targetIndex = int.Parse(rewardTimeBonus[i].GetField("State").ToString());
                reward.rType = (RewardType)int.Parse(rewardTimeBonus[i].GetField("Type").ToString());
                reward.subIndex = int.Parse(rewardTimeBonus[i].GetField("SubIndex").ToString());
                reward.nValue = int.Parse(rewardTimeBonus[i].GetField("Value").ToString());

                Managers.I.UserInfo.timeBonus.rewardInfos.Add(reward);
            }
        }

        List<UserManager.RewardItem> rewardItems = GetRewardItems(e.data);
        UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardItems);

        if (UITimeBonus.GetActive())
        {
            UITimeBonus.GetInst().UpdateBonus();
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Requests the full time bonus state. The reply either opens the time bonus screen or
    /// refreshes it.
    /// </summary>
    public void SendTimeBonusInfo()
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "timebonusinfo");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    void RecvTimeBonusInfo(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvTimeBonusInfo received: " + e.name + " " + e.data);

        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.sellhero, LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
                   delegate (bool result)
                   {
                   });
            CFunc.Loading(false);
            return;
        }

        // This is the only handler here that sets mobIndex and takes isRecvLastTarget from the
        // server, so it resynchronises every time bonus field the claim handlers change.
        Managers.I.UserInfo.timeBonus.mobIndex = int.Parse(e.data.GetField("MobIndex").ToString());
        Managers.I.UserInfo.timeBonus.targetIndex = int.Parse(e.data.GetField("State").ToString());
        Managers.I.UserInfo.timeBonus.isRecvLastTarget = int.Parse(e.data.GetField("IsGetLastBonus").ToString());
        Managers.I.UserInfo.timeBonus.targetRemainTime = int.Parse(e.data.GetField("RemainTimeSec").ToString());
        Managers.I.UserInfo.timeBonus.initRemainTime = int.Parse(e.data.GetField("InitRemainTimeSec").ToString());

        Managers.I.UserInfo.timeBonus.rewardInfos.Clear();

        SocketJSONObject rewardTimeBonus = e.data.GetField("GetRewardTimeBonus");

        if (rewardTimeBonus != null)
        {
            for (int i = 0; i < rewardTimeBonus.Count; i++)
            {
                UserManager.TimeBonusReward reward = new UserManager.TimeBonusReward();
                reward.targetIndex = int.Parse(rewardTimeBonus[i].GetField("State").ToString());
                reward.rType = (RewardType)int.Parse(rewardTimeBonus[i].GetField("Type").ToString());
                reward.subIndex = int.Parse(rewardTimeBonus[i].GetField("SubIndex").ToString());
                reward.nValue = int.Parse(rewardTimeBonus[i].GetField("Value").ToString());

                Managers.I.UserInfo.timeBonus.rewardInfos.Add(reward);
            }
        }

        // Unlike the two claim handlers, this reply opens the time bonus screen when it is closed;
        // when it is open, the screen is only refreshed.
        if (UITimeBonus.GetActive() == false)
        {
            UITimeBonus.SetActive(true);
        }
        else
        {
            UITimeBonus.GetInst().UpdateBonus();
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Reports a watched video ad. Only the account id and the zone type as an int are sent in arg.
    /// </summary>
    public void SendShowVideoReward(AdsManager.AdsZoneType type, int pieceDungeonIndex, int nDiff)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "sendadreward");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add((int)type);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }

    public void RecvShowVideoReward(SocketIOEvent e)
    {
        if (e.data == null) { return; }

        if (CFunc.isWebLog)
            Debug.Log("RecvShowVideoReward received: " + e.name + " " + e.data);

        // On failure, a localized message is shown. Its callback still calls SuccessVideo on
        // whichever result or daily dungeon ready screens are open, so those screens go on as they
        // would after a successful video.
        if (e.data["e"].ToString().Equals("0") == false)
        {
            PopupManager.P.ShowPopup(PopType.Decide, PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1330"),
                   delegate (bool result)
                   {
                       if (UIResult.GetActive())
                       {
                           UIResult.GetInst().SuccessVideo();
                       }

                       if (UIResultPiece.GetActive())
                       {
                           UIResultPiece.GetInst().SuccessVideo();
                       }

                       if (UIDailyDungeonBattleReady.GetActive())
                       {
                           UIDailyDungeonBattleReady.GetInst().SuccessVideo();
                       }
                   });
            CFunc.Loading(false);
            return;
        }

        // The zone type read from the reply, not the one that was sent, picks how the reward is
        // applied. A zone type without a case here only clears the overlay.
        AdsManager.AdsZoneType type = (AdsManager.AdsZoneType)int.Parse(e.data.GetField("ADsZoneType").ToString());
        switch (type)
        {
            case AdsManager.AdsZoneType.NormalDungeon:
                // Normal dungeon rewards go through the shared parser, so balances come from
                // ChangeList and the popup lists RewardList.
                List<UserManager.RewardItem> rewardItems = GetRewardItems(e.data);
                UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardItems);

                if (UIResult.GetActive())
                {
                    UIResult.GetInst().SuccessVideo();
                }
                break;
            case AdsManager.AdsZoneType.PieceDungeon:
                SocketJSONObject info = e.data.GetField("Info");
                if(info != null)
                {
                    // For the piece dungeon, the gold balance is set to CurrentGold. The popup
                    // shows one gold item built here, with ClearGold as its amount and its other
                    // fields left at their defaults. If Info is missing, gold is unchanged and no
                    // popup opens, but an open piece result screen is still told the video
                    // succeeded.
                    Managers.I.UserInfo.Gold = int.Parse(info.GetField("CurrentGold").ToString());

                    List<UserManager.RewardItem> GoldReward = new List<UserManager.RewardItem>();
                    UserManager.RewardItem goldItem = new UserManager.RewardItem();
                    goldItem.rType = RewardType.Gold;
                    goldItem.Value = int.Parse(info.GetField("ClearGold").ToString());
                    GoldReward.Add(goldItem);

                    UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, GoldReward);
                }
                if (UIResultPiece.GetActive())
                {
                    UIResultPiece.GetInst().SuccessVideo();
                }
                break;
            case AdsManager.AdsZoneType.DailyDungeon:
                SocketJSONObject dailyInfo = e.data.GetField("Info");
                if (dailyInfo != null)
                {
                    // For the daily dungeon, the join limit, join count and video count are
                    // replaced from Info, and no reward popup is shown.
                    Managers.I.UserInfo.DailyMaxJoinCount = int.Parse(dailyInfo.GetField("DailyDungeonMaxJoinCount").ToString());
                    Managers.I.UserInfo.DailyJoinCount = int.Parse(dailyInfo.GetField("DailyDungeonJoinCount").ToString());
                    Managers.I.UserInfo.DailyDungeonVideoCount = int.Parse(dailyInfo.GetField("VideoCount").ToString());
                }
                if (UIDailyDungeonBattleReady.GetActive())
                {
                    UIDailyDungeonBattleReady.GetInst().SuccessVideo();
                }
                break;
        }

        CFunc.Loading(false);
    }

    /// <summary>
    /// Reports a click on a cross-promotion entry identified by appkey. Unlike the other requests,
    /// it does not turn on the loading overlay.
    /// </summary>
    public void SendClickCrossShock(string appkey)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "clickcrossshock");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(appkey);

        Emit("fromclient", data);
    }

    /// <summary>
    /// Claims the cross-promotion reward for count. The loading overlay is turned on as with the
    /// other reward requests.
    /// </summary>
    public void SendRewardCrossShock(int count)
    {
        SocketJSONObject data = new SocketJSONObject(SocketJSONObject.Type.OBJECT);

        data.AddField("pN", "rewardcrossshock");

        SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        data.AddField("arg", arg);

        arg.Add(Managers.I.UserInfo.AccountID);
        arg.Add(count);

        Emit("fromclient", data);
        CFunc.Loading(true);
    }
}
