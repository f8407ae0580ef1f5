// Stand-in for UnityEngine.WWW (file:// from disk, http to the loopback host), WWWForm, AsyncOperation and Ping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool m_done;
		internal float m_progress;
		public bool isDone => m_done;
		public float progress => m_done ? 1f : m_progress;
	}
	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset => m_asset;
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error, m_dir;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7).Split('?')[0]);
				if (Directory.Exists(path)) m_dir = path;
				else if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else m_error = "Couldn't open file " + path;
				m_done = true;
			}
			else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsLoopback) Fetch(uri, postData, headers);
			else { m_error = "Cannot connect to destination host"; m_done = true; }
		}

		async void Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) { req.Content = new ByteArrayContent(postData); req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded"); }
				if (headers != null) foreach (var h in headers) if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				HttpResponseMessage res = await s_http.SendAsync(req).ConfigureAwait(false);
				m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { m_error = e.Message; }
			m_done = true;
		}

		/// <summary>
		/// The version and crc are ignored and nothing is cached in this stub, unlike Unity, which
		/// keeps downloaded bundles in its cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
		public string url { get; }
		public bool isDone => m_done;
		/// <summary>
		/// Progress jumps from 0 straight to 1 here, where Unity reports partial download progress.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		public ThreadPriority threadPriority { get; set; }
		// A folder is a bundle of its files; a file's bytes are a zipped bundle.
		public AssetBundle assetBundle
		{
			get
			{
				if (m_bundle == null && m_done && m_error == null)
					m_bundle = m_dir != null ? AssetBundle.FromFolder(m_dir) : m_bytes.Length > 1 && m_bytes[0] == 'P' && m_bytes[1] == 'K' ? AssetBundle.CreateFromMemoryImmediate(m_bytes) : null;
				return m_bundle;
			}
		}
		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder m_body = new StringBuilder();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public byte[] data => Encoding.UTF8.GetBytes(m_body.ToString());
		public void AddField(string fieldName, string value) => m_body.Append(m_body.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public sealed class Ping
	{
		readonly Task<long> m_task;
		public Ping(string address)
		{
			ip = address;
			m_task = Task.Run(() =>
			{
				try
				{
					using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
					{
						System.Net.NetworkInformation.PingReply r = p.Send(address, 1000);
						return r.Status == System.Net.NetworkInformation.IPStatus.Success ? r.RoundtripTime : -1L;
					}
				}
				catch (Exception) { return -1L; }
			});
		}
		public string ip { get; }
		public bool isDone => m_task.IsCompleted;
		public int time => m_task.IsCompleted ? (int)m_task.Result : -1;
	}
}
