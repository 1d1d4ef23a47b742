/*
 * Makes the object trail a target by replaying the target's positions after a fixed delay. Init
 * detaches it from its parent and fills a queue with the target's current position. Each frame
 * applies the oldest entry and appends the target's position, so the queue length stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Common.Components
{
	public class TailComponent : MonoBehaviour
	{
		[SerializeField]
		private Transform target;
		[SerializeField]
		private float length;

		private Queue<Vector3> positions;

		private IDisposable updater;

		private void OnDestroy()
		{
			Deinit();
		}

		public virtual void Init(Transform target, float length)
		{
			this.target = target;
			this.length = length;

			Init();
		}

		public virtual void Init()
		{
			transform.SetParent(null);

			// One slot per fixed step of length; e.g. length 0.5 and fixedDeltaTime 0.02 give 25
			// slots, so the object lags 25 updates behind the target.
			var capacity = Mathf.RoundToInt(length/Time.fixedDeltaTime);
			positions = new Queue<Vector3>(capacity);

			for (var i = 0; i < capacity; i++)
			{
				positions.Enqueue(target.position);
			}

			if (updater != null)
			{
				updater.Dispose();
			}

			updater = Observable.EveryGameObjectUpdate().Subscribe(_ => DoUpdate());
		}

		public virtual void Deinit()
		{
			if (updater != null)
			{
				updater.Dispose();
			}
		}

		private void DoUpdate()
		{
		    // A zero-capacity queue, from a very small length, leaves the object in place.
		    if (!positions.Any() || target == null)
				return;
			
			transform.position = positions.Dequeue();

			positions.Enqueue(target.position);
		}
	}
}
