// Stand-in for Unity's native engine core (UnityEngine, internal): the list of live objects, scenes,
// messages found by name (Awake, Start, Update, LateUpdate, OnDestroy, OnApplicationPause,
// OnApplicationQuit), activation, deferred destruction, prefab instancing and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Hosting;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineCore
    {
        private static readonly List<GameObject> _all = new List<GameObject>();
        private static long _order;
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly HashSet<Object> _pendingSet = new HashSet<Object>();
        private static readonly List<AsyncOperation> _pendingLoads = new List<AsyncOperation>();

        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();

        internal static readonly List<SceneData> scenes = new List<SceneData>();
        private static SceneData _active;
        private static SceneData _untitled;   // the scene objects go into before any load
        private static SceneData _loading;    // the scene whose sceneLoaded is being raised
        private static SceneData _dontDestroy;

        // ---- objects -------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go.order = ++_order;
            go.scene = _loading ?? ActiveScene;
            _all.Add(go);
        }

        /// <summary>Every live (not destroyed) GameObject in a scene, in creation order.</summary>
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in _all.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        /// <summary>Live objects of type T on active GameObjects (GameObjects themselves when T is GameObject).</summary>
        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    yield return self;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.destroyed)
                    {
                        yield return found;
                    }
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
            if (ctor == null || type.IsAbstract || type == typeof(Transform))
            {
                throw new ArgumentException("Cannot add a component of type " + type.Name);
            }
            // The object is attached before its constructor runs, so gameObject/transform work there.
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c._gameObject = go;
            ctor.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            go.components.Add(c);
            if (!go.suspendAwake && go.activeInHierarchy)
            {
                Awake(c);
            }
            return c;
        }

        /// <summary>Runs the pending Awakes of an object and its active descendants.</summary>
        private static void AwakeTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (!go.destroyed && go.activeInHierarchy && !go.suspendAwake)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Awake(c);
                    }
                }
            }
        }

        private static void Awake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            Send(c, Message.Awake);
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root._transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t._gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Applies a change that may switch a subtree's activity: newly active objects get their
        /// pending Awake; coroutines on newly inactive ones stop.
        /// </summary>
        internal static void ChangeActivation(GameObject go, System.Action change)
        {
            bool before = go.activeInHierarchy;
            change();
            bool after = go.activeInHierarchy;
            if (!before && after)
            {
                AwakeTree(go);
            }
            else if (before && !after)
            {
                CoroutineScheduler.StopOrphans();
            }
        }

        internal static void SetParent(Transform t, Transform newParent)
        {
            if (t._parent == newParent)
            {
                return;
            }
            for (Transform p = newParent; p != null; p = p._parent)
            {
                if (p == t)
                {
                    Debug.LogError("Cannot make " + t.name + " a child of its own descendant.");
                    return;
                }
            }
            GameObject go = t._gameObject;
            SceneData scene = SceneOf(go);
            ChangeActivation(go, () =>
            {
                t.Reparent(newParent);
                if (newParent == null)
                {
                    go.scene = scene;
                }
            });
        }

        private static SceneData SceneOf(GameObject go)
        {
            Transform t = go._transform;
            while (t._parent != null)
            {
                t = t._parent;
            }
            return t._gameObject.scene;
        }

        // ---- destruction ---------------------------------------------------------------------

        internal static void Destroy(Object obj)
        {
            if (!obj || _pendingSet.Contains(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            _pendingSet.Add(obj);
            _pendingDestroy.Add(obj);
        }

        /// <summary>Carries out the deferred Destroy calls (and any made by OnDestroy meanwhile).</summary>
        internal static void ProcessDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                _pendingSet.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            _all.RemoveAll(g => g.destroyed);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> nodes = Subtree(go);
                foreach (GameObject node in nodes)
                {
                    foreach (Component c in node.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed)
                        {
                            Send(c, Message.OnDestroy);
                        }
                    }
                }
                if (go._transform._parent != null)
                {
                    go._transform._parent.children.Remove(go._transform);
                }
                foreach (GameObject node in nodes)
                {
                    node.destroyed = true;
                    foreach (Component c in node.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Component c)
            {
                if (c.awoken)
                {
                    Send(c, Message.OnDestroy);
                }
                c.destroyed = true;
                c._gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
            CoroutineScheduler.StopOrphans();
        }

        // ---- prefabs and DontDestroyOnLoad ---------------------------------------------------

        internal static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject prefab = original as GameObject ?? (original as Component)?._gameObject;
            if (prefab == null || prefab.template == null)
            {
                // Only objects that Resources loaded from a prefab can be copied in this stub;
                // Unity's Instantiate also clones GameObjects and components that already live in
                // a scene.
                throw new NotSupportedException("The stand-in instantiates only prefabs loaded by Resources: " + original.name);
            }
            GameObject go = new GameObject(prefab.name + "(Clone)");
            go.suspendAwake = true;
            foreach (PrefabLine line in prefab.template)
            {
                Type type = line.ResolveType();
                object target = type == typeof(GameObject) ? go
                    : type == typeof(Transform) ? go._transform
                    : AddComponent(go, type);
                line.Apply(target);
            }
            go.suspendAwake = false;
            AwakeTree(go);
            if (original is Component)
            {
                foreach (Component c in go.components)
                {
                    if (c.GetType() == original.GetType())
                    {
                        return c;
                    }
                }
                return null;
            }
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null || go.destroyed || go._transform._parent != null)
            {
                // A child object is skipped without any message here, while Unity logs a warning
                // that DontDestroyOnLoad only works for root GameObjects or components on root
                // GameObjects.
                return; // Unity only moves root objects
            }
            if (_dontDestroy == null)
            {
                _dontDestroy = new SceneData("DontDestroyOnLoad") { loaded = true };
                scenes.Add(_dontDestroy);
            }
            go.scene = _dontDestroy;
        }

        // ---- scenes --------------------------------------------------------------------------

        internal static SceneData ActiveScene
        {
            get
            {
                if (_active == null)
                {
                    _untitled = new SceneData("") { loaded = true };
                    scenes.Add(_untitled);
                    _active = _untitled;
                }
                return _active;
            }
        }

        internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation { sceneName = name, mode = mode };
            _pendingLoads.Add(op);
            return op;
        }

        private static void MakePendingScenes()
        {
            AsyncOperation[] loads = _pendingLoads.ToArray();
            _pendingLoads.Clear();
            foreach (AsyncOperation op in loads)
            {
                // The loaded scene starts empty: the stub only records its name and mode, while
                // Unity builds the objects saved in the scene before it raises sceneLoaded.
                SceneData scene = new SceneData(op.sceneName);
                if (op.mode == LoadSceneMode.Single)
                {
                    UnloadAllBut(scene);
                }
                Announce(scene, op.mode);
                op.done = true;
            }
        }

        /// <summary>Marks the scene loaded and raises sceneLoaded with new roots going into it.</summary>
        private static void Announce(SceneData scene, LoadSceneMode mode)
        {
            scene.loaded = true;
            if (!scenes.Contains(scene))
            {
                scenes.Add(scene);
            }
            if (mode == LoadSceneMode.Single)
            {
                _active = scene;
            }
            SceneData previous = _loading;
            _loading = scene;
            try
            {
                SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _loading = previous;
            }
        }

        /// <summary>A single-mode load: every other scene but DontDestroyOnLoad is destroyed at once.</summary>
        private static void UnloadAllBut(SceneData keep)
        {
            foreach (SceneData s in scenes.ToArray())
            {
                if (s == keep || s == _dontDestroy)
                {
                    continue;
                }
                foreach (GameObject go in new Scene(s).GetRootGameObjects())
                {
                    DestroyNow(go);
                }
                s.loaded = false;
                scenes.Remove(s);
            }
            _all.RemoveAll(g => g.destroyed);
        }

        internal static void MergeScenes(SceneData source, SceneData destination)
        {
            if (source == null || destination == null || !source.loaded || !destination.loaded || source == destination)
            {
                throw new ArgumentException("MergeScenes needs two different loaded scenes.");
            }
            foreach (GameObject go in new Scene(source).GetRootGameObjects())
            {
                go.scene = destination;
            }
            source.loaded = false;
            scenes.Remove(source);
            if (_active == source)
            {
                _active = destination;
            }
        }

        // ---- messages ------------------------------------------------------------------------

        internal enum Message
        {
            /// <summary>
            /// These are the only messages the stub looks up and calls; Unity also sends others,
            /// such as OnEnable, OnDisable and FixedUpdate, which this stub never calls.
            /// </summary>
            Awake,
            Start,
            Update,
            LateUpdate,
            OnDestroy,
            OnApplicationPause,
            OnApplicationQuit
        }

        private static readonly Dictionary<Type, MethodInfo[]> _messages = new Dictionary<Type, MethodInfo[]>();

        /// <summary>The most-derived method declaration of each message (any access level).</summary>
        private static MethodInfo[] MessagesOf(Type type)
        {
            if (_messages.TryGetValue(type, out MethodInfo[] found))
            {
                return found;
            }
            string[] names = Enum.GetNames(typeof(Message));
            found = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                bool wantsBool = i == (int)Message.OnApplicationPause;
                for (Type t = type; t != null && t != typeof(Object) && found[i] == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        bool fits = wantsBool ? ps.Length == 1 && ps[0].ParameterType == typeof(bool) : ps.Length == 0;
                        if (m.Name == names[i] && fits && !m.IsGenericMethodDefinition)
                        {
                            found[i] = m;
                            break;
                        }
                    }
                }
            }
            _messages[type] = found;
            return found;
        }

        private static bool Has(Component c, Message message)
        {
            return MessagesOf(c.GetType())[(int)message] != null;
        }

        /// <summary>Calls a message on a component; exceptions are logged, as Unity does.</summary>
        private static void Send(Component c, Message message, params object[] args)
        {
            MethodInfo m = MessagesOf(c.GetType())[(int)message];
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
                if (message == Message.Start && result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Components on active objects, snapshot for one pass.</summary>
        private static List<Component> ActiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in LiveObjects())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.components);
                }
            }
            return list;
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.IsEnabled && c._gameObject.activeInHierarchy;
        }

        private static void Broadcast(Message message, params object[] args)
        {
            foreach (Component c in ActiveComponents())
            {
                if (!c.destroyed && c.awoken && Has(c, message))
                {
                    Send(c, message, args);
                }
            }
        }

        // ---- host ----------------------------------------------------------------------------

        internal static void Boot(Assembly game, string firstScene)
        {
            SceneData scene = new SceneData(firstScene) { loaded = true };
            scenes.Add(scene);
            if (_untitled != null)
            {
                // Objects made before boot belong to the first scene.
                foreach (GameObject go in new Scene(_untitled).GetRootGameObjects())
                {
                    go.scene = scene;
                }
                scenes.Remove(_untitled);
                _untitled.loaded = false;
                _untitled = null;
            }
            _active = scene;

            List<MethodInfo> starts = new List<MethodInfo>();
            foreach (Type type in game.GetTypes())
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
                    {
                        starts.Add(m);
                    }
                }
            }
            // Every marked method runs here in ordinal order of its full name, before the first
            // scene's sceneLoaded, whatever load type its attribute names; Unity runs each at the
            // point its RuntimeInitializeLoadType sets, and does not promise an order among them.
            starts.Sort((a, b) => string.CompareOrdinal(a.DeclaringType.FullName + "." + a.Name, b.DeclaringType.FullName + "." + b.Name));
            foreach (MethodInfo m in starts)
            {
                try
                {
                    m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            Announce(scene, LoadSceneMode.Single);
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.now += Engine.FixedStep;
            keysDown.Clear();
            keysDown.UnionWith(keysPending);
            keysPending.Clear();

            MakePendingScenes();

            // Start: components added during this pass start next frame.
            foreach (Component c in ActiveComponents())
            {
                if (!c.started && c.awoken && Runs(c))
                {
                    c.started = true;
                    Send(c, Message.Start);
                }
            }
            foreach (Component c in ActiveComponents())
            {
                if (c.started && Has(c, Message.Update) && Runs(c))
                {
                    Send(c, Message.Update);
                }
            }
            CoroutineScheduler.ResumeAfterUpdate();
            foreach (Component c in ActiveComponents())
            {
                if (c.started && Has(c, Message.LateUpdate) && Runs(c))
                {
                    Send(c, Message.LateUpdate);
                }
            }
            CoroutineScheduler.ResumeEndOfFrame();
            ProcessDestroys();
            keysDown.Clear();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is AudioSource audio)
                    {
                        audio.Tick();
                    }
                }
            }
        }

        internal static void Pause(bool paused)
        {
            Broadcast(Message.OnApplicationPause, paused);
        }

        internal static void Quit()
        {
            Broadcast(Message.OnApplicationQuit);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go._transform._parent == null)
                {
                    yield return go;
                }
            }
        }
    }
}
