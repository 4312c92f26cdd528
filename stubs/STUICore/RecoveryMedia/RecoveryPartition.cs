// Stand-in for the content of the recovery partition of the factory disk. The partition is the folder that the app setting
// "RecoveryPartitionFolder" names (SystemEnvironment.RecoveryPartition). Its root holds the factory image (the recovery
// media content), its "OsMedia" subfolder the Windows reinstallation media, its "ADR" subfolder the applications, drivers
// and utilities ("Applications\<name>", "Drivers\<type>\<name>", "Utilities\<name>").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STUICore.Core;

namespace STUICore.RecoveryMedia
{
    internal static class RecoveryPartition
    {
        public static string Folder
        {
            get { return SystemEnvironment.GetInstance().RecoveryPartition.GetLetterPath(); }
        }

        public static string OsMediaFolder
        {
            get { return Path.Combine(Folder, "OsMedia"); }
        }

        public static string AdrFolder
        {
            get { return Path.Combine(Folder, "ADR"); }
        }

        // The factory image: every file of the partition but the OS media and the applications and drivers.
        public static IEnumerable<string> FactoryFiles()
        {
            var root = Folder;
            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException(root);
            }

            var files = Directory.GetFiles(root).AsEnumerable();
            foreach (var dir in Directory.GetDirectories(root))
            {
                if (!string.Equals(dir, OsMediaFolder, StringComparison.OrdinalIgnoreCase) && !string.Equals(dir, AdrFolder, StringComparison.OrdinalIgnoreCase))
                {
                    files = files.Concat(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                }
            }

            return files;
        }

        public static IEnumerable<string> OsMediaFiles()
        {
            if (!Directory.Exists(OsMediaFolder))
            {
                throw new DirectoryNotFoundException(OsMediaFolder);
            }

            return Directory.GetFiles(OsMediaFolder, "*", SearchOption.AllDirectories);
        }

        public static long GetSize(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }
    }
}
