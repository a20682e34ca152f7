// Stand-in for the game's web server: an in-memory HTTP server on 127.0.0.1 answering the routes the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class GameServer
{
	public class Request
	{
		public string Method, Path;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		public override string ToString()
		{
			return Method + " " + Path + string.Concat(Fields.Select(f => " " + f.Key + "=" + f.Value))
				+ string.Concat(Files.Select(f => " " + f.Key + "=<" + f.Value.Length + " bytes>"));
		}
	}

	public class Profile { public string Uuid, Name = "", Md5 = "", Login = ""; public double Score; public byte[] Data; public int Order; }
	public class Account { public string Login, Password, Name, ProfileUuid = ""; }
	public class Score { public string Application, Level, Name, FbId; public double Value; public int Laps; }
	public class MoreGame { public int id; public string eng_title, eng_description, ar_title, ar_description, link, is_released = "1"; public byte[] Icon; }

	public string Version = "1.0";
	public double ShoutSeconds = 60;
	public readonly Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
	public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
	public readonly List<Score> Scores = new List<Score>();
	public readonly Dictionary<string, List<Dictionary<string, string>>> Logs = new Dictionary<string, List<Dictionary<string, string>>>();
	public readonly Dictionary<string, List<string>> Links = new Dictionary<string, List<string>>();
	public readonly List<MoreGame> Games = new List<MoreGame>();
	public readonly List<string> Mails = new List<string>();
	readonly List<Request> received = new List<Request>();
	string shout;
	DateTime shoutTime;
	HttpListener listener;

	public string Url { get; private set; }

	public Request[] Received { get { lock (this) return received.ToArray(); } }

	public string Start(int port = 0)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Loop);
		return Url;
	}

	public void Stop()
	{
		listener?.Close();
		listener = null;
	}

	async Task Loop()
	{
		HttpListener l = listener;
		while (l.IsListening)
		{
			HttpListenerContext context;
			try { context = await l.GetContextAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(context));
		}
	}

	void Serve(HttpListenerContext context)
	{
		int status = 200;
		byte[] body;
		try
		{
			Request r = Read(context.Request);
			object reply;
			lock (this)
			{
				received.Add(r);
				(status, reply) = Answer(r);
			}
			body = reply as byte[] ?? Encoding.UTF8.GetBytes(reply as string ?? JsonSerializer.Serialize(reply));
		}
		catch (Exception e)
		{
			status = 500;
			body = Encoding.UTF8.GetBytes(e.Message);
		}
		context.Response.StatusCode = status;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	(int, object) Answer(Request r)
	{
		string[] p = r.Path.Trim('/').Split('/');
		string F(string key) => r.Fields.TryGetValue(key, out string v) ? v : "";

		switch (p[0])
		{
			case "version": return (200, Version);
			case "register":
				if (F("login") == "" || F("password") == "") return (400, "login and password are required");
				if (Accounts.ContainsKey(F("login"))) return (409, "login already registered");
				Accounts[F("login")] = new Account { Login = F("login"), Password = F("password"), Name = F("name") };
				return (200, F("login"));
			case "recoverpw":
				if (!Accounts.TryGetValue(F("login"), out Account forgot)) return (404, "unknown login");
				forgot.Password = Guid.NewGuid().ToString("N").Substring(0, 8);
				Mails.Add("to " + forgot.Login + ": your new password is " + forgot.Password);
				return (200, "new password sent to " + forgot.Login);
			case "profiles": return ProfileRoute(r, p, F);
			case "leaderboard":
				return (200, new { succeed = true, scores = Ranked().Take(Limit(F("limit"), 10)).Select(x => new { name = x.Name, score = x.Score, self = false }) });
			case "newscore.php":
				Scores.Add(new Score { Application = F("application"), Level = F("level"), Name = F("name"), FbId = F("fb_id"), Value = Number(F("score")), Laps = (int)Number(F("laps")) });
				return (200, new { succeed = true });
			case "score.php":
				var best = Scores.Where(s => s.Application == F("application") && s.Level == F("level"))
					.GroupBy(s => s.Name).Select(g => g.OrderByDescending(s => s.Value).First())
					.OrderByDescending(s => s.Value).Take(Limit(F("limit"), 100));
				return (200, new { succeed = true, scores = best.Select(s => new { name = s.Name, score = s.Value }) });
			case "shout":
				if (r.Method == "POST")
				{
					shout = r.Fields.ContainsKey("message") ? F("message") : F("name");
					shoutTime = DateTime.UtcNow;
					return (200, new { succeed = true });
				}
				bool fresh = shout != null && (DateTime.UtcNow - shoutTime).TotalSeconds < ShoutSeconds;
				return (200, new { succeed = fresh, message = fresh ? shout : "" });
			case "gamestats": case "multistats": case "packagestats": case "gamelogs": case "crashlogs":
				if (!Logs.ContainsKey(p[0])) Logs[p[0]] = new List<Dictionary<string, string>>();
				Logs[p[0]].Add(r.Fields);
				return (200, new { succeed = true });
			case "links":
				// links/getby/<site>/<kind>/all
				if (p.Length < 4 || p[1] != "getby") return (404, "not found");
				bool any = Links.TryGetValue(p[2] + "/" + p[3], out List<string> urls) && urls.Count > 0;
				return (200, new { succeed = any, reply = any ? urls.ToArray() : new string[0] });
			case "more_games":
				if (p.Length > 1 && p[1] == "getmoregames")
					return (200, new { data = Games.Select(g => new { g.id, g.eng_title, g.eng_description, g.ar_title, g.ar_description, g.link, g.is_released }) });
				MoreGame game = Games.FirstOrDefault(g => g.id.ToString() == F("game_id"));
				return game?.Icon != null ? (200, game.Icon) : (404, "no image");
		}
		return (404, "not found");
	}

	(int, object) ProfileRoute(Request r, string[] p, Func<string, string> F)
	{
		if (p.Length == 1)
		{
			if (F("uuid") == "") return (400, "uuid is required");
			if (Profiles.ContainsKey(F("uuid"))) return (409, "profile exists");
			var created = new Profile { Uuid = F("uuid"), Order = Profiles.Count };
			string refused = Store(created, r, F);
			if (refused != null) return (400, refused);
			Profiles[created.Uuid] = created;
			return (200, created.Md5);
		}
		Profiles.TryGetValue(p[1], out Profile profile);
		switch (p.Length > 2 ? p[2] : "")
		{
			case "view":
				return (200, new { succeed = profile != null, md5 = profile?.Md5 ?? "" });
			case "update":
				if (profile == null) return (404, "unknown profile");
				string error = Store(profile, r, F);
				return error != null ? (400, error) : (200, profile.Md5);
			case "download":
				if (profile?.Data == null) return (404, "unknown profile");
				return (200, profile.Data);
			case "register":
				if (!Accounts.TryGetValue(F("login"), out Account account) || account.Password != F("password"))
					return (401, "wrong login or password");
				// The account keeps the first profile it logs in with; the reply tells the client which one.
				if (account.ProfileUuid == "") account.ProfileUuid = p[1];
				if (Profiles.TryGetValue(account.ProfileUuid, out Profile own)) own.Login = account.Login;
				return (200, account.Login + "," + account.ProfileUuid);
			case "unregister":
				Account owner = Accounts.Values.FirstOrDefault(a => a.ProfileUuid == p[1]);
				if (owner == null) return (404, "profile not registered");
				if (profile != null) profile.Login = "";
				return (200, p[1]);
			case "leaders":
				List<Profile> ranked = Ranked();
				int i = profile == null ? -1 : ranked.IndexOf(profile);
				if (i < 0) return (200, new { succeed = false, scores = new object[0] });
				var near = Enumerable.Range(i - 1, 3).Where(k => k >= 0 && k < ranked.Count)
					.Select(k => new { name = ranked[k].Name, rank = k + 1, score = ranked[k].Score });
				return (200, new { succeed = true, scores = near });
		}
		return (404, "not found");
	}

	// Keeps the uploaded SQLite file; gives the reason when it is refused.
	string Store(Profile profile, Request r, Func<string, string> F)
	{
		if (!r.Files.TryGetValue("sqlite", out byte[] data)) return "sqlite file is required";
		string md5 = string.Concat(MD5.HashData(data).Select(b => b.ToString("x2")));
		if (F("md5") != "" && F("md5") != md5) return "md5 mismatch";
		profile.Data = data;
		profile.Md5 = md5;
		profile.Name = F("name");
		profile.Score = Number(F("score"));
		return null;
	}

	List<Profile> Ranked()
	{
		return Profiles.Values.Where(x => x.Data != null).OrderByDescending(x => x.Score).ThenBy(x => x.Order).ToList();
	}

	static int Limit(string s, int fallback)
	{
		return int.TryParse(s, out int n) && n > 0 ? n : fallback;
	}

	static double Number(string s)
	{
		return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) || double.TryParse(s, out d) ? d : 0;
	}

	static Request Read(HttpListenerRequest http)
	{
		var r = new Request { Method = http.HttpMethod, Path = http.Url.AbsolutePath };
		foreach (string key in http.QueryString.AllKeys.Where(k => k != null)) r.Fields[key] = http.QueryString[key];
		byte[] body;
		using (var ms = new MemoryStream()) { http.InputStream.CopyTo(ms); body = ms.ToArray(); }
		string type = http.ContentType ?? "";
		if (type.StartsWith("multipart/form-data"))
			ReadMultipart(body, type.Substring(type.IndexOf("boundary=") + 9).Trim('"'), r);
		else if (body.Length > 0)
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) r.Fields[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		return r;
	}

	static void ReadMultipart(byte[] body, string boundary, Request r)
	{
		byte[] mark = Encoding.ASCII.GetBytes("--" + boundary);
		int at = IndexOf(body, mark, 0);
		while (at >= 0)
		{
			int start = at + mark.Length + 2;
			int next = IndexOf(body, mark, start);
			if (next < 0) break;
			int split = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
			string head = Encoding.UTF8.GetString(body, start, split - start);
			byte[] content = body.AsSpan(split + 4, next - 2 - split - 4).ToArray();
			string name = Header(head, "name"), file = Header(head, "filename");
			if (file != null) r.Files[name] = content;
			else r.Fields[name] = Encoding.UTF8.GetString(content);
			at = next;
		}
	}

	static string Header(string head, string key)
	{
		Match m = Regex.Match(head, "[;\\s]" + key + "=\"?([^\";\\r\\n]*)");
		return m.Success ? m.Groups[1].Value : null;
	}

	static int IndexOf(byte[] data, byte[] pattern, int from)
	{
		for (int i = from; i <= data.Length - pattern.Length; i++)
		{
			int k = 0;
			while (k < pattern.Length && data[i + k] == pattern[k]) k++;
			if (k == pattern.Length) return i;
		}
		return -1;
	}
}
