/*
 * Plays a serialized list of child effects together. When the longest child duration has passed,
 * it fires the completion callback and returns itself to its pool. Only one scheduled timer is
 * held at a time: replaying or stopping cancels it, and destruction disposes it.
 */
using Common.Pool;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Common.Effects
{
    public sealed class CompositeEffect : Effect
    {
        [SerializeField] private List<Effect> effects = new List<Effect>();
        private float duration;
        public override float Duration => duration;
        
        private IDisposable disposable;

        private void Awake()
        {
            // Computed once in Awake from the child durations, so the list needs at least one
            // child here, because Max over an empty float sequence throws.
            duration = effects.Select(effect => effect.Duration).Max();
        }
        
        private void OnDestroy()
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        public override void Play()
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Play();
            }
            disposable = Scheduler.Schedule(Scheduler.MainThread, Scheduler.Now.AddSeconds(Duration), _ =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                // The callback is cleared right after it fires, so it runs at most once for each
                // Play(Action).
                onComplete = null;
                RemoveObject();
            });
            
        }

        public override void Stop()
        {
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Stop();
            }
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
