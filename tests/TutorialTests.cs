/*
 * Tests TutorialManager on its own, without starting the game. The constructor registers the
 * prefabs and places an ApplicationManager and a virtual-joystick InputManager in the container,
 * which the tutorial steps read. Dispose resets the stick axis, which Fresh does not clear.
 */
using System;
using ColorSpin.Application;
using Common.Control;
using Common.Control.Strategy;
using Common.EventsSystem;
using Common.Tutorial;
using Container;
using Example;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    public sealed class TutorialTests : IDisposable
    {
        public TutorialTests()
        {
            TestGame.Fresh();
            Prefabs.Register();
            ContainerManager.Add(new ApplicationManager());
            var input = new InputManager();
            input.ApplyStrategy(new VirtualJoystickStrategy());
            ContainerManager.Add(input);
        }

        public void Dispose()
        {
            // The axis keeps its value between tests, so leaving it at 1 would complete the next
            // Input step at once.
            CrossPlatformInputManager.SetAxis(InputManager.LEFT_HORIZONTAL_AXIS_NAME, 0f);
            TestGame.AssertNoExceptions();
        }

        [Fact]
        public void AnInputStepIsShownUntilTheStickMovesThenSavedAndNeverCreatedAgain()
        {
            var tutorial = new TutorialManager();
            int completed = 0;

            // The step is created and shown, and a frame without stick movement does not complete
            // it.
            Assert.True(tutorial.CreateTutorialStep(TutorialSteps.Input, () => completed++));
            Assert.NotNull(Game.Find("TutorialStepView(Clone)"));
            EngineHost.Frame(0.1f);
            Assert.Equal(0, completed);

            // Pushing the stick completes the step within one frame. The callback runs once, the
            // view goes away and the step is saved in the account.
            CrossPlatformInputManager.SetAxis(InputManager.LEFT_HORIZONTAL_AXIS_NAME, 1f);
            EngineHost.Frame(0.1f);
            Assert.Equal(1, completed);
            Assert.Null(Game.Find("TutorialStepView(Clone)"));
            Assert.True(ContainerManager.Get<ApplicationManager>().PlayerAccount.IsTutorialStepCompleted(TutorialSteps.Input));

            // A completed step is not created again, yet its callback still runs at once, bringing
            // the count to 2.
            Assert.False(tutorial.CreateTutorialStep(TutorialSteps.Input, () => completed++));
            Assert.Equal(2, completed);
        }

        [Fact]
        public void AnUpgradeStepCompletesOnTheUpgradeEvent()
        {
            var tutorial = new TutorialManager();
            Assert.True(tutorial.CreateTutorialStep(TutorialSteps.Upgrade));
            Assert.False(ContainerManager.Get<ApplicationManager>().PlayerAccount.IsTutorialStepCompleted(TutorialSteps.Upgrade));

            // The Upgrade step completes on the CarUpgrade event alone and removes its view.
            EventHolder<GlobalEvents>.Dispatcher.Broadcast(GlobalEvents.CarUpgrade);
            Assert.True(ContainerManager.Get<ApplicationManager>().PlayerAccount.IsTutorialStepCompleted(TutorialSteps.Upgrade));
            Assert.Null(Game.Find("TutorialStepView(Clone)"));
        }
    }
}
