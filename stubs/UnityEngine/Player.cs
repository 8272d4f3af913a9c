// Stand-in for the Unity player itself (UnityEngine): settings, the main-thread loop at about 60 frames a second, work posted onto the main thread, and the text console that drives it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		public static Dictionary<string, string> Settings = new Dictionary<string, string>();

		static string s_dataPath;
		static Thread s_thread;
		static int s_mainThreadId = -1;
		static volatile bool s_running;
		static volatile bool s_quit;
		static readonly ConcurrentQueue<Action> s_queue = new ConcurrentQueue<Action>();
		static readonly object s_frameLock = new object();
		static long s_framesDone;
		static readonly ManualResetEventSlim s_stopped = new ManualResetEventSlim(true);

		// folder for the PlayerPrefs file; also Application.dataPath/persistentDataPath
		public static string DataPath
		{
			get { return s_dataPath ?? Path.Combine(AppContext.BaseDirectory, "data"); }
			set { s_dataPath = value; }
		}

		internal static bool IsRunning { get { return s_running; } }
		internal static bool OnMainThread { get { return Thread.CurrentThread.ManagedThreadId == s_mainThreadId; } }

		// ---- settings ----

		public static void LoadSettings(string file)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			if (file != null && File.Exists(file))
			{
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					int eq = line.IndexOf('=');
					if (eq <= 0) continue;
					settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			}
			else Debug.LogWarning("Player: no settings file " + file);
			Settings = settings;
		}

		internal static string Setting(string key, string fallback)
		{
			Dictionary<string, string> s = Settings;
			string v;
			return s != null && s.TryGetValue(key, out v) && !string.IsNullOrEmpty(v) ? v : fallback;
		}

		static readonly Regex s_urlParts = new Regex(@"^(?<scheme>[a-zA-Z][a-zA-Z0-9+.\-]*://)?(?<user>[^@/?#]*@)?(?<host>\[[^\]]*\]|[^/:?#]*)(?::(?<port>\d+))?(?<rest>.*)$", RegexOptions.Singleline);

		// rewrites host or host:port through Settings["hosts"] ("from=to,..."; a host:port entry wins over a host entry), after a scheme://host entry
		public static string MapUrl(string url)
		{
			string hosts = Setting("hosts", null);
			if (url == null || hosts == null) return url;
			url = MapScheme(url, hosts);
			Match m = s_urlParts.Match(url);
			if (!m.Success || m.Groups["host"].Value.Length == 0) return url;
			string host = m.Groups["host"].Value;
			string port = m.Groups["port"].Success ? m.Groups["port"].Value : null;
			string byHost = null, byHostPort = null;
			foreach (string entry in hosts.Split(','))
			{
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				string from = entry.Substring(0, eq).Trim();
				string to = entry.Substring(eq + 1).Trim();
				if (port != null && string.Equals(from, host + ":" + port, StringComparison.OrdinalIgnoreCase)) byHostPort = to;
				else if (string.Equals(from, host, StringComparison.OrdinalIgnoreCase)) byHost = to;
			}
			string target = byHostPort ?? byHost;
			if (target == null) return url;
			string newHost = target, newPort = port;
			int colon = target.LastIndexOf(':');
			if (colon > 0 && !target.EndsWith("]"))
			{
				newHost = target.Substring(0, colon);
				newPort = target.Substring(colon + 1);
			}
			return m.Groups["scheme"].Value + m.Groups["user"].Value + newHost + (newPort != null ? ":" + newPort : "") + m.Groups["rest"].Value;
		}

		// a "scheme://host=scheme://host:port" entry of the hosts setting maps the scheme too (an https address to a plain http server)
		static string MapScheme(string url, string hosts)
		{
			foreach (string entry in hosts.Split(','))
			{
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				string from = entry.Substring(0, eq).Trim();
				if (from.Contains("://") && url.StartsWith(from, StringComparison.OrdinalIgnoreCase)
					&& (url.Length == from.Length || url[from.Length] == '/' || url[from.Length] == '?'))
					return entry.Substring(eq + 1).Trim() + url.Substring(from.Length);
			}
			return url;
		}

		// ---- the loop ----

		// starts the main-thread loop on its own thread; boot runs on it first
		public static void Start(Action boot)
		{
			if (s_running) throw new InvalidOperationException("the player is already running");
			Engine.Reset();
			Time.Reset();
			Input.Reset();
			SceneManagement.SceneManager.Reset();
			Resources.ClearCache();
			switch (Setting("log", "log").ToLowerInvariant())
			{
				case "warning": Debug.s_minLevel = 1; break;
				case "error": Debug.s_minLevel = 2; break;
				case "none": Debug.s_minLevel = 3; break;
				default: Debug.s_minLevel = 0; break;
			}
			int seed;
			// The random generator gets a fixed seed, 1 unless the seed setting gives another
			// number, so runs repeat. A Unity player starts from a different seed each run.
			if (int.TryParse(Setting("seed", "1"), out seed)) Random.InitState(seed);
			try { Directory.CreateDirectory(DataPath); }
			catch (Exception e) { Debug.LogWarning("Player: cannot create " + DataPath + ": " + e.Message); }
			s_quit = false;
			s_running = true;
			s_stopped.Reset();
			s_thread = new Thread(() => Loop(boot));
			s_thread.IsBackground = true;
			s_thread.Name = "main";
			s_thread.Start();
		}

		static void Loop(Action boot)
		{
			s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
			try
			{
				if (boot != null) boot();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			while (!s_quit)
			{
				RunQueued();
				if (s_quit) break;
				try
				{
					Engine.RunFrame();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				lock (s_frameLock)
				{
					s_framesDone++;
					Monitor.PulseAll(s_frameLock);
				}
				// targetFrameRate is held between 10 and 120, and 0 or less gives 60; Unity puts
				// no such bounds on it.
				int fps = Application.targetFrameRate > 0 ? Math.Min(Math.Max(Application.targetFrameRate, 10), 120) : 60;
				next += 1.0 / fps;
				double now = clock.Elapsed.TotalSeconds;
				if (next > now) Thread.Sleep(TimeSpan.FromSeconds(next - now));
				else if (now - next > 0.25) next = now;
			}
			try
			{
				RunQueued();
				Engine.Shutdown();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			s_running = false;
			s_mainThreadId = -1;
			lock (s_frameLock) Monitor.PulseAll(s_frameLock);
			s_stopped.Set();
		}

		static void RunQueued()
		{
			Action a;
			while (s_queue.TryDequeue(out a))
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// queue work onto the main thread (it runs between frames)
		public static void Post(Action action)
		{
			if (action != null) s_queue.Enqueue(action);
		}

		// runs f on the main thread between frames and waits for its answer
		internal static T RunOnMain<T>(Func<T> f)
		{
			if (!s_running || OnMainThread)
			{
				RunQueued();
				return f();
			}
			T result = default(T);
			Exception error = null;
			ManualResetEventSlim done = new ManualResetEventSlim(false);
			s_queue.Enqueue(() =>
			{
				try { result = f(); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			});
			while (!done.Wait(100))
			{
				if (!s_running) return default(T);
			}
			if (error != null) throw new InvalidOperationException(error.Message, error);
			return result;
		}

		internal static long FramesDone
		{
			get { lock (s_frameLock) return s_framesDone; }
		}

		// waits until frame number 'frame' is over; without a running loop the frames run here
		internal static void WaitForFrame(long frame)
		{
			if (!s_running)
			{
				while (s_framesDone < frame)
				{
					RunQueued();
					Engine.RunFrame();
					s_framesDone++;
				}
				return;
			}
			if (OnMainThread) return;
			lock (s_frameLock)
			{
				while (s_framesDone < frame && s_running)
					Monitor.Wait(s_frameLock, 100);
			}
		}

		// lets the game run for a while in real time
		internal static void Wait(float seconds)
		{
			if (seconds <= 0f) return;
			if (!s_running)
			{
				Stopwatch sw = Stopwatch.StartNew();
				while (sw.Elapsed.TotalSeconds < seconds)
				{
					RunQueued();
					Engine.RunFrame();
					s_framesDone++;
					Thread.Sleep(16);
				}
				return;
			}
			if (OnMainThread) return;
			s_stopped.Wait(TimeSpan.FromSeconds(seconds));
		}

		// runs one console command between frames; returns its answer
		public static string Execute(string command)
		{
			return ConsoleCommands.Execute(command);
		}

		// reads commands until "quit" or the end of input, writing each answer
		public static void RunConsole(TextReader input, TextWriter output)
		{
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				try
				{
					string l;
					while ((l = input.ReadLine()) != null) lines.Add(l);
				}
				catch (Exception) { }
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Name = "console";
			reader.Start();
			while (true)
			{
				output.Write("> ");
				output.Flush();
				string line = null;
				bool got = false;
				while (!got)
				{
					if (lines.IsCompleted) break;
					got = lines.TryTake(out line, 100);
					if (!got && s_quit && s_stopped.IsSet) break;
				}
				if (!got)
				{
					if (s_quit) break;
					Quit();
					break;
				}
				string answer = Execute(line);
				output.WriteLine(answer);
				output.Flush();
				if (line.Trim() == "quit" || (s_quit && s_stopped.IsSet)) break;
			}
		}

		// OnApplicationQuit to all, destroy all, stop the loop thread
		public static void Quit()
		{
			if (!s_running)
			{
				if (!s_stopped.IsSet) return;
				Engine.Shutdown();
				return;
			}
			s_quit = true;
			if (OnMainThread) return;
			s_stopped.Wait(TimeSpan.FromSeconds(15));
		}

		internal static void RequestQuit()
		{
			s_quit = true;
		}
	}
}
