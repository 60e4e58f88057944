// Stand-in for the Xamarin.Essentials package, which NuGet here does not serve: the members that src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    // The device's preferences, kept in a JSON file so that they outlive a restart of the app.
    public static class Preferences
    {
        public static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "preferences.json");

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Get(key, null), out var value) ? value : defaultValue;

        public static void Set(string key, string value)
        {
            lock (FilePath)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
        }

        public static void Set(string key, bool value) => Set(key, value.ToString());
    }

    // The device's browser: the host shows the addresses handed to it.
    public static class Browser
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task<bool> OpenAsync(Uri uri)
        {
            Opened.Add(uri);
            return Task.FromResult(true);
        }
    }
}
