// Stand-in for the game engine's scripting API (UnityEngine): time, log, input, prefs, resources,
// device facts, maths types and attributes. State that a device would give is settable by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>A development build unless the host says otherwise.</summary>
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get; set; }

        /// <summary>The platform the host plays; Android unless it says otherwise.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in host device";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);

        /// <summary>Both ends are included.</summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    public enum KeyCode { None = 0, R = 114, LeftShift = 304, LeftAlt = 308 }

    /// <summary>Pointer state that the host or a test sets (no key is ever pressed); the "down" and "up" marks last one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<string> _held = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<string> _up = new HashSet<string>();

        public static bool GetKey(KeyCode key) => _held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());
        public static bool GetMouseButton(int button) => _held.Contains("mouse" + button);
        public static bool GetMouseButtonDown(int button) => _down.Contains("mouse" + button);
        public static bool GetMouseButtonUp(int button) => _up.Contains("mouse" + button);

        public static void SetMouseButton(int button, bool pressed) => Set("mouse" + button, pressed);

        private static void Set(string name, bool pressed)
        {
            if (pressed && _held.Add(name)) _down.Add(name);
            if (!pressed && _held.Remove(name)) _up.Add(name);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void DeleteKey(string key) => _values.Remove(key);
        public static void DeleteAll() => _values.Clear();
        public static void Save() { }

        public static void SetInt(string key, int value) => _values[key] = value;
        public static void SetFloat(string key, float value) => _values[key] = value;
        public static void SetString(string key, string value) => _values[key] = value;

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    /// <summary>Loads from the Resources folder beside the program: text files and settings assets kept as JSON.</summary>
    public static class Resources
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string file = Find(path);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(text) { name = Path.GetFileNameWithoutExtension(file) };
            if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileNameWithoutExtension(file);
            JsonUtility.FromJsonOverwrite(text, asset);
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true, progress = 1 };

        private static string Find(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            return files.Length > 0 ? files[0] : null;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x; this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        private static uint _tempAllocatorSize = 4 * 1024 * 1024;

        public static uint GetTempAllocatorSize() => _tempAllocatorSize;

        public static bool SetTempAllocatorRequestedSize(uint size)
        {
            _tempAllocatorSize = size;
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
