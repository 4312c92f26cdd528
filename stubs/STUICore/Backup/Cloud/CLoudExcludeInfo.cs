// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cloud): the file extensions the cloud backup leaves out, kept in "CloudExclusions.xml" in the data folder
// (read by the online backup service stand-in).
namespace STUICore.Backup.Cloud
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using STUICore.Core;

    public class CLoudExcludeInfo
    {
        public CLoudExcludeInfo()
        {
            this.ListExcludedExtensions = new List<string>();
        }

        public List<string> ListExcludedExtensions { get; set; }

        private static string FilePath
        {
            get { return DataFolder.Combine("CloudExclusions.xml"); }
        }

        public static CLoudExcludeInfo GetExcludeInfo()
        {
            var info = new CLoudExcludeInfo();
            if (File.Exists(FilePath))
            {
                info.ListExcludedExtensions = XDocument.Load(FilePath).Root.Elements("Extension").Select(e => e.Value).ToList();
            }

            return info;
        }

        /// <summary>
        /// Saves the excluded extensions (the profile's other settings are saved by CloudProfileManagement)
        /// </summary>
        public void SaveInfo(CloudProfileInfo profile)
        {
            new XElement("CloudExclusions", this.ListExcludedExtensions.Distinct().Select(e => new XElement("Extension", e))).Save(FilePath);
        }
    }
}
