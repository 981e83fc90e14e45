// Stand-in for Microsoft.AppCenter (analytics and crash reporting service): records nothing.
using System;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task<bool> HasCrashedInLastSessionAsync()
        {
            // The stub always gives false, while App Center reports whether the previous session
            // ended in a crash.
            return Task.FromResult(false);
        }
    }
}
