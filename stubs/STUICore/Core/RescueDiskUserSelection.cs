// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUICore.Core
{
    public class RescueDiskUserSelection
    {
        public RescueDiskUserSelection() { }
        public void Initialize() { }
        public long? ContentSize { get; set; }
        public bool? IsRecoveryPointsCreationRequested { get; set; }
        public bool? IsRecoveryPointsMoveRequested { get; set; }
        public BkpDrvInfo SelectedDrive { get; set; }
    }
}
