/*
 * Deals damage to objects that enter its trigger, but only to those registered with the
 * DestroyableManager. The configured amount is scaled by speed through DamageAdapter and passed on
 * with the enemy flag. Init supplies the amount, the side and an optional callback, which runs
 * only when TakeDamage reports true.
 */
using System;
using Container;
using Common.DamageSystem;
using UnityEngine;

namespace Common.Components
{
    [RequireComponent(typeof(Collider))]
    public sealed class DamageTrigger : MonoBehaviour
    {
        [SerializeField]
        private float damageAmount;

        [SerializeField] 
        private bool inited;

        [SerializeField] 
        private bool enemy;

        private Action<Transform> onDamageSomething;

        private DestroyableManager destroyableManager;
        private readonly DamageAdapter damageAdapter = new DamageAdapter();

        public void Init(float damageAmount, bool enemy, Action<Transform> onDamageSomething = null)
        {
            this.damageAmount = damageAmount;
            this.enemy = enemy;
            this.onDamageSomething = onDamageSomething;
            inited = true;

            // The manager is looked up once here. If none is registered at Init, the trigger stays
            // inert until Init is called again.
            if (ContainerManager.Contains<DestroyableManager>())
            {
                destroyableManager = ContainerManager.Get<DestroyableManager>();
            }
        }

        public void Deinit()
        {
            inited = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!inited || destroyableManager == null)
            {
                return;
            }
            // Objects that are not registered are ignored, with no damage and no callback.
            if (!destroyableManager.IsRegistered(other.transform))
            {
                return;
            }

            float newDamage = damageAdapter.AdaptBySpeed(other.transform, transform, damageAmount);
            if (destroyableManager.TakeDamage(other.transform, newDamage, enemy))
            {
                if (onDamageSomething != null)
                {
                    onDamageSomething(other.transform);
                }
            }
        }
    }
}
