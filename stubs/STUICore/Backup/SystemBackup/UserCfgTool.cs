// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): the backup engine's user configuration, kept in UserCfg.xml in the data folder: the system-backup
// location, the last move, the last merge and archive dates and the reminder switches.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using STUICore.Core;

namespace STUICore.Backup.SystemBackup
{
    public static class UserCfgTool
    {
        private static readonly object Sync = new object();

        public static bool GetShowArchiveAlert()
        {
            return Get("ShowArchiveAlert") != bool.FalseString;
        }

        public static bool GetShowMergeAlert()
        {
            return Get("ShowMergeAlert") != bool.FalseString;
        }

        public static void UpdateShowArchiveAlert(bool show)
        {
            Set("ShowArchiveAlert", show.ToString());
        }

        public static void UpdateShowMergeAlert(bool show)
        {
            Set("ShowMergeAlert", show.ToString());
        }

        public static void UpdateLastArchiveDate(DateTime date)
        {
            Set("LastArchiveDate", date.ToString("o", CultureInfo.InvariantCulture));
        }

        public static void UpdateLastMergeDate(DateTime date)
        {
            Set("LastMergeDate", date.ToString("o", CultureInfo.InvariantCulture));
        }

        internal static DateTime GetDate(string key)
        {
            DateTime date;
            return DateTime.TryParse(Get(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? date : DateTime.MinValue;
        }

        // The configured system-backup location, or by default the fixed drive with the most free space.
        internal static BkpDrvInfo GetFsbLocation()
        {
            var root = Get("FsbDrive");
            if (string.IsNullOrEmpty(root))
            {
                var drive = DriveInfo.GetDrives()
                    .Where(d => d.IsReady && d.DriveType == DriveType.Fixed)
                    .OrderByDescending(d => d.AvailableFreeSpace)
                    .FirstOrDefault();
                return drive == null ? null : BkpDrvInfo.FromPath(drive.RootDirectory.FullName);
            }

            var info = BkpDrvInfo.FromPath(root);
            info.MasterDiskPath = Get("FsbMasterDiskPath");
            info.IsFsbOnMasterDisk = !string.IsNullOrEmpty(info.MasterDiskPath);
            return info;
        }

        internal static void SetFsbLocation(BkpDrvInfo location)
        {
            Set("FsbDrive", location.DriveLetter);
            Set("FsbMasterDiskPath", location.IsFsbOnMasterDisk ? location.MasterDiskPath : string.Empty);
        }

        internal static string Get(string key)
        {
            lock (Sync)
            {
                var element = Load().Element(key);
                return element == null ? null : element.Value;
            }
        }

        internal static void Set(string key, string value)
        {
            lock (Sync)
            {
                var document = Load();
                document.SetElementValue(key, value ?? string.Empty);
                document.Save(DataFolder.Combine("UserCfg.xml"));
            }
        }

        private static XElement Load()
        {
            var file = DataFolder.Combine("UserCfg.xml");
            return File.Exists(file) ? XElement.Load(file) : new XElement("UserCfg");
        }
    }
}
