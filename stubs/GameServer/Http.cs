// Stand-in for the game's servers: the HTTP side they share (a listener on 127.0.0.1, reading the game's requests, writing JSON answers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	// one HttpListener on 127.0.0.1:port; every request goes to the handler
	public class HttpHost
	{
		private HttpListener m_Listener;
		private Func<HttpListenerContext, Task> m_Handler;
		private Thread m_Thread;
		private volatile bool m_bRunning;

		public int Port { get; private set; }
		public string Name { get; private set; }

		public HttpHost(string name, Func<HttpListenerContext, Task> handler)
		{
			Name = name;
			m_Handler = handler;
		}

		// port 0 picks a free port
		public void Start(int port)
		{
			Exception last = null;
			for (int attempt = 0; attempt < 20; ++attempt)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException e)
				{
					last = e;
					listener.Close();
					if (port != 0)
						break;
					continue;
				}
				m_Listener = listener;
				Port = p;
				m_bRunning = true;
				m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer " + Name };
				m_Thread.Start();
				return;
			}
			throw new InvalidOperationException("GameServer: cannot listen for " + Name + " on port " + port, last);
		}

		public void Stop()
		{
			m_bRunning = false;
			if (m_Listener != null)
			{
				try { m_Listener.Stop(); } catch (ObjectDisposedException) { }
				m_Listener.Close();
			}
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Loop()
		{
			while (m_bRunning)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = m_Listener.GetContext();
				}
				catch (Exception)
				{
					if (!m_bRunning)
						return;
					continue;
				}
				Task.Run(() => Serve(ctx));
			}
		}

		private async Task Serve(HttpListenerContext ctx)
		{
			try
			{
				await m_Handler(ctx);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer " + Name + " " + ctx.Request.Url + ": " + e);
				try
				{
					ctx.Response.StatusCode = 500;
					ctx.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	// a request of the game: path, the fields of the query and body, the cookies
	public class WebRequest
	{
		public HttpListenerContext Context;
		public string Method;
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public Dictionary<string, string> Cookies = new Dictionary<string, string>();
		public string Body = string.Empty;

		public static WebRequest Read(HttpListenerContext ctx)
		{
			WebRequest r = new WebRequest();
			r.Context = ctx;
			r.Method = ctx.Request.HttpMethod;
			r.Path = ctx.Request.Url.AbsolutePath.TrimEnd('/');

			string query = ctx.Request.Url.Query;
			if (query.StartsWith("?"))
				Parse(query.Substring(1), true, r.Form);

			if (ctx.Request.HasEntityBody)
			{
				using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					r.Body = sr.ReadToEnd();
				// a WWWForm body is escaped; the game's raw "k=v" bodies are not
				string type = ctx.Request.ContentType ?? string.Empty;
				bool form = type.IndexOf("x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) >= 0;
				Parse(r.Body, form, r.Form);
			}

			string[] cookieHeaders = ctx.Request.Headers.GetValues("Cookie");
			if (cookieHeaders != null)
			{
				foreach (string header in cookieHeaders)
				{
					foreach (string part in header.Split(';'))
					{
						int eq = part.IndexOf('=');
						if (eq <= 0)
							continue;
						r.Cookies[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
					}
				}
			}
			return r;
		}

		private static void Parse(string text, bool formEscaped, Dictionary<string, string> into)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				into[Decode(key, formEscaped)] = Decode(value, formEscaped);
			}
		}

		private static string Decode(string s, bool formEscaped)
		{
			if (formEscaped)
				return WebUtility.UrlDecode(s);
			if (s.IndexOf('%') < 0)
				return s;
			try
			{
				return Uri.UnescapeDataString(s);
			}
			catch (UriFormatException)
			{
				return s;
			}
		}

		public string Get(string key, string def = "")
		{
			string v;
			return Form.TryGetValue(key, out v) ? v : def;
		}

		public int GetInt(string key, int def = 0)
		{
			int n;
			return int.TryParse(Get(key), out n) ? n : def;
		}

		public bool Has(string key)
		{
			return Form.ContainsKey(key);
		}

		public string Cookie(string name)
		{
			string v;
			return Cookies.TryGetValue(name, out v) ? v : null;
		}
	}

	public static class Answer
	{
		private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		public static async Task Json(HttpListenerContext ctx, JsonNode json, string setCookie = null)
		{
			if (setCookie != null)
				ctx.Response.AppendHeader("Set-Cookie", setCookie);
			await Text(ctx, json.ToJsonString(s_Options), "application/json; charset=utf-8");
		}

		public static async Task Text(HttpListenerContext ctx, string text, string type = "text/plain; charset=utf-8")
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = 200;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		public static void NotFound(HttpListenerContext ctx)
		{
			ctx.Response.StatusCode = 404;
			ctx.Response.Close();
		}

		// {"rt":rt,"err":err}
		public static JsonObject Rt(int rt, string err = "")
		{
			return new JsonObject { ["rt"] = rt, ["err"] = err };
		}

		public static JsonArray Ints(IEnumerable<int> values)
		{
			JsonArray a = new JsonArray();
			foreach (int v in values)
				a.Add(v);
			return a;
		}
	}
}
