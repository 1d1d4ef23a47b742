/*
 * Pairs a target object with a Type that describes it.
 */
using System;

namespace Common.GUI
{
    public interface IViewerTarget
    {
        Type TargetType { get; }

        object Target { get; }
    }
}
