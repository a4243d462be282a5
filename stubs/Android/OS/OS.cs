// Stand-in for Android.OS: Bundle, Build.VERSION (the device runs Android 9), IBinder.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        /// <summary>
        /// Holds strings only; Android's Bundle stores many other value types.
        /// </summary>
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => strings[key] = value;
        public string GetString(string key) => strings.TryGetValue(key, out var v) ? v : null;
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        N = 24,
        P = 28,
    }

    public interface IBinder { }
}

namespace Android.OS.Strictmode
{
    internal static class Namespace { }
}
