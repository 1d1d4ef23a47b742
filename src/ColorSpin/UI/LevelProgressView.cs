/*
 * Draws the in-game HUD for a level: current and next level numbers, one point per level segment,
 * the remaining balls and the goal-hit count. Show formats the level numbers, then polls the
 * data's three mutable properties every frame through UniRx. Progress or ball changes redraw the
 * points and balls, and hit changes redraw the goal text. The subscriptions live in one
 * CompositeDisposable, which is cleared on each Show and disposed with the view.
 */
using Common.GUI;

using DG.Tweening;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class LevelProgressView : BaseTargetViewer<LevelProgressView.LevelProgressViewData>
    {
        #region Fields

        [SerializeField]
        private Image[] progressPoints;

        [SerializeField]
        private Text currentLevelText;

        [SerializeField]
        private Text nextLevelText;

        [SerializeField]
        private Text hitGoals;

        [SerializeField]
        private Image[] balls;

        [SerializeField]
        private GameObject levelCompleteSprite;

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion

        #region Methods

        public override void Show(LevelProgressViewData target)
        {
            base.Show(target);

            // Level 0 leaves the current-level text unchanged. The shake plays only while that
            // text is still empty, so it marks the first number written into it.
            if (Target.CurrentLevel > 0u) {
                if (string.IsNullOrEmpty(currentLevelText.text)) {
                    currentLevelText.transform.DOShakeScale(0.5f, 1f, 10, 90f);
                }
                // Pads the number to two digits: 7 becomes 07, and 12 stays 12.
                currentLevelText.text = string.Format(Target.CurrentLevel >= 10 ? "{0}" : "0{0}", Target.CurrentLevel);
            }
            // The next level is always CurrentLevel + 1, so a CurrentLevel of 0 shows 01 here.
            nextLevelText.text = string.Format(Target.CurrentLevel + 1 >= 10 ? "{0}" : "0{0}", Target.CurrentLevel + 1);

            // The data has no change events, so each property is polled every frame. Each
            // subscription also fires once straight away. The polling of an earlier Show stops
            // first, and all of it stops when the view is destroyed.
            disposables.Clear();
            disposables.Add(Target.ObserveEveryValueChanged(t => t.CurrentProgress).Subscribe(_ => OnValueChanged()));
            disposables.Add(Target.ObserveEveryValueChanged(t => t.BallsLeft).Subscribe(_ => OnValueChanged()));
            disposables.Add(Target.ObserveEveryValueChanged(t => t.HitGoals).Subscribe(_ => OnHitGoalsChanged()));

            OnValueChanged();
        }

        protected override void OnDestroy()
        {
            disposables.Dispose();
            base.OnDestroy();
        }

        private void OnValueChanged()
        {
            for (int i = 0; i < balls.Length; i++) {
                // Ball i is visible when i is less than BallsLeft, so 2 balls left shows images 0
                // and 1.
                balls[i].enabled = i < Target.BallsLeft;
            }

            for (int i = 0; i < progressPoints.Length; i++) {
                var item = progressPoints[i];
                // Point i is lit when i is less than CurrentProgress. For example, CurrentProgress
                // 3 lights points 0 to 2.
                var targetActive = i <= Target.CurrentProgress - 1;
                // Only points whose state flips get shaken, and the shake starts before the new
                // state is applied.
                if (item.gameObject.activeSelf != targetActive) {
                    item.transform.DOShakeScale(0.5f, 1f, 10, 90f);
                }

                // A point's parent slot is shown only when i is below LevelPoints, which hides the
                // slots past this level's length.
                item.transform.parent.gameObject.SetActive(i < Target.LevelPoints);
                item.gameObject.SetActive(targetActive);
            }
        }

        private void OnHitGoalsChanged()
        {
            if (hitGoals != null) {
                hitGoals.text = Target.HitGoals <= 0 ? string.Empty : Target.HitGoals.ToString();
            }
        }

        #endregion

        #region Nested Types

        public sealed class LevelProgressViewData
        {
            #region Fields

            public readonly uint CurrentLevel;
            public readonly int LevelPoints;
            #endregion

            #region Properties

            /// <summary>
            /// Game code can set these; the view picks up new values by polling, not through
            /// events.
            /// </summary>
            public int CurrentProgress { get; set; }
            public int HitGoals { get; set; }
            public int BallsLeft { get; set; }

            #endregion

            #region Constructors

            public LevelProgressViewData(uint currentLevel, int levelPoints)
            {
                CurrentLevel = currentLevel;
                LevelPoints = levelPoints;
            }

            #endregion
        }

        #endregion
    }
}
