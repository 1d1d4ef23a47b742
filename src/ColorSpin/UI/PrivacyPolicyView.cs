using ColorSpin.Analytic;
using ColorSpin.Application.Services.PopupsManager;
using Common.Popups;
using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class PrivacyPolicyView : MonoBehaviour
    {
        public void OnAcceptButonClicked()
        {
            // Only logs acceptance; the view does not close itself here.
            AnalyticsSender.LogEvent(AnalyticsEvents.GDPRAccept);
        }
    }
}
