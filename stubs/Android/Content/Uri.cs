// Stand-in for Android.Net.Uri, Android.Support.V4.Content.FileProvider and the Android.Provider namespace.
using System;
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        /// <summary>The first value of that query parameter, decoded; null if absent.</summary>
        public string GetQueryParameter(string key)
        {
            var start = text.IndexOf('?');
            if (start < 0) return null;
            var query = text.Substring(start + 1).Split('#')[0];
            foreach (var pair in query.Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (Decode(parts[0]) == key) return parts.Length > 1 ? Decode(parts[1]) : "";
            }
            return null;
        }

        static string Decode(string s) => System.Uri.UnescapeDataString(s.Replace('+', ' '));

        public override string ToString() => text;
    }
}

namespace Android.Support.V4.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Keeps only the file name and ignores the provider's configured paths; Android maps the
        /// file through them and throws when none covers it.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(System.IO.Path.GetFileName(file.Path)));
    }
}

namespace Android.Provider
{
    internal static class Namespace { }
}
