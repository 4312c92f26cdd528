// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.SystemBackup): written from what the program calls.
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
