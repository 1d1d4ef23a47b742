/*
 * Builds one ad object per placement from the advertisement table and hands them out by placement
 * through GetAdvertisement. Only records for the platform the game is running on are kept. The
 * manager also tracks two pieces of pacing state. One is a double-coins counter stored in
 * PlayerPrefs, which callers raise and reset. The other is the game time of the last interstitial:
 * OnInterstitialShowen records it and InterstitialNeed compares it against the interstitial timer
 * in the global settings. Construction reads the database, so the table must be loaded before this
 * manager is created.
 */
using ColorSpin.Application;
using Common;
using Container;
using ValviLix.UnityDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data.Records;
using SpilGames.Unity.Base.SDK;
using SpilGames.Unity.DataObjects;

namespace ColorSpin.Advertisement
{
    public sealed class AdvertisementManager : IContainerItem, IDisposable
    {
        private float lastInterstitialShowTime;
        private readonly Dictionary<AdvertisementPlaces, AdvertisementBase> ads;

        /// <summary>
        /// Counter value at which IsMaxCoefficient turns true; three increments from zero reach it.
        /// </summary>
        private const int GAMES_FOR_MAX_COEFFICIENT = 3;
        private const string DOUBLE_COINS_COUNTER_KEY = "DoubleCoins";

        public AdvertisementManager()
        {
            // The counter lives in PlayerPrefs, so it survives restarts; it is only seeded when
            // absent, and an existing count is kept.
            if (!PlayerPrefs.HasKey(DOUBLE_COINS_COUNTER_KEY))
            {
                PlayerPrefs.SetInt(DOUBLE_COINS_COUNTER_KEY, 0);
            }

            ads = new Dictionary<AdvertisementPlaces, AdvertisementBase>();
            RuntimePlatform runtimePLatform = UnityEngine.Application.platform;

            IEnumerable<AdvertisementRecord> records = Database.RuntimeInstance.GetTable<AdvertisementRecord>().Records;
            List<AdvertisementRecord> banners = records.Where(r => r.AdvertisementType == AdvertisementTypes.Banner)
                                                       .Where(r => r.RuntimePlatform == runtimePLatform)
                                                       .ToList();
            List<AdvertisementRecord> interstitials = records.Where(r => r.AdvertisementType == AdvertisementTypes.Interstitial)
                                                             .Where(r => r.RuntimePlatform == runtimePLatform)
                                                             .ToList();
            List<AdvertisementRecord> videos = records.Where(r => r.AdvertisementType == AdvertisementTypes.Video)
                                                      .Where(r => r.RuntimePlatform == runtimePLatform)
                                                      .ToList();

            // All three kinds share one dictionary keyed by placement. Two records with the same
            // placement for this platform, even of different types, make Add throw and stop
            // construction.
            banners.ForEach(r =>
            {
                ads.Add(r.AdvertisementPlace, new AdvertisementBanner(r, enumAdType.Banner));
            });

            interstitials.ForEach(r =>
            {
                ads.Add(r.AdvertisementPlace, new AdvertisementInterstitial(r, enumAdType.Interstitial));
            });

            videos.ForEach(r =>
            {
                ads.Add(r.AdvertisementPlace, new AdvertisementVideo(r, enumAdType.RewardVideo));
            });
        }

        public bool IsAvailable
        {
            get;
            set;
        }

        public bool IsMaxCoefficient
        {
            get
            {
                return PlayerPrefs.GetInt(DOUBLE_COINS_COUNTER_KEY, 0) >= GAMES_FOR_MAX_COEFFICIENT;
            }
        }

        public bool InterstitialNeed
        {
            get
            {
                // False when no ApplicationManager is registered. lastInterstitialShowTime starts
                // at 0, so before any interstitial the elapsed game time itself is compared. With
                // a timer of 60 this is true after 60 seconds of play; after a show at 100 seconds
                // it is true again from just past 160.
                return ContainerManager.Contains<ApplicationManager>()
                        && Time.time - lastInterstitialShowTime > ContainerManager.Get<ApplicationManager>().GlobalSettings.InterstitialsTimer;
            }
        }

        public AdvertisementBase GetAdvertisement(AdvertisementPlaces advertisementPlace)
        {
            if (ads == null)
            {
                return null;
            }

            // Null also covers placements with no record for the current platform, so callers must
            // check the result.
            if (!ads.ContainsKey(advertisementPlace))
            {
                return null;
            }

            return ads[advertisementPlace];
        }

        public void HideAll()
        {
            ads.Values.ToList().ForEach(a => a.Hide());
        }

        public void ResetCoefficientCounter()
        {
            PlayerPrefs.SetInt(DOUBLE_COINS_COUNTER_KEY, 0);
        }

        public void IncreaseCoefficientCounter()
        {
            int counter = PlayerPrefs.GetInt(DOUBLE_COINS_COUNTER_KEY, 0);
            counter++;
            PlayerPrefs.SetInt(DOUBLE_COINS_COUNTER_KEY, counter);
        }

        public void OnInterstitialShowen()
        {
            lastInterstitialShowTime = Time.time;
        }

        Type IContainerItem.ItemType
        {
            get
            {
                return typeof(AdvertisementManager);
            }
        }

        void IDisposable.Dispose() {}
    }
}
