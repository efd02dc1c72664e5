// Stand-in for DOTween (DG.Tweening): tweens and sequences that advance with the Host frames, with eases, delays, loops and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete, onPause;
        internal bool active = true, playing = true, started;

        internal float Span => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        // Moves to a time measured from creation (delay included): starts once the delay has passed,
        // applies the position within the current loop (backwards on odd Yoyo loops), completes at the end.
        internal void Goto(float time)
        {
            if (!active)
                return;
            elapsed = time;
            if (time < delay)
                return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float local = time - delay;
            bool done = loops >= 0 && local >= duration * loops || duration <= 0f;
            int loop = done ? Math.Max(loops - 1, 0) : (int)(local / duration);
            float pos = done ? duration : local - loop * duration;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos);
            if (done && active)
            {
                active = false;
                TweenManager.Remove(this);
                onComplete?.Invoke();
            }
        }

        internal abstract void Startup();
        internal abstract void Apply(float position);
        internal abstract bool TargetDestroyed();
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Action<float>> setup;
        Action<float> setter;

        // setup reads the start values when the tween starts and returns the setter for an eased 0..1 value.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            TweenManager.Add(this);
        }

        internal override void Startup() => setter = setup();
        internal override void Apply(float position) => setter(Evaluate(ease, duration > 0f ? position / duration : 1f));
        internal override bool TargetDestroyed() => (object)target != null && target == null;

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                        return 7.5625f * t * t;
                    if (t < 2f / 2.75f)
                        return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f)
                        return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default:
                    return -t * (t - 2f);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastStart;

        internal Sequence()
        {
            // Apply never reads ease, so SetEase on a sequence changes nothing in this stub,
            // unlike DOTween, which eases the sequence's whole timeline.
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                TweenManager.Remove(tween);
                duration = Math.Max(duration, at + tween.Span);
            }
            else
            {
                duration = Math.Max(duration, at);
            }
            lastStart = at;
            items.Add(new Item { at = at, tween = tween, callback = callback });
        }

        internal float End => duration;
        internal float LastStart => lastStart;

        internal override void Startup()
        {
        }

        // Nested tweens follow the sequence's clock; callbacks fire once when their time is reached.
        internal override void Apply(float position)
        {
            // Once a nested tween completes it turns inactive and Goto ignores it, and a fired
            // callback stays fired, so in this stub a sequence's later loops and Yoyo passes
            // replay none of its items, unlike DOTween, which replays them every loop.
            foreach (var item in items.ToArray())
            {
                if (position < item.at)
                    continue;
                if (item.tween != null)
                    item.tween.Goto(position - item.at);
                else if (!item.fired)
                {
                    item.fired = true;
                    item.callback?.Invoke();
                }
            }
        }

        internal override bool TargetDestroyed() => items.Exists(i => i.tween != null && i.tween.TargetDestroyed());
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    // Runs the playing tweens each frame (Host.Update) with Time.deltaTime; a tween whose target was destroyed is dropped.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager() => Host.Update += Update;

        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.TargetDestroyed())
                {
                    t.active = false;
                    tweens.Remove(t);
                }
                else if (t.active && t.playing && tweens.Contains(t))
                {
                    t.Goto(t.elapsed + Time.deltaTime);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPause = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.End, t, null);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.LastStart, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.End, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// This stub has no Play, so a paused tween stays stopped for good, unlike DOTween, where
        /// Play resumes it.
        /// </summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.playing)
            {
                t.playing = false;
                t.onPause?.Invoke();
            }
            return t;
        }
    }
}
