// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Xml.Linq;
    using Microsoft.Win32;

    /// <summary>
    /// Data of this machine: what the machine tells (BIOS / DMI), else the registry value or app setting of that name
    /// </summary>
    public class ComputerDataCollector
    {
        public string GetServiceTag()
        {
            return FirstOf(
                RegistryHelper.ReadInRegistryDataSafe("ServiceTag"),
                ConfigurationManager.AppSettings["ServiceTag"],
                Wmi("Win32_BIOS", "SerialNumber"),
                Dmi("product_serial"));
        }

        public string GetKey1()
        {
            return RegistryHelper.ReadInRegistryDataSafe("key");
        }

        public string GetLineOfBusiness()
        {
            return RegistryHelper.ReadInRegistryDataSafe("LOB");
        }

        public string GetSystemModel()
        {
            return FirstOf(
                Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", null) as string,
                Dmi("product_name"),
                ConfigurationManager.AppSettings["SystemModel"]);
        }

        /// <summary>
        /// Revision named by Release.xml in the installation folder, else the program's version
        /// </summary>
        public string GetSoftwareRevisionInReleaseXml()
        {
            try
            {
                var release = Path.Combine(PathHelper.GetInstallationPath(), "Release.xml");
                if (File.Exists(release))
                {
                    var revision = XDocument.Load(release).Descendants().FirstOrDefault(e => e.Name.LocalName == "SoftwareRevision");
                    if (revision != null)
                    {
                        return revision.Value.Trim();
                    }
                }
            }
            catch (Exception)
            {
            }

            return Helper.GetVersion();
        }

        private static string FirstOf(params string[] values)
        {
            return values.Select(v => v == null ? null : v.Trim()).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? string.Empty;
        }

        private static string Wmi(string wmiClass, string property)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    return searcher.Get().Cast<ManagementBaseObject>().Select(o => Convert.ToString(o[property])).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Dmi(string name)
        {
            try
            {
                var file = Path.Combine("/sys/class/dmi/id", name);
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
