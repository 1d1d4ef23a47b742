using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common.FSM
{
    /// <summary>
    /// One transition from each rule's From state to its To state.
    /// </summary>
    public sealed class FSMRule<T>
    {
        public FSMRule(T from, T to)
        {
            From = from;
            To = to;
        }

        public T From { get; private set; }

        public T To { get; private set; }
    }

    public sealed class TransitionRules<T>
    {
        private readonly List<FSMRule<T>> rules;

        public TransitionRules(IEnumerable<FSMRule<T>> rules)
        {
            this.rules = rules.ToList();
        }

        public bool IsAllowed(T from, T to)
        {
            return rules.Any(r => EqualityComparer<T>.Default.Equals(r.From, from) && EqualityComparer<T>.Default.Equals(r.To, to));
        }
    }

    /// <summary>
    /// Fire exits the current state's executor, makes the new state current, raises StateChanged,
    /// then enters the new executor, so a state that completes on entry can fire the next one.
    /// </summary>
    public sealed class BaseFSM<TStatesType, TStateExecutor> : IFiniteStateMachine<TStatesType, TStateExecutor>
        where TStatesType : struct, IComparable, IConvertible, IFormattable where TStateExecutor : IState
    {
        public event Action<TStateExecutor> StateChanged = e => { };

        private readonly TransitionRules<TStatesType> transitionRules;
        private readonly Dictionary<TStatesType, TStateExecutor> executors = new Dictionary<TStatesType, TStateExecutor>();
        private TStatesType currentState;

        public BaseFSM(TransitionRules<TStatesType> transitionRules, TStatesType initialState)
        {
            this.transitionRules = transitionRules;
            currentState = initialState;
        }

        public void AddListener(TStateExecutor stateExecutor, TStatesType state)
        {
            executors[state] = stateExecutor;
        }

        public bool CanFire(TStatesType state)
        {
            return transitionRules.IsAllowed(currentState, state);
        }

        public void Fire(TStatesType state)
        {
            if (!CanFire(state))
            {
                Debug.LogError(string.Format("Transition from {0} to {1} isn't allowed.", currentState, state));
                return;
            }

            TStateExecutor executor;
            if (executors.TryGetValue(currentState, out executor))
            {
                executor.OnExitState();
            }

            currentState = state;
            executors.TryGetValue(state, out executor);
            StateChanged(executor);

            if (executor != null)
            {
                executor.OnEnterState();
            }
        }

        public void Dispose()
        {
            TStateExecutor executor;
            if (executors.TryGetValue(currentState, out executor))
            {
                executor.OnExitState();
            }
            executors.Clear();
        }
    }
}
