// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.DataBackup;
using STUIComponents.Indexer;
using STUIComponents.RecoveryMedia;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using STUIComponents.Upgrade;
using STUICore.Backup.DataBackup;
using STUICore.Restore.Common;
using STUIViews.Restore;

namespace STUIComponents.DataRestore
{
    public class DataRestoreHandler
    {
        public DataRestoreHandler() { }
        public void CancelBackup() { }
        public void RestoreBackup(ProfileInfo a0, RestoreProfile a1) { }
        public Action<STUIComponents.DataBackup.ErrorCode> BackupEndFunc { get; set; }
        public Action<int> BackupProgressFunc { get; set; }
        public Action BackupStartFunc { get; set; }
    }
}
