// Stand-in for the backup engine's data backup (STUIComponents.DataBackup): results of a data backup.
namespace STUIComponents.DataBackup
{
    public enum ErrorCode
    {
        Error,
        Success,
        BackupCanceled,
        TargetMissing,
        NotEnoughSpace,
    }
}
