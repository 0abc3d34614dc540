// Stand-in for the engine's analytics service (UnityEngine.Cloud.Analytics): nothing is sent;
// each event prints one line.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string appId) { Engine.Print("analytics: start"); }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Engine.Print("analytics: " + customEventName);
        }
    }
}
