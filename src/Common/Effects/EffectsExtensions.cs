/*
 * Adds a shorthand that tweens an AudioSource volume to a target value over a duration, using
 * DOTween's DOFade.
 */
using DG.Tweening;
using UnityEngine;

namespace Common.Effects
{
    public static class EffectsExtensions
    {
        public static Tweener SmoothVolume(this AudioSource audioSource, float endValue, float duration)
        {
            return audioSource.DOFade(endValue, duration);
        }
    }
}
