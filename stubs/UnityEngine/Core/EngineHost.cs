// Stand-in for the Unity engine: the frame loop, object registry and script lifecycle that the engine runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs the engine's frame loop and script lifecycle. Frame applies pending scene loads and
    /// sends Start. It then steps FixedUpdate until fixed time catches up, then runs Update,
    /// coroutine and await resumption, posted continuations, LateUpdate, end-of-frame waits and due
    /// destroys, in that order. Build and Instantiated hold back deserialization callbacks and
    /// Awake/OnEnable while _building is above zero, then Sync walks each live, active hierarchy to
    /// send them. Destruction stops coroutines and sends OnDisable before OnDestroy. The state is
    /// static, and Reset tears down objects and restores the start values.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameStep = 0.02f;

        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> _pendingDeserialize = new List<Component>();
        private static readonly List<(Object obj, double due)> _destroys = new List<(Object, double)>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<(int kind, int frame, double due, Action cont)> _awaits = new List<(int, int, double, Action)>();
        private static readonly FrameSyncContext _sync = new FrameSyncContext();
        internal static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();
        internal static string _activeScene = "", _pendingLoad;
        internal static int _frame, _building, _suspend;
        internal static double _time, _fixedTime;
        internal static bool _inFixed;

        public static Action BeforeUpdate;

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> DontDestroyOnLoadRoots => SceneRoots().FindAll(r => r._keep);

        public static void Reset()
        {
            for (int i = 0; i < 3 && _roots.Count > 0; i++)
            {
                foreach (var root in _roots.ToArray())
                {
                    DestroyNow(root);
                }
            }
            foreach (var root in _roots)
            {
                var all = new List<GameObject>();
                CollectTree(root, all);
                all.ForEach(g => { g._destroyed = true; g._components.ForEach(c => c._destroyed = true); });
            }
            _behaviours.ForEach(b => b._destroyed = true);
            _roots.Clear();
            _behaviours.Clear();
            _pendingDeserialize.Clear();
            _destroys.Clear();
            _scenes.Clear();
            _awaits.Clear();
            _loads.Clear();
            _sync.Clear();
            Coroutine._all.Clear();
            _activeScene = "";
            _pendingLoad = null;
            _frame = _building = _suspend = 0;
            _time = _fixedTime = 0;
            Time.timeScale = 1f;
            Input.Clear();
            PlayerPrefs._values.Clear();
            QuitRequested = false;
            BeforeUpdate = null;
        }

        public static void RegisterScene(string name, Action builder) => _scenes[name] = builder;

        public static void Build(Action build)
        {
            SynchronizationContext.SetSynchronizationContext(_sync);
            _building++;
            try
            {
                build();
            }
            finally
            {
                _building--;
            }
            if (_building > 0)
            {
                return;
            }
            var comps = _pendingDeserialize.ToArray();
            _pendingDeserialize.Clear();
            Deserialized(comps);
            foreach (var root in SceneRoots())
            {
                Sync(root);
            }
        }

        public static GameObject CreatePrefab(string name, bool rect = false)
        {
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go._prefab = true;
            return go;
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(_sync);
            _frame++;
            foreach (var op in _loads.ToArray())
            {
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    _loads.Remove(op);
                    LoadNow(op._scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
                else
                {
                    // Progress climbs by a fixed 0.3 each frame and stops at 0.9 rather than
                    // following real loading work as in Unity: starting from 0 it reads 0.3, 0.6,
                    // then 0.9, and the scene loads on the fourth frame if activation is allowed.
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                }
            }
            if (_pendingLoad != null)
            {
                string scene = _pendingLoad;
                _pendingLoad = null;
                LoadNow(scene);
            }
            _time += Time.deltaTime;
            Input.BeginFrame();
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._enabledState && !mb._started)
                {
                    mb._started = true;
                    CallMessage(mb, "Start");
                }
            }
            while (_fixedTime + Time.fixedDeltaTime <= _time + 1e-6)
            {
                _fixedTime += Time.fixedDeltaTime;
                _inFixed = true;
                Phase("FixedUpdate");
                _inFixed = false;
            }
            if (BeforeUpdate != null)
            {
                Guard(BeforeUpdate);
            }
            Phase("Update");
            Coroutine.Resume(false);
            ResumeAwaits(false);
            _sync.Drain();
            Animator.UpdateStates();
            Phase("LateUpdate");
            // Physics2D.Step is called once per frame after LateUpdate, whereas Unity by default
            // simulates 2D physics in each fixed step.
            Physics2D.Step();
            Coroutine.Resume(true);
            ResumeAwaits(true);
            foreach (var d in _destroys.ToArray())
            {
                if (d.due <= _time + 1e-6)
                {
                    _destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            _behaviours.RemoveAll(b => b._destroyed);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameStep);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        private static void Phase(string message)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._enabledState && !mb._destroyed)
                {
                    if (!mb._started)
                    {
                        if (message != "Update")
                        {
                            continue;
                        }
                        mb._started = true;
                        CallMessage(mb, "Start");
                        if (!mb._enabledState)
                        {
                            continue;
                        }
                    }
                    CallMessage(mb, message);
                }
            }
        }

        private static void LoadNow(string scene)
        {
            foreach (var root in _roots.ToArray())
            {
                if (!root._prefab && !root._keep)
                {
                    DestroyNow(root);
                }
            }
            _activeScene = scene;
            if (_scenes.TryGetValue(scene, out var builder))
            {
                Build(builder);
            }
            else
            {
                Debug.LogError($"Scene '{scene}' couldn't be loaded because it has not been added to the build settings.");
            }
        }

        // Objects and hierarchy.

        internal static void AddRoot(GameObject go, GameObject formerRoot)
        {
            go._prefab = formerRoot != null && formerRoot._prefab;
            go._keep = formerRoot != null && formerRoot._keep;
            _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) => _roots.Remove(go);

        internal static bool IsLive(GameObject go) => !go._destroyed && !go.transform.root.gameObject._prefab;

        internal static List<GameObject> SceneRoots() => _roots.FindAll(r => !r._prefab && !r._destroyed);

        internal static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            var roots = SceneRoots();
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push(roots[i]);
            }
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (go._destroyed || (!includeInactive && !go._activeSelf))
                {
                    continue;
                }
                yield return go;
                foreach (var c in go._components.ToArray())
                {
                    yield return c;
                }
                for (int i = go.transform._children.Count - 1; i >= 0; i--)
                {
                    stack.Push(go.transform._children[i]._gameObject);
                }
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go._keep = true;
        }

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle = true)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(go.transform) ? go.transform : null;
            }
            foreach (RequireComponent req in lifecycle ? type.GetCustomAttributes(typeof(RequireComponent), true) : Array.Empty<object>())
            {
                // Only the first type a RequireComponent names is added here; Unity also adds the
                // second and third types the attribute can carry.
                if (req.m_Type0 != null && !go._components.Exists(req.m_Type0.IsInstanceOfType))
                {
                    AddComponent(go, req.m_Type0, lifecycle);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
            }
            if (!lifecycle)
            {
                return c;
            }
            if (_building > 0)
            {
                _pendingDeserialize.Add(c);
            }
            else if (c is MonoBehaviour && _suspend == 0 && IsLive(go) && go.activeInHierarchy)
            {
                Sync(go);
            }
            return c;
        }

        internal static void Instantiated(List<Component> comps, GameObject clone)
        {
            if (_building > 0)
            {
                _pendingDeserialize.AddRange(comps);
                return;
            }
            Deserialized(comps);
            Sync(clone);
        }

        internal static void Deserialized(IEnumerable<Component> comps)
        {
            foreach (var c in comps)
            {
                if (c)
                {
                    Cloner.FillNulls(c);
                }
                if (c is ISerializationCallbackReceiver r && c)
                {
                    Guard(r.OnAfterDeserialize);
                }
            }
        }

        // Lifecycle.

        internal static void Sync(GameObject go)
        {
            if (_building > 0 || _suspend > 0 || !IsLive(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed)
                {
                    continue;
                }
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!mb._awoken)
                {
                    mb._awoken = true;
                    CallMessage(mb, "Awake");
                }
                if (go.activeInHierarchy && mb._enabled && !mb._enabledState && !mb._destroyed)
                {
                    mb._enabledState = true;
                    CallMessage(mb, "OnEnable");
                }
            }
            foreach (var child in go.transform._children.ToArray())
            {
                Sync(child._gameObject);
            }
        }

        // Stops a behaviour's coroutines and sends OnDisable if it was enabled.
        private static void Stop(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb._enabledState)
            {
                mb._enabledState = false;
                CallMessage(mb, "OnDisable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Stop(mb);
                }
            }
            foreach (var child in go.transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    Deactivate(child._gameObject);
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go._activeSelf != value)
            {
                bool was = go.activeInHierarchy;
                go._activeSelf = value;
                HierarchyChanged(go, was);
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                Sync(go);
            }
            else if (wasActive && !now)
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb._destroyed || !mb._awoken)
            {
                return;
            }
            if (mb._enabled && !mb._enabledState && _building == 0 && _suspend == 0 && mb.gameObject.activeInHierarchy)
            {
                mb._enabledState = true;
                CallMessage(mb, "OnEnable");
            }
            else if (!mb._enabled && mb._enabledState)
            {
                mb._enabledState = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var found))
            {
                return found;
            }
            MethodInfo m = null;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethodDefinition)
                    {
                        m = candidate;
                        break;
                    }
                }
            }
            return _messages[(type, name)] = m;
        }

        internal static void CallMessage(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result = null;
            Guard(() => result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
            // Any message that returns an IEnumerator is started as a coroutine here, Update
            // included; in Unity only some messages, such as Start, can be coroutines.
            if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex);
            }
        }

        // Destruction.

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!(obj is null) && !obj._destroyed)
            {
                _destroys.Add((obj, _time + delay));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                CollectTree(go, all);
                foreach (var g in all)
                {
                    foreach (var c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Stop(mb);
                        }
                    }
                }
                foreach (var g in all)
                {
                    foreach (var c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken)
                        {
                            CallMessage(mb, "OnDestroy");
                        }
                    }
                }
                var parent = go.transform._parent;
                if (parent != null)
                {
                    parent._children.Remove(go.transform);
                }
                else
                {
                    _roots.Remove(go);
                }
                foreach (var g in all)
                {
                    g._destroyed = true;
                    g._components.ForEach(c => c._destroyed = true);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    Stop(mb);
                    if (mb._awoken)
                    {
                        CallMessage(mb, "OnDestroy");
                    }
                }
                comp._gameObject._components.Remove(comp);
                comp._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform._children)
            {
                CollectTree(child._gameObject, all);
            }
        }

        // Await bridge and the frame loop's synchronization context.

        internal static void Await(int kind, float seconds, Action continuation) =>
            _awaits.Add((kind, _frame, _time + seconds, continuation));

        private static void ResumeAwaits(bool endOfFrame)
        {
            foreach (var a in _awaits.ToArray())
            {
                bool ready = endOfFrame ? a.kind == 2 : a.kind == 0 ? _frame > a.frame : a.kind == 1 && _frame > a.frame && _time + 1e-5 >= a.due;
                if (ready)
                {
                    _awaits.Remove(a);
                    Guard(a.cont);
                }
            }
        }

        internal static void SendQuit()
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._awoken && !mb._destroyed)
                {
                    CallMessage(mb, "OnApplicationQuit");
                }
            }
        }

        // OnApplicationFocus(hasFocus) to the active behaviours, as when the player's window gains or loses the focus.
        public static void SendFocus(bool hasFocus)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._enabledState && !mb._destroyed)
                {
                    CallMessage(mb, "OnApplicationFocus", hasFocus);
                }
            }
        }

        private sealed class FrameSyncContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback d, object state)> _queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue)
                {
                    _queue.Enqueue((d, state));
                }
            }

            /// <summary>
            /// Send runs the callback at once on the calling thread; Unity's context does that only
            /// on the main thread and otherwise waits for the main thread to run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            internal void Clear()
            {
                lock (_queue)
                {
                    _queue.Clear();
                }
            }

            internal void Drain()
            {
                int count;
                lock (_queue)
                {
                    count = _queue.Count;
                }
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        item = _queue.Dequeue();
                    }
                    Guard(() => item.d(item.state));
                }
            }
        }
    }
}
