// Working replacement for the product's WCFComm library, which is not available (WCFComm): writes the restoration file that PhSelectRecoveryHandler.ExtractFiles reads:
// <Restoration Target=".." Type=".."><File Path="original" Source="saved copy" Date=".."/>...</Restoration>
namespace WCFComm
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using STUICore.Core;
    using STUIViews;

    public class RestorationFileCreator
    {
        public string CreateFileForRestoration(FileRestorationProfile profile)
        {
            var archive = profile.VersionsToRestore.Select(x => x.Backup.ArchiveName).FirstOrDefault();
            var document = new XElement(
                "Restoration",
                new XAttribute("Target", profile.TargetPath ?? string.Empty),
                new XAttribute("Type", profile.RestorationType),
                profile.Items(original => ArchiveIndex.SavedCopy(archive, original)).Select(x => new XElement(
                    "File",
                    new XAttribute("Path", x.OriginalPath),
                    new XAttribute("Source", x.SavedCopy),
                    new XAttribute("Date", x.Date.ToString("o", CultureInfo.InvariantCulture)))));
            var path = DataFolder.Combine("Restore", "ExtractFiles_" + Guid.NewGuid().ToString("N") + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
            return path;
        }
    }
}
