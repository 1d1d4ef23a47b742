/*
 * Logs the GDPR acceptance analytics event whenever OnAcceptButonClicked is called.
 */
using Analytic;
using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class PrivacyPolicyView : MonoBehaviour
    {
        public void OnAcceptButonClicked()
        {
            AnalyticsSender.LogEvent(AnalyticsEvents.GDPRAccept);
        }
    }
}
