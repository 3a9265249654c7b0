// Stand-in for DOTween (DG.Tweening): the tweens the game starts run on the stand-in's frame loop (EngineHost).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear, OutQuad
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public object target;
        internal Ease ease = Ease.OutQuad;
        internal float duration, elapsed;
        internal bool active = true, begun;

        /// <summary>
        /// Sets the value for the eased progress 0..1; Begin reads the start value.
        /// </summary>
        internal abstract void Apply(float eased);

        internal abstract void Begin();

        internal void Advance(float dt)
        {
            if (!begun)
                Begin();
            begun = true;
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Min(elapsed / duration, 1);
            Apply(ease == Ease.Linear ? t : 1 - (1 - t) * (1 - t)); // OutQuad: DOTween's default ease
            if (t >= 1)
                Finish(true);
        }

        internal void Finish(bool complete)
        {
            if (!active)
                return;
            active = false;
            TweenRunner.Tweens.Remove(this);
            if (complete)
                onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>
    /// A float tween between the value read at its first update and an end value.
    /// </summary>
    internal sealed class FloatTweener : Tweener
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float end;
        private float start;

        public FloatTweener(Func<float> getter, Action<float> setter, float end, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            TweenRunner.Add(this);
        }

        internal override void Begin() => start = getter();

        internal override void Apply(float eased) => setter(start + (end - start) * eased);
    }

    /// <summary>
    /// Runs the live tweens after LateUpdate of every frame (DOTween's own update).
    /// </summary>
    internal static class TweenRunner
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();

        static TweenRunner()
        {
            EngineHost.AfterLateUpdate += Update;
        }

        internal static void Add(Tween t) => Tweens.Add(t);

        private static void Update(float dt)
        {
            foreach (Tween t in Tweens.ToArray())
            {
                if (!t.active)
                    continue;
                // Safe mode: a tween whose target was destroyed is killed silently.
                if (t.target is UnityEngine.Object o && o == null)
                    t.Finish(false);
                else
                    t.Advance(dt);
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
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The game kills without completing: no end value, no onComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) => t?.Finish(false);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return new FloatTweener(() => target.fillAmount, v => target.fillAmount = v, endValue, duration) { target = target };
        }
    }
}
