// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Language of the user interface: registry "MuiLanguage" (a culture name) if set, else the language of the OS
    /// </summary>
    public static class MuiManagement
    {
        private static int running;

        public static bool IsSetMuiLanguageRunning()
        {
            return running > 0;
        }

        public static void SetMuiLanguage()
        {
            Interlocked.Increment(ref running);
            try
            {
                var culture = CultureInfo.InstalledUICulture;
                var name = RegistryHelper.ReadInRegistryDataSafe("MuiLanguage");
                if (!string.IsNullOrEmpty(name))
                {
                    try
                    {
                        culture = CultureInfo.GetCultureInfo(name);
                    }
                    catch (CultureNotFoundException)
                    {
                    }
                }

                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            finally
            {
                Interlocked.Decrement(ref running);
            }
        }
    }
}
