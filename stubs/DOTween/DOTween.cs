// Stand-in for the DOTween tween engine: tweens, sequences, settings and the loop that runs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutSine,
        InOutSine,
        Flash
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object target;
        internal bool started, killed;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onStart, onUpdate, onComplete;

        // Advances by dt; returns the time left over once complete, or -1 while running.
        internal abstract float Step(float dt);
    }

    public class Tweener : Tween
    {
        internal float duration, elapsed;
        internal Action begin;
        internal Action<float> apply;

        internal override float Step(float dt)
        {
            if (!started)
            {
                started = true;
                begin();
                onStart?.Invoke();
            }
            elapsed += dt;
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            float e = Math.Min(elapsed, total);
            int k = duration > 0 ? (int)(e / duration) : 0;
            float p = duration > 0 ? e / duration - k : 1;
            if (e >= total)
            {
                k = loops - 1;
                p = 1;
            }
            apply?.Invoke(loopType == LoopType.Yoyo && k % 2 == 1 ? 1 - p : p);
            onUpdate?.Invoke();
            if (elapsed < total)
            {
                return -1;
            }
            onComplete?.Invoke();
            return elapsed - total;
        }
    }

    public class Sequence : Tween
    {
        List<Tween> parts = new List<Tween>();
        int index;

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            parts.Add(t);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null)
            {
                parts.Add(new Tweener { begin = () => callback() });
            }
            return this;
        }

        /// <summary>
        /// Loops set on a sequence are ignored in this stub, unlike DOTween, which repeats the
        /// whole sequence.
        /// </summary>
        internal override float Step(float dt)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            while (index < parts.Count && dt >= 0 && !killed)
            {
                dt = parts[index].Step(dt);
                if (dt >= 0)
                {
                    index++;
                }
            }
            onUpdate?.Invoke();
            if (dt < 0 || killed)
            {
                return -1;
            }
            onComplete?.Invoke();
            return dt;
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// This does nothing in this stub, unlike DOTween, whose Init creates its engine and
        /// applies its settings.
        /// </summary>
        public static void Init()
        {
        }

        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            T start = default(T);
            Tweener t = new Tweener { duration = duration };
            t.begin = () => start = getter();
            t.apply = p => setter((T)Lerp(start, endValue, p));
            tweens.Add(t);
            return t;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            tweens.Add(s);
            return s;
        }

        internal static void Tick(float dt)
        {
            // Tweens made during this tick start on the next one, in creation order.
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t))
                {
                    continue;
                }
                // Safe mode: a tween whose target is destroyed dies with it, its callbacks unfired.
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    if (t.Step(dt) >= 0)
                    {
                        t.Kill();
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("DOTween safe mode, tween killed: " + e);
                    t.Kill();
                }
            }
        }

        static float L(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        static object Lerp(object a, object b, float p)
        {
            switch (a)
            {
                case int i:
                    return (int)MathF.Round(L(i, (int)b, p));
                case Vector2 v:
                    Vector2 w = (Vector2)b;
                    return new Vector2(L(v.x, w.x, p), L(v.y, w.y, p));
                case Vector3 v:
                    Vector3 u = (Vector3)b;
                    return new Vector3(L(v.x, u.x, p), L(v.y, u.y, p), L(v.z, u.z, p));
                default:
                    return L((float)a, (float)b, p);
            }
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t != null)
            {
                t.killed = true;
                DOTween.tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        // One linear curve stands for every ease.
        public static T SetEase<T>(this T t, Ease ease, float overshoot = 0) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
