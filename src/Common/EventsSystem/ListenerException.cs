/*
 * Declares three exception types, one each for listener, broadcast and invalid generic type
 * errors. Each carries only the message passed to Exception.
 */
using System;

namespace Common.EventsSystem
{
    public class ListenerException : Exception
    {
        public ListenerException(string msg) : base(msg)
        {
        }
    }

    public class BroadcastException : Exception
    {
        public BroadcastException(string msg) : base(msg)
        {
        }
    }

    public class InvalidGenericTypeException : Exception
    {
        public InvalidGenericTypeException(string msg) : base(msg)
        {
        }
    }
}
