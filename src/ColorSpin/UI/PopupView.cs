using System;
using Analytic;
using Common.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    /// <summary>
    /// A dialog with a title, a message and buttons that report a MessageState: the rate prompt and
    /// the yes or no dialog.
    /// </summary>
    public sealed class PopupView : BaseViewer
    {
        private const string RATE_US_KEY = "rateUs";

        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private GameObject rateButtons;
        [SerializeField] private GameObject dialogButtons;
        [SerializeField] private string rateTitle = "Rate us";
        [SerializeField] private string rateMessage = "Do you like the game? Rate it in the store!";

        private Action<MessageState> onResult;

        public void OnRatePopUp()
        {
            Open(rateTitle, rateMessage, true, state =>
            {
                if (state == MessageState.RATED)
                {
                    UnityEngine.Application.OpenURL("market://details?id=" + UnityEngine.Application.identifier);
                }
                // Rating or declining stops further prompts; "later" keeps the count going.
                if (state == MessageState.RATED || state == MessageState.DECLINED)
                {
                    PlayerPrefs.SetInt(RATE_US_KEY, -1);
                }
                AnalyticsSender.LogEvent(AnalyticsEvents.RateUs.ToString(), "result", state.ToString());
            });
        }

        public void OnDialogPopUp(string title, string message)
        {
            Open(title, message, false, state =>
            {
                if (state == MessageState.YES)
                {
                    UnityEngine.Application.Quit();
                }
            });
        }

        public void OnRateButtonClicked()
        {
            Report(MessageState.RATED);
        }

        public void OnRemindButtonClicked()
        {
            Report(MessageState.REMIND);
        }

        public void OnDeclineButtonClicked()
        {
            Report(MessageState.DECLINED);
        }

        public void OnYesButtonClicked()
        {
            Report(MessageState.YES);
        }

        public void OnNoButtonClicked()
        {
            Report(MessageState.NO);
        }

        private void Open(string title, string message, bool rate, Action<MessageState> onResult)
        {
            this.onResult = onResult;
            titleText.text = title;
            messageText.text = message;
            rateButtons.SetActive(rate);
            dialogButtons.SetActive(!rate);
            Show();
        }

        private void Report(MessageState state)
        {
            var result = onResult;
            onResult = null;
            Hide();
            if (result != null)
            {
                result(state);
            }
        }
    }
}
