// Stand-in for the game's servers: one ASP.NET Core program on the loopback address that serves the patch,
// data and banner files of data/ over HTTP (encrypting the tables the client decrypts) and speaks socket.io
// as the game server on /socket.io/ (see SocketSession and Replies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public sealed class GameServerHost : IAsyncDisposable
	{
		/// <summary>Where the server writes one line per request and reply; set to null for silence.</summary>
		public static Action<string> Log = Console.WriteLine;

		public WebApplication App { get; private set; }
		/// <summary>The settings as given, with Port set to the port actually listened on.</summary>
		public GameSettings Settings { get; private set; }
		public GameState State { get; private set; }
		public int Port { get { return Settings.Port; } }

		/// <summary>Tables the client reads as plain text (DataTableLoader.DownloadXml: Map, Patch, PatchAB;
		/// file names from ReadDataManager.filename); every other .xml table is sent encrypted.</summary>
		static readonly HashSet<string> PlainTables = new HashSet<string> { "Map_data", "fileM", "PatchAB" };

		public static Task<GameServerHost> StartAsync(string settingsPath, int port = 0)
		{
			return StartAsync(GameSettings.Load(settingsPath), port);
		}

		/// <summary>Starts listening on Settings.Host at port (0: a free port).</summary>
		public static async Task<GameServerHost> StartAsync(GameSettings settings, int port = 0)
		{
			GameServerHost host = new GameServerHost();
			host.State = new GameState();
			WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = settings.DataFolder });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls("http://" + settings.Host + ":" + port);
			WebApplication app = builder.Build();
			app.UseWebSockets();
			app.Run(host.HandleAsync);
			await app.StartAsync();
			host.App = app;
			host.Settings = settings.WithPort(new Uri(app.Urls.First()).Port);
			host.State.Settings = host.Settings;
			Write("GameServer listening on " + host.Settings.HttpRoot + " (data: " + settings.DataFolder + ")");
			return host;
		}

		public async ValueTask DisposeAsync()
		{
			await App.StopAsync();
			await App.DisposeAsync();
		}

		public static async Task Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "data/settings.txt";
			GameSettings settings = GameSettings.Load(path);
			GameServerHost host = await StartAsync(settings, settings.Port);
			// The operator's lines (Replies.Command: "push <event> <nickname> <json>").
			_ = Task.Run(() => { string line; while ((line = Console.ReadLine()) != null) { Write(Replies.Command(host.State, line)); } });
			await host.App.WaitForShutdownAsync();
		}

		internal static void Write(string line)
		{
			Action<string> log = Log;
			if (log != null) { log("[GameServer] " + line); }
		}

		async Task HandleAsync(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value ?? string.Empty;
			if (path.StartsWith("/socket.io"))
			{
				if (!ctx.WebSockets.IsWebSocketRequest)
				{
					// Only the direct WebSocket transport is spoken (the client's Transport = WebSocket).
					ctx.Response.StatusCode = 400;
					return;
				}
				SocketSession session = new SocketSession(await ctx.WebSockets.AcceptWebSocketAsync(), State);
				// Ends with the connection, or when the server stops (so that stopping does not wait for clients).
				using (CancellationTokenSource end = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, App.Lifetime.ApplicationStopping))
				{
					await session.RunAsync(end.Token);
				}
				return;
			}

			bool table;
			string file = MapPath(path, out table);
			string full = file == null ? null : Path.Combine(Settings.DataFolder, file);
			// Only the English texts ship: a text file of another language (LangData.Init's Text_UI_KR.csv)
			// is answered with the English one.
			if (table && full != null && !File.Exists(full) && Regex.IsMatch(file, @"^Text_\w+_[A-Z]{2}\.csv$"))
			{
				file = file.Substring(0, file.Length - 6) + "EN.csv";
				full = Path.Combine(Settings.DataFolder, file);
			}
			if (full == null || !File.Exists(full))
			{
				Write("GET " + path + " -> 404");
				ctx.Response.StatusCode = 404;
				return;
			}
			byte[] body = File.ReadAllBytes(full);
			if (file == "serverconfig.txt")
			{
				// "ip,port" of the game server: the port is the one listened on (tests use a free port).
				string[] parts = Encoding.UTF8.GetString(body).Trim().Split(',');
				body = Encoding.UTF8.GetBytes(parts[0] + "," + Port);
			}
			else if (table && file.EndsWith(".xml") && !PlainTables.Contains(Path.GetFileNameWithoutExtension(file)))
			{
				body = Encoding.UTF8.GetBytes(Encrypt(Encoding.UTF8.GetString(body), Settings.DataKey));
			}
			Write("GET " + path + " -> " + file);
			ctx.Response.ContentType = file.EndsWith(".png") ? "image/png" : "text/plain; charset=utf-8";
			await ctx.Response.Body.WriteAsync(body);
		}

		/// <summary>Maps a URL path the client builds (NetUtil) to a file under data/:
		/// s_patchURL     /hexmonwarconfig/{version}/F               -> F (serverconfig.txt, iplist.txt)
		/// GetData()      /hexmonwardata/{pType}/{version}/data/F    -> F (tables; Banner/F for event banners)
		/// GetBundle()    /hexmonwardata/{pType}/{version}/bundle/F  -> bundle/F
		/// GetBanner()    /hexmonwarbanner/{pType}/{version}/F       -> F (banner_N.png of the title screen)</summary>
		static string MapPath(string urlPath, out bool table)
		{
			string[] seg = urlPath.Trim('/').Split('/');
			table = false;
			int skip;
			string prefix = string.Empty;
			switch (seg[0])
			{
				case "hexmonwarconfig": skip = 2; break;
				case "hexmonwarbanner": skip = 3; break;
				case "hexmonwardata":
					if (seg.Length < 5) { return null; }
					skip = 4;
					table = seg[3] == "data";
					if (seg[3] == "bundle") { prefix = "bundle/"; }
					else if (!table) { return null; }
					break;
				default: return null;
			}
			if (seg.Length <= skip || seg.Skip(skip).Contains("..")) { return null; }
			return prefix + string.Join("/", seg.Skip(skip));
		}

		/// <summary>The client's DataEncryptor.eData/dData: AES (Rijndael, 128-bit block), ECB, PKCS7, key =
		/// UTF-8 bytes of NetUtil.encKey, Base64 text. Public so that tests can make encrypted data too.</summary>
		public static string Encrypt(string text, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
			}
		}
	}
}
