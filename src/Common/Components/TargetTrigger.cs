/*
 * Calls a callback only when the configured target's own transform enters this object's trigger
 * collider, and ignores other colliders. Deinit clears both fields, so later entries do nothing
 * until Init runs again.
 */
using System;
using UnityEngine;

namespace Common.Components
{
	public sealed class TargetTrigger : MonoBehaviour
	{
		private Transform target;
		private Action onTargetDetected;

		public void Init(Transform target, Action onTargetDetected)
		{
			this.target = target;
			this.onTargetDetected = onTargetDetected;
		}

		public void Deinit()
		{
			target = null;
			onTargetDetected = null;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (target == null)
				return;

			if (onTargetDetected != null && target == other.transform)
			{
				onTargetDetected();
			}
		}
	}
}
