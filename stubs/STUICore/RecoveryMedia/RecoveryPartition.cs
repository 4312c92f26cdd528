// STAND-IN for the recovery partition of the factory disk: a folder of this machine plays it, named by the app setting
// "RecoveryPartitionFolder" (default: "RecoveryPartition" in the data folder). Its root holds the factory image (the
// recovery media content), its "OsMedia" subfolder the Windows reinstallation media, its "ADR" subfolder one folder per
// application or driver.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using STUICore.Core;

namespace STUICore.RecoveryMedia
{
    internal static class RecoveryPartition
    {
        public static string Folder
        {
            get
            {
                var setting = ConfigurationManager.AppSettings["RecoveryPartitionFolder"];
                return string.IsNullOrEmpty(setting) ? DataFolder.Combine("RecoveryPartition") : Environment.ExpandEnvironmentVariables(setting);
            }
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

        public static long GetSize(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }
    }
}
