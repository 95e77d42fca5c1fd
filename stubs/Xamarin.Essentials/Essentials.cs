// Stand-in for Xamarin.Essentials' Preferences (kept in preferences.json in the app's folder, so
// they survive restarts) and Launcher (the address goes to the platform head's handler).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// The app's folder; the platform head may point it elsewhere.
        /// </summary>
        public static string AppDataDirectory { get; set; } = Directory.GetCurrentDirectory();
    }

    public static class Preferences
    {
        private static readonly object Lock = new object();

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var value) ? value : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        private static string Read(string key)
        {
            lock (Lock)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        private static void Write(string key, string value)
        {
            lock (Lock)
            {
                var all = Load();
                all[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
            }
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Set by the platform head; opens the address outside the app.
        /// </summary>
        public static Action<Uri> OpenHandler { get; set; }

        public static Task OpenAsync(Uri uri)
        {
            if (OpenHandler == null)
                throw new InvalidOperationException("No platform handler opens addresses.");
            OpenHandler(uri);
            return Task.CompletedTask;
        }
    }
}
