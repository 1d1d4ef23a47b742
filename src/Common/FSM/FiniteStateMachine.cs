/*
 * Defines a state machine keyed by enum-like value types. Each IState executor is registered
 * against one state with AddListener. CanFire lets callers test a state before Fire, and
 * StateChanged carries the new executor.
 */
using System;

namespace Common.FSM
{
    public interface IState
    {
        event Action StateComplete;

        void OnEnterState();

        void OnExitState();
    }

    /// <summary>
    /// The struct, IComparable, IConvertible and IFormattable constraints admit any enum, but
    /// primitive structs such as int also satisfy them.
    /// </summary>
    public interface IFiniteStateMachine<in TStatesType, TStateExecutor> : IDisposable where TStatesType : struct, IComparable, IConvertible, IFormattable where TStateExecutor : IState
    {
        event Action<TStateExecutor> StateChanged;

        void AddListener(TStateExecutor stateExecutor, TStatesType state);

        bool CanFire(TStatesType state);

        void Fire(TStatesType state);
    }
}
