// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
namespace STUICore.ActivityLog
{
    public enum Component
    {
        BackupFSB,
        Cloud_Online_Restore,
        FILE_FOLDER_BACKUP,
        FullSystemBackup,
        RECOVERY_MEDIA,
        RMCreation,
        RecoveryMedia,
        RecoverySystemApplication,
        RescueDisk,
        RescueDiskManagement,
        Restore,
        SchedFSB,
        SystemBackup,
    }
}
