// Stand-in for the game's servers: the replies of the way in and out (version check, the loading screen's tap
// game, login with ID and password, coupon, saving at exit).
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		/// <summary>A known ID logged in with another password (Text_Error row, shown by RevUserLogin).</summary>
		public const int WrongPasswordError = 8001;

		static partial void AddLogin()
		{
			// WebManager.RecvVersionChecker: arg [osType, buildVersionNum]; a = 200 this build may play, 404 a
			// build below the settings' minVersion is asked to update.
			Table["versionchecker"] = Table["versioncheckerex"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = r.Int(1) < r.State.Settings.MinVersion ? 404 : 200 };
			// WebManager.RecvPlayMiniGame: a = 200 the tap game on the loading screen is open (404 closed).
			Table["playminigame"] = (r, a) => new JsonObject { ["e"] = 0, ["a"] = 200 };
			// WebManager.RecvMinigameReward: arg [AccountID, the device's coins tapped so far (MiniGame keeps them in
			// PlayerPrefs, up to 2000)]; the coins not paid yet go into the gold, a = the new gold total.
			Table["minigamereward"] = (r, a) =>
			{
				int coins = r.Int(1);
				if (coins > a.MiniGamePaid) { a.Gold += coins - a.MiniGamePaid; a.MiniGamePaid = coins; }
				return new JsonObject { ["e"] = 0, ["a"] = a.Gold };
			};
			// WebManager.RecvCoupon: arg [AccountID, code, eventType]; no coupon is known here, so every code gets
			// ERR01 (no such coupon).
			Table["coupon"] = (r, a) => new JsonObject { ["e"] = 0, ["CoupomResult"] = "ERR01" };
			// WebManager.RevExitUserInfoSave: arg [LeaderSlot, UserID]; the leader slot is kept, then the client quits.
			Table["exituserinfo"] = (r, a) => { a.LeaderSlot = r.Int(0); return new JsonObject { ["e"] = 0 }; };
		}
	}

	public sealed partial class GameState
	{
		/// <summary>userlogin arg [userID, password, version, SDKType, ...]: an ID login (SDKType None) of an
		/// account made with another password.</summary>
		public bool WrongPassword(Request r)
		{
			if (r.Int(3) != 0) { return false; }
			foreach (Account a in Accounts.Values) { if (a.UserID == r.Str(0)) { return a.Password != r.Str(1); } }
			return false;
		}
	}

	public sealed partial class Account
	{
		/// <summary>The password of an ID account (SDKType None), set at its first login.</summary>
		public string Password;
		/// <summary>The loading screen's tapped coins already paid (minigamereward).</summary>
		public int MiniGamePaid;
		/// <summary>The leader slot the client saved when it quit (exituserinfo).</summary>
		public int LeaderSlot;
	}
}
