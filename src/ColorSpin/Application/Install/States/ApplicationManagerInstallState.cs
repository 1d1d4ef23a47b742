/*
 * An install step that builds the core services, registers them in the container, then reports
 * completion synchronously. ApplicationManager is created first, and its constructor reads the
 * saved settings and account. The purchases object is registered under the IStoreManager
 * interface, the key the installer looks up after authorization, next to AdvertisementManager.
 */
using Common.FSM;
using ColorSpin.Application;
using ColorSpin.Social;
using System;
using Container;

namespace ColorSpin.Application.Install.States
{
    public sealed class ApplicationManagerInstallState : IState
    {
        public event Action StateComplete = () => { };

        void IState.OnEnterState()
        {
            var applicationManager = new ApplicationManager();
            ContainerManager.Add<ApplicationManager>(applicationManager);

            var tutorialManager = new Common.Tutorial.TutorialManager();
            ContainerManager.Add<Common.Tutorial.TutorialManager>(tutorialManager);

            var adsManager = new Advertisement.AdvertisementManager();
            ContainerManager.Add<Advertisement.AdvertisementManager>(adsManager);

            var purchasesManager = new Common.Purchases.UnityPurchases();
            ContainerManager.Add<Common.Purchases.IStoreManager>(purchasesManager);

            var achievementsManager = new Common.Achievements.AchievementsManager();
            ContainerManager.Add<Common.Achievements.AchievementsManager>(achievementsManager);

            StateComplete.Invoke();
        }

        void IState.OnExitState()
        {

        }
    }
}
