// Stand-in for the game's server: a plain HTTP program on 127.0.0.1 answering the REST paths that
// SocialGaming.GamingService calls (POSTed JSON in, a JSON object out, {"error": REASON} on
// failure), from data kept in memory. It cannot check Facebook tokens: an fbToken belongs to
// the Facebook user that it names, as the Facebook stand-in makes it ("ID:...").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Main reads "--port N" pairs from the arguments (port 8301 otherwise), then serves requests
    /// one at a time in a loop that does not end, passing each URL path and UTF-8 body to
    /// Server.Handle and writing back the JSON object it returns. Handle treats an empty body as {}
    /// and answers unparsable JSON with BAD_REQUEST. The "/logs" paths are served before the
    /// apiVersion check; every other path needs apiVersion to equal API_VERSION and a caller
    /// identity. A known userToken gives that identity. Failing that, an fbToken gives the game id
    /// "fb@" plus the part before its first colon, and a fresh userToken is returned in the reply
    /// for later calls. Players are made the first time any id is seen, whether as caller or as
    /// receiver. Each post takes the next number from one counter shared by all inboxes and lives
    /// for seven days, and each send is also logged so that get_cooling_time_ids can list the
    /// receivers the caller sent that title to in the last 24 hours.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 8301;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            var server = new Server();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var reply = server.Handle(context.Request.Url.AbsolutePath, body);
                var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    public sealed class Server
    {
        public const string API_VERSION = "1.0.0";
        static readonly TimeSpan PostLifetime = TimeSpan.FromDays(7);
        static readonly TimeSpan CoolingTime = TimeSpan.FromHours(24);

        sealed class Post
        {
            public int idx;
            public string senderId;
            public string title;
            public JsonObject payload;
            public DateTime expiryUtc;
            public bool read;
        }

        sealed class Player
        {
            public readonly Dictionary<string, int> scores = new Dictionary<string, int>();
            public int worldLevel;
            public readonly List<Post> inbox = new List<Post>();
        }

        sealed class Sent
        {
            public string senderId;
            public string receiverId;
            public string title;
            public DateTime timeUtc;
        }

        readonly Dictionary<string, Player> players_ = new Dictionary<string, Player>();
        readonly Dictionary<string, string> userTokens_ = new Dictionary<string, string>();
        readonly List<Sent> sent_ = new List<Sent>();
        int nextPostIdx_ = 1;

        public JsonObject Handle(string path, string body)
        {
            JsonObject request;
            try
            {
                request = JsonNode.Parse(string.IsNullOrEmpty(body) ? "{}" : body) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return Error("BAD_REQUEST");
            }
            // The remote logger's rows (RemoteLogger.Logger posts them, with no apiVersion), kept per
            // persistent id; "/logs/list" lists them all.
            if (path == "/logs")
            {
                var id = (string)request["persistent_id"];
                if (logs_[id] == null) logs_[id] = new JsonArray();
                foreach (var row in request["logs"].AsArray()) logs_[id].AsArray().Add(row.DeepClone());
                return new JsonObject();
            }
            if (path == "/logs/list")
            {
                return logs_.DeepClone().AsObject();
            }
            if ((string)request["apiVersion"] != API_VERSION)
            {
                return Error("NOT_COMPATIBLE_VERSION");
            }
            if (path == "/health_from_app")
            {
                return new JsonObject();
            }

            var reply = new JsonObject();
            string gameId = null;
            var userToken = (string)request["userToken"];
            if (userToken != null)
            {
                userTokens_.TryGetValue(userToken, out gameId);
            }
            if (gameId == null && request["fbToken"] != null)
            {
                gameId = "fb@" + ((string)request["fbToken"]).Split(':')[0];
                var token = Guid.NewGuid().ToString("N");
                userTokens_[token] = gameId;
                reply["userToken"] = token;
            }
            if (gameId == null)
            {
                return Error("AUTH_ERROR");
            }
            var player = GetPlayer(gameId);

            switch (path)
            {
                case "/leaderboard/reset_progress_scores":
                    player.scores.Clear();
                    player.worldLevel = 0;
                    var levelIdAndScores = request["levelIdAndScores"] as JsonObject;
                    if (levelIdAndScores != null)
                    {
                        foreach (var pair in levelIdAndScores)
                        {
                            RecordScore(player, pair.Key, (int)pair.Value);
                        }
                    }
                    break;
                case "/leaderboard/update_progress_score":
                    RecordScore(player, (string)request["levelId"], (int)request["score"]);
                    break;
                case "/leaderboard/friend_scores":
                    {
                        var levelId = (string)request["levelId"];
                        var scores = new JsonArray();
                        // Friends only: the client adds the player's own best itself.
                        foreach (var id in Ids(request["friendGameIds"]).Distinct())
                        {
                            Player other;
                            int score;
                            if (players_.TryGetValue(id, out other) && other.scores.TryGetValue(levelId, out score))
                            {
                                scores.Add(new JsonObject { ["gameId"] = id, ["score"] = score });
                            }
                        }
                        reply["scores"] = scores;
                    }
                    break;
                case "/inbox/status":
                    {
                        var posts = LivePosts(player).ToList();
                        reply["unreadCount"] = posts.Count(p => !p.read);
                        reply["lastPostIdx"] = posts.Count == 0 ? -1 : posts.Max(p => p.idx);
                    }
                    break;
                case "/inbox/list":
                    {
                        var posts = new JsonArray();
                        // Read posts (taken or answered) are done with: only the unread are listed.
                        foreach (var post in LivePosts(player).Where(p => !p.read))
                        {
                            posts.Add(new JsonObject
                            {
                                ["idx"] = post.idx,
                                ["senderId"] = post.senderId,
                                ["title"] = post.title,
                                ["payload"] = post.payload == null ? null : post.payload.DeepClone(),
                                ["expiry_utc"] = post.expiryUtc.ToString("o"),
                            });
                        }
                        reply["posts"] = posts;
                    }
                    break;
                case "/inbox/read":
                    {
                        var post = player.inbox.FirstOrDefault(p => p.idx == (int)request["postIdx"]);
                        if (post == null) return Error("POST_NOT_FOUND");
                        post.read = true;
                    }
                    break;
                case "/inbox/delete":
                    player.inbox.RemoveAll(p => p.idx == (int)request["postIdx"]);
                    break;
                case "/progress/get_progresses":
                    {
                        var progresses = new JsonArray();
                        foreach (var id in Ids(request["gameIds"]))
                        {
                            Player other;
                            if (players_.TryGetValue(id, out other))
                            {
                                progresses.Add(new JsonObject { ["gameId"] = id, ["worldLevel"] = other.worldLevel });
                            }
                        }
                        reply["progresses"] = progresses;
                    }
                    break;
                case "/social/send_heart":
                    Send(gameId, request, "heart", () => new JsonObject { ["count"] = 1 });
                    break;
                case "/social/send_heart_req":
                    Send(gameId, request, "heart_req", () => null);
                    break;
                case "/social/send_key":
                    Send(gameId, request, "key", () => new JsonObject { ["tag"] = (string)request["levelId"], ["count"] = 1 });
                    break;
                case "/social/send_key_req":
                    Send(gameId, request, "key_req", () => new JsonObject { ["tag"] = (string)request["levelId"] });
                    break;
                case "/social/get_cooling_time_ids":
                    {
                        var title = (string)request["postTitle"];
                        var since = DateTime.UtcNow - CoolingTime;
                        var ids = new JsonArray();
                        foreach (var id in sent_.Where(s => s.senderId == gameId && s.title == title && s.timeUtc > since)
                            .Select(s => s.receiverId).Distinct())
                        {
                            ids.Add(id);
                        }
                        reply["ids"] = ids;
                    }
                    break;
                default:
                    return Error("NOT_FOUND");
            }
            return reply;
        }

        // The remote logger's rows: persistent id -> array of rows.
        readonly JsonObject logs_ = new JsonObject();

        static JsonObject Error(string reason)
        {
            return new JsonObject { ["error"] = reason };
        }

        Player GetPlayer(string gameId)
        {
            Player player;
            if (!players_.TryGetValue(gameId, out player))
            {
                player = new Player();
                players_.Add(gameId, player);
            }
            return player;
        }

        static IEnumerable<string> Ids(JsonNode node)
        {
            var array = node as JsonArray;
            return array == null ? Enumerable.Empty<string>() : array.Select(x => (string)x);
        }

        static IEnumerable<Post> LivePosts(Player player)
        {
            var now = DateTime.UtcNow;
            return player.inbox.Where(p => p.expiryUtc > now);
        }

        /// <summary>
        /// A world level id ("12") also moves the player's progress on; hidden levels ("set@2") do not.
        /// </summary>
        static void RecordScore(Player player, string levelId, int score)
        {
            int old;
            if (!player.scores.TryGetValue(levelId, out old) || score > old)
            {
                player.scores[levelId] = score;
            }
            int level;
            if (int.TryParse(levelId, out level))
            {
                player.worldLevel = Math.Max(player.worldLevel, level);
            }
        }

        /// <summary>
        /// Posts the title with its payload (what the inbox reads: a count, the level as tag) to every
        /// receiver; readPostIdx, when given, is the sender's own post
        /// (a request) that this answers, which is marked read.
        /// </summary>
        void Send(string senderId, JsonObject request, string title, Func<JsonObject> payload)
        {
            var now = DateTime.UtcNow;
            foreach (var receiverId in Ids(request["receiverIds"]))
            {
                GetPlayer(receiverId).inbox.Add(new Post
                {
                    idx = nextPostIdx_++,
                    senderId = senderId,
                    title = title,
                    payload = payload(),
                    expiryUtc = now + PostLifetime,
                });
                sent_.Add(new Sent { senderId = senderId, receiverId = receiverId, title = title, timeUtc = now });
            }
            var readPostIdx = request["readPostIdx"];
            if (readPostIdx != null && (int)readPostIdx >= 0)
            {
                var answered = GetPlayer(senderId).inbox.FirstOrDefault(p => p.idx == (int)readPostIdx);
                if (answered != null)
                {
                    answered.read = true;
                }
            }
        }
    }
}
