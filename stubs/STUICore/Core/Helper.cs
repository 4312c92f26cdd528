// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    public static class Helper
    {
        /// <summary>
        /// Version of the program (the WeldeVia assembly, else the entry assembly)
        /// </summary>
        public static string GetVersion()
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "WeldeVia")
                ?? Assembly.GetEntryAssembly() ?? typeof(Helper).Assembly;
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// A path as it is shown: environment variables expanded, without the "\\?\" long-path prefix
        /// </summary>
        public static string GetTranslatedPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var translated = Environment.ExpandEnvironmentVariables(path);
            return translated.StartsWith(@"\\?\", StringComparison.Ordinal) ? translated.Substring(4) : translated;
        }

        public static void OpenUrl(Uri url)
        {
            Process.Start(new ProcessStartInfo(url.AbsoluteUri) { UseShellExecute = true });
        }

        /// <summary>
        /// Whether the machine's software delivery record (app setting "SdrFile", default SDR.xml in the
        /// installation folder) names one of the part numbers
        /// </summary>
        public static bool CheckSdrFile(List<string> partNumbers)
        {
            var sdrFile = ConfigurationManager.AppSettings["SdrFile"];
            if (string.IsNullOrEmpty(sdrFile))
            {
                sdrFile = Path.Combine(PathHelper.GetInstallationPath(), "SDR.xml");
            }

            if (!File.Exists(sdrFile))
            {
                return false;
            }

            var content = File.ReadAllText(sdrFile);
            return partNumbers.Any(p => !string.IsNullOrEmpty(p) && content.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Whether the usage-data consent (registry "DbrUsage") was given or refused already
        /// </summary>
        public static bool DslUsageExist()
        {
            bool value;
            return bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("DbrUsage"), out value);
        }

        public static bool GetDslUsage()
        {
            bool value;
            return bool.TryParse(RegistryHelper.ReadInRegistryDataSafe("DbrUsage"), out value) && value;
        }
    }
}
