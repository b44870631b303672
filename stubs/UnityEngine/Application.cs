// Stand-in for the Unity engine: application, device and input values. They are plain
// settings with a phone-like default; the host (or a test) sets them.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor;
        public static int targetFrameRate = -1;
        public static string productName = "Jump Pole";
        public static string version = "1.0";
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>The last URL given to OpenURL.</summary>
        public static string LastOpenedURL;

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Sends OnApplicationQuit and ends the run (Host.Quit).</summary>
        public static void Quit() => Host.Quit();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "5f2c9a41d7e3b806";
        public static string operatingSystem = "Android OS 10 / API-29";
    }

    /// <summary>Keys, mouse and touches as the host sets them.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_DownThisFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition;
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        /// <summary>True only in the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => s_DownThisFrame.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>Host: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) s_Held.Remove(key);
            else if (s_Held.Add(key)) s_DownThisFrame.Add(key);
        }

        /// <summary>Host: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        /// <summary>Host: the touches of the coming frames; none ends touching.</summary>
        public static void SetTouches(params Touch[] current) => touches = current;

        /// <summary>Host: called after each Update pass; ends the "went down this frame" state.</summary>
        public static void EndFrame() => s_DownThisFrame.Clear();

        internal static void Reset()
        {
            s_Held.Clear();
            EndFrame();
            touches = new Touch[0];
            mousePosition = default;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Mouse0 = 323
    }
}
