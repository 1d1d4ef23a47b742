/*
 * Settings panel with the sound and music toggles, the device id, Google Play login and logout,
 * achievements and a home button. OnEnable takes the settings from the ApplicationManager, or
 * makes a new ApplicationSettings when none is registered. It then rewires the toggle buttons and
 * refreshes the sprites and buttons. When a pauseView is assigned, the panel swaps the native
 * back-button handler between Show and Hide and drives the pause through
 * pauseView.OnApplicationFocus. Settings are saved through the ApplicationManager on both disable
 * and destroy.
 */
using ColorSpin.Advertisement;
using Analytic;
using ColorSpin.Application;
using ColorSpin.Application.Install.States;
using ColorSpin.Application.Services;
using Common.Achievements;
using Common.FSM;
using Common.GUI;
using Common.Purchases;
using Container;
using UnityEngine;
using SocialAPI = UnityEngine.Social;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class SettingsView : BaseViewer
    {
        [SerializeField] private Button soundButton;
        [SerializeField] private Button musicButton;
        [SerializeField] private Sprite soundOnSprite;
        [SerializeField] private Sprite soundOffSprite;
        [SerializeField] private Text deviceIdText;
        [SerializeField] private PauseView pauseView;
        [SerializeField] private AnimatedBlocks animatedBlocks;
        [SerializeField] private GameObject loginButton;
        [SerializeField] private GameObject logoutButton;
        [SerializeField] private GameObject achievementsButton;

        private ApplicationSettings applicationSettings;

        private void OnEnable()
        {
            deviceIdText.text = string.Format($"{SystemInfo.deviceUniqueIdentifier}");
            if (ContainerManager.Contains<ApplicationManager>())
            {
                applicationSettings = ContainerManager.Get<ApplicationManager>().ApplicationSettings;
            }
            else
            {
                applicationSettings = new ApplicationSettings();
            }

            // Runtime listeners are removed before each one is added, so repeated enables don't
            // stack handlers that would flip a setting twice per click.
            soundButton.onClick.RemoveAllListeners();
            soundButton.onClick.AddListener(OnSoundButtonCliuck);
            musicButton.onClick.RemoveAllListeners();
            musicButton.onClick.AddListener(OnMusicButtonCliuck);

            ApplySettings();

            if (pauseView != null)
            {
                // While the panel is enabled but hidden, the back button opens it.
                NativeWindowView.OnBackButtonClicked = Show;
            }

            UpdateButtons();
        }

        public override void Show()
        {
            animatedBlocks.Show();
            base.Show();
            if (pauseView != null)
            {
                NativeWindowView.OnBackButtonClicked = Hide;
                // Show passes false and Hide passes true, so the pause follows whether the panel
                // is open.
                pauseView.OnApplicationFocus(false);
                // Show adds this handler and Hide removes it, so a second Show without a Hide
                // subscribes it twice.
                pauseView.PauseStateChanged += OnPauseStatusChanged;
            }
        }

        public override void Hide()
        {
            if (pauseView != null)
            {
                NativeWindowView.OnBackButtonClicked = Show;
                pauseView.OnApplicationFocus(true);
                pauseView.PauseStateChanged -= OnPauseStatusChanged;
            }

            base.Hide();
        }

        public void OnHomeButtonClicked()
        {
            ScenesLoader.LoadScene(ApplicationScenes.MainMenu, true);
        }

        public void OnLogout()
        {
            // The PlayerPrefs "logout" flag is 1 after a logout and 0 after a login, and it is
            // written even when the authentication state doesn't change.
            PlayerPrefs.SetInt("logout", 1);
            if (SocialAPI.localUser.authenticated)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                UpdateButtons();
            }
        }

        public void OnLogin()
        {
            PlayerPrefs.SetInt("logout", 0);
            if (!SocialAPI.localUser.authenticated)
            {
                // Runs the authorization state directly. When it completes, the buttons are
                // refreshed and the store is initialized.
                IState authorizationState = new AuthorizationState();
                authorizationState.StateComplete += () =>
                {
                    UpdateButtons();
                    if (ContainerManager.Contains<IStoreManager>())
                    {
                        // This handler is attached before Init, and then sets ad availability to
                        // whether the no-ads product is not owned. A new handler is added on every
                        // completed login.
                        ContainerManager.Get<IStoreManager>().Initialized += () =>
                        {
                            ContainerManager.Get<AdvertisementManager>().IsAvailable =
                                !ContainerManager.Get<IStoreManager>().CheckPurchased("com.sylenix.colorspinhit.noads");
                        };
                        ContainerManager.Get<IStoreManager>().Init();
                    }
                };
                authorizationState.OnEnterState();
            }
        }

        public void OnAchievementsButtonClicked()
        {
            if (ContainerManager.Contains<AchievementsManager>())
            {
                ContainerManager.Get<AchievementsManager>().LoadAchievements();
            }
        }

        private void UpdateButtons()
        {
            // The login and logout buttons are toggled only when both are assigned, and they
            // always show opposite states.
            if (loginButton != null && logoutButton != null)
            {
                loginButton.gameObject.SetActive(!SocialAPI.localUser.authenticated);
                logoutButton.gameObject.SetActive(SocialAPI.localUser.authenticated);
            }

            if (achievementsButton != null)
            {
                achievementsButton.SetActive(SocialAPI.localUser.authenticated);
            }
        }

        private void OnDisable()
        {
            if (ContainerManager.Contains<ApplicationManager>())
            {
                // Saves the settings whenever the panel is disabled, so toggle changes are kept.
                ContainerManager.Get<ApplicationManager>().SaveApplicationSettings();
            }
        }

        protected override void OnDestroy()
        {
            if (ContainerManager.Contains<ApplicationManager>())
            {
                ContainerManager.Get<ApplicationManager>().SaveApplicationSettings();
            }

            base.OnDestroy();
        }

        public void OnSoundButtonCliuck()
        {
            applicationSettings.IsSoundsOn = !applicationSettings.IsSoundsOn;
            ApplySettings();
        }

        public void OnMusicButtonCliuck()
        {
            applicationSettings.IsMusicOn = !applicationSettings.IsMusicOn;
            ApplySettings();
        }

        private void ApplySettings()
        {
            soundButton.image.sprite = applicationSettings.IsSoundsOn ? soundOnSprite : soundOffSprite;
            // The music button uses the same on and off sprites as the sound button.
            musicButton.image.sprite = applicationSettings.IsMusicOn ? soundOnSprite : soundOffSprite;
        }

        private void OnPauseStatusChanged(bool isPaused)
        {
            if (pauseView == null)
            {
                return;
            }

            // Whenever pauseView reports that the pause ended while this handler is attached,
            // OnApplicationFocus(false) is applied again, the same call Show makes.
            if (!isPaused)
            {
                pauseView.OnApplicationFocus(false);
            }
        }
    }
}
