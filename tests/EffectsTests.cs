/*
 * Plays the pooled effects in a running level through the EffectsSystem from the container. It
 * checks each effect's position and sound, its return to the pool when done, how far the pool
 * grows, and that effect sounds follow the sound setting. The constructor resets the game, opens
 * the menu and starts a level before each test. Dispose then fails the test if any exception was
 * logged during it.
 */
using System;
using System.Linq;
using Common.Effects;
using Container;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class EffectsTests : IDisposable
    {
        public EffectsTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
            TestGame.PlayLevel();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// Matches pooled instances by the name prefix id + "Effect" across every CompositeEffect,
        /// whether active or not.
        /// </summary>
        private static CompositeEffect[] Instances(string id) =>
            EngineHost.Components<CompositeEffect>().Where(e => e.name.StartsWith(id + "Effect")).ToArray();

        [Fact]
        public void EachEffectPlaysFromItsPoolAndGoesBackWhenDone()
        {
            var effects = ContainerManager.Get<EffectsSystem>();
            foreach (var id in Prefabs.EffectIds)
            {
                Game.Wait(0.5f);
                effects.PlayAtPosition(id, new Vector3(1, 2, 0));
                // Exactly one instance of the id may be active after a play. An instance being
                // inactive after its Duration plus 0.1 s is what shows it went back to the pool.
                var playing = Instances(id).Single(e => e.gameObject.activeSelf);
                Assert.Equal(new Vector3(1, 2, 0), playing.transform.position);
                Assert.True(playing.GetComponentInChildren<AudioSource>().isPlaying);
                Game.Wait(playing.Duration + 0.1f);
                Assert.False(playing.gameObject.activeSelf);
            }

            // Two back-to-back plays keep two instances active. After 0.4 s a third play reuses a
            // finished one, so the pool stays at two.
            effects.Play("Shoot");
            effects.Play("Shoot");
            Assert.Equal(2, Instances("Shoot").Count(e => e.gameObject.activeSelf));
            Game.Wait(0.4f);
            effects.Play("Shoot");
            Assert.Equal(2, Instances("Shoot").Length);
            // An unknown id must not throw, since Dispose fails the test on any logged exception.
            effects.Play("Unknown");
        }

        [Fact]
        public void SoundsFollowTheSoundSetting()
        {
            // Passing true includes inactive children, because the pooled instance may be inactive
            // here.
            var sound = Instances("Shoot").First().GetComponentInChildren<AudioSource>(true);
            Assert.Equal(1f, sound.volume);
            TestGame.Manager.ApplicationSettings.IsSoundsOn = false;
            Game.Wait(0.1f);
            Assert.Equal(0f, sound.volume);
            TestGame.Manager.ApplicationSettings.IsSoundsOn = true;
            Game.Wait(0.1f);
            Assert.Equal(1f, sound.volume);
        }
    }
}
