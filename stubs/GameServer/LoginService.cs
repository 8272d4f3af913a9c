// Stand-in for the game's servers: the login server (version gate, login, register, payment orders).
// On the same port, the stand-in for the Obbelor partner platform: its users with their VIP tiers (obbelor_users.txt
// beside this file) and the login log the game sends it after login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public partial class World
	{
		// the Obbelor partner's users: userid -> VIP tier (1 普卡, 2 银卡, 3 金卡)
		public readonly Dictionary<string, int> ObbelorUsers = new Dictionary<string, int>();
	}

	public class LoginService
	{
		private static readonly string[] s_Tiers = { "普卡", "银卡", "金卡" };

		private readonly GameServer m_Server;
		private readonly World m_World;

		public LoginService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
			LoadObbelorUsers(FindObbelorUsers());
		}

		public Task Handle(HttpListenerContext ctx)
		{
			WebRequest req = WebRequest.Read(ctx);
			switch (req.Path.ToLowerInvariant())
			{
				case "/login/getversion": return GetVersion(req);
				case "/login/login": return Login(req);
				case "/login/register": return Register(req);
				case "/game/recharge/makeorder": return MakeOrder(req);
				case "/tool/loginlog": return LoginLog(req);
			}
			Answer.NotFound(ctx);
			return Task.CompletedTask;
		}

		// {version, update}: update 1 only when the world forces one
		private Task GetVersion(WebRequest req)
		{
			JsonObject j = new JsonObject
			{
				["version"] = m_World.Version,
				["update"] = m_World.ForceUpdate ? 1 : 0,
			};
			return Answer.Json(req.Context, j);
		}

		// the sign-in SDK's "channel&subChannel&uid&username&token", or a registered "na&pwd&version"
		private Task Login(WebRequest req)
		{
			Account a = null;
			string err = string.Empty;
			lock (m_World.Lock)
			{
				if (req.Has("channel"))
				{
					string uid = req.Get("uid");
					if (uid == string.Empty || uid == "0")
						err = "no channel user";
					else
						a = m_World.ChannelAccount(req.Get("channel"), uid, req.Get("username"));
				}
				else
				{
					Account found = m_World.FindAccount(req.Get("na"));
					if (found == null)
						err = "no such account";
					else if (found.Password != req.Get("pwd"))
						err = "wrong password";
					else
						a = found;
				}
			}

			JsonObject j = new JsonObject();
			if (a == null)
			{
				j["rt"] = 1;
				j["uid"] = 0;
				j["err"] = err;
				j["time"] = m_World.NowMs;
				return Answer.Json(req.Context, j);
			}

			string token = m_World.NewToken(a);
			j["rt"] = 0;
			j["uid"] = a.Uid;
			j["err"] = string.Empty;
			j["time"] = m_World.NowMs;
			j["level"] = (int)a.Type;
			j["townip"] = "127.0.0.1";
			j["townport"] = m_Server.TownPort;
			j["townsocketport"] = m_Server.ChatPort;
			return Answer.Json(req.Context, j, "token=" + token + "; Path=/");
		}

		// na, pwd: an empty or taken name is refused
		private Task Register(WebRequest req)
		{
			string name = req.Get("na");
			JsonObject j;
			if (string.IsNullOrWhiteSpace(name))
				j = Answer.Rt(1, "empty name");
			else if (m_World.Register(name, req.Get("pwd")) == null)
				j = Answer.Rt(2, "name taken");
			else
				j = Answer.Rt(0);
			return Answer.Json(req.Context, j);
		}

		// an order for the SDK's payment: {orderId, extrasParams, rt} with rt 1 = made
		private Task MakeOrder(WebRequest req)
		{
			JsonObject j = new JsonObject();
			Account a = m_World.AccountByToken(req.Cookie("token")) ?? m_World.AccountBySession(req.Cookie("JSESSIONID"));
			if (a == null)
			{
				j["orderId"] = string.Empty;
				j["extrasParams"] = string.Empty;
				j["rt"] = 0;
				return Answer.Json(req.Context, j);
			}
			Order o = new Order
			{
				OrderId = "order" + Guid.NewGuid().ToString("N").Substring(0, 12),
				Uid = a.Uid,
				ItemId = req.Get("itemId"),
			};
			o.Extras = a.Uid + "_" + o.ItemId;
			lock (m_World.Lock)
				m_World.Orders.Add(o);
			j["orderId"] = o.OrderId;
			j["extrasParams"] = o.Extras;
			j["rt"] = 1;
			return Answer.Json(req.Context, j);
		}

		// ---------- the Obbelor partner platform ----------

		// the login log: userid (the partner's user) plays playerid; a user the partner lists gives that character his tier.
		// rt 0 linked, 1 not a user of the partner, 2 no such character
		private Task LoginLog(WebRequest req)
		{
			JsonObject j;
			lock (m_World.Lock)
			{
				int tier;
				Character c = m_World.FindCharacter(req.GetInt("playerid"));
				if (!m_World.ObbelorUsers.TryGetValue(req.Get("userid"), out tier))
					j = Answer.Rt(1, "not a user of the partner");
				else if (c == null)
					j = Answer.Rt(2, "no such character");
				else
				{
					c.ObbelorType = tier;
					j = Answer.Rt(0);
				}
			}
			return Answer.Json(req.Context, j);
		}

		// stubs/GameServer/obbelor_users.txt of the sources this program was built from (null without one)
		private static string FindObbelorUsers()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string file = Path.Combine(d.FullName, "stubs", "GameServer", "obbelor_users.txt");
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		// one "userid=tier" a line; '#' starts a comment
		private void LoadObbelorUsers(string file)
		{
			if (file == null)
				return;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq <= 0)
					continue;
				int tier = Array.IndexOf(s_Tiers, line.Substring(eq + 1).Trim()) + 1;
				if (tier > 0)
					m_World.ObbelorUsers[line.Substring(0, eq).Trim()] = tier;
				else
					Console.Error.WriteLine("GameServer: " + file + ": no such VIP tier in " + line);
			}
		}
	}
}
