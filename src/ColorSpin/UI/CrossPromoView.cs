/*
 * Plays a looping promo video with its caption for one entry from the global settings'
 * CrossPromoList. Pressing the play button opens the entry's store link and logs an analytics
 * event. The entry is chosen only on the first OnEnable in the process, because firstLaunch and
 * currentData are static; later enables reuse that entry. Show loads the video through VideoLoader
 * and calls the base Show only when the URL callback arrives.
 */
using System;
using System.Linq;
using Container;
using UnityEngine.UI;
using ColorSpin.Application;
using Common.GUI;
using UnityEngine.Video;
using Analytic;
using Common.General;

namespace ColorSpin.UI
{
    public sealed class CrossPromoView : BaseViewer
    {
        [UnityEngine.SerializeField] private VideoPlayer videoPlayer;
       
        [UnityEngine.SerializeField] private Text displayText;

        private System.IDisposable showDisposable;

        private static bool firstLaunch = true;
        private int currentIndex;

        private static CrossPromoData currentData;

        private const string DISPLAY_TEXT_KEY = "displayName";
        private const string LINK_KEY = "link";
        private const string COUNTER_KEY = "cross_promo_counter";
        private const string CURRENT_PROMO_INDEX = "current_promo";

        private void OnEnable()
        {
            // Removing the handler before adding it keeps a single subscription across repeated
            // enables.
            videoPlayer.loopPointReached -= OnLoopPointReached;
            videoPlayer.loopPointReached += OnLoopPointReached;

            if (firstLaunch)
            {
                firstLaunch = false;

                // The launch counter is incremented and saved on every first enable and is never
                // reset here. Once it reaches SwitchBannerEachX, the index advances on that launch
                // and on every later one. With a setting of 3, launches 1 and 2 keep the saved
                // entry, and from launch 3 on each launch moves to the next entry.
                currentIndex = UnityEngine.PlayerPrefs.GetInt(CURRENT_PROMO_INDEX, 0);

                var count = UnityEngine.PlayerPrefs.GetInt(COUNTER_KEY, 0);
                count++;
                UnityEngine.PlayerPrefs.SetInt(COUNTER_KEY, count);

                if (ContainerManager.Contains<ApplicationManager>() && ContainerManager.Get<ApplicationManager>().GlobalSettings.SwitchBannerEachX <= count)
                {
                    currentIndex++;
                }

                SwitchBanner();
            }

            // currentData stays null when the container lacks ApplicationManager or when no entry
            // has Show set, and in that case nothing is shown.
            if(currentData != null)
            {
                this.Show();
            }
        }

        protected override void OnDestroy()
        {
            videoPlayer.Stop();
            if (showDisposable != null)
                showDisposable.Dispose();

            videoPlayer.loopPointReached -= OnLoopPointReached;

            base.OnDestroy();
        }

        public override void Show()
        {
            // Disposes the handle of any earlier load before a new load starts.
            if (showDisposable != null) showDisposable.Dispose();

            showDisposable = VideoLoader.Load(currentData.VideoURL, (url) =>
            {
                // currentData is checked again here because it is read when the callback runs, not
                // when the load started.
                if(currentData != null && !string.IsNullOrEmpty(currentData.VideoURL))
                {
                    displayText.text = currentData.DisplayText;
                    videoPlayer.url = url;
                    videoPlayer.Play();
                    base.Show();
                }
            });
        }

        #region EventHandlers

        public void OnPlayButtonClicked()
        {
            if(currentData != null)
            {
                UnityEngine.Application.OpenURL(currentData.PlayStoreURL);
                AnalyticsSender.LogEvent(AnalyticsEvents.CrosspromoClicked.ToString(), DISPLAY_TEXT_KEY, currentData.DisplayText, LINK_KEY, currentData.PlayStoreURL);
            }
        }

        /// <summary>
        /// Restarts playback each time the clip ends, which loops it.
        /// </summary>
        private void OnLoopPointReached(VideoPlayer videoPlayer)
        {
            videoPlayer.Play();
        }

        #endregion

        /// <summary>
        /// Chooses only among entries with Show set. An index past the end of that filtered list
        /// wraps to 0; for example, index 3 with two visible entries becomes 0. The index actually
        /// used is saved for the next launch.
        /// </summary>
        private void SwitchBanner()
        {
            
            if (Container.ContainerManager.Contains<ApplicationManager>())
            {
                var promoList = Container.ContainerManager.Get<ApplicationManager>().GlobalSettings.CrossPromoList;

                if(promoList.Any(c => c.Show))
                {
                    var toShowList = Container.ContainerManager.Get<ApplicationManager>().GlobalSettings.CrossPromoList.Where(c => c.Show).ToList();
                    
                    if(currentIndex >= toShowList.Count)
                    {
                        currentIndex = 0;
                    }

                    currentData = toShowList[currentIndex];
                    UnityEngine.PlayerPrefs.SetInt(CURRENT_PROMO_INDEX, this.currentIndex);
                }
            }
        }
    }
}
