// Part of the engine stand-in (stands in for the game engine's player loop, time and coroutines): plain, headless; written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The player loop. One Frame: time advances, Start for the scripts that have not started, FixedUpdate at steps of
    /// Time.fixedDeltaTime of scaled time, Update, coroutines, Ticked, then the destruction that is due.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Raised once a frame, after Update and coroutines, before the end-of-frame destruction.</summary>
        public static event Action Ticked;
        /// <summary>When true every frame advances game time by exactly 1/60 s times Time.timeScale.</summary>
        public static bool FixedStep;
        public static bool QuitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static double lastFrame = -1;
        private static float fixedAccumulator;
        private static bool initialized;

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float real = FixedStep || lastFrame < 0 ? 1f / 60 : (float)Math.Min(now - lastFrame, 1.0 / 3);
            lastFrame = now;
            Time.BeginFrame(real);
            Input.BeginFrame();
            if (!initialized)
            {
                initialized = true;
                RunInitializers();
            }
            List<Component> live = new List<Component>();
            foreach (GameObject root in Roots())
            {
                Collect(root, live);
            }
            foreach (Component c in live)
            {
                if (c.live && !c.started)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            fixedAccumulator += Time.deltaTime;
            Time.inFixedStep = true;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (Component c in live)
                {
                    if (c.live && c.started)
                    {
                        Call(c, "FixedUpdate");
                    }
                }
            }
            Time.inFixedStep = false;
            foreach (Component c in live)
            {
                if (c.live && c.started)
                {
                    Call(c, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Resume();
            }
            coroutines.RemoveAll(co => co.done);
            try
            {
                Ticked?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            DestroyDue();
        }

        /// <summary>Runs frames until that much unscaled real time passed (with FixedStep: seconds*60 frames, no sleeping).</summary>
        public static void Wait(float seconds)
        {
            if (FixedStep)
            {
                int frames = (int)Math.Round(seconds * 60);
                for (int i = 0; i < frames; i++)
                {
                    Frame();
                }
                return;
            }
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (true)
            {
                Frame();
                if (clock.Elapsed.TotalSeconds >= end)
                {
                    return;
                }
                Thread.Sleep(16);
            }
        }

        /// <summary>Scene objects without a parent (not destroyed, not registered prefabs), in creation order.</summary>
        public static List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if ((object)go.transform.parent == null && !go.isAsset && !go.destroyed)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        /// <summary>Clears the scene, the prefab registry, time and the engine's static state (no callbacks run).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            foreach (Coroutine co in coroutines)
            {
                co.done = true;
            }
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            Prefabs.registry.Clear();
            Resources.placeholders.Clear();
            Camera.all.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            Application.targetFrameRate = -1;
            Application.runInBackground = false;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            QuitRequested = false;
            lastFrame = -1;
            fixedAccumulator = 0;
            initialized = false;
            clock.Restart();
        }

        private static void Collect(GameObject go, List<Component> live)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c.live)
                {
                    live.Add(c);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, live);
            }
        }

        private static void Gather(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Gather(child.gameObject, list);
            }
        }

        /// <summary>Brings every component of the subtree in line with its activation (Awake, OnEnable, OnDisable).</summary>
        internal static void RefreshTree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Gather(root, list);
            foreach (GameObject go in list)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Refresh(c);
                }
            }
        }

        /// <summary>Awake the first time the object is active in the hierarchy; OnEnable/OnDisable when active-and-enabled changes.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            GameObject go = c.gameObject;
            if (!go.activeInHierarchy)
            {
                if (c.live)
                {
                    c.live = false;
                    Call(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                return;
            }
            if (!c.awake)
            {
                c.awake = true;
                Call(c, "Awake");
                if (c.destroyed || !go.activeInHierarchy)
                {
                    return;
                }
            }
            bool want = c.IsOn;
            if (want != c.live)
            {
                c.live = want;
                Call(c, want ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>Calls a message method (private or public, found by name, cached per type); an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(Component c, string message)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake,
                // Update and FixedUpdate included. Unity accepts that only for some messages, such
                // as Start, and does not run Awake, Update or FixedUpdate as coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0, delay)));
        }

        private static void DestroyDue()
        {
            for (int i = 0; i < doomed.Count;)
            {
                if (Time.time >= doomed[i].Value)
                {
                    Object obj = doomed[i].Key;
                    doomed.RemoveAt(i);
                    DestroyNow(obj);
                }
                else
                {
                    i++;
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> list = new List<GameObject>();
                Gather(go, list);
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Teardown(c);
                    }
                    g.destroyed = true;
                }
                Transform parent = go.transform.parent;
                if ((object)parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                objects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
            }
            else if (obj is Component component)
            {
                Teardown(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Teardown(Component c)
        {
            if (c.live)
            {
                c.live = false;
                Call(c, "OnDisable");
            }
            if (c.awake)
            {
                Call(c, "OnDestroy");
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        /// <summary>Static methods marked [RuntimeInitializeOnLoadMethod] run once, after the scene is built, before the first Start.</summary>
        private static void RunInitializers()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == typeof(EngineLoop).Assembly || !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == "UnityEngine"))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.ContainsGenericParameters)
                    {
                        continue;
                    }
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The attribute's load type is never read here, so every marked method
                        // runs at this one point in the first frame. Unity runs each method at the
                        // stage its load type names, and some of those stages come before the
                        // scene loads.
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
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
                    }
                }
            }
        }
    }

    /// <summary>Game time follows the frames: deltaTime is the frame's real time times timeScale (fixedDeltaTime inside FixedUpdate).</summary>
    public static class Time
    {
        private static float frameDelta;
        private static float scale = 1;
        private static float unscaledTime;
        internal static bool inFixedStep;

        /// <summary>
        /// Keeps the frame's value inside FixedUpdate. Unity returns the fixed-step clock there
        /// instead, and that clock advances by fixedDeltaTime with each step.
        /// </summary>
        public static float time { get; private set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        public static float unscaledDeltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0, value); }
        }

        /// <summary>The real clock; with EngineLoop.FixedStep the sum of the frames' unscaled steps, so tests stay deterministic.</summary>
        public static float realtimeSinceStartup
        {
            get { return EngineLoop.FixedStep ? unscaledTime : (float)EngineLoop.clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame(float real)
        {
            unscaledDeltaTime = real;
            unscaledTime += real;
            frameDelta = real * scale;
            time += frameDelta;
            frameCount++;
        }

        internal static void Reset()
        {
            frameDelta = 0;
            scale = 1;
            unscaledTime = 0;
            inFixedStep = false;
            time = 0;
            unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A started coroutine: a stack of enumerators (a yielded IEnumerator runs to its end first) and what it waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;
        private float resumeAt;
        private int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            steppedFrame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = current;
                if (current is WaitForSeconds wait)
                {
                    resumeAt = Time.time + wait.seconds;
                }
                return;
            }
        }

        /// <summary>Called once a frame: steps on when the wait is over (never in the frame it last stepped).</summary>
        internal void Resume()
        {
            if (done || steppedFrame == Time.frameCount)
            {
                return;
            }
            bool ready;
            switch (waitFor)
            {
                case WaitForSeconds _:
                    ready = Time.time >= resumeAt;
                    break;
                case AsyncOperation operation:
                    ready = operation.isDone;
                    break;
                case Coroutine other:
                    ready = other.done;
                    break;
                // Any other yielded value, such as null or an instruction not listed above, waits
                // exactly one frame and resumes after Update. Unity resumes WaitForEndOfFrame
                // later in the same frame and WaitForFixedUpdate after the physics step, and this
                // switch models neither case.
                default:
                    ready = true;
                    break;
            }
            if (ready)
            {
                Step();
            }
        }

        internal void Finish()
        {
            done = true;
            stack.Clear();
            owner.routines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waited on (checked once a frame) while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    /// <summary>A coroutine that yields one resumes once isDone is true; subclasses override isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This is always true unless a subclass overrides it, so a coroutine waiting on a plain
        /// AsyncOperation resumes on the next frame. In Unity, isDone stays false until the
        /// operation's work has finished.
        /// </summary>
        public virtual bool isDone
        {
            get { return true; }
        }
    }
}
