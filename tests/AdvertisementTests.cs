/*
 * Checks AdvertisementManager: which ad type serves each place, when an interstitial falls due,
 * and how one interstitial handles a load timeout and a show. Time advances through EngineHost.Run
 * in fixed steps.
 */
using ColorSpin.Advertisement;
using ColorSpin.Application;
using Container;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class AdvertisementTests
    {
        public AdvertisementTests()
        {
            TestGame.Fresh();
        }

        [Fact]
        public void EachPlaceGetsTheAdOfItsRecordOnThisPlatform()
        {
            var ads = new AdvertisementManager();

            Assert.IsType<AdvertisementBanner>(ads.GetAdvertisement(AdvertisementPlaces.DefaultBanner));
            Assert.IsType<AdvertisementInterstitial>(ads.GetAdvertisement(AdvertisementPlaces.Every3rdDeath));
            Assert.IsType<AdvertisementVideo>(ads.GetAdvertisement(AdvertisementPlaces.ReviveOffer));
            Assert.Null(ads.GetAdvertisement(AdvertisementPlaces.InMainMenu));
        }

        [Fact]
        public void AnInterstitialIsDueOnlyOnceItsTimerHasPassedSinceTheLastOne()
        {
            var ads = new AdvertisementManager();
            Assert.False(ads.InterstitialNeed);
            // With an ApplicationManager in the container (default InterstitialsTimer 60), 59
            // seconds leave no interstitial due and 61 make one due; OnInterstitialShowen clears
            // it again.
            ContainerManager.Add(new ApplicationManager());

            EngineHost.Run(59f, 1f);
            Assert.False(ads.InterstitialNeed);
            EngineHost.Run(2f, 1f);
            Assert.True(ads.InterstitialNeed);

            ads.OnInterstitialShowen();
            Assert.False(ads.InterstitialNeed);
        }

        [Fact]
        public void AnInterstitialThatNeverStartsReportsAFailureAfterItsTimeout()
        {
            var interstitial = new AdvertisementManager().GetAdvertisement(AdvertisementPlaces.Every3rdDeath);
            bool failed = false;
            interstitial.OnAdFailedToLoad = () => failed = true;

            interstitial.RequestAd();
            // The timeout lies between 6.9 and 7.1 seconds after RequestAd; when it fires the
            // failure callback runs and is then cleared to null.
            EngineHost.Run(6.9f, 0.1f);
            Assert.False(failed);
            EngineHost.Run(0.2f, 0.1f);
            Assert.True(failed);
            Assert.Null(interstitial.OnAdFailedToLoad);
        }

        [Fact]
        public void AShownInterstitialCancelsItsTimeoutAndCloses()
        {
            var interstitial = new AdvertisementManager().GetAdvertisement(AdvertisementPlaces.Every3rdDeath);
            bool failed = false, closed = false;
            interstitial.OnAdFailedToLoad = () => failed = true;
            interstitial.OnAdClosed = () => closed = true;

            interstitial.RequestAd();
            // Showing right after the request stops the timeout, so 8 seconds later OnAdClosed has
            // run and OnAdFailedToLoad has not.
            interstitial.Show();
            EngineHost.Run(8f, 0.1f);
            Assert.True(closed);
            Assert.False(failed);
        }
    }
}
