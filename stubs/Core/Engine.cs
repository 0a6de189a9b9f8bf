// Stand-in for the engine's player loop (UnityEngine): Time, yield instructions and coroutines,
// reflection-found messages, and the host-side Engine (Step/Run/Reset/SetFocus) that runs frames.
// An exception thrown by a script's message or coroutine step is logged ("[Exception] ...") and the
// frame goes on, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ut, acc;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This is the frame's scaled time even while FixedUpdate runs; Unity instead returns
        /// Time.fixedTime when time is read from FixedUpdate.
        /// </summary>
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
        internal Coroutine() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float wait;
        double until = -1;
        public WaitForSecondsRealtime(float time) { wait = time; }
        public override bool keepWaiting
        {
            get
            {
                // This counts the host's stepped unscaled time (Time.ut), not wall-clock time as
                // Unity's realtimeSinceStartup does. With Step() frames of 1/60 s, a 2 s wait ends
                // 120 frames after the yield, however long those frames take in real time.
                if (until < 0) until = Time.ut + wait;
                if (Time.ut + 1e-5 < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public static class Engine
    {
        // Host-side: runs one frame of `seconds` unscaled time.
        public static void Step(float seconds = 1f / 60f)
        {
            World.inFrame = true;
            Time.frameCount++;
            float dt = seconds * Time.timeScale;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = dt;
            Time.t += dt;
            Time.ut += seconds;
            try
            {
                World.Starts();
                Time.acc += dt;
                // Nothing caps the step here. Unity clamps a frame's deltaTime to
                // Time.maximumDeltaTime, a third of a second by default. In this stub, Step(1f) at
                // timeScale 1 runs 50 FixedUpdate and Simulate rounds, and Update then sees
                // deltaTime 1.
                while (Time.fixedDeltaTime > 0 && Time.acc >= Time.fixedDeltaTime - 1e-7)
                {
                    Time.acc -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    World.Each("FixedUpdate");
                    Physics2D.Simulate();
                }
                Time.deltaTime = dt;
                World.Starts();
                // Only Update is sent here. Unlike Unity, which calls LateUpdate after Update and
                // coroutines, this frame has no LateUpdate pass, so Step never calls a script's
                // LateUpdate.
                World.Each("Update");
                World.Resume(false);
                DG.Tweening.TweenManager.Tick();
                World.eof = true;
                World.Resume(true);
                World.Reap();
                SceneManager.Finish();
            }
            finally { World.eof = World.inFrame = false; Time.deltaTime = dt; }
        }

        // Host-side: steps 1/60 s frames until `seconds` of unscaled time have passed.
        public static void Run(float seconds)
        {
            for (double t = 0; t < seconds - 1e-5; t += 1f / 60f) Step();
        }

        // Host-side: empties the world and every stand-in state; leaves the game's own statics alone.
        public static void Reset()
        {
            // As when the player quits: running scripts get OnDisable before the world goes.
            foreach (var m in World.Scripts().ToArray()) if (m.on) { m.on = false; World.Call(m, "OnDisable"); }
            foreach (var g in World.objects)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            World.objects.Clear();
            World.cos.ForEach(c => c.dead = true);
            World.cos.Clear();
            World.doomed.Clear();
            World.inFrame = World.eof = false;
            Physics2D.Reset();
            SceneManager.Reset();
            Time.t = Time.ut = Time.acc = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.fixedDeltaTime = 0.02f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Reset();
            Debug.Reset();
            Screen.Reset();
            Application.Reset();
            Cursor.Reset();
            UnityEngine.Analytics.AnalyticsEvent.Reset();
            global::SteamManager.Reset();
            DG.Tweening.TweenManager.Reset();
        }

        // Host-side: sends OnApplicationFocus(focus) to every running script.
        public static void SetFocus(bool focus)
        {
            foreach (var m in World.Scripts()) if (m.on) World.Call(m, "OnApplicationFocus", focus);
        }
    }

    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();   // live scene objects
        internal static readonly List<Co> cos = new List<Co>();
        internal static readonly List<(Object o, double at)> doomed = new List<(Object, double)>();
        internal static bool inFrame, eof;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class Co
        {
            internal MonoBehaviour m;
            internal readonly Stack<IEnumerator> st = new Stack<IEnumerator>();
            internal readonly Coroutine h = new Coroutine();
            internal object w;
            internal int f;
            internal double t0;
            internal bool late, dead;
        }

        // Most derived declaration of a message, private included.
        internal static object Call(MonoBehaviour m, string name, object arg = null)
        {
            var k = (m.GetType(), name);
            if (!methods.TryGetValue(k, out var mi))
            {
                for (var b = k.Item1; b != null && b != typeof(MonoBehaviour) && mi == null; b = b.BaseType)
                    mi = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                methods[k] = mi;
            }
            if (mi == null) return null;
            try { return mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 0 ? null : new[] { arg }, null); }
            catch (Exception e) { Debug.Exception(e); return null; }
        }

        internal static List<MonoBehaviour> Scripts() => objects.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();

        internal static void Each(string message)
        {
            foreach (var m in Scripts()) if (m.started && m.on) Call(m, message);
        }

        // Scripts made during a Start are started in the same pass.
        internal static void Starts()
        {
            for (var due = Scripts().FindAll(m => m.on && !m.started); due.Count > 0; due = Scripts().FindAll(m => m.on && !m.started))
                foreach (var m in due)
                {
                    if (!m.on || m.started) continue;
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator e) m.StartCoroutine(e);
                }
        }

        // OnEnable/OnDisable when a script's effective state changes.
        internal static void Refresh(MonoBehaviour m)
        {
            bool want = m.awake && !m.destroyed && m.go.live && m.go.activeInHierarchy && m.enabled;
            if (want == m.on) return;
            m.on = want;
            Call(m, want ? "OnEnable" : "OnDisable");
        }

        static List<GameObject> Tree(GameObject g, List<GameObject> l = null)
        {
            l = l ?? new List<GameObject>();
            l.Add(g);
            foreach (var k in g.tr.kids.ToArray()) Tree(k.go, l);
            return l;
        }

        // Runs `act` (activation, parenting, asset state) and wakes/sleeps every object of the subtree that changed.
        internal static void Change(GameObject root, Action act)
        {
            var nodes = Tree(root).Select(g => (g, was: g.live && g.activeInHierarchy)).ToList();
            act();
            foreach (var (g, was) in nodes)
            {
                bool now = g.live && g.activeInHierarchy;
                if (now == was) continue;
                var ms = g.comps.OfType<MonoBehaviour>().ToArray();
                if (now)
                {
                    foreach (var m in ms)
                        if (!m.awake && g.live && g.activeInHierarchy) { m.awake = true; Call(m, "Awake"); }
                    foreach (var m in ms) Refresh(m);
                }
                else
                    foreach (var m in ms) { Refresh(m); Stop(m); }
            }
        }

        internal static void SetAsset(GameObject root, bool asset)
        {
            foreach (var g in Tree(root))
            {
                if (g.asset == asset) continue;
                g.asset = asset;
                if (asset) objects.Remove(g); else objects.Add(g);
            }
        }

        internal static void Kill(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                var nodes = Tree(g);
                var ms = nodes.SelectMany(n => n.comps.OfType<MonoBehaviour>()).ToArray();
                foreach (var m in ms) if (m.on) { m.on = false; Call(m, "OnDisable"); }
                foreach (var m in ms) if (m.awake) Call(m, "OnDestroy");
                g.tr.p?.kids.Remove(g.tr);
                Physics2D.Leave(nodes);
                foreach (var n in nodes)
                {
                    n.destroyed = true;
                    objects.Remove(n);
                    foreach (var c in n.comps) c.destroyed = true;
                }
                foreach (var m in ms) Stop(m);
            }
            else if (o is Component c)
            {
                // Destroying a Transform does nothing here and writes no message. Unity also keeps
                // the Transform, but it logs an error.
                if (c is Transform) return;
                if (c is MonoBehaviour m)
                {
                    if (m.on) { m.on = false; Call(m, "OnDisable"); }
                    if (m.awake) Call(m, "OnDestroy");
                    Stop(m);
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static void Reap()
        {
            var due = doomed.FindAll(d => d.at <= Time.t + 1e-6);
            doomed.RemoveAll(d => d.at <= Time.t + 1e-6);
            foreach (var d in due) Kill(d.o);
        }

        // ---- coroutines ----
        internal static void Stop(MonoBehaviour m)
        {
            foreach (var c in cos) if (ReferenceEquals(c.m, m)) c.dead = true;
            cos.RemoveAll(c => c.dead);
        }

        internal static void Advance(Co c)
        {
            try
            {
                while (c.st.Count > 0)
                {
                    var e = c.st.Peek();
                    if (!e.MoveNext()) { c.st.Pop(); continue; }
                    if (e.Current is IEnumerator n) { c.st.Push(n); continue; }
                    c.w = e.Current;
                    c.f = Time.frameCount;
                    c.t0 = Time.t;
                    c.late = eof || !inFrame;
                    return;
                }
            }
            catch (Exception e) { c.dead = true; cos.Remove(c); Debug.Exception(e); return; }
            c.h.done = c.dead = true;
            cos.Remove(c);
        }

        internal static void Resume(bool late)
        {
            foreach (var c in cos.ToArray())
            {
                if (c.dead) continue;
                bool ready = late ? c.w is WaitForEndOfFrame && (c.f < Time.frameCount || !c.late)
                    : c.w switch
                    {
                        WaitForEndOfFrame _ => false,
                        Coroutine h => h.done,
                        WaitForSeconds s => c.f < Time.frameCount && Time.t + 1e-5 >= c.t0 + s.m_Seconds,
                        _ => c.f < Time.frameCount,
                    };
                if (ready) Advance(c);
            }
        }
    }
}
