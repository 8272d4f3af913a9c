using System;
using System.IO;
using System.Linq;
using GameServerStandIn;

// The server stand-in in-process on free ports, and players pointed at it through their settings.
public sealed class GameSession : IDisposable
{
	public readonly GameServer Server;
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	// the server as its console program makes it from these arguments after its ports
	public GameSession(params string[] args)
	{
		// Four port arguments of 0 come before the caller's own, so the server binds free ports;
		// the ports it got are read back from Server.
		Server = GameServerStandIn.Program.Create(new[] { "0", "0", "0", "0" }.Concat(args).ToArray());
		Server.Start();
	}

	public World World { get { return Server.World; } }

	// a player signed in as sdkUser (more setting lines may follow); each player keeps its own data folder under the session
	public PlayerProcess StartPlayer(string sdkUser, string settings = "")
	{
		string hosts = "203.0.113.10=127.0.0.1,192.168.0.27=127.0.0.1"
			+ ",127.0.0.1:8080=127.0.0.1:" + Server.LoginPort
			+ ",203.0.113.10:8888=127.0.0.1:" + Server.TownPort
			+ ",192.168.0.27:8083=127.0.0.1:" + Server.TownPort
			+ ",192.168.0.27:12004=127.0.0.1:" + Server.ChatPort
			+ ",https://loginlog.example=http://127.0.0.1:" + Server.LoginPort;
		return new PlayerProcess(Path.Combine(m_dir, sdkUser), "hosts=" + hosts + "\nsdk_user=" + sdkUser + "\n" + settings);
	}

	public void Dispose()
	{
		// Only the server is stopped; players started from this session are disposed by their own
		// using blocks.
		Server.Stop();
	}
}
