/*
 * Drives a ParticleSystem through its Play and Stop calls.
 */
using UnityEngine;

namespace Common.Effects
{
    [RequireComponent(typeof(ParticleSystem))]
    public sealed class ParticleSystemEffect : Effect
    {
        [SerializeField] private ParticleSystem effect;

        /// <summary>
        /// Adds the constant start lifetime to the emission duration so the last particles can
        /// finish. For example, 2 s of emission with a 1.5 s lifetime gives 3.5 s.
        /// </summary>
        public override float Duration => effect.main.duration + effect.main.startLifetime.constant;

        public override void Play()
        {
            effect.Play();
        }

        public override void Stop()
        {
            effect.Stop();
        }
    }
}
