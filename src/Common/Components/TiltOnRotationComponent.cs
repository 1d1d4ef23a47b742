/*
 * Turns this object about its local y axis in proportion to how far a target transform, the parent
 * by default, yawed since the last frame. The turn eases back as that yaw rate falls. Enabling
 * calls Init, which subscribes SmoothTilt to LateUpdate, and disabling or destroying disposes it.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components
{
	public sealed class TiltOnRotationComponent : MonoBehaviour
	{
		[SerializeField]
		private float tiltAngle = 10;
		[SerializeField]
		private float speed = 2;
		[SerializeField]
		private Transform targetTransform;

		private IDisposable updater;
		private Vector3 lastAngle = Vector3.zero;

		private void OnEnable()
		{
			if (targetTransform == null)
			{
				targetTransform = transform.parent;
			}

			Init(targetTransform);
		}

		private void OnDisable()
		{
			Deinit();
		}

		private void OnDestroy()
		{
			Deinit();
		}

		public void Init(Transform targetTransform)
		{
			this.targetTransform = targetTransform;

			if (updater != null)
			{
				updater.Dispose();
			}

			// The first SmoothTilt compares against the target's angle now, so it starts level.
			lastAngle = targetTransform.localEulerAngles;

			updater = Observable.EveryLateUpdate().Subscribe(_ => SmoothTilt());
		}

		public void Deinit()
		{
			if (updater != null)
			{
				updater.Dispose();
			}
		}

		private void SmoothTilt()
		{
			// DeltaAngle(current, last) is last minus current, so negating it gives this frame's
			// yaw change; with tiltAngle 10, a 2 degree turn aims at 20 degrees.
			var yAngle = -Mathf.DeltaAngle(targetTransform.localEulerAngles.y, lastAngle.y)*tiltAngle;
			var target = Quaternion.Euler(0, yAngle, 0);
			// Each frame closes only part of the gap; deltaTime 0.02 and speed 2 move 4% of the
			// way toward the target.
			transform.localRotation = Quaternion.Lerp(transform.localRotation, target, Time.deltaTime * speed);
			lastAngle = targetTransform.localEulerAngles;
		}
	}
}
