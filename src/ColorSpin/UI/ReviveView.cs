/*
 * Revive offer shown after a failed level, paid for with a rewarded ad. RequestReward must run
 * before Show: it fetches the revive-offer ad, requests it, and sets isReady once the ad has
 * loaded. If no ad has loaded, Show cancels at once. Otherwise it fills in the level progress and
 * starts a countdown that runs every frame, and when the countdown reaches zero it counts as a
 * cancel. Reviving shows the ad. When the ad rewards, ReviveButtonClicked runs and the view hides;
 * when the ad closes, the cancel path runs. OnDisable drops the ad load callback, the countdown
 * and the back-button handler.
 */
using System;
using ColorSpin.Advertisement;
using Analytic;
using Common.GUI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class ReviveView : BaseTargetViewer<ReviveView.ReviveViewData>
    {
        [SerializeField] private PauseView pauseView;

        [SerializeField] private Text timer;
        [SerializeField] private Image timerImage;
        [SerializeField] private Text currentLevelText;
        [SerializeField] private Text nextLevelText;
        [SerializeField] private Text progressText;
        [SerializeField] private Text hitGoals;
        [SerializeField] private GameObject[] progressPoints;
        [SerializeField] private AnimatedBlocks animatedBlocks;
        [SerializeField] private GameObject progressInfo;
        /// <summary>
        /// Default length of the countdown in seconds. Awake replaces it with the global
        /// ReviveOfferTimer when an ApplicationManager is registered.
        /// </summary>
        [SerializeField] private float timerValue = 5;

        private AdvertisementBase rewardedAds;
        private IDisposable disposable;

        private bool isReady;
        /// <summary>
        /// Keeps the starting length, because timerValue counts down. Show resets timerValue from
        /// it, and the fill fraction divides by it.
        /// </summary>
        private float fullTimer;

        protected override void Awake()
        {
            base.Awake();
            if (Container.ContainerManager.Contains<Application.ApplicationManager>())
            {
                timerValue = Container.ContainerManager.Get<Application.ApplicationManager>().GlobalSettings
                    .ReviveOfferTimer;
            }

            fullTimer = timerValue;
        }

        private void OnDisable()
        {
            if (rewardedAds != null)
            {
                rewardedAds.OnAdLoaded = null;
            }

            disposable?.Dispose();
            NativeWindowView.OnBackButtonClicked = null;
        }

        public AdvertisementBase RequestReward(Action onReady)
        {
            // Cleared on every request, so a Show that comes before the new ad has loaded cancels
            // instead of showing.
            isReady = false;
            if (Container.ContainerManager.Contains<AdvertisementManager>())
            {
                rewardedAds =
                    Container.ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces
                        .ReviveOffer);
                if (rewardedAds != null)
                {
                    rewardedAds.OnAdLoaded = () =>
                    {
                        isReady = true;
                        onReady?.Invoke();
                    };

                    rewardedAds.RequestAd();
                }

                // Returns null when the manager has no ad for this place; in that case isReady
                // stays false.
                return rewardedAds;
            }

            return null;
        }

        public override void Show(ReviveViewData target)
        {
            timerValue = fullTimer;
            // Pads to two digits, so 5 gives "05" and 12 gives "12".
            timer.text = string.Format((timerValue < 10 ? "0{0}" : "{0}"), (int) fullTimer);
            timerImage.fillAmount = 1;
            NativeWindowView.OnBackButtonClicked = OnCancelButtonClicked;

            // Without a loaded ad, base.Show is skipped and the cancel callback gets true. A user
            // cancel passes false instead.
            if (!isReady)
            {
                target.CancelButtonClicked.Invoke(true);
            }
            else
            {
                animatedBlocks.Show();
                base.Show(target);

                if (progressInfo != null)
                {
                    progressInfo.SetActive(Target.LevelFailedViewData.Progress > 0);
                }

                AnalyticsSender.LogEvent(AnalyticsEvents.ReviveShow, AnalyticsParameters.LevelNumber,
                    (int) Target.LevelFailedViewData.CurrentLevel);

                // Progress 3 of 8 segments gives 3 * 1.0 / 8 * 100 = 37.5, which truncates to
                // "37%".
                progressText.text =
                    $"{(int) (Target.LevelFailedViewData.Progress * 1.0f / Target.LevelFailedViewData.SegmentCount * 100)}%";
                currentLevelText.text = Target.LevelFailedViewData.CurrentLevel.ToString();
                nextLevelText.text = Target.LevelFailedViewData.NextLevel.ToString();

                for (int i = 0; i < progressPoints.Length; i++)
                {
                    GameObject progressPoint = progressPoints[i];
                    // Point i is active when i is less than Progress, so progress 3 lights points
                    // 0, 1 and 2, and progress 0 lights none.
                    progressPoint.gameObject.SetActive(i <= Target.LevelFailedViewData.Progress - 1);
                }

                if (hitGoals != null)
                {
                    hitGoals.text = Target.LevelFailedViewData.HitGoals <= 0
                        ? string.Empty
                        : Target.LevelFailedViewData.HitGoals.ToString();
                }

                // The countdown ticks every frame until Hide, OnDisable or its own expiry disposes
                // it.
                disposable = Observable.EveryGameObjectUpdate().Subscribe(_ => DoUpdate());
            }
        }

        public sealed class ReviveViewData
        {
            public Action ReviveButtonClicked;
            public Action<bool> CancelButtonClicked;
            public LevelFailedView.LevelFailedViewData LevelFailedViewData;

            public ReviveViewData(Action reviveButtonClicked, Action<bool> cancelButtonClicked,
                LevelFailedView.LevelFailedViewData levelFailedViewData)
            {
                ReviveButtonClicked = reviveButtonClicked;
                CancelButtonClicked = cancelButtonClicked;
                LevelFailedViewData = levelFailedViewData;
            }
        }

        public override void Hide()
        {
            disposable?.Dispose();
            base.Hide();
        }

        public void OnReviveButtonClicked()
        {
            if (Target != null && Target.ReviveButtonClicked != null)
            {
                if (rewardedAds != null)
                {
                    // The reward and close callbacks are assigned just before the ad is shown,
                    // replacing any callbacks from an earlier click.
                    rewardedAds.OnAdRewarded = () =>
                    {
                        Target.ReviveButtonClicked.Invoke();
                        AnalyticsSender.LogEvent(AnalyticsEvents.ReviveAccept, AnalyticsParameters.LevelNumber,
                            (int) Target.LevelFailedViewData.CurrentLevel);
                        Hide();
                    };
                    rewardedAds.OnAdClosed = () => { OnCancelButtonClicked(); };

                    rewardedAds.Show();
                }
            }
        }

        public void OnCancelButtonClicked()
        {
            if (Target != null && Target.CancelButtonClicked != null)
            {
                // Target is copied to a local before Hide, so the callback and the analytics log
                // still use this data after Hide.
                ReviveViewData target = Target;
                Hide();
                target.CancelButtonClicked.Invoke(false);
                AnalyticsSender.LogEvent(AnalyticsEvents.ReviveClose, AnalyticsParameters.LevelNumber,
                    (int) target.LevelFailedViewData.CurrentLevel);
            }
        }

        private void DoUpdate()
        {
            // At expiry the subscription is disposed before the cancel runs, so the cancel fires
            // from this frame only.
            if (timerValue <= 0 && disposable != null)
            {
                disposable.Dispose();
                OnCancelButtonClicked();
            }
            else
            {
                // The shown number truncates: 4.7 seconds left shows "04". With 2.5 of 5 seconds
                // left, the image is half filled.
                timer.text = string.Format((timerValue < 10 ? "0{0}" : "{0}"), (int) timerValue);
                timerImage.fillAmount = timerValue / fullTimer;
                timerValue -= Time.deltaTime;
            }
        }
    }
}
