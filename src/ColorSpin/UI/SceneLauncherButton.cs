/*
 * Loads the configured scene when the button is clicked. An Every3rdDeath interstitial can come
 * first, but only when showInterstitial is set and the ad manager reports ads as available and an
 * interstitial as needed. The ad is shown, then the manager is told through OnInterstitialShowen.
 * The scene load starts right away without waiting for the ad. Every branch ends by loading the
 * scene.
 */
using ColorSpin.Advertisement;
using ColorSpin.Application;
using ColorSpin.Application.Services;
using Container;
using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class SceneLauncherButton : MonoBehaviour
    {
        [SerializeField] private ApplicationScenes targetScene;
        [SerializeField] private bool ascyncLoad;
        [SerializeField] private bool showInterstitial;

        public void OnButtonClicked()
        {
            // The ad manager is looked up only after Contains confirms it is registered, because
            // the checks run left to right and stop at the first false.
            if (showInterstitial && ContainerManager.Contains<AdvertisementManager>() &&
                ContainerManager.Get<AdvertisementManager>().IsAvailable &&
                ContainerManager.Get<AdvertisementManager>().InterstitialNeed)
            {
                AdvertisementBase interstitial =
                    ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.Every3rdDeath);
                if (interstitial != null)
                {
                    interstitial.Show();
                    ContainerManager.Get<AdvertisementManager>().OnInterstitialShowen();
                    ScenesLoader.LoadScene(targetScene, ascyncLoad);
                }
                else
                {
                    ScenesLoader.LoadScene(targetScene, ascyncLoad);
                }
            }
            else
            {
                ScenesLoader.LoadScene(targetScene, ascyncLoad);
            }
        }
    }
}
