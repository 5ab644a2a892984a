/*
 * Stand-in for Xamarin.Essentials.SecureStorage on the stand-in phone: the values live in a file in
 * the app's personal folder, one key a line, each value base64-encoded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object fileLock = new object();

        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "securestorage.txt"); }
        }

        public static Task<string> GetAsync(string key)
        {
            string value;
            return Task.FromResult(Read().TryGetValue(key, out value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (fileLock)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // Each value is only base64-encoded here, unlike Xamarin.Essentials, which
                // encrypts values with the Android keystore or the iOS keychain.
                File.WriteAllLines(FilePath, values.Select(v => v.Key + "=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(v.Value))));
            }
            return Task.CompletedTask;
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            lock (fileLock)
            {
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var i = line.IndexOf('=');
                        values[line.Substring(0, i)] = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(i + 1)));
                    }
                }
            }
            return values;
        }
    }
}
