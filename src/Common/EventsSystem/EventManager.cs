using System;
using System.Collections.Generic;

namespace Common.EventsSystem
{
    public interface IEventManager<TEventType> where TEventType : struct, IConvertible, IComparable, IFormattable
    {
        void AddListener(TEventType eventType, Action listener);

        void RemoveListener(TEventType eventType, Action listener);

        void Broadcast(TEventType eventType);
    }

    public sealed class EventManager<TEventType> : IEventManager<TEventType> where TEventType : struct, IConvertible, IComparable, IFormattable
    {
        private readonly Dictionary<TEventType, Action> listeners = new Dictionary<TEventType, Action>();

        public void AddListener(TEventType eventType, Action listener)
        {
            Action current;
            listeners.TryGetValue(eventType, out current);
            listeners[eventType] = current + listener;
        }

        public void RemoveListener(TEventType eventType, Action listener)
        {
            Action current;
            if (listeners.TryGetValue(eventType, out current))
            {
                listeners[eventType] = current - listener;
            }
        }

        public void Broadcast(TEventType eventType)
        {
            Action current;
            if (listeners.TryGetValue(eventType, out current) && current != null)
            {
                current();
            }
        }
    }
}
