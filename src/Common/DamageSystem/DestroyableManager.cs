using System;
using System.Collections.Generic;
using Container;
using UnityEngine;

namespace Common.DamageSystem
{
    /// <summary>
    /// Keeps destroyable controllers by transform, in two maps kept in step as AccelerationManager
    /// does.
    /// </summary>
    public sealed class DestroyableManager : IContainerItem, IDisposable
    {
        readonly IDictionary<Transform, IDestroyableController> destroyableControllers = new Dictionary<Transform, IDestroyableController>();
        readonly IDictionary<IDestroyableController, Transform> destroyableTransforms = new Dictionary<IDestroyableController, Transform>();

        public bool IsRegistered(Transform target)
        {
            return target != null && destroyableControllers.ContainsKey(target);
        }

        /// <summary>
        /// Damages the target's model only when it is on the other side; says whether it did.
        /// </summary>
        public bool TakeDamage(Transform target, float damage, bool enemy)
        {
            IDestroyableController controller;
            if (target == null || !destroyableControllers.TryGetValue(target, out controller))
                return false;

            if (controller.DestroyableModel.Enemy == enemy)
                return false;

            controller.DestroyableModel.TakeDamage(damage);
            return true;
        }

        public void RegisterDestroyableController(IDestroyableController destroyableController, Transform target)
        {
            IDestroyableController previousController;
            if (destroyableControllers.TryGetValue(target, out previousController))
                destroyableTransforms.Remove(previousController);
            destroyableControllers[target] = destroyableController;
            destroyableTransforms[destroyableController] = target;
        }

        public void DeregisterDestroyableController(IDestroyableController destroyableController)
        {
            if (!destroyableTransforms.ContainsKey(destroyableController))
                return;

            destroyableControllers.Remove(destroyableTransforms[destroyableController]);
            destroyableTransforms.Remove(destroyableController);
        }

        Type IContainerItem.ItemType
        {
            get
            {
                return typeof(DestroyableManager);
            }
        }

        void IDisposable.Dispose()
        {
        }
    }
}
