/*
 * Displays an ICurrency's amount and code. The amount is redrawn on each Changed event between
 * Show and Hide. ToCurrencyFormat shortens large amounts, and PlayAnimations restarts any attached
 * DOTween animations.
 */
using System.Linq;
using UnityEngine;
using Common.Economics;
using Common.GUI;
using UnityEngine.UI;
using DG.Tweening;

namespace ColorSpin.UI
{
    public sealed class CurrencyView : BaseTargetViewer<ICurrency>
    {
        [SerializeField]
        private Text currencyCode;
        [SerializeField]
        private Text currencyAmount;

        [SerializeField]
        private DOTweenAnimation[] animations;

        public override void Show(ICurrency target)
        {
            base.Show(target);
            if (Target != null)
            {
                // Draws the current amount right away, because Changed only reports later changes.
                this.OnValueChanged();
                if ((currencyCode != null) && !string.IsNullOrEmpty(this.Target.CurrencyCode))
                {
                    currencyCode.text = this.Target.CurrencyCode;
                }
                Target.Changed += this.OnValueChanged;
            }
        }

        public override void Hide()
        {
            if (Target != null)
            {
                Target.Changed -= this.OnValueChanged;
            }
            base.Hide();
        }

        private void OnValueChanged()
        {
            currencyAmount.text = ToCurrencyFormat(this.Target.Current);
        }

        /// <summary>
        /// Amounts below 1000, including negative ones, print as they are. Millions are truncated:
        /// 2,750,000 gives "2M". For thousands, only the first digit of the remainder is kept: 1250
        /// gives "1.2K", 1050 gives "1.0K" and 3000 gives "3K".
        /// </summary>
        public static string ToCurrencyFormat(int currencyAmmount)
        {
            string ammount = string.Format("{0}", currencyAmmount);
            if (currencyAmmount >= 1000000)
            {
                ammount = string.Format("{0}M", currencyAmmount / 1000000);
            }
            else if (currencyAmmount >= 1000)
            {
                int num = currencyAmmount / 1000;
                float f = Mathf.Round(currencyAmmount % 1000);
                if (f != 0)
                {
                    ammount = string.Format("{0}.{1}K", num, (int)(f / 100));
                }
                else
                {
                    ammount = string.Format("{0}K", num);
                }

            }
            return ammount;
        }

        /// <summary>
        /// Does nothing when no animations are assigned.
        /// </summary>
        public void PlayAnimations()
        {
            if (animations != null && animations.Any())
            {
                for (int i = 0; i < animations.Length; i++)
                {
                    this.animations[i].DORestart();
                }
            }
        }
    }
}
