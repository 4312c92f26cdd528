// Stand-in for the backup engine's merge: the recovery points of the chain become one point (the newest
// folder) covering every file any of them covered, the newest entry of a file winning.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ErrorCode = STUIComponents.SystemBackup.ErrorCode;

namespace STUICore.Backup.SystemBackup
{
    public class MergeSystemBackup
    {
        public MergeSystemBackup()
        {
        }

        public Action<ErrorCode> MergeFinish { get; set; }

        public Action<int> MergeUpdatePosition { get; set; }

        public void MergeAllRecoveryPoint(string description, BkpDrvInfo drive)
        {
            var folder = drive.FullPathRepoLocation;
            var chain = STImageManagement.ReadChain(folder);
            if (chain.Count < 3)
            {
                this.MergeFinish(ErrorCode.Error);
                return;
            }

            var sizes = STImageManagement.ReadSizes(folder);
            var files = new Dictionary<string, long>();
            for (var i = 0; i < chain.Count; i++)
            {
                foreach (var file in STImageManagement.ReadManifest((string)chain[i].Location))
                {
                    files[file.Key] = file.Value;
                }

                if (this.MergeUpdatePosition != null)
                {
                    this.MergeUpdatePosition((i + 1) * 100 / chain.Count);
                }
            }

            var merged = chain[chain.Count - 1];
            STImageManagement.WriteManifest((string)merged.Location, files);
            foreach (var point in chain.Take(chain.Count - 1))
            {
                Directory.Delete((string)point.Location, true);
            }

            merged.Value = description;
            sizes[Path.GetFileName((string)merged.Location)] = files.Values.Sum();
            STImageManagement.WriteChain(folder, new[] { merged }, sizes);
            this.MergeFinish(ErrorCode.Success);
        }
    }
}
