// The selected files and folders of a backup profile as its XML file keeps them ("File" elements with the path and
// whether it is a folder), shared by the data-backup and CDP profiles.
namespace STUICore.Backup.Common
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    internal static class ProfileFilesXml
    {
        public static IEnumerable<XElement> Write(IEnumerable<FileSystemInfo> files)
        {
            return files.Select(f => new XElement("File", new XAttribute("Path", f.FullName), new XAttribute("Directory", f is DirectoryInfo)));
        }

        public static List<FileSystemInfo> Read(XElement root)
        {
            return root.Elements("File")
                .Select(f => (bool)f.Attribute("Directory") ? (FileSystemInfo)new DirectoryInfo((string)f.Attribute("Path")) : new FileInfo((string)f.Attribute("Path")))
                .ToList();
        }
    }
}
