// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public class SystemBackupUserSelection
    {
        public SystemBackupUserSelection() { }
        public BkpDrvInfo SelectedDrive { get; set; }
    }
}
