using UnityEngine;

namespace Zaltanix.Core.Analytics
{
    public interface IAnalyticsProvider
    {
        void SendEvent(AnalyticsEvent analyticsEvent);
    }

    /// <summary>
    /// No analytics service is reached: each event is written to the log with its path and values.
    /// </summary>
    public class LogAnalyticsProvider : IAnalyticsProvider
    {
        public void SendEvent(AnalyticsEvent analyticsEvent)
        {
            Debug.Log("#Analytics# " + analyticsEvent);
        }
    }
}
