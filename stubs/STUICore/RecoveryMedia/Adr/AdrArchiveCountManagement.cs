using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using STUICore.Core;

namespace STUICore.RecoveryMedia.Adr
{
    // Counts how often each application or driver of the recovery partition ("ADR" folder) was archived to media,
    // in "AdrArchiveCount.xml" of the data folder, and frees the disk space of the archived ones.
    public static class AdrArchiveCountManagement
    {
        internal const int ArchiveLimit = 1;

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(AdrArchivingInfos));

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
            if (Directory.Exists(RecoveryPartition.AdrFolder))
            {
                foreach (var name in Directory.GetDirectories(RecoveryPartition.AdrFolder).Select(Path.GetFileName).OrderBy(n => n))
                {
                    if (!infos.Items.Any(i => string.Equals(i.Desc, name, StringComparison.OrdinalIgnoreCase)))
                    {
                        infos.Items.Add(new DescItem { Desc = name });
                    }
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
            if (!File.Exists(FilePath))
            {
                return new AdrArchivingInfos();
            }

            using (var stream = File.OpenRead(FilePath))
            {
                return (AdrArchivingInfos)Serializer.Deserialize(stream);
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
            return Path.Combine(RecoveryPartition.AdrFolder, item.Desc);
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
            using (var stream = File.Create(FilePath))
            {
                Serializer.Serialize(stream, infos);
            }
        }
    }
}
