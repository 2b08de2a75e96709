/*
 * Wraps the Facebook SDK for login, friend lists, invites and feed sharing, and keeps fetched
 * friends in friendIDsFromFB. Initialize starts SDK init and creates the list that the lookups and
 * parsers use. Login either starts an SDK login or, if a session already exists, reports straight
 * to the game server. Friend loads, invites and shares check CFunc.IsFacebookLogined first. If the
 * SDK session is gone, they record the wanted action in fbCallback and call LoginAfter, whose
 * callback replays that action once login succeeds.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using UnityEngine;

public class FBManager : MonoBehaviour
{
    /// <summary>
    /// Tells LoginAfterCallback which action to replay after a deferred login. None replays
    /// nothing.
    /// </summary>
    private enum FBCall
    {
        None,
        NotGameFriend,
        GameFriend,
        InviteFriend,
        Feed
    };

    private int countPickture = 0;
    public bool isGetFriend = false;
    public bool isFaceBookLogin = false;

    public List<FBFriend> friendIDsFromFB;
    FBCall fbCallback = FBCall.None;

    /// <summary>
    /// Set by Login from isStartGame and read later by LoginCallback to decide whether the server's
    /// user login is sent too.
    /// </summary>
    bool loginMode = false;

    public virtual void Initialize ()
	{
        SingletonMono<Managers>.I.FaceBookMgr.InitFaceBook ();

        friendIDsFromFB = new List<FBFriend>();
	}

	public virtual void Delete()
	{
        // Delete needs Initialize to have run first, whereas FacebookClear checks the list for
        // null.
        friendIDsFromFB.Clear();
        friendIDsFromFB = null;
	}

	public void FacebookClear()
	{
		if (friendIDsFromFB != null)
			friendIDsFromFB.Clear ();
	}

    /// <summary>
    /// Linear search by the index the parsers gave each friend, which is its position in the last
    /// fetched response. Returns null when no friend has that index.
    /// </summary>
    public FBFriend GetFriend(int index)
    {
        for(int i=0; i<friendIDsFromFB.Count; i++)
        {
            if (friendIDsFromFB[i].index == index)
                return friendIDsFromFB[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first friend whose id equals FacebookID, or null if there is none.
    /// </summary>
    public FBFriend GetIDFriend(string FacebookID)
    {
        for (int i = 0; i < friendIDsFromFB.Count; i++)
        {
            if (friendIDsFromFB[i].id.Equals(FacebookID))
                return friendIDsFromFB[i];
        }

        return null;
    }

    // Use this for initialization
    void Start ()
	{
	}


	// Update is called once per frame
	void Update ()
	{
	}

    public void InitFaceBook()
    {
        // FB.Init completes asynchronously. OnInitComplete only logs, so completion is not
        // recorded anywhere here.
        FB.Init(OnInitComplete);
    }

    private void OnInitComplete()
    {
        UnityEngine.Debug.Log("FB OnInitComplete!!!!");
    }



    // ////////////////////////////////////////////////////////////
    //                          LOGIN
    // ////////////////////////////////////////////////////////////
    public void Login(bool isStartGame = false)
    {
        // Stored before the SDK call because LoginCallback runs later and must know whether this
        // login starts the game.
        loginMode = isStartGame;
        UnityEngine.Debug.Log("Facebook Login !!!!");

        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>() { "user_about_me, user_relationships, user_birthday, user_location, email, user_friends, publish_actions" };
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
        else
        {
            if (isStartGame)
            {
                // With a session already open, a start-game login saves the login type as Facebook
                // and tells the server at once, without waiting for a callback.
                CFunc.GetOption().etcData.LoginType = EUtil.SDKType.Facebook;
                CFunc.GetOption().SaveEtc();

                String country = "kr";
                // The "kr" default is replaced right away by the platform's country code.
                country = PlatformUtil.GetCountryCode();
                string deviceID = PlatformUtil.GetUDID();

                var aToken = AccessToken.CurrentAccessToken;
                UnityEngine.Debug.Log("Login was successful! => UserID :" + aToken.UserId);

                SingletonMono<Managers>.I.Web.SendUserLogin(EUtil.SDKType.Facebook, aToken.UserId, deviceID, "", country);
                SingletonMono<Managers>.I.Web.SendFacebooklogin(aToken.UserId);

                CFunc.IsFacebookLogined = true;
            }
            else
            {
                // Outside game start, the flag is set and an open friend list reloads its Facebook
                // friends.
                CFunc.IsFacebookLogined = true;

                if (UIFriendList.GetActive())
                {
                    UIFriendList.GetInst().LoadFacebookFriend();
                }
            }

        }
    }

    private void LoginCallback(ILoginResult result)
    {
        // On an SDK error, or when no session exists after the dialog, the loading indicator is
        // turned off and the title login is reset so the user can try again.
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB LoginCallback Error : " + result.Error);
            CFunc.Loading(false);
            UITitleLogin.ResetFirst();
            return;
        }

        if (!FB.IsLoggedIn)
        {
            UnityEngine.Debug.Log("Login cancelled by User =>" + result.ToString());
            CFunc.Loading(false);
            UITitleLogin.ResetFirst();
        }
        else
        {
            var aToken = AccessToken.CurrentAccessToken;

            // Only a start-game login also sends the user login with device id and country. Both
            // successful paths report the Facebook user id.
            if (loginMode) // 시작하기
            {
                String country = "kr";
                country = PlatformUtil.GetCountryCode();
                string deviceID = PlatformUtil.GetUDID();
                UnityEngine.Debug.Log("Login was successful! => UserID :" + aToken.UserId);

                SingletonMono<Managers>.I.Web.SendUserLogin(EUtil.SDKType.Facebook, aToken.UserId, deviceID, "", country);
            }
            SingletonMono<Managers>.I.Web.SendFacebooklogin(aToken.UserId);

            CFunc.IsFacebookLogined = true;
        }

        // Reached after success and after a cancelled login, but not on the error path, which
        // returns early.
        isFaceBookLogin = false;
    }


    // ////////////////////////////////////////////////////////////
    //                          Friends
    // ////////////////////////////////////////////////////////////
    public void LoadNotGameFriend()
    {
        // Unlike LoadGameFriend and FriendInvite, this returns silently without a popup when the
        // game flag is off.
        if (CFunc.IsFacebookLogined == false)
            return;

        if (FB.IsLoggedIn)
        {
            // The list is cleared and isGetFriend reset before the request. Until the callback
            // parses the response, GetFriend finds nothing and the flag stays false.
            isGetFriend = false;
            friendIDsFromFB.Clear();
            FB.API("/me/invitable_friends", HttpMethod.GET, NotFriendsCallback);
        }
        else
        {
            fbCallback = FBCall.NotGameFriend;
            LoginAfter();
        }
    }

    private void NotFriendsCallback(IGraphResult result)
    {
        // On error the list stays empty and isGetFriend stays false, so the flag never marks this
        // request as done.
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB FriendsCallback Error : " + result.Error);
        }
        else
        {
            NotFriendsParsing(result.RawResult);
            isGetFriend = true;
        }
    }


    public void LoadGameFriend()
    {
        if (CFunc.IsFacebookLogined == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.FaceBook, "Facebook Information", "Facebook Not Logged In",
                delegate
                {
                    return;
                });

            return;
        }


        if (FB.IsLoggedIn)
        {
            isGetFriend = false;
            friendIDsFromFB.Clear();
            // The same clear-then-fetch pattern applies, but FriendsParsing reads this response
            // with a different parser.
            FB.API("/me/friends", HttpMethod.GET, FriendsCallback);
        }
        else
        {
            fbCallback = FBCall.GameFriend;
            LoginAfter();
        }
    }

    private void FriendsCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB FriendsCallback Error : " + result.Error);
        }
        else
        {
            FriendsParsing(result.RawResult);
            isGetFriend = true;
        }
    }

    public void FriendInvite()
    {
        if (CFunc.IsFacebookLogined == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.FaceBook, "Facebook Information", "Facebook Not Logged In",
                delegate
                {
                    return;
                });
            return;
        }

        if (FB.IsLoggedIn)
        {
            // Opens the SDK's app request dialog with only a message set. The result is just
            // logged.
            FB.AppRequest(
                        "Come play this great game!",
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        delegate (IAppRequestResult result) { UnityEngine.Debug.Log(result.RawResult); }
            );
        }
        else
        {
            fbCallback = FBCall.InviteFriend;
            LoginAfter();
        }
    }

    private void FriendInviteCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB FriendInviteCallback Error : " + result.Error);
        }
        else
        {
            UnityEngine.Debug.Log("FB FriendInviteCallback Complete : " + result.ToString());
        }
    }

    private void AppInviteCallback(IAppInviteResult result)
    {
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB AppInvite Error : " + result.Error);
        }
        else
        {
            UnityEngine.Debug.Log("FB AppInvite Complete : " + result.ToString());
        }
    }



    public void FbFeed()
    {
        if (CFunc.IsFacebookLogined == false)
        {
            PopupManager.P.ShowPopup(EUtil.PopType.Decide, EUtil.PopupID.FaceBook, "페이스북", "페이스북 로그인이 아니네요?",
                delegate
                {
                    return;
                });
            return;
        }

        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;

            Uri uriImg = new Uri("http://game.example/images/icon.png");
            // The shared link puts FB.AppId in the path and the current user's id in the
            // challenge_brag query value.
            Uri uriLink = new Uri("http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=" + token.UserId);
            FB.FeedShare(string.Empty, uriLink, "Check out this game", "I'm playing this awesome game", string.Empty, uriImg, string.Empty, FbFeedCallback);
        }
        else
        {
            fbCallback = FBCall.Feed;
            LoginAfter();
        }
    }

    private void FbFeedCallback(IShareResult result)
    {
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB FbFeedCallback Error : " + result.Error);
        }
        else
        {
            UnityEngine.Debug.Log("FB FbFeedCallback Complete : " + result.ToString());
        }
    }

	//공유하기시에 로그인
	public void LoginAfter()
	{
        // Callers reach this only after FB.IsLoggedIn was false, so the else branch just logs. The
        // recorded fbCallback action runs only from LoginAfterCallback.
        if (!FB.IsLoggedIn)
        {
            var perms = new List<string>() { "user_about_me, user_relationships, user_birthday, user_location, email, user_friends, publish_actions" };
            FB.LogInWithReadPermissions(perms, LoginAfterCallback);
        }
        else
        {
            var aToken = AccessToken.CurrentAccessToken;
            UnityEngine.Debug.Log("Login was successful! => UserID :" + aToken.UserId);
        }
    }

    private void LoginAfterCallback(ILoginResult result)
    {
        // On error or cancel, fbCallback keeps its value. On success, the recorded action repeats
        // its original request, except that the invite uses a different message and no result
        // callback.
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("FB LoginAfterCallback Error : " + result.Error);
            return;
        }

        if (!FB.IsLoggedIn)
        {
            UnityEngine.Debug.Log("Login cancelled by User");
        }
        else
        {
            UnityEngine.Debug.Log("Login2 was successful!");

            if (fbCallback == FBCall.NotGameFriend)
            {
                isGetFriend = false;
                friendIDsFromFB.Clear();
                FB.API("/me/invitable_friends", HttpMethod.GET, NotFriendsCallback);
            }
            else if (fbCallback == FBCall.GameFriend)
            {
                isGetFriend = false;
                friendIDsFromFB.Clear();
                FB.API("/me/friends", HttpMethod.GET, FriendsCallback);
            }
            else if (fbCallback == FBCall.InviteFriend)
            {
                FB.AppRequest(
                        "This game is awesome join me. now!!!",
                        null,
                        null,
                        null,
                        null,
                        string.Empty,
                        "Invite your friends to join you",
                        null
                    );
            }
            else if (fbCallback == FBCall.Feed)
            {
                AccessToken token = AccessToken.CurrentAccessToken;

                Uri uriImg = new Uri("http://game.example/images/icon.png");
                Uri uriLink = new Uri("http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=" + token.UserId);
                FB.FeedShare(string.Empty, uriLink, "Check out this game", "I'm playing this awesome game", string.Empty, uriImg, string.Empty, FbFeedCallback);
            }
        }
    }


    /// <summary>
    /// Returns the value cast to string, or an empty string when the key is absent.
    /// </summary>
    string getDataValueForKey(Dictionary<string, object> dict, string key)
    {
        object objectForKey;

        if (dict.TryGetValue(key, out objectForKey))
        {
            return (string)objectForKey;
        }
        return String.Empty;
    }

    /// <summary>
    /// Expects the Graph picture shape, an object whose "data" object holds "url", and returns that
    /// url or null when "url" is missing.
    /// </summary>
    public string DeserializePictureURLObject(object pictureObj)
    {
        var picture = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
        object url;
        if (picture.TryGetValue("url", out url))
        {
            return (string)url;
        }

        return null;
    }


    private void NotFriendsParsing(string text)
    {
        // Uses MiniJSON: the response must be an object with a "data" array of friend objects,
        // each read for id, name and picture.
        Dictionary<string, object> dict = Json.Deserialize(text) as Dictionary<string, object>;
        List<object> objFriends = new List<object>();
        objFriends = (List<object>)dict["data"];
        int _friendCount = objFriends.Count;

        UnityEngine.Debug.Log("Found friends on FB, _friendCount ... " + _friendCount);

        for (int i = 0; i < _friendCount; i++)
        {
            FBFriend friend = new FBFriend();
            // The index is the position in this response, and GetFriend searches by it. It starts
            // again at 0 for every fetch.
            friend.index = i;
            friend.id = getDataValueForKey((Dictionary<string, object>)objFriends[i], "id");
            friend.name = getDataValueForKey((Dictionary<string, object>)objFriends[i], "name");

            // Every entry must have a "picture" key, since it is read with the indexer. Only a
            // null value skips the photo URL.
            object pic = ((Dictionary<string, object>)objFriends[i])["picture"];
            if (pic != null)
            {
                friend.photoUrl = DeserializePictureURLObject(pic);
            }

            UnityEngine.Debug.Log(i + "/" + _friendCount + "==>" + friend.id + " " + friend.name);
            friendIDsFromFB.Add(friend);
        }
    }


    private void FriendsParsing(string text)
    {
        // Parses with JSONObject instead of MiniJSON, and builds the photo URL from the friend id
        // rather than reading it from the response.
        JSONObject Fdic = JSONObject.Create(text);
        UnityEngine.Debug.Log(Fdic.GetField("data").Count);
        JSONObject data = Fdic.GetField("data");

        for (int i = 0; i < data.Count; i++)
        {
            FBFriend newFriend = new FBFriend();
            newFriend.index = i;
            newFriend.id = data[i].GetField("id").str;
            newFriend.name = data[i].GetField("name").str;
            newFriend.photoUrl = "http://graph.facebook.com/" + newFriend.id + "/picture";
            friendIDsFromFB.Add(newFriend);
            UnityEngine.Debug.Log(data[i].GetField("name"));
            UnityEngine.Debug.Log(data[i].GetField("id"));
        }
    }

    /// <summary>
    /// Logs out of the SDK only. CFunc.IsFacebookLogined and the friend list keep their values.
    /// </summary>
    public void LogOut()
    {
        UnityEngine.Debug.Log("Facebook Logout !!!!");
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }

    public class FBFriend
	{
		public int index;
		public string id;
		public string name;
		public string photoUrl;
		/// <summary>
		/// Starts at -1, and neither parser here sets it.
		/// </summary>
		public double GiftRemainSecond;
		public Texture tex;

		public FBFriend()
		{
			index = 0;
			id = String.Empty;
			name = String.Empty;
			photoUrl = String.Empty;
			tex = null;
			GiftRemainSecond = -1;
		}
	}
}
