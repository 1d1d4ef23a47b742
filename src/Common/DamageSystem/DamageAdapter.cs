using Common.AccelerationSystem;
using Container;
using UnityEngine;

namespace Common.DamageSystem
{
    public sealed class DamageAdapter
    {
        /// <summary>
        /// Scales the damage by the source's current speed when the source is registered with the
        /// acceleration manager; otherwise the damage is left as it is.
        /// </summary>
        public float AdaptBySpeed(Transform target, Transform source, float damage)
        {
            IAccelerationModel accelerationModel;
            if (ContainerManager.Contains<AccelerationManager>()
                && ContainerManager.Get<AccelerationManager>().CheckRegistered(source)
                && ContainerManager.Get<AccelerationManager>().TryGetAccelerationModel(source, out accelerationModel))
            {
                return damage * accelerationModel.CurrentSpeed;
            }

            return damage;
        }
    }
}
