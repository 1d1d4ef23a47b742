/*
 * An install step that does no work and reports completion as soon as it is entered.
 */
using System;
using Common.FSM;

namespace ColorSpin.Application.Install.States
{
    public sealed class AdsInstallState : IState
    {
        public event Action StateComplete = () => { };

        void IState.OnEnterState()
        {
            StateComplete.Invoke();
        }

        void IState.OnExitState()
        {

        }
    }
}
