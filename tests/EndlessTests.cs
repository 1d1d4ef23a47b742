/*
 * Plays endless mode from the menu and follows the segments it plays. It checks that the authored
 * segments come first and in order, followed by a random non-boss segment. It also checks that the
 * database records are left unchanged by the run and that the best hit count is saved to the
 * account and shown in the menu. The current segment is read from Gameplay's private
 * currentSegment field by reflection. Each test starts from a fresh game at the menu, and Dispose
 * fails it on any logged exception.
 */
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public sealed class EndlessTests : System.IDisposable
    {
        public EndlessTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        private static Level.LevelSegment Segment() =>
            (Level.LevelSegment)typeof(Gameplay).GetField("currentSegment", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Game.Find("Gameplay").GetComponent<Gameplay>());

        private static string Json<T>(T data) => Common.Serialization.JsonSerializer.Serialize(data);

        /// <summary>
        /// Serializes the level parameters of both tables, so comparing the result before and after
        /// a run shows whether playing changed the shared records.
        /// </summary>
        private static string Records() =>
            Json(ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.EndlessModeLevelRecord>().Records.Select(r => r.LevelParameters).ToList()) +
            Json(ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.LevelRecord>().Records.Select(r => r.LevelParameters).ToList());

        [Fact]
        public void AuthoredSegmentsComeInOrderThenRandomOnesAndTheBestHitCountIsSaved()
        {
            var authored = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.EndlessModeLevelRecord>()
                .Records.First().LevelParameters.LevelSegments;
            var records = Records();
            // With a panel rotation factor of 2, a scaled value written back into the records
            // would make the final records comparison fail.
            TestGame.Manager.GlobalSettings.PanelRotation = 2f;
            TestGame.PlayLevel("EndlessButton");
            Assert.IsType<GameplayEndlessMode>(Game.Find("Gameplay").GetComponent<Gameplay>());
            Assert.Equal(ColorSpinApplication.GameModes.Endless, TestGame.Manager.CurrentMode);

            var seen = new System.Collections.Generic.List<Level.LevelSegment> { Segment() };
            // At each ready point the loop either records a newly started segment or shoots to
            // move on. It runs for at most 80 rounds and stops once four segments are seen.
            for (int i = 0; i < 80 && seen.Count < 4; i++)
            {
                TestGame.RunUntil(() => Gameplay.isReady, 8f);
                if (Segment() != seen.Last()) seen.Add(Segment());
                else if (Game.Shoot()) Game.Wait(0.3f);
            }
            // Segments are compared by their serialized panels. The first three must equal the
            // authored ones in order, and the fourth must match none of them.
            Assert.Equal(authored.Select(s => Json(s.Panels)), seen.Take(3).Select(s => Json(s.Panels)));
            Assert.DoesNotContain(Json(seen[3].Panels), authored.Select(s => Json(s.Panels)));
            Assert.False(seen[3].BossMode);
            Assert.Equal(records, Records());

            // The hit count is read before three tap-and-edge rounds end the run. After declining
            // the revive, the saved endless level must equal that count.
            int hits = int.Parse(Game.Find("HitGoals").GetComponent<Text>().text);
            for (int i = 0; i < 3; i++)
            {
                Game.Tap();
                Game.Edge();
            }
            Assert.True(TestGame.RunUntil(() => Game.Click("NoThanksButton"), 3f));
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelFailedView") != null, 3f));
            Assert.Equal((uint)hits, TestGame.Manager.PlayerAccount.CurrentEndlessLevel);

            Assert.True(Game.Click("LobbyButton"));
            Assert.True(TestGame.RunUntil(() => Game.SceneName == "MainMenu", 3f));
            Game.Wait(2f);
            Assert.Equal(hits.ToString(), Game.Find("EndlessText").GetComponent<Text>().text);
        }

        [Fact]
        public void QuittingMidRunKeepsTheBestHitCount()
        {
            TestGame.PlayLevel("EndlessButton");
            Assert.True(Game.Shoot());
            // Quitting after a single shot and restarting shows "1", so the best count must
            // already be saved during the run.
            UnityEngine.Application.Quit();

            TestGame.Restart();
            TestGame.StartToMenu();
            Assert.Equal("1", Game.Find("EndlessText").GetComponent<Text>().text);
        }
    }
}
