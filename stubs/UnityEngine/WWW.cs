// Stand-in for UnityEngine.WWW / WWWForm / Caching: real HTTP with HttpClient; the game's hosts (*.example) go to EngineHost.GameServer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> pending = new List<WWW>();

		readonly Task task;
		volatile bool finished;   // 通信の完了 (別スレッド)
		bool waited;              // フレームの頭で一度待った
		bool done;                // ゲームに見える完了: EngineHost.Frame の頭で反映
		byte[] body = new byte[0];
		string err;
		Texture2D tex;
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, form) { }
		public WWW(string url, byte[] postData) : this(url, postData, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }
		public WWW(string url, byte[] postData, System.Collections.Hashtable headers)
			: this(url, postData, headers?.Cast<System.Collections.DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value?.ToString()), null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, MapUrl(url));
				if (form != null && form.files.Count > 0) req.Content = form.Multipart();
				else if (postData != null) req.Content = new ByteArrayContent(postData);
				foreach (var h in headers ?? new Dictionary<string, string>())
				{
					if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { if (form == null || form.files.Count == 0) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); } }
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			catch (Exception e) { err = e.Message; finished = done = true; return; }
			lock (pending) pending.Add(this);
			task = Send(req);
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using var resp = await http.SendAsync(req).ConfigureAwait(false);
				body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { err = (e.InnerException ?? e).Message; }
			finally { finished = true; }
		}

		// *.example のホストはゲームサーバの代役へ (パスとクエリはそのまま)
		static string MapUrl(string url)
		{
			var u = new Uri(url);
			if (!u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(EngineHost.GameServer)) return url;
			return EngineHost.GameServer.TrimEnd('/') + u.PathAndQuery;
		}

		// フレームの頭: 通信中の WWW を (各 10 秒まで，一度だけ) 待って完了にする．応えないサーバへの WWW は通信中のまま
		// (ゲームの時間が進み，ゲームのタイムアウトが働く)，HttpClient の 30 秒でエラーになる
		internal static void FinishPending()
		{
			WWW[] list;
			lock (pending) { list = pending.ToArray(); pending.Clear(); }
			foreach (var w in list)
			{
				if (!w.finished && !w.waited) { w.waited = true; w.task.Wait(TimeSpan.FromSeconds(10)); }
				if (w.finished) w.done = true;
				else lock (pending) pending.Add(w);
			}
		}
		internal static void ClearPending() { lock (pending) pending.Clear(); }

		public bool isDone => done;
		/// <summary>
		/// Progress jumps from 0 to 1 in this stub, while Unity reports the fraction downloaded so
		/// far.
		/// </summary>
		public float progress => done ? 1f : 0f;
		public float uploadProgress => done ? 1f : 0f;
		public string error => done ? err : null;
		public byte[] bytes => done ? body : new byte[0];
		public int size => bytes.Length;
		public string text => done ? new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF') : "";
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		/// <summary>
		/// This stub gives a blank 2 by 2 texture and never decodes the body, while Unity builds
		/// the texture from the downloaded image.
		/// </summary>
		public Texture2D texture => tex ??= new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };
		/// <summary>
		/// An empty bundle named after the URL is made here, with nothing loaded from the body,
		/// unlike Unity.
		/// </summary>
		public AssetBundle assetBundle => done && err == null ? bundle ??= new AssetBundle { name = url } : null;
		/// <summary>
		/// Does nothing in this stub, while Unity replaces the texture's contents with the
		/// downloaded image.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D t) { }
		public void Dispose() { }

		/// <summary>
		/// Version and CRC are ignored and nothing is cached, so each call downloads afresh, unlike
		/// Unity's cache.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) => files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

		public byte[] data => files.Count > 0 ? Multipart().ReadAsByteArrayAsync().Result
			: Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = files.Count > 0 ? "multipart/form-data" : "application/x-www-form-urlencoded" };

		internal MultipartFormDataContent Multipart()
		{
			var m = new MultipartFormDataContent();
			foreach (var f in fields) m.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files) { var c = new ByteArrayContent(f.data); c.Headers.TryAddWithoutValidation("Content-Type", f.mime); m.Add(c, f.name, f.file); }
			return m;
		}
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool CleanCache() => true;
	}
}
