// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform, with the members the game's scripts call. The
// lifecycle, frames and scenes behind them are run by StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return _destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal bool _kept;
        string _tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t._gameObject = this;
            _components.Add(t);
            transform = t;
            Engine.OnCreated(this);
            foreach (Type c in components)
            {
                if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        public int layer { get; set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.OnActiveChanged(this, value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go._components)
            {
                if (c is T && !c._destroyed) list.Add((T)(object)c);
            }
            foreach (Transform child in go.transform._children)
            {
                CollectInChildren(child.gameObject, list);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && (go.name == name || Engine.PathOf(go) == name)) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }

        /// <summary>
        /// Only the getter is overridden, so setting name on a component stores it on the component
        /// and leaves the game object's name unchanged; in Unity it renames the game object.
        /// </summary>
        public override string name { get { return _gameObject.name; } }
        public string tag { get { return _gameObject.tag; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            // Only the flag changes here; Unity also calls OnEnable or OnDisable on the script
            // when the flag is toggled on an active object.
            set { _enabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localScale = new Vector3(1, 1, 1);
        internal Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }

        /// <summary>
        /// World position is the parent's world position plus the local one; no rotation or scale.
        /// </summary>
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            // The value is stored as the local rotation even under a parent, while Unity's setter
            // takes a world rotation and converts it into the parent's space.
            set { _localRotation = value; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            Engine.Reparent(this, p);
            if (worldPositionStays) position = world;
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children)
                {
                    if (!c._destroyed && c.name == part) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        internal Vector2 _sizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        /// <summary>
        /// The rect is centred as if the pivot were the middle and sizeDelta the full size; Unity
        /// places the rect by the pivot and sizes it from the anchors as well.
        /// </summary>
        public Rect rect { get { return new Rect(-_sizeDelta.x / 2, -_sizeDelta.y / 2, _sizeDelta.x, _sizeDelta.y); } }
    }
}
