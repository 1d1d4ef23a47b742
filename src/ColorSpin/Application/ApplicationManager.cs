/*
 * Holds the persisted player account and settings, and is registered in the container under its
 * own type. The constructor loads application settings and the player account from PlayerPrefs as
 * JSON, creating and storing defaults when they are absent. Global settings start from code
 * defaults until UpdateGlobalSettings replaces them. SavePlayerAccount writes the account locally
 * and pushes it to the key-value service under the player id. UpdatePlayerAccount merges a fetched
 * remote account into the local one, then saves.
 */
using System;
using Common.KeyValueOnlineStorage;
using Common.Serialization;
using Common.Tutorial;
using UnityEngine;
using ColorSpin.Social;
using Container;

namespace ColorSpin.Application
{
    public sealed class ApplicationManager : IContainerItem, IDisposable
    {
        public const string APPLICATION_SETTINGS_KEY = "Settings";
        public const string PLAYER_ACCOUNT_KEY = "Account";

        public ApplicationSettings ApplicationSettings
        {
            get
            {
                return applicationSettings;
            }
        }

        public ColorSpinApplication.GameModes CurrentMode { get; set; }

        public GlobalSettings GlobalSettings
        {
            get
            {
                return globalSettings;
            }
        }

        public PlayerAccount PlayerAccount
        {
            get
            {
                return playerAccount;
            }
        }

        private GlobalSettings globalSettings = null;

        private readonly PlayerAccount playerAccount = null;
        private readonly ApplicationSettings applicationSettings = null;

        public ApplicationManager()
        {
            if (PlayerPrefs.HasKey(APPLICATION_SETTINGS_KEY))
            {
                applicationSettings = JsonSerializer.Deserialize<ApplicationSettings>(PlayerPrefs.GetString(APPLICATION_SETTINGS_KEY));
            }
            else
            {
                applicationSettings = new ApplicationSettings();
                SaveApplicationSettings();
            }

            if (PlayerPrefs.HasKey(PLAYER_ACCOUNT_KEY))
            {
                playerAccount = JsonSerializer.Deserialize<PlayerAccount>(PlayerPrefs.GetString(PLAYER_ACCOUNT_KEY));
                // An account read back without an id gets a fresh GUID, but that id stays only in
                // memory until a later save writes the account.
                if (string.IsNullOrEmpty(playerAccount.PlayerId))
                {
                    playerAccount.SetPlayerId(Guid.NewGuid().ToString());
                }
            }
            else
            {
                // On a first run the new account is written with SetString but without
                // PlayerPrefs.Save, so the flush to disk is left to Unity.
                playerAccount = new PlayerAccount();
                playerAccount.SetPlayerId(Guid.NewGuid().ToString());
                var serializedData = JsonSerializer.Serialize(playerAccount);
                PlayerPrefs.SetString(PLAYER_ACCOUNT_KEY, serializedData);
            }

            globalSettings = new GlobalSettings();
        }

        public void SaveApplicationSettings()
        {
            var serializedData = JsonSerializer.Serialize(applicationSettings);
            PlayerPrefs.SetString(APPLICATION_SETTINGS_KEY, serializedData);
        }

        public void SavePlayerAccount()
        {
            var serializedData = JsonSerializer.Serialize(playerAccount);
            PlayerPrefs.SetString(PLAYER_ACCOUNT_KEY, serializedData);
            // The flush happens before the remote push, so the local copy is stored even if the
            // push fails. The catch only covers exceptions thrown while starting the asynchronous
            // call. The callback logs the returned value whatever the success flag.
            PlayerPrefs.Save();

            try
            {
                KeyValueService.SetValueAsync(playerAccount.PlayerId, serializedData, (bool success, string value) => Debug.Log(value));
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        public void ResetPlayerAccount()
        {
            // Unlike SavePlayerAccount, this neither flushes PlayerPrefs nor pushes to the
            // key-value service.
            playerAccount.Clear();
            var serializedData = JsonSerializer.Serialize(playerAccount);
            PlayerPrefs.SetString(PLAYER_ACCOUNT_KEY, serializedData);
        }

        public void UpdatePlayerAccount(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            var account = JsonSerializer.Deserialize<PlayerAccount>(data);

            // Merge rule: the remote copy wins when its level is equal to or higher than the local
            // level. For example, with local level 12, a remote level of 9 keeps local data and
            // pushes it back up. A remote level of 12 or 15 overwrites the local id, levels and
            // currency. A null parse also keeps and pushes the local data.
            if (account == null || account.CurrentLevel < playerAccount.CurrentLevel)
            {
                SavePlayerAccount();
                return;
            }

            playerAccount.SetPlayerId(account.PlayerId);
            playerAccount.SetCurrentLevel(account.CurrentLevel);
            playerAccount.SetCurrentEndlessLevel(account.CurrentEndlessLevel);
            // Currency is moved by the difference rather than set: local 100 and remote 130 passes
            // 30, and remote 80 passes -20.
            playerAccount.IncreaseCurrency(account.Currency - playerAccount.Currency);

            // Tutorial steps are only advanced when the remote copy has finished them. A step
            // finished locally but not remotely is left untouched.
            if (account.IsTutorialStepCompleted(TutorialSteps.Input))
            {
                playerAccount.IncreaseTutorialStep(TutorialSteps.Input);
            }

            if (account.IsTutorialStepCompleted(TutorialSteps.Upgrade))
            {
                playerAccount.IncreaseTutorialStep(TutorialSteps.Upgrade);
            }

            // This covers a remote copy with an empty id, because the id is the key
            // SavePlayerAccount pushes under.
            if (string.IsNullOrEmpty(playerAccount.PlayerId))
            {
                playerAccount.SetPlayerId(Guid.NewGuid().ToString());
            }

            SavePlayerAccount();
        }

        public void UpdateGlobalSettings(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            // Empty input keeps the current settings. A parse that yields null falls back to
            // defaults, so globalSettings is never left null.
            globalSettings = JsonSerializer.Deserialize<GlobalSettings>(data);

            if (globalSettings == null)
            {
                globalSettings = new GlobalSettings();
            }
        }

        /// <summary>
        /// Returns the same type that ApplicationManagerInstallState uses as the container key.
        /// </summary>
        public Type ItemType
        {
            get
            {
                return typeof(ApplicationManager);
            }
        }

        public void Dispose()
        {

        }
    }

    [Serializable]
    public sealed class CrossPromoData
    {
        public CrossPromoData()
        {
        }

        public bool Show { get; set; }
        public string DisplayText { get; set; }
        public string PlayStoreURL { get; set; }
        public string AppStoreURL { get; set; }
        public string VideoURL { get; set; }
    }

    [Serializable]
    public sealed class GlobalSettings
    {
        /// <summary>
        /// These are code defaults used until UpdateGlobalSettings receives data, including a
        /// two-entry cross-promotion list.
        /// </summary>
        public GlobalSettings()
        {
            PanelRotation = 1;
            PainterRotation = 1;
            PointerRotation = 1;
            BallsCount = 3;
            ReviveOfferTimer = 5;
            InterstitialsTimer = 60;
            SwitchBannerEachX = 1;

            CrossPromoList = new System.Collections.Generic.List<CrossPromoData>()
            {
                new CrossPromoData()
                {
                    Show = true,
                    DisplayText = "Uphill Rush",
                    PlayStoreURL = "https://promo.example/link1",
                    VideoURL = "https://firebasestorage.googleapis.com/v0/b/YOUR_BUCKET/o/UR_water_park%20(1).mp4?alt=media&token=YOUR_TOKEN_1",
                },
                new CrossPromoData()
                {
                    Show = true,
                    DisplayText = "Troll Face Quest",
                    PlayStoreURL = "https://play.google.com/store/apps/details?id=YOUR_APP_ID",
                    VideoURL = "https://firebasestorage.googleapis.com/v0/b/YOUR_BUCKET/o/TFQ2.mp4?alt=media&token=YOUR_TOKEN_2",
                },
            };
        }

        public float PanelRotation { get; set; }
        public float PainterRotation { get; set; }
        public float PointerRotation { get; set; }
        public int BallsCount { get; set; }
        public float ReviveOfferTimer { get; set; }
        public float InterstitialsTimer { get; set; }
        public int SwitchBannerEachX { get; set; }
        public System.Collections.Generic.List<CrossPromoData> CrossPromoList { get; set; }
    }

    [Serializable]
    public sealed class ApplicationSettings
    {
        /// <summary>
        /// These defaults apply on a first run. Later runs read the fields back from the JSON saved
        /// under the Settings key.
        /// </summary>
        public float Volume = 1.0f;
        public bool IsMusicOn = true;
        public bool IsSoundsOn = true;
    }
}
