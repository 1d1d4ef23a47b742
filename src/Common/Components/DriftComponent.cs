/*
 * Shows wheel particle effects while the followed transform turns sharply, extending the base
 * trail component. OnEnable caches both wheel systems' emission and velocity modules and switches
 * emission off. Each SmoothTilt call compares the yaw change since the previous call with the
 * inherited angle threshold. When the threshold is exceeded, emission turns on with a particle
 * speed scaled by the acceleration model's current speed.
 */
using Common.AccelerationSystem;
using UnityEngine;

namespace Common.Components
{
    public sealed class DriftComponent : TrailComponent 
    {
        [SerializeField]
        private ParticleSystem leftWheelEffect;
        [SerializeField]
        private ParticleSystem rightWheelEffect;
        [SerializeField]
        [Range(0,1)]
        private float minSpeedVelocityPercent = 0.33f;

        private IAccelerationModel accelerationModel;
        private float minVelocity;
        private float maxVelocity;

        private ParticleSystem.EmissionModule emissionLeft;
        private ParticleSystem.EmissionModule emissionRight;
        private ParticleSystem.VelocityOverLifetimeModule velocityLeft;
        private ParticleSystem.VelocityOverLifetimeModule velocityRight;

        protected override void OnEnable()
        {
            // Particle modules are handles onto their systems, so writing to these cached copies
            // changes the live effects.
            emissionLeft = leftWheelEffect.emission;
            emissionRight = rightWheelEffect.emission;
            velocityLeft = leftWheelEffect.velocityOverLifetime;
            velocityRight = rightWheelEffect.velocityOverLifetime;
            // The inspector-set speed multiplier serves as the maximum; the minimum is that times
            // minSpeedVelocityPercent, e.g. 6 * 0.33 = 1.98. It is read on the first enable only,
            // since SmoothTilt lowers the multiplier while drifting.
            if (maxVelocity == 0f)
                maxVelocity = velocityLeft.speedModifierMultiplier;
            minVelocity = maxVelocity * minSpeedVelocityPercent;
            emissionLeft.enabled = false;
            emissionRight.enabled = false;
        }

        private void OnDestroy()
        {
            Deinit();
        }

        public void Init(Transform targetTransform, IAccelerationModel accelerationModel)
        {
            // The acceleration model must be set before SmoothTilt runs, because SmoothTilt reads
            // its speeds.
            this.accelerationModel = accelerationModel;
            Init(targetTransform);
        }

        protected override void SmoothTilt()
        {
            // This fraction of the speed range is not clamped. With MinSpeed 10, MaxSpeed 30 and
            // CurrentSpeed 20 it is 0.5, which gives 1.98 + (6 - 1.98) * 0.5 = 3.99. Speeds
            // outside the range give particle speeds outside the limits.
            float percent = (accelerationModel.CurrentSpeed - accelerationModel.MinSpeed) / (accelerationModel.MaxSpeed - accelerationModel.MinSpeed);
            float velocity = minVelocity + (maxVelocity - minVelocity) * percent;
            // Yaw change since the last call, taken the short way across 0/360 degrees.
            float angleOffset = Mathf.DeltaAngle(targetTransform.localEulerAngles.y, lastAngle.y);
            if (Mathf.Abs(angleOffset) > angle)
            {
                emissionLeft.enabled = true;
                velocityLeft.speedModifierMultiplier = velocity;
                emissionRight.enabled = true;
                velocityRight.speedModifierMultiplier = velocity;
            }
            else
            {
                emissionLeft.enabled = false;
                emissionRight.enabled = false;
            }

            lastAngle = targetTransform.localEulerAngles;
        }
    }
}
