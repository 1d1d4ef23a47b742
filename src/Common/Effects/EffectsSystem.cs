/*
 * Registers itself in the container on Awake and builds one pool for each configured effect id. It
 * then plays effects by id at a given position and rotation. Each play takes an instance from the
 * matching pool and passes the optional completion callback on. A null, empty or unknown id is
 * ignored without error.
 */
using Container;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Effects
{
    public sealed class EffectsSystem : MonoBehaviour, IContainerItem, IDisposable
    {
        [SerializeField] private EffectData[] effects;

        private Dictionary<string, Pool.IPool<Effect>> effectsPools;

        private void Awake()
        {
            Container.ContainerManager.AddOrReplace(this);

            effectsPools = new Dictionary<string, Pool.IPool<Effect>>();

            for (int i = 0; i < effects.Length; i++)
            {
                EffectData data = effects[i];

                // Dictionary.Add throws on a repeated key, so each id in the effects array must be
                // unique.
                effectsPools.Add(data.Id, Pool.PoolHelper.CreatePool(data.Effect, data.PreCreation));
            }
        }

        public void Play(string effectId)
        {
            // Plays at the world origin with identity rotation and no callback.
            PlayAtPosition(effectId, Vector3.zero);
        }

        public void PlayAtPosition(string effectId, Vector3 position, Action onComplete = null)
        {
            PlayAtPosition(effectId, position, Quaternion.identity, onComplete);
        }

        public void PlayAtPosition(string effectId, Vector3 position, Quaternion rotation, Action onComplete = null)
        {
            if (string.IsNullOrEmpty(effectId))
            {
                return;
            }

            Pool.IPool<Effect> pool;
            if (!effectsPools.TryGetValue(effectId, out pool) || pool == null)
            {
                return;
            }

            // The pool supplies the positioned instance. This method never puts it back;
            // Effect.RemoveObject does that.
            Effect effect = pool.GetItem(position, rotation);

            effect.Play(onComplete);
        }

        Type IContainerItem.ItemType => typeof(EffectsSystem);

        void IDisposable.Dispose()
        {
        }
    }
}
