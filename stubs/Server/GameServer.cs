// Stand-in for the game's backend server: an HTTP server on 127.0.0.1 answering the routes the game calls, from what it stored or was configured with.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// The game's server. Routes (relative to <see cref="BaseUrl"/>, matched on the path):
    /// tracking/connect, player/auth, rc/config, config/&lt;hash&gt;.json, tracking/event, rc/build,
    /// player/push/registration, player/data/fetch|save, player/lb, player/score/save|info|add|change,
    /// player/message/send|fetch|read, bundles/&lt;name&gt;, and the pictures of the sign-in stand-in's players (the relative
    /// paths of Facebook/players.json, a blank image each). Anything else: 404.
    /// </summary>
    public class GameServer : IDisposable
    {
        /// <summary>Path values for GameInfo's API fields.</summary>
        public const string TrackingConnectApi = "tracking/connect";
        public const string PlayerAuthApi = "player/auth";
        public const string RemoteConfigApi = "rc/config";
        public const string TrackingEventApi = "tracking/event";

        /// <summary>Placeholder in the config JSON replaced by <see cref="BaseUrl"/> when served.</summary>
        public const string BaseUrlPlaceholder = "{{BASE_URL}}";

        private readonly object gate = new object();
        private HttpListener listener;
        private Task loop;

        private readonly Dictionary<string, string> gjuidByDevice = new Dictionary<string, string>();
        private readonly List<JsonElement> events = new List<JsonElement>();
        private readonly Dictionary<string, string> pushTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> playerData = new Dictionary<string, string>();
        private readonly List<ScoreEntry> scores = new List<ScoreEntry>();
        private readonly List<Message> messages = new List<Message>();
        private readonly List<string> requestLog = new List<string>();
        private int nextMessageId = 1;
        private string configJson;
        private readonly HashSet<string> picturePaths;
        private static readonly byte[] BlankPicture = BigGustave.PngBuilder.Create(50, 50, true).Save();

        public GameServer(int port)
        {
            DataDir = Path.Combine(AppContext.BaseDirectory, "Server", "data");
            BaseUrl = "http://127.0.0.1:" + port + "/";
            var configPath = Path.Combine(DataDir, "config.json");
            configJson = File.Exists(configPath) ? File.ReadAllText(configPath) : null;
            using (var players = JsonDocument.Parse(File.ReadAllText(Facebook.Unity.FB.DataFile)))
                picturePaths = new HashSet<string>(players.RootElement.GetProperty("friends").EnumerateArray().Append(players.RootElement.GetProperty("player"))
                    .Select(p => p.GetProperty("picture").GetString().Trim('/')));
        }

        string DataDir { get; }
        /// <summary>"http://127.0.0.1:&lt;port&gt;/"</summary>
        public string BaseUrl { get; }

        /// <summary>
        /// False closes the port (clients get "connection refused", a network error) while keeping
        /// every stored state; true opens it again if the server was started.
        /// </summary>
        public bool Online
        {
            get { return online; }
            set
            {
                if (online == value) return;
                online = value;
                if (!started) return;
                if (value) Listen(); else CloseListener();
            }
        }
        private bool online = true;
        private bool started;
        /// <summary>What rc/build answers as the latest build number.</summary>
        public int LatestBuildNumber { get; set; } = 1;

        /// <summary>The remote config JSON (with {{BASE_URL}} placeholders); read from DataDir/config.json, settable.</summary>
        public string ConfigJson
        {
            get { lock (gate) return configJson; }
            set { lock (gate) configJson = value; }
        }

        /// <summary>The URL rc/config answers with; it changes whenever the config's text changes.</summary>
        public string ConfigUrl
        {
            get
            {
                var text = ConfigJson ?? string.Empty;
                var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 12).ToLowerInvariant();
                return BaseUrl + "config/" + hash + ".json";
            }
        }

        /// <summary>The config JSON as served: placeholders replaced by BaseUrl.</summary>
        public string ServedConfigJson => (ConfigJson ?? string.Empty).Replace(BaseUrlPlaceholder, BaseUrl);

        #region Start / Stop

        public void Start()
        {
            started = true;
            if (online) Listen();
        }

        public void Stop()
        {
            started = false;
            CloseListener();
        }

        private void Listen()
        {
            if (listener != null && listener.IsListening) return;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            var l = listener;
            loop = Task.Run(() => AcceptLoop(l));
        }

        private void CloseListener()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); } catch (Exception) { }
            try { l.Close(); } catch (Exception) { }
            try { loop?.Wait(2000); } catch (Exception) { }
            loop = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task AcceptLoop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        #endregion

        #region Accessors for hosts and tests

        /// <summary>Tracking events received, in arrival order (the TrackingMessage JSON bodies).</summary>
        public List<JsonElement> Events { get { lock (gate) return new List<JsonElement>(events); } }

        /// <summary>The eventName of each event received, in arrival order.</summary>
        public List<string> EventNames
        {
            get { lock (gate) return events.Select(e => GetString(e, "eventName")).ToList(); }
        }

        /// <summary>"METHOD path" of every request answered, in order.</summary>
        public List<string> RequestLog { get { lock (gate) return new List<string>(requestLog); } }

        /// <summary>Device id → gjuid of every player authenticated.</summary>
        public Dictionary<string, string> Gjuids { get { lock (gate) return new Dictionary<string, string>(gjuidByDevice); } }

        /// <summary>gjUid → push token registered.</summary>
        public Dictionary<string, string> PushTokens { get { lock (gate) return new Dictionary<string, string>(pushTokens); } }

        /// <summary>The saved game data string of a player (keyed by facebook id, or gjuid when it has none), or null.</summary>
        public string GetPlayerData(string key)
        {
            lock (gate) return key != null && playerData.TryGetValue(key, out var d) ? d : null;
        }

        /// <summary>Sets a player's saved game data, as a save from another device would.</summary>
        public void SetPlayerData(string key, string data)
        {
            lock (gate) playerData[key] = data;
        }

        /// <summary>Every score stored: (bundleId, scoreType, facebookId, name, score, numMatch).</summary>
        public List<ScoreEntry> Scores { get { lock (gate) return scores.Select(s => s.Copy()).ToList(); } }

        /// <summary>Every message stored (one per recipient), in sending order.</summary>
        public List<Message> Messages { get { lock (gate) return messages.Select(m => m.Copy()).ToList(); } }

        /// <summary>Stores a message as player/message/send would, and returns its id.</summary>
        public string AddMessage(string fromFacebookId, string toFacebookId, string message, string type = "heart", string category = "gift")
        {
            lock (gate) return StoreMessage(fromFacebookId, toFacebookId, message, type, category).MessageId;
        }

        #endregion

        #region Dispatch

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            var path = req.Url.AbsolutePath.Trim('/');
            var method = req.HttpMethod.ToUpperInvariant();
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            lock (gate) requestLog.Add(method + " " + path);

            Reply reply;
            try
            {
                reply = Route(method, path, req.QueryString, body);
            }
            catch (JsonException e)
            {
                reply = Json(400, new { message = "bad json: " + e.Message });
            }
            catch (Exception e)
            {
                reply = Json(500, new { message = e.Message });
            }

            try
            {
                res.StatusCode = reply.Status;
                res.ContentType = reply.ContentType;
                res.ContentLength64 = reply.Body.Length;
                res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                res.OutputStream.Close();
            }
            catch (Exception)
            {
            }
        }

        private Reply Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
        {
            switch (path)
            {
                case TrackingConnectApi: return Json(200, new { message = "connected" });
                case PlayerAuthApi: return Auth(body);
                case RemoteConfigApi: return Json(200, new { message = ConfigUrl });
                case TrackingEventApi: return TrackEvent(body);
                case "rc/build": return Json(200, new { message = LatestBuildNumber.ToString() });
                case "player/push/registration": return PushRegister(body);
                case "player/data/fetch": return DataFetch(body);
                case "player/data/save": return DataSave(body);
                case "player/lb": return Leaderboard(query);
                case "player/score/save": return ScoreSave(body);
                case "player/score/info": return ScoreInfo(body);
                case "player/score/add": return ScoreAdd(body);
                case "player/score/change": return ScoreChange(body);
                case "player/message/send": return MessageSend(body);
                case "player/message/fetch": return MessageFetch(body);
                case "player/message/read": return MessageRead(body);
            }
            if (path.StartsWith("config/", StringComparison.Ordinal) && method == "GET")
            {
                if (ConfigJson == null) return NotFound(path);
                return new Reply(200, "application/json", Encoding.UTF8.GetBytes(ServedConfigJson));
            }
            if (path.StartsWith("bundles/", StringComparison.Ordinal) && method == "GET")
                return Bundle(path);
            if (picturePaths.Contains(path) && method == "GET")
                return new Reply(200, "image/png", BlankPicture);
            return NotFound(path);
        }

        private static Reply NotFound(string path)
        {
            return Json(404, new { message = "not found: " + path });
        }

        #endregion

        #region Routes

        private Reply Auth(string body)
        {
            var json = Parse(body);
            var device = GetString(json, "developerDeviceId");
            var known = GetString(json, "gjUid");
            if (string.IsNullOrEmpty(device) && string.IsNullOrEmpty(known))
                return Json(400, new { message = "developerDeviceId missing" });
            string gjuid;
            lock (gate)
            {
                if (string.IsNullOrEmpty(device))
                    gjuid = known;
                else if (!gjuidByDevice.TryGetValue(device, out gjuid))
                {
                    gjuid = Guid.NewGuid().ToString("N");
                    gjuidByDevice[device] = gjuid;
                }
            }
            // One flat pair: the game strips braces and quotes and splits on ':'.
            return Json(200, new { gjuid = gjuid });
        }

        private Reply TrackEvent(string body)
        {
            var json = Parse(body);
            if (string.IsNullOrEmpty(GetString(json, "eventName")))
                return Json(400, new { message = "eventName missing" });
            lock (gate) events.Add(json.Clone());
            return Json(200, new { message = "ok" });
        }

        private Reply PushRegister(string body)
        {
            var json = Parse(body);
            var token = GetString(json, "token");
            if (string.IsNullOrEmpty(token)) return Json(400, new { message = "token missing" });
            lock (gate) pushTokens[GetString(json, "gjUid") ?? string.Empty] = token;
            return Json(200, new { message = "registered" });
        }

        private static string PlayerKey(JsonElement json)
        {
            var fb = GetString(json, "facebookId");
            return string.IsNullOrEmpty(fb) ? GetString(json, "gjUid") : fb;
        }

        private Reply DataFetch(string body)
        {
            var key = PlayerKey(Parse(body));
            if (string.IsNullOrEmpty(key)) return Json(400, new { message = "player missing" });
            string data;
            lock (gate) playerData.TryGetValue(key, out data);
            return Json(200, new { data = data ?? string.Empty });
        }

        private Reply DataSave(string body)
        {
            var json = Parse(body);
            var key = PlayerKey(json);
            if (string.IsNullOrEmpty(key)) return Json(400, new { message = "player missing" });
            lock (gate) playerData[key] = GetString(json, "data") ?? string.Empty;
            return Json(200, new { message = "saved" });
        }

        private Reply Leaderboard(System.Collections.Specialized.NameValueCollection query)
        {
            var bundleId = query["bundleId"];
            var scoreType = query["scoreType"];
            int top;
            if (!int.TryParse(query["top"], out top) || top <= 0) top = 20;
            List<object> list;
            lock (gate)
            {
                var ranked = Ranked(bundleId, scoreType);
                list = ranked.Take(top).Select((s, i) => s.ToJson(i + 1)).ToList();
            }
            return Json(200, new { data = list });
        }

        private Reply ScoreSave(string body)
        {
            return ScoreUpdate(body, (e, json) =>
            {
                var score = GetDouble(json, "score");
                if (score > e.Score) e.Score = score;
                e.NumMatch += (int)GetDouble(json, "numMatch");
            });
        }

        private Reply ScoreInfo(string body)
        {
            var json = Parse(body);
            lock (gate)
            {
                var fb = GetString(json, "facebookId");
                var e = scores.FirstOrDefault(s => s.Matches(GetString(json, "bundleId"), GetString(json, "scoreType"), fb));
                if (e == null) return Json(200, new { data = new object[0] });
                return Json(200, new { data = new[] { e.ToJson(RankOf(e)) } });
            }
        }

        private Reply ScoreAdd(string body)
        {
            return ScoreUpdate(body, (e, json) =>
            {
                e.Score += GetDouble(json, "amount");
                e.NumMatch += (int)GetDouble(json, "numMatch");
            });
        }

        /// <summary>Changes the player's shown name (and country) on that board.</summary>
        private Reply ScoreChange(string body)
        {
            return ScoreUpdate(body, (e, json) =>
            {
                var country = GetString(json, "country");
                if (!string.IsNullOrEmpty(country)) e.Country = country;
            });
        }

        /// <summary>The player's entry on the board of the body, changed, then renamed when the body names it.</summary>
        private Reply ScoreUpdate(string body, Action<ScoreEntry, JsonElement> change)
        {
            var json = Parse(body);
            lock (gate)
            {
                var e = ScoreOf(json);
                if (e == null) return Json(400, new { message = "facebookId missing" });
                change(e, json);
                var name = GetString(json, "name");
                if (!string.IsNullOrEmpty(name)) e.Name = name;
                return Json(200, new { data = new[] { e.ToJson(RankOf(e)) } });
            }
        }

        private Reply MessageSend(string body)
        {
            var json = Parse(body);
            var from = GetString(json, "fromFacebookId");
            var to = GetIds(json);
            if (string.IsNullOrEmpty(from) || to.Count == 0)
                return Json(400, new { message = "sender or recipients missing" });
            var text = GetString(json, "message");
            var type = GetString(json, "type");
            var category = GetString(json, "category");
            var sent = new List<object>();
            lock (gate)
            {
                foreach (var id in to)
                    sent.Add(StoreMessage(from, id, text, type, category).ToJson());
            }
            return Json(200, new { message = "sent", data = sent });
        }

        private Reply MessageFetch(string body)
        {
            var json = Parse(body);
            var to = GetString(json, "facebookId");
            if (string.IsNullOrEmpty(to)) return Json(400, new { message = "facebookId missing" });
            var category = GetString(json, "category");
            List<object> list;
            lock (gate)
                list = messages.Where(m => !m.Read && m.ToFacebookId == to && (string.IsNullOrEmpty(category) || m.Category == category))
                    .Select(m => m.ToJson()).ToList();
            return Json(200, new { message = "ok", data = list });
        }

        private Reply MessageRead(string body)
        {
            var json = Parse(body);
            var id = GetString(json, "messageId");
            lock (gate)
            {
                var m = messages.FirstOrDefault(x => x.MessageId == id);
                if (m == null) return Json(404, new { message = "no message " + id });
                m.Read = true;
                return Json(200, new { message = "read", data = new[] { m.ToJson() } });
            }
        }

        private Reply Bundle(string path)
        {
            var name = path.Substring("bundles/".Length);
            if (name.Length == 0 || name.Contains("..") || name.Contains('/') || name.Contains('\\')) return NotFound(path);
            var folder = Path.Combine(DataDir, "bundles", name);
            if (!Directory.Exists(folder)) return NotFound(path);
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var entryName = Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant();
                        var entry = zip.CreateEntry(entryName, CompressionLevel.Fastest);
                        using (var es = entry.Open())
                        using (var fs = File.OpenRead(file))
                            fs.CopyTo(es);
                    }
                }
                return new Reply(200, "application/zip", ms.ToArray());
            }
        }

        #endregion

        #region Helpers

        private Message StoreMessage(string from, string to, string text, string type, string category)
        {
            var m = new Message
            {
                MessageId = (nextMessageId++).ToString(),
                FromFacebookId = from,
                ToFacebookId = to,
                Text = text ?? string.Empty,
                Type = type ?? string.Empty,
                Category = category ?? string.Empty,
                CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            messages.Add(m);
            return m;
        }

        private static List<string> GetIds(JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("toFacebookIds", out var v) || v.ValueKind != JsonValueKind.Array)
                return new List<string>();
            return v.EnumerateArray().Select(x => x.ToString().Trim()).Where(s => s.Length > 0).ToList();
        }

        private ScoreEntry FindOrAddScore(string bundleId, string scoreType, string facebookId)
        {
            var e = scores.FirstOrDefault(s => s.Matches(bundleId, scoreType, facebookId));
            if (e == null)
            {
                e = new ScoreEntry { BundleId = bundleId ?? string.Empty, ScoreType = scoreType ?? string.Empty, FacebookId = facebookId, Name = "GUEST" };
                scores.Add(e);
            }
            return e;
        }

        private ScoreEntry ScoreOf(JsonElement json)
        {
            var fb = GetString(json, "facebookId");
            if (string.IsNullOrEmpty(fb)) return null;
            return FindOrAddScore(GetString(json, "bundleId"), GetString(json, "scoreType"), fb);
        }

        private List<ScoreEntry> Ranked(string bundleId, string scoreType)
        {
            return scores.Where(s => (bundleId == null || s.BundleId == bundleId) && (scoreType == null || s.ScoreType == scoreType))
                .OrderByDescending(s => s.Score).ThenBy(s => s.FacebookId, StringComparer.Ordinal).ToList();
        }

        private int RankOf(ScoreEntry e)
        {
            return Ranked(e.BundleId, e.ScoreType).IndexOf(e) + 1;
        }

        private static JsonElement Parse(string body)
        {
            if (string.IsNullOrWhiteSpace(body)) return JsonDocument.Parse("{}").RootElement.Clone();
            using (var doc = JsonDocument.Parse(body))
                return doc.RootElement.Clone();
        }

        private static string GetString(JsonElement json, string name)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty(name, out var v)) return null;
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined: return null;
                default: return v.ToString();
            }
        }

        private static double GetDouble(JsonElement json, string name)
        {
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty(name, out var v)) return 0;
            if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
            double d;
            return v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        // Plain escaping (\" rather than \u0022, UTF-8 text as it is), for simple JSON readers.
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static Reply Json(int status, object value)
        {
            return new Reply(status, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, JsonOptions)));
        }

        private sealed class Reply
        {
            public Reply(int status, string contentType, byte[] body)
            {
                Status = status;
                ContentType = contentType;
                Body = body;
            }
            public int Status { get; }
            public string ContentType { get; }
            public byte[] Body { get; }
        }

        #endregion
    }

    /// <summary>One leaderboard entry of the server stand-in.</summary>
    public class ScoreEntry
    {
        public string BundleId;
        public string ScoreType;
        public string FacebookId;
        public string Name;
        public string Country;
        public double Score;
        public int NumMatch;

        internal bool Matches(string bundleId, string scoreType, string facebookId)
        {
            return BundleId == (bundleId ?? string.Empty) && ScoreType == (scoreType ?? string.Empty) && FacebookId == facebookId;
        }

        internal ScoreEntry Copy() { return (ScoreEntry)MemberwiseClone(); }

        /// <summary>The game's LeaderboardData shape, plus the rank.</summary>
        internal object ToJson(int rank)
        {
            return new Dictionary<string, object>
            {
                ["facebookId"] = FacebookId,
                ["bundleId"] = BundleId,
                ["scoreType"] = ScoreType,
                ["score"] = Score,
                ["country"] = Country ?? string.Empty,
                ["amount"] = 0,
                ["id"] = FacebookId,
                ["name"] = Name,
                ["numMatch"] = NumMatch,
                ["rank"] = rank,
            };
        }
    }

    /// <summary>One message of the server stand-in (stored once per recipient).</summary>
    public class Message
    {
        public string MessageId;
        public string FromFacebookId;
        public string ToFacebookId;
        public string Text;
        public string Type;
        public string Category;
        public long CreatedAt;
        public bool Read;

        internal Message Copy() { return (Message)MemberwiseClone(); }

        internal object ToJson()
        {
            return new Dictionary<string, object>
            {
                ["messageId"] = MessageId,
                ["fromFacebookId"] = FromFacebookId,
                ["toFacebookId"] = ToFacebookId,
                ["message"] = Text,
                ["type"] = Type,
                ["category"] = Category,
                ["createdAt"] = CreatedAt,
                ["read"] = Read,
            };
        }
    }
}
