/*
 * Lays out one marker per required hit in an arc around the parent, and colours the first
 * CurrentHits markers as hits land. Show reuses the template as the first marker and clones it for
 * the rest. The markers are spaced spaceAngle degrees apart and centred on CenterAngle. Show then
 * starts polling the data's hit count. Each change plays a sound effect if an effects system is
 * registered, then recolours the markers.
 */
using System.Collections.Generic;

using Container;
using Common.Effects;
using Common.GUI;

using UniRx;

using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class GoalProgressView : BaseTargetViewer<GoalProgressView.GoalProgressViewData>
    {
        #region Fields

        [SerializeField]
        public GoalProgressItemView progressViewTemplate;

        [SerializeField]
        public float spaceAngle = 15f;

        /// <summary>
        /// Holds the markers made by Show; index i stands for hit number i+1.
        /// </summary>
        private List<GoalProgressItemView> progressItems = new List<GoalProgressItemView>();

        private System.IDisposable progressDisposable;

        #endregion

        #region Methods

        public override void Show(GoalProgressViewData target)
        {
            base.Show(target);

            // This is the arc width from the first marker to the last. For example, 4 hits at 15
            // degrees give a span of 45. With CenterAngle 90, the start is 67.5, so the markers
            // sit at 67.5, 82.5, 97.5 and 112.5 degrees. A single hit gives span 0 and one marker
            // at CenterAngle.
            var span = (Target.TargetHits - 1) * spaceAngle;
            var startBound = Target.CenterAngle - span / 2f;
            var currentRotation = 0f;

            for (int i = 0; i < Target.TargetHits; i++) {
                GoalProgressItemView item = i == 0 ? progressViewTemplate : Instantiate(progressViewTemplate);
                item.transform.SetParent(transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                // Sets the world rotation, so the parent's own rotation does not add to the
                // marker's angle.
                item.transform.rotation = Quaternion.Euler(0f, 0f, startBound + currentRotation);
                currentRotation += spaceAngle;
                item.SetColor(Color.white);
                progressItems.Add(item);
            }

            // Polls CurrentHits every frame because it is a plain field with no change event. It
            // also fires once at subscribe time, which plays the sound once on Show. The polling of
            // an earlier Show stops first, and all of it stops when the view is destroyed.
            progressDisposable?.Dispose();
            progressDisposable = Target.ObserveEveryValueChanged(t => t.CurrentHits).Subscribe(_ => OnProgressChanged());
        }

        protected override void OnDestroy()
        {
            progressDisposable?.Dispose();
            base.OnDestroy();
        }

        private void OnProgressChanged()
        {
            if (ContainerManager.Contains<EffectsSystem>()) {
                ContainerManager.Get<EffectsSystem>().Play("BallStuck");
            }

            // Markers at or past CurrentHits are left as they are, not reset to white. For
            // example, CurrentHits 2 colours indices 0 and 1. A value above TargetHits simply
            // colours every marker.
            for (int i = 0; i < progressItems.Count; i++) {
                if (i < Target.CurrentHits) {
                    progressItems[i].SetColor(Target.ItemColor);
                }
            }
        }

        #endregion

        #region Nested Types

        public sealed class GoalProgressViewData
        {
            #region Fields

            /// <summary>
            /// It is public and mutable, so IncreaseHits or any other caller can change it. The
            /// view only notices changes by polling.
            /// </summary>
            public int CurrentHits = 0;

            public readonly float CenterAngle;
            public readonly int TargetHits;
            public readonly Color ItemColor;

            #endregion

            #region Constructors

            public GoalProgressViewData(float centerAngle, int targetHits, Color itemColor)
            {
                CenterAngle = centerAngle;
                TargetHits = targetHits;
                ItemColor = itemColor;
            }

            #endregion

            #region Methods

            /// <summary>
            /// There is no upper bound, so the count can pass TargetHits.
            /// </summary>
            public void IncreaseHits()
            {
                ++CurrentHits;
            }

            #endregion
        }

        #endregion
    }
}
