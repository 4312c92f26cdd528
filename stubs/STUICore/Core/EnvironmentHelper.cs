// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    public static class EnvironmentHelper
    {
        private const int SmTabletPc = 86;

        public static string GetOsName()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var name = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", null) as string;
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }

            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// Whether the user's culture shows the time on 24 hours
        /// </summary>
        public static bool Is24Hours()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
        }

        public static bool IsTabletSystem()
        {
            try
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT && GetSystemMetrics(SmTabletPc) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);
    }
}
