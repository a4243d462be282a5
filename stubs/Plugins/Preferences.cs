// Stand-in for Xamarin.Essentials.Preferences: the served package throws on net10.0 (no platform).
// Preferences live beside the app settings, in the same JSON file (Plugin.Settings stand-in).
using Plugin.Settings;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue) => CrossSettings.Current.GetValueOrDefault(key, defaultValue);

        public static void Set(string key, string value) => CrossSettings.Current.AddOrUpdateValue(key, value);
    }
}
