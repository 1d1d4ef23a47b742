/*
 * Checks the pause menu's music and sound toggles, their saving, and the Home button. It also
 * checks how signing in and out switches the settings buttons and the logout flag. Every test
 * starts at the main menu of a fresh game.
 */
using System;
using System.Linq;
using ColorSpin.Application;
using Common.Serialization;
using Example;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class SettingsTests : IDisposable
    {
        public SettingsTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        [Fact]
        public void TheTogglesMuteTheMusicAndTheEffectsAndAreSavedAndHomeLoadsTheMenu()
        {
            TestGame.PlayLevel();
            Game.Tap();
            // After the tap, the shoot sound's source is the first SoundEffect, playing at volume
            // 1.
            var shootSound = EngineHost.Components<Common.Effects.SoundEffect>().First().GetComponent<AudioSource>();
            Assert.Equal(1f, shootSound.volume);

            Assert.True(Game.Click("PauseButton"));
            Assert.Equal(0f, Time.timeScale);
            // Each toggle turns off its own channel; the short wait lets the volumes and the
            // sprite update.
            Assert.True(Game.Click("MusicButton"));
            Assert.True(Game.Click("SoundButton"));
            Game.Wait(0.1f);
            Assert.Equal(0f, Game.Find("Music").GetComponent<AudioSource>().volume);
            Assert.Equal(0f, shootSound.volume);
            Assert.Equal("SoundOff", Game.Find("SoundButton").GetComponent<UnityEngine.UI.Image>().sprite.name);

            // Closing the menu must have saved both flags as JSON in PlayerPrefs.
            Assert.True(Game.Click("CloseButton"));
            var saved = JsonSerializer.Deserialize<ApplicationSettings>(PlayerPrefs.GetString(ApplicationManager.APPLICATION_SETTINGS_KEY));
            Assert.False(saved.IsMusicOn);
            Assert.False(saved.IsSoundsOn);
            // Play resumes within 4 s, and one second later the music is still muted.
            Assert.True(TestGame.RunUntil(() => Gameplay.isReady, 4f));
            Game.Wait(1f);
            Assert.Equal(0f, Game.Find("Music").GetComponent<AudioSource>().volume);

            Assert.True(Game.Click("PauseButton"));
            // Home must lead back to the MainMenu scene.
            Assert.True(Game.Click("HomeButton"));
            Assert.True(TestGame.RunUntil(() => Game.SceneName == "MainMenu", 3f));
        }

        [Fact]
        public void LoginAndLogoutSwitchTheButtonsAndTheFlagAndAchievementsOpenTheirScreen()
        {
            // The default of 0 makes a missing key fail; a fresh start must store 1.
            Assert.Equal(1, PlayerPrefs.GetInt("logout", 0));
            // Gives the login button a player to sign in.
            Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");
            Assert.True(Game.Click("SettingsButton"));
            // While signed out, neither the logout nor the achievements button exists.
            Assert.Null(Game.Find("LogoutButton"));
            Assert.Null(Game.Find("AchievementsButton"));

            Assert.True(Game.Click("LoginButton"));
            // The flag clears right on the click, before the buttons switch.
            Assert.Equal(0, PlayerPrefs.GetInt("logout", 1));
            Assert.True(TestGame.RunUntil(() => Game.Find("LogoutButton") != null, 2f));
            Assert.Null(Game.Find("LoginButton"));
            Assert.Equal("player-1", TestGame.Manager.PlayerAccount.PlayerId);

            Assert.True(Game.Click("AchievementsButton"));
            // The achievements button must open the platform's achievements screen exactly once.
            Assert.Equal(1, PlayGamesPlatform.Instance.AchievementsUIShown);

            Assert.True(Game.Click("LogoutButton"));
            // Logout sets the flag back to 1 and restores the signed-out buttons straight away.
            Assert.Equal(1, PlayerPrefs.GetInt("logout", 0));
            Assert.NotNull(Game.Find("LoginButton"));
            Assert.Null(Game.Find("AchievementsButton"));
        }
    }
}
