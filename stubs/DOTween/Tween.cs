// Stand-in for DOTween's DG.Tweening core (Tween, Tweener, Sequence, DOTween), run on the simulated frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad, InExpo, OutExpo, InBack, OutBack, Flash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, time;
        internal int loops = 1, loop = -1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started, complete, killed, nested;
        internal TweenCallback onPlay, onComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal bool IsPlaying() => !killed && playing && !complete;

        internal virtual void Startup() { }
        internal abstract void Render(float local, bool reversed);
        internal virtual void Rewind() { }

        internal void Goto(float t)
        {
            if (killed || complete || t < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onPlay?.Invoke();
            }
            float a = t - delay;
            bool done = loops >= 0 && a >= duration * loops;
            int l = done ? Math.Max(loops - 1, 0) : duration > 0 ? (int)(a / duration) : 0;
            if (loop >= 0 && l != loop && loopType == LoopType.Restart) Rewind();
            loop = l;
            Render(done ? duration : a - l * duration, loopType == LoopType.Yoyo && l % 2 == 1);
            if (killed || !done) return;
            complete = true;
            onComplete?.Invoke();
            if (!nested) DoKill(false);
        }

        internal void Step(float dt)
        {
            if (!playing || killed) return;
            if (target is UnityEngine.Object o && o == null) { DoKill(false); return; }
            time += dt;
            Goto(time);
        }

        internal void DoKill(bool complete)
        {
            if (killed) return;
            if (complete) DoComplete();
            if (killed) return;
            killed = true;
            DOTween.Remove(this);
        }

        internal void DoComplete()
        {
            if (killed || complete) return;
            if (loops < 0) return;
            time = FullDuration;
            Goto(time);
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: case Ease.Flash: return p;
                case Ease.InExpo: return p <= 0 ? 0 : (float)Math.Pow(2, 10 * (p - 1));
                case Ease.OutExpo: return p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p);
                case Ease.InBack: return p * p * (2.70158f * p - 1.70158f);
                case Ease.OutBack: p -= 1; return p * p * (2.70158f * p + 1.70158f) + 1;
                default: return -p * (p - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply) : base(target, duration)
        {
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Render(float local, bool reversed)
        {
            float p = duration > 0 ? Mathf.Clamp01(local / duration) : 1;
            apply(Evaluate(ease, reversed ? 1 - p : p));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence() : base(null, 0) { }

        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null) { t.nested = true; DOTween.Remove(t); }
            items.Add(new Item { at = at, tween = t, callback = cb });
            duration = Math.Max(duration, at + (t == null ? 0 : t.FullDuration));
            return this;
        }

        public Sequence Append(Tween t) { lastAt = duration; return Add(duration, t, null); }
        public Sequence Join(Tween t) => Add(lastAt, t, null);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback cb) => Add(duration, null, cb);

        public Sequence PrependInterval(float interval)
        {
            foreach (Item i in items) i.at += interval;
            duration += interval;
            lastAt += interval;
            return this;
        }

        internal override void Render(float local, bool reversed)
        {
            foreach (Item i in items.ToArray())
            {
                if (killed) return;
                if (i.at > local) continue;
                if (i.tween != null) i.tween.Goto(local - i.at);
                else if (!i.fired) { i.fired = true; i.callback?.Invoke(); }
            }
        }

        internal override void Rewind()
        {
            foreach (Item i in items)
            {
                i.fired = false;
                if (i.tween != null) { i.tween.complete = false; i.tween.loop = -1; i.tween.Rewind(); }
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        internal static void Add(Tween t)
        {
            active.Add(t);
            PlayerLoop.OnFrame -= Update;
            PlayerLoop.OnFrame += Update;
        }

        internal static void Remove(Tween t) => active.Remove(t);

        static void Update()
        {
            foreach (Tween t in active.ToArray()) t.Step(Time.deltaTime);
        }

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
                if (target != null && Equals(t.target, target)) { t.DoKill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = active.ToArray();
            foreach (Tween t in all) t.DoKill(complete);
            return all.Length;
        }

        public static bool IsTweening(object target) => active.Exists(t => Equals(t.target, target) && t.IsPlaying());

        static Tweener To<T>(Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(null, duration, () => start = getter(), p => setter(lerp(start, end, p)));
        }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float end, float duration) =>
            To(() => getter(), x => setter(x), end, duration, (a, b, p) => a + (b - a) * p);

        public static Tweener To(Core.DOGetter<double> getter, Core.DOSetter<double> setter, double end, float duration) =>
            To(() => getter(), x => setter(x), end, duration, (a, b, p) => a + (b - a) * p);

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            Tweener t = To(getter, setter, end, duration, lerp);
            t.target = target;
            return t;
        }
    }
}
