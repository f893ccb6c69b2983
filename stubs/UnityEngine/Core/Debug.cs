// Stand-in for Unity's Debug, logger, Application and PlayerPrefs (UnityEngine): prints to the console and keeps
// preferences in a real file, so the game's code can run without the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
    }

    public class Logger : ILogger
    {
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool logEnabled { get; set; } = true;

        public bool IsLogTypeAllowed(LogType logType)
            => logEnabled && (logType == LogType.Exception || filterLogType != LogType.Exception && logType <= filterLogType);
    }

    public class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static bool isDebugBuild => true;

        private static void Write(LogType type, object message, Object context)
        {
            if (!unityLogger.IsLogTypeAllowed(type)) return;
            var text = message?.ToString() ?? "Null";
            var line = type == LogType.Log ? text : $"{type}: {text}";
            if (context is not null) line += $" (context: {context.name})";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(line);
            EngineLoop.RaiseLogged(type, text);
        }

        public static void Log(object message, Object context = null) => Write(LogType.Log, message, context);
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message, context);
        public static void LogError(object message, Object context = null) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception, Object context = null) => Write(LogType.Exception, exception, context);

        /// <summary>Nothing is drawn; the line is only counted.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) => LinesDrawn++;
        internal static int LinesDrawn;
    }

    public class Application
    {
        public static string persistentDataPath => EngineLoop.PersistentDataPath;
        public static RuntimePlatform platform => EngineLoop.Platform;

        /// <summary>False only for prefab assets and other objects outside the running world.</summary>
        public static bool IsPlaying(Object obj) => obj switch
        {
            GameObject g => !g.IsAsset,
            Component c => c.go != null && !c.go.IsAsset,
            _ => true,
        };

        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    /// <summary>Key/value preferences kept in PlayerPrefs.json under the persistent data path, written on every change.</summary>
    public class PlayerPrefs
    {
        internal static Dictionary<string, string> cache;
        private static string cachePath;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Prefs
        {
            get
            {
                if (cache != null && cachePath == FilePath) return cache;
                cachePath = FilePath;
                cache = File.Exists(cachePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(cachePath)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
                return cache;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Prefs[key] = value ?? "";
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
    }
}
