using System.Collections.Generic;
using GameServer;
using Xunit;

// The client's two ways to its servers: socket.io requests through WebManager, tables over HTTP.
public class NetworkTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public NetworkTests(ServerFixture f) { this.f = f; }

	[Fact]
	public void RequestReachesTheServerAndItsReplyTheHandler()
	{
		List<string> seen = new List<string>();
		GameServerHost.Log = line => { lock (seen) seen.Add(line); };
		try
		{
			f.Boot();
			// The loading screen asks for the server status; RecvCheckServerStatus takes the server's 200 and
			// goes on with the version check.
			Assert.True(ServerFixture.Until(() => { lock (seen) return seen.Exists(l => l.Contains("<- versionchecker")); }));
		}
		finally { GameServerHost.Log = null; }
	}

	[Fact]
	public void TableIsFetchedDecryptedAndParsed()
	{
		f.Fresh();
		MasterData.Delete();
		f.Boot();
		Assert.True(ServerFixture.Until(() => Managers.I.ReadData.LoadedStep1));
		Assert.Equal("Master_Name_1", MasterData.I.GetMasterInfo(1).Value.Name);
		Assert.True(System.IO.File.Exists(UnityEngine.Application.persistentDataPath + "/Master_MasterData-1.xml"));
	}
}
