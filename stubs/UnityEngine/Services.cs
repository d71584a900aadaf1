// Stand-in for Unity's Resources (files under the game's Resources folders), PlayerPrefs (persisted to a file),
// WWW/WWWForm (real HTTP), immediate-mode GUI buttons, Analytics and the Social API (never signed in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, null);
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type wanted)
        {
            string key = path + "|" + wanted;
            if (_cache.TryGetValue(key, out var cached) && cached) return cached;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
            if (file == null) return null;
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml": case ".txt": case ".json": case ".bytes":
                    asset = new TextAsset { text = File.ReadAllText(file) }; break;
                case ".wav": case ".mp3": case ".ogg":
                    // Audio files are not decoded: every clip reports a length of one second,
                    // where Unity reports the clip's real duration.
                    asset = new AudioClip { length = 1f }; break;
                case ".png": case ".jpg":
                    // Image files are not read, so the texture or sprite holds no pixels or real
                    // size, unlike Unity.
                    asset = wanted == typeof(Sprite) ? new Sprite() : new Texture2D(); break;
                case ".ttf": case ".otf":
                    asset = new Font(); break;
                case ".prefab":
                    asset = new GameObject(Path.GetFileName(path), true) { _placeholder = true }; break;
                default:
                    asset = new TextAsset { text = File.ReadAllText(file) }; break;
            }
            asset.name = Path.GetFileName(path);
            _cache[key] = asset;
            return asset;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
        /// <summary>
        /// Unity frees the asset's memory here; this stub does nothing with it, and the asset stays
        /// in the load cache.
        /// </summary>
        public static void UnloadAsset(Object o) { }
        /// <summary>
        /// The operation comes back already finished in this stub, whereas in Unity it runs over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _raw;
        static Dictionary<string, object> _values;
        static bool _dirty;
        static string _path = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

        /// <summary>Where the preferences are kept; tests point it at a file of their own.</summary>
        public static string FilePath
        {
            get => _path;
            set { _path = value; _values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (File.Exists(_path))
                {
                    _raw = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_path));
                    foreach (var p in _raw)
                        _values[p.Key] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                            : p.Value.TryGetInt32(out int i) && !p.Value.GetRawText().Contains('.') ? i : (object)p.Value.GetSingle();
                }
                return _values;
            }
        }

        static void Set(string key, object v) { Values[key] = v; _dirty = true; }
        public static void SetInt(string key, int v) { Set(key, v); }
        public static void SetFloat(string key, float v) { Set(key, v); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static int GetInt(string key, int d = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : d;
        public static float GetFloat(string key, float d = 0f) => Values.TryGetValue(key, out var v) ? (v is float f ? f : v is int i ? i : d) : d;
        public static string GetString(string key, string d = "") => Values.TryGetValue(key, out var v) && v is string s ? s : d;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() { _dirty = true; Flush(); }

        internal static void Flush()
        {
            if (!_dirty) return;
            _dirty = false;
            File.WriteAllText(_path, JsonSerializer.Serialize(Values));
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public void AddField(string name, string value) { _fields.Add(new KeyValuePair<string, string>(name, value)); }
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    /// <summary>Performs its HTTP request when it is created; it is done by the next frame.</summary>
    public class WWW
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly int _frame = Engine.FrameCount;
        string _text = "", _error;
        byte[] _bytes = new byte[0];
        public bool isDone => Engine.FrameCount > _frame;
        public string text => isDone ? _text : "";
        public string error => isDone ? _error : null;
        public float progress => isDone ? 1 : 0;
        public int size => isDone ? _bytes.Length : 0;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                var resp = _client.Send(req);
                _bytes = resp.Content.ReadAsByteArrayAsync().Result;
                _text = Encoding.UTF8.GetString(_bytes);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { _error = e.InnerException?.Message ?? e.Message; }
        }
    }

    public static class GUI
    {
        static string _pressed;
        /// <summary>Host side: the GUI.Button with this title reports a press in the next OnGUI.</summary>
        public static void Press(string title) { _pressed = title; }
        public static List<string> LastButtons { get; } = new List<string>();
        static readonly List<string> _current = new List<string>();
        public static bool Button(Rect r, string title)
        {
            _current.Add(title);
            if (_pressed != title) return false;
            _pressed = null;
            return true;
        }
        internal static void EndFrame()
        {
            if (_current.Count == 0) return;
            LastButtons.Clear(); LastButtons.AddRange(_current); _current.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            // The event is only written to the log and always reports Ok; Unity's Analytics sends
            // it to the analytics service.
            Debug.Log("Analytics " + name + ": " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { bool authenticated { get; } }
}

namespace UnityEngine
{
    /// <summary>The platform's social API: the user is never signed in here.</summary>
    public static class Social
    {
        class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated => false;
        }
        public static SocialPlatforms.ILocalUser localUser => new LocalUser();
        public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
        public static void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
    }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        // A stable identifier of this machine, as a device id is of a phone.
        public static string deviceUniqueIdentifier =>
            BitConverter.ToString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
    }
}
