// Stand-in for the Unity engine's runtime services: Time (fixed 1/60 s frames scaled by timeScale), Debug
// (prints to standard output), Application (data folder from the GAME_DATA_PATH setting, version and layers from
// Resources/ProjectSettings.json), Input fed by the host one frame at a time, Cursor, Screen, LayerMask, and
// EngineHost, through which the host program runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class EngineHost
    {
        static bool initialized;

        // Empties the world and the clocks; runs the [RuntimeInitializeOnLoadMethod] methods once per process.
        public static void Reset()
        {
            Mirror.NetworkManager.ResetStatics();
            Engine.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            if (initialized) return;
            initialized = true;
            // The scripts' assemblies: those that use the engine, loaded with what they reference.
            Assembly engine = typeof(EngineHost).Assembly;
            bool UsesEngine(Assembly a) => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name);
            for (int pass = 0; pass < 2; pass++)
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine).ToList())
                    foreach (AssemblyName r in a.GetReferencedAssemblies().Where(r => !r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft")))
                        try { Assembly.Load(r); } catch (System.IO.IOException) { }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine).ToList())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, null);
            }
        }

        // Places a prefab from Resources in the scene under its own name, as a scene object.
        public static GameObject Spawn(GameObject prefab) => (GameObject)Engine.Clone(prefab, null, null, true);
        public static void RegisterScene(string name, Action build) => SceneManagement.SceneManager.Register(name, build);
        public static void Frame() => Engine.Frame();
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.unscaledDeltaTime));
            for (int i = 0; i < frames; i++) Engine.Frame();
        }
        public static void SetPhysics(Action<float> step) => Engine.PhysicsStep = step;
        public static bool QuitRequested => Application.quitRequested;
        public static IEnumerable<GameObject> Objects => Engine.AllObjects();
        public static string PathOf(Transform t) => t.Path;
    }

    public static class Time
    {
        public const float Step = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
        public static float fixedDeltaTime { get; set; } = Step;
        public static float fixedUnscaledDeltaTime => Step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        static float levelLoadTime;

        internal static void BeginFrame()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += Step;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void Reset() { time = unscaledTime = levelLoadTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    // Project settings (version, layer and tag names) kept as one small file in Resources.
    internal static class ProjectSettings
    {
        static JsonElement? root;
        static JsonElement Root
        {
            get
            {
                if (root == null)
                {
                    string path = Path.Combine(Resources.Folder, "ProjectSettings.json");
                    root = File.Exists(path) ? JsonDocument.Parse(File.ReadAllText(path)).RootElement.Clone() : JsonDocument.Parse("{}").RootElement.Clone();
                }
                return root.Value;
            }
        }
        internal static string Get(string key) => Root.TryGetProperty(key, out JsonElement e) ? e.GetString() : "";
        internal static string[] Layers => Root.TryGetProperty("layers", out JsonElement e) ? e.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0];
    }

    public static class Application
    {
        internal static bool quitRequested;
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BlacksmithGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string version => ProjectSettings.Get("version");
        public static string productName => ProjectSettings.Get("productName");
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static void Quit() { quitRequested = true; Console.WriteLine("Application quit"); }
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(ProjectSettings.Layers, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < ProjectSettings.Layers.Length ? ProjectSettings.Layers[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        public static void SetResolution(int w, int h, bool full) => SetResolution(w, h, full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        // The host presses and releases keys; a press is "down" for the next frame only.
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
