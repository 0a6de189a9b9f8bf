// Stand-in for the DOTween package (DG.Tweening): linear tweens in scaled time, advanced once a frame by the stand-in
// engine (Engine.Step calls TweenManager.Tick after coroutines). The start value is read when a tween starts, after its
// delay; a zero duration applies the end value at once. A tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        internal float delay, duration, age;
        internal readonly int createdFrame = Time.frameCount;
        internal bool started;
        internal abstract bool TargetGone { get; }
        internal abstract void Begin();
        internal abstract void Apply(float progress);
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T endValue;
        private T startValue;

        internal TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue; this.lerp = lerp;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal override bool TargetGone => !ReferenceEquals(target, null) && target == null;
        internal override void Begin() => startValue = getter();
        /// <summary>
        /// Progress is passed to the lerp unchanged, so every tween here is linear; DOTween's
        /// default ease is OutQuad.
        /// </summary>
        internal override void Apply(float progress) => setter(progress >= 1f ? endValue : lerp(startValue, endValue, progress));
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static void Add(Tween tween) => s_Tweens.Add(tween);

        internal static void Tick()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.TargetGone) { s_Tweens.Remove(t); continue; }
                // A tween made during this frame starts now but only advances from the next frame on.
                if (t.createdFrame != Time.frameCount) t.age += Time.deltaTime;
                if (t.age < t.delay) continue;
                if (!t.started) { t.started = true; t.Begin(); }
                float progress = t.duration <= 0f ? 1f : Math.Min(1f, (t.age - t.delay) / t.duration);
                t.Apply(progress);
                if (progress >= 1f) s_Tweens.Remove(t);
            }
        }

        internal static void Reset() => s_Tweens.Clear();

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            new TweenerCore<float>(null, () => from, v => onVirtualUpdate?.Invoke(v), to, duration, TweenManager.Lerp);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration, TweenManager.Lerp);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2>(target, () => target.anchoredPosition,
                v => target.anchoredPosition = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v,
                endValue, duration, TweenManager.Lerp);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration) =>
            new TweenerCore<Color>(target, () => target.color, v => target.color = v, endValue, duration, TweenManager.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }
}
