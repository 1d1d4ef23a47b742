/*
 * Abstracts an input scheme as events that carry two manipulator directions and four button
 * presses. It also has a DoUpdate step and, through IDisposable, a Dispose method.
 */
using System;
using UnityEngine;

namespace Common.Control.Strategy
{
    public interface IControlStrategy : IDisposable
    {
        event Action<Vector2> LeftManipulatorDirectionChanged;

        event Action<Vector2> RightManipulatorDirectionChanged;

        event Action LeftButtonDown;

        event Action RightButtonDown;

        event Action AltLeftButtonDown;

        event Action AltRightButtonDown;

        void DoUpdate();
    }
}
