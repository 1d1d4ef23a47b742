/*
 * Slows whatever enters its trigger by handing the entering transform and the configured
 * percentage to the AccelerationManager, only between Init and Deinit.
 */
using Container;
using Common.AccelerationSystem;
using UnityEngine;

namespace Common.Components
{
    public sealed class DecelerationTrigger : MonoBehaviour
    {

        [SerializeField]
        private float decelerationPercentage;
        [SerializeField]
        private bool inited;

        public void Init(float decelerationPercentage)
        {
            this.decelerationPercentage = decelerationPercentage;
            inited = true;
        }

        public void Deinit()
        {
            inited = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            // The manager is looked up on every entry, so one registered after Init is still used;
            // without it, entries are ignored.
            if (!inited || !ContainerManager.Contains<AccelerationManager>())
            {
                return;
            }
            AccelerationManager accelerationManager = ContainerManager.Get<AccelerationManager>();
            accelerationManager.Decelerate(other.transform, decelerationPercentage);
        }
    }
}
