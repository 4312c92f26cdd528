// The tests share the program's static state (data folder, registry, settings, singletons): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WeldeVia.Tests
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Xunit;

    internal static class TestSettings
    {
        // Mono builds ConfigurationManager.AppSettings from the loaded configuration at each call and never reloads
        // the file: the setting is changed in that loaded configuration (null removes it).
        public static Configuration Loaded
        {
            get
            {
                // These are non-public members of Mono's ConfigurationManager, read anew on each
                // access.
                var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                return (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
            }
        }

        public static void Set(string key, string value)
        {
            // The key is removed first, so it holds only the new value rather than adding to the
            // old one.
            Loaded.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                Loaded.AppSettings.Settings.Add(key, value);
            }
        }
    }

    // Reaches into the view models where the program's own path runs through WPF (which Mono lacks).
    internal static class Probe
    {
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance;

        public static void WaitFor(Func<bool> condition)
        {
            // This waits at most 100 × 100 ms = 10 s, then asserts the condition once more.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(condition());
        }

        public static void Call(object target, string method, params object[] arguments)
        {
            // The method is found by the arguments' runtime types, and a null argument counts as
            // object, as for a sender parameter.
            target.GetType().GetMethod(method, Members, null, arguments.Select(x => x == null ? typeof(object) : x.GetType()).ToArray(), null).Invoke(target, arguments);
        }

        // The handler a view model's constructor (which needs WPF) makes: set in its field, with the view model's callback.
        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, Members).SetValue(target, value);
        }

        public static T Callback<T>(object target, string method)
        {
            // The method is found by name alone, so it must have only one overload; the delegate
            // is bound to target.
            return (T)(object)Delegate.CreateDelegate(typeof(T), target, target.GetType().GetMethod(method, Members));
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }
    }
}
