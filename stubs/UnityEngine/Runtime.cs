// Stand-in for the Unity engine's runtime services (UnityEngine): Time, Input, Screen, Application,
// PlayerPrefs kept in a file, Debug, SystemInfo and Gizmos. The folder for saved data comes from the
// GAME_DATA_DIR setting (default: ./save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape,
        A,
        D,
        S,
        W
    }

    public static class Input
    {
        private static readonly Queue<KeyCode> queuedKeys = new Queue<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static Vector2? queuedTap;
        private static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 can report a press, and only in the frame after a queued tap; other
        /// buttons always give false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        /// <summary>Holds a key down for the frames of a host call; released in the first frame after.</summary>
        public static void SetKeyHeld(KeyCode key, bool isHeld)
        {
            // A key held this way never shows in GetKeyDown or GetKeyUp, while a real press in
            // Unity raises both; only keys from QueueKey get those frames.
            if (isHeld) held.Add(key);
            else held.Remove(key);
        }

        internal static void QueueTap(Vector2 position) => queuedTap = position;

        internal static void QueueKey(KeyCode key) => queuedKeys.Enqueue(key);

        internal static void BeginFrame()
        {
            up.Clear();
            foreach (var key in down)
            {
                held.Remove(key);
                up.Add(key);
            }
            down.Clear();
            while (queuedKeys.Count > 0)
            {
                var key = queuedKeys.Dequeue();
                down.Add(key);
                held.Add(key);
            }
            mouseDown = queuedTap.HasValue;
            if (queuedTap.HasValue) mousePosition = queuedTap.Value;
            queuedTap = null;
        }

        internal static void Reset()
        {
            queuedKeys.Clear();
            down.Clear();
            held.Clear();
            up.Clear();
            queuedTap = null;
            mouseDown = false;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a portrait 1080 by 1920 until set, where Unity reports the resolution of the
        /// device.
        /// </summary>
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1080, height = 1920 };
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever machine runs the program, unlike Unity, which reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool runInBackground { get; set; }
        public static string productName => Environment.GetEnvironmentVariable("GAME_PRODUCT_NAME") ?? "Game";
        public static string identifier => Environment.GetEnvironmentVariable("GAME_IDENTIFIER") ?? "game";
        public static string dataPath => AppContext.BaseDirectory;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                path = string.IsNullOrEmpty(path) ? Path.Combine(Environment.CurrentDirectory, "save") : path;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Debug.Log("Quit");
            EngineHost.Quit();
            PlayerPrefs.Save();
        }
    }

    /// <summary>Kept in prefs.json in the data folder; written by Save and when the game quits.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, object>();
                    if (File.Exists(loadedFrom))
                    {
                        var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom));
                        foreach (var pair in stored)
                        {
                            values[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (object)(float)d : pair.Value;
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        /// <summary>Forgets what is in memory, so the next read loads the file again (a restart).</summary>
        public static void Reload() => values = null;
    }

    public static class Debug
    {
        /// <summary>Errors and exceptions logged since the last Reset, for the host to check.</summary>
        public static List<string> Errors { get; } = new List<string>();

        /// <summary>Plain logs are written only when GAME_LOG is set; warnings and errors always.</summary>
        private static bool Verbose => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG"));

        public static void Log(object message)
        {
            if (Verbose) Console.Error.WriteLine("[log] " + message);
        }

        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);

        public static void LogError(object message)
        {
            Errors.Add(Convert.ToString(message));
            Console.Error.WriteLine("[error] " + message);
        }

        public static void LogException(Exception exception)
        {
            Errors.Add(exception.ToString());
            Console.Error.WriteLine("[exception] " + exception);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? Environment.MachineName;
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
