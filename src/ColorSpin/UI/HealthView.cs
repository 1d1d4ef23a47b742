/*
 * Shows a damageable model's health as text. The value is written on Show and again on each
 * HealthChanged, until Hide detaches the handler.
 */
using Common.DamageSystem;
using Common.GUI;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class HealthView : BaseTargetViewer<IDestroyableModel>
    {
        #region Fields

        [SerializeField]
        private Text healthText;

        #endregion

        #region Methods

        public override void Show(IDestroyableModel target)
        {
            base.Show(target);

            // Health is written once up front, because HealthChanged only reports later changes.
            healthText.text = Target.Health.ToString();
            Target.HealthChanged += OnDamageGot;
        }

        public override void Hide()
        {
            if (Target != null) {
                Target.HealthChanged -= OnDamageGot;
            }
            base.Hide();
        }

        private void OnDamageGot()
        {
            // Ignores a change that arrives while no target is set.
            if (Target != null) {
                healthText.text = Target.Health.ToString();
            }
        }

        #endregion
    }
}
