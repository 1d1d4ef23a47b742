// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms).
// Calls go to Social.Active; until a platform (the Play Games stand-in) takes over, the default one
// has no signed-in user and answers every request with a failure.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// These interfaces carry only a few of the members of Unity's interfaces of the same names;
    /// Unity's IUserProfile, for one, also has userName and state, and its IAchievementDescription
    /// also has title and image.
    /// </summary>
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
        string achievedDescription { get; }
        int points { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ShowAchievementsUI();
    }

    internal sealed class NoSocialPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public string id => string.Empty;
        public bool authenticated => false;
        public void Authenticate(Action<bool, string> callback) => callback(false, "No social platform is active.");
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
        public void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback(new IAchievementDescription[0]);
        public void ShowAchievementsUI() => Debug.Log("ShowAchievementsUI: no social platform is active.");
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Named by a using of the game; the stand-in has nothing for this platform.</summary>
    public sealed class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new NoSocialPlatform();
        public static ILocalUser localUser => Active.localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Active.ReportProgress(achievementID, progress, callback);

        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);

        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) =>
            Active.LoadAchievementDescriptions(callback);

        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}
