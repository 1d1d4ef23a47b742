/*
 * Cycles the mesh renderer's main texture through the source array, one step every swapDelay
 * seconds, on a UniRx main-thread schedule that each swap re-arms. Enabling starts a fresh
 * schedule and disabling disposes it, so at most one swap is pending.
 */
using System;
using UnityEngine;
using UniRx;

namespace Common.Components
{
	public sealed class RendrerTextureSwapComponent : MonoBehaviour
	{
		[SerializeField]
		private MeshRenderer meshRenderer;
		[SerializeField]
		private Texture[] source;
		[SerializeField]
		private float swapDelay;

		private int current;
		private IDisposable scheduler;

		private void OnEnable()
		{
			if (scheduler != null)
			{
				scheduler.Dispose();
			}
			scheduler = Scheduler.Schedule(Scheduler.MainThread, Scheduler.MainThread.Now.AddSeconds(swapDelay), _ => Swap());
		}

		private void OnDisable()
		{
			if (scheduler != null)
			{
				scheduler.Dispose();
			}
		}

		private void Swap()
		{
			// Wraps to 0 after the last texture; since current starts at 0, three textures show in
			// the order 1, 2, 0, 1.
			current++;
			if (current >= source.Length)
			{
				current = 0;
			}
			meshRenderer.material.mainTexture = source[current];
			if (scheduler != null)
			{
				scheduler.Dispose();
			}
			scheduler = Scheduler.Schedule(Scheduler.MainThread, Scheduler.MainThread.Now.AddSeconds(swapDelay), _ => Swap());
		}
	}
}
