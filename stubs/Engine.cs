// The host-facing part of the engine stand-in: runs what the engine would (object lifecycle by
// reflection, frames and time, coroutines, Instantiate, Destroy, scenes from registered builders,
// contact messages) and prints each output service's line. Used by host/ and tests/ only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<Behaviour> _awake = new List<Behaviour>();
        static readonly HashSet<Component> _awoken = new HashSet<Component>();
        static readonly HashSet<Behaviour> _started = new HashSet<Behaviour>();
        static readonly List<Behaviour> _pendingStart = new List<Behaviour>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<string> _loads = new List<string>();
        static readonly List<AsyncOperation> _asyncLoads = new List<AsyncOperation>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static int _holdWake;
        static int _frame;

        public static readonly List<string> Output = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static bool Echo = true;

        internal static double TimeNow;

        /// <summary>
        /// Puts the stand-in back to its starting state: no objects, time zero, scale one.
        /// </summary>
        public static void Reset()
        {
            _roots.Clear();
            _awake.Clear();
            _awoken.Clear();
            _started.Clear();
            _pendingStart.Clear();
            _toDestroy.Clear();
            _routines.Clear();
            _scenes.Clear();
            _loads.Clear();
            _asyncLoads.Clear();
            _holdWake = 0;
            _frame = 0;
            Output.Clear();
            Errors.Clear();
            TimeNow = 0;
            Time.Reset();
            // Unity seeds Random differently on each run, but every Reset here restarts it from
            // one fixed seed. A run therefore repeats the same random sequence.
            UnityEngine.Random.seed = 12345;
            AudioListener.volume = 1;
            Physics2D.ResetIgnored();
            SmartLocalization.LanguageManager.ResetInstance();
        }

        public static void Print(string line)
        {
            Output.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        internal static void Error(string line)
        {
            Errors.Add(line);
            Print("error: " + line);
        }

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        public static void SetPersistentDataPath(string path) { Application._persistentDataPath = path; }

        /// <summary>
        /// Loads a scene at once, as the engine does for the first scene.
        /// </summary>
        public static void LoadScene(string name)
        {
            // The scene is unloaded before Build checks the name, so an unregistered name leaves
            // only the kept objects and a printed line. Unity refuses to load an unknown scene,
            // logs an error and keeps the current one.
            UnloadScene();
            Build(name);
        }

        internal static void RequestLoad(string name, bool additive)
        {
            _loads.Add((additive ? "+" : "") + name);
        }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op._scene = name;
            // A queued async load is built, then marked done, in the second ProcessLoads after the
            // request, because the first one only counts _framesLeft down from 1 to 0. A load
            // requested during a Step is built at the end of the next Step. In Unity, the timing
            // depends on the loading work.
            op._framesLeft = 1;
            _asyncLoads.Add(op);
            return op;
        }

        static void UnloadScene()
        {
            foreach (GameObject go in _roots.ToArray())
            {
                if (!go._kept) Destroy(go);
            }
            ProcessDestroys();
        }

        static void Build(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Print("scene: " + name + " is not registered");
                return;
            }
            _holdWake++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Error("building " + name + ": " + e);
            }
            finally
            {
                _holdWake--;
            }
            Print("scene: " + name + " loaded");
            foreach (GameObject go in _roots.ToArray()) WakeTree(go);
        }

        /// <summary>
        /// Takes an object built by a scene builder out of the scene: it is never woken, updated or
        /// found, and Instantiate puts live copies of it into the scene.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            if (go.transform._parent != null) Reparent(go.transform, null);
            _roots.Remove(go);
            go._prefab = true;
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            // A child passed here keeps its whole root tree across loads. Unity applies
            // DontDestroyOnLoad only to root objects and warns when given a child.
            if (go != null) Root(go)._kept = true;
        }

        // ---------------------------------------------------------------- objects

        static GameObject Root(GameObject go)
        {
            Transform t = go.transform;
            while (t._parent != null) t = t._parent;
            return t.gameObject;
        }

        internal static bool InScene(GameObject go)
        {
            return !go._destroyed && !Root(go)._prefab;
        }

        /// <summary>
        /// Every live scene object, depth first from the roots in creation order.
        /// </summary>
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in _roots.ToArray())
            {
                if (!root._destroyed) Collect(root.transform, list);
            }
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t._children)
            {
                if (!c._destroyed) Collect(c, list);
            }
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform._parent; t != null; t = t._parent) path = t.name + "/" + path;
            return path;
        }

        /// <summary>
        /// Finds a scene object by its path from a root, active or not.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in _roots.ToArray())
            {
                if (root._destroyed || root.name != parts[0]) continue;
                if (parts.Length == 1) return root;
                Transform t = root.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        internal static void OnCreated(GameObject go)
        {
            _roots.Add(go);
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            if (t._parent != null) t._parent._children.Remove(t);
            else _roots.Remove(t.gameObject);
            t._parent = parent;
            if (parent != null) parent._children.Add(t);
            else if (!t._destroyed) _roots.Add(t.gameObject);
            if (_holdWake == 0) WakeTree(t.gameObject);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (_holdWake == 0 && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                if (_holdWake == 0) WakeTree(go);
            }
            else
            {
                foreach (Routine r in _routines)
                {
                    if (!r.Done && IsUnder(r.Owner.gameObject, go)) r.Done = true;
                }
            }
        }

        static bool IsUnder(GameObject go, GameObject ancestor)
        {
            for (Transform t = go.transform; t != null; t = t._parent)
            {
                if (t.gameObject == ancestor) return true;
            }
            return false;
        }

        static void WakeTree(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy || !InScene(go)) return;
            foreach (Component c in go._components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (Transform child in go.transform._children.ToArray()) WakeTree(child.gameObject);
        }

        static void Wake(Component c)
        {
            if (c._destroyed || !_awoken.Add(c)) return;
            Behaviour b = c as Behaviour;
            if (b == null) return;
            _awake.Add(b);
            _pendingStart.Add(b);
            Call(b, "Awake");
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null || _toDestroy.Contains(obj)) return;
            _toDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (_toDestroy.Count > 0)
            {
                Object[] batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (obj._destroyed) continue;
                    GameObject go = obj as GameObject;
                    if (go != null)
                    {
                        CallOnDestroy(go);
                        MarkDestroyed(go);
                        if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                        _roots.Remove(go);
                    }
                    else
                    {
                        Component c = (Component)obj;
                        if (c is Behaviour && _awoken.Contains(c)) Call((Behaviour)c, "OnDestroy");
                        c._destroyed = true;
                        c.gameObject._components.Remove(c);
                    }
                }
            }
            _awake.RemoveAll(b => b._destroyed);
            _pendingStart.RemoveAll(b => b._destroyed);
            _routines.RemoveAll(r => r.Done || r.Owner._destroyed);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is Behaviour && _awoken.Contains(c)) Call((Behaviour)c, "OnDestroy");
            }
            foreach (Transform child in go.transform._children.ToArray()) CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components) c._destroyed = true;
            foreach (Transform child in go.transform._children) MarkDestroyed(child.gameObject);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original)
        {
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null) srcRoot = ((Component)original).gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            _holdWake++;
            GameObject clone;
            try
            {
                clone = CloneTree(srcRoot, null, map);
                clone.name = srcRoot.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            finally
            {
                _holdWake--;
            }
            WakeTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            Type[] types = src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            GameObject go = new GameObject(src.name, types);
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) Reparent(go.transform, parent);
            Transform st = src.transform;
            go.transform._localPosition = st._localPosition;
            go.transform._localRotation = st._localRotation;
            go.transform._localScale = st._localScale;
            if (st is RectTransform) ((RectTransform)go.transform)._sizeDelta = ((RectTransform)st)._sizeDelta;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in st._children)
            {
                if (!child._destroyed) CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        /// <summary>
        /// Copies what the engine serializes: public and [SerializeField] fields, lists and arrays
        /// copied, references inside the cloned hierarchy pointed at the clones.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) continue;
                    // Every public or [SerializeField] field that passes the checks above is set
                    // here, so an instance of a plain class, such as a [Serializable] class in a
                    // field or in a list, is shared by the original and the clone. Unity gives the
                    // clone its own copy. Fields of other types Unity does not serialize, such as
                    // a HashSet, are copied by reference here, where Unity leaves them at their
                    // defaults.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---------------------------------------------------------------- reflection calls

        /// <summary>
        /// The most derived method of that name on the object's type, any access.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
                }
                if (found != null) break;
            }
            _methods[key] = found;
            return found;
        }

        static void Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Error(b.GetType().Name + "." + name + " on " + PathOf(b.gameObject) + ": " + e.InnerException);
            }
        }

        /// <summary>
        /// What SendMessage does: calls the method on every script of the object that has it.
        /// </summary>
        public static bool Send(GameObject go, string method, object arg)
        {
            bool received = false;
            object[] args = arg == null ? new object[0] : new[] { arg };
            foreach (Component c in go._components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || !_awoken.Contains(b) || b._destroyed) continue;
                MethodInfo m = FindMethod(b.GetType(), method, args.Length);
                if (m == null) continue;
                received = true;
                try
                {
                    m.Invoke(b, args);
                }
                catch (TargetInvocationException e)
                {
                    Error(b.GetType().Name + "." + method + " on " + PathOf(go) + ": " + e.InnerException);
                }
            }
            return received;
        }

        // ---------------------------------------------------------------- contacts

        /// <summary>
        /// What the physics engine reports when two colliders meet (enter) or separate: trigger or
        /// collision messages to each collider's object and to its body's object. The normal is
        /// the first collider's; the second gets it reversed.
        /// </summary>
        public static string Contact(Collider2D a, Collider2D b, Vector2 normal, bool enter)
        {
            if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                return "no contact: a collider is off";
            if (Physics2D.IsIgnored(a, b)) return "no contact: the pair is ignored";
            if (a.isTrigger || b.isTrigger)
            {
                string message = enter ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                Deliver(a, message, b);
                Deliver(b, message, a);
                return enter ? "trigger enter" : "trigger exit";
            }
            else
            {
                string message = enter ? "OnCollisionEnter2D" : "OnCollisionExit2D";
                Deliver(a, message, new Collision2D(b, a, normal));
                Deliver(b, message, new Collision2D(a, b, -normal));
                return enter ? "collision enter" : "collision exit";
            }
        }

        static void Deliver(Collider2D receiver, string message, object arg)
        {
            GameObject own = receiver.gameObject;
            Send(own, message, arg);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != own && !body._destroyed) Send(body.gameObject, message, arg);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine();
            r.Owner = owner;
            r.Root = routine;
            _routines.Add(r);
            StepRoutine(r);
            return new Coroutine();
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Routine r in _routines)
            {
                if (r.Owner == owner && r.Root == routine) r.Done = true;
            }
        }

        static void StepRoutine(Routine r)
        {
            bool moved;
            try
            {
                moved = r.Root.MoveNext();
            }
            catch (Exception e)
            {
                Error("coroutine of " + r.Owner.GetType().Name + " on " + PathOf(r.Owner.gameObject) + ": " + e);
                r.Done = true;
                return;
            }
            if (!moved)
            {
                r.Done = true;
                return;
            }
            // Only WaitForSeconds, WaitForEndOfFrame and AsyncOperation are recognized. Any other
            // yielded value, including a Coroutine, resumes the routine on the next frame, whereas
            // Unity waits for a yielded Coroutine to finish.
            object y = r.Root.Current;
            r.Frame = _frame;
            r.ResumeAt = -1;
            r.Wait = null;
            r.EndOfFrame = false;
            if (y is WaitForSeconds) r.ResumeAt = TimeNow + ((WaitForSeconds)y)._seconds;
            else if (y is WaitForEndOfFrame) r.EndOfFrame = true;
            else if (y is AsyncOperation) r.Wait = y;
        }

        static bool Ready(Routine r)
        {
            if (r.Frame >= _frame) return false;
            if (r.ResumeAt >= 0) return TimeNow >= r.ResumeAt - 1e-6;
            if (r.Wait is AsyncOperation) return ((AsyncOperation)r.Wait).isDone;
            return true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in _routines.ToArray())
            {
                if (r.Done) continue;
                if (r.Owner._destroyed || !r.Owner.gameObject.activeInHierarchy) { r.Done = true; continue; }
                if (endOfFrame ? r.EndOfFrame : (!r.EndOfFrame && Ready(r))) StepRoutine(r);
            }
            _routines.RemoveAll(r => r.Done);
        }

        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Root;
            public bool Done;
            public int Frame;
            public double ResumeAt = -1;
            public object Wait;
            public bool EndOfFrame;
        }

        // ---------------------------------------------------------------- frames

        /// <summary>
        /// Runs one frame of the given length.
        /// </summary>
        public static void Step(float dt)
        {
            _frame++;
            Time._unscaledDeltaTime = dt;
            Time._deltaTime = dt * Time.timeScale;
            TimeNow += Time._deltaTime;
            Time._realtimeSinceStartup += dt;

            RunStarts();
            // FixedUpdate runs exactly once per frame whenever timeScale is above zero, whatever
            // dt is. Unity runs it once per elapsed fixed timestep, so a frame there can have none
            // or several.
            if (Time.timeScale > 0) Phase("FixedUpdate");
            Phase("Update");
            RunRoutines(false);
            Phase("LateUpdate");
            RunRoutines(true);
            ProcessDestroys();
            ProcessLoads();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in _pendingStart.ToArray())
                {
                    if (b._destroyed) { _pendingStart.Remove(b); continue; }
                    if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
                    _pendingStart.Remove(b);
                    _started.Add(b);
                    Call(b, "Start");
                    any = true;
                }
            }
        }

        static void Phase(string name)
        {
            foreach (Behaviour b in _awake.ToArray())
            {
                if (b._destroyed || !b.enabled || !_started.Contains(b) || !b.gameObject.activeInHierarchy) continue;
                Call(b, name);
            }
        }

        static void ProcessLoads()
        {
            foreach (AsyncOperation op in _asyncLoads.ToArray())
            {
                if (op._framesLeft-- > 0) continue;
                _asyncLoads.Remove(op);
                Build(op._scene);
                op._isDone = true;
            }
            while (_loads.Count > 0)
            {
                string name = _loads[0];
                _loads.RemoveAt(0);
                if (name.StartsWith("+")) Build(name.Substring(1));
                else LoadScene(name);
            }
        }
    }
}
