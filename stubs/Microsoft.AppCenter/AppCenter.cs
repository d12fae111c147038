// Stand-in for Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes, which are not served here:
// each tracked event or error is written as one line to standard error.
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
            Console.Error.WriteLine("[analytics] " + name + details);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("[crashes] " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}
