/*
 * Wraps the SDK's interstitial ad and adds a load timeout. RequestAd arms a main-thread timer of
 * LOADING_TIMEOUT seconds that reports failure and disposes the wrapper, unless the ad starts
 * first; in that case the OnAdStarted callback cancels the timer.
 */
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using UniRx;
using UnityEngine;
using Data.Records;

namespace ColorSpin.Advertisement
{
    public sealed class AdvertisementInterstitial : AdvertisementBase
    {
        readonly AdvertisementRecord advertisementRecord;

        public AdvertisementInterstitial(AdvertisementRecord advertisementRecord, enumAdType adType) : base(adType)
        {
            this.advertisementRecord = advertisementRecord;

            Spil.Instance.OnAdAvailable += HandlAdsLoaded;
            Spil.Instance.OnAdNotAvailable += HandleAdsFailedToLoad;
            Spil.Instance.OnAdFinished += HandleAdsClosed;
            Spil.Instance.OnAdFinished += HandleAdsRewarded;
            Spil.Instance.OnAdStarted += HandleAdsStarted;
        }

        public override void RequestAd()
        {
            // The timeout is cancelled once the ad starts.
            OnAdStarted = delegate
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                    disposable = null;
                }
            };

            // A repeated request cancels the earlier timer, so only one timeout is pending at a
            // time.
            if (disposable != null)
                disposable.Dispose();

            disposable = Scheduler.Schedule(Scheduler.MainThread, Scheduler.MainThread.Now.AddSeconds(LOADING_TIMEOUT), _ =>
            {
                HandleAdsFailedToLoad(adType);
                // Dispose also clears every callback, so an SDK event that arrives after the
                // timeout fires nothing.
                Dispose();
            });
        }

        public override void Show()
        {
            Spil.Instance.ShowInterstitial(null);
        }

        public override void Hide()
        {

        }
    }
}
