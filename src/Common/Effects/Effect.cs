/*
 * Base class for pooled effects. Play takes an optional completion callback and stores it for
 * subclasses. RemoveObject clears that callback and hands the instance back to its owning pool, if
 * one has been set.
 */
using Common.Pool;
using System;
using UnityEngine;

namespace Common.Effects
{
    public abstract class Effect : MonoBehaviour, IItemPool<Effect>
    {
        public IPool<Effect> ExpandablePool { get; set; }

        public abstract float Duration { get; }
        
        protected Action onComplete;

        public virtual void Play(Action onComplete)
        {
            this.onComplete = onComplete;
            // The callback is stored before the subclass Play runs, so a subclass that schedules
            // completion, such as CompositeEffect, can read it.
            Play();
        }

        public abstract void Play();

        public void Init()
        {
        }

        public void RemoveObject()
        {
            onComplete = null;
            if (ExpandablePool != null)
            {
                ExpandablePool.PutBack(this);
            }
        }

        public abstract void Stop();
    }
}
