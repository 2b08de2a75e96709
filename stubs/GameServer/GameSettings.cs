// Stand-in for the game's servers: the one settings file (data/settings.txt) that the player and the
// GameServer both read: one "key = value" a line, '#' starts a comment.
using System;
using System.IO;

namespace GameServer
{
	public class GameSettings
	{
		/// <summary>Address of the GameServer (HTTP data server and socket.io game server on one port).</summary>
		public string Host = "127.0.0.1";
		public int Port = 8880;
		/// <summary>AES key of the data tables (the client's NetUtil.encKey): 16, 24 or 32 characters.</summary>
		public string DataKey = string.Empty;
		/// <summary>The player's Application.persistentDataPath (cached tables, PlayerPrefs).</summary>
		public string PersistentDataPath = string.Empty;
		/// <summary>The level and money a new account begins with (startLevel, startGold, startJalsanix).</summary>
		public int StartLevel = 1;
		public int StartGold;
		public int StartJalsanix;
		/// <summary>The lowest client build (NetUtil.buildVersionNum) that may play (minVersion); older ones are asked to update.</summary>
		public int MinVersion;
		/// <summary>The guild war's phase open all of today (guildWarState: TimeEventManager.DailyTimeStateType, 0 play,
		/// 3 reward; -1 none).</summary>
		public int GuildWarState = -1;
		/// <summary>The folder holding the settings file: what the GameServer hands out.</summary>
		public string DataFolder = string.Empty;

		public static GameSettings Load(string path)
		{
			GameSettings s = new GameSettings();
			s.DataFolder = Path.GetDirectoryName(Path.GetFullPath(path));
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq < 0) { continue; }
				string value = line.Substring(eq + 1).Trim();
				switch (line.Substring(0, eq).Trim())
				{
					case "host": s.Host = value; break;
					case "port": s.Port = int.Parse(value); break;
					case "dataKey": s.DataKey = value; break;
					case "startLevel": s.StartLevel = int.Parse(value); break;
					case "startGold": s.StartGold = int.Parse(value); break;
					case "startJalsanix": s.StartJalsanix = int.Parse(value); break;
					case "minVersion": s.MinVersion = int.Parse(value); break;
					case "guildWarState": s.GuildWarState = int.Parse(value); break;
					case "persistentDataPath": s.PersistentDataPath = Path.GetFullPath(value, s.DataFolder); break;
				}
			}
			return s;
		}

		public GameSettings WithPort(int port)
		{
			GameSettings s = (GameSettings)MemberwiseClone();
			s.Port = port;
			return s;
		}

		/// <summary>http://host:port/ — the data, patch and banner server.</summary>
		public string HttpRoot { get { return "http://" + Host + ":" + Port + "/"; } }

		/// <summary>The address SocketIOComponent connects to (same form as NetUtil.GetZip()).</summary>
		public string SocketUrl { get { return "ws://" + Host + ":" + Port + "/socket.io/?EIO=4&transport=websocket"; } }
	}
}
