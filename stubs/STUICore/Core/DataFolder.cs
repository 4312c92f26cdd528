// Working replacement for the product's STUICore library, which is not available (STUICore.Core): the one folder where the working replacements and the stand-ins keep their files (profiles, schedules,
// logs, catalogues, ...): the app setting "DataFolder", by default "WeldeVia" under the user's application data.
namespace STUICore.Core
{
    using System;
    using System.Configuration;
    using System.IO;

    public static class DataFolder
    {
        private static string path;

        public static string Path
        {
            get
            {
                if (path == null)
                {
                    var setting = ConfigurationManager.AppSettings["DataFolder"];
                    path = string.IsNullOrEmpty(setting)
                        ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WeldeVia")
                        : Environment.ExpandEnvironmentVariables(setting);
                }

                Directory.CreateDirectory(path);
                return path;
            }

            set
            {
                path = value;
            }
        }

        public static string Combine(params string[] parts)
        {
            var result = Path;
            foreach (var part in parts)
            {
                result = System.IO.Path.Combine(result, part);
            }

            return result;
        }
    }
}
