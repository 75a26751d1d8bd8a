// Stand-in for Unity Analytics (legacy UnityEngine.Analytics, an outside service that cannot be had here): prints each event instead of sending it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string values = eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)).ToArray());
            Console.Error.WriteLine("Analytics: " + customEventName + values);
            return AnalyticsResult.Ok;
        }
    }
}
