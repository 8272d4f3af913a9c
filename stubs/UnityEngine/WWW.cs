// Stand-in for Unity's WWW and WWWForm (UnityEngine): real HTTP through HttpClient on a background task, the host first mapped through the player's "hosts" setting; file paths are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
		{
			Timeout = TimeSpan.FromSeconds(30)
		};

		readonly string m_url;
		volatile bool m_isDone;
		string m_error;
		byte[] m_bytes = new byte[0];
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
		float m_progress;
		Texture2D m_texture;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			Dictionary<string, string> h = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
			if (postData != null && !HasHeader(h, "Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
			Task.Run(() => Fetch(url, postData, h));
		}

		static bool HasHeader(Dictionary<string, string> h, string name)
		{
			foreach (string k in h.Keys) if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				string path = LocalPath(url);
				if (path != null)
				{
					if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
					else m_error = "Couldn't open file " + path;
					return;
				}
				string mapped = Player.MapUrl(url);
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, mapped);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> p in headers)
				{
					if (!req.Headers.TryAddWithoutValidation(p.Key, p.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(p.Key);
						req.Content.Headers.TryAddWithoutValidation(p.Key, p.Value);
					}
				}
				using (HttpResponseMessage resp = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> rh = new Dictionary<string, string>();
					rh["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> p in resp.Headers) rh[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> p in resp.Content.Headers) rh[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					m_responseHeaders = rh;
					int code = (int)resp.StatusCode;
					if (code < 200 || code >= 300) m_error = code + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				m_error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host (" + inner.Message + ")";
			}
			finally
			{
				m_progress = 1f;
				m_isDone = true;
			}
		}

		// a file:// address or a plain path on this machine
		static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url)) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string p = url.Substring(7);
				if (p.StartsWith("/") && p.Length > 2 && p[2] == ':') p = p.Substring(1);
				return Uri.UnescapeDataString(p);
			}
			if (url.Contains("://")) return null;
			if (Path.IsPathRooted(url)) return url;
			return null;
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }
		public float uploadProgress { get { return m_isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_isDone ? m_bytes.Length : 0; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!m_isDone) return "";
				byte[] b = m_bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Texture2D texture
		{
			get
			{
				// A blank 2 by 2 texture named after the URL; the downloaded bytes are never
				// decoded into it, unlike Unity, which loads the image.
				if (m_texture == null) m_texture = new Texture2D(2, 2) { name = m_url };
				return m_texture;
			}
		}

		public Texture2D textureNonReadable { get { return texture; } }

		public AssetBundle assetBundle
		{
			get
			{
				// An empty bundle named after the URL, not built from the downloaded bytes as in
				// Unity.
				if (m_bundle == null && m_isDone && m_error == null) m_bundle = new AssetBundle { name = m_url };
				return m_bundle;
			}
		}

		public AudioClip audioClip { get { return new AudioClip { name = m_url }; } }
		public AudioClip GetAudioClip(bool threeD) { return audioClip; }
		/// <summary>
		/// Empty body: the texture is left as it is, whereas Unity fills it with the downloaded
		/// image.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D tex) { }

		/// <summary>
		/// Does not stop a running request here, unlike Unity, which aborts it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		/// <summary>
		/// The encoding is ignored and UTF-8 escaping is always used, unlike Unity, which escapes
		/// with the given encoding.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }

		/// <summary>
		/// The version and crc are ignored and nothing is cached, so each call downloads anew.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> p in m_fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(p.Key)).Append('=').Append(WWW.EscapeURL(p.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
