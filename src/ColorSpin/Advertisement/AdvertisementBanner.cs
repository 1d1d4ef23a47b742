/*
 * Wraps the SDK's banner ad in the shared AdvertisementBase callbacks: the constructor hooks the
 * SDK availability events to the base one-shot handlers, and request, show and hide each forward
 * to the matching banner call.
 */
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using UnityEngine;
using Data.Records;

namespace ColorSpin.Advertisement
{
    public sealed class AdvertisementBanner : AdvertisementBase
    {
        readonly AdvertisementRecord advertisementRecord;

        public AdvertisementBanner(AdvertisementRecord advertisementRecord, enumAdType adType) : base(adType)
        {
            this.advertisementRecord = advertisementRecord;

            // Only the availability events are hooked here; the base handlers filter them by this
            // banner's ad type.
            Spil.Instance.OnAdAvailable += HandlAdsLoaded;
            Spil.Instance.OnAdNotAvailable += HandleAdsFailedToLoad;
        }

        public override void RequestAd()
        {
            Spil.Instance.RequestBannerAd();
        }

        public override void Show()
        {
            Spil.Instance.ShowBannerAd();
        }

        public override void Hide()
        {
            Spil.Instance.HideBannerAd();
        }
    }
}
