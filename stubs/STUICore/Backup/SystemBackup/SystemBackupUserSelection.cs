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
