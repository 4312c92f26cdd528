// Stand-in for the online-backup service's restore: it downloads from the cloud store kept by the online-backup
// stand-in, DataFolder\CloudStore\<path without the colon>, reporting each file's preparation and download.
namespace WCFComm
{
    using System;
    using System.IO;
    using eu.velrabex.windows.progress;
    using STUICore.Core;
    using STUIViews;

    public class OnlineRecoveryHandler : RestoreEngine
    {
        public event Action<OLRestoreProgressEventArgs> OnFileRestoreProgress;

        protected override string ErrorPrefix
        {
            get { return "ONLINE_"; }
        }

        public void RestoreFiles(FileRestorationProfile profile)
        {
            var store = DataFolder.Combine("CloudStore");
            this.Restore(profile.Items(original => Path.Combine(store, StoreLayout.RelativePath(original))), profile.TargetPath, profile.RestorationType);
        }

        protected override void OnFileRestoring(RestoreItem item, long size)
        {
            var name = Path.GetFileName(item.OriginalPath);
            this.OnFileRestoreProgress?.Invoke(new OLRestoreProgressEventArgs { FileName = name, Step = RestoreStep.PREPARE_FILE });
            this.OnFileRestoreProgress?.Invoke(new OLRestoreProgressEventArgs { FileName = name, Step = RestoreStep.RESTORE_FILE, ProgressBytes = (ulong)size, ProgressRangeBytes = (ulong)size, ProgressPct = 100 });
        }
    }
}
