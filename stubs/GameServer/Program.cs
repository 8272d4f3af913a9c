// Stand-in for the game's servers: the console program.
// Args: [loginPort [townPort [chatPort [battlePort]]]] (0 = any free port) [--match DAY] [--referees USER,USER...]
//       [--signed-up USER,USER...]
// DAY is the first day of the match week (yyyy-MM-dd, UTC), or days from today (0 = today, -5 = five days ago);
// the referees are sign-in users (sdk_user) who log in as referees, the signed-up ones players signed up for the match.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		private const string Usage = "usage: GameServer [loginPort [townPort [chatPort [battlePort]]]] [--match yyyy-MM-dd|DAYS] [--referees USER,USER...] [--signed-up USER,USER...]";

		public static int Main(string[] args)
		{
			GameServer server = Create(args);
			if (server == null)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}

			server.Start();
			MatchSchedule m = server.World.Match;
			Console.WriteLine("login  http://127.0.0.1:" + server.LoginPort + "/login/");
			Console.WriteLine("town   http://127.0.0.1:" + server.TownPort + "/game/");
			Console.WriteLine("chat   ws://127.0.0.1:" + server.ChatPort + "/client");
			Console.WriteLine("battle ws://127.0.0.1:" + server.BattlePort + "/");
			Console.WriteLine("config " + server.World.Data.Folder + " (version " + server.World.Version + ")");
			Console.WriteLine("match  sign-up " + Day(m.EnrollBegin) + ", knock-out " + Day(m.YXSBegin) + ", final " + Day(m.ZBSBegin) + ", over " + Day(m.TotalMatchEnd) + " (UTC)");
			Console.WriteLine("referees " + (server.World.Referees.Count > 0 ? string.Join(", ", server.World.Referees) : "none"));
			string signedUp = string.Join(", ", server.World.Characters.Values.Where(c => c.MatchEnrolled).Select(c => c.Name));
			Console.WriteLine("signed up " + (signedUp.Length > 0 ? signedUp : "none"));
			Console.WriteLine("obbelor users " + string.Join(", ", server.World.ObbelorUsers.Keys) + " (stubs/GameServer/obbelor_users.txt)");
			Console.WriteLine("gift codes " + string.Join(", ", server.World.CdKeys.Keys));
			Console.WriteLine("Ctrl+C stops.");

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}

		// the server the arguments ask for (not started yet); null when they cannot be read
		public static GameServer Create(string[] args)
		{
			int[] ports = { GameServer.DefaultPort, GameServer.DefaultPort, GameServer.DefaultPort, GameServer.DefaultPort };
			DateTime? match = null;
			string[] referees = new string[0];
			string[] signedUp = new string[0];
			int n = 0;
			for (int i = 0; i < args.Length; ++i)
			{
				if (args[i] == "--match" && i + 1 < args.Length)
				{
					int days;
					DateTime day;
					if (int.TryParse(args[i + 1], out days))
						match = DateTime.UtcNow.Date.AddDays(days);
					else if (DateTime.TryParseExact(args[i + 1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
						match = day;
					else
						return null;
					++i;
				}
				else if (args[i] == "--referees" && i + 1 < args.Length)
				{
					referees = args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				}
				else if (args[i] == "--signed-up" && i + 1 < args.Length)
				{
					signedUp = args[++i].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				}
				else if (n >= ports.Length || !int.TryParse(args[i], out ports[n]) || ports[n] < 0 || ports[n] > 65535)
				{
					return null;
				}
				else
				{
					++n;
				}
			}

			GameServer server = new GameServer(ports[0], ports[1], ports[2], ports[3]);
			if (match != null)
				server.World.Match = MatchSchedule.From(match.Value);
			// a referee's account and character are there from the start, as the operator made them
			server.World.Referees.UnionWith(referees);
			foreach (string referee in referees)
				server.World.CreatePlayer(referee);
			// so is a signed-up player's: past the tutorial, signed up for the match with a phone number
			foreach (string user in signedUp)
			{
				Character c = server.World.CreatePlayer(user, tutorialDone: true);
				c.MatchEnrolled = true;
				c.MatchPhone = "13800138000";
			}
			return server;
		}

		private static string Day(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}
	}
}
