/*
 * Eases this object toward a local offset of (0, depth, 0) while a target transform yaws by at
 * least angle degrees in one frame, and back toward the local origin otherwise. Enabling calls
 * Init when carTransform is assigned, which subscribes SmoothTilt to LateUpdate, and disabling or
 * destroying disposes that subscription.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components
{
	public class TrailComponent : MonoBehaviour
	{
		[SerializeField]
		protected float depth = 1.8f;
		[SerializeField]
		protected float angle = 2f;
		[SerializeField]
		protected float smooth = 10;

		[SerializeField]
		protected Transform carTransform;
		protected Transform targetTransform;

		private IDisposable updater;
		protected Vector3 lastAngle = Vector3.zero;

		protected virtual void OnEnable()
		{
			if (carTransform != null)
			{
				Init(carTransform);
			}
		}

		protected virtual void OnDisable()
		{
			Deinit();
		}

		private void OnDestroy()
		{
			Deinit();
		}

		public virtual void Init(Transform targetTransform)
		{
			this.targetTransform = targetTransform;

			if (updater != null)
			{
				updater.Dispose();
			}

			updater = Observable.EveryLateUpdate().Subscribe(_ => SmoothTilt());
		}

		public virtual void Deinit()
		{
			if (updater != null)
			{
				updater.Dispose();
			}
		}

		protected virtual void SmoothTilt()
		{
			// The yaw change is taken the short way across 0/360 degrees.
			var angleOffset = Mathf.DeltaAngle(targetTransform.localEulerAngles.y, lastAngle.y);
			// The threshold applies per frame, not per second; at 50 frames per second the default
			// of 2 degrees means turning at 100 degrees per second or faster.
			if (Mathf.Abs(angleOffset) >= angle)
				transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(0, depth, 0), Time.deltaTime * smooth);
			else
				transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * smooth);
			// Stored after the comparison so the next frame measures only its own change.
			lastAngle = targetTransform.localEulerAngles;
		}
	}
}
