// Part of the engine stand-in (stands in for the game engine's application, preferences, log, input and screen): plain, headless; written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPath;
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        /// <summary>The env var GAME_DATA_PATH if set, else persistent/ in the working directory (created); see SetPersistentDataPath.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string fromEnv = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    SetPersistentDataPath(string.IsNullOrEmpty(fromEnv) ? "persistent" : fromEnv);
                }
                return dataPath;
            }
        }

        /// <summary>Chooses the data folder (created); the player preferences are read again from there.</summary>
        public static void SetPersistentDataPath(string path)
        {
            dataPath = Path.GetFullPath(path);
            Directory.CreateDirectory(dataPath);
            PlayerPrefs.Unload();
        }

        public static void Quit()
        {
            // Only raises EngineLoop.QuitRequested in this stub, whereas Unity's Application.Quit
            // shuts down the running player.
            EngineLoop.QuitRequested = true;
        }
    }

    /// <summary>Kept in playerprefs.json in Application.persistentDataPath: loaded on first use, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        internal static void Unload()
        {
            values = null;
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    string file = FilePath;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static void Put(string key, string typed)
        {
            Values[key] = typed;
            // Every change is written to disk at once here, unlike Unity, which holds changes in
            // memory until Save is called or the application quits.
            Save();
        }

        private static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out string v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value)
        {
            Put(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Put(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Put(key, "s:" + value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Each message is one line on standard output; warnings and errors carry a prefix.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.Out.WriteLine(message?.ToString() ?? "Null");
        }

        public static void LogWarning(object message)
        {
            Log("WARNING: " + message);
        }

        public static void LogError(object message)
        {
            Log("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            Log("EXCEPTION: " + exception);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>One pointer (mouse button 0) driven by SetPointer; edges are seen in the next frame. There are no touches.</summary>
    public static class Input
    {
        private static bool pending, pressed, down, up;
        private static Vector3 pendingPosition;
        public static bool multiTouchEnabled = true;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            // No touches are ever reported here, so the count stays 0, while in Unity it counts
            // the fingers on a touch screen.
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && pressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        /// <summary>The next frame reports a press on a false→true change, holding while pressed, a release on true→false.</summary>
        public static void SetPointer(bool isPressed, Vector3 position)
        {
            pending = isPressed;
            pendingPosition = position;
        }

        internal static void BeginFrame()
        {
            down = pending && !pressed;
            up = !pending && pressed;
            pressed = pending;
            mousePosition = pendingPosition;
        }

        internal static void Reset()
        {
            pending = pressed = down = up = false;
            pendingPosition = Vector3.zero;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        /// <summary>
        /// Width and height are fixed at 1280 by 720 in this stub, unlike Unity, where they follow
        /// the actual screen or window size in pixels.
        /// </summary>
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
