/*
 * Plays levels from the menu to check the boss segment, winning with a ball still in flight, the
 * rotator's phase, and which parameters a level index plays. The possible sources are the level's
 * own record, the first record as a fallback, a record chosen by the rules, or five random
 * segments assembled slot by slot. The parameters played are read from Gameplay's private
 * levelParameters field by reflection. Achievement report counts are read from the JSON saved in
 * PlayerPrefs. Each test starts fresh at the menu, and Dispose fails it on any logged exception.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Boss segments and the choice of level data.</summary>
    public sealed class LevelTests : System.IDisposable
    {
        public LevelTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// Shoots at every ready point until the boss animation appears, for at most 60 rounds. It
        /// then waits up to 3 s for the boss panel to spawn.
        /// </summary>
        private static void ShootToTheBoss()
        {
            for (int i = 0; i < 60 && Game.Find("BossModeAnimation") == null; i++)
            {
                TestGame.RunUntil(() => Gameplay.isReady || Game.Find("BossModeAnimation") != null, 8f);
                if (Game.Find("BossModeAnimation") == null) Game.Shoot();
            }
            Assert.True(TestGame.RunUntil(() => Game.Find("PanelGoal(Clone)") != null, 3f));
        }

        [Fact]
        public void TheBossPanelWaitsForItsAnimationAndTakesItsCountOfHits()
        {
            // Music is turned off before the level starts, which is why the music volume is
            // checked for 0 later.
            TestGame.Manager.ApplicationSettings.IsMusicOn = false;
            TestGame.PlayLevel();
            ShootToTheBoss();
            // Gameplay stays not ready while the boss animation plays, and becomes ready only once
            // the animation is gone.
            Assert.False(Gameplay.isReady);
            Assert.True(TestGame.RunUntil(() => Gameplay.isReady, 3f));
            Assert.Null(Game.Find("BossModeAnimation"));
            Game.Wait(0.6f);
            Assert.Equal(0f, Game.Find("Music").GetComponent<AudioSource>().volume);
            Assert.Equal(0, Reports("EasyPeasy"));

            // The first hit colours one of the two goal items and leaves the level running, so the
            // boss needs two hits. Both achievements are reported only on the second hit.
            Assert.True(Game.Shoot());
            Game.Wait(0.1f);
            var items = Game.Find("GoalProgress").GetComponentsInChildren<ColorSpin.UI.GoalProgressItemView>();
            Assert.Equal(2, items.Length);
            Assert.Equal(1, items.Count(i => i.itemSprite.color != Color.white));
            Assert.Null(Game.Find("LevelCompleteView"));

            Assert.Equal(0, Reports("Unstoppable"));
            Assert.True(Game.Shoot());
            Assert.Equal(1, Reports("Unstoppable"));
            Assert.Equal(1, Reports("EasyPeasy"));
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelCompleteView") != null, 3f));
        }

        [Fact]
        public void ABallStillFlyingWhenTheLevelIsWonIsNoMiss()
        {
            // Level 2 is played. The first two rounds send balls to the edge as misses, then two
            // shots hit.
            TestGame.Manager.PlayerAccount.SetCurrentLevel(2);
            TestGame.PlayLevel();
            ShootToTheBoss();
            Assert.True(TestGame.RunUntil(() => Gameplay.isReady, 3f));
            for (int i = 0; i < 2; i++)
            {
                Game.Tap();
                Assert.True(Game.Edge());
            }
            Assert.True(Game.Shoot());
            Assert.True(Game.Shoot());

            // The shot made after the tap wins the level. Edge then sends the ball still in flight
            // to the edge, which must not count as a miss: no revive or failed view appears, the
            // failed count stays 0, and the level advances to 3.
            Game.Tap();
            Assert.True(Game.Shoot());
            Assert.True(Game.Edge());
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelCompleteView") != null, 3f));
            Game.Wait(3f);
            Assert.Null(Game.Find("ReviveView"));
            Assert.Null(Game.Find("LevelFailedView"));
            Assert.Equal(0u, TestGame.Manager.PlayerAccount.FailedLevelsCount);
            Assert.Equal(3u, TestGame.Manager.PlayerAccount.CurrentLevel);
        }

        [Fact]
        public void ARotatorCountsItsPhaseFromItsInit()
        {
            var rotator = new GameObject("Rotator").AddComponent<Rotate>();
            // With a period as long as the session so far, a phase counted from the start of the
            // session would be half a turn on: the top speed instead of the lowest.
            rotator.Init(new Level.RotationParameters { MinimalAngularVelocity = 0f, MaximalAngularVelocity = 90f,
                RotationPeriod = Time.time, StartingPhase = -Mathf.PI / 2 });
            Game.Wait(0.1f);
            // Starting at the lowest speed of 0, the rotator barely turns in 0.1 s, so the angle
            // stays within half a degree.
            Assert.InRange(rotator.transform.eulerAngles.z, 0f, 0.5f);
        }

        /// <summary>
        /// List.Find returns null when no achievement has the name, so an unknown name throws
        /// instead of giving 0.
        /// </summary>
        private static int Reports(string achievement) =>
            Common.Serialization.JsonSerializer.Deserialize<Common.Achievements.AchievementsProgressData>(PlayerPrefs.GetString("achievements_data"))
                .AchievementsData.Find(a => a.AchievementName == achievement).ReportsCount;

        private static Level.LevelParameters Played()
        {
            var field = typeof(Gameplay).GetField("levelParameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return (Level.LevelParameters)field.GetValue(Game.Find("Gameplay").GetComponent<Gameplay>());
        }

        private static Level.LevelParameters Record(int index) =>
            ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.LevelRecord>().Records.First(r => r.LevelIndex == index).LevelParameters;

        private static string Json<T>(T data) => Common.Serialization.JsonSerializer.Serialize(data);

        [Fact]
        public void ALevelPlaysACopyOfItsRecordScaledOnce()
        {
            // A pointer rotation factor of 2 turns the record's 90 into 180 in the played
            // parameters, while the record itself keeps 90.
            TestGame.Manager.GlobalSettings.PointerRotation = 2f;
            TestGame.PlayLevel();

            Assert.Equal(90f, Record(1).LevelSegments[0].PointerRotation.MaximalAngularVelocity);
            Assert.Equal(180f, Played().LevelSegments[0].PointerRotation.MaximalAngularVelocity);
        }

        [Fact]
        public void ALevelWithoutARecordOrARuleFallsBackToTheFirstRecord()
        {
            ((System.Collections.Generic.List<Data.Records.LevelRecord>)ValviLix.UnityDatabase.Database.RuntimeInstance
                .GetTable<Data.Records.LevelRecord>().Records).RemoveAll(r => r.LevelIndex == 3);
            TestGame.Manager.PlayerAccount.SetCurrentLevel(3);
            TestGame.PlayLevel();

            // Level 3 then plays exactly the first record, yet the level label still shows the
            // real level number with two digits.
            Assert.Equal(Json(Record(1)), Json(Played()));
            Assert.Equal("03", Game.Find("CurrentLevel").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void PastTheAuthoredLevelsTheRulesPickTheRecordToReplay()
        {
            // Level 7 has no record of its own and must play record 4 as picked by the rules.
            TestGame.Manager.PlayerAccount.SetCurrentLevel(7);
            TestGame.PlayLevel();

            Assert.Equal(Json(Record(4)), Json(Played()));
            Assert.Equal("07", Game.Find("CurrentLevel").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void BeyondTheRulesALevelIsAssembledFromFiveRandomSegmentsSlotBySlot()
        {
            // Level 11 is beyond the rules. It must get five segments, each equal to the segment
            // in the same slot of record 4 or record 5.
            TestGame.Manager.PlayerAccount.SetCurrentLevel(11);
            TestGame.PlayLevel();

            var played = Played();
            Assert.Equal(5, played.LevelSegments.Length);
            var candidates = new[] { Record(4), Record(5) };
            for (int i = 0; i < 5; i++)
            {
                Assert.Contains(Json(played.LevelSegments[i]), candidates.Select(c => Json(c.LevelSegments[i])));
            }
        }
    }
}
