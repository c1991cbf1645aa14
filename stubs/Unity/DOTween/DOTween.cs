// Stand-in for DOTween (DG.Tweening): a tween reaches its end value when its duration has passed
// in frame time, then runs OnComplete. Tweens step once a frame through Host.FrameUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutBack, InBack, OutBounce }

    public class Tween
    {
        internal float duration, elapsed;
        internal Action<float> apply;
        internal Action start;
        internal bool started;
        internal TweenCallback onComplete;

        internal Tween() { }

        internal Tween(float duration, Action start, Action<float> apply)
        {
            this.duration = duration;
            this.start = start;
            this.apply = apply;
            DOTween.Add(this);
        }

        // Steps by dt; true once finished.
        internal virtual bool Step(float dt)
        {
            if (!started)
            {
                started = true;
                start?.Invoke();
            }
            elapsed += dt;
            float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
            apply?.Invoke(t);
            if (t < 1f) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action start, Action<float> apply) : base(duration, start, apply) { }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float end;

        internal Sequence() { DOTween.Add(this); }

        public Sequence Append(Tween t) { DOTween.Remove(t); items.Add((end, t, null)); end += t.duration; return this; }
        public Sequence Insert(float at, Tween t) { DOTween.Remove(t); items.Add((at, t, null)); end = Math.Max(end, at + t.duration); return this; }
        public Sequence Join(Tween t) { return Insert(items.Count == 0 ? 0 : items[items.Count - 1].at, t); }
        public Sequence AppendCallback(TweenCallback callback) { items.Add((end, null, callback)); return this; }

        internal override bool Step(float dt)
        {
            elapsed += dt;
            foreach (var item in items.ToArray())
            {
                if (elapsed < item.at) continue;
                items.Remove(item);
                if (item.callback != null) item.callback();
                else if (!item.tween.Step(elapsed - item.at)) items.Add(item);
            }
            if (items.Count > 0 || elapsed < end) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                Host.FrameUpdate += Update;
                Host.Resetting += () => tweens.Clear();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.Step(Time.deltaTime)) tweens.Remove(t);
            }
        }

        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored here, so every tween moves linearly with time, unlike DOTween, which
        /// shapes progress by the chosen curve and defaults to OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(float duration, Func<T> from, Func<T, T, float, T> lerp, T to, Action<T> set)
        {
            T start = default(T);
            return new Tweener(duration, () => start = from(), t => set(lerp(start, to, t)));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(duration, () => target.localScale, Vector3.Lerp, endValue, v => target.localScale = v);
        }

        /// <summary>
        /// The snapping argument is ignored here, while DOTween with snapping rounds the moved
        /// value to whole numbers.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(duration, () => target.localPosition.x, Mathf.Lerp, endValue, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(duration, () => target.color, Color.Lerp, endValue, c => target.color = c);
        }
    }
}
