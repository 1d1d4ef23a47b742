/*
 * Pairs a damageable model with a disposable controller that exposes it. The model tracks health
 * and enemy status, takes damage, can revive, and has events for health changes and destruction.
 */
using System;

namespace Common.DamageSystem
{
    public interface IDestroyableModel
    {
        event Action HealthChanged;

        event Action Destroyed;

        bool Enemy { get; }

        float Health { get; }

        void TakeDamage(float damage);

        void Revive();
    }

    public interface IDestroyableController : IDisposable
    {
        IDestroyableModel DestroyableModel { get; }
    }
}
