// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.DataBackup;
using STUIComponents.Indexer;
using STUIComponents.RecoveryMedia;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using STUIComponents.Upgrade;


namespace STUICore.Backup.SystemBackup
{
    public class MergeSystemBackup
    {
        public MergeSystemBackup() { }
        public void MergeAllRecoveryPoint(string a0, BkpDrvInfo a1) { }
        public Action<STUIComponents.SystemBackup.ErrorCode> MergeFinish { get; set; }
        public Action<int> MergeUpdatePosition { get; set; }
    }
}
