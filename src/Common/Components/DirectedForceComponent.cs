/*
 * Moves a rigidbody in a fixed direction by overwriting its velocity each frame with that
 * direction times the acceleration model's current speed. Speed changes in the model therefore
 * take effect on the next frame. Init starts this; Deinit stops it and halts the body.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components
{
    [RequireComponent(typeof(Rigidbody))]
    public sealed class DirectedForceComponent : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody unitRigidbody;

        private Common.AccelerationSystem.IAccelerationModel accelerationModel;

        private IDisposable updater;

        private void Awake()
        {
            if (unitRigidbody == null)
            {
                unitRigidbody = GetComponent<Rigidbody>();
            }
        }

        private void OnDestroy()
        {
            Deinit();
        }

        //  Используется, когда нужно, чтобы объект двигался в определенном направлении, но под силой.
        public void Init(Common.AccelerationSystem.IAccelerationModel accelerationModel, Vector3 direction)
        {
            unitRigidbody.velocity = Vector3.zero;
            this.accelerationModel = accelerationModel;

            if (updater != null)
            {
                updater.Dispose();
            }

            updater = Observable.EveryGameObjectUpdate().Subscribe(_ => Move(direction));
        }

        public void Deinit()
        {
            if (updater != null)
            {
                updater.Dispose();
            }
            unitRigidbody.velocity = Vector3.zero;
        }

        private void Move(Vector3 direction)
        {
            // The direction is not normalized, so its length scales the speed: (0, 0, 2) with a
            // current speed of 5 gives a velocity of (0, 0, 10).
            unitRigidbody.velocity = direction * accelerationModel.CurrentSpeed;
        }
    }
}
