// Stand-in for Unity's small static services (UnityEngine): Time (fixed step), Input (keys the host
// presses), Application, Debug (to standard output), Random, and the attributes the game uses.
using System;
using System.IO;
using UnityEngine.Hosting;

namespace UnityEngine
{
    /// <summary>Game time: every frame lasts Engine.FixedStep.</summary>
    public static class Time
    {
        internal static double now;
        internal static int frameCount;

        /// <summary>Duration of the current frame in seconds (always Engine.FixedStep).</summary>
        public static float deltaTime
        {
            get { return Engine.FixedStep; }
        }

        /// <summary>Seconds of game time since boot.</summary>
        public static float time
        {
            get { return (float)now; }
        }
    }

    /// <summary>Key codes; only the device back key is used.</summary>
    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>Keyboard input; keys are pressed by the host (Engine.PressKey).</summary>
    public static class Input
    {
        /// <summary>True during the one frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return EngineCore.keysDown.Contains(key);
        }
    }

    /// <summary>The application: URLs, quitting and the save folder.</summary>
    public static class Application
    {
        /// <summary>Engine.DataPath, created on first read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }

        /// <summary>Prints `[url] address`.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] " + url);
        }

        /// <summary>Asks the host to quit (sets Engine.QuitRequested).</summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    /// <summary>The log, printed to standard output (errors prefixed "ERROR: ").</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Console.WriteLine("ERROR: " + string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("ERROR: " + exception);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    /// <summary>Random numbers, seeded anew each run as in Unity.</summary>
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>An int in [min, max) (min when max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        /// <summary>A float in [0, 1].</summary>
        public static float value
        {
            get { return (float)_random.NextDouble(); }
        }
    }

    /// <summary>Marks a field as serialized (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Hides a field in the inspector (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>Names a component in the editor's menu (no effect here).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>Marks a static method that Engine.Boot runs before the first scene loads.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
