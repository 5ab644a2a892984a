/*
 * Keeps a few user preferences in the Plugin.Settings store: each property reads its key with a
 * fallback default and writes back with add-or-update.
 */
namespace GarriNia.Helpers
{
    public static class Settings
    {
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        private static Plugin.Settings.Abstractions.ISettings AppSettings
        {
            // Fetched again on every access, so this class holds no store of its own.
            get { return Plugin.Settings.CrossSettings.Current; }
        }

        public static string GeneralSettings
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        public static string LastLoginDate
        {
            // Keys come from nameof, so renaming a property changes its stored key and earlier
            // saved values are no longer found.
            get { return AppSettings.GetValueOrDefault(nameof(LastLoginDate), string.Empty); }
            set { AppSettings.AddOrUpdateValue(nameof(LastLoginDate), value); }
        }

        public static bool DidShowWarning
        {
            // An unset key reads as false, so a fresh install starts with the warning not yet
            // shown.
            get { return AppSettings.GetValueOrDefault(nameof(DidShowWarning), false); }
            set { AppSettings.AddOrUpdateValue(nameof(DidShowWarning), value); }
        }

        public static bool IsListDisplayHorizontal
        {
            // False when never saved, so lists start in the non-horizontal layout.
            get { return AppSettings.GetValueOrDefault(nameof(IsListDisplayHorizontal), false); }
            set { AppSettings.AddOrUpdateValue(nameof(IsListDisplayHorizontal), value); }
        }
    }
}
