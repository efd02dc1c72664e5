// Stand-in for UnityEngine (Unity engine core): the player loop that tests and the Player drive (lifecycle messages, coroutines, a main-thread context), and Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action PreUpdate, Update, LateUpdate, PostLateUpdate, EndOfFrame;

        static readonly MainThreadContext context = new MainThreadContext();
        public static SynchronizationContext Context => context;

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; internal set; }

        internal static int suspend;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static bool inFrame, inEndOfFrame, initialized;
        static List<MethodInfo> initializers;

        public static void Frame() => RunFrame();

        // One frame in Unity's order; returns how many posted callbacks ran.
        static int RunFrame()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            inFrame = true;
            try
            {
                if (!initialized)
                {
                    initialized = true;
                    RunInitializers();
                }
                SceneManager.ApplyPendingLoad();
                Time.Advance();
                for (int i = 0; i < behaviours.Count; i++)
                {
                    var mb = behaviours[i];
                    if (!mb.started && mb.enabledState && mb.isActiveAndEnabled)
                    {
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
                Raise(PreUpdate);
                Raise(Update);
                SendToAll("Update");
                RunCoroutines();
                Raise(LateUpdate);
                SendToAll("LateUpdate");
                Raise(PostLateUpdate);
                UnityEngine.Rendering.RenderPipelineManager.RenderCameras();
                int posted = context.Pump();
                inEndOfFrame = true;
                Raise(EndOfFrame);
                RunCoroutines();
                inEndOfFrame = false;
                foreach (var pending in pendingDestroy.ToArray())
                {
                    if (pending.Value <= Time.time && pendingDestroy.Remove(pending) && pending.Key)
                        DestroyNow(pending.Key);
                }
                return posted;
            }
            finally
            {
                inFrame = inEndOfFrame = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                RunFrame();
        }

        // Runs frames until done; a frame with no posted work sleeps ~1 ms so replies on other threads can arrive.
        public static bool RunUntil(Func<bool> done, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                    return true;
                if (RunFrame() == 0)
                    Thread.Sleep(1);
            }
            return done();
        }

        public static T Await<T>(Task<T> t)
        {
            Await((Task)t);
            return t.GetAwaiter().GetResult();
        }

        public static void Await(Task t)
        {
            if (!RunUntil(() => t.IsCompleted))
                throw new TimeoutException("The task did not complete within 6000 frames.");
            t.GetAwaiter().GetResult();
        }

        // Destroys every object, ScriptableObjects too (as the end of a run does), clears queues and time; the next frame
        // runs the [RuntimeInitializeOnLoadMethod]s again.
        public static void Reset()
        {
            foreach (var root in SceneManager.AllRoots())
                DestroyNow(root.gameObjectRef);
            foreach (var so in assets.ToArray())
            {
                if (so)
                    DestroyNow(so);
            }
            assets.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            context.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            suspend = 0;
            initialized = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            SceneManager.Reset();
            AddressableAssets.Addressables.Reset();
        }

        static void Raise(Action hooks)
        {
            foreach (var a in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((Action)a)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void RunInitializers()
        {
            if (initializers == null)
            {
                var stubs = typeof(Host).Assembly;
                initializers = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                    .SelectMany(a => a.GetTypes())
                    .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
                    .OrderBy(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().Rank)
                    .ToList();
            }
            foreach (var m in initializers)
                Invoke(m, null);
        }

        // ---- messages and lifecycle ----

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // The most derived declaration of a message, public or not, below the engine base classes.
        static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (!methods.TryGetValue(key, out var found))
            {
                for (var t = type; found == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                    found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = found;
            }
            return found;
        }

        static object Invoke(MethodInfo m, object target)
        {
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // A new ScriptableObject (made or cloned): Awake and OnEnable; Reset destroys it.
        internal static void Load(ScriptableObject so)
        {
            assets.Add(so);
            Send(so, "Awake");
            Send(so, "OnEnable");
        }

        // Calls a message such as Awake or OnDestroy; an IEnumerator Start runs as a coroutine.
        internal static void Send(object target, string message)
        {
            var m = FindMethod(target.GetType(), message);
            if (m != null && Invoke(m, target) is IEnumerator routine && target is MonoBehaviour mb && mb.gameObjectRef.activeInHierarchy)
                StartCoroutine(mb, routine);
        }

        internal static void SendToBehaviours(GameObject go, string message)
        {
            if (suspend > 0 || !go.activeInHierarchy)
                return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
                    Send(mb, message);
            }
        }

        static void SendToAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled)
                    Send(mb, message);
            }
        }

        // Brings Awake/OnEnable/OnDisable in line with enabled and activeInHierarchy; deactivation stops coroutines.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (suspend > 0 || mb.isDestroyed)
                return;
            if (!mb.gameObjectRef.activeInHierarchy)
            {
                Disable(mb);
                StopAllCoroutines(mb);
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake");
                if (mb.isDestroyed || !mb.gameObjectRef.activeInHierarchy)
                    return;
            }
            if (!mb.enabledFlag)
                Disable(mb);
            else if (!mb.enabledState)
            {
                mb.enabledState = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.enabledState)
            {
                mb.enabledState = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (suspend > 0)
                return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                    Refresh(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                RefreshTree(child.gameObjectRef);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        // OnDisable for the whole hierarchy, then OnDestroy for behaviours that had awoken.
        internal static void DestroyNow(Object obj)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            var objects = obj is GameObject go ? go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObjectRef).ToList() : new List<GameObject>();
            var parts = obj is Component c ? new List<Component> { c } : objects.SelectMany(g => g.components).ToList();
            foreach (var mb in parts.OfType<MonoBehaviour>())
                Disable(mb);
            foreach (var mb in parts.OfType<MonoBehaviour>())
            {
                StopAllCoroutines(mb);
                if (mb.awoken)
                    Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            if (obj is ScriptableObject)
            {
                Send(obj, "OnDisable");
                Send(obj, "OnDestroy");
            }
            if (obj is GameObject root)
                root.transform.SiblingList.Remove(root.transform);
            else if (obj is Component part)
                part.gameObjectRef.components.Remove(part);
            obj.isDestroyed = true;
            foreach (var p in parts)
                p.isDestroyed = true;
            foreach (var g in objects)
                g.isDestroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine ?? throw new NullReferenceException("routine is null"));
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
                Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == mb && co.routine == routine)
                    Finish(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, mb))
                    Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // Runs until the coroutine yields something to wait for. Nested IEnumerators (CustomYieldInstructions
        // too) run inline; a finished coroutine resumes the ones waiting on it at once.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0)
                        continue;
                    Finish(co);
                    foreach (var parent in coroutines.ToArray())
                    {
                        if (parent.waiting == co && !parent.done)
                            Step(parent);
                    }
                    return;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done)
                    continue;
                co.waiting = y;
                co.resumeFrame = Time.frameCount + (y is WaitForEndOfFrame && inFrame && !inEndOfFrame ? 0 : 1);
                if (y is WaitForSeconds w)
                    co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || Time.frameCount < co.resumeFrame)
                    continue;
                var y = co.waiting;
                bool ready = y is WaitForEndOfFrame ? inEndOfFrame
                    : !inEndOfFrame && (y is WaitForSeconds ? Time.time >= co.resumeTime
                        : y is Coroutine other ? other.done
                        : !(y is AsyncOperation op) || op.isDone);
                if (ready)
                    Step(co);
            }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            public override SynchronizationContext CreateCopy() => this;

            // Runs posted callbacks, and those they post, for at most 100 rounds.
            internal int Pump()
            {
                int ran = 0;
                for (int round = 0; round < 100 && !queue.IsEmpty; round++)
                {
                    int n = queue.Count;
                    for (int i = 0; i < n && queue.TryDequeue(out var item); i++, ran++)
                    {
                        try
                        {
                            item.Key(item.Value);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                return ran;
            }

            internal void Clear() => queue.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s in this stub, so time and frameCount move in fixed
        /// steps, unlike Unity, where the delta is the measured time of the last frame.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60f;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = unscaledTime = levelLoadTime = 0f;
            timeScale = 1f;
        }
    }
}
