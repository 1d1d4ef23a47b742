/*
 * Holds the shared callback slots and event filters for SDK ad wrappers. Subclasses subscribe the
 * protected handlers to SDK events. Each handler checks that the event belongs to this wrapper's
 * ad type, invokes its matching callback and then nulls it, so a callback fires at most once per
 * assignment and must be set again before the next request. Dispose cancels any pending scheduled
 * work held in disposable and clears all callbacks.
 */
using System;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using UnityEngine;
using Data.Records;

namespace ColorSpin.Advertisement
{
    public abstract class AdvertisementBase : IDisposable
    {
        public Action OnAdLoaded;
        public Action OnAdFailedToLoad;
        public Action OnAdOpening;
        public Action OnAdStarted;
        public Action OnAdClosed;
        public Action OnAdRewarded;
        public Action OnAdCompleted;

        /// <summary>
        /// Pending timeout or other scheduled work; subclasses replace it, and Dispose cancels it.
        /// </summary>
        protected IDisposable disposable;

        protected readonly enumAdType adType;

        /// <summary>
        /// Seconds a request may wait before the interstitial wrapper reports a failure.
        /// </summary>
        protected const float LOADING_TIMEOUT = 7f;
        protected const string NON_PERSONILIZED_ADS_VALUE = "1";
        protected const string NON_PERSONILIZED_ADS_KEY = "npa";

        public enumAdType AdType { get { return adType; } }

        public abstract void Show();
        public abstract void Hide();
        public abstract void RequestAd();

        protected AdvertisementBase(enumAdType adType)
        {
            this.adType = adType;
        }

        protected void HandlAdsLoaded(enumAdType adType)
        {
            // An event matches when its type equals this wrapper's, or when this wrapper is an
            // interstitial and the event carries the enum's default value; for example, an
            // interstitial wrapper also accepts a default-typed availability event.
            if ((this.adType == adType) || (this.adType == enumAdType.Interstitial && adType == default(enumAdType)))
            {
                if (OnAdLoaded != null)
                {
                    OnAdLoaded();
                    OnAdLoaded = null;
                }
            }
        }

        protected void HandleAdsFailedToLoad(enumAdType adType)
        {
            if ((this.adType == adType) || (this.adType == enumAdType.Interstitial && adType == default(enumAdType)))
            {
                if (OnAdFailedToLoad != null)
                {
                    OnAdFailedToLoad();
                    OnAdFailedToLoad = null;
                }
            }
        }

        protected void HandleAdsOpened(enumAdType adType)
        {
            if ((this.adType == adType) || (this.adType == enumAdType.Interstitial && adType == default(enumAdType)))
            {
                if (OnAdOpening != null)
                {
                    OnAdOpening();
                    OnAdOpening = null;
                }
            }
        }

        protected void HandleAdsStarted(enumAdType adType)
        {
            if ((this.adType == adType) || (this.adType == enumAdType.Interstitial && adType == default(enumAdType)))
            {
                if (OnAdStarted != null)
                {
                    OnAdStarted();
                    OnAdStarted = null;
                }
            }
        }

        protected void HandleAdsClosed(SpilAdFinishedResponse response)
        {
            // A finish of this ad's type without a reward counts as closed; one with a reward goes
            // to OnAdRewarded instead.
            if (OnAdClosed != null && response.reward == null && response.type == adType)
            {
                OnAdClosed();
                OnAdClosed = null;
            }
        }

        protected void HandleAdsRewarded(SpilAdFinishedResponse response)
        {
            // This mirrors HandleAdsClosed: only a finish that carries a reward and matches this
            // type fires OnAdRewarded.
            if (OnAdRewarded != null && response.reward != null && response.type == adType)
            {
                OnAdRewarded();
                OnAdRewarded = null;
            }
        }

        protected void HandleAdsCompleted(SpilAdFinishedResponse response)
        {
            // No type or reward check is made here, so any finish fires OnAdCompleted once.
            if (OnAdCompleted != null)
            {
                OnAdCompleted();
                OnAdCompleted = null;
            }
        }

        public virtual void Dispose()
        {
            // Cancels a pending scheduled callback before the callback slots are emptied.
            if (disposable != null)
                disposable.Dispose();

            OnAdLoaded = null;
            OnAdFailedToLoad = null;
            OnAdOpening = null;
            OnAdStarted = null;
            OnAdClosed = null;
            OnAdRewarded = null;
            OnAdCompleted = null;
        }
    }
}
