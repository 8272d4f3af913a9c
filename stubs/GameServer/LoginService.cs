// Stand-in for the game's servers: the login server (version gate, login, register, payment orders).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public class LoginService
	{
		private readonly GameServer m_Server;
		private readonly World m_World;

		public LoginService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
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
	}
}
