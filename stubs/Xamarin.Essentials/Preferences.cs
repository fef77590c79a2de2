// Stand-in for Xamarin.Essentials.Preferences: the served package throws off-device. Values are kept as
// "key=value" lines in preferences.txt in the phone's data folder, which the stand-in phone names in PHONE_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("PHONE_DATA") ?? Path.GetTempPath(), "preferences.txt");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int Get(string key, int defaultValue) =>
            Load().TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;

        public static void Set(string key, int value)
        {
            var values = Load();
            values[key] = value.ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void Clear() => File.Delete(FilePath);
    }
}
