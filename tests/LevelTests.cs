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

        [Fact]
        public void TheBossPanelWaitsForItsAnimationAndTakesItsCountOfHits()
        {
            TestGame.Manager.ApplicationSettings.IsMusicOn = false;
            TestGame.PlayLevel();
            for (int i = 0; i < 60 && Game.Find("BossModeAnimation") == null; i++)
            {
                TestGame.RunUntil(() => Gameplay.isReady || Game.Find("BossModeAnimation") != null, 8f);
                if (Game.Find("BossModeAnimation") == null) Game.Shoot();
            }
            Assert.True(TestGame.RunUntil(() => Game.Find("PanelGoal(Clone)") != null, 3f));
            Assert.False(Gameplay.isReady);
            Assert.True(TestGame.RunUntil(() => Gameplay.isReady, 3f));
            Assert.Null(Game.Find("BossModeAnimation"));
            Game.Wait(0.6f);
            Assert.Equal(0f, Game.Find("Music").GetComponent<AudioSource>().volume);
            Assert.Equal(0, Reports("EasyPeasy"));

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

        [Fact]
        public void PastTheAuthoredLevelsTheRulesPickTheRecordToReplay()
        {
            TestGame.Manager.PlayerAccount.SetCurrentLevel(7);
            TestGame.PlayLevel();

            Assert.Same(Record(4), Played());
            Assert.Equal("07", Game.Find("CurrentLevel").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void BeyondTheRulesALevelIsAssembledFromFiveRandomSegmentsSlotBySlot()
        {
            TestGame.Manager.PlayerAccount.SetCurrentLevel(11);
            TestGame.PlayLevel();

            var played = Played();
            Assert.Equal(5, played.LevelSegments.Length);
            var candidates = new[] { Record(4), Record(5) };
            for (int i = 0; i < 5; i++)
            {
                Assert.Contains(played.LevelSegments[i], candidates.Select(c => c.LevelSegments[i]));
            }
        }
    }
}
