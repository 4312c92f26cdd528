// The tests share the program's static state (data folder, registry, settings, singletons): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WeldeVia.Tests
{
    using System.Configuration;
    using System.Reflection;

    internal static class TestSettings
    {
        // Mono builds ConfigurationManager.AppSettings from the loaded configuration at each call and never reloads
        // the file: the setting is changed in that loaded configuration (null removes it).
        public static void Set(string key, string value)
        {
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var configuration = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
            configuration.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
        }
    }
}
