// Stand-in for Unity's scene management (UnityEngine.SceneManagement and AsyncOperation): scenes are
// named groups of root objects; a scene load is made at the start of the next frame, when
// sceneLoaded is raised so the game's start code fills it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene load in progress; isDone once the scene is made.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }
    }

    /// <summary>Engine-side record of one scene.</summary>
    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene load treats the scenes already loaded.</summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>A handle to a scene (default = no scene).</summary>
    public struct Scene
    {
        internal SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }

        /// <summary>The scene's root objects, in creation order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineCore.LiveObjects())
            {
                if (go._transform._parent == null && go.scene == data && data != null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }

    /// <summary>Loads, finds and merges scenes.</summary>
    public static class SceneManager
    {
        /// <summary>Raised when a scene has been made; root objects created meanwhile go into it.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(scene, mode);
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(EngineCore.ActiveScene);
        }

        /// <summary>Queues the load; the scene is made at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return EngineCore.QueueSceneLoad(sceneName, mode);
        }

        /// <summary>The loaded scene with this name, or an invalid Scene.</summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in EngineCore.scenes)
            {
                if (s.name == name && s.loaded)
                {
                    return new Scene(s);
                }
            }
            return new Scene(null);
        }

        /// <summary>Moves the source scene's roots into the destination and unloads the source.</summary>
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            EngineCore.MergeScenes(sourceScene.data, destinationScene.data);
        }
    }
}
