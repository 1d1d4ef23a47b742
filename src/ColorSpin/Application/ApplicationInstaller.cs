/*
 * Runs application startup as a chain of states driven by a finite state machine keyed by
 * ApplicationInstallerStates. Install creates the states, attaches a completion handler to each,
 * registers the allowed transitions and listeners, then fires the first state. Each handler
 * detaches itself and fires the next state, giving the order ApplicationManagerInstall,
 * ConnectToServer, Authorization when chosen, AdsInstall, UpdateDatabase, CreateInputStrategy.
 * InstallComplete is raised when the last state completes, and Dispose releases the machine.
 */
using ColorSpin.Application.Install.States;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Common.FSM;
using Container;
using System;
using System.Collections.Generic;

namespace ColorSpin.Application
{
    public sealed class ApplicationInstaller : IDisposable
    {
        /// <summary>
        /// Starts as an empty delegate so Invoke never meets null when nobody has subscribed.
        /// </summary>
        public event Action InstallComplete = () => { };
        private Common.FSM.IFiniteStateMachine<ApplicationInstallerStates, IState> installerFSM;

        private IState applicationManagerInstallState;
        private IState connectToServerState;
        private IState adsInstallState;
        private IState authorizationState;
        private IState updateDatabaseState;
        private IState createInputStrategyState;

        public void Install()
        {
            applicationManagerInstallState = new ApplicationManagerInstallState();
            connectToServerState = new ConnectToServerState();
            adsInstallState = new AdsInstallState();
            authorizationState = new AuthorizationState();
            updateDatabaseState = new UpdateFirebaseDatabaseState();
            createInputStrategyState = new CreateInputStrategyState();

            // These handlers must be attached before the first Fire, because several states raise
            // StateComplete while still inside their own entry, and a later subscription would
            // miss it.
            applicationManagerInstallState.StateComplete += OnApplicationManagerInstall;
            connectToServerState.StateComplete += OnServerConnectionInstall;
            adsInstallState.StateComplete += OnAdsInstall;
            authorizationState.StateComplete += OnAuthorizate;
            updateDatabaseState.StateComplete += OnDatebaseInstall;
            createInputStrategyState.StateComplete += OnInputStrategyInstall;

            // Only these pairs are legal moves. ConnectToServer has two exits, Authorization or
            // AdsInstall, and both paths join at AdsInstall. The machine starts at None, so the
            // first Fire must target ApplicationManagerInstall.
            var transitionRules = new List<FSMRule<ApplicationInstallerStates>>
            {
                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.None, ApplicationInstallerStates.ApplicationManagerInstall),
                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.ApplicationManagerInstall, ApplicationInstallerStates.ConnectToServer),

                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.ConnectToServer, ApplicationInstallerStates.Authorization),
                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.ConnectToServer, ApplicationInstallerStates.AdsInstall),

                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.Authorization, ApplicationInstallerStates.AdsInstall),
                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.AdsInstall, ApplicationInstallerStates.UpdateDatabase),


                new FSMRule<ApplicationInstallerStates>(ApplicationInstallerStates.UpdateDatabase, ApplicationInstallerStates.CreateInputStrategy)
            };

            installerFSM = new BaseFSM<ApplicationInstallerStates, IState>(new TransitionRules<ApplicationInstallerStates>(transitionRules), ApplicationInstallerStates.None);
            installerFSM.AddListener(applicationManagerInstallState, ApplicationInstallerStates.ApplicationManagerInstall);
            installerFSM.AddListener(connectToServerState, ApplicationInstallerStates.ConnectToServer);
            installerFSM.AddListener(adsInstallState, ApplicationInstallerStates.AdsInstall);
            installerFSM.AddListener(authorizationState, ApplicationInstallerStates.Authorization);
            installerFSM.AddListener(updateDatabaseState, ApplicationInstallerStates.UpdateDatabase);
            installerFSM.AddListener(createInputStrategyState, ApplicationInstallerStates.CreateInputStrategy);

            installerFSM.Fire(ApplicationInstallerStates.ApplicationManagerInstall);
        }

        private void OnApplicationManagerInstall()
        {
            // Detaching first means a later StateComplete from the same state no longer reaches
            // this handler through the event.
            applicationManagerInstallState.StateComplete -= OnApplicationManagerInstall;
            installerFSM.Fire(ApplicationInstallerStates.ConnectToServer);
        }

        private void OnServerConnectionInstall()
        {
            connectToServerState.StateComplete -= OnServerConnectionInstall;
            // A missing key reads as 0, so a first launch goes through Authorization.
            // AuthorizationState stores 1 after a failed sign-in, and in this code only a
            // successful sign-in stores 0 again, which is reached only through Authorization. Once
            // the flag is 1, later launches skip straight to AdsInstall.
            if (PlayerPrefs.GetInt("logout", 0) == 0)
            {
                installerFSM.Fire(ApplicationInstallerStates.Authorization);
            }
            else
            {
                installerFSM.Fire(ApplicationInstallerStates.AdsInstall);
            }
        }

        private void OnAdsInstall()
        {
            adsInstallState.StateComplete -= OnAdsInstall;
            installerFSM.Fire(ApplicationInstallerStates.UpdateDatabase);
        }

        private void OnAuthorizate()
        {
            authorizationState.StateComplete -= OnAuthorizate;

            // Store setup runs only on the Authorization path. Ads are marked available at once.
            // When the store raises Initialized, availability becomes the inverse of the no-ads
            // purchase check: purchased gives false, not purchased gives true. The handler is
            // attached before Init so an Initialized raised during Init is not missed.
            if (ContainerManager.Contains<Common.Purchases.IStoreManager>())
            {
                ContainerManager.Get<Advertisement.AdvertisementManager>().IsAvailable = true;
                ContainerManager.Get<Common.Purchases.IStoreManager>().Initialized += () =>
                {
                    ContainerManager.Get<Advertisement.AdvertisementManager>().IsAvailable = !ContainerManager.Get<Common.Purchases.IStoreManager>().CheckPurchased("com.sylenix.colorspinhit.noads");
                };
                ContainerManager.Get<Common.Purchases.IStoreManager>().Init();
            }

            installerFSM.Fire(ApplicationInstallerStates.AdsInstall);
        }

        private void OnDatebaseInstall()
        {
            updateDatabaseState.StateComplete -= OnDatebaseInstall;
            installerFSM.Fire(ApplicationInstallerStates.CreateInputStrategy);
        }

        private void OnInputStrategyInstall()
        {
            createInputStrategyState.StateComplete -= OnInputStrategyInstall;
            // This is raised from within the last state's completion, which
            // CreateInputStrategyState fires during its own entry.
            InstallComplete.Invoke();
        }

        public void Dispose()
        {
            // The null-conditional covers Dispose being called before Install has run.
            installerFSM?.Dispose();
        }
    }
}
