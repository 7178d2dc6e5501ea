// Stand-in for the Unity engine (UnityEngine): WWW, WWWForm and AssetBundle. Requests go to http://127.0.0.1 / localhost
// (System.Net.Http, in the background, polled by the frame loop) or to file://; any other host fails (no network here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> m_Fields = new List<string>();
		public void AddField(string fieldName, string value) { m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields)); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string m_Url;
		Task m_Task;
		byte[] m_Bytes;
		string m_Error;
		bool m_Done;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, (byte[])null) { }
		public WWW(string url, WWWForm form) : this(url, form.data) { }
		public WWW(string url, byte[] postData)
		{
			m_Url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { Fail("<url> malformed"); return; }
			if (uri.IsFile)
			{
				string path = uri.LocalPath;
				if (Directory.Exists(path)) { m_Bytes = new byte[0]; m_Done = true; }
				else if (File.Exists(path)) { m_Bytes = File.ReadAllBytes(path); m_Done = true; }
				else Fail("Couldn't open file " + path);
				return;
			}
			// Any host other than the loopback fails at once. Unity resolves and contacts any
			// host.
			if ((uri.Scheme != "http" && uri.Scheme != "https") || !(uri.IsLoopback || uri.Host == "127.0.0.1")) { Fail("Cannot resolve destination host"); return; }
			m_Task = Fetch(uri, postData);
		}

		async Task Fetch(Uri uri, byte[] postData)
		{
			try
			{
				HttpResponseMessage r;
				if (postData == null) r = await s_Http.GetAsync(uri).ConfigureAwait(false);
				else
				{
					ByteArrayContent body = new ByteArrayContent(postData);
					body.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					r = await s_Http.PostAsync(uri, body).ConfigureAwait(false);
				}
				byte[] b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				lock (this)
				{
					m_Bytes = b;
					if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
					m_Done = true;
				}
			}
			catch (Exception e) { lock (this) Fail(e is TaskCanceledException ? "Request timeout" : e.Message); }
		}

		void Fail(string error) { m_Error = error; m_Bytes = new byte[0]; m_Done = true; }

		/// <summary>
		/// The version is ignored and nothing is cached. Unity keeps downloaded bundles in its
		/// cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get { return m_Url; } }
		public bool isDone { get { lock (this) return m_Done; } }
		/// <summary>
		/// Only 0 or 1, with no fraction while downloading, unlike Unity.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { lock (this) return m_Done ? m_Error : null; } }
		public byte[] bytes { get { lock (this) return m_Done ? m_Bytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		/// <summary>
		/// Always a blank placeholder texture. The downloaded bytes are not decoded as Unity
		/// decodes them.
		/// </summary>
		public Texture2D texture { get { return (Texture2D)Resources.Placeholder(m_Url, typeof(Texture2D)); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || error != null) return null;
				if (m_Bundle == null)
				{
					Uri uri = new Uri(m_Url);
					m_Bundle = new AssetBundle(uri.IsFile && Directory.Exists(uri.LocalPath) ? uri.LocalPath : null, bytes);
					m_Bundle.name = Path.GetFileName(uri.AbsolutePath);
				}
				return m_Bundle;
			}
		}
		/// <summary>
		/// Empty: unlike Unity, disposing neither aborts a running request nor frees its data.
		/// </summary>
		public void Dispose() { }
	}

	// A bundle stands for a folder: its assets load from the folder's files as Resources do, else as placeholders. A bundle
	// fetched as a file holds that file as its one text asset (the patch server's bundles of tables and texts).
	public sealed class AssetBundle : Object
	{
		readonly string m_Root;
		readonly byte[] m_File;
		readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();
		internal AssetBundle(string root, byte[] file) { m_Root = root; m_File = file; }

		public Object mainAsset { get { return Load(name, typeof(Object)); } }
		Object Load(string assetName, Type type)
		{
			if (m_Destroyed) return null;
			if (m_Root == null && m_File.Length > 0 && (type == typeof(Object) || type == typeof(TextAsset)))
				return m_Cache.TryGetValue(assetName, out Object o) ? o : m_Cache[assetName] = new TextAsset(m_File) { name = assetName };
			return m_Root != null ? Resources.LoadFrom(m_Root, assetName, type, m_Cache, "AssetBundle") : Resources.Placeholder(assetName, type);
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			// Only game objects are destroyed here. Unity's Unload(true) destroys every object
			// loaded from the bundle.
			if (unloadAllLoadedObjects) foreach (Object o in m_Cache.Values) if (o is GameObject) EngineLoop.DestroyNow(o);
			m_Cache.Clear();
			m_Destroyed = true;
		}
	}
}
