/*
 * Starts the application. Awake lets the app run in the background, keeps the loading view alive
 * across scene loads and registers it in the container, then waits for the privacy policy status
 * event. Once that event arrives, the installer runs. When installation finishes, the installer is
 * disposed, an analytics event is logged and the main menu is loaded.
 */
using UnityEngine;
using SpilGames.Unity;
using SpilGames.Unity.Base.Implementations;
using Common.Tutorial;
using ColorSpin.Advertisement;
using Analytic;
using Container;

namespace ColorSpin.Application
{
    public sealed class ApplicationLauncher : MonoBehaviour
    {
        [SerializeField]
        private UI.SceneLoadingView sceneLoadingView;

        private ApplicationInstaller applicationInstaller;

        private void Awake()
        {
            UnityEngine.Application.runInBackground = true;

            DontDestroyOnLoad(sceneLoadingView.gameObject);
            Container.ContainerManager.Add<UI.SceneLoadingView>(sceneLoadingView);
            Spil.Instance.OnPrivacyPolicyStatus += OnPrivacyPolicyStatusGot;
        }

        /// <summary>
        /// The status value is ignored. The handler detaches itself, so only the first event starts
        /// an installation.
        /// </summary>
        private void OnPrivacyPolicyStatusGot(bool status)
        {
            Spil.Instance.OnPrivacyPolicyStatus -= OnPrivacyPolicyStatusGot;

            LaunchApplication();
        }

        public void LaunchApplication()
        {
            applicationInstaller = new ApplicationInstaller();

            applicationInstaller.InstallComplete += OnInstallComplete;
            applicationInstaller.Install();
        }

        private void OnInstallComplete()
        {
            // The handler detaches before disposing the installer, which in turn disposes its
            // state machine.
            applicationInstaller.InstallComplete -= OnInstallComplete;
            applicationInstaller.Dispose();

            Analytic.AnalyticsSender.LogEvent(AnalyticsEvents.PreloaderComplete);

            Application.Services.ScenesLoader.LoadScene(ApplicationScenes.MainMenu, false);
        }
    }
}
