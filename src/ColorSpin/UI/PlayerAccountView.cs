/*
 * Shows the player's account in the UI: the current level, the endless level, the currency and two
 * user ids. Start pulls the account from the ApplicationManager when one is registered. Start runs
 * once when Unity starts the view and again on every CarUpgrade global event, so the view re-shows
 * after an upgrade. Show sets the texts at once and subscribes to both level values, so later
 * changes animate the texts with DOText. The subscriptions sit in one shared CompositeDisposable
 * that Show and Hide clear and OnDestroy disposes.
 */
using ColorSpin.Application;
using Common.Economics;
using Common.EventsSystem;
using Common.GUI;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Currency = Common.Economics.Currency;
using System;
// ReSharper disable StringLiteralTypo

namespace ColorSpin.UI
{
    public sealed class PlayerAccountView : BaseTargetViewer<Social.PlayerAccount>
    {
        [SerializeField] private CurrencyView currencyView;

        [SerializeField] private Text currentLevelText;
        [SerializeField] private Text endlessLevelText;
        [SerializeField] private Text userIdText;
        [SerializeField] private Text spilUserIdText;
        [SerializeField] private bool fullText;

        /// <summary>
        /// Length in seconds of the DOText animation that plays when either level value changes.
        /// </summary>
        private const float ANIOMATION_DURATION = 1.5f;

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        protected override void Awake()
        {
            base.Awake();
            // This listener is added here and removed in OnDestroy, and the two calls must stay
            // paired. Otherwise the dispatcher would keep calling Start on a destroyed view.
            EventHolder<GlobalEvents>.Dispatcher.AddListener(GlobalEvents.CarUpgrade, Start);
        }

        protected override void OnDestroy()
        {
            EventHolder<GlobalEvents>.Dispatcher.RemoveListener(GlobalEvents.CarUpgrade, Start);
            disposables.Dispose();
            base.OnDestroy();
        }

        private void Start()
        {
            // When no ApplicationManager is registered, nothing is shown and the view keeps its
            // earlier target.
            if (Container.ContainerManager.Contains<ApplicationManager>())
            {
                Show(Container.ContainerManager.Get<ApplicationManager>().PlayerAccount);
            }
        }

        public override void Show(Social.PlayerAccount target)
        {
            base.Show(target);

            // The observers of an earlier Show are dropped first, so one pair follows the account.
            disposables.Clear();
            disposables.Add(Target.ObserveEveryValueChanged<Social.PlayerAccount, uint>(t => t.CurrentLevel)
                .Subscribe(_ => currentLevelText.DOText(GetLevelText(Target.CurrentLevel), ANIOMATION_DURATION)));
            disposables.Add(Target.ObserveEveryValueChanged<Social.PlayerAccount, uint>(t => t.CurrentEndlessLevel)
                .Subscribe(_ => endlessLevelText.DOText(GetEndlessLevelText(Target.CurrentEndlessLevel),
                    ANIOMATION_DURATION)));

            if (currencyView != null)
            {
                // Each Show wraps the account's currency in a new SoftCurrency before passing it
                // on.
                currencyView.Show(new SoftCurrency(Target.Currency));
            }

            currentLevelText.text = GetLevelText(Target.CurrentLevel);
            endlessLevelText.text = GetEndlessLevelText(Target.CurrentEndlessLevel);

            if (userIdText != null)
            {
                userIdText.text = $"{Target.PlayerId}";
            }

            if (spilUserIdText != null)
            {
                spilUserIdText.text = $"{SpilGames.Unity.Spil.Instance.GetSpilUserId()}";
            }
        }

        public override void Hide()
        {
            // Clear keeps the composite usable, so a later Show adds observers that stay alive.
            disposables.Clear();
            base.Hide();
        }

        private string GetLevelText(uint level)
        {
            // Returns an empty string when no level text is assigned.
            if (currentLevelText != null)
            {
                if (fullText)
                {
                    // The zero is added below ten, so level 7 gives "LEVEL 07" and level 12 gives
                    // "LEVEL 12".
                    return string.Format("LEVEL {0}{1}", level >= 10 ? string.Empty : "0", level);
                }

                // Same padding without the prefix: level 7 gives "07" and level 12 gives "12".
                return string.Format(level >= 10 ? "{0}" : "0{0}", level);
            }

            return string.Empty;
        }

        private string GetEndlessLevelText(uint level)
        {
            if (endlessLevelText != null)
            {
                // Level 0 shows nothing, and other levels have no padding, so 3 gives "3".
                return level < 1 ? string.Empty : level.ToString();
            }

            return string.Empty;
        }
    }
}
