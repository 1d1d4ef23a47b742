/*
 * Anything held in the container reports its Type and can be disposed.
 */
using System;

namespace Container
{
    public interface IContainerItem : IDisposable
    {
        Type ItemType { get; }
    }
}
