// Stand-in for the Unity engine: Time, Input and KeyCode, Random, Application, Debug, PlayerPrefs, SleepTimeout.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => EngineHost._inFixed ? fixedDeltaTime : EngineHost.FrameStep * timeScale;
        public static float unscaledDeltaTime => EngineHost.FrameStep;
        public static float time => (float)EngineHost._time;
        /// <summary>
        /// Fixed at 0.02 here; Unity's default is also 0.02, but scripts can change it.
        /// </summary>
        internal static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _hostHeld = new HashSet<KeyCode>(), _pendingDown = new HashSet<KeyCode>(),
            _pendingUp = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

        /// <summary>
        /// Settable here for the host; read-only in Unity.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => _held.Count > 0;
        public static bool anyKeyDown => _down.Count > 0;

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _hostHeld.Add(key))
            {
                _pendingDown.Add(key);
            }
            else if (!pressed && _hostHeld.Remove(key))
            {
                _pendingUp.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        internal static void BeginFrame()
        {
            _down.UnionWith(_pendingDown);
            _up.UnionWith(_pendingUp);
            _pendingDown.Clear();
            _pendingUp.Clear();
            _held.Clear();
            _held.UnionWith(_hostHeld);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        internal static void Clear()
        {
            foreach (var set in new[] { _hostHeld, _pendingDown, _pendingUp, _held, _down, _up })
            {
                set.Clear();
            }
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// The same seed gives a System.Random sequence, so values differ from Unity's for that
        /// seed.
        /// </summary>
        public static void InitState(int seed) => _random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Unity's property is read-only; here it can be set, and reading it creates the folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var path = _persistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
            set => _persistentDataPath = value;
        }

        public static void Quit()
        {
            if (!EngineHost.QuitRequested)
            {
                EngineHost.QuitRequested = true;
                EngineHost.SendQuit();
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Goes to standard error, not to Unity's console and log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        internal static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// Kept in memory only for this process, while Unity saves preferences to disk.
        /// </summary>
        public static void SetInt(string key, int value) => _values[key] = value;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
