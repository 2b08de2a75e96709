/*
 * Social tests cover mail, friends and chat. The client is driven through its UI while one or more
 * OtherPlayer objects act as other players, each over its own socket.io connection to the same
 * server. Checks read both the client's UserInfo and the server's GameState. State is changed
 * directly (Befriend, guild set-up) under a lock on that state, and a reboot and login is used
 * where the client must reload its profile. OtherPlayer.Send blocks until the matching reply
 * arrives, so server-side effects can be asserted straight after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// Mail, friends and chat, driven as the player drives them; the other player is a second connection.
public class SocialTests : IClassFixture<ServerFixture>
{
	const string Box = "UI/UIChild/UIMailBox/";
	const string Friends = "UI/UIChild/UIFriendList/";
	readonly ServerFixture f;
	public SocialTests(ServerFixture f) { this.f = f; }

	static string Label(string path) { return PlayerStart.Find(path).GetComponent<UILabel>().text; }
	// Until the screen is up and started (its Start runs on the frame after it opens).
	static void Shown(System.Func<bool> active) { Assert.True(ServerFixture.Until(active), "" + Engine.LastException); Engine.Frame(); }
	/// <summary>
	/// Me is the server's account for whoever the client is logged in as, so it always follows the
	/// current login.
	/// </summary>
	Account Me { get { return f.Host.State.Accounts[Managers.I.UserInfo.AccountID]; } }

	// A player at level 4 (friends open there) in the Village, and another player.
	OtherPlayer Two(string nick, string other)
	{
		// The client player is made first and the other player connects afterwards, so both exist
		// before the test starts.
		f.NewPlayerInVillage(nick, 4);
		return new OtherPlayer(f, other);
	}
	void OpenFriends()
	{
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Friendbtn");
		Shown(UIFriendList.GetActive);
	}
	/// <summary>
	/// Yes waits for the confirmation popup and presses its yes button; it always returns true.
	/// </summary>
	static bool Yes() { Shown(UIPopup.GetActive); ServerFixture.Click("UI/UIChild/UIPopup/yes"); return true; }

	[Fact]
	public void PlayerFoundByNicknameGetsTheFriendRequest()
	{
		using (OtherPlayer buddy = Two("Seeker", "Buddy"))
		{
			OpenFriends();
			ServerFixture.Type(Friends + "recommendFriend/Bottom/FindInput", "Nobody");
			ServerFixture.Click(Friends + "recommendFriend/Bottom/FindBtn");
			Shown(UIPopup.GetActive);
			// A nickname with no player gets a plain-text popup, and it must be dismissed before
			// the next search.
			Assert.Equal("No player has that nickname.", Label("UI/UIChild/UIPopup/Label2"));
			ServerFixture.Click("UI/UIChild/UIPopup/decide");
			ServerFixture.Type(Friends + "recommendFriend/Bottom/FindInput", "Buddy");
			ServerFixture.Click(Friends + "recommendFriend/Bottom/FindBtn");
			Shown(UIFriendFind.GetActive);
			Assert.Equal("Lv.4 Buddy", Label("UI/UIChild/UIFriendFind/Name"));
			ServerFixture.Click("UI/UIChild/UIFriendFind/RequestBtn");
			// The request is counted on Buddy's server account. Then Buddy's own friendlist packet
			// must list Seeker as the requester.
			Assert.True(ServerFixture.Until(() => f.Host.State.Accounts[buddy.AccountID].FriendRequests.Count == 1));
			Assert.Equal("Seeker", (string)buddy.Send("friendlist", buddy.AccountID)["RequestList"][0]["NickName"]);
		}
	}

	[Fact]
	public void RequestIsAcceptedOrRejectedAndFriendsAreRemoved()
	{
		using (OtherPlayer buddy = Two("Host", "Guest"))
		using (OtherPlayer pest = new OtherPlayer(f, "Pest"))
		{
			// Both requests are sent from the other connections before the list opens, so Guest's
			// request is row 0 and Pest's is row 1.
			buddy.Send("requestaddfriend", buddy.AccountID, Managers.I.UserInfo.AccountID);
			pest.Send("requestaddfriend", pest.AccountID, Managers.I.UserInfo.AccountID);
			OpenFriends();
			string requests = Friends + "recommendFriend/RequestScrollView/Grid/";
			Assert.Equal("Lv.4 Guest", Label(requests + "0/Name"));
			ServerFixture.Click(requests + "1/AcceptBtns/RejectBtn");
			Yes();
			// Rejecting row 1 leaves one pending request, Guest's, so the accept below acts on row
			// 0.
			Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.RequestFriends.Count == 1));
			ServerFixture.Click(requests + "0/AcceptBtns/AceptBtn");
			Yes();
			Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.GameFriends.Count == 1));
			Assert.Equal("Host", (string)buddy.Send("friendlist", buddy.AccountID)["FriendList"][0]["NickName"]);
			// Pest was rejected, so Pest's friend list stays empty while Guest's holds Host.
			Assert.Empty(pest.Send("friendlist", pest.AccountID)["FriendList"].AsArray());

			ServerFixture.Click(Friends + "GameTab");
			Assert.Equal("Lv.4 Guest", Label(Friends + "gameFriend/ScrollView/Grid/0/Name"));
			ServerFixture.Click(Friends + "gameFriend/ScrollView/Grid/0/RequestBtns/DelBtn");
			Yes();
			// Deleting a friend removes the link on both sides: Guest's list is empty too.
			Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.GameFriends.Count == 0));
			Assert.Empty(buddy.Send("friendlist", buddy.AccountID)["FriendList"].AsArray());
		}
	}

	// Makes the player and these others friends.
	void Befriend(params OtherPlayer[] others)
	{
		// The lock keeps this from racing the server, which uses the same state from its own
		// threads. Friendships are written in both directions and the client is not told, so the
		// friend list shows them only when it loads afresh.
		lock (f.Host.State)
			foreach (OtherPlayer o in others)
			{
				Me.Friends.Add(o.AccountID);
				f.Host.State.Accounts[o.AccountID].Friends.Add(Me.AccountID);
			}
	}

	[Fact]
	public void FriendsInfoButtonOpensTheirProfile()
	{
		using (OtherPlayer one = Two("Viewer", "Viewed"))
		{
			Befriend(one);
			OpenFriends();
			ServerFixture.Click(Friends + "GameTab");
			ServerFixture.Click(Friends + "gameFriend/ScrollView/Grid/0/RequestBtns/InfoBtn");
			Shown(UIUserInfo.GetActive);
			Assert.Equal("Lv.4 Viewed", Label("UI/UIChild/UIUserInfo/Top/TopName/name"));
		}
	}

	[Fact]
	public void GiftGoesToTheFriendsMailboxOnceADay()
	{
		using (OtherPlayer one = Two("Giver", "One"))
		using (OtherPlayer two = new OtherPlayer(f, "Two"))
		{
			Befriend(one, two);
			OpenFriends();
			ServerFixture.Click(Friends + "GameTab");
			string row = Friends + "gameFriend/ScrollView/Grid/0/RequestBtns/GiftBtn";
			// The order of the two friends in the list is not fixed, so the gifted friend is
			// worked out from the AccountID of row 0.
			int first = (int)Managers.I.UserInfo.GameFriends[0].AccountID;
			ServerFixture.Click(row);
			// A gift disables that row's gift button once the server has answered.
			Assert.True(ServerFixture.Until(() => !PlayerStart.Find(row).GetComponent<UIButton>().isEnabled));
			OtherPlayer gifted = first == one.AccountID ? one : two, other = gifted == one ? two : one;
			// The friendship-post list is read with zeros for the other postlist arguments.
			JsonNode mail = gifted.Send("postlist", gifted.AccountID, 0, 0, 0, 0)["FriendShipPostList"][0];
			Assert.Equal("Giver", (string)mail["Title"]);
			// The mail carries the giver's nickname as its title and Replies.GiftPoints as its
			// value.
			Assert.Equal(Replies.GiftPoints, (int)mail["GiftValue1"]);
			Assert.Empty(other.Send("postlist", other.AccountID, 0, 0, 0, 0)["FriendShipPostList"].AsArray());

			ServerFixture.Click(Friends + "gameFriend/Bottom/AllGiftBtn");
			// Gift-all waits until every friend has a gift cooldown running.
			Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.GameFriends.All(g => g.GiftRemainSecond > 0)));
			Assert.Single(other.Send("postlist", other.AccountID, 0, 0, 0, 0)["FriendShipPostList"].AsArray());
			// Each friend holds exactly one gift, so gift-all did not send a second one to the
			// friend already gifted.
			Assert.Single(gifted.Send("postlist", gifted.AccountID, 0, 0, 0, 0)["FriendShipPostList"].AsArray());
			// Once a day: the server refuses a second gift, and one to a stranger.
			Assert.Equal(0, (int)one.Send("giftfriend", one.AccountID, Me.AccountID)["e"]);
			Assert.Equal(Replies.GiftNotReady, (int)one.Send("giftfriend", one.AccountID, Me.AccountID)["e"]);
			Assert.Equal(Replies.NotAFriend, (int)one.Send("giftfriend", one.AccountID, two.AccountID)["e"]);
		}
	}

	[Fact]
	public void FriendsGiftsAreTakenOneAndThenAll()
	{
		using (OtherPlayer one = Two("Taker", "Uno"))
		using (OtherPlayer two = new OtherPlayer(f, "Dos"))
		using (OtherPlayer three = new OtherPlayer(f, "Tres"))
		{
			Befriend(one, two, three);
			// Uno gives first, so Uno's mail is the one checked below.
			foreach (OtherPlayer o in new[] { one, two, three }) o.Send("giftfriend", o.AccountID, Me.AccountID);
			ServerFixture.Click("UI/Village/btns/MailBtn");
			Shown(UIMailBox.GetActive);
			int index = Me.Mails.First(m => m.PostType == 0).PostIndex;
			Assert.Equal("Uno", Label(Box + "pPanel/" + index + "/title"));
			ServerFixture.Click(Box + "pPanel/" + index + "/cbtn");
			Shown(UIMailPopup.GetActive);
			// Opening one gift mail takes it: the client now has exactly one gift's points.
			Assert.Equal(Replies.GiftPoints, Managers.I.UserInfo.FriendShipPoint);
			ServerFixture.Click("UI/UIChild/UIMailPopup/decide");
			ServerFixture.Click(Box + "Bottom/decide");
			// The mailbox's take-all takes the other two, so the total is three gifts' worth of
			// points.
			Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.FriendShipPoint == 3 * Replies.GiftPoints));
			Assert.Empty(Me.Mails.Where(m => m.PostType == 0));
			Assert.Equal("No mail found.", Label(Box + "Top/Label"));
			// With no mail left the box says so and hides its take-all button.
			Assert.False(PlayerStart.Find(Box + "Bottom/decide").activeSelf);
		}
	}

	[Fact]
	public void ChannelChatReachesEveryoneInTheChannel()
	{
		f.NewPlayerInVillage("Talker", 2);
		using (OtherPlayer other = new OtherPlayer(f, "Listener"))
		{
			const string Chat = "UI/UIChild/UIChat/", Last = "UI/Village/topChat/LastChatbg/Label";
			ServerFixture.Click("UI/Village/topChat/ChatBtn");
			Shown(UIChat.GetActive);
			Assert.Equal("Channel 1", Label(Chat + "title"));
			ServerFixture.Type(Chat + "texInput", "Hello [there]");
			ServerFixture.Click(Chat + "InputBtn");
			// The player's own line comes back into the Village's last-chat label with the square
			// brackets removed and the nickname prefixed.
			Assert.True(ServerFixture.Until(() => Label(Last) == "[Chat] Talker: Hello there"));
			// The listener receives the text as typed, brackets included, so the brackets are
			// dropped only when shown.
			Assert.Equal("Hello [there]", (string)other.Last("channelchatting")["ChannelInfo"]["Msg"]);
			other.Send("channelchatting", other.AccountID, "Listener", "Hi");
			Assert.True(ServerFixture.Until(() => Label(Last) == "[Chat] Listener: Hi"));

			ServerFixture.Click(Chat + "ChangeBtn");
			Shown(UIChatChannel.GetActive);
			UIButton yes = PlayerStart.Find("UI/UIChild/UIChatChannel/YesBtn").GetComponent<UIButton>();
			ServerFixture.Type("UI/UIChild/UIChatChannel/texInput", "1000");
			// Channel 1000 leaves the yes button disabled, while 7 is accepted.
			Assert.False(yes.isEnabled);
			ServerFixture.Type("UI/UIChild/UIChatChannel/texInput", "7");
			ServerFixture.Click("UI/UIChild/UIChatChannel/Lang/English");
			ServerFixture.Click("UI/UIChild/UIChatChannel/YesBtn");
			Assert.True(ServerFixture.Until(() => Label(Chat + "title") == "Channel 7"));
			Assert.Equal("[Notice] Moved to channel 7.", Label(Last));
			other.Send("channelchatting", other.AccountID, "Listener", "Anyone?");
			// The listener stays in channel 1, so after a second of game time its line has still
			// not replaced the move notice, not even once chat is closed.
			Engine.Run(1f);
			ServerFixture.Click(Chat + "CloseBtn");
			Assert.Equal("[Notice] Moved to channel 7.", Label(Last));
		}
	}

	[Fact]
	public void GuildChatReachesTheOtherMembersOnly()
	{
		f.NewPlayerInVillage("Chief", 40);
		using (OtherPlayer mate = new OtherPlayer(f, "Mate"))
		using (OtherPlayer stranger = new OtherPlayer(f, "Stranger"))
		{
			GameState s = f.Host.State;
			lock (s)
			{
				// The guild index comes from the state's counter, which is advanced here, so a
				// later guild gets a new index.
				Guild g = new Guild { State = s, Index = s.NextGuildIndex++, Name = "Clan" };
				s.Guilds[g.Index] = g;
				g.Add(Me, Guild.Leader);
				// Chief is the leader and Mate a member with rank 0. Stranger stays out of the
				// guild, as the control for the last assert.
				g.Add(s.Accounts[mate.AccountID], 0);
			}
			// Back in as a member (the guild comes with the profile).
			f.Boot();
			Assert.True(ServerFixture.Until(() => UITitleLogin.GetActive()));
			ServerFixture.Click("UI/UIChild/UITitleLogin/touch");
			Assert.True(ServerFixture.Until(() => Application.loadedLevelName == "Village" && Label("UI/TopInfos/Left/Profile/Name") == "Lv.40 Chief"), "" + Engine.LastException);
			ServerFixture.Click("UI/Village/btns/GuildBtn");
			Shown(UIChatting.GetActive);
			ServerFixture.Click("UI/UIChild/UIChatting/OpenBtn");
			// Emit is used because the sender gets no guildchatting reply of its own, as the Null
			// check that follows shows.
			mate.Emit("guildchatting", mate.AccountID, "Clan", "Mate", "Ready?");
			Assert.True(ServerFixture.Until(() => Label("UI/UIChild/UIChatting/chatTextList/Label") == "Mate: Ready?"), "" + Engine.LastException);
			Assert.Null(mate.Last("guildchatting"));
			// Return in the selected input sends the typed line (NGUI's submit).
			ServerFixture.Type("UI/UIChild/UIChatting/Input/Input", "Go!");
			// Execute returns whether the key command ran. The Return goes to the input that Type
			// selected.
			Assert.True(PlayerStart.Execute("key Return", Console.Out));
			Assert.True(ServerFixture.Until(() => mate.Last("guildchatting") != null));
			Assert.Equal("Chief: Go!", (string)mate.Last("guildchatting")["Msg"]);
			// The stranger receives nothing from the guild chat.
			Assert.Null(stranger.Last("guildchatting"));
		}
	}

	// A guest's Facebook tab stays shut (the code turns it off for guests, so no Facebook sign-in is tried), and
	// Google Play's achievements, asked for, have no one signed in to show.
	[Fact]
	public void SignInServicesFindNoOneSignedIn()
	{
		f.NewPlayerInVillage("Unsigned", 4);
		List<string> log = new List<string>();
		// Every log message from here on is collected so the test can check which service calls
		// were made.
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		OpenFriends();
		ServerFixture.Click(Friends + "FBTab");
		Assert.False(PlayerStart.Find(Friends + "fbFriend").activeSelf);
		// Clicking the Facebook tab leaves both its panel and the current tab unchanged.
		Assert.Equal(UIFriendList.FriendTab.RecommendFriend, CFunc.GetUICM().CurrentFriendTab);
		ServerFixture.Click("UI/TopInfos/Left/Home");
		Assert.True(ServerFixture.Until(() => !UIFriendList.GetActive()));
		ServerFixture.Click("UI/Village/Bottom/Left/HideMenu/Menu/Achievebtn");
		Shown(UIAssignment.GetActive);
		ServerFixture.Click("UI/UIChild/UIAssignment/Top/GoogleMissionBtn");
		Assert.Contains("Social: ShowAchievementsUI", log);
		Assert.False(Social.localUser.authenticated);
		// No log line mentions Facebook, so no Facebook call was logged during the test.
		Assert.DoesNotContain(log, l => l.Contains("Facebook"));
	}

	[Fact]
	public void MailboxShowsTheWelcomeLetterAndItsGoldIsTaken()
	{
		f.NewPlayerInVillage("Mailer", 4, 100);
		// The exception count is noted at the start, so only exceptions raised by the mailbox
		// steps fail the last assert.
		int errors = Engine.ExceptionCount;
		ServerFixture.Click("UI/Village/btns/MailBtn");
		Shown(UIMailBox.GetActive);
		ServerFixture.Click(Box + "Top/3");
		// The welcome letter is the account's first mail, and its PostIndex names its row.
		int index = Me.Mails[0].PostIndex;
		Assert.True(ServerFixture.Until(() => PlayerStart.Find(Box + "pPanel/" + index) != null));
		Assert.Equal("Welcome", Label(Box + "pPanel/" + index + "/desc"));
		ServerFixture.Click(Box + "pPanel/" + index + "/cbtn");
		Shown(UIMailNoticePopup.GetActive);
		ServerFixture.Click("UI/UIChild/UIMailNoticePopup/decide");
		// Worked numbers: 100 gold before and 600 after, so the letter gives 500 gold.
		Assert.True(ServerFixture.Until(() => Managers.I.UserInfo.Gold == 600), "" + Engine.LastException);
		Assert.Equal(600, Me.Gold);
		Assert.True(Me.Mails[0].Got);
		Assert.True(errors == Engine.ExceptionCount, "" + Engine.LastException);
	}
}

// The other player: a second connection that speaks the client's packets ("fromclient" with c = Base64 of
// {pN, arg}) and keeps what the server sends it.
sealed class OtherPlayer : IDisposable
{
	/// <summary>
	/// One socket.io connection per other player. WebSocket only, with no upgrade and no
	/// reconnection, so a dropped link shows up rather than being retried.
	/// </summary>
	readonly SocketIOClient.SocketIO io;
	/// <summary>
	/// Every event received, in arrival order. The socket's callbacks and the test thread both use
	/// it, so all access is under its lock.
	/// </summary>
	readonly List<KeyValuePair<string, JsonNode>> got = new List<KeyValuePair<string, JsonNode>>();
	public readonly int AccountID;

	// Logs in as a guest of its own device and takes nick, as a new player does.
	public OtherPlayer(ServerFixture f, string nick)
	{
		io = new SocketIOClient.SocketIO(new Uri(f.Settings.HttpRoot), new SocketIOClient.SocketIOOptions { Transport = SocketIOClient.Common.TransportProtocol.WebSocket, AutoUpgrade = false, Reconnection = false });
		// The raw text is a JSON array of the event name followed by its arguments; element 1, the
		// first argument, is what gets stored.
		io.OnAny((name, ctx) => { lock (got) got.Add(new KeyValuePair<string, JsonNode>(name, JsonNode.Parse(ctx.RawText)[1])); return System.Threading.Tasks.Task.CompletedTask; });
		io.ConnectAsync().Wait();
		// A guest login keyed by its own device string. The AccountID is taken from the first Info
		// entry of the reply.
		AccountID = (int)Send("userlogin", "", "", "", 0, "", nick + "-device", 0)["Info"][0]["AccountID"];
		Send("nickname", AccountID, 1, 1, nick, 0);
		Send("userinfo", AccountID, nick + "-device", (int)EUtil.Language.English);
	}

	// Sends a request (some get no reply).
	public void Emit(string pN, params object[] arg)
	{
		// Arguments that are already JsonNodes go in as they are; any other value is wrapped with
		// JsonValue.Create.
		JsonArray a = new JsonArray(arg.Select(x => x as JsonNode ?? JsonValue.Create(x)).ToArray<JsonNode>());
		string c = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JsonObject { ["pN"] = pN, ["arg"] = a }.ToJsonString()));
		// The request is sent as one object whose c field holds the Base64 string, and the call
		// blocks until the emit completes.
		io.EmitAsync("fromclient", new object[] { new Dictionary<string, string> { ["c"] = c } }).Wait();
	}

	// Sends a request and returns the server's reply to it.
	public JsonNode Send(string pN, params object[] arg)
	{
		int seen;
		// The count is taken before emitting, so an earlier reply with the same name cannot be
		// mistaken for this one.
		lock (got) seen = got.Count;
		Emit(pN, arg);
		JsonNode reply = null;
		// A reply is an event with the request's own name. Waiting gives up after 10 seconds and
		// fails the test with the packet name.
		Assert.True(SpinWait.SpinUntil(() => (reply = Last(pN, seen)) != null, 10000), "no reply to " + pN);
		return reply;
	}

	// The last event ev that came after the first `after` events, or null.
	public JsonNode Last(string ev, int after = 0)
	{
		// If nothing matches, the default pair's Value is null, which is what Last returns.
		lock (got) return got.Skip(after).LastOrDefault(p => p.Key == ev).Value;
	}

	public void Dispose() { io.DisconnectAsync().Wait(); io.Dispose(); }
}
