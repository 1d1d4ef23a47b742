/*
 * Checks the no-ads purchase. The button appears only once the player is signed in, and an unpaid
 * purchase keeps the ads. A product already owned at start-up hides the button and switches the
 * ads off.
 */
using System;
using ColorSpin.Advertisement;
using ColorSpin.UI;
using Container;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public sealed class StoreTests : IDisposable
    {
        public StoreTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        [Fact]
        public void TheNoAdsButtonWaitsForTheStoreAndAnUnpaidPurchaseKeepsTheAds()
        {
            // Start signed out, so the no-ads button is hidden.
            PlayerPrefs.SetInt("logout", 1);
            TestGame.StartToMenu();
            Assert.Null(Game.Find("NoAdsButton"));

            // Signs in through the settings; after closing them, the button must appear.
            Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");
            Assert.True(Game.Click("SettingsButton"));
            Assert.True(Game.Click("LoginButton"));
            Assert.True(TestGame.RunUntil(() => Game.Find("LogoutButton") != null, 2f));
            Assert.True(Game.Click("CloseButton"));
            Assert.True(TestGame.RunUntil(() => Game.Find("NoAdsButton") != null, 2f));

            Assert.True(Game.Click("NoAdsButton"));
            // Half a second after the click the ads are still available and the button still
            // shows, because nothing was paid.
            Game.Wait(0.5f);
            Assert.True(ContainerManager.Contains<AdvertisementManager>());
            Assert.True(ContainerManager.Get<AdvertisementManager>().IsAvailable);
            Assert.NotNull(Game.Find("NoAdsButton"));
        }

        [Fact]
        public void AnOwnedNoAdsProductTurnsTheAdsOffAndHidesTheButton()
        {
            // Marked as owned before start-up, so the game finds it on its first store check.
            UnityPurchasing.MarkOwnedForTest(NoAdsButton.PURCHASE_ID);
            TestGame.StartToMenu();

            Assert.False(ContainerManager.Get<AdvertisementManager>().IsAvailable);
            Assert.Null(Game.Find("NoAdsButton"));
            TestGame.PlayLevel();
            // The Spil call log must hold no banner request during the level.
            Assert.DoesNotContain("RequestBannerAd", SpilGames.Unity.Spil.Calls);
        }
    }
}
