/*
 * Socket.IO request and response handlers for dungeon entry, hero manufacture results, boss raids,
 * town state and the friendship PvP list. Each Send method builds an object whose "pN" holds a
 * command name and whose "arg" array starts with the local AccountID, then emits it on
 * "fromclient". Each Recv method logs when CFunc.isWebLog is set and checks the "e" code; anything
 * other than "0" shows an error popup and returns before any state changes. On success it copies
 * server values into shared state on the Managers singleton (UserInfo, Battle, Stage, BossRaid,
 * TimeEvent) and CFunc statics, then refreshes whichever related UI is open. Some sends turn on
 * the loading indicator with CFunc.Loading(true), and their receivers turn it off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

public partial class WebManager : MonoBehaviour
{
#region Alpha

/// <summary>
/// 서버 이벤트 수신 처리.
/// </summary>
/// <param name="e">서버에서 온 Json메세지.</param>
public void RecvManufacturehero(SocketIO.SocketIOEvent e)
{
    // Logging is only done when CFunc.isWebLog is set, so the raw payload is printed only in that
    // mode.
    if (CFunc.isWebLog)
        Debug.Log("RevManufacturehero =>" + e.data);
    // The error code is compared as text, so only an exact "0" counts as success. Any other code
    // shows a localized error popup whose text comes from CFunc.SetError, has an empty callback,
    // and returns before any local state is touched.
    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None,
           LangData.Get("Text_38"),//오류 
           CFunc.SetError(e.data["e"].ToString()), (result) =>
           {
           }, string.Empty, string.Empty, string.Empty);
        return;
    }
    SocketJSONObject Info = e.data.GetField("Info");
    if (Info != null)
    {
        // Gold is replaced with the server's CurrentGold rather than adjusted by a cost, so the
        // client total always matches the server after crafting.
        SingletonMono<Managers>.I.UserInfo.Gold = int.Parse(Info.GetField("CurrentGold").ToString());
        int mobIndex = int.Parse(Info.GetField("ProductionHeroIndex").ToString());
        int count = int.Parse(Info.GetField("CurrentPieceCount").ToString());
        // Every heroBookPiece entry whose MobIndex matches gets the new piece count. If no entry
        // matches, nothing is updated and no entry is added.
        for (int i = 0; i < SingletonMono<Managers>.I.UserInfo.heroBookPiece.Count; i++)
        {
            if (SingletonMono<Managers>.I.UserInfo.heroBookPiece[i].MobIndex == mobIndex)
                SingletonMono<Managers>.I.UserInfo.heroBookPiece[i].Count = count;
        }
    }

    SocketJSONObject AddHero = e.data.GetField("AddHero");
    if (AddHero != null)
    {
        // The new hero takes its IDs from the server and its fixed stats from MobData. Level,
        // experience and totalValue start at their initial values, and IsNew is set.
        UserManager.HeroInfo hero = new UserManager.HeroInfo();
        hero.MobAccountID = int.Parse(AddHero.GetField("MobAccountID").ToString());
        hero.AccountID = SingletonMono<Managers>.I.UserInfo.AccountID;
        hero.MobLevel = 1;
        hero.MaxLevel = EtcData.MonsterBasicMAXLevel;
        hero.MobExp = 0;
        hero.MobIndex = int.Parse(AddHero.GetField("MobIndex").ToString());
        hero.IsNew = true;
        // The MobIndex sent by the server must exist in MobData, because reading .Value on a null
        // result throws InvalidOperationException.
        MobData.MobInfo? mob = MobData.I.GetMobInfo(hero.MobIndex);
        hero.Avoid = mob.Value.Avoid;
        hero.Accuracy = mob.Value.Accuracy;
        hero.Rating = mob.Value.Rating;
        hero.eProperty = mob.Value.eProperty;
        hero.LeaderSkillIndex = mob.Value.LeaderSkillIndex;
        hero.Cost = mob.Value.Cost;
        hero.totalValue = 0.0f;
        hero.MobLevel = 1;
        int skillCount = 0;
        // Base passive skills from MobData are packed toward the front, skipping -1 entries. For
        // example, base {5, -1, 7, -1} fills slots 0 = 5 and 1 = 7 and leaves skillCount at 2.
        for (int i = 0; i < 4; i++)
        {
            if (mob.Value.PassiveSkillIndexs[i] != -1 && skillCount < 4)
            {
                hero.PassvieSkillIndexs[skillCount] = mob.Value.PassiveSkillIndexs[i];
                skillCount++;
            }
        }
        // Server-rolled skills A to D are appended after the packed base skills, and -1 means
        // none. Continuing the example, A = 12, B = -1, C = 3 gives slot 2 = 12, slot 3 = 3 and
        // skillCount 4.
        int index = int.Parse(AddHero.GetField("PassiveSkillA").ToString());
        if (index != -1)
        {
            hero.PassvieSkillIndexs[skillCount] = index;
            skillCount++;
        }
        index = int.Parse(AddHero.GetField("PassiveSkillB").ToString());
        if (index != -1)
        {
            hero.PassvieSkillIndexs[skillCount] = index;
            skillCount++;
        }
        index = int.Parse(AddHero.GetField("PassiveSkillC").ToString());
        if (index != -1)
        {
            hero.PassvieSkillIndexs[skillCount] = index;
            skillCount++;
        }
        index = int.Parse(AddHero.GetField("PassiveSkillD").ToString());
        if (index != -1)
        {
            hero.PassvieSkillIndexs[skillCount] = index;
            skillCount++;
        }
        SingletonMono<Managers>.I.UserInfo.AddHeros(hero, false);
    }

    SocketJSONObject newInfo = e.data.GetField("NewInfo");
    if (newInfo != null)
    {
        // The Jalsanix reward popup only appears when IsNew is greater than 0. CurrentJalsanix replaces
        // the local total, and the top HUD is refreshed before the popup is shown.
        int isNew = int.Parse(newInfo.GetField("IsNew").ToString());
        if (isNew > 0)
        {
            // These fields are read only when IsNew is positive, so they are needed in the payload
            // only in that case.
            int mobIndex = int.Parse(newInfo.GetField("MobIndex").ToString());
            int jalsanix = int.Parse(newInfo.GetField("GetJalsanix").ToString());
            SingletonMono<Managers>.I.UserInfo.Jalsanix = int.Parse(newInfo.GetField("CurrentJalsanix").ToString());
            CFunc.GetHUDC().TopInfos.SetValueUpdate();
            UIGetJalsanixPopup.SetActive(true, LangData.Get("Text_889"), LangData.Get("Text_890"), mobIndex, jalsanix, LangData.Get("Text_892"), LangData.Get("Text_48"));
        }
    }
    // The manufacture screen is told to show its result last, after gold, piece counts, the hero
    // list and Jalsanix have all been updated.
    if (UIManufacture.GetActive())
    {
        UIManufacture.GetInst().Result();
    }
}

/// <summary>
/// The server reads the arg array by position. The order is AccountID, the dungeon type as an int,
/// isTutorial, DungeonIndex, Level, isbuff, isCapture, isMasterSkill. The type comes before
/// isTutorial even though the parameters list them the other way round. Optional values default to
/// 0.
/// </summary>
public void SendStartcontent(int isTutorial, EUtil.DungeonType dType, int DungeonIndex = 0, int Level = 0, int isbuff = 0, int isCapture = 0, int isMasterSkill = 0)
{
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "startcontent");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    Args.Add((int)dType);
    Args.Add(isTutorial);
    Args.Add(DungeonIndex);
    Args.Add(Level);
    Args.Add(isbuff);
    Args.Add(isCapture);
    Args.Add(isMasterSkill);

    if (CFunc.isWebLog)
        Debug.Log("SendStartcontent !!!!");
    Emit("fromclient", pN);
}
public void RecvStartcontent(SocketIO.SocketIOEvent e) //스테이지 입장
{
    // The loading indicator is cleared before the error check, so it is also removed when the
    // server rejects the entry.
    CFunc.Loading(false);
    if (CFunc.isWebLog)
        Debug.Log("RecvStartcontent =>" + e.data);
    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
                LangData.Get("Text_38"),//오류 
                CFunc.SetError(e.data["e"].ToString()), (result) =>
                {
                }, string.Empty, string.Empty, string.Empty);
        return;
    }
    // Action points are replaced with the server value before the local push is rescheduled, so
    // the notification is based on the new count.
    SingletonMono<Managers>.I.UserInfo.CurrentActionPoint = int.Parse(e.data.GetField("ActionPoint").ToString());
    PlatformUtil.ActionPointLocalPush();
    // ContentType is cast straight to DungeonType. Story is tested as the number 0 below, and the
    // other types by enum value.
    EUtil.DungeonType Type = (EUtil.DungeonType)int.Parse(e.data.GetField("ContentType").ToString());
    SingletonMono<Managers>.I.UserInfo.CurrentMasterSkillPoint = int.Parse(e.data.GetField("CurrentMasterSkillPoint").ToString());
    /* Type [0 = 스토리 던전] [1 = 조각 던전] [2 = 일일 던전] */
    if (!SingletonMono<Managers>.I.UserInfo.isDungeonRePlay)
    {
        // On a first entry (isDungeonRePlay false), only counters and the open ready screen are
        // updated. The replay branch below switches the stage directly instead.
        if ((int)Type == 0)
        {
            // The story dungeon response carries HelpItem, stored as the battle-ready buff value,
            // plus new gold and Jalsanix totals that replace the local ones.
            SingletonMono<Managers>.I.Battle.BattleReadyBuffValue = int.Parse(e.data.GetField("HelpItem").ToString());
            SingletonMono<Managers>.I.UserInfo.Gold = int.Parse(e.data.GetField("CurrentGold").ToString());
            SingletonMono<Managers>.I.UserInfo.Jalsanix = int.Parse(e.data.GetField("CurrentJalsanix").ToString());
            // The ready screen is refreshed only if it is open. Otherwise the new values wait in
            // UserInfo.
            if (UIDungeonBattleReady.GetActive())
                UIDungeonBattleReady.GetInst().SetDungeonIn();
            // Achievements are incremented only when the platform's local user is authenticated.
            if (Social.localUser.authenticated)
                PlatformUtil.IncrementAchievement("YOUR_ACHIEVEMENT_ID_STORY_DUNGEON");
        }
        else if (Type == EUtil.DungeonType.Piece)
        {
            if (UIPieceDungeonBattleReady.GetActive())
                UIPieceDungeonBattleReady.GetInst().SetDungeonIn();
            // The piece dungeon entry is looked up first. If the day changed, all piece dungeons
            // are reset, and then the server's join counts are written into that entry.
            int Index = int.Parse(e.data.GetField("DungonIndex").ToString());
            UserManager.PieceDungeonInfo pi = SingletonMono<Managers>.I.UserInfo.GetPieceDungeon(Index);
            // An IsChangeDay of 1 marks a daily rollover, and any other value leaves stored counts
            // alone.
            int bday = int.Parse(e.data.GetField("IsChangeDay").ToString());
            if (bday == 1) SingletonMono<Managers>.I.UserInfo.ResetPieceDungeon();
            pi.JoinCount = int.Parse(e.data.GetField("JoinCount").ToString());
            pi.MaxJoinCount = int.Parse(e.data.GetField("MaxJoinCount").ToString());
            if (Social.localUser.authenticated)
                PlatformUtil.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PIECE_DUNGEON");
        }
        else if (Type == EUtil.DungeonType.Daily)
        {
            // On a day change, the daily counts are reset to 0 and to the EtcData maximum.
            int bday = int.Parse(e.data.GetField("IsChangeDay").ToString());
            if (bday == 1)
            {
                SingletonMono<Managers>.I.UserInfo.DailyJoinCount = 0;
                SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount = EtcData.MAXBattleCountDailyDungeon;
            }
            int Index = int.Parse(e.data.GetField("DungonIndex").ToString());
            // The server's join counts are written after any reset, so they are the values that
            // remain.
            SingletonMono<Managers>.I.UserInfo.DailyJoinCount = int.Parse(e.data.GetField("JoinCount").ToString());
            SingletonMono<Managers>.I.UserInfo.DailyMaxJoinCount = int.Parse(e.data.GetField("MaxJoinCount").ToString());
            // The daily ready screen gets the dungeon index from the response, and only when it is
            // open.
            if (UIDailyDungeonBattleReady.GetActive()) UIDailyDungeonBattleReady.GetInst().SetDungeonIn(Index);
            if (Social.localUser.authenticated)
                PlatformUtil.IncrementAchievement("YOUR_ACHIEVEMENT_ID_DAILY_DUNGEON");
        }
    }
    else
    {
        // In replay mode, battle type, game mode and the quest and boss-map flags are set before
        // Stage.Next, so the loaded battle zone starts with a plain dungeon setup.
        SingletonMono<Managers>.I.Battle.MainBattleType = EUtil.BattleType.Dungeon;
        CFunc.eGameMode = EUtil.GameMode.Run;

        SingletonMono<Managers>.I.Battle.IsQuest = false;
        SingletonMono<Managers>.I.Map.IsBossMap = false;
        if ((int)Type == 0)
        {
            // The story map image comes from DungeonData for the current chapter and dungeon
            // index. A missing entry throws when .Value is read.
            DungeonData.DungeonInfo di = DungeonData.I.GetDungeonInfo(SingletonMono<Managers>.I.Map.CurrentChpaterIndex, SingletonMono<Managers>.I.Map.CurrentDungeonIndex).Value;
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, di.MapImage, EUtil.BGType.Black);
        }
        else if (Type == EUtil.DungeonType.Piece)
        {
            // A piece dungeon replay reloads the map that is already current, by its name.
            SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.BattleZone, SingletonMono<Managers>.I.Map.CurrentMapName, EUtil.BGType.Black);
        }

        else if (Type == EUtil.DungeonType.Daily)
        {
           
        }
    }
}


/// <summary>
/// UiVisible defaults to 1, and the receiver uses it to decide whether to open the boss raid
/// screen.
/// </summary>
public void SendBossraidlist(int UiVisible = 1)
{
    CFunc.Loading(true);
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "bossraidlist");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    Args.Add(UiVisible);
    if (CFunc.isWebLog)
        Debug.Log("SendBossraidlist !!!!");
    Emit("fromclient", pN);
}
public void RecvBossraidlist(SocketIO.SocketIOEvent e)
{
    if (CFunc.isWebLog)
        Debug.Log("RecvBossraidlist =>" + e.data);
    // As with dungeon entry, loading is cleared before the error check.
    CFunc.Loading(false);
    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
               LangData.Get("Text_38"),//오류 
               CFunc.SetError(e.data["e"].ToString()), (result) =>
               {
               }, string.Empty, string.Empty, string.Empty);
        return;
    }

    // The local raid list is cleared only after a successful response, so an error leaves the
    // previous list in place.
    SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Clear();
    SocketJSONObject MyBossRaid = e.data.GetField("MyBossRaid");
    // Without a MyBossRaid block, UiVisible keeps its default of 1 and the screen may still open.
    int UiVisible = 1;
    if (MyBossRaid != null)
    {
        // The player's own raid is kept in CFunc statics and UserInfo rather than in the list.
        CFunc.BossIndex = int.Parse(MyBossRaid.GetField("BossMobIndex").ToString());
        SingletonMono<Managers>.I.UserInfo.JoinCount = int.Parse(MyBossRaid.GetField("JoinCount").ToString());
        SingletonMono<Managers>.I.UserInfo.IsEnd = int.Parse(MyBossRaid.GetField("IsEnd").ToString());
        CFunc.BossRemainTime = int.Parse(MyBossRaid.GetField("RemainTime").ToString());
        // IsEnd = 1 moves to Reward. Otherwise a remaining time of zero or less moves to None. In
        // any other case eBossRaidState keeps its current value.
        if (SingletonMono<Managers>.I.UserInfo.IsEnd == 1)
            CFunc.eBossRaidState = EUtil.BossRaidState.Reward;
        else if (CFunc.BossRemainTime <= 0)
            CFunc.eBossRaidState = EUtil.BossRaidState.None;
        // The light map is changed after the raid state is set, so the change sees the new state.
        SingletonMono<Managers>.I.Stage.LightMapChange();
        UiVisible = int.Parse(MyBossRaid.GetField("UiVisible").ToString());
    }

    SocketJSONObject BossRaidList = e.data.GetField("BossRaidList");
    if (BossRaidList != null)
    {
        for (int i = 0; i < BossRaidList.Count; i++)
        {
            int Index = int.Parse(BossRaidList[i].GetField("Index").ToString());
            int AccountID = int.Parse(BossRaidList[i].GetField("AccountID").ToString());
            string NickName = BossRaidList[i].GetField("NickName").str;
            int BossMobIndex = int.Parse(BossRaidList[i].GetField("BossMobIndex").ToString());
            int BossTotalHP = int.Parse(BossRaidList[i].GetField("BossTotalHP").ToString());
            int BossRemainHP = int.Parse(BossRaidList[i].GetField("BossRemainHP").ToString());
            int JoinUserCount = int.Parse(BossRaidList[i].GetField("JoinUserCount").ToString());
            int Level = int.Parse(BossRaidList[i].GetField("Level").ToString());
            int IsActive = int.Parse(BossRaidList[i].GetField("IsActive").ToString());
            int RemainTime = int.Parse(BossRaidList[i].GetField("RemainTime").ToString());
            // Other players' raids show RemainTime reduced by EtcData.RaidBossTimeStep2 and
            // clamped at 0. For example, with a step of 300, 500 becomes 200 and 100 becomes 0.
            if (AccountID != SingletonMono<Managers>.I.UserInfo.AccountID)
            {
                RemainTime -= EtcData.RaidBossTimeStep2;
                if (RemainTime <= 0)
                    RemainTime = 0;
            }
            // The player's own raid is always kept. Others are kept only when IsActive is nonzero.
            if (AccountID == SingletonMono<Managers>.I.UserInfo.AccountID || IsActive != 0)
            {
                UserManager.BossRaidInfo bi = new UserManager.BossRaidInfo();
                bi.Index = Index;
                bi.AccountID = AccountID;
                bi.NickName = NickName;
                bi.BossMobIndex = BossMobIndex;
                bi.BossTotalHP = BossTotalHP;
                bi.BossRemainHP = BossRemainHP;
                bi.JoinUserCount = JoinUserCount;
                bi.Level = Level;
                bi.IsActive = IsActive;
                bi.RemainTime = RemainTime;
                // A raid whose remaining time has reached 0 gets state None, and every other kept
                // raid gets MyBattle.
                if (bi.RemainTime <= 0)
                    bi.bState = EUtil.BossRaidState.None;
                else
                    bi.bState = EUtil.BossRaidState.MyBattle;
                SingletonMono<Managers>.I.UserInfo.BossRaidInfos.Add(bi);
            }
        }
        // The list is sorted by remaining time, longest first, and replaced with a new List.
        // OrderByDescending is stable, so ties keep server order.
        SingletonMono<Managers>.I.UserInfo.BossRaidInfos = SingletonMono<Managers>.I.UserInfo.BossRaidInfos.OrderByDescending(go => go.RemainTime).ToList();
    }

    // With UiVisible 1, the boss raid screen is opened only if it is closed. With any other value,
    // an open screen is reset to show the new list. An open screen with UiVisible 1 is left as it
    // is.
    if (UiVisible == 1)
    {
        if (!UIBossRaid.GetActive())
            CFunc.GetUICM().SetUICommand(UIManager.UICommand.BossRaid, EUtil.MainUIMode.TopMenu);
    }
    else if (UIBossRaid.GetActive())
    {
        UIBossRaid.GetInst().Reset();
    }
}
/// <summary>
/// The arg array is AccountID, the raid owner's AccountID, the raid index, then the hit amount as a
/// float.
/// </summary>
public void SendHitBossRaid(int OwnerAccountID, int BossRaidIndex, float Hitpoint)
{
    CFunc.Loading(true);
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "hitbossraid");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    Args.Add(OwnerAccountID);
    Args.Add(BossRaidIndex);
    Args.Add(Hitpoint);
    if (CFunc.isWebLog)
        Debug.Log("SendHitBossRaid !!!!");
    Emit("fromclient", pN);
}
public void RecvHitBossRaid(SocketIO.SocketIOEvent e)
{
    CFunc.Loading(false);
    if (CFunc.isWebLog)
        Debug.Log("RecvHitBossRaid =>" + e.data);
    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
               LangData.Get("Text_38"),//오류 
               CFunc.SetError(e.data["e"].ToString()), (result) =>
               {
               }, string.Empty, string.Empty, string.Empty);
        return;
    }

    SocketJSONObject Info = e.data.GetField("Info");
    if (Info != null)
    {
        // Reward items are processed before the Jalsanix total is replaced by Info.Jalsanix, so the
        // server's value is the one that remains.
        GetRewardItems(e.data);
        SingletonMono<Managers>.I.UserInfo.Jalsanix = int.Parse(Info.GetField("Jalsanix").ToString());
        int SpendJalsanix = int.Parse(Info.GetField("SpendJalsanix").ToString());
        int BossRaidIndex = int.Parse(Info.GetField("BossRaidIndex").ToString());
        int RemainHitPoint = int.Parse(Info.GetField("RemainHitPoint").ToString());
        int HitPoint = int.Parse(Info.GetField("HitPoint").ToString());
        int GetRaidCoin = int.Parse(Info.GetField("GetRaidCoin").ToString());
        // The raid is found in the local BossRaidInfos, so a raid list must have been loaded
        // before a hit result arrives.
        UserManager.BossRaidInfo bi = SingletonMono<Managers>.I.UserInfo.GetBossRaidInfoFromRaidIndex(BossRaidIndex);
        // The hit amount is added back to the server's remaining HP, clamped at 0, to get the boss
        // HP before this hit. For example, 700 remaining and a 300 hit gives 1000. The hit itself
        // goes separately into BossRaidResultDamage.
        int value = RemainHitPoint + HitPoint;
        bi.BossRemainHP = Mathf.Max(0, value);
        SingletonMono<Managers>.I.BossRaid.BossRaidResultDamage = HitPoint;
        SingletonMono<Managers>.I.BossRaid.CurrentBossRaidIndex = BossRaidIndex;
        // StartBossRaid is called last, after the pre-hit HP, the damage and the current raid
        // index are all set.
        SingletonMono<Managers>.I.BossRaid.StartBossRaid(bi);
    }
}
/// <summary>
/// Unlike the raid list request, this sends only the AccountID and does not show the loading
/// indicator.
/// </summary>
public void SendTownstate()
{
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "townstate");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);

    if (CFunc.isWebLog)
        Debug.Log("SendTownstate !!!!");
    Emit("fromclient", pN);
}
public void RecvTownstate(SocketIO.SocketIOEvent e)
{
    if (CFunc.isWebLog)
        Debug.Log("RecvTownstate =>" + e.data);


    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
               LangData.Get("Text_38"),//오류 
               CFunc.SetError(e.data["e"].ToString()), (result) =>
               {
               }, string.Empty, string.Empty, string.Empty);
        return;
    }

    // BossRaid is read with no null check, so the response must always contain it with BossIndex,
    // RemainSec and IsFriendNew.
    SocketJSONObject BossRaid = e.data.GetField("BossRaid");

    CFunc.BossIndex = int.Parse(BossRaid.GetField("BossIndex").ToString());
    CFunc.BossRemainTime = int.Parse(BossRaid.GetField("RemainSec").ToString());

    int IsFriendNew = int.Parse(BossRaid.GetField("IsFriendNew").ToString());
    SingletonMono<Managers>.I.UserInfo.IsNewFriendRaid = IsFriendNew == 1;

    SocketJSONObject GameState = e.data.GetField("GameState");
    bool IsEvent = false;
    // IsEvent stays false unless GameState passes the library's bool conversion and its IsEvent
    // field is 1. The GameState flags are updated only in that case.
    if ((bool)GameState)
    {
        SingletonMono<Managers>.I.UserInfo.IsNewPost = int.Parse(GameState.GetField("IsNewPost").ToString()) == 1;
        SingletonMono<Managers>.I.UserInfo.IsRequestFriend = int.Parse(GameState.GetField("IsRequestFriend").ToString()) == 1;
        SingletonMono<Managers>.I.UserInfo.IsPvPCount = int.Parse(GameState.GetField("IsPvPCount").ToString()) == 1;
        SingletonMono<Managers>.I.UserInfo.IsFreeProduct = int.Parse(GameState.GetField("IsFreeProduct").ToString()) == 1;
        IsEvent = int.Parse(GameState.GetField("IsEvent").ToString()) == 1;
    }
    // When events are off, TimeEvents is set to null. When IsEvent is 1 but EventTime is missing,
    // the existing event data is left untouched.
    if (IsEvent)
    {
        SocketJSONObject EventTime = e.data.GetField("EventTime");
        if (EventTime != null)
        {
            // The event container is created on first use, so later responses reuse the same
            // object.
            if (SingletonMono<Managers>.I.TimeEvent.TimeEvents == null)
                SingletonMono<Managers>.I.TimeEvent.TimeEvents = new TimeEventManager.TimeEventData();

            SingletonMono<Managers>.I.TimeEvent.TimeEvents.startRemainTime = int.Parse(EventTime.GetField("RemainNoticeTimeSec").ToString());
            SingletonMono<Managers>.I.TimeEvent.TimeEvents.endRemainTime = int.Parse(EventTime.GetField("RemainEndTimeSec").ToString());
            SocketJSONObject EventInfo = e.data.GetField("EventInfo");
            // Events are cleared after the notice and end times are set, and then rebuilt from
            // EventInfo. Without EventInfo the event list stays empty.
            SingletonMono<Managers>.I.TimeEvent.TimeEvents.Clear();
            if (EventInfo != null)
            {
                for (int i = 0; i < EventInfo.Count; i++)
                {
                    TimeEventManager.TimeEventType tType = (TimeEventManager.TimeEventType)int.Parse(EventInfo[i].GetField("EventType").ToString());
                    TimeEventManager.TimeEventContents cType = (TimeEventManager.TimeEventContents)int.Parse(EventInfo[i].GetField("ContentsIndex").ToString());
                    // Values is parsed with the invariant culture, so "1.5" reads as 1.5 even on
                    // devices whose locale uses a comma for decimals.
                    float value = float.Parse(EventInfo[i].GetField("Values").ToString(), CultureInfo.InvariantCulture);
                    // ContentsValue starts from its default and then takes the content type and
                    // value before being added under its event type.
                    TimeEventManager.TimeEventData.ContentsValue cValue = default(TimeEventManager.TimeEventData.ContentsValue);
                    cValue.contents = cType;
                    cValue.value = value;
                    SingletonMono<Managers>.I.TimeEvent.TimeEvents.AddEvent(tType, cValue);
                }
            }
        }
    }
    else
    {
        SingletonMono<Managers>.I.TimeEvent.TimeEvents = null;
    }


    // The time bonus is updated only when present. The server's State field is stored as
    // targetIndex.
    SocketJSONObject TimeBonus = e.data.GetField("TimeBonus");
    if (TimeBonus != null)
    {
        SingletonMono<Managers>.I.UserInfo.timeBonus.mobIndex = int.Parse(TimeBonus.GetField("MobIndex").ToString());
        SingletonMono<Managers>.I.UserInfo.timeBonus.targetIndex = int.Parse(TimeBonus.GetField("State").ToString());
        SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime = int.Parse(TimeBonus.GetField("RemainTimeSec").ToString());
        SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime = int.Parse(TimeBonus.GetField("InitRemainTimeSec").ToString());
        SingletonMono<Managers>.I.UserInfo.timeBonus.isRecvLastTarget = int.Parse(TimeBonus.GetField("IsGetLastBonus").ToString());
    }
    // ServerTownDataAfter runs on every successful response, whether or not events or a time bonus
    // were present. An error return skips it.
    SingletonMono<Managers>.I.Stage.ServerTownDataAfter();
}
public void SendFindbossraid()
{
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "findbossraid");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    if (CFunc.isWebLog)
        Debug.Log("SendFindbossraid !!!!");
    Emit("fromclient", pN);
}
/// <summary>
/// This receiver does not touch the loading indicator.
/// </summary>
public void RecvFindbossraid(SocketIO.SocketIOEvent e)
{
    if (CFunc.isWebLog)
        Debug.Log("RecvFindbossraid =>" + e.data);

    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
                LangData.Get("Text_38"),//오류 
                CFunc.SetError(e.data["e"].ToString()), (result) =>
                {
                }, string.Empty, string.Empty, string.Empty);
        return;
    }
    CFunc.BossIndex = int.Parse(e.data.GetField("BossMobIndex").ToString());
    int BossLv = int.Parse(e.data.GetField("BossLevel").ToString());

    // A BossMobIndex of -1 means no boss was found and the state becomes None. Any other index
    // starts a FriendBattle.
    if (CFunc.BossIndex == -1)
    {
        CFunc.eBossRaidState = EUtil.BossRaidState.None;
    }
    else
    {
        CFunc.eBossRaidState = EUtil.BossRaidState.FriendBattle;
    }
    // The village stage is loaded in both cases, so it picks up the new boss index and state.
    SingletonMono<Managers>.I.Stage.Next(EUtil.MapType.Village, "Village", EUtil.BGType.Black);
}
/// <summary>
/// The arg array is AccountID, the raid owner's AccountID, then the raid index.
/// </summary>
public void SendBossraidjoinuser(int OwnerAccountID, int BossRaidIndex)
{
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "bossraidjoinuser");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    Args.Add(OwnerAccountID);
    Args.Add(BossRaidIndex);
    if (CFunc.isWebLog)
        Debug.Log("SendBossraidjoinuser !!!!");
    Emit("fromclient", pN);
}
public void RecvBossraidjoinuser(SocketIO.SocketIOEvent e)
{
    if (CFunc.isWebLog)
        Debug.Log("RecvBossraidjoinuser =>" + e.data);

    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
                LangData.Get("Text_38"),//오류 
                CFunc.SetError(e.data["e"].ToString()), (result) =>
                {
                }, string.Empty, string.Empty, string.Empty);
        return;
    }
    // The participant list is cleared and rebuilt from BossJoinUserList, which is read without a
    // null check and must be present on success.
    SingletonMono<Managers>.I.UserInfo.BossRaidUserInfos.Clear();
    int TotalBossHP = int.Parse(e.data.GetField("TotalBossHP").ToString());
    int OwnerAccountID = int.Parse(e.data.GetField("OwnerAccountID").ToString());
    SocketJSONObject AddBossRaid = e.data.GetField("BossJoinUserList");

    for (int i = 0; i < AddBossRaid.Count; i++)
    {
        UserManager.BossRaidUserInfo hero = new UserManager.BossRaidUserInfo();
        hero.MasterIndex = int.Parse(AddBossRaid[i].GetField("MasterIndex").ToString());
        hero.Level = int.Parse(AddBossRaid[i].GetField("Level").ToString());
        hero.NickName = AddBossRaid[i].GetField("NickName").str;
        hero.TotalHit = int.Parse(AddBossRaid[i].GetField("TotalHit").ToString());
        SingletonMono<Managers>.I.UserInfo.BossRaidUserInfos.Add(hero);
    }
    // The participant popup receives the boss's total HP along with the list filled above.
    UIPopupBossRaidUserList.SetActive(true, TotalBossHP);
}
/// <summary>
/// The arg array is AccountID followed by the raid index whose reward is claimed.
/// </summary>
public void SendRewardbossraid(int BossRaidIndex)
{
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "rewardbossraid");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    Args.Add(BossRaidIndex);
    if (CFunc.isWebLog)
        Debug.Log("SendBossraidjoinuser !!!!");
    Emit("fromclient", pN);
}
/// <summary>
/// 보스 토벌 성공시 보상을 받음.
/// </summary>
/// <param name="e"></param>
public void RecvRewardbossraid(SocketIO.SocketIOEvent e)
{
    if (CFunc.isWebLog)
        Debug.Log("RecvRewardbossraid =>" + e.data);

    if (!e.data["e"].ToString().Equals("0"))
    {
        PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.DungeonIn,
               LangData.Get("Text_38"),//오류 
               CFunc.SetError(e.data["e"].ToString()), (result) =>
               {
               }, string.Empty, string.Empty, string.Empty);
        return;
    }

    // The raid state is reset to None and the light map changed before the payload is read, so
    // this happens even when Info is missing.
    CFunc.eBossRaidState = EUtil.BossRaidState.None;
    SingletonMono<Managers>.I.Stage.LightMapChange();

    SocketJSONObject Info = e.data.GetField("Info");
    // Without Info, the reward popup gets a boss index and level of -1 and an IsKill of 0.
    int BossIndex = -1;
    int BossLv = -1;
    int IsKill = 0;
    if (Info != null)
    {
        BossIndex = int.Parse(Info.GetField("BossIndex").ToString());
        BossLv = int.Parse(Info.GetField("BossLevel").ToString());
        IsKill = int.Parse(Info.GetField("IsKill").ToString());
    }
    // The reward list is built by GetRewardItems from the whole response, not only from Info.
    List<UserManager.RewardItem> reward = GetRewardItems(e.data);
    UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.BossRaid, -1, reward, BossIndex, BossLv, IsKill);

    // An open boss raid screen is reset so it stops showing the claimed raid.
    if (UIBossRaid.GetActive())
    {
        UIBossRaid.GetInst().Reset();
    }
}
/// <summary>
/// Only the AccountID is sent, and the loading indicator is turned on while the reply is pending.
/// </summary>
public void SendFriendShipPvpList()
{
    CFunc.Loading(true);
    SocketJSONObject pN = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
    pN.AddField("pN", "friendshippvplist");
    SocketJSONObject Args = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
    pN.AddField("arg", Args);
    Args.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
    if (CFunc.isWebLog)
        Debug.Log("SendFriendShipPvpList !!!!");
    Emit("fromclient", pN);
}
#endregion
}
