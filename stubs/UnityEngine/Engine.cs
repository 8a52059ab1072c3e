// Stand-in for the Unity engine (not Unity itself): application, screen, time, input, log and
// resources. The host program drives Time and Input and carries out level loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Not Android: the game's device and store calls are never made.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>No internet on this machine.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static string loadedLevelName { get; set; } = string.Empty;
        /// <summary>The level asked for by LoadLevel; the host loads it after the frame.</summary>
        public static string LevelToLoad { get; set; }

        public static void LoadLevel(string name) { LevelToLoad = name; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
        public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 480;
    }

    public static class Time
    {
        public static float deltaTime { get; set; }
        public static float time { get; set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; set; }
        public static float timeSinceLevelLoad { get; set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>The host's frame step.</summary>
        public static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += seconds;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, A = 97, C = 99, D = 100, J = 106, S = 115, W = 119,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> ms_keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ms_keysDown = new HashSet<KeyCode>();

        /// <summary>Pixels from the bottom-left, as in Unity.</summary>
        public static Vector3 mousePosition { get; set; }
        public static bool MouseButton0 { get; set; }
        public static float MouseScrollWheel { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];

        public static bool GetMouseButton(int button) { return button == 0 && MouseButton0; }
        public static bool GetKey(KeyCode key) { return ms_keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return ms_keysDown.Contains(key); }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? MouseScrollWheel : 0f; }

        /// <summary>The host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { ms_keysHeld.Add(key); ms_keysDown.Add(key); }
        /// <summary>The host ends the frame: keys pressed in it are released.</summary>
        public static void EndFrame() { ms_keysHeld.Clear(); ms_keysDown.Clear(); }
    }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

    public class Event
    {
        public EventType type;
        /// <summary>Outside OnGUI there is no current event.</summary>
        public static Event current { get { return null; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine("Log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Resources
    {
        private static string ms_strFolder;

        /// <summary>The game's Resources folder: the setting RESOURCES_DIR, else src/Resources found
        /// above the running program.</summary>
        public static string Folder
        {
            get
            {
                if (ms_strFolder == null)
                {
                    ms_strFolder = Environment.GetEnvironmentVariable("RESOURCES_DIR");
                    for (var dir = new DirectoryInfo(AppContext.BaseDirectory); ms_strFolder == null && dir != null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
                            ms_strFolder = Path.Combine(dir.FullName, "src", "Resources");
                }
                return ms_strFolder;
            }
            set { ms_strFolder = value; }
        }

        private static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Folder ?? ".", path));
            if (!Directory.Exists(dir)) return null;
            string file = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
        }

        /// <summary>A text asset from its file, or null; a picture with no file is a blank placeholder
        /// named after its path (there is no art here).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (typeof(Texture).IsAssignableFrom(systemTypeInstance))
                return Texture2D.Placeholder(path);
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
    }
}
