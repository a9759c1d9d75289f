// Stand-in for DOTween's shortcut extensions on Unity transforms and UI graphics.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class ShortcutExtensions
    {
        static System.Random random = new System.Random();

        static T Target<T>(T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration), target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration), target);
        }

        // x moves linearly; y moves linearly plus a parabola of height jumpPower for each hop.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector2 s = new Vector2();
            Sequence sequence = Target(DOTween.Sequence(), target);
            sequence.Append(DOTween.To(() =>
            {
                s = target.anchoredPosition;
                return 0f;
            }, p =>
            {
                float h = p * numJumps % 1f;
                target.anchoredPosition = Snap(new Vector2(s.x + (endValue.x - s.x) * p, s.y + (endValue.y - s.y) * p + 4f * jumpPower * h * (1f - h)), snapping);
            }, 1f, duration));
            return sequence;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Target(DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration), target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Target(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return Shake(target, () => target.position, v => target.position = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), v.z) : v, new Vector3(1, 1, 0), duration, strength, vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            return Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, new Vector3(0, 0, 1), duration, strength, vibrato, randomness, fadeOut);
        }

        // Jumps to a new offset about vibrato times a second, each turned about 180 degrees (give or
        // take randomness) from the last; back at the start value at the end.
        static Tweener Shake(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 axes, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Vector3 start = new Vector3();
            Vector3 offset = new Vector3();
            int n = Math.Max(1, (int)(vibrato * duration));
            int segment = -1;
            float angle = (float)random.NextDouble() * 360f;
            return Target(DOTween.To(() =>
            {
                start = get();
                return 0f;
            }, p =>
            {
                if (p >= 1f)
                {
                    set(start);
                    return;
                }
                if ((int)(p * n) != segment)
                {
                    segment = (int)(p * n);
                    angle += 180f + ((float)random.NextDouble() * 2f - 1f) * randomness;
                    float r = strength * (fadeOut ? 1f - p : 1f);
                    float a = angle * MathF.PI / 180f;
                    offset = new Vector3(MathF.Cos(a) * r * axes.x, MathF.Sin(a) * r * axes.y, MathF.Cos(a) * r * axes.z);
                }
                set(new Vector3(start.x + offset.x, start.y + offset.y, start.z + offset.z));
            }, 1f, duration), target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration), target);
        }

        public static void DOKill(this Component target)
        {
            foreach (Tween t in DOTween.tweens.ToArray())
            {
                if (t.target == (object)target)
                {
                    t.Kill();
                }
            }
        }
    }
}
