/*
 * Checks that losing focus mid-level freezes time, mutes the music and ignores taps. Regaining
 * focus must run a countdown before play resumes. The constructor puts every test inside a
 * playable level.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class PauseTests : System.IDisposable
    {
        public PauseTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
            TestGame.PlayLevel();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        [Fact]
        public void LosingFocusStopsTheGameAndRegainingItResumesAfterTheCountdown()
        {
            var music = Game.Find("Music").GetComponent<AudioSource>();
            // 0.2, compared to three decimals, is the music volume during play.
            Assert.Equal(0.2f, music.volume, 3);

            EngineHost.Focus(false);
            // A tap while unfocused must not launch a ball.
            Game.Tap();
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, music.volume);
            Assert.Null(Game.BallInFlight());

            EngineHost.Focus(true);
            // At 2.5 s the countdown is still showing and time is still stopped.
            Game.Wait(2.5f);
            Assert.NotNull(Game.Find("Countdown"));
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Gameplay.isReady);

            // By 3.1 s in total the countdown has gone and time runs again.
            Game.Wait(0.6f);
            Assert.Null(Game.Find("Countdown"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Gameplay.isReady);
            // The music needs another 0.6 s to come back to 0.2.
            Game.Wait(0.6f);
            Assert.Equal(0.2f, music.volume, 3);
            Game.Tap();
            Assert.NotNull(Game.BallInFlight());
        }
    }
}
