// Stand-in for the Unity engine's runtime services: Time (fixed 1/60 s frames scaled by timeScale), Debug
// (prints to standard output), Application (data folder from the GAME_DATA_PATH setting, version and layers from
// Resources/ProjectSettings.json), Input fed by the host one frame at a time, Cursor, Screen (a resolution set is
// printed), LayerMask, and EngineHost, through which the host program runs frames.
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
        public static IEnumerable<GameObject> Objects => Engine.AllObjects();
        public static string PathOf(Transform t) => t.Path;
    }

    public static class Time
    {
        public const float Step = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity, where deltaTime is the measured length of the last frame, every frame here
        /// lasts exactly Step scaled by timeScale. At timeScale 0.5 that is 1/120 s, about 0.0083
        /// s, whatever the real time taken.
        /// </summary>
        public static float deltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
        /// <summary>
        /// Starts at 1/60 s here, while Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += Step;
        }
        internal static void Reset() { time = unscaledTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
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
        public static string version => ProjectSettings.Get("version");
        public static int targetFrameRate { get; set; } = -1;
    }

    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(ProjectSettings.Layers, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        /// <summary>
        /// Only stored: unlike Unity, setting Locked neither hides nor holds any cursor.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        /// <summary>
        /// refreshRate is always 60 here, and the size is the one last given to SetResolution (1920
        /// x 1080 after Reset). Unity reports the monitor's current mode instead.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w; height = h; fullScreenMode = mode;
            // Unity applies the new mode to the real window and prints nothing; here the values
            // are only stored and a line is printed.
            Console.WriteLine($"Screen set to {w} x {h}, {mode}");
        }
        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        // The host presses and releases keys; a press is "down" for the next frame only.
        public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
    }

    // The keys the scripts read, with Unity's numbers.
    public enum KeyCode
    {
        E = 101, G = 103, H = 104, K = 107, L = 108, O = 111, R = 114, T = 116, V = 118,
        RightShift = 303, LeftShift = 304, LeftControl = 306, Mouse0 = 323,
    }
}
