/*
 * Shows the level-failed screen and sends the back button to the main menu. Show requests a bottom
 * banner when ads are available, and fills in the level numbers, percentage, progress points and
 * goal-hit count. It also points NativeWindowView.OnBackButtonClicked at the lobby handler, and
 * OnDestroy clears that handler again. Leaving through OnLobbyButtonClicked restores the time
 * scale and may show an interstitial on the way to the menu.
 */
using System;

using ColorSpin.Application;
using ColorSpin.Application.Services;
using ColorSpin.Advertisement;

using Container;
using Common.GUI;

using DG.Tweening;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class LevelFailedView : BaseTargetViewer<LevelFailedView.LevelFailedViewData>
    {
        #region Fields

        [SerializeField]
        private Text currentLevelText;

        [SerializeField]
        private Text nextLevelText;

        [SerializeField]
        private Text progressText;

        [SerializeField]
        private Text hitGoals;

        [SerializeField]
        private DOTweenAnimation progressAnimation;

        [SerializeField]
        private GameObject[] progressPoints;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("CSharp.Analyzers", "CA1001", Justification = "Unneedeed.")]
        private IDisposable disposable;
        /// <summary>
        /// The banner is requested in Show and hidden in Hide. It stays null when ads are
        /// unavailable.
        /// </summary>
        private AdvertisementBase bottomMenuBanner;
        #endregion

        #region Methods
        protected override void OnDestroy()
        {
            if (disposable != null) {
                disposable.Dispose();
            }
            // Clearing the static handler sends later back presses to NativeWindowView's default
            // exit dialog, instead of into this destroyed view.
            NativeWindowView.OnBackButtonClicked = null;
            base.OnDestroy();
        }

        public override void Show(LevelFailedViewData target)
        {
            base.Show(target);
            if (ContainerManager.Contains<AdvertisementManager>() && ContainerManager.Get<AdvertisementManager>().IsAvailable) {
                // Called on every failed-level Show while ads are available, before the banner is
                // requested.
                ContainerManager.Get<AdvertisementManager>().IncreaseCoefficientCounter();
                bottomMenuBanner = ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.DefaultBanner);

                if (bottomMenuBanner != null) {
                    bottomMenuBanner.RequestAd();
                    // The banner shows itself once its ad has loaded.
                    bottomMenuBanner.OnAdLoaded = bottomMenuBanner.Show;
                }
            }

            // Float division keeps the fraction and the int cast truncates it. For example, a
            // Progress of 2 out of 3 segments gives 66.666..., which shows as 66%.
            progressText.text = $"{(int)((float)Target.Progress / Target.SegmentCount * 100f)}%";

            if (progressAnimation != null) {
                // The animation replays only when some progress was made.
                if (Target.Progress > 0) {
                    progressAnimation.DORestart(false);
                }
            }

            currentLevelText.text = Target.CurrentLevel.ToString();
            nextLevelText.text = Target.NextLevel.ToString();

            for (int i = 0; i < progressPoints.Length; i++) {
                var item = progressPoints[i];
                // Point i is active when i is less than Progress, so Progress 2 lights points 0
                // and 1. Progress beyond the array length has no further effect.
                item.gameObject.SetActive(i <= Target.Progress - 1);
            }

            if (hitGoals != null) {
                hitGoals.text = Target.HitGoals <= 0 ? string.Empty : Target.HitGoals.ToString();
            }
            NativeWindowView.OnBackButtonClicked = OnLobbyButtonClicked;
        }

        public override void Hide()
        {
            if (disposable != null) {
                disposable.Dispose();
            }
            if (bottomMenuBanner != null) {
                bottomMenuBanner.Hide();
            }
            base.Hide();
        }

        public void OnLobbyButtonClicked()
        {
            Time.timeScale = 1f;
            // An interstitial is shown only when ads are available and the manager reports that
            // one is due. Otherwise, or if no ad exists for that place, control falls through to a
            // plain menu load.
            if (ContainerManager.Contains<AdvertisementManager>() && ContainerManager.Get<AdvertisementManager>().IsAvailable && ContainerManager.Get<AdvertisementManager>().InterstitialNeed) {
                var ad = ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.Every3rdDeath);

                if (ad != null) {
                    // The menu load starts before the ad is shown, and afterwards the manager is
                    // told that an interstitial was shown.
                    ScenesLoader.LoadScene(ApplicationScenes.MainMenu, true);
                    ad.Show();
                    ContainerManager.Get<AdvertisementManager>().OnInterstitialShowen();
                    return;
                }
            }
            ScenesLoader.LoadScene(ApplicationScenes.MainMenu, true);
        }
        #endregion

        #region Nested Types

        public sealed class LevelFailedViewData
        {
            #region Fields

            public readonly uint CurrentLevel;
            public readonly uint NextLevel;
            /// <summary>
            /// Counts the segments reached. It drives both the percentage and how many progress
            /// points light up.
            /// </summary>
            public readonly int Progress;
            public readonly int SegmentCount;
            public readonly int HitGoals;

            #endregion

            #region Constructors

            public LevelFailedViewData(uint currentLevel, uint nextLevel, int progress, int segmentsCount, int hitGoals)
            {
                CurrentLevel = currentLevel;
                NextLevel = nextLevel;
                Progress = progress;
                SegmentCount = segmentsCount;
                HitGoals = hitGoals;
            }

            #endregion
        }

        #endregion
    }
}
