// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;

    public static class PathHelper
    {
        /// <summary>
        /// Folder where the program is installed: registry "InstallPath", else the program's own folder
        /// </summary>
        public static string GetInstallationPath()
        {
            var installPath = RegistryHelper.ReadInRegistryDataSafe("InstallPath");
            return string.IsNullOrEmpty(installPath) ? AppDomain.CurrentDomain.BaseDirectory : installPath;
        }

        /// <summary>
        /// Folder of the data shared by the program's parts
        /// </summary>
        public static string GetStCommonAppDataPath()
        {
            return DataFolder.Path;
        }

        public static string GetUserPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
    }
}
