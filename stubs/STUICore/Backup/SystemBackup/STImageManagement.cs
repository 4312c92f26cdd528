// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): reads and writes the recovery-point catalogue (Catalog.xml) in the system-backup folder. It is the one
// reader of the chain: restore, archive, merge, delete, quota and protection index go through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace STUICore.Backup.SystemBackup
{
    public static class STImageManagement
    {
        internal const string CatalogName = "Catalog.xml";

        internal const string ManifestName = "Image.lst";

        public static List<STImage> LoadImageList()
        {
            var location = UserCfgTool.GetFsbLocation();
            var images = new List<STImage>();
            if (location != null && File.Exists(Path.Combine(location.FullPathRepoLocation, CatalogName)))
            {
                images.Add(new STImage { Chain = ReadChain(location.FullPathRepoLocation) });
            }

            return images;
        }

        public static int GetFsbCount()
        {
            var images = LoadImageList();
            return images.Count == 0 ? 0 : images[0].Chain.Count;
        }

        // The recovery points of the chain in a system-backup folder, oldest first.
        internal static List<Description> ReadChain(string fsbFolder)
        {
            return ReadPoints(fsbFolder).Select(p => new Description
            {
                Id = (int)p.Attribute("Id"),
                CreationDate = DateTime.Parse((string)p.Attribute("Date"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                Value = (string)p.Attribute("Value"),
                Location = Path.Combine(fsbFolder, (string)p.Attribute("Folder"))
            }).ToList();
        }

        // Bytes covered by the recovery points of a chain.
        internal static long GetChainSize(string fsbFolder)
        {
            return ReadPoints(fsbFolder).Sum(p => (long)p.Attribute("Size"));
        }

        internal static long GetLastPointSize(string fsbFolder)
        {
            var last = ReadPoints(fsbFolder).LastOrDefault();
            return last == null ? 0 : (long)last.Attribute("Size");
        }

        internal static void WriteChain(string fsbFolder, IEnumerable<Description> chain, IDictionary<string, long> sizes)
        {
            Directory.CreateDirectory(fsbFolder);
            var catalog = new XElement(
                "Catalog",
                chain.Select(d => new XElement(
                    "Point",
                    new XAttribute("Id", d.Id),
                    new XAttribute("Date", d.CreationDate.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("Value", d.Value ?? string.Empty),
                    new XAttribute("Folder", Path.GetFileName((string)d.Location)),
                    new XAttribute("Size", sizes[Path.GetFileName((string)d.Location)]))));
            catalog.Save(Path.Combine(fsbFolder, CatalogName));
        }

        internal static Dictionary<string, long> ReadSizes(string fsbFolder)
        {
            return ReadPoints(fsbFolder).ToDictionary(p => (string)p.Attribute("Folder"), p => (long)p.Attribute("Size"));
        }

        // The files a recovery point covers ("size<TAB>path" lines of its Image.lst).
        internal static List<KeyValuePair<string, long>> ReadManifest(string pointFolder)
        {
            var file = Path.Combine(pointFolder, ManifestName);
            if (!File.Exists(file))
            {
                return new List<KeyValuePair<string, long>>();
            }

            return File.ReadAllLines(file)
                .Select(l => l.Split(new[] { '\t' }, 2))
                .Where(p => p.Length == 2)
                .Select(p => new KeyValuePair<string, long>(p[1], long.Parse(p[0], CultureInfo.InvariantCulture)))
                .ToList();
        }

        internal static void WriteManifest(string pointFolder, IEnumerable<KeyValuePair<string, long>> files)
        {
            Directory.CreateDirectory(pointFolder);
            File.WriteAllLines(
                Path.Combine(pointFolder, ManifestName),
                files.Select(f => f.Value.ToString(CultureInfo.InvariantCulture) + "\t" + f.Key));
        }

        private static IEnumerable<XElement> ReadPoints(string fsbFolder)
        {
            var file = Path.Combine(fsbFolder, CatalogName);
            return File.Exists(file) ? XElement.Load(file).Elements("Point").ToList() : new List<XElement>();
        }
    }
}
