// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public class SystemBackupConditions
    {
        public SystemBackupConditions() { }
        public bool IsArchiveConditions() { throw new NotImplementedException(); }
        public bool IsMergeConditions() { throw new NotImplementedException(); }
    }
}
