/*
 * Randomly populated IGameAchievement for use without platform data. The constructor takes the
 * name and icon from a record drawn through Random(), a fresh GUID as id, a random progress and a
 * fixed reward of 50 HC. Unlike GameAchievement, its progress and completion can change later
 * through SetProgress.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SocialPlatforms;
using Common;
using Common.Economics;
using Common.Extensions;
using Data.Records;
using ValviLix.UnityDatabase;

namespace Common.Achievements
{
    public sealed class MockupAchievement : IGameAchievement
    {
        readonly string achievementId = string.Empty;
        readonly AchievementsNames achievementName;
        readonly string achievementDescription = string.Empty;
        double achievementProgress;
        bool completed;
        /// <summary>
        /// Never assigned, so RewardCollected always reads false.
        /// </summary>
        readonly bool rewardCollected;
        readonly Sprite achievementIcon;
        readonly ICurrency reward;

        public MockupAchievement()
        {
            var rndAchievement = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<AchievementRecord>().Records.Random();
            
            achievementId = Guid.NewGuid().ToString();
            achievementName = rndAchievement.AchievementsName;
            achievementDescription = "Test achievement";
            // Integer Range excludes its upper bound, so progress is a whole number from 0 to 99
            // and the next line leaves completed false.
            achievementProgress = UnityEngine.Random.Range(0, 100);
            completed = achievementProgress == 100;
            achievementIcon = rndAchievement.AchievementSprite;
            reward = EconomicsHelper.CreateCurrency(CurrencyCode.HC.ToString(), 50);
        }


        public void SetProgress (double progress)
        {
            achievementProgress = progress;

            // Completion only latches on: lowering progress afterwards keeps completed true, for
            // example SetProgress(100) followed by SetProgress(40).
            if (progress >= 100)
                completed = true;
        }

        string IGameAchievement.Id { get { return achievementId; } }
        AchievementsNames IGameAchievement.Name { get { return achievementName; } }
        string IGameAchievement.Description { get { return achievementDescription; } }
        double IGameAchievement.Progress { get { return achievementProgress; } }
        Sprite IGameAchievement.Icon { get { return achievementIcon; } }
        bool IGameAchievement.Completed { get { return completed; } }
        bool IGameAchievement.RewardCollected { get { return rewardCollected; } }
        ICurrency IGameAchievement.Reward { get { return reward; } }
    }
}
