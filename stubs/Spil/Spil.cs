// Stand-in for the publisher's SDK (namespaces SpilGames.Unity...): privacy-policy status raised once
// after start; banner and rewarded-video requests answered OnAdAvailable on a later frame; a shown ad
// starts and finishes on a later frame, a video with a reward, an interstitial without; remote config
// read from the JSON file named by the SPIL_REMOTE_CONFIG setting (none: empty); tracking and
// analytics events logged. Every call is logged (with GAME_LOG set) and kept in Spil.Calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.DataObjects;
using UnityEngine;

namespace SpilGames.Unity
{
    public sealed class Spil
    {
        private static Spil instance;
        private readonly List<KeyValuePair<int, Action>> nextFrame = new List<KeyValuePair<int, Action>>();
        private readonly SpilFirebaseRemoteConfig remoteConfig;

        public static Spil Instance => instance ?? (instance = new Spil());

        /// <summary>Every call and event, in order, as "Name" or "Name: detail".</summary>
        public static List<string> Calls { get; } = new List<string>();

        public event Action<bool> OnPrivacyPolicyStatus;
        public event Action<enumAdType> OnAdAvailable;
        public event Action<enumAdType> OnAdNotAvailable;
        public event Action<enumAdType> OnAdStarted;
        public event Action<SpilAdFinishedResponse> OnAdFinished;
        public event Action OnFirebaseRemoteConfigUpdated;

        private Spil()
        {
            remoteConfig = new SpilFirebaseRemoteConfig(this);
            EngineHost.AfterUpdate += RunQueued;
            EngineHost.Resetting += () =>
            {
                EngineHost.AfterUpdate -= RunQueued;
                instance = null;
                Calls.Clear();
            };
            Later(() => OnPrivacyPolicyStatus?.Invoke(true));
        }

        internal void Log(string call)
        {
            Calls.Add(call);
            Debug.Log("Spil: " + call);
        }

        internal void Later(Action action) => nextFrame.Add(new KeyValuePair<int, Action>(Time.frameCount, action));

        private void RunQueued()
        {
            var due = nextFrame.FindAll(p => p.Key < Time.frameCount);
            nextFrame.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var pair in due) pair.Value();
        }

        public string GetSpilUserId() => Environment.GetEnvironmentVariable("SPIL_USER_ID") ?? string.Empty;

        public SpilFirebaseRemoteConfig GetFirebaseRemoteConfig() => remoteConfig;

        public void RequestBannerAd()
        {
            Log("RequestBannerAd");
            Later(() => OnAdAvailable?.Invoke(enumAdType.Banner));
        }

        public void ShowBannerAd() => Log("ShowBannerAd");

        public void HideBannerAd() => Log("HideBannerAd");

        public void RequestRewardVideo(string location, string rewardType)
        {
            Log("RequestRewardVideo");
            Later(() => OnAdAvailable?.Invoke(enumAdType.RewardVideo));
        }

        public void PlayVideo(string location, string rewardType)
        {
            Log("PlayVideo");
            Later(() => Play(new SpilAdFinishedResponse { type = enumAdType.RewardVideo, reward = new SpilReward() }));
        }

        public void ShowInterstitial(string location)
        {
            Log("ShowInterstitial");
            Later(() => Play(new SpilAdFinishedResponse { type = enumAdType.Interstitial }));
        }

        private void Play(SpilAdFinishedResponse response)
        {
            OnAdStarted?.Invoke(response.type);
            OnAdFinished?.Invoke(response);
        }

        public void ShowPrivacyPolicySettings() => Log("ShowPrivacyPolicySettings");

        public void SendCustomEvent(string eventName, Dictionary<string, object> parameters)
        {
            var details = new List<string>();
            foreach (var pair in parameters) details.Add(pair.Key + "=" + pair.Value);
            Log("Event " + eventName + (details.Count == 0 ? string.Empty : ": " + string.Join(", ", details)));
        }

        internal void RaiseRemoteConfigUpdated() => OnFirebaseRemoteConfigUpdated?.Invoke();
    }
}

namespace SpilGames.Unity.Base.SDK
{
    /// <summary>The default value is Interstitial.</summary>
    public enum enumAdType
    {
        Interstitial,
        RewardVideo,
        Banner
    }

    public sealed class SpilAdFinishedResponse
    {
        public enumAdType type;
        public SpilReward reward;
    }
}

namespace SpilGames.Unity.DataObjects
{
    public sealed class SpilReward
    {
    }
}

namespace SpilGames.Unity.Base.Implementations
{
    public sealed class SpilFirebaseRemoteConfig
    {
        private readonly Spil spil;
        private JObject values = new JObject();

        internal SpilFirebaseRemoteConfig(Spil spil) { this.spil = spil; }

        /// <summary>Reads the settings file again and raises the update on a later frame.</summary>
        public void RequestRemoteConfig(long cacheExpirationSeconds)
        {
            spil.Log("RequestRemoteConfig");
            var file = Environment.GetEnvironmentVariable("SPIL_REMOTE_CONFIG");
            values = string.IsNullOrEmpty(file) || !File.Exists(file) ? new JObject() : JObject.Parse(File.ReadAllText(file));
            spil.Later(spil.RaiseRemoteConfigUpdated);
        }

        /// <summary>A string value as it is; any other JSON value as its JSON text; missing: empty.</summary>
        public string GetString(string key)
        {
            var token = values[key];
            if (token == null) return string.Empty;
            return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}

namespace SpilGames.Unity.Base.Implementations.Tracking
{
    public sealed class SpilTracking
    {
        private readonly string name;

        private SpilTracking(string name) { this.name = name; }

        public static SpilTracking LevelStart(string level) => new SpilTracking("LevelStart " + level);
        public static SpilTracking LevelComplete(string level) => new SpilTracking("LevelComplete " + level);
        public static SpilTracking LevelFailed(string level) => new SpilTracking("LevelFailed " + level);
        public static SpilTracking EndlessModeStart() => new SpilTracking("EndlessModeStart");
        public static SpilTracking EndlessModeEnd(int distance) => new SpilTracking("EndlessModeEnd " + distance);
        public static SpilTracking IAPPurchased(string skuId, string transactionId) => new SpilTracking("IAPPurchased " + skuId + " " + transactionId);

        public void Track() => Spil.Instance.Log("Track " + name);
    }
}
