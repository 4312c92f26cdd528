// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.DataBackup;

namespace STUICore.ActivityLog
{
    public class BackupFFBInfo
    {
        public BackupFFBInfo() { }
        public object ComponentID { get; set; }
        public DateTime Date { get; set; }
        public string ErrorMessage { get; set; }
        public string Frequency { get; set; }
        public bool IsScheduled { get; set; }
        public long NbFileBackedUp { get; set; }
        public ProfileInfo Profile { get; set; }
        public bool Success { get; set; }
    }
}
