// Plain stand-in of the Unity 4 engine (not Unity's code): time, screen, application, input,
// player preferences (kept in a file), logging and the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Time
    {
        internal static float sFrameTime;
        internal static float sFixedTime;
        internal static float sDeltaTime;
        internal static bool sInFixed;
        static float sTimeScale = 1.0f;

        public static float fixedDeltaTime = 0.02f;

        public static float time { get { return sInFixed ? sFixedTime : sFrameTime; } }
        public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = Mathf.Max(0.0f, value); }
        }

        internal static void Reset()
        {
            sFrameTime = sFixedTime = sDeltaTime = 0.0f;
            sInFixed = false;
            sTimeScale = 1.0f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 640 by 960 unless code assigns them; Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width = 640;
        public static int height = 960;
    }

    public static class Application
    {
        internal static string sLoadedLevelName = string.Empty;

        public static int targetFrameRate = -1;

        /// <summary>
        /// Always false here; Unity returns true while the game runs inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always reports a local-area connection; Unity reports the device's actual network state,
        /// NotReachable included.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int loadedLevel { get { return Host.SceneIndex(sLoadedLevelName); } }
        public static string loadedLevelName { get { return sLoadedLevelName; } }

        public static void LoadLevel(int index)
        {
            LoadLevel(Host.SceneName(index));
        }

        public static void LoadLevel(string name)
        {
            Runtime.QueueLoad(name, null);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            return LoadLevelAdditiveAsync(Host.SceneName(index));
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Runtime.QueueLoad(name, op);
            return op;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened here; the URL only reaches Host's onOpenURL listeners, whereas
            // Unity hands it to the device's browser or handler.
            Host.RaiseOpenURL(url);
        }

        public static void Quit()
        {
            Host.RaiseQuit();
        }
    }

    public static class Input
    {
        internal static Vector3 sMouse;
        internal static bool sMouseHeld;
        static bool sMouseWas;
        static bool sMouseDown;
        static bool sMouseUp;
        internal static readonly HashSet<KeyCode> sKeysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sKeysWere = new HashSet<KeyCode>();
        internal static Touch[] sTouches = new Touch[0];

        public static Vector3 mousePosition { get { return sMouse; } }
        public static int touchCount { get { return sTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }

        /// <summary>
        /// Only button 0 can ever be held, down or up here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && sMouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && sMouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && sMouseUp;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !sKeysHeld.Contains(key) && sKeysWere.Contains(key);
        }

        internal static void BeginFrame()
        {
            sMouseDown = sMouseHeld && !sMouseWas;
            sMouseUp = !sMouseHeld && sMouseWas;
            // The host's finger is also the first touch: Began on its first frame, Moved while it
            // is down, Ended on the frame it lifts.
            TouchPhase phase = sMouseDown ? TouchPhase.Began : sMouseUp ? TouchPhase.Ended : TouchPhase.Moved;
            sTouches = sMouseHeld || sMouseWas ? new[] { new Touch { position = sMouse, phase = phase } } : new Touch[0];
        }

        internal static void EndFrame()
        {
            sMouseWas = sMouseHeld;
            sKeysWere.Clear();
            sKeysWere.UnionWith(sKeysHeld);
        }

        internal static void Reset()
        {
            sMouse = Vector3.zero;
            sMouseHeld = sMouseWas = sMouseDown = sMouseUp = false;
            sKeysHeld.Clear();
            sKeysWere.Clear();
            sTouches = new Touch[0];
        }
    }

    // Kept in a JSON file; the path is a setting (PlayerPrefs.path), so tests can use a file of
    // their own. Written on Save() and on quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;
        static string sPath;

        public static string path
        {
            get
            {
                if (sPath == null)
                {
                    sPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EndlessRunner", "playerprefs.json");
                }
                return sPath;
            }
            set
            {
                sPath = value;
                sValues = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        {
                            foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                            {
                                foreach (JsonProperty p in section.Value.EnumerateObject())
                                {
                                    sValues[p.Name] = section.Name == "int" ? p.Value.GetInt32()
                                        : section.Name == "float" ? (object)p.Value.GetSingle() : p.Value.GetString();
                                }
                            }
                        }
                    }
                }
                return sValues;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0.0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            string dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (FileStream stream = File.Create(path))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (string section in new[] { "int", "float", "string" })
                {
                    w.WriteStartObject(section);
                    foreach (KeyValuePair<string, object> p in values)
                    {
                        if (section == "int" && p.Value is int) w.WriteNumber(p.Key, (int)p.Value);
                        else if (section == "float" && p.Value is float) w.WriteNumber(p.Key, (float)p.Value);
                        else if (section == "string" && p.Value is string) w.WriteString(p.Key, (string)p.Value);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }
    }

    public static class Debug
    {
        // Host side: the log (messages, warnings, errors, exceptions) goes to standard error
        // only when verbose, as a player sees no console; every line also reaches onLog.
        public static bool verbose;
        public static event Action<LogType, string> onLog;

        static void Write(LogType type, string text)
        {
            if (onLog != null)
            {
                onLog(type, text);
            }
            if (verbose)
            {
                Console.Error.WriteLine(type + ": " + text);
            }
        }

        public static void Log(object message) { Write(LogType.Log, "" + message); }
        /// <summary>
        /// The context object is ignored here; in Unity it is the object the Editor highlights when
        /// the message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, "" + message); }
        public static void LogWarning(object message) { Write(LogType.Warning, "" + message); }
        public static void LogError(object message) { Write(LogType.Error, "" + message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Resources
    {
        // The folder of prefab files (a setting; by default Resources beside the program).
        public static string root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (!sCache.TryGetValue(path, out asset))
            {
                string file = System.IO.Path.Combine(root, path + ".json");
                if (File.Exists(file))
                {
                    asset = Serialization.LoadPrefab(file, System.IO.Path.GetFileName(path));
                }
                sCache[path] = asset;
            }
            return asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Unloads nothing: the cache above keeps every prefab it has loaded, whereas Unity frees
        /// assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
