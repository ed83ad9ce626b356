// Stand-in for Unity's player loop (not a Unity API): the host's one door to run frames, feed input, load scenes and make prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new();
        static readonly List<Component> loop = new();
        static readonly List<Coroutine> routines = new();
        static readonly List<(Object obj, float due)> doomed = new();
        static readonly Dictionary<string, Action> scenes = new();
        static readonly List<(string name, AsyncOperation op)> sceneLoads = new();

        public static bool QuitRequested { get; internal set; }

        // A template root: never active itself, so nothing under it wakes; Instantiate of it gives live copies.
        public static GameObject NewPrefab(string name) => new GameObject(name) { template = true };

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        public static void FeedKeyDown(KeyCode key) => Input.Feed(key);
        public static void FeedMouseDown(Vector3 screenPos) => Input.Feed(screenPos, true);
        public static void FeedMouseUp(Vector3 screenPos) => Input.Feed(screenPos, false);

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            loop.RemoveAll(c => { c.inLoop = c.running && !c.destroyed; return !c.inLoop; });
            var snapshot = loop.ToArray();
            foreach (var c in snapshot)
                if (c.running && !c.started) { c.started = true; Call(c, Hooks.Of(c).Start); }
            foreach (var c in snapshot)
                if (c.running && c.started) Call(c, Hooks.Of(c).Update);
            RunInvokes();
            RunCoroutines(false);
            foreach (var c in snapshot)
                if (c.running && c.started) Call(c, Hooks.Of(c).LateUpdate);
            RunCoroutines(true);
            foreach (var d in doomed.Where(d => d.due <= Time.time).ToArray())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
            LoadPendingScene();
            Input.EndFrame();
        }

        public static void SendApplicationFocus(bool focus) => Broadcast(h => h.OnApplicationFocus, focus);
        public static void SendApplicationPause(bool pause) => Broadcast(h => h.OnApplicationPause, pause);

        public static void Quit()
        {
            Broadcast(h => h.OnApplicationQuit);
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(go);
        }

        static void Broadcast(Func<Hooks, MethodInfo> hook, params object[] args)
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.components.ToArray())
                    if (c.running) Call(c, hook(Hooks.Of(c)), args);
        }

        // Lifecycle

        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, Hooks.Of(c).Awake);
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c.running || !c.IsEnabled) return;
            c.running = true;
            Call(c, Hooks.Of(c).OnEnable);
            if (!c.inLoop && Hooks.Of(c).InLoop) { c.inLoop = true; loop.Add(c); }
        }

        internal static void Sleep(Component c)
        {
            if (!c.running) return;
            c.running = false;
            Call(c, Hooks.Of(c).OnDisable);
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (go.activeInHierarchy) Wake(c);
            foreach (var child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Sleep(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.transform.parentT?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                    go.transform.parentT = null;
                    break;
                case Transform:
                    Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Sleep(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                    if (c.awoken) Call(c, Hooks.Of(c).OnDestroy);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c.awoken && !c.destroyed) Call(c, Hooks.Of(c).OnDestroy);
                c.destroyed = true;
            }
            objects.Remove(go);
            go.destroyed = true;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Scenes: LoadSceneAsync switches at the end of the frame , once its activation is allowed.

        internal static AsyncOperation QueueScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            sceneLoads.Add((name, op));
            return op;
        }

        static void LoadPendingScene()
        {
            if (sceneLoads.Count == 0) return;
            var (name, op) = sceneLoads[0];
            if (!op.allowSceneActivation) return;
            sceneLoads.RemoveAt(0);
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.template && !o.keepOnLoad).ToArray()) DestroyNow(go);
            scenes[name]();
            op.isDone = true;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in routines)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            routines.RemoveAll(co => co.done);
            foreach (var co in routines.ToArray())
                if (!co.done && co.Ready(endOfFrame)) Step(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.Uncaught(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.Wait(top.Current);
                return;
            }
        }

        // Invoke: the method by name once its time (scaled) has come.

        static void RunInvokes()
        {
            invokes.RemoveAll(i => !i.owner);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToArray())
                if (invokes.Remove(inv) && inv.owner) CallByName(inv.owner, inv.method);
        }

        // Message methods are found by name, whatever their visibility, as Unity does.

        static readonly Dictionary<(Type, string), MethodInfo> byName = new();

        static void CallByName(Component c, string name)
        {
            var key = (c.GetType(), name);
            if (!byName.TryGetValue(key, out var m)) byName[key] = m = Hooks.Find(c.GetType(), name);
            if (m == null) Debug.LogError($"Trying to Invoke method: {c.GetType().Name}.{name} couldn't be called.");
            else Call(c, m);
        }

        // A message's exception is logged and the frame goes on, as in Unity; an IEnumerator Start runs as a coroutine.
        static void Call(Component c, MethodInfo m, params object[] args)
        {
            if (m == null) return;
            object result;
            try { result = m.Invoke(c, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.Uncaught(e.InnerException); return; }
            if (result is IEnumerator routine && c is MonoBehaviour mb && m.Name == "Start") mb.StartCoroutine(routine);
        }

        sealed class Hooks
        {
            static readonly Dictionary<Type, Hooks> cache = new();
            /// <summary>
            /// Only these messages are ever called, so FixedUpdate, OnGUI and the collision,
            /// trigger and mouse messages never run here, unlike Unity, which calls FixedUpdate on
            /// its fixed timestep and sends the others when those events occur.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus, OnApplicationPause, OnApplicationQuit;
            public bool InLoop => Start != null || Update != null || LateUpdate != null;

            public static Hooks Of(Component c)
            {
                var t = c.GetType();
                if (cache.TryGetValue(t, out var h)) return h;
                return cache[t] = new Hooks
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                    LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                    OnApplicationFocus = Find(t, "OnApplicationFocus", typeof(bool)), OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)),
                    OnApplicationQuit = Find(t, "OnApplicationQuit"),
                };
            }

            public static MethodInfo Find(Type t, string name, params Type[] args)
            {
                for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                    if (m != null) return m;
                }
                return null;
            }
        }
    }
}
