// Results of a data backup.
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
