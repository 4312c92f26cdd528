// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cdp): the local CDP profile, kept as CDPProfile.xml in the CDP folder of the data folder (the name the CDP content screen hands on to the file tree).
using System.IO;
using System.Linq;
using System.Xml.Linq;
using STUICore.Backup.Common;
using STUICore.Core;
using STUICore.Pulse;

namespace STUICore.Backup.Cdp
{
    public static class CDPProfileManagement
    {
        // Files of the CDP store's databases in the destination folder.
        internal static readonly string[] DatabaseFiles = { "localDB.db", "localDB.db-shm", "localDB.db-wal", "dataDB.db", "dataDB.db-shm", "dataDB.db-wal" };

        public static string GetProfilesFolderPath()
        {
            var folder = DataFolder.Combine("CDP");
            Directory.CreateDirectory(folder);
            return folder;
        }

        // The saved profile, or a new one with nothing selected and no destination.
        public static CDPProfileInfo LoadProfileInfo()
        {
            var profile = new CDPProfileInfo();
            var file = Path.Combine(GetProfilesFolderPath(), "CDPProfile.xml");
            if (!File.Exists(file))
            {
                return profile;
            }

            var root = XElement.Load(file);
            profile.DestinationFolder = (string)root.Element("DestinationFolder");
            profile.VersionsToSave = (int)root.Element("VersionsToSave");
            profile.DelayBetweenVersions = (int)root.Element("DelayBetweenVersions");
            profile.IsPicture = (bool)root.Element("IsPicture");
            profile.IsAudio = (bool)root.Element("IsAudio");
            profile.IsVideo = (bool)root.Element("IsVideo");
            profile.IsDocument = (bool)root.Element("IsDocument");
            profile.IsEmail = (bool)root.Element("IsEmail");
            profile.IsFinancial = (bool)root.Element("IsFinancial");
            profile.ExcludedExtensions = root.Elements("Excluded").Select(e => e.Value).ToList();
            profile.ListFiles = ProfileSelection.Read(root);
            return profile;
        }

        public static void SaveProfileInfo(CDPProfileInfo profile)
        {
            new XElement(
                "CdpProfile",
                new XElement("DestinationFolder", profile.DestinationFolder ?? string.Empty),
                new XElement("VersionsToSave", profile.VersionsToSave),
                new XElement("DelayBetweenVersions", profile.DelayBetweenVersions),
                new XElement("IsPicture", profile.IsPicture),
                new XElement("IsAudio", profile.IsAudio),
                new XElement("IsVideo", profile.IsVideo),
                new XElement("IsDocument", profile.IsDocument),
                new XElement("IsEmail", profile.IsEmail),
                new XElement("IsFinancial", profile.IsFinancial),
                (profile.ExcludedExtensions ?? Enumerable.Empty<string>()).Select(e => new XElement("Excluded", e)),
                ProfileSelection.Write(profile.ListFiles)).Save(Path.Combine(GetProfilesFolderPath(), "CDPProfile.xml"));
        }

        // Deletes the CDP store's databases in a destination folder (the copied files stay).
        public static void CleanupDatabase(string destinationFolder, bool isOldDestination)
        {
            if (string.IsNullOrEmpty(destinationFolder) || !Directory.Exists(destinationFolder))
            {
                return;
            }

            foreach (var name in DatabaseFiles)
            {
                File.Delete(Path.Combine(destinationFolder, name));
            }
        }

        // Number of protected files, for Pulse.
        public static void UpdatePulseInformation()
        {
            var profile = LoadProfileInfo();
            PulseXmlManager.GetInstance().PulseInfo.CdpVersionCount = profile.VersionsToSave;
            PulseXmlManager.GetInstance().SavePulseInfo();
        }
    }
}
