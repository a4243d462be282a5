/*
 * Stores objects in an intent as JSON strings and reads them back by key.
 */
using Android.Content;
using Newtonsoft.Json;

namespace Mobile.Extensions.Android.Extensions
{
    public static class IntentExtensions
    {
        public static T GetObject<T>(this Intent intent, string key)
        {
            var jsonString = intent.GetStringExtra(key);
            // A missing extra is replaced with an empty string before deserializing.
            return JsonConvert.DeserializeObject<T>(jsonString ?? "");
        }

        public static void PutExtra(this Intent intent, string key, object obj)
        {
            // Built-in PutExtra overloads win for strings and primitives, so only other objects
            // reach this JSON path.
            intent.PutExtra(key, JsonConvert.SerializeObject(obj));
        }
    }
}
