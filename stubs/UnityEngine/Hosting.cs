// Stand-in for Unity's player loop (UnityEngine.Hosting, no Unity counterpart): the hooks the host
// program and the tests use to boot the game, run frames, press keys and send app-lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.Hosting
{
    /// <summary>
    /// Drives the engine. Frame order: time advances; pending scene loads are made (sceneLoaded
    /// raised, isDone set); Start; Update; coroutines on null / elapsed WaitForSeconds resume;
    /// LateUpdate; WaitForEndOfFrame coroutines resume; deferred Destroys happen; key presses are
    /// cleared; audio sources whose non-looping clip has ended stop.
    /// </summary>
    public static class Engine
    {
        /// <summary>Time.deltaTime of every frame.</summary>
        public static float FixedStep = 1f / 30f;

        /// <summary>Application.persistentDataPath (created when read).</summary>
        public static string DataPath = Path.GetFullPath("save");

        /// <summary>The folder Resources.Load reads.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested;

        /// <summary>
        /// Runs every static [RuntimeInitializeOnLoadMethod] method of the game (objects they make
        /// belong to the first scene), then loads firstScene at once: made active, sceneLoaded raised.
        /// </summary>
        public static void Boot(Assembly game, string firstScene)
        {
            EngineCore.Boot(game, firstScene);
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            EngineCore.Frame();
        }

        /// <summary>Runs frames until `seconds` of game time have passed (at least one); stops after the frame in which Application.Quit() was called.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FixedStep - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Frame();
                if (QuitRequested)
                {
                    break;
                }
            }
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            EngineCore.keysPending.Add(key);
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour on an active object.</summary>
        public static void Pause(bool paused)
        {
            EngineCore.Pause(paused);
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour on an active object.</summary>
        public static void Quit()
        {
            EngineCore.Quit();
        }

        /// <summary>
        /// For the service stand-ins: calls the answer once the coroutine wait is over (null: the next
        /// frame; or a WaitForSeconds), as a web request or a store answers on a later frame.
        /// </summary>
        internal static void Later(object wait, Action answer)
        {
            if (_services == null)
            {
                var services = new GameObject("Services");
                UnityEngine.Object.DontDestroyOnLoad(services);
                _services = services.AddComponent<ServicesObject>();
            }
            _services.StartCoroutine(Answer(wait, answer));
        }

        /// <summary>The object that carries the service stand-ins' answers.</summary>
        private sealed class ServicesObject : MonoBehaviour
        {
        }

        private static ServicesObject _services;

        private static IEnumerator Answer(object wait, Action answer)
        {
            yield return wait;
            answer();
        }

        /// <summary>Root objects of all loaded scenes (DontDestroyOnLoad included), in creation order.</summary>
        public static IEnumerable<GameObject> Roots
        {
            get { return EngineCore.Roots(); }
        }
    }

    /// <summary>Implemented by stand-in components that draw or play something; the host's `show` prints Describe().</summary>
    public interface IDescribed
    {
        string Describe();
    }
}
