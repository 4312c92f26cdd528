// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Common): the selected files and folders of a backup profile: as its XML file keeps them ("File" elements with the path and
// whether it is a folder, for the data-backup and CDP profiles), and the files they stand for (the selected files and
// every file under the selected folders), which the backup, CDP and cloud stand-ins copy.
namespace STUICore.Backup.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    internal static class ProfileSelection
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

        public static IEnumerable<FileInfo> Files(IEnumerable<FileSystemInfo> selection)
        {
            foreach (var item in selection)
            {
                if (Directory.Exists(item.FullName))
                {
                    foreach (var file in FilesUnder(new DirectoryInfo(item.FullName)))
                    {
                        yield return file;
                    }
                }
                else if (File.Exists(item.FullName))
                {
                    yield return new FileInfo(item.FullName);
                }
            }
        }

        // The files under a folder, less those of the folders that cannot be listed (junctions, no access): the engine skips them.
        private static IEnumerable<FileInfo> FilesUnder(DirectoryInfo folder)
        {
            try
            {
                return folder.GetFiles().Concat(folder.GetDirectories().SelectMany(FilesUnder)).ToList();
            }
            catch (UnauthorizedAccessException)
            {
                return Enumerable.Empty<FileInfo>();
            }
            catch (IOException)
            {
                return Enumerable.Empty<FileInfo>();
            }
        }
    }
}
