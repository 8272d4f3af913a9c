// Stand-in for the game's servers: the console program. Args: [loginPort [townPort [chatPort [battlePort]]]] (0 = any free port).
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int[] ports = { GameServer.DefaultPort, GameServer.DefaultPort, GameServer.DefaultPort, GameServer.DefaultPort };
			for (int i = 0; i < args.Length && i < ports.Length; ++i)
			{
				if (!int.TryParse(args[i], out ports[i]) || ports[i] < 0 || ports[i] > 65535)
				{
					Console.Error.WriteLine("usage: GameServer [loginPort [townPort [chatPort [battlePort]]]]");
					return 2;
				}
			}

			GameServer server = new GameServer(ports[0], ports[1], ports[2], ports[3]);
			server.Start();
			Console.WriteLine("login  http://127.0.0.1:" + server.LoginPort + "/login/");
			Console.WriteLine("town   http://127.0.0.1:" + server.TownPort + "/game/");
			Console.WriteLine("chat   ws://127.0.0.1:" + server.ChatPort + "/client");
			Console.WriteLine("battle ws://127.0.0.1:" + server.BattlePort + "/");
			Console.WriteLine("config " + server.World.Data.Folder + " (version " + server.World.Version + ")");
			Console.WriteLine("gift codes " + string.Join(", ", server.World.CdKeys.Keys));
			Console.WriteLine("Ctrl+C stops.");

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}
	}
}
