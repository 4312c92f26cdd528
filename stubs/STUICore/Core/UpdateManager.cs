// Stand-in for the web update server: the latest version it offers is read from WebUpdate.xml in the data folder
// (<WebUpdate><VersionNumber>..</VersionNumber><VersionDescriptionUrl>..</VersionDescriptionUrl></WebUpdate>);
// without that file no update is offered. An update is available when that version is above the program's.
namespace STUICore.Core
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;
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
            var info = new WebUpdateInfo { VersionNumber = Helper.GetVersion() };
            var file = DataFolder.Combine("WebUpdate.xml");
            if (File.Exists(file))
            {
                var root = XDocument.Load(file).Root;
                info.VersionNumber = (string)root.Element("VersionNumber") ?? info.VersionNumber;
                info.VersionDescriptionUrl = (string)root.Element("VersionDescriptionUrl");
            }

            return info;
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
