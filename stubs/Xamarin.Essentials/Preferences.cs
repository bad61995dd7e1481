// Stand-in for the Xamarin.Essentials package: the app's preferences, kept as key=value lines in a file in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object fileLock = new object();

        // The folder the Android head uses for the app's own files.
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "xamarin.essentials.preferences");

        public static string Get(string key, string defaultValue)
        {
            return Read().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            return Read().TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (fileLock)
            {
                var values = Read();
                // As on the phone, a null value removes the key.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                File.WriteAllLines(FilePath, values.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value)));
            }
        }

        public static void Set(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        // The file is read on every call, so every app start in a process sees the latest values.
        static Dictionary<string, string> Read()
        {
            lock (fileLock)
            {
                var values = new Dictionary<string, string>();
                if (!File.Exists(FilePath))
                    return values;
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                        values[line.Substring(0, split)] = Uri.UnescapeDataString(line.Substring(split + 1));
                }
                return values;
            }
        }
    }
}
