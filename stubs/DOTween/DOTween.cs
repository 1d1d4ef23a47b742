// Stand-in for the DOTween library (namespace DG.Tweening): tweens that move their values frame by
// frame on the engine stand-in's loop, with delay, ease, unscaled update, completion callbacks and
// kill; DOTweenAnimation runs its timeline and invokes its onComplete event at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
    }

    public class Tween
    {
        private static readonly List<Tween> active = new List<Tween>();

        private readonly UnityEngine.Object target;
        private readonly Action begin;
        private readonly Action<float> apply;
        private float elapsed;
        private bool begun;

        internal float duration;
        internal float delay;
        internal bool ignoreTimeScale;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        public bool IsActive() => active.Contains(this);

        static Tween()
        {
            EngineHost.AfterUpdate += UpdateAll;
            EngineHost.Resetting += () => active.Clear();
        }

        internal Tween(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            active.Add(this);
        }

        internal void Kill(bool complete)
        {
            if (!active.Remove(this)) return;
            if (complete)
            {
                apply?.Invoke(1f);
                onComplete?.Invoke();
            }
        }

        private static void UpdateAll()
        {
            foreach (var tween in active.ToList())
            {
                if (!active.Contains(tween)) continue;
                try
                {
                    tween.Step();
                }
                catch (Exception exception)
                {
                    active.Remove(tween);
                    Debug.LogException(exception);
                }
            }
        }

        private void Step()
        {
            if (!(target is null) && target == null)
            {
                active.Remove(this);
                return;
            }
            elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsed < delay) return;
            if (!begun)
            {
                begun = true;
                begin?.Invoke();
            }
            float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
            apply?.Invoke(Evaluate(t));
            if (t < 1f) return;
            active.Remove(this);
            onComplete?.Invoke();
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
            : base(target, duration, begin, apply) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.ignoreTimeScale = isIndependentUpdate;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween, bool complete = false) => tween.Kill(complete);
    }

    public static class ShortcutExtensions
    {
        private static Tweener To<T>(UnityEngine.Object target, float duration, Func<T> getter, Action<T> setter, Func<T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(target, duration, () => start = getter(), t => setter(lerp(start, t)));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, (s, t) => s + (endValue - s) * t);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.position, v => target.position = v, (s, t) => s + (endValue - s) * t);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            To(target, duration, () => target.volume, v => target.volume = v, (s, t) => s + (endValue - s) * t);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, duration, () => target.alpha, v => target.alpha = v, (s, t) => s + (endValue - s) * t);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, duration, () => target.color, v => target.color = v, (s, t) => Color.Lerp(s, endValue, t));

        /// <summary>Types the text out character by character.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration) =>
            To(target, duration, () => target.text, v => target.text = v,
                (s, t) => endValue.Substring(0, Mathf.RoundToInt(endValue.Length * t)));

        /// <summary>Shakes the scale around its start value, smaller and smaller, back to the start.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            // randomness is ignored: every axis moves by the same sine, identical on each run,
            // while DOTween varies the shake's direction at random.
            var tween = To(target, duration, () => target.localScale, v => target.localScale = v,
                (s, t) => t >= 1f ? s : s + Vector3.one * (strength * (1f - t) * Mathf.Sin(t * vibrato * Mathf.PI)));
            return tween.SetEase(Ease.Linear);
        }
    }

    /// <summary>A timeline of the given length that raises onComplete at its end.</summary>
    public sealed class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// Unlike DOTween's component, which plays on start when autoPlay is set, this one has no
        /// autoPlay or Start, so its timeline runs only once DORestart is called.
        /// </summary>
        public float duration = 1f;
        public float delay;
        public bool isIndependentUpdate;
        public UnityEvent onComplete = new UnityEvent();

        [NonSerialized] private Tween tween;

        /// <summary>
        /// fromHere is ignored; in DOTween it makes the tween take its start values from the
        /// current state again.
        /// </summary>
        public void DORestart(bool fromHere = false)
        {
            tween?.Kill(false);
            tween = new Tween(this, duration, null, null)
                .SetDelay(delay)
                .SetUpdate(isIndependentUpdate)
                .OnComplete(() => onComplete.Invoke());
        }

        /// <summary>
        /// This kills the timeline rather than pausing it, so it cannot resume and only DORestart
        /// runs it again, from its start; DOTween's DOPause keeps the tween for DOPlay.
        /// </summary>
        public void DOPause()
        {
            tween?.Kill(false);
            tween = null;
        }

        /// <summary>Whether the timeline is running.</summary>
        public bool IsPlaying => tween != null && tween.IsActive();
    }
}
