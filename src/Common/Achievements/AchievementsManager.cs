/*
 * Tracks local achievement progress and links it to Unity's Social API. Progress per achievement
 * is a report counter kept as JSON in PlayerPrefs and seeded from the AchievementRecord table on
 * first run. ReportProgress increments the counter and sends 100% to the platform once the goal is
 * reached. LoadAchievements with a callback fetches achievements and descriptions in parallel and
 * builds IGameAchievement values once both have arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Container;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Common.Serialization;
using ValviLix.UnityDatabase;
using Data.Records;
using Common.Economics;

namespace Common.Achievements
{
    public sealed class AchievementsManager : IContainerItem, IDisposable
    {
        /// <summary>
        /// Both stay null until their Social callback arrives; LoadAchievements resets them so the
        /// join below waits for fresh data.
        /// </summary>
        IEnumerable<IAchievement> achievements;
        IEnumerable<IAchievementDescription> achievementDescriptions;
        Action<IEnumerable<IGameAchievement>> onLoaded;

        readonly AchievementsProgressData achievementsdata;

        readonly AchievementBuilder achievementBuilder;

        const string DATA_KEY = "achievements_data";

        public AchievementsManager()
        {
            achievementBuilder = new AchievementBuilder();

            // On first run every record starts at zero reports and is saved at once, so later runs
            // deserialize it.
            if (!PlayerPrefs.HasKey(DATA_KEY))
            {
                // make default data progress
                achievementsdata = new AchievementsProgressData()
                {
                    AchievementsData = Database.RuntimeInstance
                                               .GetTable<AchievementRecord>()
                                               .Records.Select((r) => new AchievementProgressData()
                    {
                        AchievementName = r.AchievementsName.ToString(),
                        AchievementId = r.AchievementId,
                        GoalReports = r.GoalReports,
                        ReportsCount = 0,
                        Achieved = false
                    }).ToList()
                };

                SaveAchievementsProgress();
            }
            else
                achievementsdata = JsonSerializer.Deserialize<AchievementsProgressData>(PlayerPrefs.GetString(DATA_KEY));
        }

        public void LoadAchievements()
        {
            // Only opens the platform's own achievements screen; nothing is returned.
            Social.ShowAchievementsUI();
        }

        public void LoadAchievements(Action<IEnumerable<IGameAchievement>> onLoaded)
        {
            achievements = null;
            achievementDescriptions = null;
            this.onLoaded = onLoaded;

            // The two loads may finish in either order, and whichever callback comes second builds
            // the list.
            Social.LoadAchievements(OnAchievementsLoaded);
            Social.LoadAchievementDescriptions(OnAchievementsDescriptionLoaded);
        }

        public void ReportProgress(AchievementsNames achievementName, double progress)
        {
            // Entries are matched by the enum's string form, which is how the constructor stored
            // AchievementName.
            var data = achievementsdata.AchievementsData.FirstOrDefault(a => a.AchievementName == achievementName.ToString());

            // Unknown names and achievements already marked achieved are ignored, so this path
            // sends 100% at most once per achievement.
            if (data == null || data.Achieved)
                return;

            // For example, with GoalReports 3 the third signed-in call makes ReportsCount 3 and
            // marks the achievement achieved.
            data.ReportsCount++;

            // A completion reached while signed out is not marked achieved, so the first report
            // after sign-in sends it.
            if (data.ReportsCount >= data.GoalReports && Social.localUser.authenticated)
                data.Achieved = true;

            if (data.Achieved)
            {
                Social.ReportProgress(data.AchievementId, 100, (success) =>
                {
                    Debug.Log(string.Format("Achievement report status: {0}", success));            
                });
            }

            // Saved on every counted report, whether or not the goal was reached.
            SaveAchievementsProgress();
        }

        void OnAchievementsLoaded(IAchievement[] achievements)
        {
            this.achievements = achievements;

            if (achievementDescriptions != null)
                OnAchievementsDataGot();
        }

        void OnAchievementsDescriptionLoaded(IAchievementDescription[] achievementDescriptions)
        {
            this.achievementDescriptions = achievementDescriptions;

            if (achievements != null)
                OnAchievementsDataGot();
        }

        void OnAchievementsDataGot()
        {
            var gameAchievements = new List<IGameAchievement>();
            var achCount = achievements.Count();

            // Each achievement takes the description of its own id; one without a description is
            // left out.
            for (int i = 0; i < achCount; i++)
            {
                var achievement = achievements.ElementAt(i);
                var achievementDescription = achievementDescriptions.FirstOrDefault(d => d.id == achievement.id);
                if (achievementDescription != null)
                {
                    // Reward collection is not tracked, so every built achievement reports false.
                    var rewardCollected = false;

                    var gameAchievement = achievementBuilder.Build(achievement,
                                                                   achievementDescription,
                                                                   rewardCollected,
                                                                   EconomicsHelper.CreateCurrency(CurrencyCode.HC.ToString(), achievementDescription.points));
                    gameAchievements.Add(gameAchievement);
                }
            }

            // The callback gets an empty list when no achievement has a matching description.
            if (onLoaded != null)
                onLoaded(gameAchievements);
        }

        void SaveAchievementsProgress()
        {
            // Overwrites the whole progress list under DATA_KEY and flushes PlayerPrefs to disk.
            PlayerPrefs.SetString(DATA_KEY, JsonSerializer.Serialize(achievementsdata));
            PlayerPrefs.Save();
        }

        Type IContainerItem.ItemType
        {
            get
            {
                return typeof(AchievementsManager);
            }
        }

        void IDisposable.Dispose()
        {
        }
    }

    /// <summary>
    /// Per-achievement progress stored in the JSON blob; GoalReports is copied from the record when
    /// the data is seeded.
    /// </summary>
    [Serializable]
    public sealed class AchievementProgressData
    {
        public string AchievementName;
        public string AchievementId;
        public int GoalReports;
        public int ReportsCount;
        public bool Achieved;
    }

    /// <summary>
    /// Root object serialized under DATA_KEY.
    /// </summary>
    [Serializable]
    public sealed class AchievementsProgressData
    {
        public List<AchievementProgressData> AchievementsData;
    }
}
