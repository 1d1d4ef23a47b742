/*
 * The final install step. It creates an input manager, applies a virtual joystick strategy and
 * registers the manager in the container, then completes at once, which makes the installer raise
 * InstallComplete.
 */
using System;
using Common.FSM;
using ColorSpin.Application;
using ColorSpin.Social;
using Common.Serialization;
using Common.Control;
using Common.Control.Strategy;
using Container;

namespace ColorSpin.Application.Install.States
{
    public sealed class CreateInputStrategyState : IState
    {
        public event Action StateComplete = () => { };

        void IState.OnEnterState()
        {
            var inputManager = new InputManager();
            var strategy = new VirtualJoystickStrategy();
            inputManager.ApplyStrategy(strategy);

            ContainerManager.Add<InputManager>(inputManager);

            StateComplete.Invoke();
        }

        void IState.OnExitState()
        {

        }
    }
}
