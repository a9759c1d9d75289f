using DG.Tweening;
using UnityEngine;

/// <summary>
/// Jump helpers built on DOTween's public API.
/// </summary>
public static class DotweenExtern
{
    public static Sequence DOJumpAnchorPos_Extern(RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
    {
        return DOJumpAnchorPos_Extern(target, endValue, jumpPower, numJumps, duration, null);
    }

    /// <summary>
    /// Jumps to endValue in numJumps equal hops over the duration, calling onEachJump as each hop
    /// starts. The start is read when the returned sequence starts, so it can follow other steps.
    /// </summary>
    public static Sequence DOJumpAnchorPos_Extern(RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, TweenCallback onEachJump)
    {
        Sequence sequence = DOTween.Sequence();
        Vector2 start = new Vector2();
        sequence.AppendCallback(() => start = target.anchoredPosition);
        for (int i = 0; i < numJumps; i++)
        {
            int hop = i;
            sequence.AppendCallback(onEachJump);
            sequence.Append(DOTween.To(() => 0f, p =>
            {
                float k = (hop + p) / numJumps;
                target.anchoredPosition = new Vector2(start.x + (endValue.x - start.x) * k, start.y + (endValue.y - start.y) * k + 4f * jumpPower * p * (1f - p));
            }, 1f, duration / numJumps));
        }
        return sequence;
    }
}
