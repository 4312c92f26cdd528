// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): one recovery point of the system-backup catalogue (see STImageManagement).
using System;

namespace STUICore.Backup.SystemBackup
{
    public class Description
    {
        public Description()
        {
        }

        public int Id { get; set; }

        public DateTime CreationDate { get; set; }

        public string Value { get; set; }

        // Folder of the recovery point (the restore screen puts the drive type here for display).
        public object Location { get; set; }
    }
}
