/*
 * Switches a target GameObject on when played and off when stopped. It reports a zero duration.
 */
using UnityEngine;

namespace Common.Effects
{
    public sealed class GameObjectEffect : Effect
    {
        [SerializeField] private GameObject effect;

        public override float Duration => 0f;

        public override void Play()
        {
            effect.SetActive(true);
        }

        public override void Stop()
        {
            effect.SetActive(false);
        }
    }
}
