// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System.IO;
    using System.Xml.Linq;
    using STUIViews;

    /// <summary>
    /// Exclusions of the system backups, kept in Exclusions.xml in the data folder (nothing excluded until saved)
    /// </summary>
    public static class ExclusionManagement
    {
        public static string FilePath
        {
            get { return DataFolder.Combine("Exclusions.xml"); }
        }

        public static ExclusionInfo LoadExclusionInfo()
        {
            if (!File.Exists(FilePath))
            {
                return new ExclusionInfo();
            }

            var root = XDocument.Load(FilePath).Root;
            return new ExclusionInfo
            {
                IsPictures = (bool)root.Element("Pictures"),
                IsAudios = (bool)root.Element("Audios"),
                IsVideos = (bool)root.Element("Videos"),
                IsSize = (bool)root.Element("IsSize"),
                Size = (long)root.Element("Size"),
            };
        }

        public static void SaveExclusionInfo(ExclusionInfo info)
        {
            new XElement(
                "Exclusions",
                new XElement("Pictures", info.IsPictures),
                new XElement("Audios", info.IsAudios),
                new XElement("Videos", info.IsVideos),
                new XElement("IsSize", info.IsSize),
                new XElement("Size", info.Size)).Save(FilePath);
        }
    }
}
