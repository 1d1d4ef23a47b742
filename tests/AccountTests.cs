/*
 * Checks that ApplicationManager sets up and keeps the player's account and settings: a fresh
 * install gets a player id and saved application settings, the id and level survive a restart
 * through PlayerPrefs, and global settings are read from JSON with defaults for whatever is
 * missing.
 */
using ColorSpin.Application;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class AccountTests
    {
        public AccountTests()
        {
            TestGame.Fresh();
        }

        [Fact]
        public void AFreshInstallSavesDefaultsAndKeepsThePlayerIdAcrossARestart()
        {
            var manager = new ApplicationManager();
            string id = manager.PlayerAccount.PlayerId;

            Assert.False(string.IsNullOrEmpty(id));
            Assert.True(PlayerPrefs.HasKey(ApplicationManager.APPLICATION_SETTINGS_KEY));
            manager.PlayerAccount.IncreaseLevel();
            manager.SavePlayerAccount();

            TestGame.Restart();
            var restarted = new ApplicationManager();
            Assert.Equal(id, restarted.PlayerAccount.PlayerId);
            // A fresh account starts at level 1, so the one IncreaseLevel saved before the restart
            // reads back as 2.
            Assert.Equal(2u, restarted.PlayerAccount.CurrentLevel);
        }

        [Fact]
        public void GlobalSettingsComeFromJsonAndFallBackToDefaults()
        {
            var manager = new ApplicationManager();

            manager.UpdateGlobalSettings("{\"BallsCount\":5,\"PointerRotation\":1.5,\"CrossPromoList\":[]}");
            Assert.Equal(5, manager.GlobalSettings.BallsCount);
            Assert.Equal(1.5f, manager.GlobalSettings.PointerRotation);
            Assert.Empty(manager.GlobalSettings.CrossPromoList);
            Assert.Equal(60f, manager.GlobalSettings.InterstitialsTimer);

            // An empty string leaves the previous settings (5 balls) in place, while the JSON
            // literal null resets them to the defaults, 3 balls.
            manager.UpdateGlobalSettings(string.Empty);
            Assert.Equal(5, manager.GlobalSettings.BallsCount);

            manager.UpdateGlobalSettings("null");
            Assert.Equal(3, manager.GlobalSettings.BallsCount);
        }
    }
}
