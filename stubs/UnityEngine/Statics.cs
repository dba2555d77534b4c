// Stand-in for the Unity engine (UnityEngine: Time, Screen, Cursor, Application, Debug, PlayerPrefs, GUI, JsonUtility, attributes): headless, no renderer. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen argument is ignored and the size changes at once, whereas Unity switches
        /// resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, LinuxPlayer }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string streamingPath;

        public static event Action quitting;
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Settable here, whereas Unity's streamingAssetsPath is read-only.
        /// </summary>
        public static string streamingAssetsPath
        {
            get => streamingPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            set => streamingPath = value;
        }

        /// <summary>
        /// Never reports OSXEditor, and any system other than macOS or Windows maps to LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only raises quitting; the process keeps running, unlike Unity's Quit.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void ResetState()
        {
            streamingPath = null;
            quitting = null;
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        [ThreadStatic]
        private static bool inHandler;

        public static void Log(object message) => Emit(LogType.Log, message, "");

        public static void LogWarning(object message) => Emit(LogType.Warning, message, "");

        public static void LogError(object message) => Emit(LogType.Error, message, "");

        internal static void Emit(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.WriteLine(prefix + text);
            if (inHandler)
            {
                return;
            }
            inHandler = true;
            try
            {
                Application.RaiseLog(text, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine($"[Error] logMessageReceived handler threw {e.GetType().Name}: {e.Message}");
            }
            finally
            {
                inHandler = false;
            }
        }
    }

    public static class PlayerPrefs
    {
        private static readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);

        public static IEnumerable<KeyValuePair<string, string>> All => values.ToList();

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;

        public static void DeleteKey(string key) => values.Remove(key);

        /// <summary>
        /// Does nothing, because values stay in memory and end with the process, whereas Unity
        /// writes them to disk.
        /// </summary>
        public static void Save()
        {
        }

        internal static void Clear() => values.Clear();
    }

    public static class GUI
    {
        public struct Drawn
        {
            public string kind;
            public Rect rect;
            public string text;
        }

        /// <summary>
        /// Box and Label only append records here and ignore GUI.color, and they work outside
        /// OnGUI, where Unity throws.
        /// </summary>
        private static readonly List<Drawn> drawn = new List<Drawn>();

        public static Color color { get; set; } = Color.white;

        public static IReadOnlyList<Drawn> LastFrame => drawn.ToArray();

        public static void Box(Rect position, string text) => drawn.Add(new Drawn { kind = "Box", rect = position, text = text });

        public static void Label(Rect position, string text) => drawn.Add(new Drawn { kind = "Label", rect = position, text = text });

        internal static void Clear() => drawn.Clear();
    }

    // Public fields only, like the engine's serializer; properties are ignored.
    public static class JsonUtility
    {
        /// <summary>
        /// Only public fields are filled, so private fields marked SerializeField keep their
        /// defaults, unlike Unity, which fills them.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo))
                {
                    info.Properties.RemoveAt(i);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }
    }
}
