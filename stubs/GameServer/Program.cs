// Stand-in for the game's web server: HTTP on 127.0.0.1, the wire format of WebProtocolManager (form field
// "request" = AES(JSON), reply = AES({"code":0,"data":...})), answering the nine APIs from the state it keeps:
// accounts and share keys, saved data, time-trial ranks by season sorted by score, and season reward mail.
// A purchase receipt is never valid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace JumpWarriorGameServer
{
    public class GameServer : IDisposable
    {
        class Account
        {
            public string ShareKey;
            public JsonNode Save;
        }

        class Mail
        {
            public int PostType = 1, PostIndex, Season, Tier;
            public string ShareKey;
            public bool Accepted;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();
        readonly Dictionary<string, Account> _accountsByExternId = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> _sessions = new Dictionary<string, Account>();
        readonly Dictionary<int, Dictionary<string, float>> _ranks = new Dictionary<int, Dictionary<string, float>>();
        readonly List<Mail> _mail = new List<Mail>();
        readonly string _xmlDirectory = Path.Combine(AppContext.BaseDirectory, "xml");
        int _season = 1;
        int _nextPost = 1;
        Thread _thread;

        public int Port { get; }
        public string Address => "http://127.0.0.1:" + Port + "/api.php";

        public GameServer(int port)
        {
            Port = port;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    try { Handle(context); }
                    catch (Exception e) { Console.WriteLine("server error: " + e); context.Response.StatusCode = 500; context.Response.Close(); }
                }
            }) { IsBackground = true };
            _thread.Start();
            Console.WriteLine("Game server stand-in listening on " + Address);
        }

        public void Dispose() { _listener.Close(); }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "GET" && path.StartsWith("/xml/"))
            {
                string file = Path.Combine(_xmlDirectory, Path.GetFileName(path));
                if (!File.Exists(file)) { Reply(context, 404, ""); return; }
                Reply(context, 200, File.ReadAllText(file));
                return;
            }
            if (path == "/admin/end-season")
            {
                lock (_lock) EndSeason();
                Reply(context, 200, "season " + _season);
                return;
            }

            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string encrypted = HttpUtility.ParseQueryString(body)["request"];
            JsonNode request = encrypted == null ? null : JsonNode.Parse(Encoder.AES_decrypt(encrypted) is string s && s.Length > 0 ? s : "null");
            string cookie = context.Request.Cookies["session"]?.Value;
            JsonObject reply;
            lock (_lock) reply = request == null ? Error(1, "invalid request") : Answer(request, cookie, context.Response);
            Reply(context, 200, Encoder.AES_encrypt(reply.ToJsonString()));
        }

        static void Reply(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static JsonObject Ok(JsonNode data) => new JsonObject { ["code"] = 0, ["data"] = data ?? new JsonObject() };
        static JsonObject Error(int code, string message) => new JsonObject { ["code"] = code, ["data"] = message };

        JsonObject Answer(JsonNode request, string cookie, HttpListenerResponse response)
        {
            string api = (string)request["api"];
            Account account = cookie != null && _sessions.TryGetValue(cookie, out var a) ? a : null;
            switch (api)
            {
                case "test":
                    return Ok(null);
                case "authorized":
                    {
                        string externId = (string)request["extern_id"];
                        if (string.IsNullOrEmpty(externId)) return Error(1, "extern_id required");
                        if (!_accountsByExternId.TryGetValue(externId, out account))
                        {
                            account = new Account { ShareKey = NewShareKey() };
                            _accountsByExternId[externId] = account;
                        }
                        string session = Guid.NewGuid().ToString("N");
                        _sessions[session] = account;
                        response.Headers.Add("Set-Cookie", "session=" + session + "; Path=/");
                        return Ok(new JsonObject { ["share_key"] = account.ShareKey });
                    }
                case "purchase":
                    return Error(3, "invalid receipt");
            }

            if (account == null) return Error(2, "not authorized");
            switch (api)
            {
                case "save":
                    {
                        account.Save = request.DeepClone();
                        var data = new JsonObject { ["armor_link"] = "", ["weapon_link"] = "" };
                        foreach (string name in new[] { "armor", "weapon" })
                        {
                            string file = Path.Combine(_xmlDirectory, name + ".xml");
                            string sent = (string)request["checksum"]?[name];
                            if (File.Exists(file) && sent != Checksum(File.ReadAllText(file)))
                                data[name + "_link"] = "http://127.0.0.1:" + Port + "/xml/" + name + ".xml";
                        }
                        return Ok(data);
                    }
                case "awaketimeattack":
                    return Ok(new JsonObject { ["season_idx"] = _season });
                case "addtimeattackrank":
                    {
                        float score = (float)request["score"];
                        if (!_ranks.TryGetValue(_season, out var season)) _ranks[_season] = season = new Dictionary<string, float>();
                        if (!season.TryGetValue(account.ShareKey, out float best) || score > best) season[account.ShareKey] = score;
                        return Ok(null);
                    }
                case "gettimeattackrank":
                    {
                        int begin = (int)request["begin"], length = (int)request["length"];
                        var sorted = Sorted(_season);
                        var ranks = new JsonArray();
                        for (int i = begin; i < Math.Min(sorted.Count, begin + length); i++)
                            ranks.Add(new JsonObject { ["rank"] = i + 1, ["nickname"] = Nickname(sorted[i].Key), ["score"] = sorted[i].Value });
                        int mine = sorted.FindIndex(p => p.Key == account.ShareKey) + 1;
                        return Ok(new JsonObject { ["my_rank"] = mine, ["rank_size"] = sorted.Count, ["ranks"] = ranks });
                    }
                case "getmail":
                    {
                        Mail mail = _mail.LastOrDefault(m => m.ShareKey == account.ShareKey && !m.Accepted);
                        JsonNode timeattack = mail == null ? null : new JsonObject
                        { ["post_type"] = mail.PostType, ["post_idx"] = mail.PostIndex, ["season_idx"] = mail.Season, ["tier"] = mail.Tier };
                        return Ok(new JsonObject { ["timeattack"] = timeattack });
                    }
                case "acceptmail":
                    {
                        int type = (int)request["post_type"], index = (int)request["post_idx"];
                        Mail mail = _mail.FirstOrDefault(m => m.ShareKey == account.ShareKey && m.PostType == type && m.PostIndex == index && !m.Accepted);
                        if (mail == null) return Error(4, "no such mail");
                        mail.Accepted = true;
                        return Ok(new JsonObject { ["tier"] = mail.Tier });
                    }
            }
            return Error(1, "unknown api " + api);
        }

        List<KeyValuePair<string, float>> Sorted(int season) =>
            _ranks.TryGetValue(season, out var s) ? s.OrderByDescending(p => p.Value).ToList() : new List<KeyValuePair<string, float>>();

        // Closes the season: every ranked account gets a reward mail with the tier of its rank.
        void EndSeason()
        {
            var sorted = Sorted(_season);
            for (int i = 0; i < sorted.Count; i++)
            {
                int rank = i + 1;
                int tier = rank == 1 ? 1 : rank <= 3 ? 2 : rank <= 10 ? 3 : 4;
                _mail.Add(new Mail { PostIndex = _nextPost++, Season = _season, Tier = tier, ShareKey = sorted[i].Key });
            }
            _season++;
        }

        string NewShareKey()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var key = new StringBuilder();
            for (int i = 0; i < 8; i++) key.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            return key.ToString();
        }

        static string Nickname(string shareKey) => shareKey.Substring(0, 4) + "-" + shareKey.Substring(4);

        static string Checksum(string text) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using var server = new GameServer(port);
            server.Start();
            Console.WriteLine("Press Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
