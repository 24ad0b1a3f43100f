// Stand-in for the Unity engine's Application (an Android device: the game is built for Android), Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string _root = Path.Combine(Path.GetTempPath(), "unity-stand-in-" + Environment.ProcessId);

        static Application()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(_root, true); } catch (IOException) { } };
        }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.example.game";
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(_root, "persistent")).FullName;
        public static string streamingAssetsPath => Directory.CreateDirectory(Path.Combine(_root, "StreamingAssets")).FullName;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Player.QuitRequested = true;

        // The device grants: the request completes at once.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation { progress = 1, isDone = true };
        public static bool HasUserAuthorization(UserAuthorization mode) => true;

        // A fresh install: the app's saved files go (Player.Reset).
        internal static void Reset()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

    public enum UserAuthorization { WebCam = 1 }

    // Writes to the console and to Player.Logs (warnings and errors prefixed "Warning: ", "Error: ", "Exception: ").
    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Write("Error: " + (message ?? "Null"));

        public static void LogException(Exception e)
        {
            Player.Logs.Add("Exception: " + e.GetType().Name + ": " + e.Message);
            Console.WriteLine("Exception: " + e);
        }

        static void Write(string text)
        {
            Player.Logs.Add(text);
            Console.WriteLine(text);
        }
    }

    // Kept in memory for the run (cleared by Player.Reset).
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => _values[key] = value;
        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => _values[key] = value;
        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void DeleteAll() => _values.Clear();
        public static void Save() { }
    }
}
