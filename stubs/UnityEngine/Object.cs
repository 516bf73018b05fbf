// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour and
// MonoBehaviour, with Unity's destroyed-object null semantics, activation, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and converts to
    /// false, as in Unity; `is` and `as` are unaffected.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        /// <summary>The object's name (a component shares its GameObject's name).</summary>
        public string name
        {
            get { return NameCore; }
            set { NameCore = value; }
        }

        internal virtual string NameCore
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            EngineCore.Destroy(obj);
        }

        /// <summary>Builds a live copy of a prefab loaded through Resources.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineCore.Instantiate(original);
        }

        /// <summary>Moves a root GameObject (or the one holding a component) to the "DontDestroyOnLoad" scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            EngineCore.DontDestroyOnLoad(target);
        }

        /// <summary>The first live object of type T on an active GameObject, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in EngineCore.FindAll<T>())
            {
                return found;
            }
            return null;
        }

        /// <summary>All live objects of type T on active GameObjects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(EngineCore.FindAll<T>()).ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj is not null && !obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    /// <summary>
    /// A node of the scene: name, active flag, layer, tag, its Transform and its components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Transform _transform;
        internal bool _activeSelf = true;
        internal SceneData scene;              // meaningful for roots only
        internal bool isTemplate;              // a prefab loaded by Resources: in no scene
        internal List<PrefabLine> template;    // the prefab's component lines
        internal bool suspendAwake;            // while Instantiate applies the settings
        internal long order;

        /// <summary>Layer number (0 by default; not inherited by children).</summary>
        public int layer;

        /// <summary>Tag ("Untagged" by default; "MainCamera" marks Camera.main).</summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asTemplate)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            components.Add(_transform);
            isTemplate = asTemplate;
            if (!asTemplate)
            {
                EngineCore.Register(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        /// <summary>The object's own active flag.</summary>
        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        /// <summary>True when the object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isTemplate)
                {
                    return false;
                }
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            EngineCore.ChangeActivation(this, () => _activeSelf = value);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)EngineCore.AddComponent(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        /// <summary>The first active GameObject with this name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineCore.LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        /// <summary>The GameObject's Transform (non-virtual; the game hides it with `new`).</summary>
        public Transform transform
        {
            get { return _gameObject == null ? null : _gameObject._transform; }
        }

        internal override string NameCore
        {
            get { return _gameObject == null ? "" : _gameObject.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject == null ? default(T) : _gameObject.GetComponent<T>();
        }

        /// <summary>The first T on this object or its parents, skipping inactive objects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>Every T on this object and its descendants (pre-order), skipping inactive objects.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> list)
        {
            if (t == null || !t._gameObject.activeInHierarchy)
            {
                return;
            }
            list.AddRange(t._gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToArray())
            {
                Collect(child, list);
            }
        }

        internal virtual bool IsEnabled
        {
            get { return true; }
        }
    }

    /// <summary>A component that can be switched off: Start and Update are skipped while disabled.</summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        internal override bool IsEnabled
        {
            get { return _enabled; }
        }
    }

    /// <summary>
    /// Base of the game's scripts. It declares no message methods; the engine finds Awake, Start,
    /// Update, LateUpdate, OnDestroy, OnApplicationPause and OnApplicationQuit by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the handle is never null.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineScheduler.Start(this, routine);
        }

        /// <summary>Stops a coroutine this behaviour started (no-op when it already ended).</summary>
        public void StopCoroutine(Coroutine routine)
        {
            CoroutineScheduler.Stop(this, routine);
        }

        /// <summary>Stops the coroutine started with this very enumerator instance, if any.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineScheduler.Stop(this, routine);
        }
    }
}
