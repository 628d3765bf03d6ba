// Stand-in for the Facebook SDK's Facebook.Unity.FB: one local player and friends read from Facebook/players.json; answers are posted to the game thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public static class FB
    {
        // Where the player data is read from (a JSON object {"player": user, "friends": [user...]}, user = {"id","name","picture"}).
        static readonly string DefaultDataFile = Path.Combine(AppContext.BaseDirectory, "Facebook", "players.json");
        // Host: another file signs the next login in as another account.
        public static string DataFile = DefaultDataFile;
        // Host: a picture given as a relative path in the data file is resolved against this address (the game server's, which serves them).
        public static string PictureBaseUrl;
        // Host: the next login is cancelled by the player (then the flag clears).
        public static bool CancelNextLogin;
        // Host: every app event logged (ActivateApp logs fb_mobile_activate_app).
        public static readonly List<AppEvent> AppEvents = new List<AppEvent>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static Dictionary<string, object> player;
        static List<Dictionary<string, object>> friends;
        static long lastRequestId;

        // Host: back to a fresh install (not initialized, logged out, no events, data read again on Init).
        public static void Reset()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            CancelNextLogin = false;
            DataFile = DefaultDataFile;
            AppEvents.Clear();
            player = null;
            friends = null;
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Engine.Post(() =>
            {
                if (player == null) LoadData();
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        static void LoadData()
        {
            var data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(DataFile));
            player = (Dictionary<string, object>)data["player"];
            friends = ((List<object>)data["friends"]).Cast<Dictionary<string, object>>().ToList();
        }

        static void RequireInit()
        {
            if (!IsInitialized) throw new InvalidOperationException("FB.Init has not completed");
        }

        public static void ActivateApp()
        {
            RequireInit();
            LogAppEvent("fb_mobile_activate_app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null)
        {
            RequireInit();
            AppEvents.Add(new AppEvent(logEvent, valueToSum));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit();
            // Every requested permission is granted and none is declined, where the real SDK shows
            // a login dialog in which the player may refuse permissions.
            var granted = permissions == null ? new List<string> { "public_profile" } : permissions.ToList();
            Engine.Post(() =>
            {
                string raw;
                if (CancelNextLogin)
                {
                    CancelNextLogin = false;
                    raw = Json.Serialize(new Dictionary<string, object> { { "cancelled", true } });
                }
                else
                {
                    LoadData();
                    var token = new AccessToken("EAAG" + Guid.NewGuid().ToString("N"), (string)player["id"], DateTime.Now.AddDays(60));
                    AccessToken.CurrentAccessToken = token;
                    raw = Json.Serialize(new Dictionary<string, object> {
                        { "access_token", token.TokenString }, { "user_id", token.UserId },
                        { "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
                        { "permissions", string.Join(",", granted) }, { "granted_permissions", granted }, { "declined_permissions", new List<string>() } });
                }
                if (callback != null) callback(new FacebookResult(raw));
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Graph API over the local data: `me` and `me/friends`, with `fields` of id, name, picture.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            RequireInit();
            Engine.Post(() =>
            {
                string raw = AccessToken.CurrentAccessToken == null
                    ? GraphError(190, "OAuthException", "An active access token must be used to query information about the current user.")
                    : Graph(query);
                if (callback != null) callback(new FacebookResult(raw));
            });
        }

        static string Graph(string query)
        {
            string path = query.TrimStart('/');
            var args = new Dictionary<string, string>();
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) args[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                path = path.Substring(0, q);
            }
            string[] parts = path.TrimEnd('/').Split('/');
            // Only `me` and `me/friends` are answered; any other Graph path gets error 100 here,
            // even where the real Graph API would serve it.
            if (parts[0] != "me" || parts.Length > 2 || (parts.Length == 2 && parts[1] != "friends"))
                return GraphError(100, "GraphMethodException", "Unsupported GET request for '" + path + "'.");

            List<string> fields = SplitFields(args.ContainsKey("fields") ? args["fields"] : "id,name");
            // Fields other than name and picture are silently left out of the node, where the real
            // Graph API would answer them.
            if (parts.Length == 1) return Json.Serialize(UserNode(player, fields));

            var data = friends.Select(f => (object)UserNode(f, fields)).ToList();
            // Every friend comes back in one answer with only `data`, with no paging as the real
            // Graph API returns for friend lists.
            return Json.Serialize(new Dictionary<string, object> { { "data", data } });
        }

        // "picture{url},name" -> picture, name (sub-fields of a field are dropped).
        static List<string> SplitFields(string fields)
        {
            var names = new List<string>();
            var current = new StringBuilder();
            int depth = 0;
            foreach (char c in fields + ",")
            {
                if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    if (current.Length > 0) names.Add(current.ToString().Trim());
                    current.Clear();
                }
                else if (depth == 0) current.Append(c);
            }
            return names;
        }

        static Dictionary<string, object> UserNode(Dictionary<string, object> user, List<string> fields)
        {
            var node = new Dictionary<string, object>();
            if (fields.Contains("name")) node["name"] = user["name"];
            if (fields.Contains("picture"))
                node["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> {
                    { "height", 50 }, { "is_silhouette", false }, { "url", PictureUrl((string)user["picture"]) }, { "width", 50 } } } };
            node["id"] = user["id"];
            return node;
        }

        static string PictureUrl(string picture)
        {
            return picture.Contains("://") ? picture : PictureBaseUrl.TrimEnd('/') + "/" + picture.TrimStart('/');
        }

        static string GraphError(int code, string type, string message)
        {
            return Json.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> {
                { "message", message }, { "type", type }, { "code", code } } } });
        }

        // Invites every friend; answers {"request","to"}.
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            RequireInit();
            Engine.Post(() =>
            {
                string raw;
                if (AccessToken.CurrentAccessToken == null)
                    raw = GraphError(190, "OAuthException", "An active access token must be used.");
                else
                {
                    // All friends are invited whatever `to`, `filters`, `excludeIds` or
                    // `maxRecipients` say, and no request dialog is shown. `message`, `data` and
                    // `title` are not used, unlike the real SDK, where the player picks recipients
                    // in a dialog.
                    var invited = friends.Select(f => (string)f["id"]).ToList();
                    raw = invited.Count == 0
                        ? Json.Serialize(new Dictionary<string, object> { { "cancelled", true } })
                        : Json.Serialize(new Dictionary<string, object> { { "request", (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 10 + ++lastRequestId).ToString() }, { "to", invited } });
                }
                if (callback != null) callback(new FacebookResult(raw));
            });
        }
    }

    // One app event as logged.
    public class AppEvent
    {
        public readonly string Name;
        public readonly float? ValueToSum;

        public AppEvent(string name, float? valueToSum)
        {
            Name = name;
            ValueToSum = valueToSum;
        }
    }
}
