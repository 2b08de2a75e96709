/*
 * Sends mailbox and PvP requests to the server and applies the replies to the shared MailMgr and
 * UserInfo state under Managers. Each Send method builds an OBJECT whose "pN" names the request
 * and whose "arg" array starts with the account ID, emits it on "fromclient" and turns the loading
 * indicator on. Each Rev/Recv handler takes a SocketIOEvent, returns when data is null, logs when
 * CFunc.isWebLog is set, and treats any "e" other than "0" as an error popup. RevPostList fills
 * the post lists that RevGetPostGift and SendGetPostGiftAll later read. Some replies trigger a
 * further request: RecvCancelPvpMatch calls SendGetPvpInfo and RecvStartAIPvp calls
 * SendOtherDeckInfo.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public partial class WebManager : MonoBehaviour
{

    /// <summary>
    /// Parses the full mailbox reply into the four MailMgr lists: friendship, random box, gift and
    /// notice. It then opens the mailbox UI. Entries are appended with Add, and no list is cleared
    /// here, so anything already cached stays in front of the new entries.
    /// </summary>
    public void RevPostList(SocketIOEvent e)
    {
        // With no data the method returns before Loading(false), so the loading indicator keeps
        // whatever state it had.
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RevPostList =>" + e.data);
        }

        // The server reports success as the string "0" in field "e". Any other code is turned into
        // popup text by CFunc.SetError, the loading indicator is cleared, and no mail state is
        // touched.
        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.MailList
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // These last-index counters and today's friendship point total are read before any list.
        // Each goes through int.Parse on the field text, so a non-integer value throws and aborts
        // the whole handler.
        SingletonMono<Managers>.I.MailMgr.FriendShipMailLastIndex = int.Parse(e.data.GetField("FriendShipMailLastIndex").ToString()); //우정 포인트 메일 LastIndex
        SingletonMono<Managers>.I.MailMgr.RandomMailLastIndex = int.Parse(e.data.GetField("RandomMailLastIndex").ToString());         //랜덤 박스 메일 LastIndex
        SingletonMono<Managers>.I.MailMgr.GiftMailLastIndex = int.Parse(e.data.GetField("GiftMailLastIndex").ToString());             //선물 메일 LastIndex
        SingletonMono<Managers>.I.MailMgr.NoticeMailLastIndex = int.Parse(e.data.GetField("NoticeMailLastIndex").ToString());         //안내메일 LastIndex
        SingletonMono<Managers>.I.UserInfo.FriendshipPointOfTotay = int.Parse(e.data.GetField("GetFriendshipPointOfTotay").ToString()); //오늘 받은 우정포인트 양

        // Each category array is optional. When GetField yields null, that category adds nothing.
        SocketJSONObject FriendShipList = e.data.GetField("FriendShipPostList");
        if (FriendShipList != null)
        {
            for (int i = 0; i < FriendShipList.Count; i++)
            {
                MailManager.FriendShipPost temp = new MailManager.FriendShipPost();
                temp.Index = int.Parse(FriendShipList[i].GetField("Index").ToString());
                temp.PostType = (EUtil.MailPostType)int.Parse(FriendShipList[i].GetField("PostType").ToString());
                temp.TitleType = (EUtil.MailTitleType)int.Parse(FriendShipList[i].GetField("TitleType").ToString());
                temp.Title = FriendShipList[i].GetField("Title").str;
                temp.RemainTime = int.Parse(FriendShipList[i].GetField("RemainTime").ToString());
                temp.SelectMasterIndex = int.Parse(FriendShipList[i].GetField("SelectMasterIndex").ToString());
                temp.Nation = int.Parse(FriendShipList[i].GetField("Nation").ToString());
                temp.IsGuild = int.Parse(FriendShipList[i].GetField("IsGuild").ToString());
                // Guild fields are read only when IsGuild is exactly 1. Otherwise Name, MarkA,
                // MarkB and League keep the values a new FriendShipPost starts with.
                if (temp.IsGuild == 1)        //1 : Guild
                {
                    temp.Name = FriendShipList[i].GetField("Nation").str;
                    temp.MarkA = int.Parse(FriendShipList[i].GetField("MarkA").ToString());
                    temp.MarkB = int.Parse(FriendShipList[i].GetField("MarkB").ToString());
                    temp.League = int.Parse(FriendShipList[i].GetField("League").ToString());
                }
                // Friendship, random box and gift posts read only gift slot 1 (the fields ending
                // in "1") into their single Gift.
                temp.Gift.rewardType = (EUtil.RewardType)int.Parse(FriendShipList[i].GetField("GiftType1").ToString());
                temp.Gift.RewardSubIndex = int.Parse(FriendShipList[i].GetField("GiftSubIndex1").ToString());
                temp.Gift.RewardValue = int.Parse(FriendShipList[i].GetField("GiftValue1").ToString());
                temp.IsUnLimitPost = int.Parse(FriendShipList[i].GetField("IsUnLimitPost").ToString());
                SingletonMono<Managers>.I.MailMgr.friendShipPost.Add(temp);
            }
        }

        SocketJSONObject RandomList = e.data.GetField("RandomBoxPostList");
        if (RandomList != null)
        {
            for (int i = 0; i < RandomList.Count; i++)
            {
                // Random box posts carry the same header and single gift as friendship posts, but
                // have no sender, nation or guild fields.
                MailManager.RandomBoxPost temp = new MailManager.RandomBoxPost();
                temp.Index = int.Parse(RandomList[i].GetField("Index").ToString());
                temp.PostType = (EUtil.MailPostType)int.Parse(RandomList[i].GetField("PostType").ToString());
                temp.TitleType = (EUtil.MailTitleType)int.Parse(RandomList[i].GetField("TitleType").ToString());
                temp.Title = RandomList[i].GetField("Title").str;
                temp.RemainTime = int.Parse(RandomList[i].GetField("RemainTime").ToString());
                temp.Gift.rewardType = (EUtil.RewardType)int.Parse(RandomList[i].GetField("GiftType1").ToString());
                temp.Gift.RewardSubIndex = int.Parse(RandomList[i].GetField("GiftSubIndex1").ToString());
                temp.Gift.RewardValue = int.Parse(RandomList[i].GetField("GiftValue1").ToString());
                temp.IsUnLimitPost = int.Parse(RandomList[i].GetField("IsUnLimitPost").ToString());
                SingletonMono<Managers>.I.MailMgr.randomBoxPost.Add(temp);
            }
        }

        SocketJSONObject GiftList = e.data.GetField("GiftPostList");
        if (GiftList != null)
        {
            for (int i = 0; i < GiftList.Count; i++)
            {
                // Gift posts have the same layout as random box posts and go to MailMgr.giftPost.
                MailManager.GiftPost temp = new MailManager.GiftPost();
                temp.Index = int.Parse(GiftList[i].GetField("Index").ToString());
                temp.PostType = (EUtil.MailPostType)int.Parse(GiftList[i].GetField("PostType").ToString());
                temp.TitleType = (EUtil.MailTitleType)int.Parse(GiftList[i].GetField("TitleType").ToString());
                temp.Title = GiftList[i].GetField("Title").str;
                temp.RemainTime = int.Parse(GiftList[i].GetField("RemainTime").ToString());
                temp.Gift.rewardType = (EUtil.RewardType)int.Parse(GiftList[i].GetField("GiftType1").ToString());
                temp.Gift.RewardSubIndex = int.Parse(GiftList[i].GetField("GiftSubIndex1").ToString());
                temp.Gift.RewardValue = int.Parse(GiftList[i].GetField("GiftValue1").ToString());
                temp.IsUnLimitPost = int.Parse(GiftList[i].GetField("IsUnLimitPost").ToString());
                SingletonMono<Managers>.I.MailMgr.giftPost.Add(temp);
            }
        }

        SocketJSONObject NoticeList = e.data.GetField("NoticePostList");
        if (NoticeList != null)
        {
            for (int i = 0; i < NoticeList.Count; i++)
            {
                // Notice posts add a Note, a claimed flag and up to five gift slots instead of
                // one.
                MailManager.NoticePost temp = new MailManager.NoticePost();
                temp.Index = int.Parse(NoticeList[i].GetField("Index").ToString());
                temp.PostType = (EUtil.MailPostType)int.Parse(NoticeList[i].GetField("PostType").ToString());
                temp.TitleType = (EUtil.MailTitleType)int.Parse(NoticeList[i].GetField("TitleType").ToString());
                temp.Title = NoticeList[i].GetField("Title").str;
                temp.Note = NoticeList[i].GetField("Note").str;
                temp.RemainTime = int.Parse(NoticeList[i].GetField("RemainTime").ToString());
                temp.IsUnLimitPost = int.Parse(NoticeList[i].GetField("IsUnLimitPost").ToString());
                // Only 0 counts as unclaimed; any other number, for example 2, sets IsGetGift to
                // true.
                int isGetGift = int.Parse(NoticeList[i].GetField("IsGetGift").ToString());
                if (isGetGift == 0)
                {
                    temp.IsGetGift = false;
                }
                else
                {
                    temp.IsGetGift = true;
                }
                // Slots are read by suffix "GiftType1" to "GiftType5", and a type of -1 marks an
                // empty slot. For example, types 3, -1, 5, -1, -1 give two Gifts, from slots 1 and
                // 3, in that order. The sub-index and value of a skipped slot are never parsed.
                for (int j = 1; j <= 5; j++)
                {
                    int rType = int.Parse(NoticeList[i].GetField("GiftType" + j.ToString()).ToString());
                    if (rType == -1) continue;
                    MailManager.MailGift temp2 = new MailManager.MailGift();
                    temp2.rewardType = (EUtil.RewardType)rType;
                    temp2.RewardSubIndex = int.Parse(NoticeList[i].GetField("GiftSubIndex" + j.ToString()).ToString());
                    temp2.RewardValue = int.Parse(NoticeList[i].GetField("GiftValue" + j.ToString()).ToString());
                    temp.Gifts.Add(temp2);
                }
                SingletonMono<Managers>.I.MailMgr.noticePost.Add(temp);
            }
        }

        // The loading indicator is cleared only after all four lists are built, and the mailbox is
        // then opened through the UI command.
        CFunc.Loading(false);
        CFunc.GetUICM().SelectPostBoxTab = 0;//우편함은 무조건 첫번째 텝이 열리도록
        CFunc.GetUICM().SetUICommand(UIManager.UICommand.MailBox, EUtil.MainUIMode.TopMenu);
    }
    /// <summary>
    /// Asks the server to claim one post. The arguments go in this order: AccountID, PostIndex,
    /// PostType as an int, IsRandomBox. RevGetPostGift relies on the reply echoing the index, the
    /// type and the random box flag so it can find the cached post.
    /// </summary>
    public void SendGetPostGift(int PostIndex, EUtil.MailPostType PostType, int IsRandomBox)
    {
        SocketJSONObject jsonAConnectCM = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jsonAConnectCM.AddField("pN", "getpostgift");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jsonAConnectCM.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);//AccountID
        argList.Add(PostIndex);//PostIndex
        argList.Add((int)PostType);//PostType
        argList.Add(IsRandomBox);//IsRandomBox
        if (CFunc.isWebLog)
        {
            Debug.Log("SendGetPostGift !!!!");
        }
        Emit("fromclient", jsonAConnectCM);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Applies a single claim. Which path runs depends on IsRandomBox and on the type of the first
    /// reward. A sticker reward or a random box closes the mailbox and spawns the randombox effect.
    /// Any other reward shows a popup for the post type. The claimed post is then removed from
    /// MailMgr, except for notices, which are only marked claimed.
    /// </summary>
    public void RevGetPostGift(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RevGetPostGift => " + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.MailList
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }
        int DelPostIndex = int.Parse(e.data.GetField("DelPostIndex").ToString());
        int IsRandomBox = int.Parse(e.data.GetField("IsRandomBox").ToString());
        EUtil.MailPostType DelPostType = (EUtil.MailPostType)int.Parse(e.data.GetField("PostType").ToString());

        // Only the first entry of rewItems is inspected below, for its type and, on random posts,
        // its sub-index and value.
        List<UserManager.RewardItem> rewItems = GetRewardItems(e.data);

        // NewInfo is optional. When IsNew is above 0, the UIGetJalsanixPopup is shown with the
        // MobIndex and GetJalsanix values from the reply, on top of whichever claim path follows.
        SocketJSONObject NewInfoList = e.data.GetField("NewInfo");
        if (NewInfoList != null)
        {
            int IsNew = int.Parse(NewInfoList.GetField("IsNew").ToString());
            if (IsNew > 0)
            {
                int MobIndex = int.Parse(NewInfoList.GetField("MobIndex").ToString());
                int GetJalsanix = int.Parse(NewInfoList.GetField("GetJalsanix").ToString());
                UIGetJalsanixPopup.SetActive(true, LangData.Get("Text_889"), LangData.Get("Text_890"), MobIndex, GetJalsanix, LangData.Get("Text_892"), LangData.Get("Text_48"));
            }
        }
        // The loading indicator is cleared before branching. This way it is cleared even when an
        // effect prefab fails to load and the method returns early.
        CFunc.Loading(false);

        // IsRandomBox 0 is a normal post and 1 is a random box. Any other value runs neither
        // branch, so only IsNewPost is refreshed.
        if (IsRandomBox == 0)
        {
            // A sticker as the first reward takes the effect path. The mail is deleted and the
            // open mailbox is refreshed before the mailbox is hidden, so the cached list is
            // already current when the effect plays.
            if (rewItems.Count > 0 && rewItems[0].rType == EUtil.RewardType.Sticker)
            {
                SingletonMono<Managers>.I.MailMgr.DeleteTypeMail(DelPostType, DelPostIndex);

                if (UIMailBox.GetActive())
                {
                    UIMailBox.GetInst().InitData();
                }

                CFunc.GetUICM().backButton.SetActive(false);
                if (UIMailBox.GetActive())
                {
                    UIMailBox.SetActive(false, 0);
                }


                // When the prefab is missing the method returns here. That skips the IsNewPost
                // update at the end, even though the mail was already deleted.
                GameObject gSticker = Resources.Load(CFunc.SetString("Effect/randombox")) as GameObject;
                if (gSticker == null)
                {
                    return;
                }

                GameObject gObj = Instantiate(gSticker) as GameObject;
                gObj.name = "StickerEffect";

                // Setting lightmapIndex to -1 on every child renderer makes Unity draw the spawned
                // effect with no lightmap.
                Renderer[] rends = gObj.GetComponentsInChildren<Renderer>();

                foreach (Renderer rend in rends)
                {
                    rend.GetComponent<Renderer>().lightmapIndex = -1;
                }

                // Only Sticker entries of ChangeList are used, and each one overwrites ItemIndex.
                // With entries Gold, Sticker 12 and Sticker 40, the effect ends up with ItemIndex
                // 40. The SerialNumber stored here is the sticker index described in the comment
                // below.
                SocketJSONObject ChageList = e.data.GetField("ChangeList");
                for (int i = 0; i < ChageList.Count; i++)
                {
                    EUtil.RewardType tempRewardType = (EUtil.RewardType)int.Parse(ChageList[i].GetField("Type").ToString());
                    if (tempRewardType != EUtil.RewardType.Sticker) continue;
                    int SerialNumber = int.Parse(ChageList[i].GetField("SerialNumber").ToString());//SerialNumber 자체가 StickerIndex이다. Stciker DataIndex랑은 다른 Index임.
                    gObj.GetComponent<EffectUIload>().ItemIndex = SerialNumber;//SerialNumber 자체가 StickerIndex이다. Stciker DataIndex랑은 다른 Index임.
                    gObj.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.MailBox;
                }
            }
            else
            {
                // Each Get* lookup below reads the cached post before DeleteTypeMail runs further
                // down. Moving the delete above these lookups would remove the post before its
                // gift could be shown.
                if (DelPostType == EUtil.MailPostType.FriendShip)
                {
                    MailManager.FriendShipPost temp = SingletonMono<Managers>.I.MailMgr.GetFriendShipPost(DelPostIndex);
                    UIMailPopup.SetActive(true, false, DelPostType, temp.Gift, 0);
                }
                else if (DelPostType == EUtil.MailPostType.Random)
                {
                    // A random post shows the server's first actual reward when one is returned.
                    // It falls back to the gift cached from the post list only when rewItems is
                    // empty.
                    MailManager.RandomBoxPost temp = SingletonMono<Managers>.I.MailMgr.GetRandomBoxPost(DelPostIndex);
                    if (rewItems.Count > 0)
                    {
                        MailManager.MailGift newGift = new MailManager.MailGift();
                        newGift.rewardType = rewItems[0].rType;
                        newGift.RewardSubIndex = rewItems[0].SubIndex;
                        newGift.RewardValue = rewItems[0].Value;
                        UIMailPopup.SetActive(true, false, DelPostType, newGift, 0);

                    }
                    else
                    {
                        UIMailPopup.SetActive(true, false, DelPostType, temp.Gift, 0);
                    }
                }
                else if (DelPostType == EUtil.MailPostType.Gift)
                {
                    MailManager.GiftPost temp = SingletonMono<Managers>.I.MailMgr.GetGiftPost(DelPostIndex);
                    UIMailPopup.SetActive(true, false, DelPostType, temp.Gift, 0);
                }
                else if (DelPostType == EUtil.MailPostType.Notice)
                {
                    // A claimed notice stays in the list with IsGetGift set to true. Its detail
                    // popup is closed, and no reward popup is opened.
                    MailManager.NoticePost temp = SingletonMono<Managers>.I.MailMgr.GetNoticePost(DelPostIndex);
                    temp.IsGetGift = true;
                    if (UIMailNoticePopup.GetActive())
                    {
                        UIMailNoticePopup.SetActive(false, EUtil.MailPostType.Notice);
                    }
                }
                // Every type except Notice is removed from the local list once its popup has been
                // set up.
                if (DelPostType != EUtil.MailPostType.Notice)
                {
                    SingletonMono<Managers>.I.MailMgr.DeleteTypeMail(DelPostType, DelPostIndex);
                }
                if (UIMailBox.GetActive())
                {
                    UIMailBox.GetInst().InitData();
                }
            }
        }
        else if (IsRandomBox == 1)
        {
            // On the random box path the mail is deleted, the mailbox is refreshed and then hidden
            // unconditionally, and the effect is spawned with ItemIndex -1 and isRandomBox set.
            SingletonMono<Managers>.I.MailMgr.DeleteTypeMail(DelPostType, DelPostIndex);

            if (UIMailBox.GetActive())
            {
                UIMailBox.GetInst().InitData();
            }

            CFunc.GetUICM().backButton.SetActive(false);
            UIMailBox.SetActive(false, 0);

            // This path loads the prefab path directly, while the sticker path passes it through
            // CFunc.SetString first.
            GameObject gRandomEffect = Resources.Load("Effect/randombox") as GameObject;
            if (gRandomEffect == null)
            {
                return;
            }

            GameObject gObj = Instantiate(gRandomEffect) as GameObject;
            gObj.name = "StickerEffect";
            gObj.GetComponent<EffectUIload>().ItemIndex = -1;
            gObj.GetComponent<EffectUIload>().e = EUtil.RandomBoxEffectType.MailBox;
            gObj.GetComponent<EffectUIload>().isRandomBox = true;

            SocketJSONObject ChageList = e.data.GetField("ChangeList");

            // The MobIndex of the i-th ChangeList entry goes into ItemIndexs[i]. For example,
            // MobIndex 7 and 9 fill positions 0 and 1. The entry count must fit the length of
            // ItemIndexs.
            for (int i = 0; i < ChageList.Count; i++)
            {
                EUtil.RewardType tempRewardType = (EUtil.RewardType)int.Parse(ChageList[i].GetField("Type").ToString());
                int tMobIndex = int.Parse(ChageList[i].GetField("MobIndex").ToString());
                gObj.GetComponent<EffectUIload>().ItemIndexs[i] = tMobIndex;
            }

            Renderer[] rends = gObj.GetComponentsInChildren<Renderer>();

            foreach (Renderer rend in rends)
            {
                rend.GetComponent<Renderer>().lightmapIndex = -1;
            }
        }
        SingletonMono<Managers>.I.UserInfo.IsNewPost = SingletonMono<Managers>.I.MailMgr.IsHaveGiftPost();//해당 메일 처리 후에 SingletonMono<Managers>.I.UserInfo.IsNewPost 를 체크하기 때문에 여기서 처리. 안그러면 처리전에 페이로부터 메일에 New 표시 내려옴
    }
    /// <summary>
    /// Claims every post of one type in a single request. For FriendShip and Gift, the FromIndex
    /// and ToIndex are the Index of the first and last cached entries. For example, friendship
    /// indexes 101, 105 and 120 send 101 and 120. Any other type sends only AccountID and PostType.
    /// </summary>
    public void SendGetPostGiftAll(EUtil.MailPostType pType)
    {
        SocketJSONObject jsonAConnectCM = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        jsonAConnectCM.AddField("pN", "getpostgiftall");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        jsonAConnectCM.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);//AccountID
        argList.Add((int)pType);//PostType
        if ((int)pType == (int)EUtil.MailPostType.FriendShip)
        {
            // Indexing [0] throws on an empty list, so this must only be called when the chosen
            // list has at least one post.
            argList.Add(SingletonMono<Managers>.I.MailMgr.friendShipPost[0].Index);//FromIndex
            argList.Add(SingletonMono<Managers>.I.MailMgr.friendShipPost[SingletonMono<Managers>.I.MailMgr.friendShipPost.Count - 1].Index);//ToIndex
        }
        else if (pType == EUtil.MailPostType.Gift)
        {
            argList.Add(SingletonMono<Managers>.I.MailMgr.giftPost[0].Index);//FromIndex
            argList.Add(SingletonMono<Managers>.I.MailMgr.giftPost[SingletonMono<Managers>.I.MailMgr.giftPost.Count - 1].Index);//ToIndex
        }


        if (CFunc.isWebLog)
        {
            Debug.Log("SendGetPostGiftAll !!!!");
        }
        Emit("fromclient", jsonAConnectCM);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Applies a claim-all reply. It shows a summary popup, then drops every cached post of the
    /// returned type and refreshes the mailbox if it is open.
    /// </summary>
    public void RevGetPostGiftAll(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RevGetPostGiftAll =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.MailList
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // The type is read from "DelPostType", while the single-claim reply uses "PostType".
        EUtil.MailPostType DelPostType = (EUtil.MailPostType)int.Parse(e.data.GetField("DelPostType").ToString());
        List<UserManager.RewardItem> rewItems = GetRewardItems(e.data);

        // The friendship total is summed from the cached posts before DeleteAllTypePost clears
        // them. Posts worth 10, 10 and 5 give a gagePoint of 25, which is passed with a null gift.
        if (DelPostType == EUtil.MailPostType.FriendShip)
        {
            int gagePoint = 0;
            for (int i = 0; i < SingletonMono<Managers>.I.MailMgr.friendShipPost.Count; i++)
            {
                gagePoint += SingletonMono<Managers>.I.MailMgr.friendShipPost[i].Gift.RewardValue;
            }
            UIMailPopup.SetActive(true, true, DelPostType, null, gagePoint);
        }
        else
        {
            // Every type other than friendship gets the same fixed popup, with no per-reward
            // detail.
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.Mail
           , LangData.Get("Text_48"), LangData.Get("Text_680"), (bool result) => { }, string.Empty, string.Empty, string.Empty);
        }

        // The local list is cleared only after the popup values have been read from it.
        SingletonMono<Managers>.I.MailMgr.DeleteAllTypePost(DelPostType);

        if (UIMailBox.GetActive())
        {
            UIMailBox.GetInst().InitData();
        }
        CFunc.Loading(false);
    }

    #region Pvp Battle
    /// <summary>
    /// Requests the player's PvP state. Besides direct use, RecvCancelPvpMatch calls this to return
    /// to the PvP screen after a match search is cancelled.
    /// </summary>
    public void SendGetPvpInfo()
    {
        SocketJSONObject sendJson = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        sendJson.AddField("pN", "getpvpinfo");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        sendJson.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendGetPvpInfo !!!!");
        }
        Emit("fromclient", sendJson);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Loads the current and previous season's duel state into UserInfo, then switches the UI to
    /// the PvP battle menu. Loading is cleared first, so it is cleared even when data is null.
    /// </summary>
    public void RecvGetPvpInfo(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvGetPvpInfo =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.None
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()), (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        // Only the first element of the PvPInfo array is read.
        SocketJSONObject pvpInfo = e.data.GetField("PvPInfo");
        // Flags in this reply become true only for the value 1; any other number gives false.
        SingletonMono<Managers>.I.UserInfo.IsDuelJoin = int.Parse(pvpInfo[0].GetField("IsPvPJoin").ToString()) == 1;
        SingletonMono<Managers>.I.UserInfo.DuelScore = int.Parse(pvpInfo[0].GetField("DuelScore").ToString());
        SingletonMono<Managers>.I.UserInfo.DuelUseCount = int.Parse(pvpInfo[0].GetField("PvPCount").ToString());
        // A use count of 0 clears IsPvPCount. A nonzero count leaves that flag as it was.
        if (SingletonMono<Managers>.I.UserInfo.DuelUseCount == 0)
        {
            SingletonMono<Managers>.I.UserInfo.IsPvPCount = false;
        }
        SingletonMono<Managers>.I.UserInfo.DuelMaxUseCount = int.Parse(pvpInfo[0].GetField("MaxPvpCount").ToString());
        SingletonMono<Managers>.I.UserInfo.DuelRanking = int.Parse(pvpInfo[0].GetField("Rank").ToString());

        int TotalDuel = int.Parse(pvpInfo[0].GetField("TotalDuel").ToString());
        int WinDuel = int.Parse(pvpInfo[0].GetField("WinDuel").ToString());
        int WinningStreak = int.Parse(pvpInfo[0].GetField("WinningStreak").ToString());
        SingletonMono<Managers>.I.UserInfo.DuelWin = WinDuel;
        // Losses are derived rather than sent: 30 total duels with 18 wins give a DuelLose of 12.
        SingletonMono<Managers>.I.UserInfo.DuelLose = TotalDuel - WinDuel;
        SingletonMono<Managers>.I.UserInfo.DuelWinningStreak = WinningStreak;

        // A negative remaining time is clamped to 0, so the stored time is never below zero.
        SingletonMono<Managers>.I.UserInfo.DuelTime = int.Parse(pvpInfo[0].GetField("RemainTime").ToString());
        if (SingletonMono<Managers>.I.UserInfo.DuelTime < 0)
        {
            SingletonMono<Managers>.I.UserInfo.DuelTime = 0;
        }

        int m_SeasonIndex = int.Parse(pvpInfo[0].GetField("SeasonIndex").ToString());
        // The ranking refresh timer is reset only when a season index was already stored (0 or
        // more) and differs from the new one. Stored 4 with new 5 resets it. Stored -1 with new 5
        // only records 5.
        if (SingletonMono<Managers>.I.UserInfo.DuelSeasonIndex >= 0 && SingletonMono<Managers>.I.UserInfo.DuelSeasonIndex != m_SeasonIndex)
        {
            SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime = 0;
        }
        SingletonMono<Managers>.I.UserInfo.DuelSeasonIndex = m_SeasonIndex;
        SingletonMono<Managers>.I.UserInfo.IsBeforeDuelJoin = int.Parse(pvpInfo[0].GetField("IsBeforeSeason").ToString()) == 1;

        SingletonMono<Managers>.I.UserInfo.IsOpenRealPvp = int.Parse(pvpInfo[0].GetField("IsOpenRealPvp").ToString()) == 1;

        SocketJSONObject beforePvp = e.data.GetField("BeforePvPInfo");
        // Previous-season data is read only when IsBeforeSeason was 1 and the object is present.
        // IsShow is inverted: 0 means the reward should be shown.
        if (SingletonMono<Managers>.I.UserInfo.IsBeforeDuelJoin && beforePvp != null)
        {
            SingletonMono<Managers>.I.UserInfo.IsBeforeRewardShow = int.Parse(beforePvp.GetField("IsShow").ToString()) == 0;
            SingletonMono<Managers>.I.UserInfo.BeforeDuelRanking = int.Parse(beforePvp.GetField("Rank").ToString());
            SingletonMono<Managers>.I.UserInfo.BeforeDuelScore = int.Parse(beforePvp.GetField("DuelScore").ToString());
            SingletonMono<Managers>.I.UserInfo.BeforeDuelGrade = int.Parse(beforePvp.GetField("RewardType").ToString());
            // InvariantCulture makes a value such as "12.5" parse with a dot on every device
            // locale.
            SingletonMono<Managers>.I.UserInfo.BeforeDuelPercent = float.Parse(beforePvp.GetField("Percent").ToString(), CultureInfo.InvariantCulture);

            if (SingletonMono<Managers>.I.UserInfo.IsBeforeRewardShow)
            {
                // GetRewardItems runs only when the previous-season reward is to be shown, and its
                // return value is not kept here.
                GetRewardItems(e.data);
            }
        }

        // The wait and AI selection screens are closed before the battle menu opens, so reaching
        // here from a cancel or a finished search leaves neither on screen.
        if (UIPvpWait.GetActive())
        {
            UIPvpWait.SetActive(false);
        }

        if (UIPvpAISelect.GetActive())
        {
            UIPvpAISelect.SetActive(false);
        }


        CFunc.GetUICM().SetUICommand(UIManager.UICommand.PvpBattle, EUtil.MainUIMode.TopMenu);
    }


    //AI 랜덤 매칭 Start
    public void SendStartAIPvpMatch()
    {
        // Requests a list of AI opponents. The only argument is AccountID, and the reply is
        // handled by RecvStartAIPvpMatch.
        SocketJSONObject sendJson = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        sendJson.AddField("pN", "startpvpmatch_ai");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        sendJson.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendStartPvpMatch !!!!");
        }
        Emit("fromclient", sendJson);
        CFunc.Loading(true);
    }
    /// <summary>
    /// Rebuilds the AI opponent list in UserInfo.duelSelectInfo and opens the selection screen.
    /// </summary>
    public void RecvStartAIPvpMatch(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvStartPvpMatch =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.PvpEnterRoom
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
           (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject searchInfo = e.data.GetField("SearchInfo");
        if (searchInfo)
        {
            // The list is cleared before refilling, so opponents from an earlier search never stay
            // alongside the new ones.
            SingletonMono<Managers>.I.UserInfo.duelSelectInfo.Clear();
            for (int i = 0; i < searchInfo.Count; i++)
            {
                UserManager.DuelSelectInfo listInfo = new UserManager.DuelSelectInfo();
                listInfo.SelectLevel = int.Parse(searchInfo[i].GetField("SelectLevel").ToString());
                listInfo.AccountID = int.Parse(searchInfo[i].GetField("AccountID").ToString());
                listInfo.MasterIndex = int.Parse(searchInfo[i].GetField("SelectMasterIndex").ToString());
                listInfo.Nickname = searchInfo[i].GetField("NickName").str;
                listInfo.Level = int.Parse(searchInfo[i].GetField("UserLevel").ToString());
                listInfo.DuelScore = int.Parse(searchInfo[i].GetField("DuelScore").ToString());
                listInfo.Nation = int.Parse(searchInfo[i].GetField("Nation").ToString());

                // Guild marks and the league are read only for guild entries. Others keep the
                // defaults of a new DuelSelectInfo.
                listInfo.IsGuild = int.Parse(searchInfo[i].GetField("IsGuild").ToString()) == 1; //1 : Guild
                if (listInfo.IsGuild)
                {
                    listInfo.MarkA = int.Parse(searchInfo[i].GetField("MarkA").ToString());
                    listInfo.MarkB = int.Parse(searchInfo[i].GetField("MarkB").ToString());
                    listInfo.BeforeSeasonLeague = (GuildManager.LeagueType)int.Parse(searchInfo[i].GetField("League").ToString());
                }
                SingletonMono<Managers>.I.UserInfo.duelSelectInfo.Add(listInfo);
            }

            // Other menus are closed for the PvpBattle context before the AI selection screen is
            // shown.
            CFunc.GetUICM().AllClose(UIManager.CloseMenuType.PvpBattle);
            UIPvpAISelect.SetActive(true);
        }
    }

    //AII Pvp 실행
    public void SendStartAIPvp(int SelectAccountID)
    {
        // Starts a battle against the chosen opponent. The arguments are the player's AccountID
        // followed by SelectAccountID.
        SocketJSONObject sendJson = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        sendJson.AddField("pN", "startpvp_ai");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        sendJson.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        argList.Add(SelectAccountID);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendStartPvpMatch !!!!");
        }
        Emit("fromclient", sendJson);
        CFunc.Loading(true);
    }

    /// <summary>
    /// Reads StartInfo to set the score mode, then requests the chosen opponent's deck. No battle
    /// state beyond PvpDoubleScoreMode is changed here.
    /// </summary>
    public void RecvStartAIPvp(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvStartAIPvp =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.PvpEnterRoom
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
           (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        SocketJSONObject startInfo = e.data.GetField("StartInfo");
        if (startInfo != null)
        {
            int AccountID = int.Parse(startInfo.GetField("SelectAccountID").ToString());
            int pvpDouble = int.Parse(startInfo.GetField("IsDoubleGame").ToString());
            // Any value other than 1 leaves the normal score mode.
            SingletonMono<Managers>.I.Battle.PvpDoubleScoreMode = (pvpDouble == 1);  //0 : 일반, 1 :1.5배
            // The opponent's deck is requested with the AIPvpBattleInfo type, which is the next
            // step after the server confirms the start.
            SendOtherDeckInfo(AccountID, EUtil.ReqUserInfoType.AIPvpBattleInfo);
        }
    }


    //Pvp Start
    public void SendStartPvpMatch(int selectDeck)
    {
        // Enters live matchmaking with the chosen deck. The arguments are AccountID, then
        // selectDeck.
        SocketJSONObject sendJson = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        sendJson.AddField("pN", "startpvpmatch");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        sendJson.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        argList.Add(selectDeck);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendStartPvpMatch !!!!");
        }
        Emit("fromclient", sendJson);
        CFunc.Loading(true);
    }
    /// <summary>
    /// On success it shows the wait screen. If that screen is already active, nothing is closed or
    /// reopened, so repeated replies leave the current UI alone.
    /// </summary>
    public void RecvStartPvpMatch(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvStartPvpMatch =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.PvpEnterRoom
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
           (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        if(!UIPvpWait.GetActive())
        {
            CFunc.GetUICM().AllClose(UIManager.CloseMenuType.PvpBattle);
            UIPvpWait.SetActive(true);
        }
       
    }

    public void SendCancelPvpMatch()
    {
        // Cancels a pending live match search. The only argument is AccountID.
        SocketJSONObject sendJson = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
        sendJson.AddField("pN", "cancelpvpmatch");
        SocketJSONObject argList = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
        sendJson.AddField("arg", argList);
        argList.Add(SingletonMono<Managers>.I.UserInfo.AccountID);
        if (CFunc.isWebLog)
        {
            Debug.Log("SendCancelPvpMatch !!!!");
        }
        Emit("fromclient", sendJson);
        CFunc.Loading(true);
    }
    /// <summary>
    /// A successful cancel chains into SendGetPvpInfo. That turns loading back on, and its reply
    /// closes UIPvpWait and reopens the PvP battle menu with fresh duel data.
    /// </summary>
    public void RecvCancelPvpMatch(SocketIOEvent e)
    {
        CFunc.Loading(false);
        if (e.data == null)
        {
            return;
        }
        if (CFunc.isWebLog)
        {
            Debug.Log("RecvCancelPvpMatch =>" + e.data);
        }

        if (!e.data["e"].ToString().Equals("0"))
        {
            PopupManager.P.ShowPopup(
           EUtil.PopType.Decide, EUtil.PopupID.PvpEnterRoom
           , LangData.Get("Text_38"), CFunc.SetError(e.data["e"].ToString()),
           (bool result) => { }, string.Empty, string.Empty, string.Empty);
            CFunc.Loading(false);
            return;
        }

        SendGetPvpInfo();
    }
    #endregion
}
