/*
 * Runs the main menu scene. Awake resets the time scale and requests a bottom banner when ads are
 * available. It also counts launches for the rate-us popup, sets the background colour and hides a
 * loading view if one is registered. The button handlers switch between the menu buttons and
 * settings, hiding the banner while settings are open and showing it again afterwards. Other
 * handlers set the application's game mode. The static firstLaunch flag survives scene reloads, so
 * launches are counted only on the first Awake in a process.
 */
using ColorSpin.Advertisement;

using UnityEngine;

using Container;

using ColorSpin.Social;
using ColorSpin.Application;
using SpilGames.Unity;
using Common.GUI;
using UniRx;

namespace ColorSpin.UI
{
    public sealed class MainMenuView : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private SettingsView settingsView;
        [SerializeField]
        private GameObject endlessModeButton;
        [SerializeField]
        private GameObject buttons;
        [SerializeField]
        private PopupView popupView;
        [SerializeField]
        private CrossPromoView crossPromoView;

        /// <summary>
        /// It is static, so it keeps its value across scene loads and resets only when the process
        /// restarts.
        /// </summary>
        private static bool firstLaunch = true;

        AdvertisementBase bottomMenuBanner;
        #endregion

        #region Methods

        private void Awake()
        {
            Time.timeScale = 1f;
            if (ContainerManager.Contains<AdvertisementManager>() && ContainerManager.Get<AdvertisementManager>().IsAvailable) {
                bottomMenuBanner = ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.DefaultBanner);

                if (bottomMenuBanner != null) {
                    bottomMenuBanner.RequestAd();
                    // The banner shows itself as soon as its ad loads, unless HideMenuAds clears
                    // this callback first.
                    bottomMenuBanner.OnAdLoaded = bottomMenuBanner.Show;
                }
            }

            if (ContainerManager.Contains<ApplicationManager>()) {
                PlayerAccount account = ContainerManager.Get<ApplicationManager>().PlayerAccount;
                if (firstLaunch) {
                    // Seeds the counter at 0. A stored value of -1 skips both the counting and the
                    // popup.
                    if (!PlayerPrefs.HasKey("rateUs")) {
                        PlayerPrefs.SetInt("rateUs", 0);
                    }
                    if (PlayerPrefs.GetInt("rateUs") != -1) {
                        int i = PlayerPrefs.GetInt("rateUs");
                        i++;
                        // The count goes up before the check. So the first counted launch stores 1
                        // and shows nothing, and the second stores 2 and shows the popup.
                        PlayerPrefs.SetInt("rateUs", i);
                        // Show after 2nd entrance and every second entrance
                        if (i == 2 || i % 2 == 0) {
                            popupView.OnRatePopUp();
                        }
                    }
                }
            }

            BackgroundView.CurrentColor = new Color32(84, 152, 153, 255);
            if (ContainerManager.Contains<SceneLoadingView>()) {
                ContainerManager.Get<SceneLoadingView>().Hide();
            }
            // The flag is cleared after the first Awake whether or not an ApplicationManager was
            // present, so later menu visits never count.
            firstLaunch = false;
        }

        private void OnDisable()
        {
            HideMenuAds();
        }

        public void ShowSettings()
        {
            settingsView.Show();
            HideMenuAds();
            buttons.SetActive(false);
            crossPromoView.gameObject.SetActive(false);
        }

        public void HideSettings()
        {
            settingsView.Hide();
            ShowMenuAds();
            buttons.SetActive(true);
            crossPromoView.gameObject.SetActive(true);
        }

        public void OnLevelButtonClicked()
        {
            HideMenuAds();

            if (ContainerManager.Contains<ApplicationManager>()) {
                // The mode is stored on the ApplicationManager; nothing is set if none is
                // registered.
                ContainerManager.Get<ApplicationManager>().CurrentMode = ColorSpinApplication.GameModes.Simple;
            }
        }

        public void OnEndlessButtonClicked()
        {
            HideMenuAds();
            if (ContainerManager.Contains<ApplicationManager>()) {
                ContainerManager.Get<ApplicationManager>().CurrentMode = ColorSpinApplication.GameModes.Endless;
            }
        }

        public void ShowPrivacyPolicySettings()
        {
            Spil.Instance.ShowPrivacyPolicySettings();
        }

        private void ShowMenuAds()
        {
            if (bottomMenuBanner != null) {
                bottomMenuBanner.Show();
            }
        }

        private void HideMenuAds()
        {
            if (bottomMenuBanner != null) {
                // A banner still loading is not shown over what comes next.
                bottomMenuBanner.OnAdLoaded = null;
                bottomMenuBanner.Hide();
            }
        }

        public void OnTestButtonClicked()
        {
            // Erases every PlayerPrefs key, including the rate-us counter, then reloads the menu
            // scene.
            PlayerPrefs.DeleteAll();
            ColorSpin.Application.Services.ScenesLoader.LoadScene(ApplicationScenes.MainMenu, false);
        }

        #endregion
    }
}
