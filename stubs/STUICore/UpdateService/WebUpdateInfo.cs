// STAND-IN for the update server: the version on offer comes from an update feed on this machine, the XML file
// named by the app setting "UpdateFeedFile" (default: UpdateFeed.xml in the data folder), e.g.
//   <UpdateFeed><Version>2.1.0.0</Version><DescriptionUrl>file:///C:/WeldeVia/WhatsNew.html</DescriptionUrl></UpdateFeed>
// An update is available when that version is higher than the program's (the WeldeVia assembly's version,
// or the entry assembly's when WeldeVia is not loaded).
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using STUICore.Core;

namespace STUICore.UpdateService
{
    public class WebUpdateInfo
    {
        public const string FeedSetting = "UpdateFeedFile";

        public bool IsUpdateAvailable { get; set; }

        public string VersionDescriptionUrl { get; set; }

        public string VersionNumber { get; set; }

        /// <summary>
        /// Reads what the update feed offers and compares it with the program's version.
        /// A feed that cannot be read throws, as an unreachable update server would.
        /// </summary>
        public static WebUpdateInfo ReadFeed()
        {
            var setting = ConfigurationManager.AppSettings[FeedSetting];
            var path = string.IsNullOrEmpty(setting)
                ? DataFolder.Combine("UpdateFeed.xml")
                : Path.Combine(DataFolder.Path, Environment.ExpandEnvironmentVariables(setting));
            var feed = XDocument.Load(path).Root;
            var offered = new Version((string)feed.Element("Version"));
            return new WebUpdateInfo
            {
                VersionNumber = offered.ToString(),
                VersionDescriptionUrl = (string)feed.Element("DescriptionUrl"),
                IsUpdateAvailable = offered > ProgramVersion(),
            };
        }

        private static Version ProgramVersion()
        {
            var program = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "WeldeVia")
                ?? Assembly.GetEntryAssembly();
            return program.GetName().Version;
        }
    }
}
