/*
 * Listens on the shared Socket.IO connection for two server pushes that grant rewards. Each
 * handler credits the local user's balance and shows a reward popup. Start subscribes both
 * handlers. Each handler reads single-letter fields from the event's JSON and credits only when
 * the nickname field equals the local user's NickName. sendadreward also branches on a status
 * code, tells any open result screen the video succeeded, and hides the loading indicator at the
 * end.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using SocketIO;


using UnityEngine.UI;

public class ToolManager : MonoBehaviour
{
    //  ---------------------------------------------------------------------------------------//
    //   Field
    //  ---------------------------------------------------------------------------------------//
    private SocketIOComponent socket;
    // -----------------------//
    //  unity
    // -----------------------//
    private void Start()
    {
        // The socket comes from Managers in Start, so it must exist by then; handlers are bound by
        // event name.
        socket = SingletonMono<Managers>.I.Socket;
        socket.On("senditem", senditem);
        socket.On("sendadreward", sendadreward);
    }

    private void Awake()
    {
    }
    // -----------------------//
    //  public
    // -----------------------//
    public void Initialize()
    {
    }

    public void Delete()
    {
        Debug.Log("TOol Manager Delete");
    }

    //  ---------------------------------------------------------------------------------------//
    //   Extern Event
    //  ---------------------------------------------------------------------------------------//
    public void senditem(SocketIOEvent e)
    {
        // A push with no payload is ignored.
        if (e.data == null)
        {
            return;
        }

        //접속한 본인의 닉네임과 서버에서 넘어온 데이터에 입력된 닉네임 데이터가 동일하다면...
        if (SingletonMono<Managers>.I.UserInfo.NickName == (string)e.data.GetField("c").str)
        {
            // Any reward popup already open is closed first, so the new one replaces it.
            UIRewardPopup.SetActive(false, UIRewardPopup.RewardRecvType.None);

            Debug.Log(e.data.GetField("c").ToString());
            // 아이템 번호
            int eItemindex = int.Parse(e.data.GetField("a").ToString());

            // A single RewardItem is reused, so the list holds at most one entry.
            var rewardLists = new List<UserManager.RewardItem>();
            var reward = new UserManager.RewardItem();
            // Field "a" selects the item: 0 is gold, 1 is Jalsanix, 2 is action points. Field "b" is
            // the amount. For any other index nothing is credited, but the popup still opens with
            // an empty list.
            switch (eItemindex)
            {
                case 0:
                    {
                        reward.rType = EUtil.RewardType.Gold;

                        // int.Parse throws if the field's text is not an integer, and then nothing
                        // is credited and no popup opens.
                        SingletonMono<Managers>.I.UserInfo.Gold += int.Parse(e.data.GetField("b").ToString());
                        reward.Value = int.Parse(e.data.GetField("b").ToString());
                        rewardLists.Add(reward);
                    }
                    break;

                case 1:
                    {
                        reward.rType = EUtil.RewardType.Jalsanix;

                        SingletonMono<Managers>.I.UserInfo.Jalsanix += int.Parse(e.data.GetField("b").ToString());
                        reward.Value = int.Parse(e.data.GetField("b").ToString());
                        rewardLists.Add(reward);
                    }
                    break;

                case 2:
                    {
                        reward.rType = EUtil.RewardType.ActionPoint;

                        SingletonMono<Managers>.I.UserInfo.CurrentActionPoint += int.Parse(e.data.GetField("b").ToString());
                        reward.Value = int.Parse(e.data.GetField("b").ToString());
                        rewardLists.Add(reward);
                    }
                    break;
            }
            // The top HUD is refreshed after the balance changes and before the popup opens.
            CFunc.GetHUDC().TopInfos.SetValueUpdate();

            //리워드 팝업창 띄우기.
            UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardLists);
        }
    }

    /// <summary>
    /// Every payload first closes the reward popup, even one whose status is not 200 or whose
    /// nickname does not match.
    /// </summary>
    public void sendadreward(SocketIOEvent e)
    {
        if (e.data == null)
        {
            return;
        }

        UIRewardPopup.SetActive(false, UIRewardPopup.RewardRecvType.None);

        var rewardLists = new List<UserManager.RewardItem>();
        var reward = new UserManager.RewardItem();
        //접속한 본인의 닉네임과 서버에서 넘어온 데이터에 입력된 닉네임 데이터가 동일하다면...
        if (( int.Parse(e.data.GetField("a").ToString()) == 200) )
        {
            // Field "a" is the status and field "b" the nickname. Field "c" selects 1 for gold or
            // 2 for Jalsanix, and field "d" is the amount.
            if (SingletonMono<Managers>.I.UserInfo.NickName == (string)e.data.GetField("b").str)
            {

                // Values 1 and 2 credit the balance and open the popup. Any other value credits
                // nothing and opens no popup, but the open result screens are still notified
                // below.
                switch (int.Parse(e.data.GetField("c").ToString()))
                {
                    case 1:
                        {
                            Debug.Log(e.data.GetField("a").ToString());

                            SingletonMono<Managers>.I.UserInfo.Gold += int.Parse(e.data.GetField("d").ToString());
                            reward.rType = EUtil.RewardType.Gold;
                            reward.Value = int.Parse(e.data.GetField("d").ToString());
                            rewardLists.Add(reward);

                            //리워드 팝업창 띄우기.
                            UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardLists);

                        }
                        break;

                    case 2:
                        {
                            Debug.Log(e.data.GetField("a").ToString());

                            SingletonMono<Managers>.I.UserInfo.Jalsanix += int.Parse(e.data.GetField("d").ToString());
                            reward.rType = EUtil.RewardType.Jalsanix;
                            reward.Value = int.Parse(e.data.GetField("d").ToString());
                            rewardLists.Add(reward);

                            //리워드 팝업창 띄우기.
                            UIRewardPopup.SetActive(true, UIRewardPopup.RewardRecvType.TimeBonus, -1, rewardLists);
                        }
                        break;
                }

                // Each of the three screens is notified only if it is currently active.
                if (UIResult.GetActive())
                    UIResult.GetInst().SuccessVideo();

                if (UIResultPiece.GetActive())
                    UIResultPiece.GetInst().SuccessVideo();

                if (UIDailyDungeonBattleReady.GetActive())
                    UIDailyDungeonBattleReady.GetInst().SuccessVideo();
            }
        }

        else if ((int.Parse(e.data.GetField("a").ToString()) == 404))
        {
            // A 404 status shows a decide popup whose callback does nothing.
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.None, LangData.Get("Text_38"), LangData.Get("Text_1330"), (result) =>
            {



            });

        }

        // The loading indicator is hidden for every non-null payload, whatever the status or
        // nickname.
        CFunc.Loading(false);


    }
}
