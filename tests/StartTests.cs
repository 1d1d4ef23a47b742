/*
 * Plays the game from start-up through its scenes. The tests cover winning a level, losing one,
 * shooting and the painter's colour rule. Each fact starts fresh and reaches the main menu itself.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game started as the example starts it, played through its scenes.</summary>
    public sealed class StartTests : System.IDisposable
    {
        public StartTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        [Fact]
        public void StartUpReachesTheMainMenuWithTheSavedAccount()
        {
            TestGame.StartToMenu();

            // The menu shows the saved level as two digits.
            Assert.Equal("LEVEL 01", Game.Find("LevelText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Null(Game.Find("Loading"));
        }

        /// <summary>Shoots until the predicate holds, as a player keeps shooting.</summary>
        private static bool ShootUntil(System.Func<bool> done, int shots = 80)
        {
            // Stops after the given number of shots or once done holds. Each round waits up to 8 s
            // for the gameplay to accept a shot, and the result is checked again at the end.
            for (int i = 0; i < shots && !done(); i++)
            {
                TestGame.RunUntil(() => Gameplay.isReady || done(), 8f);
                if (!done()) Game.Shoot();
            }
            return done();
        }

        [Fact]
        public void WinningALevelSavesTheNextLevelAndCurrencyAndLoadsIt()
        {
            TestGame.StartToMenu();
            TestGame.PlayLevel();

            Assert.True(ShootUntil(() => Game.Find("LevelCompleteView") != null));
            // Winning level 1 saves level 2 and 10 currency.
            Assert.Equal(2u, TestGame.Manager.PlayerAccount.CurrentLevel);
            Assert.Equal(10, TestGame.Manager.PlayerAccount.Currency);
            // Achievement progress is stored as JSON under "achievements_data"; the entry looked
            // up here is "Private".
            var shots = Common.Serialization.JsonSerializer.Deserialize<Common.Achievements.AchievementsProgressData>(
                UnityEngine.PlayerPrefs.GetString("achievements_data")).AchievementsData.Find(a => a.AchievementName == "Private");
            // Reported at least twice but not yet reached.
            Assert.True(shots.ReportsCount >= 2);
            Assert.False(shots.Achieved);
            // The next level loads on its own and shows "02".
            Assert.True(TestGame.RunUntil(() => Game.Find("CurrentLevel")?.GetComponent<UnityEngine.UI.Text>().text == "02", 10f));

            // After a relaunch the menu still shows level 2, so the win was saved.
            TestGame.Restart();
            TestGame.StartToMenu();
            Assert.Equal("LEVEL 02", Game.Find("LevelText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void RunningOutOfBallsOnLevelTwoOffersAReviveThenShowsTheLoseScreen()
        {
            TestGame.StartToMenu();
            TestGame.Manager.PlayerAccount.SetCurrentLevel(2);
            TestGame.PlayLevel();

            // Three misses spend every ball.
            for (int i = 0; i < 3; i++)
            {
                Game.Tap();
                Assert.True(Game.Edge());
            }
            Assert.True(TestGame.RunUntil(() => Game.Find("ReviveView") != null, 5f));
            Assert.True(Game.Click("NoThanksButton"));

            Assert.True(TestGame.RunUntil(() => Game.Find("LevelFailedView") != null, 5f));
            Assert.Null(Game.Find("ReviveView"));
            // Declining leads to one recorded failure; the level stays 2 and the currency 10.
            Game.Wait(6f);
            Assert.Equal(1u, TestGame.Manager.PlayerAccount.FailedLevelsCount);
            Assert.Equal(10, TestGame.Manager.PlayerAccount.Currency);
            Assert.Equal(2u, TestGame.Manager.PlayerAccount.CurrentLevel);
        }

        [Fact]
        public void TwoShotsInARowClearTheFirstSegmentsTwoGoals()
        {
            TestGame.StartToMenu();
            TestGame.PlayLevel();

            // Two hits in a row must clear the first segment's two goals, after which Point0
            // appears.
            Assert.True(Game.Shoot());
            Assert.True(Game.Shoot());
            Game.Wait(1f);
            Assert.NotNull(Game.Find("Point0"));
        }

        [Fact]
        public void ABallLeavingThePainterExactlyAtItsZeroAngleTakesNoColour()
        {
            TestGame.StartToMenu();
            TestGame.PlayLevel();
            Game.Tap();
            var ball = Game.BallInFlight();
            var painter = Game.Find("Painter");
            // Painter at rotation zero and the ball 2 units along +x put the exit exactly at the
            // painter's zero angle.
            painter.transform.rotation = Quaternion.identity;
            ball.transform.position = painter.transform.position + Vector3.right * 2f;
            string tag = ball.tag;

            // Sends the trigger message directly, so the exit happens at the position set above
            // without waiting for physics.
            EngineHost.Send(painter, "OnTriggerExit2D", ball.GetComponent<Collider2D>());
            Assert.Equal(tag, ball.tag);
        }

        [Fact]
        public void RunningOutOfBallsOnLevelOneRefillsThemInsteadOfFailing()
        {
            TestGame.StartToMenu();
            TestGame.PlayLevel();

            for (int i = 0; i < 3; i++)
            {
                Game.Tap();
                Assert.True(Game.Edge());
            }
            // Level 1 shows TryAgainView and then plays on with all three balls, with no revive
            // and no lose screen.
            Assert.NotNull(Game.Find("TryAgainView"));
            Assert.True(TestGame.RunUntil(() => Gameplay.isReady, 5f));
            Game.Wait(0.1f);
            Assert.Null(Game.Find("LevelFailedView"));
            Assert.Null(Game.Find("ReviveView"));
            Assert.Equal(3, Game.Find("LevelProgressView").GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("BallIcon") && i.enabled));
        }
    }
}
