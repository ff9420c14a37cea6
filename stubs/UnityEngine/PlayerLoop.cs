// Stand-in for Unity's frame loop, Time, coroutines and yield instructions: simulated time, no sleeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FixedStep = 1f / 30f;
        public static event Action OnFrame;
        internal static double now, levelLoadTime;
        internal static int frame;
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(MonoBehaviour, string, double)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int stamp;

        public static void Step()
        {
            frame++;
            now += FixedStep;
            stamp++;
            List<MonoBehaviour> fresh;
            while ((fresh = Live().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in fresh) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
            foreach (var b in Live().ToList()) if (Runs(b)) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.Item3 <= now + 1e-6).ToList())
                if (invokes.Remove(i) && !i.Item1.destroyed) Call(i.Item1, i.Item2);
            Resume(false);
            foreach (var b in Live().ToList()) if (Runs(b)) Call(b, "LateUpdate");
            foreach (var b in Live().ToList()) if (Runs(b)) Call(b, "OnGUI");
            OnFrame?.Invoke();
            stamp++;
            Resume(true);
            var doomed = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in doomed) DestroyNow(o);
            foreach (var op in operations.ToList())
                if (op.allowSceneActivation) { operations.Remove(op); op.Finish(); }
                else op.progress = 0.9f;
        }

        public static void Run(float seconds)
        {
            double end = now + seconds - 1e-6;
            while (now < end) Step();
        }

        public static void Reset()
        {
            while (roots.Any(r => !Object.IsNull(r))) foreach (var r in roots.ToList()) DestroyNow(r); // also what the teardown made (a singleton asked for in OnDestroy)
            roots.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            operations.Clear();
            now = levelLoadTime = 0;
            frame = 0;
            SceneData.Active = new SceneData { name = "Untitled" };
            SceneData.Loaded = new List<SceneData> { SceneData.Active };
        }

        static IEnumerable<MonoBehaviour> Live() => behaviours.Where(Runs);
        static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy;

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e && b.gameObject.activeInHierarchy) StartRoutine(b, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go, bool active)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (c.destroyed) continue;
                if (active) Wake(c);
                else
                {
                    StopRoutines(c, r => true);
                    if (c.awoken && c.enabled) Call(c, "OnDisable");
                }
            }
            foreach (var t in go.transform.children.ToList())
                if (t.gameObject.activeSelf) Activate(t.gameObject, active);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Activate(go, false);
                Kill(go);
                var t = go.transform;
                if (t.parentT is null) roots.Remove(go); else t.parentT.children.Remove(t);
                t.parentT = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    StopRoutines(b, r => true);
                    if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour b)
                {
                    StopRoutines(b, r => true);
                    invokes.RemoveAll(i => i.Item1 == b);
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                }
            foreach (var t in go.transform.children.ToList()) Kill(t.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in routines.Where(c => c.owner == (object)owner && match(c)).ToList()) { c.done = true; routines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; c.stack.Clear(); }
                if (!moved)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; routines.Remove(c); }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.stamp = stamp;
                c.frame = frame;
                if (y is WaitForSeconds w) c.until = now + w.seconds - 1e-6;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && c.stamp < stamp;
                case WaitForSeconds _: return !endOfFrame && now >= c.until && c.frame < frame;
                case Coroutine o: return !endOfFrame && o.done;
                case AsyncOperation a: return !endOfFrame && a.isDone;
                default: return !endOfFrame && c.frame < frame;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
                if (!c.done && Ready(c, endOfFrame)) Advance(c);
        }
    }

    public static class Time
    {
        public static float fixedTime => (float)PlayerLoop.now;
        public static float unscaledTime => (float)PlayerLoop.now;
        public static float timeSinceLevelLoad => (float)(PlayerLoop.now - PlayerLoop.levelLoadTime);
        public static float deltaTime => PlayerLoop.FixedStep;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int stamp, frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;
        Action<AsyncOperation> onCompleted;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        internal void Finish()
        {
            activate?.Invoke();
            isDone = true;
            progress = 1;
            onCompleted?.Invoke(this);
        }
    }
}
