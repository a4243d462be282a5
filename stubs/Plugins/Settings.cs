// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the device's app settings store.
// Values are kept in a JSON file whose path comes from FENVITRA_SETTINGS_FILE (default: settings.json
// in the user's home folder under .fenvitra), so they outlive a restart as they do on a device.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        void Remove(string key, string fileName = null);
        void Clear(string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly FileSettings current = new FileSettings();

        public static ISettings Current => current;
    }

    /// <summary>All values as strings in one JSON file, re-read on every call so a new run sees the last one's values.</summary>
    public class FileSettings : ISettings
    {
        static readonly object sync = new object();

        public static string FilePath =>
            Environment.GetEnvironmentVariable("FENVITRA_SETTINGS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fenvitra", "settings.json");

        Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        void Write(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        /// <summary>
        /// fileName is ignored here and in every other method of this class, so all keys share the
        /// single file at FilePath, whereas the library keeps a separate store for each fileName it
        /// is given.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            lock (sync)
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            var value = GetValueOrDefault(key, (string)null, fileName);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            lock (sync)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => AddOrUpdateValue(key, value.ToString(), fileName);

        public void Remove(string key, string fileName = null)
        {
            lock (sync)
            {
                var values = Read();
                if (values.Remove(key))
                    Write(values);
            }
        }

        public void Clear(string fileName = null)
        {
            lock (sync)
                Write(new Dictionary<string, string>());
        }
    }
}
