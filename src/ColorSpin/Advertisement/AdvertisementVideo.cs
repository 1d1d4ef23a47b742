/*
 * Wraps a rewarded video placement around the Spil SDK singleton. Construction subscribes the
 * inherited handlers to its ad events, RequestAd and Show forward to the SDK with null arguments,
 * and Hide does nothing.
 */
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.DataObjects;
using UnityEngine;
using Data.Records;

namespace ColorSpin.Advertisement
{
    public sealed class AdvertisementVideo : AdvertisementBase
    {
        private readonly AdvertisementRecord advertisementRecord;

        public AdvertisementVideo(AdvertisementRecord advertisementRecord, enumAdType adType) : base(adType)
        {
            this.advertisementRecord = advertisementRecord;

            SpilGames.Unity.Spil.Instance.OnAdAvailable += HandlAdsLoaded;
            SpilGames.Unity.Spil.Instance.OnAdNotAvailable += HandleAdsFailedToLoad;
            // OnAdFinished gets two handlers, so one finished ad runs both the close and the
            // reward handling.
            SpilGames.Unity.Spil.Instance.OnAdFinished += HandleAdsClosed;
            SpilGames.Unity.Spil.Instance.OnAdFinished += HandleAdsRewarded;
        }

        public override void RequestAd()
        {
            SpilGames.Unity.Spil.Instance.RequestRewardVideo(null, null);
        }

        public override void Show()
        {
            SpilGames.Unity.Spil.Instance.PlayVideo(null, null);
        }

        public override void Hide()
        {
        }
    }
}
