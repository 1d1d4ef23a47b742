/*
 * Tests signing in with a Play Games player id and reconciling the saved account with an online
 * key-value store on a loopback port, plus applying a remote config file at start-up. Each test
 * sets PLAY_GAMES_PLAYER and then starts the game. The online tests poll with RunUntil in real
 * time, because the store replies over HTTP. The constructor and Dispose wrap every fact in a
 * fresh start and a final check that nothing threw.
 */
using System;
using System.Linq;
using ColorSpin.Social;
using Common.Serialization;
using Example;
using Xunit;

namespace Tests
{
    /// <summary>Sign-in with online progress, and the remote config.</summary>
    public sealed class OnlineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per fact, so each one starts with a new save folder, cleared
        /// environment variables and reset static state.
        /// </summary>
        public OnlineTests()
        {
            TestGame.Fresh();
        }

        /// <summary>
        /// Runs after each fact, so a fact also fails if the engine logged an error carrying a
        /// stack trace.
        /// </summary>
        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// The account JSON for "player-1" at the given level, with 40 currency and endless level
        /// 3. The Input tutorial step is marked done, so the later asserts can tell that the whole
        /// account came from the store.
        /// </summary>
        private static string Account(uint level)
        {
            var account = new PlayerAccount("player-1", "player", 40, level, 3);
            account.IncreaseTutorialStep(Common.Tutorial.TutorialSteps.Input);
            return JsonSerializer.Serialize(account);
        }

        [Fact]
        public void ASignedInPlayerTakesAnOnlineCopyThatIsAhead()
        {
            using (var storage = TestGame.OnlineStorage())
            {
                // A fresh local save has no progress, so an online copy at level 4 is ahead of it.
                storage.Values["player-1"] = Account(4);
                // Set before Game.Start so that start-up finds a player to sign in.
                Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");
                Example.Game.Start();
                // Manager stays null until the container holds the ApplicationManager, hence the
                // ?. operator.
                Assert.True(TestGame.RunUntil(() => TestGame.Manager?.PlayerAccount.CurrentLevel == 4, 5f, true));

                Assert.Equal("player-1", TestGame.Manager.PlayerAccount.PlayerId);
                Assert.Equal(40, TestGame.Manager.PlayerAccount.Currency);
                Assert.Equal(3u, TestGame.Manager.PlayerAccount.CurrentEndlessLevel);
                Assert.True(TestGame.Manager.PlayerAccount.IsTutorialStepCompleted(Common.Tutorial.TutorialSteps.Input));
                // The downloaded account must also be written into PlayerPrefs, so it would
                // survive a relaunch.
                Assert.Equal(4u, JsonSerializer.Deserialize<PlayerAccount>(UnityEngine.PlayerPrefs.GetString(ColorSpin.Application.ApplicationManager.PLAYER_ACCOUNT_KEY)).CurrentLevel);
                // The default of 1 makes a missing key fail; sign-in must store 0.
                Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("logout", 1));
            }
        }

        [Fact]
        public void ASignedInPlayerUploadsTheLocalCopyWhenTheOnlineOneIsBehindAndOnEverySave()
        {
            using (var storage = TestGame.OnlineStorage())
            {
                // Online level 1 against a local save at level 3: here the local copy is ahead.
                storage.Values["player-1"] = Account(1);
                // A manager created outside the game writes level 3 into PlayerPrefs before any
                // sign-in happens.
                var local = new ColorSpin.Application.ApplicationManager();
                local.PlayerAccount.SetCurrentLevel(3);
                local.SavePlayerAccount();
                // Drops everything in memory but keeps the saved prefs, as a relaunch would.
                TestGame.Restart();
                Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");

                TestGame.StartToMenu();
                // The store should receive the local account at level 3 instead of overwriting it.
                Assert.True(TestGame.RunUntil(() => JsonSerializer.Deserialize<PlayerAccount>(storage.Values["player-1"]).CurrentLevel == 3, 3f, true));
                Assert.Equal(3u, TestGame.Manager.PlayerAccount.CurrentLevel);

                // Level 3 becomes 4; a plain save must then upload again without a new sign-in.
                TestGame.Manager.PlayerAccount.IncreaseLevel();
                TestGame.Manager.SavePlayerAccount();
                Assert.True(TestGame.RunUntil(() => JsonSerializer.Deserialize<PlayerAccount>(storage.Values["player-1"]).CurrentLevel == 4, 3f, true));
            }
        }

        [Fact]
        public void TheRemoteConfigReplacesLevelsEndlessLevelsAndGlobalSettings()
        {
            // One segment: three balls, pointer velocity 10 to 20, one full-circle panel and one
            // target with colour id "2".
            const string segment = "{\"BallsCount\":3,\"PointerRotation\":{\"MinimalAngularVelocity\":10,\"MaximalAngularVelocity\":20}," +
                "\"PainterRotation\":{},\"PanelsRotation\":{},\"Panels\":[{\"StartingAngle\":0,\"EndingAngle\":360," +
                "\"TargetTypes\":[{\"Count\":1,\"ColorId\":\"2\",\"FormType\":2}]}]}";
            // Level 1 gets one segment, endless level 1 gets two, and the global settings ask for
            // 5 balls.
            TestGame.RemoteConfig("{\"Levels_Level1\":{\"LevelSegments\":[" + segment + "]}," +
                "\"Endless_Levels_Level1\":{\"LevelSegments\":[" + segment + "," + segment + "]}," +
                "\"Global_Settings\":{\"BallsCount\":5,\"PointerRotation\":2,\"PainterRotation\":1,\"PanelRotation\":1," +
                "\"ReviveOfferTimer\":8,\"InterstitialsTimer\":10,\"SwitchBannerEachX\":3,\"CrossPromoList\":[]}}");
            TestGame.StartToMenu();

            var settings = TestGame.Manager.GlobalSettings;
            Assert.Equal(5, settings.BallsCount);
            Assert.Equal(8f, settings.ReviveOfferTimer);
            Assert.Equal(10f, settings.InterstitialsTimer);
            Assert.Empty(settings.CrossPromoList);
            // The endless table in the runtime database must hold the config's two segments.
            Assert.Equal(2, ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.EndlessModeLevelRecord>()
                .Records.First().LevelParameters.LevelSegments.Length);

            TestGame.PlayLevel();
            var level = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.LevelRecord>().Records.First(r => r.LevelIndex == 1);
            Assert.Single(level.LevelParameters.LevelSegments);
            Assert.Equal(10f, level.LevelParameters.LevelSegments[0].PointerRotation.MinimalAngularVelocity);
            // Reads Gameplay's private levelParameters field by reflection to see what the running
            // level uses.
            var played = (Level.LevelParameters)typeof(Gameplay).GetField("levelParameters", System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic).GetValue(Game.Find("Gameplay").GetComponent<Gameplay>());
            // The running segment's minimal velocity is 20, the config's maximal value, while the
            // record above keeps 10.
            Assert.Equal(20f, played.LevelSegments[0].PointerRotation.MinimalAngularVelocity);
            Assert.Single(Game.Goals());
            Assert.Equal("2", Game.Goals()[0].tag);
            Game.Wait(0.1f);
            // Five ball icons come from the global BallsCount of 5, not from the segment's 3; the
            // wait lets the view update first.
            Assert.Equal(5, Game.Find("LevelProgressView").GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("BallIcon") && i.enabled));
        }
    }
}
