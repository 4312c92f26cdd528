// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.OsMedia): written from what the program calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using STUICore.Core;

namespace STUICore.RecoveryMedia.OsMedia
{
    // The Windows reinstallation media waiting in the recovery partition ("OsMedia" folder) and its state, kept in
    // "OsMedia.txt" of the data folder: the date the media was created from it (empty while not created).
    public static class OsMediaManagement
    {
        private static string StatePath
        {
            get { return DataFolder.Combine("OsMedia.txt"); }
        }

        // Available when the folder holds files, and the media was not created from it yet (unless it is kept).
        public static bool OsMediaAvailable(bool keepOsMedia)
        {
            var folder = RecoveryPartition.OsMediaFolder;
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Any()
                && (keepOsMedia || LastCreation() == null);
        }

        public static void DeleteOsMediaFolder()
        {
            if (Directory.Exists(RecoveryPartition.OsMediaFolder))
            {
                Directory.Delete(RecoveryPartition.OsMediaFolder, true);
            }
        }

        // A folder newer than the last creation holds a new version of Windows: its media is to be created again.
        public static void OsMediaUpdate()
        {
            var created = LastCreation();
            if (created != null && Directory.Exists(RecoveryPartition.OsMediaFolder)
                && Directory.GetLastWriteTime(RecoveryPartition.OsMediaFolder) > created.Value)
            {
                File.Delete(StatePath);
            }
        }

        internal static DateTime? LastCreation()
        {
            DateTime date;
            if (File.Exists(StatePath) && DateTime.TryParse(File.ReadAllText(StatePath).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }

            return null;
        }

        internal static void RecordCreation()
        {
            File.WriteAllText(StatePath, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
