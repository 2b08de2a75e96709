// Stand-in for the game's servers: the replies of the way in and out (version check, login with ID and
// password, account link, coupon, saving at exit).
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
	}
}
