// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): configuration and
// activation only; sign-in itself goes through UnityEngine.Social, whose stand-in answers "not signed in".
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public bool EmailRequested { get; private set; }

		public class Builder
		{
			bool email;

			public Builder RequestEmail()
			{
				email = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { EmailRequested = email };
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }
		static PlayGamesClientConfiguration configuration;

		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			configuration = config;
		}

		public static void Activate()
		{
			Debug.Log("Google Play Games stand-in: Activate (sign-in answers not signed in)");
		}
	}
}
