// Working replacement for the product's STUIViews library, which is not available (STUIViews): the engine that restores from local archives (data backups, browsed archives): it lists an archive's content
// from its index file and restores the files a restoration file (RestorationFileCreator) names.
namespace STUIViews
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using STUIMvvmCommon.ViewModel;

    public class PhSelectRecoveryHandler : RestoreEngine
    {
        public Action<RecoveryImageFileCollection> EnumerateContentDoneFunc { get; set; }

        // A system backup's content: "<archive folder>\Base.inp", filtered by a wildcard criteria.
        public void EnumerateContent(string archiveFolder, string criteria)
        {
            this.Enumerate(Path.Combine(archiveFolder, "Base.inp"), criteria);
        }

        // A data backup's content: "<archive folder>\<index name>.inp".
        public void EnumerateFFBContent(string archiveFolder, string indexName)
        {
            this.Enumerate(Path.Combine(archiveFolder, indexName + ".inp"), string.Empty);
        }

        public void ExtractFiles(string restorationFile)
        {
            if (!File.Exists(restorationFile))
            {
                this.RestoreErrorEvent?.Invoke(new RestoreErrorEventArgs { ArchiveTargetFileName = restorationFile, ErrorCode = "666", ErrorMessage = "Restoration file not found", RestoreTargetFileName = restorationFile });
                return;
            }

            var root = XDocument.Load(restorationFile).Root;
            var items = root.Elements("File").Select(x => new RestoreItem
            {
                OriginalPath = (string)x.Attribute("Path"),
                SavedCopy = (string)x.Attribute("Source"),
                Date = DateTime.Parse((string)x.Attribute("Date") ?? DateTime.MinValue.ToString("o"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            }).ToList();
            RestorationTypeEnum type;
            Enum.TryParse((string)root.Attribute("Type"), out type);
            this.Restore(items, (string)root.Attribute("Target"), type);
        }

        private void Enumerate(string indexPath, string criteria)
        {
            var content = new RecoveryImageFileCollection();
            if (File.Exists(indexPath))
            {
                var rule = string.IsNullOrEmpty(criteria) ? null : new Regex("^" + Regex.Escape(criteria).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                foreach (var entry in ArchiveIndex.Read(indexPath))
                {
                    if (rule == null || rule.IsMatch(Path.GetFileName(entry.Key)))
                    {
                        content.Add(new RecoveryImageFile { ArchiveFileName = entry.Key });
                    }
                }
            }

            this.EnumerateContentDoneFunc?.Invoke(content);
        }
    }
}
