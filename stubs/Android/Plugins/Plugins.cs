// Stand-in for Plugin.CurrentActivity (the activity in front, kept by the app's lifecycle callbacks) and
// Plugin.VersionTracking (the installed app's version).
using Android.App;

namespace Plugin.CurrentActivity
{
    public class CurrentActivityImplementation
    {
        public Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}

namespace Plugin.VersionTracking
{
    public class VersionTrackingImplementation
    {
        public string CurrentVersion => Device.AppAssembly?.GetName().Version?.ToString();
    }

    public static class CrossVersionTracking
    {
        public static VersionTrackingImplementation Current { get; } = new VersionTrackingImplementation();
    }
}
