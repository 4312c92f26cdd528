// Stands in for the machine's hidden recovery partition: a folder (app setting "RecoveryPartitionFolder",
// by default DataFolder\RecoveryPartition) holding the factory image (every file but those of "OsMedia" and "ADR"),
// and in "ADR": "Applications\<name>", "Drivers\<Network|Input|Printer|Display|Sound|Others>\<name>", "Utilities\<name>".
namespace STUIComponents.SystemRestore
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using STUICore.Core;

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

        public static bool HasFactoryImage
        {
            get
            {
                var folder = Folder;
                return Directory.Exists(folder)
                    && (Directory.GetFiles(folder).Length > 0
                        || Directory.GetDirectories(folder).Any(x => !new[] { "OsMedia", "ADR" }.Contains(Path.GetFileName(x), StringComparer.OrdinalIgnoreCase) && Directory.GetFiles(x, "*", SearchOption.AllDirectories).Length > 0));
            }
        }

        public static string Combine(params string[] parts)
        {
            var result = Folder;
            foreach (var part in parts)
            {
                result = System.IO.Path.Combine(result, part);
            }

            return result;
        }
    }
}
