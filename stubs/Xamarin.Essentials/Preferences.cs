// Stands in for Xamarin.Essentials.Preferences: string and DateTime values kept in a JSON file in the
// app's data folder (Environment.SpecialFolder.Personal, which the device points at its data folder).
// A DateTime is kept as DateTime.ToBinary, as Essentials keeps it on Android.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string FileName = "preferences.json";
        static readonly object gate = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value)
                    && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var binary)
                    ? DateTime.FromBinary(binary)
                    : defaultValue;
            }
        }

        // As in Essentials, setting null removes the key.
        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }

        public static void Set(string key, DateTime value)
        {
            Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
        }

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), FileName);

        // Read on every call, so the file stays the only store.
        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                ?? new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }
    }
}
