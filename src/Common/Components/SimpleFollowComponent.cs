/*
 * Copies a target's world position onto this object on each tick of a given observable, or on
 * every frame when none is given. Re-running Init replaces the subscription, Deinit and OnDestroy
 * dispose it, and a missing target skips the tick.
 */
using System;
using UnityEngine;
using UniRx;

namespace Common.Components
{
	public class SimpleFollowComponent : MonoBehaviour
	{
		[SerializeField]
		private Transform target;

		private IDisposable updater;

		private void OnDestroy()
		{
			Deinit();
		}

		public virtual void Init(Transform target, IObservable<long> observable)
		{
			this.target = target;

			if (updater != null)
			{
				updater.Dispose();
			}

			if (observable == null)
			{
				observable = Observable.EveryGameObjectUpdate();
			}

			updater = observable.Subscribe(_ => DoUpdate());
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
			if (target == null)
				return;

			transform.position = target.position;
		}
	}
}
