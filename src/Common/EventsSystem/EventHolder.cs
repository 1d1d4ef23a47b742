/*
 * Holds one shared event manager for each value type that meets the constraints. The manager is
 * created with the generic type's static state and exposed through the read-only Dispatcher.
 */
namespace Common.EventsSystem
{
    public sealed class EventHolder<TEventType> where TEventType : struct, System.IConvertible, System.IComparable,
        System.IFormattable
    {
        public static IEventManager<TEventType> Dispatcher
        {
            get { return dispatcher; }
        }

        private static IEventManager<TEventType> dispatcher = new EventManager<TEventType>();
    }
}
