// Stand-in for the backup engine's system backup (STUICore.Backup.SystemBackup): written from what the program calls.
namespace STUICore.Backup.SystemBackup
{
    public class SystemBackupUserSelection
    {
        public SystemBackupUserSelection()
        {
        }

        public BkpDrvInfo SelectedDrive { get; set; }
    }
}
