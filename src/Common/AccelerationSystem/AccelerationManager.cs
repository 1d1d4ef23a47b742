/*
 * Registry that maps scene transforms to their acceleration controllers and scales a target's
 * speed through its controller. Two dictionaries hold the mapping in both directions, so a
 * controller can be deregistered without knowing its transform, and registration keeps the two as
 * inverses of each other. Calls for an unregistered transform do nothing or return false.
 */
using System;
using System.Collections.Generic;
using Container;
using UnityEngine;

namespace Common.AccelerationSystem
{
    public sealed class AccelerationManager :  IContainerItem, IDisposable
    {
        /// <summary>
        /// Scratch slot reused by the lookups below; it is reset before each use and carries no
        /// meaning between calls.
        /// </summary>
        private IAccelerationController accelerationController;

        readonly IDictionary<Transform, IAccelerationController> accelerationControllers;
        readonly IDictionary<IAccelerationController, Transform> accelerationTransforms;

        public AccelerationManager()
        {
            accelerationControllers = new Dictionary<Transform, IAccelerationController>();
            accelerationTransforms = new Dictionary<IAccelerationController, Transform>();
        }

        public bool CheckRegistered(Transform target)
        {
            return target != null && accelerationControllers.ContainsKey(target);
        }

        public bool TryGetAccelerationModel(Transform target, out IAccelerationModel accelerationModel)
        {
            // No null guard is made here, so target must not be null, since a dictionary lookup
            // with a null key throws.
            accelerationController = null;

            if(accelerationControllers.TryGetValue(target, out accelerationController))
            {
                accelerationModel = accelerationController.AccelerationModel;
                return true;
            }

            accelerationModel = null;

            return false;
        }

        public void Accelerate(Transform target, float accelerationPercentage)
        {
            if (target == null)
                return;

            accelerationController = null;
            if (accelerationControllers.TryGetValue(target, out accelerationController))
                accelerationController.Accelerate(accelerationController.AccelerationModel.CurrentSpeed + accelerationController.AccelerationModel.CurrentSpeed * accelerationPercentage);
        }

        public void Decelerate(Transform target, float accelerationPercentage)
        {
            if (target == null)
                return;

            accelerationController = null;
            if (accelerationControllers.TryGetValue(target, out accelerationController))
                accelerationController.Accelerate(accelerationController.AccelerationModel.CurrentSpeed - accelerationController.AccelerationModel.CurrentSpeed * accelerationPercentage);
        }

        public void RegisterAccelerationController(IAccelerationController accelerationController, Transform target)
        {
            // Re-registering a transform replaces its controller and drops the old controller's
            // reverse entry, so deregistering the old one leaves the new mapping in place.
            IAccelerationController previousController;
            if (accelerationControllers.TryGetValue(target, out previousController))
                accelerationTransforms.Remove(previousController);
            accelerationControllers[target] = accelerationController;
            accelerationTransforms[accelerationController] = target;
        }

        public void DeregisterAccelerationController(IAccelerationController accelerationController)
        {
            // An unknown controller is ignored, so repeated deregistration is a no-op.
            if (!accelerationTransforms.ContainsKey(accelerationController))
                return;

            var target = accelerationTransforms[accelerationController];
            // Both directions are removed so the two maps stay inverse.
            accelerationControllers.Remove(target);
            accelerationTransforms.Remove(accelerationController);
        }

        Type IContainerItem.ItemType
        {
            get
            {
                // The container sees this item under its concrete type.
                return typeof(AccelerationManager);
            }
        }

        void IDisposable.Dispose()
        {
        }
    }
}
