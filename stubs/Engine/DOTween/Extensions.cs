// Stands in for DOTween's extension methods: tween shortcuts on engine objects, settings and control of a tween.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = from + (endValue - from) * p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // A single swing out to the punch and back; vibrato and elasticity shape nothing here.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = from + punch * MathF.Sin(p * MathF.PI)));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored in this stub, so every tween moves linearly, unlike DOTween, which
        /// shapes progress by the ease and defaults to OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Remove(t);
            s.parts.Add((s.duration, t));
            s.duration += t.FullDuration;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed)
            {
                return;
            }
            if (complete && t.loops >= 0)
            {
                t.Goto(t.FullDuration);
            }
            t.killed = true;
            DOTween.Remove(t);
        }
    }
}
