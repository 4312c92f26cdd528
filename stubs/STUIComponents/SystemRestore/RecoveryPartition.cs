// Stands in for the machine's hidden recovery partition: a folder (app setting "RecoveryPartitionFolder",
// by default DataFolder\RecoveryPartition) holding "Factory\" (the factory image), "Applications\<name>",
// "Drivers\<Network|Input|Printer|Display|Sound|Others>\<name>" and "Utilities\<name>".
namespace STUIComponents.SystemRestore
{
    using System;
    using System.Configuration;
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
