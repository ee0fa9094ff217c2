// Stand-in for the game's web servers (online options, promo feed, error log, asset bundles, score server) and for
// Facebook's Graph API (FQL queries on a small data file, profile pictures): not those servers;
// a proxy target on 127.0.0.1 that answers by host and path.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

public class GameServers
{
	public int Port;
	public string ProxyUrl => "http://127.0.0.1:" + Port;
	public bool LogRequests;
	public List<Dictionary<string, string>> ErrorReports = new List<Dictionary<string, string>>();
	// The score server's players by uid (lock it to read while the servers run).
	public Dictionary<string, ScoreUser> ScoreUsers = new Dictionary<string, ScoreUser>();

	public class ScoreUser
	{
		public int Did, Did2, Score = -1;
	}

	// A handler answers a string (text), a byte[] (a PNG), a Reply, or null (404).
	delegate object Handler(Uri url, Dictionary<string, string> form);
	record Reply(string Status, string Type, byte[] Body);
	TcpListener listener;
	List<(string host, string path, Handler handle)> handlers = new List<(string, string, Handler)>();
	static readonly string dataDir = Path.Combine(Path.GetDirectoryName(typeof(GameServers).Assembly.Location), "ServersData");

	public static GameServers Start(int port = 0)
	{
		GameServers s = new GameServers();
		s.handlers.Add(("options.games.example", "/Mahjong/Options", (u, f) => ReadData("options.txt")));
		s.handlers.Add(("www.promofeed.example", "/feed/", (u, f) => u.AbsolutePath.EndsWith("_message.txt") ? ReadData("promo.txt") : null));
		s.handlers.Add(("www.errorlog.example", "/logerror.php", s.LogError));
		s.handlers.Add(("scores.norvitia.example", "/dragon/", s.Dragon));
		s.handlers.Add(("graph.facebook.example", "/", Graph));
		Uri bundles = new Uri(Options()["assetbundleurl"]);
		s.handlers.Add((bundles.Host, bundles.AbsolutePath, (u, f) => Bundle(u.AbsolutePath.Substring(bundles.AbsolutePath.Length))));
		s.listener = new TcpListener(IPAddress.Loopback, port);
		s.listener.Start();
		s.Port = ((IPEndPoint)s.listener.LocalEndpoint).Port;
		new Thread(s.Accept) { IsBackground = true }.Start();
		return s;
	}

	public void Stop()
	{
		listener.Stop();
	}

	static string ReadData(string file)
	{
		return File.ReadAllText(Path.Combine(dataDir, file));
	}

	static Dictionary<string, string> Options()
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		foreach (string pair in ReadData("options.txt").Split(';'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
				d[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
		}
		return d;
	}

	string LogError(Uri url, Dictionary<string, string> form)
	{
		lock (ErrorReports)
			ErrorReports.Add(form);
		return "OK";
	}

	// The placeholder collection of "<platform>/<key>-<N>x[-version].unity3d" (Globals.GetAssetBundleUrl):
	// a tile set "ScTiles<Id>" has sprites "<id>-01".."<id>-<NumTiles>" (SceneMain.LoadTileset, Tile),
	// a background one sprite named as itself (SceneMain.LoadBackgroundData).
	static string Bundle(string path)
	{
		Match m = Regex.Match(path, @"^(ios|android|pc|webplayer|windowsstore|windowsphone|blackberry)/([^/]+)-(\d+)x(-\d+)?\.unity3d$");
		if (!m.Success)
			return null;
		string key = m.Groups[2].Value;
		int scale = int.Parse(m.Groups[3].Value);
		StringBuilder sb = new StringBuilder("tk2dSpriteCollectionData\n");
		if (key.StartsWith("ScTiles"))
		{
			string id = key.Substring(7).ToLower();
			int count = id == "alphabet" ? 35 : 42;
			for (int i = 1; i <= count; i++)
				sb.Append(id + "-" + i.ToString("D2") + " " + 20 * scale + " " + 28 * scale + "\n");
		}
		else
			sb.Append(key + " " + 512 * scale + " " + 384 * scale + "\n");
		return sb.ToString();
	}

	// The score server (Norvitia.DragonConnection): a POST of "action" and "data", records in kSerializable's format (a
	// line per record, url-encoded name=value pairs joined by '&'), answered in that format; code 10 is success, 2 refusal.
	object Dragon(Uri url, Dictionary<string, string> form)
	{
		string action = form.GetValueOrDefault("action", "");
		if (action == "Ping")
			return Line("code", 10);
		if (action != "RegisterNewUser" && action != "UploadScore" && action != "GetIds")
			return Line("code", 2);
		List<string> lines = new List<string>();
		lock (ScoreUsers)
			foreach (Dictionary<string, string> r in Records(form.GetValueOrDefault("data", "")))
			{
				string uid = r.GetValueOrDefault("uid", "");
				ScoreUser user = ScoreUsers.GetValueOrDefault(uid);
				if (action == "RegisterNewUser" && uid.Length == 0)
					lines.Add(Line("code", 2));
				else if (action == "RegisterNewUser")
				{
					if (user == null)
						ScoreUsers[uid] = user = new ScoreUser { Did = ScoreUsers.Count + 1, Did2 = Random.Shared.Next(1, int.MaxValue) };
					lines.Add(Line("code", 10, "did", user.Did, "did2", user.Did2, "score", user.Score));
				}
				else if (action == "UploadScore")
				{
					user = ScoreUsers.Values.FirstOrDefault(u => u.Did == Int(r, "did") && u.Did2 == Int(r, "did2"));
					if (user != null)
						user.Score = Int(r, "score");
					lines.Add(Line("code", user == null ? 2 : 10));
				}
				else
				{
					if (uid.Length == 0)
						user = ScoreUsers.Values.FirstOrDefault(u => u.Did == Int(r, "id"));
					lines.Add(Line("id", user == null ? -1 : user.Did, "uid", uid, "score", user == null ? -1 : user.Score));
				}
			}
		return string.Join("\n", lines);
	}

	static List<Dictionary<string, string>> Records(string data)
	{
		return data.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(l => l.Split('&').Where(p => p.Contains('='))
			.ToDictionary(p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('='))), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1)))).ToList();
	}

	static int Int(Dictionary<string, string> record, string name)
	{
		int v;
		return int.TryParse(record.GetValueOrDefault(name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : -1;
	}

	static string Line(params object[] pairs)
	{
		return string.Join("&", Enumerable.Range(0, pairs.Length / 2).Select(i => Uri.EscapeDataString((string)pairs[2 * i]) + "="
			+ Uri.EscapeDataString(Convert.ToString(pairs[2 * i + 1], CultureInfo.InvariantCulture))));
	}

	// Facebook's Graph API as the Prime31 stand-in calls it: fql?q=SELECT <columns> FROM user WHERE <conditions joined by
	// AND> with an access token, answered {"data":[rows]} from graph.json (its user table, friend pairs, and "me");
	// a condition is <column> = <value|me()> or <column> IN (SELECT uid2 FROM friend WHERE uid1 = <value|me()>).
	// <uid>/picture is a 50x50 PNG in the user's own colour; me/friends is {"data":[{name, id}]} of me's friends.
	static object Graph(Uri url, Dictionary<string, string> form)
	{
		JsonObject graph = (JsonObject)JsonNode.Parse(ReadData("graph.json"));
		JsonArray users = graph["users"].AsArray();
		Match picture = Regex.Match(url.AbsolutePath, @"^/(\d+)/picture$");
		// Facebook answers a picture request with a redirect to the user's photo. Here the PNG
		// itself comes back as a flat colour square, and any type parameter is ignored.
		if (picture.Success)
			return users.Any(u => u["uid"].ToString() == picture.Groups[1].Value) ? Png(picture.Groups[1].Value) : null;
		if (url.AbsolutePath != "/fql" && url.AbsolutePath != "/me/friends")
			return null;
		Dictionary<string, string> query = ParseForm(url.Query.TrimStart('?'));
		foreach (KeyValuePair<string, string> field in form)
			query[field.Key] = field.Value;
		// Only the token's presence is checked, so any non-empty value passes; Facebook validates
		// the token and refuses one that is invalid or expired.
		if (query.GetValueOrDefault("access_token", "").Length == 0)
			return GraphError(2500, "An active access token must be used to query information about the current user.");
		if (url.AbsolutePath == "/me/friends")
			return Text("200 OK", new JsonObject { ["data"] = new JsonArray(users.Where(u => FriendsOf(graph, graph["me"].ToString()).Contains(u["uid"].ToString()))
				.Select(u => (JsonNode)new JsonObject { ["name"] = (u["first_name"] + " " + u["middle_name"]).Trim(), ["id"] = u["uid"].ToString() }).ToArray()) }.ToJsonString(), "application/json");
		Match m = Regex.Match(query.GetValueOrDefault("q", ""), @"^\s*SELECT\s+(.+?)\s+FROM\s+user\s+WHERE\s+(.+?)\s*$", RegexOptions.IgnoreCase);
		if (!m.Success)
			return GraphError(601, "Parser error: expected SELECT ... FROM user WHERE ...");
		string[] columns = m.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
		string unknown = columns.FirstOrDefault(c => c != "pic_square" && !users.All(u => u.AsObject().ContainsKey(c)));
		if (unknown != null)
			return GraphError(602, unknown + " is not a member of the user table.");
		Func<string, string> value = v => v == "me()" ? graph["me"].ToString() : v.Trim('\'', '"');
		List<Func<JsonNode, bool>> conditions = new List<Func<JsonNode, bool>>();
		// Conditions can be joined only by AND. FQL also takes OR, other operators and other
		// tables, which here end in error 601.
		foreach (string c in Regex.Split(m.Groups[2].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
		{
			Match eq = Regex.Match(c, @"^(\w+)\s*=\s*(\S+)$");
			Match among = Regex.Match(c, @"^(\w+)\s+IN\s*\(\s*SELECT\s+uid2\s+FROM\s+friend\s+WHERE\s+uid1\s*=\s*(\S+?)\s*\)$", RegexOptions.IgnoreCase);
			if (eq.Success)
				conditions.Add(u => u[eq.Groups[1].Value]?.ToString() == value(eq.Groups[2].Value));
			else if (among.Success)
			{
				string of = value(among.Groups[2].Value);
				HashSet<string> friends = FriendsOf(graph, of);
				conditions.Add(u => friends.Contains(u[among.Groups[1].Value]?.ToString()));
			}
			else
				return GraphError(601, "Parser error: unexpected " + c);
		}
		JsonArray rows = new JsonArray();
		foreach (JsonNode u in users.Where(u => conditions.All(c => c(u))))
		{
			JsonObject row = new JsonObject();
			foreach (string c in columns)
				row[c] = c == "pic_square" ? "http://" + url.Host + "/" + u["uid"] + "/picture?type=square" : u[c]?.DeepClone();
			rows.Add(row);
		}
		return Text("200 OK", new JsonObject { ["data"] = rows }.ToJsonString(), "application/json");
	}

	static HashSet<string> FriendsOf(JsonObject graph, string of)
	{
		return graph["friends"].AsArray().Select(p => p.AsArray()).Where(p => p.Any(x => x.ToString() == of))
			.Select(p => p.First(x => x.ToString() != of).ToString()).ToHashSet();
	}

	static Reply GraphError(int code, string message)
	{
		JsonObject error = new JsonObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code };
		return Text("400 Bad Request", new JsonObject { ["error"] = error }.ToJsonString(), "application/json");
	}

	static byte[] Png(string uid)
	{
		uint colour = 2166136261;
		foreach (char c in uid)
			colour = (colour ^ c) * 16777619;
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			for (int y = 0; y < 50; y++)
			{
				z.WriteByte(0);
				for (int x = 0; x < 50; x++)
					z.Write(new[] { (byte)colour, (byte)(colour >> 8), (byte)(colour >> 16) });
			}
		byte[] header = new byte[13];
		BinaryPrimitives.WriteInt32BigEndian(header, 50);
		BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), 50);
		header[8] = 8;
		header[9] = 2;
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream png, string type, byte[] data)
	{
		byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in body)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
		}
		byte[] number = new byte[4];
		BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
		png.Write(number);
		png.Write(body);
		BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
		png.Write(number);
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				string requestLine = ReadLine(stream);
				Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
				{
					int colon = line.IndexOf(':');
					if (colon > 0)
						headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
				string contentLength;
				byte[] body = new byte[headers.TryGetValue("Content-Length", out contentLength) ? int.Parse(contentLength) : 0];
				for (int read = 0, n; read < body.Length; read += n)
					if ((n = stream.Read(body, read, body.Length - read)) == 0)
						break;
				if (LogRequests)
					Console.WriteLine(requestLine);
				string[] parts = requestLine.Split(' ');
				string host;
				Uri url = null;
				if (parts.Length == 3)
					Uri.TryCreate(parts[1].StartsWith("/") && headers.TryGetValue("Host", out host) ? "http://" + host + parts[1] : parts[1], UriKind.Absolute, out url);
				object reply = url == null ? null : Dispatch(url, ParseForm(Encoding.UTF8.GetString(body)));
				Respond(stream, reply as Reply ?? (reply is byte[] png ? new Reply("200 OK", "image/png", png) : Text(reply == null ? "404 Not Found" : "200 OK", (string)reply ?? "Not Found")));
			}
			catch (Exception e)
			{
				try { Respond(stream, Text("500 Internal Server Error", e.Message)); }
				catch (Exception) { }
			}
		}
	}

	object Dispatch(Uri url, Dictionary<string, string> form)
	{
		foreach ((string host, string path, Handler handle) h in handlers)
			if (string.Equals(url.Host, h.host, StringComparison.OrdinalIgnoreCase) && url.AbsolutePath.StartsWith(h.path))
				return h.handle(url, form);
		return null;
	}

	static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	static Reply Text(string status, string text, string type = "text/plain; charset=utf-8")
	{
		return new Reply(status, type, Encoding.UTF8.GetBytes(text));
	}

	static void Respond(Stream stream, Reply reply)
	{
		string head = "HTTP/1.1 " + reply.Status + "\r\nContent-Type: " + reply.Type + "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(reply.Body, 0, reply.Body.Length);
	}

	static string ReadLine(Stream stream)
	{
		StringBuilder sb = new StringBuilder();
		for (int b = stream.ReadByte(); b != -1 && b != '\n'; b = stream.ReadByte())
			if (b != '\r')
				sb.Append((char)b);
		return sb.ToString();
	}

	public static void Main(string[] args)
	{
		GameServers servers = Start(args.Length > 0 ? int.Parse(args[0]) : 8642);
		servers.LogRequests = true;
		Console.WriteLine("listening on " + servers.ProxyUrl);
		ManualResetEvent done = new ManualResetEvent(false);
		Console.CancelKeyPress += (o, e) => { e.Cancel = true; done.Set(); };
		new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
		done.WaitOne();
		servers.Stop();
	}
}
