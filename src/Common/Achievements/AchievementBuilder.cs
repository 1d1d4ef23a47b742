/*
 * Turns a platform achievement and its description into a GameAchievement, adding the sprite and
 * name from the AchievementRecord with the same id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Data.Records;
using ValviLix.UnityDatabase;
using Common.Economics;

namespace Common.Achievements
{
    public sealed class AchievementBuilder
    {
        public AchievementBuilder()
        {
        }

        public IGameAchievement Build (IAchievement achievement, IAchievementDescription description, bool rewardCollected, ICurrency reward)
        {
            var achievementsRecord = Database.RuntimeInstance.GetTable<AchievementRecord>().Records.FirstOrDefault((a) => a.AchievementId == achievement.id);

            // With no matching record, the result has no sprite and the name
            // AchievementsNames.None, but still carries the platform id, text and progress.
            var sprite = achievementsRecord == null ? null : achievementsRecord.AchievementSprite;
            var achievementName = achievementsRecord == null ? AchievementsNames.None : achievementsRecord.AchievementsName;

            return new GameAchievement(achievement.id, achievementName, description.achievedDescription, achievement.percentCompleted, achievement.completed, rewardCollected, sprite, reward);
        }
    }
}
