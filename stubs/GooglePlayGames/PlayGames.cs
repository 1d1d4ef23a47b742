// Stand-in for the Google Play Games plug-in (namespaces GooglePlayGames, GooglePlayGames.BasicApi)
// and the Com.Google.Android.Gms types the game's interfaces name. Once activated it is
// Social.Active: sign-in succeeds on a later frame as the player named by the PLAY_GAMES_PLAYER
// setting and fails without it; sign-out; reported achievement progress is kept for the session.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration
    {
        public sealed class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private string playerId;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        /// <summary>How many times the achievements screen was opened.</summary>
        public int AchievementsUIShown { get; private set; }

        /// <summary>
        /// configuration is dropped; the plug-in builds its client from it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;
        public string id => playerId ?? string.Empty;
        public bool authenticated => playerId != null;

        public void Authenticate(Action<bool, string> callback)
        {
            var player = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER");
            UniRx.Scheduler.MainThread.Schedule(() =>
            {
                if (string.IsNullOrEmpty(player))
                {
                    callback(false, "Sign-in failed: no player (PLAY_GAMES_PLAYER is not set).");
                    return;
                }
                playerId = player;
                callback(true, null);
            });
        }

        public void SignOut()
        {
            Debug.Log("PlayGames: signed out");
            playerId = null;
        }

        public void ReportProgress(string achievementID, double percent, Action<bool> callback)
        {
            if (!authenticated)
            {
                callback(false);
                return;
            }
            progress[achievementID] = Math.Max(percent, progress.TryGetValue(achievementID, out var old) ? old : 0d);
            callback(true);
        }

        /// <summary>The progress reported for an achievement this session, or 0.</summary>
        public double GetProgress(string achievementID) => progress.TryGetValue(achievementID, out var value) ? value : 0d;

        /// <summary>
        /// Only achievements reported this session are listed, while the plug-in loads every
        /// achievement the game defines.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> callback) =>
            callback(progress.Select(p => (IAchievement)new Achievement(p.Key, p.Value)).ToArray());

        /// <summary>
        /// Descriptions likewise cover only achievements reported this session.
        /// </summary>
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) =>
            callback(progress.Keys.Select(k => (IAchievementDescription)new Achievement(k, 0)).ToArray());

        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGames: achievements UI");
            AchievementsUIShown++;
        }

        static PlayGamesPlatform()
        {
            EngineHost.Resetting += () => instance = null;
        }

        private sealed class Achievement : IAchievement, IAchievementDescription
        {
            public Achievement(string id, double percent)
            {
                this.id = id;
                percentCompleted = percent;
            }

            public string id { get; }
            public double percentCompleted { get; }
            public bool completed => percentCompleted >= 100d;
            public string achievedDescription => id;
            public int points => 0;
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public sealed class Status
    {
    }

    public sealed class GoogleApiClient
    {
    }

    /// <summary>A result that arrives later; the stand-in never produces one.</summary>
    public interface PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public sealed class Stats_LoadPlayerStatsResultObject
    {
    }
}
