/*
 * Saves values to device preferences as JSON text under a key, and reads them back by
 * deserializing that text.
 */
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Mobile.Exentions.Extensions
{
    public static class PreferencesExtensions
    {
        public static void SetJson<T>(string key, T value)
        {
            var json= JsonConvert.SerializeObject(value);
            Preferences.Set(key,json);
        }

        public static T GetFromJson<T>(string key)
        {
            // A missing key yields an empty string, which goes straight to the deserializer.
            var json =Preferences.Get(key,"");
            
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
