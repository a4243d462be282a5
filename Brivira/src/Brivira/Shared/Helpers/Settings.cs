using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Brivira.Shared.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static class Settings
    {
        /// <summary>
        /// Every read and write goes through the current platform settings store, so values persist
        /// on the device between launches.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// These key strings are the names under which values are stored. Renaming one makes
        /// previously saved values unreachable.
        /// </summary>
        private const string SettingsKey = "settings_key";
        /// <summary>
        /// Defaults are empty strings, so each getter returns an empty string rather than null when
        /// nothing has been saved yet.
        /// </summary>
        private static readonly string SettingsDefault = string.Empty;

        private const string AccessTokenKey = "AccessToken";
        private static readonly string AccessTokenDefault = string.Empty;

        private const string DbFilePathKey = "DbFilePath";
        private static readonly string DbFilePathDefault = string.Empty;

        public static string GeneralSettings
        {
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }

        public static string DbFilePath
        {
            get => AppSettings.GetValueOrDefault(DbFilePathKey, DbFilePathDefault);
            set => AppSettings.AddOrUpdateValue(DbFilePathKey, value);
        }

        public static string AccessToken
        {
            get => AppSettings.GetValueOrDefault(AccessTokenKey, AccessTokenDefault);
            set => AppSettings.AddOrUpdateValue(AccessTokenKey, value);
        }
    }
}
