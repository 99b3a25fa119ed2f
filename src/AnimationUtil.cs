using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Tweens the scripts share: moving a transform and fading a canvas group.
/// </summary>
public static class AnimationUtil
{
    /// <summary>Puts tr at from, then after delay moves it to to over time seconds, in local or world space.</summary>
    public static void SimpleMove(Transform tr, Vector3 from, Vector3 to, float time, float delay, bool local, Ease ease)
    {
        if (local)
        {
            tr.localPosition = from;
            tr.DOLocalMove(to, time).SetDelay(delay).SetEase(ease);
            return;
        }
        tr.position = from;
        tr.DOMove(to, time).SetDelay(delay).SetEase(ease);
    }

    /// <summary>
    /// After delay fades the group's alpha from from to to over time seconds, then calls onComplete.
    /// The alpha is left alone during the delay.
    /// </summary>
    public static Tweener Fade(CanvasGroup group, float from, float to, float time, Action onComplete, float delay)
    {
        Tweener tweener = DOTween.To(() => from, (a) => group.alpha = a, to, time).SetDelay(delay);
        if (onComplete != null)
        {
            tweener.OnComplete(() => onComplete());
        }
        return tweener;
    }
}
