// Stand-in for the Unity engine's WWW, WWWForm and Caching: not Unity; real requests (file:// from disk, http(s):// with HttpClient).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		// The proxy is HTTP_PROXY/HTTPS_PROXY as they are at each request (the default handler reads them once a process).
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new EnvironmentProxy() });
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		volatile float loaded;
		byte[] data;
		string failure;
		AssetBundle bundle;
		bool bundleRead;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : loaded; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return done ? Decode(data) : ""; } }
		public override bool keepWaiting { get { return !done; } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form, null) { }

		WWW(string url, WWWForm form, string cacheFile)
		{
			this.url = url;
			if (cacheFile != null && File.Exists(cacheFile))
				Finish(File.ReadAllBytes(cacheFile), null);
			else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				ReadFile(cacheFile);
			else
				Task.Run(() => Download(form, cacheFile));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, Caching.FileFor(url, version)); }

		// Local files are read at once, so a file:// request is done when it is made.
		void ReadFile(string cacheFile)
		{
			string path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
			try { Store(File.ReadAllBytes(Path.IsPathRooted(path) ? path : "/" + path), cacheFile); }
			catch (Exception e) { Finish(null, e.Message); }
		}

		async Task Download(WWWForm form, string cacheFile)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null)
					request.Content = new FormUrlEncodedContent(form.fields);
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					long? length = response.Content.Headers.ContentLength;
					MemoryStream body = new MemoryStream();
					Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token);
					byte[] buffer = new byte[65536];
					int n;
					while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
					{
						body.Write(buffer, 0, n);
						if (length > 0)
							loaded = (float)body.Length / length.Value;
					}
					if (!response.IsSuccessStatusCode)
					{
						Finish(body.ToArray(), (int)response.StatusCode + " " + response.ReasonPhrase);
						return;
					}
					Store(body.ToArray(), cacheFile);
				}
			}
			catch (Exception e) { Finish(null, e.Message); }
		}

		void Store(byte[] result, string cacheFile)
		{
			if (cacheFile != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
				File.WriteAllBytes(cacheFile, result);
			}
			Finish(result, null);
		}

		void Finish(byte[] result, string message)
		{
			data = result;
			failure = message;
			done = true;
		}

		internal static string Decode(byte[] b) { return b == null ? "" : new StreamReader(new MemoryStream(b), Encoding.UTF8).ReadToEnd(); }

		// Each call makes a new texture, as in Unity; data that is not an image gives an 8x8 one.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				if (done)
					t.LoadImage(data);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!bundleRead && done && failure == null)
				{
					bundleRead = true;
					try { bundle = new AssetBundle(Path.GetFileNameWithoutExtension(url.Split('?')[0]), Decode(data)); }
					catch (Exception e) { Debug.LogError("WWW.assetBundle: " + url + ": " + e.Message); }
				}
				return bundle;
			}
		}

		public void Dispose() { cancel.Cancel(); }

		sealed class EnvironmentProxy : System.Net.IWebProxy
		{
			public System.Net.ICredentials Credentials { get; set; }
			static string For(Uri uri) { return Environment.GetEnvironmentVariable(uri.Scheme == "https" ? "HTTPS_PROXY" : "HTTP_PROXY"); }
			public Uri GetProxy(Uri destination) { return new Uri(For(destination)); }
			public bool IsBypassed(Uri host) { return string.IsNullOrEmpty(For(host)); }
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public static class Caching
	{
		internal static string FileFor(string url, int version)
		{
			string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 16);
			return Path.Combine(EngineHost.DataFolder, "cache", hash + "-" + version);
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}
}
