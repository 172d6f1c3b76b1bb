// Stand-in for UnityEngine.Analytics: events sent are kept in Analytics.SentEvents, in order, for a test to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> parameters)> SentEvents = new List<(string, IDictionary<string, object>)>();

        /// <summary>
        /// Sends nothing and always returns Ok, where Unity Analytics sends the event and can
        /// report failure.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            SentEvents.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult LevelStart(string levelName)
            => Analytics.CustomEvent("level_start", new Dictionary<string, object> { { "level_name", levelName } });

        public static AnalyticsResult ScreenVisit(string screenName)
            => Analytics.CustomEvent("screen_visit", new Dictionary<string, object> { { "screen_name", screenName } });
    }
}
