/*
 * Shows the level-complete screen. On Show it plays a sound if an effects system is registered,
 * then writes the level number and the goal-hit count. It also schedules a reload of the level
 * scene windowDelay seconds later, on an unscaled main-thread clock. The pending reload is
 * cancelled only if the view is destroyed first.
 */
using System;

using Container;
using Common.Effects;
using Common.GUI;

using ColorSpin.Application;
using ColorSpin.Application.Services;
using ColorSpin.Advertisement;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class LevelCompleteView : BaseTargetViewer<LevelCompleteView.LevelCompleteViewData>
    {
        #region Fields

        [SerializeField]
        private Text levelIndex;

        [SerializeField]
        private Text hitGoals;

        [SerializeField]
        private float windowDelay = 5f;

        /// <summary>
        /// Holds the scheduled reload, so OnDestroy can cancel it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("CSharp.Analyzers", "CA1001", Justification = "Unneedeed.")]
        private IDisposable disposable;

        #endregion

        #region Methods

        protected override void OnDestroy()
        {
            if (disposable != null) {
                disposable.Dispose();
            }

            base.OnDestroy();
        }

        public override void Show(LevelCompleteViewData target)
        {
            base.Show(target);
            if (ContainerManager.Contains<EffectsSystem>()) {
                ContainerManager.Get<EffectsSystem>().Play("LevelComplete");
            }
            levelIndex.text = Target.LevelIndex.ToString();
            if (hitGoals != null) {
                // A hit count of zero or less leaves the text empty instead of showing 0.
                hitGoals.text = Target.HitGoals <= 0 ? string.Empty : Target.HitGoals.ToString();
            }
            // The clock ignores time scale, so the delay keeps running even when Time.timeScale is
            // 0. For example, with the default of 5 the scene reloads 5 real seconds after Show.
            disposable = Scheduler.Schedule(Scheduler.MainThreadIgnoreTimeScale, Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(windowDelay), _ => OnWindowDelayCompleted());
        }

        public void OnWindowDelayCompleted()
        {
            ScenesLoader.LoadScene(ApplicationScenes.LevelTemplate, false);
        }

        #endregion

        #region Nested Types

        public sealed class LevelCompleteViewData
        {
            #region Fields

            public readonly uint LevelIndex;
            public readonly int HitGoals;

            #endregion

            #region Constructors

            public LevelCompleteViewData(uint levelIndex, int hitGoals)
            {
                LevelIndex = levelIndex;
                HitGoals = hitGoals;
            }

            #endregion
        }

        #endregion
    }
}
