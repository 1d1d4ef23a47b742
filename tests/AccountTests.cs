using ColorSpin.Application;
using ColorSpin.Social;
using Common.Serialization;
using Common.Tutorial;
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

        private static string Online(string id, uint level, int currency)
        {
            var account = new PlayerAccount(id, "player", currency, level, 7);
            account.IncreaseTutorialStep(TutorialSteps.Input);
            return JsonSerializer.Serialize(account);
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
            Assert.Equal(2u, restarted.PlayerAccount.CurrentLevel);
        }

        [Fact]
        public void AnOnlineCopyAheadOfTheLocalOneIsTaken()
        {
            var manager = new ApplicationManager();
            manager.PlayerAccount.SetCurrentLevel(2);
            manager.PlayerAccount.IncreaseCurrency(50);

            manager.UpdatePlayerAccount(Online("online-id", 5, 80));

            Assert.Equal("online-id", manager.PlayerAccount.PlayerId);
            Assert.Equal(5u, manager.PlayerAccount.CurrentLevel);
            Assert.Equal(7u, manager.PlayerAccount.CurrentEndlessLevel);
            Assert.Equal(80, manager.PlayerAccount.Currency);
            Assert.True(manager.PlayerAccount.IsTutorialStepCompleted(TutorialSteps.Input));
            Assert.Equal(5u, JsonSerializer.Deserialize<PlayerAccount>(PlayerPrefs.GetString(ApplicationManager.PLAYER_ACCOUNT_KEY)).CurrentLevel);
        }

        [Fact]
        public void AnOnlineCopyBehindIsIgnoredAndTheLocalOneUploaded()
        {
            using (var storage = TestGame.OnlineStorage())
            {
                var manager = new ApplicationManager();
                manager.PlayerAccount.SetCurrentLevel(4);

                manager.UpdatePlayerAccount(Online("online-id", 2, 80));

                Assert.Equal(4u, manager.PlayerAccount.CurrentLevel);
                Assert.NotEqual("online-id", manager.PlayerAccount.PlayerId);
                Assert.True(TestGame.RunUntil(() => storage.Values.ContainsKey(manager.PlayerAccount.PlayerId), 5f, true));
                Assert.Equal(4u, JsonSerializer.Deserialize<PlayerAccount>(storage.Values[manager.PlayerAccount.PlayerId]).CurrentLevel);
            }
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

            manager.UpdateGlobalSettings(string.Empty);
            Assert.Equal(5, manager.GlobalSettings.BallsCount);

            manager.UpdateGlobalSettings("null");
            Assert.Equal(3, manager.GlobalSettings.BallsCount);
        }
    }
}
