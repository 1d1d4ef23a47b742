using System;
using Common.Achievements;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class AchievementsTests
    {
        public AchievementsTests()
        {
            TestGame.Fresh();
        }

        [Fact]
        public void ReportsCountTowardTheGoalAcrossARestart()
        {
            var achievements = new AchievementsManager();
            for (int i = 0; i < 9; i++) achievements.ReportProgress(AchievementsNames.Marksman, 1);

            TestGame.Restart();
            var data = Common.Serialization.JsonSerializer.Deserialize<AchievementsProgressData>(PlayerPrefs.GetString("achievements_data"));
            var marksman = data.AchievementsData.Find(a => a.AchievementName == "Marksman");
            Assert.Equal(9, marksman.ReportsCount);
            Assert.False(marksman.Achieved);

            new AchievementsManager().ReportProgress(AchievementsNames.Marksman, 1);
            data = Common.Serialization.JsonSerializer.Deserialize<AchievementsProgressData>(PlayerPrefs.GetString("achievements_data"));
            Assert.True(data.AchievementsData.Find(a => a.AchievementName == "Marksman").Achieved);
        }

        [Fact]
        public void AReachedAchievementIsReportedOnlyWhileSignedIn()
        {
            var achievements = new AchievementsManager();
            achievements.ReportProgress(AchievementsNames.Private, 1);

            Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((success, error) => { });
            EngineHost.Frame(0.1f);
            Assert.True(Social.localUser.authenticated);

            achievements.ReportProgress(AchievementsNames.Private, 1);
            Assert.Equal(0d, PlayGamesPlatform.Instance.GetProgress(GPGSIds.achievement_private));

            achievements.ReportProgress(AchievementsNames.Survivor, 1);
            Assert.Equal(100d, PlayGamesPlatform.Instance.GetProgress(GPGSIds.achievement_survivor));
        }
    }
}
