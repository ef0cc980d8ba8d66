// Stand-in for the Unity engine's application services (Application, Debug, PlayerPrefs, Resources,
// TextAsset, Cursor, Screen, QualitySettings, SplashScreen, AnimationCurve) and the inspector
// attributes: files live in a folder of this machine, logs go to the console, nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The folder named by the environment variable GAME_PERSISTENT_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                var path = string.IsNullOrEmpty(env)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game")
                    : env;
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always true in this stub, as is IsPlaying below for any object, unlike Unity, where both
        /// are false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool IsPlaying(Object obj) => true;
        /// <summary>
        /// A fixed value in this stub, unlike Unity, which reports the platform the player really
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
        public static int levelCount => SceneRegistry.Count;
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        /// <summary>
        /// This stub only records the request and sends OnApplicationQuit once to each awoken
        /// behaviour outside assets. Unlike Unity's player, the process is not shut down, and
        /// frames can still be run afterwards.
        /// </summary>
        public static void Quit()
        {
            if (EngineHost.QuitRequested) return;
            EngineHost.QuitRequested = true;
            EngineHost.BroadcastAll("OnApplicationQuit");
        }
    }

    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            var line = prefix + message;
            // the save manager logs from its worker thread, as the engine allows
            lock (EngineHost.LogLines) EngineHost.LogLines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context object is dropped in this stub and in the warning and error overloads below.
        /// Unity uses it to point at that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception e) => EngineHost.LogException(e);
        /// <summary>
        /// An empty body in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Read()
        {
            try { return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>(); }
            catch (Exception) { return new Dictionary<string, string>(); }
        }
        static void Set(string key, string value)
        {
            // Each set reads the file back and rewrites it at once. Unity instead keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            var d = Read();
            d[key] = value;
            File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(d));
        }
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    /// <summary>Reads the assets under the Resources folder beside the program: text files as TextAssets,
    /// JSON files as ScriptableObjects; objects the host registers stand beside them.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static void Reset() => cache.Clear();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Puts an object under a Resources path, as the host's asset import would.</summary>
        public static void Register(string path, Object asset) => cache[path] = asset;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out var hit) && type.IsInstanceOfType(hit)) return hit;
            var file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            if (file == null) return null;
            var obj = FromFile(file, type);
            if (obj != null) cache[path] = obj;
            return obj;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            var found = new List<T>();
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                    if (Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) is T t) found.Add(t);
            foreach (var kv in cache)
                if (kv.Key.StartsWith(path + "/") && kv.Value is T t && !found.Contains(t)) found.Add(t);
            return found.ToArray();
        }

        /// <summary>The asset under this Resources path, else a blank asset of the type with that name.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            var found = Load(name, type);
            if (found != null) return found;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static Object FromFile(string file, Type type)
        {
            var text = File.ReadAllText(file);
            Object obj;
            // Files become only text assets or ScriptableObjects here, and any other type gives
            // null. Unity loads textures, prefabs, audio clips and its other asset types from
            // Resources as well.
            if (type == typeof(TextAsset) || type == typeof(Object)) obj = new TextAsset(text);
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                obj = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, obj);
            }
            else return null;
            obj.name = Path.GetFileNameWithoutExtension(file);
            return obj;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }
    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080 };
        /// <summary>
        /// A fixed list of three sizes in this stub, unlike Unity, which lists the modes the
        /// display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
        public static Resolution currentResolution => current;
        public static int width => current.width;
        public static int height => current.height;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// Only records the size and mode here; no window or display is changed, as it would be in
        /// Unity.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            current = new Resolution { width = width, height = height };
            fullScreenMode = mode;
        }
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static bool softParticles { get; set; }
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static int globalTextureMipmapLimit { get; set; }
    }

    public static class SplashScreen
    {
        /// <summary>The engine's own splash is not drawn here, so it is always finished.</summary>
        public static bool isFinished => true;
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode = WrapMode.ClampForever, postWrapMode = WrapMode.ClampForever;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public int length => keys.Length;

        /// <summary>Hermite interpolation between keys, with the wrap modes outside them.</summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (keys.Length == 1) return keys[0].value;
            float start = keys[0].time, end = keys[keys.Length - 1].time, len = end - start;
            if (t < start) t = Wrap(t, start, len, preWrapMode);
            else if (t > end) t = Wrap(t, start, len, postWrapMode);
            if (t <= start) return keys[0].value;
            if (t >= end) return keys[keys.Length - 1].value;
            int i = 0;
            while (keys[i + 1].time < t) i++;
            var a = keys[i]; var b = keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            float u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
            return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * m0 + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * m1;
        }

        static float Wrap(float t, float start, float len, WrapMode mode)
        {
            if (len <= 0) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(t - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(t - start, len);
                default: return t;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// HeaderAttribute, TooltipAttribute and RangeAttribute drop their arguments in this stub.
    /// Unity's versions keep them in their public fields header, tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ImageEffectAllowedInSceneView : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ImageEffectUsesCommandBuffer : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
