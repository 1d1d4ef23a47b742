/*
 * Tests the rewarded-video revive and extra-ball offers on level 2. StartTests shows that level 1
 * refills the balls instead. Miss spends balls by firing them to the edge, and BallsShown counts
 * the enabled ball icons.
 */
using System.Linq;
using Example;
using Xunit;

namespace Tests
{
    /// <summary>Revive and extra ball by rewarded video.</summary>
    public sealed class ReviveTests : System.IDisposable
    {
        public ReviveTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
            // The Play button loads the current level, so it is set to 2 before PlayLevel.
            TestGame.Manager.PlayerAccount.SetCurrentLevel(2);
            TestGame.PlayLevel();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// Each tap fires one ball, and Game.Edge must report that it reached the edge, which
        /// counts as a miss.
        /// </summary>
        private static void Miss(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Game.Tap();
                Assert.True(Game.Edge());
            }
        }

        private static int BallsShown()
        {
            // Gives the progress view a moment to update before counting.
            Game.Wait(0.1f);
            return Game.Find("LevelProgressView").GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("BallIcon") && i.enabled);
        }

        [Fact]
        public void WatchingTheReviveVideoRefillsTheBallsAndTheOfferComesOnlyOnce()
        {
            // With music off, the volume must stay 0 after the revive resumes play.
            TestGame.Manager.ApplicationSettings.IsMusicOn = false;
            // Three misses spend all three balls.
            Miss(3);
            Assert.True(TestGame.RunUntil(() => Game.Find("ReviveView") != null, 3f));
            Assert.True(Game.Click("ReviveButton"));
            Assert.True(TestGame.RunUntil(() => Game.Find("ReviveView") == null && Gameplay.isReady, 2f));
            // The revive refills to the full three balls.
            Assert.Equal(3, BallsShown());
            Game.Wait(0.6f);
            Assert.Equal(0f, Game.Find("Music").GetComponent<UnityEngine.AudioSource>().volume);

            // A second run-out must go straight to the lose screen, so the revive is offered only
            // once.
            Miss(3);
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelFailedView") != null, 3f));
            Assert.Null(Game.Find("ReviveView"));
        }

        [Fact]
        public void WhenTheReviveTimerRunsOutTheLoseScreenShows()
        {
            Miss(3);
            Assert.True(TestGame.RunUntil(() => Game.Find("ReviveView") != null, 3f));
            // After 4 s there is no lose screen yet, but it arrives within 2 s more, so the timer
            // ends between 4 and 6 s.
            Game.Wait(4f);
            Assert.Null(Game.Find("LevelFailedView"));
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelFailedView") != null, 2f));

            bool cancelled = false;
            // Shows the revive view again with a cancel callback that only sets a flag. One second
            // later it must not have cancelled, and the timer must read "04".
            UnityEngine.EngineHost.Components<ColorSpin.UI.ReviveView>().Single().Show(new ColorSpin.UI.ReviveView.ReviveViewData(() => { },
                _ => cancelled = true, new ColorSpin.UI.LevelFailedView.LevelFailedViewData(2, 3, 0, 3, 0)));
            Game.Wait(1f);
            Assert.False(cancelled);
            Assert.Equal("04", Game.Find("Timer").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void TheExtraBallButtonAddsOneBallAfterTheVideo()
        {
            // One miss leaves 2 of 3 balls; the button hides at once and the ball returns after
            // the video.
            Miss(1);
            Assert.Equal(2, BallsShown());
            Assert.True(Game.Click("ExtraBallButton"));
            Assert.Null(Game.Find("ExtraBallButton"));
            Assert.True(TestGame.RunUntil(() => BallsShown() == 3, 1f));
        }
    }
}
