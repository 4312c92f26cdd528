// Stand-in for the backup engine's indexer: it writes an index next to a backup, one line per backed-up
// file, "<original path><TAB><where the backup holds it>", that the restore side searches: Index.lst in the
// system-backup folder, whose second column is the recovery-point folder, and "<folder name>_FFB.inp" in a
// data backup folder, as the archive browser reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.Indexer
{
    public class IndexerHandler
    {
        internal const string IndexName = "Index.lst";

        public IndexerHandler()
        {
        }

        public Action<ErrorCode> IndexingDoneHandler { get; set; }

        public Action<int> IndexingProgressHandler { get; set; }

        // Indexes the system-backup chain the new recovery point (its Image.lst) belongs to.
        public void IndexFullSystemBackup(string manifestPath)
        {
            this.IndexChain(Path.GetDirectoryName(Path.GetDirectoryName(manifestPath)));
        }

        public void MergeFullSystemBackup()
        {
            var location = UserCfgTool.GetFsbLocation();
            this.IndexChain(location == null ? null : location.FullPathRepoLocation);
        }

        public void MoveFullSystemBackup(string sourceFolder, string targetFolder)
        {
            DeleteIndex(sourceFolder);
            this.IndexChain(targetFolder);
        }

        // Removes the index of a deleted chain: Success once no recovery point is left on the folder's drive,
        // Error while that drive is missing or recovery points remain.
        public ErrorCode DeleteFullSystemBackup(string fsbFolder)
        {
            DeleteIndex(fsbFolder);
            var result = Directory.Exists(Path.GetDirectoryName(fsbFolder)) && (!Directory.Exists(fsbFolder) || !Directory.EnumerateDirectories(fsbFolder, "RP*").Any())
                ? ErrorCode.Success
                : ErrorCode.Error;
            this.Done(result);
            return result;
        }

        // Indexes a data backup folder (<destination>\<profile name>), whose files sit at their path without the colon.
        public void IndexDataBackup(string backupFolder)
        {
            var index = Path.Combine(backupFolder, Path.GetFileName(backupFolder.TrimEnd('\\', '/')) + "_FFB.inp");
            var files = Directory.GetFiles(backupFolder, "*", SearchOption.AllDirectories)
                .Where(f => f != index)
                .ToList();
            var lines = new List<string>();
            foreach (var file in files)
            {
                lines.Add(STUICore.Core.StoreLayout.OriginalPath(file.Substring(backupFolder.Length).TrimStart('\\', '/')) + "\t" + file);
                this.Progress(lines.Count, files.Count);
            }

            File.WriteAllLines(index, lines);
            this.Done(ErrorCode.Success);
        }

        private static void DeleteIndex(string folder)
        {
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                File.Delete(Path.Combine(folder, IndexName));
            }
        }

        private void IndexChain(string fsbFolder)
        {
            if (string.IsNullOrEmpty(fsbFolder) || !Directory.Exists(fsbFolder))
            {
                this.Done(ErrorCode.Error);
                return;
            }

            var chain = STImageManagement.ReadChain(fsbFolder);
            var lines = new List<string>();
            for (var i = 0; i < chain.Count; i++)
            {
                lines.AddRange(STImageManagement.ReadManifest((string)chain[i].Location).Select(f => f.Key + "\t" + chain[i].Location));
                this.Progress(i + 1, chain.Count);
            }

            File.WriteAllLines(Path.Combine(fsbFolder, IndexName), lines);
            this.Done(ErrorCode.Success);
        }

        private void Progress(int done, int total)
        {
            if (this.IndexingProgressHandler != null && total > 0 && done * 100 / total != (done - 1) * 100 / total)
            {
                this.IndexingProgressHandler(done * 100 / total);
            }
        }

        private void Done(ErrorCode errorCode)
        {
            if (this.IndexingDoneHandler != null)
            {
                this.IndexingDoneHandler(errorCode);
            }
        }
    }
}
