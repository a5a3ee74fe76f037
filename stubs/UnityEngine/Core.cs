// Stand-in for Unity's core services and components (Time, Input, Debug, Application, PlayerPrefs,
// JsonUtility, audio, animation, rendering, Social): not Unity, each keeps just the state the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 1/30 s in this stub, whereas Unity reports the real time the last frame took.
        /// </summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        /// <summary>Stand-in: the key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }
        /// <summary>Stand-in: these touches are on the screen during the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { current = touches; }
        internal static void Clear() { down.Clear(); current = new Touch[0]; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, whereas in Unity it is true while the game runs inside the
        /// editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static string identifier { get { return "com.example.mahjong"; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>Where PlayerPrefs keeps its file; a test may point it at a temporary folder.</summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Mahjong");
        public static int targetFrameRate;
        /// <summary>
        /// Only logs and sets Engine.quitRequested, whereas Unity closes the running player.
        /// </summary>
        public static void Quit() { Console.WriteLine("Application.Quit"); Engine.quitRequested = true; }
        /// <summary>
        /// Only prints the URL, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
        public static int antiAliasing;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }
    public static class Screen { public static int sleepTimeout; }

    /// <summary>Kept as JSON in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, value); }
    }

    /// <summary>Public fields (and [SerializeField] ones) to and from JSON.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes public properties and skips private [SerializeField] fields
        /// in ToJson and FromJson, unlike Unity's JsonUtility, which handles serialized fields
        /// only, including private ones marked [SerializeField].
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    // GetField finds private fields only on the object's own type, so
                    // [SerializeField] fields declared private in a base class are not set here,
                    // though Unity restores them.
                    FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
                }
        }
    }

    // ---- Assets: named, nothing drawn or played.
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Reads a PNG's size; other bytes leave the texture as it is and give false.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only PNG data is accepted, and only its size is read, not its pixels; Unity's
            // LoadImage also decodes JPG data.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(png)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    // ---- Components
    public class Camera : Behaviour { public float fieldOfView = 60f; }
    public class AudioListener : Behaviour { }
    public class GUILayer : Behaviour { }
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in: the one-shot clips played since the start last read them.</summary>
        public static readonly List<AudioClip> oneShots = new List<AudioClip>();
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, whereas in Unity it turns false
        /// once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { if (clip != null) oneShots.Add(clip); }
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in: the bools set so far (the controller's parameters).</summary>
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>Stand-in: every trigger set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class MeshFilter : Component { public Mesh mesh; }

    public class MeshRenderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] Material[] own;
        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get { return own ?? (own = sharedMaterials.Select(m => new Material(m)).ToArray()); }
            set { own = value; }
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Both bodies are empty, so no particles are played or emitted, unlike Unity.
        /// </summary>
        public void Play() { }
        public void Emit(int count) { }
    }

    /// <summary>Stand-in for the sign-in and score service: a local player signs in, and the achievements and
    /// scores reported are kept in memory; answers come later in the frame, as over a network. Offline (tests
    /// only) makes every call fail.</summary>
    public static class Social
    {
        class Achievement : IAchievement { public string id { get; set; } public double percentCompleted { get; set; } }
        class User : ILocalUser
        {
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback) { authenticated = !Offline; bool ok = authenticated; Engine.Answer(() => callback(ok)); }
        }

        public static bool Offline;
        static readonly User user = new User();
        static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return user; } }
        static bool Ok { get { return user.authenticated && !Offline; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = Ok;
            if (ok) achievements[achievementID] = Math.Max(progress, achievements.TryGetValue(achievementID, out double p) ? p : 0);
            Engine.Answer(() => callback(ok));
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = Ok;
            if (ok) scores[board] = Math.Max(score, scores.TryGetValue(board, out long s) ? s : 0);
            Engine.Answer(() => callback(ok));
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] all = achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray();
            Engine.Answer(() => callback(all));
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("Achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } }
    public interface ILocalUser { bool authenticated { get; } void Authenticate(Action<bool> callback); }
}
