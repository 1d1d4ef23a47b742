// Stand-in for the UniRx library (namespace UniRx): per-frame observables, value watching, main
// thread schedulers counted in frame time, and disposables, driven by the engine stand-in's frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public enum FrameCountType
    {
        Update
    }

    public interface IScheduler
    {
        DateTimeOffset Now { get; }

        IDisposable Schedule(Action action);

        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public static partial class Scheduler
    {
        private static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>Counts delays in game time (scaled by Time.timeScale).</summary>
        public static readonly IScheduler MainThread = new FrameScheduler(false);

        /// <summary>Counts delays in real frame time.</summary>
        public static readonly IScheduler MainThreadIgnoreTimeScale = new FrameScheduler(true);

        /// <summary>The frame clock: the start time plus the real time of the frames run so far.</summary>
        public static DateTimeOffset Now => Epoch.AddSeconds(Time.unscaledTime);

        public static IDisposable Schedule(this IScheduler scheduler, DateTimeOffset dueTime, Action action) =>
            scheduler.Schedule(dueTime - scheduler.Now, action);

        public static IDisposable Schedule(this IScheduler scheduler, DateTimeOffset dueTime, Action<Action<DateTimeOffset>> action)
        {
            var group = new CompositeDisposable();
            void Run()
            {
                action(next => group.Add(scheduler.Schedule(next, Run)));
            }
            group.Add(scheduler.Schedule(dueTime, Run));
            return group;
        }

        private sealed class FrameScheduler : IScheduler
        {
            private readonly bool ignoreTimeScale;
            private readonly object gate = new object();
            private readonly List<ScheduledItem> items = new List<ScheduledItem>();
            private readonly List<Action> queued = new List<Action>();

            public FrameScheduler(bool ignoreTimeScale)
            {
                this.ignoreTimeScale = ignoreTimeScale;
                EngineHost.AfterUpdate += Tick;
                EngineHost.Resetting += () =>
                {
                    items.Clear();
                    lock (gate) queued.Clear();
                };
            }

            public DateTimeOffset Now => Scheduler.Now;

            /// <summary>Safe from any thread: the action runs on the next frame.</summary>
            public IDisposable Schedule(Action action)
            {
                lock (gate) queued.Add(action);
                return Disposable.Empty;
            }

            public IDisposable Schedule(TimeSpan dueTime, Action action)
            {
                var item = new ScheduledItem { Left = (float)dueTime.TotalSeconds, Action = action };
                items.Add(item);
                return Disposable.Create(() => item.Cancelled = true);
            }

            private void Tick()
            {
                List<Action> now;
                lock (gate)
                {
                    now = queued.ToList();
                    queued.Clear();
                }
                now.ForEach(a => a());
                float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                foreach (var item in items.ToList())
                {
                    item.Left -= delta;
                    if (item.Cancelled || item.Left > 1e-5f) continue;
                    items.Remove(item);
                    item.Cancelled = true;
                    try
                    {
                        item.Action();
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
                items.RemoveAll(i => i.Cancelled);
            }

            private sealed class ScheduledItem
            {
                public float Left;
                public Action Action;
                public bool Cancelled;
            }
        }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = Create(() => { });

        public static IDisposable Create(Action dispose) => new AnonymousDisposable(dispose);

        private sealed class AnonymousDisposable : IDisposable
        {
            private Action dispose;

            public AnonymousDisposable(Action dispose) { this.dispose = dispose; }

            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }
    }

    public sealed class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();
        private bool disposed;

        /// <summary>Once disposed, whatever is added is disposed at once.</summary>
        public void Add(IDisposable item)
        {
            if (disposed) item.Dispose();
            else disposables.Add(item);
        }

        public void Clear()
        {
            var items = disposables.ToList();
            disposables.Clear();
            items.ForEach(d => d.Dispose());
        }

        public void Dispose()
        {
            disposed = true;
            Clear();
        }
    }

    public static class Observable
    {
        private static readonly List<IObserver<long>> updateObservers = new List<IObserver<long>>();
        private static readonly List<IObserver<long>> lateUpdateObservers = new List<IObserver<long>>();

        static Observable()
        {
            EngineHost.AfterUpdate += () => Publish(updateObservers);
            EngineHost.AfterLateUpdate += () => Publish(lateUpdateObservers);
            EngineHost.Resetting += () =>
            {
                updateObservers.Clear();
                lateUpdateObservers.Clear();
            };
        }

        private static void Publish(List<IObserver<long>> observers)
        {
            foreach (var observer in observers.ToList())
            {
                if (!observers.Contains(observer)) continue;
                try
                {
                    observer.OnNext(Time.frameCount);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        public static IObservable<long> EveryGameObjectUpdate() => new FrameObservable(updateObservers);

        public static IObservable<long> EveryLateUpdate() => new FrameObservable(lateUpdateObservers);

        /// <summary>Publishes the current value when subscribed, then each change seen by the frame loop;
        /// stops when a Unity source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source,
            Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update,
            bool fastDestroyCheck = false) where TSource : class
        {
            return new AnonymousObservable<TProperty>(observer =>
            {
                var comparer = EqualityComparer<TProperty>.Default;
                TProperty last = propertySelector(source);
                observer.OnNext(last);
                IDisposable subscription = null;
                subscription = EveryGameObjectUpdate().Subscribe(_ =>
                {
                    if (source is UnityEngine.Object unityObject && unityObject == null)
                    {
                        subscription.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    var current = propertySelector(source);
                    if (comparer.Equals(current, last)) return;
                    last = current;
                    observer.OnNext(current);
                });
                return subscription;
            });
        }

        private sealed class FrameObservable : IObservable<long>
        {
            private readonly List<IObserver<long>> observers;

            public FrameObservable(List<IObserver<long>> observers) { this.observers = observers; }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                observers.Add(observer);
                return Disposable.Create(() => observers.Remove(observer));
            }
        }

        private sealed class AnonymousObservable<T> : IObservable<T>
        {
            private readonly Func<IObserver<T>, IDisposable> subscribe;

            public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

            public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new ActionObserver<T>(onNext));

        private sealed class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> onNext;
            private bool stopped;

            public ActionObserver(Action<T> onNext) { this.onNext = onNext; }

            public void OnNext(T value)
            {
                if (!stopped) onNext(value);
            }

            public void OnError(Exception error) => Debug.LogException(error);

            public void OnCompleted() => stopped = true;
        }
    }
}
