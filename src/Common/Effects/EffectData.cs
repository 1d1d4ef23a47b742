/*
 * Serializable entry pairing an id with an effect and the PreCreation count used when
 * EffectsSystem builds that effect's pool.
 */
using Common.Pool;
using System;
using UnityEngine;

namespace Common.Effects
{
    [Serializable]
    public sealed class EffectData
    {
        public string Id;
        public int PreCreation;
        public Effect Effect;
    }
}
