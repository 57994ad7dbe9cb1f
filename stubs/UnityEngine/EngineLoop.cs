// Stand-in for the Unity engine: the player loop that the host and the tests drive (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> _cache = new Dictionary<Type, Messages>();

        internal MethodInfo Awake;
        internal MethodInfo OnEnable;
        internal MethodInfo Start;
        internal MethodInfo Update;
        internal MethodInfo LateUpdate;
        internal MethodInfo FixedUpdate;
        internal MethodInfo OnDisable;
        internal MethodInfo OnDestroy;
        internal MethodInfo OnApplicationPause;
        internal MethodInfo OnApplicationQuit;

        internal static Messages Of(Type type)
        {
            if (!_cache.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                    OnApplicationQuit = Find(type, "OnApplicationQuit")
                };
                _cache[type] = m;
            }
            return m;
        }

        /// <summary>The most derived instance method of that name and parameters, of any visibility.</summary>
        internal static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, parameters, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Unity's messages (Awake, Start, Update...) are found by name and called by reflection; exceptions they throw
    /// are logged, as Unity does, and the loop goes on.
    /// </summary>
    public static class EngineLoop
    {
        private sealed class Invocation
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Due;
        }

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Invocation> _invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<string> _openedUrls = new List<string>();
        private static bool _inFrame;
        private static bool _endOfFrame;
        private static float _fixedTime;

        /// <summary>The addresses that Application.OpenURL was asked to open, in order.</summary>
        public static IReadOnlyList<string> OpenedUrls => _openedUrls;

        /// <summary>
        /// Runs one frame: time advances by deltaTime (scaled by Time.timeScale), scene loads asked for earlier
        /// complete, then FixedUpdate, the triggers' messages (see Physics), Start, Update, Invoke calls, coroutines,
        /// LateUpdate, end-of-frame coroutines and the destroys that are due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            _inFrame = true;
            try
            {
                Time.frameCount++;
                Time.realtimeSinceStartup += deltaTime;
                float scaled = deltaTime * Time.timeScale;
                Time.time += scaled;
                SceneManager.CompleteLoads();

                _fixedTime += scaled;
                // No cap on the steps one frame can run here, unlike Unity, which limits the time
                // a frame adds through Time.maximumDeltaTime; a frame of 1 second with
                // fixedDeltaTime 0.02 runs 50 FixedUpdate calls.
                while (Time.fixedDeltaTime > 0f && _fixedTime >= Time.fixedDeltaTime)
                {
                    _fixedTime -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    // Only behaviours whose Start has already run get FixedUpdate, and Start runs
                    // below, so a behaviour gets its first FixedUpdate a frame after its Start; in
                    // Unity, Start comes before a new script's first FixedUpdate in the same
                    // frame.
                    SendToStarted(m => m.FixedUpdate);
                }
                Physics.UpdateTriggers();
                Time.deltaTime = scaled;

                int count = _behaviours.Count;
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour mb = _behaviours[i];
                    if (mb._on && !mb._started && !mb._dying)
                    {
                        mb._started = true;
                        if (Call(mb, mb._messages.Start) is IEnumerator routine && mb)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
                SendToStarted(m => m.Update);
                RunInvokes();
                RunCoroutines(false);
                SendToStarted(m => m.LateUpdate);
                _endOfFrame = true;
                RunCoroutines(true);
                RunDestroys();
            }
            finally
            {
                _inFrame = false;
                _endOfFrame = false;
                Input.EndFrame();
                _objects.RemoveAll(go => go._destroyed);
                _behaviours.RemoveAll(mb => mb._destroyed);
                _scriptables.RemoveAll(so => so._destroyed);
                _coroutines.RemoveAll(c => c._done);
            }
        }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>OnApplicationPause(paused) to every behaviour on an active object.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb && !mb._dying && mb._gameObject.activeInHierarchy)
                {
                    Call(mb, mb._messages.OnApplicationPause, paused);
                }
            }
        }

        /// <summary>
        /// As the app is closed: OnApplicationPause(true), then OnApplicationQuit to every behaviour on an active object,
        /// then every object is destroyed.
        /// </summary>
        public static void Quit()
        {
            SendApplicationPause(true);
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb && !mb._dying && mb._gameObject.activeInHierarchy)
                {
                    Call(mb, mb._messages.OnApplicationQuit);
                }
            }
            DestroyAll();
        }

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy are sent), stops all coroutines, and resets time, scenes,
        /// input, the Resources cache and the PlayerPrefs cache, so that a test starts clean.
        /// </summary>
        public static void Reset()
        {
            DestroyAll();
            foreach (ScriptableObject so in _scriptables.ToArray())
            {
                DestroyNow(so);
            }
            _objects.Clear();
            _behaviours.Clear();
            _scriptables.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _openedUrls.Clear();
            _fixedTime = 0f;
            Time.Reset();
            SceneManager.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
        }

        private static void DestroyAll()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if ((object)go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in _objects.ToArray())
            {
                DestroyNow(go);
            }
        }

        internal static void OpenUrl(string url)
        {
            _openedUrls.Add(url);
        }

        internal static object Construct(Type type)
        {
            try
            {
                return FillSerializedCollections(Activator.CreateInstance(type, true));
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>
        /// Unity's serializer never leaves a serialized list, array or [Serializable] class of the game's types null
        /// (nested classes up to its depth limit).
        /// </summary>
        private static object FillSerializedCollections(object instance, int depth = 0)
        {
            for (Type t = instance.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsInitOnly || f.IsNotSerialized || f.GetValue(instance) != null)
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    if (type.IsArray)
                    {
                        f.SetValue(instance, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(instance, Activator.CreateInstance(type));
                    }
                    else if (depth < 7 && type.IsClass && !type.IsAbstract && !type.IsGenericType
                        && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
                        && !(type.Namespace ?? "").StartsWith("System") && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(instance, FillSerializedCollections(Activator.CreateInstance(type), depth + 1));
                    }
                }
            }
            return instance;
        }

        #region Objects

        internal static void AddObject(GameObject go)
        {
            go._inScene = true;
            go._scene = SceneManager.GetActiveScene().name;
            _objects.Add(go);
        }

        internal static void AddComponent(Component component)
        {
            if (component is MonoBehaviour mb && component._gameObject._inScene)
            {
                mb._messages = Messages.Of(mb.GetType());
                _behaviours.Add(mb);
                Refresh(mb);
            }
        }

        /// <summary>Puts a built hierarchy (a clone) into the active scene, then wakes it.</summary>
        internal static void Spawn(GameObject root)
        {
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in tree)
            {
                AddObject(go);
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb._messages = Messages.Of(mb.GetType());
                        _behaviours.Add(mb);
                        behaviours.Add(mb);
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                Refresh(mb);
            }
        }

        internal static void AddScriptable(ScriptableObject so)
        {
            _scriptables.Add(so);
            Messages m = Messages.Of(so.GetType());
            Call(so, m.Awake);
            Call(so, m.OnEnable);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go._transform._children)
            {
                CollectTree(child._gameObject, tree);
            }
        }

        /// <summary>Awake the first time the object is active, then OnEnable/OnDisable as active and enabled change.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb._gameObject;
            if (mb._dying || mb._destroyed || (object)go == null || !go._inScene || go._dying)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !mb._awoken)
            {
                mb._awoken = true;
                Call(mb, mb._messages.Awake);
                if (mb._dying || mb._destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            bool on = active && mb._enabled;
            if (on != mb._on)
            {
                mb._on = on;
                Call(mb, on ? mb._messages.OnEnable : mb._messages.OnDisable);
            }
        }

        /// <summary>After the object's active state or parent changed; an object made inactive loses its coroutines.</summary>
        internal static void RefreshTree(GameObject root)
        {
            if (!root._inScene)
            {
                return;
            }
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Refresh(mb);
                        if (!go.activeInHierarchy)
                        {
                            StopCoroutines(mb, null, null);
                        }
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj)
            {
                _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void RunDestroys()
        {
            while (true)
            {
                // Loops until nothing is due, because an OnDestroy can schedule further destroys
                // that are already due, and those end in this same frame.
                List<KeyValuePair<Object, float>> due = _destroys.FindAll(d => d.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                _destroys.RemoveAll(d => d.Value <= Time.time);
                foreach (KeyValuePair<Object, float> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj || obj._dying)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                return;
            }
            obj._dying = true;
            if (obj is GameObject go)
            {
                DestroyTree(go);
                return;
            }
            if (obj is Component c)
            {
                c._gameObject._components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    Retire(mb, true);
                    Retire(mb, false);
                }
            }
            else if (obj is ScriptableObject so)
            {
                Messages m = Messages.Of(so.GetType());
                Call(so, m.OnDisable);
                Call(so, m.OnDestroy);
            }
            obj._destroyed = true;
        }

        private static void DestroyTree(GameObject root)
        {
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in tree)
            {
                go._dying = true;
                foreach (Component c in go._components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb._dying = true;
                        behaviours.Add(mb);
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                Retire(mb, true);
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                Retire(mb, false);
            }
            Transform parent = root._transform._parent;
            if ((object)parent != null)
            {
                parent._children.Remove(root._transform);
            }
            foreach (GameObject go in tree)
            {
                go._destroyed = true;
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                }
            }
        }

        /// <summary>OnDisable (disabling) or OnDestroy, each at most once; the behaviour's coroutines and Invoke calls end.</summary>
        private static void Retire(MonoBehaviour mb, bool disabling)
        {
            if (disabling && mb._on)
            {
                mb._on = false;
                Call(mb, mb._messages.OnDisable);
            }
            if (!disabling && mb._awoken)
            {
                mb._awoken = false;
                Call(mb, mb._messages.OnDestroy);
            }
            StopCoroutines(mb, null, null);
            _invokes.RemoveAll(x => ReferenceEquals(x.Owner, mb));
        }

        #endregion

        #region Messages

        private static void SendToStarted(Func<Messages, MethodInfo> pick)
        {
            int count = _behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = _behaviours[i];
                if (mb._on && mb._started && !mb._dying)
                {
                    MethodInfo method = pick(mb._messages);
                    if (method != null)
                    {
                        Call(mb, method);
                    }
                }
            }
        }

        internal static object Call(object target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + delay });
        }

        private static void RunInvokes()
        {
            List<Invocation> due = _invokes.FindAll(x => x.Due <= Time.time);
            _invokes.RemoveAll(x => x.Due <= Time.time);
            foreach (Invocation x in due)
            {
                if (!x.Owner)
                {
                    continue;
                }
                MethodInfo method = Messages.Find(x.Owner.GetType(), x.Method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + x.Owner.GetType().Name + "." + x.Method + " couldn't be called.");
                }
                Call(x.Owner, method);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!owner || !owner._gameObject._inScene || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>
        /// A routine yielded inside another runs as its own coroutine, as in Unity: stopping it leaves the coroutine that
        /// waits for it waiting for ever, so both end here.
        /// </summary>
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine)
        {
            foreach (Coroutine c in _coroutines)
            {
                if ((object)coroutine != null ? ReferenceEquals(c, coroutine)
                    : ReferenceEquals(c._owner, owner) && (routine == null || c._stack.Contains(routine)))
                {
                    c._done = true;
                }
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested, at once.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c._done = true;
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                c._frame = Time.frameCount;
                c._waitOn = current;
                c._wait = Coroutine.Wait.Frame;
                switch (current)
                {
                    case WaitForSeconds wait:
                        c._wait = Coroutine.Wait.Seconds;
                        c._until = Time.time + wait._seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c._wait = Coroutine.Wait.EndOfFrame;
                        if (!_inFrame || _endOfFrame)
                        {
                            c._frame++;
                        }
                        return;
                    case Coroutine other when !other._done:
                        c._wait = Coroutine.Wait.Coroutine;
                        return;
                    case AsyncOperation _:
                        c._wait = Coroutine.Wait.Operation;
                        return;
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        /// <summary>A coroutine that waits for this one goes on at once.</summary>
        private static void Finish(Coroutine c)
        {
            c._done = true;
            int count = _coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine waiter = _coroutines[i];
                if (!waiter._done && waiter._wait == Coroutine.Wait.Coroutine && ReferenceEquals(waiter._waitOn, c)
                    && waiter._owner && waiter._owner._gameObject.activeInHierarchy)
                {
                    Advance(waiter);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            int count = _coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = _coroutines[i];
                if (c._done)
                {
                    continue;
                }
                if (!c._owner || c._owner._dying || !c._owner._gameObject.activeInHierarchy)
                {
                    c._done = true;
                    continue;
                }
                if (endOfFrame ? c._wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= c._frame : Ready(c))
                {
                    Advance(c);
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case Coroutine.Wait.Frame:
                    return Time.frameCount > c._frame;
                case Coroutine.Wait.Seconds:
                    return Time.frameCount > c._frame && Time.time >= c._until;
                case Coroutine.Wait.Coroutine:
                    return ((Coroutine)c._waitOn)._done;
                case Coroutine.Wait.Operation:
                    return ((AsyncOperation)c._waitOn).isDone;
                default:
                    return false;
            }
        }

        #endregion
    }
}
