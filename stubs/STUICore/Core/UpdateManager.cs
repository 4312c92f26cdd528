// Stands in for the update check against the web update server: what the server offers is read from the update
// feed on this machine (WebUpdateInfo.ReadFeed, app setting "UpdateFeedFile"); an unreadable feed is an unreachable
// server. An update is available when the offered version is above the program's.
namespace STUICore.Core
{
    using System;
    using System.Threading.Tasks;
    using STUICore.UpdateService;

    public class UpdateManager
    {
        private static readonly UpdateManager Instance = new UpdateManager();

        private Task check = Task.FromResult(0);

        public static UpdateManager GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Starts asking for the latest version; when one is available, registry "DisplayWebUpdateAvailable" becomes true
        /// </summary>
        public void BeginUpdateCheck()
        {
            this.check = Task.Run(() =>
            {
                var info = this.GetWebUpdateInfo();
                this.CheckForUpdate(info);
                if (info.IsUpdateAvailable)
                {
                    RegistryHelper.WriteInRegistryDataSafe("DisplayWebUpdateAvailable", "true");
                }
            });
        }

        public void WaitForEndCheck()
        {
            try
            {
                this.check.Wait();
            }
            catch (AggregateException)
            {
            }
        }

        public WebUpdateInfo GetWebUpdateInfo()
        {
            return WebUpdateInfo.ReadFeed();
        }

        /// <summary>
        /// Sets whether the offered version is above the installed one
        /// </summary>
        public void CheckForUpdate(WebUpdateInfo info)
        {
            Version offered;
            info.IsUpdateAvailable = Version.TryParse(info.VersionNumber, out offered)
                && offered > Version.Parse(Helper.GetVersion());
        }
    }
}
