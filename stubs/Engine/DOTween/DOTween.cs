// Stands in for DOTween's static DOTween class: keeps the playing tweens and advances them each frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Ticked += Update;
            EngineLoop.Resetting += playing.Clear;
        }

        /// <summary>
        /// Init does nothing in this stub, unlike DOTween, where it sets up the global settings;
        /// here the static constructor already joins the frame loop.
        /// </summary>
        public static void Init()
        {
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter().a, p =>
            {
                Color c = getter();
                c.a = from + (endValue - from) * p;
                setter(c);
            }));
        }

        /// <summary>
        /// Only a tween's target is compared here, so ids given with SetId in DOTween have no
        /// counterpart.
        /// </summary>
        public static bool IsTweening(object targetOrId)
        {
            return playing.Exists(t => !t.killed && Equals(t.target, targetOrId));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = playing.FindAll(t => !t.killed && Equals(t.target, targetOrId));
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            playing.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            playing.Remove(tween);
        }

        private static void Update(float deltaTime)
        {
            foreach (Tween t in playing.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.killed = true;
                    playing.Remove(t);
                    continue;
                }
                t.elapsed += t.independentUpdate ? Time.unscaledDeltaTime : deltaTime;
                if (t.Goto(t.elapsed))
                {
                    t.killed = true;
                    playing.Remove(t);
                }
            }
        }
    }
}
