/*
 * Immutable IGameAchievement built by AchievementBuilder: the constructor stores the id, name,
 * text, progress, flags, icon and reward, and the explicitly implemented properties return them
 * unchanged. Because the members are explicit interface implementations, callers must hold the
 * value as IGameAchievement to read them.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Common.Economics;

namespace Common.Achievements
{
    public sealed class GameAchievement : IGameAchievement
    {
        /// <summary>
        /// The string.Empty initializers are replaced by the constructor, so a null argument still
        /// ends up null.
        /// </summary>
        readonly string achievementId = string.Empty;
        readonly AchievementsNames achievementName;
        readonly string achievementDescription = string.Empty;
        readonly double achievementProgress;
        readonly bool completed;
        readonly bool rewardCollected;

        readonly Sprite achievementIcon;
        readonly ICurrency reward;

        public GameAchievement (string achievementId, AchievementsNames achievementName, string achievementDescription, double achievementProgress, bool completed, bool rewardCollected, Sprite achievementIcon, ICurrency reward)
        {
            this.achievementId = achievementId;
            this.achievementName = achievementName;
            this.achievementDescription = achievementDescription;
            // Progress is passed through as given; AchievementsManager supplies the platform's
            // percentCompleted.
            this.achievementProgress = achievementProgress;
            this.completed = completed;
            this.rewardCollected = rewardCollected;
            this.achievementIcon = achievementIcon;
            this.reward = reward;
        }

        string IGameAchievement.Id { get { return achievementId; } }
        AchievementsNames IGameAchievement.Name { get { return achievementName; } }
        string IGameAchievement.Description { get { return achievementDescription; } }
        double IGameAchievement.Progress { get { return achievementProgress; } }
        Sprite IGameAchievement.Icon { get { return achievementIcon; } }
        /// <summary>
        /// Completed comes from the caller and is not derived from Progress.
        /// </summary>
        bool IGameAchievement.Completed { get { return completed; } }
        bool IGameAchievement.RewardCollected { get { return rewardCollected; } }
        ICurrency IGameAchievement.Reward { get { return reward; } }
    }
}
