using System;
using System.IO;
using System.Threading.Tasks;
using GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the GameServer stand-in on a free loopback port with data/settings.txt and a fresh persistent folder.
public sealed class ServerFixture : IAsyncLifetime
{
	public GameServerHost Host;
	public GameSettings Settings;

	public static string Root
	{
		get
		{
			string d = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(d, "data", "settings.txt"))) d = Path.GetDirectoryName(d);
			return d;
		}
	}

	public async Task InitializeAsync()
	{
		GameServerHost.Log = null;
		GameSettings s = GameSettings.Load(Path.Combine(Root, "data", "settings.txt"));
		s.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Host = await GameServerHost.StartAsync(s, 0);
		Settings = Host.Settings;
	}

	public async Task DisposeAsync()
	{
		await Host.DisposeAsync();
		Directory.Delete(Settings.PersistentDataPath, true);
	}

	// Starts the game as the player does, and runs frames until done() or maxSeconds of game time.
	public void Boot() { PlayerStart.Boot(Settings); }
	public static bool Until(Func<bool> done, float maxSeconds = 30f) { return Engine.RunUntil(done, maxSeconds); }
	public static void Click(string path) { Assert.True(PlayerStart.Execute("click " + path, Console.Out)); }
}
