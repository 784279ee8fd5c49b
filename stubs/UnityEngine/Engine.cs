// Stand-in for the Unity engine: simulated time, Debug (Player.log), PlayerPrefs (a file in the
// data folder), Application, Screen, Input fed by the host, and the attributes the game uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// This is the same simulated clock as Time.time, whereas Unity counts real seconds since
        /// startup, unaffected by the time scale.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }

        static void Write(string kind, object message)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), kind + message + Environment.NewLine);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        /// <summary>
        /// This does nothing, because each set already rewrites PlayerPrefs.json; in Unity, Save is
        /// what writes pending changes to disk.
        /// </summary>
        public static void Save() { }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, XboxOne = 10, Android = 11, LinuxEditor = 16, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31 }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = "data";
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
        /// <summary>
        /// This is fixed at Android here, whereas Unity returns the platform the player is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string identifier { get { return "com.wordgame.standin"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitting { get; internal set; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// This only sets quitting and prints, so the process keeps running, unlike Unity, where
        /// Quit closes the player.
        /// </summary>
        public static void Quit()
        {
            quitting = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here, whereas Unity reports the current screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Touch? touch;

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static Touch[] touches { get { return touch.HasValue ? new[] { touch.Value } : new Touch[0]; } }
        public static Vector3 mousePosition { get { return touch.HasValue ? touch.Value.position : Vector2.zero; } }
        /// <summary>
        /// Only button 0 and the single touch the host sets count here, whereas Unity reads the
        /// real mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && touch.HasValue && touch.Value.phase != TouchPhase.Ended; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touch.HasValue && touch.Value.phase == TouchPhase.Ended; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
}
