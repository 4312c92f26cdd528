// Working replacement for the product's STUIViews library, which is not available (STUIViews): the index file of a backup archive (the backup engine's stand-in writes "Index.lst" next to a system backup and
// "<folder>_FFB.inp" next to a data backup; an archive has its "*.inp"): one line per saved file, "<original path>" optionally followed by a tab
// (or "|") and the saved copy's path, absolute or relative to the index file's folder. Without it the copy lies
// at "<index folder>\<original path without the colon>", the layout of the stores.
namespace STUIViews
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using STUICore.Core;

    internal static class ArchiveIndex
    {
        public const string IndexName = "Index.lst";

        // The index file of a backup folder, null when it has none: Index.lst, else the archive's index as
        // BrowseArchiveContentViewModel picks it (Base.inp, <folder name>_FFB.inp, *_FFB.inp), else any *.inp.
        public static string Find(string folder)
        {
            return new[] { IndexName, "Base.inp", Path.GetFileName(folder.TrimEnd('\\', '/')) + "_FFB.inp" }.Select(x => Path.Combine(folder, x)).FirstOrDefault(File.Exists)
                ?? Directory.GetFiles(folder, "*_FFB.inp").Concat(Directory.GetFiles(folder, "*.inp")).FirstOrDefault();
        }

        // (original path, saved copy) of every file of a backup folder, from its index or else its layout.
        public static List<KeyValuePair<string, string>> SavedFiles(string folder)
        {
            var index = Find(folder);
            if (index != null)
            {
                return Read(index);
            }

            // the files at the folder's root are the store's own (CDP database...), not saved copies
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(x => new { Relative = x.Substring(folder.TrimEnd('\\', '/').Length + 1), Saved = x })
                .Where(x => x.Relative.IndexOfAny(new[] { '\\', '/' }) > 0)
                .Select(x => new KeyValuePair<string, string>(StoreLayout.OriginalPath(x.Relative), x.Saved))
                .ToList();
        }

        public static List<KeyValuePair<string, string>> Read(string indexPath)
        {
            var entries = new List<KeyValuePair<string, string>>();
            var folder = Path.GetDirectoryName(indexPath);
            foreach (var line in File.ReadAllLines(indexPath))
            {
                var fields = line.Split('|', '\t');
                var original = fields[0].Trim();
                if (original.Length == 0)
                {
                    continue;
                }

                var saved = fields.Length > 1 && fields[1].Trim().Length > 0 ? Path.Combine(folder, fields[1].Trim()) : Path.Combine(folder, StoreLayout.RelativePath(original));
                entries.Add(new KeyValuePair<string, string>(original, saved));
            }

            return entries;
        }

        public static string SavedCopy(string indexPath, string originalPath)
        {
            if (File.Exists(indexPath))
            {
                foreach (var entry in Read(indexPath))
                {
                    // a system backup's index names its files without the drive letter (":\Users\...")
                    if (string.Equals(entry.Key, originalPath, StringComparison.OrdinalIgnoreCase)
                        || (entry.Key.StartsWith(":") && string.Equals(entry.Key, originalPath.Substring(1), StringComparison.OrdinalIgnoreCase)))
                    {
                        return entry.Value;
                    }
                }
            }

            return Path.Combine(Path.GetDirectoryName(indexPath) ?? string.Empty, StoreLayout.RelativePath(originalPath));
        }
    }
}
