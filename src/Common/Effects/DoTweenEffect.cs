/*
 * Wraps a DOTween animation component: Play restarts it from the start, Stop pauses it, and its
 * configured duration is reported as the effect duration.
 */
using DG.Tweening;
using UnityEngine;

namespace Common.Effects
{
    public sealed class DoTweenEffect : Effect
    {
        [SerializeField] private DOTweenAnimation effect;

        public override float Duration => effect.duration;
        public override void Play()
        {
            effect.DORestart(false);
        }

        public override void Stop()
        {
            effect.DOPause();
        }
    }
}
