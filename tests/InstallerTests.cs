/*
 * Runs the application installer from a fresh state and times when its InstallComplete event
 * fires, both with and without a stored logout flag. It checks which services the installer leaves
 * available in each case. It also drives the generic state machine with states that log their
 * entry and exit, checking that transitions follow the rules and the order of the callbacks.
 */
using System;
using System.Collections.Generic;
using ColorSpin.Advertisement;
using ColorSpin.Application;
using Common.Control;
using Common.FSM;
using Common.Purchases;
using Container;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class InstallerTests
    {
        public InstallerTests()
        {
            TestGame.Fresh();
        }

        /// <summary>
        /// The handler is attached before Install. ApplicationManager must be registered by the
        /// time Install returns, but completion must not have fired yet. The helper waits up to 15
        /// s, disposes the installer, and returns the Time.time at which completion fired.
        /// </summary>
        private static float InstallAndWait(ApplicationInstaller installer)
        {
            float? completedAt = null;
            installer.InstallComplete += () => completedAt = Time.time;
            installer.Install();
            Assert.True(ContainerManager.Contains<ApplicationManager>());
            Assert.Null(completedAt);
            Assert.True(TestGame.RunUntil(() => completedAt.HasValue, 15f));
            installer.Dispose();
            return completedAt.Value;
        }

        [Fact]
        public void AfterALogoutSignInAndTheStoreAreSkipped()
        {
            // With the logout flag set, install still completes in about 3 s, but advertisements
            // stay unavailable and the store is never initialized.
            PlayerPrefs.SetInt("logout", 1);

            float completedAt = InstallAndWait(new ApplicationInstaller());

            Assert.InRange(completedAt, 2.9f, 3.5f);
            Assert.True(ContainerManager.Contains<InputManager>());
            Assert.False(ContainerManager.Get<AdvertisementManager>().IsAvailable);
            Assert.False(ContainerManager.Get<IStoreManager>().IsInitialized);
        }

        [Fact]
        public void WithoutAPlayerSignInFailsAndTheStepEndsAtOnce()
        {
            // With no player, the failed sign-in stores the logout flag as 1, while advertisements
            // and the store still come up.
            float completedAt = InstallAndWait(new ApplicationInstaller());

            Assert.InRange(completedAt, 2.9f, 3.5f);
            Assert.Equal(1, PlayerPrefs.GetInt("logout", 0));
            Assert.True(ContainerManager.Get<AdvertisementManager>().IsAvailable);
            Assert.True(ContainerManager.Get<IStoreManager>().IsInitialized);
        }

        /// <summary>
        /// Logs its entry and exit, and raises StateComplete at once on entry.
        /// </summary>
        private sealed class RecordingState : IState
        {
            private readonly string name;
            private readonly List<string> log;

            public RecordingState(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
            }

            /// <summary>
            /// Starting from an empty delegate lets OnEnterState raise the event without a null
            /// check.
            /// </summary>
            public event Action StateComplete = () => { };

            public void OnEnterState()
            {
                log.Add("enter " + name);
                StateComplete();
            }

            public void OnExitState() => log.Add("exit " + name);
        }

        [Fact]
        public void MachineFiresOnlyByARuleAndExitsBeforeItEnters()
        {
            var log = new List<string>();
            var rules = new TransitionRules<ApplicationInstallStatesForTest>(new[]
            {
                new FSMRule<ApplicationInstallStatesForTest>(ApplicationInstallStatesForTest.A, ApplicationInstallStatesForTest.B),
                new FSMRule<ApplicationInstallStatesForTest>(ApplicationInstallStatesForTest.B, ApplicationInstallStatesForTest.C)
            });
            var machine = new BaseFSM<ApplicationInstallStatesForTest, IState>(rules, ApplicationInstallStatesForTest.A);
            var a = new RecordingState("A", log);
            var b = new RecordingState("B", log);
            machine.AddListener(a, ApplicationInstallStatesForTest.A);
            machine.AddListener(b, ApplicationInstallStatesForTest.B);
            machine.StateChanged += s => log.Add("changed");

            Assert.False(machine.CanFire(ApplicationInstallStatesForTest.C));
            // A target with no rule from the current state does nothing at all: no exit, no
            // StateChanged and no entry.
            machine.Fire(ApplicationInstallStatesForTest.C);
            Assert.Empty(log);

            machine.Fire(ApplicationInstallStatesForTest.B);
            // A transition runs in this order: exit the old state, then StateChanged, then enter
            // the new state. B raises StateComplete on entry, yet nothing further is logged, so
            // completion alone does not move the machine.
            Assert.Equal(new[] { "exit A", "changed", "enter B" }, log);
            Assert.True(machine.CanFire(ApplicationInstallStatesForTest.C));
            // Rules are one-way, so from B only C can be fired and A cannot.
            Assert.False(machine.CanFire(ApplicationInstallStatesForTest.A));
        }

        public enum ApplicationInstallStatesForTest
        {
            A,
            B,
            C
        }
    }
}
