/*
 * Ramps a speed from a start value to a target over successive frames, reporting each value
 * through SpeedChanged and raising AccelerationComplete at the end. Init starts or restarts the
 * ramp; Deinit or destroying the object stops it.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components
{
    public class AccelerationComponent : MonoBehaviour
    {
        public event Action<float> SpeedChanged = a => {};
        public event Action AccelerationComplete = () => {};

        private IDisposable updater;

        private void OnDestroy()
        {
            Deinit();
        }

        public virtual void Init(float current, float targetSpeed, float accelerationSpeed)
        {
            float timer = 0f;
            float interpolatedSpeed = current;

            if (updater != null)
            {
                updater.Dispose();
            }

            updater = Observable.EveryGameObjectUpdate().Subscribe(_ =>
            {
                timer += Time.deltaTime;
                // Lerp clamps its parameter at 1, so the ramp lasts 1/accelerationSpeed seconds.
                // With accelerationSpeed 0.5, a ramp from 0 to 10 gives 5 after one second and 10
                // after two.
                interpolatedSpeed = Mathf.Lerp(current, targetSpeed, timer * accelerationSpeed);
                SpeedChanged(interpolatedSpeed);
                // The target is reached when the interpolation parameter reaches 1, whether the
                // speed rises or falls; the updater stops then, so AccelerationComplete fires once.
                if (timer * accelerationSpeed >= 1f)
                {
                    current = targetSpeed;
                    updater.Dispose();
                    AccelerationComplete();
                }
            });
        }

        public virtual void Deinit()
        {
            if (updater != null)
            {
                updater.Dispose();
            }
        }
    }
}
