/*
 * Install-flow state that pulls level and settings data from Firebase Remote Config into the
 * runtime database. On entry it schedules StateComplete after LOADING_DELAY seconds and asks for a
 * config refresh. On each config update it reads one remote string per level record, one per
 * endless level record, and one for the global settings key. Each string is deserialized into the
 * matching record's LevelParameters or handed to ApplicationManager; completion does not wait for
 * the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.FSM;
using Common.Serialization;
using UnityEngine;
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.Base.Implementations;
using Common;

namespace ColorSpin.Application.Install.States
{
    public sealed class UpdateFirebaseDatabaseState : IState
    {
        public event Action StateComplete = () => { };

        const float LOADING_DELAY = 3f;
        const long CONFIG_EXPIRATION_TIME = 60; // in seconds

        void IState.OnEnterState()
        {
            // StateComplete fires after the fixed delay whether or not the config update has
            // arrived, so the data may land after the state has finished.
            UniRx.Scheduler.Schedule(UniRx.Scheduler.MainThread, UniRx.Scheduler.MainThread.Now.AddSeconds(LOADING_DELAY), StateComplete);
            Spil.Instance.GetFirebaseRemoteConfig().RequestRemoteConfig(CONFIG_EXPIRATION_TIME);
            // Subscribed after the request is made; each update event reloads all three data sets.
            Spil.Instance.OnFirebaseRemoteConfigUpdated += () =>
            {
                LoadLevels();
                LoadEndlessLevels();
                LoadGlobalSettings();
            };
        }

        void IState.OnExitState()
        {
        }

        void LoadLevels()
        {
            // Keys are built from each record's index; for example, LevelIndex 12 gives
            // Levels_Level12.
            string[] fileNames = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.LevelRecord>().Records.Select((r) => string.Format("Levels_Level{0}", r.LevelIndex)).ToArray();

            LoadAssets(fileNames, null, OnLevelsLoaded, OnLoadingErrorGot);
        }

        void LoadEndlessLevels()
        {
            string[] fileNames = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.EndlessModeLevelRecord>().Records.Select((r) => string.Format("Endless_Levels_Level{0}", r.LevelIndex)).ToArray();

            LoadAssets(fileNames, null, OnEndlessLevelsLoaded, OnLoadingErrorGot);
        }

        void LoadGlobalSettings()
        {
            string[] fileNames = new string[] { "Global_Settings" };

            LoadAssets(fileNames, null, OnGlobalSettingsLoaded, OnLoadingErrorGot);
        }

        void OnLevelsLoaded(IDictionary<string, string> assets)
        {
            assets.Keys.ToList().ForEach((k) =>
            {
                // The key is turned back into an index by removing .json and the prefix, so
                // Levels_Level12 yields 12 and matches the record whose LevelIndex prints as 12.
                var level = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.LevelRecord>().Records.FirstOrDefault(r => k.Replace(".json", string.Empty).Replace("Levels_Level", string.Empty) == r.LevelIndex.ToString());

                // Empty strings, and keys with no matching record, leave LevelParameters
                // unchanged.
                if (!string.IsNullOrEmpty(assets[k]) && level != null)
                    level.LevelParameters = JsonSerializer.Deserialize<Level.LevelParameters>(assets[k]);
            });
        }

        void OnEndlessLevelsLoaded(IDictionary<string, string> assets)
        {
            assets.Keys.ToList().ForEach((k) =>
            {
                var level = ValviLix.UnityDatabase.Database.RuntimeInstance.GetTable<Data.Records.EndlessModeLevelRecord>().Records.FirstOrDefault(r => k.Replace(".json", string.Empty).Replace("Endless_Levels_Level", string.Empty) == r.LevelIndex.ToString());

                if (!string.IsNullOrEmpty(assets[k]) && level != null)
                    level.LevelParameters = JsonSerializer.Deserialize<Level.LevelParameters>(assets[k]);
            });
        }

        void OnGlobalSettingsLoaded(IDictionary<string, string> assets)
        {
            if (!assets.Any())
                return;

            // Only the first entry is used, because LoadGlobalSettings supplies a single key.
            var settings = assets.FirstOrDefault().Value;

            // Skipped when no ApplicationManager is registered in the container.
            if (settings != null && Container.ContainerManager.Contains<ApplicationManager>())
                Container.ContainerManager.Get<ApplicationManager>().UpdateGlobalSettings(settings);
        }

        void OnLoadingErrorGot(string message)
        {
            Debug.LogError(message);
        }

        void LoadAssets(IEnumerable<string> files, Action<float> progressChanged, Action<IDictionary<string, string>> onComplete, Action<string> onError)
        {
            var results = new Dictionary<string, string>();
            // The reads are synchronous, so onComplete runs before LoadAssets returns, with one
            // entry per name.
            files.ToList().ForEach((f) =>
            {
                var data = Spil.Instance.GetFirebaseRemoteConfig().GetString(f);
                results[f] = data;
            });

            onComplete.Invoke(results);
        }
    }
}
