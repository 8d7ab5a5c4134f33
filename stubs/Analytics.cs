// Stand-in for Unity Analytics: custom events are logged and kept.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> parameters)> events = new List<(string, IDictionary<string, object>)>();
        /// <summary>
        /// Returns void, where Unity's version returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData));
            Debug.Log("Analytics event: " + customEventName + " {" +
                string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + System.Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))) + "}");
        }
    }
}
