using System;
using System.Collections.Generic;
using System.Linq;
using Common.Achievements;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Tests
{
    public sealed class AchievementsTests
    {
        public AchievementsTests()
        {
            TestGame.Fresh();
        }

        private static void SignIn()
        {
            Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "player-1");
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((success, error) => { });
            EngineHost.Frame(0.1f);
            Assert.True(Social.localUser.authenticated);
        }

        [Fact]
        public void ReportsCountTowardTheGoalAcrossARestart()
        {
            var achievements = new AchievementsManager();
            // Nine reports while signed out are stored as a count of 9 and leave Marksman
            // unachieved; the tenth, made by a new manager after the restart and sign-in, marks it
            // achieved.
            for (int i = 0; i < 9; i++) achievements.ReportProgress(AchievementsNames.Marksman, 1);

            TestGame.Restart();
            var data = Common.Serialization.JsonSerializer.Deserialize<AchievementsProgressData>(PlayerPrefs.GetString("achievements_data"));
            var marksman = data.AchievementsData.Find(a => a.AchievementName == "Marksman");
            Assert.Equal(9, marksman.ReportsCount);
            Assert.False(marksman.Achieved);

            SignIn();
            new AchievementsManager().ReportProgress(AchievementsNames.Marksman, 1);
            data = Common.Serialization.JsonSerializer.Deserialize<AchievementsProgressData>(PlayerPrefs.GetString("achievements_data"));
            Assert.True(data.AchievementsData.Find(a => a.AchievementName == "Marksman").Achieved);
        }

        [Fact]
        public void AReachedAchievementIsReportedOnlyWhileSignedIn()
        {
            var achievements = new AchievementsManager();
            // Private is reached by a single report, but while signed out nothing goes to the
            // platform, so its progress there stays 0; the same report after sign-in sets it to
            // 100.
            achievements.ReportProgress(AchievementsNames.Private, 1);
            SignIn();
            Assert.Equal(0d, PlayGamesPlatform.Instance.GetProgress(GPGSIds.achievement_private));

            achievements.ReportProgress(AchievementsNames.Private, 1);
            Assert.Equal(100d, PlayGamesPlatform.Instance.GetProgress(GPGSIds.achievement_private));

            achievements.ReportProgress(AchievementsNames.Survivor, 1);
            Assert.Equal(100d, PlayGamesPlatform.Instance.GetProgress(GPGSIds.achievement_survivor));
        }

        private sealed class Loaded : IAchievement, IAchievementDescription
        {
            public Loaded(string id, int points)
            {
                this.id = id;
                this.points = points;
            }

            public string id { get; }
            public double percentCompleted => points;
            public bool completed => false;
            public string achievedDescription => "about " + id;
            public int points { get; }
        }

        /// <summary>
        /// Returns achievements in the order Survivor, Private and descriptions in a different
        /// order with an extra id. The test thus shows that each achievement takes the description
        /// and points whose id matches its own, and that the result keeps the achievement order.
        /// </summary>
        private sealed class Platform : ISocialPlatform
        {
            public ILocalUser localUser => null;
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
            public void LoadAchievements(Action<IAchievement[]> callback) =>
                callback(new IAchievement[] { new Loaded(GPGSIds.achievement_survivor, 20), new Loaded(GPGSIds.achievement_private, 10) });
            public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) =>
                callback(new IAchievementDescription[] { new Loaded("other", 5), new Loaded(GPGSIds.achievement_private, 10), new Loaded(GPGSIds.achievement_survivor, 20) });
            public void ShowAchievementsUI() { }
        }

        [Fact]
        public void LoadedAchievementsTakeTheDescriptionAndRewardOfTheirOwnId()
        {
            Social.Active = new Platform();
            IEnumerable<IGameAchievement> loaded = null;
            new AchievementsManager().LoadAchievements(list => loaded = list);

            Assert.Equal(new[] { AchievementsNames.Survivor, AchievementsNames.Private }, loaded.Select(a => a.Name));
            Assert.All(loaded, a => Assert.Equal("about " + a.Id, a.Description));
            Assert.Equal(new[] { 20, 10 }, loaded.Select(a => a.Reward.Current));
        }
    }
}
