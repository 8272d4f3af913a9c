// Stand-in for the game's servers: login, town, chat and battle on 127.0.0.1, in one object a test can start and stop in-process.
using System;
using System.Net;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public class GameServer
	{
		// a port argument: -1 = the default port, 0 = any free port
		public const int DefaultPort = -1;
		public const int DefaultTownPort = 8083;     // GameEntry.m_nTownServerPort before login
		public const int DefaultChatPort = 12004;    // GameEntry.m_sCharServerURL before login
		public const int DefaultBattlePort = 12005;

		private readonly int m_nLoginPort;
		private readonly int m_nTownPort;
		private readonly int m_nChatPort;
		private readonly int m_nBattlePort;

		private HttpHost m_Login;
		private HttpHost m_Town;
		private HttpHost m_Chat;
		private HttpHost m_Battle;

		public World World { get; private set; }
		public LoginService Login { get; private set; }
		public TownService Town { get; private set; }
		public ChatService Chat { get; private set; }
		public MatchService Matches { get; private set; }

		// the battle socket's handler; until a battle service sets it the battle port answers 404
		public Func<HttpListenerContext, Task> BattleHandler;

		public int LoginPort { get { return m_Login != null ? m_Login.Port : 0; } }
		public int TownPort { get { return m_Town != null ? m_Town.Port : 0; } }
		public int ChatPort { get { return m_Chat != null ? m_Chat.Port : 0; } }
		public int BattlePort { get { return m_Battle != null ? m_Battle.Port : 0; } }

		// the login port defaults to LoginServerPort of the game's Config.json (8080 without one)
		public GameServer(int loginPort = DefaultPort, int townPort = DefaultPort, int chatPort = DefaultPort, int battlePort = DefaultPort, string configFolder = null)
		{
			GameData data = GameData.Load(configFolder);
			World = new World(data);
			m_nLoginPort = loginPort < 0 ? data.LoginServerPort : loginPort;
			m_nTownPort = townPort < 0 ? DefaultTownPort : townPort;
			m_nChatPort = chatPort < 0 ? DefaultChatPort : chatPort;
			m_nBattlePort = battlePort < 0 ? DefaultBattlePort : battlePort;
			Login = new LoginService(this);
			Town = new TownService(this);
			Chat = new ChatService(this);
			new BattleService(this);
			Matches = new MatchService(this);
			ShopService.Register(this);
			SocialService.Register(this);
			ActivityService.Register(this);
		}

		public void Start()
		{
			m_Login = new HttpHost("login", Login.Handle);
			m_Town = new HttpHost("town", Town.Handle);
			m_Chat = new HttpHost("chat", Chat.Handle);
			m_Battle = new HttpHost("battle", HandleBattle);
			try
			{
				m_Login.Start(m_nLoginPort);
				m_Town.Start(m_nTownPort);
				m_Chat.Start(m_nChatPort);
				m_Battle.Start(m_nBattlePort);
			}
			catch (Exception)
			{
				Stop();
				throw;
			}
		}

		public void Stop()
		{
			if (Chat != null)
				Chat.CloseAll();
			if (World.Battle != null)
				World.Battle.Stop();
			foreach (HttpHost h in new[] { m_Login, m_Town, m_Chat, m_Battle })
			{
				if (h != null)
					h.Stop();
			}
		}

		// ws://127.0.0.1:<battle port>/<path>: what a battle answer's BattleUrl points at
		public string BattleUrl(string path)
		{
			return "ws://127.0.0.1:" + BattlePort + "/" + path.TrimStart('/');
		}

		private Task HandleBattle(HttpListenerContext ctx)
		{
			Func<HttpListenerContext, Task> handler = BattleHandler;
			if (handler != null)
				return handler(ctx);
			Answer.NotFound(ctx);
			return Task.CompletedTask;
		}
	}
}
