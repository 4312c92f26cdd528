// Stand-in for the backup engine's system backup (STUIComponents.SystemBackup): results of the system-backup operations (create, move, merge).
namespace STUIComponents.SystemBackup
{
    public enum ErrorCode
    {
        Error,
        Success,
        BackupCanceled,
        AlreadyExist,
        TargetMissing,
        InvalidPath,
        NotEnoughSpace,
        DiskFull,
    }
}
