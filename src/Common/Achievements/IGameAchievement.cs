/*
 * Read-only view of one achievement: its id and name, whether it is completed, whether its reward
 * has been collected, its progress, its icon and its reward currency.
 */
using Common.Economics;
using UnityEngine;

namespace Common.Achievements
{
    public interface IGameAchievement
    {
        string Id { get; }
        AchievementsNames Name { get; }
        bool Completed { get; }
        bool RewardCollected { get; }
        string Description { get; }
        double Progress { get; }
        Sprite Icon { get; }
        ICurrency Reward { get; }
    }
}
