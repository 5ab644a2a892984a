/*
 * Stand-in for Microsoft.AppCenter.Analytics and .Push, which no registry here serves: a plain
 * analytics service that writes each event to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[analytics] " + name + details);
        }
    }
}

namespace Microsoft.AppCenter.Push
{
    // The app imports this namespace and calls nothing in it.
    public static class Push
    {
    }
}
