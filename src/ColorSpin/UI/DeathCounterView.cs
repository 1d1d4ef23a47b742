/*
 * Shows a running count in a text field. DeathCounterViewData holds the count and raises Changed
 * after each Increase. The view copies the value into the text on Show and again on every later
 * change, until Hide unsubscribes it. Show and Hide must come in pairs, or the handler stays
 * attached to the data.
 */
using System;

using Common.GUI;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class DeathCounterView : BaseTargetViewer<DeathCounterView.DeathCounterViewData>
    {
        #region Fields

        [SerializeField]
        private Text deathAmount;

        #endregion

        #region Methods

        public override void Show(DeathCounterViewData target)
        {
            base.Show(target);
            // The count is written at once here, because Changed only reports later increases.
            if (Target != null) {
                OnValueChanged();
                Target.Changed += OnValueChanged;
            }
        }

        public override void Hide()
        {
            // Detaching stops a hidden view from rewriting its text when the data changes
            // afterwards.
            if (Target != null) {
                Target.Changed -= OnValueChanged;
            }
            base.Hide();
        }

        private void OnValueChanged()
        {
            deathAmount.text = Target.Current.ToString();
        }

        #endregion

        #region Nested Types

        public sealed class DeathCounterViewData
        {
            #region Fields
            private int current;
            #endregion

            #region Events

            /// <summary>
            /// It starts with an empty handler, so Changed() can be invoked even with no
            /// subscribers.
            /// </summary>
            public event Action Changed = () => { };

            #endregion

            #region Properties

            public int Current
            {
                get { return current; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Adds to the count and notifies. A negative argument lowers the count, and zero still
            /// raises Changed.
            /// </summary>
            public void Increase(int toIncrease)
            {
                current += toIncrease;
                Changed();
            }

            #endregion
        }

        #endregion
    }
}
