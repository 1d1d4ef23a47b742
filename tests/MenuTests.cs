/*
 * Drives the main menu across restarts. It checks how often the rate prompt appears, that the
 * reset button clears saved prefs, and the cross-promo, which plays a downloaded video and opens a
 * store page. The constructor resets the game, and Dispose fails each test on any logged
 * exception.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    public sealed class MenuTests : IDisposable
    {
        public MenuTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// Restarts the game with the saved prefs kept, opens the menu, and reports whether the
        /// rate buttons are shown.
        /// </summary>
        private static bool RatePromptAfterRestart()
        {
            TestGame.Restart();
            TestGame.StartToMenu();
            return Game.Find("RateButtons") != null;
        }

        /// <summary>
        /// The expected sequence is: no prompt on the first entry, a prompt on the second (answered
        /// Later), none on the third, and a prompt on the fourth. Once Rate opens the market link,
        /// the prompt never returns.
        /// </summary>
        [Fact]
        public void TheRatePromptComesOnEverySecondEntryUntilRated()
        {
            TestGame.StartToMenu();
            Assert.Null(Game.Find("RatePopup"));
            Assert.True(RatePromptAfterRestart());
            Assert.True(Game.Click("LaterButton"));
            Assert.Null(Game.Find("RatePopup"));

            Assert.False(RatePromptAfterRestart());
            Assert.True(RatePromptAfterRestart());
            Assert.True(Game.Click("RateButton"));
            Assert.Contains(EngineHost.OpenedUrls, u => u.StartsWith("market://details?id="));

            Assert.False(RatePromptAfterRestart());
            Assert.False(RatePromptAfterRestart());
        }

        [Fact]
        public void TheResetButtonWipesTheSavedPrefsAndReloadsTheMenu()
        {
            TestGame.StartToMenu();
            Assert.True(PlayerPrefs.HasKey("achievements_data"));

            // Reset removes both the achievements and rate keys, and the menu is back with its
            // play button within 0.1 s.
            Assert.True(Game.Click("ResetButton"));
            Assert.False(PlayerPrefs.HasKey("achievements_data"));
            Assert.False(PlayerPrefs.HasKey("rateUs"));
            Game.Wait(0.1f);
            Assert.NotNull(Game.Find("PlayButton"));
        }

        [Fact]
        public void TheCrossPromoPlaysTheDownloadedVideoOfTheCurrentEntryAndOpensItsStorePage()
        {
            // The online storage serves values under the store URL's values path and is disposed
            // when the test ends. Only the second entry's video is stored.
            using (var storage = TestGame.OnlineStorage())
            {
                var url = Environment.GetEnvironmentVariable("KEY_VALUE_STORE_URL");
                storage.Values["two.mp4"] = "video";
                TestGame.RemoteConfig("{\"Global_Settings\":{\"BallsCount\":3,\"SwitchBannerEachX\":1,\"CrossPromoList\":[" +
                    "{\"Show\":true,\"DisplayText\":\"One\",\"PlayStoreURL\":\"https://promo.example/one\",\"VideoURL\":\"" + url + "/values/one.mp4\"}," +
                    "{\"Show\":true,\"DisplayText\":\"Two\",\"PlayStoreURL\":\"https://promo.example/two\",\"VideoURL\":\"" + url + "/values/two.mp4\"}]}}");
                TestGame.StartToMenu();

                Assert.True(TestGame.RunUntil(() => Game.Find("PromoText")?.GetComponent<UnityEngine.UI.Text>().text == "Two", 5f, true));
                var player = Game.Find("CrossPromoView").GetComponent<VideoPlayer>();
                Assert.True(player.isPlaying);
                // The player's URL must point to a local file whose contents equal the stored
                // value, so the video is played from a downloaded copy. The index of the entry
                // shown, 1, is saved as the current promo.
                Assert.Equal("video", File.ReadAllText(new Uri(player.url).LocalPath));
                Assert.Equal(1, PlayerPrefs.GetInt("current_promo"));

                // The play button opens the store page of the entry being shown.
                Assert.True(Game.Click("PromoPlayButton"));
                Assert.Contains("https://promo.example/two", EngineHost.OpenedUrls);
            }
        }
    }
}
