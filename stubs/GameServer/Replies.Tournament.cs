// Stand-in for the game's servers: the tournament's answers. Each account climbs the leagues of TournamentData
// (a league is the rows of one TournamentName, its number the name's last digit, as TournamentData reads it),
// starting below all opponents of league 0.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Replies
	{
		static partial void AddTournament()
		{
			Table["tournamentclear"] = TournamentClear;
		}

		/// <summary>The opponents of a league (its TournamentData rows).</summary>
		static int LeagueSize(Request r, int league)
		{
			return Rows(r, "TournamentData").Count(b => ((string)b.Attribute("TournamentName")).EndsWith(league.ToString()));
		}

		/// <summary>The account's zero-based place in its league; a new account starts below every opponent.</summary>
		static int LeaguePlace(Request r, Account a)
		{
			if (a.LeagueRank < 0) { a.LeagueRank = LeagueSize(r, a.League); }
			return a.LeagueRank;
		}

		/// <summary>arg [AccountID, isWin, Difficult, LeagueNum, the opponent's Index + 1] (UIResult.SetRanking).
		/// Beating the opponent just above in the account's own league takes its place, losing to it drops one
		/// place (no lower than the last); first place clears the league and starts the next one at its bottom.</summary>
		static JsonObject TournamentClear(Request r, Account a)
		{
			int rank = LeaguePlace(r, a), opponent = r.Int(4) - 1;
			if (r.Int(3) == a.League && rank > opponent)
			{
				a.LeagueRank = r.Int(1) == 1 ? rank - 1 : System.Math.Min(rank + 1, LeagueSize(r, a.League));
				if (a.LeagueRank == 0 && LeagueSize(r, a.League + 1) > 0) { a.League++; a.LeagueRank = LeagueSize(r, a.League); }
			}
			return new JsonObject { ["e"] = 0, ["d"] = new JsonObject { ["Difficult"] = 0, ["LeagueIndex"] = a.League, ["LeagueRanking"] = a.LeagueRank } };
		}
	}

	public sealed partial class Account
	{
		/// <summary>The tournament league the account plays in and its place there (-1: not placed yet).</summary>
		public int League, LeagueRank = -1;
	}
}
