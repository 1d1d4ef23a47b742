/*
 * A sign-in step with a timeout. On entry it schedules StateComplete on the main thread after
 * TIMEOUT seconds, activates the Play Games platform and asks the local user to authenticate.
 * Success copies the social user id into the player account and fetches the remote account by that
 * id, completing after the fetch. Failure stores the logout flag and completes at once.
 * OnExitState disposes the pending timer.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Common.FSM;
using ColorSpin.Application;
using ColorSpin.Social;
using UniRx;
using Common.KeyValueOnlineStorage;
using Container;

namespace ColorSpin.Application.Install.States
{
    public sealed class AuthorizationState : IState
    {
        public event Action StateComplete = () => { };

        private IDisposable disposable;
        private const float TIMEOUT = 7;

        void IState.OnEnterState()
        {
            // The event's current delegate is passed as a value, so the timer calls the
            // subscribers present at this moment, including the installer's handler.
            disposable = Scheduler.Schedule(Scheduler.MainThread, Scheduler.MainThread.Now.AddSeconds(TIMEOUT), StateComplete);

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            UnityEngine.Social.localUser.Authenticate((bool success, string error) =>
            {
                if (success)
                {
                    var account = ContainerManager.Get<ApplicationManager>().PlayerAccount;
                    account.SetPlayerId(UnityEngine.Social.localUser.id);

                    OnUserDataAvailable();

                    PlayerPrefs.SetInt("logout", 0);
                }
                else
                {
                    PlayerPrefs.SetInt("logout", 1);
                    StateComplete.Invoke();
                }

                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogError(error);
                }
            });
        }

        private void OnUserDataAvailable()
        {
            // If no ApplicationManager is registered, this returns without completing, which
            // leaves the timeout to finish the step.
            if (!ContainerManager.Contains<ApplicationManager>())
            {
                return;
            }

            var account = ContainerManager.Get<ApplicationManager>().PlayerAccount;

            KeyValueService.GetValueAsync(account.PlayerId, (bool success, string value) =>
            {
                if (success)
                {
                    // A successful fetch merges the remote account into the local one. A failed
                    // fetch pushes the local account up instead.
                    ContainerManager.Get<ApplicationManager>().UpdatePlayerAccount(value);
                }
                else
                {
                    ContainerManager.Get<ApplicationManager>().SavePlayerAccount();
                }

                StateComplete.Invoke();
            });
        }

        void IState.OnExitState()
        {
            disposable?.Dispose();
        }
    }
}
