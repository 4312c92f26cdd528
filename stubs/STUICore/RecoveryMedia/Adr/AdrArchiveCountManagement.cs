// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia.Adr): written from what the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using STUICore.Core;

namespace STUICore.RecoveryMedia.Adr
{
    // Counts how often each application, driver or utility of the recovery partition ("ADR\Applications\<name>",
    // "ADR\Drivers\<type>\<name>", "ADR\Utilities\<name>") was archived to media, in "AdrArchiveCount.xml" of the data
    // folder, and frees the disk space of the archived ones.
    public static class AdrArchiveCountManagement
    {
        internal const int ArchiveLimit = 1;

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(AdrArchivingInfos));

        private static readonly object Sync = new object();

        private static string FilePath
        {
            get { return DataFolder.Combine("AdrArchiveCount.xml"); }
        }

        public static void InitFile()
        {
            if (!File.Exists(FilePath))
            {
                Save(new AdrArchivingInfos());
            }
        }

        public static void ScanForAppsDrivers()
        {
            var infos = GetAdrArchivingInfos();
            var adr = RecoveryPartition.AdrFolder;
            var drivers = Path.Combine(adr, "Drivers");
            var folders = SubFolders(Path.Combine(adr, "Applications"))
                .Concat(SubFolders(Path.Combine(adr, "Utilities")))
                .Concat(SubFolders(drivers).SelectMany(SubFolders));
            foreach (var folder in folders.Select(f => f.Substring(adr.Length).TrimStart(Path.DirectorySeparatorChar)).OrderBy(f => f))
            {
                if (!infos.Items.Any(i => string.Equals(i.Folder, folder, StringComparison.OrdinalIgnoreCase)))
                {
                    infos.Items.Add(new DescItem { Desc = Path.GetFileName(folder), Folder = folder });
                }
            }

            Save(infos);
        }

        // Removes the folders whose space was recovered but that could not be deleted then (files in use).
        public static void DeleteHandledDescFolders()
        {
            foreach (var item in GetAdrArchivingInfos().Items.Where(i => i.Deleted))
            {
                TryDelete(GetFolder(item));
            }
        }

        public static AdrArchivingInfos GetAdrArchivingInfos()
        {
            lock (Sync)
            {
                if (!File.Exists(FilePath))
                {
                    return new AdrArchivingInfos();
                }

                using (var stream = File.OpenRead(FilePath))
                {
                    return (AdrArchivingInfos)Serializer.Deserialize(stream);
                }
            }
        }

        // The applications and drivers still present on disk that wait to be archived.
        public static List<DescItem> GetAdrArchivingInfos2Burn()
        {
            return GetAdrArchivingInfos().Items.Where(i => !i.Deleted && i.ArchivingEvents.Count < ArchiveLimit && Directory.Exists(GetFolder(i))).ToList();
        }

        public static void IncrementAdrArchivingCount(DateTime date)
        {
            var infos = GetAdrArchivingInfos();
            foreach (var item in infos.Items.Where(i => !i.Deleted && i.ArchivingEvents.Count < ArchiveLimit && Directory.Exists(GetFolder(i))))
            {
                item.ArchivingEvents.Add(new ArchivingEvent { Date = date });
            }

            Save(infos);
        }

        // Deletes the archived applications and drivers from the disk; false when one could not be deleted.
        public static bool DeleteAdrContent()
        {
            var infos = GetAdrArchivingInfos();
            bool deleted = true;
            foreach (var item in infos.Items.Where(i => !i.Deleted && i.ArchivingEvents.Count > 0))
            {
                item.Deleted = true;
                deleted &= TryDelete(GetFolder(item));
            }

            Save(infos);
            return deleted;
        }

        internal static string GetFolder(DescItem item)
        {
            return Path.Combine(RecoveryPartition.AdrFolder, item.Folder);
        }

        private static IEnumerable<string> SubFolders(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder) : Enumerable.Empty<string>();
        }

        private static bool TryDelete(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static void Save(AdrArchivingInfos infos)
        {
            lock (Sync)
            {
                using (var stream = File.Create(FilePath))
                {
                    Serializer.Serialize(stream, infos);
                }
            }
        }
    }
}
