// Stand-in for Unity's engine (UnityEngine.WWW, WWWForm, AssetBundle): real HTTP(S) and file:// requests run in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string field, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
		readonly string boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			files.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		// URL-encoded fields, or multipart/form-data once a file is added.
		public byte[] data
		{
			get
			{
				if (files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
				var body = new MemoryStream();
				void Text(string t) { byte[] b = Encoding.UTF8.GetBytes(t); body.Write(b, 0, b.Length); }
				foreach (var f in fields)
					Text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					Text("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.field + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
					body.Write(f.data, 0, f.data.Length);
					Text("\r\n");
				}
				Text("--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}
		public Dictionary<string, string> headers
		{
			get
			{
				string type = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary;
				return new Dictionary<string, string> { { "Content-Type", type } };
			}
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] result;
		string failure;
		Texture2D tex;
		AssetBundle bundle;

		public string url { get; private set; }
		readonly int startFrame = Time.frameCount;
		readonly System.Diagnostics.Stopwatch age = System.Diagnostics.Stopwatch.StartNew();
		// As in Unity, a request is never done in the frame it was made in (a loop that waits inside that frame still ends).
		public bool isDone { get { return done && (Time.frameCount > startFrame || age.ElapsedMilliseconds > 100); } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? result ?? new byte[0] : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) result = await File.ReadAllBytesAsync(uri.LocalPath);
				else
				{
					var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						foreach (var h in headers)
							if (!request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using HttpResponseMessage response = await client.SendAsync(request);
					result = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message;
			}
			done = true;
		}

		// PNG is decoded; JPEG gives a blank texture of the image's size; other data Unity's 8x8 texture.
		public Texture2D texture
		{
			get
			{
				if (tex != null || !done) return tex;
				tex = new Texture2D(8, 8);
				if (!tex.LoadImage(bytes) && JpegSize(bytes) is int[] size) tex = new Texture2D(size[0], size[1]);
				return tex;
			}
		}

		static int[] JpegSize(byte[] b)
		{
			if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
				for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
				{
					int m = b[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
						return new[] { b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6] };
				}
			return null;
		}

		// An asset bundle here is a file in the plain JSON form of Resources (a prefab or a data asset); anything else gives null.
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle != null || !done || failure != null) return bundle;
				try { bundle = new AssetBundle { mainAsset = Resources.FromJson(text, Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath)) }; }
				catch (Exception e) { Debug.LogError("The asset bundle '" + url + "' can't be loaded: " + e.Message); }
				return bundle;
			}
		}
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			// Only the main asset is destroyed here; Unity's Unload(true) destroys every object
			// loaded from the bundle, not just its main asset.
			if (unloadAllLoadedObjects && mainAsset != null) DestroyImmediate(mainAsset);
			mainAsset = null;
		}
	}
}
