// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): when the startup router reminds the user to merge or to archive the system recovery points.
using System;

namespace STUICore.Backup.SystemBackup
{
    public class SystemBackupConditions
    {
        private const int ArchiveReminderDays = 90;

        public SystemBackupConditions()
        {
        }

        // A merge needs at least three recovery points.
        public bool IsMergeConditions()
        {
            return UserCfgTool.GetShowMergeAlert() && STImageManagement.GetFsbCount() >= 3;
        }

        // Archiving is proposed when the oldest point not yet archived is older than 90 days.
        public bool IsArchiveConditions()
        {
            var images = STImageManagement.LoadImageList();
            if (!UserCfgTool.GetShowArchiveAlert() || images.Count == 0 || images[0].Chain.Count == 0)
            {
                return false;
            }

            var since = images[0].Chain[0].CreationDate;
            var lastArchive = UserCfgTool.GetDate("LastArchiveDate");
            if (lastArchive > since)
            {
                since = lastArchive;
            }

            return (DateTime.Now - since).TotalDays > ArchiveReminderDays;
        }
    }
}
