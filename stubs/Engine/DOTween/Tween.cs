// Stands in for DOTween's Tween, Tweener and Sequence: timed changes played in the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases are declared in this stub, and SetEase ignores both; DOTween's Ease has many
    /// more.
    /// </summary>
    public enum Ease { Linear, InOutElastic }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool independentUpdate;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool killed;
        private bool started;
        private bool completed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal virtual bool TargetGone => target is UnityEngine.Object o && o == null;

        protected virtual void Begin()
        {
        }

        protected abstract void Apply(float progress);

        // Puts the tween in its state at time t (delay included); true once it has completed.
        internal bool Goto(float t)
        {
            if (t < delay)
            {
                if (started)
                {
                    Apply(0f);
                }
                return false;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            float e = t - delay;
            bool done = loops >= 0 && e >= duration * loops;
            int loop = done ? loops - 1 : duration > 0f ? (int)(e / duration) : 0;
            float p = done || duration <= 0f ? 1f : e / duration - loop;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - p : p);
            if (done && !completed)
            {
                completed = true;
                if (onComplete != null)
                {
                    Lifecycle.Guard(() => onComplete());
                }
            }
            return done;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        protected override void Begin() => begin();

        protected override void Apply(float progress) => apply(progress);
    }

    /// <summary>
    /// Parts are only laid end to end by Append in this stub; DOTween also has Join, Insert and
    /// Prepend.
    /// </summary>
    public class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> parts = new List<(float at, Tween tween)>();

        internal override bool TargetGone => base.TargetGone || parts.Any(p => p.tween.TargetGone);

        protected override void Apply(float progress)
        {
            foreach (var (at, tween) in parts)
            {
                tween.Goto(progress * duration - at);
            }
        }
    }
}
