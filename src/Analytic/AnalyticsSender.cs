using System.Collections.Generic;
using SpilGames.Unity;

namespace Analytic
{
    /// <summary>
    /// Hands each event with its parameters, given as name and value pairs, to the analytics
    /// service.
    /// </summary>
    public static class AnalyticsSender
    {
        public static void LogEvent(AnalyticsEvents analyticsEvent)
        {
            LogEvent(analyticsEvent.ToString());
        }

        public static void LogEvent(AnalyticsEvents analyticsEvent, AnalyticsParameters parameter, int value)
        {
            LogEvent(analyticsEvent.ToString(), parameter.ToString(), value);
        }

        public static void LogEvent(string eventName, params object[] parametersAndValues)
        {
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i + 1 < parametersAndValues.Length; i += 2)
            {
                parameters[parametersAndValues[i].ToString()] = parametersAndValues[i + 1];
            }
            Spil.Instance.SendCustomEvent(eventName, parameters);
        }

        public static void LogPurchaseEvet(string productId, string transactionId, string payload)
        {
            LogEvent(AnalyticsEvents.IapPurchased.ToString(), "productId", productId, "transactionId", transactionId, "payload", payload);
        }
    }
}
