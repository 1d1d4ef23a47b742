/*
 * Drives the inherited movement without player input by feeding one fixed direction each frame
 * into the base class's left manipulator handler, until Deinit or destruction.
 */
using System;
using Common.Control;
using UniRx;
using UnityEngine;

namespace Common.Components
{
    public sealed class AutoMoveComponent : MoveComponent
    {
        private IDisposable updater;

        private void OnDestroy()
        {
            Deinit();
        }

        public override void Init(Common.AccelerationSystem.IAccelerationModel accelerationModel, Vector2 direction)
        {
            this.accelerationModel = accelerationModel;

            if (updater != null)
            {
                updater.Dispose();
            }

            updater = Observable.EveryGameObjectUpdate().Subscribe(_ => OnLeftManipulatorDirectionChanged(direction));
        }

        public override void Deinit()
        {
            // The frame subscription is disposed before the base cleanup, so no direction is fed
            // afterwards.
            if (updater != null)
            {
                updater.Dispose();
            }
            base.Deinit();
        }
    }
}
