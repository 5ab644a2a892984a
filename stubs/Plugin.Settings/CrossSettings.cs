/*
 * Stand-in for the Xam.Plugins.Settings package, which no registry here serves: the string and
 * bool settings the app keeps, in a file in the app's personal folder so that they outlast a
 * restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static Abstractions.ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : Abstractions.ISettings
    {
        static string FilePath
        {
            // This stub keeps values in a text file with one key=value line each, unlike the
            // package, which uses the platform preferences store (shared preferences on Android,
            // user defaults on iOS).
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.txt"); }
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return bool.Parse(GetValueOrDefault(key, defaultValue.ToString()));
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            var values = Read();
            values[key] = value ?? string.Empty;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(v => v.Key + "=" + v.Value));
            return true;
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            return AddOrUpdateValue(key, value.ToString());
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var i = line.IndexOf('=');
                    values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            return values;
        }
    }
}

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
    }
}
